/*
 * Builds the viewpoint spreadsheet rows and the matching print model for one grade and subject
 * from stored PrintData records. It walks every class of the grade and looks up each real
 * student's STEP1 and STEP2 scores and subjective text per unit. For each student it writes the
 * unit, term and year cells both into _viewPointDataTable rows and into ed.row and ed.matrix.
 * While walking the students it adds per-class and grade-wide sums into asAve, which the class and
 * grade average rows then turn into averages and judgments. Only a one-semester, all-class run
 * stores year values in lSum and gSum and grade averages in gAve and gJudge; every other run reads
 * those stored values back by computed index or by unit name, so such a run has to come first.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using Newtonsoft.Json;
using Lorrelix.DBIO;
using Lorrelix.View.SubT2;
using SQliteDatabase;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Lorrelix
{
    namespace View
    {
        public partial class ViewpointSpreadsheetWprint : UserControl
        {


            #region LoadViewPointDataToTable
            /// <summary>
            /// Builds the viewpoint table rows and the printed-sheet data (ed.row / ed.matrix) for
            /// one grade and subject. Rows come in this order: each student of each listed class,
            /// then that class's average row, then one grade average row at the end. For every
            /// unit, term and year cell, a row in _viewPointDataTable and an ExcelDataMatrix entry
            /// in ed.matrix are appended in the same order, so the printed sheet lines up with the
            /// on-screen table only while both are appended together. When kakunin is false the
            /// STEP2 lookups are skipped: every STEP2 value stays -1, prints blank and is left out
            /// of the averages.
            /// </summary>
            private void LoadViewPointDataToTable(int grade, int subjectNo, string csvClassName, ParmViewpointSpreadsheet paramSpread, bool kakunin)
            {
                // Column index into asAve for the class being processed. It starts at 0. Together
                // with the extra grade column at strClassNames.Count(), it keeps per-class and
                // grade-wide sums apart inside one array.
                int intclassCnt = 0;

                // Per-student accumulators. Indexes 0 to 2 hold terms 1 to 3 (Semester 1 to 3) and
                // index 3 holds the whole year. They are declared once here and zeroed at the
                // start of every student, so a value must never be read after the student loop
                // moves on.
                double[] dStSum = new double[4] { 0, 0, 0, 0 };
                // Per-term STEP1 think sums, in the same 0 to 3 layout as dStSum. With dStSum they
                // feed the think term cell and the score inputs that MakeTerminateJudgmentDataD2
                // gets for term and year judgments.
                double[] dThSum = new double[4] { 0, 0, 0, 0 };
                // Kept for the shape of the other accumulators and only reset, never summed.
                string[] dStJudgeSum = new string[4] { "", "", "", "" };

                // Per-term STEP2 knowledge sums. When kakunin is false, every unit adds
                // CalcAddData(-1) here, so these totals then rest on what that method returns for
                // a missing score.
                double[] dJuStSum = new double[4] { 0, 0, 0, 0 };
                // Per-term STEP2 think sums. They are printed in the V slot of the think term
                // cell.
                double[] dJuThSum = new double[4] { 0, 0, 0, 0 };

                // Per-term STEP1 total: each unit adds its knowledge value plus its think value.
                // For the same index it therefore equals dStSum plus dThSum, and it fills the
                // total column of the term cell.
                double[] dStSumPer = new double[4] { 0, 0, 0, 0 };

                // Per-term STEP2 total, built from the two STEP2 parts in the same way that
                // dStSumPer is built from the STEP1 parts.
                double[] dJuStSumPer = new double[4] { 0, 0, 0, 0 };

                // Judgment sums hold CalcJudgeScore values. The matching *NumSumPer counters count
                // only units whose judgment scored above 0. An unjudged unit therefore adds
                // neither to the sum nor to the count, and it does not pull the term judgment
                // down.
                double[] dJuStJudgeSum = new double[4] { 0, 0, 0, 0 };
                double[] dJuThJudgeSum = new double[4] { 0, 0, 0, 0 };
                // The subjective judgment sum is the only judgment sum passed to
                // MakeTerminateJudgmentDataD2 for term cells; the knowledge and think term
                // judgments are built from the raw score sums instead. dJuStJudgeSum and
                // dJuThJudgeSum are read only for the year judgments stored in lSum and gSum.
                double[] dJuSuJudgeSum = new double[4] { 0, 0, 0, 0 };

                int[] dJuStNumSumPer = new int[4] { 0, 0, 0, 0 };
                int[] dJuThNumSumPer = new int[4] { 0, 0, 0, 0 };
                // Number of units with a positive subjective judgment. It is passed next to
                // dJuSuJudgeSum wherever a term or year judgment is made.
                int[] dJuSuNumSumPer = new int[4] { 0, 0, 0, 0 };

                // スプレッドに出力
                // ビューポイント情報に渡された組を分解して（組は、「1,2,3」のようになるので）指定した該当する学年を取り出す
                var classSettingInfo = DBOperation.GetClassSettingInfo(grade);
                // Nothing is output when the grade has no class settings or no class list was
                // given. Both a null and a blank csvClassName count as no class list.
                if (classSettingInfo.Count <= 0)
                    return;

                // The null test has to run before the Trim call on the next check, which would
                // throw on a null list. Returning here leaves asAve, lSum, gSum, gAve and the
                // output lists exactly as the previous call left them, because none of them has
                // been reset yet.
                if (csvClassName == null)
                    return;
                // A list made only of spaces counts as no list, so nothing at all is output for
                // it.
                if (csvClassName.Trim() == string.Empty)
                    return;

                // 指定した学年のクラスでループ
                string[] strClassNames = null;
                // The full list of the grade's classes is always walked, even when only some are
                // printed. The grade totals (last asAve column and gSum) then include every class,
                // and the non-selected classes still go through the averages without producing
                // rows.
                strClassNames = Utility.GetCLassName(grade).ToArray();
                // Selection list. It only decides which classes produce rows; the loop itself
                // always runs over strClassNames.
                string[] strUseClassNames = null;

                // CST_ALL_CLASS_STR selects every class. Otherwise the names are split on "," with
                // no trimming, so "1, 2" yields " 2". How that is matched depends on
                // IsClassNmaeValid.
                if (csvClassName.Trim() == CST_ALL_CLASS_STR)
                {
                    // The selection becomes the grade's full class list, the same values that
                    // strClassNames holds.
                    strUseClassNames = Utility.GetCLassName(grade).ToArray();
                }
                else
                {
                    // StringSplitOptions.None keeps empty entries, so '1,,2' yields an empty name
                    // between the two. Each name of the grade's classes is later checked against
                    // this array by IsClassNmaeValid.
                    strUseClassNames = csvClassName.Split(new string[] { "," }, StringSplitOptions.None);
                }

                // First() throws when no ClassSetting row exists for the grade. The earlier Count
                // check is on a different call, so it does not cover this one.
                ClassSetting classSetting = SQliteDatabase.AppMainManeger.GetInstance().GetList<ClassSetting>(new ClassSetting() { Grade = grade }).First();

                // 評価平均
                if (asAve != null)
                {
                    // The previous grid is dropped before a new one is sized for the current class
                    // count, so no sums from an earlier call carry over into this one.
                    asAve = null;
                }

                // asAve layout. Rows 0..sAllTermNumber-1 are unit slots indexed by header
                // position. Rows sAllTermNumber+0..+2 are term 1 to 3. Row sAllTermNumber+3 is the
                // year. Columns 0..classCount-1 are the classes in the order they produced rows;
                // the extra last column (classCount) is the whole grade. Example: with
                // sAllTermNumber = 20 and 4 classes, the array is 24 x 5, term 2 of class 1 is
                // [21,0], and the grade year is [23,4]. The unit index intExcel-1 only fits while
                // _lstViewPointHeaderAndFullScoreInfo has at most sAllTermNumber entries.
                asAve = new AverageScore[sAllTermNumber + 4, strClassNames.Count() + 1];
                // The outer index covers the unit slots plus the four term and year slots. The
                // inner index covers each class plus the grade column.
                for (int h = 0; h < sAllTermNumber + 4; h++)
                {
                    for (int i = 0; i < strClassNames.Count() + 1; i++)
                    {
                        // Every cell is created up front. Later code adds to sum/number without
                        // null checks, and it reads cells of units or classes that got no data;
                        // those read as zero.
                        asAve[h, i] = new AverageScore();
                    }
                }


                // Clear empties the list object itself before the field points at a new list. Any
                // other holder of the old reference therefore also sees it emptied.
                if (lSum != null)
                {
                    lSum.Clear();
                }
                // lSum is rebuilt on every call, so it only ever holds this call's results.
                lSum = new List<SumScore>();


                // gSum is rebuilt only for a one-semester, all-class run. Every other run reads
                // the gSum left by the last such run (see the else branches below). That data is
                // stale if scores changed since then, and it fails by index if no such run
                // happened first.
                if (eSemester == ViewpointSpreadsheetWprint.CST_ONE_SEMESTER
                 && sClass == ViewpointSpreadsheetWprint.CST_ALL_CLASS_STR)
                {
                    // As with lSum, the old gSum object is emptied before the field gets a new
                    // list. Later non-all-class runs read whatever this new list ends up holding.
                    if (gSum != null)
                    {
                        gSum.Clear();
                    }
                    // Fresh gSum for this run. Entries are appended in class order: each real
                    // student of a printed class, then that class's year entry, and finally the
                    // grade year entry.
                    gSum = new List<SumScore>();
                }

                // intclassCnt advances only for classes that have students. The asAve column of a
                // class is therefore its position among non-empty classes, not its class number.
                foreach (string adminClassName in strClassNames)
                {
                    //DBからデータ取得
                    if (adminClassName.Trim() == string.Empty)
                        continue;

                    // Turns the name into a class number. The number picks the class's students
                    // and, in runs that read gSum, decides how many earlier classes are counted in
                    // front of this one.
                    int adminClassNo = DBOperation.GetClassNoFromClassName(grade, adminClassName);
                    // Class names with no class number are skipped without taking an asAve column.
                    if (adminClassNo == 0)
                        continue;

                    List<StudentInfo> lstStudentInfo = null;

                    // Roster for one class, fetched from the database separately for each class.
                    lstStudentInfo = DBOperation.GetStudentList(grade, adminClassNo, true);

                    // A class with no students produces no rows, no average row and no added
                    // height, and it leaves intclassCnt unchanged. The next class with students
                    // therefore takes the same asAve column.
                    if (lstStudentInfo.Count > 0)
                    {
                        // Roster order decides row order and must match the order the gSum entries
                        // were written in. UNITY sorts by number only; the other roster types
                        // group by gender first.
                        if (classSetting.Type == ClassSettingInfo.ROSTER_TYPE.UNITY)
                        {
                            // Sort by roster number alone.
                            lstStudentInfo = lstStudentInfo.OrderBy(s => s.No).ToList();
                        }
                        else
                        {
                            // Gender first, then number. Example: numbers 1, 2 and 3 with genders
                            // 2, 1 and 1 come out in the order 2, 3, 1.
                            lstStudentInfo = lstStudentInfo.OrderBy(s => s.Gender).ThenBy(s => s.No).ToList();
                        }

                        // 出力するクラスか？を確認する。
                        bool bClassValid = IsClassNmaeValid(adminClassName, strUseClassNames);

                        // Starts at -1 so the first counted student gets 0. Placeholder rows (init
                        // name or input placeholder) are skipped before the increment, so
                        // dataCount is the student's 0-based position among real students of the
                        // class. The gSum lookup below relies on this.
                        int dataCount = -1;
                        // 指定したクラスの生徒でループ
                        foreach (StudentInfo stu in lstStudentInfo)
                        {
                            // Students whose name equals either placeholder constant are skipped
                            // before anything is read or added. They affect neither the output,
                            // nor the averages, nor dataCount.
                            if ((ClassRosterBase.MSG_INPUT_INIT_NAME == stu.Name) || (ClassRosterBase.MSG_INPUT_PLACEHOLDER == stu.Name))
                            {
                                continue;
                            }
                            else
                            {
                                // Counted only for real students, so the gSum index built later
                                // lines up with the entries written for real students in the
                                // all-class run.
                                dataCount++;
                            }


                            // Unit column counter, reset for each student. It goes up once per
                            // header, so after the unit loop it equals the header count plus 1.
                            int intExcel = 1;

                            // 出力するクラスか？
                            DataRow row = null;
                            // row stays null for classes outside the selection. The score lookups
                            // and averages still run for those students; only display output is
                            // suppressed by the null checks below.
                            if (bClassValid == true)
                            {
                                // Creates the on-screen row for a printed class. It is added to
                                // the table only after all its cells are filled.
                                row = CreateNewRow(paramSpread, stu, adminClassName);
                            }

                            // Every PrintData record for this student, grade and subject, across
                            // all units and surfaces. The filters below pick the per-unit values
                            // from it.
                            List<PrintData> listCsvData = AppMainManeger.GetInstance().GetList(new PrintData() { StudentId = stu.StudentId, Grade = grade, Subject = subjectNo });

                            // Reset per student. Without this, term and year totals would carry
                            // over from the previous student.
                            for (int k = 0; k < 4; k++)
                            {
                                dStSum[k] = 0;
                                dThSum[k] = 0;
                                dStJudgeSum[k] = "";

                                dJuStSum[k] = 0;
                                dJuThSum[k] = 0;

                                dStSumPer[k] = 0;

                                dJuStSumPer[k] = 0;

                                dJuStJudgeSum[k] = 0;
                                dJuThJudgeSum[k] = 0;
                                dJuSuJudgeSum[k] = 0;

                                dJuStNumSumPer[k] = 0;
                                dJuThNumSumPer[k] = 0;
                                dJuSuNumSumPer[k] = 0;
                            }

                            if (row != null)
                            {
                                // One print header entry per student. It is added before the
                                // student's cells, so in ed.matrix each header entry is followed
                                // by its units, then its printed terms, then its year cell.
                                ExcelDataRow outRow = new ExcelDataRow();
                                // Gender is used as an index, so only 0, 1 or 2 is allowed. 0
                                // prints blank; any other value throws.
                                string[] sex = new string[] { "", "男", "女" };
                                // The class column prints the class name as it stands, not the
                                // class number.
                                outRow.cls = adminClassName;
                                outRow.sex = sex[stu.Gender];
                                // The roster number is printed in its plain ToString form, with no
                                // padding.
                                outRow.number = (stu.No).ToString();
                                outRow.name = stu.Name;
                                // The four kind labels are fixed text. They are the same on every
                                // student, class-average and grade-average header.
                                outRow.kind1 = "知技";
                                outRow.kind2 = "思判表";
                                outRow.kind3 = "主体的";
                                outRow.total = "合計";
                                // Reached only for printed classes, since row is null for all
                                // others.
                                ed.row.Add(outRow);
                            }


                            // Header order sets both the unit column order and the asAve unit row.
                            // It must be the same list, in the same order, for the student loop
                            // and for the average loops below.
                            foreach (ViewPointHeaderAndFullScoreInfo headerInfo in _lstViewPointHeaderAndFullScoreInfo)
                            {
                                // All records for this unit. The lookups below run in this order
                                // for each viewpoint: a BOTH-surface record first, then FRONT plus
                                // BACK.
                                var scoreData1 = listCsvData.Where(s => s.Unit == headerInfo.UnitOrder);

                                // Starts at -1, meaning no STEP1 knowledge score was found.
                                int iptStep1 = -1;
                                // The newest record wins: results are ordered by PrintDataId
                                // descending and the first one is taken. A BOTH record is used
                                // even when its Score is null, and then the value becomes -1.
                                var findData1 = scoreData1.Where(s => s.PrintType == (int)View.SubPages.CsvFileExportPrint.PrintCsvForGarnomex.SetValueMode.STEP1
                                                                && s.ViewType == (int)View.SubPages.CsvFileExportPrint.PrintCsvForGarnomex.SubjectType.KNOWLEDGE
                                                                && s.Surface == (int)View.SubPages.CsvFileExportPrint.Menmen.BOTH)
                                            .OrderByDescending(s => s.PrintDataId);
                                // Count() runs the deferred query, and FirstOrDefault runs it
                                // again. Both filter the same in-memory listCsvData, so they
                                // agree.
                                if (findData1.Count() > 0)
                                {
                                    // Count() is above 0, so FirstOrDefault returns a record. A
                                    // null Score maps to -1, so a BOTH record without a score
                                    // hides any FRONT or BACK records for the same viewpoint.
                                    iptStep1 = findData1.FirstOrDefault().Score ?? -1;
                                }
                                else
                                {
                                    // With no BOTH record, only records with a non-null Score
                                    // count. The newest BACK and the newest FRONT are added
                                    // together; a missing side counts as 0. Example: BACK 3 and no
                                    // FRONT gives 3. With neither side present the value stays -1,
                                    // meaning "no score".
                                    var findDataF = scoreData1.Where(s => s.PrintType == (int)View.SubPages.CsvFileExportPrint.PrintCsvForGarnomex.SetValueMode.STEP1
                                                                            && s.ViewType == (int)View.SubPages.CsvFileExportPrint.PrintCsvForGarnomex.SubjectType.KNOWLEDGE
                                                                            && s.Score != null).OrderByDescending(s => s.PrintDataId);

                                    // Built on findDataF, so it keeps the STEP1, knowledge and
                                    // non-null Score filters and only adds the BACK surface test.
                                    // Records on any other surface pass findDataF but feed neither
                                    // side.
                                    var findDataB = findDataF.Where(s => s.Surface == (int)View.SubPages.CsvFileExportPrint.Menmen.BACK).OrderByDescending(s => s.PrintDataId);

                                    int jBack = 0;
                                    if (findDataB.Count() > 0)
                                    {
                                        // Newest BACK score, by PrintDataId.
                                        jBack = findDataB.First().Score ?? 0;
                                    }

                                    int jFront = 0;
                                    // The FRONT side is picked the same way as BACK, from the same
                                    // filtered set.
                                    var findDataFF = findDataF.Where(s => s.Surface == (int)View.SubPages.CsvFileExportPrint.Menmen.FRONT).OrderByDescending(s => s.PrintDataId);
                                    if (findDataFF.Count() > 0)
                                    {
                                        jFront = findDataFF.First().Score ?? 0;
                                    }

                                    // Checking the counts, and not the sum, keeps a real total of
                                    // 0 (for example FRONT 0, BACK 0) apart from "no data" (-1).
                                    if (findDataB.Count() > 0 || findDataFF.Count() > 0)
                                    {
                                        // Example: FRONT 4 and BACK 3 give 7. FRONT 0 and BACK 0
                                        // give 0, and that 0 still counts as a score in the
                                        // averages.
                                        iptStep1 = jBack + jFront;
                                    }
                                }

                                // Same lookup as the KNOWLEDGE one above, for the THINK viewpoint.
                                int iptStep2 = -1;
                                var findData2 = scoreData1.Where(s => s.PrintType == (int)View.SubPages.CsvFileExportPrint.PrintCsvForGarnomex.SetValueMode.STEP1
                                                                && s.ViewType == (int)View.SubPages.CsvFileExportPrint.PrintCsvForGarnomex.SubjectType.THINK
                                                                && s.Surface == (int)View.SubPages.CsvFileExportPrint.Menmen.BOTH)
                                            .OrderByDescending(s => s.PrintDataId);
                                // As with knowledge, a BOTH think record wins over FRONT and BACK
                                // records even when its Score is null; the value is then -1.
                                if (findData2.Count() > 0)
                                {
                                    iptStep2 = findData2.FirstOrDefault().Score ?? -1;
                                }
                                else
                                {
                                    // FRONT and BACK fallback for the think viewpoint, limited to
                                    // records with a non-null Score.
                                    var findDataF = scoreData1.Where(s => s.PrintType == (int)View.SubPages.CsvFileExportPrint.PrintCsvForGarnomex.SetValueMode.STEP1
                                                                            && s.ViewType == (int)View.SubPages.CsvFileExportPrint.PrintCsvForGarnomex.SubjectType.THINK
                                                                            && s.Score != null).OrderByDescending(s => s.PrintDataId);

                                    var findDataB = findDataF.Where(s => s.Surface == (int)View.SubPages.CsvFileExportPrint.Menmen.BACK).OrderByDescending(s => s.PrintDataId);

                                    int jBack = 0;
                                    if (findDataB.Count() > 0)
                                    {
                                        jBack = findDataB.First().Score ?? 0;
                                    }

                                    int jFront = 0;
                                    var findDataFF = findDataF.Where(s => s.Surface == (int)View.SubPages.CsvFileExportPrint.Menmen.FRONT).OrderByDescending(s => s.PrintDataId);
                                    if (findDataFF.Count() > 0)
                                    {
                                        jFront = findDataFF.First().Score ?? 0;
                                    }

                                    if (findDataB.Count() > 0 || findDataFF.Count() > 0)
                                    {
                                        // Example: BACK 2 and no FRONT give a think value of 2.
                                        iptStep2 = jBack + jFront;
                                    }
                                }

                                // -1 means "no score", so each part is clamped to 0 before adding.
                                // Example: 5 and -1 give 5. This value is replaced below by
                                // CalcDisplayTotalData.
                                int iptStepT = (iptStep1 > 0 ? iptStep1 : 0) + (iptStep2 > 0 ? iptStep2 : 0);

                                // BIND records are matched only for STEP1. This method has no
                                // STEP2 subjective lookup.
                                var findData3 = scoreData1.Where(s => s.PrintType == (int)View.SubPages.CsvFileExportPrint.PrintCsvForGarnomex.SetValueMode.STEP1
                                                                 && s.ViewType == (int)View.SubPages.CsvFileExportPrint.PrintCsvForGarnomex.SubjectType.BIND
                                                                 && s.Surface == (int)View.SubPages.CsvFileExportPrint.Menmen.BOTH)
                                            .OrderByDescending(s => s.PrintDataId);

                                // Empty means no subjective text. The value goes to
                                // MakeJudgmentData and is printed as it is.
                                string strPt = string.Empty;
                                // The BIND (subjective) viewpoint holds a text judgment, not a
                                // score. A BOTH record's Subjective is used even if null, in which
                                // case it becomes empty. Otherwise the newest FRONT or BACK record
                                // with non-empty text is used; a null Subjective passes that
                                // filter.
                                if (findData3.Count() > 0)
                                {
                                    strPt = findData3.FirstOrDefault().Subjective ?? string.Empty;
                                }
                                else
                                {
                                    // Fallback for the subjective text. FRONT and BACK are not
                                    // combined here; the single newest record from either side is
                                    // taken.
                                    var findData4 = scoreData1.Where(s => s.PrintType == (int)View.SubPages.CsvFileExportPrint.PrintCsvForGarnomex.SetValueMode.STEP1
                                                                 && s.ViewType == (int)View.SubPages.CsvFileExportPrint.PrintCsvForGarnomex.SubjectType.BIND
                                                                 && (s.Surface == (int)View.SubPages.CsvFileExportPrint.Menmen.FRONT || s.Surface == (int)View.SubPages.CsvFileExportPrint.Menmen.BACK)
                                                                 && s.Subjective != string.Empty)
                                            .OrderByDescending(s => s.PrintDataId);

                                    // With Count() above 0, FirstOrDefault returns a record. No ??
                                    // is applied here, so a null Subjective, which passes the
                                    // filter, leaves strPt null rather than empty.
                                    strPt = (findData4.Count() > 0) ? findData4.FirstOrDefault().Subjective : string.Empty;
                                }

                                // -1 in all three slots means "not loaded", which is what the
                                // averages and print see when kakunin is false.
                                int[] iptStep2Part = new int[3] { -1, -1, -1 };

                                // With kakunin false, all three iptStep2Part slots stay -1. No
                                // STEP2 value then reaches the print cells or the unit averages.
                                if (kakunin == true)
                                {
                                    // STEP2 uses the same BOTH-then-FRONT+BACK rule as STEP1, for
                                    // KNOWLEDGE and then THINK.
                                    var findData5 = scoreData1.Where(s => s.PrintType == (int)View.SubPages.CsvFileExportPrint.PrintCsvForGarnomex.SetValueMode.STEP2
                                                                    && s.ViewType == (int)View.SubPages.CsvFileExportPrint.PrintCsvForGarnomex.SubjectType.KNOWLEDGE
                                                                    && s.Surface == (int)View.SubPages.CsvFileExportPrint.Menmen.BOTH)
                                                .OrderByDescending(s => s.PrintDataId);

                                    // A BOTH STEP2 knowledge record with a null Score gives -1,
                                    // the same result as no record at all.
                                    if (findData5.Count() > 0)
                                    {
                                        iptStep2Part[0] = findData5.FirstOrDefault().Score ?? -1;
                                    }
                                    else
                                    {
                                        // FRONT plus BACK fallback for STEP2 knowledge. The rules
                                        // are the same as for STEP1: only non-null scores, newest
                                        // per side, a missing side counts as 0.
                                        var findDataF = scoreData1.Where(s => s.PrintType == (int)View.SubPages.CsvFileExportPrint.PrintCsvForGarnomex.SetValueMode.STEP2
                                                                                && s.ViewType == (int)View.SubPages.CsvFileExportPrint.PrintCsvForGarnomex.SubjectType.KNOWLEDGE
                                                                                && s.Score != null).OrderByDescending(s => s.PrintDataId);

                                        var findDataB = findDataF.Where(s => s.Surface == (int)View.SubPages.CsvFileExportPrint.Menmen.BACK).OrderByDescending(s => s.PrintDataId);

                                        int jBack = 0;
                                        if (findDataB.Count() > 0)
                                        {
                                            jBack = findDataB.First().Score ?? 0;
                                        }

                                        int jFront = 0;
                                        var findDataFF = findDataF.Where(s => s.Surface == (int)View.SubPages.CsvFileExportPrint.Menmen.FRONT).OrderByDescending(s => s.PrintDataId);
                                        if (findDataFF.Count() > 0)
                                        {
                                            jFront = findDataFF.First().Score ?? 0;
                                        }

                                        if (findDataB.Count() > 0 || findDataFF.Count() > 0)
                                        {
                                            // Example: FRONT 3 and BACK 1 put 4 in slot 0.
                                            iptStep2Part[0] = jBack + jFront;
                                        }
                                    }

                                    var findData6 = scoreData1.Where(s => s.PrintType == (int)View.SubPages.CsvFileExportPrint.PrintCsvForGarnomex.SetValueMode.STEP2
                                                                    && s.ViewType == (int)View.SubPages.CsvFileExportPrint.PrintCsvForGarnomex.SubjectType.THINK
                                                                    && s.Surface == (int)View.SubPages.CsvFileExportPrint.Menmen.BOTH)
                                                .OrderByDescending(s => s.PrintDataId);
                                    // STEP2 think lookup, which fills slot 1. A BOTH record again
                                    // wins even when its Score is null.
                                    if (findData6.Count() > 0)
                                    {
                                        iptStep2Part[1] = findData6.FirstOrDefault().Score ?? -1;
                                    }
                                    else
                                    {
                                        var findDataF = scoreData1.Where(s => s.PrintType == (int)View.SubPages.CsvFileExportPrint.PrintCsvForGarnomex.SetValueMode.STEP2
                                                                                && s.ViewType == (int)View.SubPages.CsvFileExportPrint.PrintCsvForGarnomex.SubjectType.THINK
                                                                                && s.Score != null).OrderByDescending(s => s.PrintDataId);

                                        var findDataB = findDataF.Where(s => s.Surface == (int)View.SubPages.CsvFileExportPrint.Menmen.BACK).OrderByDescending(s => s.PrintDataId);

                                        int jBack = 0;
                                        if (findDataB.Count() > 0)
                                        {
                                            jBack = findDataB.First().Score ?? 0;
                                        }

                                        int jFront = 0;
                                        var findDataFF = findDataF.Where(s => s.Surface == (int)View.SubPages.CsvFileExportPrint.Menmen.FRONT).OrderByDescending(s => s.PrintDataId);
                                        if (findDataFF.Count() > 0)
                                        {
                                            jFront = findDataFF.First().Score ?? 0;
                                        }

                                        if (findDataB.Count() > 0 || findDataFF.Count() > 0)
                                        {
                                            // Example: FRONT 5 and no BACK put 5 in slot 1.
                                            iptStep2Part[1] = jBack + jFront;
                                        }
                                    }

                                    // Negative parts are clamped to 0 here as well. Slot 2 is
                                    // overwritten by CalcDisplayTotalData below.
                                    iptStep2Part[2] = ((iptStep2Part[0] > 0) ? iptStep2Part[0] : 0)
                                                    + ((iptStep2Part[1] > 0) ? iptStep2Part[1] : 0);
                                }

                                // F holds the STEP1 values (knowledge, think, total) and B the
                                // STEP2 values, in the same order for AddViewPointDataToRow.
                                int[] ippUnitF = new int[3] { iptStep1, iptStep2, iptStepT };
                                // The STEP2 values are copied, so the display total can replace
                                // slot 2 without changing iptStep2Part. The averages below still
                                // read iptStep2Part.
                                int[] ippUnitB = new int[3] { iptStep2Part[0], iptStep2Part[1], iptStep2Part[2] };

                                // The displayed total comes from CalcDisplayTotalData, not from
                                // the clamped sums above. The (int) cast drops any fraction.
                                ippUnitF[2] = (int)this.CalcDisplayTotalData(iptStep1, iptStep2);
                                ippUnitB[2] = (int)this.CalcDisplayTotalData(iptStep2Part[0], iptStep2Part[1]);

                                // Unit judgments come from the raw STEP1 scores (including -1)
                                // plus the subjective text. sJudge[0], [1] and [2] are the
                                // knowledge, think and subjective judgments.
                                string[] sJudge = this.MakeJudgmentData(iptStep1, iptStep2, strPt, headerInfo);

                                // This guards display output only. The unit averages and term sums
                                // further down run for every class.
                                if (bClassValid == true)
                                {
                                    // intExcel is the 1-based unit column for this header, in
                                    // header order.
                                    this.AddViewPointDataToRow(row, intExcel, paramSpread, ippUnitF, strPt, sJudge, ippUnitB);

                                    // Checked again because the result of CreateNewRow is used as
                                    // it is.
                                    if (row != null)
                                    {
                                        // One print cell per unit. The E slots take the STEP1
                                        // values, the V slots the STEP2 values and the J slots the
                                        // judgments, for knowledge, think, subjective and total.
                                        ExcelDataMatrix matrix = new ExcelDataMatrix();
                                        // Negative means "no score" and prints blank. 0 prints as
                                        // "0".
                                        if (ippUnitF[0] < 0)
                                            matrix.score1E = string.Empty;
                                        else
                                            matrix.score1E = ippUnitF[0].ToString();
                                        // With kakunin false this slot holds -1, so it prints
                                        // blank.
                                        if (ippUnitB[0] < 0)
                                            matrix.score1V = string.Empty;
                                        else
                                            matrix.score1V = ippUnitB[0].ToString();
                                        // ToString on a string returns it unchanged. A null
                                        // judgment here would throw, so MakeJudgmentData must
                                        // return three non-null entries.
                                        matrix.score1J = sJudge[0].ToString();
                                        if (ippUnitF[1] < 0)
                                            matrix.score2E = string.Empty;
                                        else
                                            matrix.score2E = ippUnitF[1].ToString();
                                        if (ippUnitB[1] < 0)
                                            matrix.score2V = string.Empty;
                                        else
                                            matrix.score2V = ippUnitB[1].ToString();
                                        // Think judgment, from slot 1 of the MakeJudgmentData
                                        // result.
                                        matrix.score2J = sJudge[1].ToString();
                                        // The subjective column has no score pair: the text goes
                                        // in both E and J, and V is a single space, not empty.
                                        matrix.score3E = strPt;
                                        matrix.score3V = " ";
                                        matrix.score3J = strPt;
                                        // The total E slot shows the CalcDisplayTotalData result
                                        // and prints blank when that result is negative.
                                        if (ippUnitF[2] < 0)
                                            matrix.scoreTE = string.Empty;
                                        else
                                            matrix.scoreTE = ippUnitF[2].ToString();
                                        // The total V slot is the STEP2 display total and is blank
                                        // when negative.
                                        if (ippUnitB[2] < 0)
                                            matrix.scoreTV = string.Empty;
                                        else
                                            matrix.scoreTV = ippUnitB[2].ToString();
                                        // Unit rows never print a judgment in the total column.
                                        matrix.scoreTJ = string.Empty;
                                        // Cells are appended in unit order, directly after this
                                        // student's header entry.
                                        ed.matrix.Add(matrix);
                                    }
                                }

                                //平均
                                int ci = intExcel - 1;
                                // Class column for the unit average. Classes outside the selection
                                // still add here, though they get no average row of their own.
                                int cj = intclassCnt;
                                // -1 < x accepts 0 and up, so a real score of 0 is averaged while
                                // a missing one is left out. Example: three students with 4, 0 and
                                // -1 add CalcAddData of 4 and of 0, with count 2.
                                if (-1 < iptStep1)
                                {
                                    // Knowledge also feeds the total sum. The total count is
                                    // raised only once per student, further down.
                                    asAve[ci, cj].sKnowScore.sum += this.CalcAddData(iptStep1);
                                    asAve[ci, cj].sTotaScore.sum += this.CalcAddData(iptStep1);
                                    asAve[ci, cj].sKnowScore.number += 1;
                                }

                                if (-1 < iptStep2)
                                {
                                    // Think sum and count, plus the same addition to the total
                                    // sum.
                                    asAve[ci, cj].sThinScore.sum += this.CalcAddData(iptStep2);
                                    asAve[ci, cj].sTotaScore.sum += this.CalcAddData(iptStep2);
                                    asAve[ci, cj].sThinScore.number += 1;
                                }

                                // STEP2 parts are non-negative only when kakunin was true. With
                                // kakunin false, no STEP2 value enters these averages.
                                if (-1 < iptStep2Part[0])
                                {
                                    asAve[ci, cj].bKnowScore.sum += this.CalcAddData(iptStep2Part[0]);
                                    asAve[ci, cj].bTotaScore.sum += this.CalcAddData(iptStep2Part[0]);
                                    asAve[ci, cj].bKnowScore.number += 1;
                                }

                                if (-1 < iptStep2Part[1])
                                {
                                    asAve[ci, cj].bThinScore.sum += this.CalcAddData(iptStep2Part[1]);
                                    asAve[ci, cj].bTotaScore.sum += this.CalcAddData(iptStep2Part[1]);
                                    asAve[ci, cj].bThinScore.number += 1;
                                }

                                // The total count rises once per student who has either viewpoint.
                                // Example: knowledge 5 and think -1 add only the knowledge value,
                                // with count 1. Knowledge 5 and think 3 add both values, also with
                                // count 1. The total average is therefore a per-student total.
                                if (-1 < iptStep1 || -1 < iptStep2)
                                {
                                    asAve[ci, cj].sTotaScore.number += 1;
                                }

                                // Same rule for STEP2: one count per student with any STEP2 part.
                                if (-1 < iptStep2Part[0] || -1 < iptStep2Part[1])
                                {
                                    asAve[ci, cj].bTotaScore.number += 1;
                                }

                                // Same addition into the grade column (index classCount), so the
                                // grade average covers every class, including those not printed.
                                ci = intExcel - 1;
                                // Grade column: the extra last column, one past the last class
                                // index.
                                cj = strClassNames.Count();
                                // The tests are the same as for the class column and run for every
                                // student. The grade sums for a unit therefore equal the sum of
                                // all class sums for that unit.
                                if (-1 < iptStep1)
                                {
                                    asAve[ci, cj].sKnowScore.sum += this.CalcAddData(iptStep1);
                                    asAve[ci, cj].sTotaScore.sum += this.CalcAddData(iptStep1);
                                    asAve[ci, cj].sKnowScore.number += 1;
                                }

                                if (-1 < iptStep2)
                                {
                                    asAve[ci, cj].sThinScore.sum += this.CalcAddData(iptStep2);
                                    asAve[ci, cj].sTotaScore.sum += this.CalcAddData(iptStep2);
                                    asAve[ci, cj].sThinScore.number += 1;
                                }

                                if (-1 < iptStep2Part[0])
                                {
                                    asAve[ci, cj].bKnowScore.sum += this.CalcAddData(iptStep2Part[0]);
                                    asAve[ci, cj].bTotaScore.sum += this.CalcAddData(iptStep2Part[0]);
                                    asAve[ci, cj].bKnowScore.number += 1;
                                }

                                if (-1 < iptStep2Part[1])
                                {
                                    asAve[ci, cj].bThinScore.sum += this.CalcAddData(iptStep2Part[1]);
                                    asAve[ci, cj].bTotaScore.sum += this.CalcAddData(iptStep2Part[1]);
                                    asAve[ci, cj].bThinScore.number += 1;
                                }

                                if (-1 < iptStep1 || -1 < iptStep2)
                                {
                                    asAve[ci, cj].sTotaScore.number += 1;
                                }

                                if (-1 < iptStep2Part[0] || -1 < iptStep2Part[1])
                                {
                                    asAve[ci, cj].bTotaScore.number += 1;
                                }

                                // term 1-based
                                int term = headerInfo.Semester - 1;
                                // Units with Semester 0 or below are still shown and averaged as
                                // units but stay out of the term and year totals. Semester 4 gives
                                // index 3, the year slot itself, and larger values go past the
                                // four-slot arrays.
                                if (0 <= term)
                                {
                                    // CalcAddData is applied without checking for -1, so how a
                                    // missing score adds to a term sum depends on what it returns
                                    // for -1.
                                    double dpiStep1 = this.CalcAddData(iptStep1);
                                    // Each missing score becomes CalcAddData(-1) here. The unit
                                    // averages above kept missing scores out through their -1
                                    // tests.
                                    double dpiStep2 = this.CalcAddData(iptStep2);
                                    double dpiStep2Part0 = this.CalcAddData(iptStep2Part[0]);
                                    double dpiStep2Part1 = this.CalcAddData(iptStep2Part[1]);
                                    // Term sums for this unit's term.
                                    dStSum[term] += dpiStep1;
                                    dThSum[term] += dpiStep2;
                                    dStSumPer[term] += (dpiStep1 + dpiStep2);
                                    dJuStSum[term] += dpiStep2Part0;
                                    dJuThSum[term] += dpiStep2Part1;
                                    dJuStSumPer[term] += (dpiStep2Part0 + dpiStep2Part1);
                                    // Judgment scores are added whatever their value; the counters
                                    // below count only the positive ones.
                                    dJuStJudgeSum[term] += CalcJudgeScore(sJudge[0]);
                                    dJuThJudgeSum[term] += CalcJudgeScore(sJudge[1]);
                                    dJuSuJudgeSum[term] += CalcJudgeScore(sJudge[2]);
                                    // Only positively scored judgments are counted. A term
                                    // judgment is then based on judged units only.
                                    if (0 < CalcJudgeScore(sJudge[0]))
                                        dJuStNumSumPer[term]++;
                                    if (0 < CalcJudgeScore(sJudge[1]))
                                        dJuThNumSumPer[term]++;
                                    if (0 < CalcJudgeScore(sJudge[2]))
                                        dJuSuNumSumPer[term]++;

                                    // The year total (index 3) collects every unit with a valid
                                    // term.
                                    dStSum[3] += dpiStep1;
                                    // The year slot gets the same values as the term slot. For
                                    // units with Semester 1 to 3, index 3 therefore equals the sum
                                    // of indexes 0 to 2.
                                    dThSum[3] += dpiStep2;
                                    dStSumPer[3] += (dpiStep1 + dpiStep2);
                                    dJuStSum[3] += dpiStep2Part0;
                                    dJuThSum[3] += dpiStep2Part1;
                                    dJuStSumPer[3] += (dpiStep2Part0 + dpiStep2Part1);
                                    dJuStJudgeSum[3] += CalcJudgeScore(sJudge[0]);
                                    dJuThJudgeSum[3] += CalcJudgeScore(sJudge[1]);
                                    dJuSuJudgeSum[3] += CalcJudgeScore(sJudge[2]);
                                    if (0 < CalcJudgeScore(sJudge[0]))
                                        dJuStNumSumPer[3]++;
                                    if (0 < CalcJudgeScore(sJudge[1]))
                                        dJuThNumSumPer[3]++;
                                    if (0 < CalcJudgeScore(sJudge[2]))
                                        dJuSuNumSumPer[3]++;
                                }
                                // Moves to the next unit column. After the loop it points to the
                                // first term column.
                                intExcel++;
                            }

                            int _3HantekiStart = 0;
                            int _3HantekiTerminate = 3;
                            // Only terms _3HantekiStart to _3HantekiTerminate-1 are printed. The
                            // defaults 0 and 3 are overwritten by the out call. Term column
                            // positions are offset from intExcel by the start, so they stay next
                            // to the last unit column.
                            this.SetTerminateColHeaderRange(out _3HantekiStart, out _3HantekiTerminate);

                            // Shared by the term loop and the year cell. Every slot is set before
                            // each use, so values left from the previous term are never read.
                            int[] ippF = new int[3];
                            int[] ippB = new int[3];
                            // Only the term range chosen by SetTerminateColHeaderRange produces
                            // cells, but all four accumulator slots were filled anyway. The year
                            // still includes every term.
                            for (int i = _3HantekiStart; i < _3HantekiTerminate; i++)
                            {
                                // Classes that are not printed get no term cells at all.
                                if (bClassValid == true)
                                {
                                    // The (int) cast drops the fraction. Example: a term sum of
                                    // 17.5 shows as 17.
                                    ippF[0] = (int)dStSum[i];
                                    ippF[1] = (int)dThSum[i];
                                    ippF[2] = (int)dStSumPer[i];
                                    ippB[0] = (int)dJuStSum[i];
                                    ippB[1] = (int)dJuThSum[i];
                                    ippB[2] = (int)dJuStSumPer[i];

                                    // Term judgments are built from the raw knowledge and think
                                    // sums plus the subjective judgment sum, with the judged-unit
                                    // counts as divisors for MakeTerminateJudgmentDataD2. i + 1 is
                                    // the 1-based term.
                                    double[] dStTmp = new double[3] { dStSum[i], dThSum[i], dJuSuJudgeSum[i] };
                                    // Per-term counts of positively judged units, for knowledge,
                                    // think and subjective.
                                    int[] iJgTmp = new int[3] { dJuStNumSumPer[i], dJuThNumSumPer[i], dJuSuNumSumPer[i] };

                                    // The subjective term judgment sJudge[2] also fills the text
                                    // slot of the row.
                                    string[] sJudge = this.MakeTerminateJudgmentDataD2(i + 1, dStTmp, iJgTmp);

                                    // The term column is intExcel plus the offset inside the
                                    // printed range. Example: 5 units give intExcel 6; with start
                                    // 1, term index 2 goes to column 7.
                                    this.AddViewPointDataToRow(row, (intExcel + i - _3HantekiStart)
                                        , paramSpread, ippF, sJudge[2], sJudge, ippB);

                                    // Term cell printed in the same layout as a unit cell. The
                                    // subjective term judgment fills both its E and J slots.
                                    if (row != null)
                                    {
                                        ExcelDataMatrix matrix = new ExcelDataMatrix();
                                        if (0 > ippF[0])
                                            matrix.score1E = string.Empty;
                                        else
                                            matrix.score1E = ippF[0].ToString();
                                        if (0 > ippB[0])
                                            matrix.score1V = string.Empty;
                                        else
                                            matrix.score1V = ippB[0].ToString();
                                        matrix.score1J = sJudge[0].ToString();
                                        if (0 > ippF[1])
                                            matrix.score2E = string.Empty;
                                        else
                                            matrix.score2E = ippF[1].ToString();
                                        if (0 > ippB[1])
                                            matrix.score2V = string.Empty;
                                        else
                                            matrix.score2V = ippB[1].ToString();
                                        matrix.score2J = sJudge[1].ToString();
                                        matrix.score3E = sJudge[2];
                                        matrix.score3V = " ";
                                        matrix.score3J = sJudge[2];
                                        if (0 > ippF[2])
                                            matrix.scoreTE = string.Empty;
                                        else
                                            matrix.scoreTE = ippF[2].ToString();
                                        if (0 > ippB[2])
                                            matrix.scoreTV = string.Empty;
                                        else
                                            matrix.scoreTV = ippB[2].ToString();
                                        matrix.scoreTJ = string.Empty;
                                        ed.matrix.Add(matrix);
                                    }
                                }
                            }
                            // The year column for a student is only computed fresh in a
                            // one-semester, all-class run. That same run stores the values in lSum
                            // and gSum so later runs can show them.
                            if (bClassValid == true)
                            {
                                // The selection test reads the sClass field, not the csvClassName
                                // argument, and the semester test reads eSemester. Those two
                                // fields decide whether the year column is computed or read back.
                                if (eSemester == ViewpointSpreadsheetWprint.CST_ONE_SEMESTER
                                    && sClass == ViewpointSpreadsheetWprint.CST_ALL_CLASS_STR)
                                {
                                    // Year totals come from accumulator index 3 and are truncated
                                    // by the (int) cast, like the term cells.
                                    ippF[0] = (int)dStSum[3];
                                    ippF[1] = (int)dThSum[3];
                                    ippF[2] = (int)dStSumPer[3];
                                    ippB[0] = (int)dJuStSum[3];
                                    ippB[1] = (int)dJuThSum[3];
                                    ippB[2] = (int)dJuStSumPer[3];
                                    // Period 0 tells MakeTerminateJudgmentDataD2 the year is being
                                    // judged, not a term.
                                    string[] sJudge = new string[3] { "", "", "" };
                                    // The year judgment uses the year sums and the year counts of
                                    // positive judgments.
                                    sJudge = this.MakeTerminateJudgmentDataD2(0, new double[] { dStSum[3], dThSum[3], dJuSuJudgeSum[3] }, new int[] { dJuStNumSumPer[3], dJuThNumSumPer[3], dJuSuNumSumPer[3] });
                                    // The year column comes straight after the last printed term:
                                    // intExcel - start + terminate. Example: 5 units, terms 0..3:
                                    // intExcel = 6, so terms go in columns 6 to 8 and the year
                                    // goes in column 9.
                                    this.AddViewPointDataToRow(row, (intExcel - _3HantekiStart + _3HantekiTerminate)
                                        , paramSpread, ippF, sJudge[2], sJudge, ippB);

                                    // Year cell printed in the same layout as the term cells.
                                    if (row != null)
                                    {
                                        ExcelDataMatrix matrix = new ExcelDataMatrix();
                                        if (0 > ippF[0])
                                            matrix.score1E = string.Empty;
                                        else
                                            matrix.score1E = ippF[0].ToString();
                                        if (0 > ippB[0])
                                            matrix.score1V = string.Empty;
                                        else
                                            matrix.score1V = ippB[0].ToString();
                                        matrix.score1J = sJudge[0].ToString();
                                        if (0 > ippF[1])
                                            matrix.score2E = string.Empty;
                                        else
                                            matrix.score2E = ippF[1].ToString();
                                        if (0 > ippB[1])
                                            matrix.score2V = string.Empty;
                                        else
                                            matrix.score2V = ippB[1].ToString();
                                        matrix.score2J = sJudge[1].ToString();
                                        matrix.score3E = sJudge[2];
                                        matrix.score3V = " ";
                                        matrix.score3J = sJudge[2];
                                        if (0 > ippF[2])
                                            matrix.scoreTE = string.Empty;
                                        else
                                            matrix.scoreTE = ippF[2].ToString();
                                        if (0 > ippB[2])
                                            matrix.scoreTV = string.Empty;
                                        else
                                            matrix.scoreTV = ippB[2].ToString();
                                        matrix.scoreTJ = string.Empty;
                                        // The year cell is the last of this student's cells in
                                        // ed.matrix.
                                        ed.matrix.Add(matrix);
                                    }
                                    // Year values for this student are stored in the same order in
                                    // both lists. gSum outlives the call and is read by later
                                    // non-all-class runs.
                                    lSum.Add(new SumScore
                                    {
                                        sKnowScore = dStSum[3],
                                        sThinScore = dThSum[3],
                                        sTotaScore = dStSumPer[3],
                                        bKnowScore = dJuStSum[3],
                                        bThinScore = dJuThSum[3],
                                        bTotaScore = dJuStSumPer[3],
                                        KnowJudge = this.MakeTerminateJudgmentDataD(dJuStJudgeSum[3], dJuStNumSumPer[3]),
                                        ThinJudge = this.MakeTerminateJudgmentDataD(dJuThJudgeSum[3], dJuThNumSumPer[3]),
                                        SubjJudge = this.MakeTerminateJudgmentDataD(dJuSuJudgeSum[3], dJuSuNumSumPer[3])

                                    });

                                    // Same values as the lSum entry. gSum is the copy that later
                                    // runs index into.
                                    gSum.Add(new SumScore
                                    {
                                        sKnowScore = dStSum[3],
                                        sThinScore = dThSum[3],
                                        sTotaScore = dStSumPer[3],
                                        bKnowScore = dJuStSum[3],
                                        bThinScore = dJuThSum[3],
                                        bTotaScore = dJuStSumPer[3],
                                        KnowJudge = this.MakeTerminateJudgmentDataD(dJuStJudgeSum[3], dJuStNumSumPer[3]),
                                        ThinJudge = this.MakeTerminateJudgmentDataD(dJuThJudgeSum[3], dJuThNumSumPer[3]),
                                        SubjJudge = this.MakeTerminateJudgmentDataD(dJuSuJudgeSum[3], dJuSuNumSumPer[3])

                                    });
                                }
                                else
                                {

                                    // Finds this student's gSum entry. The real students of the
                                    // classes numbered below adminClassNo are counted first, with
                                    // the class year entry stored after each class that has rows,
                                    // then dataCount (0-based position in this class) is added. This
                                    // relies on class numbers starting at 1 and on StudentsFromDB
                                    // matching the roster used in the all-class run.
                                    int iHenkouNo = 0;

                                    // Example: class 1 has 30 real students and class 2 is being
                                    // drawn. The loop adds 30 + 1 for class 1 and stops at h = 1.
                                    // The third real student of class 2 (dataCount 2) then reads
                                    // gSum[33], after class 1's 30 students and its year entry.
                                    for (int h = 0; h < strClassNames.Count(); h++)
                                    {
                                        if (h + 1 != adminClassNo)
                                        {
                                            // The +1 counts a class year entry whenever
                                            // StudentsFromDB holds any student of that class,
                                            // placeholders included. The student count itself
                                            // leaves placeholders out.
                                            iHenkouNo += StudentsFromDB.Where(s => s.Class == (h + 1)).Where(s => s.Name != ClassRosterBase.MSG_INPUT_INIT_NAME && s.Name != ClassRosterBase.MSG_INPUT_PLACEHOLDER).Count() + (StudentsFromDB.Any(s => s.Class == (h + 1)) ? 1 : 0);
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }

                                    // dataCount is this student's 0-based position among the real
                                    // students of the class, so it is added last.
                                    iHenkouNo += dataCount;

                                    // Throws if gSum is null or shorter than the computed index,
                                    // for example when no all-class run has happened.
                                    ippF[0] = (int)gSum[iHenkouNo].sKnowScore;
                                    ippF[1] = (int)gSum[iHenkouNo].sThinScore;
                                    ippF[2] = (int)gSum[iHenkouNo].sTotaScore;
                                    ippB[0] = (int)gSum[iHenkouNo].bKnowScore;
                                    ippB[1] = (int)gSum[iHenkouNo].bThinScore;
                                    ippB[2] = (int)gSum[iHenkouNo].bTotaScore;
                                    // These blanks are overwritten with the stored judgments on
                                    // the next lines and are never printed.
                                    string[] sJudge = new string[3] { "", "", "" };
                                    sJudge[0] = gSum[iHenkouNo].KnowJudge;
                                    sJudge[1] = gSum[iHenkouNo].ThinJudge;
                                    sJudge[2] = gSum[iHenkouNo].SubjJudge;
                                    // The column formula is the same as in the computed branch, so
                                    // stored and freshly computed year values land in the same
                                    // column.
                                    this.AddViewPointDataToRow(row, (intExcel - _3HantekiStart + _3HantekiTerminate), paramSpread, ippF, sJudge[2], sJudge, ippB);

                                    // Stored year cell printed in the same layout as a computed
                                    // one.
                                    if (row != null)
                                    {
                                        ExcelDataMatrix matrix = new ExcelDataMatrix();
                                        if (0 > ippF[0])
                                            matrix.score1E = string.Empty;
                                        else
                                            matrix.score1E = ippF[0].ToString();
                                        if (0 > ippB[0])
                                            matrix.score1V = string.Empty;
                                        else
                                            matrix.score1V = ippB[0].ToString();
                                        matrix.score1J = sJudge[0].ToString();
                                        if (0 > ippF[1])
                                            matrix.score2E = string.Empty;
                                        else
                                            matrix.score2E = ippF[1].ToString();
                                        if (0 > ippB[1])
                                            matrix.score2V = string.Empty;
                                        else
                                            matrix.score2V = ippB[1].ToString();
                                        matrix.score2J = sJudge[1].ToString();
                                        matrix.score3E = sJudge[2];
                                        matrix.score3V = " ";
                                        matrix.score3J = sJudge[2];
                                        if (0 > ippF[2])
                                            matrix.scoreTE = string.Empty;
                                        else
                                            matrix.scoreTE = ippF[2].ToString();
                                        if (0 > ippB[2])
                                            matrix.scoreTV = string.Empty;
                                        else
                                            matrix.scoreTV = ippB[2].ToString();
                                        matrix.scoreTJ = string.Empty;
                                        ed.matrix.Add(matrix);
                                    }
                                }
                            }

                            // The student row is added only after all its unit, term and year
                            // cells are filled.
                            if (row != null)
                            {
                                // Student rows are added in roster order, the same order as their
                                // ed.row entries.
                                _viewPointDataTable.Rows.Add(row);
                            }
                        }

                        //クラス終わり毎に 平均情報をデータに入れる
                        DataRow rowAve = null;
                        // The class average row is built only for printed classes. The class's
                        // asAve column was filled either way and already counted toward the grade
                        // column.
                        if (bClassValid == true)
                        {
                            // Average row for the class. Its unit, term and year cells are filled
                            // before it is added to the table.
                            rowAve = CreateClassAverageRow(paramSpread, adminClassName);

                            if (rowAve != null)
                            {
                                // Print header for the class average. Sex and number are blank.
                                ExcelDataRow outRow = new ExcelDataRow();
                                outRow.cls = adminClassName;
                                outRow.sex = string.Empty;
                                outRow.number = string.Empty;
                                outRow.name = "クラス平均";
                                outRow.kind1 = "知技";
                                outRow.kind2 = "思判表";
                                outRow.kind3 = "主体的";
                                outRow.total = "合計";
                                ed.row.Add(outRow);
                            }

                            #region 前半
                            // Unit slot index. It follows the header order, so it equals the
                            // intExcel - 1 used while the students were summed.
                            int ei = 0;
                            foreach (ViewPointHeaderAndFullScoreInfo headerInfo in _lstViewPointHeaderAndFullScoreInfo)
                            {
                                // Uses this class's column. intclassCnt is not advanced until
                                // after the class is done.
                                int cj = intclassCnt;

                                double[] dStTmp = new double[3] { 0, 0, 0 };
                                double[] ipp = new double[3] { 0, 0, 0 };

                                // Class unit average for knowledge, from the unit slot's sum and
                                // count filled in the student loop.
                                dStTmp[0] = this.CalcDisplayScore(asAve[ei, cj].sKnowScore.sum, asAve[ei, cj].sKnowScore.number);
                                dStTmp[1] = this.CalcDisplayScore(asAve[ei, cj].sThinScore.sum, asAve[ei, cj].sThinScore.number);
                                dStTmp[2] = this.CalcDisplayScore(asAve[ei, cj].sTotaScore.sum, asAve[ei, cj].sTotaScore.number);
                                // STEP2 averages, from the b* fields of the same slot.
                                ipp[0] = this.CalcDisplayScore(asAve[ei, cj].bKnowScore.sum, asAve[ei, cj].bKnowScore.number);
                                ipp[1] = this.CalcDisplayScore(asAve[ei, cj].bThinScore.sum, asAve[ei, cj].bThinScore.number);
                                ipp[2] = this.CalcDisplayScore(asAve[ei, cj].bTotaScore.sum, asAve[ei, cj].bTotaScore.number);

                                // The class unit judgment comes from the averaged scores and has
                                // no subjective text.
                                string[] sJudge = this.MakeJudgmentDataD(dStTmp[0], dStTmp[1], string.Empty, headerInfo);

                                // Unit cell of the class row, at the same column (ei + 1) as the
                                // student unit cells.
                                this.AddViewPointDataToRowD(rowAve, ei + 1, paramSpread, dStTmp, sJudge[2], sJudge, ipp);

                                if (rowAve != null)
                                {
                                    // Averages print with one decimal. Example: 7.5 prints as
                                    // '7.5' and 8 as '8.0'. A negative average prints blank.
                                    ExcelDataMatrix matrix = new ExcelDataMatrix();
                                    if (dStTmp[0] < 0)
                                        matrix.score1E = string.Empty;
                                    else
                                        matrix.score1E = dStTmp[0].ToString("F1");
                                    if (ipp[0] < 0)
                                        matrix.score1V = string.Empty;
                                    else
                                        matrix.score1V = ipp[0].ToString("F1");
                                    matrix.score1J = sJudge[0].ToString();
                                    if (dStTmp[1] < 0)
                                        matrix.score2E = string.Empty;
                                    else
                                        matrix.score2E = dStTmp[1].ToString("F1");
                                    if (ipp[1] < 0)
                                        matrix.score2V = string.Empty;
                                    else
                                        matrix.score2V = ipp[1].ToString("F1");
                                    matrix.score2J = sJudge[1].ToString();
                                    matrix.score3E = sJudge[2];
                                    matrix.score3V = " ";
                                    matrix.score3J = sJudge[2];
                                    if (dStTmp[2] < 0)
                                        matrix.scoreTE = string.Empty;
                                    else
                                        matrix.scoreTE = dStTmp[2].ToString("F1");
                                    if (ipp[2] < 0)
                                        matrix.scoreTV = string.Empty;
                                    else
                                        matrix.scoreTV = ipp[2].ToString("F1");
                                    matrix.scoreTJ = string.Empty;
                                    // Appended in unit order, right after the class header entry.
                                    ed.matrix.Add(matrix);
                                }

                                // Unit judgments are set (=), not added. Each unit slot holds one
                                // judgment with count 1.
                                if (0 < CalcJudgeScore(sJudge[0]))
                                {
                                    asAve[ei, cj].KnowJudge.sum = CalcJudgeScore(sJudge[0]);
                                    asAve[ei, cj].KnowJudge.number = 1;
                                }

                                if (0 < CalcJudgeScore(sJudge[1]))
                                {
                                    asAve[ei, cj].ThinJudge.sum = CalcJudgeScore(sJudge[1]);
                                    asAve[ei, cj].ThinJudge.number = 1;
                                }

                                if (0 < CalcJudgeScore(sJudge[2]))
                                {
                                    asAve[ei, cj].SubjJudge.sum = CalcJudgeScore(sJudge[2]);
                                    asAve[ei, cj].SubjJudge.number = 1;
                                }

                                // term 1-based
                                int term = headerInfo.Semester - 1;
                                // Term and year totals for the class are sums of unit averages,
                                // each unit counted once. Example: term 1 unit averages 7.5 and
                                // 8.0 make term sum 15.5 with number 2.
                                if (0 <= term)
                                {
                                    // Term slot row. Example: sAllTermNumber 20 and Semester 2
                                    // give term 1, so ck is 21. cy is always 23 in that case, the
                                    // year slot.
                                    int ck = term + this.sAllTermNumber;
                                    int cy = this.sAllTermNumber + 3;

                                    // Only units where some student had that viewpoint take part,
                                    // so empty units do not add zeros or counts.
                                    if (0 < asAve[ei, cj].sKnowScore.number)
                                    {
                                        // Adds this unit's class average, not its raw sum, so each
                                        // unit weighs the same whatever its number of scored
                                        // students.
                                        asAve[ck, cj].sKnowScore.sum += this.CalcDisplayScore(asAve[ei, cj].sKnowScore.sum, asAve[ei, cj].sKnowScore.number);
                                        asAve[ck, cj].sTotaScore.sum += this.CalcDisplayScore(asAve[ei, cj].sKnowScore.sum, asAve[ei, cj].sKnowScore.number);

                                        asAve[cy, cj].sKnowScore.sum += this.CalcDisplayScore(asAve[ei, cj].sKnowScore.sum, asAve[ei, cj].sKnowScore.number);
                                        asAve[cy, cj].sTotaScore.sum += this.CalcDisplayScore(asAve[ei, cj].sKnowScore.sum, asAve[ei, cj].sKnowScore.number);

                                        // The counts are units with data, not students. The term
                                        // cells below divide by 1, not by these counts.
                                        asAve[ck, cj].sKnowScore.number += 1;
                                        asAve[ck, cj].sTotaScore.number += 1;
                                        asAve[cy, cj].sKnowScore.number += 1;
                                        asAve[cy, cj].sTotaScore.number += 1;
                                    }

                                    // The think unit average is added the same way, into the think
                                    // sum and the total.
                                    if (0 < asAve[ei, cj].sThinScore.number)
                                    {
                                        asAve[ck, cj].sThinScore.sum += this.CalcDisplayScore(asAve[ei, cj].sThinScore.sum, asAve[ei, cj].sThinScore.number);
                                        asAve[ck, cj].sTotaScore.sum += this.CalcDisplayScore(asAve[ei, cj].sThinScore.sum, asAve[ei, cj].sThinScore.number);

                                        asAve[cy, cj].sThinScore.sum += this.CalcDisplayScore(asAve[ei, cj].sThinScore.sum, asAve[ei, cj].sThinScore.number);
                                        asAve[cy, cj].sTotaScore.sum += this.CalcDisplayScore(asAve[ei, cj].sThinScore.sum, asAve[ei, cj].sThinScore.number);

                                        asAve[ck, cj].sThinScore.number += 1;
                                        asAve[ck, cj].sTotaScore.number += 1;
                                        asAve[cy, cj].sThinScore.number += 1;
                                        asAve[cy, cj].sTotaScore.number += 1;
                                    }

                                    // STEP2 knowledge average, added to term and year only for
                                    // units where some student had a STEP2 value.
                                    if (0 < asAve[ei, cj].bKnowScore.number)
                                    {
                                        asAve[ck, cj].bKnowScore.sum += this.CalcDisplayScore(asAve[ei, cj].bKnowScore.sum, asAve[ei, cj].bKnowScore.number);
                                        asAve[ck, cj].bTotaScore.sum += this.CalcDisplayScore(asAve[ei, cj].bKnowScore.sum, asAve[ei, cj].bKnowScore.number);

                                        asAve[cy, cj].bKnowScore.sum += this.CalcDisplayScore(asAve[ei, cj].bKnowScore.sum, asAve[ei, cj].bKnowScore.number);
                                        asAve[cy, cj].bTotaScore.sum += this.CalcDisplayScore(asAve[ei, cj].bKnowScore.sum, asAve[ei, cj].bKnowScore.number);

                                        asAve[ck, cj].bKnowScore.number += 1;
                                        asAve[ck, cj].bTotaScore.number += 1;
                                        asAve[cy, cj].bKnowScore.number += 1;
                                        asAve[cy, cj].bTotaScore.number += 1;
                                    }

                                    // STEP2 think average, added in the same way.
                                    if (0 < asAve[ei, cj].bThinScore.number)
                                    {
                                        asAve[ck, cj].bThinScore.sum += this.CalcDisplayScore(asAve[ei, cj].bThinScore.sum, asAve[ei, cj].bThinScore.number);
                                        asAve[ck, cj].bTotaScore.sum += this.CalcDisplayScore(asAve[ei, cj].bThinScore.sum, asAve[ei, cj].bThinScore.number);

                                        asAve[cy, cj].bThinScore.sum += this.CalcDisplayScore(asAve[ei, cj].bThinScore.sum, asAve[ei, cj].bThinScore.number);
                                        asAve[cy, cj].bTotaScore.sum += this.CalcDisplayScore(asAve[ei, cj].bThinScore.sum, asAve[ei, cj].bThinScore.number);

                                        asAve[ck, cj].bThinScore.number += 1;
                                        asAve[ck, cj].bTotaScore.number += 1;
                                        asAve[cy, cj].bThinScore.number += 1;
                                        asAve[cy, cj].bTotaScore.number += 1;
                                    }

                                    // The term judgment sums the judgment score of each unit's
                                    // class average. Code 1 selects knowledge and 2 selects think
                                    // in MakeJudgmentDataD. No subjective unit judgment is added
                                    // to term or year here.
                                    if (0 < this.CalcDisplayScore(asAve[ei, cj].sKnowScore.sum
                                        , asAve[ei, cj].sKnowScore.number))
                                    {
                                        // MakeJudgmentDataD with code 1 turns the class knowledge
                                        // average into a judgment string. CalcJudgeScore turns
                                        // that string back into a number so it can be summed.
                                        asAve[ck, cj].KnowJudge.sum +=
                                            this.CalcJudgeScore((this.MakeJudgmentDataD(1, this.CalcDisplayScore(asAve[ei, cj].sKnowScore.sum
                                                                                        , asAve[ei, cj].sKnowScore.number), headerInfo)));
                                        asAve[cy, cj].KnowJudge.sum +=
                                            this.CalcJudgeScore((this.MakeJudgmentDataD(1, this.CalcDisplayScore(asAve[ei, cj].sKnowScore.sum
                                                                                        , asAve[ei, cj].sKnowScore.number), headerInfo)));
                                        // Counts the judged units that are passed as term and year
                                        // divisors.
                                        asAve[ck, cj].KnowJudge.number++;
                                        asAve[cy, cj].KnowJudge.number++;
                                    }


                                    // Same for think with code 2, only when the think average is
                                    // above 0.
                                    if (0 < this.CalcDisplayScore(asAve[ei, cj].sThinScore.sum
                                        , asAve[ei, cj].sThinScore.number))
                                    {
                                        asAve[ck, cj].ThinJudge.sum +=
                                            this.CalcJudgeScore((this.MakeJudgmentDataD(2, this.CalcDisplayScore(asAve[ei, cj].sThinScore.sum
                                                                                        , asAve[ei, cj].sThinScore.number), headerInfo)));
                                        asAve[cy, cj].ThinJudge.sum +=
                                            this.CalcJudgeScore((this.MakeJudgmentDataD(2, this.CalcDisplayScore(asAve[ei, cj].sThinScore.sum
                                                                                        , asAve[ei, cj].sThinScore.number), headerInfo)));
                                        asAve[ck, cj].ThinJudge.number++;
                                        asAve[cy, cj].ThinJudge.number++;
                                    }
                                }
                                // Moves to the next unit slot, in step with the foreach.
                                ei++;
                            }
                            #endregion

                            int _3HantekiStart = 0;
                            int _3HantekiTerminate = 3;
                            // Same printed term range as the student rows, so the class term cells
                            // line up under them.
                            this.SetTerminateColHeaderRange(out _3HantekiStart, out _3HantekiTerminate);

                            // Term cells of the class row.
                            for (int i = _3HantekiStart; i < _3HantekiTerminate; i++)
                            {
                                int cj = intclassCnt;
                                // Term slot row. Example: sAllTermNumber 20 and term index 2 give
                                // row 22.
                                int di = i + this.sAllTermNumber;

                                double[] ipp = new double[3] { 0, 0, 0 };
                                double[] dStTmp = new double[3] { 0, 0, 0 };

                                // Divisor 1: the term sum is already a sum of unit averages, so
                                // the cell shows that sum, not an average. Example: 15.5 prints as
                                // "15.5".
                                dStTmp[0] = this.CalcDisplayScore(asAve[di, cj].sKnowScore.sum, 1);
                                dStTmp[1] = this.CalcDisplayScore(asAve[di, cj].sThinScore.sum, 1);
                                dStTmp[2] = this.CalcDisplayScore(asAve[di, cj].sTotaScore.sum, 1);
                                ipp[0] = this.CalcDisplayScore(asAve[di, cj].bKnowScore.sum, 1);
                                ipp[1] = this.CalcDisplayScore(asAve[di, cj].bThinScore.sum, 1);
                                ipp[2] = this.CalcDisplayScore(asAve[di, cj].bTotaScore.sum, 1);

                                // Judged-unit counts for knowledge, think and subjective in this
                                // term slot.
                                int[] asave = new int[3] { asAve[di, cj].KnowJudge.number, asAve[di, cj].ThinJudge.number, asAve[di, cj].SubjJudge.number };
                                // The subjective term judgment uses SubjJudge from the term slot.
                                // This method only sets SubjJudge on unit rows, so unless it is
                                // filled elsewhere it has sum 0 and number 0.
                                double[] dtmp = new double[3] { dStTmp[0], dStTmp[1], asAve[di, cj].SubjJudge.sum };
                                // i + 1 is the 1-based term. The judgments come from the term sums
                                // and the counts above.
                                string[] sJudge2 = this.MakeTerminateJudgmentDataD2((i + 1), dtmp, asave);

                                // Term columns start right after the N unit columns: N + i - start
                                // + 1.
                                this.AddViewPointDataToRowD(rowAve, (_lstViewPointHeaderAndFullScoreInfo.Count + i - _3HantekiStart + 1),
                                                             paramSpread, dStTmp, sJudge2[2], sJudge2, ipp);

                                // Class term cell, printed with one-decimal values.
                                if (rowAve != null)
                                {
                                    ExcelDataMatrix matrix = new ExcelDataMatrix();

                                    if (0 > dStTmp[0])
                                        matrix.score1E = string.Empty;
                                    else
                                        matrix.score1E = dStTmp[0].ToString("F1");
                                    if (0 > ipp[0])
                                        matrix.score1V = string.Empty;
                                    else
                                        matrix.score1V = ipp[0].ToString("F1");
                                    matrix.score1J = sJudge2[0].ToString();
                                    if (0 > dStTmp[1])
                                        matrix.score2E = string.Empty;
                                    else
                                        matrix.score2E = dStTmp[1].ToString("F1");
                                    if (0 > ipp[1])
                                        matrix.score2V = string.Empty;
                                    else
                                        matrix.score2V = ipp[1].ToString("F1");
                                    matrix.score2J = sJudge2[1].ToString();

                                    matrix.score3E = sJudge2[2];
                                    matrix.score3V = " ";
                                    matrix.score3J = sJudge2[2];

                                    if (0 > dStTmp[2])
                                        matrix.scoreTE = string.Empty;
                                    else
                                        matrix.scoreTE = dStTmp[2].ToString("F1");
                                    if (0 > ipp[2])
                                        matrix.scoreTV = string.Empty;
                                    else
                                        matrix.scoreTV = ipp[2].ToString("F1");
                                    matrix.scoreTJ = string.Empty;
                                    // Term cells follow the class unit cells in ed.matrix.
                                    ed.matrix.Add(matrix);
                                }
                            }

                            // 学年合計
                            double[] dYearJudgeTmp = new double[3];
                            int[] iYearNum = new int[3];
                            double[] dYearTmp = new double[3];
                            double[] ippYear = new double[3];
                            int classIdx = intclassCnt;
                            int yearIdx = this.sAllTermNumber + 3;
                            // Filled by one of the two branches below and then printed.
                            string[] sYearJudge = new string[3];
                            // In an all-class, one-semester run the class year values are computed
                            // from the year slot. The results go to lSum and gSum, right after
                            // this class's students.
                            if (eSemester == ViewpointSpreadsheetWprint.CST_ONE_SEMESTER
                                && sClass == ViewpointSpreadsheetWprint.CST_ALL_CLASS_STR)
                            {
                                // Class year sum, shown with divisor 1 like the term cells.
                                dYearTmp[0] = this.CalcDisplayScore(asAve[yearIdx, classIdx].sKnowScore.sum, 1);
                                dYearTmp[1] = this.CalcDisplayScore(asAve[yearIdx, classIdx].sThinScore.sum, 1);
                                dYearTmp[2] = this.CalcDisplayScore(asAve[yearIdx, classIdx].sTotaScore.sum, 1);
                                ippYear[0] = this.CalcDisplayScore(asAve[yearIdx, classIdx].bKnowScore.sum, 1);
                                ippYear[1] = this.CalcDisplayScore(asAve[yearIdx, classIdx].bThinScore.sum, 1);
                                ippYear[2] = this.CalcDisplayScore(asAve[yearIdx, classIdx].bTotaScore.sum, 1);
                                dYearJudgeTmp[0] = dYearTmp[0];
                                dYearJudgeTmp[1] = dYearTmp[1];
                                // The subjective input of the year judgment is the SubjJudge sum
                                // of the class year slot.
                                dYearJudgeTmp[2] = asAve[yearIdx, classIdx].SubjJudge.sum;
                                iYearNum[0] = asAve[yearIdx, classIdx].KnowJudge.number;
                                iYearNum[1] = asAve[yearIdx, classIdx].ThinJudge.number;
                                iYearNum[2] = asAve[yearIdx, classIdx].SubjJudge.number;
                                // Period 0 makes this the class year judgment.
                                sYearJudge = this.MakeTerminateJudgmentDataD2(0, dYearJudgeTmp, iYearNum);

                                // The class year entry goes right after the class's students in
                                // both lists. The index formulas in the other branches rely on
                                // that position.
                                lSum.Add(new SumScore
                                {
                                    sKnowScore = dYearTmp[0],
                                    sThinScore = dYearTmp[1],
                                    sTotaScore = dYearTmp[2],
                                    bKnowScore = ippYear[0],
                                    bThinScore = ippYear[1],
                                    bTotaScore = ippYear[2],
                                    KnowJudge = sYearJudge[0],
                                    ThinJudge = sYearJudge[1],
                                    SubjJudge = sYearJudge[2]
                                });

                                gSum.Add(new SumScore
                                {
                                    sKnowScore = dYearTmp[0],
                                    sThinScore = dYearTmp[1],
                                    sTotaScore = dYearTmp[2],
                                    bKnowScore = ippYear[0],
                                    bThinScore = ippYear[1],
                                    bTotaScore = ippYear[2],
                                    KnowJudge = sYearJudge[0],
                                    ThinJudge = sYearJudge[1],
                                    SubjJudge = sYearJudge[2]
                                });
                            }
                            else
                            {
                                // Any other mode reads the class year entry from gSum. The index
                                // counts the students and class year entries of earlier classes
                                // and then this class's real students, which points just past
                                // this class's students.
                                int iAveNo = 0;

                                // Example: class 1 has 30 real students and class 2 has 28. For
                                // class 2 the loop adds 31 for class 1, then 28 for class 2, and
                                // stops at 59. That is class 2's year entry, after entries 31 to
                                // 58 for its students.
                                for (int h = 0; h < strClassNames.Count(); h++)
                                {
                                    if (h + 1 != adminClassNo)
                                    {
                                        iAveNo += StudentsFromDB.Where(s => s.Class == (h + 1)).Where(s => s.Name != ClassRosterBase.MSG_INPUT_INIT_NAME && s.Name != ClassRosterBase.MSG_INPUT_PLACEHOLDER).Count() + (StudentsFromDB.Any(s => s.Class == (h + 1)) ? 1 : 0);
                                    }
                                    else
                                    {
                                        // Unlike the student lookup, the current class adds its
                                        // own real-student count here. The index then points past
                                        // its students to its year entry.
                                        iAveNo += StudentsFromDB.Where(s => s.Class == (h + 1)).Where(s => s.Name != ClassRosterBase.MSG_INPUT_INIT_NAME && s.Name != ClassRosterBase.MSG_INPUT_PLACEHOLDER).Count();
                                        break;
                                    }
                                }

                                // Stored class year values. gSum must have been filled by an
                                // earlier all-class run, or this indexing throws.
                                dYearTmp[0] = gSum[iAveNo].sKnowScore;
                                dYearTmp[1] = gSum[iAveNo].sThinScore;
                                dYearTmp[2] = gSum[iAveNo].sTotaScore;
                                ippYear[0] = gSum[iAveNo].bKnowScore;
                                ippYear[1] = gSum[iAveNo].bThinScore;
                                ippYear[2] = gSum[iAveNo].bTotaScore;
                                sYearJudge[0] = gSum[iAveNo].KnowJudge;
                                sYearJudge[1] = gSum[iAveNo].ThinJudge;
                                sYearJudge[2] = gSum[iAveNo].SubjJudge;
                            }

                            // The year column position matches the student rows: N - start +
                            // terminate + 1.
                            this.AddViewPointDataToRowD(rowAve, _lstViewPointHeaderAndFullScoreInfo.Count - _3HantekiStart + _3HantekiTerminate + 1,
                                                        paramSpread, dYearTmp, sYearJudge[2], sYearJudge, ippYear);

                            // Class year cell, printed in the same layout as the term cells.
                            if (rowAve != null)
                            {
                                ExcelDataMatrix matrix = new ExcelDataMatrix();
                                if (0 > dYearTmp[0])
                                    matrix.score1E = string.Empty;
                                else
                                    matrix.score1E = dYearTmp[0].ToString("F1");
                                if (0 > ippYear[0])
                                    matrix.score1V = string.Empty;
                                else
                                    matrix.score1V = ippYear[0].ToString("F1");
                                matrix.score1J = sYearJudge[0].ToString();
                                if (0 > dYearTmp[1])
                                    matrix.score2E = string.Empty;
                                else
                                    matrix.score2E = dYearTmp[1].ToString("F1");
                                if (0 > ippYear[1])
                                    matrix.score2V = string.Empty;
                                else
                                    matrix.score2V = ippYear[1].ToString("F1");
                                matrix.score2J = sYearJudge[1].ToString();
                                matrix.score3E = sYearJudge[2];
                                matrix.score3V = " ";
                                matrix.score3J = sYearJudge[2];
                                if (0 > dYearTmp[2])
                                    matrix.scoreTE = string.Empty;
                                else
                                    matrix.scoreTE = dYearTmp[2].ToString("F1");
                                if (0 > ippYear[2])
                                    matrix.scoreTV = string.Empty;
                                else
                                    matrix.scoreTV = ippYear[2].ToString("F1");
                                matrix.scoreTJ = string.Empty;
                                ed.matrix.Add(matrix);
                            }
                        }

                        // Added after its cells, directly after this class's student rows.
                        if (rowAve != null)
                        {
                            _viewPointDataTable.Rows.Add(rowAve);
                        }

                        // The table height grows 60 for every average row added, matching the
                        // grade rows below.
                        dgHeight = dgHeight + 60;
                        // Advanced only for classes with students, matching the asAve column use
                        // above.
                        intclassCnt++;
                    }
                }

                // Grade averages come from the last asAve column only in a one-semester, all-class
                // run. Other runs print the gAve/gJudge saved by such a run.
                if (eSemester == ViewpointSpreadsheetWprint.CST_ONE_SEMESTER
                 && sClass == ViewpointSpreadsheetWprint.CST_ALL_CLASS_STR)
                {
                    // Grade average row, computed fresh from the grade column of asAve.
                    DataRow hrtRow = CreateGradeAverageRow(paramSpread, string.Empty);

                    if (hrtRow != null)
                    {
                        // Print header for the grade average. Class, sex and number are blank.
                        ExcelDataRow outRow = new ExcelDataRow();
                        outRow.cls = string.Empty;
                        outRow.sex = string.Empty;
                        outRow.number = string.Empty;
                        outRow.name = "学年平均";
                        outRow.kind1 = "知技";
                        outRow.kind2 = "思判表";
                        outRow.kind3 = "主体的";
                        outRow.total = "合計";
                        ed.row.Add(outRow);

                        #region 前半
                        // Unit slot index, advanced in step with the foreach.
                        int ei = 0;

                        foreach (ViewPointHeaderAndFullScoreInfo headerInfo in _lstViewPointHeaderAndFullScoreInfo)
                        {
                            // Same value as headerInfo.Semester - 1, since ei follows the foreach
                            // position.
                            int term = _lstViewPointHeaderAndFullScoreInfo[ei].Semester - 1;


                            // The grade column. Every class added here, including classes not
                            // printed.
                            int cj = strClassNames.Count();
                            int ck = term + this.sAllTermNumber;
                            int cy = this.sAllTermNumber + 3;

                            double[] dStTmp = new double[3] { 0, 0, 0 };
                            double[] ipp = new double[3] { 0, 0, 0 };

                            // Grade unit average. It uses the combined sum and count of all
                            // classes for the unit, so classes weigh by their number of scored
                            // students, not equally.
                            dStTmp[0] = this.CalcDisplayScore(asAve[ei, cj].sKnowScore.sum, asAve[ei, cj].sKnowScore.number);
                            dStTmp[1] = this.CalcDisplayScore(asAve[ei, cj].sThinScore.sum, asAve[ei, cj].sThinScore.number);
                            dStTmp[2] = this.CalcDisplayScore(asAve[ei, cj].sTotaScore.sum, asAve[ei, cj].sTotaScore.number);
                            ipp[0] = this.CalcDisplayScore(asAve[ei, cj].bKnowScore.sum, asAve[ei, cj].bKnowScore.number);
                            ipp[1] = this.CalcDisplayScore(asAve[ei, cj].bThinScore.sum, asAve[ei, cj].bThinScore.number);
                            ipp[2] = this.CalcDisplayScore(asAve[ei, cj].bTotaScore.sum, asAve[ei, cj].bTotaScore.number);

                            // The grade unit judgment comes from grade-wide unit averages, the
                            // same way as a class.
                            string[] sJudge = this.MakeJudgmentDataD(dStTmp[0], dStTmp[1], string.Empty, headerInfo);

                            // Grade unit cell, at the same column as the student and class unit
                            // cells.
                            this.AddViewPointDataToRowD(hrtRow, ei + 1, paramSpread, dStTmp, sJudge[2], sJudge, ipp);

                            if (hrtRow != null)
                            {
                                // Printed with one decimal and blank when negative.
                                ExcelDataMatrix matrix = new ExcelDataMatrix();
                                if (dStTmp[0] < 0)
                                    matrix.score1E = string.Empty;
                                else
                                    matrix.score1E = dStTmp[0].ToString("F1");
                                if (ipp[0] < 0)
                                    matrix.score1V = string.Empty;
                                else
                                    matrix.score1V = ipp[0].ToString("F1");
                                matrix.score1J = sJudge[0].ToString();
                                if (dStTmp[1] < 0)
                                    matrix.score2E = string.Empty;
                                else
                                    matrix.score2E = dStTmp[1].ToString("F1");
                                if (ipp[1] < 0)
                                    matrix.score2V = string.Empty;
                                else
                                    matrix.score2V = ipp[1].ToString("F1");
                                matrix.score2J = sJudge[1].ToString();

                                matrix.score3E = sJudge[2];
                                matrix.score3V = " ";
                                matrix.score3J = sJudge[2];

                                if (dStTmp[2] < 0)
                                    matrix.scoreTE = string.Empty;
                                else
                                    matrix.scoreTE = dStTmp[2].ToString("F1");
                                if (ipp[2] < 0)
                                    matrix.scoreTV = string.Empty;
                                else
                                    matrix.scoreTV = ipp[2].ToString("F1");
                                matrix.scoreTJ = string.Empty;
                                ed.matrix.Add(matrix);
                            }

                            // Set into the grade column's unit slot. gJudge later reads these
                            // slots through MakeTerminateJudgmentDataD, with count 1 when set.
                            if (0 < CalcJudgeScore(sJudge[0]))
                            {
                                asAve[ei, cj].KnowJudge.sum = CalcJudgeScore(sJudge[0]);
                                asAve[ei, cj].KnowJudge.number = 1;
                            }

                            if (0 < CalcJudgeScore(sJudge[1]))
                            {
                                asAve[ei, cj].ThinJudge.sum = CalcJudgeScore(sJudge[1]);
                                asAve[ei, cj].ThinJudge.number = 1;
                            }

                            if (0 < CalcJudgeScore(sJudge[2]))
                            {
                                asAve[ei, cj].SubjJudge.sum = CalcJudgeScore(sJudge[2]);
                                asAve[ei, cj].SubjJudge.number = 1;
                            }

                            // term 1-based

                            if (0 <= term)
                            {
                                // Grade term and year totals are sums of grade unit averages, as
                                // with class rows. ck is only used inside the term >= 0 check, so
                                // a negative term never indexes it.
                                if (0 < asAve[ei, cj].sKnowScore.number)
                                {
                                    // Adds the grade unit average once per unit to the grade term
                                    // and year slots, as the class code does.
                                    asAve[ck, cj].sKnowScore.sum += this.CalcDisplayScore(asAve[ei, cj].sKnowScore.sum, asAve[ei, cj].sKnowScore.number);
                                    asAve[ck, cj].sTotaScore.sum += this.CalcDisplayScore(asAve[ei, cj].sKnowScore.sum, asAve[ei, cj].sKnowScore.number);

                                    asAve[cy, cj].sKnowScore.sum += this.CalcDisplayScore(asAve[ei, cj].sKnowScore.sum, asAve[ei, cj].sKnowScore.number);
                                    asAve[cy, cj].sTotaScore.sum += this.CalcDisplayScore(asAve[ei, cj].sKnowScore.sum, asAve[ei, cj].sKnowScore.number);

                                    asAve[ck, cj].sKnowScore.number += 1;
                                    asAve[ck, cj].sTotaScore.number += 1;
                                    asAve[cy, cj].sKnowScore.number += 1;
                                    asAve[cy, cj].sTotaScore.number += 1;
                                }

                                if (0 < asAve[ei, cj].sThinScore.number)
                                {
                                    asAve[ck, cj].sThinScore.sum += this.CalcDisplayScore(asAve[ei, cj].sThinScore.sum, asAve[ei, cj].sThinScore.number);
                                    asAve[ck, cj].sTotaScore.sum += this.CalcDisplayScore(asAve[ei, cj].sThinScore.sum, asAve[ei, cj].sThinScore.number);

                                    asAve[cy, cj].sThinScore.sum += this.CalcDisplayScore(asAve[ei, cj].sThinScore.sum, asAve[ei, cj].sThinScore.number);
                                    asAve[cy, cj].sTotaScore.sum += this.CalcDisplayScore(asAve[ei, cj].sThinScore.sum, asAve[ei, cj].sThinScore.number);

                                    asAve[ck, cj].sThinScore.number += 1;
                                    asAve[ck, cj].sTotaScore.number += 1;
                                    asAve[cy, cj].sThinScore.number += 1;
                                    asAve[cy, cj].sTotaScore.number += 1;
                                }

                                // STEP2 grade averages, added likewise only for units that had
                                // STEP2 data.
                                if (0 < asAve[ei, cj].bKnowScore.number)
                                {
                                    asAve[ck, cj].bKnowScore.sum += this.CalcDisplayScore(asAve[ei, cj].bKnowScore.sum, asAve[ei, cj].bKnowScore.number);
                                    asAve[ck, cj].bTotaScore.sum += this.CalcDisplayScore(asAve[ei, cj].bKnowScore.sum, asAve[ei, cj].bKnowScore.number);

                                    asAve[cy, cj].bKnowScore.sum += this.CalcDisplayScore(asAve[ei, cj].bKnowScore.sum, asAve[ei, cj].bKnowScore.number);
                                    asAve[cy, cj].bTotaScore.sum += this.CalcDisplayScore(asAve[ei, cj].bKnowScore.sum, asAve[ei, cj].bKnowScore.number);

                                    asAve[ck, cj].bKnowScore.number += 1;
                                    asAve[ck, cj].bTotaScore.number += 1;
                                    asAve[cy, cj].bKnowScore.number += 1;
                                    asAve[cy, cj].bTotaScore.number += 1;
                                }

                                if (0 < asAve[ei, cj].bThinScore.number)
                                {
                                    asAve[ck, cj].bThinScore.sum += this.CalcDisplayScore(asAve[ei, cj].bThinScore.sum, asAve[ei, cj].bThinScore.number);
                                    asAve[ck, cj].bTotaScore.sum += this.CalcDisplayScore(asAve[ei, cj].bThinScore.sum, asAve[ei, cj].bThinScore.number);

                                    asAve[cy, cj].bThinScore.sum += this.CalcDisplayScore(asAve[ei, cj].bThinScore.sum, asAve[ei, cj].bThinScore.number);
                                    asAve[cy, cj].bTotaScore.sum += this.CalcDisplayScore(asAve[ei, cj].bThinScore.sum, asAve[ei, cj].bThinScore.number);

                                    asAve[ck, cj].bThinScore.number += 1;
                                    asAve[ck, cj].bTotaScore.number += 1;
                                    asAve[cy, cj].bThinScore.number += 1;
                                    asAve[cy, cj].bTotaScore.number += 1;
                                }

                                if (0 < this.CalcDisplayScore(asAve[ei, cj].sKnowScore.sum
                                    , asAve[ei, cj].sKnowScore.number))
                                {
                                    // Knowledge judgment of the grade unit average, summed into
                                    // the term and year judgment slots with one count each.
                                    asAve[ck, cj].KnowJudge.sum +=
                                        this.CalcJudgeScore((this.MakeJudgmentDataD(1,
                                                                                this.CalcDisplayScore(asAve[ei, cj].sKnowScore.sum,
                                                                                                      asAve[ei, cj].sKnowScore.number),
                                                                                                      headerInfo)));
                                    asAve[cy, cj].KnowJudge.sum +=
                                        this.CalcJudgeScore((this.MakeJudgmentDataD(1,
                                                                                this.CalcDisplayScore(asAve[ei, cj].sKnowScore.sum,
                                                                                                      asAve[ei, cj].sKnowScore.number),
                                                                                                      headerInfo)));
                                    asAve[ck, cj].KnowJudge.number++;
                                    asAve[cy, cj].KnowJudge.number++;
                                }


                                if (0 < this.CalcDisplayScore(asAve[ei, cj].sThinScore.sum
                                    , asAve[ei, cj].sThinScore.number))
                                {
                                    // Think judgment, done the same way with code 2.
                                    asAve[ck, cj].ThinJudge.sum +=
                                        this.CalcJudgeScore((this.MakeJudgmentDataD(2,
                                                                                this.CalcDisplayScore(asAve[ei, cj].sThinScore.sum,
                                                                                                      asAve[ei, cj].sThinScore.number),
                                                                                                      headerInfo)));
                                    asAve[cy, cj].ThinJudge.sum +=
                                        this.CalcJudgeScore((this.MakeJudgmentDataD(2,
                                                                                this.CalcDisplayScore(asAve[ei, cj].sThinScore.sum,
                                                                                                      asAve[ei, cj].sThinScore.number),
                                                                                                      headerInfo)));
                                    asAve[ck, cj].ThinJudge.number++;
                                    asAve[cy, cj].ThinJudge.number++;
                                }
                            }
                            ei++;
                        }
                        #endregion

                        int _3HantekiStart = 0;
                        int _3HantekiTerminate = 3;
                        // Same term range as the student and class rows.
                        this.SetTerminateColHeaderRange(out _3HantekiStart, out _3HantekiTerminate);

                        for (int i = _3HantekiStart; i < _3HantekiTerminate; i++)
                        {
                            // Grade column.
                            int cj = strClassNames.Count();
                            int di = i + this.sAllTermNumber;

                            double[] dStTmp = new double[3] { 0, 0, 0 };
                            double[] ipp = new double[3] { 0, 0, 0 };

                            // Divisor 1 again: the cell shows the sum of unit averages for the
                            // term.
                            dStTmp[0] = this.CalcDisplayScore(asAve[di, cj].sKnowScore.sum, 1);
                            dStTmp[1] = this.CalcDisplayScore(asAve[di, cj].sThinScore.sum, 1);
                            dStTmp[2] = this.CalcDisplayScore(asAve[di, cj].sTotaScore.sum, 1);
                            ipp[0] = this.CalcDisplayScore(asAve[di, cj].bKnowScore.sum, 1);
                            ipp[1] = this.CalcDisplayScore(asAve[di, cj].bThinScore.sum, 1);
                            ipp[2] = this.CalcDisplayScore(asAve[di, cj].bTotaScore.sum, 1);

                            // Judged-unit counts for the grade term.
                            int[] asave = new int[3] { asAve[di, cj].KnowJudge.number, asAve[di, cj].ThinJudge.number, asAve[di, cj].SubjJudge.number };
                            double[] dtmp = new double[3] { dStTmp[0], dStTmp[1], asAve[di, cj].SubjJudge.sum };
                            // Grade judgment for term i + 1.
                            string[] sJudge2 = this.MakeTerminateJudgmentDataD2(i + 1, dtmp, asave);

                            this.AddViewPointDataToRowD(hrtRow, _lstViewPointHeaderAndFullScoreInfo.Count + i - _3HantekiStart + 1,
                                                        paramSpread, dStTmp, sJudge2[2], sJudge2, ipp);

                            // Grade term cell, in the same layout as the class term cells.
                            if (hrtRow != null)
                            {
                                ExcelDataMatrix matrix = new ExcelDataMatrix();

                                if (0 > dStTmp[0])
                                    matrix.score1E = string.Empty;
                                else
                                    matrix.score1E = dStTmp[0].ToString("F1");
                                if (0 > ipp[0])
                                    matrix.score1V = string.Empty;
                                else
                                    matrix.score1V = ipp[0].ToString("F1");
                                matrix.score1J = sJudge2[0].ToString();
                                if (0 > dStTmp[1])
                                    matrix.score2E = string.Empty;
                                else
                                    matrix.score2E = dStTmp[1].ToString("F1");
                                if (0 > ipp[1])
                                    matrix.score2V = string.Empty;
                                else
                                    matrix.score2V = ipp[1].ToString("F1");
                                matrix.score2J = sJudge2[1].ToString();

                                matrix.score3E = sJudge2[2];
                                matrix.score3V = " ";
                                matrix.score3J = sJudge2[2];
                                if (0 > dStTmp[2])
                                    matrix.scoreTE = string.Empty;
                                else
                                    matrix.scoreTE = dStTmp[2].ToString("F1");
                                if (0 > ipp[2])
                                    matrix.scoreTV = string.Empty;
                                else
                                    matrix.scoreTV = ipp[2].ToString("F1");
                                matrix.scoreTJ = string.Empty;
                                ed.matrix.Add(matrix);
                            }
                        }

                        // 学年合計
                        int gradeIdx = strClassNames.Count();
                        // Year slot of the grade column. gAve's year row is also filled from it.
                        int yearIdx = this.sAllTermNumber + 3;
                        double[] dYearTmp = new double[3];
                        double[] ippYear = new double[3];
                        double[] dYearJudgeTmp = new double[3];
                        int[] iYearNum = new int[3];
                        // Grade year sum, with divisor 1.
                        dYearTmp[0] = this.CalcDisplayScore(asAve[yearIdx, gradeIdx].sKnowScore.sum, 1);
                        dYearTmp[1] = this.CalcDisplayScore(asAve[yearIdx, gradeIdx].sThinScore.sum, 1);
                        dYearTmp[2] = this.CalcDisplayScore(asAve[yearIdx, gradeIdx].sTotaScore.sum, 1);
                        ippYear[0] = this.CalcDisplayScore(asAve[yearIdx, gradeIdx].bKnowScore.sum, 1);
                        ippYear[1] = this.CalcDisplayScore(asAve[yearIdx, gradeIdx].bThinScore.sum, 1);
                        ippYear[2] = this.CalcDisplayScore(asAve[yearIdx, gradeIdx].bTotaScore.sum, 1);
                        dYearJudgeTmp[0] = dYearTmp[0];
                        dYearJudgeTmp[1] = dYearTmp[1];
                        // The subjective input of the year judgment is the SubjJudge sum of the
                        // grade year slot.
                        dYearJudgeTmp[2] = asAve[yearIdx, gradeIdx].SubjJudge.sum;
                        iYearNum[0] = asAve[yearIdx, gradeIdx].KnowJudge.number;
                        iYearNum[1] = asAve[yearIdx, gradeIdx].ThinJudge.number;
                        iYearNum[2] = asAve[yearIdx, gradeIdx].SubjJudge.number;

                        // Period 0 gives the year judgment for the grade.
                        string[] sYearJudge = this.MakeTerminateJudgmentDataD2(0, dYearJudgeTmp, iYearNum);
                        // Grade year cell, at the same column as the class and student year cells.
                        this.AddViewPointDataToRowD(hrtRow, _lstViewPointHeaderAndFullScoreInfo.Count - _3HantekiStart + _3HantekiTerminate + 1,
                                                    paramSpread, dYearTmp, sYearJudge[2], sYearJudge, ippYear);

                        // Printed last for the grade row, so it closes ed.matrix for this call.
                        if (hrtRow != null)
                        {
                            ExcelDataMatrix matrix = new ExcelDataMatrix();
                            if (0 > dYearTmp[0])
                                matrix.score1E = string.Empty;
                            else
                                matrix.score1E = dYearTmp[0].ToString("F1");
                            if (0 > ippYear[0])
                                matrix.score1V = string.Empty;
                            else
                                matrix.score1V = ippYear[0].ToString("F1");
                            matrix.score1J = sYearJudge[0].ToString();
                            if (0 > dYearTmp[1])
                                matrix.score2E = string.Empty;
                            else
                                matrix.score2E = dYearTmp[1].ToString("F1");
                            if (0 > ippYear[1])
                                matrix.score2V = string.Empty;
                            else
                                matrix.score2V = ippYear[1].ToString("F1");
                            matrix.score2J = sYearJudge[1].ToString();
                            matrix.score3E = sYearJudge[2];
                            matrix.score3V = " ";
                            matrix.score3J = sYearJudge[2];
                            if (0 > dYearTmp[2])
                                matrix.scoreTE = string.Empty;
                            else
                                matrix.scoreTE = dYearTmp[2].ToString("F1");
                            if (0 > ippYear[2])
                                matrix.scoreTV = string.Empty;
                            else
                                matrix.scoreTV = ippYear[2].ToString("F1");
                            matrix.scoreTJ = string.Empty;
                            ed.matrix.Add(matrix);
                        }

                        // The grade year entry goes last in both lists, after every class's
                        // entries.
                        lSum.Add(new SumScore
                        {
                            sKnowScore = dYearTmp[0],
                            sThinScore = dYearTmp[1],
                            sTotaScore = dYearTmp[2],
                            bKnowScore = ippYear[0],
                            bThinScore = ippYear[1],
                            bTotaScore = ippYear[2],
                            KnowJudge = sYearJudge[0],
                            ThinJudge = sYearJudge[1],
                            SubjJudge = sYearJudge[2]
                        });

                        // The grade year entry is appended after every class's entries. gSum then
                        // holds students, class years and the grade year, in that order.
                        gSum.Add(new SumScore
                        {
                            sKnowScore = dYearTmp[0],
                            sThinScore = dYearTmp[1],
                            sTotaScore = dYearTmp[2],
                            bKnowScore = ippYear[0],
                            bThinScore = ippYear[1],
                            bTotaScore = ippYear[2],
                            KnowJudge = sYearJudge[0],
                            ThinJudge = sYearJudge[1],
                            SubjJudge = sYearJudge[2]
                        });

                        // Added unconditionally, unlike the class rows: hrtRow is known non-null
                        // inside this block.
                        _viewPointDataTable.Rows.Add(hrtRow);
                        // The height grows for the grade row as it does for each class average
                        // row.
                        dgHeight = dgHeight + 60;
                    }

                    //Grade Averages for later convenience
                    if (this.gAve != null)
                    {
                        // The old grade averages are dropped; they are rebuilt from this run's
                        // asAve.
                        this.gAve = null;
                    }
                    // gAve keeps the grade averages for runs that do not rebuild them. The columns
                    // are 0..2 STEP1 (knowledge, think, total) and 3..5 STEP2; columns 6..8 are
                    // never written here. Rows follow the asAve row layout.
                    this.gAve = new double[this.sAllTermNumber + 4, 9];

                    if (this.gJudge != null)
                    {
                        this.gJudge = null;
                    }
                    // Judgments start as "" so unfilled slots print blank instead of null.
                    this.gJudge = new string[sAllTermNumber + 4, 3];
                    for (int i = 0; i < sAllTermNumber + 4; i++)
                    {
                        for (int j = 0; j < 3; j++)
                        {
                            this.gJudge[i, j] = "";
                        }
                    }
                    // Unit rows are real averages (sum / number). The judgment averages the set
                    // unit judgment, which is one value with count 1.
                    for (int i = 0; i < sAllTermNumber; i++)
                    {
                        // Grade column of asAve.
                        int cj = strClassNames.Count();
                        // Unit rows store true averages, the same values shown in the grade unit
                        // cells above.
                        this.gAve[i, 0] = CalcDisplayScore(asAve[i, cj].sKnowScore.sum, asAve[i, cj].sKnowScore.number);
                        this.gAve[i, 1] = CalcDisplayScore(asAve[i, cj].sThinScore.sum, asAve[i, cj].sThinScore.number);
                        this.gAve[i, 2] = CalcDisplayScore(asAve[i, cj].sTotaScore.sum, asAve[i, cj].sTotaScore.number);
                        this.gAve[i, 3] = CalcDisplayScore(asAve[i, cj].bKnowScore.sum, asAve[i, cj].bKnowScore.number);
                        this.gAve[i, 4] = CalcDisplayScore(asAve[i, cj].bThinScore.sum, asAve[i, cj].bThinScore.number);
                        this.gAve[i, 5] = CalcDisplayScore(asAve[i, cj].bTotaScore.sum, asAve[i, cj].bTotaScore.number);

                        // Count 1 when the grade unit judgment scored above 0; otherwise sum 0 and
                        // count 0 from the initial cell.
                        this.gJudge[i, 0] = MakeTerminateJudgmentDataD(asAve[i, cj].KnowJudge.sum,
                                                                    asAve[i, cj].KnowJudge.number);
                        this.gJudge[i, 1] = MakeTerminateJudgmentDataD(asAve[i, cj].ThinJudge.sum,
                                                                    asAve[i, cj].ThinJudge.number);
                        this.gJudge[i, 2] = MakeTerminateJudgmentDataD(asAve[i, cj].SubjJudge.sum,
                                                                    asAve[i, cj].SubjJudge.number);
                    }

                    // Term and year rows use divisor 1, like the grade term cells shown above.
                    // Their judgments average the per-unit judgment scores that were added up.
                    for (int i = sAllTermNumber; i < sAllTermNumber + 4; i++)
                    {
                        // Rows sAllTermNumber to sAllTermNumber + 3 are terms 1 to 3 and then the
                        // year.
                        int cj = strClassNames.Count();
                        // Stored with divisor 1, matching the grade term and year cells.
                        gAve[i, 0] = CalcDisplayScore(asAve[i, cj].sKnowScore.sum, 1);
                        gAve[i, 1] = CalcDisplayScore(asAve[i, cj].sThinScore.sum, 1);
                        gAve[i, 2] = CalcDisplayScore(asAve[i, cj].sTotaScore.sum, 1);
                        gAve[i, 3] = CalcDisplayScore(asAve[i, cj].bKnowScore.sum, 1);
                        gAve[i, 4] = CalcDisplayScore(asAve[i, cj].bThinScore.sum, 1);
                        gAve[i, 5] = CalcDisplayScore(asAve[i, cj].bTotaScore.sum, 1);

                        // Term and year judgments: the sum of per-unit judgment scores together
                        // with the number of judged units.
                        gJudge[i, 0] = MakeTerminateJudgmentDataD(asAve[i, cj].KnowJudge.sum,
                                                                    asAve[i, cj].KnowJudge.number);
                        gJudge[i, 1] = MakeTerminateJudgmentDataD(asAve[i, cj].ThinJudge.sum,
                                                                    asAve[i, cj].ThinJudge.number);
                        // The grade term and year SubjJudge slots are never added to in this
                        // method, so they pass sum 0 and count 0.
                        gJudge[i, 2] = MakeTerminateJudgmentDataD(asAve[i, cj].SubjJudge.sum,
                                                                    asAve[i, cj].SubjJudge.number);
                    }
                    //==============配列格納完了===========
                }
                else
                {
                    // 保存済みの学年平均を出力する
                    DataRow gradeRow = CreateGradeAverageRow(paramSpread, string.Empty);
                    // Grade row rebuilt from the stored gAve and gJudge, not from this run's
                    // asAve.
                    if (gradeRow != null)
                    {
                        ExcelDataRow outRow = new ExcelDataRow();
                        outRow.cls = string.Empty;
                        outRow.sex = string.Empty;
                        outRow.number = string.Empty;
                        outRow.name = "学年平均";
                        outRow.kind1 = "知技";
                        outRow.kind2 = "思判表";
                        outRow.kind3 = "主体的";
                        outRow.total = "合計";
                        ed.row.Add(outRow);
                    }

                    // Unit values read from gAve: STEP1 knowledge, think and total.
                    double[] dGradeSt = new double[3];
                    // STEP2 counterparts, from gAve columns 3 to 5.
                    double[] dGradeJu = new double[3];
                    double[] dGradeStT = new double[3];
                    double[] dGradeJuT = new double[3];

                    // Loops over the current header list. Each unit name must map to a row inside
                    // gAve.
                    for (int i = 0; i < _lstViewPointHeaderAndFullScoreInfo.Count; i++)
                    {
                        // JudgeSaveCheckBoxInfoNumber maps a unit name to its gAve row, so the
                        // stored averages follow units by name, not by position.
                        int gi = JudgeSaveCheckBoxInfoNumber(_lstViewPointHeaderAndFullScoreInfo[i].UnitName);
                        // gAve stays null until an all-class one-semester run fills it; before
                        // that, this read throws.
                        dGradeSt[0] = gAve[gi, 0];
                        dGradeSt[1] = gAve[gi, 1];
                        dGradeSt[2] = gAve[gi, 2];
                        dGradeJu[0] = gAve[gi, 3];
                        dGradeJu[1] = gAve[gi, 4];
                        dGradeJu[2] = gAve[gi, 5];
                        // yearInd must already be an array of at least three entries. It is
                        // reassigned only by JudgeYearInd, in the term loop below.
                        yearInd[0] = gJudge[gi, 0];
                        yearInd[1] = gJudge[gi, 1];
                        yearInd[2] = gJudge[gi, 2];
                        // Uses the stored unit judgments as they are; none are recomputed here.
                        this.AddViewPointDataToRowD(gradeRow, i + 1, paramSpread, dGradeSt, yearInd[2], yearInd, dGradeJu);

                        // Stored grade unit cell, one decimal, blank when negative.
                        if (gradeRow != null)
                        {
                            ExcelDataMatrix matrix = new ExcelDataMatrix();
                            if (dGradeSt[0] < 0)
                                matrix.score1E = string.Empty;
                            else
                                matrix.score1E = dGradeSt[0].ToString("F1");
                            if (dGradeJu[0] < 0)
                                matrix.score1V = string.Empty;
                            else
                                matrix.score1V = dGradeJu[0].ToString("F1");
                            // The stored unit judgment is printed as it is.
                            matrix.score1J = yearInd[0].ToString();
                            if (dGradeSt[1] < 0)
                                matrix.score2E = string.Empty;
                            else
                                matrix.score2E = dGradeSt[1].ToString("F1");
                            if (dGradeJu[1] < 0)
                                matrix.score2V = string.Empty;
                            else
                                matrix.score2V = dGradeJu[1].ToString("F1");
                            matrix.score2J = yearInd[1].ToString();
                            matrix.score3E = yearInd[2];
                            matrix.score3V = " ";
                            matrix.score3J = yearInd[2];
                            if (dGradeSt[2] < 0)
                                matrix.scoreTE = string.Empty;
                            else
                                matrix.scoreTE = dGradeSt[2].ToString("F1");
                            if (dGradeJu[2] < 0)
                                matrix.scoreTV = string.Empty;
                            else
                                matrix.scoreTV = dGradeJu[2].ToString("F1");
                            matrix.scoreTJ = string.Empty;
                            ed.matrix.Add(matrix);
                        }
                    }

                    int _3HantekiStart = 0;
                    int _3HantekiTerminate = 3;
                    this.SetTerminateColHeaderRange(out _3HantekiStart, out _3HantekiTerminate);

                    // Term cells read the stored grade term rows by name through schName.
                    for (int i = _3HantekiStart; i < _3HantekiTerminate; i++)
                    {
                        // Term and year slots are found by name through schName. schName[i] for
                        // terms and schName[3] for the year must name the term and year rows of
                        // gAve.
                        int gi = JudgeSaveCheckBoxInfoNumber(schName[i]);
                        // Stored term values for STEP1 and STEP2.
                        dGradeStT[0] = gAve[gi, 0];
                        dGradeStT[1] = gAve[gi, 1];
                        dGradeStT[2] = gAve[gi, 2];
                        dGradeJuT[0] = gAve[gi, 3];
                        dGradeJuT[1] = gAve[gi, 4];
                        dGradeJuT[2] = gAve[gi, 5];

                        // The computed sJudge fills the knowledge and think judgment cells. The
                        // counts {1,1,0} treat the stored values as already final, with no
                        // subjective count. The subjective text comes from the stored gJudge
                        // through yearInd.
                        string[] sJudge = this.MakeTerminateJudgmentDataD2(i + 1, new double[] { dGradeStT[0], dGradeStT[1] }, new int[] { 1, 1, 0 });
                        // yearInd is refreshed here before being overwritten with the stored
                        // judgments.
                        yearInd = JudgeYearInd();
                        // Stored judgments. Only yearInd[2] is passed on, as the subjective text
                        // of the table row.
                        yearInd[0] = gJudge[gi, 0];
                        yearInd[1] = gJudge[gi, 1];
                        yearInd[2] = gJudge[gi, 2];
                        // The table row gets the stored subjective text yearInd[2] with the
                        // freshly computed sJudge for its judgments.
                        this.AddViewPointDataToRowD(gradeRow, _lstViewPointHeaderAndFullScoreInfo.Count + i - _3HantekiStart + 1, paramSpread, dGradeStT, yearInd[2], sJudge, dGradeJuT);

                        if (gradeRow != null)
                        {
                            ExcelDataMatrix matrix = new ExcelDataMatrix();
                            if (dGradeStT[0] < 0)
                                matrix.score1E = string.Empty;
                            else
                                matrix.score1E = dGradeStT[0].ToString("F1");
                            if (dGradeJuT[0] < 0)
                                matrix.score1V = string.Empty;
                            else
                                matrix.score1V = dGradeJuT[0].ToString("F1");
                            matrix.score1J = sJudge[0].ToString();
                            if (dGradeStT[1] < 0)
                                matrix.score2E = string.Empty;
                            else
                                matrix.score2E = dGradeStT[1].ToString("F1");
                            if (dGradeJuT[1] < 0)
                                matrix.score2V = string.Empty;
                            else
                                matrix.score2V = dGradeJuT[1].ToString("F1");
                            matrix.score2J = sJudge[1].ToString();
                            // The print cell uses the computed sJudge[2], not the stored
                            // subjective judgment passed to the table row.
                            matrix.score3E = sJudge[2];
                            matrix.score3V = " ";
                            matrix.score3J = sJudge[2];
                            if (dGradeStT[2] < 0)
                                matrix.scoreTE = string.Empty;
                            else
                                matrix.scoreTE = dGradeStT[2].ToString("F1");
                            if (dGradeJuT[2] < 0)
                                matrix.scoreTV = string.Empty;
                            else
                                matrix.scoreTV = dGradeJuT[2].ToString("F1");
                            matrix.scoreTJ = string.Empty;
                            ed.matrix.Add(matrix);
                        }
                    }

                    // Year row of gAve, found by name through schName[3].
                    int yi = JudgeSaveCheckBoxInfoNumber(schName[3]);
                    dGradeStT[0] = gAve[yi, 0];
                    dGradeStT[1] = gAve[yi, 1];
                    dGradeStT[2] = gAve[yi, 2];
                    dGradeJuT[0] = gAve[yi, 3];
                    dGradeJuT[1] = gAve[yi, 4];
                    dGradeJuT[2] = gAve[yi, 5];

                    // Period 0 judges the year from the stored grade year totals. The subjective
                    // year text again comes from gJudge.
                    string[] sYearJudge = this.MakeTerminateJudgmentDataD2(0, new double[] { dGradeStT[0], dGradeStT[1] }, new int[] { 1, 1, 0 });
                    // Stored year judgments. Only yearInd[2] reaches the table, as the subjective
                    // text.
                    yearInd[0] = gJudge[yi, 0];
                    yearInd[1] = gJudge[yi, 1];
                    yearInd[2] = gJudge[yi, 2];
                    // The year column matches the student, class and computed grade year columns.
                    this.AddViewPointDataToRowD(gradeRow, _lstViewPointHeaderAndFullScoreInfo.Count - _3HantekiStart + _3HantekiTerminate + 1, paramSpread, dGradeStT, yearInd[2], sYearJudge, dGradeJuT);

                    // Year cell printed from the stored values and the fresh sYearJudge.
                    if (gradeRow != null)
                    {
                        ExcelDataMatrix matrix = new ExcelDataMatrix();
                        if (dGradeStT[0] < 0)
                            matrix.score1E = string.Empty;
                        else
                            matrix.score1E = dGradeStT[0].ToString("F1");
                        if (dGradeJuT[0] < 0)
                            matrix.score1V = string.Empty;
                        else
                            matrix.score1V = dGradeJuT[0].ToString("F1");
                        matrix.score1J = sYearJudge[0].ToString();
                        if (dGradeStT[1] < 0)
                            matrix.score2E = string.Empty;
                        else
                            matrix.score2E = dGradeStT[1].ToString("F1");
                        if (dGradeJuT[1] < 0)
                            matrix.score2V = string.Empty;
                        else
                            matrix.score2V = dGradeJuT[1].ToString("F1");
                        matrix.score2J = sYearJudge[1].ToString();
                        matrix.score3E = sYearJudge[2];
                        matrix.score3V = " ";
                        matrix.score3J = sYearJudge[2];
                        if (dGradeStT[2] < 0)
                            matrix.scoreTE = string.Empty;
                        else
                            matrix.scoreTE = dGradeStT[2].ToString("F1");
                        if (dGradeJuT[2] < 0)
                            matrix.scoreTV = string.Empty;
                        else
                            matrix.scoreTV = dGradeJuT[2].ToString("F1");
                        matrix.scoreTJ = string.Empty;
                        ed.matrix.Add(matrix);
                    }

                    // The grade row is added last, after every class's rows.
                    if (gradeRow != null)
                    {
                        _viewPointDataTable.Rows.Add(gradeRow);
                    }
                    // Height grows even when gradeRow is null and nothing is added.
                    dgHeight = dgHeight + 60;
                }
            }
            #endregion
        }
    }
}
