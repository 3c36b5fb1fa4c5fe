using SQLite;

namespace SQliteDatabase
{
    /// <summary>
    /// User-defined unit test per grade, subject and semester with points and rating boundaries per
    /// viewpoint.
    /// </summary>
    public class UserItemSetting
    {
        /// <summary>
        /// 主キー
        /// </summary>
        [DBColumn(IsPrimary = true, IsNotNull = true, IsAutoincrement = true)]
        public int? UserItemId { get; set; }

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

        /// <summary>
        /// 学期
        /// </summary>
        [DBColumn]
        public int? Semester { get; set; }

        /// <summary>
        /// 単元テスト番号
        /// </summary>
        [DBColumn]
        public int? Unit { get; set; }

        /// <summary>
        /// 単元テスト名
        /// </summary>
        [DBColumn]
        public string Name { get; set; }

        /// <summary>
        /// 知識項目の点数
        /// </summary>
        [DBColumn]
        public int? ScoreOfKnowledge { get; set; }

        /// <summary>
        /// 思考項目の点数
        /// </summary>
        [DBColumn]
        public int? ScoreOfThinking { get; set; }

        /// <summary>
        /// 記述項目の点数
        /// </summary>
        [DBColumn]
        public int? ScoreOfSubjective { get; set; }

        /// <summary>
        /// 知識の評価境界のAと丸の境界
        /// </summary>
        [DBColumn]
        public int? AbBoundaryOfKnowledge { get; set; }

        /// <summary>
        /// 知識の評価境界の丸とXの境界
        /// </summary>
        [DBColumn]
        public int? BcBoundaryOfKnowledge { get; set; }

        /// <summary>
        /// 思考の評価境界のAと丸の境界
        /// </summary>
        [DBColumn]
        public int? AbBoundaryOfThinking { get; set; }

        /// <summary>
        /// 思考の評価境界の丸とXの境界
        /// </summary>
        [DBColumn]
        public int? BcBoundaryOfThinking { get; set; }

        /// <summary>
        /// 記述の評価境界のAと丸の境界
        /// </summary>
        [DBColumn]
        public int? AbBoundaryOfSubjective { get; set; }

        /// <summary>
        /// 記述の評価境界の丸とXの境界
        /// </summary>
        [DBColumn]
        public int? BcBoundaryOfSubjective { get; set; }
    }
}
