/*
 * Version-information window and its static launcher Version.Show. On load it shows the database
 * creation date from DisplayControlInfo, the application version and the support URL, and the
 * support hyperlink opens through the shell. The update-check button runs VersionChecker with the
 * check URL. Only when the checker reports that a newer version was downloaded does the dialog
 * record UpdateProgram and return UpdateYes; OK and any other outcome return UpdateNo.
 * Version.Show copies the dialog's UpdateProgram into a static field once the modal dialog closes.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Lorrelix.Dialog {
    /// <summary>
    /// VersionDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class VersionDialog : Window {
        // Result
        public VersionResult Result { get; private set; }
        /// <summary>
        /// Set only when the update check reports a downloaded newer version; otherwise it stays
        /// null.
        /// </summary>
        public string UpdateProgram { get; private set; }

        private string _versionNo = string.Empty;
        private string _supportUrl = string.Empty;
        /// <summary>
        /// A null or empty check URL makes the update button do nothing and leaves the dialog open.
        /// </summary>
        private string _versionCheckURL = string.Empty;

        public VersionDialog(string versionNo, string supportUrl, string versionCheckURL) {
            InitializeComponent();

            this._versionNo = versionNo;
            this._supportUrl = supportUrl;
            this._versionCheckURL = versionCheckURL;
        }

        //=========================================
        // ウィンドウでマウスの左ボタンが押された
        //=========================================
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
            // 基本クラスのイベントハンドラを呼び出す
            base.OnMouseLeftButtonDown(e);

            // ウィンドウのドラッグ移動
            this.DragMove();
        }

        //=========================================
        // ウインドウ ロード
        //=========================================
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            this.txtDbDate.Text = DisplayControlInfo.GetInstance().DatabaseCreatedDate;
            this.txtAppVersion.Text = _versionNo;
            this.txtSupportUrl.Text = _supportUrl;
        }

        //=========================================
        // 更新ファイル確認ボタンが押された
        //=========================================
        private void btnUpdateConfirmation_Click(object sender, RoutedEventArgs e) {

            if (_versionCheckURL == null || _versionCheckURL.Length == 0) {
                return;
            }

            var vc = new View.MainT.VersionCheck.VersionChecker();
            // Runs the check with this window as owner argument; the outcome is read afterwards
            // from VersionCheckState.
            vc.Execute(this, _versionNo, _versionCheckURL);

            // Every checker result other than this one is reported as UpdateNo.
            if (vc.VersionCheckState == View.MainT.VersionCheck.VersionChecker.CheckResult.SuccessfullyDownloadSiteNewVersion) {
                this.UpdateProgram = vc.UpdateProgram;
                Result = VersionResult.UpdateYes;
            }
            else {
                Result = VersionResult.UpdateNo;
            }
            // The dialog closes after any completed check, successful or not.
            this.Close();
        }

        //=========================================
        // OKボタンが押された
        //=========================================
        private void btnOK_Click(object sender, RoutedEventArgs e) {
            Result = VersionResult.UpdateNo;
            this.Close();
        }

        //=========================================
        // サポートURLリンクナビゲーション
        //=========================================
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e) {
            // UseShellExecute lets the system's default handler open the URL instead of treating
            // it as a program path.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            // Marks the navigation handled so the hyperlink does not also try to navigate itself.
            e.Handled = true;
        }
    }

    //*********************
    //
    //   バージョン情報ダイアログ
    //
    //*********************
    public class Version {
        //=========================================
        //   バージョン情報ダイアログ表示
        //=========================================
        // 
        //  <param>
        //   string versionNo              　：バージョン番号
        //   string supportUrl               ：サポートURL
        //   string versionCheckURL          ：バージョン確認URL
        //  <return>
        //   VersionResult                    ：ダイアログの結果
        //--------------------------
        public static string UpdateProgram;
        /// <summary>
        /// Blocks on the modal dialog, then returns its Result.
        /// </summary>
        public static VersionResult Show(string versionNo, string supportUrl, string versionCheckURL) {
            // バージョン情報ダイアログを表示
            VersionDialog dlg = new VersionDialog(versionNo, supportUrl, versionCheckURL);
            dlg.ShowDialog();

            var result = dlg.Result;

            // Overwritten on every call, so it holds the update program only from the latest
            // dialog and null otherwise.
            UpdateProgram = dlg.UpdateProgram;

            return result;
        }
    }

}
