/*
 * Defines plain data holders for the subquestion spreadsheet and chart. The score, large-question
 * and subquestion attribute rows use string fields ready for display, while BarGraphInfo carries
 * numeric rates as doubles. None of them has behavior beyond auto-properties and initial values.
 */
using Lorrelix.Common;
using Lorrelix.DBIO;

namespace Lorrelix.View.SubT2.SubQuestionSpreadsheet
{
    public class ScoreAttrInfo
    {
        public string Score { get; set; }
        /// <summary>
        /// View starts as a dash and Summary as a fixed score label; only Score starts null.
        /// </summary>
        public string View { get; set; } = "-";
        public string Summary { get; set; } = "得点";
    }
    public class BarGraphInfo
    {
        public double ClassScoreRate { get; set; }
        public double SchoolScoreRateAverage { get; set; }
        public double PrefecturalScoreRateAverage { get; set; }
        public double NationalScoreRateAverage { get; set; }

        public double AttitudeRateA { get; set; }
        public double AttitudeRateB { get; set; }
        public double AttitudeRateC { get; set; }
        public double SubjectSchool { get; set; }
        public double SubjectPref { get; set; }
        public double SubjectNational { get; set; }
    }

    public class LargeQuestionAttrInfo
    {
        public string Score { get; set; }
        /// <summary>
        /// Only View has an initial value here; Summary and LargeQuestion start null, unlike
        /// Summary in ScoreAttrInfo.
        /// </summary>
        public string View { get; set; } = "-";
        public string LargeQuestion { get; set; }
        public string Summary { get; set; }
    }

    public class SubQuestionAttrInfo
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
    }

}
