/*
 * Code-behind for a WPF header user control; the constructor only loads its XAML layout, nothing
 * else.
 */
using System.Windows.Controls;

namespace Lorrelix.View.SubT1.ViewPointView
{
    /// <summary>
    /// ViewPointViewHeaderWprintH.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewPointViewHeaderWprintH : UserControl
    {
        public ViewPointViewHeaderWprintH()
        {
            InitializeComponent();
        }
    }
}
