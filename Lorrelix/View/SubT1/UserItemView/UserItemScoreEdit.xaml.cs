/*
 * Code-behind for a WPF user control; its constructor only loads the XAML layout.
 */
using System.Windows.Controls;

namespace Lorrelix.View.SubT1.UserItemView
{
    /// <summary>
    /// UserItemScoreEdit.xaml の相互作用ロジック
    /// </summary>
    public partial class UserItemScoreEdit : UserControl
    {
        public UserItemScoreEdit()
        {
            InitializeComponent();
        }
    }
}
