using Lorrelix.DBIO;

namespace Lorrelix.Common
{
    /// <summary>
    /// 学習の達成・Wプリントの観点ヘッダー情報（1単元分）
    /// </summary>
    public class ViewPointHeaderInfoForSolranex : ViewPointHeaderInfoForSingakusya
    {
    }
}
