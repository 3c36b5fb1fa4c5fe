namespace Lorrelix.Common
{
    /// <summary>
    /// 問題属性（PrintInfoAttribute）と読取枠（PrintInfoRect）を合わせた1問分の情報
    /// </summary>
    public class QuestionAttrInfo
    {
        public string PrintCode { get; set; }
        public int AttributeNo { get; set; }
        public string Type { get; set; }
        public string View { get; set; }
        public string Score { get; set; }
        public string LargeQuestion { get; set; }
        public string MiddleQuestion { get; set; }
        public string SmallQuestion { get; set; }
        public string Summary { get; set; }
        public string Trend { get; set; }
        public string SameQuestion { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
