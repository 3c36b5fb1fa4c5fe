/*
 * Shows the results of automatically reading scanned answer sheets for one class, lets the user
 * check and correct them student by student, and saves them through the parent control.
 * ExecuteAutoReadingProc starts an AutomaticReading over an image folder. When the reader's finish
 * event arrives, on the UI thread, its results go into _lstResultReadingData, and
 * MakeDictionaryAutoReadingData groups the rows of the target class into per-student lists keyed
 * by class name and zero-padded attendance number. DisplayPrintImage loads one student's image and
 * binds that student's list to the grid, and a red Border over the image marks the rectangle of
 * the selected row. Menu edits change that same list object, so SaveAutoReadingData saves them
 * after its checks, inside one transaction, and CancelAutoReading clears all this shared state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lorrelix.DBIO;
using Lorrelix.Dialog;
using SQliteDatabase;
using Lorrelix.View.SubT1;

namespace Lorrelix.View
{
    public partial class SubquestionInputAuto : UserControl
    {
        /// <summary>
        /// Offsets used in dgvAutoReading_SelectedCellsChanged so that the red frame surrounds a
        /// reading rectangle instead of lying on it. X and Y shift the frame left and up, and W and
        /// H enlarge it. Example: a rectangle at (100, 200) of size 40 by 20 gives a frame at
        /// margin (89, 195) with size 49 by 29.
        /// </summary>
        private const double CST_BORDER_MARGIN_X = -11.0;
        private const double CST_BORDER_MARGIN_Y = -5.0;
        private const double CST_BORDER_MARGIN_H = 9.0;
        private const double CST_BORDER_MARGIN_W = 9.0;

        /// <summary>
        /// GetFirstClassName treats a class string equal to this value like an empty one and asks
        /// the database for the first class of the grade.
        /// </summary>
        private const string CST_ALL_CLASSNAME = "全組";

        private const string CST_VIEW_KNOWLEDGE_S = "知";
        private const string CST_VIEW_THINKING_S = "思";
        private const string CST_VIEW_SUBJECTIVE_S = "主";

        /// <summary>
        /// These texts are compared with each MenuItem.Header in dgvAutoReading_ContextMenuOpening.
        /// A menu item is shown or collapsed there only if its header matches one of these strings
        /// exactly. Items whose headers differ keep whatever visibility they already had.
        /// </summary>
        private const string CST_MENU_CORRECT_ANSWER = "回答結果を正解にする";
        private const string CST_MENU_INCORRECT_ANSWER = "回答結果を不正解にする";
        private const string CST_MENU_NUMERICAL_INPUT = "回答結果に数値を入力する";
        private const string CST_MENU_SELECTION_ABC = "回答結果のABC判定の変更";

        /// <summary>
        /// 同じ出席番号のデータが存在した場合に出席番号を再設定するが、
        /// CST_MAX_KEY_MULTIPLE回数試行して該当しないなら例外を発生させる。
        /// </summary>
        private const int CST_MAX_KEY_MULTIPLE = 20;

        /// <summary>
        /// 拡大率
        /// </summary>
        private const double CST_SCALE = 1.2;

        /// <summary>
        /// 読取データ
        /// </summary>
        private List<AutoReadingData> _lstAutoReadingData;

        /// <summary>
        /// 表示コントロール用情報
        /// </summary>
        private DisplayControlInfo _dspCntlInfo;

        /// <summary>
        /// 結果読取データ
        /// </summary>
        private List<ResultReadingData> _lstResultReadingData;
        /// <summary>
        /// 自动阅读数据词典
        /// </summary>
        private Dictionary<string, List<AutoReadingData>> _dicAutoReadingData;
        /// <summary>
        /// 対象クラス名文字列(F1キー押下後の表示用)
        /// </summary>
        private string _displayClassName = string.Empty;


        /// <summary>
        /// Used in LoadBitmapImage to free the GDI bitmap handle returned by Bitmap.GetHbitmap,
        /// which the caller must delete itself.
        /// </summary>
        [DllImport("gdi32.dll", SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);
        /// <summary>
        /// 親（緊急時利用予定）
        /// </summary>
        private SubquestionInputBase _parent;

        /// <summary>
        /// 枠用Border
        /// </summary>
        private Border _frameBorder;

        #region begin コンストラクタ ##############################
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parent"></param>
        public SubquestionInputAuto(SubquestionInputBase parent)
        {
            // Must run before CeateFrameBorder, because that method adds the frame to grdImg and
            // grdImg is created by InitializeComponent.
            this.InitializeComponent();

            this._parent = parent;

            // The frame is created once here and stays a child of grdImg. Later code only moves
            // it, resizes it and changes its visibility.
            this.CeateFrameBorder();

            // The grade and subject that Init, SaveAutoReadingData and GetBasicCode read all come
            // from this object.
            _dspCntlInfo = DisplayControlInfo.GetInstance();
        }
        #endregion ########################################

        #region begin Init ########################
        //@comment クラス名、年生を指定して対象の自動読取データを取得する
        /// <summary>
        /// 初期表示処理
        /// </summary>
        /// <param name="csvClassName">先頭クラス組＋前後に全角組カンマを付加したクラス名文字列</param>
        public void Init(string csvClassName)
        {
            //年生
            var targetGrade = _dspCntlInfo.SelectedGrade;
            // Only grades 1 to 3 are shown as a number. Any other value, including 0, shows "?年".
            if (0 < targetGrade && 3 >= targetGrade)
            {
                this.txtGrade.Text = targetGrade.ToString() + "年";
            }
            else
            {
                this.txtGrade.Text = "?年";
            }

            // Print information is built from the parent's auto-reading parameters. The class name
            // on the next line is the first comma-separated entry of csvClassName;
            // GetFirstClassName is called with useKumiString false.
            this.txtPrintInfo.Text = this._parent.ParameterAutoReading.GetDispPrintInfo(
                                    this._parent.ParameterSubquestionInputH);

            //クラス名
            this.txtClass.Text = this.GetFirstClassName(targetGrade, csvClassName, false) + "組";

            //印刷画像とフレーム
            this.imgPrint.Source = null;
            // The image is cleared and the frame hidden, so no rectangle from an earlier student
            // stays on screen.
            this.ChangeFrameVisibility(Visibility.Hidden);
        }
        #endregion ########################################

        /// <summary>
        /// クラス切り替え
        /// </summary>
        /// <param name="className">クラス名(全角組前後のカンマなしの名前)</param>
        public void ChangeClassName(string className)
        {
            // Only the view is reset here; the dictionary of read data is kept.
            // SaveAutoReadingData later reads this text back and removes "組" to get the class used
            // for the database lookups.
            this.txtClass.Text = className + "組";
            this.ChangeFrameVisibility(Visibility.Hidden);
            this.imgPrint.Source = null;
            this.dgvAutoReading.ItemsSource = null;
        }

        /// <summary>
        /// 自動実行処理
        /// </summary>
        public void ExecuteAutoReadingProc()
        {
            // Because of short-circuit evaluation, the Yes/No dialog appears only when read data
            // already exists. Any answer other than Yes keeps the existing data and reports
            // success (true) to the parent without reading again.
            if ((this.GetNumberOfAutomaticallyReadData() > 0) &&
                  (Lorrelix.Dialog.Message.Show("自動読取データが存在します。再読取りしますか？", Lorrelix.Dialog.MessageType.JudgmentYesNo) != MessageResult.Yes))
            {
                this._parent.FinishAutomaticReading(true); //２０２３再対応：コントロール初期化を自動実行後にしてみる。
                return;
            }

            // Clears the previous image, grid, dictionary and result list before a new read, so no
            // old rows can mix with the new ones.
            this.CancelAutoReading();
            
            //@comment 自動読取データを格納するディクショナリを作成する。KEY = クラス名 & 出席番号、VALUE= List<AutoReadingData>
            this._dicAutoReadingData = new Dictionary<string, List<AutoReadingData>>();

            //画像のディレクトリ
            var imgFilePath = this._parent.ParameterAutoReading.InputImageFolder;
            // Class and grade for the dictionary come from the auto-reading parameters. Saving
            // uses the displayed class text and _dspCntlInfo instead.
            var targetClassName = this._parent.ParameterAutoReading.TargetClass;

            var targetGrade = this._parent.ParameterAutoReading.TargetGrade;

            // 画像フォルダを読み取り、終了イベントで受け取った読取結果から辞書を作る（読取は別スレッドで終わる）
            var reader = new AutomaticReading(imgFilePath, AutoReadBase.ClassNameIsNumeric());
            // The handler is attached before Execute is called, so a finish that is raised during
            // Execute is still received. Dispatcher.Invoke runs the body on the UI thread, because
            // the body sets fields and controls that UI code also uses. Null results mean the read
            // failed: the reader's error text is shown and the parent is told false.
            reader.FinishReadHandler += (sender, results) => Dispatcher.Invoke(() =>
            {
                this._lstResultReadingData = results;
                if (results == null)
                {
                    Lorrelix.Dialog.Message.Show(reader.ErrMessage);
                    this._parent.FinishAutomaticReading(false);
                    return;
                }

                // Builds the dictionary only from the rows whose class matches the target class.
                // Rows of other classes in the results are ignored.
                this.MakeDictionaryAutoReadingData(targetGrade, targetClassName);

                this._parent.FinishAutomaticReading(true);
            });
            // A return value below 1 is treated as a failed start. The reader's error message is
            // shown and the parent is told false at this point.
            if (reader.Execute(false) < 1)
            {
                Lorrelix.Dialog.Message.Show(reader.ErrMessage);
                this._parent.FinishAutomaticReading(false);
            }
            
        }

        /// <summary>
        /// 自動読取りを取りやめる
        /// </summary>
        public void CancelAutoReading()
        {
            //チェック用画像を非表示状態にする。
            this.imgPrint.Source = null;
            // Hides the frame together with the cleared image, so no rectangle is left over an
            // empty area.
            this.ChangeFrameVisibility(Visibility.Hidden);

            //グリッドを非表示状態にする
             this.dgvAutoReading.ItemsSource = null;

            //データ格納用のディクショナリを初期化する
            this._dicAutoReadingData = null;

            //自動読取リストを初期化する
            this._lstAutoReadingData = null;
            // With the dictionary and results null, GetNumberOfAutomaticallyReadData returns 0,
            // and SaveAutoReadingData reports that there is nothing to save.
            this._lstResultReadingData = null;
        }

        /// <summary>
        /// 保存対象人数取得処理
        /// </summary>
        /// <returns></returns>
        public int GetNumberOfAutomaticallyReadData()
        {
            //自動読取りを行っていない場合
            if (this._dicAutoReadingData == null || this._dicAutoReadingData.Count <= 0)
            {
                // Returns 0 both when no reading has been done (null) and when the dictionary is
                // empty.
                return 0;
            }
            else
            {
                // The count is the number of dictionary entries, one per student row read.
                // Students with the same attendance number are counted separately, because they
                // are stored under suffixed keys.
                return this._dicAutoReadingData.Count;
            }
        }

        /// <summary>
        /// 保存処理
        /// </summary>
        /// <returns></returns>
        public bool SaveAutoReadingData()
        {
            var currentTransaction = string.Empty;

            // The outer try covers the whole body, including exceptions rethrown from the inner
            // block. Failure is therefore reported by logging, a message and a false return; this
            // method does not throw.
            try
            {
                //↓ 画面表示情報
                var targetGrade = this._dspCntlInfo.SelectedGrade;
                // The class comes from the displayed text, so it follows the most recent Init or
                // ChangeClassName call and not the class used when reading.
                var targetClass = this.txtClass.Text.Replace("組", string.Empty).Trim();

                //ディクショナリなし
                if (this._dicAutoReadingData == null || this._dicAutoReadingData.Count <= 0)
                {
                    Lorrelix.Dialog.Message.Show("保存対象となる自動読取データが存在しません。", Lorrelix.Dialog.MessageType.Information);
                    return false;
                }

                //クラス情報を取得し、クラス情報に未登録の場合は処理しない（A4横対応）
                //A4横対応：yokoFlag情報を取得
                var lstYokoFlag = DBOperation.GetClassSettingInfo(this._dspCntlInfo.SelectedGrade);
                // Only the first entry's RosterType is used later. An empty list stops the save
                // before any transaction starts.
                if (lstYokoFlag.Count <= 0)
                {
                    Lorrelix.Dialog.Message.Show("クラス設定情報が取得できませんでした。保存処理を終了します。", Lorrelix.Dialog.MessageType.Information);
                    return false;
                }

                // The class number is resolved from the grade and the displayed class name, and it
                // is used for the student list and for both save calls.
                var targetClassNo = DBOperation.GetClassNoFromClassName(targetGrade, targetClass);

                //生徒数チェック

                var lstStudentInfo = DBOperation.GetStudentList(targetGrade, targetClassNo, true);
                // With no students for the class, saving stops and the message shows the class
                // name.
                if (lstStudentInfo.Count <= 0)
                {
                    Lorrelix.Dialog.Message.Show("クラス名=" + targetClass, Lorrelix.Dialog.MessageType.Information);
                    return false;
                }

                //↓ 印物選択情報
                var printCode = this._parent.SelectedPrintCode;
                // An empty basic code, returned for example when the print code does not start
                // with a digit, stops the save before any database write.
                var basicCode = this.GetBasicCode(printCode);
                if (basicCode == string.Empty)
                {
                    Lorrelix.Dialog.Message.Show("基礎コードが取得できませんでした。\r\n小問データは保存されません。",
                                Lorrelix.Dialog.MessageType.Information);
                    return false;
                }

                //性別データに未設定項目がある場合は保存処理を実行しない
                if (this.CheckGenderUnset(lstYokoFlag[0].RosterType) == false)
                {
                    // CheckGenderUnset has already shown a message listing the attendance numbers,
                    // so none is shown here.
                    return false;
                }

                //↑ 印物選択情報

                AppMainManeger transactionManeger = AppMainManeger.GetInstance();
                // The transaction begins only after all checks have passed, so none of the early
                // returns above leaves a transaction open.
                transactionManeger.BeginTransaction();

                // Both saves run in one transaction. A false return from either one is turned into
                // an exception, so the catch below rolls back everything. Commit happens only when
                // both calls return true.
                try
                {
                    //問題データに保存
                    if (this.SaveQuestionData(this._dicAutoReadingData, printCode, targetGrade, targetClassNo, lstStudentInfo, lstYokoFlag[0].RosterType)== true)
                    {
                        //観点データに保存
                        if (this.MakeViewDatasAndSaveThem(this._dicAutoReadingData, basicCode, printCode, targetGrade,
                                        targetClassNo, lstStudentInfo, lstYokoFlag[0].RosterType) == true)
                        {
                            transactionManeger.CommitTransaction();

                            Dialog.Message.Show("小問データを正常に保存しました。", MessageType.Information);

                            // Clearing the state after the commit means a second save attempt
                            // finds no data and does not write the same rows again.
                            this.CancelAutoReading();

                            return true;
                        }
                        else
                        {
                            throw new Exception("小問データの保存に失敗しました(観点別データの作成に失敗しました)。");
                        }
                    }
                    else
                    {
                        throw new Exception("小問データの保存に失敗しました。");
                    }
                }
                catch (Exception ex)
                {
                    //@comment ここはエラーログ
                    Log.Error(ex);
                    // Rolls back before rethrowing. The outer catch then logs again, shows the
                    // exception message and returns false.
                    transactionManeger.RollbackTransaction();
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                //@comment ここもエラーログになりアプリケーションは続行可能
                var dispError = "自動読取処理：データ保存処理に失敗しました。";
                Log.Error(ex, "自動読取処理：データ保存処理に失敗しました。");
                // The user sees the fixed text followed by the exception's own message.
                Lorrelix.Dialog.Message.Show(dispError + "\r\n" + ex.Message, Lorrelix.Dialog.MessageType.Information);

                return false;
            }
        }

        /// <summary>
        /// 画像表示処理
        /// </summary>
        /// <param name="className">クラス名</param>
        /// <param name="attendanceNumber">出席番号</param>
        public void DisplayPrintImage(string className, int attendanceNumber)
        {
            //@comment 配列のインデックスを返す。
            int idx = this.GetIndexForBitmapImage(className, attendanceNumber);

            // An index of -1 means the reader produced no result for this class and attendance
            // number.
            if (idx != -1)
            {
                this.txtMessage.Visibility = Visibility.Collapsed;
                this.imgPrint.Visibility = Visibility.Visible;
                this.imgPrint.Source = null;

                // The image index refers to _lstResultReadingData, while the grid rows come from
                // the dictionary through SetAutoReadingData on the next line.
                this.imgPrint.Source = this.LoadBitmapImage(idx);
 
                // Binds the dictionary's own list for this student, so edits made in the grid
                // change the data that will be saved.
                this.SetAutoReadingData(className, attendanceNumber);
                // The frame stays hidden until a grid row is selected, because no rectangle is
                // chosen yet.
                this.ChangeFrameVisibility(Visibility.Hidden);
            }
            else
            {
                this.txtMessage.Visibility = Visibility.Visible;
                this.imgPrint.Visibility = Visibility.Collapsed;
                this.imgPrint.Source = null;

                // An empty list is bound, so the grid shows no rows, and the menu handlers find no
                // selected AutoReadingData and do nothing.
                this._lstAutoReadingData = null;
                this.dgvAutoReading.ItemsSource = null;
                this._lstAutoReadingData = new List<AutoReadingData>();
                this.dgvAutoReading.ItemsSource = this._lstAutoReadingData;

                this.ChangeFrameVisibility(Visibility.Hidden);
            }
        }
        #region begin UserControl_Loaded ############################
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
        #endregion ######################################

        #region begin ctmCorrectAnswer_Click #########################
        /// <summary>
        /// Sets the selected row's Result to "〇". Any exception is swallowed, so a failure leaves
        /// the data unchanged without a message.
        /// </summary>
        private void ctmCorrectAnswer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.dgvAutoReading.SelectedItem is AutoReadingData)
                {
                    // The grid index can be used in _lstAutoReadingData because the grid's items
                    // come from that list and in the same order.
                    int index = this.dgvAutoReading.Items.IndexOf(this.dgvAutoReading.SelectedItem);

                    //@memo 「〇」に設定
                    this._lstAutoReadingData[index].Result = "〇"; 

                    // Setting ItemsSource to null and back makes the grid read every row again, so
                    // the changed Result is displayed.
                    this.dgvAutoReading.ItemsSource = null;
                    this.dgvAutoReading.ItemsSource = this._lstAutoReadingData;
                }
            }
            catch
            {
            }
        }
        #endregion #########################################

        #region begin ctmIncorrectAnswer_Click #########################
        /// <summary>
        /// Same steps as ctmCorrectAnswer_Click, but writes "×" into the selected row's Result.
        /// </summary>
        private void ctmIncorrectAnswer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.dgvAutoReading.SelectedItem is AutoReadingData)
                {
                    int index = this.dgvAutoReading.Items.IndexOf(this.dgvAutoReading.SelectedItem);

                    //@memo 「×」に設定
                    this._lstAutoReadingData[index].Result = "×";

                    this.dgvAutoReading.ItemsSource = null;
                    this.dgvAutoReading.ItemsSource = this._lstAutoReadingData;
                }
            }
            catch
            {
            }
        }
        #endregion #########################################

        #region  btnInputNumber_Click
        /// <summary>
        /// Writes a number typed by the user into the selected row's Result, after checking it
        /// against the row's Score. Any exception is swallowed.
        /// </summary>
        private void btnInputNumber_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var selectedItem = (this.dgvAutoReading.SelectedItem as AutoReadingData);

                if (selectedItem == null)
                {
                    return;
                }

                int index = this.dgvAutoReading.Items.IndexOf(this.dgvAutoReading.SelectedItem);

                //配点最大値を取得する
                int scoreMax = 0;
                // Score is stored as text. If it is empty or not an integer, there is no maximum
                // to check against, so nothing is changed.
                if (!int.TryParse(selectedItem.Score, out scoreMax))
                {
                    Lorrelix.Dialog.Message.Show("配点が設定されていないので修正できません。", MessageType.Information);
                    return;
                }

                //入力値を取得する
                int inputNumber = 0;
                if (!int.TryParse(this.txtInputNumber.Text, out inputNumber))
                {
                    Lorrelix.Dialog.Message.Show("数字を入力してください。", MessageType.Information);
                    return;
                }

                //入力チェック
                if (inputNumber < 0 || inputNumber > scoreMax)
                {
                    Lorrelix.Dialog.Message.Show(string.Format("数字は 0 から {0} までを入力してください。", scoreMax), MessageType.Information);
                    return;
                }

                //コントロールに反映する//
                this._lstAutoReadingData[index].Result = this.txtInputNumber.Text;

                this.dgvAutoReading.ItemsSource = null;
                this.dgvAutoReading.ItemsSource = this._lstAutoReadingData;

                //@memo メニュー項目を閉じる場合はこれ
                this.dgvAutoReading.ContextMenu.IsOpen = false;

               
            }
            catch
            {
            }
        }
        #endregion

        #region begin ctmSelectionA_Click #########################
        /// <summary>
        /// Sets the selected row's Result to "A", using the same index-and-rebind steps as the
        /// other menu handlers.
        /// </summary>
        private void ctmSelectionA_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.dgvAutoReading.SelectedItem is AutoReadingData)
                {
                    int index = this.dgvAutoReading.Items.IndexOf(this.dgvAutoReading.SelectedItem);

                    //@memo A
                    this._lstAutoReadingData[index].Result = "A";

                    this.dgvAutoReading.ItemsSource = null;
                    this.dgvAutoReading.ItemsSource = this._lstAutoReadingData;
                }
            }
            catch
            {
            }
        }
        #endregion #########################################

        #region begin ctmSelectionB_Click #########################
        /// <summary>
        /// Sets the selected row's Result to "B", using the same steps as ctmSelectionA_Click.
        /// </summary>
        private void ctmSelectionB_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.dgvAutoReading.SelectedItem is AutoReadingData)
                {
                    int index = this.dgvAutoReading.Items.IndexOf(this.dgvAutoReading.SelectedItem);
                    
                    //@memo B
                    this._lstAutoReadingData[index].Result = "B";

                    this.dgvAutoReading.ItemsSource = null;
                    this.dgvAutoReading.ItemsSource = this._lstAutoReadingData;
                }
            }
            catch
            {
            }
        }
        #endregion #########################################

        #region begin ctmSelectionC_Click #########################
        /// <summary>
        /// Sets the selected row's Result to "C", using the same steps as ctmSelectionA_Click.
        /// </summary>
        private void ctmSelectionC_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.dgvAutoReading.SelectedItem is AutoReadingData)
                {
                    int index = this.dgvAutoReading.Items.IndexOf(this.dgvAutoReading.SelectedItem);

                    //@memo C
                    this._lstAutoReadingData[index].Result = "C";

                    this.dgvAutoReading.ItemsSource = null;
                    this.dgvAutoReading.ItemsSource = this._lstAutoReadingData;
                }
            }
            catch
            {
            }
        }
        #endregion #########################################

        #region begin ctmResult_Opened ########################### 
        private void ctmResult_Opened(object sender, RoutedEventArgs e)
        {
            
        }
        #endregion ###############################

        #region begin dgvAutoReading_SelectedCellsChanged ############################
        /// <summary>
        /// Places the red frame over the reading rectangle of the selected row. The frame is a
        /// child of grdImg, so it uses the same coordinates as the unscaled image and is zoomed
        /// together with it. Any exception is swallowed.
        /// </summary>
        private void dgvAutoReading_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            try
            {
                if (this.dgvAutoReading.SelectedItem == null)
                {
                    return;
                }

                var data = this.dgvAutoReading.SelectedItem as AutoReadingData;

                // Example: PositionX 100 and PositionY 200 give a left margin of 89 and a top
                // margin of 195, with the CST_BORDER_MARGIN values added.
                var margin_x = data.PositionX + CST_BORDER_MARGIN_X;
                var margin_y = data.PositionY + CST_BORDER_MARGIN_Y;
                var width = data.Width + CST_BORDER_MARGIN_W;
                var height = data.Height + CST_BORDER_MARGIN_H;

                this.ChangeFrameVisibility(Visibility.Visible);
                // Passes height first and then width, matching the parameter order of
                // ChaneFrameBorderSize.
                this.ChaneFrameBorderSize(height, width);
                this.MoveFrameBorder(margin_x, margin_y);
            }
            catch
            {
            }
        }
        #endregion #################################

        #region begin dgvAutoReading_ContextMenuOpening ##########################
        /// <summary>
        /// Chooses which context-menu items to show from the selected row's ReadingType. Setting
        /// e.Handled to true stops the menu from opening at all.
        /// </summary>
        private void dgvAutoReading_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var data = this.dgvAutoReading.SelectedItem as AutoReadingData;
            if (data == null)
            {
                // No menu when no row is selected or when the selection is not an AutoReadingData.
                e.Handled = true;
                return;
            }

            //@comment 観点の設定がない場合
            if (data.Kind == null || data.Kind.Trim() == string.Empty)
            {
                // Rows without a Kind value (null, empty or only spaces) get no menu, so their
                // Result cannot be changed here.
                e.Handled = true;
                return;
            }

            // The menu being changed is the one on the element that raised the event. If that is
            // not a FrameworkElement, the menu opens as it is.
            var ctm = e.Source as FrameworkElement;
            if (ctm == null)
            {
                return;
            }

            //@memo 特殊タイプの場合は、正誤メニュー項目を表示する。

            if (data.ReadingType == "x")
            {
                // Type "x" shows only the correct and incorrect items. The numeric and ABC items
                // are collapsed.
                foreach (MenuItem item in ctm.ContextMenu.Items)
                {
                    if ((string)item.Header == CST_MENU_CORRECT_ANSWER)
                    {
                        item.Visibility = Visibility.Visible;
                    }
                    else if ((string)item.Header == CST_MENU_INCORRECT_ANSWER)
                    {
                        item.Visibility = Visibility.Visible;
                    }
                    else if ((string)item.Header == CST_MENU_NUMERICAL_INPUT)
                    {
                        item.Visibility = Visibility.Collapsed;
                    }
                    else if ((string)item.Header == CST_MENU_SELECTION_ABC)
                    {
                        item.Visibility = Visibility.Collapsed;
                    }
                }
            }
            //@memo 記述の場合は数値入力メニュー項目を表示する。
            else if (data.ReadingType == "p")
            {
                // Type "p" shows only numeric input. This includes rows merged from "p" and "p2"
                // in MakeDictionaryAutoReadingData, since the merged row keeps type "p".
                foreach (MenuItem item in ctm.ContextMenu.Items)
                {
                    if ((string)item.Header == CST_MENU_CORRECT_ANSWER)
                    {
                        item.Visibility = Visibility.Collapsed;
                    }
                    else if ((string)item.Header == CST_MENU_INCORRECT_ANSWER)
                    {
                        item.Visibility = Visibility.Collapsed;
                    }
                    else if ((string)item.Header == CST_MENU_NUMERICAL_INPUT)
                    {
                        item.Visibility = Visibility.Visible;
                    }
                    else if ((string)item.Header == CST_MENU_SELECTION_ABC)
                    {
                        item.Visibility = Visibility.Collapsed;
                    }
                }
            }
            // ＡＢＣ判定。
            else if (data.ReadingType == "s")
            {
                // Type "s" shows only the ABC item.
                foreach (MenuItem item in ctm.ContextMenu.Items)
                {
                    if ((string)item.Header == CST_MENU_CORRECT_ANSWER)
                    {
                        item.Visibility = Visibility.Collapsed;
                    }
                    else if ((string)item.Header == CST_MENU_INCORRECT_ANSWER)
                    {
                        item.Visibility = Visibility.Collapsed;
                    }
                    else if ((string)item.Header == CST_MENU_NUMERICAL_INPUT)
                    {
                        item.Visibility = Visibility.Collapsed;
                    }
                    else if ((string)item.Header == CST_MENU_SELECTION_ABC)
                    {
                        item.Visibility = Visibility.Visible;
                    }
                }
            }
            else
            {
                // Any other type, including an unmerged "p2" row, gets no menu.
                e.Handled = true;
            }
        }
        #endregion ###############

        #region begin imgPrint_MouseUpEvent ##########################
        private void imgPrint_MouseUpEvent(object sender, RoutedEventArgs e)
        {
        }
        #endregion #################

        #region begin imgPrint_MouseWheel #################################
        private void imgPrint_MouseWheel(object sender, MouseWheelEventArgs e)
        {
        }
        #endregion #######################

        #region begin grdImg_MouseWheel ##############################
        private void grdImg_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Starts from the current transform, so each wheel step builds on the zoom already
            // applied.
            var matrix = this.grdImg.RenderTransform.Value;
            if (e.Delta > 0)
            {
                // Scales about the top-left corner (0, 0). Example: two steps up give 1.2 × 1.2 =
                // 1.44. One step up and then one down return to 1.0, apart from floating-point
                // rounding.
                matrix.ScaleAt(CST_SCALE, CST_SCALE, 0, 0);
            }
            else
            {
                matrix.ScaleAt(1.0 / CST_SCALE, 1.0 / CST_SCALE, 0, 0);
            }
            // A new MatrixTransform is assigned because the Matrix read from RenderTransform.Value
            // is a copy, and changing it does not change the transform.
            this.grdImg.RenderTransform = new MatrixTransform(matrix);
        }
        #endregion #######################################

        #region begin GetIndexForBitmapImage ########################
        /// <summary>
        /// 「クラス名」＋「出席番号」をキーに画像ファイルパスの取得を試行、
        /// 取得できた場合にはその配列インデックスを返す。
        /// 取得できない場合は-1を返す。
        /// </summary>
        /// <param name="className">クラス名</param>
        /// <param name="attendanceNumber">出席番号</param>
        private int GetIndexForBitmapImage(string className, int attendanceNumber)
        {
            // A linear search that returns the position of the first match. If several results
            // share the class and attendance number, the later ones are never returned.
            bool state = false;
            var index = 0;

            foreach (var item in this._lstResultReadingData)
            {
                if ((item.ClassName == className) && item.AttendanceNumber == attendanceNumber)
                {
                    state = true;
                    break;
                }
                else
                {
                    index++;
                }
            }

            if (state)
            {
                return index;
            }
            else
            {
                return -1;
            }
        }
        #endregion #####################

        #region begin CeateFrameBorder ####################################
        /// <summary>
        /// 枠用ボーダー作成
        /// </summary>
        private void CeateFrameBorder()
        {
            // Red frame 2 pixels thick. The starting size and margin are placeholders, replaced
            // when a row is selected.
            this._frameBorder = new Border();

            this._frameBorder.BorderThickness = new Thickness(2.0);
            this._frameBorder.Width = 30.0;
            this._frameBorder.Height = 30.0;
            this._frameBorder.VerticalAlignment = VerticalAlignment.Top;
            // With top-left alignment, the left and top margin act as the x and y position inside
            // grdImg, which is what MoveFrameBorder relies on.
            this._frameBorder.HorizontalAlignment = HorizontalAlignment.Left;
            this._frameBorder.BorderBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 0, 0));
            this._frameBorder.Margin = new Thickness(600.0, 500.0, 0, 0);


            this.grdImg.Children.Add(this._frameBorder);
            // The frame stays hidden until dgvAutoReading_SelectedCellsChanged shows it.
            this.ChangeFrameVisibility(Visibility.Hidden);
        }
        #endregion ############################

        #region begin MoveFrameBorder ############################
        /// <summary>
        /// 枠用ボーダー移動
        /// </summary>
        /// <param name="x">X座標(左端)</param>
        /// <param name="y">Y座標(上端)</param>
        private void MoveFrameBorder(double x, double y)
        {
            // Only the left and top margins are set; they work as coordinates because the frame is
            // aligned top-left.
            this._frameBorder.Margin = new Thickness(x, y, 0, 0);
        }
        #endregion ############################

        #region begin ChaneFrameBorderSize #################################
        /// <summary>
        /// 枠用ボーダーのサイズ変更
        /// </summary>
        /// <param name="h">高さ</param>
        /// <param name="w">横幅</param>
        private void ChaneFrameBorderSize(double h, double w)
        {
            // Sets the frame's size directly. The CST_BORDER_MARGIN values have already been added
            // by the caller.
            this._frameBorder.Width = w;
            this._frameBorder.Height = h;
        }
        #endregion ############################

        #region begin ChangeFrameVisibility #########################################
        private void ChangeFrameVisibility(Visibility visibility)
        {
            // Any exception while setting the visibility is ignored, so callers never fail because
            // of the frame.
            try
            {
                this._frameBorder.Visibility = visibility;
            }
            catch
            {
            }
        }
        #endregion #############################

        #region begin ConvertImg ###############################################
        //@memo Bitmapに対応するクラスタイプと、それを使って画像を表示する方法

        /// <summary>
        /// 画像形式を変換
        /// </summary>
        /// <param name="bitmap">変換前の画像</param>
        /// <returns></returns>
        private BitmapImage ConvertImg(System.Drawing.Image bitmap)
        {
            // Converts a System.Drawing image by encoding it as BMP into memory and decoding that
            // stream into a WPF BitmapImage.
            using (Stream stream = new MemoryStream())
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);

                // Save leaves the stream position at its end, so it must be rewound before the
                // image is decoded.
                stream.Seek(0, SeekOrigin.Begin);

                var source = new BitmapImage();
                source.BeginInit();
                // With OnLoad, all pixels are read during EndInit, so the BitmapImage stays usable
                // after the stream is disposed at the end of the using block.
                source.CacheOption = BitmapCacheOption.OnLoad;
                source.StreamSource = stream;
                source.EndInit();

                return source;
            }
        }
        #endregion #############

        #region begin MakeReadingPositionList ###################
        /// <summary>
        /// 小問入力補助画面表示用の情報を取得し、読取位置情報リストを作成する。
        /// </summary>
        /// <returns>読取位置情報リスト</returns>
        private List<ReadingRectangleInfo> MakeReadingPositionList()
        {
            // Reading rectangles come from the question attributes of the print code selected in
            // the parent. They keep the order returned by the database, and each record is copied
            // field by field.
            var lstInfo = DBOperation.GetQuestionAttrInfo(this._parent.SelectedPrintCode);

            var lstRect = new List<ReadingRectangleInfo>();
            foreach (var data in lstInfo)
            {
                var item = new ReadingRectangleInfo()
                {
                    ReadingType = data.Type,
                    PosX = data.X,
                    PosY = data.Y,
                    Width = data.Width,
                    Height = data.Height,
                    AttributeNumber = data.AttributeNo,
                    Kind = data.View,
                    LargeQuestion = data.LargeQuestion,
                    MiddleQuestion = data.MiddleQuestion,
                    Question = data.SmallQuestion,
                    Score = data.Score
                };

                lstRect.Add(item);
            }
            return lstRect;
        }
        #endregion ###########################

        #region begin GetFirstClassName ##################################
        /// <summary>
        /// 指定したクラスのクラスNo順の先頭のクラス名を取得する
        /// </summary>
        /// <param name="inClass">クラス名文字列</param>
        /// <returns>クラス名</returns>
        private string GetFirstClassName(int grade, string inClass, bool useKumiString=true)
        {
            //@comment クラス名が一も指定されていない場合、もしくはクラス名が全組の場合
            if (string.IsNullOrWhiteSpace(inClass) || inClass == CST_ALL_CLASSNAME)
            {
                // When no class is given, or the "all classes" value is given, the database
                // supplies the first class of the grade.
                return DBOperation.GetFirstClassName(grade);
            }

            //@comment クラス名が一つ指定されている場合
            var splitStrings = new string[] { };

            // Example: "1組,2組" with useKumiString true gives "1", and "1,2" with false gives "1".
            // A string without the separator is returned whole, and one that starts with the
            // separator gives an empty first element.
            if (useKumiString)
            {
                splitStrings = new string[] { "組," };
            }
            else
            { 
                splitStrings = new string[] { "," } ;
            }

            var lstClass = inClass.Split(splitStrings, StringSplitOptions.None);

            //@comment 想定外。分割処理に失敗した場合。
            if (lstClass.Length == 0)
            {
                return string.Empty;
            }

            //@comment 分割処理ができた場合
            return lstClass[0];
        }
        #endregion #####################################

        #region begin MakeDictionaryAutoReadingData
        /// <summary>
        /// 読取データ用ディクショナリ作成①
        /// </summary>
        /// <param name="grade">学年</param>
        /// <param name="inClass">クラス名ボックスの文字列</param>
        //@memo 自動読取結果CSVファイルは作らないが、CSVと同じ内容のリストを受け取ることにする
        private void MakeDictionaryAutoReadingData(int grade, string inClass)
        {
            //@comment クラス名
            var className = this.GetFirstClassName(grade, inClass, false);

            // Any exception while building the entries is caught below and shown, not rethrown.
            // ExecuteAutoReadingProc therefore still reports success, with whatever entries were
            // added before the failure.
            try
            {
                var attendeceCount = DBOperation.GetMaxAttendenceNo(grade, className);

                // Throws if _lstResultReadingData is null. ExecuteAutoReadingProc calls this only
                // once the reader has handed its results on.
                foreach (var item in _lstResultReadingData)
                {
                    //@comment クラス名が一致した場合
                    if (item.ClassName == className)
                    {
                        //@memo 自動読取結果を格納するリストを作成する。
                        var lstData = new List<AutoReadingData>();

                        //@memo 特殊タイプを考慮し、元のデータ位置との差分を設ける
                        var dif = 0;

                        //@memo 結合かを保持する。結合していない場合、一つ前の結合を無効にする。
                        bool isDescriptiveJoined = false;

                        // Holds the "p" row waiting for a "p2". It is meaningful only while
                        // isDescriptiveJoined is true.
                        AutoReadingData recentVal = null;

                        // dif indexes ListJudge in step with ListRect, and every rectangle uses
                        // one judge entry. A "p2" that is merged uses its entry but adds no row,
                        // so ListJudge must have at least as many entries as ListRect.
                        foreach (var rect in item.ListRect)
                        {
                            // A p entry is held back rather than added at once. It is added either
                            // when the following p2 joins it, or after the loop if no p2 follows.
                            // A second p before any p2 first adds the held one, then replaces it.
                            if ("p" == rect.ReadingType)
                            {
                                if (isDescriptiveJoined)
                                {
                                    lstData.Add(recentVal);
                                }

                                //記述「p」を保持
                                recentVal = new AutoReadingData()
                                {
                                    ReadingType = rect.ReadingType,
                                    AttributeNumber = rect.AttributeNumber,
                                    Daimon = rect.LargeQuestion,
                                    Cyuumon = rect.MiddleQuestion,
                                    Syoumon = rect.Question,
                                    Kind = rect.Kind,
                                    PositionX = rect.PosX,
                                    PositionY = rect.PosY,
                                    Width = rect.Width,
                                    Height = rect.Height,
                                    Score = rect.Score,
                                    OriginalResult = item.ListJudge[dif].Result,
                                    Result = item.ListJudge[dif].Result,
                                    ClassName = item.ClassName,
                                    AttendenceNumber = item.AttendanceNumber,
                                    Gender = this._parent.ParameterAutoReading.TargetGender,
                                };

                                // Moves past the judge entry of the held "p", so the following
                                // "p2" reads its own entry.
                                dif += 1;

                                //結合は後段で行う
                                isDescriptiveJoined = true;
                            }
                            else if ("p2" == rect.ReadingType)
                            {
                                //直前の記述「p」と結合する
                                if (isDescriptiveJoined)
                                {

                                    //値の加工

                                    int recentNum = 0;
                                    //recentValue or ListJudge は、10の位の記述。
                                    if (string.IsNullOrWhiteSpace(recentVal.OriginalResult))
                                    {
                                        // The two values read for "p" and "p2" are joined as tens
                                        // and ones. A blank value counts as 0, and a non-number is
                                        // marked -1.
                                        recentNum = 0;
                                    }
                                    else if (!(int.TryParse(recentVal.OriginalResult, out recentNum)))
                                    {
                                        recentNum = -1;
                                    }

                                    int currentNum = 0;
                                    //ListJudge or recentValue は、1の位の記述
                                    if (string.IsNullOrWhiteSpace(item.ListJudge[dif].Result))
                                    {
                                        currentNum = 0;
                                    }
                                    else if (!(int.TryParse(item.ListJudge[dif].Result, out currentNum)))
                                    {
                                        currentNum = -1;
                                    }

                                    // If either value is not a number, the merged result is 0. If
                                    // only the tens value is set, it is moved to the ones place.
                                    // Examples: "3" and "5" give 35; "3" and "" give 3; "" and "7"
                                    // give 7; "a" and "5" give 0.
                                    if ((recentNum == -1) || (currentNum == -1))
                                    {
                                        recentNum = 0;
                                        currentNum = 0;
                                    }
                                    else if ((recentNum != 0) && (currentNum == 0))
                                    {
                                        currentNum = recentNum;
                                        recentNum = 0;
                                    }

                                    //@memo 10の位を１０倍して、それに1の位を足して完成系
                                    recentNum = (recentNum * 10) + currentNum;

                                    // 十の位の data に同期してみる
                                    recentVal.OriginalResult = recentNum.ToString();
                                    // Both the original and the editable result become the
                                    // combined number, so the merged row starts without an edit.
                                    recentVal.Result = recentNum.ToString();

                                    //@memo 結合前の記述「p」のWidth + 再読取した記述２のWidth + α
                                    recentVal.Width = recentVal.Width + rect.Width + 1;

                                    // Moves past the judge entry of the "p2" that was just merged.
                                    dif += 1;

                                    lstData.Add(recentVal);

                                    // Clearing the flag stops the merged row from being added a
                                    // second time by the next "p" or by the check after the loop.
                                    isDescriptiveJoined = false;
                                }
                                else
                                {
                                    // A "p2" with no "p" waiting becomes its own row and keeps its
                                    // own judge value.
                                    var current = new AutoReadingData()
                                    {
                                        ReadingType = rect.ReadingType,
                                        AttributeNumber = rect.AttributeNumber,
                                        Daimon = rect.LargeQuestion,
                                        Cyuumon = rect.MiddleQuestion,
                                        Syoumon = rect.Question,
                                        Kind = rect.Kind,
                                        PositionX = rect.PosX,
                                        PositionY = rect.PosY,
                                        Width = rect.Width,
                                        Height = rect.Height,
                                        Score = rect.Score,
                                        OriginalResult = item.ListJudge[dif].Result,
                                        Result = item.ListJudge[dif].Result,
                                        ClassName = item.ClassName,
                                        AttendenceNumber = item.AttendanceNumber,
                                        Gender = this._parent.ParameterAutoReading.TargetGender,
                                    };

                                    lstData.Add(current);

                                    dif += 1;
                                }
                            }
                            else
                            {
                                // Any other reading type becomes exactly one row, with its judge
                                // value copied unchanged.
                                var current = new AutoReadingData()
                                {
                                    ReadingType = rect.ReadingType,
                                    AttributeNumber = rect.AttributeNumber,
                                    Daimon = rect.LargeQuestion,
                                    Cyuumon = rect.MiddleQuestion,
                                    Syoumon = rect.Question,
                                    Kind = rect.Kind,
                                    PositionX = rect.PosX,
                                    PositionY = rect.PosY,
                                    Width = rect.Width,
                                    Height = rect.Height,
                                    Score = rect.Score,
                                    OriginalResult = item.ListJudge[dif].Result,
                                    Result = item.ListJudge[dif].Result,
                                    ClassName = item.ClassName,
                                    AttendenceNumber = item.AttendanceNumber,
                                    Gender = this._parent.ParameterAutoReading.TargetGender,
                                };

                                lstData.Add(current);

                                dif += 1;
                            }
                        }

                        //最後に結合した記述を追加
                        if (isDescriptiveJoined)
                        {
                            lstData.Add(recentVal);
                        }
                        //@comment ディクショナリのキー作成
                        var key = className + "_" + item.AttendanceNumber.ToString("0##");
                        // Format "0##" pads to three digits: class "1" with attendance number 5
                        // gives "1_005". For a duplicate, "_01", "_02" and so on are added. The
                        // base key and the suffixes "_01" to "_19" are tried, 20 keys in all; if
                        // all are taken, cnt becomes 21 and an exception is thrown.
                        var wkKey = key;
                        var cnt = 1;
                        do 
                        {
                           if ( this._dicAutoReadingData.ContainsKey(wkKey) == false)
                           {
                               break;
                           } 
                            wkKey = key + "_" + cnt.ToString("0#");
                            cnt++;

                        } while(cnt <= CST_MAX_KEY_MULTIPLE);

                        if (cnt > CST_MAX_KEY_MULTIPLE)
                        {
                            // Caught by this method's own catch, so the entries added so far stay
                            // in the dictionary.
                            throw new Exception("重複した出席番号が多数存在します。");
                        }
                            
                        //@comment ディクショナリに格納する。
                        this._dicAutoReadingData.Add(wkKey, lstData);

                    }
                }
            }
            catch (Exception ex)
            {
                //@comment メッセージの作成
                var dispError = "自動実行結果のグリッド用ディクショナリの作成に失敗しました。\r\n";

                //@comment エラーログの出力
                Log.Error(ex, dispError);

                //@comment エラーメッセージダイアログの表示
                dispError += ex.Message;
                // Errors are only logged and shown. The caller is not told that the dictionary may
                // be incomplete.
                Lorrelix.Dialog.Message.Show(dispError, Lorrelix.Dialog.MessageType.Information);
            }
        }
        #endregion ############################

        #region begin MakeAutoReadingData ##########################
        /// <summary>
        /// 読取データ用リスト作成②
        /// </summary>
        /// <param name="className">クラス名</param>
        /// <param name="attendanceNumber">出席番号</param>
        private bool MakeAutoReadingData(string className, int attendanceNumber)
        {
            // Builds one student's rows directly from the raw results and binds them to the grid.
            // Unlike the dictionary version, it merges no "p"/"p2" pair and sets no ReadingType.
            this._lstAutoReadingData = null;
            this.dgvAutoReading.ItemsSource = null;
            this._lstAutoReadingData = new List<AutoReadingData>();

            try
            {
                foreach (var item in this._lstResultReadingData)
                {
                    //@comment クラス名が一致し、出席番号が一致した場合
                    if (item.ClassName == className && item.AttendanceNumber == attendanceNumber)
                    {
                        int dif = 0;

                        foreach (var rect in item.ListRect)
                        {
                            var data = new  AutoReadingData()
                            {
                                AttributeNumber = rect.AttributeNumber,
                                Daimon = rect.LargeQuestion,
                                Cyuumon = rect.MiddleQuestion,
                                Syoumon = rect.Question,
                                Kind = rect.Kind,
                                PositionX = rect.PosX,
                                PositionY = rect.PosY,
                                Width = rect.Width,
                                Height = rect.Height,
                                Score = rect.Score,
                                OriginalResult = item.ListJudge[dif].Result,
                                Result = item.ListJudge[dif].Result,
                                ClassName = item.ClassName,
                                AttendenceNumber = item.AttendanceNumber,
                                Gender = this._parent.ParameterAutoReading.TargetGender,
                            };


                            this._lstAutoReadingData.Add(data);

                            dif += 1;
                        }
                        // Stops at the first result matching class and attendance number.
                        break;
                    }
                }

                this.dgvAutoReading.ItemsSource = this._lstAutoReadingData;

                return true;
            }
            catch (Exception ex)
            {
                // On failure the grid gets an empty list while the field keeps the partly built
                // rows, and false is returned.
                this.dgvAutoReading.ItemsSource = new List<AutoReadingData>();
                //@comment メッセージの作成
                var dispError = "自動実行結果のグリッド用データの作成に失敗しました。\r\n";
                
                //@comment エラーログの出力
                Log.Error(ex, dispError);

                //@comment エラーメッセージダイアログの表示
                dispError += ex.Message;
                Lorrelix.Dialog.Message.Show(dispError, Lorrelix.Dialog.MessageType.Information);

                return false;
            }
        }
        #endregion #####################

        #region begin SetAutoReadingData ##############################
        /// <summary>
        /// 人毎の自動読取データ設定
        /// </summary>
        /// <param name="className">クラス名</param>
        /// <param name="attendanceNumber">出席番号</param>
        private void SetAutoReadingData(string className, int attendanceNumber)
        {
            // The grid is cleared first, so a student with no dictionary entry shows no rows.
            this.dgvAutoReading.ItemsSource = null;
            // Builds the same key format as MakeDictionaryAutoReadingData but only the base key,
            // so entries stored under suffixed duplicate keys are not reached here.
            var key = className + "_" + attendanceNumber.ToString("0##");

            if (this._dicAutoReadingData.ContainsKey(key))
            {
               // The grid is bound to the dictionary's own list object, so menu edits change the
               // data that SaveAutoReadingData will save.
               this._lstAutoReadingData = this._dicAutoReadingData[key];
               this.dgvAutoReading.ItemsSource = this._lstAutoReadingData;
            }
           
        }
        #endregion #########################

        #region begin CheckGenderUnset ############################
        /// <summary>
        /// 性別データに未設定項目がない場合は true
        /// </summary>
        /// <param name="inRosterType"></param>
        /// <returns></returns>
        private bool CheckGenderUnset(int inRosterType)
        {
             //個人情報利用ではない場合
            if (inRosterType ==0)
            {
                // Roster type 0 skips the gender check completely.
                return true; //OK
            }

            string dspError = "保存対象データに性別が設定されていません。\r\n"; 
            string dispList = string.Empty;
            bool state = false;
            int loopLine = 0;

            //入力データ分ループ
            foreach (var wkValue in this._dicAutoReadingData)
            {
                foreach (var data in wkValue.Value)
                {
                    // Gender 0 counts as unset. The number is added once per row, so a student
                    // with several unset rows is listed several times.
                    if (data.Gender == 0)
                    {
                        state = true;

                        // Every line of the list starts with "出席番号=", because loopLine goes back
                        // to 0 after each line break.
                        if (loopLine == 0)
                        {
                            dispList += string.Format("出席番号={0}, ", data.AttendenceNumber);
                            loopLine++;
                        }
                        else
                        {
                            dispList += string.Format("{0}, ", data.AttendenceNumber);
                            loopLine++;
                        }

                        //１０個表示したら改行
                        if (loopLine >= 10)
                        { 
                            //最後の ", " を取り除く
                            dispList = dispList.Remove(dispList.Length - 2) + "\r\n";
                            // After 10 numbers, the trailing ", " is removed and a line break
                            // added. The last line keeps its trailing ", " when it has fewer than
                            // 10 numbers.
                            loopLine = 0;
                        }
                    }
                }
            }

            if (state)
            {
                dspError += dispList;
                Lorrelix.Dialog.Message.Show(dspError, MessageType.Information);
            }

            // Returns true only when no row has Gender 0.
            return !state;
        }
        #endregion ##############################

        #region begin SaveQuestionData ###############################
        /// <summary>
        /// 読取データ保存処理
        /// </summary>
        //@comment 2024対応版：保存処理本体は親表示部（SubquestionInputMain）に実装し、横再対応を行う。
        private bool SaveQuestionData(Dictionary<string, List<AutoReadingData>> dicAutoReadingData,
                                    string printCode, int grade, int classNo, List<StudentInfo> lstStudent, int rosterType)
        {
             // Passes all arguments on unchanged to the parent. The parent's return value decides
             // whether SaveAutoReadingData goes on to the view data.
             return this._parent.SaveQuestionData(dicAutoReadingData, printCode, grade, classNo, lstStudent, rosterType);
        }
        #endregion ########################################

        #region begin MakeViewDatasAndSaveThem #####################################
        /// <summary>
        /// 観点別データ作成、保存
        /// </summary>
        //@comment 2024対応版：保存処理本体は親表示部（SubquestionInputMain）に実装し、横再対応を行う。
        private bool MakeViewDatasAndSaveThem(Dictionary<string, List<AutoReadingData>> dicAutoReadingData, string basicCode,
                            string printCode, int grade, int classNo, List<StudentInfo> lstStudent, int rosterType)
        {
            // Passes all arguments on unchanged to the parent. A false return makes
            // SaveAutoReadingData roll back the transaction.
            return this._parent.MakeViewDatasAndSaveThem(dicAutoReadingData,basicCode, printCode, grade, classNo, 
                                                    lstStudent, rosterType);
        }
        #endregion ################################################

        #region begin GetBasicCode ##################################
        private string GetBasicCode(string printCode)
        {
            // Only the first character of the print code is used. An empty print code makes
            // Substring throw, which the outer catch of SaveAutoReadingData handles.
            var strTargetSubject = printCode.Substring(0, 1);
            int targetSubject = 0;
            if (int.TryParse(strTargetSubject, out targetSubject))
            {
                // Example: a print code starting with "3" converts to the BasicMaterial value 3. A
                // non-digit first character makes the method return an empty string.
                var basicMaterial = (DBOperation.BasicMaterial)targetSubject;
                var targetGrade = this._dspCntlInfo.SelectedGrade;
                var targetSubject2 = (int)this._dspCntlInfo.SelectedSubject;

                // Passes the material, the selected subject and grade, and a fixed last argument.
                return DBOperation.GetBasicCode(basicMaterial, targetSubject2, targetGrade, 2023);
            }
            return string.Empty;
        }
        #endregion ###############################

        #region begin LoadBitmapImage ########################
        /// <summary>
        /// Bitmap を読み込み、BitmapSource を提供
        /// </summary>
        /// <param name="idx">結果読取データのインデックス</param>
        /// <returns>BitmapSource</returns>
        private BitmapSource LoadBitmapImage(int idx)
        {
            //data index が不正な場合
            if (idx < 0)
            {
                // A negative index returns null, which leaves the Image control empty.
                return null;
            }


            // The Bitmap is disposed in the finally block, which releases the image file.
            var bmp = new Bitmap(_lstResultReadingData[idx].BitmapFileName);
            // GetHbitmap creates a GDI bitmap handle that only DeleteObject releases. An exception
            // from opening the file happens before the try and reaches the caller.
            IntPtr hBitmap = bmp.GetHbitmap();

            try
            {
                // Builds a WPF BitmapSource from the handle, with no palette, the whole image and
                // default size options.
                return Imaging.CreateBitmapSourceFromHBitmap(
                                    hBitmap,
                                    IntPtr.Zero,
                                    Int32Rect.Empty,
                                    BitmapSizeOptions.FromEmptyOptions());
            }
            catch
            {
                // A failed conversion returns null and the image stays empty. The finally block
                // still runs.
                return null;
            }
            finally
            {
                // The handle is deleted and the Bitmap disposed whether creation succeeded or
                // failed, which also releases the image file.
                DeleteObject(hBitmap);
                bmp.Dispose();
            }
        }
        #endregion ###################################
   }
}
