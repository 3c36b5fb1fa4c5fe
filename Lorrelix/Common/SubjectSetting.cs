/*
 * A shared instance maps subject numbers to names in Const.SubjectString. Max follows that array's
 * length, so adding a name widens the accepted range.
 */
namespace Lorrelix.Common
{
    /// <summary>
    /// 教科番号（1:国語～5:英語）と教科名の対応
    /// </summary>
    public class SubjectSetting
    {
        public enum INDEX_TYPE
        {
            SOCIETY = 2,
        }

        public enum STRING_TYPE
        {
            NAME,
        }

        public static SubjectSetting Instance { get; } = new SubjectSetting();

        public int Min { get; } = 1;
        public int Max { get; } = Const.SubjectString.Length;

        /// <summary>
        /// 教科番号の教科名。範囲外の番号は空文字
        /// </summary>
        public string GetString(int subject, STRING_TYPE type)
        {
            // Example: 5 returns the fifth name; 0 or 6 returns an empty string.
            if (subject < Min || subject > Max)
            {
                return string.Empty;
            }
            return Const.SubjectString[subject - 1];
        }
    }
}
