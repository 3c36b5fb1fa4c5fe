/*
 * Textbook name row identified by subject and serial number, both flagged IsNotNull and IsUnique.
 */
using SQLite;


namespace SQliteDatabase
{
    class TextBookData
    {
        /// <summary>
        /// 教科
        /// </summary>
        [DBColumn(IsNotNull = true, IsUnique = true)]
        public int? Subject { get; set; }

        /// <summary>
        /// 通し番号
        /// </summary>
        [DBColumn(IsNotNull = true, IsUnique = true)]
        public int? No { get; set; }

        /// <summary>
        /// 教科書名
        /// </summary>
        [DBColumn]
        public string Name { get; set; }
    }
}
