/*
 * Drives the automatic-reading panel of a subquestion screen. The user picks one class and a
 * folder holding .jpg or .jpeg images, starts reading, then steps through attendance numbers to
 * view each print image, and finally saves or discards the result. The class text, the folder text
 * and the attendance range fields are shared across the handlers. Reading, image display, saving
 * and switching back to hand input are all delegated to the parent screen. Call Init each time the
 * panel is shown; the number buttons are only enabled by FinishAutomaticReading(true), which also
 * loads the attendance range for the selected class.
 */
using Lorrelix.DBIO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using static Lorrelix.View.OptSubquestionInputAuto;

namespace Lorrelix.View
{
    /// <summary>
    /// OptSubquestionInputAuto.xaml の相互作用ロジック
    /// </summary>
    public partial class OptSubquestionInputAuto : UserControl
    {
        #region メンバ変数
        /// <summary>
        /// 自動読取画像の既定フォルダ
        /// </summary>
        private const string CST_DEFAULT_IMAGE_FOLDER = "C:\\";
        /// <summary>
        /// ダイアログのメッセージ：対象フォルダー選択要求
        /// </summary>
        private const string CST_MSG_001 = "採点対象プリントの画像格納フォルダーを選択してください。";
        /// <summary>
        /// ダイアログのメッセージ：指定フォルダ内に画像ファイルが無い
        /// </summary>
        private const string CST_MSG_002 = "指定されたフォルダ内には画像ファイルが存在しません。";
        /// <summary>
        /// ダイアログのメッセージ：クラス未選択
        /// </summary>
        private const string CST_MSG_003 = "クラスが選択されていません。";
        /// <summary>
        /// 全組文字列
        /// </summary>
        private const string CST_ALL_CLASSNAME = "全組";
        /// <summary>
        /// サブクエスチョン画面親クラス
        /// </summary>
        private SubquestionInputBase _parent;
        /// <summary>
        /// 学年やクラスの情報
        /// </summary>
        private DisplayControlInfo _dspCntlInfo = null;
        /// <summary>
        /// 出席番号の最小値
        /// </summary>
        private int _minAttendenceNumber = 1;
        /// <summary>
        /// 出席番号の最大値
        /// </summary>
        private int _maxAttendenceNumber = 1;
        /// <summary>
        /// 表示中の出席番号
        /// </summary>
        private int _currentAttendenceNumber;
        /// <summary>
        /// クラス名簿タイプ
        /// 0:男女別名簿
        /// 1:男女統合名簿
        /// </summary>
        private int _rosterType; 
        #endregion
        #region イベントハンドラー
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OptSubquestionInputAuto(SubquestionInputBase parent)
        {
            // The controls must exist before they are used, and the shared DisplayControlInfo
            // instance supplies the selected grade that every database query and dialog here
            // relies on.
            InitializeComponent();
            this._parent = parent;
            this._dspCntlInfo = DisplayControlInfo.GetInstance();
        }
        #endregion
        #region メソッド（公開）
        /// <summary>
        /// 画面を表示するときの初期化処理
        /// </summary>
        public void Init(string csvClassName)
        {
            // Passing false makes GetFirstClassName split only on ",", so a csvClassName of
            // "1,2,3" shows "1", while null, blank or the all-classes string falls back to the
            // grade's first class from the database.
            int selectedGrade = this._dspCntlInfo.SelectedGrade;
            //クラス
            this.txtClass.Text = GetFirstClassName(selectedGrade, csvClassName, false);
            //自動読取データ格納フォルダ
            this.txtFolder.Text = string.Empty; 
            //対象出席番号
            this.txtAttendanceNumber.Text = string.Empty;
            // Stepping stays disabled until a successful read; a range of 1..1 with current 0 and
            // empty text means no number has been shown yet.
            this.btnNumberDown.IsEnabled = false;
            this.btnNumberUp.IsEnabled = false;
            this._minAttendenceNumber = 1;
            this._maxAttendenceNumber = 1;
            this._currentAttendenceNumber = 0;
            // The roster settings are looked up by the selected grade only, not by class.
            List<ClassSettingInfo> classSettingInfo = DBOperation.GetClassSettingInfo(_dspCntlInfo.SelectedGrade);
            // Only the first settings row decides the roster type; an empty list falls back to
            // type 0, as in SetUpDownButtonValue.
            if (classSettingInfo.Count <= 0 || classSettingInfo[0].RosterType == 0)
            {
                //男女区別クラス名簿の場合
                this.grdGender.Visibility = Visibility.Hidden;
                // With the gender row hidden, btnStartReading_Click passes gender 0 regardless of
                // the radio buttons' state.
                this.radBoy.Visibility = Visibility.Hidden;
                this.radGirl.Visibility = Visibility.Hidden;
            }
            else
            {
                //男女統合クラス名簿の場合
                this.grdGender.Visibility = Visibility.Visible;
                // Showing the row makes the radio selection decide the gender sent to the reading
                // parameters.
                this.radBoy.Visibility = Visibility.Visible;
                this.radGirl.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// 自動読取が正常終了したか通知する
        /// </summary>
        /// <param name="result">結果　true:成功 false:失敗</param>
        public void FinishAutomaticReading(bool result)
        {
            // On false nothing changes, so the number buttons stay disabled as
            // btnStartReading_Click left them.
            if (result == true)
            {
                //対象出席番号
                this.btnNumberUp.IsEnabled = true;
                this.btnNumberDown.IsEnabled = true;
                // The text box is left empty, so the first press of either number button shows the
                // minimum number rather than moving from it.
                SetUpDownButtonValue();
            }
        }
        /// <summary>
        /// クラス選択ボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClassSelection_Click(object sender, RoutedEventArgs e)
        {
            //クラス選択ウィンドウの表示する
            string select = this.txtClass.Text;
            // Single-selection dialog for the current grade, with the current class text
            // preselected.
            Dialog.ClassResult classResult = Dialog.ClassDlg.Show(this._dspCntlInfo.SelectedGrade, Dialog.ClassSelectType.Single, select);
            // A null or empty list leaves the class, range and buttons untouched.
            if (classResult.ListClassName == null || classResult.ListClassName.Count == 0)
            {
                return;
            }
            // Only the first returned name is used, since the selection is single.
            this.txtClass.Text = classResult.ListClassName[0];
            //対象出席番号
            this.txtAttendanceNumber.Text = string.Empty;
            // The old range and shown number belong to the previous class, so they are reset the
            // same way Init does until the next successful read.
            this.btnNumberDown.IsEnabled = false;
            this.btnNumberUp.IsEnabled = false;
            this._minAttendenceNumber = 1;
            this._maxAttendenceNumber = 1;
            this._currentAttendenceNumber = 0;
            //クラス名が変更したので親画面のクラス名を更新
            this._parent.ChangeClassName(this.txtClass.Text);
        }
        /// <summary>
        /// フォルダ選択ボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFolderSelection_Click(object sender, RoutedEventArgs e)
        {
            // The dialog starts in the same default folder that UserControl_Loaded writes into
            // txtFolder.
            string defaultPath = CST_DEFAULT_IMAGE_FOLDER;
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.SelectedPath = defaultPath;
            dlg.Description = CST_MSG_001;
            // The Windows Forms folder dialog is used here; anything other than OK leaves
            // txtFolder unchanged.
            System.Windows.Forms.DialogResult result = dlg.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // A folder is only accepted when it holds at least one image; otherwise a message
                // is shown and the previous folder text stays.
                var isImageExists = CheckImageFileExistence(dlg.SelectedPath);
                if (isImageExists)
                {
                    //画像ファイルが1つ以上存在
                    this.txtFolder.Text = dlg.SelectedPath;
                }
                else
                {
                    //画像ファイルが存在しない
                    Lorrelix.Dialog.Message.Show(CST_MSG_002, Dialog.MessageType.Information);
                }
            }
        }
        /// <summary>
        /// 読取開始ボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnStartReading_Click(object sender, RoutedEventArgs e)
        {
            // Any exception from setting parameters or from the parent's reading is logged and
            // shown, and the finally block resets the cursor on every exit path.
            try
            {
                //画像格納フォルダ指定チェック
                var isImageExists = CheckImageFileExistence(this.txtFolder.Text);
                // The folder is checked again here because txtFolder may still hold the default
                // from UserControl_Loaded or a folder whose images have since changed.
                if (!isImageExists)
                {
                    //画像ファイルが存在しない
                    Lorrelix.Dialog.Message.Show(CST_MSG_002, Dialog.MessageType.Information);
                    return;
                }
                //クラス選択チェック
                if (this.txtClass.Text.Trim() == string.Empty)
                {
                    //クラス未選択
                    Lorrelix.Dialog.Message.Show(CST_MSG_003, Dialog.MessageType.Information);
                    // A class name that is empty after trimming stops the run before any
                    // parameters are touched.
                    return;
                }
                //マウスを砂時計にする
                Mouse.OverrideCursor = Cursors.Wait;
                //自動採点した出席番号を初期化
                this.txtAttendanceNumber.Text = string.Empty;
                // The buttons stay off during and after reading until FinishAutomaticReading(true)
                // re-enables them.
                this.btnNumberDown.IsEnabled = false;
                this.btnNumberUp.IsEnabled = false;
                //自動読取で使用する変数の初期化
                this._parent.ParameterAutoReading.ClearAll();
                //男女別名簿のときは選んだ性別（1:男 2:女）を読取データに持たせる
                int gender = this.grdGender.Visibility != Visibility.Visible ? 0 : (this.radBoy.IsChecked == true ? 1 : 2);
                // ClearAll runs first so no values from an earlier run survive. The gender is 0
                // when the row is hidden, 1 when it is visible and radBoy is checked, and 2 when
                // it is visible and radBoy is not checked, including when neither radio is
                // checked.
                this._parent.ParameterAutoReading.SetParameters(this.txtFolder.Text, this.txtClass.Text, _dspCntlInfo.SelectedGrade, gender);
                //自動採点を実施
                this._parent.ExcuteAutomaticReading();
            }
            catch (Exception ex)
            {
                // The shown text is the fixed message, a CRLF and the exception's own message; the
                // log gets the exception with the fixed message.
                var mainMessage = "自動読取処理に失敗しました。" + "\r\n";
                SQliteDatabase.Log.Error(ex, mainMessage);
                var errorMessage = mainMessage + ex.Message;
                Lorrelix.Dialog.Message.Show(errorMessage, Dialog.MessageType.Information);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
        /// <summary>
        /// 保存ボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // The count of automatically read data decides whether anything happens; with zero,
            // Save shows no dialog and does nothing.
            int errorCount = this._parent.GetNumberOfAutomaticallyReadData();
            if (errorCount > 0)
            {
                //問題アイコン：はい/いいえのボタン
                var result = Lorrelix.Dialog.Message.Show("自動読取データを保存しますか？", Dialog.MessageType.JudgmentYesNo);
                //はい
                if (result != Dialog.MessageResult.Yes)
                {
                    return;
                }
                // Only a successful save switches to hand input; on failure the panel stays on
                // automatic reading.
                var success = this._parent.SaveAutoReadingData();
                if (success)
                {
                    //自動読取画面のままだと再度保存できる状態になってしまうため。
                    this._parent.ChangeHandInputControl();
                }
            }
        }
        /// <summary>
        /// キャンセルボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Both branches cancel and switch to hand input; existing data only adds a
            // confirmation, and answering anything but Yes keeps the data and stays here.
            int errorCount = this._parent.GetNumberOfAutomaticallyReadData();
            if (errorCount > 0)
            {
                //問題アイコン：はい/いいえのボタン
                var result = Lorrelix.Dialog.Message.Show("自動読取データが存在します。保存せずに破棄しますか？", Dialog.MessageType.JudgmentYesNo);
                //はい
                if (result != Dialog.MessageResult.Yes)
                {
                    return;
                }
                this._parent.CancelAutoReading();
                //手動読取画面へ変更
                this._parent.ChangeHandInputControl();
            }
            else
            {
                this._parent.CancelAutoReading();
                //手動読取画面へ変更
                this._parent.ChangeHandInputControl();
            }
        }
        /// <summary>
        /// 画面の読込完了イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //自動読取データ格納フォルダ（Ｃドライブ直下）
            this.txtFolder.Text = CST_DEFAULT_IMAGE_FOLDER;
        }
        /// <summary>
        /// 自動採点した結果を１つ減らして、該当画像を表示する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNumberDown_Click(object sender, RoutedEventArgs e)
        {
            // The first press while the text is empty shows the minimum; later presses step down
            // by one and stop at the minimum, for example 3 goes to 2 and 1 stays at 1. Exceptions
            // from the display call are caught and ignored.
            try
            {
                if (string.IsNullOrWhiteSpace(this.txtAttendanceNumber.Text))
                {
                    this.txtAttendanceNumber.Text = this._minAttendenceNumber.ToString();
                    // "組" is removed from the class text before passing it on, so "2組" becomes
                    // "2".
                    string csvClassName = this.txtClass.Text.Replace("組", String.Empty);
                    this._parent.DisplayPrintImage(csvClassName, this._minAttendenceNumber);
                    this._currentAttendenceNumber = this._minAttendenceNumber;
                }
                else
                {
                    // At the minimum nothing happens, and neither the text nor the image changes.
                    if (this._currentAttendenceNumber > this._minAttendenceNumber)
                    {
                        this._currentAttendenceNumber = this._currentAttendenceNumber - 1;
                        this.txtAttendanceNumber.Text = this._currentAttendenceNumber.ToString();
                        string csvClassName = this.txtClass.Text.Replace("組", String.Empty);
                        this._parent.DisplayPrintImage(csvClassName, this._currentAttendenceNumber);
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// 自動採点した結果を１つ大きくして、該当画像を表示する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNumberUp_Click(object sender, RoutedEventArgs e)
        {
            // Mirrors the Down button, but steps up and is bounded by the maximum attendance
            // number from the database.
            if (string.IsNullOrWhiteSpace(this.txtAttendanceNumber.Text))
            {
                this.txtAttendanceNumber.Text = this._minAttendenceNumber.ToString();
                string csvClassName = this.txtClass.Text.Replace("組", String.Empty);
                this._parent.DisplayPrintImage(csvClassName, this._minAttendenceNumber);
                this._currentAttendenceNumber = this._minAttendenceNumber;
            }
            else
            {
                // With a maximum of 40, a current number of 39 moves to 40, and further presses at
                // 40 do nothing.
                if (this._currentAttendenceNumber < this._maxAttendenceNumber)
                {
                    this._currentAttendenceNumber = this._currentAttendenceNumber + 1;
                    this.txtAttendanceNumber.Text = this._currentAttendenceNumber.ToString();
                    string csvClassName = this.txtClass.Text.Replace("組", String.Empty);
                    this._parent.DisplayPrintImage(csvClassName, this._currentAttendenceNumber);
                }
            }
        }
        #endregion
        #region メソッド（プライベート）
        /// <summary>
        /// 画像ファイルの存在を確認する
        /// </summary>
        /// <param name="folder">フォルダ</param>
        /// <returns>true：一つ以上存在、false：1つも存在しない</returns>
        private bool CheckImageFileExistence(string folder)
        {
            // The two pattern searches are summed, so a single .jpg or .jpeg file is enough. An
            // empty, missing or inaccessible folder makes GetFiles throw, which returns false.
            try
            {
                var fileNamesJpg = System.IO.Directory.GetFiles(folder, "*.jpg");
                var fileNamesJpeg = System.IO.Directory.GetFiles(folder, "*.jpeg");
                if (fileNamesJpg.Length + fileNamesJpeg.Length > 0)
                {
                    //画像ファイルあり
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// クラス名を取得する。クラスを選択していない場合は、学年クラステーブルの先頭データを取得
        /// </summary>
        /// <param name="grade">学年</param>
        /// <param name="inClass">入力値</param>
        /// <returns></returns>
        private string GetFirstClassName(int grade, string inClass, bool useKumiString=true)
        {
            // Blank input or the all-classes string falls back to the grade's first class from the
            // database.
            if (string.IsNullOrWhiteSpace(inClass) || inClass == CST_ALL_CLASSNAME)
            {
                return DBOperation.GetFirstClassName(grade);
            }
            string[] seps = null;
            // With true, "1組,2組" splits on "組," and gives "1"; with false it splits on "," and
            // gives "1組".
            if (useKumiString)
            {
                seps = new string[] { "組," };
            }
            else
            {
                seps = new string[] { "," };
            }
            string[] inClasses = inClass.Split(seps, StringSplitOptions.None);
            if (inClasses.Length == 0)
            {
                return String.Empty;
            }
            // Only the first entry is returned, and the rest of the list is ignored.
            return inClasses[0];
        }
        /// <summary>
        /// 擬似アップダウンのテキストボックスに初期値を設定する
        /// </summary>
        private void SetUpDownButtonValue()
        {
            // This is the same grade-level settings query as Init; an empty list resets the range
            // to 1..1 and the roster type to 0.
            List<ClassSettingInfo> classSettingInfo = DBOperation.GetClassSettingInfo(_dspCntlInfo.SelectedGrade);
            if (classSettingInfo.Count <= 0)
            {
                this._minAttendenceNumber = 1;
                this._maxAttendenceNumber = 1;
                this._currentAttendenceNumber = 0;
                _rosterType = 0;
                return;
            }
            // The roster type is taken from the first settings row, matching the choice Init makes
            // for the gender row.
            _rosterType = classSettingInfo[0].RosterType;
            this._minAttendenceNumber = 1;
            string csvClassName = this.txtClass.Text.Replace("組", String.Empty);
            // The maximum comes from the database for the grade and the class text without "組", so
            // an empty class gives whatever the database returns for that name.
            int maxAttendenceNo = DBOperation.GetMaxAttendenceNo(_dspCntlInfo.SelectedGrade, csvClassName);
            this._maxAttendenceNumber = maxAttendenceNo;
            // Current 0 together with the cleared text box means the next button press starts from
            // the minimum.
            this._currentAttendenceNumber = 0;
        }
        #endregion
    }
}
