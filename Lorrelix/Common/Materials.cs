/*
 * Names the kinds of material and derives the social-studies grade pair for basic data. TYPE gives
 * several aliases to the same numeric values so each screen can use its own term. GetString
 * returns a NAME string for the two named kinds and an empty string for anything else. GetSocGrade
 * depends only on whether the layout is PAI and whether the grade is 3 or above.
 */
using Lorrelix.Model;

namespace Lorrelix.Common
{
    /// <summary>
    /// 教材の種類と名称
    /// </summary>
    public static class Materials
    {
        /// <summary>
        /// 教材の種類。値は DisplayControlInfo.Material / DBOperation.BasicMaterial / PrintData.PrintType と同じ
        /// （0:なし、1:学習の達成、2:Wプリント）。画面ごとに呼び名が違うため同じ値に別名を置く。
        /// </summary>
        public enum TYPE
        {
            NONE = 0,
            /// <summary>
            /// Aliases share one value, so a switch cannot hold case labels for both NONE and NULL,
            /// or for two of the TASSEI aliases.
            /// </summary>
            NULL = NONE,
            TASSEI = 1,
            GakusyuunoTassei = TASSEI,
            Gakushuu = TASSEI,
            G = TASSEI,
            GP = TASSEI,
            ABC = TASSEI,
            WB = TASSEI,
            WP = 2,
        }

        /// <summary>
        /// 社会の教科書の組み方（InitSetupModel.SOC_TYPE と同じ値）
        /// </summary>
        public enum JI_TYPE
        {
            GAKKO = (int)InitSetupModel.SOC_TYPE.PAI,
        }

        /// <summary>
        /// Wプリントの付属教材
        /// </summary>
        public enum WP_SUB_TYPE
        {
            WP_KAKUNIN,
        }

        /// <summary>
        /// 教材名（BasicData.Material / GradeSetting.Material の文字列）
        /// </summary>
        public static class NAME
        {
            public static string TASSEI { get; } = "学習の達成";
            public static string WP { get; } = "Wプリント";
        }

        public static string GetString(TYPE type)
        {
            switch (type)
            {
                case TYPE.TASSEI: return NAME.TASSEI;
                case TYPE.WP: return NAME.WP;
                // NONE and any value without a name give an empty string, not null.
                default: return string.Empty;
            }
        }

        public static string GetWPSubString(WP_SUB_TYPE type)
        {
            switch (type)
            {
                case WP_SUB_TYPE.WP_KAKUNIN: return "確認プリント";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// 学年と社会の組み方から、社会の基本データ（BasicData.Grade, Grade2）の学年の組を返す。
        /// π型は地理・歴史を並行して学ぶため1・2年は両方の学年が同じ、3年は歴史・公民。
        /// 座布団型は1年が地理、2年が歴史だけで2冊目はなし（0）、3年は歴史・公民。
        /// </summary>
        public static (int, int) GetSocGrade(int grade, InitSetupModel.SOC_TYPE type)
        {
            // Example: grade 2 with PAI gives (2, 2); grade 2 with the other layout gives (2, 0);
            // grade 3 gives (3, 3) whatever the layout.
            if (type == InitSetupModel.SOC_TYPE.PAI || grade >= 3)
            {
                return (grade, grade);
            }
            return (grade, 0);
        }
    }
}
