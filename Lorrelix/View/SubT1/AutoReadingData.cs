namespace Lorrelix.View.SubT1
{
    /// <summary>
    /// 自動読取データクラス
    /// </summary>
    public class AutoReadingData
    {
        /// <summary>
        /// クラス名
        /// </summary>
        public string ClassName { get; set; } = string.Empty;
        /// <summary>
        /// 属性番号
        /// </summary>
        public int AttributeNumber { get; set; }

        /// <summary>
        /// 読取種別
        /// </summary>
        public string Kind { get; set; }

        /// <summary>
        /// 読取種別
        /// </summary>
        public string ReadingType { get; set; } = string.Empty;

        /// <summary>
        /// 問内容
        /// </summary>
        public string Daimon { get; set; }

        /// <summary>
        /// 中問内容
        /// </summary>
        public string Cyuumon { get; set; }

        /// <summary>
        /// 小問内容
        /// </summary>
        public string Syoumon { get; set; }

        /// <summary>
        /// 判定
        /// </summary>
        public string Result { get; set; }

        /// <summary>
        /// 元判定
        /// </summary>
        public string OriginalResult { get; set; }

        /// <summary>
        /// Ｘ座標
        /// </summary>
        public double PositionX { get; set; }

        /// <summary>
        /// Ｙ座標
        /// </summary>
        public double PositionY { get; set; }

        /// <summary>
        /// 幅
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// 高さ
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// 配点
        /// </summary>
        public string Score { get; set; }

        /// <summary>
        /// 保存フラグ
        /// </summary>
        public bool ToBeSaved;

        /// <summary>
        /// 性別
        /// </summary>
        public int Gender { get; set; }

        /// <summary>
        /// 出席番号
        /// </summary>
        public int AttendenceNumber { get; set; }
    }

}
