/*
 * Code-behind for a WPF user control defined in XAML; its constructor just loads the markup
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View.SubT1.ViewPointView
{
    /// <summary>
    /// ViewPointViewHeaderWprintHK.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewPointViewHeaderWprintHK : UserControl
    {
        public ViewPointViewHeaderWprintHK()
        {
            InitializeComponent();
        }
    }


}
