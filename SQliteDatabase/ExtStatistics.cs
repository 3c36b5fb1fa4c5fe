/*
 * Row of external statistics identified by prefecture, print code, data type and question number,
 * with the value stored as a string. Clone gives an independent object with the same column
 * values. MakePC normalises a print code by stripping hyphens.
 */
using System;
using SQLite;


namespace SQliteDatabase
{
    class ExtStatistics
    {
        /// <summary>
        /// Numbered from 0 to 2.
        /// </summary>
        public enum ExtStatisticType
        {
            UnitAve = 0,
            QRate   = 1,
            PRate   = 2,
        }
        /// <summary>
        /// The three subjective grades A, B and C each get their own item, numbered 0 to 4 after
        /// knowledge and thinking.
        /// </summary>
        public enum PRateItem {
            KNOWLEDGE = 0,
            THINKING =1,
            SUBJECTIVE_A =2,
            SUBJECTIVE_B =3,
            SUBJECTIVE_C =4
        }

        /// <summary>
        /// 主キー
        /// </summary>
        [DBColumn(IsPrimary = true, IsNotNull = true, IsAutoincrement = true, IsUnique =true)]
        public int? ExtStatisticsId { get; set; }

        /// <summary>
        /// 都道府県値
        /// </summary>
        [DBColumn]
        public int? Prefecture { get; set; }

        /// <summary>
        /// プリントコード
        /// </summary>
        [DBColumn]
        public string PrintCode { get; set; }

        /// <summary>
        /// データの種類
        /// </summary>
        [DBColumn]
        public int? Type { get; set; }

        /// <summary>
        /// 設問番号
        /// </summary>
        [DBColumn]
        public int? Number { get; set; }

        /// <summary>
        /// 値
        /// </summary>
        [DBColumn]
        public string Value { get; set; }


        /// <summary>
        /// Copies every column, including ExtStatisticsId, so the copy keeps the same key as the
        /// source.
        /// </summary>
        internal ExtStatistics Clone()
        {
            return new ExtStatistics {
                ExtStatisticsId = this.ExtStatisticsId,
                Prefecture      = this.Prefecture,
                PrintCode       = this.PrintCode,
                Type            = this.Type,
                Number          = this.Number,
                Value           = this.Value
            };
        }

        /// <summary>
        /// Removes every hyphen, so "12-34-5" becomes "12345". A null code throws
        /// NullReferenceException.
        /// </summary>
        public static string MakePC(string printCode)
        {
            return printCode.Replace("-", "");
        }
    }
}
