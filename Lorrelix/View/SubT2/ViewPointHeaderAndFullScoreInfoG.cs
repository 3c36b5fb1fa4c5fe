/*
 * Holds one unit's header data with full scores in three groups, Surface, Backside and Total, each
 * split into Knowledge, Thinking and Total. All nine scores are stored values; nothing here adds
 * the groups together.
 */
namespace Lorrelix.View.SubT2
{
    public class ViewPointHeaderAndFullScoreInfoG
    {
        public string BasicCode { get; set; }
        public int Semester { get; set; }
        public string UnitNumber { get; set; }
        public int UnitOrder { get; set; }
        public string UnitName { get; set; }
        public int FullScoreSurfaceKnowledge { get; set; }
        public int FullScoreSurfaceThinking { get; set; }
        public int FullScoreSurfaceTotal { get; set; }
        public int FullScoreBacksideKnowledge { get; set; }
        public int FullScoreBacksideThinking { get; set; }
        public int FullScoreBacksideTotal { get; set; }
        public int FullScoreTotalKnowledge { get; set; }
        public int FullScoreTotalThinking { get; set; }
        public int FullScoreTotalTotal { get; set; }
    }
}
