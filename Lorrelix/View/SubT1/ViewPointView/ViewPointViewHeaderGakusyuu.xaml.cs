/*
 * Code-behind for a WPF user control whose layout is defined in its XAML; the constructor only
 * loads that markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View.SubT1.ViewPointView
{
    /// <summary>
    /// ViewPointViewHeaderGakusyuu.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewPointViewHeaderGakusyuu : UserControl
    {
        public ViewPointViewHeaderGakusyuu()
        {
            InitializeComponent();
        }
    }


}
