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
    /// 学習の達成の PrintData.Surface の値（表は 1、無ければ 3、裏は 2、無ければ 4：観点入力・観点別集計表と同じ組）
    /// </summary>
    public enum WBPaperSurfaceType
    {
        Upper = 1,
        Lower = 3,
        ConfirmPaper = 2,
        ConfirmPaperWrong = 4
    }

    /// <summary>
    /// Wプリントの PrintData.Surface の値（0 は両面一括、無ければ表 1＋裏 2：観点入力・観点別集計表と同じ）
    /// </summary>
    public enum WPPaperSurfaceType
    {
        Problem = 0,
        ProblemCollectionRight = 1,
        ProblemCollectionWrong = 2
    }
}
