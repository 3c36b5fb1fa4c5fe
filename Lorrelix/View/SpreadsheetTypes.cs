using Lorrelix.Common;

namespace Lorrelix.View
{
    /// <summary>
    /// 集計の単位（SubquestionSpreadsheetBase の画面配列の添字）
    /// </summary>
    public enum AggregateType
    {
        Class = 0,
        College = 1
    }

    /// <summary>
    /// プリントの面
    /// </summary>
    public enum FACE_TYPE
    {
        FRONT,
        BACK
    }

    /// <summary>
    /// 観点別学習状況シートの動作判定
    /// </summary>
    public static class ACTION_JUDGE
    {
        /// <summary>
        /// 学期を区切らない（年間）
        /// </summary>
        public static SemesterPeriod.SemesterType MODE_NO_SEMESTER { get; } = SemesterPeriod.SemesterType.All;
    }
}
