/*
 * Rating row that maps Print, Knowledge and Thinking strings to a Rating string, with no Leaning
 * column. Copy overwrites all four of these in the destination.
 */
using SQLite;

namespace SQliteDatabase
{
    class RatingOfPrintAndOther
    {
        [DBColumn]
        public string Print { get; set; }


        [DBColumn]
        public string Knowledge { get; set; }

        [DBColumn]
        public string Thinking { get; set; }


        [DBColumn]
        public string Rating { get; set; }

        public void Copy(RatingOfPrintAndOther dest)
        {
            dest.Print = this.Print;
            dest.Knowledge = this.Knowledge;
            dest.Thinking = this.Thinking;
            dest.Rating = this.Rating;
        }

    }
}
