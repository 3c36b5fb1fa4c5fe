namespace Lorrelix.DBIO.OverallEval
{
    /// <summary>
    /// 評価材の重みづけ（MaterialWeightSetting の1行：学期、単元番号、割合）
    /// </summary>
    public class MaterialWeight
    {
        /// <summary>
        /// 学期(1～3)
        /// </summary>
        public int Semester { get; set; }

        /// <summary>
        /// 単元番号（0は出版社教材、1以上はユーザー独自項目）
        /// </summary>
        public int SeqNumber { get; set; }

        /// <summary>
        /// 出版社教材の行
        /// </summary>
        public bool FlagBP { get; set; }

        /// <summary>
        /// 割合(%)
        /// </summary>
        public int Ratio { get; set; }

        /// <summary>
        /// 項目名
        /// </summary>
        public string Title { get; set; }
    }
}
