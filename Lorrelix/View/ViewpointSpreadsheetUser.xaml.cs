/*
 * A WPF user control that shows a viewpoint score sheet for the current grade and subject.
 * ReDisplayViewPointSheetU rebuilds the sheet from the parent's ParameterViewpointSpreadsheet in a
 * fixed order: it clears the previous names, table and DataContext, builds the header stack, and
 * builds a DataTable sized from that stack. It fills the table only when header info exists, then
 * binds it and sizes the header. sGrade and sSubject remember the last grade and subject shown, so
 * the column on/off list survives redisplays until either changes. CopyExcel runs the Excel copy
 * body on an STA worker thread behind a LoadDialog, then sends the temporary workbook's first
 * sheet to the clipboard.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Lorrelix.Common;
using Lorrelix.Dialog;
using Lorrelix.Model;
using Lorrelix.ScrollControl;
using Lorrelix.View.SubT2;
using SQliteDatabase;

namespace Lorrelix.View
{
    public partial class ViewpointSpreadsheetUser : UserControl
    {
        #region 文言
        private const string CST_VIEW_CHI = "知";
        private const string CST_VIEW_SHI = "思";
        #endregion 文言

        #region Const
        private const double CST_CHK_WIDTH = 105;             // 観点 チェックボックス幅
        /// <summary>
        /// 105 × 0.286 ≈ 30, so the shrunk checkbox column is roughly 30% of the normal width.
        /// </summary>
        private const double CST_CHK_SHRINKED_WIDTH = 30;     // 観点 チェックボックス幅 × 0.286

        private const double CST_GRD_WIDTH = 84;              // 観点 印刷 テーブル幅

        private const double CST_CHK_WIDTH2 = 18;             // 観点 チェックボックス幅 + 初期設定
        private const double CST_CHK_HEIGHT = 20;             // 観点 チェックボックス幅 + 初期設定
        private const double CST_GRD_HEIGHT2 = 20;            // 観点 テーブル高さ
        private const double CST_GRD_HEIGHT3 = 21;            // 観点 テーブル高さ + 初期設定

        private const string CST_FONT_MS = "ＭＳ ゴシック";
        private const double CST_FONT_SIZE1 = 12;             // テーブル用フォントサイズ
        private const double CST_FONT_SIZE2 = 7;              // テーブル用フォントサイズ
        private const double CST_FONT_SIZE3 = 9;
        private const double CST_FONT_SIZE4 = 11;
        private const double CST_FONT_SIZE5 = 10;

        private const double CST_GRD_WIDTH1 = 35;             // データグリッド 幅
        private const double CST_GRD_WIDTH2 = 104;            // データグリッド 幅

        private const double CST_CELL_TEXT_HEIGHT = 20;       // データグリッド テキスト 高さ
        private const double CST_CELL_TEXT_WIDTH = 26;        // データグリッド テキスト 幅

        /// <summary>
        /// The first five grid columns are fixed; the viewpoint columns follow them.
        /// </summary>
        private const int CST_FIXED_COLUMN_NUMBER = 5;        // 観点 固定カラム数

        // 観点 削除用の開始カラム実数
        private const int CST_DELETE_START_COLUMN_NO = CST_FIXED_COLUMN_NUMBER + 1;

        // 評価P 確認P 判定
        private const string CST_PREV_HYOKAP = "HP";          // 観点 表示用
        private const string CST_PREV_JUDGE = "JD";           // 観点 表示用
        private const string CST_PREV_KAKUNINP = "KP";        // 観点 表示用
        private const string CST_PREV_SHRINK = "SH";          // 観点 表示用

        // 評価P 確認P 判定
        private const string CST_COLUMN_KNOELEDGE = "Knowledge";    // 観点 Export用
        private const string CST_COLUMN_THINKING = "Thinking";      // 観点 Export用
        private const string CST_COLUMN_SENSITIVE = "Sensitive";    // 観点 Export用
        private const string CST_COLUMN_TOTAL = "Total";            // 観点 Export用

        // 評価P 確認P 判定
        private const string CST_HEADER_HYOUKAP = "評価P";    // 観点 Export用
        private const string CST_HEADER_KAKUNINP = "確認P";   // 観点 Export用
        private const string CST_HEADER_HANTEI = "判 定";     // 観点 Export用
        private const string CST_HEADER_SYUKUSYOU = "    ";   // 観点 Export用

        private const string CST_ALL_CLASS_STR = "全組";

        // 観点 基準計算用
        private const int CST_BASE_SCORE_NUMBER = 4;
        private const int CST_BASE_JUDGE_NUMBER = 3;
        private const int CST_IND_SCORE_A = 3;
        private const int CST_IND_SCORE_B = 2;
        private const int CST_IND_SCORE_C = 1;
        private const double CST_IND_JUDGE_A = 2.5;
        private const double CST_IND_JUDGE_B = 1.5;
        private const double CST_IND_JUDGE_C = 0.0;
        #endregion Const

        #region メンバ宣言
        /// <summary>
        /// Source of every display condition read during a redisplay, through
        /// ParameterViewpointSpreadsheet.
        /// </summary>
        private readonly ViewpointSpreadsheetBase _parent;
      
        private readonly CurrentTargetModel _currentTargetModel;
        private readonly string[] schName = { "1学期合計", "2学期合計", "3学期合計", "年間合計" };
        private readonly string[] yearInd = { "A", "A", "A", "A" };
        private readonly string[] subjectName = { "国語", "社会", "数学", "理科", "英語", };

        #region チェックボックスの有り無し情報

        // 観点 状態保存用
        private List<ColumnOnOffInfo> _lstColumnOnOffInfo = null;
        #endregion

        #region データテーブル
        // 観点 データテーブル
        private DataTable _viewPointDataTable = null;
        #endregion

        #region ヘッダ・フルスコア情報

        // 観点評価 ヘッダ＆フルスコア情報
        private List<ViewPointHeaderAndFullScoreInfoU> _lstViewPointHeaderAndFullScoreInfo = null;

        #endregion
        #region スクロール制御

        // 観点 制御用クラス(スクロールの同期を取るクラス)
        private DataGridScrollSynchronizer _scrollSynchronizer = null;
        #endregion

        #region 表示条件

        // 表示条件
        private SemesterPeriod.SemesterType eSemester;

        /// <summary>
        /// Both flags are copied from the parent's parameters at the start of each redisplay; bInd
        /// decides which of the two grids is shown and scroll-synchronized.
        /// </summary>
        private bool bJudgeABC;
        private bool bInd;

        /// <summary>
        /// Grade and subject of the previous redisplay, compared against the current ones to decide
        /// whether the column on/off list is recreated.
        /// </summary>
        private int sGrade;
        private int sSubject;
        private int sAllTermNumber;
        private string sClass;

        private string[] rName;
        private double[,] gAve;
        private List<SumScore> gSum;
        private AverageScore[,] asAve;
        private List<SumScore> lSum;
        private string[,] gJudge;
        private Dictionary<int, Dictionary<int, int>> maxScores;
        private Dictionary<int, Dictionary<int, BorderScore>> termBorders;
        private List<UserItemSetting> itemBorders;
        #endregion

        #region 描画サイズ

        // 描画サイズ
        private int chWidth;
        /// <summary>
        /// Set to 0 at the start of every redisplay, then compared with the shown grid's
        /// ActualHeight to decide whether the header gets 20 extra width.
        /// </summary>
        private int dgHeight;
        #endregion

        #region Brush
        // Brush
        private readonly SolidColorBrush[] bgSCBrush;

        #endregion

        #region データタイプ
        /// <summary>
        /// One instance reused across redisplays; InitExcelData blanks it instead of replacing it.
        /// </summary>
        private ExcelData ed;
        #endregion データタイプ

        #region コピー用

        // マウス操作禁止
        private LoadDialog ld;

        // スレッド
        private Thread t;

        // 出力 Excel チャートの外出しの名称
        private string ExcelTmpFileName;
        #endregion
        #endregion メンバ宣言

        /// <summary>
        /// The parent must not be null, because each redisplay reads its parameters.
        /// </summary>
        public ViewpointSpreadsheetUser(ViewpointSpreadsheetBase parent)
        {
            InitializeComponent();
            _parent = parent;
            _currentTargetModel = CurrentTargetModel.Instance;

            // 観点の初期化
            this.stkHeader.Children.Clear();

            // -1 means nothing has been shown yet, so the first redisplay with a real grade or
            // subject counts as a change and creates the column list.
            sGrade = -1;
            sSubject = -1;
            sAllTermNumber = -1;

            gAve = null;
            gSum = null;
            asAve = null;
            lSum = null;
            gJudge = null;

            // Status Color
            bgSCBrush = new SolidColorBrush[10];

            // Ten status brushes; entries 6 through 9 are all opaque white.
            bgSCBrush[0] = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
            bgSCBrush[1] = new SolidColorBrush(Color.FromArgb(255, 255, 243, 184));
            bgSCBrush[2] = new SolidColorBrush(Color.FromArgb(255, 238, 135, 0));
            bgSCBrush[3] = new SolidColorBrush(Color.FromArgb(255, 169, 206, 236));
            bgSCBrush[4] = new SolidColorBrush(Color.FromArgb(255, 184, 210, 0));
            bgSCBrush[5] = new SolidColorBrush(Color.FromArgb(255, 200, 200, 200));
            bgSCBrush[6] = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));

            bgSCBrush[7] = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            bgSCBrush[8] = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            bgSCBrush[9] = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
        }

        /// <summary>
        /// Rebuilds the whole sheet for the current grade, subject and the parent's parameters; the
        /// steps must run in this order because later steps read what earlier ones produced.
        /// </summary>
        public void ReDisplayViewPointSheetU()
        {
            // MakeHeader receives KTORA (1) when DisplayStandard is set, otherwise 0.
            const int KTORA = 1;
            int grade = _currentTargetModel.Grade;
            int subject = _currentTargetModel.Subject;
            string cls = _parent.ParameterViewpointSpreadsheet.TargetClass;

            // Width and height accumulators start from zero so values from the previous display do
            // not carry over.
            chWidth = 0; dgHeight = 0;
            InitExcelData();

            sClass = _parent.ParameterViewpointSpreadsheet.TargetClass;
            eSemester = _parent.ParameterViewpointSpreadsheet.SelectedSemester;
            
            bJudgeABC = _parent.ParameterViewpointSpreadsheet.DisplayABCJudgment;
            bInd = _parent.ParameterViewpointSpreadsheet.DisplayIndependent;

            // 表示条件の初期化
            if (sGrade != grade || sSubject != subject)
            {
                // Reached only when grade or subject differs from the last redisplay; otherwise
                // the existing on/off state is kept.
                if (_lstColumnOnOffInfo != null)
                {
                    _lstColumnOnOffInfo.Clear();
                    _lstColumnOnOffInfo = null;
                }

                _lstColumnOnOffInfo = new List<ColumnOnOffInfo>();
            }

            // コントロール名称の削除
            DeleteControlName();

            // データグリッド用のデータテーブルの表示解除
            _viewPointDataTable = null;

            // 観点 使用しているデータコンテキストの削除
            this.DataContext = null;

            // 観点ヘッダ情報
            stkHeader.Children.Clear();

            // The semester is read again from the parameters here, so it matches the eSemester
            // value stored above.
            _lstViewPointHeaderAndFullScoreInfo = MakeHeader((!_parent.ParameterViewpointSpreadsheet.DisplayStandard ? 0 : KTORA), _parent.ParameterViewpointSpreadsheet.SelectedSemester);

            // ヘッダ情報　縮小表示選択の場合
            HideReducedHeader();

            // The column count is half the header children, using integer division: 10 children
            // give 5, and 7 children give 3.
            _viewPointDataTable = MakeDataTable(stkHeader.Children.Count / 2);
            MakeHeaderForGrid();

            // 表示条件
            ParmViewpointSpreadsheet svp = _parent.ParameterViewpointSpreadsheet;

            // With an empty header list no data is loaded, but the empty table is still bound
            // below.
            if (0 < _lstViewPointHeaderAndFullScoreInfo.Count)
            {
                LoadViewPointDataToTable(grade, subject, cls, svp);
            }

            // Binding happens after loading so the grid sees the filled table in one step.
            this.DataContext = _viewPointDataTable;

            DoEvents();

            HideGridReducedHeder();

            // ヘッダの幅制御
            this.stkHeader.Width = chWidth;

            // Only the grid that bInd will show is measured, since the other is collapsed below.
            if (bInd)
            {
                if(dgvViewPoint.ActualHeight < dgHeight)
                {
                    this.stkHeader.Width = chWidth + 20;
                }
            }
            else
            {
                if (dgvViewPoint_IND_OFF.ActualHeight < dgHeight)
                {
                    this.stkHeader.Width = chWidth + 20;
                }
            }

            this.stkHeader.HorizontalAlignment = HorizontalAlignment.Left;

            // Stored only after the rebuild, so the next call compares against what is actually
            // displayed.
            sGrade = grade;
            sSubject = subject;

            // ウィンドウサイズ変更の場合のスクロール制御用
            if (bInd)
            {
                dgvViewPoint.Visibility = Visibility.Visible;
                dgvViewPoint_IND_OFF.Visibility = Visibility.Collapsed;
            }
            else
            {
                dgvViewPoint.Visibility = Visibility.Collapsed;
                dgvViewPoint_IND_OFF.Visibility = Visibility.Visible;
            }

            // Holds the header scroll viewer's parent plus whichever grid is visible, so
            // horizontal scrolling of one moves the other.
            var tables = new List<object>();
            tables.Add(this.scrViewerHeader.Parent);
            if(bInd)
            {
                tables.Add(this.dgvViewPoint);
            }
            else
            {
                tables.Add(this.dgvViewPoint_IND_OFF);
            }

            // A new synchronizer is created on every redisplay, replacing the previous one in the
            // field.
            this._scrollSynchronizer = new DataGridScrollSynchronizer(
                    tables,SynchronizeDirection.Horizontal );
        }

        /// <summary>
        /// Fills the grade and subject labels from the shared model.
        /// </summary>
        public void Init()
        {
            int grade = _currentTargetModel.Grade;
            // Any grade outside 1 to 3 shows "?年" instead of a number.
            if ((grade < 1) || (3 < grade))
            {
                this.txtGrade.Text = "?年";
            }
            else
            {
                this.txtGrade.Text = grade + "年";
            }

            // 国數理の取込み
            int subject = _currentTargetModel.Subject - 1;

            if (subject < 0 || 4 < subject)
            {
                this.txtSubject.Text = "??";
            }
            else
            {
                this.txtSubject.Text = Common.Const.SubjectString[subject];
            }
        }

        /// <summary>
        /// Unconditionally discards the column on/off state, which matches what a redisplay does
        /// after a grade or subject change.
        /// </summary>
        public void ResetCheckBox()
        {
            // 表示条件の初期化
            if (_lstColumnOnOffInfo != null)
            {
                _lstColumnOnOffInfo.Clear();
                _lstColumnOnOffInfo = null;
            }

            _lstColumnOnOffInfo = new List<ColumnOnOffInfo>();
        }
        
        /// <summary>
        /// Called at the start of each redisplay so the export data begins empty: missing parts are
        /// created, every fixed text field is set to empty, and the row, column and matrix lists
        /// are cleared.
        /// </summary>
        private void InitExcelData()
        {
            if (ed == null)
            {
                ed = new ExcelData();
            }

            if (ed.fix == null)
            {
                ed.fix = new ExcelDataFix();
            }

            ed.fix.grade = string.Empty;
            ed.fix.subject = string.Empty;
            ed.fix.title = string.Empty;
            ed.fix.full = string.Empty;
            ed.fix.cls = string.Empty;
            ed.fix.sex = string.Empty;
            ed.fix.number = string.Empty;
            ed.fix.name = string.Empty;
            ed.fix.dArea = string.Empty;
            ed.fix.semester = string.Empty;
            ed.fix.unit = string.Empty;
            ed.fix.uName = string.Empty;
            ed.fix.kind1 = string.Empty;
            ed.fix.kind2 = string.Empty;
            ed.fix.kind3 = string.Empty;
            ed.fix.total = string.Empty;
            ed.fix.perspective = string.Empty;

            if (ed.row == null)
            {
                ed.row = new List<ExcelDataRow>();
            }

            // Clear runs even on a freshly created list, so one path serves both first use and
            // reuse.
            ed.row.Clear();

            if (ed.column == null)
            {
                ed.column = new List<ExcelDataColumn>();
            }

            ed.column.Clear();

            if (ed.matrix == null)
            {
                ed.matrix = new List<ExcelDataMatrix>();
            }

            ed.matrix.Clear();
        }

        // 観点 Excelコピー用 メイン
        public void CopyExcel()
        {
            // The export body runs on its own thread while this thread drives the load dialog.
            t = new Thread(CopyExcelBody);

            // The apartment state must be set before Start; .NET throws InvalidOperationException
            // if it is set on a thread that has already started.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();

            ld = new LoadDialog();
            // The clipboard and completion steps run only after Run returns.
            ld.Run(true);

            // クリップボードに流し込む
            ExcelWorkbookAdministrator.SendClipBoard(ExcelTmpFileName, 1, "A1", "XFD1048576");

            // 完了表示
            ExcelWorkbookAdministrator.ShowComplete();
        }
    }
}
