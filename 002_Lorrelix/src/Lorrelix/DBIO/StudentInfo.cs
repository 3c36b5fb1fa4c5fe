namespace Lorrelix.DBIO {
    //*********************
    //
    //   生徒情報クラス
    //
    //*********************
    public class StudentInfo {
        public int StudentId { get; set; }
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
