using SQLite;


namespace SQliteDatabase
{
    /// <summary>
    /// User-item sheet averages for the grade or a class, per semester and viewpoint.
    /// </summary>
    class UserItemAverageData
    {
        /// <summary>
        /// 主キー
        /// </summary>
        [DBColumn(IsPrimary = true, IsNotNull = true, IsAutoincrement = true)]
        public int? UserItemAverageDataId { get; set; }

        /// <summary>
        /// 学年OR クラスのいずれかの0 , 1 指定
        /// </summary>
        [DBColumn(IsNotNull = true, IsUnique = true)]
        public int? GradeClassType { get; set; }

        /// <summary>
        /// 学期
        /// </summary>
        [DBColumn]
        public int? Semester { get; set; }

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

    }
}
