/*
 * One reading frame on a scanned sheet. It holds the frame's reading type and scaled position, and
 * the question labels and score copied from the print attributes. Result holds the text recognized
 * inside the frame.
 */
namespace Lorrelix
{
    /// <summary>
    /// 自動読取の読取枠1つ分の情報と読取結果
    /// </summary>
    public class ReadingRectangleInfo
    {
        public string ReadingType { get; set; }
        public double PosX { get; set; }
        public double PosY { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public int AttributeNumber { get; set; }
        public string Kind { get; set; }
        public string LargeQuestion { get; set; }
        public string MiddleQuestion { get; set; }
        public string Question { get; set; }
        public string Score { get; set; }
        public string Result { get; set; }
    }
}
