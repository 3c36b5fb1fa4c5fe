/*
 * Student record keyed by an auto-increment StudentId, with grade, class, attendance number,
 * gender code and name all flagged IsNotNull. GenderString turns the numeric gender into a display
 * string.
 */
using SQLite;

namespace SQliteDatabase
{
    public class Student
    {
        /// <summary>
        /// Gender codes stored in the Gender column: 0 for unset, 1 for male and 2 for female.
        /// </summary>
        public static class GENDER
        {
            public const int MALE = 1;
            public const int FEMALE = 2;
            public const int UNDEF = 0;
        }

        /// <summary>
        /// 主キー
        /// </summary>
        [DBColumn(IsPrimary = true, IsNotNull = true, IsAutoincrement = true)]
        public int? StudentId { get; set; }

        /// <summary>
        /// 学年番号 4-3 なので 4
        /// </summary>
        [DBColumn(IsNotNull =true)]
        public int? Grade { get; set; }

        /// <summary>
        /// クラス番号 4-3 なので 3
        /// </summary>
        [DBColumn(IsNotNull = true)]
        public int? Class { get; set; }

        /// <summary>
        /// 出席番号
        /// </summary>
        [DBColumn(IsNotNull = true)]
        public int? No { get; set; }

        /// <summary>
        /// 1……男  2……女   数字はGENDERに依存
        /// </summary>
        [DBColumn(IsNotNull = true)]
        public int? Gender { get; set; }

        /// <summary>
        /// 生徒氏名
        /// </summary>
        [DBColumn(IsNotNull = true)]
        public string Name{ get; set; }

        /// <summary>
        /// 性別のボタングループ用プロパティ(Genderプロパティで格納し、保存する)
        /// </summary>
        public string GenderString
        {
            // The property has no setter and no DBColumn. A null Gender, or any code other than 1
            // or 2, falls through to "", just like UNDEF.
            get
            {
                if (Gender == GENDER.UNDEF) return "";
                if (Gender == GENDER.MALE  ) return "男";
                if (Gender == GENDER.FEMALE) return "女";

                return "";
            }
        }
    }
}
