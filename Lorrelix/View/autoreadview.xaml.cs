/*
 * Shows a scanned answer sheet beside a grid of its read results, lets the user correct each
 * result from a context menu, and lets the user zoom and drag-scroll the sheet image. SetPrint
 * takes a ResultReadingData, loads its bitmap, fits it to the viewer, binds its ListRect to the
 * grid, fills the title text from database lookups and caches the PrintInfoAttribute rows used
 * later for partial-score limits. Selecting a grid row moves a red frame over the matching
 * rectangle on the image. The menu handlers write a new Result into PrintData.ListRect at the
 * selected row's index and then refresh the grid, and the ReadingType of the selected row decides
 * which menu items are shown. The edit handlers read PrintData and PrintInfoAttr, so SetPrint must
 * run before any editing, and their catch blocks discard any exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using SQliteDatabase;
using System.Windows.Interop;
using Lorrelix.Model;


namespace Lorrelix.View
{
    /// <summary>
    /// キャンバスユーザーコントロール
    /// </summary>
    public partial class AutoReadView : UserControl
    {
        /// <summary>
        /// dgvAutoReading_SelectedCellsChanged adds these four zero values to the rectangle's
        /// coordinates, so the frame lands exactly on PosX, PosY, Width and Height.
        /// </summary>
        private const double CST_BORDER_MARGIN_X = 0;           // Borderの余白X(処理上は使われていない）
        private const double CST_BORDER_MARGIN_Y = 0;           // Borderの余白Y(処理上は使われていない）
        private const double CST_BORDER_MARGIN_H = 0;           // Borderの余白H(処理上は使われていない）
        private const double CST_BORDER_MARGIN_W = 0;           // Borderの余白W(処理上は使われていない）
        /// <summary>
        /// GetFirstClassName compares the incoming class name with this value, and an empty name or
        /// this value makes it ask the database for the grade's first class.
        /// </summary>
        private const string CST_ALL_CLASSNAME = "全組"; 　　　 // データベースのクラス名（全体を示す文言）
        /// <summary>
        /// dgvAutoReading_ContextMenuOpening matches these five strings for equality against each
        /// MenuItem.Header, and an item whose header equals none of them keeps whatever visibility
        /// it had.
        /// </summary>
        private const string CST_MENU_CORRECT_ANSWER = "回答結果を正解にする";
        private const string CST_MENU_INCORRECT_ANSWER = "回答結果を不正解にする";
        private const string CST_MENU_NUMERICAL_INPUT = "回答結果に数値を入力する";
        private const string CST_MENU_SELECTION_ABC = "回答結果のABC判定の変更";
        /// <summary>
        /// This one is readonly rather than const but is compared in the same way as the other
        /// headers.
        /// </summary>
        private readonly string CST_MENU_SELECTION_DELETE = "回答結果を空白に変更";

        private const int CST_MAX_KEY_MULTIPLE = 20;            // キーコード変換用の倍率
        /// <summary>
        /// Each wheel notch multiplies the rendered size by this factor or by its reciprocal, e.g.
        /// 1000 px becomes 1100 px when zooming in or about 909 px when zooming out.
        /// </summary>
        private const double CST_SCALE = 1.1;                   // ズーム比率

        // 参照依存対応
        AutoReadBase _parent;

        /// <summary>
        /// The frame is added as a child of grdImg, so it is drawn under the same RenderTransform
        /// as the image, and its Margin is given in unzoomed image coordinates.
        /// </summary>
        private Border _frameBorder;                    // 値表示用の枠
        private DisplayControlInfo _dspCntlInfo;        // 表示制御を含むCSVの対象学年クラスなどのシングルトン情報

        /// <summary>
        /// SetPrint sets this and every edit handler reads it, and because ListRect is the grid's
        /// ItemsSource, a grid row index is also a valid index into ListRect.
        /// </summary>
        private ResultReadingData PrintData;

        /// <summary>
        /// LoadBitmapImage uses this to release the GDI bitmap handle that GetHbitmap creates.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// UserControl_Loaded creates this, and SetPrint uses it to turn a nonzero read result code
        /// into message text.
        /// </summary>
        private AutomaticReading Reader;
        /// <summary>
        /// SetPrint loads this for the current print code, and btnInputNumber_Click searches it for
        /// partial-score maximums and for the Type of the following attribute.
        /// </summary>
        List<PrintInfoAttribute> PrintInfoAttr;

        /// <summary>
        /// grdImage_MouseMove uses these two points: new offset = original offset minus mouse
        /// travel, e.g. an offset of 200 with the mouse moved 50 right gives 150, so the image
        /// follows the pointer.
        /// </summary>
        private Point ScrollOrigPoint;                  //スクロール開始地点記録
        private Point DragOrigPoint;                    //ドラッグ開始地点記録
        /// <summary>
        /// This is true from a left-button press until the button is released or the pointer leaves
        /// the image area, and MouseMove scrolls only while it is set.
        /// </summary>
        private bool IsScrollDrag;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AutoReadView(AutoReadBase parent)
        {
            // InitializeComponent must run first because CeateFrameBorder adds the frame to
            // grdImg, which the XAML creates.
            InitializeComponent();
            _parent = parent;
            CeateFrameBorder();
            _dspCntlInfo = DisplayControlInfo.GetInstance();

        }

        /// <summary>
        /// 画像初期化
        /// </summary>
        public void Init(string csvClassName)
        {
            // Any grade outside 1 to 3 is shown as an unknown grade.
            int grade = _dspCntlInfo.SelectedGrade;

            if (grade <= 0 || grade > 3)
            {
                txtGrade.Text = "?年";
            }
            else
            {
                txtGrade.Text = grade.ToString() + "年";
            }

            // Passing false splits the class list on plain commas, e.g. "1,2" gives "1", which is
            // shown with 組 appended.
            txtClass.Text = GetFirstClassName(grade, csvClassName, false) + "組";

            // Clearing the image and hiding the frame keeps the frame of a previous sheet from
            // showing over an empty viewer.
            imgPrint.Source = null;

            ChangeFrameVisibility(Visibility.Hidden);
        }

        /// <summary>
        /// 読み込み時のイベント
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // ClearPrint puts the control into its empty state showing the no-target message, and
            // SetPrint later relies on the Reader created here to build error messages.
            ClearPrint();
            Reader = new AutomaticReading("", true);
        }

        #region コンテキストメニュー
        /// <summary>
        /// 「回答結果を正解にする」メニュー
        /// </summary>
        private void ctmCorrectAnswer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing happens when no row is selected; otherwise the row's index in Items is
                // used directly on ListRect, and Items.Refresh redraws the grid so the new Result
                // appears.
                if (dgvAutoReading.SelectedItem is ReadingRectangleInfo SelectRect)
                {
                    int index = dgvAutoReading.Items.IndexOf(dgvAutoReading.SelectedItem);
                    // The correct mark is stored as the Result text of that row.
                    PrintData.ListRect[index].Result = "〇";
                    dgvAutoReading.Items.Refresh();
                }
            }
            catch
            {
                // 何もしない
            }
        }

        /// <summary>
        /// 「回答結果を不正解にする」メニュー
        /// </summary>
        private void ctmIncorrectAnswer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dgvAutoReading.SelectedItem is ReadingRectangleInfo SelectRect)
                {
                    int index = dgvAutoReading.Items.IndexOf(dgvAutoReading.SelectedItem);
                    // The incorrect mark is stored in the same way as the correct mark above.
                    PrintData.ListRect[index].Result = "×";
                    dgvAutoReading.Items.Refresh();
                }
            }
            catch
            {
                // 何もしない
            }
        }

        /// <summary>
        /// 数値入力の「確定」
        /// </summary>
        private void btnInputNumber_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The text typed into txtInputNumber is checked according to the selected row's
                // ReadingType, and only when every check passes is it written to the row and the
                // menu closed; any failed check shows a message and leaves the data unchanged.
                ReadingRectangleInfo SelectRect = dgvAutoReading.SelectedItem as ReadingRectangleInfo;

                if (SelectRect == null)
                {
                    return;
                }
                int index = dgvAutoReading.Items.IndexOf(dgvAutoReading.SelectedItem);

                // maxKey serves only as the upper bound. For a class row, number stays 0, so the
                // range check below can never reject it.
                int maxKey = 9;
                bool isClassKey = false;
                bool isAlphabetSheetNumber = false;
                if (SelectRect.ReadingType.Equals("c")) // クラス
                {
                    // A single lowercase letter is upper-cased before the lookup, e.g. "b" becomes
                    // "B", while longer text is looked up exactly as typed.
                    if (txtInputNumber.Text.Length == 1)
                    {
                        char c = txtInputNumber.Text[0];
                        if (c >= 'a' && c <= 'z')
                        {
                            txtInputNumber.Text = txtInputNumber.Text.ToUpper();
                        }
                    }

                    // The class must exist for the current target grade, and a null or empty
                    // result from the lookup means the name is refused.
                    int Grade = Model.CurrentTargetModel.Instance.Grade;
                    // コンボボックス内のクラスで存在チェック
                    List<ClassName> OrgClassInfos = AppMainManeger.GetInstance().GetList<ClassName>(new ClassName
                    {
                        Grade = Grade,
                        Name = txtInputNumber.Text.ToString()
                    });
                    isClassKey = true;

                    if (OrgClassInfos == null || OrgClassInfos.Count < 1)
                    {
                        Dialog.Message.Show("登録されているクラス名を入力してください。", Dialog.MessageType.Information);
                        return;
                    }
                }
                else if (SelectRect.ReadingType.Equals("n") || SelectRect.ReadingType.Equals("n2")) // 出席番号
                {
                    maxKey = 9;
                    isAlphabetSheetNumber = true;
                }
                int number = 0;
                // 数値チェック
                if (isAlphabetSheetNumber)
                {
                    // Attendance-number cells accept empty text so a digit can be blanked, and
                    // number then stays 0 and passes the range check.
                    if (!txtInputNumber.Text.Equals(string.Empty) && !int.TryParse(txtInputNumber.Text, out number))
                    {
                        Dialog.Message.Show("数字を入力してください。", Dialog.MessageType.Information);
                        return;
                    }
                }
                else if (!isClassKey && !int.TryParse(txtInputNumber.Text, out number))
                {
                    Dialog.Message.Show("数字を入力してください。", Dialog.MessageType.Information);
                    return;
                }

                //選択座標が範囲外ならエラー表示
                if ((!isClassKey && number < 0) || maxKey < number)
                {
                    // Every row except a class row must hold a value from 0 to maxKey, so a single
                    // partial-score cell also stops at 9, e.g. typing 12 is refused here before
                    // any score check.
                    Dialog.Message.Show($"数字は 0 から {maxKey} までを入力してください。", Dialog.MessageType.Information);
                    return;
                }

                if (SelectRect.ReadingType.Equals("c")) // クラス
                {
                    // A class entry is stored on PrintData.ClassName and also, further down, as
                    // the row's Result.
                    PrintData.ClassName = txtInputNumber.Text.ToString();
                }
                else if (SelectRect.ReadingType.Equals("n")) // 出席番号
                {
                    // An "n" row holds the tens digit, and the ones digit is taken from the
                    // current Result of the next row, e.g. typing 3 when the next row shows "5"
                    // gives attendance number 35.
                    string onesText = PrintData.ListRect[index + 1].Result;
                    PrintData.AttendanceNumber = GetAttendanceNumber(txtInputNumber.Text.ToString(), onesText);
                }
                else if (SelectRect.ReadingType.Equals("n2")) // 出席番号
                {
                    // An "n2" row holds the ones digit, and the tens digit is taken from the
                    // previous row, e.g. "2" above and a typed 7 give 27.
                    string tensText = PrintData.ListRect[index - 1].Result;
                    PrintData.AttendanceNumber = GetAttendanceNumber(tensText, txtInputNumber.Text.ToString());
                }
                else if (SelectRect.ReadingType.Equals("p") || SelectRect.ReadingType.Equals("p2")) // 部分点
                {
                    // score stays null when no attribute matches or its Score text does not parse,
                    // and GetValueOrDefault then treats the maximum as 0, so any positive entry is
                    // refused.
                    int? score = null;
                    int attrNumP1 = SelectRect.AttributeNumber;
                    if (SelectRect.ReadingType.Equals("p2")) // 部分点(十の位の４マス)
                    {
                        // A "p2" row is the ones part of a split partial score. Its maximum is
                        // looked up under the attribute number of the row above, which holds the
                        // tens part.
                        attrNumP1 =  PrintData.ListRect[index - 1].AttributeNumber;
                    }

                    // 部分点の満点を得る
                    var p1 = PrintInfoAttr.Where(s => s.AttributeNo == attrNumP1);
                    // When several attribute rows share the number, the first one supplies the
                    // maximum.
                    if (p1.Count() > 0)
                    {
                        try
                        {
                            score = int.Parse(p1.First().Score);
                        }
                        catch { }
                    }

                    // 次の列が十の位による部分点欄かを探す
                    bool isDivideDisp = false;
                    // isDivideDisp marks a score that spans two cells, "p" for tens and "p2" for
                    // ones. For a "p" row this is detected when the attribute numbered one higher
                    // has Type "p2".
                    if (SelectRect.ReadingType.Equals("p2"))
                    {
                        isDivideDisp = true;
                    }
                    else
                    {
                        var p2 = PrintInfoAttr.Where(s => s.AttributeNo == (SelectRect.AttributeNumber + 1));
                        if (p2.Count() > 0)
                        {
                            if (p2.First().Type == "p2") // 次の列が十の位による部分点欄
                            {
                                isDivideDisp = true;
                            }
                        }
                    }

                    if (!isDivideDisp) // 部分点の欄が１マス分なら
                    {
                        try
                        {
                            // For a single-cell score, the typed value is compared with the
                            // maximum, e.g. typing 8 against a maximum of 5 shows the over-maximum
                            // message and stops.
                            int tempInput = int.Parse(txtInputNumber.Text);
                            if (tempInput > score.GetValueOrDefault())
                            {
                                Dialog.Message.Show("部分点が満点を超えています。（番号：" + attrNumP1.ToString() + "）\n" + "部分点の満点は" + score.ToString() + "点です。", Dialog.MessageType.Information);
                                return;
                            }
                        }
                        catch { }
                    }
                    else
                    {
                        // The two cells are combined into one score. For example, typing 1 in a
                        // "p" row whose next row shows "5" gives 15, which is refused if the
                        // maximum is 12.
                        int tens, ones = 0;
                        Nullable<int> sum = null;

                        string tensText = txtInputNumber.Text.ToString();
                        if (SelectRect.ReadingType.Equals("p2"))
                        {
                            // When editing the ones cell ("p2"), the ones digit comes from the
                            // typed text and the tens digit from the row above.
                            tensText = PrintData.ListRect[index - 1].Result;
                        }
                        string onesText = txtInputNumber.Text.ToString();
                        if (SelectRect.ReadingType.Equals("p"))
                        {
                            // When editing the tens cell ("p"), the tens digit comes from the
                            // typed text and the ones digit from the next row.
                            onesText = PrintData.ListRect[index + 1].Result;
                        }

                        // If only the tens text parses, the sum is the tens value alone, e.g. "3"
                        // with a blank ones cell gives 3. If the tens text does not parse, sum
                        // stays null and no maximum check is made.
                        bool hasTens = int.TryParse(tensText, out tens);
                        if (!int.TryParse(onesText, out ones))
                        {
                            if (hasTens)
                            {
                                sum = tens;
                            }
                        }
                        else
                        {
                            if (hasTens)
                            {
                                sum = tens * 10 + ones;
                            }
                        }

                        if (sum != null)
                        {
                            if (sum > score.GetValueOrDefault())
                            {
                                Dialog.Message.Show("部分点が満点を超えています。（番号：" + attrNumP1.ToString() + "）\n" + "部分点の満点は" + score.ToString() + "点です。", Dialog.MessageType.Information);
                                return;
                            }
                        }
                    }
                }

                // The typed text is stored as it was entered, not the parsed number, so "05" stays
                // "05".
                PrintData.ListRect[index].Result = txtInputNumber.Text.ToString();

                // ContextMenuを閉じる
                dgvAutoReading.ContextMenu.IsOpen = false;

                // Refresh is needed because ListRect items are changed in place and the grid would
                // otherwise show the old text.
                dgvAutoReading.Items.Refresh();

            }
            catch
            {
                // 何もしない
            }
        }

        /// <summary>
        /// 「回答結果をＡに変更」メニュー
        /// </summary>
        private void ctmSelectionA_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dgvAutoReading.SelectedItem is ReadingRectangleInfo SelectRect)
                {
                    int index = dgvAutoReading.Items.IndexOf(dgvAutoReading.SelectedItem);
                    // The A, B and C handlers differ only in the letter they store.
                    PrintData.ListRect[index].Result = "A";
                    dgvAutoReading.Items.Refresh();
                }
            }
            catch
            {
                // 何もしない
            }
        }

        /// <summary>
        /// 「回答結果をＢに変更」メニュー
        /// </summary>
        private void ctmSelectionB_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dgvAutoReading.SelectedItem is ReadingRectangleInfo SelectRect)
                {
                    int index = dgvAutoReading.Items.IndexOf(dgvAutoReading.SelectedItem);
                    PrintData.ListRect[index].Result = "B";
                    dgvAutoReading.Items.Refresh();
                }
            }
            catch
            {
                // 何もしない
            }

        }

        /// <summary>
        /// 「回答結果をＣに変更」メニュー
        /// </summary>
        private void ctmSelectionC_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dgvAutoReading.SelectedItem is ReadingRectangleInfo SelectRect)
                {
                    int index = dgvAutoReading.Items.IndexOf(dgvAutoReading.SelectedItem);
                    PrintData.ListRect[index].Result = "C";
                    dgvAutoReading.Items.Refresh();
                }
            }
            catch
            {
                // 何もしない
            }
        }

        /// <summary>
        /// Only class and partial-score rows can be blanked here, and only the row's Result is set
        /// to empty text.
        /// </summary>
        private void ctmClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ReadingRectangleInfo SelectRect = dgvAutoReading.SelectedItem as ReadingRectangleInfo;
                // The null-conditional checks make all three comparisons false when nothing is
                // selected, so no selection means no change.
                if (SelectRect?.ReadingType == "c" || SelectRect?.ReadingType=="p" || SelectRect?.ReadingType == "p2")
                {
                    int index = dgvAutoReading.Items.IndexOf(dgvAutoReading.SelectedItem);
                    PrintData.ListRect[index].Result = "";
                    dgvAutoReading.Items.Refresh();
                }
            }
            catch
            {
                // 何もしない
            }
        }

        /// <summary>
        /// コンテキストメニューが開かれた時のイベント
        /// </summary>
        private void ctmResult_Opened(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// The frame is resized and moved to the selected rectangle's position in image
        /// coordinates, then shown. A selected item that is not a ReadingRectangleInfo throws on
        /// PosX, and the catch leaves the frame as it was.
        /// </summary>
        private void dgvAutoReading_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            try
            {
                if (dgvAutoReading.SelectedItem == null)
                {
                    return;
                }
                ReadingRectangleInfo SelectRect = dgvAutoReading.SelectedItem as ReadingRectangleInfo;

                double orgX = SelectRect.PosX + CST_BORDER_MARGIN_X;
                double orgY = SelectRect.PosY + CST_BORDER_MARGIN_Y;
                double orgW = SelectRect.Width + CST_BORDER_MARGIN_W;
                double orgH = SelectRect.Height + CST_BORDER_MARGIN_H;

                ChangeFrameVisibility(Visibility.Visible);
                // The height is passed before the width, matching the parameter order of
                // ChaneFrameBorderSize.
                ChaneFrameBorderSize(orgH, orgW);
                MoveFrameBorder(orgX, orgY);
            }
            catch
            {
                // 何もしない
            }
        }

        /// <summary>
        /// コンテキストメニューを開く時
        /// </summary>
        private void dgvAutoReading_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // 未確定読取結果なら
            ReadingRectangleInfo SelectRect = dgvAutoReading.SelectedItem as ReadingRectangleInfo;

            // Setting Handled on ContextMenuOpening stops the menu from opening, so rows without a
            // selection or without a Kind get no menu.
            if (SelectRect == null)
            {
                e.Handled = true;
                return;
            }
            if (SelectRect.Kind == null || SelectRect.Kind.Trim() == string.Empty)
            {
                e.Handled = true;
                return;
            }

            // 各メニューが選択可能じゃなければ非表示
            var menuItem = e.Source as FrameworkElement;
            // The grid raises this event, so e.Source is the element whose ContextMenu items are
            // switched below.
            if (menuItem == null) return;
            // A question row shows only the correct and incorrect items.
            if (SelectRect.ReadingType == "x") // 設問
            {
                foreach (MenuItem item in menuItem.ContextMenu.Items)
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
                    else if ((string)item.Header == CST_MENU_SELECTION_DELETE)
                    {
                        item.Visibility = Visibility.Collapsed;
                    }
                }
            }
            else if (SelectRect.ReadingType == "p" || SelectRect.ReadingType == "p2")　// 部分点
            {
                // Partial-score rows show number input and blanking, but not correct, incorrect or
                // ABC.
                foreach (MenuItem item in menuItem.ContextMenu.Items)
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
                    else if ((string)item.Header == CST_MENU_SELECTION_DELETE)
                    {
                        item.Visibility = Visibility.Visible;
                    }
                }
            }
            else if (SelectRect.ReadingType == "s") // 合否判定
            {
                // A pass/fail judgment row shows only the ABC change item.
                foreach (MenuItem item in menuItem.ContextMenu.Items)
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
                    else if ((string)item.Header == CST_MENU_SELECTION_DELETE)
                    {
                        item.Visibility = Visibility.Collapsed;
                    }
                }
            }
            else if (SelectRect.ReadingType == "c") // クラス
            {
                // Class rows show number input and blanking, and the typed class name is validated
                // against the database in btnInputNumber_Click.
                foreach (MenuItem item in menuItem.ContextMenu.Items)
                {
                    string header = (string)item.Header;
                    if (header == CST_MENU_CORRECT_ANSWER ||
                        header == CST_MENU_INCORRECT_ANSWER ||
                        header == CST_MENU_SELECTION_ABC)
                    {
                        item.Visibility = Visibility.Collapsed;
                    }
                    else if (header == CST_MENU_NUMERICAL_INPUT)
                    {
                        item.Visibility = Visibility.Visible;
                    }
                    else if ((string)item.Header == CST_MENU_SELECTION_DELETE)
                    {
                        item.Visibility = Visibility.Visible;
                    }
                }
            }
            else if (SelectRect.ReadingType == "n" || SelectRect.ReadingType == "n2") // 出席番号
            {
                // Attendance-digit rows show only number input, and a digit is blanked by
                // confirming empty text there.
                foreach (MenuItem item in menuItem.ContextMenu.Items)
                {
                    string header = (string)item.Header;
                    if (header == CST_MENU_CORRECT_ANSWER ||
                        header == CST_MENU_INCORRECT_ANSWER ||
                        header == CST_MENU_SELECTION_ABC)
                    {
                        item.Visibility = Visibility.Collapsed;
                    }
                    else if (header == CST_MENU_NUMERICAL_INPUT)
                    {
                        item.Visibility = Visibility.Visible;
                    }
                    else if ((string)item.Header == CST_MENU_SELECTION_DELETE)
                    {
                        item.Visibility = Visibility.Collapsed;
                    }
                }
            }
            else // 設問・クラス・出席番号・合否以外は非表示
            {
                // Any other ReadingType cancels the menu.
                e.Handled = true;
                return;
            }
        }


        #region 画像のズーム処理
        /// <summary>
        /// マウスホイール回転時のイベント
        /// </summary>
        private void grdImg_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The current rendered size is measured by translating the grid's two corners into the
            // parent's coordinates, so it already includes the zoom applied by RenderTransform.
            UIElement parent = this.grdImg.Parent as UIElement;

            // 表
            Point P1 = grdImg.TranslatePoint(new Point(0, 0), parent);

            // 裏
            Point P2 = grdImg.TranslatePoint(new Point(grdImg.ActualWidth, grdImg.ActualHeight), parent);


            //Zoom前の拡大率計算
            double n_diffX = P2.X - P1.X;
            double n_diffY = P2.Y - P1.Y;

            //ImageのMatrix情報を取得
            Matrix matrix = grdImg.RenderTransform.Value;

            // Zooming in is refused if either scaled dimension would exceed the ScrollViewer
            // extent, and zooming out is refused if either would fall below 400.
            if (e.Delta > 0)
            {
                //拡大
                if (n_diffX * CST_SCALE > scrViewerImg.ExtentWidth
                    || n_diffY * CST_SCALE > scrViewerImg.ExtentHeight)
                {
                    //画像サイズをviewerサイズ以下にしない
                    return;
                }

                // Scaling about (0,0) keeps the top-left corner of the image fixed while it grows
                // or shrinks.
                matrix.ScaleAt(CST_SCALE, CST_SCALE, 0, 0);
            }
            else
            {
                //縮小
                if (n_diffX / CST_SCALE < 400
                    || n_diffY / CST_SCALE < 400)
                {
                    //画像サイズを最低サイズ以上にする
                    return;
                }

                // For example, a 500 px side becomes about 455 px and is allowed, while 430 px
                // would become about 391 px and is refused above.
                matrix.ScaleAt(1 / CST_SCALE, 1 / CST_SCALE, 0, 0);
            }

            //Matrix情報からRenderTransformを作成
            grdImg.RenderTransform = new MatrixTransform(matrix);

            //Viewer更新
            scrViewerImg.UpdateLayout();
        }

        /// <summary>
        /// 画像表示域で左クリックした時のイベント
        /// </summary>
        private void grdImg_MouseLeftButtonDwon(object sender, MouseButtonEventArgs e)
        {
            // Only the first press records the start points. The mouse position is taken relative
            // to this control, so the moving image does not change the measured travel.
            if (!IsScrollDrag)
            {
                IsScrollDrag = true;
                ScrollOrigPoint = new Point(scrViewerImg.HorizontalOffset, scrViewerImg.VerticalOffset);
                DragOrigPoint = e.GetPosition(this);
            }
        }

        /// <summary>
        /// 画像表示域でマウスカーソルを動かした時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grdImage_MouseMove(object sender, MouseEventArgs e)
        {
            if (IsScrollDrag)
            {
                Point p1 = e.GetPosition(this);
                scrViewerImg.ScrollToHorizontalOffset(ScrollOrigPoint.X - (p1.X - DragOrigPoint.X));
                scrViewerImg.ScrollToVerticalOffset(ScrollOrigPoint.Y - (p1.Y - DragOrigPoint.Y));
            }
        }

        /// <summary>
        /// マウスカーソルを離した時のイベント
        /// </summary>
        private void grdImg_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing the button ends drag scrolling.
            IsScrollDrag = false;
        }

        /// <summary>
        /// マウスカーソルが画像エリアから離れた時のイベント
        /// </summary>
        private void grdImg_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the area also ends the drag, so a button released outside the image does not
            // leave scrolling switched on.
            IsScrollDrag = false;
        }
        #endregion

        /// <summary>
        /// ２桁の出席番号を作る
        /// </summary>
        private int GetAttendanceNumber(string tensText, string onesText)
        {
            // This builds a two-digit attendance number from the tens text tensText and the ones
            // text onesText. It returns 0 for anything it cannot use.
            int i10 = -1;
            // Both values start at -1, but TryParse sets its out value to 0 on failure, so a text
            // that does not parse counts as 0 in the sum below.
            int i1 = -1;

            // 入力が空欄ならエラー
            if (string.IsNullOrWhiteSpace(tensText))
            {
                // With both cells blank the result is 0. With only the ones cell filled, "7" gives
                // 7, while "0" or a non-digit gives 0.
                if (string.IsNullOrWhiteSpace(onesText))
                {
                    return 0;
                }
                else
                {
                    // 11番は　部分入力でも認める
                    if (int.TryParse(onesText, out i1))
                    {
                        // "tensText"が空欄で未入力でなく、onesTextが1以上9以下なら、
                        if (1 <= i1 && i1 <= 9)
                        {
                            return i1;
                        }
                    }
                    return 0;
                }
            }
            else
            {
                // With only the tens cell filled, the digit alone is the number, e.g. "3" with a
                // blank ones cell gives 3, not 30.
                if (string.IsNullOrWhiteSpace(onesText))
                {
                    // 11番は　部分入力でも認める
                    if (int.TryParse(tensText, out i10))
                    {
                        //"onesText"が空欄で未入力でなく、tensTextが1以上9以下なら、数値として保存
                        if (1 <= i10 && i10 <= 9)
                        {
                            return i10;
                        }
                    }
                    return 0;
                }
            }

            // どっちも空欄はありえないのでスルー
            bool isOk1 = int.TryParse(tensText, out i10);
            // Both cells are non-blank here. If one fails to parse it counts as 0, e.g. "x" and
            // "5" give 5, and if both fail the result is 0.
            bool isOk2 = int.TryParse(onesText, out i1);

            // いずれかのマスが未入力（＝空欄でない）かつ、数値変換に成功した場合、
            // 数値変換できなかったマスは0に初期化されるので、未入力の場合に対処可能
            if (!isOk1 && !isOk2)
            {
                return 0;
            }

            // 出席番号として不正な値の場合
            if (i10 >= 10 || i1 >= 10)
            {
                // A value of 10 or more in either cell is refused, e.g. "12" and "3" give 0.
                return 0;
            }

            // For example, "4" and "2" give 4 * 10 + 2 = 42.
            return i10 * 10 + i1;
        }

        /// <summary>
        /// プリント情報を設定
        /// </summary>
        internal void SetPrint(ref ResultReadingData printData)
        {
            // SetPrint must run before any menu editing, because the edit handlers index
            // PrintData.ListRect and search PrintInfoAttr.
            PrintData = printData;

            txtGrade.Visibility = Visibility.Visible;
            txtClass.Visibility = Visibility.Visible;
            txtPrintInfo.Visibility = Visibility.Visible;
            txtMessage.Visibility = Visibility.Hidden;

            imgPrint.Visibility = Visibility.Visible;
            imgPrint.Source = null;

            // The sizing step below reads imgPrint.Source.Height and Width, so it needs the bitmap
            // loaded here.
            imgPrint.Source = LoadBitmapImage(PrintData.BitmapFileName);
            Dispatcher.BeginInvoke(new Action(() =>
            {
            }), System.Windows.Threading.DispatcherPriority.ContextIdle, null);

            //Matrix情報を取得して初期化
            Matrix matrix = grdImg.RenderTransform.Value;
            // The transform is reset to identity and the scroll position to the top-left corner
            // before fitting, so no zoom from an earlier sheet carries over.
            matrix.SetIdentity();

            //画像の位置、サイズ初期化
            scrViewerImg.ScrollToVerticalOffset(0);
            scrViewerImg.ScrollToHorizontalOffset(0);
            grdImg.RenderTransform = new MatrixTransform(matrix);

            //画像のサイズを調整
            if (imgPrint.Source.Height > imgPrint.Source.Width)
            {
                // A portrait sheet is fitted by height and any other sheet by width, e.g. a viewer
                // 800 px high and a sheet 3300 px high give a scale of about 0.24.
                double scale = scrViewerImg.ActualHeight / imgPrint.Source.Height;
                matrix.ScaleAt(scale, scale, 0, 0);
            }
            else
            {
                double scale = scrViewerImg.ActualWidth / imgPrint.Source.Width;
                matrix.ScaleAt(scale, scale, 0, 0);
            }

            grdImg.RenderTransform = new MatrixTransform(matrix);


            // Binding ListRect itself keeps grid row indices equal to list indices, which every
            // edit handler relies on.
            dgvAutoReading.ItemsSource = PrintData.ListRect;
            ChangeFrameVisibility(Visibility.Hidden);

            // The class read from the sheet replaces the class text that Init set from the CSV
            // selection.
            this.txtClass.Text = printData.ClassName + "組";

            SetPrintTitle(PrintData.PrintCode, PrintData.FrontBack);

            // A nonzero read result is reported through the Reader created in UserControl_Loaded,
            // but the sheet stays displayed and can still be edited.
            if (printData.Result != 0)
            {
                Dialog.Message.Show("プリント読み取りでエラーがありました。\n" +
                    "内容：" + this.Reader.GetErrMessage(printData.Result) + "\n",
                    Dialog.MessageType.Information);
            }

            // The partial-score maximums and the two-cell layout checks in btnInputNumber_Click
            // use these rows, so they must be for the same print code as PrintData.
            PrintInfoAttr = AppDataManeger.GetInstance().GetList<PrintInfoAttribute>(
                new PrintInfoAttribute
                {
                    PrintCode = PrintData.PrintCode
                });
        }

        /// <summary>
        /// プリント情報を解除
        /// </summary>
        internal void ClearPrint()
        {
            // The control returns to the empty state in which only the message text is visible.
            imgPrint.Source = null;
            dgvAutoReading.ItemsSource = null;
            txtGrade.Visibility = Visibility.Hidden;
            txtClass.Visibility = Visibility.Hidden;
            txtPrintInfo.Visibility = Visibility.Hidden;

            txtMessage.Text = "表示対象がありません。";
            txtMessage.Visibility = Visibility.Visible;

            ChangeFrameVisibility(Visibility.Hidden);
        }

        private void SetPrintTitle(string printCode, int frontBack)
        {
            // When frontBack is 1 the code is used as the front code and when it is 2 as the back
            // code. Any other value uses front when the code ends with "1" and back otherwise,
            // with the other side left null in the query object.
            string f = "";
            string b = "";

            // 表裏の情報を得る
            if (frontBack == 1)
            {
                f = printCode;
                b = null;
            }
            else if (frontBack == 2)
            {
                f = null;
                b = printCode;
            }
            else
            {
                if (printCode.EndsWith("1"))
                {
                    f = printCode;
                    b = null;
                }
                else
                {
                    f = null;
                    b = printCode;
                }
            }

            // The first query looks up the unit for this print side, and the second looks up the
            // subject and school year.
            List<BasicDataUnitInfo> BasicInfo = AppDataManeger.GetInstance().GetList<BasicDataUnitInfo>(new BasicDataUnitInfo
            {
                FrontPrintCode = f,
                BackPrintCode = b
            });

            List<PrintInfo> PrintInfo = AppDataManeger.GetInstance().GetList<PrintInfo>(new PrintInfo
            {
                PrintCode = printCode
            });

            // With both results the text reads subject, unit number with 回, then unit name, e.g.
            // "数学  3回  一次関数". With print data only, an unknown-unit note replaces the unit part,
            // and with no print data both fields show unknown text.
            if (BasicInfo.Count > 0 && PrintInfo.Count > 0)
            {
                txtGrade.Text = PrintInfo.FirstOrDefault().SchoolYear;
                StringBuilder sbPrintInfo = new StringBuilder();
                sbPrintInfo.Append(PrintInfo.FirstOrDefault().SubjectName);
                sbPrintInfo.Append("  ");
                sbPrintInfo.Append(BasicInfo[0].UnitNumber.ToString());
                sbPrintInfo.Append("回  ");
                sbPrintInfo.Append(BasicInfo[0].UnitName);
                txtPrintInfo.Text = sbPrintInfo.ToString();
            }
            else if (PrintInfo.Count > 0) // プリント情報はあるが、予習復習対応が無い場合
            {
                txtGrade.Text = PrintInfo.FirstOrDefault().SchoolYear;
                StringBuilder sbPrintInfo = new StringBuilder();
                sbPrintInfo.Append(PrintInfo.FirstOrDefault().SubjectName);
                sbPrintInfo.Append("  ");
                if (BasicInfo.Count > 0)
                {
                    sbPrintInfo.Append(BasicInfo[0].UnitNumber.ToString());
                    sbPrintInfo.Append("回  ");
                    sbPrintInfo.Append(BasicInfo[0].UnitName);
                }
                else
                {
                    sbPrintInfo.Append("単元情報 不明");
                }
                txtPrintInfo.Text = sbPrintInfo.ToString();
            }
            else
            {
                txtGrade.Text = "学年不明";
                txtPrintInfo.Text = "プリント情報 不明";
            }
        }

        /// <summary>
        /// 値表示用の枠を生成する。
        /// </summary>
        private void CeateFrameBorder()
        {
            // The frame is a 2 px red border, initially 30 by 30 at (600, 500) and hidden, and its
            // top-left alignment lets Margin.Left and Margin.Top act as x and y.
            this._frameBorder = new Border();
            this._frameBorder.BorderThickness = new Thickness(2);
            this._frameBorder.Width = 30;
            this._frameBorder.Height = 30;
            this._frameBorder.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            this._frameBorder.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            this._frameBorder.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));
            this._frameBorder.Margin = new Thickness(600, 500, 0, 0);

            // Adding the frame to grdImg places it in the same transformed grid as the image, so
            // zoom keeps it over the rectangle it marks.
            grdImg.Children.Add(this._frameBorder);
            ChangeFrameVisibility(Visibility.Hidden);
        }

        /// <summary>
        /// 値表示用の枠を指定座標に移動する
        /// </summary>
        private void MoveFrameBorder(double x, double y)
        {
            // Only the left and top margins are set, which positions the frame because it is
            // aligned to the top-left.
            this._frameBorder.Margin = new Thickness(x, y, 0, 0);
        }

        /// <summary>
        /// 値表示用の枠を指定サイズに変更する
        /// </summary>
        private void ChaneFrameBorderSize(double h, double w)
        {
            // The size is given in the same unzoomed image units as the rectangle data.
            this._frameBorder.Width = w;
            this._frameBorder.Height = h;
        }

        /// <summary>
        /// 値表示用の枠の表示制御
        /// </summary>
        private void ChangeFrameVisibility(Visibility visibility)
        {
            try
            {
                // Any exception while setting the visibility is discarded.
                this._frameBorder.Visibility = visibility;
            }
            catch
            {
                // 何もしない
            }
        }

        /// <summary>
        /// クラス名から最初のクラス名を取得する
        /// </summary>
        private string GetFirstClassName(int grade, string inClass, bool useKumiString = true)
        {
            // An empty class name or the all-classes value makes the first class of the grade come
            // from the database.
            if (string.IsNullOrWhiteSpace(inClass) || inClass == CST_ALL_CLASSNAME)
            {
                return DBOperation.GetFirstClassName(grade);
            }

            // With useKumiString true the list is split on "組,", e.g. "A組,B組" gives "A". With
            // false it is split on plain commas, e.g. "1,2" gives "1".
            var delimiters = new[] { "組," };
            if (!useKumiString) { // クラス名を動的生成する場合
                delimiters = new[] { "," };
            }
            string[] classArrays = inClass.Split(delimiters, StringSplitOptions.None);

            if (classArrays.Length == 0)
            {
                return string.Empty;
            }

            return classArrays[0];
        }

        private BitmapSource LoadBitmapImage(string path)
        {
            // The file is read with System.Drawing, which throws to the caller if the file cannot
            // be opened, and the Bitmap is then converted to a WPF BitmapSource through a GDI
            // handle.
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(path);
            IntPtr hBitmap = bitmap.GetHbitmap();
            try
            {
                // A failed conversion returns null instead of throwing.
                return Imaging.CreateBitmapSourceFromHBitmap
                  (hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            catch
            {
                return null;
            }
            finally
            {
                // finally runs after the return value is built, so the GDI handle and the Bitmap
                // are released whether or not the conversion succeeds.
                DeleteObject(hBitmap);
                bitmap.Dispose();
            }
        }

    }
}
