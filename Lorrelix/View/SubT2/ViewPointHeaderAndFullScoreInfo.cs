/*
 * Holds one unit's header data with full scores split into Knowledge, Thinking and Total for the
 * Hyouka and Kakunin sets; each Total is a stored value, not computed from its parts.
 */
namespace Lorrelix.View.SubT2
{
    public class ViewPointHeaderAndFullScoreInfo
    {
        public string BasicCode { get; set; }
        public int Semester { get; set; }
        public string UnitNumber { get; set; }
        public string UnitName { get; set; }
        public int UnitOrder { get; set; }
        public int FullScoreHyoukaKnowledge { get; set; }
        public int FullScoreHyoukaThinking { get; set; }
        public int FullScoreHyoukaTotal { get; set; }
        public int FullScoreKakuninKnowledge { get; set; }
        public int FullScoreKakuninThinking { get; set; }
        public int FullScoreKakuninTotal { get; set; }
    }
}
