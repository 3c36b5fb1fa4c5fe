/*
 * Holds the options for the subquestion spreadsheet as plain settable properties, with no logic
 * beyond resetting them. The constructor and ClearAll share one set of defaults, so a new instance
 * and a cleared one hold the same values.
 */
namespace Lorrelix.View.SubT2
{
    public class ParmSubquestionSpreadsheet
    {
        public bool DisplayClass { get; set; }
        public string TargetClass { get; set; }
        public bool SurfaceFlg { get; set; }
        public WprintKind WPrint { get; set; }
        public string UnitSelection { get; set; }
        public string PrintCodeS { get; set; }
        public string PrintCodeB { get; set; }
        public bool DisplayNationwideAverage { get; set; }
        public bool DisplayPrefectureAverage { get; set; }
        public int MaterialNo { get; set; }

        public ParmSubquestionSpreadsheet()
        {
            this.ClearAll();
        }

        /// <summary>
        /// Resets all ten properties: strings become empty rather than null, SurfaceFlg and
        /// DisplayClass become true, both average flags become false, WPrint becomes NoUseing and
        /// MaterialNo becomes 0.
        /// </summary>
        public void ClearAll()
        {
            this.TargetClass = string.Empty;
            this.SurfaceFlg = true;
            this.WPrint = WprintKind.NoUseing;
            this.UnitSelection = string.Empty;
            this.DisplayClass = true;
            this.PrintCodeS = string.Empty;
            this.PrintCodeB = string.Empty;
            this.DisplayNationwideAverage = false;
            this.DisplayPrefectureAverage = false;
            this.MaterialNo = 0;
        }

        public enum WprintKind
        {
            /// <summary>
            /// 変換しない
            /// </summary>
            NoUseing,
            /// <summary>
            /// 評価
            /// </summary>
            Evaluation,
            /// <summary>
            /// 確認
            /// </summary>
            Kakunin,
        }
    }
}
