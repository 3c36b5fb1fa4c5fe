/*
 * One student's integer scores for one user item, split into knowledge, thinking and subjective
 * scores. The row has its own auto-increment key. UserItemId and StudentId are both flagged
 * IsNotNull and IsUnique, and the three score columns may stay null.
 */
using SQLite;


namespace SQliteDatabase
{
    public class UserItemData
    {
        /// <summary>
        /// 主キー
        /// </summary>
        [DBColumn(IsPrimary = true, IsNotNull = true, IsAutoincrement = true)]
        public int? UserItemDataId { get; set; }

        /// <summary>
        /// ユーザ項目ID
        /// </summary>
        [DBColumn(IsNotNull = true, IsUnique = true)]
        public int? UserItemId { get; set; }

        /// <summary>
        /// 学生ID
        /// </summary>
        [DBColumn(IsNotNull = true, IsUnique = true)]
        public int? StudentId { get; set; }

        /// <summary>
        /// 知識の得点
        /// </summary>
        [DBColumn]
        public int? KnowledgeScore { get; set; }

        /// <summary>
        /// 思考の得点
        /// </summary>
        [DBColumn]
        public int? ThinkingScore { get; set; }

        /// <summary>
        /// 記述の得点
        /// </summary>
        [DBColumn]
        public int? SubjectiveScore { get; set; }



    }
}
