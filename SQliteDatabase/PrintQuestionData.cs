/*
 * Per-student record of the recognition result for one answer column of a print, identified by
 * print code, student and attribute number. It holds the question numbers, the judgment and a
 * partial score. The overloaded == compares all of these values and ignores the auto-increment
 * key, so two rows saved separately with the same content compare equal.
 */
using SQLite;

namespace SQliteDatabase
{
    public class PrintQuestionData
    {
        /// <summary>
        /// 主キー
        /// </summary>
        [DBColumn(IsPrimary = true, IsNotNull = true, IsAutoincrement = true)]
        public int? PrintQuestionDataId { get; set; }

        /// <summary>
        /// プリントユニークコード
        /// </summary>
        [DBColumn(IsNotNull = true)]
        public string PrintCode{ get; set; }

        /// <summary>
        /// 学生ID
        /// </summary>
        [DBColumn(IsNotNull = true)]
        public int? StudentId { get; set; }

        // ここからは、記録用の画像認識結果
        // 列番号
        [DBColumn(IsNotNull = true)]
        public int? AttributeNo { get; set; }

        /// <summary>
        /// 採点領域の大問番号
        /// </summary>
        [DBColumn]
        public string LargeQuestion { get; set; }

        /// <summary>
        /// 採点領域の中問番号
        /// </summary>
        [DBColumn]
        public string MiddleQuestion { get; set; }

        /// <summary>
        /// 採点領域の小問番号
        /// </summary>
        [DBColumn]
        public string SmallQuestion { get; set; }

        /// <summary>
        /// 採点領域の判定……○ △ ×
        /// </summary>
        [DBColumn]
        public string Judgment { get; set; }

        /// <summary>
        /// 部分点
        /// </summary>
        [DBColumn]
        public int? PartScore { get; set; }

        // ==============================
        // 演算子 オーバライド
        // ==============================
        public static bool operator ==(PrintQuestionData a, PrintQuestionData b)
        {

            // The casts to object make this a reference comparison, so the operator does not call
            // itself. Two nulls, or the same instance, are equal.
            if ((object)a == (object)b) return true;
            // Exactly one null operand makes them unequal.
            if ((object)a == null || (object)b == null) return false;

            // Every field is checked with no early exit. Nullable ints are equal when both are
            // null, and strings are compared by value.
            bool result = true;

            if (a.PrintCode != b.PrintCode ) result = false;
            if (a.StudentId != b.StudentId ) result = false;
            if (a.AttributeNo != b.AttributeNo ) result = false;
            if (a.LargeQuestion != b.LargeQuestion ) result = false;
            if (a.MiddleQuestion != b.MiddleQuestion ) result = false;
            if (a.SmallQuestion != b.SmallQuestion ) result = false;
            if (a.Judgment != b.Judgment ) result = false;
            if (a.PartScore != b.PartScore ) result = false;

            return result;
        }

        /// <summary>
        /// Defined as the plain negation of ==, because C# requires these operators in pairs.
        /// </summary>
        public static bool operator !=(PrintQuestionData a, PrintQuestionData b)
        {
            return !(a == b);
        }
    }
}
