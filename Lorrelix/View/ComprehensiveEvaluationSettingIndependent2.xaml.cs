/*
 * Shows a 3×3 grid of text boxes where each cell takes one letter A, B or C, filled from the
 * parent's GetData_2 when the control loads and again on each Refresh. Each accepted keystroke
 * replaces the cell's text with the upper-case letter and writes the same letter into the loaded
 * list at that cell's row and column, so the list and the grid stay in step.
 */
using Lorrelix.Dialog;
using Lorrelix.Model;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lorrelix.View
{
    /// <summary>
    /// ComprehensiveEvaluationSettingIndependent2.xaml の相互作用ロジック
    /// </summary>
    public partial class ComprehensiveEvaluationSettingIndependent2 : UserControl, ComprehensiveEvaluationSettingIndependentBase.IRefresh
    {
        /// <summary>
        /// Grid bounds; tbList and the list from GetData_2 are both indexed with them, so that list
        /// must hold at least three rows of three entries.
        /// </summary>
        const int INPUT_ROW = 3;
        const int INPUT_COL = 3;

        ComprehensiveEvaluationSettingIndependentBase _parent;
        List<List<TextBox>> tbList = new List<List<TextBox>>();
        List<List<string>> SettingData;

        public ComprehensiveEvaluationSettingIndependent2(ComprehensiveEvaluationSettingIndependentBase parent)
        {
            InitializeComponent();
            _parent = parent;

            // Row-major order: tbList[r][c] is the box tb(r+1)(c+1), which lets a box's position
            // map straight to SettingData[r][c].
            tbList.Add(new List<TextBox>() { tb11, tb12, tb13 });
            tbList.Add(new List<TextBox>() { tb21, tb22, tb23 });
            tbList.Add(new List<TextBox>() { tb31, tb32, tb33 });
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            for (int r = 0; r < INPUT_ROW; ++r)
            {
                for (int c = 0; c < INPUT_COL; ++c)
                {
                    TextBox tb = tbList[r][c];
                    tb.PreviewTextInput += tb_PreviewTextInput;
                    tb.GotFocus += tb_GotFocus;
                }
            }

            SetData();
        }

        private void SetData()
        {
            SettingData = _parent.GetData_2();

            for (int r = 0; r < INPUT_ROW; ++r)
            {
                for (int c = 0; c < INPUT_COL; ++c)
                {
                    tbList[r][c].Text = SettingData[r][c];
                }
            }
        }

        private void tb_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox tb = (TextBox)sender;

            // IsMatch looks for the letter anywhere in e.Text, which for a keystroke is the one
            // character typed; anything else is rejected with a message.
            Regex regex = new Regex("[A-Ca-c]");

            String nextString = e.Text;
            if (!regex.IsMatch(nextString))
            {
                Message.Show("入力は半角「A」、「B」、「C」のみ可能です。", MessageType.Information);
            }
            else
            {
                tb.Text = e.Text.ToUpper();

                // 設定用データに項目を格納
                int row = 0;
                int col = 0;

                bool isBreak = false;
                // The breaks leave row and col on the matching box, e.g. tb23 gives row 1, col 2,
                // so SettingData[1][2] receives the letter.
                for (row = 0; row < INPUT_ROW; ++row)
                {
                    for (col = 0; col < INPUT_COL; ++col)
                    {
                        if (tbList[row][col].Equals(sender))
                        {
                            isBreak = true;
                            break;
                        }
                    }
                    if (isBreak)
                    {
                        break;
                    }
                }

                SettingData[row][col] = e.Text.ToUpper();
            }

            // Handling every keystroke stops the box's own insertion, so rejected text never
            // appears and an accepted letter replaces the cell rather than being appended.
            e.Handled = true;
        }

        private void tb_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            tb.SelectAll();
        }

        /// <summary>
        /// Reloads all nine boxes from a fresh GetData_2 call, replacing SettingData with the list
        /// it returns.
        /// </summary>
        public void Refresh()
        {
            SetData();
        }
    }
}
