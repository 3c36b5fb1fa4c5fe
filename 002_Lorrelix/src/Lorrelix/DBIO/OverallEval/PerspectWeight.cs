using System.Collections.ObjectModel;

namespace Lorrelix.DBIO.OverallEval
{
    /// <summary>
    /// 観点の重みづけ（学期ごとの3観点の重み）
    /// </summary>
    public class PerspectWeight
    {
        /// <summary>
        /// 学期（0は年間）
        /// </summary>
        public int Semester { get; set; }

        /// <summary>
        /// 観点ごとの重み（知識、思考、主体的の順）
        /// </summary>
        public ObservableCollection<WeightParams> Params { get; set; }

        public class WeightParams
        {
            /// <summary>
            /// 観点名
            /// </summary>
            public string Perspect { get; set; }

            /// <summary>
            /// 重み
            /// </summary>
            public int Weight { get; set; }
        }
    }
}
