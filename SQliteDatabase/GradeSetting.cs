using SQLite;

namespace SQliteDatabase
{
    /// <summary>
    /// Per year and grade choice of subject, material workbook and textbooks, with two social
    /// studies slots for subjects that need two books.
    /// </summary>
    public class GradeSetting
    {
        /// <summary>
        /// 主キー
        /// </summary>
        [DBColumn(IsPrimary = true, IsNotNull = true, IsAutoincrement = true)]
        public int? GradeSettingId { get; set; }

        /// <summary>
        /// 年
        /// </summary>
        [DBColumn]
        public int? Year { get; set; }

        /// <summary>
        /// 学年
        /// </summary>
        [DBColumn]
        public int? Grade { get; set; }

        /// <summary>
        /// 教科の「1_国語」
        /// </summary>
        [DBColumn]
        public string Subject { get; set; }

        /// <summary>
        /// 読み込むエクセルのファイル名 Resultとメイン.xlsxの前の要素 「H30_2_高1」
        /// </summary>
        [DBColumn]
        public string Material { get; set; }

        /// <summary>
        /// 教科書類
        /// </summary>
        [DBColumn]
        public string Textbook { get; set; }

        /// <summary>
        /// 社会のタイプ番号 「5_地歴」
        /// </summary>
        [DBColumn]
        public string SocialStudeisType { get; set; }

        /// <summary>
        /// 社会の基本データの学年選択名 「1年生」
        /// </summary>
        [DBColumn]
        public string SocialGrade1 { get; set; }

        /// <summary>
        /// 社会の基本データの教科書選択 「A_地理」
        /// </summary>
        [DBColumn]
        public string SocialTextBook1 { get; set; }

        /// <summary>
        /// 社会の基本データの学年選択名 「2年生」
        /// </summary>
        [DBColumn]
        public string SocialGrade2 { get; set; }

        /// <summary>
        /// 社会の基本データの教科書選択 「B_日本史」
        /// </summary>
        [DBColumn]
        public string SocialTextBook2 { get; set; }

        /// <summary>
        /// 基本データの中にある A1（無しなら無記入）
        /// </summary>
        [DBColumn]
        public string BasicDataCode { get; set; }

        /// <summary>
        /// 基本データの中にある A2（社会などの2つ教科書が必要ならセット）
        /// </summary>
        [DBColumn]
        public string BasicDataCode2 { get; set; }
    }
}
