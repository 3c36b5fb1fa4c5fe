/*
 * Code-behind for a WPF user control; the constructor only loads its XAML layout, with no other
 * logic.
 */
using System.Windows.Controls;

namespace Lorrelix.View.SubT1.ViewPointView
{
    /// <summary>
    /// ViewPointItemWprintHKScoreView.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewPointItemWprintHKScoreView : UserControl
    {
        public ViewPointItemWprintHKScoreView()
        {
            InitializeComponent();
        }
    }
}
