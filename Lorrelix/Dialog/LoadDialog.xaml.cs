/*
 * A loading window that a caller shows either modally or modelessly, then closes through Stop.
 */
using System;
using System.Windows;

namespace Lorrelix.Dialog
{
    /// <summary>
    /// LoadDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class LoadDialog : Window
    {
        public LoadDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 表示
        /// </summary>
        /// <param name="isDialog">ダイアログ表示ならtrue、非同期ならfalse</param>
        public void Run(bool isDialog=true)
        {
            // ShowDialog blocks the caller until the window closes, so in that mode Stop has to be
            // reached from another thread or an event; Show returns at once.
            if (isDialog)
            {
                this.ShowDialog();
            }
            else
            {
                this.Show();
            }
        }

        /// <summary>
        /// 非表示
        /// </summary>
        public void Stop()
        {
            // Close is queued on the application dispatcher instead of being called directly, so
            // Stop can be called off the UI thread. The window closes later, not when Stop
            // returns.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => { this.Close(); }));
        }
    }
}
