/*
 * Builds the header row of a viewpoint score grid, drives the check boxes that collapse or expand
 * each header and its grid columns, and provides Excel cell naming and formatting helpers through
 * NetOffice. MakeHeader reads unit headers from the database and sums full scores per semester and
 * for the whole year. It adds a full and a shrunk panel per header to stkHeader and fills rName,
 * _lstColumnOnOffInfo, maxScores and termBorders. The check-box handlers swap the stkOnN and
 * stkOffN panels and switch three grid columns per header, starting at column 5, on the grid
 * chosen by bInd. They index rName and _lstColumnOnOffInfo, so they depend on MakeHeader having
 * filled both. CalcCellName turns 1-based indices into A1 names, which SetMergeCellStyle uses to
 * address the range it merges.
 */
using Range = NetOffice.ExcelApi.Range;
using FontAwesome.WPF;

using LiveCharts;
using LiveCharts.Wpf;

using Microsoft.WindowsAPICodePack.Dialogs;

using NetOffice;
using NetOffice.ExcelApi;
using NetOffice.ExcelApi.Enums;

using Newtonsoft.Json;

using Lorrelix.Common;
using Lorrelix.DBIO;
using Lorrelix.Model;
using Lorrelix.View.SubT2;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using CheckBox = System.Windows.Controls.CheckBox;

namespace Lorrelix.View
{
    /// <summary>
    /// ViewpointSpreadsheet.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewpointSpreadsheetUser : UserControl
    {
        /// <summary>
        /// セルの名前をＥＸＣＥＬ形式に変換
        /// </summary>
        /// <param name="row">行</param>
        /// <param name="col">列</param>
        /// <returns></returns>
        string CalcCellName(int row, int col)
        {
            // Letter table indexed by a 0-based digit value; every column letter comes from here.
            string[] name = new string[]{ "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M",
                "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z" };

            // Switches to 0-based indices so column 0 maps to "A"; the row is turned back to
            // 1-based when its text is built.
            row--;
            col--;

            // Indices below 1 are clamped, so CalcCellName(0, 0) and CalcCellName(-3, -3) both
            // give "A1".
            if (row < 0)
                row = 0;

            if (col < 0)
                col = 0;

            string row_name = (row + 1).ToString();
            string col_name = string.Empty;

            // Three-letter columns (0-based 702 and up) take their first letter here. For example,
            // 0-based 702 gives (702-676)/676 = 0, so "A", and the whole name becomes "AAA".
            if (701 < col)
                col_name += name[((col - 676) / 676) % 26];

            // Two- and three-letter columns: the first 26 (single-letter) columns, or 702 for
            // three letters, are removed so the remainder counts from "AA" or "AAA". For example,
            // CalcCellName(3, 28) gives col 27, which becomes 1, so name[0] = "A" here and name[1]
            // = "B" below, giving "AB3".
            if (25 < col)
            {
                if (col < 702)
                    col -= 26;
                else if (col < 18252)
                    col -= 702;

                col_name += name[(col / 26) % 26];
            }

            // The last letter is always the remainder mod 26. With col 675 (0-based for "ZZ"),
            // 675/26 = 25 gives "Z" above and 675%26 = 25 gives "Z" here.
            col_name += name[col % 26];

            return col_name + row_name;
        }

        /// <summary>
        /// セルの体裁を整える
        /// </summary>
        /// <param name="sheet">体裁を整える対象のSheet</param>
        /// <param name="iNumber">体裁整形の元になるセルの名前</param>
        /// <param name="oNumber">体裁整形の対象のセルの名前</param> 
        void SetCellStyle ( Worksheet sheet, string iNumber, string oNumber)
        {

        }

        /// <summary>
        /// 結合セルの体裁と結合を行う
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="iRow">体裁を整える際の表示に用いる行</param>
        /// <param name="iCol">体裁を整える際の表示に用いる列</param>
        /// <param name="oRow">書き出し先の行</param>
        /// <param name="oCol">書き出し先の列</param>
        /// <param name="cRow">結合する行数</param>
        /// <param name="cCol">結合する列数</param>
        /// <param name="align">文字列の配置</param>
        void SetMergeCellStyle(NetOffice.ExcelApi.Worksheet sheet, int iRow, int iCol, int oRow, int oCol, int cRow, int cCol, int align)
        {

            // The merge area starts at (oRow, oCol) and spans cRow by cCol cells. For example,
            // oRow=2, oCol=3, cRow=2, cCol=3 gives "C2":"E3".
            var margeRange = sheet.Range(CalcCellName(oRow, oCol), CalcCellName(oRow + cRow - 1, oCol + cCol - 1));

            // The merge happens before the per-cell style loop and the alignment calls, so those
            // later steps act on the merged block.
            margeRange.Merge();

            // Pairs each output cell with the input cell at the same offset from (iRow, iCol), so
            // the source block must be the same size as the target block.
            for (int i = 0; i < cRow; i++)
            {
                for (int j = 0; j < cCol; j++)
                {
                    SetCellStyle(sheet, CalcCellName(iRow + i, iCol + j), CalcCellName(oRow + i, oCol + j));
                }
            }

            // 文字列の配置
            CenteringCell(margeRange);

            // Vertical centering set above is kept in every case. A negative align switches only
            // the horizontal alignment to left, a positive one to right, and zero leaves it
            // centred.
            if (align < 0)
            {
                LeftingCell(margeRange);
            }
            if (0 < align)
            {
                RightingCell(margeRange);
            }
        }

        /// <summary>
        /// セルの結合と体裁をMissingセルに合わせて行う
        /// </summary>
        /// <param name="sheet">影響を及ぼす対象のシート</param>
        /// <param name="iSheet">Missingセルを参照するシート</param>
        /// <param name="bRow">列で固定させたい体裁のブロックを参照する行</param>
        /// <param name="bCol">列で固定させたい体裁のブロックを参照する列</param>
        /// <param name="row">体裁を整える行</param>
        /// <param name="col">体裁を整える列</param>
        /// <param name="rSpace">書き出し先で１観点のブロックが使用する行数</param>
        /// <param name="cSpace">書き出し先で１観点のブロックが使用する列数</param>
        /// <param name="cNumber">観点の列数</param>
        void SetAreaCellStyle (Worksheet sheet, Worksheet iSheet, int bRow, int bCol, int row, int col, int rSpace, int cSpace, int cNumber)
        {
            // The source range is fixed at G11:H11 of iSheet no matter which arguments are passed.
            Range missingRange = iSheet.Range("G" + 11.ToString() + ":" + "H" + 11.ToString());

            // The target is G11:H14 on sheet, four rows tall, so one source row's look is spread
            // over four rows.
            Range fill_range = sheet.Range("G" + 11.ToString() + ":" + "H" + (11 + 3).ToString());

            fill_range.Font.Name = missingRange.Font.Name;
            fill_range.Font.Size = missingRange.Font.Size;
            fill_range.Font.Color = missingRange.Font.Color;

            // Only the outer edges of the whole target range are copied; the inner borders between
            // its cells are left as they were.
            fill_range.Borders[XlBordersIndex.xlEdgeLeft].LineStyle = missingRange.Borders[XlBordersIndex.xlEdgeLeft].LineStyle;
            fill_range.Borders[XlBordersIndex.xlEdgeRight].LineStyle = missingRange.Borders[XlBordersIndex.xlEdgeRight].LineStyle;
            fill_range.Borders[XlBordersIndex.xlEdgeTop].LineStyle = missingRange.Borders[XlBordersIndex.xlEdgeTop].LineStyle;
            fill_range.Borders[XlBordersIndex.xlEdgeBottom].LineStyle = missingRange.Borders[XlBordersIndex.xlEdgeBottom].LineStyle;

            // The fill colour is copied last, after fonts and borders, and does not depend on
            // them.
            fill_range.Interior.Color = missingRange.Interior.Color;
        }

        void SetScoreCellStyle(Worksheet sheet, string oNumber)
        {

        }

        void InitScoreCellStyle(string iNumber)
        {

        }

        void CenteringCell(Range cell)
        {
            // Sets both axes; LeftingCell and RightingCell change only the horizontal one, so a
            // later call to them keeps this vertical centering.
            cell.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            cell.VerticalAlignment = XlVAlign.xlVAlignCenter;
        }

        void LeftingCell(Range cell)
        {
            cell.HorizontalAlignment = XlHAlign.xlHAlignLeft;
        }

        void RightingCell(Range cell)
        {
            cell.HorizontalAlignment = XlHAlign.xlHAlignRight;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Header panels, rName and the column on/off list are built by Init when the control
            // loads, before any check-box event can use them.
            Init();
        }

        /// <summary>
        /// チェックボックスのイベント処理を行う
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkOnXXX_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox chk = sender as CheckBox;

            // Maps the check box name to an index into rName; a negative result means no match,
            // and nothing is recorded.
            int n = GetCheckBoxNameNumber(chk.Name);

            if (-1 < n)
            {
                // The header name is translated into a position in _lstColumnOnOffInfo, so the
                // flag lands on the entry saved for that name rather than on index n.
                int number = JudgeSaveCheckBoxInfoNumber(rName[n]);
                _lstColumnOnOffInfo[number].check = true;
            }
        }

        /// <summary>
        /// 非表示チェックされたときに表示ボタンを表示し、フォームを非表示にする。 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkOnXXX_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox chk = sender as CheckBox;
                // nullチェックが今回は必要
                if (chk == null)
                    return;
                string chkName = chk.Name;
                if (string.IsNullOrWhiteSpace(chkName))
                    return;
                // Strips the five-character "chkOn" prefix, leaving the header number; "chkOn3"
                // gives "3", which then addresses stkOn3, stkOff3 and chkOff3.
                string headerNo = chkName.Substring(5);
                string stkOnName = "stkOn" + headerNo;
                // Panels are looked up by name in stkHeader's namescope. If no panel is found, the
                // whole visual and column switch is skipped.
                StackPanel stk = stkHeader.FindName(stkOnName) as StackPanel;
                if (stk != null)
                {
                    // off状態だったらonを非表示にする
                    stk.Visibility = System.Windows.Visibility.Collapsed;
                    // offを表示する
                    string stkOffName = "stkOff" + headerNo;
                    StackPanel stk2 = stkHeader.FindName(stkOffName) as StackPanel;
                    // Clearing chkOff below leaves the shrunk header ready to be checked again,
                    // which is what brings the full header back.
                    stk2.Visibility = System.Windows.Visibility.Visible;
                    // 一応、checkboxのチェックをはずしておく。
                    string chkOffName = "chkOff" + headerNo;
                    CheckBox chk2 = stkHeader.FindName(chkOffName) as CheckBox;
                    if (chk2 != null)
                    {
                        chk2.IsChecked = false;
                    }

                    // 列も非表示にする
                    int num = int.Parse(headerNo);
                    int colindex = 0;
                    // Each header owns three grid columns starting at column 5. The first two are
                    // hidden here; for header 2 these are columns 8 and 9.
                    for (int i = 0; i < 2; i++)
                    {
                        colindex = 5 + ((num - 1) * 3) + i;
                        if (bInd)
                        {
                            dgvViewPoint.Columns[colindex].Visibility = System.Windows.Visibility.Hidden;
                        }
                        else
                        {
                            dgvViewPoint_IND_OFF.Columns[colindex].Visibility = System.Windows.Visibility.Hidden;
                        }
                        
                    }
                    // The third column of the group (10 for header 2) is made visible, the reverse
                    // of what chkOffXXX_Checked does with it.
                    colindex = 5 + ((num - 1) * 3) + 2;

                    if(bInd)
                        dgvViewPoint.Columns[colindex].Visibility = System.Windows.Visibility.Visible;
                    else
                        dgvViewPoint_IND_OFF.Columns[colindex].Visibility = System.Windows.Visibility.Visible;

                    // Marks entry num-1 with the unchecked box symbol; chkOffXXX_Checked writes
                    // the checked symbol for the same entry.
                    ed.column[num - 1].dArea = "□";
                }
            }
            catch { }

            // Runs after the try block, so a failed panel or column switch still records the check
            // state. An early return inside the try ends the method and skips this step.
            CheckBox chk1 = sender as CheckBox;

            int n = GetCheckBoxNameNumber(chk1.Name);

            if (-1 < n)
            {
                int number = JudgeSaveCheckBoxInfoNumber(rName[n]);
                _lstColumnOnOffInfo[number].check = false;
            }
        }

        /// <summary>
        /// 表示ボタンがチェックされたときに表示ボタンを隠し、フォームを表示する。 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkOffXXX_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox chk = sender as CheckBox;
                // nullチェックが今回は必要
                if (chk == null)
                    return;
                string chkName = chk.Name;
                if (string.IsNullOrWhiteSpace(chkName))
                    return;
                // Strips the six-character "chkOff" prefix; "chkOff3" gives "3".
                string headerNo = chkName.Substring(6);
                string stkOnName = "stkOn" + headerNo;
                StackPanel stk = stkHeader.FindName(stkOnName) as StackPanel;
                if (stk != null)
                {
                    // onを表示する
                    stk.Visibility = System.Windows.Visibility.Visible;
                    // offを非表示にする
                    string stkOffName = "stkOff" + headerNo;
                    StackPanel stk2 = stkHeader.FindName(stkOffName) as StackPanel;
                    stk2.Visibility = System.Windows.Visibility.Collapsed;
                    // 一応、checkboxにチェックをつけておく。
                    string chkOnName = "chkOn" + headerNo;
                    CheckBox chk2 = stkHeader.FindName(chkOnName) as CheckBox;
                    if (chk2 != null)
                    {
                        // Re-checking chkOn restores the full header's check box, the mirror of
                        // chkOnXXX_Unchecked clearing chkOff.
                        chk2.IsChecked = true;
                    }

                    // 列も表示する
                    int num = int.Parse(headerNo);
                    int colindex = 0;
                    // The first column of the header's group is always shown again. For header 1
                    // the group is columns 5, 6 and 7.
                    colindex = 5 + ((num - 1) * 3);

                    if (bInd)
                        dgvViewPoint.Columns[colindex].Visibility = System.Windows.Visibility.Visible;
                    else
                        dgvViewPoint_IND_OFF.Columns[colindex].Visibility = System.Windows.Visibility.Visible;

                    colindex = 5 + ((num - 1) * 3 + 1);

                    // The second column comes back only when bJudgeABC is set; otherwise it stays
                    // Collapsed.
                    if (bJudgeABC)
                    {
                        if (bInd)
                            dgvViewPoint.Columns[colindex].Visibility = System.Windows.Visibility.Visible;
                        else
                            dgvViewPoint_IND_OFF.Columns[colindex].Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        if (bInd)
                            dgvViewPoint.Columns[colindex].Visibility = System.Windows.Visibility.Collapsed;
                        else
                            dgvViewPoint_IND_OFF.Columns[colindex].Visibility = System.Windows.Visibility.Collapsed;
                    }

                    // The third column, which stands in for the group while it is shrunk, is
                    // hidden again.
                    colindex = 5 + ((num - 1) * 3 + 2);

                    if (bInd)
                        dgvViewPoint.Columns[colindex].Visibility = System.Windows.Visibility.Hidden;
                    else
                        dgvViewPoint_IND_OFF.Columns[colindex].Visibility = System.Windows.Visibility.Hidden;

                    // Marks entry num-1 with the checked box symbol, undoing the unchecked marker
                    // written when the header was shrunk.
                    ed.column[num - 1].dArea = "☑";
                }
            }
            catch { }
        }

        /// <summary>
        /// 表示ボタンのチェックが外されたときのイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkOffXXX_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Builds one header per unit, then the term headers, then a year header, and returns the
        /// units' full scores. Slots 0 to 2 of the score arrays hold semesters 1 to 3, and slot 3
        /// holds the year total.
        /// </summary>
        private List<ViewPointHeaderAndFullScoreInfoU> MakeHeader(int headerKind, Lorrelix.Common.SemesterPeriod.SemesterType semesterKind)
        {

            int[] knowledge = new int[4];
            int[] thinking = new int[4];
            int[] independent = new int[4];
            int[] total = new int[4];

            List<ViewPointHeaderAndFullScoreInfoU> iLst = new List<ViewPointHeaderAndFullScoreInfoU>();

            #region 単元名ヘッダー作成

            // ヘッダー情報をDBから取得する。            
            int nSubject = _currentTargetModel.Subject;
            int nSemester = (int)semesterKind;
            int nGrade = _currentTargetModel.Grade;
            int nCurrentNendo = 2023;
            int n = 1;

            // Reads the unit headers for the chosen header kind, subject, semester and grade;
            // every header and total below is built from this list.
            List<ViewPointHeaderInfoForUserDefine> viewPointHeaderForUserDefineList =
            DBOperation.GetViewPointHeaderInfoForUserDefine(headerKind, nSubject, nSemester, nGrade, nCurrentNendo);

            ed.fix.grade = nGrade.ToString() + "年";
            ed.fix.subject = subjectName[nSubject - 1].ToString();
            ed.fix.title = txtMaterial.Text;
            ed.fix.full = FullTextBlock.Text;

            ed.fix.cls = ClassDataGridTextColumn.Header.ToString();
            ed.fix.sex = SexDataGridTextColumn.Header.ToString();
            ed.fix.number = NumberDataGridTextColumn.Header.ToString();
            ed.fix.name = NameDataGridTextColumn.Header.ToString();

            ed.fix.dArea = DisplayAreaTextBlock.Text;
            ed.fix.semester = SemesterTextBlock.Text;
            ed.fix.unit = UnitTextBlock.Text;
            ed.fix.uName = UnitNameTextBlock.Text;
            ed.fix.kind1 = Kind1TextBlock.Text;
            ed.fix.kind2 = Kind2TextBlock.Text;
            ed.fix.kind3 = Kind3TextBlock.Text;
            ed.fix.total = TotalTextBlock.Text;
            ed.fix.perspective = "観点";

            if (rName != null)
                rName = null;

            // Room for one name per unit plus four trailing headers (up to three terms and the
            // year). rName is rebuilt from scratch on each call.
            rName = new string[viewPointHeaderForUserDefineList.Count + 4];

            foreach (ViewPointHeaderInfoForUserDefine viewPointHeaderForUserDefine in viewPointHeaderForUserDefineList)
            {

                int cMax = viewPointHeaderForUserDefine.ChiMax;
                int sMax = viewPointHeaderForUserDefine.ShiMax;
                int iMax = viewPointHeaderForUserDefine.IndMax;
                // The header's total is the sum of its three viewpoint maxima. For example, 10 +
                // 20 + 5 gives 35.
                int tMax = cMax + sMax + iMax;

                //ビューポイント本体の定期テストのためのフルスコアを追加する。
                ViewPointHeaderAndFullScoreInfoU viewPointHeaderAndFullScoreInfo = new ViewPointHeaderAndFullScoreInfoU();
                viewPointHeaderAndFullScoreInfo.Semester = viewPointHeaderForUserDefine.Semester;
                viewPointHeaderAndFullScoreInfo.UnitNumber = viewPointHeaderForUserDefine.UnitNumber.ToString();
                viewPointHeaderAndFullScoreInfo.UnitName = viewPointHeaderForUserDefine.UnitName;
                // n is 1-based and counts the headers created so far, so rName[n - 1] lines up
                // with the header number that CreateHeaderControl receives.
                rName[n - 1] = viewPointHeaderForUserDefine.UnitName;
                viewPointHeaderAndFullScoreInfo.FullScoreKnowledge = cMax;
                viewPointHeaderAndFullScoreInfo.FullScoreThinking = sMax;
                viewPointHeaderAndFullScoreInfo.FullScoreIndependent = iMax;
                viewPointHeaderAndFullScoreInfo.FullScoreTotal = tMax;
                iLst.Add(viewPointHeaderAndFullScoreInfo);

                Panel control;

                if (bJudgeABC)
                {
                    control = CreateHeaderControl(n, viewPointHeaderForUserDefine, cMax, sMax, iMax, tMax);
                }
                else
                {
                    control = CreateHeaderControl_ABC_OFF(n, viewPointHeaderForUserDefine, cMax, sMax, iMax, tMax);
                }

                // Each header adds two children, a full panel and a shrunk panel, whose names the
                // check-box handlers later find.
                stkHeader.Children.Add(control);

                Panel control2 = CreateShrinkedHeaderControl(n, viewPointHeaderForUserDefine);

                stkHeader.Children.Add(control2);

                n++;

                #region 点数の計算
                // Semester 1 to 3 maps to slots 0 to 2. A unit in semester 2 with maxima 10, 20
                // and 5 adds to knowledge[1], thinking[1], independent[1] and total[1] (35).
                int idx = viewPointHeaderForUserDefine.Semester - 1;

                knowledge[idx] += cMax;
                thinking[idx] += sMax;
                independent[idx] += iMax;
                total[idx] += tMax;

                // Every unit also adds to slot 3, so slot 3 is the sum across all semesters.
                knowledge[3] += cMax;
                thinking[3] += sMax;
                independent[3] += iMax;
                total[3] += tMax;
                #endregion
            }

            #region 単元ヘッダーのフルスコア格納用の辞書へ代入

            // Outer keys 1 to 3 are semesters and key 0 is the year. Inner keys 1, 2 and 3 are
            // knowledge, thinking and independent; the totals are not stored here.
            maxScores = new Dictionary<int, Dictionary<int, int>>();

            for (int i = 0; i < 4; i++)
            {
                if (i != 3)
                {
                    maxScores.Add(i + 1, new Dictionary<int, int> { { 1, knowledge[i] }, { 2, thinking[i] }, { 3, independent[i] } });
                }
                else
                {
                    // Slot 3 of the arrays is stored under key 0, not under key 4.
                    maxScores.Add(0, new Dictionary<int, int>() { { 1, knowledge[i] }, { 2, thinking[i] }, { 3, independent[i] } });
                }
            }

            #endregion
            #endregion

            #region スタイルの設定

            // Per-item border settings are read for the grade and subject of
            // CurrentTargetModel.Instance.
            itemBorders = SQliteDatabase.AppMainManeger.GetInstance().GetList(new SQliteDatabase.UserItemSetting()
            {
                Grade = CurrentTargetModel.Instance.Grade,
                Subject = CurrentTargetModel.Instance.Subject
            }
            );

            termBorders = new Dictionary<int, Dictionary<int, BorderScore>>();

            var lst = SQliteDatabase.AppMainManeger.GetInstance().GetList(new SQliteDatabase.UserItemSemesterSetting()
            {
                Grade = CurrentTargetModel.Instance.Grade,
                Subject = CurrentTargetModel.Instance.Subject
            }).ToList();

            // Builds border scores for semester values 0 to 3, each with views 1 to 3, matching
            // settings whose Semester equals the loop value itself.
            for (int i = 0; i < 4; i++)
            {
                var lst2 = lst.Where(s => s.Semester == i);

                Dictionary<int, BorderScore> lst3 = new Dictionary<int, BorderScore>();

                for (int j = 1; j < 4; j++)
                {
                    var q = lst2.Where(s => s.View == j);

                    // When no setting exists for a view, the defaults are AB = 80 and BC = 50.
                    if (q.Count() < 1)
                    {
                        lst3.Add(j, new BorderScore()
                        {
                            AB = 80,
                            BC = 50
                        });
                    }
                    else
                    {
                        var q2 = q.First();

                        // Only the first matching setting is used. A null boundary falls back to
                        // the same 80 and 50 defaults, so each view always has both values.
                        lst3.Add(j, new BorderScore()
                        {
                            AB = q2.AbBoundary ?? 80,
                            BC = q2.BcBoundary ?? 50
                        });
                    }
                }

                termBorders.Add(i, lst3);
            }

            // The number of units is recorded only when the whole year is selected.
            if (eSemester == Lorrelix.Common.SemesterPeriod.SemesterType.Year)
                sAllTermNumber = viewPointHeaderForUserDefineList.Count;

            int knowledgeIndex = 0;
            int independentIndex = 3;

            // The initial values above are replaced by the out values, which decide which term
            // headers (indices into schName and the sum arrays) are created.
            SetTerminateColHeaderRange(out knowledgeIndex, out independentIndex);

            // Term headers continue the numbering n after the units. For example, with 4 units and
            // a range of 0 to 3, terms get numbers 5 to 7.
            for (int i = knowledgeIndex; i < independentIndex; i++)
            {
                string[] array = schName;
                rName[n - 1] = array[i];

                Panel control;

                if (bJudgeABC)
                {
                    control = CreateTerminateHeaderControl(n, array[i], knowledge[i], thinking[i], independent[i], total[i]);
                }
                else
                {
                    control = CreateTerminateHeaderControl_ABC_OFF(n, array[i], knowledge[i], thinking[i], independent[i], total[i]);
                }

                stkHeader.Children.Add(control);


                Panel control2 = CreateShrinkedTerminateHeaderControl(n, array[i]);

                stkHeader.Children.Add(control2);

                n++;
            }

            {
                string[] array = schName;
                // The year header always follows, using schName[3] and the slot-3 sums.
                rName[n - 1] = array[3];

                Panel control;

                if (bJudgeABC)
                {
                    control = CreateTerminateHeaderControl(n, array[3], knowledge[3], thinking[3], independent[3], total[3]);
                }
                else
                {
                    control = CreateTerminateHeaderControl_ABC_OFF(n, array[3], knowledge[3], thinking[3], independent[3], total[3]);
                }

                stkHeader.Children.Add(control);

                Panel control2 = CreateShrinkedTerminateHeaderControl(n, array[3]);

                stkHeader.Children.Add(control2);
                n++;

                // On first use every header starts as shown, with number equal to its position.
                // Count + 4 entries are added even when fewer term headers were built.
                if (_lstColumnOnOffInfo.Count == 0)
                {
                    for (int i = 0; i < (viewPointHeaderForUserDefineList.Count + 4); i++)
                    {
                        _lstColumnOnOffInfo.Add(new ColumnOnOffInfo()
                        {
                            check = true,
                            name = rName[i],
                            number = i
                        });
                    }
                }
                else
                {
                    // On later calls the saved check flags are kept and only each entry's number
                    // is resolved again from the header name, for the n - 1 headers just created.
                    for (int i = 0; i < n - 1; i++)
                    {
                        int number = JudgeSaveCheckBoxInfoNumber(rName[i]);
                        _lstColumnOnOffInfo[i].number = number;
                    }
                }
            }
            #endregion
            // Only unit headers are returned; term and year totals are kept in maxScores.
            return iLst;
        }
    }
}
