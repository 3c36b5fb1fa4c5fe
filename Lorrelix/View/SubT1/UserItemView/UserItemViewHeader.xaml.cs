/*
 * Code-behind for the header block showing an item's semester and name, filled in by
 * UserItemView.Init; it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View.SubT1.UserItemView
{
    /// <summary>
    /// UserItemViewHeader.xaml の相互作用ロジック
    /// </summary>
    public partial class UserItemViewHeader : UserControl
    {
        public UserItemViewHeader()
        {
            InitializeComponent();
        }
    }
}
