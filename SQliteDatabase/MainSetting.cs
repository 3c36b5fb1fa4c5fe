using SQLite;

namespace SQliteDatabase
{
    /// <summary>
    /// Application-wide setting for year, prefecture and send code.
    /// </summary>
    public class MainSetting
    {
        /// <summary>
        /// 年
        /// </summary>
        [DBColumn]
        public int? Year { get; set; }

        /// <summary>
        /// 県値
        /// </summary>
        [DBColumn]
        public int? Prefecture { get; set; }

        /// <summary>
        /// 送信コード
        /// </summary>
        [DBColumn]
        public string SendCode { get; set; }
    }
}
