/*
 * Fills _viewPointDataTable with one row per named student, one average row per selected class and
 * one grade-average row, and mirrors those rows and their cells into ed.row and ed.matrix for
 * spreadsheet export. For each student and learning activity, the highest-id scored record of each
 * of four kinds (viewpoint 1 or 2, front or back half) is picked, summed into semester and year
 * totals, and folded into the shared asAve grid of class and grade averages. When eSemester is
 * MODE_NO_SEMESTER and sClass is CST_ALL_CLASS_STR (the full pass), everything is computed afresh,
 * and year figures are saved in gSum and grade averages in gAve and gJudge. Any other mode reads
 * those saved values back by position or by name, so a full pass with the same roster must have
 * run first. Every class of the grade is scanned so that grade averages cover them all, but rows
 * are made only for classes that IsClassNmaeValid accepts against the names taken from
 * csvClassName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using System.Windows.Threading; //ディスパッチャオブジェクト利用のため
using System.Data; //データテーブル利用のため
using Lorrelix.DBIO; //自作DB接続モジュール
using System.IO; //ファイル取扱のため
using System.Reflection; //リフレクション利用のため
using Lorrelix.Define; //自作クラス定義
using FenteRix; //自作のロガー用クラス

namespace Lorrelix.View
{
    /// <summary>
    /// ViewpointSpreadsheetGakusyuu.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewpointSpreadsheetGakusyuu : UserControl
    {
        #region "メソッド"
        /// <summary>
        /// Builds the viewpoint table for one grade and subject. It returns with every field
        /// untouched when the grade has no class settings or csvClassName is null or blank. Past
        /// that point asAve and lSum are rebuilt, and gSum is rebuilt as well in the full pass.
        /// Column positions handed to AddViewPointDataToRow and AddViewPointDataToRowD are 1-based:
        /// learning activities come first, then the term columns chosen by
        /// SetTerminateColHeaderRange, then one year column. dgHeight grows by 60 for each student
        /// row added and for each processed class, even one without a class row.
        /// </summary>
        private void LoadViewPointDataToTable(int grade, int subjectNo, string csvClassName, SubT2.ParmViewpointSpreadsheet paramSpread)
        {
            // gX holds a semester slot worked out as headerInfo.Semester minus one. gY is the
            // asAve column of the class being processed. It advances only at the end of a class
            // that passed the checks in the class loop, so it counts processed classes, not
            // positions in AllClassNames. After the class loop it is reused as the grade column.
            int gX = 0;
            int gY = 0;
            // Per-student accumulators with four slots each: slots 0 to 2 are the semester given
            // by headerInfo.Semester minus one, and slot 3 is the whole year. The _Sum_Semester
            // arrays collect front-half scores (Surface 3, else 1), the _BFCount arrays collect
            // back-half scores (Surface 4, else 2), and the _Total arrays hold their sum. Know,
            // Thin and Total stand for viewpoint 1, viewpoint 2 and both together. They are
            // declared once and zeroed for each student inside the loop.
            double[] arrayKnowDisplayScore_Sum_Semester = new double[4];
            double[] arrayThinDisplayScore_Sum_Semester = new double[4];
            double[] arrayTotalDisplayScore_Sum_Semester = new double[4];

            double[] arrayKnowDisplayScore_BFCount = new double[4];
            double[] arrayThinDisplayScore_BFCount = new double[4];
            double[] arrayTotalDisplayScore_BFCount = new double[4];

            double[] arrayKnowDisplayScore_Total = new double[4];
            double[] arrayThinDisplayScore_Total = new double[4];
            double[] arrayTotalDisplayScore_Total = new double[4];

            // Sums of the numeric values CalcJudgeScore gives each activity's judgement, per
            // semester slot and year slot. The int arrays below count how many of those values
            // were positive. Sum and count go together into MakeTerminateJudgmentDataD for the
            // saved year judgement, and the counts alone serve as weights for
            // MakeTerminateJudgmentDataD2.
            double[] arrayKnowJudgeScore_Sum_Semester = new double[4];
            double[] arrayThinJudgeScore_Sum_Semester = new double[4];

            int[] arrayWForKnowJudge_Sum_Semester = new int[4];
            int[] arrayWForThinJudge_Sum_Semester = new int[4];

            // A grade without class settings gives no table. This return comes before asAve, lSum
            // and gSum are reset, so whatever an earlier call left in them stays in place.
            if (DBOperation.GetClassSettingInfo(grade).Count <= 0)
            {
                return;
            }

            // A null or whitespace-only class selection likewise leaves the table, the export data
            // and the saved averages as they were.
            if (csvClassName == null || csvClassName.Trim() == string.Empty)
            {
                return;
            }

            string[] AllClassNames = null;
            // AllClassNames drives the class loop and sizes asAve, so scores are gathered for
            // every class of the grade, whichever classes end up displayed.
            AllClassNames = Utility.GetCLassName(grade).ToArray();
            // DoClassNames holds either every class of the grade or the comma-separated names from
            // csvClassName. The split keeps empty entries and does not trim, so the names reach
            // IsClassNmaeValid exactly as written in the string.
            string[] DoClassNames = null;

            //クラス指定が「全クラス」ならば、学年に所属するクラス全部を対象とする
            if (csvClassName.Trim() == CST_ALL_CLASS_STR)
            {
                DoClassNames = Utility.GetCLassName(grade).ToArray();
            }
            else
            {
                //CSVから表示対象のクラス名を切り出し
                DoClassNames = csvClassName.Split(new string[] { "," }, StringSplitOptions.None);
            }

            // Only the first ClassSetting for the grade is read, and its Type decides the student
            // order further down. Enumerable.First throws InvalidOperationException on an empty
            // list, so a ClassSetting for the grade must exist by the time this runs.
            SQliteDatabase.ClassSetting classSetting =
                SQliteDatabase.AppMainManeger.GetInstance().GetList<SQliteDatabase.ClassSetting>(
                    new SQliteDatabase.ClassSetting() { Grade = grade }
                    ).First();

            // asAve rows 0 to sAllTermNumber - 1 are learning activities by their position in
            // _lstViewPointHeaderAndFullScoreInfoG, rows sAllTermNumber to sAllTermNumber + 2 are
            // the three semesters, and row sAllTermNumber + 3 is the year. Columns are one per
            // processed class (gY) plus a last column, AllClassNames.Count(), for the grade. With
            // 10 activities and 4 classes the grid is 14 by 5. The activity list must not be
            // longer than sAllTermNumber, or activity sums land in the semester rows.
            if (asAve != null) { asAve = null; }
            //（学習活動の数＋4）×（クラスの数＋1（学年平均のためにプラス1））
            asAve = new AverageScore[sAllTermNumber + 4, AllClassNames.Count() + 1];
            // Each cell is given a new AverageScore before accumulation starts, so sums and counts
            // begin at their initial values on each call.
            for (int i = 0; i < sAllTermNumber + 4; i++)
            {
                for (int j = 0; j < AllClassNames.Count() + 1; j++)
                {
                    asAve[i, j] = new AverageScore();
                }
            }

            // Clear empties the old list object itself, so any other holder of that reference sees
            // it empty too. lSum is filled again only in the full pass, so in other modes it ends
            // this call empty.
            if (lSum != null) { lSum.Clear(); }
            lSum = new List<SumScore>();

            // gSum is rebuilt only in the full pass. Other modes read it by index for the student
            // and class year columns and for the grade row, so it must still hold the entries of
            // that earlier pass, in the same order.
            if (eSemester == ACTION_JUDGE.MODE_NO_SEMESTER && sClass == CST_ALL_CLASS_STR)
            {
                if (gSum != null) { gSum.Clear(); }
                gSum = new List<SumScore>();
            }

            //全クラスについて
            foreach (string className in AllClassNames)
            {
                // Blank names, classes whose number resolves to 0 and classes without students are
                // skipped before gY advances, so such a class takes no asAve column and its later
                // neighbours shift left by one.
                if (className.Trim() == string.Empty) { continue; }

                int gNum = DBOperation.GetClassNoFromClassName(grade, className);
                if (gNum == 0) { continue; }

                // The student list is fetched per class number; an empty list skips the class the
                // same way as an unknown name.
                List<StudentInfo> students = DBOperation.GetStudentList(grade, gNum, true);
                if (students.Count <= 0) { continue; }

                //名簿登録が名簿クラスの場合は番号順にして表示
                if (classSetting.Type == ClassSettingInfo.ROSTER_TYPE.UNITY)
                {
                    // Order matters beyond display: gNoCnt counts students in this order, and
                    // other modes use it to find each student's entry in gSum. The order must
                    // therefore be the same as when gSum was filled. Roster type UNITY sorts by
                    // number alone; any other type sorts by gender first, then by number.
                    students = students.OrderBy(s => s.No).ToList();
                }
                else
                {
                    //それ以外は性別→番号順に整列
                    students = students.OrderBy(s => s.Gender).ThenBy(s => s.No).ToList();
                }

                // bDoClass decides whether rows and export entries are produced for this class.
                // The class's scores still feed asAve, so unselected classes count in the grade
                // averages.
                bool bDoClass = IsClassNmaeValid(className, DoClassNames);

                // gNoCnt ends up as the 0-based position of the student among the named students
                // of this class, because placeholder names are skipped before it is incremented.
                // Example: for A, a placeholder and then B, A gets 0 and B gets 1.
                int gNoCnt = -1;
                foreach (StudentInfo student in students)
                {
                    // Roster entries still showing the initial name or the placeholder text are
                    // left out of rows, averages and the gNoCnt count alike.
                    if (ClassRosterBase.MSG_INPUT_INIT_NAME == student.Name || ClassRosterBase.MSG_INPUT_PLACEHOLDER == student.Name) { continue; }
                    gNoCnt++;

                    // gCount is the 1-based column position of the current activity. It rises by
                    // one per activity, so after the activity loop it equals the activity count
                    // plus one, which is where the term columns start.
                    int gCount = 1;
                    DataRow dr = null;

                    if (bDoClass == true)
                    {                    //レコードを作る。
                        // dr stays null for unselected classes. Later steps test bDoClass or dr
                        // before writing cells or export entries.
                        dr = CreateNewRow(paramSpread, student, className);
                    }

                    // --- 評価を行う
                    List<SQliteDatabase.PrintData> valueFilteredByStudent = SQliteDatabase.AppMainManeger.GetInstance().
                        GetList<SQliteDatabase.PrintData>(
                        new SQliteDatabase.PrintData()
                        {
                            StudentId = student.StudentId,
                            Grade = grade,
                            Subject = subjectNo,
                            PrintType = 1
                        }
                        );

                    // The records fetched above are every PrintType 1 record of this student for
                    // the grade and subject; they are split by Unit inside the activity loop.
                    // Every accumulator is reset here because the arrays live outside the class
                    // loop and would otherwise carry the previous student's totals.
                    for (int i = 0; i < 4; i++)
                    {
                        arrayKnowDisplayScore_Sum_Semester[i] = 0; //知技 前半合計
                        arrayThinDisplayScore_Sum_Semester[i] = 0; //思判表 前半合計
                        arrayTotalDisplayScore_Sum_Semester[i] = 0; //前半の合計

                        arrayKnowDisplayScore_BFCount[i] = 0; //知技 後半合計
                        arrayThinDisplayScore_BFCount[i] = 0; //思判表 後半合計
                        arrayTotalDisplayScore_BFCount[i] = 0; //後半の合計

                        arrayKnowDisplayScore_Total[i] = 0; //知技 前半＋後半
                        arrayThinDisplayScore_Total[i] = 0; //思判表 前半＋後半
                        arrayTotalDisplayScore_Total[i] = 0; //全体 前半＋後半

                        arrayKnowJudgeScore_Sum_Semester[i] = 0; //評価
                        arrayThinJudgeScore_Sum_Semester[i] = 0; //評価

                        arrayWForKnowJudge_Sum_Semester[i] = 0; //評価の件数
                        arrayWForThinJudge_Sum_Semester[i] = 0; //評価の件数
                    }


                    // -----Excelデータ取得用（学生行部分）-----
                    ExcelDataRow _excelDataRow;
                    // sexValue is indexed by student.Gender: 0 gives an empty string, and 1 and 2
                    // give the two labels. A Gender outside 0 to 2 throws
                    // IndexOutOfRangeException.
                    string[] sexValue = new string[3] { "", "男", "女" };

                    //学生ごとの行をつくる
                    if (dr != null)
                    {
                        // Export rows and matrices stay in step: each ExcelDataRow is followed by
                        // one ExcelDataMatrix per activity column, per term column and for the
                        // year column, in the order the cells appear in the table row.
                        _excelDataRow = new ExcelDataRow();
                        _excelDataRow.cls = className;
                        _excelDataRow.sex = sexValue[student.Gender];
                        _excelDataRow.number = student.No.ToString();	// 出席番号
                        _excelDataRow.name = student.Name;				// 氏名
                        _excelDataRow.kind1 = "知技";
                        _excelDataRow.kind2 = "思判表";
                        _excelDataRow.total = "合計";
                        ed.row.Add(_excelDataRow);
                    }

                    // Activities are visited in list order, and that order fixes both the table
                    // column (gCount) and the asAve row (gCount - 1). The class-average and
                    // grade-average loops later walk the same list in the same order to read those
                    // rows back.
                    foreach (SubT2.ViewPointHeaderAndFullScoreInfoG headerInfo in _lstViewPointHeaderAndFullScoreInfoG)
                    {
                        //学習活動ごとのデータを収集
                        IEnumerable<SQliteDatabase.PrintData> valueFilteredByUnitNumber = valueFilteredByStudent.Where(s => s.Unit == headerInfo.UnitOrder);

                        //①知技 前半（Surface=3 を優先し、無ければ Surface=1）
                        List<SQliteDatabase.PrintData> kowtUP = new List<SQliteDatabase.PrintData>();
                        // Front half, viewpoint 1: scored Surface 3 records win over Surface 1
                        // ones, and among several records the one with the highest PrintDataId is
                        // taken. Records without a Score are filtered out first, so an unscored
                        // Surface 3 record does not hide a scored Surface 1 one.
                        kowtUP = valueFilteredByUnitNumber.Where(s => s.ViewType == 1 && s.Surface == 3 && s.Score.HasValue).OrderByDescending(s => s.PrintDataId).ToList();

                        if (kowtUP.Count() < 1)
                        {
                            // The Surface 1 fallback runs only when no scored Surface 3 record
                            // exists for this activity.
                            kowtUP = valueFilteredByUnitNumber.Where(s => s.ViewType == 1 && s.Surface == 1 && s.Score.HasValue).OrderByDescending(s => s.PrintDataId).ToList();
                        }

                        // -1 marks a missing score. A real score of 0 counts as present in the
                        // averages, which test -1 < value, and in the front/back joins below,
                        // which test != -1.
                        int kowtFirst = kowtUP.Count() > 0 ? kowtUP.First().Score.Value : -1;

                        //②思判表 前半（Surface=3 を優先し、無ければ Surface=1）
                        List<SQliteDatabase.PrintData> kowjUP = new List<SQliteDatabase.PrintData>();
                        // Front half, viewpoint 2: same rule, Surface 3 first, then Surface 1.
                        kowjUP = valueFilteredByUnitNumber.Where(s => s.ViewType == 2 && s.Surface == 3 && s.Score.HasValue).OrderByDescending(s => s.PrintDataId).ToList();

                        if (kowjUP.Count() < 1)
                        {
                            kowjUP = valueFilteredByUnitNumber.Where(s => s.ViewType == 2 && s.Surface == 1 && s.Score.HasValue).OrderByDescending(s => s.PrintDataId).ToList();
                        }

                        int kowjFirst = kowjUP.Count() > 0 ? kowjUP.First().Score.Value : -1;

                        //③知技 後半（Surface=4 を優先し、無ければ Surface=2）
                        List<SQliteDatabase.PrintData> shgtUP = new List<SQliteDatabase.PrintData>();
                        // Back half, viewpoint 1: Surface 4 first, then Surface 2, again taking
                        // the highest PrintDataId among scored records.
                        shgtUP = valueFilteredByUnitNumber.Where(s => s.ViewType == 1 && s.Surface == 4 && s.Score.HasValue).OrderByDescending(s => s.PrintDataId).ToList();

                        if (shgtUP.Count() < 1)
                        {
                            shgtUP = valueFilteredByUnitNumber.Where(s => s.ViewType == 1 && s.Surface == 2 && s.Score.HasValue).OrderByDescending(s => s.PrintDataId).ToList();
                        }

                        int shgtSecond = shgtUP.Count() > 0 ? shgtUP.First().Score.Value : -1;

                        //④思判表 後半（Surface=4 を優先し、無ければ Surface=2）
                        List<SQliteDatabase.PrintData> shgjUP = new List<SQliteDatabase.PrintData>();
                        // Back half, viewpoint 2: Surface 4 first, then Surface 2.
                        shgjUP = valueFilteredByUnitNumber.Where(s => s.ViewType == 2 && s.Surface == 4 && s.Score.HasValue).OrderByDescending(s => s.PrintDataId).ToList();

                        if (shgjUP.Count() < 1)
                        {
                            shgjUP = valueFilteredByUnitNumber.Where(s => s.ViewType == 2 && s.Surface == 2 && s.Score.HasValue).OrderByDescending(s => s.PrintDataId).ToList();
                        }

                        int shgjSecond = shgjUP.Count() > 0 ? shgjUP.First().Score.Value : -1;

                        //それぞれの合計点を算出する
                        int scoreFrontTotal = (kowtFirst > 0 ? kowtFirst : 0) + (kowjFirst > 0 ? kowjFirst : 0);
                        int scoreBackTotal = (shgtSecond > 0 ? shgtSecond : 0) + (shgjSecond > 0 ? shgjSecond : 0);

                        // Each three-slot array is laid out as viewpoint 1, viewpoint 2 and total,
                        // the layout AddViewPointDataToRow gets and the export code reads: score
                        // for the front half, scoreb for the back half, and scorel for both halves
                        // together.
                        int[] score = new int[3] { kowtFirst, kowjFirst, scoreFrontTotal };
                        int[] scoreb = new int[3] { shgtSecond, shgjSecond, scoreBackTotal };
                        // scorehl joins both halves of viewpoint 1 and scorelh both halves of
                        // viewpoint 2. Each stays -1 only when both of its halves are missing.
                        int scorehl = -1;
                        int scorelh = -1;

                        // Both halves present gives their sum, one present gives that one, and
                        // neither leaves -1. Example: front 8 with back missing gives 8, front 8
                        // with back 7 gives 15, and both missing gives -1.
                        if (kowtFirst != -1 && shgtSecond != -1) { scorehl = kowtFirst + shgtSecond; }
                        else if (kowtFirst != -1 && shgtSecond == -1) { scorehl = kowtFirst; }
                        else if (kowtFirst == -1 && shgtSecond != -1) { scorehl = shgtSecond; }

                        // Same join for viewpoint 2, from its front and back scores.
                        if (kowjFirst != -1 && shgjSecond != -1) { scorelh = kowjFirst + shgjSecond; }
                        else if (kowjFirst != -1 && shgjSecond == -1) { scorelh = kowjFirst; }
                        else if (kowjFirst == -1 && shgjSecond != -1) { scorelh = shgjSecond; }

                        int[] scorel = new int[3];
                        // CalcDisplayTotalData receives the raw values, -1 included, so how a
                        // missing half affects a total is settled inside it. The double result is
                        // truncated to int for the cell.
                        score[2] = (int)CalcDisplayTotalData(kowtFirst, kowjFirst);
                        scoreb[2] = (int)CalcDisplayTotalData(shgtSecond, shgjSecond);
                        scorel[0] = (int)CalcDisplayTotalData(kowtFirst, shgtSecond);
                        scorel[1] = (int)CalcDisplayTotalData(kowjFirst, shgjSecond);
                        scorel[2] = (int)CalcDisplayTotalData(scorehl, scorelh);

                        // The per-activity judgement is made from the joined per-viewpoint values,
                        // not from the displayed totals. Slot 0 is viewpoint 1 and slot 1 is
                        // viewpoint 2; both slots are read by the export code and by
                        // CalcJudgeScore below.
                        string[] judgeData = MakeJudgmentData(scorehl, scorelh, headerInfo);

                        if (bDoClass)
                        {
                            // gCount is this activity's 1-based column in the row.
                            AddViewPointDataToRow(dr, gCount, paramSpread, score, scoreb, scorel, judgeData);

                            // -----Excelデータ取得用（観点評価１と２）-----
                            if (dr != null)
                            {
                                // A negative value, which is the -1 of a missing score, is
                                // exported as an empty cell. Every other value is exported as its
                                // integer text. The total column carries no judgement in the
                                // export, so scoreTJ is set empty.
                                ExcelDataMatrix _excelDataMatrix = new ExcelDataMatrix();
                                if (score[0] < 0) { _excelDataMatrix.score1F = string.Empty; }
                                else { _excelDataMatrix.score1F = score[0].ToString(); }

                                if (scoreb[0] < 0) { _excelDataMatrix.score1B = string.Empty; }
                                else { _excelDataMatrix.score1B = scoreb[0].ToString(); }

                                if (scorel[0] < 0) { _excelDataMatrix.score1T = string.Empty; }
                                else { _excelDataMatrix.score1T = scorel[0].ToString(); }

                                _excelDataMatrix.score1J = judgeData[0].ToString();

                                if (score[1] < 0) { _excelDataMatrix.score2F = string.Empty; }
                                else { _excelDataMatrix.score2F = score[1].ToString(); }

                                if (scoreb[1] < 0) { _excelDataMatrix.score2B = string.Empty; }
                                else { _excelDataMatrix.score2B = scoreb[1].ToString(); }

                                if (scorel[1] < 0) { _excelDataMatrix.score2T = string.Empty; }
                                else { _excelDataMatrix.score2T = scorel[1].ToString(); }

                                _excelDataMatrix.score2J = judgeData[1].ToString();

                                if (score[2] < 0) { _excelDataMatrix.scoreTF = string.Empty; }
                                else { _excelDataMatrix.scoreTF = score[2].ToString(); }

                                if (scoreb[2] < 0) { _excelDataMatrix.scoreTB = string.Empty; }
                                else { _excelDataMatrix.scoreTB = scoreb[2].ToString(); }

                                if (scorel[2] < 0) { _excelDataMatrix.scoreTT = string.Empty; }
                                else { _excelDataMatrix.scoreTT = scorel[2].ToString(); }

                                _excelDataMatrix.scoreTJ = string.Empty;

                                // One matrix entry is added per activity column, in column order,
                                // right after the student's ExcelDataRow.
                                ed.matrix.Add(_excelDataMatrix);
                            }
                        }

                        // -----クラス平均用の集計（学習活動ごと）-----
                        int unitRow = gCount - 1;
                        // The class cell is asAve at the activity's 0-based row and the
                        // processed-class column gY.
                        int aveCol = gY;

                        // A present score (0 or more) adds CalcAddData of itself to four sums: its
                        // own viewpoint and half (here front, viewpoint 1), that half's total, the
                        // viewpoint's whole-activity figure, and the overall whole-activity total.
                        // Only the count for its own viewpoint and half goes up here; the total
                        // counts are raised once per student further down.
                        if (-1 < kowtFirst)
                        {
                            asAve[unitRow, aveCol].sKnowScore.sum += CalcAddData(kowtFirst);
                            asAve[unitRow, aveCol].sTotaScore.sum += CalcAddData(kowtFirst);
                            asAve[unitRow, aveCol].tKnowScore.sum += CalcAddData(kowtFirst);
                            asAve[unitRow, aveCol].tTotaScore.sum += CalcAddData(kowtFirst);
                            asAve[unitRow, aveCol].sKnowScore.number += 1;
                        }

                        // Front half, viewpoint 2 feeds sThinScore, sTotaScore, tThinScore and
                        // tTotaScore.
                        if (-1 < kowjFirst)
                        {
                            asAve[unitRow, aveCol].sThinScore.sum += CalcAddData(kowjFirst);
                            asAve[unitRow, aveCol].sTotaScore.sum += CalcAddData(kowjFirst);
                            asAve[unitRow, aveCol].tThinScore.sum += CalcAddData(kowjFirst);
                            asAve[unitRow, aveCol].tTotaScore.sum += CalcAddData(kowjFirst);
                            asAve[unitRow, aveCol].sThinScore.number += 1;
                        }

                        // Back half, viewpoint 1 feeds the b sums and the whole-activity t sums.
                        if (-1 < shgtSecond)
                        {
                            asAve[unitRow, aveCol].bKnowScore.sum += CalcAddData(shgtSecond);
                            asAve[unitRow, aveCol].bTotaScore.sum += CalcAddData(shgtSecond);
                            asAve[unitRow, aveCol].tKnowScore.sum += CalcAddData(shgtSecond);
                            asAve[unitRow, aveCol].tTotaScore.sum += CalcAddData(shgtSecond);
                            asAve[unitRow, aveCol].bKnowScore.number += 1;
                        }

                        // Back half, viewpoint 2 feeds bThinScore, bTotaScore, tThinScore and
                        // tTotaScore.
                        if (-1 < shgjSecond)
                        {
                            asAve[unitRow, aveCol].bThinScore.sum += CalcAddData(shgjSecond);
                            asAve[unitRow, aveCol].bTotaScore.sum += CalcAddData(shgjSecond);
                            asAve[unitRow, aveCol].tThinScore.sum += CalcAddData(shgjSecond);
                            asAve[unitRow, aveCol].tTotaScore.sum += CalcAddData(shgjSecond);
                            asAve[unitRow, aveCol].bThinScore.number += 1;
                        }

                        // Total counts go up once per student who has at least one score in that
                        // group, not once per score, so the averages are per-student totals.
                        // Example: a student with front scores 8 and 6 and a student with front 5
                        // only give a sTotaScore sum of CalcAddData(8) + CalcAddData(6) +
                        // CalcAddData(5) over a count of 2.
                        if ((-1 < kowtFirst) || (-1 < kowjFirst))
                        {
                            asAve[unitRow, aveCol].sTotaScore.number += 1;
                        }

                        // Back-half total count: one per student with either back score present.
                        if ((-1 < shgtSecond) || (-1 < shgjSecond))
                        {
                            asAve[unitRow, aveCol].bTotaScore.number += 1;
                        }

                        // Whole-activity count for viewpoint 1: the student counts if either half
                        // of that viewpoint is present.
                        if ((-1 < kowtFirst) || (-1 < shgtSecond))
                        {
                            asAve[unitRow, aveCol].tKnowScore.number += 1;
                        }

                        // Whole-activity count for viewpoint 2, by the same rule.
                        if ((-1 < kowjFirst) || (-1 < shgjSecond))
                        {
                            asAve[unitRow, aveCol].tThinScore.number += 1;
                        }

                        // The overall whole-activity count takes any student with at least one of
                        // the four scores.
                        if ((-1 < kowtFirst) || (-1 < kowjFirst) ||
                            (-1 < shgtSecond) || (-1 < shgjSecond))
                        {
                            asAve[unitRow, aveCol].tTotaScore.number += 1;
                        }

                        // -----学年平均用の集計（学習活動ごと）-----
                        unitRow = gCount - 1;
                        // The same figures go into the grade column, the last one, for each named
                        // student of each processed class, selected or not, using the same sum and
                        // count rules as the class cell.
                        aveCol = AllClassNames.Count();

                        // Same accumulation as for the class cell, front half, viewpoint 1.
                        if (-1 < kowtFirst)
                        {
                            asAve[unitRow, aveCol].sKnowScore.sum += CalcAddData(kowtFirst);
                            asAve[unitRow, aveCol].sTotaScore.sum += CalcAddData(kowtFirst);
                            asAve[unitRow, aveCol].tKnowScore.sum += CalcAddData(kowtFirst);
                            asAve[unitRow, aveCol].tTotaScore.sum += CalcAddData(kowtFirst);
                            asAve[unitRow, aveCol].sKnowScore.number += 1;
                        }

                        if (-1 < kowjFirst)
                        {
                            asAve[unitRow, aveCol].sThinScore.sum += CalcAddData(kowjFirst);
                            asAve[unitRow, aveCol].sTotaScore.sum += CalcAddData(kowjFirst);
                            asAve[unitRow, aveCol].tThinScore.sum += CalcAddData(kowjFirst);
                            asAve[unitRow, aveCol].tTotaScore.sum += CalcAddData(kowjFirst);
                            asAve[unitRow, aveCol].sThinScore.number += 1;
                        }

                        if (-1 < shgtSecond)
                        {
                            asAve[unitRow, aveCol].bKnowScore.sum += CalcAddData(shgtSecond);
                            asAve[unitRow, aveCol].bTotaScore.sum += CalcAddData(shgtSecond);
                            asAve[unitRow, aveCol].tKnowScore.sum += CalcAddData(shgtSecond);
                            asAve[unitRow, aveCol].tTotaScore.sum += CalcAddData(shgtSecond);
                            asAve[unitRow, aveCol].bKnowScore.number += 1;
                        }

                        if (-1 < shgjSecond)
                        {
                            asAve[unitRow, aveCol].bThinScore.sum += CalcAddData(shgjSecond);
                            asAve[unitRow, aveCol].bTotaScore.sum += CalcAddData(shgjSecond);
                            asAve[unitRow, aveCol].tThinScore.sum += CalcAddData(shgjSecond);
                            asAve[unitRow, aveCol].tTotaScore.sum += CalcAddData(shgjSecond);
                            asAve[unitRow, aveCol].bThinScore.number += 1;
                        }

                        // Grade-column total counts, once per student per group, as in the class
                        // cell.
                        if ((-1 < kowtFirst) || (-1 < kowjFirst))
                        {
                            asAve[unitRow, aveCol].sTotaScore.number += 1;
                        }

                        if ((-1 < shgtSecond) || (-1 < shgjSecond))
                        {
                            asAve[unitRow, aveCol].bTotaScore.number += 1;
                        }

                        if ((-1 < kowtFirst) || (-1 < shgtSecond))
                        {
                            asAve[unitRow, aveCol].tKnowScore.number += 1;
                        }

                        if ((-1 < kowjFirst) || (-1 < shgjSecond))
                        {
                            asAve[unitRow, aveCol].tThinScore.number += 1;
                        }

                        if ((-1 < kowtFirst) || (-1 < kowjFirst) ||
                            (-1 < shgtSecond) || (-1 < shgjSecond))
                        {
                            asAve[unitRow, aveCol].tTotaScore.number += 1;
                        }

                        // Semester is 1-based. A Semester below 1 gives gX < 0, which keeps this
                        // activity out of the student's semester and year totals, although it was
                        // already counted in asAve above.
                        gX = headerInfo.Semester - 1;

                        if (gX >= 0)//正しい学期内の数字か
                        {
                            // A missing score reaches CalcAddData as -1, so what a missing half
                            // adds to these totals is decided by CalcAddData.
                            double gKnow1 = CalcAddData(kowtFirst);  //知技 前半
                            double gTinkt1 = CalcAddData(kowjFirst); //思判表 前半
                            double gKnow2 = CalcAddData(shgtSecond);
                            double gTinkt2 = CalcAddData(shgjSecond);

                            // Slot gX collects the semester, and the same values are added again
                            // to slot 3 for the year. When every Semester is 1 to 3, slot 3
                            // therefore equals the sum of slots 0 to 2.
                            arrayKnowDisplayScore_Sum_Semester[gX] += gKnow1;
                            arrayThinDisplayScore_Sum_Semester[gX] += gTinkt1;
                            arrayTotalDisplayScore_Sum_Semester[gX] += gKnow1 + gTinkt1;

                            arrayKnowDisplayScore_BFCount[gX] += gKnow2;
                            arrayThinDisplayScore_BFCount[gX] += gTinkt2;
                            arrayTotalDisplayScore_BFCount[gX] += gKnow2 + gTinkt2;

                            //評価 07/12　追加
                            arrayKnowJudgeScore_Sum_Semester[gX] += CalcJudgeScore(judgeData[0]); //評定の文字を数値化して計算する
                            arrayThinJudgeScore_Sum_Semester[gX] += CalcJudgeScore(judgeData[1]); //評定の文字を数値化して計算する

                            // A judgement raises the count only when its numeric value is
                            // positive. A value of 0 or less still goes into the sum as it is but
                            // adds nothing to the count that later serves as the weight.
                            if (0 < CalcJudgeScore(judgeData[0]))
                            {
                                arrayWForKnowJudge_Sum_Semester[gX]++;
                            }

                            if (0 < CalcJudgeScore(judgeData[1]))
                            {
                                arrayWForThinJudge_Sum_Semester[gX]++;
                            }

                            //年間分の集計
                            arrayKnowDisplayScore_Sum_Semester[3] += gKnow1;
                            arrayThinDisplayScore_Sum_Semester[3] += gTinkt1;
                            arrayTotalDisplayScore_Sum_Semester[3] += gKnow1 + gTinkt1;

                            // Year slot of the back-half totals, by the same rule as the front
                            // half.
                            arrayKnowDisplayScore_BFCount[3] += gKnow2;
                            arrayThinDisplayScore_BFCount[3] += gTinkt2;
                            arrayTotalDisplayScore_BFCount[3] += gKnow2 + gTinkt2;

                            //評価 07/12　追加
                            arrayKnowJudgeScore_Sum_Semester[3] += CalcJudgeScore(judgeData[0]); //評定の文字を数値化して計算する
                            arrayThinJudgeScore_Sum_Semester[3] += CalcJudgeScore(judgeData[1]); //評定の文字を数値化して計算する

                            // Year counts of positive judgements, kept alongside the semester
                            // counts.
                            if (0 < CalcJudgeScore(judgeData[0]))
                            {
                                arrayWForKnowJudge_Sum_Semester[3]++;
                            }

                            if (0 < CalcJudgeScore(judgeData[1]))
                            {
                                arrayWForThinJudge_Sum_Semester[3]++;
                            }
                        }

                        // After the last activity gCount stands at the activity count plus one,
                        // which is the base for the term and year column positions.
                        gCount += 1;
                    }

                    // トータル成績
                    for (int i = 0; i < 4; i++)
                    {
                        // Front plus back for each slot. The _Total arrays were zeroed for this
                        // student, so += yields exactly this sum. Example: front 20 and back 15 in
                        // slot 0 give 35.
                        arrayKnowDisplayScore_Total[i] += arrayKnowDisplayScore_Sum_Semester[i] + arrayKnowDisplayScore_BFCount[i]; //知技
                        arrayThinDisplayScore_Total[i] += arrayThinDisplayScore_Sum_Semester[i] + arrayThinDisplayScore_BFCount[i]; //思判表
                        arrayTotalDisplayScore_Total[i] += arrayTotalDisplayScore_Sum_Semester[i] + arrayTotalDisplayScore_BFCount[i];
                    }

                    // -----学期単位の終端列-----
                    int termStart;
                    int pGridLineLimit; //何回まで回すか

                    termStart = 0;
                    pGridLineLimit = 3;

                    // SetTerminateColHeaderRange sets both bounds through out parameters. The
                    // terms from termStart up to, but not including, pGridLineLimit each get a
                    // column right after the activities.
                    SetTerminateColHeaderRange(out termStart, out pGridLineLimit);

                    // Each array holds 知技, 思判表 and total. The cast to int drops any
                    // fraction.
                    int[] surfaceScores = new int[3];
                    int[] backsideScores = new int[3];
                    int[] totalScores = new int[3];

                    // The column for a term is gCount + term - termStart. Example: 5 activities
                    // leave gCount at 6, so with termStart 0 and a limit of 3 the terms land in
                    // columns 6, 7 and 8; with termStart 1 terms 1 and 2 land in columns 6 and 7.
                    for (int term = termStart; term < pGridLineLimit; term++)
                    {
                        if (bDoClass)
                        {
                            // The double totals are truncated to int for display, so 12.9 shows as
                            // 12.
                            surfaceScores[0] = (int)arrayKnowDisplayScore_Sum_Semester[term];
                            surfaceScores[1] = (int)arrayThinDisplayScore_Sum_Semester[term];
                            surfaceScores[2] = (int)arrayTotalDisplayScore_Sum_Semester[term];
                            backsideScores[0] = (int)arrayKnowDisplayScore_BFCount[term];
                            backsideScores[1] = (int)arrayThinDisplayScore_BFCount[term];
                            backsideScores[2] = (int)arrayTotalDisplayScore_BFCount[term];
                            totalScores[0] = (int)arrayKnowDisplayScore_Total[term];
                            totalScores[1] = (int)arrayThinDisplayScore_Total[term];
                            totalScores[2] = (int)arrayTotalDisplayScore_Total[term];

                            // Only the first two slots of these arrays are filled. The term
                            // judgement is built from each viewpoint's front-plus-back total for
                            // this semester, weighted by the number of positive activity
                            // judgements in it. term + 1 passes the 1-based semester number.
                            double[] termRearScore = new double[3];
                            int[] termJudgeWeight = new int[3];
                            termRearScore[0] = totalScores[0];
                            termRearScore[1] = totalScores[1];
                            termJudgeWeight[0] = arrayWForKnowJudge_Sum_Semester[term];
                            termJudgeWeight[1] = arrayWForThinJudge_Sum_Semester[term];
                            string[] termJudgeData = MakeTerminateJudgmentDataD2(term + 1, termRearScore, termJudgeWeight);

                            AddViewPointDataToRow(dr, gCount + term - termStart, paramSpread, surfaceScores, backsideScores, totalScores, termJudgeData);

                            //Excelデータ用評値格納
                            if (dr != null)
                            {
                                // Term cells are exported like activity cells: negatives become
                                // empty and other values become integer text.
                                ExcelDataMatrix _excelDataMatrix = new ExcelDataMatrix();

                                if (surfaceScores[0] < 0) { _excelDataMatrix.score1F = string.Empty; }
                                else { _excelDataMatrix.score1F = surfaceScores[0].ToString(); }

                                if (backsideScores[0] < 0) { _excelDataMatrix.score1B = string.Empty; }
                                else { _excelDataMatrix.score1B = backsideScores[0].ToString(); }

                                if (totalScores[0] < 0) { _excelDataMatrix.score1T = string.Empty; }
                                else { _excelDataMatrix.score1T = totalScores[0].ToString(); }

                                _excelDataMatrix.score1J = termJudgeData[0].ToString();

                                if (surfaceScores[1] < 0) { _excelDataMatrix.score2F = string.Empty; }
                                else { _excelDataMatrix.score2F = surfaceScores[1].ToString(); }

                                if (backsideScores[1] < 0) { _excelDataMatrix.score2B = string.Empty; }
                                else { _excelDataMatrix.score2B = backsideScores[1].ToString(); }

                                if (totalScores[1] < 0) { _excelDataMatrix.score2T = string.Empty; }
                                else { _excelDataMatrix.score2T = totalScores[1].ToString(); }

                                _excelDataMatrix.score2J = termJudgeData[1].ToString();

                                if (surfaceScores[2] < 0) { _excelDataMatrix.scoreTF = string.Empty; }
                                else { _excelDataMatrix.scoreTF = surfaceScores[2].ToString(); }

                                if (backsideScores[2] < 0) { _excelDataMatrix.scoreTB = string.Empty; }
                                else { _excelDataMatrix.scoreTB = backsideScores[2].ToString(); }

                                if (totalScores[2] < 0) { _excelDataMatrix.scoreTT = string.Empty; }
                                else { _excelDataMatrix.scoreTT = totalScores[2].ToString(); }

                                _excelDataMatrix.scoreTJ = string.Empty;

                                ed.matrix.Add(_excelDataMatrix);
                            }
                        }
                    }

                    // -----年間の終端列-----
                    if (bDoClass)
                    {
                        // The year column sits at gCount - termStart + pGridLineLimit, one past
                        // the last term column. Example: 5 activities and terms 0 to 2 give 6 - 0
                        // + 3 = 9.
                        string[] strArrayKnowRearJudgeScore;

                        // In the full pass the year column comes from slot 3 of this student's own
                        // arrays. The 0 passed first to MakeTerminateJudgmentDataD2 marks the
                        // year, where term columns pass a semester number.
                        if (eSemester == ACTION_JUDGE.MODE_NO_SEMESTER && sClass == CST_ALL_CLASS_STR)
                        {
                            surfaceScores[0] = (int)arrayKnowDisplayScore_Sum_Semester[3];
                            surfaceScores[1] = (int)arrayThinDisplayScore_Sum_Semester[3];
                            surfaceScores[2] = (int)arrayTotalDisplayScore_Sum_Semester[3];
                            backsideScores[0] = (int)arrayKnowDisplayScore_BFCount[3];
                            backsideScores[1] = (int)arrayThinDisplayScore_BFCount[3];
                            backsideScores[2] = (int)arrayTotalDisplayScore_BFCount[3];
                            totalScores[0] = (int)arrayKnowDisplayScore_Total[3];
                            totalScores[1] = (int)arrayThinDisplayScore_Total[3];
                            totalScores[2] = (int)arrayTotalDisplayScore_Total[3];

                            strArrayKnowRearJudgeScore = MakeTerminateJudgmentDataD2(0, new double[] { totalScores[0], totalScores[1] }, new int[] { arrayWForKnowJudge_Sum_Semester[3], arrayWForThinJudge_Sum_Semester[3] });
                        }
                        else
                        {
                            //学年で表示の時は、先に集計済みの値を使う
                            int dispClassCnt = 0;
                            // This finds the student's position in gSum, which the full pass
                            // filled class by class: each named student, then one class-average
                            // entry. For each class number before gNum it adds that class's named
                            // students in StudentsFromDB plus one for its average entry. Setting i
                            // past the end stops the loop at the student's own class. Example:
                            // class 1 with 30 named students and this student at gNoCnt 4 in class
                            // 2 give 30 + 1 + 4 = 35.
                            for (int i = 0; i < AllClassNames.Length; i++)
                            {
                                if (i + 1 == gNum)
                                {
                                    i = AllClassNames.Length;
                                }
                                else
                                {
                                    dispClassCnt += StudentsFromDB.Where(s => s.Class == i + 1).Where(s => (!(s.Name == ClassRosterBase.MSG_INPUT_INIT_NAME) && !(s.Name == ClassRosterBase.MSG_INPUT_PLACEHOLDER))).Count() + (StudentsFromDB.Any(s => s.Class == i + 1) ? 1 : 0);
                                }
                            }
                            dispClassCnt += gNoCnt;

                            // These year values are the saved figures from the earlier full pass,
                            // not anything computed in this call, truncated to int like the other
                            // student cells.
                            surfaceScores[0] = (int)gSum[dispClassCnt].sKnowScore;
                            surfaceScores[1] = (int)gSum[dispClassCnt].sThinScore;
                            surfaceScores[2] = (int)gSum[dispClassCnt].sTotaScore;
                            backsideScores[0] = (int)gSum[dispClassCnt].bKnowScore;
                            backsideScores[1] = (int)gSum[dispClassCnt].bThinScore;
                            backsideScores[2] = (int)gSum[dispClassCnt].bTotaScore;
                            totalScores[0] = (int)gSum[dispClassCnt].tKnowScore;
                            totalScores[1] = (int)gSum[dispClassCnt].tThinScore;
                            totalScores[2] = (int)gSum[dispClassCnt].tTotaScore;

                            // The judgement gets fixed weights of 1 and 1, because a SumScore
                            // entry keeps no judgement counts.
                            strArrayKnowRearJudgeScore = MakeTerminateJudgmentDataD2(0, new double[] { totalScores[0], totalScores[1] }, new int[] { 1, 1 });
                        }

                        //共通部分
                        AddViewPointDataToRow(dr, gCount - termStart + pGridLineLimit, paramSpread, surfaceScores, backsideScores, totalScores, strArrayKnowRearJudgeScore);
                        //Excelデータ用評値格納
                        if (dr != null)
                        {
                            // The year cell is exported with the same empty-for-negative rule as
                            // the other student cells.
                            ExcelDataMatrix _excelDataMatrix = new ExcelDataMatrix();

                            if (surfaceScores[0] < 0) { _excelDataMatrix.score1F = string.Empty; }
                            else { _excelDataMatrix.score1F = surfaceScores[0].ToString(); }

                            if (backsideScores[0] < 0) { _excelDataMatrix.score1B = string.Empty; }
                            else { _excelDataMatrix.score1B = backsideScores[0].ToString(); }

                            if (totalScores[0] < 0) { _excelDataMatrix.score1T = string.Empty; }
                            else { _excelDataMatrix.score1T = totalScores[0].ToString(); }

                            _excelDataMatrix.score1J = strArrayKnowRearJudgeScore[0].ToString();

                            if (surfaceScores[1] < 0) { _excelDataMatrix.score2F = string.Empty; }
                            else { _excelDataMatrix.score2F = surfaceScores[1].ToString(); }

                            if (backsideScores[1] < 0) { _excelDataMatrix.score2B = string.Empty; }
                            else { _excelDataMatrix.score2B = backsideScores[1].ToString(); }

                            if (totalScores[1] < 0) { _excelDataMatrix.score2T = string.Empty; }
                            else { _excelDataMatrix.score2T = totalScores[1].ToString(); }

                            _excelDataMatrix.score2J = strArrayKnowRearJudgeScore[1].ToString();

                            if (surfaceScores[2] < 0) { _excelDataMatrix.scoreTF = string.Empty; }
                            else { _excelDataMatrix.scoreTF = surfaceScores[2].ToString(); }

                            if (backsideScores[2] < 0) { _excelDataMatrix.scoreTB = string.Empty; }
                            else { _excelDataMatrix.scoreTB = backsideScores[2].ToString(); }

                            if (totalScores[2] < 0) { _excelDataMatrix.scoreTT = string.Empty; }
                            else { _excelDataMatrix.scoreTT = totalScores[2].ToString(); }

                            _excelDataMatrix.scoreTJ = string.Empty;

                            ed.matrix.Add(_excelDataMatrix);
                        }

                        // In the full pass the student's year totals go into both lists. The order
                        // of gSum (students of a class, then that class's average, class after
                        // class, and the grade average last) is what the index arithmetic in other
                        // modes relies on. The saved judgements come from
                        // MakeTerminateJudgmentDataD, using the summed judgement values and their
                        // positive counts.
                        if (eSemester == ACTION_JUDGE.MODE_NO_SEMESTER && sClass == CST_ALL_CLASS_STR)
                        {
                            // 学期別 合計
                            lSum.Add(new SumScore()
                            {
                                sKnowScore = arrayKnowDisplayScore_Sum_Semester[3],
                                sThinScore = arrayThinDisplayScore_Sum_Semester[3],
                                sTotaScore = arrayTotalDisplayScore_Sum_Semester[3],
                                bKnowScore = arrayKnowDisplayScore_BFCount[3],
                                bThinScore = arrayThinDisplayScore_BFCount[3],
                                bTotaScore = arrayTotalDisplayScore_BFCount[3],
                                tKnowScore = arrayKnowDisplayScore_Total[3],
                                tThinScore = arrayThinDisplayScore_Total[3],
                                tTotaScore = arrayTotalDisplayScore_Total[3],
                                KnowJudge = MakeTerminateJudgmentDataD(arrayKnowJudgeScore_Sum_Semester[3], arrayWForKnowJudge_Sum_Semester[3]),
                                ThinJudge = MakeTerminateJudgmentDataD(arrayThinJudgeScore_Sum_Semester[3], arrayWForThinJudge_Sum_Semester[3])
                            }
                            );
                            //自クラスの情報を追加
                            gSum.Add(new SumScore()
                            {
                                sKnowScore = arrayKnowDisplayScore_Sum_Semester[3],
                                sThinScore = arrayThinDisplayScore_Sum_Semester[3],
                                sTotaScore = arrayTotalDisplayScore_Sum_Semester[3],
                                bKnowScore = arrayKnowDisplayScore_BFCount[3],
                                bThinScore = arrayThinDisplayScore_BFCount[3],
                                bTotaScore = arrayTotalDisplayScore_BFCount[3],
                                tKnowScore = arrayKnowDisplayScore_Total[3],
                                tThinScore = arrayThinDisplayScore_Total[3],
                                tTotaScore = arrayTotalDisplayScore_Total[3],
                                KnowJudge = MakeTerminateJudgmentDataD(arrayKnowJudgeScore_Sum_Semester[3], arrayWForKnowJudge_Sum_Semester[3]),
                                ThinJudge = MakeTerminateJudgmentDataD(arrayThinJudgeScore_Sum_Semester[3], arrayWForThinJudge_Sum_Semester[3])
                            }
                            );
                        }
                    }

                    // A student row is added only for selected classes, and dgHeight grows by 60
                    // with each one so the grid height follows the number of rows.
                    if (dr != null)
                    {
                        _viewPointDataTable.Rows.Add(dr);
                        dgHeight += 60;
                    }
                }

                // クラス平均行の作成
                DataRow ClassRow = null;
                // The class average row and its export entries are made only for selected classes.
                // The class's semester and year rows of asAve are also filled only inside this
                // block, so unselected classes have activity sums in asAve but no semester or year
                // figures.
                if (bDoClass)
                {
                    // The export entries below are written only when CreateClassAverageRow returns
                    // a row, while the AddViewPointDataToRowD calls receive ClassRow either way.
                    ClassRow = CreateClassAverageRow(paramSpread, className);

                    if (ClassRow != null)
                    {
                        //集計クラス行
                        ExcelDataRow _excelDataRow = new ExcelDataRow();
                        _excelDataRow.cls = className;
                        _excelDataRow.sex = string.Empty;	// 性別
                        _excelDataRow.number = string.Empty;	// 出席番号
                        _excelDataRow.name = "クラス平均";				// 氏名
                        _excelDataRow.kind1 = "知技";
                        _excelDataRow.kind2 = "思判表";
                        _excelDataRow.total = "合計";
                        ed.row.Add(_excelDataRow);
                    }

                    // nCnt walks the activities in the same order as the student loop, so
                    // asAve[nCnt, gY] is the cell filled for the same activity of this class.
                    int nCnt = 0;
                    foreach (SubT2.ViewPointHeaderAndFullScoreInfoG headerInfo in _lstViewPointHeaderAndFullScoreInfoG)
                    {
                        //学習活動ごとのクラス平均
                        double[] displayScore = new double[3];
                        double[] displayFront = new double[3];
                        double[] displayRear = new double[3];

                        // displayScore takes the front-half (s) averages, displayFront the
                        // back-half (b) averages and displayRear the whole-activity (t) averages,
                        // each laid out as viewpoint 1, viewpoint 2 and total. Each comes from
                        // CalcDisplayScore, which gets a sum and the matching per-student count.
                        displayScore[0] = CalcDisplayScore(asAve[nCnt, gY].sKnowScore.sum, asAve[nCnt, gY].sKnowScore.number);
                        displayScore[1] = CalcDisplayScore(asAve[nCnt, gY].sThinScore.sum, asAve[nCnt, gY].sThinScore.number);
                        displayScore[2] = CalcDisplayScore(asAve[nCnt, gY].sTotaScore.sum, asAve[nCnt, gY].sTotaScore.number);
                        displayFront[0] = CalcDisplayScore(asAve[nCnt, gY].bKnowScore.sum, asAve[nCnt, gY].bKnowScore.number);
                        displayFront[1] = CalcDisplayScore(asAve[nCnt, gY].bThinScore.sum, asAve[nCnt, gY].bThinScore.number);
                        displayFront[2] = CalcDisplayScore(asAve[nCnt, gY].bTotaScore.sum, asAve[nCnt, gY].bTotaScore.number);
                        displayRear[0] = CalcDisplayScore(asAve[nCnt, gY].tKnowScore.sum, asAve[nCnt, gY].tKnowScore.number);
                        displayRear[1] = CalcDisplayScore(asAve[nCnt, gY].tThinScore.sum, asAve[nCnt, gY].tThinScore.number);
                        displayRear[2] = CalcDisplayScore(asAve[nCnt, gY].tTotaScore.sum, asAve[nCnt, gY].tTotaScore.number);
                        string[] judgeScore = MakeJudgmentDataD(displayRear[0], displayRear[1], headerInfo); //平均データと評価基準から

                        // 学習活動のクラス平均点数表示
                        AddViewPointDataToRowD(ClassRow, nCnt + 1, paramSpread, displayScore, displayFront, displayRear, judgeScore);
                        //Excelデータ用評値格納
                        if (ClassRow != null)
                        {
                            // Class averages are exported with one decimal place (F1 format), so 7
                            // shows as 7.0; negative values still become empty cells.
                            ExcelDataMatrix _excelDataMatrix = new ExcelDataMatrix();
                            if (displayScore[0] < 0) { _excelDataMatrix.score1F = string.Empty; }
                            else { _excelDataMatrix.score1F = displayScore[0].ToString("F1"); }

                            if (displayFront[0] < 0) { _excelDataMatrix.score1B = string.Empty; }
                            else { _excelDataMatrix.score1B = displayFront[0].ToString("F1"); }

                            if (displayRear[0] < 0) { _excelDataMatrix.score1T = string.Empty; }
                            else { _excelDataMatrix.score1T = displayRear[0].ToString("F1"); }
                            _excelDataMatrix.score1J = judgeScore[0].ToString();

                            if (displayScore[1] < 0) { _excelDataMatrix.score2F = string.Empty; }
                            else { _excelDataMatrix.score2F = displayScore[1].ToString("F1"); }

                            if (displayFront[1] < 0) { _excelDataMatrix.score2B = string.Empty; }
                            else { _excelDataMatrix.score2B = displayFront[1].ToString("F1"); }

                            if (displayRear[1] < 0) { _excelDataMatrix.score2T = string.Empty; }
                            else { _excelDataMatrix.score2T = displayRear[1].ToString("F1"); }
                            _excelDataMatrix.score2J = judgeScore[1].ToString();

                            if (displayScore[2] < 0) { _excelDataMatrix.scoreTF = string.Empty; }
                            else { _excelDataMatrix.scoreTF = displayScore[2].ToString("F1"); }

                            if (displayFront[2] < 0) { _excelDataMatrix.scoreTB = string.Empty; }
                            else { _excelDataMatrix.scoreTB = displayFront[2].ToString("F1"); }

                            if (displayRear[2] < 0) { _excelDataMatrix.scoreTT = string.Empty; }
                            else { _excelDataMatrix.scoreTT = displayRear[2].ToString("F1"); }

                            _excelDataMatrix.scoreTJ = string.Empty;

                            ed.matrix.Add(_excelDataMatrix);
                        }

                        // The class judgement value for this activity is stored with a count of 1,
                        // replacing whatever was there. A value of 0 or less leaves KnowJudge as
                        // it was.
                        if ((0 < CalcJudgeScore(judgeScore[0])))
                        {
                            asAve[nCnt, gY].KnowJudge.sum = CalcJudgeScore(judgeScore[0]);
                            asAve[nCnt, gY].KnowJudge.number = 1;
                        }

                        if (0 < CalcJudgeScore(judgeScore[1]))
                        {
                            asAve[nCnt, gY].ThinJudge.sum = CalcJudgeScore(judgeScore[1]);
                            asAve[nCnt, gY].ThinJudge.number = 1;
                        }

                        // semIdx and yearIdx pick this class's semester row and year row in asAve.
                        // A Semester below 1 gives gX < 0 and keeps the activity out of both.
                        gX = headerInfo.Semester - 1;

                        // 学期平均・年間平均の集計
                        if (gX >= 0)
                        {
                            int semIdx = gX + sAllTermNumber; //学期平均の行
                            int yearIdx = (sAllTermNumber + 3); //年間平均の行

                            // Each activity adds its class average, not its raw sums, to the
                            // semester and year rows, once for each part that has any score, and
                            // raises those counts by one. Example: two semester-1 activities whose
                            // CalcDisplayScore results are 7.5 and 8.0 give a semester sKnowScore
                            // sum of 15.5 with a count of 2.
                            if (0 < asAve[nCnt, gY].sKnowScore.number)
                            {
                                asAve[semIdx, gY].sKnowScore.sum += CalcDisplayScore(asAve[nCnt, gY].sKnowScore.sum, asAve[nCnt, gY].sKnowScore.number);
                                asAve[semIdx, gY].sTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].sKnowScore.sum, asAve[nCnt, gY].sKnowScore.number);
                                asAve[semIdx, gY].tKnowScore.sum += CalcDisplayScore(asAve[nCnt, gY].sKnowScore.sum, asAve[nCnt, gY].sKnowScore.number);
                                asAve[semIdx, gY].tTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].sKnowScore.sum, asAve[nCnt, gY].sKnowScore.number);

                                asAve[yearIdx, gY].sKnowScore.sum += CalcDisplayScore(asAve[nCnt, gY].sKnowScore.sum, asAve[nCnt, gY].sKnowScore.number);
                                asAve[yearIdx, gY].sTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].sKnowScore.sum, asAve[nCnt, gY].sKnowScore.number);
                                asAve[yearIdx, gY].tKnowScore.sum += CalcDisplayScore(asAve[nCnt, gY].sKnowScore.sum, asAve[nCnt, gY].sKnowScore.number);
                                asAve[yearIdx, gY].tTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].sKnowScore.sum, asAve[nCnt, gY].sKnowScore.number);

                                //集計
                                asAve[semIdx, gY].sKnowScore.number += 1;
                                asAve[semIdx, gY].sTotaScore.number += 1;
                                asAve[semIdx, gY].tKnowScore.number += 1;
                                asAve[semIdx, gY].tTotaScore.number += 1;
                                asAve[yearIdx, gY].sKnowScore.number += 1;
                                asAve[yearIdx, gY].sTotaScore.number += 1;
                                asAve[yearIdx, gY].tKnowScore.number += 1;
                                asAve[yearIdx, gY].tTotaScore.number += 1;
                            }
                            // Viewpoint 2 front-half average goes into the front and
                            // whole-activity sums of the semester and year rows.
                            if (0 < asAve[nCnt, gY].sThinScore.number)
                            {
                                asAve[semIdx, gY].sThinScore.sum += CalcDisplayScore(asAve[nCnt, gY].sThinScore.sum, asAve[nCnt, gY].sThinScore.number);
                                asAve[semIdx, gY].sTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].sThinScore.sum, asAve[nCnt, gY].sThinScore.number);
                                asAve[semIdx, gY].tThinScore.sum += CalcDisplayScore(asAve[nCnt, gY].sThinScore.sum, asAve[nCnt, gY].sThinScore.number);
                                asAve[semIdx, gY].tTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].sThinScore.sum, asAve[nCnt, gY].sThinScore.number);

                                asAve[yearIdx, gY].sThinScore.sum += CalcDisplayScore(asAve[nCnt, gY].sThinScore.sum, asAve[nCnt, gY].sThinScore.number);
                                asAve[yearIdx, gY].sTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].sThinScore.sum, asAve[nCnt, gY].sThinScore.number);
                                asAve[yearIdx, gY].tThinScore.sum += CalcDisplayScore(asAve[nCnt, gY].sThinScore.sum, asAve[nCnt, gY].sThinScore.number);
                                asAve[yearIdx, gY].tTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].sThinScore.sum, asAve[nCnt, gY].sThinScore.number);

                                //集計
                                asAve[semIdx, gY].sThinScore.number += 1;
                                asAve[semIdx, gY].sTotaScore.number += 1;
                                asAve[semIdx, gY].tThinScore.number += 1;
                                asAve[semIdx, gY].tTotaScore.number += 1;
                                asAve[yearIdx, gY].sThinScore.number += 1;
                                asAve[yearIdx, gY].sTotaScore.number += 1;
                                asAve[yearIdx, gY].tThinScore.number += 1;
                                asAve[yearIdx, gY].tTotaScore.number += 1;
                            }
                            // Viewpoint 1 back-half average goes into the back and whole-activity
                            // sums of the semester and year rows.
                            if (0 < asAve[nCnt, gY].bKnowScore.number)
                            {
                                asAve[semIdx, gY].bKnowScore.sum += CalcDisplayScore(asAve[nCnt, gY].bKnowScore.sum, asAve[nCnt, gY].bKnowScore.number);
                                asAve[semIdx, gY].bTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].bKnowScore.sum, asAve[nCnt, gY].bKnowScore.number);
                                asAve[semIdx, gY].tKnowScore.sum += CalcDisplayScore(asAve[nCnt, gY].bKnowScore.sum, asAve[nCnt, gY].bKnowScore.number);
                                asAve[semIdx, gY].tTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].bKnowScore.sum, asAve[nCnt, gY].bKnowScore.number);

                                asAve[yearIdx, gY].bKnowScore.sum += CalcDisplayScore(asAve[nCnt, gY].bKnowScore.sum, asAve[nCnt, gY].bKnowScore.number);
                                asAve[yearIdx, gY].bTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].bKnowScore.sum, asAve[nCnt, gY].bKnowScore.number);
                                asAve[yearIdx, gY].tKnowScore.sum += CalcDisplayScore(asAve[nCnt, gY].bKnowScore.sum, asAve[nCnt, gY].bKnowScore.number);
                                asAve[yearIdx, gY].tTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].bKnowScore.sum, asAve[nCnt, gY].bKnowScore.number);

                                //集計
                                asAve[semIdx, gY].bKnowScore.number += 1;
                                asAve[semIdx, gY].bTotaScore.number += 1;
                                asAve[semIdx, gY].tKnowScore.number += 1;
                                asAve[semIdx, gY].tTotaScore.number += 1;
                                asAve[yearIdx, gY].bKnowScore.number += 1;
                                asAve[yearIdx, gY].bTotaScore.number += 1;
                                asAve[yearIdx, gY].tKnowScore.number += 1;
                                asAve[yearIdx, gY].tTotaScore.number += 1;
                            }

                            // Viewpoint 2 back-half average, by the same rule.
                            if (0 < asAve[nCnt, gY].bThinScore.number)
                            {
                                asAve[semIdx, gY].bThinScore.sum += CalcDisplayScore(asAve[nCnt, gY].bThinScore.sum, asAve[nCnt, gY].bThinScore.number);
                                asAve[semIdx, gY].bTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].bThinScore.sum, asAve[nCnt, gY].bThinScore.number);
                                asAve[semIdx, gY].tThinScore.sum += CalcDisplayScore(asAve[nCnt, gY].bThinScore.sum, asAve[nCnt, gY].bThinScore.number);
                                asAve[semIdx, gY].tTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].bThinScore.sum, asAve[nCnt, gY].bThinScore.number);

                                asAve[yearIdx, gY].bThinScore.sum += CalcDisplayScore(asAve[nCnt, gY].bThinScore.sum, asAve[nCnt, gY].bThinScore.number);
                                asAve[yearIdx, gY].bTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].bThinScore.sum, asAve[nCnt, gY].bThinScore.number);
                                asAve[yearIdx, gY].tThinScore.sum += CalcDisplayScore(asAve[nCnt, gY].bThinScore.sum, asAve[nCnt, gY].bThinScore.number);
                                asAve[yearIdx, gY].tTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].bThinScore.sum, asAve[nCnt, gY].bThinScore.number);

                                //集計
                                asAve[semIdx, gY].bThinScore.number += 1;
                                asAve[semIdx, gY].bTotaScore.number += 1;
                                asAve[semIdx, gY].tThinScore.number += 1;
                                asAve[semIdx, gY].tTotaScore.number += 1;
                                asAve[yearIdx, gY].bThinScore.number += 1;
                                asAve[yearIdx, gY].bTotaScore.number += 1;
                                asAve[yearIdx, gY].tThinScore.number += 1;
                                asAve[yearIdx, gY].tTotaScore.number += 1;
                            }

                            //以下　評価（07/12　追加）
                            if (0 < CalcDisplayScore(asAve[nCnt, gY].tKnowScore.sum, asAve[nCnt, gY].tKnowScore.number))
                            {
                                // When the activity's whole-activity average for viewpoint 1 is
                                // positive, it is judged again through MakeJudgmentDataD with 1 as
                                // the first argument, and the numeric value is added to the
                                // semester and year judgement sums. The counts become the weights
                                // of the term and year judgements.
                                asAve[semIdx, gY].KnowJudge.sum += CalcJudgeScore(MakeJudgmentDataD(1, CalcDisplayScore(asAve[nCnt, gY].tKnowScore.sum, asAve[nCnt, gY].tKnowScore.number), headerInfo));
                                asAve[yearIdx, gY].KnowJudge.sum += CalcJudgeScore(MakeJudgmentDataD(1, CalcDisplayScore(asAve[nCnt, gY].tKnowScore.sum, asAve[nCnt, gY].tKnowScore.number), headerInfo));

                                asAve[semIdx, gY].KnowJudge.number++;
                                asAve[yearIdx, gY].KnowJudge.number++;
                            }

                            if (0 < CalcDisplayScore(asAve[nCnt, gY].tThinScore.sum, asAve[nCnt, gY].tThinScore.number))
                            {
                                // The same for viewpoint 2, with 2 as the first argument.
                                asAve[semIdx, gY].ThinJudge.sum += CalcJudgeScore(MakeJudgmentDataD(2, CalcDisplayScore(asAve[nCnt, gY].tThinScore.sum, asAve[nCnt, gY].tThinScore.number), headerInfo));
                                asAve[yearIdx, gY].ThinJudge.sum += CalcJudgeScore(MakeJudgmentDataD(2, CalcDisplayScore(asAve[nCnt, gY].tThinScore.sum, asAve[nCnt, gY].tThinScore.number), headerInfo));

                                asAve[semIdx, gY].ThinJudge.number++;
                                asAve[yearIdx, gY].ThinJudge.number++;
                            }
                        }

                        nCnt += 1;
                    }

                    // 学期単位のクラス平均
                    int termStart = 0;
                    int termEnd = 3;
                    // The class row uses the same term range as the student rows, so the class
                    // term cells line up under the student term cells.
                    SetTerminateColHeaderRange(out termStart, out termEnd);

                    for (int term = termStart; term < termEnd; term++)
                    {
                        // termIdx selects this class's semester row of asAve for the term.
                        int termIdx = term + sAllTermNumber;
                        double[] displayScore = new double[3];
                        double[] displayFront = new double[3];
                        double[] displayRear = new double[3];
                        double[] displayRear_2 = new double[2];
                        int[] wForJudge = new int[2];

                        // Passing 1 as the count hands the stored sum of activity averages to
                        // CalcDisplayScore as it stands, matching the student term cells, which
                        // also hold sums over activities.
                        displayScore[0] = CalcDisplayScore(asAve[termIdx, gY].sKnowScore.sum, 1);
                        displayScore[1] = CalcDisplayScore(asAve[termIdx, gY].sThinScore.sum, 1);
                        displayScore[2] = CalcDisplayScore(asAve[termIdx, gY].sTotaScore.sum, 1);
                        displayFront[0] = CalcDisplayScore(asAve[termIdx, gY].bKnowScore.sum, 1);
                        displayFront[1] = CalcDisplayScore(asAve[termIdx, gY].bThinScore.sum, 1);
                        displayFront[2] = CalcDisplayScore(asAve[termIdx, gY].bTotaScore.sum, 1);
                        displayRear[0] = CalcDisplayScore(asAve[termIdx, gY].tKnowScore.sum, 1);
                        displayRear[1] = CalcDisplayScore(asAve[termIdx, gY].tThinScore.sum, 1);
                        displayRear[2] = CalcDisplayScore(asAve[termIdx, gY].tTotaScore.sum, 1);
                        displayRear_2[0] = displayRear[0];
                        displayRear_2[1] = displayRear[1];
                        // The judgement weights are the numbers of activities in this term whose
                        // whole-activity class average for that viewpoint was positive.
                        wForJudge[0] = asAve[termIdx, gY].KnowJudge.number;
                        wForJudge[1] = asAve[termIdx, gY].ThinJudge.number;
                        string[] termJudge = MakeTerminateJudgmentDataD2(term + 1, displayRear_2, wForJudge);

                        // The column is activity count + term - termStart + 1, the same position
                        // gCount + term - termStart gives on the student rows.
                        AddViewPointDataToRowD(ClassRow, _lstViewPointHeaderAndFullScoreInfoG.Count + term - termStart + 1, paramSpread, displayScore, displayFront, displayRear, termJudge);

                        if (ClassRow != null)
                        {
                            // Class term cells are exported with one decimal place.
                            ExcelDataMatrix _excelDataMatrix = new ExcelDataMatrix();

                            if (displayScore[0] < 0) { _excelDataMatrix.score1F = string.Empty; }
                            else { _excelDataMatrix.score1F = displayScore[0].ToString("F1"); }

                            if (displayFront[0] < 0) { _excelDataMatrix.score1B = string.Empty; }
                            else { _excelDataMatrix.score1B = displayFront[0].ToString("F1"); }

                            if (displayRear[0] < 0) { _excelDataMatrix.score1T = string.Empty; }
                            else { _excelDataMatrix.score1T = displayRear[0].ToString("F1"); }

                            _excelDataMatrix.score1J = termJudge[0].ToString();

                            if (displayScore[1] < 0) { _excelDataMatrix.score2F = string.Empty; }
                            else { _excelDataMatrix.score2F = displayScore[1].ToString("F1"); }

                            if (displayFront[1] < 0) { _excelDataMatrix.score2B = string.Empty; }
                            else { _excelDataMatrix.score2B = displayFront[1].ToString("F1"); }

                            if (displayRear[1] < 0) { _excelDataMatrix.score2T = string.Empty; }
                            else { _excelDataMatrix.score2T = displayRear[1].ToString("F1"); }

                            _excelDataMatrix.score2J = termJudge[1].ToString();

                            if (displayScore[2] < 0) { _excelDataMatrix.scoreTF = string.Empty; }
                            else { _excelDataMatrix.scoreTF = displayScore[2].ToString("F1"); }

                            if (displayFront[2] < 0) { _excelDataMatrix.scoreTB = string.Empty; }
                            else { _excelDataMatrix.scoreTB = displayFront[2].ToString("F1"); }

                            if (displayRear[2] < 0) { _excelDataMatrix.scoreTT = string.Empty; }
                            else { _excelDataMatrix.scoreTT = displayRear[2].ToString("F1"); }

                            _excelDataMatrix.scoreTJ = string.Empty;

                            ed.matrix.Add(_excelDataMatrix);
                        }
                    }

                    // 年間のクラス平均
                    {
                        double[] displayRear_2 = new double[2];
                        int[] wForJudge = new int[2];
                        double[] displayScore = new double[3];
                        double[] displayFront = new double[3];
                        double[] displayRear = new double[3];
                        // yearIdx is this class's year row in asAve.
                        int yearIdx = sAllTermNumber + 3;
                        string[] yearJudge = new string[2];

                        // In the full pass the class's year figures are computed and appended to
                        // lSum and gSum right after this class's student entries, which is the
                        // slot other modes look up as the class average.
                        if (eSemester == ACTION_JUDGE.MODE_NO_SEMESTER && sClass == CST_ALL_CLASS_STR)
                        {
                            displayScore[0] = CalcDisplayScore(asAve[yearIdx, gY].sKnowScore.sum, 1);
                            displayScore[1] = CalcDisplayScore(asAve[yearIdx, gY].sThinScore.sum, 1);
                            displayScore[2] = CalcDisplayScore(asAve[yearIdx, gY].sTotaScore.sum, 1);
                            displayFront[0] = CalcDisplayScore(asAve[yearIdx, gY].bKnowScore.sum, 1);
                            displayFront[1] = CalcDisplayScore(asAve[yearIdx, gY].bThinScore.sum, 1);
                            displayFront[2] = CalcDisplayScore(asAve[yearIdx, gY].bTotaScore.sum, 1);
                            displayRear[0] = CalcDisplayScore(asAve[yearIdx, gY].tKnowScore.sum, 1);
                            displayRear[1] = CalcDisplayScore(asAve[yearIdx, gY].tThinScore.sum, 1);
                            displayRear[2] = CalcDisplayScore(asAve[yearIdx, gY].tTotaScore.sum, 1);
                            displayRear_2[0] = displayRear[0];
                            displayRear_2[1] = displayRear[1];
                            wForJudge[0] = asAve[yearIdx, gY].KnowJudge.number;
                            wForJudge[1] = asAve[yearIdx, gY].ThinJudge.number;
                            yearJudge = MakeTerminateJudgmentDataD2(0, displayRear_2, wForJudge);

                            lSum.Add(new SumScore()
                            {
                                sKnowScore = displayScore[0],
                                sThinScore = displayScore[1],
                                sTotaScore = displayScore[2],
                                bKnowScore = displayFront[0],
                                bThinScore = displayFront[1],
                                bTotaScore = displayFront[2],
                                tKnowScore = displayRear[0],
                                tThinScore = displayRear[1],
                                tTotaScore = displayRear[2],
                                KnowJudge = yearJudge[0],
                                ThinJudge = yearJudge[1]
                            }
                            );
                            gSum.Add(new SumScore()
                            {
                                sKnowScore = displayScore[0],
                                sThinScore = displayScore[1],
                                sTotaScore = displayScore[2],
                                bKnowScore = displayFront[0],
                                bThinScore = displayFront[1],
                                bTotaScore = displayFront[2],
                                tKnowScore = displayRear[0],
                                tThinScore = displayRear[1],
                                tTotaScore = displayRear[2],
                                KnowJudge = yearJudge[0],
                                ThinJudge = yearJudge[1]
                            }
                            );
                        }
                        else
                        {
                            //先に集計済みの値を使う
                            int dispClassCnt = 0;
                            // This finds the class's average entry in gSum. For each earlier class
                            // number it adds that class's named students plus one for its average
                            // entry; for the own class it adds only the named students, which
                            // lands on the entry right after them. Example: class 1 with 30 and
                            // class 2 with 28 named students give 30 + 1 + 28 = 59 for class 2.
                            for (int i = 0; i < AllClassNames.Length; i++)
                            {
                                dispClassCnt += StudentsFromDB.Where(s => s.Class == i + 1).Where(s => !(s.Name == ClassRosterBase.MSG_INPUT_INIT_NAME || s.Name == ClassRosterBase.MSG_INPUT_PLACEHOLDER)).Count() + ((i + 1 != gNum && StudentsFromDB.Any(s => s.Class == i + 1)) ? 1 : 0);
                                if (i + 1 == gNum)
                                {
                                    i = AllClassNames.Length;
                                }
                            }

                            // The saved doubles are shown unchanged, without truncation, since
                            // this row goes through AddViewPointDataToRowD.
                            displayScore[0] = gSum[dispClassCnt].sKnowScore;
                            displayScore[1] = gSum[dispClassCnt].sThinScore;
                            displayScore[2] = gSum[dispClassCnt].sTotaScore;
                            displayFront[0] = gSum[dispClassCnt].bKnowScore;
                            displayFront[1] = gSum[dispClassCnt].bThinScore;
                            displayFront[2] = gSum[dispClassCnt].bTotaScore;
                            displayRear[0] = gSum[dispClassCnt].tKnowScore;
                            displayRear[1] = gSum[dispClassCnt].tThinScore;
                            displayRear[2] = gSum[dispClassCnt].tTotaScore;
                            yearJudge = MakeTerminateJudgmentDataD2(0, new double[] { displayRear[0], displayRear[1] }, new int[] { 1, 1 });
                        }

                        // The year column is activity count - termStart + termEnd + 1, one past
                        // the last term column; it matches the student year column.
                        AddViewPointDataToRowD(ClassRow, _lstViewPointHeaderAndFullScoreInfoG.Count - termStart + termEnd + 1, paramSpread, displayScore, displayFront, displayRear, yearJudge);

                        if (ClassRow != null)
                        {
                            // The class year cell is exported like the other class cells, with one
                            // decimal place.
                            ExcelDataMatrix _excelDataMatrix = new ExcelDataMatrix();

                            if (displayScore[0] < 0) { _excelDataMatrix.score1F = string.Empty; }
                            else { _excelDataMatrix.score1F = displayScore[0].ToString("F1"); }

                            if (displayFront[0] < 0) { _excelDataMatrix.score1B = string.Empty; }
                            else { _excelDataMatrix.score1B = displayFront[0].ToString("F1"); }

                            if (displayRear[0] < 0) { _excelDataMatrix.score1T = string.Empty; }
                            else { _excelDataMatrix.score1T = displayRear[0].ToString("F1"); }

                            _excelDataMatrix.score1J = yearJudge[0].ToString();

                            if (displayScore[1] < 0) { _excelDataMatrix.score2F = string.Empty; }
                            else { _excelDataMatrix.score2F = displayScore[1].ToString("F1"); }

                            if (displayFront[1] < 0) { _excelDataMatrix.score2B = string.Empty; }
                            else { _excelDataMatrix.score2B = displayFront[1].ToString("F1"); }

                            if (displayRear[1] < 0) { _excelDataMatrix.score2T = string.Empty; }
                            else { _excelDataMatrix.score2T = displayRear[1].ToString("F1"); }

                            _excelDataMatrix.score2J = yearJudge[1].ToString();

                            if (displayScore[2] < 0) { _excelDataMatrix.scoreTF = string.Empty; }
                            else { _excelDataMatrix.scoreTF = displayScore[2].ToString("F1"); }

                            if (displayFront[2] < 0) { _excelDataMatrix.scoreTB = string.Empty; }
                            else { _excelDataMatrix.scoreTB = displayFront[2].ToString("F1"); }

                            if (displayRear[2] < 0) { _excelDataMatrix.scoreTT = string.Empty; }
                            else { _excelDataMatrix.scoreTT = displayRear[2].ToString("F1"); }

                            _excelDataMatrix.scoreTJ = string.Empty;

                            ed.matrix.Add(_excelDataMatrix);
                        }
                    }
                }

                // dgHeight grows by 60 for each processed class, whether or not a class row was
                // added, and gY then moves on to the next asAve column.
                if (ClassRow != null)
                {
                    _viewPointDataTable.Rows.Add(ClassRow);
                }
                dgHeight += 60;
                gY += 1;
            }

            // In the full pass the grade row is computed from the last asAve column and saved.
            // Other modes rebuild it from the gAve, gJudge and gSum left behind here.
            if (eSemester == ACTION_JUDGE.MODE_NO_SEMESTER && sClass == CST_ALL_CLASS_STR)
            {
                // 学年平均行の作成
                DataRow ClassRow_Grade = CreateGradeAverageRow(paramSpread, string.Empty);
                // Everything from here to the saved averages, including filling the grade's
                // semester and year rows of asAve, runs only when CreateGradeAverageRow returns a
                // row. Without one, gAve's semester and year entries are worked out from cells
                // that received nothing.
                if (ClassRow_Grade != null)
                {
                    //学年平均行
                    ExcelDataRow _excelDataRow = new ExcelDataRow();
                    _excelDataRow.cls = string.Empty;	// クラス
                    _excelDataRow.sex = string.Empty;	// 性別
                    _excelDataRow.number = string.Empty;	// 出席番号
                    _excelDataRow.name = "学年平均";			// 氏名
                    _excelDataRow.kind1 = "知技";
                    _excelDataRow.kind2 = "思判表";
                    _excelDataRow.total = "合計";

                    ed.row.Add(_excelDataRow);

                    int nCnt = 0;

                    foreach (SubT2.ViewPointHeaderAndFullScoreInfoG headerInfo in _lstViewPointHeaderAndFullScoreInfoG)
                    {
                        // gX, semIdx and yearIdx are worked out per activity. gY is set to the
                        // grade column, replacing the class counter, which the class loop no
                        // longer needs.
                        gX = headerInfo.Semester - 1;

                        gY = AllClassNames.Count(); //学年平均の列
                        int semIdx = gX + sAllTermNumber; //学期平均の行
                        int yearIdx = (sAllTermNumber + 3); //年間平均の行

                        double[] displayScore = new double[3];
                        double[] displayFront = new double[3];
                        double[] displayRear = new double[3];

                        //nCntの値は学習活動の番号
                        displayScore[0] = CalcDisplayScore(asAve[nCnt, gY].sKnowScore.sum, asAve[nCnt, gY].sKnowScore.number);
                        displayScore[1] = CalcDisplayScore(asAve[nCnt, gY].sThinScore.sum, asAve[nCnt, gY].sThinScore.number);
                        displayScore[2] = CalcDisplayScore(asAve[nCnt, gY].sTotaScore.sum, asAve[nCnt, gY].sTotaScore.number);
                        displayFront[0] = CalcDisplayScore(asAve[nCnt, gY].bKnowScore.sum, asAve[nCnt, gY].bKnowScore.number);
                        displayFront[1] = CalcDisplayScore(asAve[nCnt, gY].bThinScore.sum, asAve[nCnt, gY].bThinScore.number);
                        displayFront[2] = CalcDisplayScore(asAve[nCnt, gY].bTotaScore.sum, asAve[nCnt, gY].bTotaScore.number);
                        displayRear[0] = CalcDisplayScore(asAve[nCnt, gY].tKnowScore.sum, asAve[nCnt, gY].tKnowScore.number);
                        displayRear[1] = CalcDisplayScore(asAve[nCnt, gY].tThinScore.sum, asAve[nCnt, gY].tThinScore.number);
                        displayRear[2] = CalcDisplayScore(asAve[nCnt, gY].tTotaScore.sum, asAve[nCnt, gY].tTotaScore.number);

                        string[] judgeScore = MakeJudgmentDataD(displayRear[0], displayRear[1], headerInfo); //平均データと評価基準から

                        // 学習活動の学年平均点数表示
                        AddViewPointDataToRowD(ClassRow_Grade, nCnt + 1, paramSpread, displayScore, displayFront, displayRear, judgeScore);
                        //Excelデータ用評値格納
                        if (ClassRow_Grade != null)
                        {
                            // Grade activity cells are exported with one decimal place and empty
                            // text for negatives.
                            ExcelDataMatrix _excelDataMatrix = new ExcelDataMatrix();

                            if (displayScore[0] < 0) { _excelDataMatrix.score1F = string.Empty; }
                            else { _excelDataMatrix.score1F = displayScore[0].ToString("F1"); }

                            if (displayFront[0] < 0) { _excelDataMatrix.score1B = string.Empty; }
                            else { _excelDataMatrix.score1B = displayFront[0].ToString("F1"); }

                            if (displayRear[0] < 0) { _excelDataMatrix.score1T = string.Empty; }
                            else { _excelDataMatrix.score1T = displayRear[0].ToString("F1"); }

                            _excelDataMatrix.score1J = judgeScore[0].ToString();

                            if (displayScore[1] < 0) { _excelDataMatrix.score2F = string.Empty; }
                            else { _excelDataMatrix.score2F = displayScore[1].ToString("F1"); }

                            if (displayFront[1] < 0) { _excelDataMatrix.score2B = string.Empty; }
                            else { _excelDataMatrix.score2B = displayFront[1].ToString("F1"); }

                            if (displayRear[1] < 0) { _excelDataMatrix.score2T = string.Empty; }
                            else { _excelDataMatrix.score2T = displayRear[1].ToString("F1"); }

                            _excelDataMatrix.score2J = judgeScore[1].ToString();

                            if (displayScore[2] < 0) { _excelDataMatrix.scoreTF = string.Empty; }
                            else { _excelDataMatrix.scoreTF = displayScore[2].ToString("F1"); }

                            if (displayFront[2] < 0) { _excelDataMatrix.scoreTB = string.Empty; }
                            else { _excelDataMatrix.scoreTB = displayFront[2].ToString("F1"); }

                            if (displayRear[2] < 0) { _excelDataMatrix.scoreTT = string.Empty; }
                            else { _excelDataMatrix.scoreTT = displayRear[2].ToString("F1"); }

                            _excelDataMatrix.scoreTJ = string.Empty;

                            ed.matrix.Add(_excelDataMatrix);
                        }

                        // As for classes, the grade judgement value is stored for each activity
                        // with a count of 1; these entries become gJudge's activity rows below.
                        if ((0 < CalcJudgeScore(judgeScore[0])))
                        {
                            asAve[nCnt, gY].KnowJudge.sum = CalcJudgeScore(judgeScore[0]);
                            asAve[nCnt, gY].KnowJudge.number = 1;
                        }
                        if (0 < CalcJudgeScore(judgeScore[1]))
                        {
                            asAve[nCnt, gY].ThinJudge.sum = CalcJudgeScore(judgeScore[1]);
                            asAve[nCnt, gY].ThinJudge.number = 1;
                        }

                        //学習活動ごとの学年平均を、学期平均・年間平均の集計領域に足しこんでいく
                        if (gX >= 0)
                        {
                            // The grade's semester and year rows collect each activity's grade
                            // average, the same way the class rows do, with a count of one per
                            // contributing activity.
                            if (0 < asAve[nCnt, gY].sKnowScore.number)
                            {
                                asAve[semIdx, gY].sKnowScore.sum += CalcDisplayScore(asAve[nCnt, gY].sKnowScore.sum, asAve[nCnt, gY].sKnowScore.number);
                                asAve[semIdx, gY].sTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].sKnowScore.sum, asAve[nCnt, gY].sKnowScore.number);
                                asAve[semIdx, gY].tKnowScore.sum += CalcDisplayScore(asAve[nCnt, gY].sKnowScore.sum, asAve[nCnt, gY].sKnowScore.number);
                                asAve[semIdx, gY].tTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].sKnowScore.sum, asAve[nCnt, gY].sKnowScore.number);

                                asAve[yearIdx, gY].sKnowScore.sum += CalcDisplayScore(asAve[nCnt, gY].sKnowScore.sum, asAve[nCnt, gY].sKnowScore.number);
                                asAve[yearIdx, gY].sTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].sKnowScore.sum, asAve[nCnt, gY].sKnowScore.number);
                                asAve[yearIdx, gY].tKnowScore.sum += CalcDisplayScore(asAve[nCnt, gY].sKnowScore.sum, asAve[nCnt, gY].sKnowScore.number);
                                asAve[yearIdx, gY].tTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].sKnowScore.sum, asAve[nCnt, gY].sKnowScore.number);

                                asAve[semIdx, gY].sKnowScore.number += 1;
                                asAve[semIdx, gY].sTotaScore.number += 1;
                                asAve[semIdx, gY].tKnowScore.number += 1;
                                asAve[semIdx, gY].tTotaScore.number += 1;

                                asAve[yearIdx, gY].sKnowScore.number += 1;
                                asAve[yearIdx, gY].sTotaScore.number += 1;
                                asAve[yearIdx, gY].tKnowScore.number += 1;
                                asAve[yearIdx, gY].tTotaScore.number += 1;
                            }

                            // Viewpoint 2 front-half grade average goes into the semester and year
                            // front and whole-activity sums.
                            if (0 < asAve[nCnt, gY].sThinScore.number)
                            {
                                asAve[semIdx, gY].sThinScore.sum += CalcDisplayScore(asAve[nCnt, gY].sThinScore.sum, asAve[nCnt, gY].sThinScore.number);
                                asAve[semIdx, gY].sTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].sThinScore.sum, asAve[nCnt, gY].sThinScore.number);
                                asAve[semIdx, gY].tThinScore.sum += CalcDisplayScore(asAve[nCnt, gY].sThinScore.sum, asAve[nCnt, gY].sThinScore.number);
                                asAve[semIdx, gY].tTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].sThinScore.sum, asAve[nCnt, gY].sThinScore.number);

                                asAve[yearIdx, gY].sThinScore.sum += CalcDisplayScore(asAve[nCnt, gY].sThinScore.sum, asAve[nCnt, gY].sThinScore.number);
                                asAve[yearIdx, gY].sTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].sThinScore.sum, asAve[nCnt, gY].sThinScore.number);
                                asAve[yearIdx, gY].tThinScore.sum += CalcDisplayScore(asAve[nCnt, gY].sThinScore.sum, asAve[nCnt, gY].sThinScore.number);
                                asAve[yearIdx, gY].tTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].sThinScore.sum, asAve[nCnt, gY].sThinScore.number);

                                asAve[semIdx, gY].sThinScore.number += 1;
                                asAve[semIdx, gY].sTotaScore.number += 1;
                                asAve[semIdx, gY].tThinScore.number += 1;
                                asAve[semIdx, gY].tTotaScore.number += 1;

                                asAve[yearIdx, gY].sThinScore.number += 1;
                                asAve[yearIdx, gY].sTotaScore.number += 1;
                                asAve[yearIdx, gY].tThinScore.number += 1;
                                asAve[yearIdx, gY].tTotaScore.number += 1;
                            }

                            // Viewpoint 1 back-half grade average, added the same way.
                            if (0 < asAve[nCnt, gY].bKnowScore.number)
                            {
                                asAve[semIdx, gY].bKnowScore.sum += CalcDisplayScore(asAve[nCnt, gY].bKnowScore.sum, asAve[nCnt, gY].bKnowScore.number);
                                asAve[semIdx, gY].bTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].bKnowScore.sum, asAve[nCnt, gY].bKnowScore.number);
                                asAve[semIdx, gY].tKnowScore.sum += CalcDisplayScore(asAve[nCnt, gY].bKnowScore.sum, asAve[nCnt, gY].bKnowScore.number);
                                asAve[semIdx, gY].tTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].bKnowScore.sum, asAve[nCnt, gY].bKnowScore.number);

                                asAve[yearIdx, gY].bKnowScore.sum += CalcDisplayScore(asAve[nCnt, gY].bKnowScore.sum, asAve[nCnt, gY].bKnowScore.number);
                                asAve[yearIdx, gY].bTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].bKnowScore.sum, asAve[nCnt, gY].bKnowScore.number);
                                asAve[yearIdx, gY].tKnowScore.sum += CalcDisplayScore(asAve[nCnt, gY].bKnowScore.sum, asAve[nCnt, gY].bKnowScore.number);
                                asAve[yearIdx, gY].tTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].bKnowScore.sum, asAve[nCnt, gY].bKnowScore.number);

                                asAve[semIdx, gY].bKnowScore.number += 1;
                                asAve[semIdx, gY].bTotaScore.number += 1;
                                asAve[semIdx, gY].tKnowScore.number += 1;
                                asAve[semIdx, gY].tTotaScore.number += 1;

                                asAve[yearIdx, gY].bKnowScore.number += 1;
                                asAve[yearIdx, gY].bTotaScore.number += 1;
                                asAve[yearIdx, gY].tKnowScore.number += 1;
                                asAve[yearIdx, gY].tTotaScore.number += 1;
                            }

                            // Viewpoint 2 back-half grade average, added the same way.
                            if (0 < asAve[nCnt, gY].bThinScore.number)
                            {
                                asAve[semIdx, gY].bThinScore.sum += CalcDisplayScore(asAve[nCnt, gY].bThinScore.sum, asAve[nCnt, gY].bThinScore.number);
                                asAve[semIdx, gY].bTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].bThinScore.sum, asAve[nCnt, gY].bThinScore.number);
                                asAve[semIdx, gY].tThinScore.sum += CalcDisplayScore(asAve[nCnt, gY].bThinScore.sum, asAve[nCnt, gY].bThinScore.number);
                                asAve[semIdx, gY].tTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].bThinScore.sum, asAve[nCnt, gY].bThinScore.number);

                                asAve[yearIdx, gY].bThinScore.sum += CalcDisplayScore(asAve[nCnt, gY].bThinScore.sum, asAve[nCnt, gY].bThinScore.number);
                                asAve[yearIdx, gY].bTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].bThinScore.sum, asAve[nCnt, gY].bThinScore.number);
                                asAve[yearIdx, gY].tThinScore.sum += CalcDisplayScore(asAve[nCnt, gY].bThinScore.sum, asAve[nCnt, gY].bThinScore.number);
                                asAve[yearIdx, gY].tTotaScore.sum += CalcDisplayScore(asAve[nCnt, gY].bThinScore.sum, asAve[nCnt, gY].bThinScore.number);

                                asAve[semIdx, gY].bThinScore.number += 1; //ここ以下は集計のため、1足している
                                asAve[semIdx, gY].bTotaScore.number += 1;
                                asAve[semIdx, gY].tThinScore.number += 1;
                                asAve[semIdx, gY].tTotaScore.number += 1;

                                asAve[yearIdx, gY].bThinScore.number += 1;
                                asAve[yearIdx, gY].bTotaScore.number += 1;
                                asAve[yearIdx, gY].tThinScore.number += 1;
                                asAve[yearIdx, gY].tTotaScore.number += 1;
                            }

                            //以下　評価（07/12　追加）
                            if (0 < CalcDisplayScore(asAve[nCnt, gY].tKnowScore.sum, asAve[nCnt, gY].tKnowScore.number))
                            {
                                // A positive whole-activity grade average for viewpoint 1 is
                                // judged again and added to the semester and year judgement sums,
                                // and its count becomes a weight.
                                asAve[semIdx, gY].KnowJudge.sum += CalcJudgeScore(MakeJudgmentDataD(1, CalcDisplayScore(asAve[nCnt, gY].tKnowScore.sum, asAve[nCnt, gY].tKnowScore.number), headerInfo));
                                asAve[yearIdx, gY].KnowJudge.sum += CalcJudgeScore(MakeJudgmentDataD(1, CalcDisplayScore(asAve[nCnt, gY].tKnowScore.sum, asAve[nCnt, gY].tKnowScore.number), headerInfo));

                                asAve[semIdx, gY].KnowJudge.number++;
                                asAve[yearIdx, gY].KnowJudge.number++;
                            }

                            if (0 < CalcDisplayScore(asAve[nCnt, gY].tThinScore.sum, asAve[nCnt, gY].tThinScore.number))
                            {
                                // The same for viewpoint 2.
                                asAve[semIdx, gY].ThinJudge.sum += CalcJudgeScore(MakeJudgmentDataD(2, CalcDisplayScore(asAve[nCnt, gY].tThinScore.sum, asAve[nCnt, gY].tThinScore.number), headerInfo));
                                asAve[yearIdx, gY].ThinJudge.sum += CalcJudgeScore(MakeJudgmentDataD(2, CalcDisplayScore(asAve[nCnt, gY].tThinScore.sum, asAve[nCnt, gY].tThinScore.number), headerInfo));

                                asAve[semIdx, gY].ThinJudge.number++;
                                asAve[yearIdx, gY].ThinJudge.number++;
                            }
                        }
                        nCnt += 1;
                    }

                    // 学期単位の学年平均
                    int termStart = 0;
                    int termEnd = 3;
                    SetTerminateColHeaderRange(out termStart, out termEnd);

                    for (int term = termStart; term < termEnd; term++)
                    {
                        // gradeCol is the last asAve column, the one that holds the whole grade.
                        int gradeCol = AllClassNames.Count();
                        int termIdx = term + sAllTermNumber;
                        double[] displayScore = new double[3];
                        double[] displayFront = new double[3];
                        double[] displayRear = new double[3];
                        double[] displayRear_2 = new double[2];
                        int[] wForJudge = new int[2];

                        // A count of 1 again passes the summed activity averages through
                        // unchanged.
                        displayScore[0] = CalcDisplayScore(asAve[termIdx, gradeCol].sKnowScore.sum, 1);
                        displayScore[1] = CalcDisplayScore(asAve[termIdx, gradeCol].sThinScore.sum, 1);
                        displayScore[2] = CalcDisplayScore(asAve[termIdx, gradeCol].sTotaScore.sum, 1);
                        displayFront[0] = CalcDisplayScore(asAve[termIdx, gradeCol].bKnowScore.sum, 1);
                        displayFront[1] = CalcDisplayScore(asAve[termIdx, gradeCol].bThinScore.sum, 1);
                        displayFront[2] = CalcDisplayScore(asAve[termIdx, gradeCol].bTotaScore.sum, 1);
                        displayRear[0] = CalcDisplayScore(asAve[termIdx, gradeCol].tKnowScore.sum, 1);
                        displayRear[1] = CalcDisplayScore(asAve[termIdx, gradeCol].tThinScore.sum, 1);
                        displayRear[2] = CalcDisplayScore(asAve[termIdx, gradeCol].tTotaScore.sum, 1);
                        displayRear_2[0] = displayRear[0];
                        displayRear_2[1] = displayRear[1];
                        wForJudge[0] = asAve[termIdx, gradeCol].KnowJudge.number;
                        wForJudge[1] = asAve[termIdx, gradeCol].ThinJudge.number;
                        string[] termJudge = MakeTerminateJudgmentDataD2(term + 1, displayRear_2, wForJudge);

                        // The term column position matches the class and student rows.
                        AddViewPointDataToRowD(ClassRow_Grade, _lstViewPointHeaderAndFullScoreInfoG.Count + term - termStart + 1, paramSpread, displayScore, displayFront, displayRear, termJudge);

                        if (ClassRow_Grade != null)
                        {
                            // Grade term cells are exported with one decimal place.
                            ExcelDataMatrix _excelDataMatrix = new ExcelDataMatrix();

                            if (displayScore[0] < 0) { _excelDataMatrix.score1F = string.Empty; }
                            else { _excelDataMatrix.score1F = displayScore[0].ToString("F1"); }

                            if (displayFront[0] < 0) { _excelDataMatrix.score1B = string.Empty; }
                            else { _excelDataMatrix.score1B = displayFront[0].ToString("F1"); }

                            if (displayRear[0] < 0) { _excelDataMatrix.score1T = string.Empty; }
                            else { _excelDataMatrix.score1T = displayRear[0].ToString("F1"); }

                            _excelDataMatrix.score1J = termJudge[0].ToString();

                            if (displayScore[1] < 0) { _excelDataMatrix.score2F = string.Empty; }
                            else { _excelDataMatrix.score2F = displayScore[1].ToString("F1"); }

                            if (displayFront[1] < 0) { _excelDataMatrix.score2B = string.Empty; }
                            else { _excelDataMatrix.score2B = displayFront[1].ToString("F1"); }

                            if (displayRear[1] < 0) { _excelDataMatrix.score2T = string.Empty; }
                            else { _excelDataMatrix.score2T = displayRear[1].ToString("F1"); }

                            _excelDataMatrix.score2J = termJudge[1].ToString();

                            if (displayScore[2] < 0) { _excelDataMatrix.scoreTF = string.Empty; }
                            else { _excelDataMatrix.scoreTF = displayScore[2].ToString("F1"); }

                            if (displayFront[2] < 0) { _excelDataMatrix.scoreTB = string.Empty; }
                            else { _excelDataMatrix.scoreTB = displayFront[2].ToString("F1"); }

                            if (displayRear[2] < 0) { _excelDataMatrix.scoreTT = string.Empty; }
                            else { _excelDataMatrix.scoreTT = displayRear[2].ToString("F1"); }

                            _excelDataMatrix.scoreTJ = string.Empty;

                            ed.matrix.Add(_excelDataMatrix);
                        }
                    }

                    // 年間の学年平均
                    {
                        int gradeCol = AllClassNames.Count();
                        int yearIdx = sAllTermNumber + 3;
                        double[] displayScore = new double[3];
                        double[] displayFront = new double[3];
                        double[] displayRear = new double[3];
                        double[] displayRear_2 = new double[2];
                        int[] wForJudge = new int[2];

                        // The year row of the grade column holds sums of activity averages over
                        // all semesters.
                        displayScore[0] = CalcDisplayScore(asAve[yearIdx, gradeCol].sKnowScore.sum, 1);
                        displayScore[1] = CalcDisplayScore(asAve[yearIdx, gradeCol].sThinScore.sum, 1);
                        displayScore[2] = CalcDisplayScore(asAve[yearIdx, gradeCol].sTotaScore.sum, 1);
                        displayFront[0] = CalcDisplayScore(asAve[yearIdx, gradeCol].bKnowScore.sum, 1);
                        displayFront[1] = CalcDisplayScore(asAve[yearIdx, gradeCol].bThinScore.sum, 1);
                        displayFront[2] = CalcDisplayScore(asAve[yearIdx, gradeCol].bTotaScore.sum, 1);
                        displayRear[0] = CalcDisplayScore(asAve[yearIdx, gradeCol].tKnowScore.sum, 1);
                        displayRear[1] = CalcDisplayScore(asAve[yearIdx, gradeCol].tThinScore.sum, 1);
                        displayRear[2] = CalcDisplayScore(asAve[yearIdx, gradeCol].tTotaScore.sum, 1);
                        displayRear_2[0] = displayRear[0];
                        displayRear_2[1] = displayRear[1];
                        wForJudge[0] = asAve[yearIdx, gradeCol].KnowJudge.number;
                        wForJudge[1] = asAve[yearIdx, gradeCol].ThinJudge.number;

                        // The year judgement weights are the counts of activities whose
                        // whole-activity grade average was positive.
                        string[] yearJudge = MakeTerminateJudgmentDataD2(0, displayRear_2, wForJudge);
                        AddViewPointDataToRowD(ClassRow_Grade, _lstViewPointHeaderAndFullScoreInfoG.Count - termStart + termEnd + 1, paramSpread, displayScore, displayFront, displayRear, yearJudge);

                        if (ClassRow_Grade != null)
                        {
                            // The grade year cell is exported with one decimal place.
                            ExcelDataMatrix _excelDataMatrix = new ExcelDataMatrix();

                            if (displayScore[0] < 0) { _excelDataMatrix.score1F = string.Empty; }
                            else { _excelDataMatrix.score1F = displayScore[0].ToString("F1"); }

                            if (displayFront[0] < 0) { _excelDataMatrix.score1B = string.Empty; }
                            else { _excelDataMatrix.score1B = displayFront[0].ToString("F1"); }

                            if (displayRear[0] < 0) { _excelDataMatrix.score1T = string.Empty; }
                            else { _excelDataMatrix.score1T = displayRear[0].ToString("F1"); }

                            _excelDataMatrix.score1J = yearJudge[0].ToString();

                            if (displayScore[1] < 0) { _excelDataMatrix.score2F = string.Empty; }
                            else { _excelDataMatrix.score2F = displayScore[1].ToString("F1"); }

                            if (displayFront[1] < 0) { _excelDataMatrix.score2B = string.Empty; }
                            else { _excelDataMatrix.score2B = displayFront[1].ToString("F1"); }

                            if (displayRear[1] < 0) { _excelDataMatrix.score2T = string.Empty; }
                            else { _excelDataMatrix.score2T = displayRear[1].ToString("F1"); }

                            _excelDataMatrix.score2J = yearJudge[1].ToString();

                            if (displayScore[2] < 0) { _excelDataMatrix.scoreTF = string.Empty; }
                            else { _excelDataMatrix.scoreTF = displayScore[2].ToString("F1"); }

                            if (displayFront[2] < 0) { _excelDataMatrix.scoreTB = string.Empty; }
                            else { _excelDataMatrix.scoreTB = displayFront[2].ToString("F1"); }

                            if (displayRear[2] < 0) { _excelDataMatrix.scoreTT = string.Empty; }
                            else { _excelDataMatrix.scoreTT = displayRear[2].ToString("F1"); }

                            _excelDataMatrix.scoreTJ = string.Empty;

                            ed.matrix.Add(_excelDataMatrix);
                        }

                        // The grade year figures become the last entry of both lists. Other modes
                        // read gSum's last element as the grade entry, so nothing may be appended
                        // after it in the full pass.
                        lSum.Add(new SumScore()
                        {
                            sKnowScore = displayScore[0],
                            sThinScore = displayScore[1],
                            sTotaScore = displayScore[2],
                            bKnowScore = displayFront[0],
                            bThinScore = displayFront[1],
                            bTotaScore = displayFront[2],
                            tKnowScore = displayRear[0],
                            tThinScore = displayRear[1],
                            tTotaScore = displayRear[2],
                            KnowJudge = yearJudge[0],
                            ThinJudge = yearJudge[1]
                        }
                        );
                        gSum.Add(new SumScore()
                        {
                            sKnowScore = displayScore[0],
                            sThinScore = displayScore[1],
                            sTotaScore = displayScore[2],
                            bKnowScore = displayFront[0],
                            bThinScore = displayFront[1],
                            bTotaScore = displayFront[2],
                            tKnowScore = displayRear[0],
                            tThinScore = displayRear[1],
                            tTotaScore = displayRear[2],
                            KnowJudge = yearJudge[0],
                            ThinJudge = yearJudge[1]
                        }
                        );

                        // The grade row is added inside the null check, so in the full pass
                        // dgHeight grows only when the row exists.
                        _viewPointDataTable.Rows.Add(ClassRow_Grade);
                        dgHeight += 60;
                    }
                }

                // 学年平均の保持（学習活動ごと＋学期・年間）
                if (gAve != null) { gAve = null; }
                // gAve keeps the grade averages for each asAve row in nine columns: 0 to 2 front
                // half, 3 to 5 back half and 6 to 8 whole activity, each as viewpoint 1, viewpoint
                // 2 and total. gJudge keeps two judgements per row and starts as empty strings, so
                // a row without a judgement reads as empty.
                gAve = new double[sAllTermNumber + 4, 9];

                if (gJudge != null) { gJudge = null; }
                gJudge = new string[sAllTermNumber + 4, 2];
                for (int i = 0; i < sAllTermNumber + 4; i++)
                {
                    for (int j = 0; j < 2; j++)
                    {
                        gJudge[i, j] = "";
                    }
                }

                // Activity rows are averaged with their student counts. Their judgements come from
                // the single stored value, whose count is 1, or 0 when no positive judgement was
                // stored.
                for (int nCnt_Unit = 0; nCnt_Unit < sAllTermNumber; nCnt_Unit++)
                {
                    gY = AllClassNames.Count(); //学年平均の列

                    gAve[nCnt_Unit, 0] = CalcDisplayScore(asAve[nCnt_Unit, gY].sKnowScore.sum, asAve[nCnt_Unit, gY].sKnowScore.number);
                    gAve[nCnt_Unit, 1] = CalcDisplayScore(asAve[nCnt_Unit, gY].sThinScore.sum, asAve[nCnt_Unit, gY].sThinScore.number);
                    gAve[nCnt_Unit, 2] = CalcDisplayScore(asAve[nCnt_Unit, gY].sTotaScore.sum, asAve[nCnt_Unit, gY].sTotaScore.number);
                    gAve[nCnt_Unit, 3] = CalcDisplayScore(asAve[nCnt_Unit, gY].bKnowScore.sum, asAve[nCnt_Unit, gY].bKnowScore.number);
                    gAve[nCnt_Unit, 4] = CalcDisplayScore(asAve[nCnt_Unit, gY].bThinScore.sum, asAve[nCnt_Unit, gY].bThinScore.number);
                    gAve[nCnt_Unit, 5] = CalcDisplayScore(asAve[nCnt_Unit, gY].bTotaScore.sum, asAve[nCnt_Unit, gY].bTotaScore.number);
                    gAve[nCnt_Unit, 6] = CalcDisplayScore(asAve[nCnt_Unit, gY].tKnowScore.sum, asAve[nCnt_Unit, gY].tKnowScore.number);
                    gAve[nCnt_Unit, 7] = CalcDisplayScore(asAve[nCnt_Unit, gY].tThinScore.sum, asAve[nCnt_Unit, gY].tThinScore.number);
                    gAve[nCnt_Unit, 8] = CalcDisplayScore(asAve[nCnt_Unit, gY].tTotaScore.sum, asAve[nCnt_Unit, gY].tTotaScore.number);

                    gJudge[nCnt_Unit, 0] = MakeTerminateJudgmentDataD(asAve[nCnt_Unit, gY].KnowJudge.sum, asAve[nCnt_Unit, gY].KnowJudge.number);
                    gJudge[nCnt_Unit, 1] = MakeTerminateJudgmentDataD(asAve[nCnt_Unit, gY].ThinJudge.sum, asAve[nCnt_Unit, gY].ThinJudge.number);
                }

                // The three semester rows and the year row hold sums of activity averages and are
                // passed with a count of 1. Their judgements use the accumulated values together
                // with the activity counts.
                for (int nCnt_Year = sAllTermNumber; nCnt_Year < sAllTermNumber + 4; nCnt_Year++)
                {
                    gY = AllClassNames.Count(); //学年平均の列

                    gAve[nCnt_Year, 0] = CalcDisplayScore(asAve[nCnt_Year, gY].sKnowScore.sum, 1);
                    gAve[nCnt_Year, 1] = CalcDisplayScore(asAve[nCnt_Year, gY].sThinScore.sum, 1);
                    gAve[nCnt_Year, 2] = CalcDisplayScore(asAve[nCnt_Year, gY].sTotaScore.sum, 1);
                    gAve[nCnt_Year, 3] = CalcDisplayScore(asAve[nCnt_Year, gY].bKnowScore.sum, 1);
                    gAve[nCnt_Year, 4] = CalcDisplayScore(asAve[nCnt_Year, gY].bThinScore.sum, 1);
                    gAve[nCnt_Year, 5] = CalcDisplayScore(asAve[nCnt_Year, gY].bTotaScore.sum, 1);
                    gAve[nCnt_Year, 6] = CalcDisplayScore(asAve[nCnt_Year, gY].tKnowScore.sum, 1);
                    gAve[nCnt_Year, 7] = CalcDisplayScore(asAve[nCnt_Year, gY].tThinScore.sum, 1);
                    gAve[nCnt_Year, 8] = CalcDisplayScore(asAve[nCnt_Year, gY].tTotaScore.sum, 1);

                    gJudge[nCnt_Year, 0] = MakeTerminateJudgmentDataD(asAve[nCnt_Year, gY].KnowJudge.sum, asAve[nCnt_Year, gY].KnowJudge.number);
                    gJudge[nCnt_Year, 1] = MakeTerminateJudgmentDataD(asAve[nCnt_Year, gY].ThinJudge.sum, asAve[nCnt_Year, gY].ThinJudge.number);
                }
            }
            else
            {
                // 学年平均行の作成（保持済みの学年平均を使う）
                DataRow ClassRow_Grade = CreateGradeAverageRow(paramSpread, string.Empty);
                // In other modes the grade row is not recomputed. Its cells come from gAve, gJudge
                // and gSum, so those fields must have been set by an earlier full pass.
                if (ClassRow_Grade != null)
                {
                    ExcelDataRow _excelDataRow = new ExcelDataRow();
                    _excelDataRow.cls = string.Empty;	// クラス
                    _excelDataRow.sex = string.Empty;	// 性別
                    _excelDataRow.number = string.Empty;	// 出席番号
                    _excelDataRow.name = "学年平均";			// 氏名
                    _excelDataRow.kind1 = "知技";
                    _excelDataRow.kind2 = "思判表";
                    _excelDataRow.total = "合計";

                    ed.row.Add(_excelDataRow);
                }

                double[] displayScore = new double[3]; //知技・思判表・合計
                double[] displayFront = new double[3]; //知技・思判表・合計
                double[] displayRear = new double[3]; //知技・思判表・合計
                // Term and year judgements rebuilt from saved averages get fixed weights of 1 and
                // 1.
                int[] wForJudge = new int[2] { 1, 1 };

                for (int unit = 0; unit < _lstViewPointHeaderAndFullScoreInfoG.Count; unit++)
                {
                    // The gAve row is found from the activity's UnitName through
                    // JudgeSaveCheckBoxInfoNumber, not from the loop position. The column, though,
                    // is the loop position plus one, as in the class rows.
                    int aveIdx = JudgeSaveCheckBoxInfoNumber(_lstViewPointHeaderAndFullScoreInfoG[unit].UnitName);

                    displayScore[0] = gAve[aveIdx, 0];
                    displayScore[1] = gAve[aveIdx, 1];
                    displayScore[2] = gAve[aveIdx, 2];
                    displayFront[0] = gAve[aveIdx, 3];
                    displayFront[1] = gAve[aveIdx, 4];
                    displayFront[2] = gAve[aveIdx, 5];
                    displayRear[0] = gAve[aveIdx, 6];
                    displayRear[1] = gAve[aveIdx, 7];
                    displayRear[2] = gAve[aveIdx, 8];

                    // yearInd is a field reused for the judgements of each column. Activity cells
                    // show the saved gJudge values as they are.
                    yearInd[0] = gJudge[aveIdx, 0];
                    yearInd[1] = gJudge[aveIdx, 1];

                    // 学習活動の学年平均点数表示
                    AddViewPointDataToRowD(ClassRow_Grade, unit + 1, paramSpread, displayScore, displayFront, displayRear, yearInd);

                    //Excelデータ用評値格納
                    if (ClassRow_Grade != null)
                    {
                        ExcelDataMatrix _excelDataMatrix = new ExcelDataMatrix();

                        if (displayScore[0] < 0) { _excelDataMatrix.score1F = string.Empty; }
                        else { _excelDataMatrix.score1F = displayScore[0].ToString("F1"); }

                        if (displayFront[0] < 0) { _excelDataMatrix.score1B = string.Empty; }
                        else { _excelDataMatrix.score1B = displayFront[0].ToString("F1"); }

                        if (displayRear[0] < 0) { _excelDataMatrix.score1T = string.Empty; }
                        else { _excelDataMatrix.score1T = displayRear[0].ToString("F1"); }

                        // Export of the saved grade averages uses one decimal place, like the full
                        // pass.
                        _excelDataMatrix.score1J = yearInd[0].ToString();

                        if (displayScore[1] < 0) { _excelDataMatrix.score2F = string.Empty; }
                        else { _excelDataMatrix.score2F = displayScore[1].ToString("F1"); }

                        if (displayFront[1] < 0) { _excelDataMatrix.score2B = string.Empty; }
                        else { _excelDataMatrix.score2B = displayFront[1].ToString("F1"); }

                        if (displayRear[1] < 0) { _excelDataMatrix.score2T = string.Empty; }
                        else { _excelDataMatrix.score2T = displayRear[1].ToString("F1"); }

                        _excelDataMatrix.score2J = yearInd[1].ToString();

                        if (displayScore[2] < 0) { _excelDataMatrix.scoreTF = string.Empty; }
                        else { _excelDataMatrix.scoreTF = displayScore[2].ToString("F1"); }

                        if (displayFront[2] < 0) { _excelDataMatrix.scoreTB = string.Empty; }
                        else { _excelDataMatrix.scoreTB = displayFront[2].ToString("F1"); }

                        if (displayRear[2] < 0) { _excelDataMatrix.scoreTT = string.Empty; }
                        else { _excelDataMatrix.scoreTT = displayRear[2].ToString("F1"); }

                        _excelDataMatrix.scoreTJ = string.Empty;

                        ed.matrix.Add(_excelDataMatrix);
                    }
                }

                //終端部分（学期単位）
                int termStart = 0;
                int termEnd = 3;
                SetTerminateColHeaderRange(out termStart, out termEnd);

                for (int term = termStart; term < termEnd; term++)
                {
                    // schName[term] names the term, and its gAve row is found through the same
                    // lookup. The saved term judgement in gJudge is not read here; the judgement
                    // is rebuilt from the saved whole-activity averages with weights of 1 and 1.
                    int aveIdx = JudgeSaveCheckBoxInfoNumber(schName[term]);

                    displayScore[0] = gAve[aveIdx, 0];
                    displayScore[1] = gAve[aveIdx, 1];
                    displayScore[2] = gAve[aveIdx, 2];
                    displayFront[0] = gAve[aveIdx, 3];
                    displayFront[1] = gAve[aveIdx, 4];
                    displayFront[2] = gAve[aveIdx, 5];
                    displayRear[0] = gAve[aveIdx, 6];
                    displayRear[1] = gAve[aveIdx, 7];
                    displayRear[2] = gAve[aveIdx, 8];

                    string[] termJudge = MakeTerminateJudgmentDataD2(term + 1, displayRear, wForJudge);
                    yearInd[0] = termJudge[0];
                    yearInd[1] = termJudge[1];

                    AddViewPointDataToRowD(ClassRow_Grade, _lstViewPointHeaderAndFullScoreInfoG.Count + term - termStart + 1, paramSpread, displayScore, displayFront, displayRear, yearInd);

                    //Excelデータ用評値格納
                    if (ClassRow_Grade != null)
                    {
                        // Grade term cells from saved averages are exported with one decimal
                        // place.
                        ExcelDataMatrix _excelDataMatrix = new ExcelDataMatrix();

                        if (displayScore[0] < 0) { _excelDataMatrix.score1F = string.Empty; }
                        else { _excelDataMatrix.score1F = displayScore[0].ToString("F1"); }

                        if (displayFront[0] < 0) { _excelDataMatrix.score1B = string.Empty; }
                        else { _excelDataMatrix.score1B = displayFront[0].ToString("F1"); }

                        if (displayRear[0] < 0) { _excelDataMatrix.score1T = string.Empty; }
                        else { _excelDataMatrix.score1T = displayRear[0].ToString("F1"); }

                        _excelDataMatrix.score1J = termJudge[0].ToString();

                        if (displayScore[1] < 0) { _excelDataMatrix.score2F = string.Empty; }
                        else { _excelDataMatrix.score2F = displayScore[1].ToString("F1"); }

                        if (displayFront[1] < 0) { _excelDataMatrix.score2B = string.Empty; }
                        else { _excelDataMatrix.score2B = displayFront[1].ToString("F1"); }

                        if (displayRear[1] < 0) { _excelDataMatrix.score2T = string.Empty; }
                        else { _excelDataMatrix.score2T = displayRear[1].ToString("F1"); }

                        _excelDataMatrix.score2J = termJudge[1].ToString();

                        if (displayScore[2] < 0) { _excelDataMatrix.scoreTF = string.Empty; }
                        else { _excelDataMatrix.scoreTF = displayScore[2].ToString("F1"); }

                        if (displayFront[2] < 0) { _excelDataMatrix.scoreTB = string.Empty; }
                        else { _excelDataMatrix.scoreTB = displayFront[2].ToString("F1"); }

                        if (displayRear[2] < 0) { _excelDataMatrix.scoreTT = string.Empty; }
                        else { _excelDataMatrix.scoreTT = displayRear[2].ToString("F1"); }

                        _excelDataMatrix.scoreTJ = string.Empty;

                        ed.matrix.Add(_excelDataMatrix);
                    }
                }

                //終端部分（年間）
                {
                    // schName[3] names the year, and its gAve row is found through the same
                    // lookup.
                    int aveIdx = JudgeSaveCheckBoxInfoNumber(schName[3]);

                    displayScore[0] = gAve[aveIdx, 0];
                    displayScore[1] = gAve[aveIdx, 1];
                    displayScore[2] = gAve[aveIdx, 2];
                    displayFront[0] = gAve[aveIdx, 3];
                    displayFront[1] = gAve[aveIdx, 4];
                    displayFront[2] = gAve[aveIdx, 5];
                    displayRear[0] = gAve[aveIdx, 6];
                    displayRear[1] = gAve[aveIdx, 7];
                    displayRear[2] = gAve[aveIdx, 8];

                    string[] yearJudge = MakeTerminateJudgmentDataD2(0, displayRear, wForJudge);
                    yearInd[0] = yearJudge[0];
                    yearInd[1] = yearJudge[1];

                    AddViewPointDataToRowD(ClassRow_Grade, _lstViewPointHeaderAndFullScoreInfoG.Count - termStart + termEnd + 1, paramSpread, displayScore, displayFront, displayRear, yearInd);

                    if (ClassRow_Grade != null)
                    {
                        // The grade year cell from saved averages is exported with one decimal
                        // place.
                        ExcelDataMatrix _excelDataMatrix = new ExcelDataMatrix();

                        if (displayScore[0] < 0) { _excelDataMatrix.score1F = string.Empty; }
                        else { _excelDataMatrix.score1F = displayScore[0].ToString("F1"); }

                        if (displayFront[0] < 0) { _excelDataMatrix.score1B = string.Empty; }
                        else { _excelDataMatrix.score1B = displayFront[0].ToString("F1"); }

                        if (displayRear[0] < 0) { _excelDataMatrix.score1T = string.Empty; }
                        else { _excelDataMatrix.score1T = displayRear[0].ToString("F1"); }

                        _excelDataMatrix.score1J = yearJudge[0].ToString();

                        if (displayScore[1] < 0) { _excelDataMatrix.score2F = string.Empty; }
                        else { _excelDataMatrix.score2F = displayScore[1].ToString("F1"); }

                        if (displayFront[1] < 0) { _excelDataMatrix.score2B = string.Empty; }
                        else { _excelDataMatrix.score2B = displayFront[1].ToString("F1"); }

                        if (displayRear[1] < 0) { _excelDataMatrix.score2T = string.Empty; }
                        else { _excelDataMatrix.score2T = displayRear[1].ToString("F1"); }

                        _excelDataMatrix.score2J = yearJudge[1].ToString();

                        if (displayScore[2] < 0) { _excelDataMatrix.scoreTF = string.Empty; }
                        else { _excelDataMatrix.scoreTF = displayScore[2].ToString("F1"); }

                        if (displayFront[2] < 0) { _excelDataMatrix.scoreTB = string.Empty; }
                        else { _excelDataMatrix.scoreTB = displayFront[2].ToString("F1"); }

                        if (displayRear[2] < 0) { _excelDataMatrix.scoreTT = string.Empty; }
                        else { _excelDataMatrix.scoreTT = displayRear[2].ToString("F1"); }

                        _excelDataMatrix.scoreTJ = string.Empty;

                        ed.matrix.Add(_excelDataMatrix);
                    }

                    // gSum's last element is the grade year entry appended at the end of the full
                    // pass.
                    int yearIdx = gSum.Count() - 1;
                    displayScore[0] = gSum[yearIdx].sKnowScore;
                    displayScore[1] = gSum[yearIdx].sThinScore;
                    displayScore[2] = gSum[yearIdx].sTotaScore;
                    displayFront[0] = gSum[yearIdx].bKnowScore;
                    displayFront[1] = gSum[yearIdx].bThinScore;
                    displayFront[2] = gSum[yearIdx].bTotaScore;
                    displayRear[0] = gSum[yearIdx].tKnowScore;
                    displayRear[1] = gSum[yearIdx].tThinScore;
                    displayRear[2] = gSum[yearIdx].tTotaScore;

                    yearJudge[0] = gSum[yearIdx].KnowJudge;
                    yearJudge[1] = gSum[yearIdx].ThinJudge;

                    // The grade row is added only when it exists, while dgHeight grows by 60
                    // either way in this mode.
                    if (ClassRow_Grade != null)
                    {
                        _viewPointDataTable.Rows.Add(ClassRow_Grade);
                    }

                    dgHeight += 60;
                }
            }
        }
        #endregion
    }
}
