/*
 * Code-behind for a WPF user control; the constructor only loads its XAML layout, nothing else.
 */
using System.Windows.Controls;

namespace Lorrelix.View.SubT1.ViewPointView
{
    /// <summary>
    /// ViewPointItemWprintHScoreView.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewPointItemWprintHScoreView : UserControl
    {
        public ViewPointItemWprintHScoreView()
        {
            InitializeComponent();
        }
    }
}
