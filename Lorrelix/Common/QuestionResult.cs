/*
 * Holds one question's judgment text and partial score.
 */
namespace Lorrelix.Common
{
    /// <summary>
    /// 1問分の採点結果（PrintQuestionData）
    /// </summary>
    public class QuestionResult
    {
        public string Judgment { get; set; }
        public int PartScore { get; set; }
    }
}
