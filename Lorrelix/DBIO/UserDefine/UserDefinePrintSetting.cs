/*
 * Plain data rows for user-defined score items. Each setting row is keyed by Id, semester and
 * sequence number. It holds a title and a list of per-viewpoint full marks, each with an A/B and a
 * B/C threshold.
 */
using System.Collections.ObjectModel;

namespace Lorrelix.DBIO.UserDefine {
    //*********************
    //
    //   ユーザー入力項目設定の1行
    //
    //*********************
    public class UserDefinePrintSetting {
        public int Id { get; set; }
        public int Semester { get; set; }
        public int SeqNumber { get; set; }
        public string Title { get; set; }
        public ObservableCollection<ScoreParams> Params { get; set; }
    }

    //*********************
    //
    //   観点ごとの満点と境界点
    //
    //*********************
    public class ScoreParams {
        public string Title { get; set; }
        public int Max { get; set; }
        public int ThAtoB { get; set; }
        public int ThBtoC { get; set; }
    }
}
