/*
 * One row of print settings: the basic data code, default unit order, semester, unit number and
 * title, plus an observable collection of score parameters.
 */
using System.Collections.ObjectModel;
using Lorrelix.DBIO.UserDefine;

namespace Lorrelix.DBIO.BPrint {
    //*********************
    //
    //   パラプリント設定の1行
    //
    //*********************
    public class BPrintSetting {
        public int Id { get; set; }
        public string BasicDataCode { get; set; }
        public int UnitOrderDefault { get; set; }
        public int Semester { get; set; }
        public string UnitNumber { get; set; }
        public string Title { get; set; }
        public ObservableCollection<ScoreParams> Params { get; set; }
    }
}
