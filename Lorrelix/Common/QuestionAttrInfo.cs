/*
 * Adds the same-question link and the read frame's position and size to the inherited question
 * attributes.
 */
using Lorrelix.View.SubT2.SubQuestionSpreadsheet;

namespace Lorrelix.Common
{
    /// <summary>
    /// 問題属性（PrintInfoAttribute）と読取枠（PrintInfoRect）を合わせた1問分の情報
    /// </summary>
    public class QuestionAttrInfo : SubQuestionAttrInfo
    {
        public string SameQuestion { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
