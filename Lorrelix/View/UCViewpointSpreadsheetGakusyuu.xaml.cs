/*
 * Drives a WPF user control that shows a score grid under a scrolling column header, and formats
 * merged cells of a NetOffice worksheet. On load it goes on only when the current target's
 * material is GakusyuunoTassei. It then fills the grade and subject labels, ties the header's
 * horizontal scrolling to the grid, and redisplays the sheet. The redisplay also runs whenever the
 * loaded control becomes visible again. MakeHeader reads unit headers and full scores from the
 * database and adds a full and a shrunken header panel for each unit, for each term slot and for
 * the year. It also fills the shared rName, maxScores, termBorders and ed state. The chkOn and
 * chkOff handlers collapse or expand one header's block of five grid columns and record the choice
 * in ed and _lstColumnOnOffInfo, using the names and positions MakeHeader set up.
 */
using Lorrelix.Common;
using Lorrelix.Model;
using Lorrelix.ScrollControl;
using Lorrelix.View.SubT2;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lorrelix.View
{
    public partial class ViewpointSpreadsheetGakusyuu : UserControl
    {
        /// <summary>
        /// Builds an A1-style cell reference from a 1-based row and column. The column becomes
        /// zero-based and is turned into one to three letters. Example: CalcCellName(3, 28) gives
        /// row 2 and col 27. That is over 25 and under 702, so col becomes 1, which yields "A" then
        /// "B", and the result is "AB3".
        /// </summary>
        private string CalcCellName(int row, int col)
        {
            string[] alphabet = { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z" };
            // Both indexes shift to zero-based before clamping, so an input of 0 and an input of 1
            // both map to the first row or column.
            row--;
            col--;
            if (row < 0) row = 0;
            if (col < 0) col = 0;

            // 行は1始まり
            string sRowName = (row + 1).ToString();

            // 列名
            string sColName = string.Empty;
            // 3桁目の列処理。col == 702の場合は"AAA"であるが、列名の処理では26(0の26進数)であるため特別に処理する。
            if (col > (26 * 26) + 25)
            {
                // For col 702 this is (702 - 676) / 676 = 0, so the leading letter is "A".
                sColName += alphabet[((col - 676) / 676) % 26];
            }
            if (col > 25)
            {
                // 最低限の処理
                // - col == 26 => 27
                // - col == 702 => 703 (1つ目の"AAA"の処理)
                if (col < (26 * 26) + 26)
                {
                    // Columns 26 to 701 take two letters. Subtracting 26 leaves the first letter's
                    // index times 26 plus the last letter's index, so col 26 becomes 0 and yields
                    // "AA".
                    col -= 26;
                }
                else if (col < (26 * 26) * (26 + 1))
                {
                    // For three-letter columns the 702 one- and two-letter columns are removed
                    // first. Col 702 becomes 0, so the middle and last letters are both "A" and
                    // the name is "AAA".
                    col -= (26 * 26) + 26;
                }

                // The middle (or first) letter comes from the quotient by 26, wrapped into the
                // 26-letter table.
                sColName += alphabet[(col / 26) % 26];
            }
            // The last letter is always added. Below col 26 it is the only letter, so col 0 gives
            // "A".
            sColName += alphabet[col % 26];

            return sColName + sRowName;
        }

        /// <summary>
        /// Receives the source and destination references of one cell of a merged block;
        /// SetMergeCellStyle calls it once for each cell in the block.
        /// </summary>
        private void SetCellStyle(NetOffice.ExcelApi.Worksheet sheet, string iNumber, string oNumber)
        {
        }

        /// <summary>
        /// Merges the cRow by cCol block whose top-left cell is (oRow, oCol). Each cell is passed
        /// to SetCellStyle with its matching cell at the same offset from (iRow, iCol), and then
        /// the merged range is aligned. An align below zero means left, above zero means right, and
        /// zero keeps it centered. Example: oRow 2, oCol 3, cRow 2, cCol 2 merges "C2" to "D3".
        /// </summary>
        private void SetMergeCellStyle(NetOffice.ExcelApi.Worksheet sheet, int iRow, int iCol, int oRow, int oCol, int cRow, int cCol, int align)
        {
            // The end cell subtracts one from each count because the start cell is part of the
            // block.
            NetOffice.ExcelApi.Range col = sheet.Range(CalcCellName(oRow, oCol), CalcCellName(oRow + cRow - 1, oCol + cCol - 1));
            col.Merge();
            for (int row = 0; row < cRow; row++)
            {
                for (int column = 0; column < cCol; column++)
                {
                    SetCellStyle(sheet, CalcCellName(iRow + row, iCol + column), CalcCellName(oRow + row, oCol + column));
                }
            }

            // Centering runs first on both axes, so a later left or right choice replaces only the
            // horizontal setting and the vertical centering stays.
            CenteringCell(col);
            if (align < 0)
            {
                LeftingCell(col);
            }
            if (align > 0)
            {
                RightingCell(col);
            }
        }

        private void SetScoreCellStyle(NetOffice.ExcelApi.Worksheet sheet, string oNumber)
        {
        }

        private void InitScoreCellStyle(string iNumber)
        {
        }

        private void CenteringCell(NetOffice.ExcelApi.Range cell)
        {
            cell.HorizontalAlignment = NetOffice.ExcelApi.Enums.XlHAlign.xlHAlignCenter;
            cell.VerticalAlignment = NetOffice.ExcelApi.Enums.XlVAlign.xlVAlignCenter;
        }
        private void LeftingCell(NetOffice.ExcelApi.Range cell)
        {
            cell.HorizontalAlignment = NetOffice.ExcelApi.Enums.XlHAlign.xlHAlignLeft;
        }
        private void RightingCell(NetOffice.ExcelApi.Range cell)
        {
            cell.HorizontalAlignment = NetOffice.ExcelApi.Enums.XlHAlign.xlHAlignRight;
        }

        /// <summary>
        /// Runs when the control loads. The wait cursor covers the whole setup, and the finally
        /// block clears it even when the material check returns early or an exception is caught.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                // Both sides are cast to int, so the material enumerations are compared by their
                // underlying numbers. Any other material leaves the control without header or
                // data.
                if ((int)_currentTargetModel.Material != (int)DBOperation.BasicMaterial.GakusyuunoTassei)
                {
                    return;
                }

                this.Init();
                List<Object> elements = new List<Object>();
                // The parent of the header ScrollViewer and the grid are synchronized
                // horizontally, so sliding one moves the other and the headers stay above their
                // columns.
                elements.Add(scrViewerHeader.Parent);
                elements.Add(dgvViewPoint);
                // dgvViewPointの所にScrollViewerかDataGridを配置する
                _scrollSynchronizer = new DataGridScrollSynchronizer(elements,
                                                                    SynchronizeDirection.Horizontal);
                ReDisplayViewPointSheetG();
            }
            catch (Exception ex)
            {
                // The user sees the exception text after a fixed prefix, while the whole exception
                // object goes to the log.
                string strErrMessage = "例外が発生しました。\r\n" + ex.Message;
                SQliteDatabase.Log.Error(ex);
                Dialog.Message.Show(strErrMessage, Dialog.MessageType.Information);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Requiring IsLoaded keeps this from running before UserControl_Loaded has done Init
            // and the scroll setup. Only a change to visible triggers a redisplay.
            if (this.IsLoaded && (Boolean)e.NewValue == true)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                ReDisplayViewPointSheetG();
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Fires when a chkOn checkbox becomes checked, including when chkOffXXX_Checked sets it
        /// from code. A name number of -1 or lower is ignored. Otherwise the header name in rName
        /// at that index is looked up in the saved on/off list and marked as on.
        /// </summary>
        private void chkOnXXX_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox chk = sender as CheckBox;
            int intNum = this.GetCheckBoxNameNumber(chk.Name);

            if (intNum > -1)
            {
                // rName holds header names in column order as MakeHeader filled it, so the number
                // taken from the checkbox name must follow that order.
                int intNumber = this.JudgeSaveCheckBoxInfoNumber(rName[intNum]);
                _lstColumnOnOffInfo[intNumber].check = true;
            }
        }

        private void chkOnXXX_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox chk = sender as CheckBox;

                if (chk == null)  // nullになる場合があるみたい。
                {
                    return;
                }

                string strChkName = chk.Name;
                if (string.IsNullOrWhiteSpace(strChkName))
                {
                    return;
                }
                // Checkbox names are "chkOn" followed by the column number, so dropping the first
                // five characters leaves that number; "chkOn3" gives "3".
                string strNum = strChkName.Substring(5);
                string strStackName = "stkOn" + strNum;
                StackPanel stk = stkHeader.FindName(strStackName) as StackPanel;
                if (stk != null)
                {
                    stk.Visibility = Visibility.Collapsed;
                    string strStackName2 = "stkOff" + strNum;
                    StackPanel stk2 = stkHeader.FindName(strStackName2) as StackPanel;
                    stk2.Visibility = Visibility.Visible;
                    string strStackChkName = "chkOff" + strNum;
                    CheckBox chk2 = stkHeader.FindName(strStackChkName) as CheckBox;
                    if (chk2 != null)
                    {
                        // Clearing chkOff raises its Unchecked event, not chkOffXXX_Checked, so
                        // the expand path is not re-entered from here.
                        chk2.IsChecked = false;
                    }

                    // A non-numeric suffix makes int.Parse throw. The catch logs it, and the
                    // on/off list below is still updated.
                    int intCount = int.Parse(strNum);
                    int intColumnCount = 0;

                    for (int ii = 0; ii < 4; ii++)
                    {
                        // Columns 0 to 4 come before the header blocks, and each header owns five
                        // columns, so header N starts at 5 + (N - 1) * 5. Example: N = 2 hides
                        // columns 10 to 13 and shows column 14.
                        intColumnCount = 5 + (intCount - 1) * 5 + ii;
                        dgvViewPoint.Columns[intColumnCount].Visibility = Visibility.Hidden;
                    }
                    intColumnCount = 5 + (intCount - 1) * 5 + 4;
                    // Only the fifth column of the block stays visible while the header is
                    // collapsed.
                    dgvViewPoint.Columns[intColumnCount].Visibility = Visibility.Visible;

                    // ed.column is zero-based, hence N - 1. The empty box mark records the
                    // collapsed state in the export data.
                    ed.column[intCount - 1].dArea = "□";

                }
            }
            catch (Exception ex)
            {
                SQliteDatabase.Log.Error(ex);
            }

            // This runs after the try block completes or after a logged exception, but not after
            // the early returns above.
            CheckBox chkOff = sender as CheckBox;
            int intNumOff = this.GetCheckBoxNameNumber(chkOff.Name);

            if (intNumOff > -1)
            {
                int intNumber = this.JudgeSaveCheckBoxInfoNumber(rName[intNumOff]);
                _lstColumnOnOffInfo[intNumber].check = false;
            }
        }

        /// <summary>
        /// Expands one header's column group when its chkOff checkbox is checked; it reverses what
        /// chkOnXXX_Unchecked does.
        /// </summary>
        private void chkOffXXX_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox chk = sender as CheckBox;

                if (chk == null)  // nullになる場合があるみたい。
                {
                    return;
                }

                string strChkName = chk.Name;
                if (string.IsNullOrWhiteSpace(strChkName))
                {
                    return;
                }
                // "chkOff" is six characters long, so the column number starts at index 6.
                string strNum = strChkName.Substring(6);
                string strStackName = "stkOn" + strNum;
                StackPanel stk = stkHeader.FindName(strStackName) as StackPanel;
                if (stk != null)
                {
                    stk.Visibility = Visibility.Visible;
                    string strStackName2 = "stkOff" + strNum;
                    StackPanel stk2 = stkHeader.FindName(strStackName2) as StackPanel;
                    stk2.Visibility = Visibility.Collapsed;
                    string strStackChkName = "chkOn" + strNum;
                    CheckBox chk2 = stkHeader.FindName(strStackChkName) as CheckBox;
                    if (chk2 != null)
                    {
                        // Checking chkOn raises chkOnXXX_Checked when its state changes, and that
                        // handler marks the column as on in _lstColumnOnOffInfo. This handler does
                        // not touch that list itself.
                        chk2.IsChecked = true;
                    }

                    int intCount = int.Parse(strNum);
                    int intColumnCount = 0;

                    // With ABC judgment on, the first four columns of the block show and the fifth
                    // hides. With it off, only the first three show, so the fourth column appears
                    // only in ABC mode. Example: N = 1 with ABC off shows columns 5 to 7 and hides
                    // 8 and 9.
                    if (_parent.ParameterViewpointSpreadsheet.DisplayABCJudgment)
                    {
                        for (int ii = 0; ii < 4; ii++)
                        {
                            intColumnCount = 5 + (intCount - 1) * 5 + ii;
                            dgvViewPoint.Columns[intColumnCount].Visibility = Visibility.Visible;
                        }
                        intColumnCount = 5 + (intCount - 1) * 5 + 4;
                        dgvViewPoint.Columns[intColumnCount].Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        for (int ii = 0; ii < 3; ii++)
                        {
                            intColumnCount = 5 + (intCount - 1) * 5 + ii;
                            dgvViewPoint.Columns[intColumnCount].Visibility = Visibility.Visible;
                        }
                        intColumnCount = 5 + (intCount - 1) * 5 + 3;
                        dgvViewPoint.Columns[intColumnCount].Visibility = Visibility.Hidden;

                        intColumnCount = 5 + (intCount - 1) * 5 + 4;
                        dgvViewPoint.Columns[intColumnCount].Visibility = Visibility.Hidden;
                    }


                    // The checked mark records the expanded state in the export data.
                    ed.column[intCount - 1].dArea = "☑";

                }
            }
            catch (Exception ex)
            {
                SQliteDatabase.Log.Error(ex);
            }
        }

        private void chkOffXXX_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        private void Init()
        {
            int nGrade = _currentTargetModel.Grade;
            // Only grades 1 to 3 are shown as numbers; anything else gets a placeholder.
            if (nGrade <= 0 || nGrade > 3)
            {
                txtGrade.Text = "?年";
            }
            else
            {
                txtGrade.Text = nGrade.ToString() + "年";
            }

            // Subject is a 1-based code mapped onto SubjectString indexes 0 to 4, so subject 1
            // shows SubjectString[0] and codes outside 1 to 5 show a placeholder.
            int nSubject = _currentTargetModel.Subject - 1;
            if (nSubject < 0 || nSubject > 4)
            {
                txtSubject.Text = "??";
            }
            else
            {
                txtSubject.Text = Common.Const.SubjectString[nSubject].ToString();
            }
        }

        /********************************/
        /* Excelに出力先のヘッダ情報作成 */
        /******************************/
        /// <summary>
        /// HeaderAreaでのDataGridの作成
        /// </summary>
        /// <param name="headerKind">表示内容（単元、意識調査、自己評価）</param>
        /// <returns>観点表Excel情報クラスのリスト</returns>
        private List<ViewPointHeaderAndFullScoreInfoG> MakeHeader(int headerKind, SemesterPeriod.SemesterType semesterKind)
        {
            int kaiso = -1;
            // Each array has one slot per term at indexes 0 to 2 and the year total at index 3.
            // The arrays are filled by position, not by their names. The Knowl, Think and Term set
            // takes surface scores, the Surf set takes backside scores, and the Back set takes the
            // surface plus backside totals.
            int[] sumEyeTermKnowl = new int[4];
            int[] sumEyeTermThink = new int[4];
            int[] sumEyeTermTerm = new int[4];
            int[] sumEyeTermSurfKnowl = new int[4];
            int[] sumEyeTermSurfThink = new int[4];
            int[] sumEyeTermSurfTotal = new int[4];
            int[] sumEyeTermBackKnowl = new int[4];
            int[] sumEyeTermBackThink = new int[4];
            int[] sumEyeTermBackTotal = new int[4];

            List<ViewPointHeaderAndFullScoreInfoG> lst = new List<ViewPointHeaderAndFullScoreInfoG>();
            var material = DBOperation.BasicMaterial.GakusyuunoTassei;
            int subject = _currentTargetModel.Subject;
            int semester = (int)semesterKind;
            int grade = _currentTargetModel.Grade;
            // The year passed to the header query is a fixed literal, not read from the current
            // target.
            int year = 2023;

            // count is the 1-based column number shared by unit, term and year headers. It is
            // passed to each header control and picks the slot rName[count - 1].
            int count = 1;

            //観点名の内容を取ってくるDBテーブルから取るようになったので、statWnd固定の値を使わずに、returnで返す様にした

            List<DBIO.ViewPointHeaderInfoForSingakusya> lstVPHeader
                = DBOperation.GetViewPointHeaderInfoForSingakusya(headerKind, material, subject, semester, grade, year);

            // ed.fix copies the captions of the on-screen labels and grid columns for export.
            // subjectName is indexed with the 1-based subject minus one.
            ed.fix.grade = grade.ToString() + "年";
            ed.fix.subject = subjectName[subject - 1].ToString();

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
            ed.fix.surface = SurfaceTextBlock.Text;
            ed.fix.kind1 = Kind1TextBlock.Text;
            ed.fix.kind2 = Kind2TextBlock.Text;
            ed.fix.total = TotalTextBlock.Text;
            ed.fix.perspective = "観点";

            // rName is rebuilt on every call with one slot per unit plus four for the term and
            // year columns. Any slot the term loop below does not reach stays null.
            if (rName != null) rName = null;
            rName = new string[lstVPHeader.Count + 4];
            #region

            /**** 列ヘッダ型情報作成処理 *************************************************/

            foreach (DBIO.ViewPointHeaderInfoForSingakusya viewpointHeaderInfo in lstVPHeader)
            {
                // 「単元」の場合、出力帳票用の単元コードを別途貰う必要あり。
                // 「単元」以外の場合は出力帳票用の単元コードは「000000」
                /****************************************/
                /* 出力帳票用の単元コードを取る *********/
                /**************************************/
                string[] printCode = DBOperation.GetPrintCodeFromBasicCode(viewpointHeaderInfo.BasicCode, viewpointHeaderInfo.UnitOrder);

                /***********************/
                /* 観点や素点を設定する */
                /*********************/
                string sPrintCode0 = printCode[0];
                // printCode[0] selects the surface full scores and printCode[1] the backside full
                // scores for the same BasicCode.
                List<DBIO.ViewPointFullScore> viewpointFullScoreSurface = DBOperation.GetViewPointFullScore(viewpointHeaderInfo.BasicCode, sPrintCode0);

                string sPrintCode1 = printCode[1];
                List<DBIO.ViewPointFullScore> viewpointFullScoreBackside = DBOperation.GetViewPointFullScore(viewpointHeaderInfo.BasicCode, sPrintCode1);

                int intFullScoreSuefaceKnowledge = 0;
                int intFullScoreSuefaceThinking = 0;

                // Only rows whose view is "知" or "思" are summed, and any other view is ignored.
                // Example: surface rows 知 30, 思 20 and 知 10 give knowledge 40, thinking 20 and
                // total 60.
                foreach (DBIO.ViewPointFullScore info in viewpointFullScoreSurface)
                {
                    if (info.View == "知")
                    {
                        intFullScoreSuefaceKnowledge += info.FullScore;
                    }
                    else if (info.View == "思")
                    {
                        intFullScoreSuefaceThinking += info.FullScore;
                    }
                }
                int intFullScoreSuefaceTotal = intFullScoreSuefaceKnowledge + intFullScoreSuefaceThinking;

                int intFullScoreBacksideKnowledge = 0;
                int intFullScoreBacksideThinking = 0;

                foreach (DBIO.ViewPointFullScore info in viewpointFullScoreBackside)
                {
                    if (info.View == "知")
                    {
                        intFullScoreBacksideKnowledge += info.FullScore;
                    }
                    else if (info.View == "思")
                    {
                        intFullScoreBacksideThinking += info.FullScore;
                    }
                }
                int intFullScoreBacksideTotal = intFullScoreBacksideKnowledge + intFullScoreBacksideThinking;

                // The combined scores add surface and backside for each view, and the grand total
                // adds both views.
                int intFullScoreTotalKnowledge = intFullScoreSuefaceKnowledge + intFullScoreBacksideKnowledge;
                int intFullScoreTotalThinking = intFullScoreSuefaceThinking + intFullScoreBacksideThinking;
                int intFullScoreTotalTotal = intFullScoreTotalKnowledge + intFullScoreTotalThinking;


                /*****************/
                /* 属性情報を設定 */
                /***************/
                ViewPointHeaderAndFullScoreInfoG infoAdd = new ViewPointHeaderAndFullScoreInfoG();
                infoAdd.BasicCode = viewpointHeaderInfo.BasicCode;
                infoAdd.Semester = viewpointHeaderInfo.Semester;
                infoAdd.UnitNumber = viewpointHeaderInfo.UnitNumber;
                infoAdd.UnitOrder = viewpointHeaderInfo.UnitOrder;
                infoAdd.UnitName = viewpointHeaderInfo.UnitName;

                // The unit name goes into rName at the same zero-based position as its header
                // column.
                rName[count - 1] = viewpointHeaderInfo.UnitName;

                infoAdd.FullScoreSurfaceKnowledge = intFullScoreSuefaceKnowledge;
                infoAdd.FullScoreSurfaceThinking = intFullScoreSuefaceThinking;
                infoAdd.FullScoreSurfaceTotal = intFullScoreSuefaceTotal;

                infoAdd.FullScoreBacksideKnowledge = intFullScoreBacksideKnowledge;
                infoAdd.FullScoreBacksideThinking = intFullScoreBacksideThinking;
                infoAdd.FullScoreBacksideTotal = intFullScoreBacksideTotal;

                infoAdd.FullScoreTotalKnowledge = intFullScoreTotalKnowledge;
                infoAdd.FullScoreTotalThinking = intFullScoreTotalThinking;
                infoAdd.FullScoreTotalTotal = intFullScoreTotalTotal;

                lst.Add(infoAdd);

                // columnヘッダー：通常時のヘッダーの作成
                Panel branch;
                // This setting picks one of two header layouts; it must agree with the column
                // visibility chosen in chkOffXXX_Checked.
                if (_parent.ParameterViewpointSpreadsheet.DisplayABCJudgment)
                {

                    branch = CreateHeaderControl(
                    count,
                    viewpointHeaderInfo,
                    intFullScoreSuefaceKnowledge,
                    intFullScoreSuefaceThinking,
                    intFullScoreSuefaceTotal,

                    intFullScoreBacksideKnowledge,
                    intFullScoreBacksideThinking,
                    intFullScoreBacksideTotal,

                    intFullScoreTotalKnowledge,
                    intFullScoreTotalThinking,
                    intFullScoreTotalTotal
                    );
                }
                else
                {
                    branch = CreateHeaderControl_ABC_OFF(
                    count,
                    viewpointHeaderInfo,
                    intFullScoreSuefaceKnowledge,
                    intFullScoreSuefaceThinking,
                    intFullScoreSuefaceTotal,

                    intFullScoreBacksideKnowledge,
                    intFullScoreBacksideThinking,
                    intFullScoreBacksideTotal,

                    intFullScoreTotalKnowledge,
                    intFullScoreTotalThinking,
                    intFullScoreTotalTotal
                    );

                }
                // Every column adds its full header and then its shrunken header, so stkHeader
                // holds the panels in pairs in column order.
                stkHeader.Children.Add(branch);

                // 列ヘッダー最小化時の列ヘッダーの作成
                Panel shrinkBranch = CreateShrinkedHeaderControl(count, viewpointHeaderInfo);
                stkHeader.Children.Add(shrinkBranch);

                count++;

                // A Semester of 0 or below gives a negative index, and that unit is left out of
                // every term and year sum.
                kaiso = viewpointHeaderInfo.Semester - 1; //1学期は０で参照させる。
                if (kaiso >= 0)
                {
                    // eyetermの下に観点
                    sumEyeTermKnowl[kaiso] += intFullScoreSuefaceKnowledge;
                    sumEyeTermThink[kaiso] += intFullScoreSuefaceThinking;
                    sumEyeTermTerm[kaiso] += intFullScoreSuefaceTotal;
                    sumEyeTermSurfKnowl[kaiso] += intFullScoreBacksideKnowledge;
                    sumEyeTermSurfThink[kaiso] += intFullScoreBacksideThinking;
                    sumEyeTermSurfTotal[kaiso] += intFullScoreBacksideTotal;
                    sumEyeTermBackKnowl[kaiso] += intFullScoreTotalKnowledge;
                    sumEyeTermBackThink[kaiso] += intFullScoreTotalThinking;
                    sumEyeTermBackTotal[kaiso] += intFullScoreTotalTotal;

                    // 年間を作成する
                    sumEyeTermKnowl[3] += intFullScoreSuefaceKnowledge;
                    sumEyeTermThink[3] += intFullScoreSuefaceThinking;
                    sumEyeTermTerm[3] += intFullScoreSuefaceTotal;
                    sumEyeTermSurfKnowl[3] += intFullScoreBacksideKnowledge;
                    sumEyeTermSurfThink[3] += intFullScoreBacksideThinking;
                    sumEyeTermSurfTotal[3] += intFullScoreBacksideTotal;
                    sumEyeTermBackKnowl[3] += intFullScoreTotalKnowledge;
                    sumEyeTermBackThink[3] += intFullScoreTotalThinking;
                    sumEyeTermBackTotal[3] += intFullScoreTotalTotal;
                }
            }

            // 最大得点の設定
            // 1の知識 2の思考 0の年間
            maxScores = new Dictionary<int, Dictionary<int, int>>();
            for (int i = 0; i < 4; i++)
            {
                if (i != 3)
                {
                    maxScores.Add(i + 1, new Dictionary<int, int>() { { 1, sumEyeTermBackKnowl[i] }, { 2, sumEyeTermBackThink[i] } });
                }
                else
                {
                    // 0は年間
                    maxScores.Add(0, new Dictionary<int, int>() { { 1, sumEyeTermBackKnowl[i] }, { 2, sumEyeTermBackThink[i] } });
                }
            }

            //初期状態で表示するのはA評価かB評価かを設定する
            //指定されたしきい値に設定する
            //しきい値がない場合の暫定値の作成

            termBorders = new Dictionary<int, Dictionary<int, BorderScore>>();
            // Boundaries are read for the grade and subject of CurrentTargetModel.Instance, a
            // separate reference from the _currentTargetModel field used elsewhere here.
            var ps = SQliteDatabase.AppMainManeger.GetInstance().GetList<SQliteDatabase.PrintSemesterSetting>(new SQliteDatabase.PrintSemesterSetting()
            {
                Grade = Model.CurrentTargetModel.Instance.Grade,
                Subject = Model.CurrentTargetModel.Instance.Subject,
            });
            // termBorders uses the stored Semester values 0 to 3 as keys, each holding views 1 to
            // 3. These keys are not the same as the maxScores keys, where 0 is the year.
            for (int i = 0; i < 4; i++)
            {
                var termS0 = ps.Where(s => s.Semester == i);
                var vbs = new Dictionary<int, BorderScore>();
                for (int j = 1; j < 4; j++)
                {
                    var termS = termS0.Where(s => s.View == j);
                    // A view with no stored row falls back to AB 80 and BC 50. When rows exist
                    // only the first counts, and each null boundary falls back to its own default.
                    if (termS.Count() < 1)
                    {
                        //条件に合わないデフォルトの設定
                        vbs.Add(j, new BorderScore() { AB = 80, BC = 50 });
                    }
                    else
                    {
                        var i2set = termS.First();
                        vbs.Add(j, new BorderScore() { AB = i2set.AbBoundary ?? 80, BC = i2set.BcBoundary ?? 50 });
                    }
                }
                termBorders.Add(i, vbs);
            }

            // sAllTermNumber is set only when eSemester is All, and then equals the number of unit
            // headers.
            if (eSemester == SemesterPeriod.SemesterType.All) sAllTermNumber = lstVPHeader.Count;
#endregion
            #region

            /************/
            /* ４1 , 2学期列ヘッダー */
            /**********/
            // ３学期制の場合 0
            // ２学期制の場合 ０、１が１学期、２が２学期
            int acol = 0;
            int acol2 = 3;

            // Both indexes are out parameters, so the start values above are always replaced. The
            // loop builds one summary column for each slot from acol up to, but not including,
            // acol2.
            SetTerminateColHeaderRange(out acol, out acol2);
            // ４１学期制 ０、１　１学期　２　２　学期　３　年間
            // ３学期制　　　０から２　　０１２１学期、２年間
            // ２学期制　　　０から２　　０、１１学期、２年間
            for (int ii = acol; ii < acol2; ii++)
            {
                // schName gives the caption for slot ii, and the same slot of each sum array
                // supplies its scores.
                string[] schwnd = schName;
                rName[count - 1] = schwnd[ii];

                // 「1学期」及び「2学期」の合計
                Panel branchEyeTerm;
                if (_parent.ParameterViewpointSpreadsheet.DisplayABCJudgment)
                {

                    branchEyeTerm = CreateTerminateHeaderControl(
                   count,
                   schwnd[ii],
                   sumEyeTermKnowl[ii],
                   sumEyeTermThink[ii],
                   sumEyeTermTerm[ii],

                   sumEyeTermSurfKnowl[ii],
                   sumEyeTermSurfThink[ii],
                   sumEyeTermSurfTotal[ii],

                   sumEyeTermBackKnowl[ii],
                   sumEyeTermBackThink[ii],
                   sumEyeTermBackTotal[ii]
                   );
                }
                else
                {
                    branchEyeTerm = CreateTerminateHeaderControl_ABC_OFF(
                   count,
                   schwnd[ii],
                   sumEyeTermKnowl[ii],
                   sumEyeTermThink[ii],
                   sumEyeTermTerm[ii],

                   sumEyeTermSurfKnowl[ii],
                   sumEyeTermSurfThink[ii],
                   sumEyeTermSurfTotal[ii],

                   sumEyeTermBackKnowl[ii],
                   sumEyeTermBackThink[ii],
                   sumEyeTermBackTotal[ii]
                   );

                }
                stkHeader.Children.Add(branchEyeTerm);


                //　列ヘッダー縮小時のヘッダーの作成
                Panel shrinkBranchEyeTerm = CreateShrinkedTerminateHeaderControl(count, schwnd[ii]);
                stkHeader.Children.Add(shrinkBranchEyeTerm);

                count++;
            }

            /**************/
            /* 年間列ヘッダー */
            /************/
            {
                string[] schwnd = schName;
                // The year column always uses slot 3 of schName and of the sum arrays, whatever
                // range the term loop covered.
                rName[count - 1] = schwnd[3];

                // 年間の合計
                Panel branchYear;
                if (_parent.ParameterViewpointSpreadsheet.DisplayABCJudgment)
                {

                    branchYear = CreateTerminateHeaderControl(
                   count,
                   schwnd[3],
                   sumEyeTermKnowl[3],
                   sumEyeTermThink[3],
                   sumEyeTermTerm[3],

                   sumEyeTermSurfKnowl[3],
                   sumEyeTermSurfThink[3],
                   sumEyeTermSurfTotal[3],

                   sumEyeTermBackKnowl[3],
                   sumEyeTermBackThink[3],
                   sumEyeTermBackTotal[3]
                   );
                }
                else
                {
                    branchYear = CreateTerminateHeaderControl_ABC_OFF(
                   count,
                   schwnd[3],
                   sumEyeTermKnowl[3],
                   sumEyeTermThink[3],
                   sumEyeTermTerm[3],

                   sumEyeTermSurfKnowl[3],
                   sumEyeTermSurfThink[3],
                   sumEyeTermSurfTotal[3],

                   sumEyeTermBackKnowl[3],
                   sumEyeTermBackThink[3],
                   sumEyeTermBackTotal[3]
                   );

                }

                stkHeader.Children.Add(branchYear);

                //　列ヘッダー縮小時のヘッダーの作成
                Panel shrinkBranchYear = CreateShrinkedTerminateHeaderControl(count, schwnd[3]);
                stkHeader.Children.Add(shrinkBranchYear);

                count++;

                // 列ヘッダー1学期、2学期、年間の列ヘッダー作成後の指示
                //（Add Screen側は子ウィンドウごとに列ヘッダーの情報を保持しておく）
                //（このメソッドは親ウィンドウの動く子ウィンドウごと呼ばれる）
                if (_lstColumnOnOffInfo.Count == 0)
                {
                    for (int nn = 0; nn < lstVPHeader.Count + 4; nn++)
                    {
                        _lstColumnOnOffInfo.Add(new ColumnOnOffInfo() { check = true, name = rName[nn], number = nn });
                    }
                }
                else
                {
                    for (int nnn = 0; nnn < count - 1; nnn++)
                    {
                        int intNumber = this.JudgeSaveCheckBoxInfoNumber(rName[nnn]);
                        _lstColumnOnOffInfo[nnn].number = intNumber;
                    }
                }

                #endregion

                // The returned list holds only unit entries; the term and year columns exist only
                // as header panels and rName slots.
                return lst;
            }
        }
    }
}
