/*
 * Holds the options for the viewpoint spreadsheet. The constructor delegates to ClearAll, so a
 * fresh instance and a reset one start from the same defaults.
 */
using Lorrelix.Common;

namespace Lorrelix.View.SubT2
{
    public class ParmViewpointSpreadsheet
    {
        public SemesterPeriod.SemesterType SelectedSemester { get; set; }
        public string TargetClass { get; set; }
        public bool DisplayStandard { get; set; }
        public bool DisplayIndependent { get; set; }
        public bool DisplayKakuninPrint { get; set; }
        public bool DisplayABCJudgment { get; set; }
        public bool DisplayStudentDisp { get; set; }
        public bool DisplayClassAverage { get; set; }
        public bool DisplayGradeAverage { get; set; }

        public ParmViewpointSpreadsheet()
        {
            this.ClearAll();
        }

        /// <summary>
        /// Resets all nine properties: the semester goes to All, TargetClass to an empty string,
        /// DisplayStandard off and every other display flag on.
        /// </summary>
        public void ClearAll()
        {
            this.SelectedSemester = SemesterPeriod.SemesterType.All;
            this.TargetClass = string.Empty;
            this.DisplayStandard = false;
            this.DisplayIndependent = true;
            this.DisplayKakuninPrint = true;
            this.DisplayABCJudgment = true;
            this.DisplayStudentDisp = true;
            this.DisplayClassAverage = true;
            this.DisplayGradeAverage = true;
        }
    }
}
