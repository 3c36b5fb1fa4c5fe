/*
 * Shows a grid of grade-by-subject buttons, three grades by five subjects, records which one was
 * clicked as a number in SelectedInf, and on close hands control back to the owner window given to
 * the constructor. On load it reads the display control info and starts a version check whose
 * callback reveals an update notice on the UI thread. The click handlers only set state
 * (SelectedInf, SettingState, _mainWindowCloseRequest) and close. Window_Closed reads that state
 * to decide whether to reset init flags, show the owner again, or close the owner after an update
 * is accepted. Other buttons save this screen as the start-up screen, open the version dialog, or
 * launch the support URL.
 */
using Lorrelix.Dialog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix
{
    /// <summary>
    /// SelectSubject.xaml の相互作用ロジック
    /// </summary>
    public partial class SelectSubject : Window
    {
        /// <summary>
        /// Holds subjectNo * 10 + grade of the clicked subject button; the constructor replaces
        /// this initial 0 with -1, which Window_Closed reads as no subject chosen.
        /// </summary>
        public int SelectedInf
        {
            get;
            set;
        } = 0;
        // 0 : 設定ファイルなし
        // 1 : 設定ファイルあり

        public int SettingState
        {
            // The constructor sets 1, and only ButtonGradeAndSubject_Click lowers it to 0, when
            // ExistenceOfAppConfig is false; Window_Closed shows the owner window again only while
            // it is 1.
            get;
            set;
        } = 0;
        /// <summary>
        /// These three lines are joined with line breaks into one Yes/No confirmation, which
        /// btnVersion_Click shows after the version dialog returns UpdateYes.
        /// </summary>
        private const string CST_MSG_CLOSE_WINDOW1 = "当プログラムの更新が選択されました。";
        private const string CST_MSG_CLOSE_WINDOW2 = "プログラムの更新にはアプリケーションを終了する必要があります。";
        private const string CST_MSG_CLOSE_WINDOW3 = "終了すると修正中のデータが全て破棄されます。終了しますか？";


        /// <summary>
        /// The outer key is the grade 1 to 3 and the inner key is the subject number 1 to 5; the
        /// click handler walks it to turn the sender back into a grade and subject pair.
        /// </summary>
        private Dictionary<int, Dictionary<int, Button>> ButtonList = new Dictionary<int, Dictionary<int, Button>>();

        /// <summary>
        /// Set only in btnVersion_Click once an update is confirmed; Window_Closed then closes the
        /// owner window instead of showing it.
        /// </summary>
        private bool _mainWindowCloseRequest;
        /// <summary>
        /// Owner window passed to the constructor; Window_Closed shows it again or closes it,
        /// depending on the flags.
        /// </summary>
        private Window _mainWindow;

        // 表示制御情報
        private DisplayControlInfo _dspCntlInfo;

        public SelectSubject(Window mw)
        {
            // Must come first, because the dictionaries below capture the named buttons that
            // InitializeComponent creates from the XAML.
            InitializeComponent();

            _mainWindow = mw;

            SelectedInf = -1;
            SettingState = 1;

            // Subject numbers 1 to 5 follow the same order as the names returned by
            // Utility.GetSubjectString.
            Dictionary<int, Button> gradeFirst = new Dictionary<int, Button>()
            {
                {1, btnFirstGraderJap }, {2, btnFirstGraderSoc}, {3, btnFirstGraderMath},
                {4, btnFirstGraderSci}, {5, btnFirstGraderEng }
            };
            Dictionary<int, Button> gradeSecond = new Dictionary<int, Button>()
            {
                {1, btnSecondGraderJap }, {2, btnSecondGraderSoc}, {3, btnSecondGraderMath},
                {4, btnSecondGraderSci}, {5, btnSecondGraderEng }
            };
            Dictionary<int, Button> gradeThird = new Dictionary<int, Button>()
            {
                {1, btn3rdGraderJap }, {2, btn3rdGraderSoc}, {3, btn3rdGraderMath},
                {4, btn3rdGraderSci}, {5, btn3rdGraderEng }
            };
            ButtonList.Add(1, gradeFirst);
            ButtonList.Add(2, gradeSecond);
            ButtonList.Add(3, gradeThird);
        }


        // イベント処理

        /// <summary>
        /// ウィンドウ ロード イベントのイベント ハンドラー
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="e">イベント発生時の情報</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 表示制御情報を取得します。
            _dspCntlInfo = DisplayControlInfo.GetInstance();
            // GetInfo must run before LorrelixVersion and the URLs are read below.
            DisplayControlInfo.GetInfo(false);

            // Cleared on every load; only an accepted update sets it again.
            _mainWindowCloseRequest = false;

            string ver = _dspCntlInfo.LorrelixVersion;

            // An empty version in the display control info falls back to the version string of the
            // executing assembly.
            if (ver.Length < 1)
            {
                // 表示制御情報に未設定の場合は自プログラムのバージョンを取得します。
                ver = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
            
            string url = _dspCntlInfo.VersionCheckURL;

            if (url.Length < 1)
            {
                // Needs at least one AppData row, because First throws InvalidOperationException
                // on an empty list.
                url = SQliteDatabase.AppDataManeger.GetInstance().GetList<SQliteDatabase.AppData>(new SQliteDatabase.AppData()).First().DownloadUrl;
            }

            Lorrelix.View.MainT.VersionCheck.VersionChecker checker = new View.MainT.VersionCheck.VersionChecker();
            // The callback receives the check result and goes through Dispatcher.Invoke, so
            // txtVersionMsg is changed on the window's own thread.
            checker.ExecuteNoWindow(ver, url,
                (result) =>
                {
                    Dispatcher.Invoke(
                        new Action(
                            () =>
                            {
                                // Only a true result reveals the update notice; any other result
                                // leaves its visibility as it is.
                                if (result == true)
                                {
                                    txtVersionMsg.Visibility = Visibility.Visible;
                                }
                            }
                        )
                    );
                }
            );
        }

        /// <summary>
        /// 実施科目ボタン クリック イベントのイベント ハンドラー
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="e">イベント発生時の情報</param>
        private void ButtonGradeAndSubject_Click(object sender, RoutedEventArgs e)
        {
            // Declared outside the loops so the values reached at the break survive and feed
            // SelectedInf.
            int grade = 0;
            int subjectNo = 0;
            bool bBreak = false;

            // Finds the grade and subjectNo of the clicked button.
            // SubjectSetting.Instance.Max must not exceed 5, or the dictionary lookup throws.
            for (grade = 1; grade <= 3; ++grade)
            {
                Dictionary<int, Button> subjectButtons = ButtonList[grade];
                for (subjectNo = 1; subjectNo <= Lorrelix.Common.SubjectSetting.Instance.Max; ++subjectNo)
                {
                    // Button does not override Equals, so this is a reference comparison and only
                    // the instance that raised the event matches.
                    if (subjectButtons[subjectNo].Equals(sender))
                    {
                        bBreak = true;
                        break;
                    }
                }

                // bBreak carries the inner break out to the outer loop, leaving grade and
                // subjectNo on the matching pair.
                if (bBreak == true)
                {
                    break;
                }
            }

            if (_dspCntlInfo.ExistenceOfAppConfig == false)
            {
                // アプリケーション設定情報なし
                SettingState = 0;
            }

            // For example, the 3年英語 button gives grade = 3 and subjectNo = 5, so 53.
            SelectedInf = subjectNo * 10 + grade;
            // Closing raises Closed, where a SelectedInf other than -1 resets all init flags and
            // SettingState decides whether the owner is shown.
            Close();
        }

        /// <summary>
        /// ウィンドウ Closed イベントのイベント ハンドラー
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="e">イベント発生時の情報</param>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (_mainWindowCloseRequest == true)
            {
                // CloseRequest is set only when the owner is a MainWindow, and it is set before
                // Close is called on that window.
                if (_mainWindow is MainWindow)
                {
                    ((MainWindow)_mainWindow).CloseRequest = true;
                }
                _mainWindow.Close();
            }
            else
            {
                // A value of -1 means the window closed without a subject click, so the init flags
                // are left untouched.
                if (SelectedInf != -1)
                {
                    // 初期状態に戻す
                    DisplayControlInfo.SetInitFlgAll();
                }
                Close();

                if (SettingState == 1)
                {
                    _mainWindow.Show();
                }
            }
        }

        /// <summary>
        /// 最初の画面 ボタン クリック イベントのイベント ハンドラー
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="e">イベント発生時の情報</param>
        private void btnFirstScreen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Saving writes the enum's integer value to a text file, which
                // StartUpScreenInformation.Get reads on a later start.
                var res = Message.Show("この画面を次回起動時の画面に設定しますか？", MessageType.JudgmentYesNo);
                if (res == MessageResult.Yes)
                {
                    var info = new StartUpScreenInformation();
                    info.Save(DisplayControlInfo.Screen.SubjectSelection);
                    Message.Show("この画面を次回起動時の画面に設定しました。", MessageType.Information);
                }
            }
            catch (Exception ex)
            {
                // The log gets only this fixed text together with the exception object; the
                // exception message is appended afterwards for the user's dialog.
                string message = "次回起動時の画面設定に失敗しました。\r\n";
                SQliteDatabase.Log.Error(ex, message);
                message += ex.Message;
                Message.Show(message, MessageType.Information);
            }
        }

        /// <summary>
        /// ボタン Version クリックのイベント ハンドラー
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="e">イベント発生時の情報</param>
        private void btnVersion_Click(object sender, RoutedEventArgs e)
        {
            string ver = _dspCntlInfo.LorrelixVersion;

            if (ver.Length < 1)
            {
                // 表示制御情報に未設定の場合は自プログラムのバージョンを取得します。
                ver = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
            
            string supportUrl = _dspCntlInfo.SupportURL;
            string versionCheckUrl = _dspCntlInfo.VersionCheckURL;

            // When the display control info has no version check URL, both URLs come from the
            // first AppData row, so a SupportURL set in that info is replaced as well.
            if (versionCheckUrl.Length < 1)
            {
                var infos = SQliteDatabase.AppDataManeger.GetInstance().GetList<SQliteDatabase.AppData>(new SQliteDatabase.AppData());
                versionCheckUrl = infos.First().DownloadUrl;
                supportUrl = infos.First().SupportUrl;
            }
            
            // Only UpdateYes leads on to the close confirmation; any other result ends the handler
            // with nothing changed.
            var result = Dialog.Version.Show(ver, supportUrl, versionCheckUrl);
            if (result == VersionResult.UpdateYes)
            {
                if (Message.Show(
                        CST_MSG_CLOSE_WINDOW1 + "\r\n" +
                        CST_MSG_CLOSE_WINDOW2 + "\r\n" +
                        CST_MSG_CLOSE_WINDOW3, MessageType.JudgmentYesNo) == MessageResult.Yes)
                {
                    string exePath = Dialog.Version.UpdateProgram;
                    // A null or empty update path stops here and the window stays open. Otherwise
                    // the flag is raised before Shutdown, so that when this window closes during
                    // shutdown, Window_Closed closes the owner instead of showing it, and the path
                    // is handed to App.UpdateProgram.
                    if (string.IsNullOrEmpty(exePath) == false)
                    {
                        // app.cs
                        // 取得したexeファイルで更新
                        _mainWindowCloseRequest = true;
                        ((App)System.Windows.Application.Current).UpdateProgram = exePath;
                        ((App)System.Windows.Application.Current).Shutdown();
                    }
                }
            }
        }

        /// <summary>
        /// ボタン Support クリックのイベント ハンドラー
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="e">イベント発生時の情報</param>
        private void btnSupport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // UseShellExecute = true lets the shell open the URL with its default handler
                // instead of treating it as an executable. SupportURL is read from the display
                // control info directly here, with no AppData fallback.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(DisplayControlInfo.GetInstance().SupportURL) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                // Unlike btnFirstScreen_Click, the exception message is appended before logging,
                // so the log and the dialog carry the same text.
                string message = "サポートURLに遷移できません。\r\n";
                message += ex.Message;
                SQliteDatabase.Log.Error(ex, message);
                Message.Show(message, MessageType.Information);
            }
        }
    }
}
