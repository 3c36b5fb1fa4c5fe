/*
 * Scopes the inherited semester and view weight to a grade and subject. The inherited Copy leaves
 * Grade and Subject untouched.
 */
using SQLite;


namespace SQliteDatabase
{
    class ViewWeightSetting : SettingViewWeight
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
