/*
 * Maps viewpoint numbers 1 to 3 to their long names through the shared Instance; GetString ignores
 * its type argument, and LONG is STRING_TYPE's only value.
 */
namespace Lorrelix.View
{
    /// <summary>
    /// 観点番号（1:知識・技能、2:思考・判断・表現、3:主体的に学習に取り組む態度）と観点名の対応
    /// </summary>
    public class PerspectSetting
    {
        public enum STRING_TYPE
        {
            LONG,
        }

        private static readonly string[] _long = { "知識・技能", "思考・判断・表現", "主体的に学習に取り組む態度" };

        public static PerspectSetting Instance { get; } = new PerspectSetting();

        /// <summary>
        /// 観点番号の観点名。範囲外の番号は空文字
        /// </summary>
        public string GetString(int perspect, STRING_TYPE type)
        {
            if (perspect < 1 || perspect > _long.Length)
            {
                return string.Empty;
            }
            // Example: 2 returns "思考・判断・表現" (thinking, judgment and expression).
            return _long[perspect - 1];
        }
    }
}
