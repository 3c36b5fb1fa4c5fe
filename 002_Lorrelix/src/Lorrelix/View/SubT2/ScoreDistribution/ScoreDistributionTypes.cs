namespace Lorrelix.View.SubT2.ScoreDistribution
{
    /// <summary>
    /// PrintData.PrintType の値
    /// </summary>
    public class PDPrintType
    {
        public enum TYPE
        {
            WB_LESSON = 1,  // 学習の達成
            WP = 2,         // Wプリント（評価）
            WP_CONFIRM = 3  // Wプリント（確認）
        }
    }

    /// <summary>
    /// 学習の達成の PrintData.Surface の値（PrintData.SurfaceType と同じ）
    /// </summary>
    public enum WBPaperSurfaceType
    {
        Upper = 1,
        Lower = 2,
        ConfirmPaper = 3,
        ConfirmPaperWrong = 4
    }

    /// <summary>
    /// Wプリントの PrintData.Surface の値
    /// </summary>
    public enum WPPaperSurfaceType
    {
        Problem = 1,
        ProblemCollectionRight = 2,
        ProblemCollectionWrong = 3
    }
}
