/*
 * Plain data holder carrying three integer values, NumberA, NumberB and NumberC, with no logic of
 * its own.
 */
using System.Data.SQLite;

namespace Lorrelix.DBIO {
    //*********************
    //
    //   ABC生徒情報クラス
    //
    //*********************
    public class ABCNumbersInfo {

        public int NumberA { get; set; }
        public int NumberB { get; set; }
        public int NumberC { get; set; }
    }
}
