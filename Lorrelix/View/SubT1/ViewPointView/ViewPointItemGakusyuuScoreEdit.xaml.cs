/*
 * Code-behind for a score editor with four text boxes, tb0 to tb3. Each box selects all its text
 * when it gains focus, so typing replaces the old value. SetFocusFirst and SetFocusLast move focus
 * to tb0 and tb3.
 */
using System.Windows.Controls;

namespace Lorrelix.View.SubT1.ViewPointView
{
    /// <summary>
    /// ViewPointItemGakusyuuScoreEdit.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewPointItemGakusyuuScoreEdit : UserControl
    {
        public ViewPointItemGakusyuuScoreEdit()
        {
            InitializeComponent();
            tb0.GotFocus += Tb_GotFocus;
            tb1.GotFocus += Tb_GotFocus;
            tb2.GotFocus += Tb_GotFocus;
            tb3.GotFocus += Tb_GotFocus;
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
            tb3.Focus();
        }
    }
}
