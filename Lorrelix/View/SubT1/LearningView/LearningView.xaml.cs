/*
 * Shows one grade's students in a grid with one score column per unit, or per term in batch mode;
 * loads their scores from the database, takes input from a soft keyboard or pasted Excel text, and
 * writes the scores back. Init and Batch each rebuild the header panels and the score columns
 * after the four frozen columns, then fill ItemList and bind it, or term-filtered copies of it, to
 * the grid. Semester, Classes and IsBatch record the last build so that a visibility change or
 * ReloadData can rebuild the same view. Save writes Init's rows and BatchSave writes Batch's rows,
 * each in one transaction. A score column's DisplayIndex minus CST_DATA_START_COLUMN_NO is its
 * index into a row's Scores.
 */
using ClosedXML.Excel;
using Microsoft.Win32;
using Lorrelix.Dialog;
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

namespace Lorrelix.View.SubT1.LearningView
{
    /// <summary>
    /// LearningView.xaml の相互作用ロジック
    /// </summary>
    public partial class LearningView : UserControl
    {
        /// <summary>
        /// Column clearing in Init and Batch stops at the frozen columns, and DisplayIndex minus
        /// this value picks the Scores slot; for example DisplayIndex 6 gives Scores[2].
        /// </summary>
        const int CST_DATA_START_COLUMN_NO = 4;

        /// <summary>
        /// Class numbers from the last Init or Batch call; an empty array means every class.
        /// Visibility changes and ReloadData pass it back in.
        /// </summary>
        private int[] Classes = new int[0];
        /// <summary>
        /// One row per student, holding every unit's score after Init or the three term scores
        /// after Batch. Save, BatchSave and Editing read this list, not the grid's DataContext.
        /// </summary>
        private ObservableCollection<LearningItemModel> ItemList = new ObservableCollection<LearningItemModel>();

        /// <summary>
        /// Grade, Subject and BasicDataCode are copied from CurrentTargetModel on Loaded and each
        /// time the control becomes visible again.
        /// </summary>
        int Grade;
        int Subject;
        /// <summary>
        /// Term passed to the last Init; 0 means all terms.
        /// </summary>
        int Semester;
        string BasicDataCode;
        /// <summary>
        /// Keeps the header area and the grid scrolled together horizontally.
        /// </summary>
        DataGridScrollSynchronizer _scrollSynchronizer;
        /// <summary>
        /// Stays false until Loaded has subscribed to the soft keyboard, so the visibility handler
        /// only re-adds the subscription after that first one exists.
        /// </summary>
        bool _softKeyEventIsEnabled;
        /// <summary>
        /// True after Batch and false after Init, so a visibility change rebuilds in the same mode.
        /// </summary>
        bool IsBatch;
        /// <summary>
        /// Row index and column DisplayIndex captured on right-click and read when the paste menu
        /// item is clicked.
        /// </summary>
        int? ExcelPasteRow;
        int? ExcelPasteCol;

        public LearningView()
        {
            InitializeComponent();
            this._softKeyEventIsEnabled = false;
        }

        /// <summary>
        /// Reads the current target, links the header and grid scrolling, builds the all-terms,
        /// all-classes view and then subscribes to soft keyboard input.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.Grade = Lorrelix.Model.CurrentTargetModel.Instance.Grade;
            this.Subject = Lorrelix.Model.CurrentTargetModel.Instance.Subject;
            this.BasicDataCode = Lorrelix.Model.CurrentTargetModel.Instance.BasicDataCode;

            var syncControls = new List<object>();
            syncControls.Add(this.scrViewerHeader.Parent);
            syncControls.Add(this.dataGrid);
            this._scrollSynchronizer = new DataGridScrollSynchronizer(syncControls, SynchronizeDirection.Horizontal);

            // Semester 0 and an empty class list show every unit for every class.
            Init(0, new int[0]);
            SoftKeyboard.Instance.InputEventHandler += this.SoftKeyboard_Input;
            _softKeyEventIsEnabled = true;
        }

        /// <summary>
        /// On show, resubscribes to the keyboard and rebuilds the view; on hide, hides the keyboard
        /// and unsubscribes so input no longer reaches this grid.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                if (this._softKeyEventIsEnabled)
                {
                    SoftKeyboard.Instance.InputEventHandler += this.SoftKeyboard_Input;
                }
            }
            else
            {
                SoftKeyboard.Instance.Hide();
                SoftKeyboard.Instance.InputEventHandler -= this.SoftKeyboard_Input;
            }

            // Before Loaded has run the Loaded handler builds the view itself, so the rebuild here
            // only runs for a control that is already loaded.
            if (IsLoaded && (bool)e.NewValue)
            {
                this.Grade = Lorrelix.Model.CurrentTargetModel.Instance.Grade;
                this.Subject = Lorrelix.Model.CurrentTargetModel.Instance.Subject;
                this.BasicDataCode = Lorrelix.Model.CurrentTargetModel.Instance.BasicDataCode;

                // The rebuild is synchronous database and UI work, so a wait cursor is shown until
                // it returns.
                Mouse.OverrideCursor = Cursors.Wait;
                if (IsBatch == false)
                {
                    // Rebuilds with the remembered term and class filter rather than resetting to
                    // the full view.
                    Init(this.Semester, Classes);
                }
                else
                {
                    Batch(Classes);
                }
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Filters keyboard input and writes what passes into the Score of the current cell.
        /// Accepted texts are the empty string, any single non-digit character, and the digits 1 to
        /// 3; for example "2" is written, "5" and "12" are dropped. Any exception is swallowed by
        /// the empty catch, so failed input changes nothing.
        /// </summary>
        private void SoftKeyboard_Input(SoftKeyboard.InputEventArgs args)
        {
            try
            {
                // キーボードを閉じるタイミングじゃないなら無視
                if (args.Type == SoftKeyboard.InputEventArgs.INPUT_TYPE.MAX)
                {
                    return;
                }

                // ソフトキーボードから入力された記号が、○または×の場合は戻る
                if (args.Text == "○" || args.Text == "×")
                {
                    return;
                }

                // Multi-character text is rejected here, so a value like "10" never reaches the
                // digit range check below.
                if (args.Text.Length > 1)
                {
                    return;
                }

                // Empty text skips the range check and is written, which clears the score.
                if (args.Text != string.Empty)
                {
                    // A single non-digit character such as "A" fails TryParse and is written
                    // unchanged; only digits are range-checked.
                    if (int.TryParse(args.Text, out int text) == true)
                    {
                        if (text < 1 || text > 3) return;
                    }
                }

                // SelectionUnit="Cell" leaves SelectedItem null, so the row is the current cell's.
                var row = this.dataGrid.CurrentItem as LearningItemModel;
                if (row == null) return;

                var cur = this.dataGrid.CurrentColumn;
                if (cur == null) return;

                // The score is set on the model directly, not through the editing template;
                // CancelEdit then leaves edit mode without committing anything from the editor.
                this.dataGrid.BeginEdit();
                // The four frozen columns (組, 番号, 性別, 氏名) come before the score columns, so
                // DisplayIndex 4 maps to Scores[0]. The row is the one the grid shows, whose
                // Scores hold the shown columns in a term or class view too.
                row.Scores[cur.DisplayIndex - CST_DATA_START_COLUMN_NO].Score = args.Text;
                this.dataGrid.CancelEdit();
            }
            catch { }
        }

        /// <summary>
        /// Rebuilds the unit view: header panels and one template column per unit that exists in
        /// the basic data, then a row per student carrying every unit's score. With semester above
        /// 0 the grid gets copies whose Scores keep only that term; otherwise ItemList itself, or a
        /// class-filtered view of it, is bound.
        /// </summary>
        public void Init(int semester, int[] classes)
        {
            // Stored first so that ReloadData and visibility changes repeat this same view.
            this.Semester = semester;
            Classes = classes;
            this.IsBatch = false;

            if (Model.CurrentTargetModel.Instance.Material == Lorrelix.Common.Materials.TYPE.TASSEI) this.txtMaterial.Text = "学習の達成\n(ポートフォリオ)";
            else this.txtMaterial.Text = "Wプリント\n(ポートフォリオ)";

            int startcol = CST_DATA_START_COLUMN_NO;
            SQliteDatabase.AppMainManeger appMain = SQliteDatabase.AppMainManeger.GetInstance();

            // Limits the unit settings to the basic data code and, only when a term is given, to
            // that term.
            PrintSetting conditionSetting = new PrintSetting();
            conditionSetting.BasicDataCode = this.BasicDataCode;
            if(semester != 0) conditionSetting.Semester = semester;

            //表示中カラムはクリアしつつ
            while (true)
            {
                // Columns are removed from the end until the last one is frozen, so the four fixed
                // columns stay and every earlier unit or term column goes.
                var endCol = this.dataGrid.Columns[this.dataGrid.Columns.Count - 1];
                if (endCol.IsFrozen) break;
                this.dataGrid.Columns.Remove(endCol);
            }

            // Basic data units decide which settings get a column and, for TASSEI material,
            // whether a unit has a portfolio.
            var basicDateList = SQliteDatabase.AppDataManeger.GetInstance().GetList<BasicDataUnit>(new BasicDataUnit() { BasicDataCode = Model.CurrentTargetModel.Instance.BasicDataCode });

            this.stkHeader.Children.Clear();
            // Sorted by UnitOrder and enumerated twice, once for headers and once for columns,
            // with the same match test both times so header panels and columns pair up one to one.
            var orderedUnits = appMain.GetList<PrintSetting>(conditionSetting, "Semester,UnitNumber").OrderBy(s => s.UnitOrder);
            //基本情報から単元情報を取得して、単元番号（回）と、単元名をヘッダーに表示
            foreach (PrintSetting unit in orderedUnits)
            {
                // Settings are matched on their UnitOrderDefault against the basic data's
                // UnitOrder; a setting with no match gets neither header nor column.
                var units = basicDateList.Where(s => s.UnitOrder == unit.UnitOrderDefault);
                if (units.Count() >= 1)
                {
                    var stkPanel = new StackPanel();
                    // For TASSEI material, a unit whose first match has HasPortfolio other than 1
                    // gets a grey header.
                    if (Model.CurrentTargetModel.Instance.Material == Lorrelix.Common.Materials.TYPE.TASSEI)
                    {
                        //教師用
                        if (units.First().HasPortfolio == 1) { }
                        else stkPanel.Background = Brushes.LightGray;
                    }

                    // Each header panel stacks three 143-wide cells: term number, round number
                    // such as "3回", and unit name.
                    var tb1 = new TextBlock();
                    tb1.Text = unit.Semester.ToString();
                    tb1.VerticalAlignment = VerticalAlignment.Center;
                    tb1.HorizontalAlignment = HorizontalAlignment.Center;
                    tb1.FontFamily = new FontFamily("メイリオ");
                    tb1.FontSize = 14;
                    var b1 = new Border();
                    b1.BorderBrush = Brushes.Black;
                    b1.BorderThickness = new Thickness(0, 1, 1, 0);
                    b1.Height = 30;
                    b1.Width = 143;
                    b1.Child = tb1;
                    stkPanel.Children.Add(b1);

                    var tb2 = new TextBlock();
                    tb2.Text = unit.UnitNumber.ToString() + "回";
                    tb2.VerticalAlignment = VerticalAlignment.Center;
                    tb2.HorizontalAlignment = HorizontalAlignment.Center;
                    tb2.FontFamily = new FontFamily("メイリオ");
                    tb2.FontSize = 14;
                    var b2 = new Border();
                    b2.BorderBrush = Brushes.Black;
                    b2.BorderThickness = new Thickness(0, 1, 1, 0);
                    b2.Height = 30;
                    b2.Width = 143;
                    b2.Child = tb2;
                    stkPanel.Children.Add(b2);

                    var tb3 = new TextBlock();
                    tb3.Text = unit.UnitName;   //単元名
                    tb3.TextAlignment = TextAlignment.Center;
                    tb3.VerticalAlignment = VerticalAlignment.Center;
                    tb3.HorizontalAlignment = HorizontalAlignment.Center;
                    // Names up to 10 characters use size 11; longer ones use size 10 and keep the
                    // full name in a tooltip, so a 12-character name is shown smaller with a
                    // tooltip.
                    if (tb3.Text.Length <= 10) { tb3.FontSize = 11; }
                    else { tb3.FontSize = 10; tb3.ToolTip = tb3.Text; }
                    var b3 = new Border();
                    b3.BorderBrush = Brushes.Black;
                    b3.BorderThickness = new Thickness(0, 1, 1, 1);
                    b3.Height = 30;
                    b3.Width = 143;
                    b3.Child = tb3;
                    stkPanel.Children.Add(b3);

                    this.stkHeader.Children.Add(stkPanel);
                }
            }

            // Counts only the columns actually added, so the k-th added column binds to Scores[k].
            int index = 0;
            foreach (PrintSetting unit in orderedUnits)
            {
                var units = basicDateList.Where(s => s.UnitOrder == unit.UnitOrderDefault);
                if (units.Count() >= 1)
                {
                    // Set for TASSEI units without a portfolio; such columns are greyed, read-only
                    // and styled with ExcludedCells.
                    bool isTeachersManual = false;
                    if (Model.CurrentTargetModel.Instance.Material == Lorrelix.Common.Materials.TYPE.TASSEI)
                    {
                        //教師用
                        if (units.First().HasPortfolio == 1) { }
                        else isTeachersManual = true;
                    }

                    //DataGridに動的に列を追加する
                    var dataGridTextColumn = new DataGridTemplateColumn();

                    var tb4 = new TextBlock();
                    tb4.Text = "A";
                    tb4.TextAlignment = TextAlignment.Center;
                    tb4.VerticalAlignment = VerticalAlignment.Center;
                    tb4.HorizontalAlignment = HorizontalAlignment.Center;
                    tb4.FontSize = 14;
                    var b4 = new Border();
                    b4.BorderBrush = Brushes.Black;
                    b4.BorderThickness = new Thickness(0, 0, 0, 0);
                    b4.Height = 20;
                    b4.Width = 133;
                    if (isTeachersManual == true)
                    {
                        //教師用
                        b4.Background = Brushes.LightGray;
                        tb4.Background = Brushes.LightGray;
                    }
                    b4.Child = tb4;
                    dataGridTextColumn.Header = b4;

                    var cellTemplate = new DataTemplate();
                    var cellView = new FrameworkElementFactory(typeof(LearningScoreView));
                    cellView.SetBinding(LearningScoreView.DataContextProperty, new Binding("Scores[" + index.ToString() + "]"));  //Scores配列に対してインデックス指定
                    cellTemplate.VisualTree = cellView;
                    dataGridTextColumn.CellTemplate = cellTemplate;

                    if (isTeachersManual == true)
                    {
                        //教師用
                        dataGridTextColumn.IsReadOnly = true;
                        var excluded = (Style)this.Resources["ExcludedCells"];
                        dataGridTextColumn.CellStyle = excluded;
                    }

                    // The editing template binds the same Scores slot as the display template, so
                    // both views of a cell show one ItemScore.
                    var cellEditTemplate = new DataTemplate();
                    var cellEditView = new FrameworkElementFactory(typeof(LearningScoreEdit));
                    cellEditView.SetBinding(LearningScoreEdit.DataContextProperty, new Binding("Scores[" + index.ToString() + "]"));  //Scores配列に対してインデックス指定
                    cellEditTemplate.VisualTree = cellEditView;
                    dataGridTextColumn.CellEditingTemplate = cellEditTemplate;

                    this.dataGrid.Columns.Add(dataGridTextColumn);
                    index++;
                }
            }


            // Maps class number to display name; a student whose class number has no entry here
            // makes the lookup below throw.
            Dictionary<int, string> className = new Dictionary<int, string>();
            //クラス情報を取得して、クラス名が表示できるようにしておく
            foreach (ClassName cls in appMain.GetList<ClassName>(new ClassName { Grade = this.Grade }))
            {
                className[cls.Class.Value] = cls.Name;
            }

            // Selects the whole grade; a class filter, if any, is applied afterwards in memory,
            // unlike Batch, which filters in the query.
            string wheres = string.Format("Grade={0}", this.Grade);

            //列設定情報(組番号後に性別をソートするかの設定)を取得する
            List<ClassSetting> cssList = appMain.GetList<ClassSetting>(new ClassSetting() { Grade = this.Grade });
            // Without a class setting the method stops here, after the columns were rebuilt but
            // before ItemList and the grid's DataContext change.
            if (cssList.Count() < 1)
            {
                //列設定情報未設定の場合はメッセージを表示して終了
                Message.Show("クラス名簿を設定してください。", MessageType.Information);
                return;
            }

            // Only the first class setting is used: Type 0 sorts by class then number, any other
            // value by class, gender, then number.
            string orderby = cssList.FirstOrDefault().Type.Value == 0 ? "Class,No" : "Class,Gender, No"; //出席番号でのソートか、男女混合名簿でのソートか

            ItemList.Clear();

            // No term filter here, so each row holds every unit's score whatever term is shown;
            // term filtering happens when the copies are built below.
            PrintSetting allSetting = new PrintSetting();
            allSetting.BasicDataCode = this.BasicDataCode;
            // All records for the grade and subject are loaded once and matched per student in
            // memory.
            var studyManageData = appMain.GetList<LearningData>(new LearningData() { Grade = this.Grade, Subject = this.Subject });
            var allUnits = appMain.GetList<PrintSetting>(allSetting, "Semester,UnitNumber").OrderBy(s => s.UnitOrder);

            //生徒データ情報から評価情報を取得しテーブルへ表示
            foreach (Student student in appMain.GetList<Student>(wheres, null, orderby))
            {
                // Students still carrying the roster's initial or placeholder name are left out.
                if (ClassRosterBase.MSG_INPUT_INIT_NAME == student.Name || ClassRosterBase.MSG_INPUT_PLACEHOLDER == student.Name) continue;

                LearningItemModel item = new LearningItemModel();
                item.StudentId = student.StudentId.Value;
                item.Grade = student.Grade.Value;
                item.Class = className[student.Class.Value];
                item.No = student.No.Value;
                item.Name = student.Name;
                item.Scores = new List<ItemScore>();
                // A gender that is null or neither value maps to an empty string.
                switch ((Gender?)student.Gender)
                {
                    case Gender.Male: item.Gender = "男"; break;
                    case Gender.Female: item.Gender = "女"; break;
                    default: item.Gender = ""; break;
                }

                // One ItemScore per setting in UnitOrder order. The first record matching the
                // unit's default order and the student supplies the id and score; with no match
                // ItemDataId and Score keep ItemScore's defaults, and Save treats ItemDataId -1 as
                // not stored yet.
                foreach (PrintSetting unit in allUnits)
                {
                    //取得してきた「year」と「term」で、対象生徒を特定
                    var datas = studyManageData.Where(s => s.UnitOrder == unit.UnitOrderDefault).Where(s => s.StudentId == student.StudentId);
                    ItemScore info = new ItemScore();
                    info.Semester = unit.Semester.Value;
                    // The current UnitOrder is stored, not the default one; Save maps it back to
                    // UnitOrderDefault before writing.
                    info.UnitOrder = unit.UnitOrder.Value;
                    if (datas.Count() != 0)
                    {
                        info.ItemDataId = datas.First().LearningDataId.Value;
                        info.Score = datas.First().Score;
                    }
                    // Freshly loaded scores are unedited, so Save only updates a stored score once
                    // it has been changed.
                    info.isEdit = false;
                    item.Scores.Add(info);
                }

                ItemList.Add(item);
            }

            // 学期指定の場合 対象観点のみ表示
            if (semester > 0)
            {
                // 学年組表示
                if (classes != null && classes.Length > 0)
                {
                    var classList = new List<string>();
                    foreach (var val in classes)
                    {
                        classList.Add(className[val]);
                    }

                    // A row is kept when its class name contains any selected class name as a
                    // substring.
                    var filterItemList = ItemList.Where(s => classList.Any(Key => s.Class.Contains(Key)));

                    var additem = new ObservableCollection<LearningItemModel>();
                    foreach (var fitem in filterItemList.ToList())
                    {
                        var item = new LearningItemModel
                        {
                            StudentId = fitem.StudentId,
                            Grade = fitem.Grade,
                            Class = fitem.Class,
                            No = fitem.No,
                            Name = fitem.Name
                        };
                        item.Scores = fitem.Scores.Where(s => s.Semester == semester).ToList();

                        additem.Add(item);
                    }

                    // The grid shows the copies while ItemList keeps the full rows that Save
                    // writes.
                    this.dataGrid.DataContext = additem;
                }
                else
                {
                    var additem = new ObservableCollection<LearningItemModel>();
                    foreach (var fitem in ItemList.ToList())
                    {
                        var item = new LearningItemModel
                        {
                            StudentId = fitem.StudentId,
                            Grade = fitem.Grade,
                            Class = fitem.Class,
                            No = fitem.No,
                            Name = fitem.Name
                        };
                        item.Scores = fitem.Scores.Where(s => s.Semester == semester).ToList();

                        additem.Add(item);
                    }

                    this.dataGrid.DataContext = additem;
                }
            }
            else
            {
                // 学年組表示
                if (classes != null && classes.Length > 0)
                {
                    var classList = new List<string>();
                    foreach (var val in classes)
                    {
                        classList.Add(className[val]);
                    }

                    // The lazy query is bound as is, so the grid enumerates ItemList through the
                    // class filter.
                    var result = ItemList.Where(s => classList.Any(Key => s.Class.Contains(Key)));
                    this.dataGrid.DataContext = result;
                }
                else
                {
                    this.dataGrid.DataContext = ItemList;
                }
            }
        }

        /// <summary>
        /// Builds the term view: three columns for terms 1 to 3 and, per student, one score per
        /// term. A term's score is shown only when every stored record for that student and term
        /// has the same score; otherwise it is blank.
        /// </summary>
        public void Batch(int[] classes)
        {
            // Marks batch mode so a later visibility change calls Batch again.
            this.IsBatch = true;

            if (Model.CurrentTargetModel.Instance.Material == Lorrelix.Common.Materials.TYPE.TASSEI) this.txtMaterial.Text = "学習の達成\n(ポートフォリオ)";
            else this.txtMaterial.Text = "Wプリント\n(ポートフォリオ)";

            AppMainManeger appMain = AppMainManeger.GetInstance();

            //表示中カラムはクリアしつつ
            while (true)
            {
                var endCol = this.dataGrid.Columns[this.dataGrid.Columns.Count - 1];
                if (endCol.IsFrozen) break;
                this.dataGrid.Columns.Remove(endCol);
            }

            this.stkHeader.Children.Clear();
            //1学期から3学期を回数としてヘッダーに表示
            for (int i = 1; i <= 3; i++)
            {
                var stkPanel = new StackPanel();

                var tb1 = new TextBlock();
                tb1.Text = i.ToString();
                tb1.VerticalAlignment = VerticalAlignment.Center;
                tb1.HorizontalAlignment = HorizontalAlignment.Center;
                tb1.FontFamily = new FontFamily("メイリオ");
                tb1.FontSize = 14;
                var b1 = new Border();
                b1.BorderBrush = Brushes.Black;
                b1.BorderThickness = new Thickness(0, 1, 1, 0);
                b1.Height = 30;
                b1.Width = 143;
                b1.Child = tb1;
                stkPanel.Children.Add(b1);

                var tb2 = new TextBlock();
                tb2.Text = "";
                tb2.VerticalAlignment = VerticalAlignment.Center;
                tb2.HorizontalAlignment = HorizontalAlignment.Center;
                tb2.FontFamily = new FontFamily("メイリオ");
                tb2.FontSize = 14;
                var b2 = new Border();
                b2.BorderBrush = Brushes.Black;
                b2.BorderThickness = new Thickness(0, 1, 1, 0);
                b2.Height = 30;
                b2.Width = 143;
                b2.Child = tb2;
                stkPanel.Children.Add(b2);

                var tb3 = new TextBlock();
                tb3.Text = "";   //単元名
                tb3.TextAlignment = TextAlignment.Center;
                tb3.VerticalAlignment = VerticalAlignment.Center;
                tb3.HorizontalAlignment = HorizontalAlignment.Center;
                tb3.FontSize = 14;
                var b3 = new Border();
                b3.BorderBrush = Brushes.Black;
                b3.BorderThickness = new Thickness(0, 1, 1, 1);
                b3.Height = 30;
                b3.Width = 143;
                b3.Child = tb3;
                stkPanel.Children.Add(b3);

                this.stkHeader.Children.Add(stkPanel);
            }

            int index = 0;
            // Column k binds Scores[k], which holds term k+1 as built below.
            for (int i = 1; i <= 3; i++)
            {
                //DataGridに動的に列を追加する
                var dataGridTextComumn = new DataGridTemplateColumn();

                var tb4 = new TextBlock();
                tb4.Text = "A";
                tb4.TextAlignment = TextAlignment.Center;
                tb4.VerticalAlignment = VerticalAlignment.Center;
                tb4.HorizontalAlignment = HorizontalAlignment.Center;
                tb4.FontSize = 14;
                var b4 = new Border();
                b4.BorderBrush = Brushes.Black;
                b4.BorderThickness = new Thickness(0, 0, 0, 0);
                b4.Height = 20;
                b4.Width = 133;
                b4.Child = tb4;
                dataGridTextComumn.Header = b4;

                var cellTemplate = new DataTemplate();
                var cellView = new FrameworkElementFactory(typeof(LearningScoreView));
                cellView.SetBinding(LearningScoreView.DataContextProperty, new Binding("Scores[" + index.ToString() + "]"));  //Scores配列に対してインデックス指定
                cellTemplate.VisualTree = cellView;
                dataGridTextComumn.CellTemplate = cellTemplate;

                var cellEditTemplate = new DataTemplate();
                var cellEditView = new FrameworkElementFactory(typeof(LearningScoreEdit));
                cellEditView.SetBinding(LearningScoreEdit.DataContextProperty, new Binding("Scores[" + index.ToString() + "]"));  //Scores配列に対してインデックス指定
                cellEditTemplate.VisualTree = cellEditView;
                dataGridTextComumn.CellEditingTemplate = cellEditTemplate;

                this.dataGrid.Columns.Add(dataGridTextComumn);
                index++;
            }

            Dictionary<int, string> className = new Dictionary<int, string>();
            //クラス情報を取得して、クラス名が表示できるようにしておく
            foreach (ClassName cls in appMain.GetList<ClassName>(new ClassName { Grade = this.Grade }))
            {
                className[cls.Class.Value] = cls.Name;
            }

            string wheres = string.Format("Grade={0}", this.Grade);
            // Adds an OR list of classes to the query; for classes {1, 3} in grade 2 the condition
            // becomes "Grade=2 AND (Class=1 OR Class=3)".
            if (classes != null && classes.Length > 0)
            {
                StringBuilder csb = new StringBuilder();
                foreach (int clsno in classes)
                {
                    if (csb.Length > 0) csb.Append(" OR ");
                    csb.Append("Class=").Append(clsno);
                }
                wheres += " AND " + "(" + csb.ToString() + ")";
            }

            //列設定情報(組番号後に性別をソートするかの設定)を取得する
            List<ClassSetting> cssList = appMain.GetList<ClassSetting>(new ClassSetting() { Grade = this.Grade });
            // Same early return as in Init: columns are rebuilt but rows are left as they were.
            if (cssList.Count() < 1)
            {
                //列設定情報未設定の場合はメッセージを表示して終了
                Message.Show("クラス名簿を設定してください。", MessageType.Information);
                return;
            }

            string orderby = cssList.FirstOrDefault().Type.Value == 0 ? "Class,No" : "Class,Gender, No"; //出席番号でのソートか、男女混合名簿でのソートか

            ItemList.Clear();

            var studyManageData = appMain.GetList<LearningData>(new LearningData() { Grade = this.Grade, Subject = this.Subject });

            var ss1 = AppDataManeger.GetInstance().GetList<BasicDataUnit>(new BasicDataUnit() { BasicDataCode = Model.CurrentTargetModel.Instance.BasicDataCode });
            //生徒データ情報から評価情報を取得しテーブルへ表示
            foreach (Student student in appMain.GetList<Student>(wheres, null, orderby))
            {
                LearningItemModel item = new LearningItemModel();
                item.StudentId = student.StudentId.Value;
                item.Grade = student.Grade.Value;
                item.Class = className[student.Class.Value];
                item.No = student.No.Value;
                item.Name = student.Name;
                item.Scores = new List<ItemScore>();
                switch ((Gender?)student.Gender)
                {
                    case Gender.Male: item.Gender = "男"; break;
                    case Gender.Female: item.Gender = "女"; break;
                    default: item.Gender = ""; break;
                }

                // Scores are added for terms 1, 2, 3 in that order, which BatchSave relies on when
                // it reads Scores[term - 1].
                for (int semester = 1; semester <= 3; semester++)
                {
                    //取得してきた「year」と「term」で、対象生徒を特定
                    var datas = studyManageData?.Where(s => s.StudentId == student.StudentId).Where(s => s.Semester == semester);
                    string score = "";
                    if (datas != null)
                    {
                        // One distinct value means all records agree: "A","A","A" gives "A",
                        // "A","B" gives blank, and no records give blank because the distinct
                        // count is 0.
                        if (datas.Select(s => s.Score).Distinct().Count() == 1 && datas.Count() > 0) score = datas.First().Score;
                    }

                    // No record id or unit order is kept; BatchSave looks up each unit's record
                    // itself.
                    var info = new ItemScore() { Semester = semester, Score = score };
                    info.isEdit = false;
                    item.Scores.Add(info);
                }

                ItemList.Add(item);
            }

            // ItemList is bound directly, so edits land in the rows BatchSave reads.
            this.dataGrid.DataContext = ItemList;
        }

        /// <summary>
        /// Rebuilds through Init with the remembered term and classes, whatever mode is current.
        /// </summary>
        public void ReloadData()
        {
            this.Init(Semester, Classes);
        }

        /// <summary>
        /// Writes Init's rows: scores without a stored record are inserted, stored ones are updated
        /// when edited. All writes share one transaction; on success the view is reloaded and true
        /// returned, on any failure everything is rolled back and false returned.
        /// </summary>
        public bool Save()
        {
            AppMainManeger appMain = AppMainManeger.GetInstance();

            List <PrintSetting> settings = appMain.GetList<PrintSetting>(new PrintSetting()
            {
                Grade = Model.CurrentTargetModel.Instance.Grade,
                Subject = Model.CurrentTargetModel.Instance.Subject,
                BasicDataCode = Model.CurrentTargetModel.Instance.BasicDataCode
            });

            // Maps each setting's current UnitOrder to its UnitOrderDefault, with -1 for a missing
            // value. This loop runs before the try, so a duplicate UnitOrder makes Add throw
            // straight to the caller.
            var listUnitOrderDefault = new Dictionary<int, int>();
            foreach (var setting in settings)
            {
                listUnitOrderDefault.Add(setting.UnitOrder ?? -1, setting.UnitOrderDefault ?? -1);
            }

            appMain.BeginTransaction();
            try
            {
                // In a term or class view the rows read here are ItemList's full rows, not the
                // copies the grid shows.
                foreach (var item in ItemList)
                {
                    foreach (var info in item.Scores)
                    {
                        LearningData infodata = new LearningData()
                        {
                            StudentId = item.StudentId,
                            Grade = Grade,
                            Subject = Subject,
                            Semester = info.Semester,
                            UnitOrder = listUnitOrderDefault[info.UnitOrder],
                            Score = info.Score
                        };

                        //データ未存在だったら追加 存在していて編集されていたら更新
                        if (info.ItemDataId == -1)
                        {
                            // Insert and Update must each report exactly one affected row;
                            // anything else aborts and rolls back the whole save.
                            if (appMain.Insert(infodata) != 1) throw new Exception(string.Format("データ(StudentId:{0})の新規登録に失敗しました。", item.StudentId));
                        }
                        else
                        {
                            if (info.isEdit == true)
                            {
                                infodata.LearningDataId = info.ItemDataId;
                                if (appMain.Update(infodata) != 1) throw new Exception(string.Format("データ(ItemDataId:{0})の更新に失敗しました。", info.ItemDataId));
                            }
                        }
                    }
                }
                Console.WriteLine("学習の記録データの登録に成功しました。");
                appMain.CommitTransaction();
                // Reloading reads back the new record ids and clears the edit flags, so a second
                // Save updates rather than inserts again.
                ReloadData(); // 保存したらリロード
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "学習の記録データの保存に失敗しました。");
                appMain.RollbackTransaction();
                return false;
            }
        }


        /// <summary>
        /// Writes Batch's rows: for each term, an edited term score is copied into every unit of
        /// that term for that student, updating the student's existing record for the unit or
        /// inserting one. All writes share one transaction and any failure rolls everything back
        /// and returns false.
        /// </summary>
        public bool BatchSave()
        {
            AppMainManeger appMain = AppMainManeger.GetInstance();

            appMain.BeginTransaction();
            try
            {
                for (int term = 1; term <= 3; term++)
                {
                    //対象出発情報から単元情報を取得
                    PrintSetting condition = new PrintSetting();
                    condition.BasicDataCode = BasicDataCode;
                    condition.Semester = term;
                    // That term's units, in the same order Init uses.
                    var units = appMain.GetList<PrintSetting>(condition, "Semester,UnitNumber").OrderBy(s => s.UnitOrder);

                    var ss1 = SQliteDatabase.AppDataManeger.GetInstance().GetList<BasicDataUnit>(new BasicDataUnit() { BasicDataCode = BasicDataCode });

                    // Without basic data units every term is skipped and nothing is written.
                    if (ss1.Count >= 1)
                    {
                        foreach (LearningItemModel item in ItemList)
                        {
                            // Scores[0..2] are terms 1..3, the order Batch built them in.
                            var info = item.Scores[term - 1];
                            foreach (PrintSetting unit in units)
                            {
                                // An unedited term score leaves every unit of that term untouched.
                                if (info.isEdit == true)
                                {
                                    if (Model.CurrentTargetModel.Instance.Material == Lorrelix.Common.Materials.TYPE.TASSEI)
                                    {
                                        //教師用
                                        if (ss1.Where(s => s.UnitOrder == unit.UnitOrderDefault).First().HasPortfolio != 1) continue;
                                    }

                                    //取得してきた「year」と「term」で、対象生徒を特定
                                    var datas = appMain.GetList<LearningData>(new LearningData
                                    {
                                        Grade = Grade,
                                        Subject = Subject,
                                        Semester = term,
                                        UnitOrder = unit.UnitOrderDefault,
                                        StudentId = item.StudentId
                                    });

                                    LearningData termData = new LearningData()
                                    {
                                        StudentId = item.StudentId,
                                        Grade = Grade,
                                        Subject = Subject,
                                        Semester = term,
                                        UnitOrder = unit.UnitOrderDefault,
                                        Score = info.Score
                                    };

                                    // The first stored record for the unit is updated with the
                                    // term score; with none, a new record is inserted.
                                    if (datas.Count != 0)
                                    {
                                        termData.LearningDataId = datas[0].LearningDataId;
                                        if (appMain.Update(termData) != 1) throw new Exception(string.Format("データ(ItemDataId:{0})の更新に失敗しました。", info.ItemDataId));
                                    }
                                    else
                                    {
                                        if (appMain.Insert<LearningData>(termData) != 1) throw new Exception(string.Format("データ(StudentId:{0})の新規登録に失敗しました。", item.StudentId));
                                    }
                                }
                            }
                        }
                    }
                }
                Console.WriteLine("学習の記録データの登録に成功しました。");
                appMain.CommitTransaction();
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "学習の記録データの保存に失敗しました。");
                appMain.RollbackTransaction();
                return false;
            }
        }

        /// <summary>
        /// Returns true as soon as any score in ItemList is marked edited; an empty list gives
        /// false.
        /// </summary>
        public bool Editing()
        {
            if (ItemList.Count == 0) return false;
            bool flg = false;
            foreach (var item in ItemList)
            {
                foreach (var info in item.Scores)
                {
                    if (info.isEdit)
                    {
                        flg = true;
                        break;
                    }
                }
                if (flg) break;
            }
            return flg;
        }

        /// <summary>
        /// Right-click on a score cell: records the row and column and attaches a one-item paste
        /// menu to the grid. Clicks on frozen columns return early; when no cell is hit colNo is
        /// null, the lifted comparison is false, and the LearningScoreView check below decides.
        /// </summary>
        private void dataGrid_RightMouseUp(object sender, MouseButtonEventArgs e)
        {
            var hit = VisualTreeHelper.HitTest(this.dataGrid, e.GetPosition(this.dataGrid));

            int? row = hit.VisualHit.GetParentOfType<DataGridRow>()?.GetIndex();
            var col = hit.VisualHit.GetParentOfType<DataGridColumn>();
            int? colNo = hit.VisualHit.GetParentOfType<DataGridCell>()?.Column.DisplayIndex;
            if (colNo < CST_DATA_START_COLUMN_NO) return;

            // Only the display template counts, so a cell in edit mode shows no paste menu.
            var score = hit.VisualHit.GetParentOfType<LearningScoreView>();
            if (score != null)
            {
                ExcelPasteRow = row;
                ExcelPasteCol = colNo;

                // A fresh menu is attached on each qualifying right-click; ContextMenu_Closed
                // removes it so a later right-click elsewhere shows none.
                var excelPasteMenu = new MenuItem();
                excelPasteMenu.Header = "Excelから貼り付け";
                excelPasteMenu.Click += MenuItem_Click;

                var menu = new ContextMenu();
                menu.Closed += ContextMenu_Closed;
                menu.Items.Add(excelPasteMenu);
                this.dataGrid.ContextMenu = menu;
            }


        }

        /// <summary>
        /// Unhooks the handlers added in dataGrid_RightMouseUp and clears the grid's menu.
        /// </summary>
        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            if (this.dataGrid.ContextMenu != null)
            {
                this.dataGrid.ContextMenu.Closed -= ContextMenu_Closed;
                foreach (var item in (this.dataGrid.ContextMenu.Items))
                {
                    ((MenuItem)item).Click -= MenuItem_Click;
                }

            }
            this.dataGrid.ContextMenu = null;
        }

        /// <summary>
        /// Pastes at the stored position; a false result means at least one cell was replaced by a
        /// blank.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            var mi = (MenuItem)sender;
            if (PasteExcelData(ExcelPasteRow, ExcelPasteCol) == false)
            {
                Message.Show("対象外のデータがありました。\n代わりに空白を入力しています。", MessageType.Information);
            }
        }

        /// <summary>
        /// Spreads clipboard text over the grid from the given row and DisplayIndex: lines go down
        /// the shown rows, tab-separated cells go across Scores. It stops at the last grid row, the
        /// last score column or the last clipboard line. For "A\tB\nC\n" at row 2, DisplayIndex 5,
        /// row 2 gets Scores[1]="A" and Scores[2]="B", and row 3 gets Scores[1]="C".
        /// </summary>
        private bool PasteExcelData(int? startRow, int? startCol)
        {
            var result = true;

            if (startRow == null || startCol == null) return result;
            // CRLF is folded to LF, and the split below also breaks on a lone CR.
            string text = Clipboard.GetText(TextDataFormat.Text).Replace("\r\n", "\n");

            // 改行文字で分割する
            String[] textLine = text.Split(new Char[] { '\n', '\r' });

            // 最後に改行がある場合 空行になってしまうので そこを取り除く
            int lineCount = textLine[textLine.Length - 1].Length == 0 ? textLine.Length - 1 : textLine.Length;
            String[] textLine2 = new String[lineCount];
            int i;
            for (i = 0; i < lineCount; i++)
            {
                textLine2[i] = textLine[i];
            }

            var tempList2 = new List<List<string>>();

            foreach (var line in textLine2)
            {
                List<String> lineList = line.Split(new Char[] { '\t' }).ToList();
                tempList2.Add(lineList);
            }

            // No lines to paste: returns true with nothing changed.
            if (tempList2.Count < 1) return result;

            int prow = 0;
            // Rows are the ones the grid shows: in a term or class view these hold only the shown
            // scores, which they share with ItemList.
            for (int row = (int)startRow; row < this.dataGrid.Items.Count; row++)
            {
                var rowItem = (LearningItemModel)this.dataGrid.Items[row];
                // Excel指定列 - 名前やクラスのカラム数（DisplayIndexは０始まり）
                int j = (int)startCol - CST_DATA_START_COLUMN_NO;
                foreach (var cellText in tempList2[prow])
                {
                    
                    // 入力値が、ABC変換で許可されているもの以外は空白にする
                    var result_ABC = CheckABCValue(cellText);
                    // Any value that fails the A/B/C check is written as blank and the result
                    // turns false.
                    if (result_ABC == null)
                    {
                        rowItem.Scores[j].Score = "";
                        result = false;
                    }
                    else
                    {
                        rowItem.Scores[j].Score = result_ABC;
                    }

                    
                    j++;
                    // Cells beyond the last score are dropped.
                    if (j >= rowItem.Scores.Count) break;
                }
                prow++;
                // Stops once every clipboard line has been used.
                if (prow >= tempList2.Count) break;
            }

            //再表示は必要（ItemsSource は Init が結び付けた DataContext のまま）
            this.dataGrid.Items.Refresh();

            return result;
        }

        /// <summary>
        /// Converts full-width A–C and full-width lowercase letters to ASCII, then returns the
        /// converted text if it contains any of A, B, C, a, b or c, otherwise null. For example "Ｂ"
        /// gives "B", "ｃ" gives "c", "D" gives null, and "AD" gives "AD" because IsMatch looks for
        /// any one match, not the whole string.
        /// </summary>
        private string CheckABCValue(string value)
        {
            try
            {
                // Each match is shifted by the distance between the full-width and ASCII letter,
                // so full-width B becomes "B".
                var result = Regex.Replace(value, "[Ａ-Ｃ]", s => ((char)(s.Value[0] - 'Ａ' + 'A')).ToString()); // 'Ａ' = 65313 'A' = 65
                result = Regex.Replace(result, "[ａ-ｚ]", s => ((char)(s.Value[0] - 'ａ' + 'a')).ToString()); // 'ａ' = 65345 'ｚ' = 65370 'a' = 97

                if (Regex.IsMatch(result, "[A-Ca-c]")) return result;
                else return null;

            }
            catch
            {
                //変換失敗した場合
                return null;
            }
        }
    }
}
