/*
 * Plain data holder for one grade's class settings; ClassDlg reads Max as the number of classes to
 * generate when the database has no class names.
 */
using System.Data.SQLite;

namespace Lorrelix.DBIO {
    //*********************
    //
    //   クラス設定情報クラス
    //
    //*********************
    public class ClassSettingInfo {
        public int Grade { get; set; }
        public int Max { get; set; }
        /// <summary>
        /// Intended to hold one of the ROSTER_TYPE codes below; the property itself accepts any
        /// integer.
        /// </summary>
        public int RosterType { get; set; }

        /// <summary>
        /// Integer codes for RosterType: UNITY is 0 and GENDER is 1.
        /// </summary>
        public static class ROSTER_TYPE {
            public static int UNITY     = 0;
            public static int GENDER    = 1;
        }
    }
}
