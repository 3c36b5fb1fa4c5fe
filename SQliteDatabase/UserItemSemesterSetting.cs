using SQLite;


namespace SQliteDatabase
{
    /// <summary>
    /// User-item score settings per semester and viewpoint, for one grade and subject.
    /// </summary>
    class UserItemSemesterSetting
    {
        /// <summary>
        /// 観点（View列の値、ConstViewのIdと同じ）
        /// </summary>
        public enum SettingType
        {
            KNOWLEDGE = 1,
            THINKING = 2,
            SUBJECTIVE = 3,
        }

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
        /// 前期後期
        /// </summary>
        [DBColumn]
        public int? Semester { get; set; }

        /// <summary>
        /// 観点
        /// </summary>
        [DBColumn]
        public int? View { get; set; }

        /// <summary>
        /// 得点
        /// </summary>
        [DBColumn]
        public int? Score { get; set; }

        /// <summary>
        /// 記述
        /// </summary>
        [DBColumn]
        public string Subjective { get; set; }

        /// <summary>
        /// Aと円の境界
        /// </summary>
        [DBColumn]
        public int? AbBoundary { get; set; }

        /// <summary>
        /// 円と×の境界
        /// </summary>
        [DBColumn]
        public int? BcBoundary { get; set; }


    }
}
