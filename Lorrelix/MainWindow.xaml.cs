/*
 * Runs the application's main window: a row of main menu buttons, a second row of sub buttons, and
 * a grid (gridM) in which one screen at a time is shown. Every navigation, whether from a user
 * click or from a Go* method that raises a button's Click event, first passes CheckViewMoving.
 * That raises ViewMoving so the screen on show can refuse, and on refusal asks the user to
 * confirm. A permitted move hides every child of gridM, then finds the target screen by its type
 * name, creating it on first use or again after DisplayControlInfo flags it for re-initialisation,
 * and makes it visible. SelectedMain and SelectedSub record the current screen, and the stored
 * subject number feeds the subject, grade and material labels on TopScreen and the shared
 * DisplayControlInfo instance. Window_Loaded must run before the menu highlighting works, because
 * it builds the button arrays and image dictionaries that the click and mouse handlers read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Reactive.Bindings;
using Lorrelix.Common;
using static Lorrelix.Common.Const;
using Lorrelix.Dialog;
using Lorrelix.Model;
using Lorrelix.View;
using Lorrelix.View.Utils;
using UserControl = System.Windows.Controls.UserControl;

namespace Lorrelix
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : Window
  {
    /// <summary>
    /// Source tag passed to the log calls of this window.
    /// </summary>
    private static readonly string TAG = "MainWindow";
    /// <summary>
    /// Bound by the XAML through DataContext = this, so setting Value updates the window title.
    /// </summary>
    public ReactiveProperty<string> TitleString { get; set; } = new ReactiveProperty<string>();

    #region 定数

    /// <summary>
    /// Shown by CheckViewMoving when the current screen refuses a move; the user's Yes overrides
    /// the refusal.
    /// </summary>
    public static readonly string MSG_CONFIRM_VIEW_MOVING = "編集中の内容があります。\n保存せずに画面を移動しますか？";
    private const string CST_GAKUSYUU = "学習の達成";
    private const string CST_WPRINT = "Wプリント";
    private const string CST_KAKUNINPRINT = "(確認プリント含む)";
    private const string CST_HUMEI_1 = "??";
    /// <summary>
    /// Height threshold in device-independent units; a scaled primary screen shorter than this
    /// makes Window_Loaded maximize the window.
    /// </summary>
    private const int MIN_SCREEN_SIZE = 800;

    #endregion

    #region 親子画面遷移管理
    /// <summary>
    /// 親画面
    /// </summary>

    public enum MainView
    {
      /// <summary>
      /// None means "no change to the main screen" in CheckViewMoving and MoveViewEventArgs, so a
      /// sub-screen move passes MainView.None.
      /// </summary>
      None = 0,           // なし
      Top,                // トップ
      Input,              // 入力
      Output,             // 出力
      Report,             // 個人票
      Eval,               // 総合判定
      Config,             // 集計設定
      Pref,               // ソフト設定
      SelectSubject,      // 教科選択
    }

    /// <summary>
    /// 子画面
    /// </summary>
    public enum SubView
    {
      /// <summary>
      /// None means "no sub screen change"; a main-screen move resets SelectedSub to None.
      /// </summary>
      None = 0,             // なし
      AutoRead,             // 自動読取
      SubQInput,            // 小問入力
      ViewInput,            // 観点入力
      Portfolio,            // ポートフォリオ
      UserInput,            // 入力
      ViewOputput,          // 観点表出力
      MaterialsOutput,      // 資料一覧出力
      SubQOutput,           // 小問集計
      ScoreChart,           // 得点分布
      ClassRoster,          // 学級名簿
      BPConfig,             // Bパラ設定
      UserConfig,           // 入力項目設定
      EvalConfig,           // 総合評価設定
      ChangeMaterial        // 教材変更
    }

    /// <summary>
    /// Main screen after the last permitted move; copied into PrevMainView of each move query.
    /// </summary>
    MainView SelectedMain = MainView.Top;

    /// <summary>
    /// 画面移動時の引数
    /// </summary>
    public class MoveViewEventArgs : EventArgs
    {
      /// <summary>
      /// Starts with the move permitted, so a move that no ViewMoving subscriber answers goes
      /// ahead.
      /// </summary>
      public MoveViewEventArgs()
      {
        MovePermit = true;
        PrevMainView = MainView.None;
        PrevSubView = SubView.None;
        NextMainView = MainView.None;
        NextSubView = SubView.None;
      }

      /// <summary>
      /// ViewMoving subscribers set this to false to refuse; CheckViewMoving then asks the user and
      /// may set it back to true.
      /// </summary>
      public bool MovePermit { get; set; }

      public MainView PrevMainView { get; set; }
      public SubView PrevSubView { get; set; }
      public MainView NextMainView { get; set; }
      public SubView NextSubView { get; set; }
    }
    #endregion

    /// <summary>
    /// Height of the sub-button row as laid out in XAML, captured once in Window_Loaded before the
    /// row is collapsed to 0; the Input, Output and Config screens restore it to show the row
    /// again.
    /// </summary>
    private GridLength _gridLength;
    // Set here as well as in Window_Loaded: App calls SetSubjectAndGrade on the start with subject
    // selection before the window has loaded.
    private DisplayControlInfo _dspCntlInfo = DisplayControlInfo.GetInstance();
    /// <summary>
    /// Set from outside before loading; when true, Window_Loaded opens the class roster instead of
    /// the top screen and then clears the flag, so the request is served once.
    /// </summary>
    public bool ClassListDisplayRequest { get; set; }
    /// <summary>
    /// When true, Window_Closing lets the window close without the Yes/No prompt.
    /// </summary>
    public bool CloseRequest { get; set; }
    /// <summary>
    /// Chooses in Window_Loaded between showing the top screen and opening the subject selection
    /// dialog.
    /// </summary>
    private bool _firstTop = true;
    /// <summary>
    /// Last material or grade label chosen by SetGrade and SetMatereal; SetMatereal runs after
    /// SetGrade and overwrites it.
    /// </summary>
    private string MaterialString = CST_WPRINT;
    /// <summary>
    /// Indexed by the tens digit of the subject number minus one in SetSubject, so tens digits 1 to
    /// 5 map to these five entries in order.
    /// </summary>
    readonly string[] _subject = { "国語", "社会", "数学", "理科", "英語" };

    /// <summary>
    /// The window is its own binding source, so TitleString and other public properties are
    /// reachable from the XAML.
    /// </summary>
    public MainWindow()
    {
      InitializeComponent();
      this.DataContext = this;
      System.Version ver = Assembly.GetExecutingAssembly().GetName().Version;
      string strVer = ver.Major + "." + ver.Minor + "." + ver.Build;
      TitleString.Value = "Lorrelix (Ver. " + strVer + ")";
      SQliteDatabase.Log.Info(TAG, "version {0}", strVer);
    }

    /// <summary>
    /// Reads the saved subject number and applies it to the TopScreen labels and
    /// DisplayControlInfo. SetMatereal runs last, so its label wins over the one SetGrade writes to
    /// MaterialString.
    /// </summary>
    public void SetSubjectAndGrade()
    {
      SelectedSubjectInformation selSubjInf = new SelectedSubjectInformation();
      int subjectNo = selSubjInf.Get();
      SetSubject(subjectNo);
      SetGrade(subjectNo);
      SetMatereal(subjectNo);
    }

    /// <summary>
    /// A stored value of 0 is taken as "no subject saved"; any other value, even one SetSubject
    /// would reject, counts as present.
    /// </summary>
    public bool CheckSelectedInformationFile()
    {
      SelectedSubjectInformation selSubjInf = new SelectedSubjectInformation();
      int subjectNo = selSubjInf.Get();
      if (subjectNo == 0) return false;
      else return true;
    }

    // トップボタンクリック（上部トップボタンから強制的に呼ばれる）
    public void GoToTop()
    {
      // Raising Click runs the button's handlers exactly as a user click would, so the move goes
      // through the same refusal check.
      btnTop.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
    }

    // 集計→小問集計
    public void GoSubquestionSpreadsheet()
    {
      // Each raised click goes through its own move check: the main one first shows the sub-button
      // group, then the sub one opens the screen.
      btnAggregate.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
      btnSubquestionSpreadsheet.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
    }

    // 入力→自動読取
    public void GoAutoRead()
    {
      btnInput.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
      btnAutoRead.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
    }

    // 入力→小問入力
    public void GoSubquestionInput()
    {
      btnInput.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
      btnSubquestionInput.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
    }

    // 入力→観点入力
    public void GoViewpointInput()
    {
      btnInput.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
      btnViewpointInput.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
    }

    // 集計→観点表出力
    public void GoViewpointSpreadsheet()
    {
      btnAggregate.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
      btnViewpointSpreadsheet.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
    }

    // 総合判定
    public void GoOverAllJudgement()
    {
      btnOverAllJudgement.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
    }

    // 集計設定→総合評価設定
    public void GoEvaluationSetting()
    {
      btnAggregationSettings.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
      btnComprehensiveEvaluationSetting.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
    }

    // 集計設定→教材変更
    public void GoChageMaterialSetting()
    {
      btnAggregationSettings.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
      btnTeachingMaterialCompliance.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
    }

    /// <summary>
    /// Resets the shared display state, sizes the window, shows the first screen, then wires the
    /// menu highlighting. The GoToTop or subject-change calls in the middle run before the
    /// highlight and image handlers below are attached, so those do not react to the first
    /// navigation.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      // Refreshes the field from the shared instance and marks every screen for re-initialisation,
      // so screens created earlier are rebuilt on first display.
      _dspCntlInfo = DisplayControlInfo.GetInstance();
      DisplayControlInfo.GetInfo(true);
      DisplayControlInfo.ReSetInitFlgAll();

      // Start state for the first move query: the previous screen is reported as Top with no sub
      // screen.
      SelectedMain = MainView.Top;
      SelectedSub = SubView.None;

      // 画面の高さが800未満だと最大化する
      var display = PresentationSource.FromVisual(System.Windows.Application.Current.MainWindow).CompositionTarget;
      var dpiScaleX = display.TransformFromDevice.M11;
      var dpiScaleY = display.TransformFromDevice.M22;
      // Converts the reported primary-screen size with the window's device-to-DIP scale factors;
      // for example, a scale of 0.8 and a reported height of 960 gives 768.
      int screenWidth = (int)Math.Round(SystemParameters.PrimaryScreenWidth * dpiScaleX);
      int screenHeight = (int)Math.Round(SystemParameters.PrimaryScreenHeight * dpiScaleY);
      SQliteDatabase.Log.Info("", "Screen size: width={0}, height={1}", screenWidth, screenHeight);
      // With 768 from the example above, below 800, the window is maximized; only the height is
      // compared.
      if (screenHeight < MIN_SCREEN_SIZE)
      {
        SQliteDatabase.Log.Info("", "Window maximizing...");
        this.WindowState = WindowState.Maximized;
      }

      // TopScreen is created once and kept; SetSubject and SetMatereal write into it and return or
      // skip their label updates while it is absent.
      if (this.GetUserControlIndex("TopScreen") == -1)
      {
        var item = new TopScreen(this);
        gridM.Children.Add(item);
        item.Visibility = Visibility.Hidden;
      }
      panel_M.Visibility = Visibility.Visible;
      panel_S.Visibility = Visibility.Visible;

      // The row height must be captured here before it is zeroed, otherwise the sub-button row
      // could not be restored later.
      _gridLength = gr01.Height;
      gr01.Height = new GridLength(0);
      // Without a saved subject the labels are set to their undefined forms by passing 0 (tens
      // digit 0, year 0) before either the top screen or the subject dialog is shown.
      if (!this.CheckSelectedInformationFile())
      {
        this.SetSubject(0);
        this.SetGrade(0);
        this.SetMatereal(0);
        if(_firstTop)
        {
          this.GoToTop();
        }
        else
        {
          btnSubjectChange_Click(null, null);
        }
      }
      else
      {
        SetTopButtonContent();
        this.SetSubjectAndGrade();

        // The roster is opened through the aggregation settings first, so the matching sub-button
        // group and row height are in place before the sub screen is shown.
        if(ClassListDisplayRequest)
        {
          btnAggregationSettings_Click(null, null);
          btnClassRoster_Click(null, null);
          ClassListDisplayRequest = false;
        }
        else if(_firstTop)
        {
          this.GoToTop();
        }
        else
        {
          btnSubjectChange_Click(null, null);
        }
      }
      // Subscribed after the first navigation; from then on any change of the current target
      // refreshes the Top button text and the personal report button state.
      CurrentTargetModel.Instance.PropertyChanged += CurrentTarget_PropertyChanged;

      // Buttons
      Button[] mainButtons = {
        btnTop, btnInput, btnAggregate, btnPersonalReport,
        btnOverAllJudgement, btnAggregationSettings, btnSoftwareSettings
      };
      MainButtons = mainButtons;

      Button[] subButtons = {
        btnAutoRead, btnViewpointInput, btnSubquestionInput, btnPortfolioInput, btnUserSpecificInput,
        btnViewpointSpreadsheet, btnSubquestionSpreadsheet, btnScoreDistributionTable, btnClassRoster,
        btnParaprintSetting, btnUserItemSetting, btnComprehensiveEvaluationSetting, btnTeachingMaterialCompliance
      };
      SubButtons = subButtons;

      // Any main button click clears the sub-button highlight; this handler is added before
      // MenuButton_Click, so it runs first.
      foreach (var btn in mainButtons)
      {
        btn.Click += (object s, RoutedEventArgs a) =>
        {
          foreach (Button sb in subButtons)
          {
            sb.Background = null;
          }
        };
      }

      // All main buttons, including Top, get the image swap on click and hover; Top has no
      // dictionary entries, so for Top only the other buttons change.
      foreach (var btn in mainButtons)
      {
        btn.Click += MenuButton_Click;
      }
      foreach (var btn in mainButtons)
      {
        btn.MouseEnter += MainButton_MouseEnter;
      }
      foreach (var btn in mainButtons)
      {
        btn.MouseLeave += MainButton_MouseLeave;
      }
      foreach (var btn in subButtons)
      {
        // Highlights only the clicked sub button by comparing each button with the event sender.
        btn.Click += (object s, RoutedEventArgs a) =>
        {
          foreach (Button sb in subButtons)
          {
            sb.Background = (sb == s) ? Brushes.WhiteSmoke : null;
          }
        };
      }

      // Top is left out of both dictionaries, so it never gets an on/off image.
      MainMenuButtonOnImagePath = new Dictionary<Button, string>()
      {
        { btnInput, IMG_PATH_INPUT_ON },
        { btnAggregate, IMG_PATH_OUTPUT_ON },
        { btnPersonalReport, IMG_PATH_PERSONAL_ON },
        { btnOverAllJudgement, IMG_PATH_ALL_ON },
        { btnAggregationSettings, IMG_PATH_AGG_CONF_ON },
        { btnSoftwareSettings, IMG_PATH_SOFT_CONF_ON },
      };
      MainMenuButtonOffImagePath = new Dictionary<Button, string>()
      {
        { btnInput, IMG_PATH_INPUT_OFF },
        { btnAggregate, IMG_PATH_OUTPUT_OFF },
        { btnPersonalReport, IMG_PATH_PERSONAL_OFF },
        { btnOverAllJudgement, IMG_PATH_ALL_OFF },
        { btnAggregationSettings, IMG_PATH_AGG_CONF_OFF },
        { btnSoftwareSettings, IMG_PATH_SOFT_CONF_OFF },
      };

      // Personal report needs a material; the same rule is applied again in
      // CurrentTarget_PropertyChanged whenever the target changes.
      if(CurrentTargetModel.Instance.Material == Materials.TYPE.NONE)
      {
        btnPersonalReport.IsEnabled = false;
      }
      else
      {
        btnPersonalReport.IsEnabled = true;
      }
    }

    /// <summary>
    /// ユーザインタフェース
    /// </summary>
    private readonly string IMG_PATH_INPUT_OFF = "./Resources/tokuten.png";
    /// <summary>
    /// Paired relative resource paths for each main button's selected/hover image (_on) and normal
    /// image.
    /// </summary>
    private readonly string IMG_PATH_INPUT_ON = "./Resources/tokuten_on.png";
    private readonly string IMG_PATH_OUTPUT_OFF = "./Resources/siryou.png";
    private readonly string IMG_PATH_OUTPUT_ON = "./Resources/siryou_on.png";
    private readonly string IMG_PATH_PERSONAL_OFF = "./Resources/kozin.png";
    private readonly string IMG_PATH_PERSONAL_ON = "./Resources/kozin_on.png";
    private readonly string IMG_PATH_ALL_OFF = "./Resources/sougo.png";
    private readonly string IMG_PATH_ALL_ON = "./Resources/sougo_on.png";
    private readonly string IMG_PATH_AGG_CONF_OFF = "./Resources/syukei.png";
    private readonly string IMG_PATH_AGG_CONF_ON = "./Resources/syukei_on.png";
    private readonly string IMG_PATH_SOFT_CONF_OFF = "./Resources/soft.png";
    private readonly string IMG_PATH_SOFT_CONF_ON = "./Resources/soft_on.png";
    /// <summary>
    /// Button whose "on" image must survive MouseLeave; updated only for buttons that have an "on"
    /// image.
    /// </summary>
    private Button SelectedMainButton;
    /// <summary>
    /// Sub screen after the last permitted move; reset to None whenever a main screen is entered.
    /// </summary>
    private SubView SelectedSub;
    private Button[] MainButtons;
    private Button[] SubButtons;
    private Dictionary<Button, string> MainMenuButtonOnImagePath;
    private Dictionary<Button, string> MainMenuButtonOffImagePath;

    /// <summary>
    /// Sets the clicked button's image to "on" and records it as selected, and sets every other
    /// main button with an image to "off".
    /// </summary>
    private void MenuButton_Click(object sender, RoutedEventArgs e)
    {
      Button btn = (Button)sender;
      foreach (Button b in MainButtons)
      {
        if (b == btn)
        {
          if (MainMenuButtonOnImagePath.ContainsKey(b))
          {
            ChangeButtonImage(b, MainMenuButtonOnImagePath[b]);
            SelectedMainButton = b;
          }
        }
        else
        {
          if (MainMenuButtonOffImagePath.ContainsKey(b))
          {
            ChangeButtonImage(b, MainMenuButtonOffImagePath[b]);
          }
        }
      }
    }

    private void ChangeButtonImage(Button button, string path)
    {
      // Takes the first Image found inside the button's visual tree and replaces its source with a
      // relative resource URI.
      Image img = VisualTreeHelperWrapper.FindDescendant<Image>(button);
      img.Source = new BitmapImage(new Uri(path, UriKind.Relative));
    }

    private void MainButton_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
    {
      Button btn = (Button)sender;
      // Keeps the selected button lit when the pointer leaves it; any other button goes back to
      // its "off" image.
      if (btn == SelectedMainButton) return;

      if (MainMenuButtonOffImagePath.ContainsKey(btn))
      {
        ChangeButtonImage(btn, MainMenuButtonOffImagePath[btn]);
      }
    }

    /// <summary>
    /// Hover shows the "on" image whether or not the button is selected.
    /// </summary>
    private void MainButton_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
    {
      Button btn = (Button)sender;
      if (MainMenuButtonOnImagePath.ContainsKey(btn))
      {
        ChangeButtonImage(btn, MainMenuButtonOnImagePath[btn]);
      }
    }

    /// <summary>
    /// Handles every property change of the current target, not only material changes, so the Top
    /// button text always follows the model.
    /// </summary>
    private void CurrentTarget_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      SetTopButtonContent();
      if(CurrentTargetModel.Instance.Material == Materials.TYPE.NONE)
      {
        btnPersonalReport.IsEnabled = false;
      }
      else
      {
        btnPersonalReport.IsEnabled = true;
      }
    }

    #region 画面移動時の動作

    /// <summary>
    /// 選択された画面の種類に従って、必要な動作を行う
    /// </summary>
    /// <param name="mv">メインビュー</param>
    /// <param name="sv">サブビュー</param>
    /// <returns>true:移動が許可された / false:キャンセルされた</returns>
    private bool CheckViewMoving(MainView mv, SubView sv)
    {
      // Nothing to move to: reported as refused, and the caller marks the click handled and stops.
      if (mv == MainView.None && sv == SubView.None) return false;

      MoveViewEventArgs arg = new MoveViewEventArgs();
      arg.PrevMainView = SelectedMain;
      arg.PrevSubView = SelectedSub;
      arg.NextMainView = MainView.None;
      arg.NextSubView = SubView.None;
      // Exactly one of mv or sv is set by the callers in this class, so only one Next value is
      // filled.
      if (mv != MainView.None) arg.NextMainView = mv;
      if (sv != SubView.None) arg.NextSubView = sv;
      SQliteDatabase.Log.Trace("query ViewMoving: from:" + arg.PrevMainView.ToString() +":"+ arg.PrevSubView.ToString() + " to:" + arg.NextMainView.ToString() +":"+ arg.NextSubView.ToString());

      // 変更可能かどうかを聞く。この結果が返ってくるまで待つ必要があるので、デリゲードで変換可否をみる
      this.OnMoveView(arg);

      // A move confirmed at the prompt is recorded like a permitted one, so the next move asks
      // the screen that is then shown.
      if (!arg.MovePermit)
      {
        // Yes turns the refusal into a permitted move; No leaves MovePermit false, and the caller
        // cancels the click.
        if (Lorrelix.Dialog.Message.Show(MainWindow.MSG_CONFIRM_VIEW_MOVING, MessageType.JudgmentYesNo) == MessageResult.Yes)
        {
          arg.MovePermit = true;
        }
      }
      // 指定された画面に変更
      if (arg.MovePermit)
      {
        SQliteDatabase.Log.Trace("ViewMoving; Permitted.");
        // A main move resets the sub screen; a sub move keeps SelectedMain, so later queries
        // report both the group and the sub screen.
        if (mv != MainView.None)
        {
          SelectedMain = mv;
          SelectedSub = SubView.None;
        }
        else
        {
          SelectedSub = sv;
        }
      }
      return arg.MovePermit;
    }

    /// <summary>
    /// 画面移動時のイベント
    /// </summary>
    public event EventHandler<MoveViewEventArgs> ViewMoving;

    /// <summary>
    /// 指定された画面に移動が可能であるかを子画面に聞く
    /// </summary>
    /// <param name="e"></param>
    protected virtual void OnMoveView(MoveViewEventArgs e)
    {
      // Subscribers are asked once for a main move; for a sub move only when the sub screen
      // actually changes.
      if (e.NextMainView == MainView.None && e.NextSubView == SubView.None) return;

      if (e.NextMainView != MainView.None)
      {
        // 入力画面の移動可否チェック
        ViewMoving?.Invoke(this, e);
      }

      // Re-clicking the sub screen already shown asks no one, so MovePermit stays true and the
      // screen is shown again, or rebuilt if its flag is set.
      if (e.NextSubView != SubView.None)
      {
        // サブ画面が変更される場合のみ問い合わせる
        if (e.PrevSubView != e.NextSubView)
        {
          ViewMoving?.Invoke(this, e);
        }
      }
    }
    #endregion

    #region ボタンイベント

    private void btnTop_Click(object sender, RoutedEventArgs e)
    {
      if (this.CheckViewMoving(MainView.Top, SubView.None) == false)
      {
        // Marking the event handled keeps later-registered Click handlers, such as the highlight
        // handlers added in Window_Loaded, from running for a refused move when this handler runs
        // first.
        e.Handled = true;
        return;
      }
      this.HideAllPanel();
      int no = this.GetUserControlIndex("TopScreen");
      this.ShowPanel(no);

      // The top screen has no sub buttons, so the row is collapsed.
      gr01.Height = new GridLength(0);
      this.ShowTopButton(false);
    }


    // 入力
    private void btnInput_Click(object sender, RoutedEventArgs e)
    {
      if (this.CheckViewMoving(MainView.Input, SubView.None) == false)
      {
        e.Handled = true;
        return;
      }
      HideAllPanel();
      // Restores the captured row height so the input sub buttons shown next are visible; no
      // screen is displayed until a sub button is chosen.
      gr01.Height = _gridLength;
      DisplayInputGroupButton();
      ShowTopButton(true);
    }


    // 集計
    private void btnAggregate_Click(object sender, RoutedEventArgs e)
    {
      if (this.CheckViewMoving(MainView.Output, SubView.None) == false)
      {
        e.Handled = true;
        return;
      }

      HideAllPanel();
      gr01.Height = _gridLength;
      this.DisplayMaterialGroupButton();
      this.ShowTopButton(true);
    }

    // 個人票
    private void btnPersonalReport_Click(object sender, RoutedEventArgs e)
    {
      if (this.CheckViewMoving(MainView.Report, SubView.None) == false)
      {
        e.Handled = true;
        return;
      }
      this.HideAllPanel();
      gr01.Height = new GridLength(0);
      this.ShowTopButton(true);

      // A pending re-initialisation flag discards the existing screen and clears the flag, so the
      // code below creates a fresh instance.
      if (DisplayControlInfo.GetInitFlg(DisplayControlInfo.InitScreenNo.PersonalReport))
      {
        this.DeleteUserControl("PersonalReportBase");
        DisplayControlInfo.ResetInitFlg(DisplayControlInfo.InitScreenNo.PersonalReport);
      }

      int no = this.GetUserControlIndex("PersonalReportBase");
      if (no == -1)
      {
        var item = new PersonalReportBase(this);
        gridM.Children.Add(item);
        item.Visibility = Visibility.Hidden;
      }

      // Hides everything again after a possible insert, so only the report screen ends up visible.
      this.HideAllPanel();
      no = this.GetUserControlIndex("PersonalReportBase");
      this.ShowPanel(no);
    }


    // 総合判定
    internal void btnOverAllJudgement_Click(object sender, RoutedEventArgs e)
    {
      if (this.CheckViewMoving(MainView.Eval, SubView.None) == false)
      {
        e.Handled = true;
        return;
      }
      this.HideAllPanel();
      gr01.Height = new GridLength(0);
      this.ShowTopButton(true);

      if (DisplayControlInfo.GetInitFlg(DisplayControlInfo.InitScreenNo.OverAllJudgement))
      {
        this.DeleteUserControl("OverAllJudgementBase");
        DisplayControlInfo.ResetInitFlg(DisplayControlInfo.InitScreenNo.OverAllJudgement);
      }

      int no = this.GetUserControlIndex("OverAllJudgementBase");
      if (no == -1)
      {
        var item = new OverAllJudgementBase(this);
        gridM.Children.Add(item);
        item.Visibility = Visibility.Hidden;
      }

      this.HideAllPanel();
      no = this.GetUserControlIndex("OverAllJudgementBase");
      this.ShowPanel(no);
    }



    // 集計設定
    private void btnAggregationSettings_Click(object sender, RoutedEventArgs e)
    {
      if (this.CheckViewMoving(MainView.Config, SubView.None) == false)
      {
        e.Handled = true;
        return;
      }
      this.HideAllPanel();
      gr01.Height = _gridLength;
      DisplayAggregateGroupButton();
      ShowTopButton(true);
    }

    private void btnSoftwareSettings_Click(object sender, RoutedEventArgs e)
    {
      if (this.CheckViewMoving(MainView.Pref, SubView.None) == false)
      {
        e.Handled = true;
        return;
      }
      // The software settings screen is always removed first, so each visit gets a new instance.
      this.DeleteUserControl("SoftwareSettingsBase");
      this.HideAllPanel();
      gr01.Height = new GridLength(0);
      this.ShowTopButton(true);

      int no = this.GetUserControlIndex("SoftwareSettingsBase");
      if (no == -1)
      {
        var item = new SoftwareSettingsBase(this);
        gridM.Children.Add(item);
        item.Visibility = Visibility.Hidden;
      }
      no = this.GetUserControlIndex("SoftwareSettingsBase");
      this.ShowPanel(no);
    }


    // 教科変更
    private void btnSubjectChange_Click(object sender, RoutedEventArgs e)
    {
      if (this.CheckViewMoving(MainView.SelectSubject, SubView.None) == false)
        {
        e.Handled = true;
        return;
      }

      // 教科選択画面を表示する。
      try
      {
        // The main window stays hidden while the selection dialogs loop; only OK with registered
        // materials or Cancel ends the loop.
        this.Hide();
        SelectSubject selectSubj;
        int subjectNo;
        int nendo;
        while (true)
        {
          selectSubj = new SelectSubject(this);
          selectSubj.ShowDialog();
          // SettingState 0 means the subject/grade settings button was pressed; the initial
          // settings dialog opens for the chosen subject number and the loop then continues with
          // the same subjectNo check.
          int subjectState = selectSubj.SettingState;
          subjectNo = selectSubj.SelectedInf;

          // After that dialog the main window is shown again while the loop goes on.
          if (subjectState == 0) //「教科・学年設定」がクリックされた場合
          {
            new InitialSettingWindow(false) { TargetSubjects = subjectNo }.ShowDialog();
            this.Show();
          }

          //(1)回答を選択して、(2)OKボタンをクリック
          if (subjectNo != -1)
          {
            //教科教材セット
            nendo = 2023;
            // Materials are looked up with a fixed year value; a subject without registered
            // materials opens the initial settings dialog and is checked once more before the loop
            // repeats.
            if (DBOperation.CheckExistenceOfTeachingMaterials(nendo, subjectNo)) // 教科教材情報が登録されている場合。
            {
              break; //OKボタンをクリックして、教科教材が登録されているため、ループを抜けて処理を続ける。
            }
            else // 教科教材情報が登録されていない場合。
            {
              // Opened in registration mode; if materials are still missing afterwards, the
              // selection dialog opens again.
              new InitialSettingWindow(true) { TargetSubjects = subjectNo }.ShowDialog();
              if (DBOperation.CheckExistenceOfTeachingMaterials(nendo, subjectNo)) // 教科教材登録後に登録されている場合。
              {
                break; //初期設定で教科・教材を登録したため、ループを抜けて処理を続ける。
              }

              //教材未紐づけの場合まだループする
            }
          }
          else
          {
            //キャンセルボタンをクリック時
            return;
          }
        }

        // Saves first so a restart uses the new subject, then updates the labels before GoToTop
        // shows the top screen. The target model then receives the ones digit (year) and the tens
        // digit (subject), so 32 becomes SetInfo(2, 3, true).
        this.SaveSubjectAndGrade(subjectNo);
        this.SetSubject(subjectNo);
        this.SetGrade(subjectNo);
        this.SetMatereal(subjectNo);
        this.GoToTop();

        //参照する教材情報の更新
        CurrentTargetModel.Instance.SetInfo(subjectNo % 10, subjectNo / 10, true);
      }
      catch (Exception ex)
      {
        // Any failure in the dialogs or saving is logged and shown to the user, and the window
        // falls back to the top screen.
        string mes = "教科学年変更処理が失敗しました。";
        SQliteDatabase.Log.Error(ex, mes);
        mes += ex.Message;
        Lorrelix.Dialog.Message.Show(mes, MessageType.Information);

        this.GoToTop();
      }
    }

    // メイン処理（入力＞自動読取）
    private void btnAutoRead_Click(object sender, RoutedEventArgs e)
    {
      if (this.CheckViewMoving(MainView.None, SubView.AutoRead) == false)
      {
        e.Handled = true;
        return;
      }
      // Every sub screen follows the same steps: rebuild it if its re-initialisation flag is set,
      // create it hidden on first use, then hide all children and show it by looking up its index
      // again.
      if (DisplayControlInfo.GetInitFlg(DisplayControlInfo.InitScreenNo.AutoReadView))
      {
        this.DeleteUserControl("AutoReadBase");
        DisplayControlInfo.ResetInitFlg(DisplayControlInfo.InitScreenNo.AutoReadView);
      }

      // The index is looked up again after any insert, so the screen is shown from its current
      // position in gridM.
      int no = this.GetUserControlIndex("AutoReadBase");
      if (no == -1)
      {
        var item = new AutoReadBase(this);
        gridM.Children.Add(item);
        item.Visibility = Visibility.Hidden;
      }
      this.HideAllPanel();
      no = this.GetUserControlIndex("AutoReadBase");
      this.ShowPanel(no);
    }

    // 入力＞観点入力
    private void btnViewpointInput_Click(object sender, RoutedEventArgs e)
    {
      if (this.CheckViewMoving(MainView.None, SubView.ViewInput) == false)
      {
        e.Handled = true;
        return;
      }
      if (DisplayControlInfo.GetInitFlg(DisplayControlInfo.InitScreenNo.ViewpointInput))
      {
        this.DeleteUserControl("ViewpointInputBase");
        DisplayControlInfo.ResetInitFlg(DisplayControlInfo.InitScreenNo.ViewpointInput);
      }

      int no = this.GetUserControlIndex("ViewpointInputBase");
      if (no == -1)
      {
        var item = new ViewpointInputBase(this);
        gridM.Children.Add(item);
        item.Visibility = Visibility.Hidden;
      }
      this.HideAllPanel();
      no = this.GetUserControlIndex("ViewpointInputBase");
      this.ShowPanel(no);
    }


    // 入力＞小問入力
    private void btnSubquestionInput_Click(object sender, RoutedEventArgs e)
    {
      if (this.CheckViewMoving(MainView.None, SubView.SubQInput) == false)
      {
        e.Handled = true;
        return;
      }

      if (DisplayControlInfo.GetInitFlg(DisplayControlInfo.InitScreenNo.SubquestionInput))
      {
        this.DeleteUserControl("SubquestionInputBase");
        DisplayControlInfo.ResetInitFlg(DisplayControlInfo.InitScreenNo.SubquestionInput);
      }

      int no = this.GetUserControlIndex("SubquestionInputBase");
      if (no == -1)
      {
        var item = new SubquestionInputBase(this);
        gridM.Children.Add(item);
        item.Visibility = Visibility.Hidden;
      }
      this.HideAllPanel();
      no = this.GetUserControlIndex("SubquestionInputBase");
      this.ShowPanel(no);
    }
    //＞ポートフォリオ
    private void btnPortfolioInput_Click(object sender, RoutedEventArgs e)
    {
      if (this.CheckViewMoving(MainView.None, SubView.Portfolio) == false)
      {
        e.Handled = true;
        return;
      }

      if (DisplayControlInfo.GetInitFlg(DisplayControlInfo.InitScreenNo.PortfolioInput))
      {
        this.DeleteUserControl("PortfolioInputBase");
        DisplayControlInfo.ResetInitFlg(DisplayControlInfo.InitScreenNo.PortfolioInput);
      }

      int no = this.GetUserControlIndex("PortfolioInputBase");
      if (no == -1)
      {
        PortfolioInputBase item = new PortfolioInputBase(this);
        gridM.Children.Add(item);
        item.Visibility = Visibility.Hidden;
      }
      this.HideAllPanel();
      no = this.GetUserControlIndex("PortfolioInputBase");
      this.ShowPanel(no);
    }
    //＞単元以外項目
    private void btnUserSpecificInput_Click(object sender, RoutedEventArgs e)
    {
      if (this.CheckViewMoving(MainView.None, SubView.UserInput) == false)
      {
        e.Handled = true;
        return;
      }

      if (DisplayControlInfo.GetInitFlg(DisplayControlInfo.InitScreenNo.UserSpecificInput))
      {
        this.DeleteUserControl("UserSpecificInputBase");
        DisplayControlInfo.ResetInitFlg(DisplayControlInfo.InitScreenNo.UserSpecificInput);
      }

      int no = this.GetUserControlIndex("UserSpecificInputBase");
      if (no == -1)
      {
        UserSpecificInputBase item = new UserSpecificInputBase(this);
        gridM.Children.Add(item);
        item.Visibility = Visibility.Hidden;
      }
      this.HideAllPanel();
      no = this.GetUserControlIndex("UserSpecificInputBase");
      this.ShowPanel(no);
    }
    //＞観点表出力
    private void btnViewpointSpreadsheet_Click(object sender, RoutedEventArgs e)
    {
      if (this.CheckViewMoving(MainView.None, SubView.ViewOputput) == false)
      {
        e.Handled = true;
        return;
      }

      if (DisplayControlInfo.GetInitFlg(DisplayControlInfo.InitScreenNo.ViewpointSpreadsheet))
      {
        this.DeleteUserControl("ViewpointSpreadsheetBase");
        DisplayControlInfo.ResetInitFlg(DisplayControlInfo.InitScreenNo.ViewpointSpreadsheet);
      }

      int no = this.GetUserControlIndex("ViewpointSpreadsheetBase");
      if (no == -1)
      {
        var item = new ViewpointSpreadsheetBase(this);
        gridM.Children.Add(item);
        item.Visibility = Visibility.Hidden;
      }
      this.HideAllPanel();
      no = this.GetUserControlIndex("ViewpointSpreadsheetBase");
      this.ShowPanel(no);
    }
    //＞資料一覧出力
    private void btnEvaluationMaterialList_Click(object sender, RoutedEventArgs e)
    {
      if (this.CheckViewMoving(MainView.None, SubView.MaterialsOutput) == false)
      {
        e.Handled = true;
        return;
      }

      if (DisplayControlInfo.GetInitFlg(DisplayControlInfo.InitScreenNo.EvaluationMaterialList))
      {
        this.DeleteUserControl("EvaluationMaterialListBase");
        DisplayControlInfo.ResetInitFlg(DisplayControlInfo.InitScreenNo.EvaluationMaterialList);
      }

      int no = this.GetUserControlIndex("EvaluationMaterialListBase");
      if (no == -1)
      {
        var item = new EvaluationMaterialListBase(this);
        gridM.Children.Add(item);
        item.Visibility = Visibility.Hidden;
      }
      this.HideAllPanel();
      no = this.GetUserControlIndex("EvaluationMaterialListBase");
      this.ShowPanel(no);
    }
    //＞小問表出力
    private void btnSubquestionSpreadsheet_Click(object sender, RoutedEventArgs e)
    {
      if (this.CheckViewMoving(MainView.None, SubView.SubQOutput) == false)
      {
        e.Handled = true;
        return;
      }

      if (DisplayControlInfo.GetInitFlg(DisplayControlInfo.InitScreenNo.SubquestionSpreadsheet))
      {
        this.DeleteUserControl("SubquestionSpreadsheetBase");
        DisplayControlInfo.ResetInitFlg(DisplayControlInfo.InitScreenNo.SubquestionSpreadsheet);
      }

      int no = this.GetUserControlIndex("SubquestionSpreadsheetBase");
      if (no == -1)
      {
        var item = new SubquestionSpreadsheetBase(this);
        gridM.Children.Add(item);
        item.Visibility = Visibility.Hidden;
      }
      this.HideAllPanel();
      no = this.GetUserControlIndex("SubquestionSpreadsheetBase");
      this.ShowPanel(no);
    }
    // 得点別人数一覧表
    private void btnScoreDistributionTable_Click(object sender, RoutedEventArgs e)
    {
      if (this.CheckViewMoving(MainView.None, SubView.ScoreChart) == false)
      {
        e.Handled = true;
        return;
      }

      if (DisplayControlInfo.GetInitFlg(DisplayControlInfo.InitScreenNo.ScoreDistributionTable))
      {
        this.DeleteUserControl("ScoreDistributionTableBase");
        DisplayControlInfo.ResetInitFlg(DisplayControlInfo.InitScreenNo.ScoreDistributionTable);
      }

      int no = this.GetUserControlIndex("ScoreDistributionTableBase");
      if (no == -1)
      {
        var item = new ScoreDistributionTableBase(this);
        gridM.Children.Add(item);
        item.Visibility = Visibility.Hidden;
      }
      this.HideAllPanel();
      no = this.GetUserControlIndex("ScoreDistributionTableBase");
      this.ShowPanel(no);
    }
    //＞学級名簿
    private void btnClassRoster_Click(object sender, RoutedEventArgs e)
    {
      if (this.CheckViewMoving(MainView.None, SubView.ClassRoster) == false)
      {
        e.Handled = true;
        return;
      }

      if (DisplayControlInfo.GetInitFlg(DisplayControlInfo.InitScreenNo.ClassRoster))
      {
        this.DeleteUserControl("ClassRosterBase");
        DisplayControlInfo.ResetInitFlg(DisplayControlInfo.InitScreenNo.ClassRoster);
      }

      int no = this.GetUserControlIndex("ClassRosterBase");
      if (no == -1)
      {
        var item = new ClassRosterBase(this);
        gridM.Children.Add(item);
        item.Visibility = Visibility.Hidden;
      }
      this.HideAllPanel();
      no = this.GetUserControlIndex("ClassRosterBase");
      this.ShowPanel(no);
    }
    //＞Bパラ設定
    private void btnParaprintSetting_Click(object sender, RoutedEventArgs e)
    {
      if (this.CheckViewMoving(MainView.None, SubView.BPConfig) == false)
      {
        e.Handled = true;
        return;
      }

      if (DisplayControlInfo.GetInitFlg(DisplayControlInfo.InitScreenNo.ParaprintSetting))
      {
        this.DeleteUserControl("ParaprintSettingBase");
        DisplayControlInfo.ResetInitFlg(DisplayControlInfo.InitScreenNo.ParaprintSetting);
      }

      int no = this.GetUserControlIndex("ParaprintSettingBase");
      if (no == -1)
      {
        var item = new ParaprintSettingBase(this);
        gridM.Children.Add(item);
        item.Visibility = Visibility.Hidden;
      }
      this.HideAllPanel();
      no = this.GetUserControlIndex("ParaprintSettingBase");
      this.ShowPanel(no);
    }
    //＞入力項目設定
    private void btnUserItemSetting_Click(object sender, RoutedEventArgs e)
    {
      if (this.CheckViewMoving(MainView.None, SubView.UserConfig) == false)
      {
        e.Handled = true;
        return;
      }

      if (DisplayControlInfo.GetInitFlg(DisplayControlInfo.InitScreenNo.UserItemSetting))
      {
        this.DeleteUserControl("UserItemSettingBase");
        DisplayControlInfo.ResetInitFlg(DisplayControlInfo.InitScreenNo.UserItemSetting);
      }

      int no = this.GetUserControlIndex("UserItemSettingBase");
      if (no == -1)
      {
        var item = new UserItemSettingBase(this);
        gridM.Children.Add(item);
        item.Visibility = Visibility.Hidden;
      }
      this.HideAllPanel();
      no = this.GetUserControlIndex("UserItemSettingBase");
      this.ShowPanel(no);
    }
    //＞総合評価設定
    private void btnComprehensiveEvaluationSetting_Click(object sender, RoutedEventArgs e)
    {
      if (this.CheckViewMoving(MainView.None, SubView.EvalConfig) == false)
      {
        e.Handled = true;
        return;
      }

      if (DisplayControlInfo.GetInitFlg(DisplayControlInfo.InitScreenNo.ComprehensiveEvaluationSetting))
      {
        this.DeleteUserControl("ComprehensiveEvaluationSettingBase");
        DisplayControlInfo.ResetInitFlg(DisplayControlInfo.InitScreenNo.ComprehensiveEvaluationSetting);
      }

      int no = this.GetUserControlIndex("ComprehensiveEvaluationSettingBase");
      if (no == -1)
      {
        var item = new ComprehensiveEvaluationSettingBase(this);
        gridM.Children.Add(item);
        item.Visibility = Visibility.Hidden;
      }
      this.HideAllPanel();
      no = this.GetUserControlIndex("ComprehensiveEvaluationSettingBase");
      this.ShowPanel(no);
    }
    //＞教材変更
    private void btnTeachingMaterialCompliance_Click(object sender, RoutedEventArgs e)
    {
      if (this.CheckViewMoving(MainView.None, SubView.ChangeMaterial) == false)
      {
        e.Handled = true;
        return;
      }

      // The teaching material screen is recreated on every visit, whatever its flag says.
      this.DeleteUserControl("TeachingMaterialComplianceBase");
      int no = this.GetUserControlIndex("TeachingMaterialComplianceBase");
      if (no == -1)
      {
        var item = new TeachingMaterialComplianceBase(this);
        gridM.Children.Add(item);
        item.Visibility = Visibility.Hidden;
      }
      this.HideAllPanel();
      no = this.GetUserControlIndex("TeachingMaterialComplianceBase");
      this.ShowPanel(no);
    }

    // 終了ボタン
    private void Window_Closing(object sender, CancelEventArgs e)
    {
      // 外部（タスクバー等）からアプリケーションを終了されるときは、確認メッセージを表示しない。
      if (CloseRequest)
      {
        // Returning without touching e.Cancel lets the close go ahead.
        return;
      }

      // Yes closes the shared soft keyboard before the window closes; No cancels the close.
      if (Lorrelix.Dialog.Message.Show("アプリケーションを閉じますがいいですか？", MessageType.JudgmentYesNo) == MessageResult.Yes)
      {
        SoftKeyboard.Instance.Close();
        e.Cancel = false;
      }
      else
      {
        e.Cancel = true;
        return;
      }
    }

    #endregion

    #region その他
    private void HideAllPanel()
    {
      // Every child of gridM is cast to UserControl, so only user controls may be added to the
      // grid.
      foreach (UserControl item in gridM.Children)
      {
        if (item != null) item.Visibility = Visibility.Hidden;
      }
    }

    private void ShowPanel(int no)
    {
      try
      {
        // A missing screen index such as -1 raises inside and is swallowed, so nothing is shown
        // and no error reaches the caller.
        gridM.Children[no].Visibility = Visibility.Visible;
      }
      catch
      {
      }
    }

    //画面表示対象のインデックスを取得する
    private int GetUserControlIndex(string objName)
    {
      int no = 0;

      foreach (var item in gridM.Children)
      {

        // Matches on the runtime type's short name and returns the first match; at most one
        // instance of each screen type is kept, so the first match is the only one.
        if (((UserControl)item).GetType().Name == objName)
        {
          return no;
        }
        no++;
      }
      return -1;
    }

    private void DeleteUserControl(string objName)
    {
      try
      {
        var no = this.GetUserControlIndex(objName);
        if (no == -1) return;

        // Removing shifts later children down, which is why callers look up indexes again before
        // showing a screen.
        gridM.Children.Remove(gridM.Children[no]);
      }
      catch
      {
      }
    }
    private void ShowTopButton(bool sw)
    {
      btnTop.Visibility = Visibility.Visible;
    }
    #endregion

    private void SetSubject(int subjectNo)
    {
      // The tens digit picks the subject and the ones digit the year; for 32 this gives index 2
      // into _subject and year 2, shown as subject text plus " 2年".
      int subject = (subjectNo / 10) - 1;
      int year = subjectNo % 10;
      var no = this.GetUserControlIndex("TopScreen");

      if (no == -1) return;

      // Tens digits 1 to 5 and years 1 to 3 are accepted; anything else, including 0, shows the
      // unknown label and marks the subject undefined.
      if (0 <= subject && subject <= 4 && 1 <= year && year <= 3)
      {
        ((TopScreen)gridM.Children[no]).txtSubject.Text = _subject[subject] + " " + year + "年";
        _dspCntlInfo.SelectedSubject = (Subject)(subject + 1);
      }
      else
      {
        ((TopScreen)gridM.Children[no]).txtSubject.Text = "？？ 0年";
        _dspCntlInfo.SelectedSubject = Subject.Undefined;
      }
    }

    private void SetGrade(int subjectNo)
    {
      // Same digit split as SetSubject but without the minus one, so tens digits 1 to 5 pass here
      // as well.
      int subject = subjectNo / 10;
      int year = subjectNo % 10;

      if (subject >= 1 && subject <= 5 && 1 <= year && year <= 3)
      {
        // An invalid number leaves MaterialString as it was and sets the grade to 0.
        MaterialString = year + "年";
        _dspCntlInfo.SelectedGrade = year;
      }
      else
      {
        _dspCntlInfo.SelectedGrade = 0;
      }

      // Refreshes the Top button from the current target model, not from the number passed in.
      this.SetTopButtonContent();
    }

    internal int GetGrade()
    {
      // 0 means no valid grade was set by SetGrade.
      return _dspCntlInfo.SelectedGrade;
    }

    private void SetMatereal(int subjectNo)
    {
      // The index may be -1; the shared material state and MaterialString are still updated, and
      // only the TopScreen labels are skipped.
      var no = this.GetUserControlIndex("TopScreen");

      // DB操作
      int type = Utility.GetTeachingMaterialType(DBOperation.GetTeachingMarerial(2023, subjectNo)); //年度は仮で指定
      if (type == 1)
      {
        _dspCntlInfo.SelectedMaterial = DisplayControlInfo.Material.GakusyuuNoTassei;
        MaterialString = CST_GAKUSYUU;
        if (no != -1)
        {
          ((TopScreen)gridM.Children[no]).txtMaterial.Text = CST_GAKUSYUU;
          ((TopScreen)gridM.Children[no]).txtAddition.Text = string.Empty;
        }
      }
      else if (type == 2)
      {
        _dspCntlInfo.SelectedMaterial = DisplayControlInfo.Material.Wprint;
        MaterialString = CST_WPRINT;
        if (no != -1)
        {
          ((TopScreen)gridM.Children[no]).txtMaterial.Text = CST_WPRINT;
          ((TopScreen)gridM.Children[no]).txtAddition.Text = string.Empty;
        }
      }
      else if (type == 3)
      {
        // Type 3 shows the same main label as type 2 plus the extra note label; types 1 and 2
        // clear the note.
        _dspCntlInfo.SelectedMaterial = DisplayControlInfo.Material.WprintAndKakunin;
        MaterialString = CST_WPRINT;
        if (no != -1)
        {
          ((TopScreen)gridM.Children[no]).txtMaterial.Text = CST_WPRINT;
          ((TopScreen)gridM.Children[no]).txtAddition.Text = CST_KAKUNINPRINT;
        }
      }
      else
      {
        // Any material type other than 1, 2 or 3 is treated as undefined.
        _dspCntlInfo.SelectedMaterial = DisplayControlInfo.Material.Undefined;
        MaterialString = CST_HUMEI_1;
        if (no != -1)
        {
          ((TopScreen)gridM.Children[no]).txtMaterial.Text = CST_HUMEI_1;
          ((TopScreen)gridM.Children[no]).txtAddition.Text = string.Empty;
        }
      }
      SetTopButtonContent();
    }

    /// <summary>
    /// Shows the five input sub buttons and collapses all the others; the matching separator lines
    /// are chosen by DisplayVerticalLine.
    /// </summary>
    private void DisplayInputGroupButton()
    {
      btnAutoRead.Visibility = Visibility.Visible;

      btnViewpointInput.Visibility = Visibility.Visible;
      btnSubquestionInput.Visibility = Visibility.Visible;
      btnPortfolioInput.Visibility = Visibility.Visible;
      btnUserSpecificInput.Visibility = Visibility.Visible;

      btnViewpointSpreadsheet.Visibility = Visibility.Collapsed;
      btnSubquestionSpreadsheet.Visibility = Visibility.Collapsed;
      btnScoreDistributionTable.Visibility = Visibility.Collapsed;
      btnClassRoster.Visibility = Visibility.Collapsed;
      btnParaprintSetting.Visibility = Visibility.Collapsed;
      btnUserItemSetting.Visibility = Visibility.Collapsed;
      btnComprehensiveEvaluationSetting.Visibility = Visibility.Collapsed;
      btnTeachingMaterialCompliance.Visibility = Visibility.Collapsed;

      DisplayVerticalLine(0);
    }

    private void DisplayMaterialGroupButton()
    {
      btnAutoRead.Visibility = Visibility.Collapsed;

      btnViewpointInput.Visibility = Visibility.Collapsed;
      btnSubquestionInput.Visibility = Visibility.Collapsed;
      btnPortfolioInput.Visibility = Visibility.Collapsed;
      btnUserSpecificInput.Visibility = Visibility.Collapsed;


      btnViewpointSpreadsheet.Visibility = Visibility.Visible;
      btnSubquestionSpreadsheet.Visibility = Visibility.Visible;
      btnScoreDistributionTable.Visibility = Visibility.Visible;
      btnClassRoster.Visibility = Visibility.Collapsed;
      btnParaprintSetting.Visibility = Visibility.Collapsed;
      btnUserItemSetting.Visibility = Visibility.Collapsed;
      btnComprehensiveEvaluationSetting.Visibility = Visibility.Collapsed;
      btnTeachingMaterialCompliance.Visibility = Visibility.Collapsed;

      DisplayVerticalLine(1);
    }

    private void DisplayAggregateGroupButton()
    {
      btnAutoRead.Visibility = Visibility.Collapsed;

      btnViewpointInput.Visibility = Visibility.Collapsed;
      btnSubquestionInput.Visibility = Visibility.Collapsed;
      btnPortfolioInput.Visibility = Visibility.Collapsed;
      btnUserSpecificInput.Visibility = Visibility.Collapsed;

      btnViewpointSpreadsheet.Visibility = Visibility.Collapsed;
      btnSubquestionSpreadsheet.Visibility = Visibility.Collapsed;
      btnScoreDistributionTable.Visibility = Visibility.Collapsed;

      btnClassRoster.Visibility = Visibility.Visible;
      btnParaprintSetting.Visibility = Visibility.Visible;
      btnUserItemSetting.Visibility = Visibility.Visible;
      btnComprehensiveEvaluationSetting.Visibility = Visibility.Visible;
      btnTeachingMaterialCompliance.Visibility = Visibility.Visible;

      DisplayVerticalLine(2);
    }

    /// <summary>
    /// In each group the line image of every visible button except the last one is shown: kind 0 is
    /// the input group, 1 the output group, and any other value the aggregation settings group.
    /// </summary>
    private void DisplayVerticalLine(int kind)
    {
      if (kind == 0)
      {
        // Input group: lines after the first four of its five buttons, none after the last.
        imgLineAutoRead.Visibility = Visibility.Visible;
        imgLineViewpointInput.Visibility = Visibility.Visible;
        imgLineSubquestionInput.Visibility = Visibility.Visible;
        imgLinePortfolioInput.Visibility = Visibility.Visible;
        imgLineUserSpecificInput.Visibility = Visibility.Collapsed;
        imgLineViewpointSpreadsheet.Visibility = Visibility.Collapsed;
        imgLineSubquestionSpreadsheet.Visibility = Visibility.Collapsed;
        imgLineScoreDistributionTable.Visibility = Visibility.Collapsed;
        imgLineClassRoster.Visibility = Visibility.Collapsed;
        imgLineParaprintSetting.Visibility = Visibility.Collapsed;
        imgLineUserItemSetting.Visibility = Visibility.Collapsed;
        imgLineComprehensiveEvaluationSetting.Visibility = Visibility.Collapsed;
        imgLineTeachingMaterialCompliance.Visibility = Visibility.Collapsed;
      }
      else if (kind == 1)
      {
        imgLineAutoRead.Visibility = Visibility.Collapsed;
        imgLineViewpointInput.Visibility = Visibility.Collapsed;
        imgLineSubquestionInput.Visibility = Visibility.Collapsed;
        imgLinePortfolioInput.Visibility = Visibility.Collapsed;
        imgLineUserSpecificInput.Visibility = Visibility.Collapsed;
        imgLineViewpointSpreadsheet.Visibility = Visibility.Visible;
        imgLineSubquestionSpreadsheet.Visibility = Visibility.Visible;
        imgLineScoreDistributionTable.Visibility = Visibility.Collapsed;
        imgLineClassRoster.Visibility = Visibility.Collapsed;
        imgLineParaprintSetting.Visibility = Visibility.Collapsed;
        imgLineUserItemSetting.Visibility = Visibility.Collapsed;
        imgLineComprehensiveEvaluationSetting.Visibility = Visibility.Collapsed;
        imgLineTeachingMaterialCompliance.Visibility = Visibility.Collapsed;
      }
      else
      {
        imgLineAutoRead.Visibility = Visibility.Collapsed;
        imgLineViewpointInput.Visibility = Visibility.Collapsed;
        imgLineSubquestionInput.Visibility = Visibility.Collapsed;
        imgLinePortfolioInput.Visibility = Visibility.Collapsed;
        imgLineUserSpecificInput.Visibility = Visibility.Collapsed;
        imgLineViewpointSpreadsheet.Visibility = Visibility.Collapsed;
        imgLineSubquestionSpreadsheet.Visibility = Visibility.Collapsed;
        imgLineScoreDistributionTable.Visibility = Visibility.Collapsed;
        imgLineClassRoster.Visibility = Visibility.Visible;
        imgLineParaprintSetting.Visibility = Visibility.Visible;
        imgLineUserItemSetting.Visibility = Visibility.Visible;
        imgLineComprehensiveEvaluationSetting.Visibility = Visibility.Visible;
        imgLineTeachingMaterialCompliance.Visibility = Visibility.Collapsed;
      }
    }

    /// <summary>
    /// A failed save is logged and reported to the user but does not stop the caller, which then
    /// applies the new subject to the labels.
    /// </summary>
    private void SaveSubjectAndGrade(int subjectNo)
    {
      try
      {
        SelectedSubjectInformation selSubjInf = new SelectedSubjectInformation();
        selSubjInf.Save(subjectNo);
      }
      catch (Exception ex)
      {
        SQliteDatabase.Log.Error(TAG, "Error! btnFirstScreen_Click() {0}", ex.Message);
        string mes = "教科と学年の保存に失敗しました。\r\n";
        SQliteDatabase.Log.Error(ex, mes);
        mes += ex.Message;
        Lorrelix.Dialog.Message.Show(mes, MessageType.Information);
      }
    }

    private void SetTopButtonContent()
    {
      // Text comes from the current target model's subject and grade strings, joined by a space.
      btnTop.Content = CurrentTargetModel.Instance.SubjectString + " " + CurrentTargetModel.Instance.GradeString;
    }
  }
}
