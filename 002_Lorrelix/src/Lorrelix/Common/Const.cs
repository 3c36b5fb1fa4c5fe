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
    }
}
