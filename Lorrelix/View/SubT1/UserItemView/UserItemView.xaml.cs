/*
 * Shows a grid of students against user-defined score items, each with three perspectives
 * (knowledge, thinking and subjective), and writes edits back to the database. Init rebuilds
 * everything: it strips the non-frozen columns and adds one template column and one header block
 * per UserItemSetting. It then loads the students for the grade and selected classes, giving each
 * student one ItemScore per setting in the same order, so Scores[i] lines up with the i-th added
 * column. Values arrive through the software keyboard, the cell editing template, or tab-separated
 * clipboard text pasted from a right-click menu. Save inserts or updates each cell in one
 * transaction and then reloads through Init.
 */
using Lorrelix.Dialog;
using Lorrelix.Model;
using Lorrelix.ScrollControl;
using Lorrelix.View.Utils;
using SQliteDatabase;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Lorrelix.View.SubT1.UserItemView
{
    public partial class UserItemView : UserControl
    {
        /// <summary>
        /// Display columns before this index are the fixed student columns; subtracting it from a
        /// DisplayIndex gives the Scores index, so display column 6 is Scores[2].
        /// </summary>
        private const int CST_DATA_START_COLUMN_NO = 4;
        private int Grade;
        private int Subject;
        private int Semester;
        /// <summary>
        /// An empty array means no class filter in Init, so every class of the grade is shown.
        /// </summary>
        private int[] Classes = new int[0];
        private string BasicDataCode;

        /// <summary>
        /// The grid's row data. Init clears and refills it, and PasteExcelData replaces the
        /// instance after a paste.
        /// </summary>
        private ObservableCollection<UserItemModel> ItemList = new ObservableCollection<UserItemModel>();

        // スクロール連動用
        private DataGridScrollSynchronizer _scrollSynchronizer;

        public UserItemView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // 学校基本情報（学年）取得
            Grade = CurrentTargetModel.Instance.Grade;
            // 教科取得
            Subject = CurrentTargetModel.Instance.Subject;
            // 学校基本情報コード取得
            BasicDataCode = CurrentTargetModel.Instance.BasicDataCode;

            // スクロール連動用　Header行と資料データグリッドのペアを登録する
            _scrollSynchronizer = new DataGridScrollSynchronizer(new List<object>()
            {
                scrViewerHeader.Parent, dataGrid
            }, SynchronizeDirection.Horizontal);

            // Semester 0 skips the semester filter, and an empty class array shows all classes.
            Init(0, new int[0]);
        }

        /// <summary>
        /// Raised by ItemScore range-error events while Init assigns stored values; Init reports it
        /// once and then clears it.
        /// </summary>
        private bool IsScoreRangeError = false;

        private void UserControl_IsVisibleChanged(object sender,
            DependencyPropertyChangedEventArgs e)
        {
            // The IsLoaded check skips the first show, which the Loaded handler already covers;
            // later reappearances reload with the last semester and classes.
            if (IsLoaded)
            {
                if ((bool)e.NewValue)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    Init(Semester, Classes);
                    Mouse.OverrideCursor = null;
                }
            }
        }

        /// <summary>
        /// ソフトウェアキーボードの入力イベント
        /// </summary>
        /// <param name="args">入力タイプ</param>
        private void SoftKeyboard_Input(SoftKeyboard.InputEventArgs args)
        {
            // Any exception during the edit is swallowed, so a key press on a cell that cannot
            // take the value simply does nothing.
            try
            {
                if (args.Type == SoftKeyboard.InputEventArgs.INPUT_TYPE.MAX)
                {
                    return;
                }

                if (args.Text == "○" || args.Text == "×")
                {
                    return;
                }

                // 数値は1～3のみ対応
                if (args.Text != string.Empty)
                {
                    int intVal;
                    // Numbers outside 1 to 3 are rejected, while non-numeric text such as "A"
                    // passes this check and is limited only by the length check below.
                    if (int.TryParse(args.Text, out intVal))
                    {
                        if (intVal < 1 || intVal > 3)
                        {
                            return;
                        }
                    }
                }
                // 1文字のみ対応
                if (args.Text.Length > 1)
                {
                    return;
                }

                // 選択セルもしくは編集中セルの判定
                int row = dataGrid.Items.IndexOf(dataGrid.SelectedItem);
                if (row < 0)
                {
                    return;
                }

                var col = dataGrid.CurrentColumn;
                if (col == null)
                {
                    return;
                }

                // データグリッドを編集モードにする
                dataGrid.BeginEdit();
                // DatGrid内の要素編集(編集対象行-編集対象列)
                ItemList[row].Scores[col.DisplayIndex - CST_DATA_START_COLUMN_NO].KnowledgeScore = args.Text;
                // 編集中キャンセル
                dataGrid.CancelEdit();
            }
            catch
            {
                ;
            }
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        public void Init(int semester, int[] classes)
        {
            Log.Debug("", "Init()");
            Semester = semester;
            Classes = classes;

            ItemList.Clear();
            AppMainManeger db = AppMainManeger.GetInstance();

            // データ定義情報取得
            UserItemSetting cnd = new UserItemSetting() { Grade = Grade, Subject = Subject };
            // With semester 0 the condition has no semester, so settings for all semesters come
            // back ordered by semester and unit.
            if (semester != 0)
            {
                cnd.Semester = semester;
            }
            List<UserItemSetting> userItemSettings = db.GetList(cnd, "Semester, Unit");

            // ヘッダ（学期、項目名）の追加
            while (true)
            {
                // Trailing columns are removed until a frozen one is reached, which leaves only
                // the fixed leading columns before new ones are added.
                DataGridColumn lastColumn = dataGrid.Columns[dataGrid.Columns.Count - 1];

                if (lastColumn.IsFrozen) break;

                dataGrid.Columns.Remove(lastColumn);
            }

            // The header panel is rebuilt in the same order as the columns; it sits in a separate
            // scroll viewer kept aligned by the horizontal scroll synchronizer.
            stkHeader.Children.Clear();
            int i = 0;
            foreach (var itemSetting in userItemSettings)
            {
                DataGridTemplateColumn column = new DataGridTemplateColumn();
                UserItemViewHeader header = new UserItemViewHeader();
                header.ItemSemester.Text = itemSetting.Semester + "学期";
                header.ItemName.Text = itemSetting.Name;
                Border border = new Border()
                {
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(0, 1, 1, 1),
                    Height = header.Height - 0,
                    Width = header.Width,
                    Child = header
                };
                stkHeader.Children.Add(border);

                UserItemViewDataHeader dataHeader = new UserItemViewDataHeader();
                dataHeader.ItemKnowage.Text = itemSetting.ScoreOfKnowledge.ToString(); ;
                dataHeader.ItemThinking.Text = itemSetting.ScoreOfThinking.ToString(); ;
                dataHeader.ItemSubjective.Text = itemSetting.ScoreOfSubjective.ToString(); ;
                column.Header = dataHeader;


                DataTemplate cellTemplate = new DataTemplate();
                FrameworkElementFactory gridElement = new FrameworkElementFactory(typeof(UserItemScoreView));
                // The path "Scores[i]" ties column i to the i-th ItemScore of every row; this only
                // works because each student's Scores list is filled in userItemSettings order
                // below.
                Binding binding = new Binding("Scores[" + i + "]");
                binding.Mode = BindingMode.TwoWay;
                binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                binding.NotifyOnSourceUpdated = true;
                gridElement.SetBinding(UserControl.DataContextProperty, binding);
                cellTemplate.VisualTree = gridElement;
                column.CellTemplate = cellTemplate;

                DataTemplate editTemplate = new DataTemplate();
                FrameworkElementFactory txtElement = new FrameworkElementFactory(typeof(UserItemScoreEdit));
                // The editing template binds the same Scores entry, so edits land on the object
                // the display cell shows.
                txtElement.SetBinding(UserControl.DataContextProperty, new Binding("Scores[" + i + "]"));
                editTemplate.VisualTree = txtElement;
                column.CellEditingTemplate = editTemplate;

                dataGrid.Columns.Add(column);

                i++;
            }

            // ヘッダ（クラス、番号、氏名）用ダミーエリアを追加
            StackPanel stkDummy = new StackPanel();
            stkDummy.Width = 100;
            stkHeader.Children.Add(stkDummy);

            // クラス設定情報取得
            Dictionary<int, string> classNameDict = new Dictionary<int, string>();
            // Maps class number to display name; every student's class needs an entry here, or the
            // dictionary lookup in the model initializer throws.
            var classNames = db.GetList(new ClassName() { Grade = Grade });
            foreach (var className in classNames)
            {
                classNameDict[(int)className.Class] = className.Name;
            }

            // 生徒情報取得
            var cndStr = string.Format("Grade={0}", Grade);
            // Builds the student filter; for example grade 2 with classes {1, 3} gives "Grade=2
            // AND (Class=1 OR Class=3)".
            if (classes != null && classes.Length > 0)
            {
                StringBuilder classBuilder = new StringBuilder();
                foreach (var classVal in classes)
                {
                    if (classBuilder.Length > 0)
                    {
                        classBuilder.Append(" OR ");
                    }
                    classBuilder.Append("Class=").Append(classVal);
                }
                cndStr += " AND (" + classBuilder.ToString() + ")";

            }

            List<ClassSetting> classes2 = db.GetList(new ClassSetting() { Grade = Grade });

            // クラスが登録済みの場合のみ生徒を表示する
            if (classes2.Count() != 0)
            {
                // The Type of the first class setting picks the sort: 0 orders by class then
                // number, and any other value orders by class, gender, then number.
                string orderBy = classes2[0].Type.Value == 0 ? "Class,No" : "Class,Gender, No";

                List<Student> students = db.GetList<Student>(cndStr, null, orderBy);

                // 生徒データを画面表示用に加工
                foreach (Student student in students)
                {
                    // Students whose name is still one of the roster placeholder texts are
                    // skipped.
                    if (ClassRosterBase.MSG_INPUT_INIT_NAME == student.Name
                     || ClassRosterBase.MSG_INPUT_PLACEHOLDER == student.Name)
                    {
                        // プレースホルダーとして除外する項目をチェック
                        continue;
                    }

                    UserItemModel item = new UserItemModel
                    {
                        StudentId = (int)student.StudentId,
                        Grade = (int)student.Grade,
                        Class = classNameDict[(int)student.Class],
                        No = (int)student.No,
                        Name = student.Name,
                        Scores = new List<ItemScore>()
                    };

                    // 性別
                    switch (student.Gender)
                    {
                        case (int)Gender.Male:
                            item.Gender = ("男");
                            break;
                        case (int)Gender.Female:
                            item.Gender = ("女");
                            break;
                        default:
                            item.Gender = ("");
                            break;
                    }
                    foreach (var itemSetting in userItemSettings)
                    {
                        // ユーザ定義データ取得
                        List<UserItemData> itemDatas = db.GetList(new UserItemData() { UserItemId = itemSetting.UserItemId, StudentId = student.StudentId });

                        // Maximum scores come from the setting, with a missing value treated as 0.
                        ItemScore score = new ItemScore() { ItemId = (int)itemSetting.UserItemId, KnowledgeMaxScore = itemSetting.ScoreOfKnowledge.GetValueOrDefault(), ThinkingMaxScore = itemSetting.ScoreOfThinking.GetValueOrDefault(), SubjectiveMaxScore = itemSetting.ScoreOfSubjective.GetValueOrDefault() };
                        // The handler is attached before the stored values are assigned, so a
                        // stored score above its maximum sets IsScoreRangeError during this load.
                        score.ScoreRangeError += Score_ScoreRangeError;

                        if (itemDatas.Count != 0)
                        {
                            score.ItemDataId = (int)itemDatas[0].UserItemDataId;
                            score.KnowledgeScore = itemDatas[0].KnowledgeScore.ToString();
                            score.ThinkingScore = itemDatas[0].ThinkingScore.ToString();
                            score.SubjectiveScore = itemDatas[0].SubjectiveScore.ToString();
                        }
                        // isEdit is cleared after the stored values are assigned, so a freshly
                        // loaded cell only counts as changed through later edits.
                        score.isEdit = false;
                        item.Scores.Add(score);
                    }
                    ItemList.Add(item);
                }
            }

            dataGrid.DataContext = ItemList;

            // The out-of-range warning is shown once per Init, however many cells triggered it.
            if (IsScoreRangeError)
            {
                IsScoreRangeError = false;
                Message.Show("満点を超える入力値があります。\n修正を行ってください。", MessageType.Information);
            }
        }

        private void Score_ScoreRangeError(object sender, EventArgs e)
        {
            IsScoreRangeError = true;
        }

        /// <summary>
        /// データ更新
        /// </summary>
        public void ReloadData()
        {
            Init(this.Semester, this.Classes);
        }

        /// <summary>
        /// Returns true if any cell has no stored record (ItemDataId -1) or has been edited, so
        /// students with no saved data always make this true.
        /// </summary>
        internal bool GetRequiredSaving()
        {
            foreach (var item in ItemList)
            {
                foreach (var score in item.Scores)
                {
                    if (-1 == score.ItemDataId || score.isEdit)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 保存
        /// </summary>
        public bool Save()
        {
            AppMainManeger db = AppMainManeger.GetInstance();

            // トランザクション開始
            db.BeginTransaction();

            try
            {
                // データ更新処理
                foreach (UserItemModel rowItem in ItemList)
                {
                    foreach (ItemScore scoreItem in rowItem.Scores)
                    {
                        //データ設定
                        UserItemData entity = new UserItemData()
                        {
                            UserItemId = scoreItem.ItemId,
                            StudentId = rowItem.StudentId,
                            KnowledgeScore = scoreItem.KnowledgeScoreValue,
                            ThinkingScore = scoreItem.ThinkingScoreValue,
                            SubjectiveScore = scoreItem.SubjectiveScoreValue
                        };

                        // A cell with no record is inserted; an edited cell is either replaced or
                        // updated; an unedited stored cell is skipped.
                        if (scoreItem.ItemDataId == -1)
                        {
                            if (1 != db.Insert(entity))
                            {
                                throw new Exception(string.Format("データ(StudentId:{0} UserItemId:{1})の新規登録に失敗しました。", rowItem.StudentId, entity.UserItemId));
                            }
                        }
                        else if (scoreItem.isEdit)
                        {
                            entity.UserItemDataId = scoreItem.ItemDataId;
                            int count = 1;
                            // If any perspective is blank, the row is deleted and inserted again
                            // instead of updated; only the insert count is then checked.
                            if (entity.KnowledgeScore is null || entity.ThinkingScore is null || entity.SubjectiveScore is null)
                            {
                                // 空白があった場合、DB削除後に登録を行う
                                count = db.Delete(entity);
                                count = db.Insert(entity);
                            }
                            else
                            {
                                count = db.Update(entity);
                            }
                            // Each write must affect exactly one row; otherwise the exception
                            // rolls back the whole save.
                            if (1 != count)
                            {
                                throw new Exception(string.Format("データ(ItemDataId:{0})の更新に失敗しました。", scoreItem.ItemDataId));
                            }
                        }
                    }
                }

                Console.WriteLine("ユーザ独自項目データの登録に成功しました。");

                // トランザクションコミット
                db.CommitTransaction();

                // Reloading after commit picks up the new record IDs and clears the edit flags, so
                // GetRequiredSaving reports the saved state.
                ReloadData();
                return true;
            }
            catch (Exception exc)
            {
                // On failure the transaction is rolled back and ItemList keeps the unsaved edits.
                Log.Error(exc, "ユーザ独自項目データの保存に失敗しました。");

                // トランザクションロールバック
                db.RollbackTransaction();

                return false;
            }
        }

        private void dataGrid_RightMouseUp(object sender, MouseButtonEventArgs e)
        {

            DataGrid datagrid = (DataGrid)sender;
            // A hit test finds the row index and the display column under the pointer.
            HitTestResult hit = VisualTreeHelper.HitTest(datagrid, e.GetPosition(datagrid));

            var row = Extentions.GetParentOfType<DataGridRow>(hit.VisualHit)?.GetIndex();
            var column = Extentions.GetParentOfType<DataGridColumn>(hit.VisualHit);
            var cell = Extentions.GetParentOfType<DataGridCell>(hit.VisualHit)?.Column.DisplayIndex;
            // Clicks on the frozen columns are rejected here.
            if (cell < CST_DATA_START_COLUMN_NO)
            {
                return;
            }

            // Clicks outside a score display cell (for example on an editing cell) open no menu.
            var gridView = Extentions.GetParentOfType<UserItemScoreView>(hit.VisualHit);
            if (gridView is null)
            {
                return;
            }

            HitTestResult grid = VisualTreeHelper.HitTest(gridView, e.GetPosition(gridView));
            Grid viewGrid = grid == null ? null : Extentions.GetParentOfType<Grid>(grid.VisualHit);
            var posControl = (UIElement)viewGrid.InputHitTest(e.GetPosition(viewGrid));
            var row2 = Grid.GetRow(posControl);
            // The grid column of the clicked element inside the score view is used as the
            // perspective index: 0 for knowledge, 1 for thinking and 2 for subjective, as
            // PasteExcelData reads it.
            var col2 = Grid.GetColumn(posControl);

            Log.Debug("", "Row: {0} Col: {1} Row2: {2} Col2: {3}", row, cell, row2, col2);
            // The target is kept in fields because the paste runs later, from the menu click.
            ExcelPasteRow = row;
            ExcelPasteCol = cell;
            ExcelPastePerspect = col2;


            MenuItem item = new MenuItem();
            item.Header = "Excelから貼り付け";
            item.Click += new RoutedEventHandler(MenuItem_Click);

            ContextMenu contextMenu = new ContextMenu();
            contextMenu.Closed += new RoutedEventHandler(ContextMenu_Closed);

            contextMenu.Items.Add(item);

            // A new menu is built on every right-click and attached to the grid;
            // ContextMenu_Closed detaches it again.
            datagrid.ContextMenu = contextMenu;
        }

        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            if (!(dataGrid.ContextMenu is null))
            {
                // The handlers are unhooked before the menu is dropped, so the old menu and its
                // items no longer point back to this view.
                dataGrid.ContextMenu.Closed -= new RoutedEventHandler(ContextMenu_Closed);
                foreach (MenuItem item in dataGrid.ContextMenu.Items)
                {
                    item.Click -= new RoutedEventHandler(MenuItem_Click);
                }
            }

            // ContextMenu は100000回開くとメモリリークする
            dataGrid.ContextMenu = null;
        }

        /// <summary>
        /// These stay null until the first right-click; PasteExcelData does nothing while any of
        /// them is null.
        /// </summary>
        int? ExcelPasteRow;
        int? ExcelPasteCol;
        int? ExcelPastePerspect;

        /// <summary>
        /// データのペースト
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = (MenuItem)sender;

            // A false result means some pasted value was non-numeric or out of range and was
            // stored as blank.
            if (!PasteExcelData(ExcelPasteRow, ExcelPasteCol, ExcelPastePerspect))
            {
                Message.Show("対象外のデータがありました。\n代わりに空白を入力しています。", MessageType.Information);
            }
        }

        /// <summary>
        /// Excel貼り付け用ロジック
        /// </summary>
        /// <param name="startRow">貼り付け基準行Index</param>
        /// <param name="startCol">貼り付け基準カラムIndex</param>
        /// <param name="startPerspect">貼り付け基準観点Index</param>
        /// <returns>貼り付けに成功した場合はtrue</returns>
        private bool PasteExcelData(int? startRow, int? startCol, int? startPerspect)
        {
            var ret = true;

            if (startRow is null || startCol is null || startPerspect is null)
            {
                return ret;
            }

            // Line endings are normalized and a trailing empty line from the final newline is
            // dropped; for example "1\t2\n3\t4\n" gives the lines "1\t2" and "3\t4".
            string[] _lines = Clipboard.GetText(TextDataFormat.Text).Replace("\r\n", "\n").Split(new[] { '\n', '\r' });
            string[] trueLine;
            if (_lines[_lines.Length - 1].Length == 0)
            {
                trueLine = new string[_lines.Length - 1];
                Array.Copy(_lines, 0, trueLine, 0, _lines.Length - 1);
            }
            else
            {
                trueLine = new string[_lines.Length];
                Array.Copy(_lines, 0, trueLine, 0, _lines.Length);
            }

            List<List<string>> copyLines = new List<List<string>>();

            foreach (string s in trueLine)
            {
                List<string> lines = s.Split('\t').ToList();
                copyLines.Add(lines);
            }
            // An empty clipboard splits to one empty line, which is dropped, so the method returns
            // true without changing anything.
            if (copyLines.Count < 1)
            {
                return ret;
            }

            // Here a is the grid row and n is the clipboard line; the loop stops at the last
            // clipboard line or the last grid row, whichever comes first.
            for (int a = (int)startRow, n = 0; a < ItemList.Count; a++, n++)
            {
                // 貼り付け開始カラムIndex取得(item-score配列Index)
                var c = (int)startCol - CST_DATA_START_COLUMN_NO;

                // 範囲
                bool subStart = false;
                int sub = (int)startPerspect;
                // Cells fill left to right with the perspective cycling 0, 1, 2, and the item
                // advances after the subjective perspective; starting at thinking on item 0, the
                // line "5\t6\t7" sets thinking0=5, subjective0=6 and knowledge1=7.
                foreach (string s in copyLines[n])
                {
                    var res = CheckNumberValue(s);
                    var num = res.Item1;
                    var number = res.Item2;
                    // Non-numeric text returns (null, 0); 0 passes the range test, so the cell is
                    // set to null and the result becomes false.
                    if (num is null) ret = false;
                    if (sub == 0)
                    {
                        // Negative values or values above the item's maximum are stored as null
                        // instead.
                        if (number >= 0 && number <= ItemList[a].Scores[c].KnowledgeMaxScore)
                        {
                            ItemList[a].Scores[c].KnowledgeScore = num;
                        }
                        else
                        {
                            ItemList[a].Scores[c].KnowledgeScore = null;
                            ret = false;
                        }
                    }
                    else if (sub == 1)
                    {
                        if (number >= 0 && number <= ItemList[a].Scores[c].ThinkingMaxScore)
                        {
                            ItemList[a].Scores[c].ThinkingScore = num;
                        }
                        else
                        {
                            ItemList[a].Scores[c].ThinkingScore = null;
                            ret = false;
                        }
                    }
                    else if (sub == 2)
                    {
                        if (number >= 0 && number <= ItemList[a].Scores[c].SubjectiveMaxScore)
                        {
                            ItemList[a].Scores[c].SubjectiveScore = num;
                        }
                        else
                        {
                            ItemList[a].Scores[c].SubjectiveScore = null;
                            ret = false;
                        }
                        c++;
                        subStart = true;
                    }
                    sub++;
                    if (subStart)
                    {
                        subStart = false;
                        sub = 0;
                    }
                    // Clipboard columns beyond the last item are ignored.
                    if (c >= ItemList[a].Scores.Count) break;
                }
                if (n >= copyLines.Count - 1) break;
            }
            // DataGridを再描画する為にObservableCollectionインスタンスを再生成
            ItemList = new ObservableCollection<UserItemModel>(ItemList);
            dataGrid.ItemsSource = ItemList;

            return ret;
        }

        /// <summary>
        /// Converts full-width digits to ASCII before parsing, so "１２" gives ("12", 12); any parse
        /// failure gives (null, 0).
        /// </summary>
        private (string, int) CheckNumberValue(string value)
        {
            try
            {
                string conv = Regex.Replace(value, "[０-９]",
                    s => ((char)(s.Value[0] - '０' + '0')).ToString()
                    );

                return (conv, Int32.Parse(conv));
            }
            catch
            {
                return (null, 0);
            }
        }
    }
}
