/*
 * Application-wide lookup tables: subject names indexed by subject number minus one, prefecture
 * names indexed by prefecture number with 0 meaning nationwide, and regex patterns for hosts that
 * bypass the proxy. GetDisplayStringForSubject turns a subject enum value into a SubjectString
 * index and returns a blank placeholder when the index falls outside the table.
 */
namespace Lorrelix.Common
{
    /// <summary>
    /// アプリ全体で使う定数
    /// </summary>
    public class Const
    {
        /// <summary>
        /// 教科名（教科番号-1がインデックス）
        /// </summary>
        public static readonly string[] SubjectString = { "国語", "社会", "数学", "理科", "英語" };

        /// <summary>
        /// 都道府県名（都道府県番号がインデックス、0は全国＝都道府県未設定）
        /// </summary>
        public static readonly string[] PREF_NAME =
        {
            "全国",
            "北海道", "青森県", "岩手県", "宮城県", "秋田県", "山形県", "福島県",
            "茨城県", "栃木県", "群馬県", "埼玉県", "千葉県", "東京都", "神奈川県",
            "新潟県", "富山県", "石川県", "福井県", "山梨県", "長野県", "岐阜県",
            "静岡県", "愛知県", "三重県", "滋賀県", "京都府", "大阪府", "兵庫県",
            "奈良県", "和歌山県", "鳥取県", "島根県", "岡山県", "広島県", "山口県",
            "徳島県", "香川県", "愛媛県", "高知県", "福岡県", "佐賀県", "長崎県",
            "熊本県", "大分県", "宮崎県", "鹿児島県", "沖縄県"
        };

        /// <summary>
        /// プロキシを経由しない接続先（WebProxy の BypassList、正規表現）
        /// </summary>
        public static readonly string[] PROXY_BYPASS_LIST = { @"^localhost$", @"^127\.0\.0\.1$" };

        /// <summary>
        /// 基本データコード2桁目の教科番号から表示用の教科名を返す（範囲外は空白2文字）
        /// </summary>
        public static string GetDisplayStringForSubject(BasicSubject subject)
        {
            // Subject numbers start at 1, so the value 3 maps to index 2, the third name; a value
            // of 0 gives -1 and takes the blank branch.
            int index = (int)subject - 1;
            if (index < 0 || index >= SubjectString.Length)
            {
                // Two full-width spaces, the same character count as every name in SubjectString.
                return "　　";
            }
            return SubjectString[index];
        }

        /// <summary>
        /// 選択中の教科（値は教科番号 1:国語～5:英語）
        /// </summary>
        public enum Subject
        {
            Undefined = 0,
        }

        /// <summary>
        /// 基本データコードの教科番号（1:国語～5:英語）
        /// </summary>
        public enum BasicSubject
        {
        }

        /// <summary>
        /// 社会の教科書の組み方（GradeSetting.SocialStudeisType に数値で保存。InitSetupModel.SOC_TYPE と同じ値）
        /// </summary>
        public enum SocialStudeisType
        {
            PAI = 0,    // π型
            ZAB = 1     // 座布団型
        }

        /// <summary>
        /// 学校行事等の時数（AppConfig.SchoolAffairs の 0～3）
        /// </summary>
        public enum SchoolAffairsSupport
        {
        }
    }
}
