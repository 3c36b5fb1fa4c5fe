/*
 * Builds the rows of the viewpoint spreadsheet's DataTable and turns viewpoint scores into A/B/C
 * judgments. Scores are read per student for tab 1 and tab 2 and a print type, with -1 carried
 * through as the no-data marker until the row builders skip it. Judgments compare a score against
 * an A/B and a B/C boundary, taken from print settings (80 and 50 when none apply) or from
 * per-semester borders and maximum scores. CreateNewRow and the CreateAverageRow overloads return
 * detached rows, or null when the matching display flag is off, and AddViewPointDataToRow(D) fill
 * numbered columns such as HPKnowledge001 in them. Small helpers clamp, total and average scores,
 * turn judgments into points, pick background brushes, and reach realized DataGrid rows and visual
 * children.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Lorrelix.DBIO;
using Lorrelix.Common;
using Lorrelix.View.SubT2;
using Lorrelix.Dialog;
using SQliteDatabase;

namespace Lorrelix.View
{
    /// <summary>
    /// ViewpointSpreadsheetWprint.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewpointSpreadsheetWprint : UserControl
    {
        /// <summary>
        /// クラス名が友達の中に存在するかどうか
        /// </summary>
        private bool IsClassNmaeValid(string className, string[] classNameArray)
        {
            // Ordinal, case-sensitive match against each entry; an empty array yields false, and
            // the method returns at the first hit, so duplicates in the array make no difference.
            foreach (string cName in classNameArray)
            {
                if (className == cName)
                {
                    //このクラスの学生は存在する( 孤立しているクラスには片方しか学生がいないかもしれない。)
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 観点別評価知技の件数を得る
        /// </summary>
        private int[] GetScoreForHyoukaKT(int studentId, int grade, int subjectNo, ViewPointHeaderAndFullScoreInfo headerInfo)
        {
            // Print type 2 selects the evaluation print; the result is {tab 1 sum, tab 2 sum,
            // combined}, each -1 when missing, and it is passed on as hData.
            int[] retData = GetScoreFromWprintData(2, studentId, grade, subjectNo, headerInfo);
            return retData;
        }

        /// <summary>
        /// 観点別評価確認の件数を得る
        /// </summary>
        private int[] GetScoreForKakuninKT(int studentId, int grade, int subjectNo, ViewPointHeaderAndFullScoreInfo headerInfo)
        {
            // Same triple as the evaluation print but for print type 3; it reaches the KP columns
            // as kData.
            int[] retData = GetScoreFromWprintData(3, studentId, grade, subjectNo, headerInfo);
            return retData;
        }

        /// <summary>
        /// Queries tab 1 and tab 2 separately and keeps only the first value of each list, so -1
        /// survives as "no data" when a list is empty. The combined value adds whichever sides
        /// exist: T=40 and K=25 give 65, T=40 with K missing gives 40, and both missing stays -1.
        /// Index 0 lands in HPKnowledge and index 1 in HPThinking through AddViewPointDataToRow.
        /// </summary>
        private int[] GetScoreFromWprintData(int printType, int studentId, int grade, int subjectNo, ViewPointHeaderAndFullScoreInfo headerInfo)
        {
            int tabNo = 1;
            List<int> scoreList = DBOperation.GetScoreByViewPoint(studentId, tabNo, grade, subjectNo, headerInfo.Semester, 0, printType);
            int sumT = -1;
            if (0 < scoreList.Count)
            {
                sumT = scoreList[0];
            }

            tabNo = 2;
            // The tab 2 value becomes index 1 of the result, the thinking column.
            scoreList = DBOperation.GetScoreByViewPoint(studentId, tabNo, grade, subjectNo, headerInfo.Semester, 0, printType);
            int sumK = -1;
            if (0 < scoreList.Count)
            {
                sumK = scoreList[0];
            }

            int sumA = -1;
            if (sumT != -1 && sumK != -1)
            {
                sumA = sumT + sumK;
            }
            else if (sumT != -1 && sumK == -1)
            {
                sumA = sumT;
            }
            else if (sumT == -1 && sumK != -1)
            {
                sumA = sumK;
            }
            return new int[] { sumT, sumK, sumA };
        }

        /// <summary>
        /// Takes the first sensitive-score entry of type 2 and keeps it only if it is a plain grade
        /// letter; an empty list or any other value returns an empty string, which makes
        /// AddViewPointDataToRow skip the HPSensitive column.
        /// </summary>
        private string GetScoreForHyoukaS(int studentId, int grade, int subjectNo, ViewPointHeaderAndFullScoreInfo headerInfo)
        {
            int sensitiveType = 2;
            List<string> hSyuList = DBOperation.GetSensitiveScore(studentId, grade, subjectNo, headerInfo.Semester, 0, sensitiveType);
            string retStr = string.Empty;
            if (0 < hSyuList.Count)
            {
                // The comparison is exact and case-sensitive, so "a" or " A" is rejected.
                if (hSyuList[0] == "A" || hSyuList[0] == "B" || hSyuList[0] == "C")
                {
                    retStr = hSyuList[0];
                }
            }
            return retStr;
        }

        /// <summary>
        /// 観点別評価 知の三値を算出する
        /// </summary>
        private string[] MakeJudgmentData(int hChiVal, int hShiVal, string hSyuVal, ViewPointHeaderAndFullScoreInfo headerInfo)
        {
            // Empty strings mean "no judgment"; AddViewPointDataToRow writes a JD column only for
            // a non-empty entry.
            string[] jData = new string[3] { string.Empty, string.Empty, string.Empty };

            // Index 0 of each pair is the A/B boundary and index 1 the B/C boundary, both
            // inclusive. With 80/50 a score of 65 gives "B", 80 gives "A" and 49 gives "C". A
            // score of -1 or a zero full score for that viewpoint leaves the judgment empty.
            int[] chiInfo = GetABCBoundaryValue(1, headerInfo);
            int[] shiInfo = GetABCBoundaryValue(2, headerInfo);

            //値がある場合に判断置かいに配置
            if (-1 < hChiVal && headerInfo.FullScoreHyoukaKnowledge != 0)
            {
                if (hChiVal >= chiInfo[0])
                {
                    jData[0] = "A";
                }
                else if (hChiVal >= chiInfo[1])
                {
                    jData[0] = "B";
                }
                else
                {
                    jData[0] = "C";
                }
            }
            if (-1 < hShiVal && headerInfo.FullScoreHyoukaThinking != 0)
            {
                if (hShiVal >= shiInfo[0])
                {
                    jData[1] = "A";
                }
                else if (hShiVal >= shiInfo[1])
                {
                    jData[1] = "B";
                }
                else
                {
                    jData[1] = "C";
                }
            }
            // The third judgment is not computed here; the sensitive grade passes through
            // unchanged.
            jData[2] = hSyuVal;

            return jData;
        }

        /// <summary>
        /// 観点別評価 知の三値を算出する
        /// </summary>
        private string[] MakeJudgmentDataD(double hChiVal, double hShiVal, string hSyuVal, ViewPointHeaderAndFullScoreInfo headerInfo)
        {
            // Double counterpart of MakeJudgmentData with the same boundaries and A/B/C rule, but
            // the no-data test is 0 <= value, so any negative value, not only -1, leaves the
            // judgment empty.
            string[] jData = new string[3] { string.Empty, string.Empty, string.Empty };

            int[] chiInfo = GetABCBoundaryValue(1, headerInfo);
            int[] shiInfo = GetABCBoundaryValue(2, headerInfo);

            //値がある場合に判断置かいに配置
            if (0 <= hChiVal && headerInfo.FullScoreHyoukaKnowledge != 0)
            {
                if (hChiVal >= chiInfo[0])
                {
                    jData[0] = "A";
                }
                else if (hChiVal >= chiInfo[1])
                {
                    jData[0] = "B";
                }
                else
                {
                    jData[0] = "C";
                }
            }
            if (0 <= hShiVal && headerInfo.FullScoreHyoukaThinking != 0)
            {
                if (hShiVal >= shiInfo[0])
                {
                    jData[1] = "A";
                }
                else if (hShiVal >= shiInfo[1])
                {
                    jData[1] = "B";
                }
                else
                {
                    jData[1] = "C";
                }
            }
            jData[2] = hSyuVal;

            return jData;
        }

        /// <summary>
        /// 観点別評価 知の三値を算出する
        /// </summary>
        private string MakeJudgmentDataD(int kind, double data, ViewPointHeaderAndFullScoreInfo headerInfo)
        {
            // Single-viewpoint form: kind 1 uses the knowledge full score and boundaries, kind 2
            // the thinking ones, and any other kind gets a zero full score and so an empty result.
            string retDataString = string.Empty;

            int flScore = 0;
            switch (kind)
            {
                case 1:
                    flScore = headerInfo.FullScoreHyoukaKnowledge;
                    break;
                case 2:
                    flScore = headerInfo.FullScoreHyoukaThinking;
                    break;
                default:
                    flScore = 0;
                    break;
            }

            int[] kindInfo = GetABCBoundaryValue(kind, headerInfo);

            // E.g. kind 2 and data 50.0 with boundaries 80/50 give "B", because the lower boundary
            // is inclusive.
            if (0 <= data && flScore != 0)
            {
                if (data >= kindInfo[0])
                {
                    retDataString = "A";
                }
                else if (data >= kindInfo[1])
                {
                    retDataString = "B";
                }
                else
                {
                    retDataString = "C";
                }
            }
            return retDataString;
        }

        /// <summary>
        /// 観点別評価 知の三値を算出する
        /// </summary>
        private string[] MakeTerminateJudgmentDataD2(int semester, double[] score, int[] number)
        {
            // number holds the counts for knowledge, thinking and attitude, and a zero count
            // leaves that judgment empty. semester must be a key of both maxScores and
            // termBorders, and each inner dictionary needs keys 1 and 2, or the lookups throw
            // KeyNotFoundException.
            string[] jData = new string[3] { string.Empty, string.Empty, string.Empty };
            Dictionary<int, int> maxScore = this.maxScores[semester];
            Dictionary<int, BorderScore> bScore = this.termBorders[semester];

            //値がある場合に判断置かいに配置
            if (0 < number[0])
            {
                //知技
                int mScore1 = maxScore[1];
                BorderScore bScore1 = bScore[1];
                // Turns the raw sum into a percentage of the semester maximum before comparing it
                // with the borders: 42 out of 60 gives 70, which is "B" against AB 80 and BC 50.
                double dsScore1 = (score[0] * 100) / mScore1;
                if (dsScore1 >= bScore1.AB)
                {
                    jData[0] = "A";
                }
                else if (dsScore1 >= bScore1.BC)
                {
                    jData[0] = "B";
                }
                else
                {
                    jData[0] = "C";
                }
            }
            if (0 < number[1])
            {
                //思考判断表現
                int mScore2 = maxScore[2];
                BorderScore bScore2 = bScore[2];
                // Thinking uses maxScore[2] and border entry 2, in the same way as the knowledge
                // step.
                double dsScore2 = (score[1] * 100) / mScore2;
                if (dsScore2 >= bScore2.AB)
                {
                    jData[1] = "A";
                }
                else if (dsScore2 >= bScore2.BC)
                {
                    jData[1] = "B";
                }
                else
                {
                    jData[1] = "C";
                }
            }
            if (0 < number[2])
            {
                //主体的に取り組む態度(225、150  123)
                double ind = score[2] / (number[2] * 1.0);
                // The attitude value is an average, score divided by count, graded against the
                // CST_IND_JUDGE thresholds; a negative average falls through every branch and
                // leaves the judgment empty.
                if (CST_IND_JUDGE_A <= ind)
                {
                    jData[2] = "A";
                }
                else if (CST_IND_JUDGE_B <= ind)
                {
                    jData[2] = "B";
                }
                else if (0 <= ind)
                {
                    jData[2] = "C";
                }
            }
            return jData;
        }

        /// <summary>
        /// 観点別評価 判断を判定する
        /// </summary>
        private string MakeTerminateJudgmentDataD(double score, int number)
        {
            // Attitude-only form of the third judgment in MakeTerminateJudgmentDataD2: a zero or
            // negative count returns an empty string, otherwise score / number is graded against
            // CST_IND_JUDGE_A and CST_IND_JUDGE_B.
            string jData = string.Empty;
            if (0 < number)
            {
                //主体的に取り組む態度(225、150  123)
                double ind = score / (number * 1.0);
                if (CST_IND_JUDGE_A <= ind)
                {
                    jData = "A";
                }
                else if (CST_IND_JUDGE_B <= ind)
                {
                    jData = "B";
                }
                else if (0 <= ind)
                {
                    jData = "C";
                }
            }
            return jData;
        }

        /// <summary>
        /// Returns four empty strings whatever the state.
        /// </summary>
        private string[] JudgeYearInd()
        {
            //固定は空
            return new string[] { "", "", "", "" };
        }

        /// <summary>
        /// Returns 80/50 for every viewType without reading any settings.
        /// </summary>
        private int[] GetABCBoundaryValue(int viewType)
        {
            int[] valInfo = { 80, 50 };
            return valInfo;
        }

        /// <summary>
        /// Starts from 80/50 and replaces the pair only when print settings are found for the
        /// header's unit order and basic data code. Values from all matched settings are summed and
        /// truncated to int, so a single match gives its own boundaries. viewType 1 reads the
        /// knowledge pair, 2 the thinking pair, and any other value keeps the defaults.
        /// </summary>
        private int[] GetABCBoundaryValue(int viewType, ViewPointHeaderAndFullScoreInfo headerInfo)
        {
            int[] valInfo = new int[2] { 80, 50 };
            //単位時間数と基本データコードから抽出条件を生成
            List<PrintSetting> psList = AppMainManeger.GetInstance().GetList<PrintSetting>(new PrintSetting() { UnitOrderDefault = headerInfo.UnitOrder, BasicDataCode = headerInfo.BasicCode });
            // An empty result keeps 80/50.
            if (0 < psList.Count)
            {
                switch (viewType)
                {
                    case 1:
                        valInfo[0] = (int)psList.Sum(s => s.AbBoundaryOfKnowledge);
                        valInfo[1] = (int)psList.Sum(s => s.BcBoundaryOfKnowledge);
                        break;
                    case 2:
                        valInfo[0] = (int)psList.Sum(s => s.AbBoundaryOfThinking);
                        valInfo[1] = (int)psList.Sum(s => s.BcBoundaryOfThinking);
                        break;
                    default:
                        valInfo[0] = 80;
                        valInfo[1] = 50;
                        break;
                }
            }
            return valInfo;
        }

        /// <summary>
        /// A null row, which CreateNewRow returns when student rows are hidden, is ignored. Column
        /// suffixes come from num with format "0##", so 7 gives "HPKnowledge007". Values of -1 and
        /// empty strings are skipped, leaving those cells as they were. The HP score columns are
        /// written whatever the flags are, while the sensitive, judgment and KP columns each depend
        /// on their own flag.
        /// </summary>
        private void AddViewPointDataToRow(DataRow row, int num, ParmViewpointSpreadsheet paramSpread, int[] hData, string hSyuVal, string[] jData, int[] kData)
        {
            if (row == null)
            {
                //null は戻す
                return;
            }
            string colName = "HPKnowledge" + num.ToString("0##");
            if (hData[0] != -1)
            {
                row[colName] = hData[0];
            }

            colName = "HPThinking" + num.ToString("0##");
            if (hData[1] != -1)
            {
                row[colName] = hData[1];
            }

            // The sensitive grade needs both the independent-display flag and a non-empty grade.
            if (paramSpread.DisplayIndependent && hSyuVal != string.Empty)
            {
                colName = "HPSensitive" + num.ToString("0##");
                row[colName] = hSyuVal;
            }

            if (hData[2] != -1)
            {
                colName = "HPTotal" + num.ToString("0##");
                row[colName] = hData[2];
            }

            // Only non-empty judgments are written, so a viewpoint without a score leaves its JD
            // cell untouched.
            if (paramSpread.DisplayABCJudgment)
            {
                //知技
                if(jData[0] != string.Empty) 
                {
                    colName = "JDKnowledge" + num.ToString("0##");
                    row[colName] = jData[0];
                }
                //思考判断表現
                if(jData[1] != string.Empty)
                {
                    colName = "JDThinking" + num.ToString("0##");
                    row[colName] = jData[1];
                }
                //知思以外
                if (paramSpread.DisplayIndependent && jData[2] != string.Empty)
                {
                    colName = "JDSensitive" + num.ToString("0##");
                    row[colName] = jData[2];
                }
            }

            // kData follows the same -1 convention and index order as hData.
            if (paramSpread.DisplayKakuninPrint)
            {
                if (kData[0] != -1)
                {
                    colName = "KPKnowledge" + num.ToString("0##");
                    row[colName] = kData[0];
                }

                if (kData[1] != -1)
                {
                    colName = "KPThinking" + num.ToString("0##");
                    row[colName] = kData[1];
                }

                if (kData[2] != -1)
                {
                    colName = "KPTotal" + num.ToString("0##");
                    row[colName] = kData[2];
                }
            }
        }

        /// <summary>
        /// Double counterpart of AddViewPointDataToRow with the same column rules, but scores are
        /// stored as "G4" text, e.g. 73.456 becomes "73.46", and only exactly -1.0 counts as
        /// missing.
        /// </summary>
        private void AddViewPointDataToRowD(DataRow row, int num, ParmViewpointSpreadsheet paramSpread, double[] hData, string hSyuVal, string[] jData, double[] kData)
        {
            if (row == null)
            {
                //null は戻す
                return;
            }
            string colName = "HPKnowledge" + num.ToString("0##");
            if (hData[0] != (-1.0))
            {
                row[colName] = hData[0].ToString("G4");
            }

            colName = "HPThinking" + num.ToString("0##");
            if (hData[1] != (-1.0))
            {
                row[colName] = hData[1].ToString("G4");
            }

            if (paramSpread.DisplayIndependent && hSyuVal != string.Empty)
            {
                colName = "HPSensitive" + num.ToString("0##");
                row[colName] = hSyuVal;
            }

            if (hData[2] != (-1.0))
            {
                colName = "HPTotal" + num.ToString("0##");
                row[colName] = hData[2].ToString("G4");
            }

            if (paramSpread.DisplayABCJudgment)
            {
                //知技
                if(jData[0] != string.Empty) 
                {
                    colName = "JDKnowledge" + num.ToString("0##");
                    row[colName] = jData[0];
                }
                //思考判断表現
                if(jData[1] != string.Empty)
                {
                    colName = "JDThinking" + num.ToString("0##");
                    row[colName] = jData[1];
                }
                //知思以外
                if (paramSpread.DisplayIndependent && jData[2] != string.Empty)
                {
                    colName = "JDSensitive" + num.ToString("0##");
                    row[colName] = jData[2];
                }
            }

            if (paramSpread.DisplayKakuninPrint)
            {
                if (kData[0] != (-1.0))
                {
                    colName = "KPKnowledge" + num.ToString("0##");
                    row[colName] = kData[0].ToString("G4");
                }

                if (kData[1] != (-1.0))
                {
                    colName = "KPThinking" + num.ToString("0##");
                    row[colName] = kData[1].ToString("G4");
                }

                if (kData[2] != (-1.0))
                {
                    colName = "KPTotal" + num.ToString("0##");
                    row[colName] = kData[2].ToString("G4");
                }
            }
        }

        /// <summary>
        /// Returns a detached row from _viewPointDataTable.NewRow, which the caller must add to the
        /// table. Gender 1 and 2 map to their two labels, and any other code, 0 included, maps to
        /// an empty string.
        /// </summary>
        private DataRow CreateNewRow(ParmViewpointSpreadsheet paramSpread, StudentInfo student, string className)
        {
            if (!paramSpread.DisplayStudentDisp)
            {
                //表示不要、すぐ抜ける
                return null;
            }
            DataRow row = _viewPointDataTable.NewRow();
            row["StudentId"] = student.StudentId;
            row["ClassName"] = className;
            switch (student.Gender)
            {
                case 0:
                    row["Gender"] = "";
                    break;
                case 1:
                    row["Gender"] = "男";
                    break;
                case 2:
                    row["Gender"] = "女";
                    break;
                default:
                    row["Gender"] = "";
                    break;
            }
            row["No"] = student.No;
            row["Name"] = student.Name;

            return row;
        }

        /// <summary>
        /// クラスの平均値レコードを作る
        /// </summary>
        private DataRow CreateClassAverageRow(AggregateViewPoint avpClass, ParmViewpointSpreadsheet paramSpread, string className)
        {
            // averageType 1 selects the class-average label and the class display flag.
            return CreateAverageRow(1, avpClass, paramSpread, className);
        }

        /// <summary>
        /// クラスの平均値レコードを作る
        /// </summary>
        private DataRow CreateClassAverageRow(AggregateViewPoint avpClass, ParmViewpointSpreadsheet paramSpread, string className, JudgmentData[] jd)
        {
            return CreateAverageRow(1, avpClass, paramSpread, className, jd);
        }

        /// <summary>
        /// クラスの平均値レコードを作る
        /// </summary>
        private DataRow CreateClassAverageRow(ParmViewpointSpreadsheet paramSpread, string className)
        {
            return CreateAverageRow(1, paramSpread, className);
        }

        /// <summary>
        /// 学年平均用レコードを作る
        /// </summary>
        private DataRow CreateGradeAverageRow(AggregateViewPoint avpGrade, ParmViewpointSpreadsheet paramSpread, string className)
        {
            // averageType 2, like any value other than 1 in CreateAverageRow, selects the
            // grade-average label and flag.
            return CreateAverageRow(2, avpGrade, paramSpread, className);
        }

        /// <summary>
        /// 学年平均用レコードを作る
        /// </summary>
        private DataRow CreateGradeAverageRow(AggregateViewPoint avpGrade, ParmViewpointSpreadsheet paramSpread, string className, JudgmentData[] jd)
        {
            return CreateAverageRow(2, avpGrade, paramSpread, className, jd);
        }

        /// <summary>
        /// 学年平均用レコードを作る
        /// </summary>
        private DataRow CreateGradeAverageRow(ParmViewpointSpreadsheet paramSpread, string className)
        {
            return CreateAverageRow(2, paramSpread, className);
        }

        /// <summary>
        /// Returns null when there is no aggregate or when the class or grade average display flag
        /// is off. Viewpoints run from 1 to GetCount inclusive, matching the 001-style column
        /// suffixes. Each block is written only when the aggregate has entries for that viewpoint
        /// and its getter returns 0, and negative components are skipped.
        /// </summary>
        private DataRow CreateAverageRow(int averageType, AggregateViewPoint aViewPoint, ParmViewpointSpreadsheet paramSpread, string className)
        {
            if (aViewPoint == null)
            {
                return null;
            }
            DataRow row = null;
            if (averageType == 1)
            {
                if (!paramSpread.DisplayClassAverage)
                {
                    return row;
                }
            }
            else
            {
                if (!paramSpread.DisplayGradeAverage)
                {
                    return row;
                }
            }

            row = _viewPointDataTable.NewRow();
            // Average rows have no student, so the id and number are DBNull and Name holds the
            // class or grade average label.
            row["StudentId"] = DBNull.Value;
            row["ClassName"] = className;
            row["Gender"] = string.Empty;
            row["No"] = DBNull.Value;
            row["Name"] = (averageType == 1) ? "クラス平均" : "学年平均";

            string colName = string.Empty;
            for (int vpdNum = 1; vpdNum <= aViewPoint.GetCount(); vpdNum++)
            {
                if (0 < aViewPoint.GetHyoukaPrintNumbers(vpdNum))
                {
                    HyoukaPrintData data = null;
                    if (aViewPoint.GetHyoukaPrintAverage(vpdNum, out data) == 0)
                    {
                        if (0 <= data.Knowledge)
                        {
                            colName = "HPKnowledge" + vpdNum.ToString("0##");
                            row[colName] = data.Knowledge;
                        }

                        if (0 <= data.Thinking)
                        {
                            colName = "HPThinking" + vpdNum.ToString("0##");
                            row[colName] = data.Thinking;
                        }

                        if (0 <= data.Total)
                        {
                            colName = "HPTotal" + vpdNum.ToString("0##");
                            row[colName] = data.Total;
                        }
                    }
                }
                if (0 < aViewPoint.GetKakuninPrintNumbers(vpdNum) && paramSpread.DisplayKakuninPrint)
                {
                    KakuninPrintData data = null;
                    if (aViewPoint.GetKakuninPrintAverage(vpdNum, out data) == 0)
                    {
                        if (0 <= data.Knowledge)
                        {
                            colName = "KPKnowledge" + vpdNum.ToString("0##");
                            row[colName] = data.Knowledge;
                        }

                        if (0 <= data.Thinking)
                        {
                            colName = "KPThinking" + vpdNum.ToString("0##");
                            row[colName] = data.Thinking;
                        }

                        if (0 <= data.Total)
                        {
                            colName = "KPTotal" + vpdNum.ToString("0##");
                            row[colName] = data.Total;
                        }
                    }
                }
                // The ABC judgment is gated by the evaluation print count, not by the confirmation
                // print count.
                if (0 < aViewPoint.GetHyoukaPrintNumbers(vpdNum) && paramSpread.DisplayABCJudgment)
                {
                    JudgmentData data = null;
                    if (aViewPoint.GetJudgmentABC(vpdNum, out data) == 0)
                    {
                        colName = "JDKnowledge" + vpdNum.ToString("0##");
                        row[colName] = data.JudgementKnowledge;

                        colName = "JDThinking" + vpdNum.ToString("0##");
                        row[colName] = data.JudgementThinking;
                    }
                }
            }
            return row;
        }

        /// <summary>
        /// Works like the overload without jd, but judgments are stored into jd, which needs at
        /// least GetCount elements, and this version also fills JDSensitive without checking
        /// DisplayIndependent.
        /// </summary>
        private DataRow CreateAverageRow(int averageType, AggregateViewPoint aViewPoint, ParmViewpointSpreadsheet paramSpread, string className, JudgmentData[] jd)
        {
            if (aViewPoint == null)
            {
                return null;
            }
            DataRow row = null;
            if (averageType == 1)
            {
                if (!paramSpread.DisplayClassAverage)
                {
                    return row;
                }
            }
            else
            {
                if (!paramSpread.DisplayGradeAverage)
                {
                    return row;
                }
            }

            row = _viewPointDataTable.NewRow();
            row["StudentId"] = DBNull.Value;
            row["ClassName"] = className;
            row["Gender"] = string.Empty;
            row["No"] = DBNull.Value;
            row["Name"] = (averageType == 1) ? "クラス平均" : "学年平均";

            string colName = string.Empty;
            for (int vpdNum = 1; vpdNum <= aViewPoint.GetCount(); vpdNum++)
            {
                if (0 < aViewPoint.GetHyoukaPrintNumbers(vpdNum))
                {
                    HyoukaPrintData data = null;
                    if (aViewPoint.GetHyoukaPrintAverage(vpdNum, out data) == 0)
                    {
                        if (0 <= data.Knowledge)
                        {
                            colName = "HPKnowledge" + vpdNum.ToString("0##");
                            row[colName] = data.Knowledge;
                        }

                        if (0 <= data.Thinking)
                        {
                            colName = "HPThinking" + vpdNum.ToString("0##");
                            row[colName] = data.Thinking;
                        }

                        if (0 <= data.Total)
                        {
                            colName = "HPTotal" + vpdNum.ToString("0##");
                            row[colName] = data.Total;
                        }
                    }
                }
                if (0 < aViewPoint.GetKakuninPrintNumbers(vpdNum) && paramSpread.DisplayKakuninPrint)
                {
                    KakuninPrintData data = null;
                    if (aViewPoint.GetKakuninPrintAverage(vpdNum, out data) == 0)
                    {
                        if (0 <= data.Knowledge)
                        {
                            colName = "KPKnowledge" + vpdNum.ToString("0##");
                            row[colName] = data.Knowledge;
                        }

                        if (0 <= data.Thinking)
                        {
                            colName = "KPThinking" + vpdNum.ToString("0##");
                            row[colName] = data.Thinking;
                        }

                        if (0 <= data.Total)
                        {
                            colName = "KPTotal" + vpdNum.ToString("0##");
                            row[colName] = data.Total;
                        }
                    }
                }
                if (0 < aViewPoint.GetHyoukaPrintNumbers(vpdNum) && paramSpread.DisplayABCJudgment)
                {
                    // The out argument replaces jd[vpdNum - 1], so the subjective judgment already
                    // stored there is saved first and written back afterwards; otherwise it would
                    // be lost.
                    var buf = jd[vpdNum - 1].JudgementSubjective;

                    int ret = aViewPoint.GetJudgmentABC(vpdNum, out jd[vpdNum - 1]);

                    jd[vpdNum - 1].JudgementSubjective = buf;

                    // ret is checked only after the restore, so the subjective value is put back
                    // even when the lookup does not return 0.
                    if (ret == 0)
                    {
                        colName = "JDKnowledge" + vpdNum.ToString("0##");
                        row[colName] = jd[vpdNum - 1].JudgementKnowledge;

                        colName = "JDThinking" + vpdNum.ToString("0##");
                        row[colName] = jd[vpdNum - 1].JudgementThinking;
                        colName = "JDSensitive" + vpdNum.ToString("0##");
                        row[colName] = jd[vpdNum - 1].JudgementSubjective;
                    }
                }
            }
            return row;
        }

        /// <summary>
        /// Header-only average row: the same display-flag checks, but no score or judgment columns
        /// are filled.
        /// </summary>
        private DataRow CreateAverageRow(int averageType, ParmViewpointSpreadsheet paramSpread, string className)
        {
            DataRow row = null;
            if (averageType == 1)
            {
                if (!paramSpread.DisplayClassAverage)
                {
                    return row;
                }
            }
            else
            {
                if (!paramSpread.DisplayGradeAverage)
                {
                    return row;
                }
            }

            row = _viewPointDataTable.NewRow();
            row["StudentId"] = DBNull.Value;
            row["ClassName"] = className;
            row["Gender"] = string.Empty;
            row["No"] = DBNull.Value;
            row["Name"] = (averageType == 1) ? "クラス平均" : "学年平均";

            return row;
        }

        /// <summary>
        /// Reads the last three characters of the name as a number and makes it zero-based, e.g.
        /// "chk005" gives 4. A non-numeric suffix gives -1, and a name shorter than three
        /// characters makes Substring throw ArgumentOutOfRangeException.
        /// </summary>
        private int GetCheckBoxNameNumber(string name)
        {
            int id = 0;
            if (!int.TryParse(name.Substring(name.Length - 3), out id))
            {
                id = -1;
            }
            else
            {
                id -= 1;
            }
            return id;
        }

        /// <summary>
        /// Returns the index of the first entry with a matching name; setting i to Count ends the
        /// loop. When the list is null or nothing matches, the result is 0.
        /// </summary>
        private int JudgeSaveCheckBoxInfoNumber(string name)
        {
            //データの件数まで探す
            int id = 0;
            if (this._lstColumnOnOffInfo != null)
            {
                for (int i = 0; i < _lstColumnOnOffInfo.Count; i++)
                {
                    if (_lstColumnOnOffInfo[i].name == name)
                    {
                        id = i;
                        i = _lstColumnOnOffInfo.Count;
                    }
                }
            }
            return id;
        }

        /// <summary>
        /// チェックされている学期情報から表示範囲を決める
        /// </summary>
        private void SetTerminateColHeaderRange(out int start, out int end)
        {
            // Ranges are in semester indexes: ALL spans 0 to 3, and First, Second and Third span
            // 0–1, 1–2 and 2–3. Any other enum value keeps the full range.
            start = 0;
            end = 3;
            if (eSemester == SemesterPeriod.SemesterType.ALL)
            {
                start = 0;
                end = 3;
            }
            else if (eSemester == SemesterPeriod.SemesterType.First)
            {
                start = 0;
                end = 1;
            }
            else if (eSemester == SemesterPeriod.SemesterType.Second)
            {
                start = 1;
                end = 2;
            }
            else if (eSemester == SemesterPeriod.SemesterType.Third)
            {
                start = 2;
                end = 3;
            }
        }

        /// <summary>
        /// -1を0にする
        /// </summary>
        private double CalcAddData(int data)
        {
            // Clamps negative values such as the -1 no-data marker to 0 so they can be summed: -1
            // gives 0.0 and 7 gives 7.0.
            double sumData = data;
            if (data < 0)
            {
                sumData = 0.0;
            }
            return sumData;
        }

        /// <summary>
        /// マイナス値を0にする
        /// </summary>
        private double CalcAddDataD(double data)
        {
            double sumData = data;
            if (data < 0)
            {
                sumData = 0.0;
            }
            return sumData;
        }

        /// <summary>
        /// 観点合計を表示形式に変換
        /// </summary>
        private double CalcDisplayTotalData(double data1, double data2)
        {
            // Adds both values when both are present and otherwise returns the present one: 30 and
            // 25 give 55, 30 and -1 give 30, -1 and -1 give -1.
            double retData = -1.0;
            if (0 <= data1  && 0 <= data2)
            {
                retData = data1 + data2;
            }
            else
            {
                if (0 <= data1)
                {
                    retData = data1;
                }
                else
                {
                    retData = data2;
                }
            }
            return retData;
        }

        /// <summary>
        /// 知思表を渡してフィールドの背景色を決める
        /// </summary>
        private SolidColorBrush GetBackgroundColor(string name)
        {
            // The first schName entry equal to name, at index j, selects bgSCBrush[j + 2]; with no
            // match the brush at index 9 is used. bgSCBrush therefore needs entries up to index 9
            // and up to schName.Length + 1.
            SolidColorBrush br = bgSCBrush[9];
            for (int j = 0; j < this.schName.Length; j++)
            {
                if (name == schName[j])
                {
                    // Setting j to Length ends the loop, so the first match wins; indexes 0 and 1
                    // of bgSCBrush are never chosen here.
                    br = bgSCBrush[j + 2];  //コンテンツは２番目から1234と並んでいる
                    j = this.schName.Length;
                }
            }
            return br;
        }

        /// <summary>
        /// 判定を点数化
        /// </summary>
        private int CalcJudgeScore(string judge)
        {
            // Anything other than exactly "A", "B" or "C", including null or empty, scores 0.
            int score = 0;
            if (judge == "A")
            {
                score = CST_IND_SCORE_A;
            }
            if (judge == "B")
            {
                score = CST_IND_SCORE_B;
            }
            if (judge == "C")
            {
                score = CST_IND_SCORE_C;
            }
            return score;
        }

        /// <summary>
        /// 合計値を平均にする
        /// </summary>
        private double CalcDisplayScore(double sum, int num)
        {
            // A zero count gives -1, the no-data marker the row builders skip: 170 over 2 gives
            // 85, and 0 over 0 gives -1.
            double resData = -1.0;
            if (0 < num)
            {
                resData = sum / num;
            }
            return resData;
        }

        /// <summary>
        /// 指定行の DataGridRow を得る(未生成ならスクロールして生成させる)
        /// </summary>
        private DataGridRow GetDataGridRow(DataGrid dGrid, int row)
        {
            // With row virtualization the container may not exist yet, so the grid lays itself out
            // and scrolls the item into view before the container is requested again. The result
            // can still be null, and an out-of-range row makes Items[row] throw.
            if (dGrid.Items == null || dGrid.Items.IsEmpty)
            {
                return null;
            }
            ItemContainerGenerator generator = dGrid.ItemContainerGenerator;
            DataGridRow rowContainer = generator.ContainerFromIndex(row) as DataGridRow;
            if (rowContainer == null)
            {
                dGrid.UpdateLayout();
                object item = dGrid.Items[row];
                dGrid.ScrollIntoView(item);
                rowContainer = generator.ContainerFromIndex(row) as DataGridRow;
            }
            return rowContainer;
        }

        /// <summary>
        /// ビジュアルツリーから指定型(名前指定時は名前も一致)の子要素を探す
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            // Depth-first search in which only children that are not of type T are searched
            // recursively, so a T whose name does not match is skipped together with its subtree.
            // A null or empty childName returns the first T found.
            if (parent == null)
            {
                return null;
            }
            T foundChild = null;
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T childType = child as T;
                if (childType == null)
                {
                    foundChild = FindChild<T>(child, childName);
                    if (foundChild != null)
                    {
                        break;
                    }
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    FrameworkElement element = child as FrameworkElement;
                    if (element != null && element.Name == childName)
                    {
                        foundChild = (T)child;
                        break;
                    }
                }
                else
                {
                    foundChild = (T)child;
                    break;
                }
            }
            return foundChild;
        }

        private void DoEvents()
        {
            // Delegates to Utility.DoEvents.
            Utility.DoEvents();
        }

        /// <summary>
        /// デバグ用のテストグリッド作成
        /// </summary>
        private void TestGrid()
        {
            // Fills 480 rows. HPKnowledge001 uses integer division, so rows 0–49 get "80" and rows
            // 450–479 get "89". Unlike rows from CreateNewRow, these are added to the table
            // directly.
            for (int i = 0; i < 480; i++)
            {
                DataRow row = _viewPointDataTable.NewRow();
                row["StudentId"] = i + 1;
                row["ClassName"] = "A";
                row["Gender"] = "男";
                row["No"] = i + 1;
                row["Name"] = "名前 あり";

                //観点 知
                row["HPKnowledge001"] = (80 + (i / 50)).ToString();
                row["HPThinking001"] = "15";
                row["HPSensitive001"] = "A";
                row["HPTotal001"] = "100";
                //観点 思
                row["HPKnowledge002"] = "70";
                row["HPThinking002"] = "20";
                row["HPSensitive002"] = "A";
                row["HPTotal002"] = "90";

                _viewPointDataTable.Rows.Add(row);
            }
        }

        /// <summary>
        /// デバグ用のテストが行列削除する処理
        /// </summary>
        private void TestGrid2()
        {
            //再描画で行列削除
            Message.Show(string.Format("非表示前行数 = {0}", dgvViewPoint.Items.Count), MessageType.Information);

            // The virtualization settings are shown between the two counts; collapsing a row
            // container changes only its visibility, not the Items collection.
            var evCol = dgvViewPoint.EnableColumnVirtualization;
            var evRow = dgvViewPoint.EnableRowVirtualization;
            Message.Show(string.Format("EnableColumnVirtualization={0} EnableRowVirtualization={1}", evCol, evRow), MessageType.Information);

            // Index 1 must already have a realized container for this cast to yield a row.
            var row = dgvViewPoint.ItemContainerGenerator.ContainerFromIndex(1) as DataGridRow;
            row.Visibility = Visibility.Collapsed;

            Message.Show(string.Format("非表示後行数 = {0}", dgvViewPoint.Items.Count), MessageType.Information);
        }
    }
}
