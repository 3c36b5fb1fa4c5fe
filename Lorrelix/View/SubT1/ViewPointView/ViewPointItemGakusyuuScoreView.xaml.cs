/*
 * Code-behind for a WPF user control; no logic beyond loading the XAML layout in the constructor.
 */
using System.Windows.Controls;

namespace Lorrelix.View.SubT1.ViewPointView
{
    /// <summary>
    /// ViewPointItemGakusyuuScoreView.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewPointItemGakusyuuScoreView : UserControl
    {
        public ViewPointItemGakusyuuScoreView()
        {
            InitializeComponent();
        }
    }
}
