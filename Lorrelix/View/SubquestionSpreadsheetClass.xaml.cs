/*
 * Builds a WPF score sheet for one class: a header of per-question cells, a bar graph, a
 * per-student grid, a grid of mark counts and a grid of averages, all laid out as side-by-side
 * columns. ReDisplay drives everything. It asks the parent view to aggregate data into
 * _subQuestionSpreadsheetInput, builds the header panels, fills three DataTables with matching
 * grid columns, draws the bar graph and binds the tables last. All parts share one column order
 * (subquestions, then large questions padded to at least eight, then two or three viewpoints, then
 * scores), so header cells, bars and grid columns follow one sequence. Loaded sets the labels,
 * links the horizontal scrolling of six areas and runs the first display; becoming visible again
 * redraws.
 */
using Lorrelix.ScrollControl;
using Lorrelix.View.SubT2.SubQuestionSpreadsheet;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Lorrelix.View
{
    /// <summary>
    /// SubquestionSpreadsheetClass.xaml の相互作用ロジック
    /// </summary>
    public partial class SubquestionSpreadsheetClass : UserControl
    {
        #region 定数宣言
        // フォント
        private const string CST_FONT_MS = "ＭＳ ゴシック";
        private const double CST_FONT_SIZE1 = 12.0;
        private const double CST_FONT_SIZE_BAR_SCHOOL = 10.0;
        private const double CST_FONT_SIZE_BAR_PREFECTURE = 10.0;
        private const double CST_FONT_SIZE_BAR_NATIONWIDE = 10.0;
        private const double CST_FONT_SIZE_BAR_A = 10.0;
        private const double CST_FONT_SIZE_BAR_B = 10.0;
        private const double CST_FONT_SIZE_BAR_C = 10.0;
        // 小問領域
        private const double CST_WIDTH_SQ_1 = 28.0;     // 小問一行の幅
        /// <summary>
        /// Width of the one-letter header cell that CreateHeader puts on each data grid column;
        /// CST_HEIGHT_SQ_1 gives its height.
        /// </summary>
        private const double CST_WIDTH_SQ_2 = 19.0;     // 小問一列の幅（グリッド用）
        // 大問領域
        private const double CST_WIDTH_LQ_1 = 28.0;     // 大問一行の幅
        // 観点領域
        private const double CST_WIDTH_VP_1 = 28.0;     // 観点一行の幅

        private const double CST_HEIGHT_SQ_1 = 16.0;    // テキストの高さ
        private const double CST_HEIGHT_LQ_1 = 16.0;    // テキストの高さ
        private const double CST_HEIGHT_SQ_CONTENT = 156.0;   // 小問一マスの高さ
        private const double CST_HEIGHT_SCORE_1 = 204.0;    // 得点タイトルの高さ
        /// <summary>
        /// Bar graph cell widths: 29 matches a 28-wide header cell plus its 1-unit right line. The
        /// first subquestion bar takes 30 because it also draws a left line. CST_WIDTH_BORDER_1 is
        /// also the width of the score title.
        /// </summary>
        private const double CST_WIDTH_BORDER_1 = 29.0;
        private const double CST_WIDTH_BORDER_2 = 30.0;
        /// <summary>
        /// Height of every bar graph cell. AddGraphAreaBar scales its bar and markers to 95% of it,
        /// and AddGraphAreaBarABC splits all of it.
        /// </summary>
        private const double CST_HEIGHT_BORDER_1 = 130.0;
        private const double CST_WIDTH_SCORE_1 = 28.0;
        private const double CST_HEIGHT_SCORE_2 = 16.0;

        /// <summary>
        /// The large-question area has at least this many columns. ReDisplay pads the grid column
        /// count to it, and the header and the bar graph add empty or hidden filler columns up to
        /// it.
        /// </summary>
        private const int CST_MIN_LQ_ELEMENT = 8;                       // 大問最低個数

        private const string CST_LARAGE_QUESTION_TITLE  = "大問別得点率";
        private const string CST_VIEW_POINT_TITLE       = "観点別得点率";
        private const string CST_SCORE_TITLE            = "得点";

        private const string CST_VIEW_POINT_FIELD1 = "知識・技能";
        private const string CST_VIEW_POINT_FIELD2 = "思考・判断・表現";
        private const string CST_VIEW_POINT_FIELD3 = "主体的に学習に取り込む態度";

        /// <summary>
        /// CST_START_COLUMN_NO_QUESTION is the index from which the persons-number and average
        /// grids drop every column before rebuilding. Being 0, it makes them drop all columns.
        /// </summary>
        private const int CST_START_COLUMN_NO_QUESTION  = 0;
        private const int CST_START_COLUMN_NO_LARGEQUESTION = 0;
        private const int CST_START_COLUMN_NO_VIEWPOINT = 0;
        private const int CST_START_COLUMN_NO_SCORE     = 0;

        /// <summary>
        /// Each prefix plus an index formatted with "0##" names both a DataTable column and the
        /// Binding path of the matching grid column. Tables, grid columns and the load methods must
        /// build names with the same prefix and format, or the cells find no value.
        /// </summary>
        private const string CST_DATA_COLUMN_QUESTION_HEADER_PREFIX         = "SQColumn";
        private const string CST_DATA_COLUMN_LARGEQUESTION_HEADER_PREFIX    = "LGColumn";
        private const string CST_DATA_COLUMN_VIEWPOINT_HEADER_PREFIX        = "VPColumn";
        private const string CST_DATA_COLUMN_SCORE_HEADER_PREFIX            = "SCColumn";

        // データグリッドの「大問一列目」の段開始位置
        private const int CST_DELETE_START_COLUMN_NO_QUESTION   = 4;
        // 不正データ
        private const int CST_INVALID_DATA = -1;
        /// <summary>
        /// Marks a missing value in the double lists, as CST_INVALID_DATA does for the int lists.
        /// It is compared by exact equality; bars get no height for it and the average grid shows
        /// "-".
        /// </summary>
        private const double CST_INVALID_DATA_DOUBLE = -1.0;
        #endregion

        #region 変数
        //親ビュー
        private SubquestionSpreadsheetBase _parent;

        // 表示用データ
        private SubQuestionSpreadsheetInput _subQuestionSpreadsheetInput;
        // 画面表示用モデル
        private Lorrelix.Model.CurrentTargetModel _currentTargetModel;
        // 内部DataTable
        private System.Data.DataTable _questionDataTable;
        /// <summary>
        /// The three tables are rebuilt on every ReDisplay with columns sized to the current data.
        /// _personsNumberDataTable gets one row per mark kind (three rows), and _averageDataTable
        /// gets four rows.
        /// </summary>
        private System.Data.DataTable _personsNumberDataTable;
        private System.Data.DataTable _averageDataTable;
        // スクロールコントロール
        private DataGridScrollSynchronizer _scrollSynchronizer;
        #endregion

        #region
        // コンストラクタ
        public SubquestionSpreadsheetClass(SubquestionSpreadsheetBase parent)
        {
            // The constructor only keeps the parent view and the shared CurrentTargetModel
            // instance. Nothing is drawn here; the first display happens in UserControl_Loaded.
            InitializeComponent();

            _parent = parent;

            //モデル
            Lorrelix.Model.CurrentTargetModel currentTargetModel;
            currentTargetModel = Lorrelix.Model.CurrentTargetModel.Instance;
            this._currentTargetModel = currentTargetModel;
        }

        /// <summary>
        /// 再表示
        /// </summary>
        public void ReDisplay()
        {
            //データグリッドクリア
            dgvQuestion.DataContext = null;
            // ReDisplay redraws from scratch. The grids are unbound and the graph and header
            // panels emptied first, so an early return below leaves an empty view instead of
            // content from the previous target, and no grid stays bound while its columns are
            // rebuilt.
            dgvPersonsNumber.DataContext = null;
            dgvAverage.DataContext = null;
            // グラフクリア
            stkBarGraph.Children.Clear();

            //ヘッダークリア
            stkHeader.Children.Clear();

            //対象を取得
            int grade = _currentTargetModel.Grade;
            // Grade comes from the shared model and the rest from the parent's
            // ParameterSubquestionSpreadsheet. These values are read again on each call, so a
            // redisplay picks up changed selections.
            string className = _parent.ParameterSubquestionSpreadsheet.TargetClass;
            int materialNo = _parent.ParameterSubquestionSpreadsheet.MaterialNo;
            string printCodeS = _parent.ParameterSubquestionSpreadsheet.PrintCodeS;

            string printCodeB = _parent.ParameterSubquestionSpreadsheet.PrintCodeB;

            bool prefectureAverage = _parent.ParameterSubquestionSpreadsheet.DisplayPrefectureAverage;
            bool nationwideAverage = _parent.ParameterSubquestionSpreadsheet.DisplayNationwideAverage;

            // 集計処理
            LoadAggregateQuestionData(grade, className, materialNo, printCodeS, printCodeB);

            // ヘッダー問題項目描画
            MakeHeaderQuestion(stkHeader, materialNo);

            // With no subquestions, nothing past the header is built. MakeHeaderQuestion has
            // already cleared the header and returned early, so the whole view stays empty.
            if (_subQuestionSpreadsheetInput.SubSubQuestionAttrInfo.Count <= 0)
            {
                return;
            }

            int sqCount = _subQuestionSpreadsheetInput.SubSubQuestionAttrInfo.Count;     // 小問の数
            int lqCount = _subQuestionSpreadsheetInput.LargeLargeQuestionAttrInfo.Count; // 大問の数
            // The large-question count is raised to CST_MIN_LQ_ELEMENT for the tables and grid
            // columns. For example, 5 large questions give 8 columns with the last 3 blank, while
            // 10 stay 10. The header and graph builders read the raw count again and add their own
            // filler.
            if (lqCount <= CST_MIN_LQ_ELEMENT)
            {
                lqCount = CST_MIN_LQ_ELEMENT;
            }
            int vpCount = _subQuestionSpreadsheetInput.ViewViewpointAttrInfo.Count; // 観点の数
            // The viewpoint column count does not follow ViewViewpointAttrInfo.Count. It is 3 when
            // materialNo is 2 and 2 otherwise, matching the two or three viewpoint cells the
            // header and graph draw.
            if (materialNo == 2)
            {
                vpCount = 3;
            }
            else
            {
                vpCount = 2;
            }

            int scCount = _subQuestionSpreadsheetInput.ScoreScoreAttrInfo.Count;        // 得点の数

            // 表示用データテーブル処理
            _questionDataTable = MakeDataTableForQuestion(sqCount, lqCount, vpCount, scCount);
            // Each table is created before its header and load step, because the load methods
            // write into the table fields by column name. The same four counts go to the table and
            // to its grid, so names and bindings match.
            MakeHeaderForQuestionGrid(sqCount, lqCount, vpCount, scCount);
            LoadDataToQuestionDatatable(materialNo);

            _personsNumberDataTable = MakeDataTableForPersonsNumber(sqCount, lqCount, vpCount, scCount);
            MakeHeaderForPersonsNumberGrid(sqCount, lqCount, vpCount, scCount);
            LoadDataToPersonsNumberDatatable(materialNo);

            _averageDataTable = MakeDataTableForAverage(sqCount, lqCount, vpCount, scCount);
            MakeHeaderForAveragerGrid(sqCount, lqCount, vpCount, scCount);
            LoadDataToAverageDatatable(materialNo, prefectureAverage, nationwideAverage);

            // グラフ処理
            DisplayBarGraph(materialNo, prefectureAverage, nationwideAverage);

            //DataGridに値を設定
            dgvQuestion.DataContext = _questionDataTable;
            // Binding comes last, after every row has been added, so each grid sees only its
            // finished table.
            dgvPersonsNumber.DataContext = _personsNumberDataTable;
            dgvAverage.DataContext = _averageDataTable;
        }
        #endregion

        /// <summary>
        /// 見出しと生徒別・人数・平均の表をエクセル整形コピーする
        /// </summary>
        public void CopyExcel()
        {
            // Passes the header panel and the three grids, as ReDisplay last built them, to
            // Utility.CopyTable.
            Utility.CopyTable(stkHeader, dgvQuestion, dgvPersonsNumber, dgvAverage);
        }

        /// <summary>
        /// 画面表示Loaded時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Init fills the grade and subject labels from the shared model. These labels are set
            // only on load; IsVisibleChanged redraws the tables and graph but not the labels.
            Init();

            // スクロールを同期してくれるクラス
            List<object> dataGrids = new List<object>();
            // Six horizontally scrolling areas are tied together so the header, the three grids,
            // the graph and the bottom scroll area move as one. For the header, graph and bottom
            // area, the scroll viewer's parent is passed rather than the viewer itself.
            dataGrids.Add(scrViewerHeader.Parent);
            dataGrids.Add(dgvQuestion);
            dataGrids.Add(dgvPersonsNumber);
            dataGrids.Add(dgvAverage);
            dataGrids.Add(scrViewerGraph.Parent);
            dataGrids.Add(scrBottom.Parent);
            _scrollSynchronizer = new DataGridScrollSynchronizer(dataGrids, SynchronizeDirection.Horizontal);

            //マウスカーソル変更(待機)
            System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;

            //再描画
            ReDisplay();

            //マウスカーソル変更(通常)
            System.Windows.Input.Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// 再表示される時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to visible on an already loaded control redraws. IsLoaded is false
            // before Loaded, so the first display is left to UserControl_Loaded and does not run
            // twice.
            if((bool)e.NewValue == true && IsLoaded)
            {
                //マウスカーソル変更(待機)
                System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;

                //再描画
                ReDisplay();
                //マウスカーソル変更(通常)
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }

        private void scrViewerHeader_LayoutUpdated(object sender, System.EventArgs e)
        {
            // Sets grdDummy to the width of the header's scrollable content plus the bottom
            // viewer's vertical scroll bar. When the template has no such part, FindName returns
            // null and only the extent is used. This runs on every layout pass of the header, so
            // the width follows the header as it grows.
            ScrollBar verticalScrollBar = (ScrollBar)scrBottom.Template.FindName("PART_VerticalScrollBar", scrBottom);
            grdDummy.Width = scrViewerHeader.ExtentWidth + (verticalScrollBar == null ? 0d : verticalScrollBar.Width);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Init()
        {
            // 学年
            int grade = _currentTargetModel.Grade;
            // Grades outside 1 to 3 show "?年". For example, grade 2 shows "2年".
            if (grade <= 0 || grade > 3)
            {
                txtGrade.Text = "?年";
            }
            else
            {
                txtGrade.Text = grade.ToString() + "年";
            }

            // 教科
            int subjectIdx = _currentTargetModel.Subject - 1;
            // Subject is 1-based in the model but indexes Common.Const.SubjectString from 0, so
            // subject 1 reads entry 0. Any subject outside 1 to 5 shows "??".
            if (subjectIdx < 0 || subjectIdx > 4)
            {
                txtSubject.Text = "??";
            }
            else
            {
                txtSubject.Text = Common.Const.SubjectString[subjectIdx];
            }
        }

        /// <summary>
        /// 表示対象を集計データクラス（SubquestionSpreadsheetBase）から取得(結果：_subQuestionSpreadsheetInput)
        /// </summary>
        /// <param name="grade"></param>
        /// <param name="className"></param>
        /// <param name="materialNo"></param>
        /// <param name="printCodeS"></param>
        /// <param name="printCodeB"></param>
        private void LoadAggregateQuestionData(int grade,
                                                string className,
                                                int materialNo,
                                                string printCodeS,
                                                string printCodeB)
        {
            // Aggregation is always asked to read from the database. Its result replaces
            // _subQuestionSpreadsheetInput, which every later builder reads.
            bool aggregateFromDatabase = true;

            _subQuestionSpreadsheetInput = null;
            _subQuestionSpreadsheetInput = _parent.AggregateQuestionData(aggregateFromDatabase,
                                                                            grade,
                                                                            className,
                                                                            materialNo,
                                                                            printCodeS,
                                                                            printCodeB);
        }

        /// <summary>
        /// 問題項目ヘッダーの生成
        /// </summary>
        /// <param name="stk"></param>
        private void MakeHeaderQuestion(StackPanel stk, int materialNo)
        {
            // The header is one horizontal row of StackPanels in column order: one per
            // subquestion, then the large-question, viewpoint and score blocks, then a spacer.
            stk.Children.Clear();

            // サブ問題のデータがない場合は終了
            if (_subQuestionSpreadsheetInput.SubSubQuestionAttrInfo.Count <= 0)
            {
                return;
            }

            // サブ問題のデータを生成
            foreach (var item in _subQuestionSpreadsheetInput.SubSubQuestionAttrInfo)
            {
                StackPanel sp;

                // Each subquestion contributes one column of six cells; item.Trend becomes the
                // tall vertical content cell.
                sp = CreateHeaderSubQuestion(item.LargeQuestion,
                                                item.MiddleQuestion,
                                                item.SmallQuestion,
                                                item.Trend,
                                                item.Score,
                                                item.View);
                stk.Children.Add(sp);
            }

            // 大問のデータを生成
            stk.Children.Add(CreateHeaderLargeQuestion());
            stk.Children.Add(CreateHeaderViewpoint(materialNo));
            stk.Children.Add(CreateHeaderScore());
            ScrollBar verticalScrollBar = (ScrollBar)scrBottom.Template.FindName("PART_VerticalScrollBar", scrBottom);
            // The trailing Label is one unit wider than the bottom viewer's vertical scroll bar
            // and adds that width to the header's extent. Width is read without a null check, so
            // scrBottom's template must contain PART_VerticalScrollBar here.
            stk.Children.Add(new Label { Width = verticalScrollBar.Width + 1 });
        }

        /// <summary>
        /// バーグラフの生成
        /// </summary>
        /// <param name="materialNo"></param>
        /// <param name="prefectureAverage"></param>
        /// <param name="nationwideAverage"></param>
        private void DisplayBarGraph(int materialNo, bool prefectureAverage, bool nationwideAverage)
        {
            stkBarGraph.Children.Clear();

            // Bars are added to stkBarGraph in the same column order as the header and grids.
            // Counts are read again from the input, so the large-question count here is the raw
            // one and the filler is added further down.
            int sqCount    = _subQuestionSpreadsheetInput.SubSubQuestionAttrInfo.Count;     // 小問の数
            int lqCount    = _subQuestionSpreadsheetInput.LargeLargeQuestionAttrInfo.Count; // 大問の数
            int scCount    = _subQuestionSpreadsheetInput.ScoreScoreAttrInfo.Count;         // 得点の数

            double widthBorderSQLQ      = CST_WIDTH_BORDER_1;
            double height   = CST_HEIGHT_BORDER_1;

            // Only the first subquestion bar is 30 wide with a full border. Every later bar is 29
            // wide with no left line, so neighbouring bars share one line; with 3 subquestions the
            // widths run 30, 29, 29.
            bool borderCornerLeft = true;

            for (int i = 0; i < sqCount; i++)
            {
                double widthBorder;
                Thickness thickness;
                if (borderCornerLeft == true)
                {
                    thickness = new Thickness(1, 1, 1, 1);
                    widthBorder = CST_WIDTH_BORDER_2;
                    borderCornerLeft = false;
                }
                else
                {
                    thickness = new Thickness(0, 1, 1, 1);
                    widthBorder = CST_WIDTH_BORDER_1;
                }

                AddGraphAreaBar(widthBorder, height, thickness, _subQuestionSpreadsheetInput.SubBarGraphInfos[i].ClassScoreRate,
                                                                _subQuestionSpreadsheetInput.SubBarGraphInfos[i].SchoolScoreRateAverage,
                                                                _subQuestionSpreadsheetInput.SubBarGraphInfos[i].PrefecturalScoreRateAverage,
                                                                _subQuestionSpreadsheetInput.SubBarGraphInfos[i].NationalScoreRateAverage,
                                                                prefectureAverage,
                                                                nationwideAverage);
            }
            // Large-question bars use the raw count, so LargeBarGraphInfos must hold at least that
            // many entries.
            for (int i = 0; i < lqCount; i++)
            {
                Thickness thickness = new Thickness(0, 1, 1, 1);
                AddGraphAreaBar(widthBorderSQLQ, height, thickness, _subQuestionSpreadsheetInput.LargeBarGraphInfos[i].ClassScoreRate,
                                                                    _subQuestionSpreadsheetInput.LargeBarGraphInfos[i].SchoolScoreRateAverage,
                                                                    _subQuestionSpreadsheetInput.LargeBarGraphInfos[i].PrefecturalScoreRateAverage,
                                                                    _subQuestionSpreadsheetInput.LargeBarGraphInfos[i].NationalScoreRateAverage,
                                                                    prefectureAverage,
                                                                    nationwideAverage);
            }
            // 大問が8個に満たない場合はダミーのバーグラフを追加
            if (lqCount < CST_MIN_LQ_ELEMENT)
            {
                // Filler bars carry the invalid marker and visible false, so they keep their frame
                // but show no bar or markers. With 5 large questions, 3 fillers follow and give 8
                // columns, like the header and the grids.
                for (int i = 0; i < (CST_MIN_LQ_ELEMENT - lqCount); i++)
                {
                    Thickness thickness = new Thickness(0, 1, 1, 1);
                    AddGraphAreaBar(widthBorderSQLQ, height, thickness, CST_INVALID_DATA_DOUBLE,
                                                                        CST_INVALID_DATA_DOUBLE,
                                                                        CST_INVALID_DATA_DOUBLE,
                                                                        CST_INVALID_DATA_DOUBLE,
                                                                        prefectureAverage,
                                                                        nationwideAverage,
                                                                        false);
                }
            }
            // Exactly two viewpoint bars are drawn, from ViewBarGraphInfos[0] and [1]. When
            // materialNo is 2, the third viewpoint is drawn as an A/B/C stack instead of a bar.
            for (int i = 0; i < 2; i++)
            {
                Thickness thickness = new Thickness(0, 1, 1, 1);
                AddGraphAreaBar(widthBorderSQLQ, height, thickness, _subQuestionSpreadsheetInput.ViewBarGraphInfos[i].ClassScoreRate,
                                                                    _subQuestionSpreadsheetInput.ViewBarGraphInfos[i].SchoolScoreRateAverage,
                                                                    _subQuestionSpreadsheetInput.ViewBarGraphInfos[i].PrefecturalScoreRateAverage,
                                                                    _subQuestionSpreadsheetInput.ViewBarGraphInfos[i].NationalScoreRateAverage,
                                                                    prefectureAverage,
                                                                    nationwideAverage);
            }
            // Reads ViewBarGraphInfos[2], so that list needs three entries whenever materialNo is
            // 2.
            if (materialNo == 2)
            {
                Thickness thickness = new Thickness(0, 1, 1, 1);
                AddGraphAreaBarABC(widthBorderSQLQ, height, thickness, _subQuestionSpreadsheetInput.ViewBarGraphInfos[2].AttitudeRateA,
                                                                        _subQuestionSpreadsheetInput.ViewBarGraphInfos[2].AttitudeRateB,
                                                                        _subQuestionSpreadsheetInput.ViewBarGraphInfos[2].AttitudeRateC);
            }
            // Score bars close the row; their count comes from ScoreScoreAttrInfo, the same count
            // given to the grids.
            for (int i = 0; i < scCount; i++)
            {
                Thickness thickness = new Thickness(0, 1, 1, 1);
                AddGraphAreaBar(widthBorderSQLQ, height, thickness, _subQuestionSpreadsheetInput.ScoreBarGraphInfos[i].ClassScoreRate,
                                                                    _subQuestionSpreadsheetInput.ScoreBarGraphInfos[i].SchoolScoreRateAverage,
                                                                    _subQuestionSpreadsheetInput.ScoreBarGraphInfos[i].PrefecturalScoreRateAverage,
                                                                    _subQuestionSpreadsheetInput.ScoreBarGraphInfos[i].NationalScoreRateAverage,
                                                                    prefectureAverage,
                                                                    nationwideAverage);
            }
        }

        /// <summary>
        /// 小問領域：バーグラフを生成する
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="thickness"></param>
        private void AddGraphAreaBar(double width,
                                        double height,
                                        Thickness thickness,
                                        double classVal,
                                        double schoolVal,
                                        double prefectureVal,
                                        double nationwideVal,
                                        bool prefectureAverage,
                                        bool nationwideAverage,
                                        bool visible = true)
        {
            // AddGraphAreaBar stacks a framed box, a gray bar and three bottom-aligned markers in
            // one Grid cell. The bar's height is the class rate, and bottom margins lift the
            // markers to the school, prefecture and nation rates. All values are percentages of
            // 95% of the cell height.
            Grid grid = new Grid();
            grid.Width = width;
            grid.Height = height;

            // 都道府県・国を表示しない場合は記号を下げておいて表示しない
            if (prefectureAverage == false)
            {
                // Hidden averages are set to -20 rather than to the invalid marker, so the formula
                // below still runs and gives a negative margin. With height 130, 130 × 0.95 ×
                // (-0.2) = -24.7, which places the marker below the cell's bottom edge.
                prefectureVal = -20;
            }
            if (nationwideAverage == false)
            {
                nationwideVal = -20;
            }

            // Scales 100% to 95% of the cell, leaving room at the top; with height 130, a full
            // rate reaches 123.5.
            double factor = 0.95;

            // 学校
            TextBlock textBlock1 = new TextBlock();
            textBlock1.Name = "tbSchool";
            textBlock1.Text = "◇";
            textBlock1.FontSize = CST_FONT_SIZE_BAR_SCHOOL;
            textBlock1.VerticalAlignment = VerticalAlignment.Bottom;
            textBlock1.HorizontalAlignment = HorizontalAlignment.Center;
            textBlock1.TextAlignment = TextAlignment.Center;
            double margin;
            // The marker's lift is the rate's share of the scaled height. A school rate of 80 in a
            // 130-high cell gives 130 × 0.95 × 0.8 = 98.8, while the invalid marker -1.0 leaves
            // the marker at the bottom.
            if (schoolVal != CST_INVALID_DATA_DOUBLE)
            {
                margin = height * factor * (schoolVal / 100);
            }
            else
            {
                margin = 0;
            }
            textBlock1.Margin = new Thickness(0, 0, 0, margin);
            // 都道府県
            TextBlock textBlock2 = new TextBlock();
            textBlock2.Name = "tbPrefecture";
            textBlock2.Text = "〇";
            textBlock2.FontSize = CST_FONT_SIZE_BAR_PREFECTURE;
            textBlock2.VerticalAlignment = VerticalAlignment.Bottom;
            textBlock2.HorizontalAlignment = HorizontalAlignment.Center;
            textBlock2.TextAlignment = TextAlignment.Center;
            if (prefectureVal != CST_INVALID_DATA_DOUBLE)
            {
                margin = height * factor * (prefectureVal / 100);
            }
            else
            {
                margin = 0;
            }
            textBlock2.Margin = new Thickness(0, 0, 0, margin);
            // 国
            TextBlock textBlock3 = new TextBlock();
            textBlock3.Name = "tbNationwide";
            textBlock3.Text = "★";
            textBlock3.FontSize = CST_FONT_SIZE_BAR_NATIONWIDE;
            textBlock3.VerticalAlignment = VerticalAlignment.Bottom;
            textBlock3.HorizontalAlignment = HorizontalAlignment.Center;
            textBlock3.TextAlignment = TextAlignment.Center;
            if (nationwideVal != CST_INVALID_DATA_DOUBLE)
            {
                margin = height * factor * (nationwideVal / 100);
            }
            else
            {
                margin = 0;
            }
            textBlock3.Margin = new Thickness(0, 0, 0, margin);

            // バー見た目
            Border border = new Border();
            border.Name = "border";
            border.Width = width;
            border.Height = height;
            border.BorderBrush = System.Windows.Media.Brushes.Black;
            border.BorderThickness = thickness;
            Border border2 = new Border();
            border2.VerticalAlignment = VerticalAlignment.Bottom;
            // The bar is two thirds of the cell, cut to a whole number, so 29 gives 19 and 30
            // gives 20. It is centered because an explicit Width with the default stretch
            // alignment centers the element.
            border2.Width = (int)(width * 2 / 3);

            double height2;
            if (classVal != CST_INVALID_DATA_DOUBLE)
            {
                // A class rate of 50 in a 130-high cell gives 61.75; invalid data gives 0.
                height2 = height * factor * (classVal / 100);
            }
            else
            {
                height2 = 0;
            }
            // 得点率が１点未満でも細く表示されるように
            if (height2 < 1)
            {
                // A rate of 0.5 gives 0.6175 and is raised to 1 here, as is the 0 from missing
                // data.
                height2 = 1;
            }
            border2.Height = height2;
            border2.Background = System.Windows.Media.Brushes.LightGray;
            border2.BorderBrush = System.Windows.Media.Brushes.Black;
            border2.BorderThickness = new Thickness(1, 1, 1, 0);
            border.Child = border2;

            grid.Children.Add(border);
            grid.Children.Add(textBlock1);
            grid.Children.Add(textBlock2);
            grid.Children.Add(textBlock3);
            // visible false hides the bar and the markers but keeps the framed border, so filler
            // columns still draw their lines. Hidden, unlike Collapsed, keeps each element's
            // layout space.
            if (visible == false)
            {
                textBlock1.Visibility = System.Windows.Visibility.Hidden;
                textBlock2.Visibility = System.Windows.Visibility.Hidden;
                textBlock3.Visibility = System.Windows.Visibility.Hidden;
                border2.Visibility = System.Windows.Visibility.Hidden;
            }

            // StackPanelに追加
            stkBarGraph.Children.Add(grid);
        }

        /// <summary>
        /// 小問領域：バーグラフを生成する
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="thickness"></param>
        private void AddGraphAreaBarABC(double width,
                                        double height,
                                        Thickness thickness,
                                        double aVal,
                                        double bVal,
                                        double cVal,
                                        bool visible = true)
        {
            // AddGraphAreaBarABC splits the cell height from the top into A, B and C segments.
            // Each segment is labelled and 4/5 of the cell wide, and segments with no height are
            // not added.
            Grid grid = new Grid();
            grid.Width = width;
            grid.Height = height;

            // バー見た目
            Border border = new Border();
            border.Width = width;
            border.Height = height;
            border.BorderBrush = System.Windows.Media.Brushes.Black;
            border.BorderThickness = thickness;

            // A-得点率のabc評価を考慮する
            int colWidth = (int)(width * 4 / 5);
            // A and B take their rate's share of the full height, with no 95% factor. C takes
            // whatever is left, so cVal only decides whether C appears. For example, aVal 30 and
            // bVal 50 in a 130-high cell give 39, 65 and 26, and colWidth is (int)(29 × 4 / 5) =
            // 23.
            double heightA, heightB, heightC;

            if (aVal != CST_INVALID_DATA_DOUBLE)
            {
                heightA = height * (aVal / 100);
            }
            else
            {
                heightA = 0;
            }

            if (bVal != CST_INVALID_DATA_DOUBLE)
            {
                heightB = height * (bVal / 100);
            }
            else
            {
                heightB = 0;
            }
            if (cVal != CST_INVALID_DATA_DOUBLE)
            {
                // If A and B already fill or exceed the cell, heightC is zero or negative, and the
                // C segment is skipped by the checks below.
                heightC = height - heightA - heightB;
            }
            else
            {
                heightC = 0;
            }

            Thickness thicknessA = new Thickness(1, 1, 1, 1);
            Thickness thicknessBC = new Thickness(1, 0, 1, 1);
            // The first segment drawn gets a top line. Later ones omit it because the segment
            // above already drew its bottom line there, so with A missing, B becomes first and
            // gets the full border.
            bool firstFlag = true;

            TextBlock textBlockA = new TextBlock();
            Border borderA = new Border();
            if (heightA > 0)
            {
                textBlockA.Text = "A";
                textBlockA.FontSize = CST_FONT_SIZE_BAR_A;
                textBlockA.VerticalAlignment = VerticalAlignment.Top;
                textBlockA.HorizontalAlignment = HorizontalAlignment.Center;
                textBlockA.TextAlignment = TextAlignment.Center;

                borderA.Name = "barA";
                borderA.VerticalAlignment = VerticalAlignment.Top;
                borderA.Width = colWidth;
                borderA.Height = heightA;
                borderA.Margin = new Thickness(0, 0, 0, 0);
                borderA.Background = System.Windows.Media.Brushes.WhiteSmoke;
                borderA.BorderBrush = System.Windows.Media.Brushes.Black;
                if (firstFlag == true)
                {
                    borderA.BorderThickness = thicknessA;
                    firstFlag = false;
                }
                else
                {
                    borderA.BorderThickness = thicknessBC;
                }
                borderA.Child = textBlockA;
            }

            TextBlock textBlockB = new TextBlock();
            Border borderB = new Border();
            if (heightB > 0)
            {
                textBlockB.Text = "B";
                textBlockB.FontSize = CST_FONT_SIZE_BAR_B;
                textBlockB.VerticalAlignment = VerticalAlignment.Top;
                textBlockB.HorizontalAlignment = HorizontalAlignment.Center;
                textBlockB.TextAlignment = TextAlignment.Center;

                borderB.Name = "barB";
                borderB.VerticalAlignment = VerticalAlignment.Top;
                borderB.Width = colWidth;
                borderB.Height = heightB;
                // Segments are placed by top margins equal to the heights above them: B starts at
                // heightA and C at heightA + heightB. With heights 39 and 65, C starts at 104.
                borderB.Margin = new Thickness(0, heightA, 0, 0);
                borderB.Background = System.Windows.Media.Brushes.WhiteSmoke;
                borderB.BorderBrush = System.Windows.Media.Brushes.Black;
                if (firstFlag == true)
                {
                    borderB.BorderThickness = thicknessA;
                    firstFlag = false;
                }
                else
                {
                    borderB.BorderThickness = thicknessBC;
                }
                borderB.Child = textBlockB;
            }

            TextBlock textBlockC = new TextBlock();
            Border borderC = new Border();
            if (heightC > 0)
            {
                textBlockC.Text = "C";
                textBlockC.FontSize = CST_FONT_SIZE_BAR_C;
                textBlockC.VerticalAlignment = VerticalAlignment.Top;
                textBlockC.HorizontalAlignment = HorizontalAlignment.Center;
                textBlockC.TextAlignment = TextAlignment.Center;

                borderC.Name = "barC";
                borderC.VerticalAlignment = VerticalAlignment.Top;
                borderC.Width = colWidth;
                borderC.Height = heightC;
                borderC.Margin = new Thickness(0, heightA + heightB, 0, 0);
                borderC.Background = System.Windows.Media.Brushes.WhiteSmoke;
                borderC.BorderBrush = System.Windows.Media.Brushes.Black;
                if (firstFlag == true)
                {
                    borderC.BorderThickness = thicknessA;
                    firstFlag = false;
                }
                else
                {
                    borderC.BorderThickness = thicknessBC;
                }
                borderC.Child = textBlockC;
            }

            // The outer frame is added first so the segments draw over it.
            grid.Children.Add(border);
            if (heightA > 0)
            {
                grid.Children.Add(borderA);
            }
            if (heightB > 0)
            {
                grid.Children.Add(borderB);
            }
            if (heightC > 0)
            {
                grid.Children.Add(borderC);
            }
            // visible false hides the segments and their letters but keeps the outer frame.
            if (visible == false)
            {
                textBlockA.Visibility = System.Windows.Visibility.Hidden;
                textBlockB.Visibility = System.Windows.Visibility.Hidden;
                textBlockC.Visibility = System.Windows.Visibility.Hidden;
                borderA.Visibility = System.Windows.Visibility.Hidden;
                borderB.Visibility = System.Windows.Visibility.Hidden;
                borderC.Visibility = System.Windows.Visibility.Hidden;
            }

            // StackPanelに追加
            stkBarGraph.Children.Add(grid);
        }

        /// <summary>
        /// 小問領域：ヘッダーを作成する
        /// </summary>
        /// <param name="lq"></param>
        /// <param name="mq"></param>
        /// <param name="sq"></param>
        /// <param name="content"></param>
        /// <param name="score"></param>
        /// <param name="view"></param>
        /// <returns></returns>
        private StackPanel CreateHeaderSubQuestion(string lq, string mq, string sq, string content, string score, string view)
        {
            // Six cells are stacked top to bottom: large, middle and small question numbers, the
            // 156-high vertical content cell, the right-aligned score and the view. Only the first
            // cell has a top line, so the column is 18 + 17 + 17 + 157 + 17 + 17 = 243 high. That
            // is the same total as the large-question, viewpoint and score blocks, which keeps
            // their bottoms level.
            StackPanel sp = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(0),
                Children =
                {
                    CreateBorderText("0,1,1,1", Colors.Black, lq, CST_WIDTH_SQ_1, CST_HEIGHT_SQ_1, false),
                    CreateBorderText("0,0,1,1", Colors.Black, mq, CST_WIDTH_SQ_1, CST_HEIGHT_SQ_1, false),
                    CreateBorderText("0,0,1,1", Colors.Black, sq, CST_WIDTH_SQ_1, CST_HEIGHT_SQ_1, false),
                    CreateBorderText("0,0,1,1", Colors.Black, content, CST_WIDTH_SQ_1, CST_HEIGHT_SQ_CONTENT, false, true),
                    CreateBorderText("0,0,1,1", Colors.Black, score, CST_WIDTH_SQ_1, CST_HEIGHT_SQ_1, true),
                    CreateBorderText("0,0,1,1", Colors.Black, view, CST_WIDTH_SQ_1, CST_HEIGHT_SQ_1, false),
                }
            };
            return sp;
        }

        /// <summary>
        /// 大問領域：ヘッダーを作成する
        /// </summary>
        /// <returns></returns>
        private StackPanel CreateHeaderLargeQuestion()
        {
            // The large-question block is a title over one horizontal row of columns, one per
            // LargeLargeQuestionAttrInfo entry; the view cell of each column shows "-".
            int lqCount = _subQuestionSpreadsheetInput.LargeLargeQuestionAttrInfo.Count; // 大問の数

            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Vertical;
            sp.Margin = new Thickness(0);

            // 一行目(タイトル)
            sp.Children.Add(CreateHeaderLargeQuestionTitle());

            // 二行目以降(大問データ)
            StackPanel sp2 = new StackPanel();
            sp2.Orientation = Orientation.Horizontal;
            sp2.Margin = new Thickness(0);
            // 値1
            foreach (var item in _subQuestionSpreadsheetInput.LargeLargeQuestionAttrInfo)
            {
                sp2.Children.Add(CreateHeaderLargeQuestionValue(item.LargeQuestion, item.Summary, item.Score, "-"));
            }
            // Pads with empty columns up to CST_MIN_LQ_ELEMENT, matching the 8 grid columns and
            // the filler bars. Nine or more entries get no padding.
            if (lqCount < CST_MIN_LQ_ELEMENT)
            {
                for (int i = 0; i < (CST_MIN_LQ_ELEMENT - lqCount); i++)
                {
                    sp2.Children.Add(CreateHeaderLargeQuestionValue(string.Empty, string.Empty, string.Empty, string.Empty));
                }
            }
            sp.Children.Add(sp2);

            return sp;
        }

        /// <summary>
        /// 観点別得点率領域：ヘッダーを作成する
        /// </summary>
        /// <returns></returns>
        private StackPanel CreateHeaderViewpoint(int materialNo)
        {
            // Viewpoint values need at least two entries. Otherwise two empty columns, or three
            // when materialNo is 2, keep the row as wide as the title.
            StackPanel sp = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(0),
                Children =
                {
                    CreateHeaderViewpointTitle(materialNo)
                }
            };

            StackPanel sp2 = new StackPanel();
            sp2.Orientation = Orientation.Horizontal;
            sp2.Margin = new Thickness(0);
            // 「知識」「思考」「態度」値1
            if(_subQuestionSpreadsheetInput.ViewViewpointAttrInfo.Count >= 2 )
            {
                // Entries 0 and 1 are shown with right-aligned scores. A third entry is shown only
                // when materialNo is 2 and the entry exists, with its score centered instead.
                var v = _subQuestionSpreadsheetInput.ViewViewpointAttrInfo[0];
                sp2.Children.Add(CreateHeaderViewpointValue(v.Summary, v.Score, "-"));
                v = _subQuestionSpreadsheetInput.ViewViewpointAttrInfo[1];
                sp2.Children.Add(CreateHeaderViewpointValue(v.Summary, v.Score, "-"));
                if (materialNo == 2 && _subQuestionSpreadsheetInput.ViewViewpointAttrInfo.Count >= 3)
                {
                    v = _subQuestionSpreadsheetInput.ViewViewpointAttrInfo[2];
                    sp2.Children.Add(CreateHeaderViewpointValue(v.Summary, v.Score, "-", false));
                }
            }
            else
            {
                sp2.Children.Add(CreateHeaderViewpointValue(string.Empty, string.Empty, string.Empty));
                sp2.Children.Add(CreateHeaderViewpointValue(string.Empty, string.Empty, string.Empty));
                if (materialNo == 2)
                {
                    sp2.Children.Add(CreateHeaderViewpointValue(string.Empty, string.Empty, string.Empty));
                }
            }
            sp.Children.Add(sp2);
            return sp;
        }

        /// <summary>
        /// 得点領域：ヘッダーを作成する
        /// </summary>
        /// <returns></returns>
        private StackPanel CreateHeaderScore()
        {
            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Vertical;
            sp.Margin = new Thickness(0);

            sp.Children.Add(CreateHeaderScoreTitle());

            // A score value is shown only when ScoreScoreAttrInfo holds exactly one entry, with
            // its score centered. Any other count shows one empty column, so this header block is
            // one column wide either way.
            if (_subQuestionSpreadsheetInput.ScoreScoreAttrInfo.Count == 1)
            {
                var v = _subQuestionSpreadsheetInput.ScoreScoreAttrInfo[0];
                sp.Children.Add(CreateHeaderScoreValue(v.Score, "-", false));
            }
            else
            {
                sp.Children.Add(CreateHeaderScoreValue(string.Empty, string.Empty));
            }
            return sp;
        }

        /// <summary>
        /// 大問表示領域：タイトルを作成する
        /// </summary>
        /// <returns></returns>
        private StackPanel CreateHeaderLargeQuestionTitle()
        {
            StackPanel sp = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(0)
            };

            // タイトル
            TextBlock txtBlock = new TextBlock();
            txtBlock.Text = CST_LARAGE_QUESTION_TITLE;
            txtBlock.VerticalAlignment = VerticalAlignment.Center;
            txtBlock.HorizontalAlignment = HorizontalAlignment.Center;
            txtBlock.TextAlignment = TextAlignment.Center;

            // 枠(タイトル部分)
            Border border = new Border();
            // Height 35 includes the top and bottom lines; with three 17-high value cells and the
            // 157-high summary, the block reaches 243, like the subquestion columns. No Width is
            // set, so the title spans the row of large-question columns below it.
            border.Height = 35;
            border.BorderBrush = new SolidColorBrush(Colors.Black);
            border.BorderThickness = new Thickness(0, 1, 1, 1);
            border.Child = txtBlock;

            sp.Children.Add(border);

            return sp;
        }

        /// <summary>
        /// 大問表示領域：値を作成する
        /// </summary>
        /// <returns></returns>
        private StackPanel CreateHeaderLargeQuestionValue(string lq, string summary, string score, string view)
        {
            StackPanel sp = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(0),
                Children =
                {
                    CreateBorderText("0,0,1,1", Colors.Black, lq, CST_WIDTH_LQ_1, CST_HEIGHT_LQ_1, false),
                    CreateBorderText("0,0,1,1", Colors.Black, summary, CST_WIDTH_LQ_1, CST_HEIGHT_SQ_CONTENT, false, true),
                    CreateBorderText("0,0,1,1", Colors.Black, score, CST_WIDTH_LQ_1, CST_HEIGHT_LQ_1, true),
                    CreateBorderText("0,0,1,1", Colors.Black, view, CST_WIDTH_LQ_1, CST_HEIGHT_LQ_1, false)
                }
            };

            return sp;
        }

        /// <summary>
        /// 観点別得点率領域：タイトルを作成する
        /// </summary>
        /// <returns></returns>
        private StackPanel CreateHeaderViewpointTitle(int materialNo)
        {
            StackPanel sp = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(0)
            };

            // colCount is the number of viewpoint columns and colWidth is the total of their
            // 1-unit right lines. Both grow from 2 to 3 when materialNo is 2.
            int colCount = 2;
            int colWidth = 2;

            // 作文の場合の調整 作文の時には観点別は３項目
            if (materialNo == 2)
            {
                colCount++;
                colWidth++;
            }

            // タイトル
            TextBlock txtBlock = new TextBlock();
            txtBlock.Text = CST_VIEW_POINT_TITLE;
            txtBlock.VerticalAlignment = VerticalAlignment.Center;
            txtBlock.HorizontalAlignment = HorizontalAlignment.Center;
            txtBlock.TextAlignment = TextAlignment.Center;
            txtBlock.TextWrapping = TextWrapping.WrapWithOverflow;

            // 枠(タイトル部分)
            Border border = new Border();
            border.Height = 52;
            // The title's width equals its value columns: 28 × 2 + 2 = 58 for two 29-wide cells,
            // or 28 × 3 + 3 = 87 for three. Height 52 plus 157 + 17 + 17 gives the common 243.
            border.Width = (CST_WIDTH_VP_1 * colCount) + colWidth;
            border.BorderBrush = new SolidColorBrush(Colors.Black);
            border.BorderThickness = new Thickness(0, 1, 1, 1);
            border.Child = txtBlock;

            sp.Children.Add(border);

            return sp;
        }

        /// <summary>
        /// 観点別得点率領域：値を作成する
        /// </summary>
        /// <returns></returns>
        private StackPanel CreateHeaderViewpointValue(string summary, string score, string view, bool scoreAlignment = true)
        {
            StackPanel sp = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(0),
                Children =
                {
                    CreateBorderText("0,0,1,1", Colors.Black, summary, CST_WIDTH_VP_1, CST_HEIGHT_SQ_CONTENT, false, true),
                    CreateBorderText("0,0,1,1", Colors.Black, score, CST_WIDTH_VP_1, CST_HEIGHT_LQ_1, scoreAlignment),
                    CreateBorderText("0,0,1,1", Colors.Black, view, CST_WIDTH_VP_1, CST_HEIGHT_LQ_1, false)
                }
            };

            return sp;
        }

        /// <summary>
        /// 得点領域：タイトルを作成する
        /// </summary>
        /// <returns></returns>
        private StackPanel CreateHeaderScoreTitle()
        {
            StackPanel sp = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(0)
            };

            // タイトル
            TextBlock txtBlock = new TextBlock();
            txtBlock.Text = CST_SCORE_TITLE;
            txtBlock.VerticalAlignment = VerticalAlignment.Center;
            txtBlock.HorizontalAlignment = HorizontalAlignment.Center;
            txtBlock.TextAlignment = TextAlignment.Center;
            txtBlock.TextWrapping = TextWrapping.WrapWithOverflow;

            // 枠(タイトル部分)
            Border border = new Border();
            // 209 plus the two 17-high value cells gives the same 243 as the other header blocks,
            // and width 29 matches one 28-wide score cell with its right line.
            border.Height = 209;
            border.Width = CST_WIDTH_BORDER_1;
            border.BorderBrush = new SolidColorBrush(Colors.Black);
            border.BorderThickness = new Thickness(0, 1, 1, 1);
            border.Child = txtBlock;

            sp.Children.Add(border);

            return sp;
        }

        /// <summary>
        /// 得点領域：値を作成する
        /// </summary>
        /// <returns></returns>
        private StackPanel CreateHeaderScoreValue(string score, string view, bool scoreAlignment = true)
        {
            StackPanel sp = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(0),
                Children =
                {
                    CreateBorderText("0,0,1,1", Colors.Black, score, CST_WIDTH_SCORE_1, CST_HEIGHT_LQ_1, scoreAlignment),
                    CreateBorderText("0,0,1,1", Colors.Black, view, CST_WIDTH_SCORE_1, CST_HEIGHT_LQ_1, false)
                }
            };

            return sp;
        }

        /// <summary>
        /// 枠・文字列・表示位置等を指定して(ボーダー付き)テキストを作成する
        /// </summary>
        /// <param name="borderKind"> 線種類(left,top,right,bottom:0～4,0～4,0～4,0～4) </param>
        /// <param name="color">枠色</param>
        /// <param name="str">文字列</param>
        /// <param name="width">幅</param>
        /// <param name="height">高さ</param>
        /// <param name="alignmentRight">右寄せにする</param>
        /// <returns></returns>
        private Border CreateBorderText(string borderKind, Color color, string str, double width, double height, bool alignmentRight, bool lengthCheck = false)
        {
            // テキスト
            Border border;
            // CreateBorderText wraps one TextBlock of the given size in a Border whose lines come
            // from borderKind. alignmentRight chooses right-aligned over centered text, and
            // lengthCheck turns the text into a vertical column of characters.
            TextBlock txtBlock = new TextBlock();
            txtBlock.Width = width;
            txtBlock.Height = height;
            txtBlock.TextWrapping = TextWrapping.Wrap;
            if (alignmentRight == true)
            {
                txtBlock.TextAlignment = TextAlignment.Right;
            }
            else
            {
                txtBlock.TextAlignment = TextAlignment.Center;
            }

            if (lengthCheck)
            {
                // Fifteen or more characters shrink the font to 8, and more than fifteen also add
                // a tooltip, so exactly 15 characters get the small font but no tooltip. The
                // tooltip holds the same one-character-per-line text. str must not be null here,
                // as Length is read.
                if (str.Length >= 15)
                {
                    txtBlock.FontSize = 8.0;
                }
                string tmpStr = MakeStringForVerticalDisplay(str);
                if (str.Length > 15)
                {
                    txtBlock.ToolTip = tmpStr;
                }
                txtBlock.Text = tmpStr;

            }
            else
            {
                txtBlock.Text = str;
            }
            // 枠
            border = new Border();
            border.BorderBrush = new SolidColorBrush(color);

            // 線をどこに付けるか
            string[] tmp = borderKind.Split(',');

            // borderKind is "left,top,right,bottom", so "0,1,1,1" draws top, right and bottom
            // lines. A part that is not an integer becomes 0, and a string without exactly four
            // parts draws no lines.
            if (tmp.Length == 4)
            {
                if (int.TryParse(tmp[0], out int borderLeft) == false)
                {
                    borderLeft = 0;
                }
                if (int.TryParse(tmp[1], out int borderTop) == false)
                {
                    borderTop = 0;
                }
                if (int.TryParse(tmp[2], out int borderRight) == false)
                {
                    borderRight = 0;
                }
                if (int.TryParse(tmp[3], out int borderBottom) == false)
                {
                    borderBottom = 0;
                }
                border.BorderThickness = new Thickness(borderLeft, borderTop, borderRight, borderBottom);
            }
            else
            {
                border.BorderThickness = new Thickness(0, 0, 0, 0);
            }

            border.Child = txtBlock;

            return border;
        }


        /// <summary>
        /// 文章を上から順に表示させるための漢字を作成する
        /// ※非常に簡易的な処理なので注意
        /// ※句読点などは考慮しない
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private string MakeStringForVerticalDisplay(string str)
        {
            // Puts a line break after each character, including the last: "知識" becomes "知" +
            // "\r\n" + "識" + "\r\n". An empty string returns empty.
            string tmpStr = "";

            for (int i = 0; i < str.Length; i++)
            {
                tmpStr += str[i].ToString();
                tmpStr += "\r\n";
            }

            return tmpStr;
        }

        /// <summary>
        /// 表示データテーブルを生成する
        /// </summary>
        private System.Data.DataTable MakeDataTableForQuestion(int sqNumer, int lqNumber, int vpNumber, int scNumer)
        {
            // The per-student table starts with Gender, No (int) and Name, followed by string
            // columns in the shared order. Every value column defaults to string.Empty, so cells
            // that are never written stay blank rather than null.
            System.Data.DataTable dt = new System.Data.DataTable();

            dt.Columns.Add("Gender", typeof(string));
            dt.Columns.Add("No", typeof(int));
            dt.Columns.Add("Name", typeof(string));

            // 問題文設定
            for (int i = 0; i < sqNumer; i++)
            {
                int idx = i;
                // This name must equal the one MakeHeaderForQuestionGrid binds to and the one
                // LoadDataToQuestionDatatable writes; all three use the prefix plus
                // idx.ToString("0##").
                string tmpStr = CST_DATA_COLUMN_QUESTION_HEADER_PREFIX + idx.ToString("0##");
                System.Data.DataColumn column = new System.Data.DataColumn();
                column.ColumnName = tmpStr;
                column.DataType = typeof(string);
                column.DefaultValue = string.Empty;
                dt.Columns.Add(column);
            }
            for (int i = 0; i < lqNumber; i++)
            {
                int idx = i;
                string tmpStr = CST_DATA_COLUMN_LARGEQUESTION_HEADER_PREFIX + idx.ToString("0##");
                System.Data.DataColumn column = new System.Data.DataColumn();
                column.ColumnName = tmpStr;
                column.DataType = typeof(string);
                column.DefaultValue = string.Empty;
                dt.Columns.Add(column);
            }
            for (int i = 0; i < vpNumber; i++)
            {
                int idx = i;
                string tmpStr = CST_DATA_COLUMN_VIEWPOINT_HEADER_PREFIX + idx.ToString("0##");
                System.Data.DataColumn column = new System.Data.DataColumn();
                column.ColumnName = tmpStr;
                column.DataType = typeof(string);
                column.DefaultValue = string.Empty;
                dt.Columns.Add(column);
            }
            for (int i = 0; i < scNumer; i++)
            {
                int idx = i;
                string tmpStr = CST_DATA_COLUMN_SCORE_HEADER_PREFIX + idx.ToString("0##");
                System.Data.DataColumn column = new System.Data.DataColumn();
                column.ColumnName = tmpStr;
                column.DataType = typeof(string);
                column.DefaultValue = string.Empty;
                dt.Columns.Add(column);
            }

            return dt;
        }

        /// <summary>
        /// 生徒別データグリッドのヘッダを設定
        /// </summary>
        /// <param name="sqNumer">問題数</param>
        /// <param name="lqNumber">大問数</param>
        /// <param name="vpNumber">観点数</param>
        /// <param name="scNumer">得点数</param>
        private void MakeHeaderForQuestionGrid(int sqNumer, int lqNumber, int vpNumber, int scNumer)
        {
            // いったんヘッダーを全部削除する
            int columnsCount = dgvQuestion.Columns.Count;
            // Removes index 3 repeatedly, keeping the first three columns of dgvQuestion and
            // dropping every value column from the previous display. With 20 columns, index 3 is
            // removed 17 times; with fewer than four columns, nothing is removed.
            for (int i = 3; i < columnsCount; i++)
            {
                dgvQuestion.Columns.Remove(dgvQuestion.Columns[3]);
            }

            int alignment;
            // 小問設定
            alignment = 1;
            // Each value column binds to the table column of the same name and gets a one-letter
            // header: a for subquestions, b for large questions, c for viewpoints and d for
            // scores. Every call here centers the cell text.
            for (int i = 0; i < sqNumer; i++)
            {
                int idx = i;
                string tmpBind = CST_DATA_COLUMN_QUESTION_HEADER_PREFIX + idx.ToString("0##");
                dgvQuestion.Columns.Add(CreateDataGridTextColumn(tmpBind,
                                                                    "a",
                                                                    alignment));
            }

            // 大問設定
            alignment = 1;
            for (int i = 0; i < lqNumber; i++)
            {
                int idx = i;
                string tmpBind = CST_DATA_COLUMN_LARGEQUESTION_HEADER_PREFIX + idx.ToString("0##");
                dgvQuestion.Columns.Add(CreateDataGridTextColumn(tmpBind,
                                                                    "b",
                                                                    alignment));
            }

            // 観点設定
            alignment = 1;
            for (int i = 0; i < vpNumber; i++)
            {
                int idx = i;
                string tmpBind = CST_DATA_COLUMN_VIEWPOINT_HEADER_PREFIX + idx.ToString("0##");
                dgvQuestion.Columns.Add(CreateDataGridTextColumn(tmpBind,
                                                                    "c",
                                                                    alignment));
            }

            // できた設定
            alignment = 1;
            for (int i = 0; i < scNumer; i++)
            {
                int idx = i;
                string tmpBind = CST_DATA_COLUMN_SCORE_HEADER_PREFIX + idx.ToString("0##");
                dgvQuestion.Columns.Add(CreateDataGridTextColumn(tmpBind,
                                                                    "d",
                                                                    alignment));
            }
        }


        private void LoadDataToQuestionDatatable(int materialNo)
        {
            // rowCount indexes LargeViewPointRowData, ViewViewPointRowData and
            // ScoreViewPointRowData in step with the current SubViewPointRowData item. All four
            // lists must be in the same student order, and the other three at least as long as the
            // first.
            int rowCount = 0;

            foreach (var item in _subQuestionSpreadsheetInput.SubViewPointRowData)
            {
                // 行を一行作る
                System.Data.DataRow dr;
                dr = _questionDataTable.NewRow();
                dr["Gender"] = item.Gender;
                dr["No"] = item.Number;
                dr["Name"] = item.Name;

                int idx = 0;
                // Subquestion entries are copied as they are. item.Data must not have more entries
                // than there are SQColumn columns, since the DataRow indexer throws for an unknown
                // column name.
                foreach (string col in item.Data)
                {
                    string colName = CST_DATA_COLUMN_QUESTION_HEADER_PREFIX + idx.ToString("0##");
                    dr[colName] = col;
                    idx++;
                }

                idx = 0;
                // Large-question values are parsed and cut to whole numbers by the int cast, so
                // "87.6" shows "87" and "-12.5" shows "-12". Text that does not parse shows "-".
                foreach (string col in _subQuestionSpreadsheetInput.LargeViewPointRowData[rowCount].Data)
                {
                    string colName = CST_DATA_COLUMN_LARGEQUESTION_HEADER_PREFIX + idx.ToString("0##");
                    if (double.TryParse(col, out double tmpDouble) == true)
                    {
                        dr[colName] = ((int)tmpDouble).ToString();
                    }
                    else
                    {
                        dr[colName] = "-";
                    }
                    idx++;
                }

                // Rows are added inside this block, so when ViewViewPointRowData is empty no
                // student row is added to the table.
                if (_subQuestionSpreadsheetInput.ViewViewPointRowData.Count >= 1)
                {
                    var tmpVP = _subQuestionSpreadsheetInput.ViewViewPointRowData[rowCount];
                    int viewMax = 0;
                    idx = 0;
                    foreach (string col in tmpVP.Data)
                    {
                        // The first two viewpoint values are parsed like large-question values. On
                        // the third entry the loop stops; when materialNo is 2, that entry is
                        // first written unchanged into the third VPColumn, which only exists in
                        // that case.
                        if (viewMax < 2)
                        {
                            string colName = CST_DATA_COLUMN_VIEWPOINT_HEADER_PREFIX + idx.ToString("0##");
                            if (double.TryParse(col, out double tmpDouble) == true)
                            {
                                dr[colName] = ((int)tmpDouble).ToString();
                            }
                            else
                            {
                                dr[colName] = "-";
                            }
                        }
                        else
                        {
                            if (materialNo != 2)
                            {
                                break;
                            }
                            string colName = CST_DATA_COLUMN_VIEWPOINT_HEADER_PREFIX + idx.ToString("0##");
                            dr[colName] = col;
                            break;   // 観点が2項目いない場合は終了
                        }
                        viewMax++;
                        idx++;
                    }

                    // Score values follow the same parse-and-truncate rule into the SCColumn
                    // columns.
                    var tmpSC = _subQuestionSpreadsheetInput.ScoreViewPointRowData[rowCount];
                    idx = 0;
                    foreach (string col in tmpSC.Data)
                    {
                        string colName = CST_DATA_COLUMN_SCORE_HEADER_PREFIX + idx.ToString("0##");
                        if (double.TryParse(col, out double tmpDouble) == true)
                        {
                            dr[colName] = ((int)tmpDouble).ToString();
                        }
                        else
                        {
                            dr[colName] = "-";
                        }
                        idx++;
                    }

                    _questionDataTable.Rows.Add(dr);
                    rowCount++;
                }


            }
        }


        /// <summary>
        /// 表示データテーブルを生成する
        /// </summary>
        private System.Data.DataTable MakeDataTableForPersonsNumber(int sqNumer, int lqNumber, int vpNumber, int scNumer)
        {
            // The count table has no Gender, No or Name columns. It holds only the value columns,
            // with the same order and names as the per-student table.
            System.Data.DataTable dt = new System.Data.DataTable();

            // 問題文設定
            for (int i = 0; i < sqNumer; i++)
            {
                int idx = i;
                string tmpStr = CST_DATA_COLUMN_QUESTION_HEADER_PREFIX + idx.ToString("0##");
                System.Data.DataColumn column = new System.Data.DataColumn();
                column.ColumnName = tmpStr;
                column.DataType = typeof(string);
                column.DefaultValue = string.Empty;
                dt.Columns.Add(column);
            }
            for (int i = 0; i < lqNumber; i++)
            {
                int idx = i;
                string tmpStr = CST_DATA_COLUMN_LARGEQUESTION_HEADER_PREFIX + idx.ToString("0##");
                System.Data.DataColumn column = new System.Data.DataColumn();
                column.ColumnName = tmpStr;
                column.DataType = typeof(string);
                column.DefaultValue = string.Empty;
                dt.Columns.Add(column);
            }
            for (int i = 0; i < vpNumber; i++)
            {
                int idx = i;
                string tmpStr = CST_DATA_COLUMN_VIEWPOINT_HEADER_PREFIX + idx.ToString("0##");
                System.Data.DataColumn column = new System.Data.DataColumn();
                column.ColumnName = tmpStr;
                column.DataType = typeof(string);
                column.DefaultValue = string.Empty;
                dt.Columns.Add(column);
            }
            for (int i = 0; i < scNumer; i++)
            {
                int idx = i;
                string tmpStr = CST_DATA_COLUMN_SCORE_HEADER_PREFIX + idx.ToString("0##");
                System.Data.DataColumn column = new System.Data.DataColumn();
                column.ColumnName = tmpStr;
                column.DataType = typeof(string);
                column.DefaultValue = string.Empty;
                dt.Columns.Add(column);
            }

            return dt;
        }

        /// <summary>
        /// 生徒別データグリッドのヘッダを設定
        /// </summary>
        /// <param name="sqNumer">問題数</param>
        /// <param name="lqNumber">大問数</param>
        /// <param name="vpNumber">観点数</param>
        /// <param name="scNumer">得点数</param>
        private void MakeHeaderForPersonsNumberGrid(int sqNumer, int lqNumber, int vpNumber, int scNumer)
        {
            // いったんヘッダーを全部削除する
            int columnsCount = dgvPersonsNumber.Columns.Count;
            // Since CST_START_COLUMN_NO_QUESTION is 0, index 0 is removed once per original
            // column, and the grid is rebuilt entirely from the counts.
            for (int i = CST_START_COLUMN_NO_QUESTION; i < columnsCount; i++)
            {
                dgvPersonsNumber.Columns.Remove(dgvPersonsNumber.Columns[CST_START_COLUMN_NO_QUESTION]);
            }

            int alignment;
            // 小問設定
            alignment = 1;
            for (int i = 0; i < sqNumer; i++)
            {
                int idx = i;
                string tmpBind = CST_DATA_COLUMN_QUESTION_HEADER_PREFIX + idx.ToString("0##");
                dgvPersonsNumber.Columns.Add(CreateDataGridTextColumn(tmpBind,
                                                                        "a",
                                                                        alignment));
            }

            // 大問設定
            alignment = 1;
            for (int i = 0; i < lqNumber; i++)
            {
                int idx = i;
                string tmpBind = CST_DATA_COLUMN_LARGEQUESTION_HEADER_PREFIX + idx.ToString("0##");
                dgvPersonsNumber.Columns.Add(CreateDataGridTextColumn(tmpBind,
                                                                        "b",
                                                                        alignment));
            }

            // 観点設定
            alignment = 1;
            for (int i = 0; i < vpNumber; i++)
            {
                int idx = i;
                string tmpBind = CST_DATA_COLUMN_VIEWPOINT_HEADER_PREFIX + idx.ToString("0##");
                dgvPersonsNumber.Columns.Add(CreateDataGridTextColumn(tmpBind,
                                                                        "c",
                                                                        alignment));
            }

            // できた設定
            alignment = 1;
            for (int i = 0; i < scNumer; i++)
            {
                int idx = i;
                string tmpBind = CST_DATA_COLUMN_SCORE_HEADER_PREFIX + idx.ToString("0##");
                dgvPersonsNumber.Columns.Add(CreateDataGridTextColumn(tmpBind,
                                                                        "d",
                                                                        alignment));
            }
        }

        /// <summary>
        /// 平均点データグリッドにデータテーブルを取り付ける
        /// </summary>
        /// <returns></returns>
        private System.Data.DataTable MakeDataTableForAverage(int sqNumer, int lqNumber, int vpNumber, int scNumer)
        {
            // The average table has the same columns as the count table, so it reuses that
            // builder.
            return MakeDataTableForPersonsNumber(sqNumer, lqNumber, vpNumber, scNumer);
        }

        /// <summary>
        /// 平均点データグリッドのヘッダを設定
        /// </summary>
        /// <param name="sqNumer">問題数</param>
        /// <param name="lqNumber">大問数</param>
        /// <param name="vpNumber">観点数</param>
        /// <param name="scNumer">得点数</param>
        private void MakeHeaderForAveragerGrid(int sqNumer, int lqNumber, int vpNumber, int scNumer)
        {
            // MakeHeaderForGrid builds the same columns as MakeHeaderForPersonsNumberGrid, here
            // applied to dgvAverage.
            MakeHeaderForGrid(dgvAverage, sqNumer, lqNumber, vpNumber, scNumer);
        }

        /// <summary>
        /// Removes all columns of dg from index 0, then adds columns in the shared order, each
        /// bound to the table column of the same name.
        /// </summary>
        private void MakeHeaderForGrid(DataGrid dg, int sqNumer, int lqNumber, int vpNumber, int scNumer)
        {
            // いったんヘッダーを全部削除する
            int columnsCount = dg.Columns.Count;
            for (int i = CST_START_COLUMN_NO_QUESTION; i < columnsCount; i++)
            {
                dg.Columns.Remove(dg.Columns[CST_START_COLUMN_NO_QUESTION]);
            }

            int alignment;
            // 小問設定
            alignment = 1;
            for (int i = 0; i < sqNumer; i++)
            {
                int idx = i;
                string tmpBind = CST_DATA_COLUMN_QUESTION_HEADER_PREFIX + idx.ToString("0##");
                dg.Columns.Add(CreateDataGridTextColumn(tmpBind,
                                                         "a",
                                                         alignment));
            }

            // 大問設定
            alignment = 1;
            for (int i = 0; i < lqNumber; i++)
            {
                int idx = i;
                string tmpBind = CST_DATA_COLUMN_LARGEQUESTION_HEADER_PREFIX + idx.ToString("0##");
                dg.Columns.Add(CreateDataGridTextColumn(tmpBind,
                                                         "b",
                                                         alignment));
            }

            // 観点設定
            alignment = 1;
            for (int i = 0; i < vpNumber; i++)
            {
                int idx = i;
                string tmpBind = CST_DATA_COLUMN_VIEWPOINT_HEADER_PREFIX + idx.ToString("0##");
                dg.Columns.Add(CreateDataGridTextColumn(tmpBind,
                                                         "c",
                                                         alignment));
            }

            // できた設定
            alignment = 1;
            for (int i = 0; i < scNumer; i++)
            {
                int idx = i;
                string tmpBind = CST_DATA_COLUMN_SCORE_HEADER_PREFIX + idx.ToString("0##");
                dg.Columns.Add(CreateDataGridTextColumn(tmpBind,
                                                         "d",
                                                         alignment));
            }
        }

        /// <summary>
        /// ヘッダを作成する
        /// </summary>
        /// <param name="headerName"></param>
        /// <returns></returns>
        private StackPanel CreateHeader(string headerName)
        {
            // The header content is a 19 by 16 borderless cell holding one centered letter.
            StackPanel sp = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(0),
                Children =
                {
                    CreateBorderTextForGrid(headerName, CST_WIDTH_SQ_2, CST_HEIGHT_SQ_1, false),
                }
            };
            return sp;
        }

        /// <summary>
        /// データグリッドのヘッダを作成する
        /// </summary>
        /// <returns></returns>
        private DataGridTextColumn CreateDataGridTextColumn(string bindName, string headerName, int horizontalAlignment = 0)
        {
            // The Binding path is the column name, built with the same prefix and format as the
            // table column.
            DataGridTextColumn dgtxc = new DataGridTextColumn();
            dgtxc.Binding = new Binding(bindName);
            dgtxc.Header = CreateHeader(headerName);
            // A value of 1 centers the cell text and 2 right-aligns it; any other value keeps the
            // default ElementStyle. Both styles also center the text vertically.
            if (horizontalAlignment == 1)   // 中央寄せ
            {
                Style stl = new Style();
                stl.TargetType = typeof(TextBlock);
                stl.Setters.Add(new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Center));
                stl.Setters.Add(new Setter(VerticalAlignmentProperty, VerticalAlignment.Center));
                dgtxc.ElementStyle = stl;
            }
            else if (horizontalAlignment == 2)  // 右寄せ
            {
                Style stl = new Style();
                stl.TargetType = typeof(TextBlock);
                stl.Setters.Add(new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Right));
                stl.Setters.Add(new Setter(VerticalAlignmentProperty, VerticalAlignment.Center));
                dgtxc.ElementStyle = stl;
            }
            return dgtxc;
        }

        /// <summary>
        /// グリッド表示用のテキストボーダーを作成する
        /// </summary>
        /// <param name="str"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="alignmentRight"></param>
        /// <returns></returns>
        private Border CreateBorderTextForGrid(string str, double width, double height, bool alignmentRight)
        {
            // テキスト
            Border border;
            // Unlike CreateBorderText, the size is set on the Border rather than on the TextBlock,
            // and no lines are drawn.
            TextBlock txtBlock = new TextBlock();
            txtBlock.TextWrapping = TextWrapping.Wrap;
            if (alignmentRight == true)
            {
                txtBlock.TextAlignment = TextAlignment.Right;
            }
            else
            {
                txtBlock.TextAlignment = TextAlignment.Center;
            }
            txtBlock.Text = str;

            // 枠
            border = new Border();
            border.Width = width;
            border.Height = height;
            border.BorderBrush = Brushes.Black;
            border.BorderThickness = new Thickness(0, 0, 0, 0);
            border.Child = txtBlock;

            return border;
        }

        private void LoadDataToPersonsNumberDatatable(int materialNo)
        {
            // Adds three rows in a fixed order, tagged 1, 2 and 3 for the Maru, Sankaku and Batsu
            // lists. The tag only matters for the third viewpoint column.
            LoadEachDataToPersonsNumberDatatable(_subQuestionSpreadsheetInput.SubNumberOfPersonsMaru,
                                                    _subQuestionSpreadsheetInput.LargeNumberOfPersonsMaru,
                                                    _subQuestionSpreadsheetInput.ViewNumberOfPersonsMaru,
                                                    _subQuestionSpreadsheetInput.ScoreNumberOfPersonsMaru,
                                                    materialNo,
                                                    1);

            LoadEachDataToPersonsNumberDatatable(_subQuestionSpreadsheetInput.SubNumberOfPersonsSankaku,
                                                    _subQuestionSpreadsheetInput.LargeNumberOfPersonsSankaku,
                                                    _subQuestionSpreadsheetInput.ViewNumberOfPersonsSankaku,
                                                    _subQuestionSpreadsheetInput.ScoreNumberOfPersonsSankaku,
                                                    materialNo,
                                                    2);

            LoadEachDataToPersonsNumberDatatable(_subQuestionSpreadsheetInput.SubNumberOfPersonsBatsu,
                                                    _subQuestionSpreadsheetInput.LargeNumberOfPersonsBatsu,
                                                    _subQuestionSpreadsheetInput.ViewNumberOfPersonsBatsu,
                                                    _subQuestionSpreadsheetInput.ScoreNumberOfPersonsBatsu,
                                                    materialNo,
                                                    3);
        }
        private void LoadEachDataToPersonsNumberDatatable(List<int> lstSub,
                                                            List<int> lstLarge,
                                                            List<int> lstView,
                                                            List<int> lstScore,
                                                            int materialNo,
                                                            int abc)
        {
            // 問題文設定
            System.Data.DataRow dr;
            // Builds one row from four lists, and a count of CST_INVALID_DATA shows "-". The
            // subquestion, large-question and score lists must not be longer than their columns,
            // since the row indexer rejects unknown names.
            dr = _personsNumberDataTable.NewRow();
            {
                int idx = 0;
                foreach (int col in lstSub)
                {
                    string colName = CST_DATA_COLUMN_QUESTION_HEADER_PREFIX + idx.ToString("0##");
                    if (col != CST_INVALID_DATA)
                    {
                        dr[colName] = col.ToString();
                    }
                    else
                    {
                        dr[colName] = "-";
                    }
                    idx++;
                }

                idx = 0;
                foreach (int col in lstLarge)
                {
                    string colName = CST_DATA_COLUMN_LARGEQUESTION_HEADER_PREFIX + idx.ToString("0##");
                    if (col != CST_INVALID_DATA)
                    {
                        dr[colName] = col.ToString();
                    }
                    else
                    {
                        dr[colName] = "-";
                    }
                    idx++;
                }
                idx = 0;

                int viewCount = 0;
                foreach (int col in lstView)
                {
                    string colName = CST_DATA_COLUMN_VIEWPOINT_HEADER_PREFIX + idx.ToString("0##");

                    // Only the first two viewpoint counts are written as plain numbers; later
                    // entries are skipped unless the case below applies.
                    if (viewCount < 2)
                    {
                        if (col != CST_INVALID_DATA)
                        {
                            dr[colName] = col.ToString();
                        }
                        else
                        {
                            dr[colName] = "-";
                        }
                    }

                    // For the third viewpoint when materialNo is 2, the count is prefixed with the
                    // row's letter. For example, tag 2 with a count of 7 writes "B7".
                    if (viewCount == 2 && materialNo == 2)
                    {
                        if (abc == 1)
                        {
                            dr[colName] = "A" + col.ToString();
                        }
                        else if (abc == 2)
                        {
                            dr[colName] = "B" + col.ToString();
                        }
                        else if (abc == 3)
                        {
                            dr[colName] = "C" + col.ToString();
                        }
                        else
                        {
                            dr[colName] = "-";
                        }
                    }

                    idx++;
                    viewCount++;
                }
                idx = 0;

                foreach (int col in lstScore)
                {
                    string colName = CST_DATA_COLUMN_SCORE_HEADER_PREFIX + idx.ToString("0##");
                    if (col != CST_INVALID_DATA)
                    {
                        dr[colName] = col.ToString();
                    }
                    else
                    {
                        dr[colName] = "-";
                    }
                    idx++;
                }
            }
            _personsNumberDataTable.Rows.Add(dr);
        }


        /// <summary>
        /// Always adds four rows, in the order class, school, prefecture, nation. A disabled
        /// prefecture or nation average gets a blank row in its place, so each row keeps its
        /// position.
        /// </summary>
        private void LoadDataToAverageDatatable(int materialNo, bool prefectureAverage, bool nationwideAverage)
        {
            // 平均の数字の前に入れるマークが異なる
            // クラス：なし
            LoadEachDataToAverageDatatable(_subQuestionSpreadsheetInput.SubAverageScoreRateClass,
                                                    _subQuestionSpreadsheetInput.LargeAverageScoreRateClass,
                                                    _subQuestionSpreadsheetInput.ViewAverageScoreRateClass,
                                                    _subQuestionSpreadsheetInput.ScoreAverageScoreRateClass,
                                                    materialNo);
            // 学校：◇
            LoadEachDataToAverageDatatable(_subQuestionSpreadsheetInput.SubAverageScoreRateSchool,
                                                    _subQuestionSpreadsheetInput.LargeAverageScoreRateSchool,
                                                    _subQuestionSpreadsheetInput.ViewAverageScoreRateSchool,
                                                    _subQuestionSpreadsheetInput.ScoreAverageScoreRateSchool,
                                                    materialNo);
            // 都道府県：〇
            if (prefectureAverage == true)
            {
                LoadEachDataToAverageDatatable(_subQuestionSpreadsheetInput.SubAverageScoreRatePrefecture,
                                                    _subQuestionSpreadsheetInput.LargeAverageScoreRatePrefecture,
                                                    _subQuestionSpreadsheetInput.ViewAverageScoreRatePrefecture,
                                                    _subQuestionSpreadsheetInput.ScoreAverageScoreRatePrefecture,
                                                    materialNo);
            }
            else
            {
                LoadDummyDataToAverageDatatable();
            }
            // 国：★
            if (nationwideAverage == true)
            {
                LoadEachDataToAverageDatatable(_subQuestionSpreadsheetInput.SubAverageScoreRateNationwide,
                                                    _subQuestionSpreadsheetInput.LargeAverageScoreRateNationwide,
                                                    _subQuestionSpreadsheetInput.ViewAverageScoreRateNationwide,
                                                    _subQuestionSpreadsheetInput.ScoreAverageScoreRateNationwide,
                                                    materialNo);
            }
            else
            {
                LoadDummyDataToAverageDatatable();
            }
        }

        /// <summary>
        /// Writes one row of rate values, each cut to a whole number by Math.Truncate, so 72.9
        /// shows "72". The invalid marker -1.0 shows "-".
        /// </summary>
        private void LoadEachDataToAverageDatatable(List<double> lstSub, List<double> lstLarge, List<double> lstView, List<double> lstScore, int materialNo)
        {
            // 問題文設定
            System.Data.DataRow dr = _averageDataTable.NewRow();
            {
                int idx = 0;
                foreach (double col in lstSub)
                {
                    string colName = CST_DATA_COLUMN_QUESTION_HEADER_PREFIX + idx.ToString("0##");
                    // Only the subquestion loop checks that the column exists, stopping at the
                    // first missing one, so extra subquestion rates are ignored. The
                    // large-question and score loops write without that check.
                    if (_averageDataTable.Columns.Contains(colName) == false)
                    {
                        break;
                    }
                    if (col != CST_INVALID_DATA_DOUBLE)
                    {
                        dr[colName] = ((int)System.Math.Truncate(col)).ToString();
                    }
                    else
                    {
                        dr[colName] = "-";
                    }
                    idx++;
                }

                idx = 0;
                foreach (double col in lstLarge)
                {
                    string colName = CST_DATA_COLUMN_LARGEQUESTION_HEADER_PREFIX + idx.ToString("0##");
                    if (col != CST_INVALID_DATA_DOUBLE)
                    {
                        dr[colName] = ((int)System.Math.Truncate(col)).ToString();
                    }
                    else
                    {
                        dr[colName] = "-";
                    }
                    idx++;
                }

                idx = 0;
                int viewCount = 0;
                foreach (double col in lstView)
                {
                    string colName = CST_DATA_COLUMN_VIEWPOINT_HEADER_PREFIX + idx.ToString("0##");
                    if (viewCount < 2)
                    {
                        if (col != CST_INVALID_DATA_DOUBLE)
                        {
                            dr[colName] = ((int)System.Math.Truncate(col)).ToString();
                        }
                        else
                        {
                            dr[colName] = "-";
                        }
                    }
                    // When materialNo is 2, the third viewpoint shows "-" in every average row,
                    // whatever the rate; entries past the third are not written.
                    if (viewCount == 2 && materialNo == 2)
                    {
                        dr[colName] = "-";
                    }
                    idx++;
                    viewCount++;
                }

                idx = 0;
                foreach (double col in lstScore)
                {
                    string colName = CST_DATA_COLUMN_SCORE_HEADER_PREFIX + idx.ToString("0##");
                    if (col != CST_INVALID_DATA_DOUBLE)
                    {
                        dr[colName] = ((int)System.Math.Truncate(col)).ToString();
                    }
                    else
                    {
                        dr[colName] = "-";
                    }
                    idx++;
                }
            }
            _averageDataTable.Rows.Add(dr);
        }
        /// <summary>
        /// A new row takes each column's DefaultValue, string.Empty, so this row is blank but still
        /// fills its slot.
        /// </summary>
        private void LoadDummyDataToAverageDatatable()
        {
            System.Data.DataRow dr = _averageDataTable.NewRow();
            _averageDataTable.Rows.Add(dr);
        }

        private void DoEvents()
        {
            Utility.DoEvents();
        }
    }
}
