/*
 * Shows a grid of text boxes for the ABC-based setting and keeps their values in the two-level
 * list that the parent control returns from GetDataABC. The constructor maps each box to a row and
 * column. On load, SetData copies the list into the boxes and then the three handlers are
 * attached. Typed digits are checked in tb_PreviewTextInput and other edits in tb_TextChanged, and
 * both write accepted values into the shared list. Refresh reloads the list reference and the
 * boxes.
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
    /// ComprehensiveEvaluationSetting5StepStandard1.xaml の相互作用ロジック
    /// </summary>
    public partial class ComprehensiveEvaluationSetting5StepStandard1 : UserControl, ComprehensiveEvaluationSetting5StepStandardB.IRefresh
    {
        /// <summary>
        /// Row count of tbList; SettingData must have at least this many rows.
        /// </summary>
        private const int NUM_SEMESTER = 4;
        /// <summary>
        /// Column count per row; each SettingData row needs at least this many entries, including
        /// the three columns that have no box.
        /// </summary>
        private const int NUM_POINT = 10;

        private ComprehensiveEvaluationSetting5StepStandardB _parent;
        /// <summary>
        /// tbList[i][j] is the box for SettingData[i][j]; null marks a column with no box, and
        /// every loop here skips it.
        /// </summary>
        private List<List<TextBox>> tbList;
        /// <summary>
        /// Holds the same List object the parent returns, so writing an element here changes the
        /// parent's data directly.
        /// </summary>
        private List<List<int>> SettingData;

        public ComprehensiveEvaluationSetting5StepStandard1(ComprehensiveEvaluationSetting5StepStandardB parent)
        {
            InitializeComponent();
            _parent = parent;
            tbList = new List<List<TextBox>>();
            // Columns 0 to 2 have no box, so their SettingData values are never shown or written
            // by this control.
            tbList.Add(new List<TextBox>
            {
                null, null, null, tb_t3, tb_t4, tb_t5, tb_t6, tb_t7, tb_t8, tb_t9
            });
            tbList.Add(new List<TextBox>
            {
                null, null, null, tb_13, tb_14, tb_15, tb_16, tb_17, tb_18, tb_19
            });
            tbList.Add(new List<TextBox>
            {
                null, null, null, tb_23, tb_24, tb_25, tb_26, tb_27, tb_28, tb_29
            });
            tbList.Add(new List<TextBox>
            {
                null, null, null, tb_33, tb_34, tb_35, tb_36, tb_37, tb_38, tb_39
            });
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Filled before the handlers are attached, so these first Text assignments do not run
            // tb_TextChanged.
            SetData();

            // イベントハンドラ 追加
            for (int i = 0; i < NUM_SEMESTER; i++)
            {
                for (int j = 0; j < NUM_POINT; j++)
                {
                    if (tbList[i][j] != null)
                    {
                        tbList[i][j].PreviewTextInput += tb_PreviewTextInput;
                        tbList[i][j].GotFocus += tb_GotFocus;
                        tbList[i][j].TextChanged += tb_TextChanged;
                    }
                }
            }
        }

        private void SetData()
        {
            // The parent's ABC list must already be set; a null list would throw at the first
            // index below.
            SettingData = _parent.GetDataABC();

            for (int i = 0; i < NUM_SEMESTER; i++)
            {
                for (int j = 0; j < NUM_POINT; j++)
                {
                    if (tbList[i][j] != null)
                    {
                        // When called from Refresh after load, each assignment also raises
                        // tb_TextChanged, which writes a value from 1 to 5 straight back.
                        tbList[i][j].Text = SettingData[i][j].ToString();
                    }
                }
            }
        }

        private void tb_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex(@"^[1-5]$");
            int i = 0;
            int j = 0;
            bool flag = false;

            // Finds the row and column of the box that raised the event; i and j keep those values
            // after the breaks.
            for (i = 0; i < NUM_SEMESTER; i++)
            {
                for (j = 0; j < NUM_POINT; j++)
                {
                    if (tbList[i][j] != null && tbList[i][j].Equals(sender))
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

            // The typed text is appended after the selection is removed, not inserted at the
            // caret. Since tb_GotFocus selects all, a box showing "3" that receives "4" gives "" +
            // "4" = "4"; with no selection it gives "34".
            string testString = tbList[i][j].Text.Remove(tbList[i][j].SelectionStart, tbList[i][j].SelectionLength) + e.Text;
            // Only a single digit from 1 to 5 passes, so "34" or a letter shows the message and
            // leaves the box unchanged.
            if (!regex.IsMatch(testString))
            {
                Message.Show("入力は半角数値のみ可能です。", MessageType.Information);
            }
            else
            {
                int value = int.Parse(testString);
                if (value > 99 || value < 1)
                {
                    Message.Show("設定値は1～99の間で入力して下さい。", MessageType.Information);
                }
                else
                {
                    // Stored before Text is set; the TextChanged raised by the next line parses
                    // the same value again.
                    SettingData[i][j] = value;
                    tbList[i][j].Text = testString;
                }
            }
            // Marked handled in every branch, so typed input changes the box only through the
            // assignment above; other edits are checked in tb_TextChanged.
            e.Handled = true;
        }

        /// <summary>
        /// Keeps SettingData in step with edits that bypass PreviewTextInput, such as deleting or pasting.
        /// An emptied box is left empty so that a new digit can be typed; SettingData keeps its value.
        /// </summary>
        private void tb_TextChanged(object sender, TextChangedEventArgs e)
        {
            for (int i = 0; i < NUM_SEMESTER; i++)
            {
                for (int j = 0; j < NUM_POINT; j++)
                {
                    if (tbList[i][j] != null && tbList[i][j].Equals(sender))
                    {
                        // Same single-digit 1 to 5 rule as typed input.
                        if (Regex.IsMatch(tbList[i][j].Text, @"^[1-5]$"))
                        {
                            SettingData[i][j] = int.Parse(tbList[i][j].Text);
                        }
                        else if (tbList[i][j].Text.Length != 0)
                        {
                            // Restores the last accepted value; for example, a pasted "7" is
                            // replaced by the stored number.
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
            // Selecting everything lets the next typed digit replace the whole value in
            // tb_PreviewTextInput.
            targetTB.SelectAll();
        }

        #region Interface

        public void Refresh()
        {
            // Re-reads GetDataABC, so after the parent swaps in new lists this control edits the
            // new ones.
            SetData();
        }

        #endregion Interface
    }
}
