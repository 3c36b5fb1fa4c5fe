/*
 * Class-picker window and its static launcher. ClassDlg.Show fetches the class names for a grade,
 * falling back to numbering 1 to Max from the class settings when the database returns none. It
 * parses the comma-separated initial selection and shows ClassDialog modally. The dialog hides
 * unused rows, labels each checkbox with the class name plus 組, pre-checks the initial classes
 * and, in single mode, unchecks the previous box when another is checked. Confirming returns the
 * checked names with 組 removed and cancelling returns an empty list; ClassResult wraps that list,
 * flags a full selection and joins names as CSV.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lorrelix.Dialog {
    //*********************
    //
    //   ClassDialog
    //
    //*********************
    /// <summary>
    /// ClassDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class ClassDialog : Window {

        /// <summary>
        /// Highest control index looked up by name; loading collapses the rows from the class count
        /// up to this number.
        /// </summary>
        private const int CST_MAX_CLASS_NO       = 12;
        /// <summary>
        /// Height removed from the window for each collapsed row, e.g. 8 classes collapse rows 09
        /// to 12 and shrink the window by 4 × 30 = 120.
        /// </summary>
        private const double CST_ROW_HEIGHT      = 30;

        /// <summary>
        /// Marker for all classes in the initial selection; only the first parsed entry is compared
        /// with it.
        /// </summary>
        private const string CST_ALL_CLASS = "全";

        /// <summary>
        /// In Single mode at most one box may be checked, enforced both when a box is checked and
        /// again on confirmation.
        /// </summary>
        private ClassSelectType _classSelectType;

        /// <summary>
        /// Class names in display order; entry i is shown by the controls whose two-digit suffix is
        /// i+1, e.g. chkClass01 and txtClass01 for index 0.
        /// </summary>
        private List<string> _lstClassName;
        /// <summary>
        /// Initial selection with 組 already removed by GetListFirstClassName.
        /// </summary>
        private List<string> _lstFirstClassName;

        // Result
        public List<string> Result { get; private set; }

        /// <summary>
        /// Name of the box checked most recently in single mode, so the next check can uncheck it;
        /// cleared on each load.
        /// </summary>
        private string _singleSelectedChkboxName = string.Empty;

        public ClassDialog(ClassSelectType classSelectType, List<string> lstClassName, List<string> lstFirstClassName) {
            InitializeComponent();

            _classSelectType = classSelectType;
            _lstClassName = lstClassName;
            _lstFirstClassName = lstFirstClassName;
            // Starts empty so a window closed without a successful confirmation reports no
            // selection.
            Result = new List<string>();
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

            _singleSelectedChkboxName = string.Empty;

            // クラスを設定
            // ロードするとき全クラスが不要のためNON Visibleにする
            double reduceHeight = 0;
            // Runs from the class count up to 12, so with 5 classes i goes 5 to 11 and rows row06H
            // to row12H are collapsed to zero height.
            for (int i = _lstClassName.Count; i < CST_MAX_CLASS_NO; i++) {
                // The "0#" format pads to two digits, so i = 5 looks up "row06H".
                var row = this.FindName("row" + (i + 1).ToString("0#") + "H") as System.Windows.Controls.RowDefinition;
                if (row != null) {
                    reduceHeight = reduceHeight + CST_ROW_HEIGHT;
                    row.Height = new GridLength(0);
                }
            }
            // The window is shrunk once by the total so collapsed rows leave no empty space at the
            // bottom.
            if (reduceHeight != 0) {
                this.Height = this.Height - reduceHeight;
            }

            // チェックボックスとクラス名を設定
            for (int i = 0; i < _lstClassName.Count; i++) {
                // チェックボックス
                var chkbox = this.FindName("chkClass" + (i + 1).ToString("0#")) as System.Windows.Controls.CheckBox;
                if (chkbox != null) {
                    chkbox.IsChecked = false;
                }

                // タイトル
                var txt = this.FindName("txtClass" + (i + 1).ToString("0#")) as System.Windows.Controls.TextBlock;
                if (txt != null) {
                    // The 組 suffix added here is stripped again by GetCheckedClassName, which
                    // removes every 組 in the label.
                    txt.Text = _lstClassName[i] + "組";
                }

            }

            // 初期表示用クラスが設定されていない
            if (_lstFirstClassName.Count <= 0) {
                // With no initial selection every box stays unchecked.
                return;
            }

            // 初期表示用クラスに全が指定された
            if (_lstFirstClassName[0] == CST_ALL_CLASS) {
                // 全クラスをチェック状態
                for (int i = 0; i < _lstClassName.Count; i++) {
                    // チェックボックス
                    var chkbox = this.FindName("chkClass" + (i + 1).ToString("0#")) as System.Windows.Controls.CheckBox;
                    if (chkbox != null) {
                        chkbox.IsChecked = true;
                    }
                }
            }

            // 指定されたクラスをチェックする
            foreach (var firstClassName in _lstFirstClassName) {
                // Each initial entry checks at most one box: the first label, in display order,
                // that starts with the entry.
                for (int i = 0; i < _lstClassName.Count; i++) {
                    // タイトル
                    var txt = this.FindName("txtClass" + (i + 1).ToString("0#")) as System.Windows.Controls.TextBlock;
                    if (txt != null) {
                        // Prefix match: entry "1" matches label "1組" but would also match "10組";
                        // because the loop breaks on the first hit, class 1 is chosen when it
                        // comes first.
                        if (txt.Text.StartsWith(firstClassName)) {
                            // チェックボックス
                            var chkbox = this.FindName("chkClass" + (i + 1).ToString("0#")) as System.Windows.Controls.CheckBox;
                            if (chkbox != null) {
                                chkbox.IsChecked = true;
                                break;
                            }
                        }
                    }
                }
            }
                
        }
            
        //=========================================
        // 設定クリック
        //=========================================
        private void btnSetting_Click(object sender, RoutedEventArgs e) {

            // クラス選択チェック
            var checkedClassCount = CountCheckedClass();
            // Rechecks single mode at confirmation; if more than one box is checked the dialog
            // stays open after the message.
            if (_classSelectType == ClassSelectType.Single && 1 < checkedClassCount) {
                Message.Show("1つのクラスだけ選択してください。", MessageType.Information);
                return;
            }

            var listClass = GetCheckedClassName();

            // An empty selection shows a message and leaves the dialog open with Result unchanged.
            if (listClass.Count <= 0) {
                Message.Show("クラスが選択されていません。", MessageType.Information);
                return;
            }

            // The only place Result receives a non-empty list.
            Result = listClass;
            this.Close();
        }

        //=========================================
        // キャンセル クリック
        //=========================================
        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            // Cancel always reports an empty selection, even if boxes were checked.
            Result = new List<string>();
            this.Close();
        }

        // クラスのチェックボックス チェック
        private void chkClassXX_Checked(object sender, RoutedEventArgs e) {

            // Multiple mode allows any number of checked boxes, so no tracking is needed.
            if (this._classSelectType == ClassSelectType.Multiple) {
                return;
            }

            var chkCurrent = sender as System.Windows.Controls.CheckBox;

            // The first box checked since load is only remembered; there is nothing to uncheck
            // yet.
            if (this._singleSelectedChkboxName == string.Empty) {
                this._singleSelectedChkboxName = chkCurrent.Name;
                return;
            }
            var chkLast = this.FindName(this._singleSelectedChkboxName) as System.Windows.Controls.CheckBox;
            // Checking the box that is already remembered leaves it checked instead of unchecking
            // itself.
            if (chkLast != chkCurrent) {
                chkLast.IsChecked = false;
            }
            this._singleSelectedChkboxName = chkCurrent.Name;
        }

        /// <summary>
        /// Counts checked boxes among the first Count indices; a missing control or an IsChecked of
        /// null counts as unchecked.
        /// </summary>
        private int CountCheckedClass() {
            var count = 0;
            for (int i = 0; i < _lstClassName.Count; i++) {

                var chk = this.FindName("chkClass" + (i + 1).ToString("0#")) as System.Windows.Controls.CheckBox;
                if (chk == null) {
                    continue;
                }

                if (chk.IsChecked == true) {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Returns checked class names in display order, rebuilt from the labels with 組 removed,
        /// e.g. "3組" gives "3".
        /// </summary>
        private List<string> GetCheckedClassName() {
            var listClass = new List<string>();
            for (int i = 0; i < _lstClassName.Count; i++) {

                var chk = this.FindName("chkClass" + (i + 1).ToString("0#")) as System.Windows.Controls.CheckBox;
                if (chk == null) {
                    continue;
                }

                if (chk.IsChecked == true) {
                    var txt = this.FindName("txtClass" + (i + 1).ToString("0#")) as System.Windows.Controls.TextBlock;
                    if (txt != null) {
                        string className = txt.Text.Replace("組", string.Empty);
                        listClass.Add(className);
                    }
                }
            }
            return listClass;
        }
    }

    //*********************
    //
    //   クラスダイアログ
    //
    //*********************
    public class ClassDlg {
        /// <summary>
        /// Label form of the all-classes marker; passed as firstClassNames it becomes "全" after
        /// GetListFirstClassName strips 組, which matches CST_ALL_CLASS.
        /// </summary>
        public static readonly string CST_ALL_CLASS_STR = "全組";

        //=========================================
        //   クラスダイアログ表示
        //=========================================
        // 
        //  <param>
        //   int grade             　：学年
        //   ClassSelectType       ：クラスの選択方法(単一か複数か)
        //   string firstClassNames：初期表示用選択クラス名
        //  <return>
        //   クラスの選択結果
        //--------------------------
        public static ClassResult Show(int grade, ClassSelectType classSelectType, string firstClassNames = null) {

            // 表示用のクラス一覧を作成
            var lstFirstClassName = GetListFirstClassName(firstClassNames);

            // クラス一覧を取得
            var lstClassName = GetCLassName(grade);

            // クラスダイアログを表示
            ClassDialog dlg =
            new ClassDialog(
                classSelectType,
                lstClassName,
                lstFirstClassName
               );
            // Blocks until the dialog closes; the selection is then read from dlg.Result.
            dlg.ShowDialog();

            var result = new ClassResult();

            // AllClass is true only when there are at least two classes and every one was
            // returned; choosing the single class of a one-class grade gives false.
            if (lstClassName.Count > 1 && dlg.Result.Count == lstClassName.Count) {
                result.AllClass = true;
            }
            else {
                result.AllClass = false;
            }
            // Holds the dialog's list as is, which is empty after cancel.
            result.ListClassName = dlg.Result;

            return result;
        }

        //=========================================
        //   クラス一覧を取得
        //=========================================
        // 
        //  <param>
        //   int grade   ：学年
        //  <return>
        //   List<string>：クラス一覧
        //--------------------------
        private static List<string> GetCLassName(int grade) {

            // A null return is treated as a read failure: the user is told and an empty list is
            // returned.
            var lstClass = DBOperation.GetAllClassName(grade);
            if (lstClass == null) {
                Message.Show("クラスダイアログ出力処理" + Environment.NewLine + "全クラス名の取得に失敗しました。", MessageType.Information);
                return new List<string>();
            }

            // Class names from the database win; the settings fallback runs only when that list is
            // empty.
            if (lstClass.Count != 0) {
                return lstClass;
            }

            var lstClassSetting = DBOperation.GetClassSettingInfo(grade);
            // The list is already empty here; it is reused as the container for generated names.
            lstClass.Clear();

            if (lstClassSetting.Count <= 0) {
                Message.Show("クラスダイアログ出力処理" + Environment.NewLine + "クラスの設定情報がありません。", MessageType.Information);
                return lstClass;
            }

            // Only the first setting row is used: Max 4 yields "1", "2", "3", "4", and a Max of 0
            // or less yields an empty list.
            for (int i = 0; i < lstClassSetting[0].Max; i++) {
                var className = (i + 1).ToString();
                lstClass.Add(className);
            }
            return lstClass;

        }


        //=========================================
        //   表示用のクラス一覧を作成
        //=========================================
        private static List<string> GetListFirstClassName(string firstClassNames) {

            // 表示用のクラス一覧を作成
            if (firstClassNames == null) {
                // A null argument means no initial selection.
                return new List<string>();
            }

            var strSplit = new string[] { "," };
            var strNames = firstClassNames.Split(strSplit, StringSplitOptions.None);
            if (strNames.Length == 0) {
                return new List<string>();
            }

            var listNames = new List<string>();
            foreach (var name in strNames) {
                // Each entry loses 組 and surrounding spaces, so "3組, 4組" becomes "3" and "4"; an
                // empty input gives a single empty entry.
                listNames.Add(name.Replace("組", String.Empty).Trim());
            }

            return listNames;

        }
    }

    //*********************
    //
    //   クラスの結果
    //
    //*********************
    public class ClassResult {
        // 全クラスか
        public bool AllClass { get; set; }

        // 選択したクラス
        public List<string> ListClassName { get; set; }

        // クラス[,]表示用
        public string GetClassCSV() {
            // Appends a comma after every name, then drops the last one: ["1", "2"] gives "1,2,",
            // then "1,2"; an empty list gives "".
            var result = string.Empty;
            foreach (var class_ in ListClassName) {
                result = result + class_ + ",";
            }
            if (result.Trim() != string.Empty) {
                result = result.Substring(0, result.Length - 1);
            }
            return result.Trim();
        }
    }
}
