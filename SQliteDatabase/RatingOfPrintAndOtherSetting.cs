/*
 * Adds Grade and Subject. The inherited Copy transfers only the four base columns.
 */
using SQLite;


namespace SQliteDatabase
{
    class RatingOfPrintAndOtherSetting : RatingOfPrintAndOther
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
