/*
 * Holds one unit's header data with a single set of full scores for Knowledge, Thinking,
 * Independent and Total, each stored rather than computed.
 */
namespace Lorrelix.View.SubT2
{
    public class ViewPointHeaderAndFullScoreInfoU
    {
        public string BasicCode { get; set; }
        public int Semester { get; set; }
        public string UnitNumber { get; set; }
        public int UnitOrder { get; set; }
        public string UnitName { get; set; }
        public int FullScoreKnowledge { get; set; }
        public int FullScoreThinking { get; set; }
        public int FullScoreIndependent { get; set; }
        public int FullScoreTotal { get; set; }
    }
}
