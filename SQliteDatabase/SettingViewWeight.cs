/*
 * Integer weight for one view in one semester. The weight column is named Wegiht as it stands.
 */
using SQLite;


namespace SQliteDatabase
{
    class SettingViewWeight
    {
        /// <summary>
        /// 学期
        /// </summary>
        [DBColumn]
        public int? Semester { get; set; }

        /// <summary>
        /// 観点
        /// </summary>
        [DBColumn]
        public int? View { get; set; }

        /// <summary>
        /// 重み
        /// </summary>
        [DBColumn]
        public int? Wegiht { get; set; }

        /// <summary>
        /// dest must not be null. All three columns are overwritten, including with nulls.
        /// </summary>
        public void Copy(SettingViewWeight dest)
        {
            dest.Semester = this.Semester;
            dest.View     = this.View;
            dest.Wegiht   = this.Wegiht;
        }

    }
}
