using SQLite;

namespace SQliteDatabase
{
    /// <summary>
    /// One student's learning item score for one unit in one semester.
    /// </summary>
    public class LearningData
    {
        /// <summary>
        /// 主キー
        /// </summary>
        [DBColumn(IsPrimary = true, IsNotNull = true, IsAutoincrement = true)]
        public int? LearningDataId { get; set; }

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
        /// 学期
        /// </summary>
        [DBColumn(IsNotNull = true)]
        public int? Semester { get; set; }

        /// <summary>
        /// 単元番号
        /// </summary>
        [DBColumn(IsNotNull = true)]
        public int? UnitOrder { get; set; }

        /// <summary>
        /// 学生ID
        /// </summary>
        [DBColumn(IsNotNull = true)]
        public int? StudentId { get; set; }

        /// <summary>
        /// 学習項目の得点
        /// </summary>
        [DBColumn]
        public string Score { get; set; }
    }
}
