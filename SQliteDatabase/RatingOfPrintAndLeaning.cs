/*
 * Row that maps a combination of Print and Leaning strings to a Rating string. Copy overwrites all
 * three columns of the destination.
 */
using SQLite;

namespace SQliteDatabase
{
    class RatingOfPrintAndLeaning
    {
        [DBColumn]
        public string Print { get; set; }

        [DBColumn]
        public string Leaning { get; set; }

        [DBColumn]
        public string Rating { get; set; }

        public void Copy(RatingOfPrintAndLeaning dest)
        {
            dest.Print  = this.Print;
            dest.Leaning  = this.Leaning;
            dest.Rating = this.Rating;
        }


    }
}
