/*
 * Drives the auto-read screen for scanned print images. It checks that a folder holds .jpg or
 * .jpeg files, collects the class-fix, fixed-number, both-face and gender options, and hands them
 * to the parent AutoReadBase to start reading. Once prints exist, SetItems fills three
 * ListSelectors in order (class, student number, 1-based print number), and each stepping button
 * asks the parent to show a print through SetPrint, passing a zero-based index. A separate
 * failed-read mode walks the parent's failed prints through failSelector instead. The IsRead and
 * IsSaveRequire flags decide which grids SetView and SetFailReadView enable, and ClearData puts
 * everything back to the pre-read state.
 */
using Lorrelix.Model;
using Lorrelix.View.AutoRead;
using SQliteDatabase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Lorrelix.View
{
    /// <summary>
    /// OptAutoRead.xaml の相互作用ロジック
    /// </summary>
    public partial class OptAutoRead : UserControl
    {
        private const string CST_DEFAULT_IMAGE_FOLDER = @"C:\";
        private const string CST_MSG_001 = "採点対象プリントの画像格納フォルダーを選択してください。";
        private const string CST_MSG_002 = "指定されたフォルダ内には画像ファイルが存在しません。";
        private const string CST_MSG_003 = "クラスが選択されていません。";
        private const string CST_ALL_CLASSNAME = "全組";

        /// <summary>
        /// Owner that holds the read prints; every list shown here is queried from it, and every
        /// display and removal goes through it.
        /// </summary>
        private AutoReadBase _parent;
        private DisplayControlInfo _dspCntlInfo;
        /// <summary>
        /// True once read results are on screen; save, cancel and the post-read enable states
        /// depend on it.
        /// </summary>
        private bool IsRead = false;
        /// <summary>
        /// Set only by a SetItems call made right after reading, and cleared by ClearData;
        /// GetSaveRequire exposes it.
        /// </summary>
        private bool IsSaveRequire = false;
        /// <summary>
        /// Holds the class names read from the prints; the number list is always rebuilt from its
        /// current Value.
        /// </summary>
        private ListSelector<string> classSelector = new ListSelector<string>();
        private ListSelector<int> numberSelector = new ListSelector<int>();
        /// <summary>
        /// Holds 1-based print numbers for the current student; the parent receives Value - 1, so
        /// print 1 is index 0.
        /// </summary>
        private ListSelector<int> printSelector = new ListSelector<int>();
        /// <summary>
        /// Holds 1-based positions into the parent's failed-read list, used only while
        /// EnableFailRead is on.
        /// </summary>
        private ListSelector<int> failSelector = new ListSelector<int>();
        private bool EnableFailRead = false;
        private bool EnableDefClassName = false;
        private bool EnableNumberFixed = false;
        private bool EnableNumberFixedBothFace = false;
        /// <summary>
        /// Receives the resultID from every SetPrint and SetPrintFailRead call made by the stepping
        /// buttons; starts at -1.
        /// </summary>
        private int PrintId = -1;
        /// <summary>
        /// Maps class number to class name for the class-fix combo box; built on Loaded, sorted by
        /// class number.
        /// </summary>
        private Dictionary<int, string> DictClassName;

        public OptAutoRead(AutoReadBase parent)
        {
            InitializeComponent();
            // Assigned only after InitializeComponent, so anything that runs during XAML setup
            // sees _parent as null.
            _parent = parent;
            _dspCntlInfo = DisplayControlInfo.GetInstance();
        }

        public void Init()
        {
            var dspGrade = _dspCntlInfo.SelectedGrade;
            txtFolder.Text = AppConfig.GetInstance().AutoReadPath;

            // 「課題番号を読み取7番号に固定」の状態をiniから読み取って設定（ONならトグルボタン制御メソッドを呼び出す）
            if (AppConfig.GetInstance().AutoReadFixedNumber)
            {
                // Passing nulls reuses the toggle handler. It flips the flag, so from the initial
                // false this turns fixed numbering on, also forces class fixing on, and writes the
                // setting back to the ini.
                imgToggleNumberFixed_MouseLeftButtonDown(null, null);
            }
            // 「課題番号を両面読取に固定」の状態をiniから読み取って設定（ONならトグルボタン制御メソッドを呼び出す）
            if (EnableNumberFixed)
            {
                // The both-face option is restored only when fixed numbering came on, because its
                // grid is visible only in that state.
                if (AppConfig.GetInstance().AutoReadFixedNumberBothFace)
                {
                    imgToggleNumberFixedBothFace_MouseLeftButtonDown(null, null);
                }
            }

            //全組取得作業
            txtAttendanceNumber.Text = string.Empty;
            DBOperation.GetClassSettingInfo(dspGrade);
            // Starts in the pre-read layout: start reading and the option grids are enabled, and
            // all browsing, save and fail controls are disabled.
            this.SetView(false);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // 種別が0なら性別なし、それ以外なら性別ありを設定
            var lstClassSetting = AppMainManeger.GetInstance().GetList<ClassSetting>(new ClassSetting
            {
                Grade = CurrentTargetModel.Instance.Grade,
            });
            // With no class setting for the grade, the gender grid keeps whatever visibility the
            // XAML gives it.
            if (lstClassSetting.Count > 0)
            {
                if (lstClassSetting[0].Type == 0)
                {
                    this.grdGender.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.grdGender.Visibility = Visibility.Visible;
                    // Male is preselected so that radioGender_Checked always has a checked choice
                    // to report when gender is used.
                    this.rbMale.IsChecked = true;
                }
            }

            // クラス名取得（コンボボックス用）
            List<SQliteDatabase.ClassName> lstClassName = AppMainManeger.GetInstance().GetList<SQliteDatabase.ClassName>(new SQliteDatabase.ClassName
            {
                Grade = CurrentTargetModel.Instance.Grade,
            });
            DictClassName = new Dictionary<int, string>();
            // Dictionary.Add throws on a repeated key, so every ClassName row for the grade must
            // have a distinct Class value.
            lstClassName.OrderBy(s => s.Class).ToList().ForEach(s => DictClassName.Add(s.Class.Value, s.Name));
            // Binding a Dictionary makes each combo item a KeyValuePair<int,string>, which is the
            // type btnStartReading_Click casts SelectedItem to.
            this.comboDefClassName.ItemsSource = DictClassName;
            if (DictClassName.Count > 0)
            {
                // Only a non-empty list gets a default selection; with none, SelectedItem stays
                // null.
                this.comboDefClassName.SelectedIndex = 0;
            }
        }

        private void btnFolderSelection_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new System.Windows.Forms.FolderBrowserDialog();
            // The dialog opens at the folder currently shown, which Init loaded from the ini.
            dlg.SelectedPath = this.txtFolder.Text;
            dlg.Description = CST_MSG_001;

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {   // 選択したフォルダに画像ファイルが一つでも存在すれば取り込み可
                // A folder without images leaves the text and the ini unchanged and only shows the
                // information message.
                if (CheckImageFileExistence(dlg.SelectedPath))
                {
                    this.txtFolder.Text = dlg.SelectedPath;
                    // iniファイルに保存
                    AppConfig.GetInstance().AutoReadPath = dlg.SelectedPath;
                    AppConfig.GetInstance().Save();
                }
                else
                {
                    Dialog.Message.Show(CST_MSG_002, Dialog.MessageType.Information);
                }
            }
        }


        private void btnStartReading_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checked again here because the folder text may come straight from the ini
                // without ever passing the dialog check.
                if (!CheckImageFileExistence(this.txtFolder.Text))
                {
                    Dialog.Message.Show(CST_MSG_002, Dialog.MessageType.Information);
                    return;
                }
                // Pushes the gender radio state to the parent before reading. The handler ignores
                // its arguments and sends 1 if rbMale is checked, otherwise 2.
                radioGender_Checked(this.rbMale, new RoutedEventArgs());

                // ① クラス固定ON：　選択クラスを受け伝える。固定番号機能・固定番号両面機能も受け伝える
                if (EnableDefClassName)
                {
                    // Unboxing a null SelectedItem (empty class list) throws, and the catch below
                    // reports it as a failed read.
                    KeyValuePair<int, string> item = (KeyValuePair<int, string>)this.comboDefClassName.SelectedItem;
                    string classStr = item.Value;
                    // The class is passed by its display name, not its number, together with both
                    // fixed-number flags.
                    _parent.StartReading(this.txtFolder.Text, classStr, EnableNumberFixed, EnableNumberFixedBothFace);
                }
                // ② クラス固定OFF（通常読取）： 各クラスの識別名で読み取りを行う。固定番号両面読取 の機能を受け伝える
                else
                {
                    // A null class name is what the parent receives whenever class fixing is off.
                    _parent.StartReading(this.txtFolder.Text, null, EnableNumberFixed, EnableNumberFixedBothFace);

                }

            }
            catch (Exception ex)
            {
                string message = "自動読取処理に失敗しました。\r\n";
                // The log gets only the fixed message; the exception text is added afterwards, for
                // the dialog alone.
                Log.Error(ex, message);
                message += ex.Message;
                Dialog.Message.Show(message, Dialog.MessageType.Information);
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing until read results exist.
            if (IsRead)
            {
                // The result check runs first so that the error dialog reflects the current
                // prints.
                _parent.CheckReadResult();
                if (_parent.ShowReadErrorDialog() == false)
                {
                    // If the user declines at the error dialog, the browse view is rebuilt and
                    // IsSaveRequire is set again, and nothing is saved.
                    this.SetItems(true);
                    return;
                }

                var result = Dialog.Message.Show("自動読取データを保存しますか？", Dialog.MessageType.JudgmentYesNo);
                if (result == Dialog.MessageResult.Yes)
                {
                    var (successSave, successClosePrint) = _parent.SaveData();
                    // A failed save keeps all read data and flags, so the user can retry or
                    // cancel.
                    if (!successSave)
                    {
                        Dialog.Message.Show("自動読取データの保存に失敗しました。", Dialog.MessageType.Information);
                        Log.Info("", "failed to save AutoRead result.");
                        return;
                    }
                    // If the save succeeded but successClosePrint is false, the data stays on
                    // screen and IsSaveRequire stays true.
                    if (successClosePrint)
                    {
                        IsSaveRequire = false;    // 読み込み結果を反映したら保存フラグを戻す
                        ClearData();
                    }
                }
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (IsRead)
            {
                // Asks only when read data exists; answering No keeps everything.
                var result = Dialog.Message.Show("自動読取データが存在します。保存せずに破棄しますか？", Dialog.MessageType.JudgmentYesNo);
                if (result == Dialog.MessageResult.Yes)
                {
                    ClearData();
                }
            }
        }

        /// <summary>
        /// 自動読み取りしたデータをクリアする
        /// </summary>
        private void ClearData()
        {
            // The parent's prints are removed first, so nothing stays displayed for the cleared
            // selectors.
            _parent.RemovePrintAll();

            this.txtClassNumber.Text = "";
            this.txtAttendanceNumber.Text = "";
            this.txtPrintNumber.Text = "";
            this.txtFailNumber.Text = "";

            IsRead = false;
            IsSaveRequire = false;
            // SetFailReadView(false) runs with IsRead already false, so it takes its pre-read
            // branch. SetView(false) then also disables the fail-read toggle and re-enables the
            // option grids.
            SetFailReadView(false);
            SetView(false);
        }

        private void btnDiscardScan_Click(object sender, RoutedEventArgs e)
        {
            // Removes the print the three selectors point to, using the zero-based print index,
            // and gets back a count.
            int countPrint = _parent.RemovePrint(classSelector.Value, numberSelector.Value, printSelector.Value - 1);
            // Only a zero count disables the discard grid; the selectors themselves are not
            // rebuilt here.
            if (countPrint == 0)
            {
                this.grdDiscard.IsEnabled = false;
            }
        }

        private void stpFailPrint_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Leaving fail mode calls SetItems() without isAfterReading, so IsSaveRequire keeps
            // its value.
            if (EnableFailRead)
            {
                this.imageToggle.Icon = FontAwesome.WPF.FontAwesomeIcon.ToggleOff;
                this.lblFailPrintState.Content = "OFF";
                SetFailReadView(false);
                SetItems();
            }
            else
            {
                int numFailPrint = _parent.GetFailPrint();
                // Fail mode is entered only when the parent reports at least one failed print;
                // otherwise the flag stays off.
                if (numFailPrint < 1)
                {
                    Dialog.Message.Show("読み取りに失敗したプリントはありません。", Dialog.MessageType.Information);
                    return;
                }
                this.imageToggle.Icon = FontAwesome.WPF.FontAwesomeIcon.ToggleOn;
                this.lblFailPrintState.Content = "ON";
                SetFailReadView(true);
                SetItemsFailRead();
            }
            // Flipped after either branch has run; the early return above leaves it unchanged.
            EnableFailRead = !EnableFailRead;
        }

        /// <summary>
        /// Also called with null arguments from imgToggleNumberFixed_MouseLeftButtonDown. Unlike
        /// the number toggles, this state is not written to the ini.
        /// </summary>
        private void cbDefClassName_Click(object sender, MouseButtonEventArgs e)
        {
            // 番号固定ONの時はクラス固定をOFFにできない
            if (EnableDefClassName)
            {
                // Rule: class fixing cannot be turned off while fixed numbering is on, so the two
                // flags never end up as number ON and class OFF.
                if (EnableNumberFixed)
                {
                    Dialog.Message.Show("固定番号割り当てONの場合は\n対象クラスを選択して下さい。", Dialog.MessageType.Information);
                    return;
                }
                //選択クラス固定読取状態　→　OFF
                EnableDefClassName = false;
                this.imgToggleDefClassName.Icon = FontAwesome.WPF.FontAwesomeIcon.ToggleOff;
                this.lblDefClassName.Content = "OFF";
                // The combo is locked while class fixing is off, so its selection is read only
                // when EnableDefClassName is true.
                this.comboDefClassName.IsEnabled = false;
            }
            else
            {
                //選択クラス固定読取状態　→　ON
                EnableDefClassName = true;
                this.imgToggleDefClassName.Icon = FontAwesome.WPF.FontAwesomeIcon.ToggleOn;
                this.lblDefClassName.Content = "ON";
                this.comboDefClassName.IsEnabled = true;
            }
        }

        private void imgToggleNumberFixed_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (EnableNumberFixed)
            {
                // 切替 Fixed OFF
                EnableNumberFixed = false;
                this.imgToggleNumberFixed.Icon = FontAwesome.WPF.FontAwesomeIcon.ToggleOff;
                this.lblNumberFixed.Content = "OFF";
                // Turning fixed numbering off hides the both-face grid but leaves
                // EnableNumberFixedBothFace and its ini value as they are.
                this.grdNumberFixedBothFace.Visibility = Visibility.Hidden;
            }
            else
            {
                // 切替 Fixed ON
                EnableNumberFixed = true;
                this.imgToggleNumberFixed.Icon = FontAwesome.WPF.FontAwesomeIcon.ToggleOn;
                this.lblNumberFixed.Content = "ON";
                this.grdNumberFixedBothFace.Visibility = Visibility.Visible;
                // 番号固定読取がONの時は選択クラス固定もONにする
                if (!EnableDefClassName)
                {
                    // Turning fixed numbering on forces class fixing on through the same handler.
                    // It takes the ON branch because EnableDefClassName is false here.
                    cbDefClassName_Click(this.imgToggleDefClassName, null);
                }
            }

            // iniファイルに状態を保存
            AppConfig.GetInstance().AutoReadFixedNumber = EnableNumberFixed;
            // Every change is saved immediately, including the ones Init triggers while restoring
            // state.
            AppConfig.GetInstance().Save();
        }

        private void imgToggleNumberFixedBothFace_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (EnableNumberFixedBothFace)
            {
                // 切替 Fixed BothFace OFF
                EnableNumberFixedBothFace = false;
                this.imgToggleNumberFixedBothFace.Icon = FontAwesome.WPF.FontAwesomeIcon.ToggleOff;
                this.lblNumberFixedBothFace.Content = "OFF";
            }
            else
            {
                // 切替 Fixed BothFace ON
                EnableNumberFixedBothFace = true;
                this.imgToggleNumberFixedBothFace.Icon = FontAwesome.WPF.FontAwesomeIcon.ToggleOn;
                this.lblNumberFixedBothFace.Content = "ON";
            }

            // iniファイルに状態を保存
            AppConfig.GetInstance().AutoReadFixedNumberBothFace = EnableNumberFixedBothFace;
            // Saved right away, so Init can restore it on the next start, but only when fixed
            // numbering is also on.
            AppConfig.GetInstance().Save();
        }

        private void btnClassDown_Click(object sender, RoutedEventArgs e)
        {
            string nowClass = classSelector.Value;
            string prevClass = classSelector.Prev;
            // Both values are null when no class list has been loaded yet, and then the button
            // does nothing.
            if (nowClass == null || prevClass == null)
            {
                return;
            }

            // When Prev equals the current value, nothing is refreshed or displayed.
            if (!prevClass.Equals(nowClass))
            {
                this.txtClassNumber.Text = prevClass;
                // The lists depend on each other, so they are rebuilt in order: the number list
                // for the class, then the print list for the selected number. Example: 4 prints
                // gives items 1 to 4.
                this.numberSelector.Items = _parent.GetStudentNumbers(classSelector.Value);
                this.printSelector.Items = Enumerable.Range(1, _parent.GetNumPrint(classSelector.Value, numberSelector.Value)).ToList();
                this.txtAttendanceNumber.Text = numberSelector.Value.ToString();
                this.txtPrintNumber.Text = printSelector.Value.ToString();
                // Shows the selected print. The parent returns its id and a gender code, where -1
                // means no gender, so the radios are left alone.
                var result = _parent.SetPrint(classSelector.Value, numberSelector.Value, printSelector.Value - 1);
                var printId = result.resultID;
                var gender = result.gender;

                PrintId = printId;
                if (gender > -1)
                {
                    // SetGenderDisp changes the radios only for codes 1 and 2.
                    SetGenderDisp(gender);
                }
            }
        }

        private void btnClassUp_Click(object sender, RoutedEventArgs e)
        {
            string nowClass = classSelector.Value;
            string nextClass = classSelector.Next;
            if (nowClass == null || nextClass == null)
            {
                return;
            }

            if (!nextClass.Equals(nowClass))
            {
                this.txtClassNumber.Text = nextClass;
                // Same order as btnClassDown_Click: the number list follows the class, then the
                // print list follows the number.
                this.numberSelector.Items = _parent.GetStudentNumbers(classSelector.Value);
                this.printSelector.Items = Enumerable.Range(1, _parent.GetNumPrint(classSelector.Value, numberSelector.Value)).ToList();
                this.txtAttendanceNumber.Text = numberSelector.Value.ToString();
                this.txtPrintNumber.Text = printSelector.Value.ToString();
                var result = _parent.SetPrint(classSelector.Value, numberSelector.Value, printSelector.Value - 1);
                var printId = result.resultID;
                var gender = result.gender;

                PrintId = printId;
                if (gender > -1)
                {
                    SetGenderDisp(gender);
                }
            }
        }

        private void btnNumberDown_Click(object sender, RoutedEventArgs e)
        {
            int nowNumber = numberSelector.Value;
            int prevNumber = numberSelector.Prev;
            // The int selector needs no null guard; when Prev equals Value nothing changes.
            if (!prevNumber.Equals(nowNumber))
            {
                this.txtAttendanceNumber.Text = prevNumber.ToString();
                // Each student can have a different number of prints, so the print list is rebuilt
                // before one is shown.
                this.printSelector.Items = Enumerable.Range(1, _parent.GetNumPrint(classSelector.Value, numberSelector.Value)).ToList();
                this.txtPrintNumber.Text = printSelector.Value.ToString();
                var result = _parent.SetPrint(classSelector.Value, numberSelector.Value, printSelector.Value - 1);
                var printId = result.resultID;
                var gender = result.gender;

                PrintId = printId;
                if (gender > -1)
                {
                    SetGenderDisp(gender);
                }
            }
        }

        private void btnNumberUp_Click(object sender, RoutedEventArgs e)
        {
            int nowNumber = numberSelector.Value;
            int nextNumber = numberSelector.Next;
            if (!nextNumber.Equals(nowNumber))
            {
                this.txtAttendanceNumber.Text = nextNumber.ToString();
                // As in btnNumberDown_Click, the print list is rebuilt for the new number before
                // print Value - 1 is shown.
                this.printSelector.Items = Enumerable.Range(1, _parent.GetNumPrint(classSelector.Value, numberSelector.Value)).ToList();
                this.txtPrintNumber.Text = printSelector.Value.ToString();
                var result = _parent.SetPrint(classSelector.Value, numberSelector.Value, printSelector.Value - 1);
                var printId = result.resultID;
                var gender = result.gender;

                PrintId = printId;
                if (gender > -1)
                {
                    SetGenderDisp(gender);
                }
            }
        }

        private void btnPrintDown_Click(object sender, RoutedEventArgs e)
        {
            int nowPrint = printSelector.Value;
            int prevPrint = printSelector.Prev;
            // Only the print changes here, so the class and number lists are left as they are.
            if (!prevPrint.Equals(nowPrint))
            {
                this.txtPrintNumber.Text = prevPrint.ToString();
                var result = _parent.SetPrint(classSelector.Value, numberSelector.Value, printSelector.Value - 1);
                var printId = result.resultID;
                var gender = result.gender;

                PrintId = printId;
                if (gender > -1)
                {
                    SetGenderDisp(gender);
                }
            }
        }

        private void btnPrintUp_Click(object sender, RoutedEventArgs e)
        {
            int nowPrint = printSelector.Value;
            int nextPrint = printSelector.Next;
            if (!nextPrint.Equals(nowPrint))
            {
                this.txtPrintNumber.Text = nextPrint.ToString();
                // Example: moving from print 2 to print 3 asks the parent for index 2.
                var result = _parent.SetPrint(classSelector.Value, numberSelector.Value, printSelector.Value - 1);
                var printId = result.resultID;
                var gender = result.gender;

                PrintId = printId;
                if (gender > -1)
                {
                    SetGenderDisp(gender);
                }
            }
        }

        private void btnFailDown_Click(object sender, RoutedEventArgs e)
        {
            // サムネイル表示するPrintオブジェクトを読み取り失敗リストから選択
            int nowFail = failSelector.Value;
            int prevFail = failSelector.Prev;
            if (!prevFail.Equals(nowFail))
            {
                this.txtFailNumber.Text = prevFail.ToString();
                // The index is zero-based within the parent's failed list, so failed print 1 is
                // index 0.
                var result = _parent.SetPrintFailRead(failSelector.Value - 1);  // 文字置換結果と性別取得
                var printId = result.resultID;
                var gender = result.gender;

                PrintId = printId;
                if (gender > -1)
                {
                    SetGenderDisp(gender);
                }
            }
        }

        private void btnFailUp_Click(object sender, RoutedEventArgs e)
        {
            // サムネイル表示するPrintオブジェクトを読み取り失敗リストから選択
            int nowFail = failSelector.Value;
            int nextFail = failSelector.Next;
            if (!nextFail.Equals(nowFail))
            {
                this.txtFailNumber.Text = nextFail.ToString();
                var result = _parent.SetPrintFailRead(failSelector.Value - 1);  // 文字置換結果と性別取得
                var printId = result.resultID;
                var gender = result.gender;

                PrintId = printId;
                if (gender > -1)
                {
                    SetGenderDisp(gender);
                }
            }
        }

        /// <summary>
        /// クラスや出席番号を画面に設定する
        /// </summary>
        /// <param name="isAfterReading">読み取り後の呼出か</param>
        internal void SetItems(bool isAfterReading = false)
        {
            // Any call marks results as present, including the return from fail mode and the
            // rebuild after a declined save.
            IsRead = true;
            if (isAfterReading)
            {
                IsSaveRequire = true;
            }
            SetView(true);

            // Class goes first because the number lookup reads classSelector.Value and the print
            // lookup reads both values.
            classSelector.Items = _parent.GetClasses();
            numberSelector.Items = _parent.GetStudentNumbers(classSelector.Value);
            printSelector.Items = Enumerable.Range(1, _parent.GetNumPrint(classSelector.Value, numberSelector.Value)).ToList();
            this.txtClassNumber.Text = classSelector.Value;
            this.txtAttendanceNumber.Text = numberSelector.Value.ToString();
            this.txtPrintNumber.Text = printSelector.Value.ToString();
            this.txtFailNumber.Text = "";
            // Unlike the stepping buttons, the returned id and gender are not applied here.
            _parent.SetPrint(classSelector.Value, numberSelector.Value, printSelector.Value - 1);
        }

        /// <summary>
        /// 読み取り失敗プリントを画面に設定する
        /// </summary>
        internal void SetItemsFailRead()
        {
            // Rebuilt from the parent's current count on every call, so positions stay within
            // range after a failed print is marked as read. Example: 3 failures becomes items 1 to
            // 3.
            failSelector.Items = Enumerable.Range(1, _parent.GetFailPrint()).ToList();
            // Failed prints have no class, number or print position to show, so those fields are
            // blanked.
            this.txtClassNumber.Text = "";
            this.txtAttendanceNumber.Text = "";
            this.txtPrintNumber.Text = "";
            this.txtFailNumber.Text = failSelector.Value.ToString();
            _parent.SetPrintFailRead(failSelector.Value - 1);
        }

        internal bool GetSaveRequire()
        {
            // Lets the owner find out whether read results are still unsaved.
            return IsSaveRequire;
        }

        /// <summary>
        /// 指定したフォルダに画像ファイルが存在するかを判定する
        /// </summary>
        /// <param name="folder">判定するフォルダ</param>
        /// <returns>画像ファイルが存在すればtrue</returns>
        private bool CheckImageFileExistence(string folder)
        {
            try
            {
                // Only .jpg and .jpeg patterns are checked; other image types do not count.
                var jpg = System.IO.Directory.GetFiles(folder, "*.jpg");
                var jpeg = System.IO.Directory.GetFiles(folder, "*.jpeg");
                if (jpg.Length + jpeg.Length > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                // Any error from GetFiles, such as an empty or missing path, is treated as "no
                // images".
                return false;
            }
        }

        private void SetView(bool isRead)
        {
            if (!isRead)
            {
                this.grdClassSelect.IsEnabled = false;
                this.grdNumberSelect.IsEnabled = false;
                this.grdPrintSelect.IsEnabled = false;
                this.grdStartRead.IsEnabled = true;
                this.grdSaveCancel.IsEnabled = false;
                this.grdDiscard.IsEnabled = false;
                this.grdFailSelect.IsEnabled = false;
                this.grdChangeSuccess.IsEnabled = false;
                this.txtCorrectionGuide.IsEnabled = false;
                this.grdFailRead.IsEnabled = false;
                this.grdDefClassName.IsEnabled = true;
                this.grdGender.IsEnabled = true;
                this.grdNumberFixed.IsEnabled = true;
            }
            else
            {
                // With class fixing on, the class grid keeps its previous state, which the
                // pre-read layout left disabled.
                if (!EnableDefClassName)
                {
                    this.grdClassSelect.IsEnabled = true;
                }
                this.grdNumberSelect.IsEnabled = true;
                this.grdPrintSelect.IsEnabled = true;
                this.grdStartRead.IsEnabled = false;
                this.grdSaveCancel.IsEnabled = true;
                this.grdDiscard.IsEnabled = true;
                this.grdFailSelect.IsEnabled = false;
                this.grdChangeSuccess.IsEnabled = false;
                this.txtCorrectionGuide.IsEnabled = false;
                this.grdFailRead.IsEnabled = true;
                // The option grids are locked after reading, so the options cannot change while
                // results are shown.
                this.grdDefClassName.IsEnabled = false;
                this.grdGender.IsEnabled = false;
                this.grdNumberFixed.IsEnabled = false;
            }
        }

        /// <summary>
        /// Unlike SetView, this leaves the class-fix, fixed-number and fail-read toggle grids
        /// untouched.
        /// </summary>
        private void SetFailReadView(bool enable)
        {
            if (enable)
            {   // 読み取り失敗確認への切替
                this.grdClassSelect.IsEnabled = false;
                this.grdNumberSelect.IsEnabled = false;
                this.grdPrintSelect.IsEnabled = false;
                this.grdStartRead.IsEnabled = false;
                this.grdSaveCancel.IsEnabled = false;
                this.grdDiscard.IsEnabled = false;
                this.grdFailSelect.IsEnabled = true;
                this.grdChangeSuccess.IsEnabled = true;
                this.txtCorrectionGuide.IsEnabled = true;
            }
            else
            {   // 読み取り失敗確認への切替解除
                // The pre-read branch re-enables gender as well, matching the options a new read
                // may still change.
                if (!IsRead)
                {   // 自動読取開始前
                    this.grdClassSelect.IsEnabled = false;
                    this.grdNumberSelect.IsEnabled = false;
                    this.grdPrintSelect.IsEnabled = false;
                    this.grdStartRead.IsEnabled = true;
                    this.grdSaveCancel.IsEnabled = false;
                    this.grdDiscard.IsEnabled = false;
                    this.grdFailSelect.IsEnabled = false;
                    this.grdChangeSuccess.IsEnabled = false;
                    this.txtCorrectionGuide.IsEnabled = false;
                    this.grdGender.IsEnabled = true;
                }
                else
                {   // 自動読取開始後
                    if (!EnableDefClassName)
                    {
                        this.grdClassSelect.IsEnabled = true;
                    }
                    this.grdNumberSelect.IsEnabled = true;
                    this.grdPrintSelect.IsEnabled = true;
                    this.grdStartRead.IsEnabled = false;
                    this.grdSaveCancel.IsEnabled = true;
                    this.grdDiscard.IsEnabled = true;
                    this.grdFailSelect.IsEnabled = false;
                    this.grdChangeSuccess.IsEnabled = false;
                    this.txtCorrectionGuide.IsEnabled = false;
                }
            }
        }

        private void btnChangeSuccess_Click(object sender, RoutedEventArgs e)
        {
            // Moves the displayed failed print (zero-based) out of the failed list in the parent.
            _parent.ChangeFailToSuccess(failSelector.Value - 1);
            // Example: with 3 failures, marking #2 leaves 2, so the list is rebuilt as items 1 to
            // 2 and entry 1 is shown.
            if (_parent.GetFailPrint() > 0)
            {
                SetItemsFailRead();
            }
            else
            {
                // With no failures left, the toggle handler is called while EnableFailRead is
                // still true, so it switches fail mode off and goes back to normal browsing.
                stpFailPrint_MouseLeftButtonDown(this.stpFailPrint, null);
            }
        }

        // 性別　0:　なし　　1:　男　　2：　女　（int）
        private void SetGenderDisp(int gender)
        {
            // 男
            if (gender == 1 && this.rbMale.IsChecked == false)
            {
                this.rbMale.IsChecked = true;
            }
            // 女
            else if (gender == 2 && this.rbFemale.IsChecked == false)
            {
                this.rbFemale.IsChecked = true;
            }
        }

        // 性別　0:　なし　　1:　男　　2：　女　（int）
        private void radioGender_Checked(object sender, RoutedEventArgs e)
        {
            // 男
            if (this.rbMale.IsChecked == true)
            {
                // The null-conditional skips the call when this runs before the constructor has
                // assigned _parent.
                _parent?.SetGender(1);
            }
            // 女
            else
            {
                _parent?.SetGender(2);
            }
        }
    }
}
