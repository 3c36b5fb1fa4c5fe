/*
 * Grades scores into A, B or C against two boundaries, writes scores and grades into numbered
 * columns of rows from _viewPointDataTable, and creates student and average rows for that table.
 * The MakeJudgmentData family returns a three-slot string array in which an empty string means
 * "not graded". AddViewPointDataToRow and AddViewPointDataToRowD write only the non-empty slots
 * and skip negative scores. Boundaries come either straight from a UserItemSetting or from
 * PrintSetting records fetched through AppMainManeger. Throughout, a negative score (normally -1)
 * means "no data": CalcAddData turns it into 0 for summing, and the total and average helpers
 * return -1 when nothing is present. Nested types hold Excel export labels, checkbox column
 * toggles, and per-key aggregation through AggregateViewPoint.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using SQliteDatabase;
using Lorrelix.Common;
using Lorrelix.DBIO;
using Lorrelix.View.SubT2;

namespace Lorrelix.View
{
    /// <summary>
    /// ViewpointSpreadsheetUser.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewpointSpreadsheetUser : UserControl
    {
        #region □■□■ 判定 ■□■□

        /// <summary>
        /// Linear search that uses string ==, an ordinal, case-sensitive comparison. An empty array
        /// gives false, and a null className matches a null element.
        /// </summary>
        private bool IsClassNmaeValid(string className, string[] classNameArray)
        {
            foreach (var check in classNameArray)
            {
                if (className == check)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 判定する（2軸）
        /// </summary>
        /// <param name="hChiVal">知識の得点</param>
        /// <param name="hShiVal">思考の得点</param>
        /// <param name="hSyuVal">主体性汎用データ</param>
        /// <param name="headerInfo">ヘッダ情報</param>
        /// <returns>判定データ</returns>
        private string[] MakeJudgmentData(int hChiVal, int hShiVal, string hSyuVal, SQliteDatabase.UserItemSetting headerInfo)
        {
            // Every slot starts empty, so an axis with no data or no allocation stays empty, and
            // the row writers leave that judgment column untouched.
            string[] ret = new string[3] { string.Empty, string.Empty, string.Empty };
            // 知識・思考の判定をするためのデータをheaderInfoの中から取り出す
            int[] chiBorder = new int[] { (int)headerInfo.AbBoundaryOfKnowledge, (int)headerInfo.BcBoundaryOfKnowledge };
            // Index 0 holds the A/B boundary and index 1 the B/C boundary, both converted to int
            // with a cast.
            int[] shiBorder = new int[] { (int)headerInfo.AbBoundaryOfThinking, (int)headerInfo.BcBoundaryOfThinking };

            // A negative score means no data. Otherwise boundaries are inclusive: with boundaries
            // 80 and 50, a score of 80 gives A, 79 gives B, 50 gives B and 49 gives C.
            if (0 <= hChiVal) // 判定するのに十分なデータが存在する
            {
                // When the knowledge allocation is 0, the slot stays empty even if a valid score
                // exists.
                if (headerInfo.ScoreOfKnowledge != 0) // 配点がある場合のみ
                {
                    if (hChiVal >= chiBorder[0]) ret[0] = "A";
                    else if (hChiVal >= chiBorder[1]) ret[0] = "B";
                    else ret[0] = "C";
                }
            }
            // The thinking axis follows the same rules, using its own boundaries and allocation.
            if (0 <= hShiVal) // 判定するのに十分なデータが存在する
            {
                if (headerInfo.ScoreOfThinking != 0) // 配点がある場合のみ
                {
                    if (hShiVal >= shiBorder[0]) ret[1] = "A";
                    else if (hShiVal >= shiBorder[1]) ret[1] = "B";
                    else ret[1] = "C";
                }
            }
            // The third slot is not graded in this overload; the caller's string is copied into
            // the result unchanged.
            ret[2] = hSyuVal;

            return ret;
        }

        /// <summary>
        /// 判定する（3軸）
        /// </summary>
        /// <param name="hChiVal">知識の得点</param>
        /// <param name="hShiVal">思考の得点</param>
        /// <param name="hSyuVal">主体性の得点</param>
        /// <param name="headerInfo">ヘッダ情報</param>
        /// <returns>判定データ</returns>
        private string[] MakeJudgmentData(int hChiVal, int hShiVal, int hSyuVal, SQliteDatabase.UserItemSetting headerInfo)
        {
            // This overload matches the two-axis one, except that the third slot is graded from an
            // integer score.
            string[] ret = new string[3] { string.Empty, string.Empty, string.Empty };
            // 知識・思考・主体性の判定をするためのデータをheaderInfoの中から取り出す
            int[] chiBorder = new int[] { (int)headerInfo.AbBoundaryOfKnowledge, (int)headerInfo.BcBoundaryOfKnowledge };
            int[] shiBorder = new int[] { (int)headerInfo.AbBoundaryOfThinking, (int)headerInfo.BcBoundaryOfThinking };
            // Subjective boundaries are read the same way as the other two: AB first, then BC.
            int[] syuBorder = new int[] { (int)headerInfo.AbBoundaryOfSubjective, (int)headerInfo.BcBoundaryOfSubjective };

            if (0 <= hChiVal) // 判定するのに十分なデータが存在する
            {
                if (headerInfo.ScoreOfKnowledge != 0) // 配点がある場合のみ
                {
                    if (hChiVal >= chiBorder[0]) ret[0] = "A";
                    else if (hChiVal >= chiBorder[1]) ret[0] = "B";
                    else ret[0] = "C";
                }
            }
            if (0 <= hShiVal) // 判定するのに十分なデータが存在する
            {
                if (headerInfo.ScoreOfThinking != 0) // 配点がある場合のみ
                {
                    if (hShiVal >= shiBorder[0]) ret[1] = "A";
                    else if (hShiVal >= shiBorder[1]) ret[1] = "B";
                    else ret[1] = "C";
                }
            }
            // The subjective score is graded only when it is non-negative and ScoreOfSubjective is
            // non-zero; otherwise ret[2] stays empty.
            if (0 <= hSyuVal) // 判定するのに十分なデータが存在する
            {
                if (headerInfo.ScoreOfSubjective != 0) // 配点がある場合のみ
                {
                    if (hSyuVal >= syuBorder[0]) ret[2] = "A";
                    else if (hSyuVal >= syuBorder[1]) ret[2] = "B";
                    else ret[2] = "C";
                }
            }

            return ret;
        }

        /// <summary>
        /// 判定する（2軸）
        /// </summary>
        /// <param name="hChiVal">知識の得点</param>
        /// <param name="hShiVal">思考の得点</param>
        /// <param name="hSyuVal">主体性汎用データ</param>
        /// <param name="headerInfo">ヘッダ情報</param>
        /// <returns>判定データ</returns>
        private string[] MakeJudgmentDataD(double hChiVal, double hShiVal, string hSyuVal, SQliteDatabase.UserItemSetting headerInfo)
        {
            // Double scores are compared against the integer boundaries without rounding, so 79.9
            // with an A/B boundary of 80 gives B.
            string[] ret = new string[3] { string.Empty, string.Empty, string.Empty };
            // 知識・思考の判定をするためのデータをheaderInfoの中から取り出す
            int[] chiBorder = new int[] { (int)headerInfo.AbBoundaryOfKnowledge, (int)headerInfo.BcBoundaryOfKnowledge };
            int[] shiBorder = new int[] { (int)headerInfo.AbBoundaryOfThinking, (int)headerInfo.BcBoundaryOfThinking };

            // Any negative double, not only -1, counts as missing data here.
            if (0 <= hChiVal) // 判定するのに十分なデータが存在する
            {
                if (headerInfo.ScoreOfKnowledge != 0) // 配点がある場合のみ
                {
                    if (hChiVal >= chiBorder[0]) ret[0] = "A";
                    else if (hChiVal >= chiBorder[1]) ret[0] = "B";
                    else ret[0] = "C";
                }
            }
            if (0 <= hShiVal) // 判定するのに十分なデータが存在する
            {
                if (headerInfo.ScoreOfThinking != 0) // 配点がある場合のみ
                {
                    if (hShiVal >= shiBorder[0]) ret[1] = "A";
                    else if (hShiVal >= shiBorder[1]) ret[1] = "B";
                    else ret[1] = "C";
                }
            }
            // As in the integer two-axis version, the third slot is passed through as text.
            ret[2] = hSyuVal;

            return ret;
        }

        /// <summary>
        /// 判定する（3軸）
        /// </summary>
        /// <param name="hChiVal">知識の得点</param>
        /// <param name="hShiVal">思考の得点</param>
        /// <param name="hSyuVal">主体性の得点</param>
        /// <param name="headerInfo">ヘッダ情報</param>
        /// <returns>判定データ</returns>
        private string[] MakeJudgmentDataD(double hChiVal, double hShiVal, double hSyuVal, SQliteDatabase.UserItemSetting headerInfo)
        {
            // Same rules as the integer three-axis overload, but fractional averages keep their
            // precision in the comparisons.
            string[] ret = new string[3] { string.Empty, string.Empty, string.Empty };
            // 知識・思考・主体性の判定をするためのデータをheaderInfoの中から取り出す
            int[] chiBorder = new int[] { (int)headerInfo.AbBoundaryOfKnowledge, (int)headerInfo.BcBoundaryOfKnowledge };
            int[] shiBorder = new int[] { (int)headerInfo.AbBoundaryOfThinking, (int)headerInfo.BcBoundaryOfThinking };
            int[] syuBorder = new int[] { (int)headerInfo.AbBoundaryOfSubjective, (int)headerInfo.BcBoundaryOfSubjective };

            if (0 <= hChiVal) // 判定するのに十分なデータが存在する
            {
                if (headerInfo.ScoreOfKnowledge != 0) // 配点がある場合のみ
                {
                    if (hChiVal >= chiBorder[0]) ret[0] = "A";
                    else if (hChiVal >= chiBorder[1]) ret[0] = "B";
                    else ret[0] = "C";
                }
            }
            if (0 <= hShiVal) // 判定するのに十分なデータが存在する
            {
                if (headerInfo.ScoreOfThinking != 0) // 配点がある場合のみ
                {
                    if (hShiVal >= shiBorder[0]) ret[1] = "A";
                    else if (hShiVal >= shiBorder[1]) ret[1] = "B";
                    else ret[1] = "C";
                }
            }
            // For example, with subjective boundaries 80 and 50, a score of 49.99 gives C.
            if (0 <= hSyuVal) // 判定するのに十分なデータが存在する
            {
                if (headerInfo.ScoreOfSubjective != 0) // 配点がある場合のみ
                {
                    if (hSyuVal >= syuBorder[0]) ret[2] = "A";
                    else if (hSyuVal >= syuBorder[1]) ret[2] = "B";
                    else ret[2] = "C";
                }
            }

            return ret;
        }

        /// <summary>
        /// 判定する
        /// </summary>
        /// <param name="kind">観点1、2、3</param>
        /// <param name="data">評価結果</param>
        /// <param name="headerInfo">ヘッダ情報</param>
        /// <returns>判定</returns>
        private string MakeJudgmentDataD(int kind, double data, ViewPointHeaderAndFullScoreInfoU headerInfo)
        {
            // Grades one viewpoint. The result is an empty string when the data is negative or the
            // viewpoint has no full score.
            string ret = string.Empty;
            int full = 0;
            // Only kinds 1 and 2 read a full score from this header type. Kind 3 and any other
            // value leave full at 0, so they always return an empty string.
            switch (kind)
            {
                case 1:
                    full = headerInfo.FullScoreKnowledge;
                    break;
                case 2:
                    full = headerInfo.FullScoreThinking;
                    break;
                default:
                    full = 0;
                    break;
            }

            // Boundaries come from the PrintSetting lookup, which runs a query on every call, even
            // when the early checks will leave the result empty.
            int[] hani = GetABCBoundaryValue(kind, headerInfo);
            // Example: data 65 with boundaries {80, 50} gives B. Data -1, or full 0, returns an
            // empty string.
            if (0 <= data && full != 0) // 判定するのに十分なデータが存在、および配点が存在する
            {
                if (data >= hani[0]) ret = "A";
                else if (data >= hani[1]) ret = "B";
                else ret = "C";
            }

            return ret;
        }

        /// <summary>
        /// 判定する
        /// </summary>
        /// <param name="kind">観点1、2、3</param>
        /// <param name="data">評価結果</param>
        /// <param name="headerInfo">ヘッダ情報</param>
        /// <returns>判定</returns>
        private string MakeJudgmentDataD(int kind, double data, SQliteDatabase.UserItemSetting headerInfo)
        {
            string ret = string.Empty;
            int full = 0;
            // Unlike the ViewPointHeaderAndFullScoreInfoU overload, this one maps kind 3 to
            // ScoreOfSubjective, so all three viewpoints can be graded.
            switch (kind)
            {
                case 1:
                    full = (int)headerInfo.ScoreOfKnowledge;
                    break;
                case 2:
                    full = (int)headerInfo.ScoreOfThinking;
                    break;
                case 3:
                    full = (int)headerInfo.ScoreOfSubjective;
                    break;
                default:
                    full = 0;
                    break;
            }

            // Boundaries come straight from headerInfo, with no database access.
            int[] hani = GetABCBoundaryValue(kind, headerInfo);
            // Full score and boundaries both come from the same UserItemSetting, so a zero
            // allocation suppresses grading even when boundaries are set.
            if (0 <= data && full != 0) // 判定するのに十分なデータが存在、および配点が存在する
            {
                if (data >= hani[0]) ret = "A";
                else if (data >= hani[1]) ret = "B";
                else ret = "C";
            }

            return ret;
        }

        /// <summary>
        /// ABC判定の境界値を取得する（印刷設定から）
        /// </summary>
        /// <param name="viewType">観点1、2、3</param>
        /// <param name="headerInfo">ヘッダ情報</param>
        /// <returns>境界値（AB、BC）</returns>
        private int[] GetABCBoundaryValue(int viewType, ViewPointHeaderAndFullScoreInfoU headerInfo)
        {
            // The defaults of 80 and 50 are returned unchanged when no PrintSetting record comes
            // back.
            int[] ret = new int[] { 80, 50 };
            // The lookup passes a PrintSetting that carries the header's UnitOrder and BasicCode
            // to GetList.
            List<SQliteDatabase.PrintSetting> settings = SQliteDatabase.AppMainManeger.GetInstance().GetList<SQliteDatabase.PrintSetting>(
                new SQliteDatabase.PrintSetting() { UnitOrder = headerInfo.UnitOrder, BasicDataCode = headerInfo.BasicCode });

            // When several records come back, their boundaries are added together, not averaged:
            // two records with A/B values 80 and 70 give 150. Sum over nullable values skips nulls
            // and yields 0 when every value is null, so .Value does not fail on nulls.
            if (0 < settings.Count)
            {
                switch (viewType)
                {
                    case 1:
                        ret[0] = settings.Sum(s => s.AbBoundaryOfKnowledge).Value;
                        ret[1] = settings.Sum(s => s.BcBoundaryOfKnowledge).Value;
                        break;
                    case 2:
                        ret[0] = settings.Sum(s => s.AbBoundaryOfThinking).Value;
                        ret[1] = settings.Sum(s => s.BcBoundaryOfThinking).Value;
                        break;
                    // View type 3 reads the knowledge boundaries, giving the same result as type
                    // 1.
                    case 3:
                        ret[0] = settings.Sum(s => s.AbBoundaryOfKnowledge).Value;
                        ret[1] = settings.Sum(s => s.BcBoundaryOfKnowledge).Value;
                        break;
                    // Any other view type resets the defaults of 80 and 50, even when records were
                    // found.
                    default:
                        ret[0] = 80;
                        ret[1] = 50;
                        break;
                }
            }

            return ret;
        }

        /// <summary>
        /// ABC判定の境界値を取得する（ユーザー設定から）
        /// </summary>
        /// <param name="viewType">観点1、2、3</param>
        /// <param name="headerInfo">ヘッダ情報</param>
        /// <returns>境界値（AB、BC）</returns>
        private int[] GetABCBoundaryValue(int viewType, SQliteDatabase.UserItemSetting headerInfo)
        {
            // Reads the boundary pair for the given view type directly from the user setting.
            // Unknown types get 80 and 50.
            int[] ret = new int[] { 80, 50 };
            switch (viewType)
            {
                case 1:
                    ret[0] = (int)headerInfo.AbBoundaryOfKnowledge;
                    ret[1] = (int)headerInfo.BcBoundaryOfKnowledge;
                    break;
                case 2:
                    ret[0] = (int)headerInfo.AbBoundaryOfThinking;
                    ret[1] = (int)headerInfo.BcBoundaryOfThinking;
                    break;
                case 3:
                    ret[0] = (int)headerInfo.AbBoundaryOfSubjective;
                    ret[1] = (int)headerInfo.BcBoundaryOfSubjective;
                    break;
                default:
                    ret[0] = 80;
                    ret[1] = 50;
                    break;
            }
            return ret;
        }

        #endregion

        #region □■□■ 行データ ■□■□
        /// <summary>
        /// 観点別の得点と判定を行に設定する
        /// </summary>
        /// <param name="row">設定先の行</param>
        /// <param name="num">列番号</param>
        /// <param name="paramSpread">表示パラメータ</param>
        /// <param name="hData">得点（知識・思考・主体性・計）</param>
        /// <param name="hSyuVal">主体性汎用データ</param>
        /// <param name="jData">判定データ</param>
        private void AddViewPointDataToRow(DataRow row, int num, ParmViewpointSpreadsheet paramSpread, int[] hData, string hSyuVal, string[] jData)
        {
            // A null row is what CreateNewRow and CreateAverageRow return for hidden rows, so
            // callers can pass their result here without checking it.
            if (row == null)
                return;

            // The "0##" format pads to three digits, so num 7 gives "HPKnowledge007" and 1234
            // gives "HPKnowledge1234". The column must exist in the row's table, or the DataRow
            // indexer throws.
            string colName = "HPKnowledge" + num.ToString("0##");
            // Only exactly -1 is skipped; any other negative value is written to the cell as is.
            if (hData[0] != -1)
                row[colName] = hData[0];

            colName = "HPThinking" + num.ToString("0##");
            if (hData[1] != -1)
                row[colName] = hData[1];

            // The Sensitive score column is written only when independent display is on, so the
            // flag and the column's presence must agree.
            if (paramSpread.DisplayIndependent && hData[2] != -1)
            {
                colName = "HPSensitive" + num.ToString("0##");
                row[colName] = hData[2];
            }
            // The total is written whenever it is not -1, whatever the display flags are.
            if (hData[3] != -1)
            {
                colName = "HPTotal" + num.ToString("0##");
                row[colName] = hData[3];
            }

            // Judgment columns are written only when ABC display is on, and each one only if its
            // slot was graded.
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
                // The Sensitive judgment column is gated by the same DisplayIndependent flag as
                // its score column.
                if (paramSpread.DisplayIndependent && jData[2] != string.Empty)
                {
                    colName = "JDSensitive" + num.ToString("0##");
                    row[colName] = jData[2];
                }
            }
        }

        /// <summary>
        /// 観点別の得点（小数）と判定を行に設定する
        /// </summary>
        /// <param name="row">設定先の行</param>
        /// <param name="num">列番号</param>
        /// <param name="paramSpread">表示パラメータ</param>
        /// <param name="hData">得点（知識・思考・主体性・計）</param>
        /// <param name="hSyuVal">主体性汎用データ</param>
        /// <param name="jData">判定データ</param>
        private void AddViewPointDataToRowD(DataRow row, int num, ParmViewpointSpreadsheet paramSpread, double[] hData, string hSyuVal, string[] jData)
        {
            // Same column layout as AddViewPointDataToRow, but this variant stores formatted text
            // rather than numbers.
            if (row == null)
                return;

            string colName = "HPKnowledge" + num.ToString("0##");
            // Every negative value is treated as missing. Values are stored as strings with four
            // significant digits: 66.6667 becomes "66.67" and 12345.6 becomes "1.235E+04".
            if (0 <= hData[0])
                row[colName] = hData[0].ToString("G4");

            colName = "HPThinking" + num.ToString("0##");
            if (0 <= hData[1])
                row[colName] = hData[1].ToString("G4");

            // As in the integer version, the Sensitive score column is written only under
            // DisplayIndependent.
            if (paramSpread.DisplayIndependent && 0 <= hData[2])
            {
                colName = "HPSensitive" + num.ToString("0##");
                row[colName] = hData[2].ToString("G4");
            }
            if (0 <= hData[3])
            {
                colName = "HPTotal" + num.ToString("0##");
                row[colName] = hData[3].ToString("G4");
            }

            // The judgment handling is identical to the integer version: empty slots are skipped.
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
                if (paramSpread.DisplayIndependent && jData[2] != string.Empty)
                {
                    colName = "JDSensitive" + num.ToString("0##");
                    row[colName] = jData[2];
                }
            }
        }

        /// <summary>
        /// 生徒の行を作成する
        /// </summary>
        /// <param name="paramSpread">表示パラメータ</param>
        /// <param name="student">生徒情報</param>
        /// <param name="className">クラス名</param>
        /// <returns>作成した行（生徒を表示しない場合はnull）</returns>
        private DataRow CreateNewRow(ParmViewpointSpreadsheet paramSpread, StudentInfo student, string className)
        {
            // Returns null when student rows are hidden; AddViewPointDataToRow then does nothing
            // for that student.
            if (!paramSpread.DisplayStudentDisp)
                return null;

            // NewRow only builds a row with the table's schema. The row does not appear in the
            // table's Rows until it is added.
            DataRow row = _viewPointDataTable.NewRow();
            row["StudentId"] = student.StudentId;
            row["ClassName"] = className;
            // Gender code 1 maps to 男 and 2 to 女. Every other code leaves the column blank.
            switch (student.Gender)
            {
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
        /// クラス平均の行を作成する
        /// </summary>
        private DataRow CreateClassAverageRow(ParmViewpointSpreadsheet paramSpread, string className)
        {
            // Type 1 selects the class-average flag and label.
            return CreateAverageRow(1, paramSpread, className);
        }

        /// <summary>
        /// 学年平均の行を作成する
        /// </summary>
        private DataRow CreateGradeAverageRow(ParmViewpointSpreadsheet paramSpread, string className)
        {
            // Any value other than 1 is treated as the grade average; 2 is passed here.
            return CreateAverageRow(2, paramSpread, className);
        }

        /// <summary>
        /// 平均の行を作成する
        /// </summary>
        /// <param name="averageType">1:クラス平均、それ以外:学年平均</param>
        /// <param name="paramSpread">表示パラメータ</param>
        /// <param name="className">クラス名</param>
        /// <returns>作成した行（表示しない場合はnull）</returns>
        private DataRow CreateAverageRow(int averageType, ParmViewpointSpreadsheet paramSpread, string className)
        {
            // The flag is chosen by averageType, and a hidden average row yields null, just like a
            // hidden student row.
            bool display = (averageType == 1) ? paramSpread.DisplayClassAverage : paramSpread.DisplayGradeAverage;
            if (!display)
                return null;

            DataRow row = _viewPointDataTable.NewRow();
            // Average rows carry DBNull in StudentId and No, which sets them apart from student
            // rows; ClassName is still filled in.
            row["StudentId"] = DBNull.Value;
            row["ClassName"] = className;
            row["Gender"] = string.Empty;
            row["No"] = DBNull.Value;
            row["Name"] = (averageType == 1) ? "クラス平均" : "学年平均";
            return row;
        }
        #endregion

        #region □■□■ CheckBox ■□■□
        /// <summary>
        /// 保存しているクラス判定表示項目表示・非表示表示項目内の指定した名称番号を取得する
        /// </summary>
        /// <param name="name">検索対象</param>
        private int JudgeSaveCheckBoxInfoNumber(string name)
        {
            // Returns the index of the first entry whose name matches. It also returns 0 when
            // there is no match or the list is null, so that outcome cannot be told apart from a
            // match at index 0.
            int ret = 0;
            if (_lstColumnOnOffInfo != null)
            {
                for (int i = 0; i < _lstColumnOnOffInfo.Count; i++)
                {
                    if (_lstColumnOnOffInfo[i].name == name)
                    {
                        ret = i;
                        // Setting i to Count ends the loop, so the first of any duplicate names
                        // wins.
                        i = _lstColumnOnOffInfo.Count;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// チェックボックスのオン・オフの名称の登録を削除する
        /// </summary>
        private void DeleteControlName()
        {
            // Assumes two header children per numbered group; 6 children give groups 001 to 003.
            // Any odd child is ignored.
            int numStk = stkHeader.Children.Count / 2;

            for (int k = 0; k < numStk; k++)
            {
                string num = (k + 1).ToString("0##");
                string stkOnName = "stkOn" + num;
                string stkOffName = "stkOff" + num;
                string chkOnName = "chkOn" + num;
                string chkOffName = "chkOff" + num;
                // UnregisterName throws for an unregistered name. Because all four calls share one
                // catch, the first failure skips the rest of that group's names.
                try
                {
                    stkHeader.UnregisterName(stkOnName);
                    stkHeader.UnregisterName(stkOffName);
                    stkHeader.UnregisterName(chkOnName);
                    stkHeader.UnregisterName(chkOffName);
                }
                catch { }
            }
        }

        /// <summary>
        /// チェックボックス名の末尾3桁から番号（0始まり）を取得する
        /// </summary>
        /// <param name="name">チェックボックス名</param>
        /// <returns>番号（取得できない場合は-1）</returns>
        private int GetCheckBoxNameNumber(string name)
        {
            // "chkOn003" gives 2. A non-numeric suffix gives -1, and a name shorter than three
            // characters makes Substring throw.
            int ret;
            if (int.TryParse(name.Substring(name.Length - 3), out ret))
                ret--;
            else
                ret = -1;
            return ret;
        }
        #endregion

        #region □■□■ 字句 ■□■□
        /// <summary>
        /// Boundary pair with the same 80 and 50 defaults as GetABCBoundaryValue; used per
        /// viewpoint in termBorders.
        /// </summary>
        public class BorderScore
        {
            public int AB { get; set; }
            public int BC { get; set; }

            public BorderScore()
            {
                AB = 80;
                BC = 50;
            }
        }

        /// <summary>
        /// 終了時の判定をする。
        /// </summary>
        /// <param name="semester">学期番号</param>
        /// <param name="score">領域ごとのスコアリストの配列</param>
        /// <param name="number">領域ごとのデータ数の配列</param>
        /// <returns>判定の結果（領域数分の配列）</returns>
        private string[] MakeTerminateJudgmentDataD2(int semester, double[] score, int[] number)
        {
            // Slots 0 to 2 hold the results for viewpoints 1 to 3; a slot stays empty when its
            // count is zero.
            string[] ret = new string[3] { string.Empty, string.Empty, string.Empty };

            // Both dictionaries are looked up by semester and then by viewpoint keys 1, 2 and 3. A
            // missing key throws KeyNotFoundException.
            Dictionary<int, int> dicMax = maxScores[semester];
            Dictionary<int, BorderScore> dicBorders = termBorders[semester];

            // 知
            if (0 < number[0]) // データがある
            {
                int max = dicMax[1];
                BorderScore border = dicBorders[1];
                // Turns the score into a percentage of the maximum: 36 out of 45 gives 80, which
                // is A when the A/B boundary is 80. A max of 0 produces Infinity, giving A, or
                // NaN, which fails both comparisons and gives C.
                double val = (score[0] * 100.0) / max;

                if (val >= border.AB) ret[0] = "A";
                else if (val >= border.BC) ret[0] = "B";
                else ret[0] = "C";
            }
            // 思
            if (0 < number[1]) // データがある
            {
                int max = dicMax[2];
                BorderScore border = dicBorders[2];
                // Same percentage scaling for thinking, using the key-2 maximum and boundaries.
                double val = (score[1] * 100.0) / max;

                if (val >= border.AB) ret[1] = "A";
                else if (val >= border.BC) ret[1] = "B";
                else ret[1] = "C";
            }
            // 態
            if (0 < number[2]) // データがある
            {
                int max = dicMax[3];
                BorderScore border = dicBorders[3];
                // Same percentage scaling for the third viewpoint, using the key-3 entries.
                double val = (score[2] * 100.0) / max;

                if (val >= border.AB) ret[2] = "A";
                else if (val >= border.BC) ret[2] = "B";
                else ret[2] = "C";
            }

            return ret;
        }

        /// <summary>
        /// 観点ごとの表示用データを作成する
        /// </summary>
        /// <param name="score">得点</param>
        /// <param name="number">データ数</param>
        /// <returns>表示用データ</returns>
        private string MakeTerminateJudgmentDataD(double score, int number)
        {
            // Grades the per-item average against the CST_IND_JUDGE_A and CST_IND_JUDGE_B
            // thresholds. With no data, or a negative average, the result stays empty.
            string ret = string.Empty;

            if (0 < number) // データが有る。
            {
                // For example, a score of 7 over 3 items gives an average of 2.333..., which is
                // then compared with the thresholds.
                double val = score / (number * 1.0);

                if (CST_IND_JUDGE_A <= val) // 判定A
                    ret = "A";
                else if (CST_IND_JUDGE_B <= val) // 判定B
                    ret = "B";
                else if (0 <= val) // 判定C(マイナス値判定は呼び出し側で行う）
                    ret = "C";
            }

            return ret;
        }
        #endregion

        #region □■□■ 年間評価 ■□■□


        /// <summary>
        /// 年間評価判定
        /// </summary>
        /// <returns>判定結果</returns>
        private string[] JudgeYearInd()
        {
            // Builds a new array of four "A" values on every call, without reading any score data.
            string[] result = new string[] { "A", "A", "A", "A" };
            return result;
        }

        #endregion

        #region □■□■ その他 ■□■□
        /// <summary>
        /// 終了時項目名を取得する
        /// </summary>
        /// <param name="start">開始インデックス</param>
        /// <param name="end">終了インデックス</param>
        private void SetTerminateColHeaderRange(out int start, out int end)
        {
            // The defaults of 0 and 3 also apply to any semester type not tested below. First
            // gives 0 to 1, Second 1 to 2, Third 2 to 3.
            start = 0;
            end = 3;
            // Year returns the same full range as the defaults, but it leaves the method early.
            if (eSemester == SemesterPeriod.SemesterType.Year)
            {
                // 年間の場合にはすべてを表示する
                start = 0;
                end = 3;
                return;
            }

            if (eSemester == SemesterPeriod.SemesterType.First)
            {
                start = 0;
                end = 1;
                return;
            }
            if (eSemester == SemesterPeriod.SemesterType.Second)
            {
                start = 1;
                end = 2;
                return;
            }
            if (eSemester == SemesterPeriod.SemesterType.Third)
            {
                start = 2;
                end = 3;
                return;
            }
        }

        /// <summary>
        /// 評価結果を加算する。（ー1を0に変換）
        /// </summary>
        /// <param name="data">評価結果</param>
        /// <returns>加算した評価結果</returns>
        private double CalcAddData(int data)
        {
            // Any negative value, not only -1, becomes 0, so it adds nothing to a running sum. For
            // example, -1 gives 0 and 15 gives 15.
            double ret = data;
            if (data < 0)
                ret = 0;

            return ret;
        }

        /// <summary>
        /// 評価結果を加算する。（ー1を0に変換）
        /// </summary>
        /// <param name="data">評価結果</param>
        /// <returns>加算した評価結果</returns>
        private double CalcAddDataD(double data)
        {
            // Same clamping as CalcAddData, for values that are already doubles.
            double ret = data;
            if (data < 0.0) // -1で初期化されているので、-1以下のデータはデータなしと判定する。
                ret = 0.0; // この値は加算されない。

            return ret;
        }

        /// <summary>
        /// 表示用の「計」列のデータを取得する
        /// </summary>
        /// <param name="data1">得点１</param>
        /// <param name="data2">得点２</param>
        /// <returns>計</returns>
        private double CalcDisplayTotalData(double data1, double data2)
        {
            // Returns -1 only when data2 is the value picked and is itself -1. Examples: 30 and -1
            // give 30; -1 and 12 give 12; -1 and -1 give -1.
            double ret = -1;

            if (0 <= data1 && 0 <= data2)
            {
                // 得点１と２が0以上の場合に計が表示される。
                ret = data1 + data2;
            }
            else if (0 <= data1)
            {
                // 得点１のみ0以上
                ret = data1;
            }
            else
            {
                // 得点２のみ0以上
                ret = data2;
            }
            return ret;
        }

        /// <summary>
        /// 表示用の「計」列のデータを取得する
        /// </summary>
        /// <param name="data1">得点１</param>
        /// <param name="data2">得点２</param>
        /// <param name="data3">得点３</param>
        /// <returns>計</returns>
        private double CalcDisplayTotalData(double data1, double data2, double data3)
        {
            // Adds only the non-negative inputs and returns -1 when none are present. For example,
            // 20, -1 and 15 give 35, and three -1 values give -1.
            double ret = 0;
            // This flag lets a true total of 0, such as 0, -1 and -1, be told apart from "no
            // data".
            bool isEmpty = true;

            if (0 <= data1)
            {
                ret += data1;
                isEmpty = false;
            }
            if (0 <= data2)
            {
                ret += data2;
                isEmpty = false;
            }
            if (0 <= data3)
            {
                ret += data3;
                isEmpty = false;
            }

            if (false == isEmpty)
                return ret;
            return -1;
        }

        /// <summary>
        /// Thin wrapper over Utility.DoEvents.
        /// </summary>
        private void DoEvents()
        {
            Utility.DoEvents();
        }
        #endregion

        #region □■□■ 色 ■□■□

        /// <summary>
        /// 指定したクラス名の背景色を返す
        /// </summary>
        /// <param name="name">クラス名</param>
        /// <returns>背景色</returns>
        private SolidColorBrush GetBackgroundColor(string name)
        {
            // bgSCBrush[9] is the fallback for unknown names. The brush at schName index k is
            // bgSCBrush[k + 2], so bgSCBrush needs at least schName.Length + 2 entries.
            SolidColorBrush ret = bgSCBrush[9];
            int imax = schName.Length;

            for (int k = 0; k < imax; k++)
            {
                if (name == schName[k])
                {
                    ret = bgSCBrush[k + 2];
                    // Jumping k to imax stops at the first matching name.
                    k = imax;
                }
            }
            return ret;
        }
        #endregion

        #region □■□■ ＨＰ・クラス平均 ■□■□
        /// <summary>
        /// 判定評価の変換
        /// 判定がない場合は0を返す
        /// </summary>
        private int CalcJudgeScore(string judge)
        {
            // Grades map to CST_IND_SCORE_A, B or C. Any other text, including null or an empty
            // string, gives 0, so missing grades add nothing to a sum.
            int ret = 0;

            if (judge == "A")
                ret = CST_IND_SCORE_A;
            if (judge == "B")
                ret = CST_IND_SCORE_B;
            if (judge == "C")
                ret = CST_IND_SCORE_C;

            return ret;
        }

        /// <summary>
        /// 評定得点の平均を表示
        /// </summary>
        /// <param name="sum">合計点</param>
        /// <param name="num">データ数</param>
        /// <returns>平均得点</returns>
        private double CalcDisplayScore(double sum, int num)
        {
            // Returns -1 when num is zero or negative, which keeps the no-data sentinel that the
            // display and row writers skip.
            double ret = -1;
            if (0 < num)
            {
                ret = sum / num;
            }
            return ret;
        }
        #endregion

        #region □■□■ エクセル ■□■□

        /// <summary>
        /// Plain label holder for fixed header texts in the Excel export; it has no behavior.
        /// </summary>
        public class ExcelDataFix
        {
            public string grade;
            public string subject;
            public string title;
            public string full;
            public string cls;
            public string sex;
            public string number;
            public string name;
            /// <summary>
            /// 凡例ラベル（指導要録記載対象領域）
            /// </summary>
            public string dArea;
            /// <summary>
            /// 凡例ラベル（学期）
            /// </summary>
            public string semester;
            /// <summary>
            /// 凡例ラベル（単元）
            /// </summary>
            public string unit;
            /// <summary>
            /// 凡例ラベル
            /// </summary>
            public string uName;
            /// <summary>
            /// 凡例ラベル
            /// </summary>
            public string kind1;
            /// <summary>
            /// 凡例ラベル
            /// </summary>
            public string kind2;
            /// <summary>
            /// 凡例ラベル
            /// </summary>
            public string kind3;
            /// <summary>
            /// 凡例ラベル
            /// </summary>
            public string total;
            public string perspective;
        }

        /// <summary>
        /// Header labels for the per-student row section of the export.
        /// </summary>
        public class ExcelDataRow
        {
            /// <summary>
            /// クラスのヘッダ
            /// </summary>
            public string cls;
            /// <summary>
            /// 性別のヘッダ
            /// </summary>
            public string sex;
            /// <summary>
            /// 出席番号のヘッダ
            /// </summary>
            public string number;
            /// <summary>
            /// 氏名のヘッダ
            /// </summary>
            public string name;
            /// <summary>
            /// 凡例ラベル
            /// </summary>
            public string kind1;
            /// <summary>
            /// 凡例ラベル
            /// </summary>
            public string kind2;
            /// <summary>
            /// 凡例ラベル
            /// </summary>
            public string kind3;
            /// <summary>
            /// 凡例ラベル
            /// </summary>
            public string total;
        }

        /// <summary>
        /// Per-column legend labels: full and gray pairs for the three viewpoints and the total,
        /// plus spacer and judgment labels.
        /// </summary>
        public class ExcelDataColumn
        {
            /// <summary>
            /// 凡例ラベル（指導要録記載対象領域）
            /// </summary>
            public string dArea;
            /// <summary>
            /// 凡例ラベル（学期）
            /// </summary>
            public string semester;
            /// <summary>
            /// 凡例ラベル（単元）
            /// </summary>
            public string unit;
            /// <summary>
            /// 凡例ラベル
            /// </summary>
            public string uName;

            /// <summary>
            /// 凡例ラベル
            /// </summary>
            public string full1;

            /// <summary>
            /// 凡例ラベル
            /// </summary>
            public string gray1;

            /// <summary>
            /// 凡例ラベル
            /// </summary>
            public string full2;
            /// <summary>
            /// 凡例ラベル
            /// </summary>
            public string gray2;

            /// <summary>
            /// 凡例ラベル
            /// </summary>
            public string full3;
            /// <summary>
            /// 凡例ラベル
            /// </summary>
            public string gray3;

            /// <summary>
            /// 凡例ラベル
            /// </summary>
            public string fullT;
            /// <summary>
            /// 凡例ラベル
            /// </summary>
            public string gray4;

            /// <summary>
            /// 凡例ラベル
            /// </summary>
            public string space;
            /// <summary>
            /// 凡例ラベル
            /// </summary>
            public string judge;
        }

        /// <summary>
        /// Matrix cell values: each score is paired with its judgment text, for viewpoints 1 to 3
        /// and the total.
        /// </summary>
        public class ExcelDataMatrix
        {
            public string score1;
            public string score1J;
            public string score2;
            public string score2J;
            public string score3;
            public string score3J;
            public string scoreT;
            public string scoreTJ;
        }

        /// <summary>
        /// Groups the export sections. The lists are not created here, so they stay null until
        /// assigned.
        /// </summary>
        public class ExcelData
        {
            public ExcelDataFix fix;
            public List<ExcelDataRow> row;
            public List<ExcelDataColumn> column;
            public List<ExcelDataMatrix> matrix;
        }

        #endregion

        #region □■□■ クラス定義 ■□■□
        /// <summary>
        /// Ties the stack panel and checkbox names to the lists of column names that are shown or
        /// hidden for one toggle.
        /// </summary>
        private class ColumnOnOffInfo
        {
            public string StackPanelName { get; set; }
            public string CheckOnName { get; set; }
            public string CheckOffName { get; set; }
            public List<string> ListOnColumn { get; set; }
            public List<string> ListOffColumn { get; set; }
            public bool check { get; set; }
            public string name { get; set; }
            public int number { get; set; }
        }

        private partial class AggregateViewPoint
        {
            /// <summary>
            /// 観点別のデータです。
            /// 子要素のInt32型のキーにはJudgementKeyファイルで使用しているキー番号を使用します。
            /// </summary>
            private Dictionary<int, ViewPointData> _dicViewPointData;

            /// <summary>
            /// Starts empty. Keys must be registered through RegisterTarget before any data can be
            /// added.
            /// </summary>
            public AggregateViewPoint()
            {
                _dicViewPointData = new Dictionary<int, ViewPointData>();
            }

            /// <summary>
            /// 格納されている辞書データを消去する
            /// </summary>
            public void Clear()
            {
                _dicViewPointData.Clear();
            }

            /// <summary>
            /// 格納されているデータ数を返す
            /// </summary>
            public int GetCount()
            {
                // Counts registered keys, not the data items added under them.
                return _dicViewPointData.Count;
            }

            /// <summary>
            /// 結果を格納できるようにキー情報を登録します。
            /// 本メソッドで登録された情報しか結果として加算しません。
            /// </summary>
            /// <param name="key">キー情報。JudgementKeyファイルで使用しているキーを使ってください。
            ///                              全学年・全教科で一意である必要があります。（例）
            ///                              int keyKnowledge = JudgementKey.cchBase + cchForChie; </param>
            /// <param name="fullScoreHyoukaKnowledge">総合評価における、配点上の知識得点満点</param>
            /// <param name="fullScoreHyoukaThinking">総合評価における、配点上の思考得点満点</param>
            /// <param name="fullScoreKakuninKnowledge">各評価における、配点上の知識得点満点</param>
            /// <param name="fullScoreKakuninThinking">各評価における、配点上の思考得点満点</param>
            /// <returns>0・登録成功、1・キーが登録済み</returns>
            /// <param name="rounding">平均値に対して四捨五入するかどうか（かまわないのであればfalse)</param>
            public int RegisterTarget(int key,
                int fullScoreHyoukaKnowledge,
                int fullScoreHyoukaThinking,
                int fullScoreKakuninKnowledge,
                int fullScoreKakuninThinking,
                bool rounding = false)
            {
                // A duplicate key returns 1 and leaves the existing entry, including its rounding
                // setting, unchanged.
                if (_dicViewPointData.ContainsKey(key))
                {
                    return 1;
                }

                // Four full scores are passed: the evaluation and confirmation values for
                // knowledge and thinking. Rounding is set before the entry becomes visible in the
                // dictionary.
                ViewPointData dataA = new ViewPointData(fullScoreHyoukaKnowledge, fullScoreHyoukaThinking, fullScoreKakuninKnowledge, fullScoreKakuninThinking);
                dataA.SetRounding(rounding);
                _dicViewPointData.Add(key, dataA);

                return 0;
            }

            /// <summary>
            /// 評価欄のデータ数を返す
            /// </summary>
            public int GetHyoukaPrintNumbers(int key)
            {
                // An unregistered key reports 0, which looks the same as a registered key with no
                // evaluation data.
                if (!_dicViewPointData.ContainsKey(key))
                {
                    return 0;
                }

                return _dicViewPointData[key].NumberOfDataH;
            }

            /// <summary>
            /// 確認欄のデータ数を返す
            /// </summary>
            public int GetKakuninPrintNumbers(int key)
            {
                if (!_dicViewPointData.ContainsKey(key))
                {
                    return 0;
                }

                return _dicViewPointData[key].NumberOfDataK;
            }

            /// <summary>
            /// 評価データを追加する。
            /// </summary>
            /// <param name="key">RegisterTargetで使用しているキーを使ってください</param>
            /// <param name="hpKnowledge">知識得点</param>
            /// <param name="hpThinking">思考得点</param>
            /// <param name="hpSubjective">主体性</param>
            /// <returns>キーが見つからない場合は失敗してエラーを返します。</returns>
            public int AddHyoukaData(int key, int hpKnowledge, int hpThinking, string hpSubjective)
            {
                // An unknown key returns 1 and the data is dropped. Return 0 means the values were
                // forwarded to that key's ViewPointData.
                if (!_dicViewPointData.ContainsKey(key))
                {
                    return 1;
                }

                _dicViewPointData[key].AddHyoukaData(hpKnowledge, hpThinking, hpSubjective);
                return 0;
            }

            /// <summary>
            /// 評価データを追加する。
            /// </summary>
            /// <param name="key">RegisterTargetで使用しているキーを使ってください</param>
            /// <param name="kpKnowledge">知識得点</param>
            /// <param name="kpThinking">思考得点</param>
            /// <returns>キーが見つからない場合は失敗してエラーを返します。</returns>
            public int AddKakuninData(int key, int kpKnowledge, int kpThinking)
            {
                // Same contract as AddHyoukaData, for confirmation scores, which carry no
                // subjective value.
                if (!_dicViewPointData.ContainsKey(key))
                {
                    return 1;
                }

                _dicViewPointData[key].AddKakuninData(kpKnowledge, kpThinking);
                return 0;
            }

            /// <summary>
            /// 評価の平均点を取得する。
            /// </summary>
            /// <param name="key">取得したい要素のキー</param>
            /// <param name="hyoukaPrintData">取得結果</param>
            /// <returns>0・平均取得成功、1・キーが登録されていない</returns>
            public int GetHyoukaPrintAverage(int key, out HyoukaPrintData hyoukaPrintData)
            {
                // The out value is always assigned: an unknown key gets a default HyoukaPrintData
                // and returns 1, so callers must check the return value before using the result.
                if (!_dicViewPointData.ContainsKey(key))
                {
                    hyoukaPrintData = new HyoukaPrintData();
                    return 1;
                }

                ViewPointData data = _dicViewPointData[key];
                // The average itself is computed by ViewPointData, using the rounding flag set at
                // registration.
                hyoukaPrintData = data.GetHyoukaPrintAverage();

                return 0;
            }
        }

        #endregion
    }
}
