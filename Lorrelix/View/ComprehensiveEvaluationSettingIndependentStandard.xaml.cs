/*
 * Edits a 4×3 grid of whole numbers from 1 to 99 and keeps them in a List<List<int>> supplied by
 * the parent view. The constructor collects the XAML boxes into tbList, one inner list per row
 * (labelled 1年前期, 1年後期, 2年前期 and 小数) with three columns each. Loaded shows the parent's grade and
 * subject, attaches input, focus and text-changed handlers, then SetData loads GetDataIndipendConv
 * into SettingData and the boxes. Typed input is checked as the whole text it would produce and
 * written by hand, while TextChanged covers edits that do not raise PreviewTextInput; Refresh
 * repeats only SetData.
 */
using Lorrelix.Dialog;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using static Lorrelix.View.ComprehensiveEvaluationSettingBase;

namespace Lorrelix.View
{
    /// <summary>
    /// ComprehensiveEvaluationSettingIndependentStandard.xaml の相互作用ロジック
    /// </summary>
    public partial class ComprehensiveEvaluationSettingIndependentStandard : UserControl, IRefresh
    {
        /// <summary>
        /// Column and row counts of tbList and SettingData; the parent's list must hold at least 4
        /// rows of 3 values.
        /// </summary>
        const int NUM_EVAL = 3;
        const int NUM_SEMESTER = 4;

        private ComprehensiveEvaluationSettingBase _parent;

        /// <summary>
        /// Values per box, indexed [row][column] like tbList; each accepted entry is written here
        /// at once.
        /// </summary>
        private List<List<int>> SettingData;

        //テキストボックスのリスト
        List<List<TextBox>> tbList = new List<List<TextBox>>();

        public ComprehensiveEvaluationSettingIndependentStandard(ComprehensiveEvaluationSettingBase parent)
        {
            InitializeComponent();

            _parent = parent;

            //テキストボックスリストの作成
            tbList.Add(new List<TextBox> { tb_1a, tb_1b, tb_1c }); //1年前期
            tbList.Add(new List<TextBox> { tb_2a, tb_2b, tb_2c }); //1年後期
            tbList.Add(new List<TextBox> { tb_3a, tb_3b, tb_3c }); //2年前期
            tbList.Add(new List<TextBox> { tb_ta, tb_tb, tb_tc }); //小数
        }

        #region コードビハインド

        /// <summary>
        /// Handlers are attached before SetData, so filling the boxes already raises
        /// tb_TextChanged.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (string gradeText, string subjectText) = _parent.GetGradeAndSubject();

            //教科と学年の設定
            txtGrade.Text = gradeText;
            txtSubject.Text = subjectText;

            //イベント追加
            for (int i = 0; i < NUM_SEMESTER; i++)
            {
                for (int j = 0; j < NUM_EVAL; j++)
                {
                    tbList[i][j].PreviewTextInput += new TextCompositionEventHandler(tb_PreviewTextInput);
                    tbList[i][j].GotFocus += new RoutedEventHandler(tb_GotFocus);
                    tbList[i][j].TextChanged += new TextChangedEventHandler(tb_TextChanged);
                }
            }

            SetData();
        }

        private void SetData()
        {
            //データ取り込み
            SettingData = _parent.GetDataIndipendConv();

            for (int i = 0; i < NUM_SEMESTER; i++)
            {
                for (int j = 0; j < NUM_EVAL; j++)
                {
                    // Assigning Text raises tb_TextChanged, which for a stored value of 1–99
                    // parses the same number back into SettingData.
                    tbList[i][j].Text = SettingData[i][j].ToString();
                }
            }
        }

        /// <summary>
        /// For example, a box holding "7" with the caret after it becomes "75" when "5" is typed,
        /// and becomes "5" if the "7" was selected.
        /// </summary>
        private void tb_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var tb = (TextBox)sender;
            // Digits with no leading zero except a lone "0": "0" passes here and fails the range
            // check, "05" fails here, and "100" fails here, so it gets the digits message rather
            // than the range one.
            var regex = new Regex("^[1-9]*[0-9]$");

            int i = 0, j = 0;
            bool flg = false;
            for (i = 0; i < NUM_SEMESTER; i++)
            {
                for (j = 0; j < NUM_EVAL; j++)
                {
                    // The breaks leave i and j at the sender's position; handlers are attached
                    // only to tbList boxes, so a match is found.
                    if (tbList[i][j].Equals(sender))
                    {
                        flg = true;
                        break;
                    }
                }
                if (flg) break;
            }

            //入力値の作成
            string tmpText = tbList[i][j].Text.Remove(tb.SelectionStart, tb.SelectionLength).Insert(tb.SelectionStart, e.Text);

            // tmpText is the text the box would hold after the keystroke, selection removed and
            // e.Text inserted at its start, so the whole result is validated and not just the new
            // character.
            if (!regex.IsMatch(tmpText))
            {
                Message.Show("入力は半角数値のみ可能です。", MessageType.Information);
            }
            else
            {
                // The regex allows only digits, so the parse cannot fail on format.
                int t = int.Parse(tmpText);

                if (t > 99 || t < 1)
                {
                    Message.Show("設定値は1～99の間で入力して下さい。", MessageType.Information);
                }
                else
                {
                    //SettingData更新
                    SettingData[i][j] = t;
                    // The box is rewritten by hand because the input event is cancelled below;
                    // that moves the caret to the start, so it is put back after the typed text.
                    int caret = tb.SelectionStart + e.Text.Length;
                    // Assigning Text raises tb_TextChanged, which parses the same value into
                    // SettingData again.
                    tbList[i][j].Text = tmpText;
                    tbList[i][j].CaretIndex = caret;
                }
            }

            //リストボックスへのテキスト入力イベントをキャンセル
            e.Handled = true;
        }

        /// <summary>
        /// Keeps SettingData in step with edits that bypass PreviewTextInput, such as deleting or pasting.
        /// An emptied box is left empty so that a new value can be typed; SettingData keeps its value.
        /// </summary>
        private void tb_TextChanged(object sender, TextChangedEventArgs e)
        {
            // For example, pasting "0" or "12a" into a box holding 5 puts "5" back, while pasting
            // "42" stores 42.
            for (int i = 0; i < NUM_SEMESTER; i++)
            {
                for (int j = 0; j < NUM_EVAL; j++)
                {
                    if (tbList[i][j].Equals(sender))
                    {
                        // 1 to 99 without a leading zero, the values tb_PreviewTextInput accepts.
                        if (Regex.IsMatch(tbList[i][j].Text, @"^[1-9][0-9]?$"))
                        {
                            SettingData[i][j] = int.Parse(tbList[i][j].Text);
                        }
                        else if (tbList[i][j].Text.Length != 0)
                        {
                            // This assignment raises the handler again; with a stored value of
                            // 1–99 that second pass only stores the same number.
                            tbList[i][j].Text = SettingData[i][j].ToString();
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// (コードビハインド)テキストボックスを選択した時に発火
        /// </summary>
        private void tb_GotFocus(object sender, RoutedEventArgs e)
        {
            ((TextBox)sender).SelectAll();
        }

        #endregion
        /// <summary>
        /// Reloads SettingData and the boxes from the parent; the handlers attached in Loaded stay
        /// in place.
        /// </summary>
        public void Refresh()
        {
            SetData();
        }
    }
}
