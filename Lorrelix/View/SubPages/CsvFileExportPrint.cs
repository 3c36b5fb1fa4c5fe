/*
 * Holds the integer codes stored in PrintData for W-print viewpoint aggregation (print type,
 * viewpoint type and paper surface) as nested enums that callers cast to the stored numbers.
 */
namespace Lorrelix.View.SubPages
{
    /// <summary>
    /// PrintData の値（Wプリントの観点別集計表が読む PrintType / ViewType / Surface）
    /// </summary>
    public class CsvFileExportPrint
    {
        public class PrintCsvForGarnomex
        {
            /// <summary>
            /// PrintData.PrintType（2:Wプリント評価、3:Wプリント確認）
            /// </summary>
            public enum SetValueMode
            {
                STEP1 = 2,
                STEP2 = 3,
            }

            /// <summary>
            /// PrintData.ViewType（1:知識・技能、2:思考・判断・表現、3:主体的に学習に取り組む態度）
            /// </summary>
            public enum SubjectType
            {
                KNOWLEDGE = 1,
                THINK = 2,
                BIND = 3,
            }
        }

        /// <summary>
        /// PrintData.Surface（Wプリントの観点入力は両面分を 0 で保存する、1:表、2:裏）
        /// </summary>
        public enum Menmen
        {
            /// <summary>
            /// default(Menmen) is BOTH because its value is 0.
            /// </summary>
            BOTH = 0,
            FRONT = 1,
            BACK = 2,
        }
    }
}
