using SQLite;


namespace SQliteDatabase
{
    /// <summary>
    /// Averages of a print for either the whole grade or a class, with national and prefecture
    /// figures beside them.
    /// </summary>
    class PrintAverageData
    {
        /// <summary>
        /// 主キー
        /// </summary>
        [DBColumn(IsPrimary = true, IsNotNull = true, IsAutoincrement = true)]
        public int? PrintAverageDataId { get; set; }

        /// <summary>
        /// レコードが手作業で紐づくプリントの番号
        /// </summary>
        [DBColumn(IsNotNull = true, IsUnique = true)]
        public string PrintCode { get; set; }

        /// <summary>
        /// 学年OR クラスのいずれかの0 , 1 指定
        /// </summary>
        [DBColumn(IsNotNull = true, IsUnique = true)]
        public int? GradeClassType { get; set; }

        /// <summary>
        /// 観点の種類
        /// </summary>
        [DBColumn]
        public int? ViewType { get; set; }

        /// <summary>
        /// 平均点
        /// </summary>
        [DBColumn]
        public double? AverageScore { get; set; }
        /// <summary>
        /// 得点率
        /// </summary>
        [DBColumn]
        public double? ScoreRate { get; set; }

        /// <summary>
        /// 全国平均点
        /// </summary>
        [DBColumn]
        public double? NationalAverageScore { get; set; }
        /// <summary>
        /// 全国得点率
        /// </summary>
        [DBColumn]
        public double? NationalScoreRate { get; set; }

        /// <summary>
        /// 都道府県平均点
        /// </summary>
        [DBColumn]
        public double? PrefectureAverageScore { get; set; }
        /// <summary>
        /// 都道府県得点率
        /// </summary>
        [DBColumn]
        public double? PrefectureScoreRate { get; set; }

        /// <summary>
        /// A評価の点数
        /// </summary>
        [DBColumn]
        public int? SubjectiveA { get; set; }

        /// <summary>
        /// B評価の点数
        /// </summary>
        [DBColumn]
        public int? SubjectiveB { get; set; }


        /// <summary>
        /// C評価の点数
        /// </summary>
        [DBColumn]
        public int? SubjectiveC { get; set; }

        /// <summary>
        /// Stored as a whole number, unlike the other rates.
        /// </summary>
        [DBColumn]
        public int? AchievementRate { get; set; }
    }
}
