/*
 * Pairs a semester value with its display name for selection lists. Every alias of All equals 0,
 * so a comparison against any of them gives the same result.
 */
namespace Lorrelix.Common
{
    /// <summary>
    /// 集計期間（学期）の選択肢
    /// </summary>
    public class SemesterPeriod
    {
        /// <summary>
        /// 学期。値はデータベースの Semester（0:年間、1～3:1～3学期）。年間の呼び名は画面ごとに違う。
        /// </summary>
        public enum SemesterType
        {
            All = 0,
            ALL = All,
            Year = All,
            WHOLE = All,
            First = 1,
            Second = 2,
            Third = 3,
        }

        public SemesterType Kind { get; set; }
        public string Name { get; set; }
    }
}
