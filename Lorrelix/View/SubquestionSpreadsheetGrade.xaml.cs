/*
 * Builds a per-class score-rate view made of a header strip with vertical text, a row of bar
 * cells, a per-class rate grid and an average grid. All four use the same column order:
 * subquestions, large questions (padded to eight), viewpoints, then total score. ReDisplay drives
 * everything in order. It fetches the aggregated input from the parent and rebuilds the header
 * panel. It then creates two DataTables, generates DataGrid columns that bind to them by matching
 * names, fills the rows and draws the bars. Only at the end does it bind the tables. The header,
 * graph and data-loading steps all read the shared _subQuestionSpreadsheetInput, so it must be
 * loaded first. The Loaded handler ties horizontal scrolling of all panels together.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;


namespace Lorrelix.View
{
    /// <summary>
    /// SubquestionSpreadsheetGrade.xaml の相互作用ロジック
    /// </summary>
    public partial class SubquestionSpreadsheetGrade : UserControl
    {
        // 定数
        // フォント
        private const string CST_FONT_MS = "ＭＳ ゴシック";
        /// <summary>
        /// Point sizes for header and bar-graph text. The bar builders use the prefecture and
        /// nationwide sizes for the 〇 and ★ markers.
        /// </summary>
        private const double CST_FONT_SIZE1 = 12.0;
        private const double CST_FONT_SIZE_BAR_SCHOOL = 10.0;
        private const double CST_FONT_SIZE_BAR_PREFECTURE = 10.0;
        private const double CST_FONT_SIZE_BAR_NATIONWIDE = 10.0;
        private const double CST_FONT_SIZE_BAR_A = 10.0;
        private const double CST_FONT_SIZE_BAR_B = 10.0;
        private const double CST_FONT_SIZE_BAR_C = 10.0;
        // 幅
        private const double CST_WIDTH_SQ_1 = 28.0;
        /// <summary>
        /// Each header column is 28 wide plus a 1-unit right border, which makes the 29-unit slot
        /// that CST_WIDTH_BORDER_1 gives each bar cell. That shared width lines up header columns
        /// with bar cells. CST_WIDTH_SQ_2 is the narrower width of the DataGrid column-header
        /// captions.
        /// </summary>
        private const double CST_WIDTH_SQ_2 = 19.0;
        private const double CST_WIDTH_LQ_1 = 28.0;
        private const double CST_WIDTH_VP_1 = 28.0;
        // 高
        private const double CST_HEIGHT_SQ_1 = 16.0;
        private const double CST_HEIGHT_LQ_1 = 16.0;
        /// <summary>
        /// CST_HEIGHT_SQ_CONTENT is the tall cell that holds summary text written one character per
        /// line. Together with the 16-unit rows, every header block comes to 243 units high. For
        /// example, a subquestion column is five 16s plus 156 plus seven 1-unit borders: 80 + 156 +
        /// 7 = 243.
        /// </summary>
        private const double CST_HEIGHT_SQ_CONTENT = 156.0;
        private const double CST_HEIGHT_SCORE_1 = 204.0;
        /// <summary>
        /// CST_WIDTH_BORDER_1 (29) and CST_WIDTH_BORDER_2 (30) are the bar-cell widths. The first
        /// subquestion bar also draws a left border, so it gets one extra unit. CST_HEIGHT_BORDER_1
        /// is the height of each bar cell and stands for a 100 percent rate.
        /// </summary>
        private const double CST_WIDTH_BORDER_1 = 29.0;
        private const double CST_WIDTH_BORDER_2 = 30.0;
        private const double CST_HEIGHT_BORDER_1 = 130.0;
        private const double CST_WIDTH_SCORE_1 = 28.0;
        private const double CST_HEIGHT_SCORE_2 = 16.0;
        /// <summary>
        /// The large-question block is padded to at least this many columns in the header, the bar
        /// graph and both data tables. A test with three large questions therefore still shows
        /// eight large-question slots, five of them blank.
        /// </summary>
        private const int CST_MIN_LQ_ELEMENT = 8;

        // ヘッダの文字列
        private const string CST_LARAGE_QUESTION_TITLE = "大問別得点率";
        /// <summary>
        /// Fixed header captions. When materialNo is 2, FIELD3 and FIELD4 are joined with a line
        /// break and used as the caption of the third viewpoint column, in place of that entry's
        /// own Summary.
        /// </summary>
        private const string CST_VIEW_POINT_TITLE = "観点別得点率";
        private const string CST_SCORE_TITLE = "得点";
        private const string CST_VIEW_POINT_FIELD1 = "知識・技能";
        private const string CST_VIEW_POINT_FIELD2 = "思考・判断・表現";
        private const string CST_VIEW_POINT_FIELD3 = "主体的に学習に取り込む態度";
        private const string CST_VIEW_POINT_FIELD4 = "※ それぞれの人数割合";

        // データ開始行定義
        private const int CST_START_COLUMN_NO_QUESTION = 0;     // 小問
        /// <summary>
        /// Index where the generated column groups start. MakeHeaderForGrid removes grid columns
        /// from this index, and MakeHeaderForQuestionGrid removes them from two places after it.
        /// </summary>
        private const int CST_START_COLUMN_NO_LARGEQUESTION = 0;    // 大問
        private const int CST_START_COLUMN_NO_VIEWPOINT = 0;    // 観点
        private const int CST_START_COLUMN_NO_SCORE = 0;            // 得点

        // データカラム名ヘッダー部
        private const string CST_DATA_COLUMN_QUESTION_HEADER_PREFIX = "SQColumn";    // 小問
        /// <summary>
        /// Column-name prefixes shared by both DataTables, the DataGrid bindings and the loaders. A
        /// full name is the prefix plus a three-digit index from the format "0##", so index 7 gives
        /// SQColumn007. Every place must build names the same way, or cells stay unbound or writes
        /// go to a missing column.
        /// </summary>
        private const string CST_DATA_COLUMN_LARGEQUESTION_HEADER_PREFIX = "LGColumn"; // 大問
        private const string CST_DATA_COLUMN_VIEWPOINT_HEADER_PREFIX = "VPColumn";     // 観点
        private const string CST_DATA_COLUMN_SCORE_HEADER_PREFIX = "SCColumn";         // 得点

        // 削除時開始位置
        private const int CST_DELETE_START_COLUMN_NO_QUESTION = 3;


        // 正常データ判定用 文字列
        private const int CST_INVALID_DATA = -1;
        /// <summary>
        /// Marks a missing rate in the aggregated data. Bars and markers drop to the baseline for
        /// it, and the large-question, score and average cells show "-". The checks use exact
        /// floating-point equality with -1.
        /// </summary>
        private const double CST_INVALID_DATA_DOUBLE = -1;

        // 親参照
        private SubquestionSpreadsheetBase _parent;
        // 表示用に集計したデータ
        private SubT2.SubQuestionSpreadsheet.SubQuestionSpreadsheetInput _subQuestionSpreadsheetInput;
        // 共通情報
        private Lorrelix.Model.CurrentTargetModel _currentTargetModel;
        // データテーブル
        private DataTable _questionDataTable;           // 得点率
        /// <summary>
        /// Both tables are recreated on every ReDisplay. They are assigned as the grids'
        /// DataContext only after all their rows are filled.
        /// </summary>
        private DataTable _averageDataTable;            // 平均得点率
        /// <summary>        
        /// スクロールシンクロナイザー
        /// </summary>
        private ScrollControl.DataGridScrollSynchronizer _scrollSynchronizer;


        /// <summary>
        /// C'tor
        /// </summary>
        /// <param name="parent"></param>
        public SubquestionSpreadsheetGrade(SubquestionSpreadsheetBase parent)
        {
            // The parent supplies the display parameters and the aggregation call, and the
            // current-target singleton supplies grade and subject. Building the display is left to
            // the Loaded handler and ReDisplay.
            InitializeComponent();
            _parent = parent;
            _currentTargetModel = Model.CurrentTargetModel.Instance;
        }


        #region パブリックメソッド
        /// <summary>
        /// 再表示
        /// </summary>
        public void ReDisplay()
        {
            // クリア
            dgvQuestion.DataContext = null;
            // Detaches both grids and empties the bar and header panels first. Because of this,
            // the early return below leaves an empty view instead of the previous class's data.
            dgvAverage.DataContext = null;
            stkBarGraph.Children.Clear();
            stkHeader.Children.Clear();

            // Every selection input is read again from the parent's parameters on each call, so a
            // redisplay always uses the class, material and print codes set at that moment.
            int grade = _currentTargetModel.Grade;
            string className = _parent.ParameterSubquestionSpreadsheet.TargetClass;
            int materialNo = _parent.ParameterSubquestionSpreadsheet.MaterialNo;
            string printCodeS = _parent.ParameterSubquestionSpreadsheet.PrintCodeS;
            string printCodeB = _parent.ParameterSubquestionSpreadsheet.PrintCodeB;

            // These two flags decide whether the prefecture and nationwide rows of the average
            // grid get data or stay blank. They also decide whether the matching 〇 and ★ markers
            // are placed inside the bar cells.
            bool prefectureAverage = _parent.ParameterSubquestionSpreadsheet.DisplayPrefectureAverage;
            bool nationwideAverage = _parent.ParameterSubquestionSpreadsheet.DisplayNationwideAverage;

            // データ作成
            LoadAggregateQuestionData(grade, className, materialNo, printCodeS, printCodeB);      // 表示用に集計したデータの取得

            // ヘッダ
            MakeHeaderQuestion(stkHeader, materialNo);          // ヘッダ部作成


            // With no subquestions nothing more is built, because MakeHeaderQuestion has already
            // cleared the header and returned. The later steps index the bar and row lists by
            // these counts, so they are all skipped together.
            if (_subQuestionSpreadsheetInput.SubSubQuestionAttrInfo.Count <= 0)
            {
                return;
            }


            // 小問・大問・観点・得点 定義数
            int sqNumer = _subQuestionSpreadsheetInput.SubSubQuestionAttrInfo.Count;
            // Column counts for each group. The large-question count is raised to
            // CST_MIN_LQ_ELEMENT so the tables get blank padding columns. With five large
            // questions, the tables still get LGColumn000 to LGColumn007. DisplayBarGraph reads
            // the unpadded count itself and pads on its own.
            int lqNumber = _subQuestionSpreadsheetInput.LargeLargeQuestionAttrInfo.Count;
            if (lqNumber <= CST_MIN_LQ_ELEMENT)
            {
                lqNumber = CST_MIN_LQ_ELEMENT;
            }
            // Whatever count the input reports, materialNo 2 gets five viewpoint columns: two
            // numeric rates plus three grey columns that hold text. Any other material gets two.
            // The header, the graph and both loaders make the same 2-or-5 split on materialNo.
            int vpNumber = _subQuestionSpreadsheetInput.ViewViewpointAttrInfo.Count;
            if (materialNo == 2)    // 社会等
            {
                vpNumber = 3 + 2; // 0,1 は知識・技能、思考・判断表現、3,4,5は主体的に学習に取り組む態度の観点
            }
            else    // 理科
            {
                vpNumber = 1 + 1;// 0,1 は知識・技能、思考・判断表現
            }
            int scNumer = _subQuestionSpreadsheetInput.ScoreScoreAttrInfo.Count;


            // 集計情報
            {
                // Within each block the DataTable is created before its rows are loaded. The grid
                // columns are regenerated to bind to the same names the table just defined.
                _questionDataTable = MakeDataTableForQuestion(sqNumer, lqNumber, vpNumber, scNumer);   // データテーブルを作成
                MakeHeaderForQuestionGrid(sqNumer, lqNumber, vpNumber, scNumer);       // ヘッダ部作成
                LoadDataToQuestionDatatable(materialNo);                // データテーブルにデータをロード
            }

            // 平均情報
            {
                // The average grid gets the same column layout but no ClassName or Rate columns.
                // Its loader always adds four rows in a fixed order, with blank rows standing in
                // for averages that are switched off.
                _averageDataTable = MakeDataTableForAverage(sqNumer, lqNumber, vpNumber, scNumer);   // データテーブルを作成
                MakeHeaderForAveragerGrid(sqNumer, lqNumber, vpNumber, scNumer);                      // ヘッダ部作成
                LoadDataToAverageDatatable(materialNo, prefectureAverage, nationwideAverage);         // データテーブルにデータをロード
            }

            // グラフ
            {
                // 棒グラフエリア
                DisplayBarGraph(materialNo, prefectureAverage, nationwideAverage);
            }
            // 表にAttach
            {
                // Binding comes last, so each grid receives a fully filled table whose columns
                // already match its generated columns.
                dgvQuestion.DataContext = _questionDataTable;
                dgvAverage.DataContext = _averageDataTable;
            }
        }

        /// <summary>
        /// 見出しと組別・平均の表をエクセル整形コピーする
        /// </summary>
        public void CopyExcel()
        {
            // Passes the header panel and both grids to the shared Utility copier, so it copies
            // whatever the last ReDisplay built.
            Utility.CopyTable(stkHeader, dgvQuestion, dgvAverage);
        }
        #endregion


        #region UserControl関連
        /// <summary>
        /// Load
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Init fills the grade and subject captions. The synchronizer ties horizontal
            // scrolling of the header, both grids, the graph and the bottom area. For the three
            // scroll viewers it is given their parent elements rather than the viewers themselves.
            Init();
            var targets = new List<object>();
            targets.Add(this.scrViewerHeader.Parent);
            targets.Add(this.dgvQuestion);
            targets.Add(this.dgvAverage);
            targets.Add(this.scrViewerGraph.Parent);
            targets.Add(this.scrBottom.Parent);
            _scrollSynchronizer = new ScrollControl.DataGridScrollSynchronizer(targets, ScrollControl.SynchronizeDirection.Horizontal);

            // The view redraws itself on load only when the class-display flag is false. When the
            // flag is true, this handler leaves the panels empty and a separate ReDisplay call has
            // to fill them.
            if (_parent.ParameterSubquestionSpreadsheet.DisplayClass == false)
            {
                ReDisplay();
            }
        }
        /// <summary>
        /// ヘッダのスクロールバーレイアウト変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void scrViewerHeader_LayoutUpdated(object sender, EventArgs e)
        {
            // Runs on every layout pass and keeps grdDummy as wide as the header's scrollable
            // extent plus the width of scrBottom's vertical scrollbar. If that template part is
            // not found, nothing is added for it.
            ScrollBar scrollbar = (ScrollBar)scrBottom.Template.FindName("PART_VerticalScrollBar", scrBottom);
            grdDummy.Width = scrViewerHeader.ExtentWidth + (scrollbar == null ? 0 : scrollbar.Width);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Init()
        {
            // 学年の表示の設定
            int grade = _currentTargetModel.Grade;
            // Only grades 1 to 3 are shown as a number, so 2 gives "2年". Zero, negative values and
            // anything above 3 show "?年".
            if ((grade <= 0) || (grade > 3))
            {
                txtGrade.Text = "?年";
            }
            else
            {
                txtGrade.Text = grade.ToString() + "年";
            }
            // 教科の表示の設定
            int subject = _currentTargetModel.Subject - 1;
            // Subject codes are 1-based: code 1 reads SubjectString[0]. Codes outside 1 to 5 show
            // "??", which keeps the array index within 0 to 4.
            if ((subject < 0) || (subject > 4))
            {
                txtSubject.Text = "??";
            }
            else
            {
                txtSubject.Text = Common.Const.SubjectString[subject];
            }
        }
        /// <summary>
        /// 小問別得点データ取得（表示用に集計したデータの取得)
        /// </summary>
        /// <param name="grade"></param>
        /// <param name="className"></param>
        /// <param name="printCodeS"></param>
        private void LoadAggregateQuestionData(int grade, string className, int materialType, string printCodeS, string printCodeB)
        {
            // 小問の集計
            bool shokenshaFlag = false;
            // 集計クリア
            _subQuestionSpreadsheetInput = null;
            // Passes shokenshaFlag as false and replaces the shared input that every later step of
            // ReDisplay reads. The field is set to null first, so a failed call cannot leave the
            // previous class's data in place.
            _subQuestionSpreadsheetInput = _parent.AggregateQuestionData(shokenshaFlag, grade, className, materialType, printCodeS, printCodeB);
        }
        #endregion


        #region ヘッダ
        /// <summary>
        /// ヘッダ部作成
        /// </summary>
        /// <param name="stk"></param>
        private void MakeHeaderQuestion(StackPanel stk, int materialNo)
        {
            // Lays out header blocks left to right in the same order as the grid columns: one
            // vertical column per subquestion, then the large-question, viewpoint and score
            // blocks. Every block works out to 243 units tall, so the strip has an even bottom
            // edge.
            stk.Children.Clear();

            if (_subQuestionSpreadsheetInput.SubSubQuestionAttrInfo.Count <= 0)
            {
                return;
            }

            // Each subquestion's Trend text goes into the tall content cell, where it is written
            // one character per line.
            foreach (var it in _subQuestionSpreadsheetInput.SubSubQuestionAttrInfo)
            {
                var c = CreateHeaderSubQuestion(it.LargeQuestion, it.MiddleQuestion, it.SmallQuestion, it.Trend, it.Score, it.View);
                stk.Children.Add(c);
            }
            {
                var c = CreateHeaderLargeQuestion();
                stk.Children.Add(c);
            }
            {
                var c = CreateHeaderViewpoint(materialNo);
                stk.Children.Add(c);
            }
            {
                var c = CreateHeaderScore();
                stk.Children.Add(c);
            }
            // A trailing spacer one unit wider than scrBottom's vertical scrollbar widens the
            // header's scroll extent by that amount.
            ScrollBar scrollbar = (ScrollBar)scrBottom.Template.FindName("PART_VerticalScrollBar", scrBottom);
            Label w = new Label() { Width = scrollbar.Width + 1 };
            stk.Children.Add(w);
        }
        /// <summary>
        /// 棒グラフエリア
        /// </summary>
        /// <param name="stk"></param>
        private void DisplayBarGraph(int materialNo, bool prefectureAverage, bool nationwideAverage)
        {
            // クリア
            stkBarGraph.Children.Clear();

            // 小問・大問・観点・得点 定義数
            int sqNumer = _subQuestionSpreadsheetInput.SubSubQuestionAttrInfo.Count;
            // Draws one 130-unit bar cell per column, in the same order as the header. Unlike
            // ReDisplay, this method uses the unpadded large-question count, and the
            // large-question loop below tops it up to CST_MIN_LQ_ELEMENT with hidden cells.
            int lqNumber = _subQuestionSpreadsheetInput.LargeLargeQuestionAttrInfo.Count;
            int scNumer = _subQuestionSpreadsheetInput.ScoreScoreAttrInfo.Count;

            double width = CST_WIDTH_BORDER_1;
            double height = CST_HEIGHT_BORDER_1;

            // 小問
            {
                // Only the first subquestion cell draws its left border, and it is 30 wide to hold
                // that border. Every later cell leaves out its left edge, so neighbouring cells
                // share a single 1-unit line and each takes 29 units.
                bool first = true;
                for (int i = 0; i < sqNumer; i++)
                {
                    Thickness th;
                    double w;
                    if (first)
                    {
                        th = new Thickness(1, 1, 1, 1);
                        w = CST_WIDTH_BORDER_2;
                        first = false;
                    }
                    else
                    {
                        th = new Thickness(0, 1, 1, 1);
                        w = CST_WIDTH_BORDER_1;
                    }
                    // SubBarGraphInfos is indexed up to the subquestion count, so it must hold at
                    // least as many entries as SubSubQuestionAttrInfo.
                    AddGraphAreaBar(w, height, th,
                        _subQuestionSpreadsheetInput.SubBarGraphInfos[i].SchoolScoreRateAverage,
                        _subQuestionSpreadsheetInput.SubBarGraphInfos[i].PrefecturalScoreRateAverage,
                        _subQuestionSpreadsheetInput.SubBarGraphInfos[i].NationalScoreRateAverage,
                        prefectureAverage, nationwideAverage);
                }
            }


            // 大問
            {
                // Padding cells pass -1 for every value and visible as false. They draw only the
                // outer border, keeping the slot's width without showing a bar or markers.
                for (int i = 0; i < lqNumber; i++)
                {
                    Thickness th = new Thickness(0, 1, 1, 1);
                    AddGraphAreaBar(width, height, th,
                        _subQuestionSpreadsheetInput.LargeBarGraphInfos[i].SchoolScoreRateAverage,
                        _subQuestionSpreadsheetInput.LargeBarGraphInfos[i].PrefecturalScoreRateAverage,
                        _subQuestionSpreadsheetInput.LargeBarGraphInfos[i].NationalScoreRateAverage,
                        prefectureAverage, nationwideAverage);
                }
                if (lqNumber < CST_MIN_LQ_ELEMENT)
                {
                    for (int i = 0; i < CST_MIN_LQ_ELEMENT - lqNumber; i++)
                    {
                        Thickness th = new Thickness(0, 1, 1, 1);
                        AddGraphAreaBar(width, height, th,
                            -1 , -1, -1, prefectureAverage, nationwideAverage, false);
                    }
                }
            }

            // 観点
            {
                // The first two viewpoints always get ordinary bars. For materialNo 2, entries 2
                // to 4 use the ABC variant, which takes the Subject values instead of the
                // score-rate averages; ViewBarGraphInfosForGroup must then hold five entries.
                for (int i = 0; i < 2; i++)
                {
                    Thickness th = new Thickness(0, 1, 1, 1);
                    AddGraphAreaBar(width, height, th,
                        _subQuestionSpreadsheetInput.ViewBarGraphInfosForGroup[i].SchoolScoreRateAverage,
                        _subQuestionSpreadsheetInput.ViewBarGraphInfosForGroup[i].PrefecturalScoreRateAverage,
                        _subQuestionSpreadsheetInput.ViewBarGraphInfosForGroup[i].NationalScoreRateAverage,
                        prefectureAverage, nationwideAverage);
                }
                if (materialNo == 2)
                {
                    Thickness th = new Thickness(0, 1, 1, 1);
                    AddGraphAreaBarABC(width, height, th,
                        _subQuestionSpreadsheetInput.ViewBarGraphInfosForGroup[2].SubjectSchool,
                        _subQuestionSpreadsheetInput.ViewBarGraphInfosForGroup[2].SubjectPref,
                        _subQuestionSpreadsheetInput.ViewBarGraphInfosForGroup[2].SubjectNational,
                        prefectureAverage, nationwideAverage);
                    AddGraphAreaBarABC(width, height, th,
                        _subQuestionSpreadsheetInput.ViewBarGraphInfosForGroup[3].SubjectSchool,
                        _subQuestionSpreadsheetInput.ViewBarGraphInfosForGroup[3].SubjectPref,
                        _subQuestionSpreadsheetInput.ViewBarGraphInfosForGroup[3].SubjectNational,
                        prefectureAverage, nationwideAverage);
                    AddGraphAreaBarABC(width, height, th,
                        _subQuestionSpreadsheetInput.ViewBarGraphInfosForGroup[4].SubjectSchool,
                        _subQuestionSpreadsheetInput.ViewBarGraphInfosForGroup[4].SubjectPref,
                        _subQuestionSpreadsheetInput.ViewBarGraphInfosForGroup[4].SubjectNational,
                        prefectureAverage, nationwideAverage);
                }
            }

            // 得点
            {
                // One bar per score column, read from ScoreBarGraphInfos at the same index.
                for (int i = 0; i < scNumer; i++)
                {
                    Thickness th = new Thickness(0, 1, 1, 1);
                    AddGraphAreaBar(width, height, th,
                        _subQuestionSpreadsheetInput.ScoreBarGraphInfos[i].SchoolScoreRateAverage,
                        _subQuestionSpreadsheetInput.ScoreBarGraphInfos[i].PrefecturalScoreRateAverage,
                        _subQuestionSpreadsheetInput.ScoreBarGraphInfos[i].NationalScoreRateAverage,
                        prefectureAverage, nationwideAverage);
                }
            }
        }

        /// <summary>
        /// 棒グラフエレメント生成
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="thickness"></param>
        /// <param name="schoolVal"></param>
        /// <param name="prefectureVal"></param>
        /// <param name="nationwideVal"></param>
        /// <param name="prefectureAverage"></param>
        /// <param name="nationwideAverage"></param>
        /// <param name="visible"></param>
        private void AddGraphAreaBar(double width, double height, Thickness thickness,
            double schoolVal, double prefectureVal, double nationwideVal,
            bool prefectureAverage, bool nationwideAverage, bool visible = true)
        {
            // Builds one bar cell and appends it to stkBarGraph, so the order of calls sets
            // left-to-right position. The cell holds an outer bordered box, a light-grey bar
            // growing up from the bottom for the school rate, and two bottom-aligned markers
            // raised by a bottom margin. Rates are percentages of the cell height: a rate of 50 in
            // a 130-unit cell gives 65 units.
            Grid grd = new Grid();
            grd.Width = width;
            grd.Height = height;

            // A switched-off average becomes -20, which is not the -1 value, so it still goes
            // through the formula below. On a 130-unit cell that gives a margin of 130 × -20 / 100
            // = -26, which pushes the marker 26 units below the cell's bottom edge.
            if (prefectureAverage == false)
            {
                prefectureVal = -20;
            }
            if (nationwideAverage == false)
            {
                nationwideVal = -20;
            }

            TextBlock tbPref = new TextBlock();
            tbPref.Name = "tbPrefecture";
            tbPref.Text = "〇";
            tbPref.FontSize = CST_FONT_SIZE_BAR_PREFECTURE;
            tbPref.VerticalAlignment = VerticalAlignment.Bottom;
            tbPref.HorizontalAlignment = HorizontalAlignment.Center;
            tbPref.TextAlignment = TextAlignment.Center;
            double bottomPref;
            // The -1 value puts the marker on the baseline. Any other value lifts it in
            // proportion: 75 on a 130-unit cell gives a margin of 97.5.
            if (prefectureVal != CST_INVALID_DATA_DOUBLE)
            {
                bottomPref = height * prefectureVal / 100.0;
            }
            else
            {
                bottomPref = 0;
            }
            tbPref.Margin = new Thickness(0, 0, 0, bottomPref);

            TextBlock tbNation = new TextBlock();
            tbNation.Name = "tbNationwide";
            tbNation.Text = "★";
            tbNation.FontSize = CST_FONT_SIZE_BAR_NATIONWIDE;
            tbNation.VerticalAlignment = VerticalAlignment.Bottom;
            tbNation.HorizontalAlignment = HorizontalAlignment.Center;
            tbNation.TextAlignment = TextAlignment.Center;
            double bottomNation;
            if (nationwideVal != CST_INVALID_DATA_DOUBLE)
            {
                bottomNation = height * nationwideVal / 100.0;
            }
            else
            {
                bottomNation = 0;
            }
            tbNation.Margin = new Thickness(0, 0, 0, bottomNation);


            // 学校
            Border bo = new Border();
            bo.Name = "border";
            bo.Width = width;
            bo.Height = height;
            bo.BorderBrush = System.Windows.Media.Brushes.Black;
            bo.BorderThickness = thickness;
            // The inner bar is two thirds of the cell width, truncated to an integer: a 29-wide
            // cell gives 19 and a 30-wide cell gives 20. The bar is bottom-aligned inside the
            // outer border and outlined on its top, left and right edges.
            Border bo2 = new Border();
            bo2.VerticalAlignment = VerticalAlignment.Bottom;
            bo2.Width = (int)(width * 2 / 3.0);
            double bottom;
            if (schoolVal != CST_INVALID_DATA_DOUBLE)
            {
                bottom = height * schoolVal / 100.0;
            }
            else
            {
                bottom = 0;
            }
            // A zero, negative or -1 school rate still leaves a 1-unit bar, so the outline shows
            // at the baseline.
            if (bottom < 1)
            {
                bottom = 1;
            }
            bo2.Height = bottom;
            bo2.Background = System.Windows.Media.Brushes.LightGray;
            bo2.BorderBrush = System.Windows.Media.Brushes.Black;
            bo2.BorderThickness = new Thickness(1, 1, 1, 0);

            // The bar's border is added before the markers, so the markers draw on top of it.
            bo.Child = bo2;
            grd.Children.Add(bo);
            grd.Children.Add(tbPref);
            grd.Children.Add(tbNation);

            // Hidden elements keep their place in the layout. Only the outer border stays visible,
            // which is how padding cells keep their slot.
            if (visible == false)
            {
                tbPref.Visibility = Visibility.Hidden;
                tbNation.Visibility = Visibility.Hidden;
                bo2.Visibility = Visibility.Hidden;
            }

            stkBarGraph.Children.Add(grd);
        }
        /// <summary>
        /// Bar cell for the grey viewpoint columns of materialNo 2. It differs from AddGraphAreaBar
        /// only in scaling the marker positions by 0.95; the school bar still uses the full height.
        /// On a 130-unit cell, a marker value of 100 sits at 123.5, while a school value of 100
        /// fills all 130.
        /// </summary>
        private void AddGraphAreaBarABC(double width, double height, Thickness thickness,
            double ValSchool, double ValPref, double ValNational,
            bool visiblePref, bool visibleNational, bool visible = true)
        {
            Grid grd = new Grid();
            grd.Width = width;
            grd.Height = height;

            // Switched-off averages become -20 here too. With the 0.95 scaling below, they end up
            // 24.7 units under the baseline (130 × 0.95 × -20 / 100).
            if (visiblePref == false)
            {
                ValPref = -20;
            }
            if (visibleNational == false)
            {
                ValNational = -20;
            }

            double tmpHeight = 0.95;

            TextBlock tbPref = new TextBlock();
            tbPref.Name = "tbPrefecture";
            tbPref.Text = "〇";
            tbPref.FontSize = CST_FONT_SIZE_BAR_PREFECTURE;
            tbPref.VerticalAlignment = VerticalAlignment.Bottom;
            tbPref.HorizontalAlignment = HorizontalAlignment.Center;
            tbPref.TextAlignment = TextAlignment.Center;
            double bottomPref;
            if (ValPref != CST_INVALID_DATA_DOUBLE)
            {
                bottomPref = height * tmpHeight * ValPref / 100.0;
            }
            else
            {
                bottomPref = 0;
            }
            tbPref.Margin = new Thickness(0, 0, 0, bottomPref);

            TextBlock tbNation = new TextBlock();
            tbNation.Name = "tbNationwide";
            tbNation.Text = "★";
            tbNation.FontSize = CST_FONT_SIZE_BAR_NATIONWIDE;
            tbNation.VerticalAlignment = VerticalAlignment.Bottom;
            tbNation.HorizontalAlignment = HorizontalAlignment.Center;
            tbNation.TextAlignment = TextAlignment.Center;
            double bottomNation;
            if (ValNational != CST_INVALID_DATA_DOUBLE)
            {
                bottomNation = height * tmpHeight * ValNational / 100.0;
            }
            else
            {
                bottomNation = 0;
            }
            tbNation.Margin = new Thickness(0, 0, 0, bottomNation);


            // 学校
            Border bo = new Border();
            bo.Name = "border";
            bo.Width = width;
            bo.Height = height;
            bo.BorderBrush = System.Windows.Media.Brushes.Black;
            bo.BorderThickness = thickness;
            Border bo2 = new Border();
            bo2.VerticalAlignment = VerticalAlignment.Bottom;
            bo2.Width = (int)(width * 2 / 3.0);
            double bottom;
            if (ValSchool != CST_INVALID_DATA_DOUBLE)
            {
                bottom = height * ValSchool / 100.0;
            }
            else
            {
                bottom = 0;
            }
            // Same 1-unit minimum for the school bar as in AddGraphAreaBar.
            if (bottom < 1)
            {
                bottom = 1;
            }
            bo2.Height = bottom;
            bo2.Background = System.Windows.Media.Brushes.LightGray;
            bo2.BorderBrush = System.Windows.Media.Brushes.Black;
            bo2.BorderThickness = new Thickness(1, 1, 1, 0);

            bo.Child = bo2;
            grd.Children.Add(bo);
            grd.Children.Add(tbPref);
            grd.Children.Add(tbNation);

            if (visible == false)
            {
                tbPref.Visibility = Visibility.Hidden;
                tbNation.Visibility = Visibility.Hidden;
                bo2.Visibility = Visibility.Hidden;
            }

            stkBarGraph.Children.Add(grd);
        }
        /// <summary>
        /// 小問別得点率ヘッダをCreate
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
            // Six stacked cells for one subquestion: large, middle and small question numbers,
            // then the trend text written vertically in the 156-unit cell, then the score
            // right-aligned, then the viewpoint. Only the top cell draws a top border, so the
            // stacked cells share single lines between them.
            StackPanel stk = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(0, 0, 0, 0),
                Children =
                    {
                        CreateBorderText("0,1,1,1",     Colors.Black, lq,      CST_WIDTH_SQ_1, CST_HEIGHT_SQ_1, false, Colors.White, false), // 大問
                        CreateBorderText("0,0,1,1",     Colors.Black, mq,      CST_WIDTH_SQ_1, CST_HEIGHT_SQ_1, false, Colors.White, false), // 中問
                        CreateBorderText("0,0,1,1",     Colors.Black, sq,      CST_WIDTH_SQ_1, CST_HEIGHT_SQ_1, false, Colors.White, false), // 小問
                        CreateBorderText("0,0,1,1",     Colors.Black, content, CST_WIDTH_SQ_1, CST_HEIGHT_SQ_CONTENT, false, Colors.White, true),  // 趣旨
                        CreateBorderText("0,0,1,1",     Colors.Black, score,   CST_WIDTH_SQ_1, CST_HEIGHT_SQ_1, true,  Colors.White, false),   // 配点
                        CreateBorderText("0,0,1,1",     Colors.Black, view,    CST_WIDTH_SQ_1, CST_HEIGHT_SQ_1, false, Colors.White, false),   // 観点
                    }
            };
            return stk;
        }
        /// <summary>
        /// 大問別得点率のCreate
        /// </summary>
        /// <returns></returns>
        private StackPanel CreateHeaderLargeQuestion()
        {
            // A title above a horizontal row of large-question columns. The title's border is
            // given no width, so it stretches to the row's width. Each column is 29 units
            // including its border, so eight columns make 232.
            int lqNumber = _subQuestionSpreadsheetInput.LargeLargeQuestionAttrInfo.Count;

            StackPanel stk = new StackPanel();
            stk.Orientation = Orientation.Vertical;
            stk.Margin = new Thickness(0, 0, 0, 0);

            {
                var c = CreateHeaderLargeQuestionTitle();
                stk.Children.Add(c);
            }
            {
                StackPanel stk2 = new StackPanel();
                stk2.Orientation = Orientation.Horizontal;
                stk2.Margin = new Thickness(0, 0, 0, 0);

                foreach (var it in _subQuestionSpreadsheetInput.LargeLargeQuestionAttrInfo)
                {
                    // Each real large question shows "-" in its viewpoint row. Padding columns are
                    // blank in all four cells.
                    var c = CreateHeaderLargeQuestionValue(it.LargeQuestion, it.Summary, it.Score, "-");
                    stk2.Children.Add(c);
                }

                if (lqNumber < CST_MIN_LQ_ELEMENT)
                {
                    for (int i = 0; i < CST_MIN_LQ_ELEMENT - lqNumber; i++)
                    {
                        var c = CreateHeaderLargeQuestionValue(string.Empty, string.Empty, string.Empty, string.Empty);
                        stk2.Children.Add(c);
                    }
                }
                stk.Children.Add(stk2);
            }

            return stk;
        }
        /// <summary>
        /// 観点別ヘッダをCeate
        /// </summary>
        /// <returns></returns>
        private StackPanel CreateHeaderViewpoint(int materialNo)
        {
            // A title above two or five viewpoint columns. The first two use the entry's Summary
            // and Score with "-" as the viewpoint. For materialNo 2, the next three get a grey
            // viewpoint cell showing the entry's View and a centred score.
            StackPanel stk = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(0, 0, 0, 0),
                Children =
                {
                   CreateHeaderViewpointTitle(materialNo)
                }
            };

            StackPanel stk2 = new StackPanel();
            stk2.Orientation = Orientation.Horizontal;
            stk2.Margin = new Thickness(0, 0, 0, 0);

            // With fewer than two viewpoint entries, blank columns are drawn instead, still two or
            // five depending on materialNo. The header therefore keeps as many viewpoint columns
            // as the grids.
            if (_subQuestionSpreadsheetInput.ViewViewpointAttrInfo.Count >= 2)
            {
                SubT2.SubQuestionSpreadsheet.ViewpointAttrInfo vatr = _subQuestionSpreadsheetInput.ViewViewpointAttrInfo[0];
                stk2.Children.Add(CreateHeaderViewpointValue(vatr.Summary, vatr.Score, "-", Colors.White));

                vatr = _subQuestionSpreadsheetInput.ViewViewpointAttrInfo[1];
                stk2.Children.Add(CreateHeaderViewpointValue(vatr.Summary, vatr.Score, "-", Colors.White));

                if (materialNo == 2)
                {
                    if (_subQuestionSpreadsheetInput.ViewViewpointAttrInfo.Count >= 3)
                    {
                        vatr = _subQuestionSpreadsheetInput.ViewViewpointAttrInfo[2];
                        // The third column's caption is the fixed attitude label plus a note line
                        // instead of vatr.Summary. Its 26 characters exceed 15, so
                        // CreateBorderText gives it the small font and a tooltip. The line-break
                        // characters are also each followed by a break when the text is split into
                        // one character per line.
                        string fild = CST_VIEW_POINT_FIELD3 + "\r\n" + CST_VIEW_POINT_FIELD4;
                        stk2.Children.Add(CreateHeaderViewpointValue(fild, vatr.Score, vatr.View, Colors.LightGray, false));

                        vatr = _subQuestionSpreadsheetInput.ViewViewpointAttrInfo[3];
                        stk2.Children.Add(CreateHeaderViewpointValue(vatr.Summary, vatr.Score, vatr.View, Colors.LightGray, false));

                        vatr = _subQuestionSpreadsheetInput.ViewViewpointAttrInfo[4];
                        stk2.Children.Add(CreateHeaderViewpointValue(vatr.Summary, vatr.Score, vatr.View, Colors.LightGray, false));
                    }
                }
            }
            else
            {
                stk2.Children.Add(CreateHeaderViewpointValue(string.Empty, string.Empty, string.Empty, Colors.White));
                stk2.Children.Add(CreateHeaderViewpointValue(string.Empty, string.Empty, string.Empty, Colors.White));
                if (materialNo == 2)
                {
                    stk2.Children.Add(CreateHeaderViewpointValue(string.Empty, string.Empty, string.Empty, Colors.White));
                    stk2.Children.Add(CreateHeaderViewpointValue(string.Empty, string.Empty, string.Empty, Colors.White));
                    stk2.Children.Add(CreateHeaderViewpointValue(string.Empty, string.Empty, string.Empty, Colors.White));
                }
            }


            stk.Children.Add(stk2);
            return stk;
        }
        /// <summary>
        /// 得点ヘッダのCreate
        /// </summary>
        /// <returns></returns>
        private StackPanel CreateHeaderScore()
        {
            // The value cells show the first entry's Score with "-" only when there is exactly one
            // score entry. Otherwise both cells are blank.
            StackPanel stk = new StackPanel();
            stk.Orientation = Orientation.Vertical;
            stk.Margin = new Thickness(0, 0, 0, 0);

            {
                var c = CreateHeaderScoreTitle();
                stk.Children.Add(c);
            }
            if (_subQuestionSpreadsheetInput.ScoreScoreAttrInfo.Count == 1)
            {
                SubT2.SubQuestionSpreadsheet.ScoreAttrInfo ratr = _subQuestionSpreadsheetInput.ScoreScoreAttrInfo[0];
                stk.Children.Add(CreateHeaderScoreValue(ratr.Score, "-", false));
            }
            else
            {
                stk.Children.Add(CreateHeaderScoreValue(string.Empty, string.Empty));
            }
            return stk;
        }

        /// <summary>
        /// 大問別得点率のタイトル
        /// </summary>
        /// <returns></returns>
        private StackPanel CreateHeaderLargeQuestionTitle()
        {
            // Fixed 35-unit title. The value columns below add 208 units (16 + 156 + 16 + 16 plus
            // four bottom borders), so the block comes to 243 tall like the others.
            StackPanel stk = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(0, 0, 0, 0)
            };
            TextBlock text = new TextBlock();
            text.Text = CST_LARAGE_QUESTION_TITLE;
            text.VerticalAlignment = VerticalAlignment.Center;
            text.HorizontalAlignment = HorizontalAlignment.Center;
            text.TextAlignment = TextAlignment.Center;

            Border bo = new Border();
            bo.Height = 35.0;
            bo.BorderBrush = new SolidColorBrush(Colors.Black);
            bo.BorderThickness = new Thickness(0, 1, 1, 1);
            bo.Child = text;
            stk.Children.Add(bo);

            return stk;
        }
        /// <summary>
        /// 大問別得点率のヘッダ
        /// </summary>
        /// <param name="lq"></param>
        /// <param name="summary"></param>
        /// <param name="score"></param>
        /// <param name="view"></param>
        /// <returns></returns>
        private StackPanel CreateHeaderLargeQuestionValue(string lq, string summary, string score, string view)
        {
            // One large-question column: the question number, the summary written vertically, the
            // score right-aligned and the viewpoint. Each cell is 28 wide with a right and a
            // bottom border.
            StackPanel stk = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(0, 0, 0, 0),
                Children =
                    {
                        CreateBorderText("0,0,1,1",     Colors.Black, lq,       CST_WIDTH_LQ_1, CST_HEIGHT_LQ_1, false, Colors.White, false),   // 大問
                        CreateBorderText("0,0,1,1",     Colors.Black, summary, CST_WIDTH_LQ_1, CST_HEIGHT_SQ_CONTENT, false, Colors.White, true),  // 趣旨
                        CreateBorderText("0,0,1,1",     Colors.Black, score,   CST_WIDTH_LQ_1, CST_HEIGHT_LQ_1, true,  Colors.White, false),   // 配点
                        CreateBorderText("0,0,1,1",     Colors.Black, view,     CST_WIDTH_LQ_1, CST_HEIGHT_LQ_1, false,  Colors.White, false),  // 観点
                    }
            };
            return stk;
        }

        /// <summary>
        /// 観点別得点率のタイトル
        /// </summary>
        /// <returns></returns>
        private StackPanel CreateHeaderViewpointTitle(int materialNo)
        {
            StackPanel stk = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(0, 0, 0, 0)
            };

            // The width covers the columns below at 28 per column plus 1 per right border. That
            // gives 2 × 28 + 2 = 58 units, or 5 × 28 + 5 = 145 for materialNo 2.
            int viewNum = 2;
            int viewWidth = 2;
            if (materialNo == 2)
            {
                viewNum += 3;
                viewWidth += 3;
            }
            TextBlock text = new TextBlock();
            text.Text = CST_VIEW_POINT_TITLE;
            text.VerticalAlignment = VerticalAlignment.Center;
            text.HorizontalAlignment = HorizontalAlignment.Center;
            text.TextAlignment = TextAlignment.Center;
            text.TextWrapping = TextWrapping.WrapWithOverflow;

            Border bo = new Border();
            // Together with the 191 units of the three value rows (156 + 16 + 16 plus three
            // borders), this 52-unit title makes the common 243 height.
            bo.Height = 52.0;
            bo.Width = CST_WIDTH_SQ_1 * viewNum + viewWidth;
            bo.BorderBrush = new SolidColorBrush(Colors.Black);
            bo.BorderThickness = new Thickness(0, 1, 1, 1);
            bo.Child = text;
            stk.Children.Add(bo);

            return stk;
        }
        /// <summary>
        /// 観点別得点率のヘッダ
        /// </summary>
        /// <param name="summary"></param>
        /// <param name="score"></param>
        /// <param name="view"></param>
        /// <param name="backColor"></param>
        /// <param name="scoreAlignment"></param>
        /// <returns></returns>
        private StackPanel CreateHeaderViewpointValue(string summary, string score, string view, Color backColor, bool scoreAlignment = true)
        {
            // backColor tints only the viewpoint cell. Passing scoreAlignment as false centres the
            // score instead of right-aligning it.
            StackPanel stk = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(0, 0, 0, 0),
                Children =
                    {
                        CreateBorderText("0,0,1,1",     Colors.Black, summary,  CST_WIDTH_VP_1, CST_HEIGHT_SQ_CONTENT, false, Colors.White, true),     // 趣旨
                        CreateBorderText("0,0,1,1",     Colors.Black, score,    CST_WIDTH_VP_1, CST_HEIGHT_LQ_1, scoreAlignment,  Colors.White, false),     // 配点
                        CreateBorderText("0,0,1,1",     Colors.Black, view,     CST_WIDTH_VP_1, CST_HEIGHT_LQ_1, false,   backColor, false),    // 観点
                    }
            };
            return stk;
        }
        /// <summary>
        /// 得点のタイトル
        /// </summary>
        /// <returns></returns>
        private StackPanel CreateHeaderScoreTitle()
        {
            StackPanel stk = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(0, 0, 0, 0)
            };
            TextBlock text = new TextBlock();
            text.Text = CST_SCORE_TITLE;
            text.VerticalAlignment = VerticalAlignment.Center;
            text.HorizontalAlignment = HorizontalAlignment.Center;
            text.TextAlignment = TextAlignment.Center;
            text.TextWrapping = TextWrapping.WrapWithOverflow;


            Border bo = new Border();
            // 209 units tall, so that with the two 17-unit value cells below (16 plus a bottom
            // border each) the score block also comes to 243 units.
            bo.Height = 209.0;
            bo.Width = CST_WIDTH_BORDER_1;
            bo.BorderBrush = new SolidColorBrush(Colors.Black);
            bo.BorderThickness = new Thickness(0, 1, 1, 1);
            bo.Child = text;
            stk.Children.Add(bo);

            return stk;
        }
        /// <summary>
        /// 得点のヘッダ
        /// </summary>
        /// <param name="score"></param>
        /// <param name="view"></param>
        /// <param name="scoreAlignment"></param>
        /// <returns></returns>
        private StackPanel CreateHeaderScoreValue(string score, string view, bool scoreAlignment = true)
        {
            StackPanel stk = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(0, 0, 0, 0),
                Children =
                    {
                        CreateBorderText("0,0,1,1",     Colors.Black, score, CST_WIDTH_SCORE_1, CST_HEIGHT_SCORE_2, scoreAlignment, Colors.White, false),       // 配点
                        CreateBorderText("0,0,1,1",     Colors.Black, view,  CST_WIDTH_SCORE_1, CST_HEIGHT_SCORE_2, false, Colors.White, false),     // 観点
                    }
            };
            return stk;
        }
        /// <summary>
        /// ヘッダ用テキストボックスCreate
        /// </summary>
        /// <param name="borderKind"></param>
        /// <param name="str"></param>
        /// <param name="alignmentRight"></param>
        /// <returns></returns>
        private Border CreateBorderText(string borderKind, Color color, string str,
            double width, double height, bool alignmentRight, Color backColor, bool lengthCheck = false)
        {
            // Builds one header cell: a fixed-size wrapping TextBlock inside a Border. The border
            // widths come from a "left,top,right,bottom" string such as "0,0,1,1". Text is
            // right-aligned when alignmentRight is true and centred otherwise.
            Border border;
            TextBlock tb = new TextBlock();
            tb.Width = width;
            tb.Height = height;
            tb.TextWrapping = TextWrapping.Wrap;
            if (alignmentRight == true)
            {
                tb.TextAlignment = TextAlignment.Right;
            }
            else
            {
                tb.TextAlignment = TextAlignment.Center;
            }

            // Summary cells are split into one character per line. Text of 15 or more characters
            // switches to 8-point size, but only text longer than 15 also gets a tooltip, so a
            // 15-character string is shrunk without one. The tooltip shows the split text, not the
            // original.
            if (lengthCheck)
            {
                if (str.Length >= 15)
                {
                    tb.FontSize = 8;
                }

                string tmp = MakeStringForVerticalDisplay(str);

                if (str.Length > 15)
                {
                    tb.ToolTip = tmp;
                }
                tb.Text = tmp;
            }
            else
            {
                tb.Text = str;
            }
            tb.Background = new SolidColorBrush(backColor);
            border = new Border();
            border.BorderBrush = new SolidColorBrush(color);

            // A string that does not split into exactly four parts gives no border at all. A part
            // that is not an integer counts as 0, so "1,x,1,1" gives Thickness(1,0,1,1).
            string[] values = borderKind.Split(new[] { ',' });
            if (values.Length == 4)
            {
                if (int.TryParse(values[0], out var tmpLeft) == false)
                {
                    tmpLeft = 0;
                }
                if (int.TryParse(values[1], out var tmpTop) == false)
                {
                    tmpTop = 0;
                }
                if (int.TryParse(values[2], out var tmpRight) == false)
                {
                    tmpRight = 0;
                }
                if (int.TryParse(values[3], out var tmpBottom) == false)
                {
                    tmpBottom = 0;
                }
                border.BorderThickness = new Thickness(tmpLeft, tmpTop, tmpRight, tmpBottom);
            }
            else
            {
                border.BorderThickness = new Thickness(0, 0, 0, 0);
            }
            border.Child = tb;
            return border;
        }
        /// <summary>
        /// 縦書きができないお代わりに文字を"\r\n"で区切る
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private string MakeStringForVerticalDisplay(string str)
        {
            // Appends a CRLF after every character, which makes the text read top to bottom in a
            // wrapping TextBlock. For example "ab" becomes "a", CRLF, "b", CRLF, including a final
            // break, and an empty string stays empty.
            string retStr = string.Empty;

            for (int i = 0; i < str.Length; i++)
            {
                retStr += str[i].ToString();
                retStr += "\r\n";
            }

            return retStr;
        }
        #endregion ヘッダ

        #region 問う別得点率
        /// <summary>
        /// データテーブルの作成
        /// </summary>
        /// <param name="sqNumer"></param>
        /// <param name="lqNumber"></param>
        /// <param name="vpNumber"></param>
        /// <param name="scNumer"></param>
        /// <returns></returns>
        private DataTable MakeDataTableForQuestion(int sqNumer, int lqNumber, int vpNumber, int scNumer)
        {
            // The first two columns identify the row: the class name and the rate label. The rest
            // follow the same group order as the grid columns. Every column is a string that
            // defaults to empty, so cells that are never written show nothing.
            DataTable dataTable = new DataTable();

            // クラス
            dataTable.Columns.Add("ClassName", typeof(string));
            // 得点率／正答率／無回答率
            dataTable.Columns.Add("Rate", typeof(string));

            // 小問
            for (int i = 0; i < sqNumer; i++)
            {
                // The "0##" format pads to three digits, so 3 gives 003 and 42 gives 042. Past 999
                // it just gains digits, so the names stay unique.
                string columnName = CST_DATA_COLUMN_QUESTION_HEADER_PREFIX + i.ToString("0##");
                DataColumn col = new DataColumn();
                col.ColumnName = columnName;
                col.DataType = typeof(string);
                col.DefaultValue = string.Empty;

                dataTable.Columns.Add(col);
            }
            // 大問
            for (int i = 0; i < lqNumber; i++)
            {
                string columnName = CST_DATA_COLUMN_LARGEQUESTION_HEADER_PREFIX + i.ToString("0##");
                DataColumn col = new DataColumn();
                col.ColumnName = columnName;
                col.DataType = typeof(string);
                col.DefaultValue = string.Empty;

                dataTable.Columns.Add(col);
            }
            // 観点
            for (int i = 0; i < vpNumber; i++)
            {
                string columnName = CST_DATA_COLUMN_VIEWPOINT_HEADER_PREFIX + i.ToString("0##");
                DataColumn col = new DataColumn();
                col.ColumnName = columnName;
                col.DataType = typeof(string);
                col.DefaultValue = string.Empty;

                dataTable.Columns.Add(col);
            }
            // 得点
            for (int i = 0; i < scNumer; i++)
            {
                string columnName = CST_DATA_COLUMN_SCORE_HEADER_PREFIX + i.ToString("0##");
                DataColumn col = new DataColumn();
                col.ColumnName = columnName;
                col.DataType = typeof(string);
                col.DefaultValue = string.Empty;

                dataTable.Columns.Add(col);
            }


            return dataTable;
        }
        /// <summary>
        /// ヘッダ部分を作成
        /// </summary>
        private void MakeHeaderForQuestionGrid(int sqNumer, int lqNumber, int vpNumber, int scNumer)
        {
            // 元々あったデータグリッドのカラムをクリア
            int columnCount = dgvQuestion.Columns.Count;
            // Removes every column after the first two by always taking the one at index 2. This
            // clears the previous display's generated columns while the two leading columns stay.
            // Removing at a moving index i would skip every second column.
            for (int i = CST_START_COLUMN_NO_QUESTION + 2; i < columnCount; i++)
            {
                dgvQuestion.Columns.Remove(dgvQuestion.Columns[CST_START_COLUMN_NO_QUESTION + 2]);
            }
            // 小問
            int horizontalAlignment = 1;
            // The column captions are only the group letters a to d. The descriptive header sits
            // in the separate stkHeader panel above the grid.
            for (int i = 0; i < sqNumer; i++)
            {
                string bindName = CST_DATA_COLUMN_QUESTION_HEADER_PREFIX + i.ToString("0##");
                dgvQuestion.Columns.Add(CreateDataGridTextColumn(bindName, "a", horizontalAlignment, Colors.White));
            }
            // 大問
            for (int i = 0; i < lqNumber; i++)
            {
                string bindName = CST_DATA_COLUMN_LARGEQUESTION_HEADER_PREFIX + i.ToString("0##");
                dgvQuestion.Columns.Add(CreateDataGridTextColumn(bindName, "b", horizontalAlignment, Colors.White));
            }
            // 観点
            for (int i = 0; i < vpNumber; i++)
            {
                string bindName = CST_DATA_COLUMN_VIEWPOINT_HEADER_PREFIX + i.ToString("0##");
                // Viewpoint columns from index 2 on, which exist only when materialNo is 2, get a
                // LightGray cell background to match the grey viewpoint cells in the header.
                if (i < 2)
                {
                    dgvQuestion.Columns.Add(CreateDataGridTextColumn(bindName, "c", horizontalAlignment, Colors.White));
                }
                else
                {
                    dgvQuestion.Columns.Add(CreateDataGridTextColumn(bindName, "c", horizontalAlignment, Colors.LightGray));
                }
            }
            // 得点
            for (int i = 0; i < scNumer; i++)
            {
                string bindName = CST_DATA_COLUMN_SCORE_HEADER_PREFIX + i.ToString("0##");
                dgvQuestion.Columns.Add(CreateDataGridTextColumn(bindName, "d", horizontalAlignment, Colors.White));
            }
        }
        #endregion

        #region 平均得点率
        /// <summary>
        /// データテーブルの作成
        /// </summary>
        /// <param name="sqNumer"></param>
        /// <param name="lqNumber"></param>
        /// <param name="vpNumber"></param>
        /// <param name="scNumer"></param>
        /// <returns></returns>
        private DataTable MakeDataTableForAverage(int sqNumer, int lqNumber, int vpNumber, int scNumer)
        {
            // Same column names and order as the question table but without ClassName and Rate, so
            // the average grid's columns start at index 0.
            DataTable dataTable = new DataTable();
            // 小問
            for (int i = 0; i < sqNumer; i++)
            {
                string columnName = CST_DATA_COLUMN_QUESTION_HEADER_PREFIX + i.ToString("0##");
                DataColumn col = new DataColumn();
                col.ColumnName = columnName;
                col.DataType = typeof(string);
                col.DefaultValue = string.Empty;

                dataTable.Columns.Add(col);
            }
            // 大問
            for (int i = 0; i < lqNumber; i++)
            {
                string columnName = CST_DATA_COLUMN_LARGEQUESTION_HEADER_PREFIX + i.ToString("0##");
                DataColumn col = new DataColumn();
                col.ColumnName = columnName;
                col.DataType = typeof(string);
                col.DefaultValue = string.Empty;

                dataTable.Columns.Add(col);
            }
            // 観点
            for (int i = 0; i < vpNumber; i++)
            {
                string columnName = CST_DATA_COLUMN_VIEWPOINT_HEADER_PREFIX + i.ToString("0##");
                DataColumn col = new DataColumn();
                col.ColumnName = columnName;
                col.DataType = typeof(string);
                col.DefaultValue = string.Empty;

                dataTable.Columns.Add(col);
            }
            // 得点
            for (int i = 0; i < scNumer; i++)
            {
                string columnName = CST_DATA_COLUMN_SCORE_HEADER_PREFIX + i.ToString("0##");
                DataColumn col = new DataColumn();
                col.ColumnName = columnName;
                col.DataType = typeof(string);
                col.DefaultValue = string.Empty;

                dataTable.Columns.Add(col);
            }


            return dataTable;
        }
        /// <summary>
        /// ヘッダ部分を作成
        /// </summary>
        private void MakeHeaderForAveragerGrid(int sqNumer, int lqNumber, int vpNumber, int scNumer)
        {
            // The average grid has no leading columns to keep, so it uses the generic builder,
            // which clears from index 0.
            MakeHeaderForGrid(dgvAverage, sqNumer, lqNumber, vpNumber, scNumer);
        }
        /// <summary>
        /// 引数で与えたDataGridにヘッダをCreateして挿入する
        /// </summary>
        /// <param name="dg"></param>
        /// <param name="sqNumer"></param>
        /// <param name="lqNumber"></param>
        /// <param name="vpNumber"></param>
        /// <param name="scNumer"></param>
        private void MakeHeaderForGrid(DataGrid dg, int sqNumer, int lqNumber, int vpNumber, int scNumer)
        {
            // 元々あったデータグリッドのカラムをクリア
            int columnCount = dg.Columns.Count;
            // Clears every existing column by repeatedly removing the one at index 0. It then adds
            // columns in the same order and with the same styling as MakeHeaderForQuestionGrid.
            for (int i = CST_START_COLUMN_NO_QUESTION; i < columnCount; i++)
            {
                dg.Columns.Remove(dg.Columns[CST_START_COLUMN_NO_QUESTION]);
            }
            // 小問
            int horizontalAlignment = 1;
            for (int i = 0; i < sqNumer; i++)
            {
                string bindName = CST_DATA_COLUMN_QUESTION_HEADER_PREFIX + i.ToString("0##");
                dg.Columns.Add(CreateDataGridTextColumn(bindName, "a", horizontalAlignment, Colors.White));
            }
            // 大問
            for (int i = 0; i < lqNumber; i++)
            {
                string bindName = CST_DATA_COLUMN_LARGEQUESTION_HEADER_PREFIX + i.ToString("0##");
                dg.Columns.Add(CreateDataGridTextColumn(bindName, "b", horizontalAlignment, Colors.White));
            }
            // 観点
            for (int i = 0; i < vpNumber; i++)
            {
                string bindName = CST_DATA_COLUMN_VIEWPOINT_HEADER_PREFIX + i.ToString("0##");
                if (i < 2)
                {
                    dg.Columns.Add(CreateDataGridTextColumn(bindName, "c", horizontalAlignment, Colors.White));
                }
                else
                {
                    dg.Columns.Add(CreateDataGridTextColumn(bindName, "c", horizontalAlignment, Colors.LightGray));
                }
            }
            // 得点
            for (int i = 0; i < scNumer; i++)
            {
                string bindName = CST_DATA_COLUMN_SCORE_HEADER_PREFIX + i.ToString("0##");
                dg.Columns.Add(CreateDataGridTextColumn(bindName, "d", horizontalAlignment, Colors.White));
            }
        }
        #endregion


        #region F2データ系
        /// <summary>
        /// ヘッダのセルを作る
        /// </summary>
        /// <param name="headerName"></param>
        /// <returns></returns>
        private StackPanel CreateHeader(string headerName)
        {
            // Wraps the short caption in a borderless 19 by 16 box that becomes the column header.
            StackPanel stk = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(0, 0, 0, 0),
                Children =
                    {
                        CreateBorderTextForGrid(headerName,  CST_WIDTH_SQ_2, CST_HEIGHT_SQ_1, false), // 大問
                    }
            };
            return stk;
        }
        /// <summary>
        /// DataGridTextColumnをCreateする
        /// </summary>
        /// <param name="bindName"></param>
        /// <param name="headerName"></param>
        /// <param name="horizontalAlignment">1:Center, 2:Right</param>
        /// <returns></returns>
        private DataGridTextColumn CreateDataGridTextColumn(string bindName, string headerName, int horizontalAlignment, Color backColor)
        {
            // Builds a text column bound by name to the DataTable column with that name, so the
            // name must be one that MakeDataTableForQuestion or MakeDataTableForAverage created.
            // Mode 1 centres the cell text and mode 2 right-aligns it. Every call in this class
            // passes 1.
            DataGridTextColumn col = new DataGridTextColumn();
            col.Binding = new Binding(bindName);
            col.Header = CreateHeader(headerName);
            if (horizontalAlignment == 1)
            {
                Style colCell = new Style
                {
                    TargetType = typeof(TextBlock),
                    Setters = {
                        new Setter { Property = TextBlock.VerticalAlignmentProperty, Value = VerticalAlignment.Center },
                        new Setter { Property = TextBlock.HorizontalAlignmentProperty, Value = HorizontalAlignment.Center }
                    }
                };
                col.ElementStyle = colCell;
            }
            else if (horizontalAlignment == 2)
            {
                Style colCell = new Style
                {
                    TargetType = typeof(TextBlock),
                    Setters = {
                        new Setter { Property = TextBlock.VerticalAlignmentProperty, Value = VerticalAlignment.Center },
                        new Setter { Property = TextBlock.HorizontalAlignmentProperty, Value = HorizontalAlignment.Right }
                    }
                };
                col.ElementStyle = colCell;
            }
            else
            {
                Style colCell = new Style
                {
                    TargetType = typeof(TextBlock),
                    Setters = {
                        new Setter { Property = TextBlock.VerticalAlignmentProperty, Value = VerticalAlignment.Center },
                        new Setter { Property = TextBlock.BackgroundProperty, Value = new SolidColorBrush(backColor) }
                    }
                };
            }
            // カラム全体の色を変更（背景は白色にしておき、LightGray時のみTextBlockの色を設定）
            Style colHeader = new Style
            {
                TargetType = typeof(DataGridCell),
                Setters = {
                        new Setter { Property = DataGridCell.BackgroundProperty, Value = new SolidColorBrush(backColor) }
                    }
            };
            // This style sets the background of the whole data cell, which is how the grey
            // viewpoint columns get their colour. Despite its name, colHeader styles the data
            // cells, not the header.
            col.CellStyle = colHeader;

            return col;
        }
        /// <summary>
        /// テーブルのボーダ＋テキスト（グリッド用）を生成する
        /// </summary>
        /// <param name="str"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="alignmentRight"></param>
        /// <returns></returns>
        private Border CreateBorderTextForGrid(string str,
            double width, double height, bool alignmentRight)
        {
            // Header caption box for the grid. Its text is centred unless alignmentRight is true,
            // its size is fixed, and its border has zero width.
            TextBlock tb = new TextBlock();
            tb.TextWrapping = TextWrapping.Wrap;
            if (alignmentRight == true)
            {
                tb.TextAlignment = TextAlignment.Right;
            }
            else
            {
                tb.TextAlignment = TextAlignment.Center;
            }
            tb.Text = str;
            Border border = new Border()
            {
                Width = width,
                Height = height,
                BorderBrush = Brushes.Black,
                BorderThickness = new Thickness(0, 0, 0, 0),
                Child = tb,
            };
            return border;
        }

        /// <summary>
        /// 得点率データをロードする
        /// </summary>
        private void LoadDataToQuestionDatatable(int materialNo)
        {
            // Adds one row per entry of SubViewPointRowDataClass and reads the large-question,
            // viewpoint and score row lists at the same index. All four lists must be in the same
            // class order and be no shorter than the first one.
            int viweCounter = 0;
            foreach (var vpRow in _subQuestionSpreadsheetInput.SubViewPointRowDataClass)
            {
                DataRow dr = _questionDataTable.NewRow();

                dr["ClassName"] = vpRow.ClassName;
                // Every class row gets the same rate label in the Rate column.
                dr["Rate"] = "得点率";
                int colCnt = 0;
                {
                    foreach (var it in vpRow.Data)
                    {
                        string str = CST_DATA_COLUMN_QUESTION_HEADER_PREFIX + colCnt.ToString("0##");
                        // Numeric text is cast to int, which truncates toward zero: "87.6" shows
                        // as 87 and "-0.4" as 0. Text that is not numeric shows as "-".
                        if (double.TryParse(it, out double value))
                        {
                            dr[str] = ((int)value).ToString();
                        }
                        else
                        {
                            dr[str] = "-";
                        }

                        colCnt++;
                    }
                }
                {
                    colCnt = 0;
                    // Large-question values are written from LGColumn000 upward, and both -1 and
                    // non-numeric text show "-". Columns past the input's count keep their empty
                    // default, which is how padding columns stay blank.
                    foreach (var it in _subQuestionSpreadsheetInput.LargeViewPointRowDataClass[viweCounter].Data)
                    {
                        string str = CST_DATA_COLUMN_LARGEQUESTION_HEADER_PREFIX + colCnt.ToString("0##");
                        if (double.TryParse(it, out double value))
                        {
                            if (value != CST_INVALID_DATA_DOUBLE)
                            {
                                dr[str] = ((int)value).ToString();
                            }
                            else
                            {
                                dr[str] = "-";
                            }
                        }
                        else
                        {
                            dr[str] = "-";
                        }
                        colCnt++;
                    }
                }
                {
                    SubT2.SubQuestionSpreadsheet.ViewPointRowDataClass tmps = _subQuestionSpreadsheetInput.ViewViewPointRowDataClass[viweCounter];
                    int tmpCnt = 0;
                    colCnt = 0;
                    foreach (var it in tmps.Data)
                    {
                        // The first two viewpoint entries are numeric rates. For materialNo 2,
                        // later entries are copied unchanged as text into the grey columns. For
                        // other materials they are skipped, and no column exists for them.
                        if (tmpCnt < 2)
                        {
                            string str = CST_DATA_COLUMN_VIEWPOINT_HEADER_PREFIX + colCnt.ToString("0##");
                            if (double.TryParse(it, out double value))
                            {
                                dr[str] = ((int)value).ToString();
                            }
                            else
                            {
                                dr[str] = "-";
                            }
                        }
                        else if (materialNo == 2)
                        {
                            string str = CST_DATA_COLUMN_VIEWPOINT_HEADER_PREFIX + colCnt.ToString("0##");
                            dr[str] = it;
                        }
                        tmpCnt++;
                        colCnt++;
                    }
                }
                {
                    // Score values follow the same rules as large-question values: truncated
                    // numbers, with "-" for -1 or non-numeric text.
                    SubT2.SubQuestionSpreadsheet.ViewPointRowDataClass tmps = _subQuestionSpreadsheetInput.ScoreViewPointRowDataClass[viweCounter];
                    colCnt = 0;
                    foreach (var it in tmps.Data)
                    {
                        string str = CST_DATA_COLUMN_SCORE_HEADER_PREFIX + colCnt.ToString("0##");
                        if (double.TryParse(it, out double value))
                        {
                            if (value != CST_INVALID_DATA_DOUBLE)
                            {
                                dr[str] = ((int)value).ToString();
                            }
                            else
                            {
                                dr[str] = "-";
                            }
                        }
                        else
                        {
                            dr[str] = "-";
                        }
                        colCnt++;
                    }
                }
                _questionDataTable.Rows.Add(dr);
                // viweCounter moves forward once per class row, keeping the parallel row lists in
                // step.
                viweCounter++;
            }
        }

        /// <summary>
        /// Always appends four rows in a fixed order: blank, school, prefecture, nationwide. A
        /// switched-off average is replaced by a blank row instead of being left out, so each
        /// average stays on the same row whatever options are set.
        /// </summary>
        private void LoadDataToAverageDatatable(int materialNo, bool prefectureAverage, bool nationwideAverage)
        {
            LoadDummyDataToAverageDatatable();
            LoadEachDataToAverageDatatable(_subQuestionSpreadsheetInput.SubAverageScoreRateSchool,
                _subQuestionSpreadsheetInput.LargeAverageScoreRateSchool,
                _subQuestionSpreadsheetInput.ViewAverageScoreRateSchoolForGroup,
                _subQuestionSpreadsheetInput.ScoreAverageScoreRateSchool, materialNo);
            if (prefectureAverage)
            {
                LoadEachDataToAverageDatatable(_subQuestionSpreadsheetInput.SubAverageScoreRatePrefecture,
                    _subQuestionSpreadsheetInput.LargeAverageScoreRatePrefecture,
                    _subQuestionSpreadsheetInput.ViewAverageScoreRatePrefectureForGroup,
                    _subQuestionSpreadsheetInput.ScoreAverageScoreRatePrefecture, materialNo);
            }
            else
            {
                LoadDummyDataToAverageDatatable();
            }
            if (nationwideAverage)
            {
                LoadEachDataToAverageDatatable(_subQuestionSpreadsheetInput.SubAverageScoreRateNationwide,
                    _subQuestionSpreadsheetInput.LargeAverageScoreRateNationwide,
                    _subQuestionSpreadsheetInput.ViewAverageScoreRateNationwideForGroup,
                    _subQuestionSpreadsheetInput.ScoreAverageScoreRateNationwide, materialNo);
            }
            else
            {
                LoadDummyDataToAverageDatatable();
            }
        }
        /// <summary>
        /// Fills one average row from four lists, one per column group. Each value is truncated
        /// toward zero, so 66.9 shows as 66, and the -1 value shows as "-".
        /// </summary>
        private void LoadEachDataToAverageDatatable(List<double> lstSub, List<double> lstLarge, List<double> lstView, List<double> lstScore, int materialNo)
        {
            DataRow dr = _averageDataTable.NewRow();
            int counter;
            {
                counter = 0;
                foreach (double it in lstSub)
                {
                    string str = CST_DATA_COLUMN_QUESTION_HEADER_PREFIX + counter.ToString("0##");
                    // Only subquestion entries that have a matching column are written. The
                    // counter moves forward only on a match, so once a name is missing, every
                    // later entry checks that same name and is skipped.
                    if (_averageDataTable.Columns.Contains(str))
                    {
                        if (it != CST_INVALID_DATA_DOUBLE)
                        {
                            dr[str] = ((int)Math.Truncate(it)).ToString();
                        }
                        else
                        {
                            dr[str] = "-";
                        }
                        counter++;
                    }
                }
            }
            {
                counter = 0;
                foreach (double it in lstLarge)
                {
                    string str = CST_DATA_COLUMN_LARGEQUESTION_HEADER_PREFIX + counter.ToString("0##");
                    if (it != CST_INVALID_DATA_DOUBLE)
                    {
                        dr[str] = ((int)Math.Truncate(it)).ToString();
                    }
                    else
                    {
                        dr[str] = "-";
                    }
                    counter++;
                }
            }
            {
                counter = 0;
                int tmpCounter = 0;
                foreach (double it in lstView)
                {
                    string str = CST_DATA_COLUMN_VIEWPOINT_HEADER_PREFIX + counter.ToString("0##");
                    if (it != CST_INVALID_DATA_DOUBLE)
                    {
                        dr[str] = ((int)Math.Truncate(it)).ToString();
                    }
                    else
                    {
                        dr[str] = "-";
                    }
                    counter++;
                    tmpCounter++;
                    // For materials other than 2, the loop stops after two values because only two
                    // viewpoint columns exist. For materialNo 2 every entry is written, so the
                    // list must not be longer than the five columns.
                    if ((tmpCounter >= 2) && (materialNo != 2))    // 理科は2列までしか取得しない
                    {
                        break;
                    }
                }
            }
            {
                counter = 0;
                foreach (double it in lstScore)
                {
                    string str = CST_DATA_COLUMN_SCORE_HEADER_PREFIX + counter.ToString("0##");
                    if (it != CST_INVALID_DATA_DOUBLE)
                    {
                        dr[str] = ((int)Math.Truncate(it)).ToString();
                    }
                    else
                    {
                        dr[str] = "-";
                    }
                    counter++;
                }
            }

            _averageDataTable.Rows.Add(dr);
        }
        /// <summary>
        /// A new row takes each column's default, so every cell in this row is an empty string.
        /// </summary>
        private void LoadDummyDataToAverageDatatable()
        {
            DataRow dr = _averageDataTable.NewRow();

            _averageDataTable.Rows.Add(dr);
        }
        #endregion


        #region 共通子関数
        /// <summary>
        /// Passes straight through to Utility.DoEvents.
        /// </summary>
        private void DoEvents() { Utility.DoEvents(); }
        #endregion
    }
}
