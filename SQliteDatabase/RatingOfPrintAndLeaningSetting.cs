/*
 * Adds Grade and Subject. The inherited Copy transfers only Print, Leaning and Rating, never these
 * two.
 */
using SQLite;


namespace SQliteDatabase
{
    class RatingOfPrintAndLeaningSetting : RatingOfPrintAndLeaning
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
    }
}
