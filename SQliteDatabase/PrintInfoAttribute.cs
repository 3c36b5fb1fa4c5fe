using System;
using SQLite;

namespace SQliteDatabase
{
    /// <summary>
    /// One row per answer column of a scanned worksheet, keyed by print code plus column number;
    /// the question numbers and viewpoint are kept as text.
    /// </summary>
    public class PrintInfoAttribute
    {
        /// <summary>
        /// IsUnique is set on both PrintCode and AttributeNo, so whatever unique constraint the
        /// table builder emits from it decides whether a code may hold many columns.
        /// </summary>
        [DBColumn(IsUnique = true)]
        /// <summary>
        /// ユニークコード
        /// </summary>
        public string PrintCode { get; set; }

        [DBColumn(IsUnique = true)]
        /// <summary>
        /// 列番号(マーク情報)
        /// </summary>
        public int? AttributeNo { get; set; }

        [DBColumn]
        /// <summary>
        /// 列情報
        /// </summary>
        public string Type { get; set; }

        [DBColumn]
        /// <summary>
        /// 観点
        /// </summary>
        public string View { get; set; }

        [DBColumn]
        /// <summary>
        /// 得点
        /// </summary>
        public string Score { get; set; }

        /// <summary>
        /// Links the column to a PrintInfoRect with the same print code and RectNo.
        /// </summary>
        [DBColumn]
        /// <summary>
        /// 枠情報
        /// </summary>
        public int? RectNo { get; set; }

        [DBColumn]
        /// <summary>
        /// 大問
        /// </summary>
        public string LargeQuestion { get; set; }

        [DBColumn]
        /// <summary>
        /// 中問
        /// </summary>
        public string MiddleQuestion { get; set; }

        [DBColumn]
        /// <summary>
        /// 小問
        /// </summary>
        public string SmallQuestion { get; set; }

        [DBColumn]
        /// <summary>
        /// 概要
        /// </summary>
        public string Summary { get; set; }

        [DBColumn]
        /// <summary>
        /// 傾向
        /// </summary>
        public string Trend { get; set; }

        [DBColumn]
        /// <summary>
        /// 同類問題
        /// </summary>
        public string SameQuestion { get; set; }
    }
}
