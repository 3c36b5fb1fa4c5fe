/*
 * One unit combo row: display text plus front and back print codes.
 */
namespace Lorrelix
{
    /// <summary>
    /// 単元選択コンボの1行（表示文字列と表裏のプリントコード）
    /// </summary>
    public class UnitInfo
    {
        public string UnitDetail { get; set; }
        public string PrintCodeSurface { get; set; }
        public string PrintCodeBackSide { get; set; }
    }
}
