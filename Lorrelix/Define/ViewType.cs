/*
 * Viewpoint number constants, plus a nested class of aliases that repeat the same two values.
 */
namespace Lorrelix.Define
{
    /// <summary>
    /// 観点番号（PrintData.ViewType などの値、1:知識・技能、2:思考・判断・表現）
    /// </summary>
    public static class ViewType
    {
        public const int 知識 = 1;
        public const int 思考 = 2;

        public static class ViewTypes
        {
            public const int Knowledges = 知識;
            public const int Calculation = 思考;
        }
    }
}
