/*
 * A WPF user control that builds and shows a viewpoint spreadsheet for the grade and subject held
 * by the shared CurrentTargetModel, using display options read from the parent control's
 * parameters. ReDisplayViewPointSheetW is the main path: it blanks the Excel export buffer and
 * reloads the grade's students from the SQLite manager. It then rebuilds the header stack and the
 * DataTable, loads and binds the data, sizes the header, shows one of two grids and links the
 * header's horizontal scrolling to that grid. CopyExcel runs the export body on its own thread and
 * then sends a sheet range to the clipboard.
 */
namespace Lorrelix.View
{
  using System.Collections.Generic;
  using System.Data;
  using System.Threading;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media;
  using Microsoft.Win32;
  using Lorrelix.Common;
  using static Lorrelix.Common.Materials;
  using static Lorrelix.Common.SemesterPeriod;
  using Lorrelix.Dialog;
  using Lorrelix.Model;
  using Lorrelix.ScrollControl;
  using Lorrelix.View.SubT2;
  using SQliteDatabase;

  public partial class ViewpointSpreadsheetWprint : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
  {
    private const string CST_VIEW_CHI = "知";

    private const string CST_VIEW_SHI = "思";

    private const double CST_CHK_WIDTH = 105;

    private const double CST_CHK_SHRINKED_WIDTH = 30;

    private const double CST_GRD_WIDTH = 84;

    private const double CST_CHK_WIDTH2 = 18;

    private const double CST_CHK_HEIGHT = 20;

    private const double CST_GRD_HEIGHT2 = 20;

    private const double CST_GRD_HEIGHT3 = 21;

    private const string CST_FONT_MS = "ＭＳ ゴシック";

    private const double CST_FONT_SIZE1 = 12;

    private const double CST_FONT_SIZE2 = 7;

    private const double CST_FONT_SIZE3 = 9;

    private const double CST_FONT_SIZE4 = 11;

    private const double CST_FONT_SIZE5 = 10;

    private const double CST_GRD_WIDTH1 = 35;

    private const double CST_GRD_WIDTH2 = 104;

    private const double CST_CELL_TEXT_HEIGHT = 20;

    private const double CST_CELL_TEXT_WIDTH = 26;

    // 固定列数
    private const int CST_FIXED_COLUMN_NUMBER = 5;

    // 削除開始列番号
    private const int CST_DELETE_START_COLUMN_NO = 6;

    private const string CST_PREV_HYOKAP="HP";
    private const string CST_PREV_JUDGE="JD";
    private const string CST_PREV_KAKUNINP="KP";
    private const string CST_PREV_SHRINK="SH";

    private const string CST_COLUMN_KNOELEDGE="Knowledge";
    private const string CST_COLUMN_THINKING="Thinking";
    private const string CST_COLUMN_SENSITIVE="Sensitive";
    private const string CST_COLUMN_TOTAL="Total";

    private const string CST_HEADER_HYOUKAP="評価P";
    private const string CST_HEADER_KAKUNINP="確認P";
    private const string CST_HEADER_HANTEI="判 定";
    private const string CST_HEADER_SYUKUSYOU="    ";

    private const string CST_ALL_CLASS_STR = "全組";

    // 年間（学期で区切らない）：学年合計 gSum を作り直す期間（学習の達成の ACTION_JUDGE.MODE_NO_SEMESTER と同じ）
    private const SemesterType CST_ONE_SEMESTER = SemesterType.All;

    ////////////////////////////////////////////ABC評価のためのデータ

    // 観点別得点、合計得点から評定段階を算出する基になる得点
    private const int CST_BASE_SCORE_NUMBER = (3*3); //観点別合計得点

    // 観点別判定から総合判定を算出する基になる値
    private const int CST_BASE_JUDGE_NUMBER = 3;

    // 観点別AランクA,B,C
    private const int CST_IND_SCORE_A = 3; // A評価
    private const int CST_IND_SCORE_B = 2; // B評価
    private const int CST_IND_SCORE_C = 1; // C評価
    private const double CST_IND_JUDGE_A = 2.5; //A評価
    private const double CST_IND_JUDGE_B = 1.5; //B評価
    private const double CST_IND_JUDGE_C = 0.0; //C評価

    // View Parent Class

    private ViewpointSpreadsheetBase _parent;

    private CurrentTargetModel _currentTargetModel;

    /// <summary>
    /// Column on/off state is kept across redisplays of the same grade and subject; it is replaced
    /// by a new empty list when either changes, or when ResetCheckBox runs.
    /// </summary>
    List<ViewpointSpreadsheetWprint.ColumnOnOffInfo> _lstColumnOnOffInfo;

    /// <summary>
    /// Rebuilt by every ReDisplayViewPointSheetW call and then set as the DataContext; it is nulled
    /// along with the DataContext before the header is rebuilt.
    /// </summary>
    DataTable _viewPointDataTable;

    List<ViewPointHeaderAndFullScoreInfo> _lstViewPointHeaderAndFullScoreInfo;

    /// <summary>
    /// Replaced on each redisplay with a synchronizer that links the header scroll viewer's parent
    /// and whichever grid is visible, horizontally only.
    /// </summary>
    DataGridScrollSynchronizer _scrollSynchronizer;

    private string[] schName = new string[] { "1学期合計", "2学期合計", "3学期合計", "年間合計"};
    private string[] yearInd = new string[] { "","","","" };
    private string[] subjectName = new string[] { "国語", "社会", "数学", "理科", "英語"};
    private SemesterType eSemester;
    private bool bJudgeABC;
    private bool bCheck;
    private bool bInd;
    /// <summary>
    /// sGrade and sSubject start at -1, so the first redisplay for any non-negative grade and
    /// subject counts as a change and creates a fresh column list.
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

    // 各学期・各科目の満点合計を取得できるようにする
    private Dictionary<int, Dictionary<int, int>> maxScores = null;
    private Dictionary<int, Dictionary<int, BorderScore>> termBorders = null;
    /// <summary>
    /// Both are zeroed at the start of each redisplay and compared after the rebuild: the header
    /// stack width is set from chWidth, and dgHeight is compared with the visible grid's actual
    /// height.
    /// </summary>
    private int chWidth;
    private int dgHeight;

    private SolidColorBrush[] bgSCBrush;

    /// <summary>
    /// One export buffer is reused for the control's lifetime; InitExcelData blanks its fields and
    /// empties its lists rather than replacing them.
    /// </summary>
    ExcelData ed;

    LoadDialog ld;
    Thread t;

    string ExcelTmpFileName;

    private List<SQliteDatabase.Student> StudentsFromDB;

    public ViewpointSpreadsheetWprint(ViewpointSpreadsheetBase parent)
    {
      this.InitializeComponent();
      _parent = parent;

      // A singleton, so grade, subject, material and the WPKakunin flag are shared with the rest
      // of the program.
      _currentTargetModel=CurrentTargetModel.Instance;

      this.stkHeader.Children.Clear();
      this.sGrade = -1;
      this.sSubject = -1;
      this.sAllTermNumber = -1;
      this.gAve = null;
      this.gSum = null;
      this.asAve = null;
      this.lSum = null;
      this.gJudge = null;

      this.bgSCBrush = new SolidColorBrush[10];
      this.bgSCBrush[0] = new SolidColorBrush( Color.FromArgb( 255,   0,   0,   0 ) );
      this.bgSCBrush[1] = new SolidColorBrush( Color.FromArgb( 255, 255, 243, 184 ) );
      this.bgSCBrush[2] = new SolidColorBrush( Color.FromArgb( 255, 238, 135,   0 ) );
      this.bgSCBrush[3] = new SolidColorBrush( Color.FromArgb( 255, 169, 206, 236 ) );
      this.bgSCBrush[4] = new SolidColorBrush( Color.FromArgb( 255, 184, 210,   0 ) );
      this.bgSCBrush[5] = new SolidColorBrush( Color.FromArgb( 255, 200, 200, 200 ) );
      this.bgSCBrush[6] = new SolidColorBrush( Color.FromArgb( 255, 255, 255, 255 ) );
      this.bgSCBrush[7] = new SolidColorBrush( Color.FromArgb( 255, 255, 255, 255 ) );
      this.bgSCBrush[8] = new SolidColorBrush( Color.FromArgb( 255, 255, 255, 255 ) );
      this.bgSCBrush[9] = new SolidColorBrush( Color.FromArgb( 255, 255, 255, 255 ) );
    }

    public void ReDisplayViewPointSheetW()
    {
      int grade = this._currentTargetModel.Grade;
      int subject = this._currentTargetModel.Subject;
      // The class is read from the parent's parameters, while grade and subject come from the
      // shared model.
      string targetClass = _parent.ParameterViewpointSpreadsheet.TargetClass;

      this.chWidth = 0;
      this.dgHeight = 0;

      this.InitExcelData();


      SQliteDatabase.AppMainManeger appMainManeger = SQliteDatabase.AppMainManeger.GetInstance();
      // 生徒リスト更新
      this.StudentsFromDB = appMainManeger.GetList<SQliteDatabase.Student>(new SQliteDatabase.Student()
      {
        Grade = grade
      });

      // パラメーターから画面表示対象を決定
      this.sClass = this._parent.ParameterViewpointSpreadsheet.TargetClass;

      this.eSemester = this._parent.ParameterViewpointSpreadsheet.SelectedSemester;
      this.bJudgeABC = this._parent.ParameterViewpointSpreadsheet.DisplayABCJudgment;
      this.bCheck = this._parent.ParameterViewpointSpreadsheet.DisplayKakuninPrint;
      this.bInd = this._parent.ParameterViewpointSpreadsheet.DisplayIndependent;

      // The confirmation print display is forced off whenever the model's WPKakunin flag is false,
      // whatever the parameter says.
      if (this._currentTargetModel.WPKakunin == false)
      {
        this.bCheck = false;
      }

      // A new grade or subject invalidates the saved column on/off choices, so a new empty list is
      // created for them.
      if (this.sGrade != grade || this.sSubject != subject)
      {
        // _lstColumnOnOffInfoのクリア
        if (this._lstColumnOnOffInfo != null)
        {
          this._lstColumnOnOffInfo.Clear();
          this._lstColumnOnOffInfo = null;
        }
        this._lstColumnOnOffInfo = new List<ViewpointSpreadsheetWprint.ColumnOnOffInfo>();
      }

      // データのクリア
      this.DeleteControlName();
      this._viewPointDataTable = null;
      this.DataContext = null;

      // HEADER作成
      this.stkHeader.Children.Clear();
      // DisplayStandard becomes 1 when true and 0 when false; the header info returned here is
      // kept in a field.
      this._lstViewPointHeaderAndFullScoreInfo = this.MakeHeader(this._parent.ParameterViewpointSpreadsheet.DisplayStandard ? 1 : 0, this._parent.ParameterViewpointSpreadsheet.SelectedSemester);

      this.HideReducedHeader();

      // The header child count is halved with integer division, so 12 children pass 6, and 13
      // children would also pass 6.
      this._viewPointDataTable = this.MakeDataTable(this.stkHeader.Children.Count / 2);

      // HEADER作成
      this.MakeHeaderForGrid();

      // データ読込
      ParmViewpointSpreadsheet rParmViewpointSpreadsheet = this._parent.ParameterViewpointSpreadsheet;
      bool bPerspective=false;
      // bPerspective is true only when the material is WP and WPKakunin is set.
      if ((this._currentTargetModel.Material == TYPE.WP) && this._currentTargetModel.WPKakunin)
      {
        bPerspective=true;
      }
      LoadViewPointDataToTable(grade, subject, targetClass, rParmViewpointSpreadsheet, bPerspective);

      // Binding happens after loading, so the grid receives the already filled table.
      this.DataContext = this._viewPointDataTable;

      // EVENT処理の解放
      this.DoEvents();

      ///////////////////
      this.HideGridReducedHeder();

      this.stkHeader.Width = this.chWidth;
      // The width check uses the grid that bInd selects. For example, with chWidth 600 and
      // dgHeight 500, a grid 400 high sets the header width to 620, while a grid 500 high leaves
      // it at 600.
      if (this.bInd == true)
      {
        if (this.dgvViewPoint.ActualHeight<this.dgHeight)
        {
          this.stkHeader.Width = this.chWidth + 20;
        }
      }
      else
      {
        if (this.dgvViewPoint_IND_OFF.ActualHeight < this.dgHeight)
        {
          this.stkHeader.Width = this.chWidth + 20;
        }
      }
      this.stkHeader.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
      ///////////////////

      this.sGrade = grade;
      this.sSubject = subject;

      // Exactly one of the two grids is visible: dgvViewPoint when bInd is true, and
      // dgvViewPoint_IND_OFF otherwise.
      if (this.bInd == true)
      {
        this.dgvViewPoint.Visibility=System.Windows.Visibility.Visible;
        this.dgvViewPoint_IND_OFF.Visibility=System.Windows.Visibility.Hidden;
      }
      else
      {
        this.dgvViewPoint.Visibility=System.Windows.Visibility.Hidden;
        this.dgvViewPoint_IND_OFF.Visibility=System.Windows.Visibility.Visible;
      }


      // 同期リスト作成
      List<object> rObjList = new List<object>();
      // The header's container is listed first, followed by whichever grid was made visible above.
      rObjList.Add(this.scrViewerHeader.Parent);
      if (this.bInd == true)
      {
        rObjList.Add(this.dgvViewPoint);
      }
      else
      {
        rObjList.Add(this.dgvViewPoint_IND_OFF);
      }
      // A new synchronizer is built on every call and replaces the old field value.
      this._scrollSynchronizer = new DataGridScrollSynchronizer(rObjList, SynchronizeDirection.Horizontal);
    }

    public void ResetCheckBox()
    {
      // Drops all saved column on/off choices, so the next redisplay starts with an empty list
      // even if the grade and subject are unchanged.
      if (this._lstColumnOnOffInfo != null)
      {
        this._lstColumnOnOffInfo.Clear();
        this._lstColumnOnOffInfo = null;
      }
      this._lstColumnOnOffInfo = new List<ViewpointSpreadsheetWprint.ColumnOnOffInfo>();
    }

    private void InitExcelData()
    {
      // Missing parts are created on demand, and every fixed text field is reset to empty. The
      // row, column and matrix lists are cleared in place, so code holding references to them sees
      // the lists empty.
      if(ed==null)
      {
        ed = new ExcelData();
      }

      if(ed.fix==null)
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

      if (ed.row==null)
      {
        ed.row = new List<ExcelDataRow>();
      }
      ed.row.Clear();

      if (ed.column==null)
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
    public void CopyExcel()
    {
      // The apartment state must be set before Start, because .NET does not allow it to change
      // once the thread is running.
      t = new Thread(CopyExcelBody);
      t.SetApartmentState(ApartmentState.STA);
      t.Start();

      ld = new LoadDialog();
      // The dialog is created and run only after the export thread has started.
      ld.Run(true);

      // エクセルをシートの1番左上から最後の列、1,048,576行目までを取得する
      ExcelWorkbookAdministrator.SendClipBoard(this.ExcelTmpFileName, 1, "A1", "XFD1048576");
      ExcelWorkbookAdministrator.ShowComplete();
    }
  }
}
