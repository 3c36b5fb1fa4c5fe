
namespace Lorrelix.View.SubT2.MaterialList
{
    /// <summary>
    /// 教材更新対象者一覧用のモデルクラス
    /// </summary>
    class MaterialListModel
    {
        /// <summary>
        /// セルのカラー
        /// </summary>
        public System.Windows.Media.Brush UnitColor { get; set; }

        /// <summary>
        /// 単位数
        /// </summary>
        public string UnitNumber { get; set; } = "-";

        /// <summary>
        /// 単元名
        /// </summary>
        public string UnitName { get; set; } = "-";

        /// <summary>
        /// 種類
        /// </summary>
        public string Printname { get; set; } = "-";



        /// <summary>
        /// 観点名
        /// </summary>
        public string[] ViewName { get; } = new[] { "知識", "思考", "合計", "確認P" };
        /// <summary>
        /// 知識
        /// </summary>
        public MaterialScore Knowlage { get; set; } = new MaterialScore();

        /// <summary>
        /// 思考
        /// </summary>
        public MaterialScore Thinking { get; set; } = new MaterialScore();

        /// <summary>
        /// 主体的
        /// </summary>
        public SubjectiveScore Subjective { get; set; } = new SubjectiveScore();

        /// <summary>
        /// 合計
        /// </summary>
        public MaterialScore Total { get; set; } = new MaterialScore();

        /// <summary>
        /// 確認
        /// </summary>
        public MaterialScore Confirm { get; set; } = new MaterialScore();
    }

    /// <summary>
    /// 教材修正対象一覧用のスコアクラス
    /// </summary>
    class MaterialScore
    {
        /// <summary>
        /// 満点
        /// </summary>
        public string TotalScore { get; set; } = "-";

        /// <summary>
        /// 平均
        /// </summary>
        public string AgerageScore { get; set; } = "-";

        /// <summary>
        /// 得点率
        /// </summary>
        public string ScoreRate { get; set; } = "-";
    }

    /// <summary>
    /// 教材修正対象一覧用の主体性クラス
    /// </summary>
    class SubjectiveScore : MaterialScore
    {
        /// <summary>
        /// A評価の数
        /// </summary>
        public long A { get; set; }

        /// <summary>
        /// B評価の数
        /// </summary>
        public long B { get; set; }

        /// <summary>
        /// C評価の数
        /// </summary>
        public long C { get; set; }


    }
}
