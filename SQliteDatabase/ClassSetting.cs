using System;
using SQLite;

namespace SQliteDatabase
{
    /// <summary>
    /// Per-grade limit and unit for serial numbers; Type is marked as an exceptional measure.
    /// </summary>
    class ClassSetting
    {
        /// <summary>
        /// 学年
        /// </summary>
        [DBColumn]
        public int? Grade { get; set; }

        /// <summary>
        /// 通し番号の最大数
        /// </summary>
        [DBColumn]
        public int? Max { get; set; }

        /// <summary>
        /// 通し番号の単位
        /// 例外措置
        /// </summary>
        [DBColumn]
        public int? Type { get; set; }
    }
}
