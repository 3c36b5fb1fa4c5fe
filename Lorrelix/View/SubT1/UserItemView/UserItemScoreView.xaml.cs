/*
 * Code-behind for a WPF user control whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Lorrelix.View.SubT1.UserItemView
{
    /// <summary>
    /// UserItemScoreView.xaml の相互作用ロジック
    /// </summary>
    public partial class UserItemScoreView : UserControl
    {
        public UserItemScoreView()
        {
            InitializeComponent();
        }
    }
}
