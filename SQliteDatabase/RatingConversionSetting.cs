/*
 * Scopes the inherited semester A/B/C scores to a grade and subject.
 */
using SQLite;


namespace SQliteDatabase
{
    class RatingConversionSetting : RatingConversion
    {
        [DBColumn]
        public int? Grade { get; set; }

        [DBColumn]
        public int? Subject { get; set; }
    }
}
