/*
 * Shows three 3×3 grids of text boxes, the a_, b_ and c_ grids, where each cell takes one letter
 * A, B or C, kept in step with the three-level list from the parent's GetData_3, indexed
 * [grid][row][col]. The list is copied into the boxes when the control loads and on each Refresh,
 * and each accepted keystroke writes the upper-case letter both to its box and to the matching
 * list entry. For the Social subject only the three upper titles change wording.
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
    /// ComprehensiveEvaluationSettingIndependent3.xaml の相互作用ロジック
    /// </summary>
    public partial class ComprehensiveEvaluationSettingIndependent3 : UserControl, ComprehensiveEvaluationSettingIndependentBase.IRefresh
    {
        const int INPUT_ROW = 3;
        const int INPUT_COL = 3;
        /// <summary>
        /// INPUT_PEVAL counts the grids; with the row and column bounds it fixes the 3×3×3 shape
        /// expected of the data from GetData_3.
        /// </summary>
        const int INPUT_PEVAL = 3;

        ComprehensiveEvaluationSettingIndependentBase _parent;
        List<List<List<TextBox>>> tbList = new List<List<List<TextBox>>>();
        List<List<List<string>>> SettingData;
        public ComprehensiveEvaluationSettingIndependent3(ComprehensiveEvaluationSettingIndependentBase parent)
        {
            InitializeComponent();
            _parent = parent;

            // Only the title wording depends on the subject; the grids and the data handling do
            // not.
            if(CurrentTargetModel.Instance.Subject == SQliteDatabase.ConstSubject.Social.Id)
            {
                this.UpperTitleA.Text = "学習の計画と記録の結果A";
                this.UpperTitleB.Text = "学習の計画と記録の結果B";
                this.UpperTitleC.Text = "学習の計画と記録の結果C";
            }

            List<List<TextBox>> tmpA = new List<List<TextBox>>();
            tmpA.Add(new List<TextBox>() { a_tb11, a_tb12, a_tb13 });
            tmpA.Add(new List<TextBox>() { a_tb21, a_tb22, a_tb23 });
            tmpA.Add(new List<TextBox>() { a_tb31, a_tb32, a_tb33 });

            List<List<TextBox>> tmpB = new List<List<TextBox>>();
            tmpB.Add(new List<TextBox>() { b_tb11, b_tb12, b_tb13 });
            tmpB.Add(new List<TextBox>() { b_tb21, b_tb22, b_tb23 });
            tmpB.Add(new List<TextBox>() { b_tb31, b_tb32, b_tb33 });

            List<List<TextBox>> tmpC = new List<List<TextBox>>();
            tmpC.Add(new List<TextBox>() { c_tb11, c_tb12, c_tb13 });
            tmpC.Add(new List<TextBox>() { c_tb21, c_tb22, c_tb23 });
            tmpC.Add(new List<TextBox>() { c_tb31, c_tb32, c_tb33 });

            // Adding in this order makes the first index of tbList and SettingData 0 for the a_
            // grid, 1 for b_ and 2 for c_.
            tbList.Add(tmpA);
            tbList.Add(tmpB);
            tbList.Add(tmpC);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SetData();

            for (int r4 = 0; r4 < INPUT_PEVAL; ++r4)
            {
                for (int r = 0; r < INPUT_ROW; ++r)
                {
                    for (int c = 0; c < INPUT_COL; ++c)
                    {
                        TextBox tb = tbList[r4][r][c];
                        tb.PreviewTextInput += tb_PreviewTextInput;
                        tb.GotFocus += tb_GotFocus;
                    }
                }
            }
        }

        private void SetData()
        {
            SettingData = _parent.GetData_3();

            for (int r4 = 0; r4 < INPUT_PEVAL; ++r4)
            {
                for (int r = 0; r < INPUT_ROW; ++r)
                {
                    for (int c = 0; c < INPUT_COL; ++c)
                    {
                        tbList[r4][r][c].Text = SettingData[r4][r][c];
                    }
                }
            }
        }

        private void tb_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox tb = (TextBox)sender;

            // Only A, B or C in either case passes; other input shows a message and is dropped
            // because the event is still marked handled below.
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
                int row4 = 0;

                bool isBreak = false;
                // Finds which grid, row and column sent the input; each level breaks once found so
                // the indices stay on the match, e.g. b_tb32 gives row4 1, row 2, col 1.
                for (row4 = 0; row4 <INPUT_PEVAL; ++row4)
                {
                    for (row = 0; row < INPUT_ROW; ++row)
                    {
                        for (col = 0; col < INPUT_COL; ++col)
                        {
                            if (tbList[row4][row][col].Equals(sender))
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
                    if(isBreak)
                    {
                        break;
                    }
                }

                // The stored value matches the box, so typing 'c' into a_tb11 sets
                // SettingData[0][0][0] to "C".
                SettingData[row4][row][col] = e.Text.ToUpper();
            }

            // Marking the event handled blocks the default insertion, so after a keystroke the
            // cell holds just the one accepted letter.
            e.Handled = true;
        }

        private void tb_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            tb.SelectAll();
        }


        /// <summary>
        /// Reloads all 27 boxes from a fresh GetData_3 call, replacing SettingData with the list it
        /// returns.
        /// </summary>
        public void Refresh()
        {
            SetData();
        }
    }
}
