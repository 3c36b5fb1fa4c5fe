using System.Collections.Generic;
using System.Drawing;

namespace Lorrelix
{
    /// <summary>
    /// Holds one sheet's result from the scanned answer-sheet reader, together with its image and
    /// the codes identifying the print and the student.
    /// </summary>
    public class ResultReadingData
    {
        public enum CLASS_TYPE
        {
            NUMERIC,                // 0: 数値
            ALPHA,                  // 1: 記号
        }

        /// <summary>
        /// リーダーへの要求毎に発行したIDを格納
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 読取結果を格納
        /// </summary>
        public int Result { get; set; }

        /// <summary>
        /// リーダーから時系列で戻る番号を格納
        /// </summary>
        public int ReadOrder { get; set; } = 0;

        /// <summary>
        /// 処理結果コードを格納
        /// </summary>
        public int ErrCode { get; set; } = 0;

        /// <summary>
        /// 画像を保管
        /// </summary>
        public Image BitmapImg { get; set; }

        /// <summary>
        /// 画像のファイル名を保管
        /// </summary>
        public string BitmapFileName { get; set; } = string.Empty;

        /// <summary>
        /// UnitInfoの表示順
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// 学年
        /// </summary>
        public int Grade { get; set; }

        /// <summary>
        /// 印刷簡易コード
        /// </summary>
        public string ClassName { get; set; } = string.Empty;

        /// <summary>
        /// 印刷コード
        /// </summary>
        public string PrintCode { get; set; } = string.Empty;

        /// <summary>
        /// 基本データコード
        /// </summary>
        public string BasicCode { get; set; } = string.Empty;

        /// <summary>
        /// 出席番号
        /// </summary>
        public int AttendanceNumber { get; set; }

        /// <summary>
        /// 性別（男子:1、女子:2）
        /// </summary>
        public int Gender { get; set; } = 0;

        /// <summary>
        /// 数値読取が記号読取か
        /// </summary>
        public CLASS_TYPE ClassType { get; set; } = CLASS_TYPE.NUMERIC;

        /// <summary>
        /// 表裏判定（0:表 1:裏 2:ドキュメント）
        /// </summary>
        public int FrontBack { get; set; } = 0;

        /// <summary>
        /// 画像の幅
        /// </summary>
        public int ImageWidth { get; set; }

        /// <summary>
        /// 画像の高さ
        /// </summary>
        public int ImageHeight { get; set; }

        /// <summary>
        /// 四角形の配列
        /// </summary>
        public List<ReadingRectangleInfo> ListRect { get; set; } = null;

        /// <summary>
        /// 判定結果リスト
        /// </summary>
        public List<ResultJudgement> ListJudge { get; set; } = null;
    }

    public class ResultJudgement
    {
        public int AttributeNumber { get; set; }
        public string Result { get; set; }
    }
}
