using SQLite;


namespace SQliteDatabase
{
    /// <summary>
    /// Setting of one print in a unit, with points and rating boundaries for the knowledge and
    /// thinking viewpoints.
    /// </summary>
    public class PrintSetting
    {
        /// <summary>
        /// 主キー
        /// </summary>
        [DBColumn(IsPrimary = true, IsNotNull = true, IsAutoincrement = true)]
        public int? PrintSettingId { get; set; }

        /// <summary>
        /// A1 が示す文字列。表面ならA1
        /// </summary>
        [DBColumn(IsNotNull = true)]
        public string BasicDataCode { get; set; }

        /// <summary>
        /// プリントのID
        /// </summary>
        [DBColumn(IsNotNull = true)]
        public string PrintCodeFront { get; set; }

        /// <summary>
        /// プリントのID(裏面が指定されていたらセット)
        /// </summary>
        [DBColumn(IsNotNull = true)]
        public string PrintCodeBack { get; set; }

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
        /// 単元 5-3 などのフォーマット
        /// </summary>
        [DBColumn]
        public string UnitNumber { get; set; }

        /// <summary>
        /// 単元番号。シートの上から順に番号付けしたもの。
        /// </summary>
        [DBColumn]
        public int? UnitOrder { get; set; }

        /// <summary>
        /// 単元番号のデフォルト値
        /// </summary>
        [DBColumn(IsNotNull = true)]
        public int? UnitOrderDefault { get; set; }

        /// <summary>
        /// 単元名
        /// </summary>
        [DBColumn]
        public string UnitName { get; set; }

        /// <summary>
        /// 学期
        /// </summary>
        [DBColumn]
        public int? Semester { get; set; }

        /// <summary>
        /// 知識の点数
        /// </summary>
        [DBColumn]
        public int? ScoreOfKnowledge { get; set; }

        /// <summary>
        /// 思考の点数
        /// </summary>
        [DBColumn]
        public int? ScoreOfThinking { get; set; }

        /// <summary>
        /// 知識の想定点数
        /// </summary>
        [DBColumn]
        public int? ScoreOfKnowledge1 { get; set; }

        /// <summary>
        /// 思考の想定点数
        /// </summary>
        [DBColumn]
        public int? ScoreOfThinking1 { get; set; }

        /// <summary>
        /// 複数観点列に対応させて、この観点はこっちの点数だよとするため
        /// </summary>
        [DBColumn]
        public int? ScoreOfKnowledge2 { get; set; }

        /// <summary>
        /// 複数観点列に対応させて、この観点はこっちの点数だよとするため
        /// </summary>
        [DBColumn]
        public int? ScoreOfThinking2 { get; set; }

        /// <summary>
        /// 記述の点数
        /// </summary>
        [DBColumn]
        public string ScoreOfSubjective { get; set; }


        /// <summary>
        /// 知識のAと丸の境界
        /// </summary>
        [DBColumn]
        public int? AbBoundaryOfKnowledge { get; set; }

        /// <summary>
        /// 知識の丸とXの境界
        /// </summary>
        [DBColumn]
        public int? BcBoundaryOfKnowledge { get; set; }

        /// <summary>
        /// 思考のAと丸の境界
        /// </summary>
        [DBColumn]
        public int? AbBoundaryOfThinking { get; set; }

        /// <summary>
        /// 思考の丸とXの境界
        /// </summary>
        [DBColumn]
        public int? BcBoundaryOfThinking { get; set; }

    }
}
