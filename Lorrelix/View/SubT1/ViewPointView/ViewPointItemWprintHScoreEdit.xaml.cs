/*
 * Code-behind for a score editor whose text box tb0 selects all its text on focus. SetFocusFirst
 * focuses tb0 and SetFocusLast focuses tb2. Since tb2 has no select-all handler, its text is not
 * selected.
 */
using System.Windows.Controls;

namespace Lorrelix.View.SubT1.ViewPointView
{
    /// <summary>
    /// ViewPointItemWprintHScoreEdit.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewPointItemWprintHScoreEdit : UserControl
    {
        public ViewPointItemWprintHScoreEdit()
        {
            InitializeComponent();
            tb0.GotFocus += Tb_GotFocus;
        }

        private void Tb_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            tb.SelectAll();
        }

        public void SetFocusFirst()
        {
            tb0.Focus();
        }

        public void SetFocusLast()
        {
            tb2.Focus();
        }
    }
}
