/*
 * Database row for one student's evaluation in one grade and subject, optionally per semester and
 * view type, holding rates and the final results.
 */
using SQLite;

namespace SQliteDatabase
{
    /// <summary>
    /// The key and Grade, Subject and StudentId are flagged IsNotNull; every other column may stay
    /// null.
    /// </summary>
    class EvaluationData
    {
        /// <summary>
        /// 主キー
        /// </summary>
        [DBColumn(IsPrimary = true, IsNotNull = true, IsAutoincrement = true)]
        public int? EvaluationDataId { get; set; }

        /// <summary>
        /// 学年
        /// </summary>
        [DBColumn(IsNotNull = true)]
        public int? Grade { get; set; }

        /// <summary>
        /// 教科
        /// </summary>
        [DBColumn(IsNotNull = true)]
        public int? Subject { get; set; }

        /// <summary>
        /// 学生ID
        /// </summary>
        [DBColumn(IsNotNull = true)]
        public int? StudentId { get; set; }

        /// <summary>
        /// 学期
        /// </summary>
        [DBColumn]
        public int? Semester { get; set; }

        /// <summary>
        /// 観点の種類
        /// </summary>
        [DBColumn]
        public int? ViewType { get; set; }

        /// <summary>
        /// プリントの点数割合
        /// </summary>
        [DBColumn]
        public double? PrintRate { get; set; }

        /// <summary>
        /// ユーザ項目シートの点数割合
        /// </summary>
        [DBColumn]
        public double? UserItemRate { get; set; }

        /// <summary>
        /// プリントとユーザ項目シートから割り出された各観点の点数
        /// </summary>
        [DBColumn]
        public double? ViewRate  { get; set; }

        /// <summary>
        /// Unlike the numeric rates around it, the ABC result is kept as a string.
        /// </summary>
        [DBColumn]
        public string ABCRate { get; set; }

        /// <summary>
        /// Stored as a double, like the print, user item and view rates above it.
        /// </summary>
        [DBColumn]
        public double? EvaluationRate { get; set; }

        /// <summary>
        /// The five-stage result is kept as a nullable integer.
        /// </summary>
        [DBColumn]
        public int? FiveStage { get; set; }
    }
}
