using SQLite;


namespace SQliteDatabase
{
    /// <summary>
    /// Same shape as SettingPrint but for user-item sheets; the two are kept as separate tables.
    /// </summary>
    class SettingUserItem
    {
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
