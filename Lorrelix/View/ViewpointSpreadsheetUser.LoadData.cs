/*
 * Builds the viewpoint evaluation table for one grade and subject: one row per student of the
 * shown classes, one average row per shown class and one grade average row. Each row it adds also
 * gets a header entry in ed.row, with its cells mirrored into ed.matrix. One pass over the grade's
 * classes reads each student's per-unit scores and writes that student's unit, term and year
 * cells. The same pass gathers sums and counts in the asAve grid, which the class and grade rows
 * are then built from. A load for the whole year and all classes (eSemester 0 and sClass equal to
 * CST_ALL_CLASS_STR) rebuilds gSum, gAve and gJudge. Any other load reads its year cells and its
 * grade row from those stored values, so that load must have run first on this instance, with the
 * same rosters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Controls;

namespace Lorrelix.View
{
    public partial class ViewpointSpreadsheetUser : UserControl
    {
        /// <summary>
        /// 観点別評価テーブルに１行データを追加する
        /// </summary>
        /// <param name="grade">学年</param>
        /// <param name="subjectNo">教科ID</param>
        /// <param name="csvClassName">表示対象クラス名CSV</param>
        private void LoadViewPointDataToTable(int grade, int subjectNo, string csvClassName, SubT2.ParmViewpointSpreadsheet paramSpread)
        {
            // カウンタ
            int nClassCnt = 0;          // クラス数を数えるカウンタ

            // 学期観点別合計***************************************************
            //知識・技能
            double[] arryScoreKnowAll = new double[] { 0, 0, 0, 0};
            // 思考・判断・表現
            double[] arryScoreThinAll = new double[] { 0, 0, 0, 0 };
            // 主体的に取り組む態度
            double[] arryScoreSubAll = new double[] { 0, 0, 0, 0 };
            // 合計
            double[] arryScoreTotal = new double[] { 0, 0, 0, 0 };

            //知識・技能判定
            double[] arryOverallNote_Know = new double[] { 0, 0, 0, 0 };
            //思考・判断・表現判定
            double[] arryOverallNote_Thin = new double[] { 0, 0, 0, 0 };
            //主体的に取り組む態度判定
            double[] arryOverallNote_Subj = new double[] { 0, 0, 0, 0 };
            // 3観点分の人数カウント用
            int[] arryNumKnow = new int[4];
            // Slots 0 to 2 of each four-slot accumulator hold one term (semester minus one) and
            // slot 3 the whole year. They are zeroed again for every student, so at any time they
            // hold the totals of the student being processed, not of the class.
            int[] arryNumThin = new int[4];
            int[] arryNumSubj = new int[4];

            // クラス設定が０件の場合は処理中断
            if (DBOperation.GetClassSettingInfo(grade).Count <= 0) 
            {
                // Returning here leaves the table unchanged and leaves asAve, lSum and gSum as the
                // previous load left them, because nothing shared has been reset yet.
                return;
            }
            // クラス名CSV指定がNULLの場合は処理中断
            if (csvClassName == null || csvClassName.Trim() == string.Empty) 
            {
                // A null, empty or all-blank class list also returns before any shared state is
                // touched, so the previous load's asAve, lSum and gSum stay in place.
                return;
            }

            // 学年の全クラス名
            string[] arryClassName = Utility.GetCLassName(grade).ToArray();
            // 表示対象クラス名
            string[] arryTarCls = null;
            // The list is compared after trimming, so the all-classes marker with spaces around it
            // still selects every class of the grade.
            if (csvClassName.Trim() == CST_ALL_CLASS_STR)
            {
                arryTarCls = Utility.GetCLassName(grade).ToArray();
            }
            else
            {
                // Entries are not trimmed, and StringSplitOptions.None keeps empty entries from
                // doubled or trailing commas; how each entry is matched against a class name is
                // left to IsClassNmaeValid.
                arryTarCls = csvClassName.Split(new string[] { "," }, StringSplitOptions.None);
            }
            // First throws InvalidOperationException when no ClassSetting row exists for the
            // grade. Only its roster Type is read below, and that one setting decides the sort
            // order of every class in the grade.
            SQliteDatabase.ClassSetting classSetting = SQliteDatabase.AppMainManeger.GetInstance().GetList<SQliteDatabase.ClassSetting>(new SQliteDatabase.ClassSetting { Grade = grade }).First();

            // ClosedXLExcel出力のための評価データを保持するオブジェクト
            asAve = new AverageScore[sAllTermNumber + 4, arryClassName.Count() + 1];
            // asAve rows 0 to sAllTermNumber - 1 are unit positions (iNumber - 1), rows
            // sAllTermNumber to sAllTermNumber + 2 are terms 1 to 3 and row sAllTermNumber + 3 is
            // the year. Columns 0 to classCount - 1 are classes in the order nClassCnt reaches
            // them, and column classCount is the whole grade. With sAllTermNumber 10 and 4 classes
            // the grid is 14 by 5, term 2 is row 11 and the year is row 13. Every cell gets its
            // own AverageScore, so each += below starts from a fresh object.
            for (int row = 0; row < sAllTermNumber + 4; row++)
            {
                for (int cln = 0; cln < arryClassName.Count() + 1; cln++)
                {
                    asAve[row, cln] = new AverageScore();
                }
            }

            // 学期・年間合計記憶用
            if (lSum != null)
            {
                // lSum is emptied and then replaced. It only gains entries on a whole-year,
                // all-class load (each student, then each class average, then the grade); any
                // other load leaves the new list empty.
                lSum.Clear();
            }
            lSum = new List<SumScore>();
            // 年間合計を保存用
            if ((int)eSemester == 0 && sClass == CST_ALL_CLASS_STR)
            {
                // gSum is rebuilt only here. Every other load keeps the list from the last
                // whole-year, all-class run and reads it by position. Its order is each class's
                // students in roster order, then that class's average entry, with one grade entry
                // at the end, so the rosters and sort must match at read time.
                if (gSum != null)
                {
                    gSum.Clear();
                }
                gSum = new List<SumScore>();
            }

            // Classes are walked in the order Utility.GetCLassName returns them. The asAve column
            // is nClassCnt, not the class number, and nClassCnt only advances at the end of a
            // class that has students, so empty or skipped classes take no column.
            foreach (string className in arryClassName)
            {
                // クラス名が空の場合は処理中断
                if (className.Trim() == string.Empty) { continue; }

                // クラス№を問い合わせ
                int classNo = DBOperation.GetClassNoFromClassName(grade, className);
                // A class number of 0 from the lookup skips the class without taking an asAve
                // column or a gSum position.
                if (classNo == 0) { continue; }
                // データベースからクラスの生徒を取得してデータテーブル作成
                List<DBIO.StudentInfo> studList = DBOperation.GetStudentList(grade, classNo, true);

                // クラスに生徒がいる場合は処理を継続
                if (studList.Count > 0)
                {
                    // 名簿種別が単元順(=0)の場合
                    if (classSetting.Type == DBIO.ClassSettingInfo.ROSTER_TYPE.UNITY)
                    {
                        // Roster order decides both the table row order and the gSum positions
                        // computed later. The year, all-class load and the loads that read gSum
                        // back must therefore sort the same way, which they do as long as the
                        // roster Type has not changed.
                        studList = studList.OrderBy(s => s.No).ToList();
                    }
                    else
                    {
                        // Any other roster type sorts by Gender first and by No within each
                        // gender, so the same No can appear in both groups.
                        studList = studList.OrderBy(s => s.Gender).ThenBy(s => s.No).ToList();
                    }

                    // Classes that are not shown still go through the student loop. They add to
                    // their own asAve column and to the grade column, so grade averages always
                    // cover every class with students, but they get no table row and no export
                    // entries.
                    bool isContainsClassNmae = IsClassNmaeValid(className, arryTarCls); // 表示対象クラス名リストにクラス名が含まれていればTrue

                    // Students whose name is still the initial value or the input prompt are
                    // skipped before anything is accumulated. They get no row and no gSum entry,
                    // which is why every gSum position count below leaves them out.
                    foreach (DBIO.StudentInfo student in studList)
                    {
                        // 名前の初期値と「入力してください」の場合は飛ばす
                        if (ClassRosterBase.MSG_INPUT_INIT_NAME == student.Name || ClassRosterBase.MSG_INPUT_PLACEHOLDER == student.Name) { continue; }

                        // ----------
                        // データテーブルに１行分追加する
                        // ----------

                        int iNumber = 1; // タイトル行は入れ込まない！！！注意！！！

                        // 生徒１人分の行データ
                        DataRow newRow = null;
                        // 選択クラスの場合
                        if (isContainsClassNmae)
                        {
                            // 観点別評価テーブルに追加
                            newRow = CreateNewRow(paramSpread, student, className);
                        }

                        // 「各観点・合計」を元に各表示用の内容に変換
                        List<SQliteDatabase.UserItemSetting> lstUserItemSetting = SQliteDatabase.AppMainManeger.GetInstance().GetList<SQliteDatabase.UserItemSetting>(new SQliteDatabase.UserItemSetting { Grade = grade, Subject = subjectNo });
                        // ClosedXLExcel出力のために学期順ソート
                        lstUserItemSetting = lstUserItemSetting.OrderBy(s => s.Semester).ThenBy(s => s.Unit).ToList();
                        // The count is taken on the unfiltered list. When the grade and subject
                        // have no unit settings at all, the student gets no row and adds nothing
                        // to asAve. When only the chosen term has none, the row is still added,
                        // with term and year cells only.
                        if (lstUserItemSetting.Count >= 1)
                        {
                            // For a single-term load the list is queried again with that semester.
                            // iNumber then counts unit positions inside that term only, which is
                            // the same filtered order the class average block walks later.
                            if ((int)eSemester != 0)
                            {
                                // ClosedXLExcel出力のために学期順ソート
                                lstUserItemSetting = SQliteDatabase.AppMainManeger.GetInstance().GetList<SQliteDatabase.UserItemSetting>(new SQliteDatabase.UserItemSetting { Grade = grade, Subject = subjectNo, Semester = (int)eSemester }).OrderBy(s => s.Semester).ThenBy(s => s.Unit).ToList();
                            }
                            // 学期観点別合計
                            for (int ii = 0; ii < 4; ii++)
                            {
                                //知識・技能
                                arryScoreKnowAll[ii] = 0;
                                // 思考・判断・表現
                                arryScoreThinAll[ii] = 0;
                                // 主体的に取り組む態度
                                arryScoreSubAll[ii] = 0;
                                // 合計
                                arryScoreTotal[ii] = 0;
                                // 判定
                                arryOverallNote_Know[ii] = 0;
                                // Every slot of every accumulator, the year slot included, is
                                // cleared per student so the term and year cells below reflect
                                // only this student's records.
                                arryOverallNote_Thin[ii] = 0;
                                arryOverallNote_Subj[ii] = 0;
                                arryNumKnow[ii] = 0;
                                arryNumThin[ii] = 0;
                                arryNumSubj[ii] = 0;
                            }

                            // The header entry for the student goes into ed.row only when a table
                            // row exists, which keeps ed.row in step with the rows added to
                            // _viewPointDataTable.
                            if (newRow != null)
                            {
                                // 観点別評価入力データ追加
                                ExcelDataRow dtRow = new ExcelDataRow();
                                // Gender indexes this array directly: 0 gives an empty label and 1
                                // and 2 give the two labels. Any other value throws
                                // IndexOutOfRangeException and stops the whole load.
                                string[] strGenders = { "", "男", "女" };
                                dtRow.cls = className;
                                dtRow.sex = strGenders[student.Gender];
                                dtRow.number = student.No.ToString();
                                dtRow.name = student.Name;

                                dtRow.kind1 = "知技";
                                dtRow.kind2 = "思判表";
                                dtRow.kind3 = "主体的";
                                dtRow.total = "合計";
                                // After this header entry, ed.matrix gets one entry per unit that
                                // has a stored record, one per shown term and one for the year.
                                ed.row.Add(dtRow);
                            }

                            // Each unit setting is one column position, in semester-then-unit
                            // order. Only the first stored record for the student and unit is
                            // read. A unit with no record leaves its cells unwritten and adds
                            // nothing to any sum, but iNumber still moves on.
                            foreach (SQliteDatabase.UserItemSetting userSetting in lstUserItemSetting)
                            {
                                List<SQliteDatabase.UserItemData> lstUserItemDatas = SQliteDatabase.AppMainManeger.GetInstance().GetList<SQliteDatabase.UserItemData>(new SQliteDatabase.UserItemData { StudentId = student.StudentId, UserItemId = userSetting.UserItemId });
                                if (lstUserItemDatas.Count >= 1)
                                {
                                    // A missing score becomes -1. It prints as an empty cell and
                                    // is kept out of the asAve averages, but the term and year
                                    // totals below still pass it to CalcAddData.
                                    int nKnowScore = lstUserItemDatas[0].KnowledgeScore.HasValue ? lstUserItemDatas[0].KnowledgeScore.Value : -1;    // 知識・技能
                                    int nThinScore = lstUserItemDatas[0].ThinkingScore.HasValue ? lstUserItemDatas[0].ThinkingScore.Value : -1;    // 思考・判断・表現
                                    int nSubjScore = lstUserItemDatas[0].SubjectiveScore.HasValue ? lstUserItemDatas[0].SubjectiveScore.Value : -1; // 主体的に取り組む態度
                                    int nTotalScore = nKnowScore + nThinScore + nSubjScore; // 合計
                                    int[] arryScore = new int[4] { nKnowScore, nThinScore, nSubjScore, nTotalScore };
                                    // The total column shows the value from CalcDisplayTotalData,
                                    // cut to an int by the cast. Slots 0 to 2 keep the raw scores,
                                    // including -1 for a missing one.
                                    arryScore[3] = (int)CalcDisplayTotalData(nKnowScore, nThinScore, nSubjScore);

                                    // 評定・知判思
                                    string[] ssJudgment = MakeJudgmentData(nKnowScore, nThinScore, nSubjScore, userSetting);

                                    // 生徒個人の評定を表示してるか
                                    if (isContainsClassNmae)
                                    {
                                        // The unit cell goes to position iNumber, which starts at
                                        // 1, so the first unit is position 1 and asAve row 0. Unit
                                        // cells pass an empty string where term and year cells
                                        // pass their third judgment.
                                        AddViewPointDataToRow(newRow, iNumber, paramSpread, arryScore, string.Empty, ssJudgment);

                                        // ClosedXLExcel出力のために記憶する
                                        if (newRow != null)
                                        {
                                            // Negative values turn into empty strings, so a
                                            // missing score leaves its export cell blank instead
                                            // of showing -1.
                                            ExcelDataMatrix dtMatrix = new ExcelDataMatrix();
                                            // 知
                                            if (arryScore[0] < 0) { dtMatrix.score1 = string.Empty; }
                                            else { dtMatrix.score1 = arryScore[0].ToString(); }
                                            dtMatrix.score1J = ssJudgment[0].ToString();
                                            // 思
                                            if (arryScore[1] < 0) { dtMatrix.score2 = string.Empty; }
                                            else { dtMatrix.score2 = arryScore[1].ToString(); }
                                            dtMatrix.score2J = ssJudgment[1].ToString();
                                            // 主
                                            if (arryScore[2] < 0) { dtMatrix.score3 = string.Empty; }
                                            else { dtMatrix.score3 = arryScore[2].ToString(); }
                                            // 合
                                            if (arryScore[3] < 0) { dtMatrix.scoreT = string.Empty; }
                                            else { dtMatrix.scoreT = arryScore[3].ToString(); }
                                            dtMatrix.scoreTJ = string.Empty;
                                            // One matrix entry per unit with a stored record
                                            // follows the student's header entry.
                                            ed.matrix.Add(dtMatrix);
                                        }
                                    }

                                    // クラス平均を記憶する処理
                                    int rowAve = iNumber - 1;
                                    // asAve row iNumber - 1 is the unit and column nClassCnt is
                                    // this class. Each present score adds its CalcAddData value to
                                    // its own sum and to the total sum and raises its own count.
                                    // The total count rises once per student with any present
                                    // score. Example: scores 3, -1 and 2 add CalcAddData(3) and
                                    // CalcAddData(2) to the knowledge and subjective sums and
                                    // twice to the total sum, raise those two counts and raise the
                                    // total count once.
                                    int clsAve = nClassCnt;
                                    {
                                        // The test -1 < score treats 0 as a present score, so a 0
                                        // is counted and lowers the average.
                                        if (-1 < nKnowScore)
                                        {
                                            asAve[rowAve, clsAve].sKnowScore.sum += CalcAddData(nKnowScore);
                                            asAve[rowAve, clsAve].sTotaScore.sum += CalcAddData(nKnowScore);
                                            asAve[rowAve, clsAve].sKnowScore.number += 1;
                                        }
                                        if (-1 < nThinScore)
                                        {
                                            asAve[rowAve, clsAve].sThinScore.sum += CalcAddData(nThinScore);
                                            asAve[rowAve, clsAve].sTotaScore.sum += CalcAddData(nThinScore);
                                            asAve[rowAve, clsAve].sThinScore.number += 1;
                                        }
                                        if (-1 < nSubjScore)
                                        {
                                            asAve[rowAve, clsAve].sSubjScore.sum += CalcAddData(nSubjScore);
                                            asAve[rowAve, clsAve].sTotaScore.sum += CalcAddData(nSubjScore);
                                            asAve[rowAve, clsAve].sSubjScore.number += 1;
                                        }
                                        if (-1 < nKnowScore || -1 < nThinScore || -1 < nSubjScore)
                                        {
                                            asAve[rowAve, clsAve].sTotaScore.number += 1;
                                        }
                                    }

                                    // 学年平均を記憶する処理
                                    rowAve = iNumber - 1;
                                    // The same values go into column classCount, the grade column,
                                    // for every class with students. The grade's unit average is
                                    // therefore a mean over all students, not a mean of class
                                    // means.
                                    clsAve = arryClassName.Count();
                                    {
                                        if (-1 < nKnowScore)
                                        {
                                            asAve[rowAve, clsAve].sKnowScore.sum += CalcAddData(nKnowScore);
                                            asAve[rowAve, clsAve].sTotaScore.sum += CalcAddData(nKnowScore);
                                            asAve[rowAve, clsAve].sKnowScore.number += 1;
                                        }
                                        if (-1 < nThinScore)
                                        {
                                            asAve[rowAve, clsAve].sThinScore.sum += CalcAddData(nThinScore);
                                            asAve[rowAve, clsAve].sTotaScore.sum += CalcAddData(nThinScore);
                                            asAve[rowAve, clsAve].sThinScore.number += 1;
                                        }
                                        if (-1 < nSubjScore)
                                        {
                                            asAve[rowAve, clsAve].sSubjScore.sum += CalcAddData(nSubjScore);
                                            asAve[rowAve, clsAve].sTotaScore.sum += CalcAddData(nSubjScore);
                                            asAve[rowAve, clsAve].sSubjScore.number += 1;
                                        }
                                        if (-1 < nKnowScore || -1 < nThinScore || -1 < nSubjScore)
                                        {
                                            asAve[rowAve, clsAve].sTotaScore.number += 1;
                                        }
                                    }

                                    // 学期合計を求める
                                    int nLowerTerm = (int)userSetting.Semester.Value - 1;
                                    // nLowerTerm is the unit's semester minus one. Semester.Value
                                    // throws when the semester is null, and semesters must be 1 to
                                    // 3 because slot 3 is kept for the year. Unlike the average
                                    // block above, these sums take CalcAddData of every score
                                    // without a presence test.
                                    double nCalcKnowScore = CalcAddData(nKnowScore);
                                    double nCalckThinScore = CalcAddData(nThinScore);
                                    double nCalckSubjScore = CalcAddData(nSubjScore);
                                    arryScoreKnowAll[nLowerTerm] += nCalcKnowScore;
                                    arryScoreThinAll[nLowerTerm] += nCalckThinScore;
                                    arryScoreSubAll[nLowerTerm] += nCalckSubjScore;
                                    arryScoreTotal[nLowerTerm] += nCalcKnowScore + nCalckThinScore + nCalckSubjScore;
                                    // Judgment sums add CalcJudgeScore of each judgment string.
                                    // The matching counts rise only for scores above zero, so a
                                    // judgment scoring 0 adds nothing to the sum and does not
                                    // raise the divisor later given to MakeTerminateJudgmentDataD.
                                    arryOverallNote_Know[nLowerTerm] += CalcJudgeScore(ssJudgment[0]);
                                    arryOverallNote_Thin[nLowerTerm] += CalcJudgeScore(ssJudgment[1]);
                                    arryOverallNote_Subj[nLowerTerm] += CalcJudgeScore(ssJudgment[2]);
                                    if (0 < CalcJudgeScore(ssJudgment[0])) { arryNumKnow[nLowerTerm]++; }
                                    if (0 < CalcJudgeScore(ssJudgment[1])) { arryNumThin[nLowerTerm]++; }
                                    if (0 < CalcJudgeScore(ssJudgment[2])) { arryNumThin[nLowerTerm]++; }

                                    // not Terminate Score**********************************************
                                    arryScoreKnowAll[3] += nCalcKnowScore;
                                    // Slot 3 takes the same additions for every unit whatever its
                                    // term, which makes it the year total. On a single-term load
                                    // it only covers that term's units, because the unit list was
                                    // filtered.
                                    arryScoreThinAll[3] += nCalckThinScore;
                                    arryScoreSubAll[3] += nCalckSubjScore;
                                    arryScoreTotal[3] += nCalcKnowScore + nCalckThinScore + nCalckSubjScore;
                                    arryOverallNote_Know[3] += CalcJudgeScore(ssJudgment[0]);
                                    arryOverallNote_Thin[3] += CalcJudgeScore(ssJudgment[1]);
                                    arryOverallNote_Subj[3] += CalcJudgeScore(ssJudgment[2]);
                                    if (0 < CalcJudgeScore(ssJudgment[0])) { arryNumKnow[3]++; }
                                    if (0 < CalcJudgeScore(ssJudgment[1])) { arryNumThin[3]++; }
                                    if (0 < CalcJudgeScore(ssJudgment[2])) { arryNumSubj[3]++; }

                                }
                                // Moves to the next unit column for every unit, with or without a record.
                                // See the note where iNumber starts at 1.
                                iNumber += 1;
                            }

                            // SetTerminateColHeaderRange supplies, through out, the first term
                            // index shown and the index after the last one. These bound the term
                            // columns below and also shift the year column position.
                            int iStartTerm = 0;
                            int iEndTerm = _lstViewPointHeaderAndFullScoreInfo.Count;
                            SetTerminateColHeaderRange(out iStartTerm, out iEndTerm);

                            // 学期ごとの観点別合計＆評定
                            int[] nArryAddTermData = new int[4];
                            // The term summary columns follow straight after the unit columns.
                            // With 6 units and terms 1 to 3 shown, they take positions 7, 8
                            // and 9.
                            for (int ii = iStartTerm; ii < iEndTerm; ii++)
                            {
                                // Term cells are written only for shown classes. The per-term sums
                                // are cut to int, so a sum of 7.6 shows as 7. They are judged by
                                // MakeTerminateJudgmentDataD2 with term number ii + 1 and a count
                                // of 1 per viewpoint, so each sum is judged as it stands.
                                if (isContainsClassNmae)
                                {
                                    nArryAddTermData[0] = (int)arryScoreKnowAll[ii];
                                    nArryAddTermData[1] = (int)arryScoreThinAll[ii];
                                    nArryAddTermData[2] = (int)arryScoreSubAll[ii];
                                    nArryAddTermData[3] = (int)arryScoreTotal[ii];

                                    double[] tmpScore = new double[3];
                                    int[] tmpNum = new int[3];
                                    tmpScore[0] = nArryAddTermData[0];
                                    tmpScore[1] = nArryAddTermData[1];
                                    tmpScore[2] = nArryAddTermData[2];
                                    tmpNum[0] = 1; tmpNum[1] = 1; tmpNum[2] = 1;
                                    string[] ssTermJudgment = MakeTerminateJudgmentDataD2(ii + 1, tmpScore, tmpNum);

                                    // After the unit loop iNumber is the unit count plus one, so
                                    // the term columns start right after the last unit. The third
                                    // term judgment is also passed on its own, where unit cells
                                    // pass an empty string.
                                    AddViewPointDataToRow(newRow, iNumber + ii - iStartTerm, paramSpread, nArryAddTermData, ssTermJudgment[2], ssTermJudgment);

                                    // ClosedXLExcel出力のために記憶する
                                    if (newRow != null)
                                    {
                                        ExcelDataMatrix dtMatrix = new ExcelDataMatrix();
                                        // 知
                                        if (nArryAddTermData[0] < 0) { dtMatrix.score1 = string.Empty; }
                                        else { dtMatrix.score1 = nArryAddTermData[0].ToString(); }
                                        dtMatrix.score1J = ssTermJudgment[0].ToString();
                                        // 思
                                        if (nArryAddTermData[1] < 0) { dtMatrix.score2 = string.Empty; }
                                        else { dtMatrix.score2 = nArryAddTermData[1].ToString(); }
                                        dtMatrix.score2J = ssTermJudgment[1].ToString();
                                        // 主
                                        if (nArryAddTermData[2] < 0) { dtMatrix.score3 = string.Empty; }
                                        else { dtMatrix.score3 = nArryAddTermData[2].ToString(); }
                                        // 合
                                        if (nArryAddTermData[3] < 0) { dtMatrix.scoreT = string.Empty; }
                                        else { dtMatrix.scoreT = nArryAddTermData[3].ToString(); }
                                        dtMatrix.scoreTJ = string.Empty;
                                        ed.matrix.Add(dtMatrix);
                                    }
                                }
                            }

                            // Only a whole-year, all-class load takes the year column from this
                            // student's own totals. Every other load reads it from gSum, so even a
                            // single-term load shows the full-year figure stored by that earlier
                            // run.
                            if (isContainsClassNmae)
                            {
                                // 学期情報が指定されている場合()には、各観点別評価に学期別に表示する処理は必要なし
                                // １年間指定の場合のみ「７」「８」「９」各観点別評価に履修学期別に表示する処理を行う
                                if ((int)eSemester == 0 && sClass == CST_ALL_CLASS_STR)
                                {
                                    // 「年間合計」を単元の位置へ代入
                                    nArryAddTermData[0] = (int)arryScoreKnowAll[3];
                                    nArryAddTermData[1] = (int)arryScoreThinAll[3];
                                    nArryAddTermData[2] = (int)arryScoreSubAll[3];
                                    nArryAddTermData[3] = (int)arryScoreTotal[3];

                                    // 「年間合計」は2桁＆四捨五入切り捨ての算出法で評定を出す
                                    string[] ssTermJudgment = new string[3];
                                    // Term 0 asks MakeTerminateJudgmentDataD2 for the year
                                    // judgment. The year totals are cut to int and each gets a
                                    // count of 1.
                                    ssTermJudgment = MakeTerminateJudgmentDataD2(0, new double[] { nArryAddTermData[0], nArryAddTermData[1], nArryAddTermData[2] }, new int[] { 1, 1, 1 });

                                    // The year position is iNumber - iStartTerm + iEndTerm. With 6
                                    // units, iStartTerm 0 and iEndTerm 3 that is 7 - 0 + 3 = 10,
                                    // right after term column 9.
                                    AddViewPointDataToRow(newRow, iNumber - iStartTerm + iEndTerm, paramSpread, nArryAddTermData, ssTermJudgment[2], ssTermJudgment);

                                    // ClosedXLExcel出力のために記憶する
                                    if (newRow != null)
                                    {
                                        ExcelDataMatrix dtMatrix = new ExcelDataMatrix();
                                        // 知
                                        if (nArryAddTermData[0] < 0) { dtMatrix.score1 = string.Empty; }
                                        else { dtMatrix.score1 = nArryAddTermData[0].ToString(); }
                                        dtMatrix.score1J = ssTermJudgment[0].ToString();
                                        // 思
                                        if (nArryAddTermData[1] < 0) { dtMatrix.score2 = string.Empty; }
                                        else { dtMatrix.score2 = nArryAddTermData[1].ToString(); }
                                        dtMatrix.score2J = ssTermJudgment[1].ToString();
                                        // 主
                                        if (nArryAddTermData[2] < 0) { dtMatrix.score3 = string.Empty; }
                                        else { dtMatrix.score3 = nArryAddTermData[2].ToString(); }
                                        // 合
                                        if (nArryAddTermData[3] < 0) { dtMatrix.scoreT = string.Empty; }
                                        else { dtMatrix.scoreT = nArryAddTermData[3].ToString(); }
                                        dtMatrix.scoreTJ = string.Empty;
                                        // The lSum and gSum entries that follow carry the year
                                        // totals as doubles, not the int values shown. Their
                                        // judgments come from MakeTerminateJudgmentDataD on the
                                        // summed judgment scores and their counts, not from the
                                        // judgments shown in this cell. This is the student's gSum
                                        // entry that later loads find by position.
                                        ed.matrix.Add(dtMatrix);
                                    }

                                    // ClosedXLExcel出力のために記憶する
                                    lSum.Add(new SumScore()
                                    {
                                        sKnowScore = arryScoreKnowAll[3],
                                        sThinScore = arryScoreThinAll[3],
                                        sSubjScore = arryScoreSubAll[3],
                                        sTotaScore = arryScoreTotal[3],
                                        KnowJudge = MakeTerminateJudgmentDataD(arryOverallNote_Know[3], arryNumKnow[3]),
                                        ThinJudge = MakeTerminateJudgmentDataD(arryOverallNote_Thin[3], arryNumThin[3]),
                                        SubjJudge = MakeTerminateJudgmentDataD(arryOverallNote_Subj[3], arryNumSubj[3]),
                                    });
                                    // 年間合計を記憶用
                                    gSum.Add(new SumScore()
                                    {
                                        sKnowScore = arryScoreKnowAll[3],
                                        sThinScore = arryScoreThinAll[3],
                                        sSubjScore = arryScoreSubAll[3],
                                        sTotaScore = arryScoreTotal[3],
                                        KnowJudge = MakeTerminateJudgmentDataD(arryOverallNote_Know[3], arryNumKnow[3]),
                                        ThinJudge = MakeTerminateJudgmentDataD(arryOverallNote_Thin[3], arryNumThin[3]),
                                        SubjJudge = MakeTerminateJudgmentDataD(arryOverallNote_Subj[3], arryNumSubj[3]),
                                    });
                                }
                                else
                                {
                                    // 学年全体の中の位置をクラス数で数える
                                    int nGridCoordinate = 0;
                                    // This counts the gSum entries written before this class in
                                    // the year, all-class run. Each earlier class adds its real
                                    // students, plus one for its average entry if it had any
                                    // students at all. Class numbers are assumed to run 1 to N in
                                    // arryClassName order, since ngc + 1 is compared with classNo.
                                    // The roster of each earlier class is fetched again from the
                                    // database for every student.
                                    for (int ngc = 0; ngc < arryClassName.Length; ngc++)
                                    {
                                        if (ngc + 1 != classNo)
                                        {
                                            // グリッドの座標は各クラスの人数＋1行(タイトル行)
                                            List<DBIO.StudentInfo> prevList = DBOperation.GetStudentList(grade, ngc + 1, true);
                                            nGridCoordinate += prevList.Count(s => ClassRosterBase.MSG_INPUT_INIT_NAME != s.Name && ClassRosterBase.MSG_INPUT_PLACEHOLDER != s.Name) + (prevList.Count > 0 ? 1 : 0);
                                        }
                                        else
                                        {
                                            // グリッドの座標は選択クラスを含めない
                                            break;
                                        }
                                    }
                                    // Adds the student's position among the stored students of the
                                    // class, in roster order, leaving out placeholder students.
                                    nGridCoordinate += studList.TakeWhile(s => s != student).Count(s => ClassRosterBase.MSG_INPUT_INIT_NAME != s.Name && ClassRosterBase.MSG_INPUT_PLACEHOLDER != s.Name); // 単体クラスのなかの位置を足し込む

                                    // 「年間合計」を単元の位置へ代入
                                    nArryAddTermData[0] = (int)gSum[nGridCoordinate].sKnowScore;
                                    // Example: class 1 has 30 real students and this student is
                                    // the fifth real student of class 2, so the index is 30 + 1 +
                                    // 4 = 35. That is the entry written for this student in the
                                    // year run. The index only matches while gSum exists and the
                                    // rosters and their order are unchanged; a null gSum or a
                                    // shorter list throws.
                                    nArryAddTermData[1] = (int)gSum[nGridCoordinate].sThinScore;
                                    nArryAddTermData[2] = (int)gSum[nGridCoordinate].sSubjScore;
                                    nArryAddTermData[3] = (int)gSum[nGridCoordinate].sTotaScore;

                                    // 「年間合計」は2桁＆四捨五入切り捨ての算出法で評定を出す
                                    string[] ssTermJudgment = new string[3];
                                    // The stored year totals are cut to int and judged again with
                                    // term 0 and counts of 1, in the same way as on the year load,
                                    // so both paths show the same year judgment.
                                    ssTermJudgment = MakeTerminateJudgmentDataD2(0, new double[] { nArryAddTermData[0], nArryAddTermData[1], nArryAddTermData[2] }, new int[] { 1, 1, 1 });

                                    // The same year position as on the year load: header-driven
                                    // iNumber minus iStartTerm plus iEndTerm.
                                    AddViewPointDataToRow(newRow, iNumber - iStartTerm + iEndTerm, paramSpread, nArryAddTermData, ssTermJudgment[2], ssTermJudgment);

                                    // ClosedXLExcel出力のために記憶する
                                    if (newRow != null)
                                    {
                                        ExcelDataMatrix dtMatrix = new ExcelDataMatrix();
                                        // 知
                                        if (nArryAddTermData[0] < 0) { dtMatrix.score1 = string.Empty; }
                                        else { dtMatrix.score1 = nArryAddTermData[0].ToString(); }
                                        dtMatrix.score1J = ssTermJudgment[0].ToString();
                                        // 思
                                        if (nArryAddTermData[1] < 0) { dtMatrix.score2 = string.Empty; }
                                        else { dtMatrix.score2 = nArryAddTermData[1].ToString(); }
                                        dtMatrix.score2J = ssTermJudgment[1].ToString();
                                        // 主
                                        if (nArryAddTermData[2] < 0) { dtMatrix.score3 = string.Empty; }
                                        else { dtMatrix.score3 = nArryAddTermData[2].ToString(); }
                                        // 合
                                        if (nArryAddTermData[3] < 0) { dtMatrix.scoreT = string.Empty; }
                                        else { dtMatrix.scoreT = nArryAddTermData[3].ToString(); }
                                        dtMatrix.scoreTJ = string.Empty;
                                        ed.matrix.Add(dtMatrix);
                                    }
                                }
                            }

                            // The student's row joins the table only after all its unit, term and
                            // year cells are set, and only for shown classes.
                            if (newRow != null)
                            {
                                _viewPointDataTable.Rows.Add(newRow);
                            }
                        }
                    }

                    // クラス単位の学期評定合計＆評定算出*************************************
                    DataRow addtiveClassRow = null;
                    // The class block runs after the last student of the class, because it reads
                    // the finished unit sums in asAve column nClassCnt. It only runs for shown
                    // classes, so a class that is not shown adds to the grade figures but has no
                    // gSum class entry written on a partial load.
                    if (isContainsClassNmae)
                    {
                        // Whatever CreateClassAverageRow returns, the calculations below still run
                        // and still update asAve. Only the table row and the export entries depend
                        // on a non-null row.
                        addtiveClassRow = CreateClassAverageRow(paramSpread, className);
                        if (addtiveClassRow != null)
                        {
                            // 観点別評価入力データ追加
                            ExcelDataRow dtRow = new ExcelDataRow();
                            dtRow.cls = className;
                            dtRow.sex = string.Empty;
                            dtRow.number = string.Empty;
                            dtRow.name = "クラス平均";
                            dtRow.kind1 = "知技";
                            dtRow.kind2 = "思判表";
                            dtRow.kind3 = "主体的";
                            dtRow.total = "合計";
                            ed.row.Add(dtRow);
                        }
                        int iRow = 0;
                        // 学期情報が指定されている場合()には、各観点別評価に学期別に表示する処理は必要なし
                        // １年間指定の場合のみ「７」「８」「９」各観点別評価に履修学期別に表示する処理を行う
                        List<SQliteDatabase.UserItemSetting> lstUserItemSettingForClass = SQliteDatabase.AppMainManeger.GetInstance().GetList<SQliteDatabase.UserItemSetting>(new SQliteDatabase.UserItemSetting { Grade = grade, Subject = subjectNo });
                        // Units are filtered to the loaded term unless the load is for the whole
                        // year, and ordered as in the student loop, so iRow walks the same
                        // positions the students filled.
                        IEnumerable<SQliteDatabase.UserItemSetting> queryForClass = from userSetting in lstUserItemSettingForClass
                                                                                    where ((int)eSemester == 0 || userSetting.Semester == (int)eSemester)
                                                                                    orderby userSetting.Semester ascending, userSetting.Unit
                                                                                    select userSetting;
                        foreach (SQliteDatabase.UserItemSetting userSetting in queryForClass)
                        {
                            // iRow here lines up with the students' unit positions (iNumber - 1),
                            // which move on for every unit, with or without a record.
                            int clsAve = nClassCnt;
                            double[] arryClassKnowAll = new double[] { 0, 0, 0, 0 };

                            // クラス平均を記憶する処理
                            arryClassKnowAll[0] = CalcDisplayScore(asAve[iRow, clsAve].sKnowScore.sum, asAve[iRow, clsAve].sKnowScore.number);
                            arryClassKnowAll[1] = CalcDisplayScore(asAve[iRow, clsAve].sThinScore.sum, asAve[iRow, clsAve].sThinScore.number);
                            arryClassKnowAll[2] = CalcDisplayScore(asAve[iRow, clsAve].sSubjScore.sum, asAve[iRow, clsAve].sSubjScore.number);
                            arryClassKnowAll[3] = CalcDisplayScore(asAve[iRow, clsAve].sTotaScore.sum, asAve[iRow, clsAve].sTotaScore.number);
                            // The class unit judgments come from MakeJudgmentDataD, applied to the
                            // averages with the unit's own setting.
                            string[] ssJudgment = MakeJudgmentDataD(arryClassKnowAll[0], arryClassKnowAll[1], arryClassKnowAll[2], userSetting);
                            // クラス平均をテーブルに代入
                            AddViewPointDataToRowD(addtiveClassRow, iRow + 1, paramSpread, arryClassKnowAll, ssJudgment[2], ssJudgment);

                            // Class and grade export values are formatted with "F1", one decimal,
                            // while student cells print whole numbers; the current culture decides
                            // the decimal separator.
                            if (addtiveClassRow != null)
                            {
                                // ClosedXLExcel出力のために記憶する
                                ExcelDataMatrix dtMatrix = new ExcelDataMatrix();
                                // 知
                                if (arryClassKnowAll[0] < 0) { dtMatrix.score1 = string.Empty; }
                                else { dtMatrix.score1 = arryClassKnowAll[0].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                                dtMatrix.score1J = ssJudgment[0].ToString();
                                // 思
                                if (arryClassKnowAll[1] < 0) { dtMatrix.score2 = string.Empty; }
                                else { dtMatrix.score2 = arryClassKnowAll[1].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                                dtMatrix.score2J = ssJudgment[1].ToString();
                                // 主
                                if (arryClassKnowAll[2] < 0) { dtMatrix.score3 = string.Empty; }
                                else { dtMatrix.score3 = arryClassKnowAll[2].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                                // 合
                                if (arryClassKnowAll[3] < 0) { dtMatrix.scoreT = string.Empty; }
                                else { dtMatrix.scoreT = arryClassKnowAll[3].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                                dtMatrix.scoreTJ = string.Empty;
                                ed.matrix.Add(dtMatrix);
                            }

                            // クラス平均の総合観点別合計＆評定算出
                            if (0 < CalcJudgeScore(ssJudgment[0])) { asAve[iRow, clsAve].KnowJudge.sum = CalcJudgeScore(ssJudgment[0]); asAve[iRow, clsAve].KnowJudge.number = 1; }
                            if (0 < CalcJudgeScore(ssJudgment[1])) { asAve[iRow, clsAve].ThinJudge.sum = CalcJudgeScore(ssJudgment[1]); asAve[iRow, clsAve].ThinJudge.number = 1; }
                            if (0 < CalcJudgeScore(ssJudgment[2])) { asAve[iRow, clsAve].ThinJudge.sum = CalcJudgeScore(ssJudgment[2]); asAve[iRow, clsAve].ThinJudge.number = 1; }

                            // クラス平均から学年平均の処理をするために、学期の判定情報を求める
                            int nLowerTerm = (int)userSetting.Semester.Value - 1;
                            // クラスの学期平均を学年平均に送る箇所
                            int nlowerTermRow = nLowerTerm + sAllTermNumber;
                            // The class's unit averages are rolled into its term row
                            // (sAllTermNumber + semester - 1) and its year row (sAllTermNumber +
                            // 3). Each viewpoint with any students adds its unit average to both
                            // sums and both totals and raises their counts. Example: unit averages
                            // of 3.2 and 2.5 in term 1 put 5.7 into the term-1 knowledge sum.
                            int nIdxYearCol = sAllTermNumber + 3;
                            if (0 < asAve[iRow, clsAve].sKnowScore.number)
                            {
                                asAve[nlowerTermRow, clsAve].sKnowScore.sum += CalcDisplayScore(asAve[iRow, clsAve].sKnowScore.sum, asAve[iRow, clsAve].sKnowScore.number);
                                asAve[nlowerTermRow, clsAve].sTotaScore.sum += CalcDisplayScore(asAve[iRow, clsAve].sKnowScore.sum, asAve[iRow, clsAve].sKnowScore.number);
                                asAve[nIdxYearCol, clsAve].sKnowScore.sum += CalcDisplayScore(asAve[iRow, clsAve].sKnowScore.sum, asAve[iRow, clsAve].sKnowScore.number);
                                asAve[nIdxYearCol, clsAve].sTotaScore.sum += CalcDisplayScore(asAve[iRow, clsAve].sKnowScore.sum, asAve[iRow, clsAve].sKnowScore.number);
                                asAve[nlowerTermRow, clsAve].sKnowScore.number += 1;
                                asAve[nlowerTermRow, clsAve].sTotaScore.number += 1;
                                asAve[nIdxYearCol, clsAve].sKnowScore.number += 1;
                                asAve[nIdxYearCol, clsAve].sTotaScore.number += 1;
                            }
                            if (0 < asAve[iRow, clsAve].sThinScore.number)
                            {
                                asAve[nlowerTermRow, clsAve].sThinScore.sum += CalcDisplayScore(asAve[iRow, clsAve].sThinScore.sum, asAve[iRow, clsAve].sThinScore.number);
                                asAve[nlowerTermRow, clsAve].sTotaScore.sum += CalcDisplayScore(asAve[iRow, clsAve].sThinScore.sum, asAve[iRow, clsAve].sThinScore.number);
                                asAve[nIdxYearCol, clsAve].sThinScore.sum += CalcDisplayScore(asAve[iRow, clsAve].sThinScore.sum, asAve[iRow, clsAve].sThinScore.number);
                                asAve[nIdxYearCol, clsAve].sTotaScore.sum += CalcDisplayScore(asAve[iRow, clsAve].sThinScore.sum, asAve[iRow, clsAve].sThinScore.number);
                                asAve[nlowerTermRow, clsAve].sThinScore.number += 1;
                                asAve[nlowerTermRow, clsAve].sTotaScore.number += 1;
                                asAve[nIdxYearCol, clsAve].sThinScore.number += 1;
                                asAve[nIdxYearCol, clsAve].sTotaScore.number += 1;
                            }
                            if (0 < asAve[iRow, clsAve].sSubjScore.number)
                            {
                                asAve[nlowerTermRow, clsAve].sSubjScore.sum += CalcDisplayScore(asAve[iRow, clsAve].sSubjScore.sum, asAve[iRow, clsAve].sSubjScore.number);
                                asAve[nlowerTermRow, clsAve].sTotaScore.sum += CalcDisplayScore(asAve[iRow, clsAve].sSubjScore.sum, asAve[iRow, clsAve].sSubjScore.number);
                                asAve[nIdxYearCol, clsAve].sSubjScore.sum += CalcDisplayScore(asAve[iRow, clsAve].sSubjScore.sum, asAve[iRow, clsAve].sSubjScore.number);
                                asAve[nIdxYearCol, clsAve].sTotaScore.sum += CalcDisplayScore(asAve[iRow, clsAve].sSubjScore.sum, asAve[iRow, clsAve].sSubjScore.number);
                                asAve[nlowerTermRow, clsAve].sSubjScore.number += 1;
                                asAve[nlowerTermRow, clsAve].sTotaScore.number += 1;
                                asAve[nIdxYearCol, clsAve].sSubjScore.number += 1;
                                asAve[nIdxYearCol, clsAve].sTotaScore.number += 1;
                            }

                            // Only a positive unit average is judged again, with viewpoint number
                            // 1, 2 or 3 and the unit's setting. Its judgment score is added to the
                            // term and year judge sums and counted, which gives
                            // MakeTerminateJudgmentDataD2 the number of judged units per
                            // viewpoint.
                            if (0 < CalcDisplayScore(asAve[iRow, clsAve].sKnowScore.sum, asAve[iRow, clsAve].sKnowScore.number))
                            {
                                asAve[nlowerTermRow, clsAve].KnowJudge.sum += CalcJudgeScore(MakeJudgmentDataD(1, CalcDisplayScore(asAve[iRow, clsAve].sKnowScore.sum, asAve[iRow, clsAve].sKnowScore.number), userSetting));// 各単元毎の評定
                                asAve[nIdxYearCol, clsAve].KnowJudge.sum += CalcJudgeScore(MakeJudgmentDataD(1, CalcDisplayScore(asAve[iRow, clsAve].sKnowScore.sum, asAve[iRow, clsAve].sKnowScore.number), userSetting)); // 各単元毎の評定
                                asAve[nlowerTermRow, clsAve].KnowJudge.number += 1;
                                asAve[nIdxYearCol, clsAve].KnowJudge.number += 1;
                            }
                            if (0 < CalcDisplayScore(asAve[iRow, clsAve].sThinScore.sum, asAve[iRow, clsAve].sThinScore.number))
                            {
                                asAve[nlowerTermRow, clsAve].ThinJudge.sum += CalcJudgeScore(MakeJudgmentDataD(2, CalcDisplayScore(asAve[iRow, clsAve].sThinScore.sum, asAve[iRow, clsAve].sThinScore.number), userSetting));// 各単元毎の評定
                                asAve[nIdxYearCol, clsAve].ThinJudge.sum += CalcJudgeScore(MakeJudgmentDataD(2, CalcDisplayScore(asAve[iRow, clsAve].sThinScore.sum, asAve[iRow, clsAve].sThinScore.number), userSetting)); // 各単元毎の評定
                                asAve[nlowerTermRow, clsAve].ThinJudge.number += 1;
                                asAve[nIdxYearCol, clsAve].ThinJudge.number += 1;
                            }
                            if (0 < CalcDisplayScore(asAve[iRow, clsAve].sSubjScore.sum, asAve[iRow, clsAve].sSubjScore.number))
                            {
                                asAve[nlowerTermRow, clsAve].SubjJudge.sum += CalcJudgeScore(MakeJudgmentDataD(3, CalcDisplayScore(asAve[iRow, clsAve].sSubjScore.sum, asAve[iRow, clsAve].sSubjScore.number), userSetting));// 各単元毎の評定
                                asAve[nIdxYearCol, clsAve].SubjJudge.sum += CalcJudgeScore(MakeJudgmentDataD(3, CalcDisplayScore(asAve[iRow, clsAve].sSubjScore.sum, asAve[iRow, clsAve].sSubjScore.number), userSetting)); // 各単元毎の評定
                                asAve[nlowerTermRow, clsAve].SubjJudge.number += 1;
                                asAve[nIdxYearCol, clsAve].SubjJudge.number += 1;
                            }

                            // iRow moves on once per unit, in step with the iNumber the students
                            // used, whether or not any student had a record.
                            iRow = iRow + 1;
                        }

                        // Class term cells read rows sAllTermNumber + ii and divide by 1, so they
                        // show the summed unit averages. The counts given to
                        // MakeTerminateJudgmentDataD2 are the numbers of judged units per
                        // viewpoint in that term.
                        int iiStartTerm = 0;
                        int iiEndTerm = _lstViewPointHeaderAndFullScoreInfo.Count;
                        SetTerminateColHeaderRange(out iiStartTerm, out iiEndTerm);

                        // クラス単位の学期平均を算出
                        for (int ii = iiStartTerm; ii < iiEndTerm; ii++)
                        {
                            // クラス平均を記憶する処理
                            int rowAve = nClassCnt;
                            int iterAve = ii + sAllTermNumber;
                            double[] arryClassKnowAll = new double[] { 0, 0, 0, 0 };
                            arryClassKnowAll[0] = CalcDisplayScore(asAve[iterAve, rowAve].sKnowScore.sum, 1);
                            arryClassKnowAll[1] = CalcDisplayScore(asAve[iterAve, rowAve].sThinScore.sum, 1);
                            arryClassKnowAll[2] = CalcDisplayScore(asAve[iterAve, rowAve].sSubjScore.sum, 1);
                            arryClassKnowAll[3] = CalcDisplayScore(asAve[iterAve, rowAve].sTotaScore.sum, 1);

                            // Judge用
                            double[] arrayClassTotalForJudge = new double[3];
                            int[] arryClassTotalNumber = new int[3];

                            arrayClassTotalForJudge[0] = arryClassKnowAll[0];
                            arrayClassTotalForJudge[1] = arryClassKnowAll[1];
                            arrayClassTotalForJudge[2] = arryClassKnowAll[2];

                            arryClassTotalNumber[0] = asAve[iterAve, rowAve].KnowJudge.number;
                            arryClassTotalNumber[1] = asAve[iterAve, rowAve].ThinJudge.number;
                            arryClassTotalNumber[2] = asAve[iterAve, rowAve].SubjJudge.number;

                            // The position is header count + ii - iiStartTerm + 1: with 6 headers
                            // and iiStartTerm 0 the first term is 7. This matches the student term
                            // columns while the header list has one entry per unit.
                            string[] ssTermJudgment = MakeTerminateJudgmentDataD2(ii + 1, arrayClassTotalForJudge, arryClassTotalNumber);

                            // クラス平均をテーブルに代入
                            AddViewPointDataToRowD(addtiveClassRow, _lstViewPointHeaderAndFullScoreInfo.Count + ii - iiStartTerm + 1, paramSpread, arryClassKnowAll, ssTermJudgment[2], ssTermJudgment);

                            if (addtiveClassRow != null)
                            {
                                // ClosedXLExcel出力のために記憶する
                                ExcelDataMatrix dtMatrix = new ExcelDataMatrix();
                                // 知
                                if (arryClassKnowAll[0] < 0) { dtMatrix.score1 = string.Empty; }
                                else { dtMatrix.score1 = arryClassKnowAll[0].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                                dtMatrix.score1J = ssTermJudgment[0].ToString();
                                // 思
                                if (arryClassKnowAll[1] < 0) { dtMatrix.score2 = string.Empty; }
                                else { dtMatrix.score2 = arryClassKnowAll[1].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                                dtMatrix.score2J = ssTermJudgment[1].ToString();
                                // 主
                                if (arryClassKnowAll[2] < 0) { dtMatrix.score3 = string.Empty; }
                                else { dtMatrix.score3 = arryClassKnowAll[2].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                                // 合
                                if (arryClassKnowAll[3] < 0) { dtMatrix.scoreT = string.Empty; }
                                else { dtMatrix.scoreT = arryClassKnowAll[3].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                                dtMatrix.scoreTJ = string.Empty;
                                ed.matrix.Add(dtMatrix);
                            }
                        }

                        // クラス単位の2桁＆四捨五入切り捨ての算出法での評定を算出
                        double[] arrayClassTotalForJudge2 = new double[3];
                        int[] arryClassTotalNumber2 = new int[3];
                        double[] arryClassKnowAll2 = new double[] { 0, 0, 0, 0 };
                        int rowAve2 = nClassCnt;
                        int iiEndCol = sAllTermNumber + 3;
                        string[] ssTermJudgment2 = new string[3];
                        // 年間・全クラス指定の場合
                        if ((int)eSemester == 0 && sClass == CST_ALL_CLASS_STR)
                        {
                            arryClassKnowAll2[0] = arryScoreKnowAll[3];
                            arryClassKnowAll2[1] = arryScoreThinAll[3];
                            arryClassKnowAll2[2] = arryScoreSubAll[3];
                            arryClassKnowAll2[3] = arryScoreTotal[3];

                            // On a whole-year, all-class load the class year cell comes from the
                            // year row of asAve, divided by 1, so it is the sum of all unit
                            // averages. It is then stored in lSum and gSum as this class's entry,
                            // right after its students' entries.
                            arryClassKnowAll2[0] = CalcDisplayScore(asAve[iiEndCol, rowAve2].sKnowScore.sum, 1);
                            arryClassKnowAll2[1] = CalcDisplayScore(asAve[iiEndCol, rowAve2].sThinScore.sum, 1);
                            arryClassKnowAll2[2] = CalcDisplayScore(asAve[iiEndCol, rowAve2].sSubjScore.sum, 1);
                            arryClassKnowAll2[3] = CalcDisplayScore(asAve[iiEndCol, rowAve2].sTotaScore.sum, 1);

                            arrayClassTotalForJudge2[0] = arryClassKnowAll2[0];
                            arrayClassTotalForJudge2[1] = arryClassKnowAll2[1];
                            arrayClassTotalForJudge2[2] = arryClassKnowAll2[2];

                            arryClassTotalNumber2[0] = asAve[iiEndCol, rowAve2].KnowJudge.number;
                            arryClassTotalNumber2[1] = asAve[iiEndCol, rowAve2].ThinJudge.number;
                            arryClassTotalNumber2[2] = asAve[iiEndCol, rowAve2].SubjJudge.number;

                            // Term 0 selects the year judgment. The counts are the numbers of
                            // judged units per viewpoint over the whole year.
                            ssTermJudgment2 = MakeTerminateJudgmentDataD2(0, arrayClassTotalForJudge2, arryClassTotalNumber2);

                            // ClosedXLExcel出力のために記憶する
                            lSum.Add(new SumScore()
                            {
                                sKnowScore = arryClassKnowAll2[0],
                                sThinScore = arryClassKnowAll2[1],
                                sSubjScore = arryClassKnowAll2[2],
                                sTotaScore = arryClassKnowAll2[3],
                                KnowJudge = ssTermJudgment2[0],
                                ThinJudge = ssTermJudgment2[1],
                                SubjJudge = ssTermJudgment2[2],
                            });
                            // 年間合計を記憶用
                            gSum.Add(new SumScore()
                            {
                                sKnowScore = arryClassKnowAll2[0],
                                sThinScore = arryClassKnowAll2[1],
                                sSubjScore = arryClassKnowAll2[2],
                                sTotaScore = arryClassKnowAll2[3],
                                KnowJudge = ssTermJudgment2[0],
                                ThinJudge = ssTermJudgment2[1],
                                SubjJudge = ssTermJudgment2[2],
                            });
                        }
                        else
                        {
                            // 学年全体の中の位置をクラス数で数える
                            int nGridCoordinate = 0;
                            // Here the current class's real students are also added, without the
                            // +1, before the loop stops, so the index lands on this class's
                            // average entry. Example: class 1 with 30 real students and class 2
                            // with 28 give 30 + 1 + 28 = 59, just after class 2's student entries
                            // at 31 to 58.
                            for (int ngc = 0; ngc < arryClassName.Length; ngc++)
                            {
                                if (ngc + 1 != classNo)
                                {
                                    // グリッドの座標は各クラスの人数＋1行(タイトル行)
                                    List<DBIO.StudentInfo> prevList = DBOperation.GetStudentList(grade, ngc + 1, true);
                                    nGridCoordinate += prevList.Count(s => ClassRosterBase.MSG_INPUT_INIT_NAME != s.Name && ClassRosterBase.MSG_INPUT_PLACEHOLDER != s.Name) + (prevList.Count > 0 ? 1 : 0);
                                }
                                else
                                {
                                    // グリッドの座標は各クラスの人数＋1行(タイトル行)
                                    nGridCoordinate += DBOperation.GetStudentList(grade, ngc + 1, true).Count(s => ClassRosterBase.MSG_INPUT_INIT_NAME != s.Name && ClassRosterBase.MSG_INPUT_PLACEHOLDER != s.Name);
                                    // グリッドの座標は選択クラスを含めない
                                    break;
                                }
                            }

                            // On this path the stored values and judgments are used as they are,
                            // so nothing from this load changes the class year cell.
                            arryClassKnowAll2[0] = gSum[nGridCoordinate].sKnowScore;
                            arryClassKnowAll2[1] = gSum[nGridCoordinate].sThinScore;
                            arryClassKnowAll2[2] = gSum[nGridCoordinate].sSubjScore;
                            arryClassKnowAll2[3] = gSum[nGridCoordinate].sTotaScore;

                            ssTermJudgment2[0] = gSum[nGridCoordinate].KnowJudge;
                            ssTermJudgment2[1] = gSum[nGridCoordinate].ThinJudge;
                            ssTermJudgment2[2] = gSum[nGridCoordinate].SubjJudge;
                        }
                        // クラス平均をテーブルに代入
                        AddViewPointDataToRowD(addtiveClassRow, _lstViewPointHeaderAndFullScoreInfo.Count - iiStartTerm + iiEndTerm + 1, paramSpread, arryClassKnowAll2, ssTermJudgment2[2], ssTermJudgment2);

                        // The export entry mirrors the year cell placed at header count -
                        // iiStartTerm + iiEndTerm + 1, which is 6 - 0 + 3 + 1 = 10 with 6 headers
                        // and terms 0 to 3, the same column as the students' year cell.
                        if (addtiveClassRow != null)
                        {
                            // ClosedXLExcel出力のために記憶する
                            ExcelDataMatrix dtMatrix = new ExcelDataMatrix();

                            // 知
                            if (arryClassKnowAll2[0] < 0) { dtMatrix.score1 = string.Empty; }
                            else { dtMatrix.score1 = arryClassKnowAll2[0].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                            dtMatrix.score1J = ssTermJudgment2[0].ToString();
                            // 思
                            if (arryClassKnowAll2[1] < 0) { dtMatrix.score2 = string.Empty; }
                            else { dtMatrix.score2 = arryClassKnowAll2[1].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                            dtMatrix.score2J = ssTermJudgment2[1].ToString();
                            // 主
                            if (arryClassKnowAll2[2] < 0) { dtMatrix.score3 = string.Empty; }
                            else { dtMatrix.score3 = arryClassKnowAll2[2].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                            // 合
                            if (arryClassKnowAll2[3] < 0) { dtMatrix.scoreT = string.Empty; }
                            else { dtMatrix.scoreT = arryClassKnowAll2[3].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                            dtMatrix.scoreTJ = string.Empty;
                            ed.matrix.Add(dtMatrix);
                        }
                    }

                    // Each shown class ends with its average row, directly after its students.
                    if (addtiveClassRow != null)
                    {
                        _viewPointDataTable.Rows.Add(addtiveClassRow);
                    }
                    // dgHeight grows by 60 for every class with students. nClassCnt moves on only
                    // here, so the next class with students takes the next asAve column.
                    dgHeight += 60;
                    nClassCnt++;
                }
            }

            // 学年単位の学期評定合計＆評定算出*************************************
            // 年間・全クラス指定の場合
            if ((int)eSemester == 0 && sClass == CST_ALL_CLASS_STR)
            {
                // On a whole-year, all-class load the grade row is built from column classCount of
                // asAve. It becomes the last lSum and gSum entry, and gAve and gJudge are stored
                // for later loads.
                DataRow addtiveGradeRow = CreateGradeAverageRow(paramSpread, string.Empty);
                // When CreateGradeAverageRow returns null, no grade cells and no grade lSum or
                // gSum entries are made, but gAve and gJudge are still filled from asAve below.
                if (addtiveGradeRow != null)
                {
                    // 観点別評価入力データ追加
                    ExcelDataRow dtRow = new ExcelDataRow();
                    dtRow.cls = string.Empty;
                    dtRow.sex = string.Empty;
                    dtRow.number = string.Empty;
                    dtRow.name = "学年平均";
                    dtRow.kind1 = "知技";
                    dtRow.kind2 = "思判表";
                    dtRow.kind3 = "主体的";
                    dtRow.total = "合計";
                    ed.row.Add(dtRow);

                    int iRow = 0;
                    // 学期情報が指定されている場合()には、各観点別評価に学期別に表示する処理は必要なし
                    // １年間指定の場合のみ「７」「８」「９」各観点別評価に履修学期別に表示する処理を行う
                    List<SQliteDatabase.UserItemSetting> lstUserItemSettingForGrade = SQliteDatabase.AppMainManeger.GetInstance().GetList<SQliteDatabase.UserItemSetting>(new SQliteDatabase.UserItemSetting { Grade = grade, Subject = subjectNo });
                    // No term filter is applied because this branch only runs when eSemester is 0.
                    IEnumerable<SQliteDatabase.UserItemSetting> queryForGrade = from userSetting in lstUserItemSettingForGrade
                                                                                orderby userSetting.Semester ascending, userSetting.Unit
                                                                                select userSetting;
                    foreach (SQliteDatabase.UserItemSetting userSetting in queryForGrade)
                    {
                        // The term of each unit is read from _lstViewPointHeaderAndFullScoreInfo
                        // at the same index. That list must be in the same semester-then-unit
                        // order and at least as long as the unit list; a shorter list throws.
                        int nLowerTerm = _lstViewPointHeaderAndFullScoreInfo[iRow].Semester - 1;
                        int rowAve = arryClassName.Count();
                        int nCol = nLowerTerm + sAllTermNumber;
                        int nColIdx = sAllTermNumber + 3;
                        double[] arryGridAveAll = new double[] { 0, 0, 0, 0 };

                        // Grade unit averages divide the sums over all students of every class by
                        // the number of those students with a score.
                        arryGridAveAll[0] = CalcDisplayScore(asAve[iRow, rowAve].sKnowScore.sum, asAve[iRow, rowAve].sKnowScore.number);
                        arryGridAveAll[1] = CalcDisplayScore(asAve[iRow, rowAve].sThinScore.sum, asAve[iRow, rowAve].sThinScore.number);
                        arryGridAveAll[2] = CalcDisplayScore(asAve[iRow, rowAve].sSubjScore.sum, asAve[iRow, rowAve].sSubjScore.number);
                        arryGridAveAll[3] = CalcDisplayScore(asAve[iRow, rowAve].sTotaScore.sum, asAve[iRow, rowAve].sTotaScore.number);
                        string[] ssJudgment = MakeJudgmentDataD(arryGridAveAll[0], arryGridAveAll[1], arryGridAveAll[2], userSetting);

                        // 学年平均をテーブルに代入
                        AddViewPointDataToRowD(addtiveGradeRow, iRow + 1, paramSpread, arryGridAveAll, ssJudgment[2], ssJudgment);

                        if (addtiveGradeRow != null)
                        {
                            // ClosedXLExcel出力のために記憶する
                            ExcelDataMatrix dtMatrix = new ExcelDataMatrix();
                            // 知
                            if (arryGridAveAll[0] < 0) { dtMatrix.score1 = string.Empty; }
                            else { dtMatrix.score1 = arryGridAveAll[0].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                            dtMatrix.score1J = ssJudgment[0].ToString();
                            // 思
                            if (arryGridAveAll[1] < 0) { dtMatrix.score2 = string.Empty; }
                            else { dtMatrix.score2 = arryGridAveAll[1].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                            dtMatrix.score2J = ssJudgment[1].ToString();
                            // 主
                            if (arryGridAveAll[2] < 0) { dtMatrix.score3 = string.Empty; }
                            else { dtMatrix.score3 = arryGridAveAll[2].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                            // 合
                            if (arryGridAveAll[3] < 0) { dtMatrix.scoreT = string.Empty; }
                            else { dtMatrix.scoreT = arryGridAveAll[3].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                            dtMatrix.scoreTJ = string.Empty;
                            ed.matrix.Add(dtMatrix);
                        }

                        // 学年平均の総合観点別合計＆評定算出
                        if (0 < CalcJudgeScore(ssJudgment[0])) { asAve[iRow, rowAve].KnowJudge.sum = CalcJudgeScore(ssJudgment[0]); asAve[iRow, rowAve].KnowJudge.number = 1; }
                        // The unit-row judge cells hold one judgment score with count 1, which
                        // gJudge turns back into a judgment below; a judgment scoring 0 leaves the
                        // count at 0.
                        if (0 < CalcJudgeScore(ssJudgment[1])) { asAve[iRow, rowAve].ThinJudge.sum = CalcJudgeScore(ssJudgment[1]); asAve[iRow, rowAve].ThinJudge.number = 1; }
                        if (0 < CalcJudgeScore(ssJudgment[2])) { asAve[iRow, rowAve].SubjJudge.sum = CalcJudgeScore(ssJudgment[2]); asAve[iRow, rowAve].SubjJudge.number = 1; }

                        // The grade column repeats the class roll-up: unit averages are summed
                        // into its term and year rows, and positive averages are judged again and
                        // counted.
                        if (0 < asAve[iRow, rowAve].sKnowScore.number)
                        {
                            asAve[nCol, rowAve].sKnowScore.sum += CalcDisplayScore(asAve[iRow, rowAve].sKnowScore.sum, asAve[iRow, rowAve].sKnowScore.number);
                            asAve[nCol, rowAve].sTotaScore.sum += CalcDisplayScore(asAve[iRow, rowAve].sKnowScore.sum, asAve[iRow, rowAve].sKnowScore.number);
                            asAve[nColIdx, rowAve].sKnowScore.sum += CalcDisplayScore(asAve[iRow, rowAve].sKnowScore.sum, asAve[iRow, rowAve].sKnowScore.number);
                            asAve[nColIdx, rowAve].sTotaScore.sum += CalcDisplayScore(asAve[iRow, rowAve].sKnowScore.sum, asAve[iRow, rowAve].sKnowScore.number);
                            asAve[nCol, rowAve].sKnowScore.number += 1;
                            asAve[nCol, rowAve].sTotaScore.number += 1;
                            asAve[nColIdx, rowAve].sKnowScore.number += 1;
                            asAve[nColIdx, rowAve].sTotaScore.number += 1;
                        }
                        if (0 < asAve[iRow, rowAve].sThinScore.number)
                        {
                            asAve[nCol, rowAve].sThinScore.sum += CalcDisplayScore(asAve[iRow, rowAve].sThinScore.sum, asAve[iRow, rowAve].sThinScore.number);
                            asAve[nCol, rowAve].sTotaScore.sum += CalcDisplayScore(asAve[iRow, rowAve].sThinScore.sum, asAve[iRow, rowAve].sThinScore.number);
                            asAve[nColIdx, rowAve].sThinScore.sum += CalcDisplayScore(asAve[iRow, rowAve].sThinScore.sum, asAve[iRow, rowAve].sThinScore.number);
                            asAve[nColIdx, rowAve].sTotaScore.sum += CalcDisplayScore(asAve[iRow, rowAve].sThinScore.sum, asAve[iRow, rowAve].sThinScore.number);
                            asAve[nCol, rowAve].sThinScore.number += 1;
                            asAve[nCol, rowAve].sTotaScore.number += 1;
                            asAve[nColIdx, rowAve].sThinScore.number += 1;
                            asAve[nColIdx, rowAve].sTotaScore.number += 1;
                        }
                        if (0 < asAve[iRow, rowAve].sSubjScore.number)
                        {
                            asAve[nCol, rowAve].sSubjScore.sum += CalcDisplayScore(asAve[iRow, rowAve].sSubjScore.sum, asAve[iRow, rowAve].sSubjScore.number);
                            asAve[nCol, rowAve].sTotaScore.sum += CalcDisplayScore(asAve[iRow, rowAve].sSubjScore.sum, asAve[iRow, rowAve].sSubjScore.number);
                            asAve[nColIdx, rowAve].sSubjScore.sum += CalcDisplayScore(asAve[iRow, rowAve].sSubjScore.sum, asAve[iRow, rowAve].sSubjScore.number);
                            asAve[nColIdx, rowAve].sTotaScore.sum += CalcDisplayScore(asAve[iRow, rowAve].sSubjScore.sum, asAve[iRow, rowAve].sSubjScore.number);
                            asAve[nCol, rowAve].sSubjScore.number += 1;
                            asAve[nCol, rowAve].sTotaScore.number += 1;
                            asAve[nColIdx, rowAve].sSubjScore.number += 1;
                            asAve[nColIdx, rowAve].sTotaScore.number += 1;
                        }

                        if (0 < CalcDisplayScore(asAve[iRow, rowAve].sKnowScore.sum, asAve[iRow, rowAve].sKnowScore.number))
                        {
                            asAve[nCol, rowAve].KnowJudge.sum += CalcJudgeScore(MakeJudgmentDataD(1, CalcDisplayScore(asAve[iRow, rowAve].sKnowScore.sum, asAve[iRow, rowAve].sKnowScore.number), userSetting));
                            asAve[nColIdx, rowAve].KnowJudge.sum += CalcJudgeScore(MakeJudgmentDataD(1, CalcDisplayScore(asAve[iRow, rowAve].sKnowScore.sum, asAve[iRow, rowAve].sKnowScore.number), userSetting));
                            asAve[nCol, rowAve].KnowJudge.number += 1;
                            asAve[nColIdx, rowAve].KnowJudge.number += 1;
                        }
                        if (0 < CalcDisplayScore(asAve[iRow, rowAve].sThinScore.sum, asAve[iRow, rowAve].sThinScore.number))
                        {
                            asAve[nCol, rowAve].ThinJudge.sum += CalcJudgeScore(MakeJudgmentDataD(2, CalcDisplayScore(asAve[iRow, rowAve].sThinScore.sum, asAve[iRow, rowAve].sThinScore.number), userSetting));
                            asAve[nColIdx, rowAve].ThinJudge.sum += CalcJudgeScore(MakeJudgmentDataD(2, CalcDisplayScore(asAve[iRow, rowAve].sThinScore.sum, asAve[iRow, rowAve].sThinScore.number), userSetting));
                            asAve[nCol, rowAve].ThinJudge.number += 1;
                            asAve[nColIdx, rowAve].ThinJudge.number += 1;
                        }
                        if (0 < CalcDisplayScore(asAve[iRow, rowAve].sSubjScore.sum, asAve[iRow, rowAve].sSubjScore.number))
                        {
                            asAve[nCol, rowAve].SubjJudge.sum += CalcJudgeScore(MakeJudgmentDataD(3, CalcDisplayScore(asAve[iRow, rowAve].sSubjScore.sum, asAve[iRow, rowAve].sSubjScore.number), userSetting));
                            asAve[nColIdx, rowAve].SubjJudge.sum += CalcJudgeScore(MakeJudgmentDataD(3, CalcDisplayScore(asAve[iRow, rowAve].sSubjScore.sum, asAve[iRow, rowAve].sSubjScore.number), userSetting));
                            asAve[nCol, rowAve].SubjJudge.number += 1;
                            asAve[nColIdx, rowAve].SubjJudge.number += 1;
                        }

                        // iRow is also the index into the header list used for nLowerTerm, so both
                        // lists must step together.
                        iRow = iRow + 1;
                    }

                    int iiStartTerm = 0;
                    int iiEndTerm = _lstViewPointHeaderAndFullScoreInfo.Count;
                    SetTerminateColHeaderRange(out iiStartTerm, out iiEndTerm);

                    // Grade term cells, like the class ones, show summed unit averages divided by
                    // 1, judged with the numbers of judged units per viewpoint.
                    for (int ii = iiStartTerm; ii < iiEndTerm; ii++)
                    {
                        // 学年の学期平均を求める処理
                        int rowAve = arryClassName.Count();
                        int iterAve = ii + sAllTermNumber;
                        double[] arryGridAveAll = new double[] { 0, 0, 0, 0 };
                        arryGridAveAll[0] = CalcDisplayScore(asAve[iterAve, rowAve].sKnowScore.sum, 1);
                        arryGridAveAll[1] = CalcDisplayScore(asAve[iterAve, rowAve].sThinScore.sum, 1);
                        arryGridAveAll[2] = CalcDisplayScore(asAve[iterAve, rowAve].sSubjScore.sum, 1);
                        arryGridAveAll[3] = CalcDisplayScore(asAve[iterAve, rowAve].sTotaScore.sum, 1);

                        double[] arrayGridTotalForJudge = new double[3];
                        arrayGridTotalForJudge[0] = arryGridAveAll[0];
                        arrayGridTotalForJudge[1] = arryGridAveAll[1];
                        arrayGridTotalForJudge[2] = arryGridAveAll[2];
                        int[] arryGridTotalNumber = new int[3];
                        arryGridTotalNumber[0] = asAve[iterAve, rowAve].KnowJudge.number;
                        arryGridTotalNumber[1] = asAve[iterAve, rowAve].ThinJudge.number;
                        arryGridTotalNumber[2] = asAve[iterAve, rowAve].SubjJudge.number;

                        string[] ssTermJudgment = MakeTerminateJudgmentDataD2(ii + 1, arrayGridTotalForJudge, arryGridTotalNumber);

                        // 学年平均をテーブルに代入
                        AddViewPointDataToRowD(addtiveGradeRow, _lstViewPointHeaderAndFullScoreInfo.Count + ii - iiStartTerm + 1, paramSpread, arryGridAveAll, ssTermJudgment[2], ssTermJudgment);

                        if (addtiveGradeRow != null)
                        {
                            // ClosedXLExcel出力のために記憶する
                            ExcelDataMatrix dtMatrix = new ExcelDataMatrix();
                            // 知
                            if (arryGridAveAll[0] < 0) { dtMatrix.score1 = string.Empty; }
                            else { dtMatrix.score1 = arryGridAveAll[0].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                            dtMatrix.score1J = ssTermJudgment[0].ToString();
                            // 思
                            if (arryGridAveAll[1] < 0) { dtMatrix.score2 = string.Empty; }
                            else { dtMatrix.score2 = arryGridAveAll[1].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                            dtMatrix.score2J = ssTermJudgment[1].ToString();
                            // 主
                            if (arryGridAveAll[2] < 0) { dtMatrix.score3 = string.Empty; }
                            else { dtMatrix.score3 = arryGridAveAll[2].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                            // 合
                            if (arryGridAveAll[3] < 0) { dtMatrix.scoreT = string.Empty; }
                            else { dtMatrix.scoreT = arryGridAveAll[3].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                            dtMatrix.scoreTJ = string.Empty;
                            ed.matrix.Add(dtMatrix);
                        }
                    }

                    {
                        // The grade year cell comes from the year row of column classCount. Its
                        // values and judgments become the final lSum and gSum entry, after every
                        // class.
                        double[] arrayClassTotalForJudge2 = new double[3];
                        int[] arryClassTotalNumber2 = new int[3];
                        double[] arryClassKnowAll2 = new double[] { 0, 0, 0, 0 };
                        int rowAve2 = arryClassName.Count();
                        int iiEndCol = sAllTermNumber + 3;
                        arryClassKnowAll2[0] = CalcDisplayScore(asAve[iiEndCol, rowAve2].sKnowScore.sum, 1);
                        arryClassKnowAll2[1] = CalcDisplayScore(asAve[iiEndCol, rowAve2].sThinScore.sum, 1);
                        arryClassKnowAll2[2] = CalcDisplayScore(asAve[iiEndCol, rowAve2].sSubjScore.sum, 1);
                        arryClassKnowAll2[3] = CalcDisplayScore(asAve[iiEndCol, rowAve2].sTotaScore.sum, 1);
                        arrayClassTotalForJudge2[0] = arryClassKnowAll2[0];
                        arrayClassTotalForJudge2[1] = arryClassKnowAll2[1];
                        arrayClassTotalForJudge2[2] = arryClassKnowAll2[2];
                        arryClassTotalNumber2[0] = asAve[iiEndCol, rowAve2].KnowJudge.number;
                        arryClassTotalNumber2[1] = asAve[iiEndCol, rowAve2].ThinJudge.number;
                        arryClassTotalNumber2[2] = asAve[iiEndCol, rowAve2].SubjJudge.number;
                        string[] ssTermJudgment2 = MakeTerminateJudgmentDataD2(0, arrayClassTotalForJudge2, arryClassTotalNumber2);

                        // 学年平均をテーブルに代入
                        AddViewPointDataToRowD(addtiveGradeRow, _lstViewPointHeaderAndFullScoreInfo.Count - iiStartTerm + iiEndTerm + 1, paramSpread, arryClassKnowAll2, ssTermJudgment2[2], ssTermJudgment2);

                        if (addtiveGradeRow != null)
                        {
                            // ClosedXLExcel出力のために記憶する
                            ExcelDataMatrix dtMatrix = new ExcelDataMatrix();

                            // 知
                            if (arryClassKnowAll2[0] < 0) { dtMatrix.score1 = string.Empty; }
                            else { dtMatrix.score1 = arryClassKnowAll2[0].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                            dtMatrix.score1J = ssTermJudgment2[0].ToString();
                            // 思
                            if (arryClassKnowAll2[1] < 0) { dtMatrix.score2 = string.Empty; }
                            else { dtMatrix.score2 = arryClassKnowAll2[1].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                            dtMatrix.score2J = ssTermJudgment2[1].ToString();
                            // 主
                            if (arryClassKnowAll2[2] < 0) { dtMatrix.score3 = string.Empty; }
                            else { dtMatrix.score3 = arryClassKnowAll2[2].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                            // 合
                            if (arryClassKnowAll2[3] < 0) { dtMatrix.scoreT = string.Empty; }
                            else { dtMatrix.scoreT = arryClassKnowAll2[3].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                            dtMatrix.scoreTJ = string.Empty;
                            ed.matrix.Add(dtMatrix);
                        }

                        // ClosedXLExcel出力のために記憶する
                        lSum.Add(new SumScore()
                        {
                            sKnowScore = arryClassKnowAll2[0],
                            sThinScore = arryClassKnowAll2[1],
                            sSubjScore = arryClassKnowAll2[2],
                            sTotaScore = arryClassKnowAll2[3],
                            KnowJudge = ssTermJudgment2[0],
                            ThinJudge = ssTermJudgment2[1],
                            SubjJudge = ssTermJudgment2[2],
                        });
                        // 年間合計を記憶用
                        gSum.Add(new SumScore()
                        {
                            sKnowScore = arryClassKnowAll2[0],
                            sThinScore = arryClassKnowAll2[1],
                            sSubjScore = arryClassKnowAll2[2],
                            sTotaScore = arryClassKnowAll2[3],
                            KnowJudge = ssTermJudgment2[0],
                            ThinJudge = ssTermJudgment2[1],
                            SubjJudge = ssTermJudgment2[2],
                        });

                        // The grade row is added, and dgHeight raised, only when the row exists.
                        _viewPointDataTable.Rows.Add(addtiveGradeRow);
                        dgHeight += 60;
                    }
                }

                // 学年平均・評定を記憶する
                gAve = new double[sAllTermNumber + 4, 4];
                // gAve (four values) and gJudge (three judgments) share the asAve row layout: unit
                // positions, then terms 1 to 3, then the year, all taken from the grade column.
                // They are replaced on every whole-year, all-class load and are what later term or
                // partial loads show in their grade row.
                gJudge = new string[sAllTermNumber + 4, 3];
                for (int row = 0; row < sAllTermNumber + 4; row++)
                {
                    for (int col = 0; col < 3; col++)
                    {
                        gJudge[row, col] = "";
                    }
                }
                // 単元ごと
                for (int row = 0; row < sAllTermNumber; row++)
                {
                    // Unit rows divide by the number of students with a score and turn the single
                    // stored judgment score, with its count of 0 or 1, back into a judgment.
                    int clsAve = arryClassName.Count();
                    gAve[row, 0] = CalcDisplayScore(asAve[row, clsAve].sKnowScore.sum, asAve[row, clsAve].sKnowScore.number);
                    gAve[row, 1] = CalcDisplayScore(asAve[row, clsAve].sThinScore.sum, asAve[row, clsAve].sThinScore.number);
                    gAve[row, 2] = CalcDisplayScore(asAve[row, clsAve].sSubjScore.sum, asAve[row, clsAve].sSubjScore.number);
                    gAve[row, 3] = CalcDisplayScore(asAve[row, clsAve].sTotaScore.sum, asAve[row, clsAve].sTotaScore.number);
                    gJudge[row, 0] = MakeTerminateJudgmentDataD(asAve[row, clsAve].KnowJudge.sum, asAve[row, clsAve].KnowJudge.number);
                    gJudge[row, 1] = MakeTerminateJudgmentDataD(asAve[row, clsAve].ThinJudge.sum, asAve[row, clsAve].ThinJudge.number);
                    gJudge[row, 2] = MakeTerminateJudgmentDataD(asAve[row, clsAve].SubjJudge.sum, asAve[row, clsAve].SubjJudge.number);
                }
                // 学期・年間
                for (int row = sAllTermNumber; row < sAllTermNumber + 4; row++)
                {
                    // Term and year rows divide by 1, so gAve holds summed unit averages there,
                    // and gJudge judges the summed judgment scores by the number of judged units.
                    int clsAve = arryClassName.Count();
                    gAve[row, 0] = CalcDisplayScore(asAve[row, clsAve].sKnowScore.sum, 1);
                    gAve[row, 1] = CalcDisplayScore(asAve[row, clsAve].sThinScore.sum, 1);
                    gAve[row, 2] = CalcDisplayScore(asAve[row, clsAve].sSubjScore.sum, 1);
                    gAve[row, 3] = CalcDisplayScore(asAve[row, clsAve].sTotaScore.sum, 1);
                    gJudge[row, 0] = MakeTerminateJudgmentDataD(asAve[row, clsAve].KnowJudge.sum, asAve[row, clsAve].KnowJudge.number);
                    gJudge[row, 1] = MakeTerminateJudgmentDataD(asAve[row, clsAve].ThinJudge.sum, asAve[row, clsAve].ThinJudge.number);
                    gJudge[row, 2] = MakeTerminateJudgmentDataD(asAve[row, clsAve].SubjJudge.sum, asAve[row, clsAve].SubjJudge.number);
                }
                // The whole-year, all-class load ends here. Its grade row was already added in the
                // block above.
                return;
            }
            else
            {
                // On any other load the grade row is not computed from this load's data. Every
                // cell comes from gAve and gJudge of the last whole-year, all-class load, which
                // are read directly; a null gAve or gJudge throws.
                DataRow addtiveGradeRow = CreateGradeAverageRow(paramSpread, string.Empty);
                if (addtiveGradeRow != null)
                {
                    // 観点別評価入力データ追加
                    ExcelDataRow dtRow = new ExcelDataRow();
                    dtRow.cls = string.Empty;
                    dtRow.sex = string.Empty;
                    dtRow.number = string.Empty;
                    dtRow.name = "学年平均";
                    dtRow.kind1 = "知技";
                    dtRow.kind2 = "思判表";
                    dtRow.kind3 = "主体的";
                    dtRow.total = "合計";
                    ed.row.Add(dtRow);
                }

                // Both value arrays are reused across cells. Each cell overwrites all four slots
                // before use, so nothing carries over.
                double[] arryGradeKnowAll = new double[] { 0, 0, 0, 0 };
                double[] arryGradeKnowAll2 = new double[] { 0, 0, 0, 0 };
                int j = 0;

                for (int ii = 0; ii < _lstViewPointHeaderAndFullScoreInfo.Count; ii++)
                {
                    // JudgeSaveCheckBoxInfoNumber turns the header's unit name into the row index
                    // used for gAve and gJudge. The stored grade judgments are shown as they are.
                    j = JudgeSaveCheckBoxInfoNumber(_lstViewPointHeaderAndFullScoreInfo[ii].UnitName);

                    arryGradeKnowAll[0] = gAve[j, 0];
                    arryGradeKnowAll[1] = gAve[j, 1];
                    arryGradeKnowAll[2] = gAve[j, 2];
                    arryGradeKnowAll[3] = gAve[j, 3];
                    // Only the first three slots of yearInd are used, and they are overwritten for
                    // every cell.
                    yearInd[0] = gJudge[j, 0];
                    yearInd[1] = gJudge[j, 1];
                    yearInd[2] = gJudge[j, 2];

                    // Unit cells take positions 1 to header count, the same columns the student
                    // unit cells use.
                    AddViewPointDataToRowD(addtiveGradeRow, ii + 1, paramSpread, arryGradeKnowAll, yearInd[2], yearInd);

                    if (addtiveGradeRow != null)
                    {
                        // ClosedXLExcel出力のために記憶する
                        ExcelDataMatrix dtMatrix = new ExcelDataMatrix();
                        // 知
                        if (arryGradeKnowAll[0] < 0) { dtMatrix.score1 = string.Empty; }
                        else { dtMatrix.score1 = arryGradeKnowAll[0].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                        dtMatrix.score1J = yearInd[0].ToString();
                        // 思
                        if (arryGradeKnowAll[1] < 0) { dtMatrix.score2 = string.Empty; }
                        else { dtMatrix.score2 = arryGradeKnowAll[1].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                        dtMatrix.score2J = yearInd[1].ToString();
                        // 主
                        if (arryGradeKnowAll[2] < 0) { dtMatrix.score3 = string.Empty; }
                        else { dtMatrix.score3 = arryGradeKnowAll[2].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                        // 合
                        if (arryGradeKnowAll[3] < 0) { dtMatrix.scoreT = string.Empty; }
                        else { dtMatrix.scoreT = arryGradeKnowAll[3].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                        dtMatrix.scoreTJ = string.Empty;
                        ed.matrix.Add(dtMatrix);
                    }
                }

                int iiStartTerm = 0;
                int iiEndTerm = _lstViewPointHeaderAndFullScoreInfo.Count;
                SetTerminateColHeaderRange(out iiStartTerm, out iiEndTerm);

                // Each term cell finds its gAve row through the name at schName[ii] and shows the
                // stored grade figures for that term.
                for (int ii = iiStartTerm; ii < iiEndTerm; ii++)
                {
                    // 学期ごとの学年平均
                    j = JudgeSaveCheckBoxInfoNumber(schName[ii]);

                    arryGradeKnowAll2[0] = gAve[j, 0];
                    arryGradeKnowAll2[1] = gAve[j, 1];
                    arryGradeKnowAll2[2] = gAve[j, 2];
                    arryGradeKnowAll2[3] = gAve[j, 3];

                    // The judgment array for the term cell is worked out again from the stored
                    // values, with term ii + 1 and counts of 1. The third stored judgment from
                    // gJudge is passed on its own, and the export entry uses the worked-out
                    // judgments.
                    string[] ssTermJudgment = MakeTerminateJudgmentDataD2(ii + 1, new double[] { arryGradeKnowAll2[0], arryGradeKnowAll2[1], arryGradeKnowAll2[2] }, new int[] { 1, 1, 1 });

                    yearInd[0] = gJudge[j, 0];
                    yearInd[1] = gJudge[j, 1];
                    yearInd[2] = gJudge[j, 2];

                    AddViewPointDataToRowD(addtiveGradeRow, _lstViewPointHeaderAndFullScoreInfo.Count + ii - iiStartTerm + 1, paramSpread, arryGradeKnowAll2, yearInd[2], ssTermJudgment);

                    if (addtiveGradeRow != null)
                    {
                        // ClosedXLExcel出力のために記憶する
                        ExcelDataMatrix dtMatrix = new ExcelDataMatrix();
                        // 知
                        if (arryGradeKnowAll2[0] < 0) { dtMatrix.score1 = string.Empty; }
                        else { dtMatrix.score1 = arryGradeKnowAll2[0].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                        dtMatrix.score1J = ssTermJudgment[0].ToString();
                        // 思
                        if (arryGradeKnowAll2[1] < 0) { dtMatrix.score2 = string.Empty; }
                        else { dtMatrix.score2 = arryGradeKnowAll2[1].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                        dtMatrix.score2J = ssTermJudgment[1].ToString();
                        // 主
                        if (arryGradeKnowAll2[2] < 0) { dtMatrix.score3 = string.Empty; }
                        else { dtMatrix.score3 = arryGradeKnowAll2[2].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                        // 合
                        if (arryGradeKnowAll2[3] < 0) { dtMatrix.scoreT = string.Empty; }
                        else { dtMatrix.scoreT = arryGradeKnowAll2[3].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                        dtMatrix.scoreTJ = string.Empty;
                        ed.matrix.Add(dtMatrix);
                    }
                }

                // 年間の学年平均
                j = JudgeSaveCheckBoxInfoNumber(schName[3]);

                // schName[3] selects the year row. Its stored values are judged again with term 0
                // and counts of 1 for the cell and the export, and the stored third judgment is
                // passed on its own.
                arryGradeKnowAll2[0] = gAve[j, 0];
                arryGradeKnowAll2[1] = gAve[j, 1];
                arryGradeKnowAll2[2] = gAve[j, 2];
                arryGradeKnowAll2[3] = gAve[j, 3];

                string[] ssYearJudgment = MakeTerminateJudgmentDataD2(0, new double[] { arryGradeKnowAll2[0], arryGradeKnowAll2[1], arryGradeKnowAll2[2] }, new int[] { 1, 1, 1 });

                yearInd[0] = gJudge[j, 0];
                yearInd[1] = gJudge[j, 1];
                yearInd[2] = gJudge[j, 2];

                // The year position is header count - iiStartTerm + iiEndTerm + 1, the same column
                // as the class and student year cells.
                AddViewPointDataToRowD(addtiveGradeRow, _lstViewPointHeaderAndFullScoreInfo.Count - iiStartTerm + iiEndTerm + 1, paramSpread, arryGradeKnowAll2, yearInd[2], ssYearJudgment);

                if (addtiveGradeRow != null)
                {
                    // ClosedXLExcel出力のために記憶する
                    ExcelDataMatrix dtMatrix = new ExcelDataMatrix();
                    // 知
                    if (arryGradeKnowAll2[0] < 0) { dtMatrix.score1 = string.Empty; }
                    else { dtMatrix.score1 = arryGradeKnowAll2[0].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                    dtMatrix.score1J = ssYearJudgment[0].ToString();
                    // 思
                    if (arryGradeKnowAll2[1] < 0) { dtMatrix.score2 = string.Empty; }
                    else { dtMatrix.score2 = arryGradeKnowAll2[1].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                    dtMatrix.score2J = ssYearJudgment[1].ToString();
                    // 主
                    if (arryGradeKnowAll2[2] < 0) { dtMatrix.score3 = string.Empty; }
                    else { dtMatrix.score3 = arryGradeKnowAll2[2].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                    // 合
                    if (arryGradeKnowAll2[3] < 0) { dtMatrix.scoreT = string.Empty; }
                    else { dtMatrix.scoreT = arryGradeKnowAll2[3].ToString("F1"); }// "F1"を付けて少数第一位まで表示
                    dtMatrix.scoreTJ = string.Empty;
                    ed.matrix.Add(dtMatrix);
                }

                // The grade row is added last, after every class row of this load.
                if (addtiveGradeRow != null)
                {
                    _viewPointDataTable.Rows.Add(addtiveGradeRow);
                }
                dgHeight += 60;
            }
        }
    }
}
