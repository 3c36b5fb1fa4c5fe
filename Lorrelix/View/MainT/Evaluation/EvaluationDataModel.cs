/*
 * Nested data for the overall evaluation grid. A student row holds class, number, name and gender,
 * plus a list of periods. Each period holds three viewpoint results, a total rate and a five-stage
 * rating. EvaluationView binds its columns by string path into this tree, for example
 * Semester[1].Thinking.ViewScore.
 */
using System.Collections.Generic;

namespace Lorrelix.View.MainT.Evaluation
{
    /// <summary>
    /// 総合判定 生徒1人分のデータ
    /// </summary>
    public class EvaluationDataModel
    {
        /// <summary>学年</summary>
        public string Grade { get; set; }
        /// <summary>教科</summary>
        public int Subject { get; set; }
        /// <summary>組（番号）</summary>
        public int? ClassNumber { get; set; }
        /// <summary>組（出力用の値）</summary>
        public int Class { get; set; }
        /// <summary>番号</summary>
        public int No { get; set; }
        /// <summary>氏名</summary>
        public string Name { get; set; }
        /// <summary>性別（"", 男, 女）</summary>
        public string Gender { get; set; }
        /// <summary>[0]:年間 [1]～[3]:1～3学期</summary>
        public List<EvaluationSemesterModel> Semester { get; set; } = new List<EvaluationSemesterModel>();
    }

    /// <summary>
    /// 総合判定 1期間分
    /// </summary>
    public class EvaluationSemesterModel
    {
        /// <summary>
        /// These three property names appear as strings in EvaluationView's binding paths, so a
        /// rename must be matched there.
        /// </summary>
        public EvaluationViewModel Knowlage { get; set; } = new EvaluationViewModel();
        /// <summary>
        /// Each viewpoint object is created up front, so paths such as
        /// Semester[n].Thinking.AbcJudge resolve before any score is filled in.
        /// </summary>
        public EvaluationViewModel Thinking { get; set; } = new EvaluationViewModel();
        public EvaluationViewModel Subjective { get; set; } = new EvaluationViewModel();
        /// <summary>総合得点率</summary>
        public double? TotalScore { get; set; }
        /// <summary>5段階評定</summary>
        public int? FiveStage { get; set; }
    }

    /// <summary>
    /// 総合判定 観点1つ分
    /// </summary>
    public class EvaluationViewModel
    {
        /// <summary>プリントの得点率</summary>
        public double? PrintScore { get; set; }
        /// <summary>ユーザ独自項目の得点率</summary>
        public double? UserScore { get; set; }
        /// <summary>評価材の重みづけ後の得点率</summary>
        public double? ViewScore { get; set; }
        /// <summary>ABC判定</summary>
        public string AbcJudge { get; set; } = "";
    }
}
