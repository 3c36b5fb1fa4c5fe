/*
 * Builds a window owned by the given window that can replace its Message text element's content
 * with a caller-supplied string.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Lorrelix.View.MainT.VersionCheck {
    /// <summary>
    /// WaitDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class WaitDialog : Window {
        public WaitDialog(Window window, string message = null) {
            InitializeComponent();
            this.Owner = window;
            // A null message leaves the text set in the XAML in place.
            if (message != null) {
                this.Message.Text = message;
            }
        }
    }
}
