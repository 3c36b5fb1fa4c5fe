/*
 * Top screen control that shows the current target's subject, grade, material and textbook, and
 * keeps them in step with CurrentTargetModel through its PropertyChanged event. On load it also
 * runs a version check in the background and shows a notice when the check reports true. Its
 * buttons do the following: save this screen as the startup screen; open the version dialog, where
 * an accepted and confirmed update ends in an application shutdown that hands App the update path;
 * open the support URL; or switch to the parent window's material setting screen. Version and URL
 * values come from the DisplayControlInfo instance taken in the constructor.
 */
using Lorrelix.Model;
using Lorrelix.View.MainT.VersionCheck;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using static Lorrelix.MainWindow;

namespace Lorrelix.View
{
    /// <summary>
    /// TopScreen.xaml の相互作用ロジック
    /// </summary>
    public partial class TopScreen : UserControl
    {
        /// <summary>
        /// These three lines are joined with line breaks into the shutdown confirmation shown after
        /// the version dialog returns UpdateYes.
        /// </summary>
        private const string CST_MSG_CLOSE_WINDOW1 = 
            "当プログラムの更新が選択されました。";
        private const string CST_MSG_CLOSE_WINDOW2 =
            "プログラムの更新にはアプリケーションを終了する必要があります。";
        private const string CST_MSG_CLOSE_WINDOW3 =
            "終了すると修正中のデータが全て破棄されます。終了しますか？";
        /// <summary>
        /// This is the owning window, used to allow closing before shutdown and to switch to the
        /// material settings.
        /// </summary>
        private MainWindow _parent = null;
        private DisplayControlInfo _dspCntlInfo = null;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="window"></param>
        public TopScreen(MainWindow window)
        {
            InitializeComponent();
            this._parent = window;
            //表示制御情報取得
            this._dspCntlInfo = DisplayControlInfo.GetInstance();
            DisplayControlInfo.GetInfo(false);
        }
        /// <summary>
        /// 読み込み完了イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // This fills the fields once now. The handler subscribed next keeps them current by
            // refreshing all of them on any model property change.
            Update();
            CurrentTargetModel.Instance.PropertyChanged += Instance_PropertyChanged;
        
            string version = _dspCntlInfo.LorrelixVersion;
            string versionScheckURL = _dspCntlInfo.VersionCheckURL;

            VersionChecker checker = new VersionChecker();
            // The result callback is not assumed to run on the UI thread, so the notice is shown
            // through the control's Dispatcher. The notice stays as XAML sets it unless the check
            // returns true.
            checker.ExecuteNoWindow(version, versionScheckURL, (result) =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    if (result == true)
                    {
                        this.txtVersionMsg.Visibility = Visibility.Visible;
                    }
                });
            });
        }
        private void Instance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Update();
        }
        private void Update()
        {
            // Subject and grade share one field and are joined with no separator.
            this.txtSubject.Text = CurrentTargetModel.Instance.SubjectString + CurrentTargetModel.Instance.GradeString;
            this.txtMaterial.Text = CurrentTargetModel.Instance.MaterialString;
            this.txtBook.Text = CurrentTargetModel.Instance.TextBook;
            if (CurrentTargetModel.Instance.WPKakunin)
            {
                this.txtAddition.Text =
                     "（" + Common.Materials.GetWPSubString(Common.Materials.WP_SUB_TYPE.WP_KAKUNIN) + "含む）";
            }
            else
            {
                // The label is cleared explicitly because Update runs again on every model change,
                // so a label from an earlier target would otherwise remain.
                this.txtAddition.Text = "";
            }
        }
        /// <summary>
        /// 「この画面を次回起動時の画面に設定する」ボタンクリックイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFirstScreen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                 var result = Dialog.Message.Show(
                    "この画面を次回起動時の画面に設定しますか？",
                    Dialog.MessageType.JudgmentYesNo);
                if (result == Lorrelix.Dialog.MessageResult.Yes)
                {
                    StartUpScreenInformation startinfo = new StartUpScreenInformation();

                    // This stores TopScreen as the startup screen. An exception here or from
                    // either dialog falls through to the catch.
                    startinfo.Save(DisplayControlInfo.Screen.TopScreen);
                    Dialog.Message.Show("この画面を次回起動時の画面に設定しました。", Dialog.MessageType.Information);
                }
            }
            catch (Exception ex)
            {
                // The base message is logged with the exception, then shown to the user with the
                // exception text added on a new line.
                string message = "次回起動時の画面設定に失敗しました。" + "\r\n";
                SQliteDatabase.Log.Error(ex, message);
                message += ex.Message;
                Dialog.Message.Show(message, Dialog.MessageType.Information);
            }
        }
        private void btnVersion_Click(object sender, RoutedEventArgs e)
        {
            string version = _dspCntlInfo.LorrelixVersion;
            string supportURL = _dspCntlInfo.SupportURL;
            string versionScheckURL = _dspCntlInfo.VersionCheckURL;
           
            var result = Dialog.Version.Show(version, supportURL, versionScheckURL);

            if (result == Dialog.VersionResult.UpdateYes)
            {
                // The backup runs as soon as the update is chosen, before and regardless of the
                // user's answer to the shutdown confirmation.
                SoftwareSettings1.BackupProc();
                    if (Dialog.Message.Show(CST_MSG_CLOSE_WINDOW1 +"\r\n"+ 
                        CST_MSG_CLOSE_WINDOW2 + "\r\n"+ CST_MSG_CLOSE_WINDOW3, 
                        Dialog.MessageType.JudgmentYesNo) == Dialog.MessageResult.Yes)
                    {
                        string path = Dialog.Version.UpdateProgram;
                        // With a null or empty update program path nothing further happens, and
                        // the window stays open.
                        if (path != null && path.Length > 0)
                        {
                            // Windowを閉じることを許可する
                            this._parent.CloseRequest = true;
                            // MainWindowで更新処理を行うパスを登録する
                            (Application.Current as App).UpdateProgram = path;
                            // プログラムを再起動する
                            (Application.Current as App).Shutdown();
                        }
                    }
            }
        }

        private void btnSupport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // UseShellExecute lets the shell open the URL with its default handler instead of
                // starting it as an executable. The URL is read again from the shared instance
                // rather than from _dspCntlInfo.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(Lorrelix.DisplayControlInfo.GetInstance().SupportURL) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                string message = "サポートURLに遷移できません。" + "\r\n";
                SQliteDatabase.Log.Error(ex, message);
                message += ex.Message;
                Dialog.Message.Show(message, Dialog.MessageType.Information);
            }
        }

        private void btnChangeMaterials_Click(object sender, RoutedEventArgs e)
        {
            // Navigation is handed entirely to the parent window.
            _parent.GoChageMaterialSetting();
        }
    }
}
