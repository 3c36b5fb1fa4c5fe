/*
 * Shows a 4 by 4 grid of text boxes for the rate-based setting and keeps it in step with the
 * two-level list the parent returns from GetDataRate. The constructor maps every box to a row and
 * column. On load, SetData fills the boxes before the input, focus and change handlers are
 * attached. Typed input is inserted at the caret and accepted only as a whole number from 1 to 99.
 * Other edits are checked in tb_TextChanged, and both handlers write into the shared list that
 * Refresh reloads from the parent.
 */
using Lorrelix.Dialog;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lorrelix.View
{
    /// <summary>
    /// ComprehensiveEvaluationSetting5StepStandard2.xaml の相互作用ロジック
    /// </summary>
    public partial class ComprehensiveEvaluationSetting5StepStandard2 : UserControl, ComprehensiveEvaluationSetting5StepStandardB.IRefresh
    {
        /// <summary>
        /// Row count of tbList; SettingData needs at least this many rows.
        /// </summary>
        private const int NUM_SEMESTER = 4;
        /// <summary>
        /// Columns per row; every position has a box, so unlike the ABC grid no null checks are
        /// made.
        /// </summary>
        private const int NUM_THRESH = 4;

        private ComprehensiveEvaluationSetting5StepStandardB _parent;
        private List<List<TextBox>> tbList;
        /// <summary>
        /// Same List object as the parent's rate data, so element writes here update the parent.
        /// </summary>
        private List<List<int>> SettingData;

        public ComprehensiveEvaluationSetting5StepStandard2(ComprehensiveEvaluationSetting5StepStandardB parent)
        {
            InitializeComponent();
            _parent = parent;
            tbList = new List<List<TextBox>>();
            // Column j of row i edits SettingData[i][j]; the box order in each row fixes which
            // value each column holds.
            tbList.Add(new List<TextBox>
            {
                tb_t_54, tb_t_43, tb_t_32, tb_t_21
            });
            tbList.Add(new List<TextBox>
            {
                tb_1_54, tb_1_43, tb_1_32, tb_1_21
            });
            tbList.Add(new List<TextBox>
            {
                tb_2_54, tb_2_43, tb_2_32, tb_2_21
            });
            tbList.Add(new List<TextBox>
            {
                tb_3_54, tb_3_43, tb_3_32, tb_3_21
            });
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Boxes are filled before the handlers exist, so the initial Text assignments skip
            // validation.
            SetData();

            // イベントハンドラ 追加
            for (int i = 0; i < NUM_SEMESTER; i++)
            {
                for (int j = 0; j < NUM_THRESH; j++)
                {
                    tbList[i][j].PreviewTextInput += tb_PreviewTextInput;
                    tbList[i][j].GotFocus += tb_GotFocus;
                    tbList[i][j].TextChanged += tb_TextChanged;
                }
            }
        }

        private void SetData()
        {
            // The parent's rate list must already be set and be at least 4 by 4.
            SettingData = _parent.GetDataRate();

            for (int i = 0; i < NUM_SEMESTER; i++)
            {
                for (int j = 0; j < NUM_THRESH; j++)
                {
                    tbList[i][j].Text = SettingData[i][j].ToString();
                }
            }
        }

        private void tb_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Digits only, with no leading zero except a lone 0: "50" and "199" match but "05"
            // does not. The range check below then rejects 0 and values over 99.
            Regex regex = new Regex(@"^[1-9]*[0-9]$");
            int i = 0;
            int j = 0;
            bool flag = false;

            for (i = 0; i < NUM_SEMESTER; i++)
            {
                for (j = 0; j < NUM_THRESH; j++)
                {
                    if (tbList[i][j].Equals(sender))
                    {
                        flag = true;
                        break;
                    }
                }
                if (flag)
                {
                    break;
                }
            }

            // Builds the text as it would be after the keystroke, with the selection removed and
            // the typed text inserted where it began. A box showing "5" with the caret after it,
            // plus "0", gives "50"; with everything selected it gives "0".
            string testString = tbList[i][j].Text.Remove(tbList[i][j].SelectionStart, tbList[i][j].SelectionLength).Insert(tbList[i][j].SelectionStart, e.Text);
            if (!regex.IsMatch(testString))
            {
                Message.Show("入力は半角数値のみ可能です。", MessageType.Information);
            }
            else
            {
                int value = int.Parse(testString);
                // Reached by "0" and by three-digit values such as "199", which pass the pattern.
                if (value > 99 || value < 1)
                {
                    Message.Show("設定値は1～99の間で入力して下さい。", MessageType.Information);
                }
                else
                {
                    // Stored before Text is set; the TextChanged raised below parses and stores
                    // the same value again.
                    SettingData[i][j] = value;
                    // Setting Text moves the caret to the start, so it is put back after the typed text.
                    int caret = tbList[i][j].SelectionStart + e.Text.Length;
                    tbList[i][j].Text = testString;
                    tbList[i][j].CaretIndex = caret;
                }
            }
            // Handled in every branch, so typed text reaches the box only through the assignment
            // above; other edits are checked in tb_TextChanged.
            e.Handled = true;
        }

        /// <summary>
        /// Keeps SettingData in step with edits that bypass PreviewTextInput, such as deleting or pasting.
        /// An emptied box is left empty so that a new value can be typed; SettingData keeps its value.
        /// </summary>
        private void tb_TextChanged(object sender, TextChangedEventArgs e)
        {
            for (int i = 0; i < NUM_SEMESTER; i++)
            {
                for (int j = 0; j < NUM_THRESH; j++)
                {
                    if (tbList[i][j].Equals(sender))
                    {
                        // 1 to 99 without a leading zero, the values tb_PreviewTextInput accepts.
                        if (Regex.IsMatch(tbList[i][j].Text, @"^[1-9][0-9]?$"))
                        {
                            // Stored on every valid change, including the one made by the
                            // assignment in tb_PreviewTextInput.
                            SettingData[i][j] = int.Parse(tbList[i][j].Text);
                        }
                        else if (tbList[i][j].Text.Length != 0)
                        {
                            // Restores the last accepted value; for example, pasting "abc" brings
                            // back the stored number.
                            tbList[i][j].Text = SettingData[i][j].ToString();
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// TextBoxがフォーカスを当てたら全選択
        /// </summary>
        /// <param name="sender"> イベント発生元 </param>
        /// <param name="e"> イベント引数 </param>
        private void tb_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox targetTB = (TextBox)sender;
            // With everything selected, the next typed digits replace the old value instead of
            // extending it.
            targetTB.SelectAll();
        }

        #region Interface

        public void Refresh()
        {
            // Picks up the lists the parent reloaded in its own Refresh.
            SetData();
        }

        #endregion Interface
    }
}
