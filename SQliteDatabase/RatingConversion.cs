/*
 * Per-semester set of three integer scores for A, B and C. Copy overwrites all four columns of the
 * destination.
 */
using SQLite;

namespace SQliteDatabase
{
    class RatingConversion
    {
        [DBColumn]
        public int? Semester { get; set; }

        [DBColumn]
        public int? ScoreA { get; set; }

        [DBColumn]
        public int? ScoreB { get; set; }

        [DBColumn]
        public int? ScoreC { get; set; }


        /// <summary>
        /// dest must not be null. Its previous values are replaced, including with nulls.
        /// </summary>
        public void Copy(RatingConversion dest)
        {
            dest.Semester = this.Semester;
            dest.ScoreA   = this.ScoreA;
            dest.ScoreB   = this.ScoreB;
            dest.ScoreC   = this.ScoreC;
        }



    }
}
