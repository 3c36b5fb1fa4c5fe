using SQLite;

namespace SQliteDatabase
{
    /// <summary>
    /// One frame on a scanned worksheet image, keyed by print code plus frame number.
    /// </summary>
    public class PrintInfoRect
    {
        [DBColumn(IsUnique = true)]
        /// <summary>
        /// ユニークコード
        /// </summary>
        public string PrintCode { get; set; }

        [DBColumn(IsUnique = true)]
        /// <summary>
        /// 枠番号
        /// </summary>
        public int? RectNo { get; set; }

        /// <summary>
        /// Position and size are nullable, so a reader must handle a frame with missing geometry.
        /// </summary>
        [DBColumn]
        /// <summary>
        /// X座標
        /// </summary>
        public int? X { get; set; }

        [DBColumn]
        /// <summary>
        /// Y座標
        /// </summary>
        public int? Y { get; set; }

        [DBColumn]
        /// <summary>
        /// 幅
        /// </summary>
        public int? Width { get; set; }

        [DBColumn]
        /// <summary>
        /// 高さ
        /// </summary>
        public int? Height { get; set; }

        [DBColumn]
        /// <summary>
        /// 段組み
        /// </summary>
        public int? Flag { get; set; }

        /// <summary>
        /// Joins back to PrintInfoAttribute.AttributeNo; null means the frame could not be matched
        /// to a column.
        /// </summary>
        [DBColumn]
        /// <summary>
        /// 解答領域が含まれている列番号 (情報が足りない場合はnull)
        /// </summary>
        public int? AttributeNo { get; set; }
    }
}
