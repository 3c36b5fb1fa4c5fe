using SQLite;

namespace SQliteDatabase
{
    /// <summary>
    /// One student's score for one viewpoint on one print of a unit.
    /// </summary>
    public class PrintData
    {
        /// <summary>
        /// 主キー
        /// </summary>
        [DBColumn(IsPrimary = true, IsNotNull = true, IsAutoincrement = true)]
        public int? PrintDataId { get; set; }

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
        /// 学期
        /// </summary>
        [DBColumn(IsNotNull = true)]
        public int? Semester { get; set; }

        /// <summary>
        /// 単元
        /// </summary>
        [DBColumn(IsNotNull = true)]
        public int? Unit { get; set; }

        /// <summary>
        /// プリントタイプ
        /// </summary>
        [DBColumn(IsNotNull = true)]
        public int? PrintType { get; set; }

        /// <summary>
        /// 学生ID
        /// </summary>
        [DBColumn(IsNotNull = true)]
        public int? StudentId { get; set; }

        /// <summary>
        /// 観点
        /// </summary>
        [DBColumn]
        public int? ViewType { get; set; }

        /// <summary>
        /// 得点 Printが3点 Thinkingが2点 など
        /// </summary>
        [DBColumn]
        public int? Score { get; set; }

        /// <summary>
        /// 記述評価。存在しない場合はnull
        /// </summary>
        [DBColumn]
        public string ScoreABC { get; set; }

        /// <summary>
        /// プリント全体の記述系見込み点数
        /// </summary>
        [DBColumn]
        public string Subjective { get; set; }

        /// <summary>
        /// 表裏情報。0ならデータなし 1なら表 2なら裏 3なら表裏
        /// </summary>
        [DBColumn]
        public int? Surface { get; set; }

        /// <summary>
        /// PrintType の値（1:学習の達成、2:Wプリント評価、3:Wプリント確認）
        /// </summary>
        public enum Type
        {
            GakusyuunoTassei = 1
        }

        /// <summary>
        /// ViewType の値
        /// </summary>
        public enum ViewPointType
        {
            Knowledge = 1,
            Thinking = 2
        }

        /// <summary>
        /// Surface の値（3・4 は満点で切り詰めた表・裏の写し）
        /// </summary>
        public enum SurfaceType
        {
            Obverse = 1,
            Backside = 2,
            Simple = 3,
            Sencond = 4
        }


    }
}
