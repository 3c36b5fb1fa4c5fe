using SQLite;

namespace SQliteDatabase
{
    /// <summary>
    /// Display name for one grade and class pair.
    /// </summary>
    class ClassName
    {
        /// <summary>
        /// 学年
        /// </summary>
        [DBColumn]
        public int? Grade { get; set; }

        /// <summary>
        /// クラス
        /// </summary>
        [DBColumn]
        public int? Class { get; set; }

        /// <summary>
        /// クラス名
        /// </summary>
        [DBColumn]
        public string Name { get; set; }
    }
}
