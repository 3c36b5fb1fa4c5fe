/*
 * Adds Grade and Subject columns to the inherited FiveStageRating data, so that the rating can be
 * stored per grade and subject.
 */
using SQLite;

namespace SQliteDatabase
{
    class FiveStageRatingSetting : FiveStageRating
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
