/*
 * Scopes the combined rating row to a grade and subject. The inherited Copy leaves Grade and
 * Subject untouched.
 */
using SQLite;


namespace SQliteDatabase
{
    class RatingOfPrintAndLearningAndOtherSetting : RatingOfPrintAndLearningAndOther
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
