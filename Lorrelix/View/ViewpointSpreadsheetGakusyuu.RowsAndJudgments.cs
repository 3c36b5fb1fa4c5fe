/*
 * Fills rows of the shared _viewPointDataTable for the viewpoint spreadsheet and turns scores into
 * A/B/C judgments. Student and average rows are made with NewRow and returned unattached, or null
 * when the matching display flag in ParmViewpointSpreadsheet is off, so callers must add them to
 * the table themselves; only TestGrid adds rows here. Per-test cells live in columns named by a
 * prefix plus a three-digit number, and -1 marks a missing value that is never written. Judgment
 * boundaries come from SQLite print settings (default 80 and 50), and term judgments come from the
 * per-semester maxScores and termBorders dictionaries.
 */
using ClosedXML.Excel;
using DocumentFormat.OpenXml;
using LiveCharts;
using LiveCharts.Wpf;
using Microsoft.WindowsAPICodePack.Dialogs;
using Newtonsoft.Json.Linq;
using Reactive.Bindings;
using FenteRix;
using SQliteDatabase;
using Lorrelix.Common;
using Lorrelix.DBIO;
using Lorrelix.View.SubT2;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection.Emit;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Media;
using DataGrid = System.Windows.Controls.DataGrid;
using MessageBox = System.Windows.MessageBox;
using static System.Net.Mime.MediaTypeNames;

namespace Lorrelix.View
{
    /// <summary>
    /// ViewpointSpreadsheetGakusyuu.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewpointSpreadsheetGakusyuu : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Pair of cut-off values for a term judgment: a value at or above AB is A, at or above BC
        /// is B, and anything lower is C. MakeTerminateJudgmentDataD2 compares these against a
        /// percentage of the maximum score.
        /// </summary>
        public class BorderScore
        {
            public int AB { get; set; }
            public int BC { get; set; }

            /// <summary>
            /// A freshly made instance uses 80 and 50, the same defaults GetABCBoundaryValue falls
            /// back to.
            /// </summary>
            public BorderScore()
            {
                AB = 80;
                BC = 50;
            }
        }
        /// <summary>
        /// Exact, case-sensitive match of className against each entry; an empty array gives false,
        /// and a null array throws NullReferenceException because foreach dereferences it.
        /// </summary>
        private bool IsClassNmaeValid(string className, string[] classNameArray)
        {
            foreach (string judgeStr in classNameArray)
            {
                if (className == judgeStr)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns null when student rows are hidden, so AddViewPointDataToRow and the caller must
        /// tolerate a null row; the returned row is detached until the caller adds it to
        /// _viewPointDataTable.
        /// </summary>
        private DataRow CreateNewRow(ParmViewpointSpreadsheet paramSpread, StudentInfo student, string className)
        {
            if (!paramSpread.DisplayStudentDisp)
            {
                return null;
            }
            DataRow rowNew = _viewPointDataTable.NewRow();

            rowNew["StudentId"] = student.StudentId;
            rowNew["ClassName"] = className;
            // Gender code 1 becomes 男 and 2 becomes 女; 0 and any other code leave the cell as an
            // empty string rather than DBNull.
            switch (student.Gender)
            {
                case 0: rowNew["Gender"] = string.Empty; break;
                case 1: rowNew["Gender"] = "男"; break;
                case 2: rowNew["Gender"] = "女"; break;
                default: rowNew["Gender"] = string.Empty; break;
            }
            rowNew["No"] = student.No;
            rowNew["Name"] = student.Name;

            return rowNew;
        }
        /// <summary>
        /// Grades the knowledge score into slot 0 and the thinking score into slot 1, leaving a
        /// slot empty when its score is negative (the -1 sentinel) or the matching full-score total
        /// is zero.
        /// </summary>
        private string[] MakeJudgmentData(int hChiVal, int hShiVal, ViewPointHeaderAndFullScoreInfoG headerInfo)
        {
            string[] retArray = new string[2];

            retArray[0] = string.Empty;
            retArray[1] = string.Empty;

            // Boundaries are read for both viewpoints before either is needed, so each call
            // queries the print settings twice even if both scores are missing.
            int[] chiBoundary = GetABCBoundaryValue(1, headerInfo);
            int[] shiBoundary = GetABCBoundaryValue(2, headerInfo);
            // 知識・技能 判定
            if (-1 < hChiVal && headerInfo.FullScoreTotalKnowledge != 0)
            {
                // Scores are compared to the raw boundary values, not to a percentage; with
                // boundaries 80 and 50, a score of 80 gives A, 65 gives B and 49 gives C.
                if (hChiVal >= chiBoundary[0])
                {
                    retArray[0] = "A";
                }
                else
                {
                    if (hChiVal >= chiBoundary[1])
                    {
                        retArray[0] = "B";
                    }
                    else
                    {
                        retArray[0] = "C";
                    }
                }
            }
            // 思考・判断・表現 判定
            if (-1 < hShiVal && headerInfo.FullScoreTotalThinking != 0)
            {
                if (hShiVal >= shiBoundary[0])
                {
                    retArray[1] = "A";
                }
                else
                {
                    if (hShiVal >= shiBoundary[1])
                    {
                        retArray[1] = "B";
                    }
                    else
                    {
                        retArray[1] = "C";
                    }
                }
            }

            return retArray;
        }

        /// <summary>
        /// Double-valued twin of MakeJudgmentData, used for averaged scores; 0 &lt;= value replaces
        /// -1 &lt; value so fractional negatives such as -0.5 are also treated as missing.
        /// </summary>
        private string[] MakeJudgmentDataD(double hChiVal, double hShiVal, ViewPointHeaderAndFullScoreInfoG headerInfo)
        {
            string[] retArray = new string[2];

            retArray[0] = string.Empty;
            retArray[1] = string.Empty;

            int[] chiBoundary = GetABCBoundaryValue(1, headerInfo);
            int[] shiBoundary = GetABCBoundaryValue(2, headerInfo);
            // 知識・技能 判定
            if (0 <= hChiVal && headerInfo.FullScoreTotalKnowledge != 0)
            {
                if (hChiVal >= chiBoundary[0])
                {
                    retArray[0] = "A";
                }
                else
                {
                    if (hChiVal >= chiBoundary[1])
                    {
                        retArray[0] = "B";
                    }
                    else
                    {
                        retArray[0] = "C";
                    }
                }
            }
            // 思考・判断・表現 判定
            if (0 <= hShiVal && headerInfo.FullScoreTotalThinking != 0)
            {
                if (hShiVal >= shiBoundary[0])
                {
                    retArray[1] = "A";
                }
                else
                {
                    if (hShiVal >= shiBoundary[1])
                    {
                        retArray[1] = "B";
                    }
                    else
                    {
                        retArray[1] = "C";
                    }
                }
            }

            return retArray;
        }
        /// <summary>
        /// Grades one viewpoint: kind 1 checks the knowledge full-score total, kind 2 the thinking
        /// total, and any other kind forces total to 0 so the result is always an empty string.
        /// </summary>
        private string MakeJudgmentDataD(int kind, double data, ViewPointHeaderAndFullScoreInfoG headerInfo)
        {
            string retJudge = string.Empty;
            int total = 0;

            switch (kind)
            {
                case 1: total = headerInfo.FullScoreTotalKnowledge; break;
                case 2: total = headerInfo.FullScoreTotalThinking; break;
                default: total = 0; break;
            }
            // For an unknown kind GetABCBoundaryValue returns the 80/50 defaults, but they are
            // never used because total is 0.
            int[] boundary = GetABCBoundaryValue(kind, headerInfo);
            if (0 <= data && total != 0)
            {
                if (data >= boundary[0])
                {
                    retJudge = "A";
                }
                else
                {
                    if (data >= boundary[1])
                    {
                        retJudge = "B";
                    }
                    else
                    {
                        retJudge = "C";
                    }
                }
            }

            return retJudge;
        }
        /// <summary>
        /// Same grading flow as MakeJudgmentData, but only the exact sentinel -1 is treated as
        /// missing here, so other negative scores fall through to C.
        /// </summary>
        private string[] MakeTerminateJudgmentData(int hChiVal, int hShiVal, ViewPointHeaderAndFullScoreInfoG headerInfo)
        {
            string[] retArray = new string[2];

            retArray[0] = string.Empty;
            retArray[1] = string.Empty;

            int[] chiBoundary = GetABCBoundaryValue(1, headerInfo);
            int[] shiBoundary = GetABCBoundaryValue(2, headerInfo);
            // 知識・技能 判定
            if (hChiVal != -1 && headerInfo.FullScoreTotalKnowledge != 0)
            {
                if (hChiVal >= chiBoundary[0])
                {
                    retArray[0] = "A";
                }
                else
                {
                    if (hChiVal >= chiBoundary[1])
                    {
                        retArray[0] = "B";
                    }
                    else
                    {
                        retArray[0] = "C";
                    }
                }
            }
            // 思考・判断・表現 判定
            if (hShiVal != -1 && headerInfo.FullScoreTotalThinking != 0)
            {
                if (hShiVal >= shiBoundary[0])
                {
                    retArray[1] = "A";
                }
                else
                {
                    if (hShiVal >= shiBoundary[1])
                    {
                        retArray[1] = "B";
                    }
                    else
                    {
                        retArray[1] = "C";
                    }
                }
            }

            // 観点が記録されていないと総括では出力されないためAを設定する。
            retArray[0] = "A";
            retArray[1] = "A";

            return retArray;
        }
        // 総括、知技、思判の順
        private string[] MakeTerminateJudgmentDataD2(int semester, double[] score, int[] number)
        {
            string[] retArray = new string[3];

            retArray[0] = string.Empty;
            retArray[1] = string.Empty;
            retArray[2] = string.Empty;

            // Both lookups throw KeyNotFoundException if maxScores or termBorders has no entry for
            // this semester.
            Dictionary<int, int> maxScoreDict = maxScores[semester];
            Dictionary<int, BorderScore > terminateBorderDict = termBorders[semester];
            // A count of zero or less means no tests fed this column, so its judgment stays empty
            // instead of dividing a zero score.
            if (0 < number[0])
            {
                int overallMaxScore = maxScoreDict[1];
                // Inner key 1 selects the overall maximum and border, key 2 the knowledge ones.
                BorderScore overallBorder = terminateBorderDict[1];
                // Converts the summed score to a percentage of the maximum; for example 36 out of
                // 45 gives 80.0, which meets a default AB of 80 and yields A.
                double overallScds = (score[0] * 100) / (double)overallMaxScore;
                if (overallBorder.AB <= overallScds)
                {
                    retArray[0] = "A";
                }
                else
                {
                    if (overallBorder.BC <= overallScds)
                    {
                        retArray[0] = "B";
                    }
                    else
                    {
                        retArray[0] = "C";
                    }
                }
            }
            if (0 < number[1])
            {
                int knowledgeMaxScore = maxScoreDict[2];
                BorderScore knowledgeBorder = terminateBorderDict[2];
                double knowledgeScds = (score[1] * 100) / (double)knowledgeMaxScore;
                if (knowledgeBorder.AB <= knowledgeScds)
                {
                    retArray[1] = "A";
                }
                else
                {
                    if (knowledgeBorder.BC <= knowledgeScds)
                    {
                        retArray[1] = "B";
                    }
                    else
                    {
                        retArray[1] = "C";
                    }
                }
            }

            return retArray;
        }
        /// <summary>
        /// Averages score over number and grades the average against CST_IND_JUDGE_A and
        /// CST_IND_JUDGE_B; a non-positive count or a negative average returns an empty string.
        /// </summary>
        private string MakeTerminateJudgmentDataD(double score, int number)
        {
            string judgeStr = string.Empty;

            if (0 < number)
            {
                // Dividing by the count turns a sum of per-test judgment scores into a mean; for
                // example a sum of 9 over 3 tests gives 3.0.
                double data1 = score / (double)number;
                if (CST_IND_JUDGE_A <= data1)
                {
                    judgeStr = "A";
                }
                else
                {
                    if (CST_IND_JUDGE_B <= data1)
                    {
                        judgeStr = "B";
                    }
                    else
                    {
                        if (0 <= data1)
                        {
                            judgeStr = "C";
                        }
                    }
                }
            }

            return judgeStr;
        }
        /// <summary>
        /// Returns the A/B boundary in slot 0 and the B/C boundary in slot 1 for viewType 1
        /// (knowledge) or 2 (thinking), looked up by the header's unit order and basic-data code.
        /// </summary>
        private int[] GetABCBoundaryValue(int viewType, ViewPointHeaderAndFullScoreInfoG headerInfo)
        {
            int[] retArray = new int[2];

            // Defaults used when no print setting matches the header, or when viewType is neither
            // 1 nor 2.
            retArray[0] = 80;
            retArray[1] = 50;

            List<SQliteDatabase.PrintSetting> qPrintSetting = SQliteDatabase.AppMainManeger.GetInstance().GetList<SQliteDatabase.PrintSetting>(
                new SQliteDatabase.PrintSetting
                {
                    UnitOrderDefault = headerInfo.UnitOrder,
                    BasicDataCode = headerInfo.BasicCode,
                });
            // 基本データが存在しない時はデフォルトで戻す
            if (0 < qPrintSetting.Count)
            {
                switch (viewType)
                {
                    case 1:
                        // The boundary is the sum over all matching settings, so with a single
                        // matching row it is simply that row's value.
                        retArray[0] = qPrintSetting.Sum((SQliteDatabase.PrintSetting s) => s.AbBoundaryOfKnowledge).Value;
                        retArray[1] = qPrintSetting.Sum((SQliteDatabase.PrintSetting s) => s.BcBoundaryOfKnowledge).Value;
                        break;
                    case 2:
                        retArray[0] = qPrintSetting.Sum((SQliteDatabase.PrintSetting s) => s.AbBoundaryOfThinking).Value;
                        retArray[1] = qPrintSetting.Sum((SQliteDatabase.PrintSetting s) => s.BcBoundaryOfThinking).Value;
                        break;
                    default:
                        retArray[0] = 80;
                        retArray[1] = 50;
                        break;
                }
            }

            return retArray;
        }
        /// <summary>
        /// Copies one test's surface, backside and total values (knowledge, thinking and total, in
        /// slots 0 to 2) into the columns numbered num, skipping any -1 so those cells keep their
        /// current content.
        /// </summary>
        private void AddViewPointDataToRow(DataRow row, int num, ParmViewpointSpreadsheet paramSpread,
                                           int[] surfaceData, int[] backsideData, int[] totalData, string[] jData)
        {
            // CreateNewRow returns null when student rows are hidden, so the whole copy becomes a
            // no-op in that case.
            if (row is null)
            {
                return;
            }

            // The format "0##" pads to three digits, so num 7 gives SFKnowledge007, the same names
            // that D3 produces in TestGrid.
            string colName = "SFKnowledge" + num.ToString("0##");
            if (surfaceData[0] != -1)
            {
                row[colName] = surfaceData[0];
            }
            colName = "SFThinking" + num.ToString("0##");
            if (surfaceData[1] != -1)
            {
                row[colName] = surfaceData[1];
            }
            if (surfaceData[2] != -1)
            {
                colName = "SFTotal" + num.ToString("0##");
                row[colName] = surfaceData[2];
            }
            colName = "BSKnowledge" + num.ToString("0##");
            if (backsideData[0] != -1)
            {
                row[colName] = backsideData[0];
            }
            colName = "BSThinking" + num.ToString("0##");
            if (backsideData[1] != -1)
            {
                row[colName] = backsideData[1];
            }
            if (backsideData[2] != -1)
            {
                colName = "BSTotal" + num.ToString("0##");
                row[colName] = backsideData[2];
            }
            colName = "TOKnowledge" + num.ToString("0##");
            if (totalData[0] != -1)
            {
                row[colName] = totalData[0];
            }
            colName = "TOThinking" + num.ToString("0##");
            if (totalData[1] != -1)
            {
                row[colName] = totalData[1];
            }
            if (totalData[2] != -1)
            {
                colName = "TOTotal" + num.ToString("0##");
                row[colName] = totalData[2];
            }

            // Judgment cells are written only when the ABC display is on, and an empty judgment (a
            // missing score) leaves its cell untouched.
            if (paramSpread.DisplayABCJudgment)
            {
                if (jData[0] != string.Empty)
                {
                    colName = "JDKnowledge" + num.ToString("0##");
                    row[colName] = jData[0];
                }
                if (jData[1] != string.Empty)
                {
                    colName = "JDThinking" + num.ToString("0##");
                    row[colName] = jData[1];
                }
            }
        }
        /// <summary>
        /// Same column layout as AddViewPointDataToRow, but the values are doubles stored as text
        /// rounded to four significant digits, so 72.3456 becomes "72.35".
        /// </summary>
        private void AddViewPointDataToRowD(DataRow row, int num, ParmViewpointSpreadsheet paramSpread,
                                            double[] surfaceData, double[] backsideData, double[] totalData, string[] jData)
        {
            if (row is null)
            {
                return;
            }

            string colName = "SFKnowledge" + num.ToString("0##");
            // The test is an exact comparison with -1, so other negative averages are still
            // written.
            if (surfaceData[0] != -1)
            {
                row[colName] = surfaceData[0].ToString("G4");
            }
            colName = "SFThinking" + num.ToString("0##");
            if (surfaceData[1] != -1)
            {
                row[colName] = surfaceData[1].ToString("G4");
            }
            if (surfaceData[2] != -1)
            {
                colName = "SFTotal" + num.ToString("0##");
                row[colName] = surfaceData[2].ToString("G4");
            }
            colName = "BSKnowledge" + num.ToString("0##");
            if (backsideData[0] != -1)
            {
                row[colName] = backsideData[0].ToString("G4");
            }
            colName = "BSThinking" + num.ToString("0##");
            if (backsideData[1] != -1)
            {
                row[colName] = backsideData[1].ToString("G4");
            }
            if (backsideData[2] != -1)
            {
                colName = "BSTotal" + num.ToString("0##");
                row[colName] = backsideData[2].ToString("G4");
            }
            colName = "TOKnowledge" + num.ToString("0##");
            if (totalData[0] != -1)
            {
                row[colName] = totalData[0].ToString("G4");
            }
            colName = "TOThinking" + num.ToString("0##");
            if (totalData[1] != -1)
            {
                row[colName] = totalData[1].ToString("G4");
            }
            if (totalData[2] != -1)
            {
                colName = "TOTotal" + num.ToString("0##");
                row[colName] = totalData[2].ToString("G4");
            }

            if (paramSpread.DisplayABCJudgment)
            {
                if (jData[0] != string.Empty)
                {
                    colName = "JDKnowledge" + num.ToString("0##");
                    row[colName] = jData[0];
                }
                if (jData[1] != string.Empty)
                {
                    colName = "JDThinking" + num.ToString("0##");
                    row[colName] = jData[1];
                }
            }
        }
        /// <summary>
        /// Class average rows pass averageType 1, which selects the DisplayClassAverage flag and
        /// the クラス平均 label.
        /// </summary>
        private DataRow CreateClassAverageRow(AggregateViewPoint avpClass, ParmViewpointSpreadsheet paramSpread, string className)
        {
            return (CreateAverageRow(1, avpClass, paramSpread, className));
        }
        /// <summary>
        /// Variant that also hands back each test's class judgments through jd, one element per
        /// test.
        /// </summary>
        private DataRow CreateClassAverageRow(AggregateViewPoint avpClass, ParmViewpointSpreadsheet paramSpread, string className, JudgmentData[] jd)
        {
            return (CreateAverageRow(1, avpClass, paramSpread, className, jd));
        }
        /// <summary>
        /// Header-only class average row with no score columns filled.
        /// </summary>
        private DataRow CreateClassAverageRow(ParmViewpointSpreadsheet paramSpread, string className)
        {
            return CreateAverageRow(1, paramSpread, className);
        }
        /// <summary>
        /// Grade average rows pass averageType 2, which selects the DisplayGradeAverage flag and
        /// the 学年平均 label.
        /// </summary>
        private DataRow CreateGradeAverageRow(AggregateViewPoint avpGrade, ParmViewpointSpreadsheet paramSpread, string className)
        {
            return (CreateAverageRow(2, avpGrade, paramSpread, className));
        }
        private DataRow CreateGradeAverageRow(AggregateViewPoint avpGrade, ParmViewpointSpreadsheet paramSpread, string className, JudgmentData[] jd)
        {
            return (CreateAverageRow(2, avpGrade, paramSpread, className, jd));
        }
        private DataRow CreateGradeAverageRow(ParmViewpointSpreadsheet paramSpread, string className)
        {
            return (CreateAverageRow(2, paramSpread, className));
        }

        /// <summary>
        /// Builds one average row: for every test i from 1 to GetCount it writes the surface and
        /// backside averages, a combined total and, optionally, the ABC judgment into the columns
        /// numbered i; the row stays detached from the table.
        /// </summary>
        private DataRow CreateAverageRow(int averageType, AggregateViewPoint aViewPoint, ParmViewpointSpreadsheet paramSpread, string className)
        {
            if (aViewPoint is null)
            {
                return null;
            }
            DataRow rowAvg = null;

            // Any averageType other than 1 is treated as a grade average.
            if (averageType == 1)
            {
                if (!paramSpread.DisplayClassAverage)
                {
                    return rowAvg;
                }
            }
            else
            {
                if (!paramSpread.DisplayGradeAverage)
                {
                    return rowAvg;
                }
            }
            rowAvg = _viewPointDataTable.NewRow();

            // Average rows carry no student id or number, which keeps them distinct from student
            // rows built by CreateNewRow.
            rowAvg["StudentId"] = DBNull.Value;
            rowAvg["ClassName"] = className;
            rowAvg["Gender"] = string.Empty;
            rowAvg["No"] = DBNull.Value;
            rowAvg["Name"] = ((averageType == 1) ? ("クラス平均") : ("学年平均"));
            string colName = string.Empty;
            for (int i = 1; i <= aViewPoint.GetCount(); i++)
            {
                // These locals start at 0 and are only overwritten with non-negative averages, so
                // a side with no data counts as 0 in the totals below.
                double sfKnoVal = 0;
                double sfThiVal = 0;
                double sfTotal = 0;
                double bsKnoVal = 0;
                double bsThiVal = 0;
                double bsTotal = 0;

                // 表面分
                if (0 < aViewPoint.GetSurfacePrintNumbers(i))
                {
                    SurfacePrintData surData = null;

                    // エラー
                    if (aViewPoint.GetSurfacePrintAverage(i, out surData) == 0)
                    {
                        // 知識・技能
                        if (0 <= surData.Knowledge)
                        {
                            colName = "SFKnowledge" + i.ToString("0##");
                            rowAvg[colName] = surData.Knowledge;
                            sfKnoVal = surData.Knowledge;
                        }
                        // 思考・判断・表現
                        if (0 <= surData.Thinking)
                        {
                            colName = "SFThinking" + i.ToString("0##");
                            rowAvg[colName] = surData.Thinking;
                            sfThiVal = surData.Thinking;
                        }
                        // 計
                        if (0 <= surData.Total)
                        {
                            colName = "SFTotal" + i.ToString("0##");
                            rowAvg[colName] = surData.Total;
                            sfTotal = surData.Total;
                        }
                    }
                }
                // 裏面分
                if (0 < aViewPoint.GetBacksidePrintNumbers(i))
                {
                    BacksidePrintData bsData = null;
                    // エラー
                    if (aViewPoint.GetBacksidePrintAverage(i, out bsData) == 0)
                    {
                        if (0 <= bsData.Knowledge)
                        {
                            colName = "BSKnowledge" + i.ToString("0##");
                            rowAvg[colName] = bsData.Knowledge;
                            bsKnoVal = bsData.Knowledge;
                        }
                        if (0 <= bsData.Thinking)
                        {
                            colName = "BSThinking" + i.ToString("0##");
                            rowAvg[colName] = bsData.Thinking;
                            bsThiVal = bsData.Thinking;
                        }
                        if (0 <= bsData.Total)
                        {
                            colName = "BSTotal" + i.ToString("0##");
                            rowAvg[colName] = bsData.Total;
                            bsTotal = bsData.Total;
                        }
                    }
                }
                // 表面印刷か裏面印刷が存在する時
                if ((0 < aViewPoint.GetSurfacePrintNumbers(i)) || (0 < aViewPoint.GetBacksidePrintNumbers(i)))
                {
                    TotalPrintData totalData = null;
                    // トータルのエラー
                    if (aViewPoint.GetTotalPrint(i, out totalData) == 0)
                    {
                        if (0 <= totalData.Knowledge)
                        {
                            colName = "TOKnowledge" + i.ToString("0##");
                            // Because both locals are never negative, this first branch is the one
                            // taken, and the other two branches are not reached.
                            if ((0 <= sfKnoVal) && (0 <= bsKnoVal))
                            {
                                rowAvg[colName] = sfKnoVal + bsKnoVal;
                            }
                            else if (0 <= sfKnoVal)
                            {
                                rowAvg[colName] = sfKnoVal;
                            }
                            else
                            {
                                rowAvg[colName] = bsKnoVal;
                            }
                        }
                        if (0 <= totalData.Thinking)
                        {
                            colName = "TOThinking" + i.ToString("0##");
                            if ((0 <= sfThiVal) && (0 <= bsThiVal))
                            {
                                rowAvg[colName] = sfThiVal + bsThiVal;
                            }
                            else if (0 <= sfThiVal)
                            {
                                rowAvg[colName] = sfThiVal;
                            }
                            else
                            {
                                rowAvg[colName] = bsThiVal;
                            }
                        }
                        if (0 <= totalData.Total)
                        {
                            colName = "TOTotal" + i.ToString("0##");
                            if ((0 <= sfTotal) && (0 <= bsTotal))
                            {
                                rowAvg[colName] = sfTotal + bsTotal;
                            }
                            else if (0 <= sfTotal)
                            {
                                rowAvg[colName] = sfTotal;
                            }
                            else
                            {
                                rowAvg[colName] = bsTotal;
                            }
                        }
                    }
                }
                // Judgments are tied to surface prints only, so a test with backside prints alone
                // gets no judgment cells.
                if ((0 < aViewPoint.GetSurfacePrintNumbers(i)) && paramSpread.DisplayABCJudgment)
                {
                    JudgmentData judgeData = null;

                    // エラー
                    if (aViewPoint.GetJudgmentABC(i, out judgeData) == 0)
                    {
                        colName = "JDKnowledge" + i.ToString("0##");
                        rowAvg[colName] = judgeData.JudgementKnowledge;
                        colName = "JDThinking" + i.ToString("0##");
                        rowAvg[colName] = judgeData.JudgementThinking;
                    }
                }
            }

            return rowAvg;
        }

        /// <summary>
        /// Same as the four-argument CreateAverageRow, but each test's judgment is also stored into
        /// jd at index i - 1, so jd must hold at least GetCount elements or an
        /// IndexOutOfRangeException is thrown.
        /// </summary>
        private DataRow CreateAverageRow(int averageType, AggregateViewPoint aViewPoint, ParmViewpointSpreadsheet paramSpread, string className, JudgmentData[] jd)
        {
            if (aViewPoint is null)
            {
                return null;
            }
            DataRow rowAvg = null;

            if (averageType == 1)
            {
                if (!paramSpread.DisplayClassAverage)
                {
                    return rowAvg;
                }
            }
            else
            {
                if (!paramSpread.DisplayGradeAverage)
                {
                    return rowAvg;
                }
            }
            rowAvg = _viewPointDataTable.NewRow();

            rowAvg["StudentId"] = DBNull.Value;
            rowAvg["ClassName"] = className;
            rowAvg["Gender"] = string.Empty;
            rowAvg["No"] = DBNull.Value;
            rowAvg["Name"] = ((averageType == 1) ? ("クラス平均") : ("学年平均"));
            string colName = string.Empty;
            for (int i = 1; i <= aViewPoint.GetCount(); i++)
            {
                double sfKnoVal = 0;
                double sfThiVal = 0;
                double sfTotal = 0;
                double bsKnoVal = 0;
                double bsThiVal = 0;
                double bsTotal = 0;

                // 表面分
                if (0 < aViewPoint.GetSurfacePrintNumbers(i))
                {
                    SurfacePrintData surData = null;

                    // エラー
                    if (aViewPoint.GetSurfacePrintAverage(i, out surData) == 0)
                    {
                        // 知識・技能
                        if (0 <= surData.Knowledge)
                        {
                            colName = "SFKnowledge" + i.ToString("0##");
                            rowAvg[colName] = surData.Knowledge;
                            sfKnoVal = surData.Knowledge;
                        }
                        // 思考・判断・表現
                        if (0 <= surData.Thinking)
                        {
                            colName = "SFThinking" + i.ToString("0##");
                            rowAvg[colName] = surData.Thinking;
                            sfThiVal = surData.Thinking;
                        }
                        // 計
                        if (0 <= surData.Total)
                        {
                            colName = "SFTotal" + i.ToString("0##");
                            rowAvg[colName] = surData.Total;
                            sfTotal = surData.Total;
                        }
                    }
                }
                // 裏面分
                if (0 < aViewPoint.GetBacksidePrintNumbers(i))
                {
                    BacksidePrintData bsData = null;
                    // エラー
                    if (aViewPoint.GetBacksidePrintAverage(i, out bsData) == 0)
                    {
                        if (0 <= bsData.Knowledge)
                        {
                            colName = "BSKnowledge" + i.ToString("0##");
                            rowAvg[colName] = bsData.Knowledge;
                            bsKnoVal = bsData.Knowledge;
                        }
                        if (0 <= bsData.Thinking)
                        {
                            colName = "BSThinking" + i.ToString("0##");
                            rowAvg[colName] = bsData.Thinking;
                            bsThiVal = bsData.Thinking;
                        }
                        if (0 <= bsData.Total)
                        {
                            colName = "BSTotal" + i.ToString("0##");
                            rowAvg[colName] = bsData.Total;
                            bsTotal = bsData.Total;
                        }
                    }
                }
                // 表面印刷か裏面印刷が存在する時
                if ((0 < aViewPoint.GetSurfacePrintNumbers(i)) || (0 < aViewPoint.GetBacksidePrintNumbers(i)))
                {
                    TotalPrintData totalData = null;
                    // トータルのエラー
                    if (aViewPoint.GetTotalPrint(i, out totalData) == 0)
                    {
                        if (0 <= totalData.Knowledge)
                        {
                            colName = "TOKnowledge" + i.ToString("0##");
                            if ((0 <= sfKnoVal) && (0 <= bsKnoVal))
                            {
                                rowAvg[colName] = sfKnoVal + bsKnoVal;
                            }
                            else if (0 <= sfKnoVal)
                            {
                                rowAvg[colName] = sfKnoVal;
                            }
                            else
                            {
                                rowAvg[colName] = bsKnoVal;
                            }
                        }
                        if (0 <= totalData.Thinking)
                        {
                            colName = "TOThinking" + i.ToString("0##");
                            if ((0 <= sfThiVal) && (0 <= bsThiVal))
                            {
                                rowAvg[colName] = sfThiVal + bsThiVal;
                            }
                            else if (0 <= sfThiVal)
                            {
                                rowAvg[colName] = sfThiVal;
                            }
                            else
                            {
                                rowAvg[colName] = bsThiVal;
                            }
                        }
                        if (0 <= totalData.Total)
                        {
                            colName = "TOTotal" + i.ToString("0##");
                            if ((0 <= sfTotal) && (0 <= bsTotal))
                            {
                                rowAvg[colName] = sfTotal + bsTotal;
                            }
                            else if (0 <= sfTotal)
                            {
                                rowAvg[colName] = sfTotal;
                            }
                            else
                            {
                                rowAvg[colName] = bsTotal;
                            }
                        }
                    }
                }
                if ((0 < aViewPoint.GetSurfacePrintNumbers(i)) && paramSpread.DisplayABCJudgment)
                {
                    // エラー
                    if (aViewPoint.GetJudgmentABC(i, out jd[i - 1]) == 0)
                    {
                        colName = "JDKnowledge" + i.ToString("0##");
                        rowAvg[colName] = jd[i - 1].JudgementKnowledge;
                        colName = "JDThinking" + i.ToString("0##");
                        rowAvg[colName] = jd[i - 1].JudgementThinking;
                    }
                }
            }

            return rowAvg;
        }
        /// <summary>
        /// Header-only average row: same null-on-hidden rule and labels as the other overloads, but
        /// it has no aggregate data and leaves every score column empty.
        /// </summary>
        private DataRow CreateAverageRow(int averageType, ParmViewpointSpreadsheet paramSpread, string className)
        {
            DataRow rowAvg = null;

            if (averageType == 1)
            {
                if (!paramSpread.DisplayClassAverage)
                {
                    return rowAvg;
                }
            }
            else
            {
                if (!paramSpread.DisplayGradeAverage)
                {
                    return rowAvg;
                }
            }
            rowAvg = _viewPointDataTable.NewRow();

            rowAvg["StudentId"] = DBNull.Value;
            rowAvg["ClassName"] = className;
            rowAvg["Gender"] = string.Empty;
            rowAvg["No"] = DBNull.Value;
            rowAvg["Name"] = ((averageType == 1) ? ("クラス平均") : ("学年平均"));

            return rowAvg;
        }
        /// <summary>
        /// Reads the last three characters of a control name as a one-based number and returns it
        /// zero-based, for example chk005 gives 4; a non-numeric suffix gives -1.
        /// </summary>
        private int GetCheckBoxNameNumber(string name)
        {
            int number = 0;

            // A name shorter than three characters makes Substring throw
            // ArgumentOutOfRangeException.
            if (!int.TryParse(name.Substring(name.Length - 3), out number))
            {
                number = -1;
            }
            else
            {
                // Converts the one-based suffix to a zero-based index, so a suffix of 000 also
                // yields -1.
                number--;
            }

            return number;
        }
        /// <summary>
        /// Linear search of _lstColumnOnOffInfo by name returning the first matching index; a null
        /// list or no match returns 0, the same value as a match on the first entry.
        /// </summary>
        private int JudgeSaveCheckBoxInfoNumber(string name)
        {
            int returnNumber = 0;

            if (!(_lstColumnOnOffInfo is null))
            {
                for (int i = 0; i < _lstColumnOnOffInfo.Count; i++)
                {
                    if (_lstColumnOnOffInfo[i].name == name)
                    {
                        returnNumber = i;
                        // 抜ける
                        i = _lstColumnOnOffInfo.Count;
                    }
                }
            }

            return returnNumber;
        }
        /// <summary>
        /// Picks a window of term header columns from eSemester: a value of 0 gives 0 to 3, and
        /// First, Second and Third give 0 to 1, 1 to 2 and 2 to 3 respectively.
        /// </summary>
        private void SetTerminateColHeaderRange(out int start, out int end)
        {
            // These defaults also cover any semester value not matched below.
            start = 0;
            end = 3;
            if (0 == (int)eSemester)
            {
                start = 0;
                end = 3;
            }
            else if (SemesterPeriod.SemesterType.First == eSemester)
            {
                start = 0;
                end = 1;
            }
            else if (SemesterPeriod.SemesterType.Second == eSemester)
            {
                start = 1;
                end = 2;
            }
            else if (SemesterPeriod.SemesterType.Third == eSemester)
            {
                start = 2;
                end = 3;
            }
            return;
        }
        /// <summary>
        /// Clamps a negative value, including the -1 sentinel, to 0 so missing scores add nothing
        /// to a running sum.
        /// </summary>
        private double CalcAddData(int data)
        {
            double convData = (double)data;

            if (data < 0)
            {
                convData = 0;
            }

            return convData;
        }
        /// <summary>
        /// Double twin of CalcAddData with the same clamping of negatives to 0.
        /// </summary>
        private double CalcAddDataD(double data)
        {
            double convData = data;

            if (data < 0)
            {
                convData = 0;
            }

            return convData;
        }
        /// <summary>
        /// Combines two side values while keeping the -1 sentinel: (40, 20) gives 60, (-1, 20)
        /// gives 20, (40, -1) gives 40, and (-1, -1) gives -1.
        /// </summary>
        private double CalcDisplayTotalData(double data1, double data2)
        {
            double retData = -1;

            if ((0 <= data1) && (0 <= data2))
            {
                retData = data1 + data2;
            }
            else if (0 <= data1)
            {
                retData = data1;
            }
            else
            {
                // Reached when data1 is negative, so data2 is returned as-is, negative or not.
                retData = data2;
            }
            return retData;
        }
        /// <summary>
        /// The brush at index 2 + i goes with the i-th entry of schName, so the first name gets
        /// bgSCBrush[2]; an unmatched name gets bgSCBrush[9].
        /// </summary>
        private SolidColorBrush GetBackgroundColor(string name)
        {
            SolidColorBrush retBr = bgSCBrush[9];

            for (int i = 0; i < schName.Length; i++)
            {
                if (name == schName[i])
                {
                    retBr = bgSCBrush[2 + i];
                    // Setting the counter to the array length stops the loop at the first matching
                    // name.
                    i = schName.Length;
                }
            }

            return retBr;
        }
        /// <summary>
        /// Maps a judgment letter to its score constant for averaging; an empty string or any other
        /// text scores 0.
        /// </summary>
        private int CalcJudgeScore(string judge)
        {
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
        /// Mean of sum over num, or -1 when num is zero or negative so the result reads as missing;
        /// for example 150 over 2 gives 75.
        /// </summary>
        private double CalcDisplayScore(double sum, int num)
        {
            double score = -1;

            if (0 < num)
            {
                score = sum / (double)num;
            }

            return score;
        }

        /// <summary>
        /// Fills the table with 720 fixed sample rows and binds it as the DataContext; every column
        /// named here must already exist in _viewPointDataTable, or the DataRow indexer throws
        /// ArgumentException.
        /// </summary>
        private void TestGrid()
        {
            for (int i = 0; i < 720; i++)
            {
                DataRow rowNew = _viewPointDataTable.NewRow();
                rowNew["StudentId"] = i + 1;
                rowNew["ClassName"] = "12";
                rowNew["Gender"] = "男";
                rowNew["No"] = (i + 1);
                rowNew["Name"] = "名前 あり";
        
                // Integer division raises the sample knowledge score every 50 rows: rows 0 to 49
                // get 80, and row 719 gets 94.
                rowNew["SFKnowledge001"] = (80 + i / 50).ToString();
                rowNew["SFThinking001"] = "15";
                rowNew["SFTotal001"] = "100";
                rowNew["BSKnowledge001"] = "70";
                rowNew["BSThinking001"] = "20";
                rowNew["BSTotal001"] = "90";
                rowNew["TOKnowledge002"] = "70";
                rowNew["TOThinking002"] = "20";
                rowNew["TOTotal002"] = "90";
                rowNew["JDKnowledge002"] = "A";
                rowNew["JDThinking002"] = "B";
                rowNew["JDTotal002"] = "";
                // Tests 3 to 20 get the full set of columns, while tests 1 and 2 above are only
                // partly filled.
                for (int j = 3; j < 21; j++)
                {
                    rowNew["SFKnowledge" + j.ToString("D3")] = (80 + i / 50).ToString();
                    rowNew["SFThinking" + j.ToString("D3")] = "15";
                    rowNew["SFTotal" + j.ToString("D3")] = "100";
                    rowNew["BSKnowledge" + j.ToString("D3")] = "70";
                    rowNew["BSThinking" + j.ToString("D3")] = "20";
                    rowNew["BSTotal" + j.ToString("D3")] = "90";
                    rowNew["TOKnowledge" + j.ToString("D3")] = "70";
                    rowNew["TOThinking" + j.ToString("D3")] = "20";
                    rowNew["TOTotal" + j.ToString("D3")] = "90";
                    rowNew["JDKnowledge" + j.ToString("D3")] = "A";
                    rowNew["JDThinking" + j.ToString("D3")] = "B";
                    rowNew["JDTotal" + j.ToString("D3")] = "";
                }
                _viewPointDataTable.Rows.Add(rowNew);

            }
            // The table itself becomes the DataContext, so bindings in the view resolve against
            // _viewPointDataTable.
            this.DataContext = _viewPointDataTable;
        }
        /// <summary>
        /// Passes straight through to Utility.DoEvents.
        /// </summary>
        private void DoEvents()
        {
            Utility.DoEvents();
        }

    }
}
