/*
 * Code-behind for a WPF header user control; the constructor only loads the XAML layout.
 */
using System.Windows.Controls;

namespace Lorrelix.View.SubT1.UserItemView
{
    /// <summary>
    /// UserItemViewDataHeader.xaml の相互作用ロジック
    /// </summary>
    public partial class UserItemViewDataHeader : UserControl
    {
        public UserItemViewDataHeader()
        {
            InitializeComponent();
        }
    }
}
