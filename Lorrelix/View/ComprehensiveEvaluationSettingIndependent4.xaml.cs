/*
 * Shows an 81-box grid of single-letter settings and keeps it in step with a nested string list
 * taken from the parent view. The constructor gathers the XAML text boxes into tbList, in the same
 * four-index order that SettingData uses. On Loaded the input and focus handlers are attached, and
 * SetData copies the parent's GetData_4 result into the boxes; Refresh repeats only that copy. A
 * typed A, B or C replaces the box's text and is stored at the matching SettingData position; the
 * default insertion of the typed character is always cancelled.
 */
using Lorrelix.Dialog;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using static Lorrelix.View.ComprehensiveEvaluationSettingIndependentBase;

namespace Lorrelix.View
{
    /// <summary>
    /// ComprehensiveEvaluationSettingIndependent4.xaml の相互作用ロジック
    /// </summary>
    public partial class ComprehensiveEvaluationSettingIndependent4 : UserControl, IRefresh
    {
        /// <summary>
        /// Sizes of the four levels of tbList and SettingData, outermost first; every loop here
        /// walks all 3×3×3×3 = 81 positions, so the parent's list must have at least that shape.
        /// </summary>
        const int INPUT_ROW = 3;
        const int INPUT_COL = 3;
        const int INPUT_PEVAL = 3;
        const int INPUT_PORT = 3;

        /// <summary>
        /// The owning view; SetData reads the stored letters from it through GetData_4 on every
        /// call.
        /// </summary>
        private ComprehensiveEvaluationSettingIndependentBase _parent;

        /// <summary>
        /// Letters per box, indexed [i][j][k][l] exactly like tbList; it stays null until SetData
        /// runs in Loaded.
        /// </summary>
        private List<List<List<List<string>>>> SettingData;

        //テキストボックスのリスト（0:行動の様子A~、1:表現B~、2:知識・技能C~）
        List<List<List<List<TextBox>>>> tbList = new List<List<List<List<TextBox>>>>();

        public ComprehensiveEvaluationSettingIndependent4(ComprehensiveEvaluationSettingIndependentBase parent)
        {
            InitializeComponent();

            _parent = parent;

            //テキストボックスリストの作成
            var la = new List<List<List<TextBox>>>();
            //行動の様子
            var laa = new List<List<TextBox>>();
            // The middle digit of a box name gives its row index here and the last digit its index
            // within the row; the position in these lists is the only link between a box and its
            // SettingData entry.
            laa.Add(new List<TextBox> { aa_tb11, aa_tb12, aa_tb13 });
            laa.Add(new List<TextBox> { aa_tb21, aa_tb22, aa_tb23 });
            laa.Add(new List<TextBox> { aa_tb31, aa_tb32, aa_tb33 });
            var lab = new List<List<TextBox>>();
            lab.Add(new List<TextBox> { ab_tb11, ab_tb12, ab_tb13 });
            lab.Add(new List<TextBox> { ab_tb21, ab_tb22, ab_tb23 });
            lab.Add(new List<TextBox> { ab_tb31, ab_tb32, ab_tb33 });
            var lac = new List<List<TextBox>>();
            lac.Add(new List<TextBox> { ac_tb11, ac_tb12, ac_tb13 });
            lac.Add(new List<TextBox> { ac_tb21, ac_tb22, ac_tb23 });
            lac.Add(new List<TextBox> { ac_tb31, ac_tb32, ac_tb33 });
            // Each group holds three blocks at indices 0 to 2 in the order added, and la, lb and
            // lc become tbList indices 0 to 2 below.
            la.Add(laa); la.Add(lab); la.Add(lac);
            //表現
            var lb = new List<List<List<TextBox>>>();
            var lba = new List<List<TextBox>>();
            lba.Add(new List<TextBox> { ba_tb11, ba_tb12, ba_tb13 });
            lba.Add(new List<TextBox> { ba_tb21, ba_tb22, ba_tb23 });
            lba.Add(new List<TextBox> { ba_tb31, ba_tb32, ba_tb33 });
            var lbb = new List<List<TextBox>>();
            lbb.Add(new List<TextBox> { bb_tb11, bb_tb12, bb_tb13 });
            lbb.Add(new List<TextBox> { bb_tb21, bb_tb22, bb_tb23 });
            lbb.Add(new List<TextBox> { bb_tb31, bb_tb32, bb_tb33 });
            var lbc = new List<List<TextBox>>();
            lbc.Add(new List<TextBox> { bc_tb11, bc_tb12, bc_tb13 });
            lbc.Add(new List<TextBox> { bc_tb21, bc_tb22, bc_tb23 });
            lbc.Add(new List<TextBox> { bc_tb31, bc_tb32, bc_tb33 });
            lb.Add(lba); lb.Add(lbb); lb.Add(lbc);
            //知識・技能
            var lc = new List<List<List<TextBox>>>();
            var lca = new List<List<TextBox>>();
            lca.Add(new List<TextBox> { ca_tb11, ca_tb12, ca_tb13 });
            lca.Add(new List<TextBox> { ca_tb21, ca_tb22, ca_tb23 });
            lca.Add(new List<TextBox> { ca_tb31, ca_tb32, ca_tb33 });
            var lcb = new List<List<TextBox>>();
            lcb.Add(new List<TextBox> { cb_tb11, cb_tb12, cb_tb13 });
            lcb.Add(new List<TextBox> { cb_tb21, cb_tb22, cb_tb23 });
            lcb.Add(new List<TextBox> { cb_tb31, cb_tb32, cb_tb33 });
            var lcc = new List<List<TextBox>>();
            lcc.Add(new List<TextBox> { cc_tb11, cc_tb12, cc_tb13 });
            lcc.Add(new List<TextBox> { cc_tb21, cc_tb22, cc_tb23 });
            lcc.Add(new List<TextBox> { cc_tb31, cc_tb32, cc_tb33 });
            lc.Add(lca); lc.Add(lcb); lc.Add(lcc);
            //ベース
            tbList.Add(la);
            tbList.Add(lb);
            tbList.Add(lc);
        }

        #region コードビハインド

        /// <summary>
        /// Attaches the handlers to every box and then fills the boxes, so SettingData exists
        /// before any typed input is handled.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //イベント追加
            for (int i = 0; i < INPUT_ROW; i++)
            {
                for (int j = 0; j < INPUT_COL; j++)
                {
                    for (int k = 0; k < INPUT_PEVAL; k++)
                    {
                        for (int l = 0; l < INPUT_PORT; l++)
                        {
                            // PreviewTextInput lets each keystroke be checked before the box would
                            // change; GotFocus highlights the current letter.
                            tbList[i][j][k][l].PreviewTextInput += new TextCompositionEventHandler(tb_PreviewTextInput);
                            tbList[i][j][k][l].GotFocus += new RoutedEventHandler(tb_GotFocus);
                        }
                    }
                }
            }

            SetData();
        }

        private void SetData()
        {
            // Re-read from the parent on every call, so Refresh shows whatever the parent holds
            // now rather than this control's earlier list.
            SettingData = _parent.GetData_4();

            for (int i = 0; i < INPUT_ROW; i++)
            {
                for (int j = 0; j < INPUT_COL; j++)
                {
                    for (int k = 0; k < INPUT_PEVAL; k++)
                    {
                        for (int l = 0; l < INPUT_PORT; l++)
                        {
                            // A plain assignment raises none of the attached handlers, so loaded
                            // values are not checked against A–C.
                            tbList[i][j][k][l].Text = SettingData[i][j][k][l];
                        }
                    }  
                }
            }
        }

        /// <summary>
        /// For example, typing "b" in ab_tb31 (group 0, block 1, row 2, position 0) shows "B" and
        /// sets SettingData[0][1][2][0] to "B"; any other character only shows the message, and
        /// neither case lets the box insert the character itself.
        /// </summary>
        private void tb_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var tb = (TextBox)sender;
            // IsMatch looks for A–C anywhere in e.Text, which for a single keystroke is the one
            // typed character.
            var regex = new Regex("[A-Ca-c]");
            string newText = e.Text;

            if (!regex.IsMatch(newText))
            {
                Message.Show("入力は半角「A」、「B」、「C」のみ可能です。", MessageType.Information);
            }
            else
            {
                // Overwrites the whole content, so a box holds one letter whatever the caret
                // position or selection.
                tb.Text = e.Text.ToUpper();

                //SettingData更新
                int k = 0;
                int b = 0, c = 0, d = 0;
                bool flg = false;
                // Linear search for the sender; the flag breaks out of all four loops so b, c, d
                // and k keep the found indices. The handler is attached only to boxes in tbList,
                // so a match is found.
                for (b = 0; b < INPUT_ROW; b++)
                {
                    for (c = 0; c < INPUT_COL; c++)
                    {
                        for (d = 0; d < INPUT_PEVAL; d++)
                        {
                            for (k = 0; k < INPUT_PORT; k++)
                            {
                                if (tbList[b][c][d][k].Equals(sender))
                                {
                                    flg = true;
                                    break;
                                }
                            }
                            if (flg) break;
                        }
                        if (flg) break;
                    }
                    if (flg) break;
                }
                // Stored upper-cased like the box text, so "a" is saved as "A".
                SettingData[b][c][d][k] = e.Text.ToUpper();
            }

            //リストボックスへのテキスト入力イベントをキャンセル
            e.Handled = true;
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
        /// Reloads the boxes from the parent; the handlers attached in Loaded stay in place.
        /// </summary>
        public void Refresh()
        {
            SetData();
        }
    }
}
