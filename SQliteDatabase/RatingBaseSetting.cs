using SQLite;

namespace SQliteDatabase
{
    /// <summary>
    /// Picks which rating table and which five-stage method one grade and subject uses.
    /// </summary>
    class RatingBaseSetting
    {
        /// <summary>
        /// 学年
        /// </summary>
        [DBColumn(IsNotNull = true)]
        public int? Grade { get; set; }

        /// <summary>
        /// 教科
        /// </summary>
        [DBColumn(IsNotNull = true)]
        public int? Subject { get; set; }

        /// <summary>
        /// レーティングのタイプ
        /// </summary>
        [DBColumn]
        public int? RatingType { get; set; }

        /// <summary>
        /// 五段階評価のタイプ……「相対評価1」「絶対評価2」「相対評価3」の３つを数字で持つ。
        /// </summary>
        [DBColumn]
        public int? FiveStageType { get; set; }
    }
}
