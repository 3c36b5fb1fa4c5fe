/*
 * Rating row that combines Print, Leaning, Knowledge and Thinking strings into one Rating string.
 * Copy carries all five values to another instance.
 */
using SQLite;

namespace SQliteDatabase
{
    class RatingOfPrintAndLearningAndOther
    {

        [DBColumn]
        public string Print { get; set; }

        [DBColumn]
        public string Leaning { get; set; }


        [DBColumn]
        public string Knowledge { get; set; }

        [DBColumn]
        public string Thinking { get; set; }


        [DBColumn]
        public string Rating { get; set; }

        /// <summary>
        /// dest must not be null. All five properties are overwritten, so null values in this
        /// instance clear the destination.
        /// </summary>
        public void Copy(RatingOfPrintAndLearningAndOther dest)
        {
            dest.Print = this.Print;
            dest.Leaning = this.Leaning;
            dest.Knowledge = this.Knowledge;
            dest.Thinking = this.Thinking;
            dest.Rating = this.Rating;
        }
    }
}
