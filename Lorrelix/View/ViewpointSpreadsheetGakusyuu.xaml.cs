/*
 * Displays a grade-level viewpoint score sheet as a WPF control and copies it to Excel.
 * ReDisplayViewPointSheetG reads grade and subject from the shared CurrentTargetModel, and class,
 * semester and display options from the parent's parameters. It then resets the Excel export data,
 * loads the grade's students, rebuilds the header panel, builds a DataTable sized from that
 * header, fills it and binds it as the DataContext. Column on/off choices persist across
 * redisplays until the grade or subject changes or ResetCheckBox is called. CopyExcel runs the
 * export body on a separate STA thread while a load dialog is shown, then sends the A1 to
 * XFD1048576 range of the file named by ExcelTmpFileName to the clipboard.
 */
using Microsoft.WindowsAPICodePack.Dialogs;

using Microsoft.Win32;
using Excel = NetOffice.ExcelApi;
using Lorrelix.Common;
using Lorrelix.Dialog;
using Lorrelix.Model;
using Lorrelix.ScrollControl;
using FenteRix;
using SQliteDatabase;
using Lorrelix.View.SubT2;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static Lorrelix.Common.SemesterPeriod;
using System.Data;

namespace Lorrelix.View
{
    /// <summary>
    /// ViewpointSpreadsheetGakusyuu.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewpointSpreadsheetGakusyuu : UserControl
    {
        #region system_Private
        /// <summary>
        /// Owning sheet; its ParameterViewpointSpreadsheet supplies the target class, the semester
        /// and the standard-display flag on every redisplay.
        /// </summary>
        private ViewpointSpreadsheetBase _parent;

        private CurrentTargetModel _currentTargetModel;
        /// <summary>
        /// Per-column visibility choices, kept across redisplays while grade and subject stay the
        /// same and recreated empty when either changes or ResetCheckBox runs.
        /// </summary>
        private List<ColumnOnOffInfo> _lstColumnOnOffInfo;
        /// <summary>
        /// Table bound as DataContext; it is rebuilt from scratch on each redisplay, with its size
        /// taken from the header panel.
        /// </summary>
        private DataTable _viewPointDataTable;
        private List<ViewPointHeaderAndFullScoreInfoG> _lstViewPointHeaderAndFullScoreInfoG;

        private ScrollControl.DataGridScrollSynchronizer _scrollSynchronizer;
        private Lorrelix.Common.SemesterPeriod.SemesterType eSemester;
        /// <summary>
        /// Grade and subject of the last completed redisplay, stored only at its end; both are -1
        /// until the first one finishes, so the first call starts a fresh column list unless the
        /// model also reports -1.
        /// </summary>
        private int sGrade;
        private int sSubject;
        private int sAllTermNumber;
        private string sClass;

        /// <summary>
        /// Labels for the three term totals and the annual total, four entries; yearInd has the
        /// same length.
        /// </summary>
        private string[] schName = { "1学期合計", "2学期合計", "3学期合計", "年間合計" };
        private string[] yearInd = { "", "", "", "" };
        private string[] subjectName = { "国語", "社会", "数学", "理科", "英語" };
        private string[] rName;

        private double[,] gAve;
        private List<SumScore> gSum;
        private AverageScore[,] asAve;
        private List<SumScore> lSum;
        private string[,] gJudge;

        private Dictionary<int, Dictionary<int, int>> maxScores;
        private Dictionary<int, Dictionary<int, BorderScore>> termBorders;

        private const String CST_VIEW_CHI = "知";
        private const String CST_VIEW_SHI = "思";

        private const double CST_CHK_WIDTH = 140;
        private const double CST_CHK_SHRINKED_WIDTH = 30;
        private const double CST_GRD_WIDTH = 84;
        private const double CST_CHK_WIDTH2 = 18;

        private const double CST_CHK_HEIGHT = 20;
        private const double CST_GRD_HEIGHT2 = 20;
        private const double CST_GRD_HEIGHT3 = 21;
        private const String CST_FONT_MS = "ＭＳ ゴシック";
        private const double CST_FONT_SIZE1 = 12;
        private const double CST_FONT_SIZE2 = 7;
        private const double CST_FONT_SIZE3 = 9;
        private const double CST_FONT_SIZE4 = 11;
        private const double CST_FONT_SIZE5 = 10;
        private const double CST_GRD_WIDTH1 = 35;
        private const double CST_GRD_WIDTH2 = 139;

        private const double CST_CELL_TEXT_HEIGHT = 20.0;       // セルの文字の高さ
        private const double CST_CELL_TEXT_WIDTH = 26.0;       // セルの文字の横幅

        private const int CST_FIXED_COLUMN_NUMBER = 5;      // excel入力用 固定欄の項目数
        private const int CST_DELETE_START_COLUMN_NO = 6;   // 削除を始めるカラム

        private const String CST_COLUMN_KNOELEDGE = "Knowledge";
        private const String CST_COLUMN_THINKING = "Thinking";
        private const String CST_COLUMN_TOTAL = "Total";
        private const String CST_COLUMN_JUDGE = "Judge";

        private const String CST_HEADER_SURFACE = "ｵﾓﾃ面";
        private const String CST_HEADER_BACKSIDE = "ｳﾗ 面";
        private const String CST_HEADER_HANTEI = "判 定";
        private const String CST_HEADER_TOTAL = "合 計";
        private const String CST_HEADER_SYUKUSYOU = "    ";

        private const String CST_PREV_SURFACE = "SF";
        private const String CST_PREV_BACKSIDE = "BS";
        private const String CST_PREV_TOTAL = "TO";
        private const String CST_PREV_JUDGE = "JD";
        private const String CST_PREV_SHRINK = "SH";

        private const String CST_ALL_CLASS_STR = "全組";

        private const int CST_BASE_SCORE_NUMBER = 9;
        private const int CST_BASE_JUDGE_NUMBER = 2;
        private const int CST_IND_SCORE_A = 3;
        private const int CST_IND_SCORE_B = 2;
        private const int CST_IND_SCORE_C = 1;
        private const double CST_IND_JUDGE_A = 2.5;
        private const double CST_IND_JUDGE_B = 1.5;
        private const double CST_IND_JUDGE_C = 0.0;

        private int chWidth;
        private int dgHeight;

        /// <summary>
        /// Brush palette built in the constructor: index 0 is opaque black, 1 to 5 are distinct
        /// opaque colors, and 6 to 9 are all opaque white.
        /// </summary>
        SolidColorBrush[] bgSCBrush;

        #region Excel出力
        private ExcelData ed;

        private LoadDialog ld;
        /// <summary>
        /// Worker thread started by CopyExcel; ExcelTmpFileName is read on the UI thread only after
        /// the load dialog returns.
        /// </summary>
        private System.Threading.Thread t;

        private string ExcelTmpFileName;
        /// <summary>
        /// Students of the displayed grade, reloaded on every redisplay.
        /// </summary>
        private List<SQliteDatabase.Student> StudentsFromDB;
        #endregion

        #endregion

        public ViewpointSpreadsheetGakusyuu(ViewpointSpreadsheetBase parent)
        {
            InitializeComponent();
            this._parent = parent;

            _currentTargetModel = CurrentTargetModel.Instance;

            stkHeader.Children.Clear();

            sGrade = -1;
            sSubject = -1;
            sAllTermNumber = -1;
            gAve = null;
            gSum = null;
            asAve = null;
            lSum = null;
            gJudge = null;

            bgSCBrush = new SolidColorBrush[10];
            bgSCBrush[0] = new SolidColorBrush(Color.FromArgb(0xFF, 0x00, 0x00, 0x00));
            bgSCBrush[1] = new SolidColorBrush(Color.FromArgb(0xFF, 0xFF, 0xF3, 0xB8));
            bgSCBrush[2] = new SolidColorBrush(Color.FromArgb(0xFF, 0xEE, 0x87, 0x00));
            bgSCBrush[3] = new SolidColorBrush(Color.FromArgb(0xFF, 0xA9, 0xCE, 0xEC));
            bgSCBrush[4] = new SolidColorBrush(Color.FromArgb(0xFF, 0xB8, 0xD2, 0x00));
            bgSCBrush[5] = new SolidColorBrush(Color.FromArgb(0xFF, 0xC8, 0xC8, 0xC8));
            bgSCBrush[6] = new SolidColorBrush(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF));      
            bgSCBrush[7] = new SolidColorBrush(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF));
            bgSCBrush[8] = new SolidColorBrush(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF));
            bgSCBrush[9] = new SolidColorBrush(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF));
        }

        public void ReDisplayViewPointSheetG()
        {
            int grade;
            int subject;
            string cls;
            // The header width and grid height accumulators are zeroed here; after the table is
            // bound, they are compared with the rendered grid and applied to the header.
            chWidth = 0;
            dgHeight = 0;

            grade = _currentTargetModel.Grade;
            subject = _currentTargetModel.Subject;
            cls = this._parent.ParameterViewpointSpreadsheet.TargetClass;


            // Export data is blanked before anything is rebuilt, so no values from the previous
            // class or subject carry over.
            InitExcelData();

            // The query is given a Student whose only set property is Grade.
            StudentsFromDB = AppMainManeger.GetInstance().GetList<SQliteDatabase.Student>(new SQliteDatabase.Student
            {
                Grade = grade
            });

            // 画面で表示する対象クラスと学期
            sClass = this._parent.ParameterViewpointSpreadsheet.TargetClass;
            eSemester = this._parent.ParameterViewpointSpreadsheet.SelectedSemester;


            // Only a grade or subject change discards the column choices; switching class or
            // semester keeps the columns the user turned on or off.
            if ((sGrade != grade) || (sSubject != subject))
            {
                if (_lstColumnOnOffInfo != null)
                {
                    _lstColumnOnOffInfo.Clear(); _lstColumnOnOffInfo = null;
                }
                _lstColumnOnOffInfo = new List<ColumnOnOffInfo>();
            }

            // Old named controls, the table and the binding are cleared before the header is
            // rebuilt, so the grid is not left bound to the previous table while its header
            // changes.
            this.DeleteControlName();
            _viewPointDataTable = null;
            this.DataContext = null;

            // ヘッダーに含まれる要素をクリアする
            this.stkHeader.Children.Clear();

            // 別ウインドウからパラメーターとして受けとる
            _lstViewPointHeaderAndFullScoreInfoG = this.MakeHeader(
                this._parent.ParameterViewpointSpreadsheet.DisplayStandard ? 1 : 0,
                this._parent.ParameterViewpointSpreadsheet.SelectedSemester
                );
            this.HideReducedHeader();
            // Half of the header panel's child count is passed as the table size, e.g. 12 header
            // children give 6; the count is taken after HideReducedHeader runs.
            _viewPointDataTable = this.MakeDataTable(this.stkHeader.Children.Count / 2);
            this.MakeHeaderForGrid();

            // Rows are filled before the table is assigned as DataContext, so the binding first
            // sees the complete table.
            this.LoadViewPointDataToTable(grade, subject, cls, this._parent.ParameterViewpointSpreadsheet);

            this.DataContext = _viewPointDataTable;

            // ActualHeight is a WPF layout result, so DoEvents is called after binding and before
            // the reduced grid headers are hidden and the grid height is compared.
            DoEvents();
            this.HideGridReducedHeder();

            stkHeader.Width = chWidth;
            // When the rendered grid is shorter than dgHeight, the header is made 20 units wider
            // than chWidth, e.g. a chWidth of 600 becomes 620.
            if (this.dgvViewPoint.ActualHeight < dgHeight)
            {
                this.stkHeader.Width = chWidth + 20;
            }
            stkHeader.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

            // Stored last, so the comparison at the start of the next call sees the grade and
            // subject of this display.
            sGrade = grade;
            sSubject = subject;
        }

        /// <summary>
        /// Drops all column visibility choices, so the next redisplay starts from an empty list
        /// even when grade and subject are unchanged.
        /// </summary>
        public void ResetCheckBox()
        {
            if (_lstColumnOnOffInfo != null)
            {
                _lstColumnOnOffInfo.Clear(); _lstColumnOnOffInfo = null;
            }
            _lstColumnOnOffInfo = new List<ColumnOnOffInfo>();
        }


        #region Excel
        /// <summary>
        /// Creates the export containers on first use and reuses them afterwards, blanking every
        /// fixed field and emptying the row, column and matrix lists so each redisplay starts from
        /// empty export data.
        /// </summary>
        void InitExcelData()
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
            ed.fix.surface = string.Empty;
            ed.fix.kind1 = string.Empty;
            ed.fix.kind2 = string.Empty;
            ed.fix.total = string.Empty;
            ed.fix.perspective = string.Empty;

            if (ed.row == null)
            {
                ed.row = new List<ExcelDataRow>();
            }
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

        /// <summary>
        /// The export body runs on its own thread while LoadDialog.Run is called on this one; the
        /// clipboard step follows only after Run returns.
        /// </summary>
        public void CopyExcel()
        {
            this.t = new System.Threading.Thread(new System.Threading.ThreadStart(this.CopyExcelBody));
            // SetApartmentState must come before Start, and COM automation such as Excel through
            // NetOffice needs a single-threaded apartment.
            this.t.SetApartmentState(System.Threading.ApartmentState.STA);
            this.t.Start();

            this.ld = new LoadDialog();
            this.ld.Run(true);

            // A1 to XFD1048576 is the full grid of a current Excel worksheet, 16,384 columns by
            // 1,048,576 rows, so the copy leaves no cell of the sheet out.
            ExcelWorkbookAdministrator.SendClipBoard(this.ExcelTmpFileName, 1, "A1", "XFD1048576");
            ExcelWorkbookAdministrator.ShowComplete();
        }
        #endregion
    }
}
