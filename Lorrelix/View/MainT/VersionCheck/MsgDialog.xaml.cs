/*
 * Shows a modal message window owned by the given window. The message text and title change only
 * when they are given, and a notice label appears for errors. OK and Cancel set DialogResult to
 * true or false, which ShowDialog returns. ShowDialogOKCancel shows the Cancel button first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Diagnostics;

namespace Lorrelix.View.MainT.VersionCheck {
    public partial class MsgDialog : Window {
        public MsgDialog(Window window, string message = null, string title = null, bool IsError = false) {
            InitializeComponent();
            Owner = window;
            if (message != null) Message.Text = message;
            if (title != null) Title = title;
            if (IsError) { this.lblNotice.Visibility = Visibility.Visible; } else { this.lblNotice.Visibility = Visibility.Collapsed; };
        }
        private void ButtonOK_Click(object sender, RoutedEventArgs e) {
            this.DialogResult = true;
            this.Close();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e) {
            this.DialogResult = false;
            this.Close();
        }

        public bool? ShowDialogOKCancel() {
            this.ButtonCancel.Visibility = Visibility.Visible;
            return ShowDialog();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e) {
            // Opens the link's address with the system's default handler and marks the navigation
            // as handled.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }
    }
}
