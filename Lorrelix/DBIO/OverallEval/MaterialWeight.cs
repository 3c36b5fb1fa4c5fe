/*
 * Data rows for grading settings: a weight ratio per material for a semester and sequence number,
 * and per-perspective weights held as a semester plus an observable list of perspective and weight
 * pairs.
 */
using System.Collections.ObjectModel;

namespace Lorrelix.DBIO.OverallEval {
    //*********************
    //
    //   教材ごとの重み（評定設定）
    //
    //*********************
    public class MaterialWeight {
        public int Semester { get; set; }
        public int SeqNumber { get; set; }
        public string Title { get; set; }
        public int Ratio { get; set; }
        public bool FlagBP { get; set; }
    }

    //*********************
    //
    //   観点ごとの重み（評定設定）
    //
    //*********************
    public class PerspectWeight {
        public int Semester { get; set; }
        public ObservableCollection<WeightParams> Params { get; set; }

        public class WeightParams {
            public string Perspect { get; set; }
            public int Weight { get; set; }
        }
    }
}
