/*
 * Builds and drives the header of the viewpoint score grid, and helps lay out Excel output cells.
 * MakeHeader reads unit headers and full scores from the database and sums knowledge (知) and
 * thinking (思) points per unit, per semester and overall. For each unit and each summary column it
 * adds a full and a shrunk panel to stkHeader, and it fills rName, maxScores, termBorders and
 * _lstColumnOnOffInfo. The on/off checkbox handlers take the unit number from the checkbox name,
 * swap that unit's header panels, and show or hide its four columns in whichever grid bInd
 * selects. The load handler runs Init before ReDisplayViewPointSheetW, and Init empties
 * _lstColumnOnOffInfo. CalcCellName turns 1-based row and column numbers into A1 names for
 * SetMergeCellStyle, which merges and aligns an output range.
 */
using Range = NetOffice.ExcelApi.Range;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Data.SQLite;
using Lorrelix.Model;
using SQliteDatabase;
using Lorrelix.Common;
using NetOffice.ExcelApi;
using NetOffice.ExcelApi.Enums;
using Lorrelix.ScrollControl;
using Lorrelix.View.SubT2;
using static Lorrelix.Common.Materials;
using Lorrelix.DBIO;
using System.Windows.Media.TextFormatting;

namespace Lorrelix.View
{
    /// <summary>
    /// ViewpointSpreadsheetWprint.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewpointSpreadsheetWprint : UserControl
    {
        /// <summary>
        /// セル座標名を算出する
        /// </summary>
        /// <param name="row">行座標</param>
        /// <param name="col">列座標</param>
        /// <returns>セル座標名</returns>
        private string CalcCellName(int row, int col)
        {
            // Converts 1-based row and column numbers to an A1-style name, building up to three
            // letters from this 26-letter table indexed 0 to 25.
            string[] sabcdef = { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z" };

            //セル座標
            row--;
            col--;

            // After the decrements both values are 0-based, and anything that was below 1 is
            // clamped here, so (0, 0) gives "A1". The row is turned back to 1-based text, while
            // the column stays 0-based for the letter arithmetic.
            if (row < 0)
            {
                row = 0;
            }
            if (col < 0)
            {
                col = 0;
            }

            string strRow = (row + 1).ToString();
            string strCol = string.Empty;

            // Columns past index 701 (beyond ZZ) get a leading third letter. For column 703, col
            // is 702 and ((702 - 676) / 676) % 26 is 0, giving "A" as the first letter of "AAA".
            if (701 < col)
            {
                strCol += sabcdef[((col - 676) / 676) % 26];
            }

            // Any column past Z gets a middle letter. Two-letter columns drop the 26 one-letter
            // columns and three-letter columns drop all 702 one- and two-letter columns, then (col
            // / 26) % 26 picks the letter. For column 28, col 27 becomes 1, giving "A" here and
            // "B" below, so "AB".
            if (25 < col)
            {
                if (col < 702)
                {
                    col -= 26;
                }
                else if (col < 18252)
                {
                    col -= 702;
                }
                strCol += sabcdef[(col / 26) % 26];
            }

            // The last letter is col % 26 after the shift above. For column 702, col 701 becomes
            // 675, giving "Z" in the middle and "Z" here, so "ZZ".
            strCol += sabcdef[col % 26];

            return strCol + strRow;
        }

        /// <summary>
        /// セルの書式設定
        /// </summary>
        /// <param name="sheet">ワークシート</param>
        /// <param name="iNumber">入力Excel</param>
        /// <param name="oNumber">出力Excel</param>
        private void SetCellStyle(Worksheet sheet, string iNumber, string oNumber)
        {
        }

        /// <summary>
        /// 結合セルの書式設定
        /// </summary>
        /// <param name="sheet">ワークシート</param>
        /// <param name="iRow">入力セル行</param>
        /// <param name="iCol">入力セル列</param>
        /// <param name="oRow">出力セル行</param>
        /// <param name="oCol">出力セル列</param>
        /// <param name="cRow">コピー行数</param>
        /// <param name="cCol">コピー列数</param>
        private void SetMergeCellStyle(Worksheet sheet, int iRow, int iCol, int oRow, int oCol, int cRow, int cCol, int align)
        {


            // The merged block starts at the output cell and spans cRow rows by cCol columns. With
            // oRow 2, oCol 3, cRow 2 and cCol 2, the range is "C2" to "D3".
            Range mergeCell = ((_Worksheet)sheet).Range(CalcCellName(oRow, oCol), CalcCellName(oRow + cRow - 1, oCol + cCol - 1));
            mergeCell.Merge();

            // Each output cell of the block is paired with the input cell at the same row and
            // column offset from (iRow, iCol), so the input block is walked in the same shape as
            // the merged output block.
            for (int i = 0; i < cRow; i++)
            {
                for (int j = 0; j < cCol; j++)
                {
                    SetCellStyle(sheet, CalcCellName(iRow + i, iCol + j), CalcCellName(oRow + i, oCol + j));
                }
            }
            // Centering sets both axes first. A negative align then overrides only the horizontal
            // alignment to left and a positive one to right, while zero keeps it centered; the
            // vertical alignment stays centered in every case.
            CenteringCell(mergeCell);

            if (0 > align)
                LeftingCell(mergeCell);
            else if (0 < align)
                RightingCell(mergeCell);
        }

        /// <summary>
        /// 得点区間セルの書式設定
        /// </summary>
        /// <param name="sheet">ワークシート</param>
        /// <param name="oNumber">出力セル番号</param>
        private void SetScoreCellStyle(Worksheet sheet, string oNumber)
        {
        }

        /// <summary>
        /// 得点区間セルの初期書式設定
        /// </summary>
        /// <param name="iNumber">入力セル番号</param>
        private void InitScoreCellStyle(string iNumber)
        {
        }

        /// <summary>
        /// 書式設定
        /// </summary>
        /// <param name="cell"></param>
        private void CenteringCell(Range cell)
        {
            // Both axes are set on the whole range, so a merged range is centered as one block.
            cell.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            cell.VerticalAlignment = XlVAlign.xlVAlignCenter;
        }

        /// <summary>
        /// 書式設定
        /// </summary>
        /// <param name="cell"></param>
        private void LeftingCell(Range cell)
        {
            // Only the horizontal alignment changes, so a vertical alignment set earlier, for
            // example by CenteringCell, is kept.
            cell.HorizontalAlignment = XlHAlign.xlHAlignLeft;
        }
        /// <summary>
        /// 書式設定
        /// </summary>
        /// <param name="cell"></param>
        private void RightingCell(Range cell)
        {
            cell.HorizontalAlignment = XlHAlign.xlHAlignRight;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The wait cursor is cleared in finally, so it is reset even on the early return
                // below or after an exception is logged.
                Mouse.OverrideCursor = Cursors.Wait;
                // With no material chosen, Init, the scroll link and the redisplay are all
                // skipped.
                if (_currentTargetModel.Material == Materials.TYPE.NONE)
                {
                    return;
                }

                // Init runs first so the grade and subject labels and the empty on/off list exist
                // before ReDisplayViewPointSheetW runs.
                Init();

                List<object> lstWithouthedResize = new List<object>();
                // The header's parent and the grid in use scroll together horizontally. bInd picks
                // dgvViewPoint or dgvViewPoint_IND_OFF, so only the grid for the current mode is
                // linked.
                lstWithouthedResize.Add(scrViewerHeader.Parent);

                if (bInd)
                {
                    lstWithouthedResize.Add(dgvViewPoint);
                }
                else
                {
                    lstWithouthedResize.Add(dgvViewPoint_IND_OFF);
                }
                _scrollSynchronizer = new DataGridScrollSynchronizer(lstWithouthedResize, SynchronizeDirection.Horizontal);

                ReDisplayViewPointSheetW();
            }
            catch (Exception ex)
            {
                SQliteDatabase.Log.Error(ex);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Redisplays only when the control has already loaded and is becoming visible, so the
            // first showing is left to UserControl_Loaded and hiding does nothing.
            if (this.IsLoaded && (bool)e.NewValue == true)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                ReDisplayViewPointSheetW();
                Mouse.OverrideCursor = null;
            }
        }

        private void chkOnXXX_Checked(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.CheckBox chk = sender as System.Windows.Controls.CheckBox;
            // A result of -1 or less records nothing. Otherwise rName supplies the column's name,
            // JudgeSaveCheckBoxInfoNumber maps that name to its slot in _lstColumnOnOffInfo, and
            // the slot is marked checked.
            int num = GetCheckBoxNameNumber(chk.Name);
            if (-1 < num)
            {
                int colnum = JudgeSaveCheckBoxInfoNumber(rName[num]);
                _lstColumnOnOffInfo[colnum].check = true;
            }
        }

        private void chkOnXXX_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Controls.CheckBox chk = sender as System.Windows.Controls.CheckBox;
                if (chk == null)
                {
                    return;
                }

                string strCaption = chk.Name;
                if (string.IsNullOrWhiteSpace(strCaption))
                {
                    return;
                }

                // The name is expected to be "chkOn" followed by the unit number, so the
                // five-character prefix is dropped. "chkOn3" gives "3", which names stkOn3,
                // stkOff3 and chkOff3.
                string strNumber = strCaption.Substring(5);

                //ヘッダーの○△☆
                string stkOnName = "stkOn" + strNumber;
                // If no expanded panel with that number exists, no header or column changes are
                // made.
                var stkOn = this.stkHeader.FindName(stkOnName) as System.Windows.Controls.StackPanel;
                if (stkOn != null)
                {
                    stkOn.Visibility = Visibility.Collapsed;

                    string stkOffName = "stkOff" + strNumber;
                    var ctlOff = this.stkHeader.FindName(stkOffName) as System.Windows.Controls.StackPanel;
                    ctlOff.Visibility = Visibility.Visible;

                    string chkOffName = "chkOff" + strNumber;
                    var chkOff = this.stkHeader.FindName(chkOffName) as System.Windows.Controls.CheckBox;
                    if (chkOff != null)
                    {
                        // Clearing the partner leaves both checkboxes of the unit unchecked.
                        chkOff.IsChecked = false;
                    }

                    //table header
                    int num = int.Parse(strNumber);
                    int index = 0;
                    // Each unit owns four grid columns starting at index 5, so unit num uses 5 +
                    // (num - 1) * 4 through that plus 3. For unit 3 that is columns 13 to 16, and
                    // this loop covers 13 to 15.
                    for (int i = 0; i < 3; i++)
                    {
                        index = 5 + (num - 1) * 4 + i;
                        if (bInd)
                        {
                            // Hidden, unlike the Collapsed used in chkOffXXX_Checked, keeps the
                            // detail columns' layout space while they are not drawn.
                            dgvViewPoint.Columns[index].Visibility = Visibility.Hidden; //3列目から。
                        }
                        else
                        {
                            dgvViewPoint_IND_OFF.Columns[index].Visibility = Visibility.Hidden; //3列目から。
                        }

                    }

                    //なお、□のみ(常時表示)
                    index = 5 + (num - 1) * 4 + 3;
                    // The unit's fourth column is shown in place of the three detail columns, and
                    // "□" is recorded in ed.column[num - 1].dArea for that unit.
                    if (bInd)
                    {
                        dgvViewPoint.Columns[index].Visibility = Visibility.Visible;
                    }
                    else
                    {
                        dgvViewPoint_IND_OFF.Columns[index].Visibility = Visibility.Visible;
                    }
                    ed.column[num - 1].dArea = "□";

                }
            }
            catch (Exception ex)
            {
                SQliteDatabase.Log.Error(ex);
            }
            // This part is reached only when the try block did not return early. The unit is
            // marked unchecked in _lstColumnOnOffInfo through the same name-to-slot lookup that
            // chkOnXXX_Checked uses.
            var senderCheckBox = sender as System.Windows.Controls.CheckBox;
            int num2 = GetCheckBoxNameNumber(senderCheckBox.Name);
            if (-1 < num2)
            {
                int colnum = JudgeSaveCheckBoxInfoNumber(rName[num2]);
                _lstColumnOnOffInfo[colnum].check = false;
            }
        }

        private void chkOffXXX_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Controls.CheckBox chk = sender as System.Windows.Controls.CheckBox;
                if (chk == null)
                {
                    return;
                }

                string strCaption = chk.Name;
                if (string.IsNullOrWhiteSpace(strCaption))
                {
                    return;
                }

                // The six-character "chkOff" prefix is dropped to get the unit number. It names
                // the same stkOn, stkOff and chkOn controls as in chkOnXXX_Unchecked.
                string strNumber = strCaption.Substring(6);

                //ヘッダーの○△☆
                string stkOnName = "stkOn" + strNumber;
                var stkOn = this.stkHeader.FindName(stkOnName) as System.Windows.Controls.StackPanel;
                if (stkOn != null)
                {
                    stkOn.Visibility = Visibility.Visible;

                    string stkOffName = "stkOff" + strNumber;
                    var ctlOff = this.stkHeader.FindName(stkOffName) as System.Windows.Controls.StackPanel;
                    ctlOff.Visibility = Visibility.Collapsed;

                    string chkOnName = "chkOn" + strNumber;
                    var chkOn = this.stkHeader.FindName(chkOnName) as System.Windows.Controls.CheckBox;
                    if (chkOn != null)
                    {
                        // Checking the partner leaves both checkboxes of the unit checked.
                        chkOn.IsChecked = true;
                    }

                    //table header
                    int num = int.Parse(strNumber);
                    int index = 0;

                    // The unit's first column is always shown; for unit 2 that is index 9. The
                    // next two columns follow bJudgeABC and bCheck and use Collapsed when off, so
                    // they take no space.
                    index = 5 + (num - 1) * 4;
                    if (bInd)
                    {
                        dgvViewPoint.Columns[index].Visibility = Visibility.Visible; //3列目から。
                    }
                    else
                    {
                        dgvViewPoint_IND_OFF.Columns[index].Visibility = Visibility.Visible;
                    }

                    index = 5 + (num - 1) * 4 + 1;
                    if (bJudgeABC)
                    {
                        if (bInd)
                        {
                            dgvViewPoint.Columns[index].Visibility = Visibility.Visible; //見方・考え方の３列
                        }
                        else
                        {
                            dgvViewPoint_IND_OFF.Columns[index].Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        if (bInd)
                        {
                            dgvViewPoint.Columns[index].Visibility = Visibility.Collapsed; //見方・考え方の３列
                        }
                        else
                        {
                            dgvViewPoint_IND_OFF.Columns[index].Visibility = Visibility.Collapsed;
                        }
                    }

                    index = 5 + (num - 1) * 4 + 2;
                    if (bCheck)
                    {
                        if (bInd)
                        {
                            dgvViewPoint.Columns[index].Visibility = Visibility.Visible;//上３列と新２列
                        }
                        else
                        {
                            dgvViewPoint_IND_OFF.Columns[index].Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        if (bInd)
                        {
                            dgvViewPoint.Columns[index].Visibility = Visibility.Collapsed;//上３列と新２列
                        }
                        else
                        {
                            dgvViewPoint_IND_OFF.Columns[index].Visibility = Visibility.Collapsed;
                        }
                    }

                    // The fourth column, which is shown while the unit is folded, is hidden again,
                    // and "☑" is recorded for the unit.
                    index = 5 + (num - 1) * 4 + 3;
                    if (bInd)
                    {
                        dgvViewPoint.Columns[index].Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        dgvViewPoint_IND_OFF.Columns[index].Visibility = Visibility.Hidden;
                    }
                    ed.column[num - 1].dArea = "☑";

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
            // Grades 1 to 3 show as the number plus "年"; any other value shows "?年".
            int grade = _currentTargetModel.Grade;
            if (grade > 0 && grade <= 3)
            {
                txtGrade.Text = grade.ToString() + "年";
            }
            else
            {
                txtGrade.Text = "?年";
            }

            int subject = _currentTargetModel.Subject;
            // Subjects 1 to 5 index Const.SubjectString from zero; any other value shows "??".
            if (subject > 0 && subject <= 5)
            {
                txtSubject.Text = Const.SubjectString[subject - 1];
            }
            else
            {
                txtSubject.Text = "??";
            }

            // An empty list makes the next MakeHeader create one checked entry per header column
            // instead of re-mapping existing entries.
            _lstColumnOnOffInfo = new List<ColumnOnOffInfo>();
        }

        private List<ViewPointHeaderAndFullScoreInfo> MakeHeader(int headerKind, Lorrelix.Common.SemesterPeriod.SemesterType semesterKind)
        {
            int index;
            // Each total has four slots. Indexes 0 to 2 collect the units of semesters 1 to 3, and
            // index 3 also receives every accumulated unit. The Kakunin arrays do the same for the
            // second set of full scores.
            int[] refIntBufKnowledge = new int[4];
            int[] refIntBufThinking = new int[4];
            int[] refIntBufTotal = new int[4];
            int[] refKakuninIntBufKnowledge = new int[4];
            int[] refKakuninIntBufThinking = new int[4];
            int[] refKakuninIntBufTotal = new int[4];
            List<ViewPointHeaderAndFullScoreInfo> lstViewPointHeaderAndFullScoreInfo = new List<ViewPointHeaderAndFullScoreInfo>();

            DBOperation.BasicMaterial kind = DBOperation.BasicMaterial.WprintHyouka;

            int subject = CurrentTargetModel.Instance.Subject;
            int semester = (int)semesterKind;

            int gradeInt = CurrentTargetModel.Instance.Grade;
            int year = 2023;

            // The unit headers returned here drive everything below: one header column per entry,
            // in list order.
            List<ViewPointHeaderInfoForSolranex> lstViewPointHeaderInfo = DBOperation.GetViewPointHeaderInfoForSolranex((int)headerKind, kind, subject, semester, gradeInt, year);

            // The fixed labels are copied from the on-screen header texts into ed.fix, alongside
            // the grade and subject names.
            ed.fix.grade = gradeInt.ToString() + "年";
            // Subject must be at least 1 here, because it indexes subjectName from zero.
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


            //期末も考慮して、単元の数に４を足す。
            if (rName != null)
            {
                rName = null;
            }
            // rName holds one name per unit followed by up to four summary names, and it is
            // replaced on every build.
            rName = new string[lstViewPointHeaderInfo.Count + 4];

            int colnum = 1;
            int tno = 0;

            foreach (ViewPointHeaderInfoForSolranex unitviewHeaderInfo in lstViewPointHeaderInfo)
            {
                //知　表現,思　内容
                string[] strPrintCode = Lorrelix.DBOperation.GetPrintCodeFromBasicCode(unitviewHeaderInfo.BasicCode, unitviewHeaderInfo.UnitOrder);
                string printCode = string.Empty;
                // Print codes 0 and 1 each select a full-score list, and the entries of both lists
                // are summed together below.
                printCode = strPrintCode[0];
                List<ViewPointFullScore> lstViewPointFullScoreKnowledge = DBOperation.GetViewPointFullScore(unitviewHeaderInfo.BasicCode, printCode);
                printCode = strPrintCode[1];
                List<ViewPointFullScore> lstViewPointFullScoreThinking = DBOperation.GetViewPointFullScore(unitviewHeaderInfo.BasicCode, printCode);
                List<ViewPointFullScore> lstViewPointKakuninFullScoreKnowledge = new List<ViewPointFullScore>();
                List<ViewPointFullScore> lstViewPointKakuninFullScoreThinking = new List<ViewPointFullScore>();

                // Kakunin scores are fetched only for material WP with WPKakunin set. They use
                // BasicDataCode2 of the first GradeSetting matching the grade and subject; with no
                // match the lists stay empty and the sums come out as 0.
                if ((_currentTargetModel.Material == Materials.TYPE.WP)
                    && CurrentTargetModel.Instance.WPKakunin)
                {
                    List<GradeSetting> kt = AppMainManeger.GetInstance().GetList<GradeSetting>
                        (new GradeSetting()
                        {
                            Year = 2023,
                            Grade = gradeInt,
                            Subject = Lorrelix.Common.SubjectSetting.Instance.GetString(subject, SubjectSetting.STRING_TYPE.NAME)
                        });
                    string kcode = "";
                    if (kt.Count > 0)
                    {
                        kcode = kt.First().BasicDataCode2;
                        strPrintCode = Lorrelix.DBOperation.GetPrintCodeFromBasicCode(kcode, unitviewHeaderInfo.UnitOrder);
                        printCode = strPrintCode[0];
                        lstViewPointKakuninFullScoreKnowledge = DBOperation.GetViewPointFullScore(kcode, printCode);
                        printCode = strPrintCode[1];
                        lstViewPointKakuninFullScoreThinking = DBOperation.GetViewPointFullScore(kcode, printCode);
                    }
                }
                int titleSumKnowledge = 0;
                int titleSumThinking = 0;
                // Scores are split by View: "知" adds to knowledge, "思" adds to thinking, and any
                // other view is ignored. For entries 知 10 and 思 15 in the first list and 知 5 in
                // the second, knowledge is 15, thinking 15 and total 30.
                foreach (ViewPointFullScore viewPointFullScore in lstViewPointFullScoreKnowledge)
                {
                    if (viewPointFullScore.View == "知")
                    {
                        titleSumKnowledge += viewPointFullScore.FullScore;
                    }
                    else if (viewPointFullScore.View == "思")
                    {
                        titleSumThinking += viewPointFullScore.FullScore;
                    }
                }
                foreach (ViewPointFullScore viewPointFullScore in lstViewPointFullScoreThinking)
                {
                    if (viewPointFullScore.View == "知")
                    {
                        titleSumKnowledge += viewPointFullScore.FullScore;
                    }
                    else if (viewPointFullScore.View == "思")
                    {
                        titleSumThinking += viewPointFullScore.FullScore;
                    }
                }
                int titleSumTotal = titleSumKnowledge + titleSumThinking;
                int titleKakuninSumKnowledge = 0;
                int titleKakuninSumThinking = 0;
                int titleKakuninSumTotal = 0;
                if ((_currentTargetModel.Material == Materials.TYPE.WP)
                        && CurrentTargetModel.Instance.WPKakunin)
                {
                    foreach (ViewPointFullScore viewPointFullScore in lstViewPointKakuninFullScoreKnowledge)
                    {
                        if (viewPointFullScore.View == "知")
                        {
                            titleKakuninSumKnowledge += viewPointFullScore.FullScore;
                        }
                        else if (viewPointFullScore.View == "思")
                        {
                            titleKakuninSumThinking += viewPointFullScore.FullScore;
                        }
                    }
                    foreach (ViewPointFullScore viewPointFullScore in lstViewPointKakuninFullScoreThinking)
                    {
                        if (viewPointFullScore.View == "知")
                        {
                            titleKakuninSumKnowledge += viewPointFullScore.FullScore;
                        }
                        else if (viewPointFullScore.View == "思")
                        {
                            titleKakuninSumThinking += viewPointFullScore.FullScore;
                        }
                    }
                    titleKakuninSumTotal = titleKakuninSumKnowledge + titleKakuninSumThinking;
                }
                else
                {
                    // -1 marks that no Kakunin scores apply. These values are still added into the
                    // Kakunin accumulators below, so two such units in one semester leave -2
                    // there.
                    titleKakuninSumKnowledge = -1;
                    titleKakuninSumThinking = -1;
                    titleKakuninSumTotal = -1;
                }

                ViewPointHeaderAndFullScoreInfo viewPointHeaderAndFullScoreInfo = new ViewPointHeaderAndFullScoreInfo();
                viewPointHeaderAndFullScoreInfo.BasicCode = unitviewHeaderInfo.BasicCode;
                viewPointHeaderAndFullScoreInfo.Semester = unitviewHeaderInfo.Semester;
                viewPointHeaderAndFullScoreInfo.UnitNumber = unitviewHeaderInfo.UnitNumber;
                viewPointHeaderAndFullScoreInfo.UnitOrder = unitviewHeaderInfo.UnitOrder;
                viewPointHeaderAndFullScoreInfo.UnitName = unitviewHeaderInfo.UnitName;
                // rName[colnum - 1] keeps the unit name at the same position as its header column,
                // and the checkbox handlers and _lstColumnOnOffInfo look columns up by that
                // position.
                rName[colnum - 1] = unitviewHeaderInfo.UnitName;
                viewPointHeaderAndFullScoreInfo.FullScoreHyoukaKnowledge = titleSumKnowledge;
                viewPointHeaderAndFullScoreInfo.FullScoreHyoukaThinking = titleSumThinking;
                viewPointHeaderAndFullScoreInfo.FullScoreHyoukaTotal = titleSumTotal;
                viewPointHeaderAndFullScoreInfo.FullScoreKakuninKnowledge = titleKakuninSumKnowledge;
                viewPointHeaderAndFullScoreInfo.FullScoreKakuninThinking = titleKakuninSumThinking;
                viewPointHeaderAndFullScoreInfo.FullScoreKakuninTotal = titleKakuninSumTotal;


                lstViewPointHeaderAndFullScoreInfo.Add(viewPointHeaderAndFullScoreInfo);

                Panel ctl;

                // The four builders cover the four combinations of bJudgeABC and bCheck, and all
                // of them take the same arguments.
                if (bJudgeABC && bCheck)
                {
                    ctl = CreateHeaderControl(colnum, unitviewHeaderInfo, titleSumKnowledge, titleSumThinking, titleSumTotal
                        , titleKakuninSumKnowledge, titleKakuninSumThinking, titleKakuninSumTotal);
                }
                else if (!bJudgeABC && bCheck)
                {
                    ctl = CreateHeaderControl_ABC_OFF(colnum, unitviewHeaderInfo, titleSumKnowledge, titleSumThinking, titleSumTotal
                        , titleKakuninSumKnowledge, titleKakuninSumThinking, titleKakuninSumTotal);
                }
                else if (bJudgeABC && !bCheck)
                {
                    ctl = CreateHeaderControl_CHECK_OFF(colnum, unitviewHeaderInfo, titleSumKnowledge, titleSumThinking, titleSumTotal
                        , titleKakuninSumKnowledge, titleKakuninSumThinking, titleKakuninSumTotal);
                }
                else
                {
                    ctl = CreateHeaderControl_ABC_CHECK_OFF(colnum, unitviewHeaderInfo, titleSumKnowledge, titleSumThinking, titleSumTotal
                        , titleKakuninSumKnowledge, titleKakuninSumThinking, titleKakuninSumTotal);
                }
                this.stkHeader.Children.Add(ctl);

                // Each column adds two children to stkHeader, the full panel first and then a
                // shrunk one, both numbered by colnum.
                Panel ctl2 = CreateShrinkedHeaderControl(colnum, unitviewHeaderInfo);

                this.stkHeader.Children.Add(ctl2);
                colnum++;

                // Units with a semester of 0 or less are left out of every total. Other units go
                // into their semester's slot and into slot 3.
                index = unitviewHeaderInfo.Semester - 1;
                if (index >= 0)
                {
                    refIntBufKnowledge[index] += titleSumKnowledge;
                    refIntBufThinking[index] += titleSumThinking;
                    refIntBufTotal[index] += titleSumTotal;
                    refKakuninIntBufKnowledge[index] += titleKakuninSumKnowledge;
                    refKakuninIntBufThinking[index] += titleKakuninSumThinking;
                    refKakuninIntBufTotal[index] += titleKakuninSumTotal;

                    refIntBufKnowledge[3] += titleSumKnowledge;
                    refIntBufThinking[3] += titleSumThinking;
                    refIntBufTotal[3] += titleSumTotal;
                    refKakuninIntBufKnowledge[3] += titleKakuninSumKnowledge;
                    refKakuninIntBufThinking[3] += titleKakuninSumThinking;
                    refKakuninIntBufTotal[3] += titleKakuninSumTotal;
                }
            }


            // maxScores keys semesters 1 to 3 by their number and the overall total by 0, and each
            // inner map uses 1 for knowledge and 2 for thinking. With knowledge totals {20, 30, 0,
            // 50}, key 1 maps 1 to 20 and key 0 maps 1 to 50.
            maxScores = new Dictionary<int, Dictionary<int, int>>();
            for (int i = 0; i < 4; i++)
            {
                if (i != 3)
                {
                    maxScores.Add(i + 1, new Dictionary<int, int> { { 1, refIntBufKnowledge[i] }, { 2, refIntBufThinking[i] } });
                }
                else
                {
                    maxScores.Add(0, new Dictionary<int, int> { { 1, refIntBufKnowledge[i] }, { 2, refIntBufThinking[i] } });
                }
            }

            termBorders = new Dictionary<int, Dictionary<int, BorderScore>>();
            // Border settings for the current grade and subject are grouped by semester values 0
            // to 3 and views 1 to 3, and the first matching row is used. A missing row or a null
            // boundary falls back to AB 80 and BC 50.
            List<SQliteDatabase.PrintSemesterSetting> bds = AppMainManeger.GetInstance().GetList<SQliteDatabase.PrintSemesterSetting>(
                new SQliteDatabase.PrintSemesterSetting()
                {
                    Grade = CurrentTargetModel.Instance.Grade,
                    Subject = CurrentTargetModel.Instance.Subject
                });
            for (int i = 0; i < 4; i++)
            {
                var termNumbers = bds.Where(s => s.Semester == i);
                Dictionary<int, BorderScore> totalViewBorders = new Dictionary<int, BorderScore>();
                for (int j = 1; j < 4; j++)
                {
                    var viewNumbers = termNumbers.Where(s => s.View == j);
                    if (viewNumbers.Count() < 1)
                    {
                        totalViewBorders.Add(j, new BorderScore() { AB = 80, BC = 50 });
                        continue;
                    }
                    var v = viewNumbers.First();
                    totalViewBorders.Add(j, new BorderScore()
                    {
                        AB = v.AbBoundary ?? 80,
                        BC = v.BcBoundary ?? 50
                    });
                }
                termBorders.Add(i, totalViewBorders);
            }



            //期末と合計の単元分のみである。
            if (eSemester == SemesterPeriod.SemesterType.WHOLE)
            {
                // In the whole-year view, sAllTermNumber becomes the unit count, which is the
                // number of unit columns before the summary columns.
                sAllTermNumber = lstViewPointHeaderInfo.Count;
            }


            int start = 0;
            int e = 3;
            // SetTerminateColHeaderRange assigns both out values, so the initial 0 and 3 are
            // replaced. The result chooses which of the first three schName entries become summary
            // columns.
            SetTerminateColHeaderRange(out start, out e);
            for (int i = start; i < e; i++)
            {
                // Summary columns continue the colnum numbering after the units and show the
                // semester totals gathered above. They are built with the same four-way choice as
                // the unit headers.
                string[] unitName = schName;
                rName[colnum - 1] = unitName[i];


                Panel ctl;

                if (bJudgeABC && bCheck)
                {
                    ctl = CreateTerminateHeaderControl(colnum, unitName[i], refIntBufKnowledge[i], refIntBufThinking[i], refIntBufTotal[i]
                    , refKakuninIntBufKnowledge[i], refKakuninIntBufThinking[i], refKakuninIntBufTotal[i] );
                }
                else if (!bJudgeABC && bCheck)
                {
                    ctl = CreateTerminateHeaderControl_ABC_OFF(colnum, unitName[i], refIntBufKnowledge[i], refIntBufThinking[i], refIntBufTotal[i]
                        , refKakuninIntBufKnowledge[i], refKakuninIntBufThinking[i], refKakuninIntBufTotal[i]);
                }
                else if (bJudgeABC && !bCheck)
                {
                    ctl = CreateTerminateHeaderControl_CHECK_OFF(colnum, unitName[i], refIntBufKnowledge[i], refIntBufThinking[i], refIntBufTotal[i]
                        , refKakuninIntBufKnowledge[i], refKakuninIntBufThinking[i], refKakuninIntBufTotal[i]);
                }
                else
                {
                    ctl = CreateTerminateHeaderControl_ABC_CHECK_OFF(colnum, unitName[i], refIntBufKnowledge[i], refIntBufThinking[i], refIntBufTotal[i]
                        , refKakuninIntBufKnowledge[i], refKakuninIntBufThinking[i], refKakuninIntBufTotal[i]);
                }
                this.stkHeader.Children.Add(ctl);


                Panel ctl2 = CreateShrinkedTerminateHeaderControl(colnum, unitName[i]);

                this.stkHeader.Children.Add(ctl2);
                colnum++;
            }
            {
                //添え字４の場合
                string[] unitName = schName;
                // The schName[3] column, carrying the totals over all units, is always added last,
                // whatever range was chosen above.
                rName[colnum - 1] = unitName[3];


                Panel ctl;

                if (bJudgeABC && bCheck)
                {
                    ctl = CreateTerminateHeaderControl(colnum, unitName[3], refIntBufKnowledge[3], refIntBufThinking[3], refIntBufTotal[3]
                    , refKakuninIntBufKnowledge[3], refKakuninIntBufThinking[3], refKakuninIntBufTotal[3]);
                }
                else if (!bJudgeABC && bCheck)
                {
                    ctl = CreateTerminateHeaderControl_ABC_OFF(colnum, unitName[3], refIntBufKnowledge[3], refIntBufThinking[3], refIntBufTotal[3]
                        , refKakuninIntBufKnowledge[3], refKakuninIntBufThinking[3], refKakuninIntBufTotal[3]);
                }
                else if (bJudgeABC && !bCheck)
                {
                    ctl = CreateTerminateHeaderControl_CHECK_OFF(colnum, unitName[3], refIntBufKnowledge[3], refIntBufThinking[3], refIntBufTotal[3]
                        , refKakuninIntBufKnowledge[3], refKakuninIntBufThinking[3], refKakuninIntBufTotal[3]);
                }
                else
                {
                    ctl = CreateTerminateHeaderControl_ABC_CHECK_OFF(colnum, unitName[3], refIntBufKnowledge[3], refIntBufThinking[3], refIntBufTotal[3]
                        , refKakuninIntBufKnowledge[3], refKakuninIntBufThinking[3], refKakuninIntBufTotal[3]);
                }
                this.stkHeader.Children.Add(ctl);


                Panel ctl2 = CreateShrinkedTerminateHeaderControl(colnum, unitName[3]);

                this.stkHeader.Children.Add(ctl2);
                colnum++;
                // On the first build after Init, every column gets a checked entry whose number is
                // its position. The loop runs over the full rName length, which is the unit count
                // plus four.
                if (_lstColumnOnOffInfo.Count == 0)
                {
                    for (int p = 0; p < lstViewPointHeaderInfo.Count + 4; p++)
                    {
                        _lstColumnOnOffInfo.Add(new ColumnOnOffInfo() { check = true, name = rName[p], number = p });

                    }
                }
                else
                {
                    // On later builds the existing entries are kept and only their number is
                    // re-mapped: entry p gets the slot that JudgeSaveCheckBoxInfoNumber finds for
                    // the p-th column name.
                    for (int p = 0; p < (colnum - 1); p++)
                    {
                        int n = JudgeSaveCheckBoxInfoNumber(rName[p]);
                        _lstColumnOnOffInfo[p].number = n;
                    }
                }

                // Only the per-unit entries are returned; the summary columns appear in the header
                // and in rName but not in this list.
                return lstViewPointHeaderAndFullScoreInfo;
            }
        }
    }
}
