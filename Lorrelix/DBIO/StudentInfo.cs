namespace Lorrelix.DBIO {
    //*********************
    //
    //   生徒情報クラス
    //
    //*********************
    public class StudentInfo {
        /// <summary>
        /// -1 はまだ保存していない生徒（ClassRosterBase.Save が INSERT する）
        /// </summary>
        public int StudentId { get; set; } = -1;
        public int Grade { get; set; }
        public int Class { get; set; }
        public int No { get; set; }
        /// <summary>
        /// Student.GENDER の値（1:男、2:女）
        /// </summary>
        public int Gender { get; set; }
        public string Name { get; set; }
    }
}
