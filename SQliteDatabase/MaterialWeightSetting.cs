using SQLite;

namespace SQliteDatabase
{
    /// <summary>
    /// Multiplier applied to one unit's material in a semester, per grade and subject.
    /// </summary>
    class MaterialWeightSetting
    {
        /// <summary>
        /// 学年
        /// </summary>
        [DBColumn]
        public int? Grade { get; set; }

        /// <summary>
        /// 教科
        /// </summary>
        [DBColumn]
        public int? Subject { get; set; }

        /// <summary>
        /// 単元
        /// </summary>
        [DBColumn]
        public int? Unit { get; set; }

        /// <summary>
        /// 学期
        /// </summary>
        [DBColumn]
        public int? Semester { get; set; }

        /// <summary>
        /// 倍率
        /// </summary>
        [DBColumn]
        public int? Weight { get; set; }
    }
}
