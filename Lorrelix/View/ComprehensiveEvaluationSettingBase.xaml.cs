/*
 * Keeps every overall-evaluation setting for the current grade and subject in memory, shows one of
 * five child editors at a time, and writes the whole set back to the database in one transaction.
 * When the control loads, MakeDummy fills the in-memory collections with built-in values and
 * LoadFromDatabase then replaces them with stored rows, renumbering duplicated unit numbers on the
 * way. Child editors receive this object in their constructors and reach the shared collections
 * through ref getters, so their edits land directly in the fields that Save reads. Cancel reloads
 * from the database and LoadDefault pulls defaults through a second data manager; both then
 * refresh all five editors. Save asks for confirmation, validates, then deletes and re-inserts
 * each settings table for the grade and subject.
 */
using Lorrelix.Model;
using SQliteDatabase;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Lorrelix.Dialog;
using static Lorrelix.MainWindow;
using Lorrelix.DBIO.OverallEval;
using System.Windows;
using Lorrelix.DBIO;
using System.Data;

namespace Lorrelix.View
{
    /// <summary>
    /// ComprehensiveEvaluationSettingBase.xaml の相互作用ロジック
    /// </summary>
    public partial class ComprehensiveEvaluationSettingBase : UserControl
    {
        /// <summary>
        /// UserControl配列の最大数
        /// </summary>
        internal const int MATERIAL_WEIGHT = 0;
        internal const int VIEW_WEIGHT = 1;
        internal const int INDIPEND_METHOD = 2;
        internal const int INDIPEND_CONV = 3;
        internal const int FIVE_LEVEL_EVAL = 4;
        /// <summary>
        /// VIEW_MAX sizes the _uc array. The four constants before it are the slots of the child
        /// editors and equal the VIEW_TYPE values, which lets ChangeView cast the enum straight to
        /// an array index.
        /// </summary>
        internal const int VIEW_MAX = 5;
        /// <summary>
        /// 画面表示タイプ 選択位置
        /// </summary>
        public enum VIEW_TYPE
        {
            TYPE_MATERIAL_WEIGHT = 0,
            TYPE_PERSPECT_WEIGHT = 1,
            TYPE_INDIPEND_METHOD = 2,
            TYPE_INDIPEND_CONV = 3,
            TYPE_FIVE_LEVEL_EVAL = 4,
        }
        /// <summary>
        /// 主体的評価方法 表示タイプ 選択位置
        /// </summary>
        public const int CRITERIA_INDIPEND_TYPE_P = 0;   // プリント
        /// <summary>
        /// IndipendType holds one of these four values, and Save writes it into
        /// RatingBaseSetting.RatingType. LoadFromDatabase reads it back and falls back to the
        /// print-only value 0 when no row exists.
        /// </summary>
        public const int CRITERIA_INDIPEND_TYPE_P_P = 1; // プリント + ポートフォリオ
        public const int CRITERIA_INDIPEND_TYPE_P_O = 2; // プリント + 他の２観点
        public const int CRITERIA_INDIPEND_TYPE_P_P_O = 3; // プリント + ポートフォリオ + 他の2観点

        /// <summary>
        /// 5段階評価 判定タイプ
        /// </summary>
        public const int FIVE_LEVEL_TYPE_ABC = 0;   // ABC判定
        /// <summary>
        /// FiveLevelType holds one of these two values and is saved as
        /// RatingBaseSetting.FiveStageType. Save writes both DataFiveLevelABC and DataFiveLevelRate
        /// whichever type is selected.
        /// </summary>
        public const int FIVE_LEVEL_TYPE_RATE = 1; // 得点率

        /// <summary>
        /// 入力コントラール配列
        /// </summary>
        private UserControl[] _uc;
        /// <summary>
        /// オプションコントロール配列（復元、取消、戻るボタン他）
        /// </summary>
        private UserControl[] _ucOption;
        /// <summary>
        /// MainWindowのインスタンス
        /// </summary>
        private MainWindow _mw;
        /// <summary>
        /// 表示状態
        /// </summary>
        private VIEW_TYPE ViewType;
        /// <summary>
        /// 変更のキャンセルメッセージ
        /// </summary>
        string MSG_CONF_CANCEL = "変更を破棄します。\nよろしいですか？";
        /// <summary>
        /// 変更を復元するメッセージ
        /// </summary>
        string MSG_CONF_INIT = "初期値を読み込みます。\nよろしいですか？";
        /// <summary>
        /// 保存完了メッセージ
        /// </summary>
        string MSG_INFO_SAVE = "変更を保存しました。";
        /// <summary>
        /// 保存確認メッセージ
        /// </summary>
        string MSG_CONF_SAVE = "設定を保存します。\nよろしいですか？";
        /// <summary>
        /// 学期ごとの割合合計値エラーメッセージ
        /// </summary>
        string MSG_ERR_MATERIAL_WEIGHT_SUM = "評価材の重みづけ設定：\n期間の割合合計値は100に設定してください。";

        /// <summary>
        /// 学年 情報
        /// </summary>
        private int Grade = 1;
        /// <summary>
        /// These placeholders stay in effect until UserControl_Loaded copies the current target
        /// from CurrentTargetModel. Grade and Subject are the keys of the deletes, inserts and
        /// reads in Save and LoadFromDatabase.
        /// </summary>
        private string GradeString = "??";
        private int Subject = 1;
        private string SubjectString = "??";

        /// <summary>
        /// 評価材の重み付け情報
        /// </summary>
        private ObservableCollection<MaterialWeight> DataMaterialWeight = new ObservableCollection<MaterialWeight>();

        /// <summary>
        /// 3 観点の重み付け情報
        /// </summary>
        private ObservableCollection<PerspectWeight> DataPerspectWeight = new ObservableCollection<PerspectWeight>();

        /// <summary>
        /// Rating grid for print plus portfolio. The outer index is the portfolio (Leaning) grade
        /// and the inner index is the print grade, both in A, B, C order, and each cell holds a
        /// rating letter. Save maps indexes 0, 1 and 2 to "A", "B" and "C", so neither level may
        /// hold more than three entries.
        /// </summary>
        private List<List<string>> DataIndipend_2 = new List<List<string>>(); 
        /// <summary>
        /// Three-level grid indexed as [print][thinking][knowledge] in A, B, C order.
        /// LoadFromDatabase and SetDefaultValue_Indipend_P_O build it this way, and Save reads it
        /// back in the same index order.
        /// </summary>
        private List<List<List<string>>> DataIndipend_3 = new List<List<List<string>>>();
        /// <summary>
        /// Four-level grid indexed as [portfolio][print][thinking][knowledge]. Save writes Leaning
        /// from the outermost index and Knowledge from the innermost.
        /// </summary>
        private List<List<List<List<string>>>> DataIndipend_4 = new List<List<List<List<string>>>>();
        private int IndipendType = CRITERIA_INDIPEND_TYPE_P;

        /// <summary>
        /// Holds one row per period, each with three scores for A, B and C. Row positions 0 to 3
        /// are saved as Semester 1, 2, 3 and 0, which is why both load paths move the first row
        /// read (Semester 0) to the end.
        /// </summary>
        private List<List<int>> DataIndipendConv = new List<List<int>>();

        private int FiveLevelType = FIVE_LEVEL_TYPE_ABC;
        /// <summary>
        /// Indexed as [period][score]. List 0 holds the RatingOfYear values and lists 1 to 3 hold
        /// the first, second and third term. Each list needs at least ten entries because Save
        /// writes scores 0 to 9.
        /// </summary>
        private List<List<int>> DataFiveLevelABC = new List<List<int>>();
        /// <summary>
        /// One row per period with four boundaries (5/4, 4/3, 3/2, 2/1). Unlike DataIndipendConv,
        /// the row index is saved unchanged as the Semester value.
        /// </summary>
        private List<List<int>> DataFiveLevelRate = new List<List<int>>();

        /// <summary>
        /// 各コントロールのInterface
        /// </summary>
        internal interface IRefresh
        {
            /// <summary>
            /// Each control placed in _uc has to implement this interface, because Cancel,
            /// LoadDefault and the private Refresh cast the controls to it.
            /// </summary>
            void Refresh();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="mw">MainWindowのインスタンス</param>
        public ComprehensiveEvaluationSettingBase(MainWindow mw)
        {
            // The child editors are created before the grade and subject are known. They get only
            // this object here; the data they display is filled in later by UserControl_Loaded.
            InitializeComponent();
            _ucOption = new UserControl[1];
            _ucOption[0] = new OptComprehensiveEvaluationSetting(this);

            // All five slots are filled here, so ChangeView and the refresh loops index a fully
            // populated array.
            _uc = new UserControl[VIEW_MAX];
            _uc[MATERIAL_WEIGHT] = new ComprehensiveEvaluationSettingMaterialWeigting(this);
            _uc[VIEW_WEIGHT] = new ComprehensiveEvaluationSettingViewWeighting(this);
            _uc[INDIPEND_METHOD] = new ComprehensiveEvaluationSettingIndependentBase(this);
            _uc[INDIPEND_CONV] = new ComprehensiveEvaluationSettingIndependentStandard(this);
            _uc[FIVE_LEVEL_EVAL] = new ComprehensiveEvaluationSetting5StepStandardB(this);
            // The main window is kept for ChangeViewOverallJudgement, which delegates navigation
            // to it.
            _mw = mw;
            _mw.ViewMoving += Parent_ViewMoving;
        }
        /// <summary>
        /// コントロールの読み込み完了イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The children are attached here rather than in the constructor. All five editors
            // share grdInputOperation and are switched only by Visibility, so after ChangeView
            // exactly one of them is shown.
            this.grdInputOption.Children.Add(_ucOption[0]);
            this.grdInputOperation.Children.Add(_uc[MATERIAL_WEIGHT]);
            this.grdInputOperation.Children.Add(_uc[VIEW_WEIGHT]);
            this.grdInputOperation.Children.Add(_uc[INDIPEND_METHOD]);
            this.grdInputOperation.Children.Add(_uc[INDIPEND_CONV]);
            this.grdInputOperation.Children.Add(_uc[FIVE_LEVEL_EVAL]);
            // 表示を行う
            _ucOption[0].Visibility = Visibility.Visible;

            // Grade and subject are copied on each Loaded event, and Save and LoadFromDatabase key
            // their rows on these copies. MakeDummy runs before LoadFromDatabase, which then
            // clears and rebuilds every collection MakeDummy filled.
            Grade = CurrentTargetModel.Instance.Grade;
            GradeString = CurrentTargetModel.Instance.GradeString;
            Subject = CurrentTargetModel.Instance.Subject;
            SubjectString = CurrentTargetModel.Instance.SubjectString;

            // 評価を作る（初期化）
            MakeDummy();
            // 保存している設定値を読み出す
            LoadFromDatabase();
            // 表示を切り替える
            ChangeView(VIEW_TYPE.TYPE_MATERIAL_WEIGHT);
        }
        /// <summary>
        /// メニュー選択によるコントロールの切り替え
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Parent_ViewMoving(object sender, MoveViewEventArgs e)
        {
            if (Visibility == Visibility.Visible)
            {
                // 表示する
            }
        }

        /// <summary>
        /// Hides all five editors and shows the one at the enum's index. ViewType records the
        /// choice so the private Refresh can redraw only the visible editor.
        /// </summary>
        public void ChangeView(VIEW_TYPE viewType)
        {
            ViewType = viewType;

            _uc.ToList().ForEach(s =>
            {
                s.Visibility = Visibility.Hidden;
            });
            _uc[(int)viewType].Visibility = Visibility.Visible;
        }

        /// <summary>
        /// These getters return references to the fields themselves, not copies. A child editor can
        /// therefore modify a collection or reassign it entirely, and Save reads whatever the field
        /// holds afterwards.
        /// </summary>
        internal ref ObservableCollection<MaterialWeight> GetDataMaterialWeight()
            => ref DataMaterialWeight;

        internal ref ObservableCollection<PerspectWeight> GetDataPerspectWeight()
            => ref DataPerspectWeight;

        /// <summary>
        /// IndipendType and FiveLevelType are exposed by ref so the editors can change the selected
        /// type in place.
        /// </summary>
        internal ref int GetDataIndipendType()
            => ref IndipendType;

        internal ref List<List<string>> GetDataIndipend_2()
            => ref DataIndipend_2;

        internal ref List<List<List<string>>> GetDataIndipend_3()
            => ref DataIndipend_3;

        internal ref List<List<List<List<string>>>> GetDataIndipend_4()
            => ref DataIndipend_4;

        internal ref List<List<int>> GetDataIndipendConv()
            => ref DataIndipendConv;

        internal ref int GetDataFiveLevelType()
            => ref FiveLevelType;

        internal ref List<List<int>> GetDataFiveLevelABC()
            => ref DataFiveLevelABC;

        internal ref List<List<int>> GetDataFiveLevelRate()
            => ref DataFiveLevelRate;

        /// <summary>
        /// 学年、科目を返す
        /// </summary>
        /// <returns></returns>
        internal (string Grade, string Subject) GetGradeAndSubject()
            => (GradeString, SubjectString);

        /// <summary>
        /// 値チェック
        /// </summary>
        /// <returns>エラーなしのときＯＫ、ありのときＮＧと最初に問題の発生したタブ</returns>
        internal (bool isValid, int tabNumber) ValueCheck()
        {
            // The checks run in order and stop at the first failure, returning that editor's index
            // constant as the tab number. On success the pair is (true, MATERIAL_WEIGHT), so the
            // tab number carries no information then.
            bool checkResult = true;

            // チェック１ 評価材 学期ごとの割合の値合計が100以外の場合
            checkResult = ValueCheck_MaterialWeight();
            if (checkResult == false)
                return (checkResult, MATERIAL_WEIGHT);

            // チェック２ 観点の重みづけ設定
            checkResult = ValueCheck_ViewWeight();
            if (checkResult == false)
                return (checkResult, VIEW_WEIGHT);

            return (checkResult, MATERIAL_WEIGHT);
        }

        /// <summary>
        /// 評価材の値チェック
        /// </summary>
        /// <returns></returns>
        internal bool ValueCheck_MaterialWeight()
        {
            bool result = true;
            // 各学期ごとの割合値の合計をチェックする。
            for (int semester = 1; semester < 4; semester++)
            {
                // Only terms 1 to 3 are checked, and the loop stops at the first term whose ratios
                // do not total 100. For example, ratios 20, 20, 20, 20 and 15 sum to 95 and fail.
                // A term with no rows sums to 0 and fails too.
                int total = DataMaterialWeight.Where(s => (s.Semester == semester)).Sum(s => s.Ratio);
                // 各学期ごとの割合値の合計は、100に設定する。
                if (total != 100)
                {
                    result = false;
                    break;
                }
            }
            // エラーメッセージを表示
            if (result == false)
            {
                Message.Show(MSG_ERR_MATERIAL_WEIGHT_SUM, MessageType.Information);
            }
            return result;
        }
        
        /// <summary>
        /// 観点の重みづけ設定：値チェック
        /// </summary>
        /// <returns></returns>
        internal bool ValueCheck_ViewWeight()
        {
            // 値のすべてのチェック項目をOKとする。
            // 値チェックを廃止する。　2021.6.9
            return true;
        }
        /// <summary>
        /// データの保存
        /// </summary>
        /// <returns>成功時TRUE 保存できなかった時FALSE、(false, -1)保存キャンセル、(false, 0)評価材の割合が無効、(false, 1)観点の設定が無効</returns>
        internal (bool, int) Save()
        {
            // 確認メッセージ
            if (Message.Show(MSG_CONF_SAVE, MessageType.JudgmentYesNo) == MessageResult.No )
            {
                // Declining the confirmation returns (false, -1). A failed database write returns
                // the same pair from the catch block, so callers cannot tell the two apart by the
                // return value.
                return (false, -1);
            }

            // 値チェック
            var check = ValueCheck();
            // If validation fails, false comes back with the tab number of the failing editor, and
            // nothing has been written yet.
            bool checkResult = check.isValid;
            int checkTabNumber = check.tabNumber;
            if (!checkResult)
            {
                return (checkResult, checkTabNumber);
            }


            // データベース更新を行う
            AppMainManeger mManager = AppMainManeger.GetInstance();
            // The deletes and inserts below all run inside this transaction. Any insert returning
            // 0 or less throws, which jumps to the catch block where RollbackTransaction is called
            // for all tables together.
            mManager.BeginTransaction();
            try
            {
                // 評価材 各学期の割合 指定したデータを削除する
                mManager.DeleteAll(new MaterialWeightSetting() { Grade = Grade, Subject = Subject });
                // 評価材 各学期の割合 保存
                foreach (var material in DataMaterialWeight)
                {
                    // Each table is replaced wholesale: rows for this grade and subject are
                    // deleted first, then one row per in-memory entry is inserted, so entries
                    // removed in an editor disappear from the database. SeqNumber is stored in the
                    // Unit column, and LoadFromDatabase reads it back into SeqNumber.
                    if (mManager.Insert(new MaterialWeightSetting()
                    {
                        Grade = Grade,
                        Subject = Subject,
                        Semester = material.Semester,
                        Unit = material.SeqNumber,
                        Weight = material.Ratio,
                    }) <= 0)
                    {
                        throw new Exception("観点の重みづけ設定の保存に失敗しました。");
                    }
                }

                // 観点の割合 保存 3観点 -> 知識、思考、態度
                int[] perspectIds =  new int[]
                {
                    ConstView.Knowlage.Id,
                    ConstView.Thinking .Id,
                    ConstView.Subjective.Id
                };

                // 観点の重みづけ設定 指定したデータを削除する
                mManager.DeleteAll(new ViewWeightSetting() { Grade = Grade, Subject = Subject });
                // The inner index i pairs perspectIds[i] with Params[i]. Params must therefore
                // keep the knowledge, thinking, subjective order that LoadFromDatabase and
                // MakeDummy build, and must hold at least three entries.
                int viewMax = 3; // 観点の数分保存を回す

                foreach (var perspect in DataPerspectWeight)
                {
                    // 3 観点
                    for (int i = 0; i < viewMax; i++)
                    {
                        if (mManager.Insert(new ViewWeightSetting()
                        {
                               Grade = Grade,
                               Subject = Subject,
                               Semester = perspect.Semester,
                               View = perspectIds[i],
                               Wegiht = perspect.Params[i].Weight
                        }) <= 0)
                        {
                            throw new Exception("観点の重みづけ設定の保存に失敗しました。");
                        }
                    }
                }

                // 主体的評価方法 データ保存
                // 評価基準設定 指定したデータを削除する
                mManager.DeleteAll(new RatingBaseSetting() { Grade = Grade, Subject = Subject });
                // A single row carries both selected types. After the delete there is one such row
                // per grade and subject, and LoadFromDatabase reads only the first row returned.
                if (mManager.Insert(new RatingBaseSetting()
                {
                    Grade = Grade,
                    Subject = Subject,
                    RatingType = IndipendType,
                    FiveStageType = FiveLevelType,
                }) <= 0)
                {
                    throw new Exception("主体的評価方法の保存に失敗しました。");
                }


                // プリント + ポートフォリオ データ保存
                string[] ABC = { "A", "B", "C" };

                // 指定したデータを削除する
                mManager.DeleteAll(new RatingOfPrintAndLeaningSetting() 
                   { Grade = Grade, Subject = Subject });
                // The loop bounds come from the in-memory lists, but the letters come from the
                // three-element ABC array. A fourth entry at any level would throw
                // IndexOutOfRangeException and roll the save back. Here x is the portfolio grade
                // and y the print grade, mirroring the Leaning, Print ordering used when loading.
                for (int x = 0; x < DataIndipend_2.Count; x++)
                {
                    for (int y = 0; y < DataIndipend_2[x].Count; y++)
                    {
                        if (mManager.Insert(new RatingOfPrintAndLeaningSetting()
                        {
                            Grade = Grade,
                            Subject = Subject,
                            Print = ABC[y],
                            Leaning = ABC[x],
                            Rating = DataIndipend_2[x][y],
                        }) <= 0)
                        {
                            throw new Exception("主体的評価方法(2)プリント+ポートフォリオの保存に失敗しました。");
                        }
                    }
                }

                // プリント + 他観点 データ保存
                // 指定したデータを削除する
                mManager.DeleteAll(new RatingOfPrintAndOtherSetting()
                   { Grade = Grade, Subject = Subject });
                // x, y and z become Print, Thinking and Knowledge, matching the
                // [print][thinking][knowledge] layout that LoadFromDatabase builds.
                for (int x = 0; x < DataIndipend_3.Count; x++)
                {
                    for (int y = 0; y < DataIndipend_3[x].Count; y++)
                    {
                        for (int z = 0; z < DataIndipend_3[x][y].Count; z++)
                        {
                            if (mManager.Insert(new RatingOfPrintAndOtherSetting()
                            {
                                Grade = Grade,
                                Subject = Subject,
                                Print = ABC[x],
                                Thinking = ABC[y],
                                Knowledge = ABC[z],
                                Rating = DataIndipend_3[x][y][z],
                            }) <= 0)
                            {
                                throw new Exception("主体的評価方法(3)プリント+他観点の保存に失敗しました。");
                            }
                        }
                    }
                }
                // プリント + ポートフォリオ + 他 データ保存
                // 指定したデータを削除する
                mManager.DeleteAll(new RatingOfPrintAndLearningAndOtherSetting()
                   { Grade = Grade, Subject = Subject });
                // Leaning comes from the outermost index, followed by Print, Thinking and
                // Knowledge. This is the same nesting that LoadFromDatabase builds with its two
                // outer foreach loops.
                for (int x = 0; x < DataIndipend_4.Count; x++)
                {
                    for (int y = 0; y < DataIndipend_4[x].Count; y++)
                    {
                        for (int z = 0; z < DataIndipend_4[x][y].Count; z++)
                        {
                            for (int w = 0; w < DataIndipend_4[x][y][z].Count; w++)
                            {
                                if (mManager.Insert(new RatingOfPrintAndLearningAndOtherSetting()
                                {
                                    Grade = Grade,
                                    Subject = Subject,
                                    Leaning = ABC[x],
                                    Print = ABC[y],
                                    Thinking = ABC[z],
                                    Knowledge = ABC[w],
                                    Rating = DataIndipend_4[x][y][z][w],
                                }) <= 0)
                                {
                                    throw new Exception("主体的評価方法(4)プリント+ポートフォリオ+他観点の保存に失敗しました。");
                                }

                            }
                        }
                    }
                }

                // 換算基準設定 指定したデータを削除する
                mManager.DeleteAll(new RatingConversionSetting() { Grade = Grade, Subject = Subject });
                // 換算基準設定 データ保存
                for (int i = 0; i < DataIndipendConv.Count(); i++)
                {
                    // The stored Semester is (i + 1) % 4, so rows 0, 1, 2 and 3 are saved as 1, 2,
                    // 3 and 0. Read back ordered by Semester they return as 0, 1, 2, 3, and the
                    // loaders move the Semester 0 row to the end to restore the in-memory order.
                    // Each row needs at least three scores.
                    if (mManager.Insert(new RatingConversionSetting()
                    {
                        Grade = Grade,
                        Subject = Subject,
                        Semester = (i + 1) % 4,
                        ScoreA = DataIndipendConv[i][0],
                        ScoreB = DataIndipendConv[i][1],
                        ScoreC = DataIndipendConv[i][2],
                    }) <= 0)
                    {
                        throw new Exception("主体的換算基準設定の保存に失敗しました。");
                    }
                }

                // 5段階評価 ABC判定による評価設定 データ保存
                // 指定したデータを削除する
                mManager.DeleteAll(new FiveStageRatingSetting()
                    { Grade = Grade, Subject = Subject });
                // The count is fixed at ten, so scores 0 to 9 are written for all four periods
                // whatever the list lengths are. List 0 goes to RatingOfYear and lists 1 to 3 go
                // to the term columns.
                for (int i = 0; i < 10; i++)
                {
                    if (mManager.Insert(new FiveStageRatingSetting()
                    {
                        Grade = Grade,
                        Subject = Subject,
                        Score = i,
                        RatingOfYear = DataFiveLevelABC[0][i],
                        RatingOf1st = DataFiveLevelABC[1][i],
                        RatingOf2nd = DataFiveLevelABC[2][i],
                        RatingOf3rd = DataFiveLevelABC[3][i],
                    }) <= 0)
                    {
                        throw new Exception("5段階 観点別ABC判定による評価設定の保存に失敗しました。");
                    }
                }

                // 5段階評価 換算基準設定 データ保存
                mManager.DeleteAll(new FiveStageConversionSetting()
                    { Grade = Grade, Subject = Subject });
                // Here the row index is stored directly as Semester. Row 0 is saved as Semester 0
                // and reloads into position 0 without any rotation.
                for (int i = 0; i < DataFiveLevelRate.Count(); i++)
                {
                    if (mManager.Insert(new FiveStageConversionSetting()
                    {
                        Grade = Grade,
                        Subject = Subject,
                        Semester = i,
                        BoundaryOf5and4 = DataFiveLevelRate[i][0],
                        BoundaryOf4and3 = DataFiveLevelRate[i][1],
                        BoundaryOf3and2 = DataFiveLevelRate[i][2],
                        BoundaryOf2and1 = DataFiveLevelRate[i][3],
                    }) <= 0)
                    {
                        throw new Exception("5段階 達成率(得点率)による評価設定の保存に失敗しました。");
                    }
                }

                // The commit happens before the init flag is set and the message is shown. The
                // flag for InitScreenNo.OverAllJudgement is therefore set only once every table
                // has been written.
                mManager.CommitTransaction();
                DisplayControlInfo.SetInitFlg(DisplayControlInfo.InitScreenNo.OverAllJudgement);
                Message.Show(MSG_INFO_SAVE, MessageType.Information);                
                return (true,0); // エラーなし
            }
            catch (Exception e)
            {
                // Any exception raised inside the try lands here, including the explicit ones
                // thrown for a failed insert. It is written to the console, RollbackTransaction is
                // called and the exception message is shown to the user.
                Console.WriteLine("Error! Save data. " + e.Message);
                mManager.RollbackTransaction();
                Message.Show(e.Message, MessageType.Information);
                return (false, -1);
            }
        }
        /// <summary>
        /// 取消
        /// </summary>
        internal void Cancel()
        {
            // Confirming discards unsaved edits by reloading every collection from the database.
            // It then refreshes all five editors, not only the visible one, because each editor
            // may display data that changed.
            if (Message.Show(MSG_CONF_CANCEL, MessageType.JudgmentYesNo) == MessageResult.Yes)
            {
                // DBから値を復元する
                LoadFromDatabase();

                // 表示しているコントロールの更新
                foreach (var c in _uc)
                {
                    ((IRefresh)c).Refresh();
                }
            }
        }
        /// <summary>
        /// 初期化
        /// </summary>
        internal void LoadDefault()
        {
            // The defaults come from ReadData, which changes only the in-memory values. Nothing
            // reaches the database until Save runs.
            if (Message.Show(MSG_CONF_INIT, MessageType.JudgmentYesNo) == MessageResult.Yes)
            {
                // 標準設定を取り込む。
                ReadData();

                // 表示しているコントロールの更新
                foreach (var c in _uc)
                {
                    ((IRefresh)c).Refresh();
                }
            }
        }
        // 総合判定画面に切り替わる。
        internal void ChangeViewOverallJudgement()
        {
            // Navigation is delegated to the MainWindow instance passed to the constructor.
            _mw.GoOverAllJudgement();
        }

        /// <summary>
        /// Replaces the current values with defaults. The material and view weights keep their
        /// existing entries and only receive new ratios. The rating grids, conversion rows and
        /// five-level tables are rebuilt from default tables read through AppDataManeger. The type
        /// selections return to print only and to ABC judgement.
        /// </summary>
        private void ReadData()
        {
            // 評価材 各学期の割合読み込み
            SetDefaultValue_MaterialWeight();
            // 観点の重みづけ設定 読み込み
            SetDefaultValue_ViewWeight();
            // 主体的評価方法　プリントのみ
            IndipendType = CRITERIA_INDIPEND_TYPE_P;
            // プリント + ポートフォリオ
            SetDefaultValue_Indipend_P_P();
            // プリント + 他２観点
            SetDefaultValue_Indipend_P_O();
            // プリント + ポートフォリオ + 他の2観点
            SetDefaultValue_Indipend_P_P_O();
            // 主体換算基準 1学期 ～ ４学期 分
            SetDefault_IndipendConv();
            // 5段階評価 ABC判定
            FiveLevelType = FIVE_LEVEL_TYPE_ABC;
            SetDefault_FiveLevelABC();
            SetDefault_FiveLevelRate();
        }

        /// <summary>
        /// Splits 100 evenly among a term's entries and gives the remainder to flagged entries. For
        /// example, six entries give 100 / 6 = 16 with remainder 4, so five entries get 16 and the
        /// flagged one gets 20, totalling 100. When the remainder is 0 the total is always 100;
        /// otherwise it reaches 100 only if exactly one entry in the term is flagged. Terms with no
        /// entries are skipped.
        /// </summary>
        private void SetDefaultValue_MaterialWeight()
        {
            // 各学期の項目数で100を等分する（項目がない学期は対象外）
            for (int semester = 1; semester < 4; semester++)
            {
                int CountOfData = DataMaterialWeight.Where(s => (s.Semester == semester)).Count();
                if (CountOfData == 0)
                    continue;
                int value = 100 / CountOfData;
                int surplus = 100 % CountOfData;
                DataMaterialWeight.Where(s => (s.Semester == semester)).ToList().ForEach(s =>
                {
                    if (s.FlagBP == true)
                    {
                        s.Ratio = value + surplus;
                    }
                    else
                    {
                        s.Ratio = value;
                    }
                });
            }
        }

        /// <summary>
        /// Resets each weight of each period to 1 without changing the number of periods or
        /// parameters.
        /// </summary>
        private void SetDefaultValue_ViewWeight()
        {
            foreach (var item in DataPerspectWeight)
            {
                foreach(var pw in item.Params)
                {
                    // 各観点　= 1
                    pw.Weight = 1;
                }
            }
        }

        /// <summary>
        /// Rebuilds the print-and-portfolio grid from the default table. Rows are ordered by
        /// Leaning then Print, so each portfolio letter collects its ratings in print order. A
        /// Leaning value other than A, B or C throws KeyNotFoundException.
        /// </summary>
        private void SetDefaultValue_Indipend_P_P()
        {
            foreach (var item in DataIndipend_2)
            {
                item.Clear();
            }
            DataIndipend_2.Clear();

            // デフォルト値の取り込み
            // 読み出す
            var aManager = AppDataManeger.GetInstance();
            var dObj_2 = new Dictionary<string, List<string>>();
            dObj_2.Add("A", new List<string>());
            dObj_2.Add("B", new List<string>());
            dObj_2.Add("C", new List<string>());

            foreach (var item in aManager.GetList(new RatingOfPrintAndLeaning(), "Leaning, Print"))
            {
                dObj_2[item.Leaning].Add(item.Rating);
            }

            DataIndipend_2.Add(dObj_2["A"]);
            DataIndipend_2.Add(dObj_2["B"]);
            DataIndipend_2.Add(dObj_2["C"]);
        }

        /// <summary>
        /// Builds the [print][thinking][knowledge] grid from the default table. For each print
        /// letter, rows are filtered by Print and grouped by Thinking, and the Thinking, Knowledge
        /// sort keeps each inner list in knowledge order.
        /// </summary>
        private void SetDefaultValue_Indipend_P_O()
        {
            foreach (var item1 in DataIndipend_3)
            {
                foreach (var item2 in item1)
                {
                    item2.Clear();
                }
            }
            DataIndipend_3.Clear();

            // デフォルト値の取り込み
            // 読み出す
            var data = AppDataManeger.GetInstance().GetList(new RatingOfPrintAndOther(), "Thinking, Knowledge");

            foreach (var print in new string[] { "A", "B", "C" })
            {
                List<List<string>> data3_1 = new List<List<string>>();
                var thinks = new Dictionary<string, List<string>>();
                thinks.Add("A", new List<string>());
                thinks.Add("B", new List<string>());
                thinks.Add("C", new List<string>());

                data.Where(s => (s.Print == print)).ToList().ForEach(
                    s =>
                    {
                        thinks[s.Thinking].Add(s.Rating);
                    });

                data3_1.Add(thinks["A"]);
                data3_1.Add(thinks["B"]);
                data3_1.Add(thinks["C"]);
                DataIndipend_3.Add(data3_1);
            }
        }

        /// <summary>
        /// Uses the same construction as the print-and-other grid with an extra outer loop over the
        /// portfolio letter. The default table is read once and filtered by Leaning and Print for
        /// each of the nine cells.
        /// </summary>
        private void SetDefaultValue_Indipend_P_P_O()
        {
            foreach (var item1 in DataIndipend_4)
            {
                foreach (var item2 in item1)
                {
                    foreach (var item3 in item2)
                    {
                        item3.Clear();
                    }
                }
            }
            DataIndipend_4.Clear();
            // デフォルト値の取り込み
            // 読み出す
            var data = AppDataManeger.GetInstance().GetList(new RatingOfPrintAndLearningAndOther(), "Thinking, Knowledge");

            foreach (var learning in new string[] { "A", "B", "C" })
            {
                var v2 = new List<List<List<string>>>();
                foreach (var print in new string[] { "A", "B", "C" })
                {
                    List<List<string>> data3_1 = new List<List<string>>();
                    var thinks = new Dictionary<string, List<string>>();
                    thinks.Add("A", new List<string>());
                    thinks.Add("B", new List<string>());
                    thinks.Add("C", new List<string>());

                    data.Where(s => s.Leaning == learning).Where(s => s.Print == print).ToList().ForEach(
                        s =>
                        {
                            thinks[s.Thinking].Add(s.Rating);
                        });

                    data3_1.Add(thinks["A"]);
                    data3_1.Add(thinks["B"]);
                    data3_1.Add(thinks["C"]);
                    v2.Add(data3_1);
                }
                DataIndipend_4.Add(v2);
            }
        }

        /// <summary>
        /// Default conversion rows come back ordered by Semester, and the first row is moved to the
        /// end. This gives the same 1, 2, 3, 0 layout that Save expects. A null score throws
        /// InvalidOperationException through .Value.
        /// </summary>
        private void SetDefault_IndipendConv()
        {
            // デフォルト値の取り込み
            // 読み出す
            var aManager = AppDataManeger.GetInstance();
            DataIndipendConv.Clear();

            // 各学期分の値を並ばせる
            foreach (var item in aManager.GetList(new RatingConversion(), "Semester"))
            {
                DataIndipendConv.Add(new List<int>() { 
                    item.ScoreA.Value, 
                    item.ScoreB.Value, 
                    item.ScoreC.Value });
            }
            if (DataIndipendConv.Count > 0)
            {
                List<int> wk = DataIndipendConv[0];
                DataIndipendConv.RemoveAt(0);
                DataIndipendConv.Add(wk);
            }
        }

        /// <summary>
        /// Builds four lists that start with three zeros, followed by one default rating per row in
        /// Score order. List positions equal scores only if the default rows cover scores from 3
        /// upward without gaps. List 0 is filled from RatingOfYear, matching Save's use of index 0
        /// for that column.
        /// </summary>
        private void SetDefault_FiveLevelABC()
        {
            // デフォルト値の取り込み
            // 読み出す
            var aManager = AppDataManeger.GetInstance();
            DataFiveLevelABC.ForEach(s=>s.Clear());
            DataFiveLevelABC.Clear();

            // 観点の数分追加する
            List<int> v1 = new List<int>();
            List<int> v2 = new List<int>();
            List<int> v3 = new List<int>();
            List<int> v4 = new List<int>();

            // 先頭の３件を０で埋めておく
            for (var i = 0; i <= 2; i++)
            {
                v1.Add(0);
                v2.Add(0);
                v3.Add(0);
                v4.Add(0);
            }
           
            
            
            foreach (var item in aManager.GetList(new FiveStageRating(), "Score"))
            {
                v1.Add(item.RatingOf1st.Value);
                v2.Add(item.RatingOf1st.Value);
                v3.Add(item.RatingOf1st.Value);
                v4.Add(item.RatingOfYear.Value);
            }

            DataFiveLevelABC.Add(v4);
            DataFiveLevelABC.Add(v1);
            DataFiveLevelABC.Add(v2);
            DataFiveLevelABC.Add(v3);
        }

        /// <summary>
        /// Adds one row of four boundaries per default conversion row, in Semester order, with no
        /// rotation.
        /// </summary>
        private void SetDefault_FiveLevelRate()
        {
            // デフォルト値の取り込み
            // 読み出す
            var aManager = AppDataManeger.GetInstance();
            DataFiveLevelRate.ForEach(s=>s.Clear());
            DataFiveLevelRate.Clear();

            // 各学期分追加する
            foreach (var item in aManager.GetList(new FiveStageConversion(), "Semester"))
            {
                DataFiveLevelRate.Add(new List<int> { 
                    item.BoundaryOf5and4.Value,
                    item.BoundaryOf4and3.Value,
                    item.BoundaryOf3and2.Value,
                    item.BoundaryOf2and1.Value
                });
            }
        }

        /// <summary>
        /// Redraws only the editor that ChangeView last made visible.
        /// </summary>
        private void Refresh()
        {
            ((IRefresh)_uc[(int)ViewType]).Refresh();
        }

        /// <summary>
        /// Fills every collection with built-in values. UserControl_Loaded calls it just before
        /// LoadFromDatabase, which clears and rebuilds each of these collections, so these values
        /// survive only if that load throws partway through.
        /// </summary>
        private void MakeDummy()
        {
            // 評価材
            // 1～3学期、ユーザー項目１～４と学習の達成
            for (int i = 1; i <= 3; i++)
            {
                for (int j = 1; j <= 4; j++)
                {
                    // Each of terms 1 to 3 gets four user items numbered 1 to 4 with ratio 20,
                    // followed by one flagged entry with ratio 15.
                    DataMaterialWeight.Add(new MaterialWeight
                    {
                        Semester = i,
                        SeqNumber = j,
                        FlagBP = false,
                        Ratio = 20,
                        Title = String.Format("ユーザー独自項目（{0}）", j)
                    });
                }
                DataMaterialWeight.Add(new MaterialWeight
                {
                    Semester = i,
                    SeqNumber = 1,
                    FlagBP = true,
                    Ratio = 15,
                    Title = String.Format("学習の達成{0}学期分", i)
                });
            }
            // 観点の重み付け
            for (int i = 0; i <= 3; i++)
            {
                // Periods 0 to 3 each get the three perspectives in knowledge, thinking,
                // subjective order with weight 1. This is the order Save pairs with perspectIds.
                var p = new PerspectWeight();
                p.Semester = i;
                p.Params = new ObservableCollection<PerspectWeight.WeightParams>();
                p.Params.Add(new PerspectWeight.WeightParams() { Perspect = "知識・技能", Weight = 1 });
                p.Params.Add(new PerspectWeight.WeightParams() { Perspect = "思考・判断・表現", Weight = 1 });
                p.Params.Add(new PerspectWeight.WeightParams() { Perspect = "主体的に学習に取り組む態度", Weight = 1 });
                DataPerspectWeight.Add(p);
            }
            // 主体的　評価区分
            // (観点定義)
            // A : (知識、思考、プリント、ポートフォリオ、学習のふりかえり)
            //   A -> 十分満足できる
            //   B -> おおむね満足できる
            //   C -> 努力を要する
            DataIndipend_2.Add(new List<string>() { "A", "A", "B" });
            DataIndipend_2.Add(new List<string>() { "A", "B", "B" });
            DataIndipend_2.Add(new List<string>() { "C", "C", "C" });

            // wk1_1 to wk1_3 become the print A, B and C slices. Inside each slice, rows are the
            // thinking grade and columns are the knowledge grade.
            var wk1_1 = new List<List<string>>() {
                new List<string>() { "A", "A", "A" } ,
                new List<string>() { "A", "A", "B"} ,
                new List<string>() { "A", "B", "B"} } ;
            var wk1_2 = new List<List<string>>() {
                new List<string>() { "A", "A", "B" } ,
                new List<string>() { "A", "B", "B"} ,
                new List<string>() { "B", "B", "C"} } ;
            var wk1_3 = new List<List<string>>() {
                new List<string>() { "B", "C", "C" } ,
                new List<string>() { "C", "C", "C"} ,
                new List<string>() { "C", "C", "C"} } ;
            DataIndipend_3.Add(wk1_1);
            DataIndipend_3.Add(wk1_2);
            DataIndipend_3.Add(wk1_3);

            // wk2_x_y is the slice for portfolio grade x and print grade y, added in that nesting
            // to DataIndipend_4 below.
            var wk2_1_1 = new List<List<string>>() {
                new List<string>() { "A", "A", "A" } ,
                new List<string>() { "A", "A", "A"} ,
                new List<string>() { "A", "A", "B"} } ;
            var wk2_1_2 = new List<List<string>>() {
                new List<string>() { "A", "A", "A" } ,
                new List<string>() { "A", "B", "B"} ,
                new List<string>() { "A", "B", "B"} } ;
            var wk2_1_3 = new List<List<string>>() {
                new List<string>() { "A", "B", "B" } ,
                new List<string>() { "B", "B", "B"} ,
                new List<string>() { "B", "B", "C"} } ;

            var wk2_2_1 = new List<List<string>>() {
                new List<string>() { "A", "A", "A" } ,
                new List<string>() { "A", "A", "B"} ,
                new List<string>() { "A", "B", "B"} } ;
            var wk2_2_2 = new List<List<string>>() {
                new List<string>() { "A", "A", "B" } ,
                new List<string>() { "A", "B", "B"} ,
                new List<string>() { "B", "B", "C"} } ;
            var wk2_2_3 = new List<List<string>>() {
                new List<string>() { "B", "B", "B" } ,
                new List<string>() { "B", "B", "C"} ,
                new List<string>() { "B", "C", "C"} } ;

            var wk2_3_1 = new List<List<string>>() {
                new List<string>() { "A", "B", "B" } ,
                new List<string>() { "B", "B", "C"} ,
                new List<string>() { "B", "C", "C"} } ;
            var wk2_3_2 = new List<List<string>>() {
                new List<string>() { "B", "B", "C" } ,
                new List<string>() { "B", "C", "C"} ,
                new List<string>() { "C", "C", "C"} } ;
            var wk2_3_3 = new List<List<string>>() {
                new List<string>() { "B", "C", "C" } ,
                new List<string>() { "C", "C", "C"} ,
                new List<string>() { "C", "C", "C"} } ;
            DataIndipend_4.Add(new List<List<List<string>>>() {wk2_1_1, wk2_1_2, wk2_1_3 });
            DataIndipend_4.Add(new List<List<List<string>>>() {wk2_2_1, wk2_2_2, wk2_2_3 });
            DataIndipend_4.Add(new List<List<List<string>>>() {wk2_3_1, wk2_3_2, wk2_3_3 });

            // 主体的換算基準
            // 1学期 2学期 3学期 年間
            // A B C
            DataIndipendConv.Add(new List<int> { 90, 65, 25 });
            DataIndipendConv.Add(new List<int> { 90, 65, 25 });
            DataIndipendConv.Add(new List<int> { 90, 65, 25 });
            // The four rows are identical. Given Save's mapping, the fourth row is stored as
            // Semester 0.
            DataIndipendConv.Add(new List<int> { 90, 65, 25 });

            // Ten entries per list cover scores 0 to 9, as Save requires. The first list is the
            // yearly one.
            DataFiveLevelABC.Add(new List<int> { 1, 1, 1, 1, 2, 3, 3, 4, 4, 5 });
            DataFiveLevelABC.Add(new List<int> { 1, 1, 1, 1, 2, 3, 3, 4, 4, 5 });
            DataFiveLevelABC.Add(new List<int> { 1, 1, 1, 1, 2, 3, 3, 4, 4, 5 });
            DataFiveLevelABC.Add(new List<int> { 1, 1, 1, 1, 2, 3, 3, 4, 4, 5 });

            // 1学期基準	2学期基準	3学期基準	年間
            DataFiveLevelRate.Clear();
            // Four periods share the boundaries 80, 60, 40 and 20. Save stores them as Semester 0
            // to 3 by row index.
            DataFiveLevelRate.Add(new List<int> { 80, 60, 40, 20 });
            DataFiveLevelRate.Add(new List<int> { 80, 60, 40, 20 });
            DataFiveLevelRate.Add(new List<int> { 80, 60, 40, 20 });
            DataFiveLevelRate.Add(new List<int> { 80, 60, 40, 20 });
        }

        /// <summary>
        /// 評価材の単元番号を修正する
        /// </summary>
        /// <param name="materialList"></param>
        private void FixMaterialWeightNumber(ref List<MaterialWeightSetting> materialList)
        {

            // Makes unit numbers unique within each term. For each unit number shared by several
            // material rows, the first row keeps it and the following rows get the next numbers.
            // The matching user items, taken by position among items with the same term and unit,
            // are renumbered in step. For example, three rows with unit 2 become 2, 3 and 4.
            bool isBrush = false;
            AppMainManeger mManager = AppMainManeger.GetInstance();
            var userItems = mManager.GetList<UserItemSetting>(new UserItemSetting {
                    Grade = CurrentTargetModel.Instance.Grade,
                    Subject = CurrentTargetModel.Instance.Subject,
            });
            
            // ユーザー項目の単元番号が始点となる項目の評価材の単元番号を割り当てなおす
            for (int semester = 1; semester < 4; semester++)
            {
                // This filter is lazy, so it is re-evaluated on each use after earlier
                // renumbering. The list of duplicated units below, however, is materialized before
                // any change is made.
                var setMaterialSequenceNoList = materialList.Where(s => s.Semester == semester);
                // 単元番号が被っている項目を取得する
                List<int?> unit = setMaterialSequenceNoList
                    .GroupBy(s => s.Unit)
                    .Where(s => s.Count() > 1)
                    .Select(s => s.Key)
                    .ToList();

                foreach (var unitNumber in unit)
                {
                    isBrush = true;
                    int nNoUnit = 0;
                    // 単元番号が被っている項目の番号を変更する
                    var updateSetMaterialSequenceNolist = setMaterialSequenceNoList
                        .Where(s => s.Unit == unitNumber).ToList();
                    // There must be at least as many user items for this term and unit as
                    // duplicate material rows. Otherwise ElementAt(i) throws
                    // ArgumentOutOfRangeException.
                    var updateUserMaterailOfYear = userItems
                        .Where(s => s.Semester == semester)
                        .Where(s => s.Unit == unitNumber)
                        .ToList();
                    for (int i = 0; i < updateSetMaterialSequenceNolist.Count(); i++)
                    {
                
                        // Position 0 keeps its number and only seeds the counter with its own unit
                        // plus one; a null unit seeds 0.
                        if (i == 0)
                        {
                            // 被っている単元番号の先頭の単元番号をインクリメントした値をセットする
                            nNoUnit = updateSetMaterialSequenceNolist.ElementAt(0).Unit ?? -1;
                            nNoUnit++;
                        }
                        else
                        {
                            var item = updateSetMaterialSequenceNolist.ElementAt(i);
                            var userItem = updateUserMaterailOfYear.ElementAt(i);
                            item.Unit = nNoUnit;
                            userItem.Unit = nNoUnit;
                            nNoUnit++;
                        }
                    }

                }
                
            }

            // Both tables are rewritten only when some renumbering happened. The rewrites key on
            // CurrentTargetModel's grade and subject directly and run outside any transaction
            // started in this control.
            if (isBrush)
            {
                // 値をDBに戻す
                // 指定したデータを削除する
                mManager.DeleteAll(new MaterialWeightSetting()
                    { Grade = CurrentTargetModel.Instance.Grade, Subject = CurrentTargetModel.Instance.Subject });
                foreach (var s in materialList)
                {
                    mManager.Insert(s);
                }

                mManager.DeleteAll(new UserItemSetting()
                    { Grade = CurrentTargetModel.Instance.Grade, Subject = CurrentTargetModel.Instance.Subject });
                foreach (var s in userItems)
                {
                    mManager.Insert(s);
                }
            }
        }

        /// <summary>
        /// DBから復元
        /// </summary>
        private void LoadFromDatabase()
        {
            // 取消で設定済み成分を読み込む
            AppMainManeger mManager = AppMainManeger.GetInstance();
            // 評価材 各学期の割合読み込み
            DataMaterialWeight.Clear();

            // Material rows come ordered by Semester then Unit. FixMaterialWeightNumber may
            // renumber the rows in the list in place and rewrite the tables before the rows become
            // editor entries.
            var materialList =  mManager.GetList(new MaterialWeightSetting
            {
                Grade = Grade,
                Subject = Subject
            }, "Semester, Unit");



            FixMaterialWeightNumber(ref materialList);
            
            foreach (var material in materialList)
            {
                // ユーザ項目を取得する
                string title = String.Format("{0}学期 見本出版教材", material.Semester);

                // A positive unit marks a user item, titled from the first UserItemSetting with
                // the same term and unit, or else a generic label. A unit of 0 or less marks the
                // flagged entry, which keeps the per-term title built above.
                bool readUserSetting = material.Unit > 0;
                if( readUserSetting )
                {
                    var userMaterials = mManager.GetList(new UserItemSetting
                    {
                        Grade = Grade,
                        Subject = Subject,
                        Semester = material.Semester,
                        Unit = material.Unit
                    });
                    if (userMaterials.Count() > 0)
                    {
                        title = userMaterials[0].Name;
                    }
                    else
                    {
                        title = "ユーザー独自項目";
                    }
                }
                // FlagBP is derived from the unit alone, so it mirrors the user-item test above.
                // Save does not store FlagBP.
                DataMaterialWeight.Add(new MaterialWeight()
                {
                    Semester = material.Semester.Value,
                    SeqNumber = material.Unit.Value,
                    FlagBP = !readUserSetting,
                    Ratio = material.Weight.Value,
                    Title = title
                });
            }



            // 観点の重みづけ設定　１～３学期
            DataPerspectWeight.Clear();
            // Periods 0 to 3 are read one at a time, and a period without rows is skipped.
            // DataPerspectWeight can therefore hold fewer than four entries, and its positions
            // need not match the period numbers.
            for (int semester = 0; semester < 4; (semester)++)
            {
                // データベースから値を取り出す
                
                var perspectWeightModels = mManager.GetList(new ViewWeightSetting
                {
                    Grade = Grade,
                    Subject = Subject,
                    Semester = semester
                });
                if (perspectWeightModels.Count == 0 )
                {
                    continue;
                }

                // Each perspective row is looked up by view ID. Params is then built in knowledge,
                // thinking, subjective order, which Save relies on when it pairs Params[i] with
                // perspectIds[i].
                var perspectKnowlage = perspectWeightModels.Find(o => o.View == ConstView.Knowlage.Id);
                var perspectThingking = perspectWeightModels.Find(o => o.View == ConstView.Thinking.Id);
                var perspectSubj = perspectWeightModels.Find(o => o.View == ConstView.Subjective.Id);

                
                // 3 観点
                var independ = new PerspectWeight();
                independ.Semester = semester;
                independ.Params = new ObservableCollection<PerspectWeight.WeightParams>();
                independ.Params.Add(new PerspectWeight.WeightParams() { Perspect = "知識・技能", Weight = perspectKnowlage.Wegiht.Value });
                independ.Params.Add(new PerspectWeight.WeightParams() { Perspect = "思考・判断・表現", Weight = perspectThingking.Wegiht.Value });
                independ.Params.Add(new PerspectWeight.WeightParams() { Perspect = "主体的に学習に取り組む態度", Weight = perspectSubj.Wegiht.Value });

                DataPerspectWeight.Add(independ);
            }

            // 主体的評価方法 設定の読み出し
            var basesetting = mManager.GetList(new RatingBaseSetting()
                        {
                            Grade = Grade,
                            Subject = Subject,
                }, "RatingType, FiveStageType");
            // A null result throws and stops the load, leaving the later collections untouched. An
            // empty result resets IndipendType to print only but leaves FiveLevelType at its
            // previous value.
            if( basesetting != null)
            {
                if (basesetting.Count > 0)
                {
                    IndipendType = (int)basesetting[0].RatingType;
                    FiveLevelType = (int)basesetting[0].FiveStageType;
                } else
                {
                    IndipendType = CRITERIA_INDIPEND_TYPE_P;
                }
            } else
            {
                throw new Exception("総合評価基準設定 主体的評価方法の読み込みに失敗しました。");
            }

            // プリント x ポートフォリオ
            DataIndipend_2.Clear();
            // This uses the same grouping as the default loader. Rows for this grade and subject,
            // ordered by Leaning then Print, are split by their Leaning letter, so the outer index
            // is the portfolio grade.
            var dObj_2 = new Dictionary<string, List<string>>();
            dObj_2.Add("A", new List<string>());
            dObj_2.Add("B", new List<string>());
            dObj_2.Add("C", new List<string>());


            foreach (var item in mManager.GetList(new RatingOfPrintAndLeaningSetting()
            {
                Grade = Grade,
                Subject = Subject,
            }, "Leaning, Print"))
            {
                dObj_2[item.Leaning].Add(item.Rating);
            }

            DataIndipend_2.Add(dObj_2["A"]);
            DataIndipend_2.Add(dObj_2["B"]);
            DataIndipend_2.Add(dObj_2["C"]);

            // プリント x 他観点
            DataIndipend_3.Clear();


            foreach (var print in new string[]{"A", "B", "C" })
            {
                List<List<string>> data3_1 = new List<List<string>>();
                var thinks = new Dictionary<string, List<string>>();
                thinks.Add("A", new List<string>());
                thinks.Add("B", new List<string>());
                thinks.Add("C", new List<string>());
                // One query is made per print letter. The query model carries that Print value,
                // and the Where below keeps only rows with that letter before grouping them by
                // Thinking.
                var data = mManager.GetList(new RatingOfPrintAndOtherSetting()
                {
                                Grade = Grade,
                                Subject = Subject,
                                Print = print,
                                }, "Thinking, Knowledge");
                data.Where(s => (s.Print == print)).ToList().ForEach(
                    s =>
                    {
                        thinks[s.Thinking].Add(s.Rating);
                    });

                data3_1.Add(thinks["A"]);
                data3_1.Add(thinks["B"]);
                data3_1.Add(thinks["C"]);
                DataIndipend_3.Add(data3_1);
            }

            // プリント x ポートフォリオ x 他観点
            DataIndipend_4.Clear();

            // Nine queries, one per pair of portfolio and print letters. Each result is grouped by
            // Thinking and kept in Knowledge order, building the
            // [portfolio][print][thinking][knowledge] nesting that Save expects.
            foreach (var learning in new string[] { "A", "B", "C" })
            {
                var v2 = new List<List<List<string>>>();
                foreach (var print in new string[] { "A", "B", "C" })
                {
                    List<List<string>> data3_1 = new List<List<string>>();
                    var thinks = new Dictionary<string, List<string>>();
                    thinks.Add("A", new List<string>());
                    thinks.Add("B", new List<string>());
                    thinks.Add("C", new List<string>());

                    var data = mManager.GetList(new RatingOfPrintAndLearningAndOtherSetting()
                    {
                        Grade = Grade,
                        Subject = Subject,
                        Leaning = learning,
                        Print = print,
                    }, "Thinking, Knowledge");

                    // These rows are grouped without a further filter, unlike in the
                    // print-and-other grid. A Thinking value other than A, B or C throws
                    // KeyNotFoundException.
                    data.ForEach(
                        s =>
                        {
                            thinks[s.Thinking].Add(s.Rating);
                        });

                    data3_1.Add(thinks["A"]);
                    data3_1.Add(thinks["B"]);
                    data3_1.Add(thinks["C"]);
                    v2.Add(data3_1);
                }
                DataIndipend_4.Add(v2);
            }

            // 主体的 換算基準設定 1学期～:年間
            DataIndipendConv.Clear();

            // 各学期分の値を並ばせる
            foreach (var item in mManager.GetList(new RatingConversionSetting()
            {
                Grade = Grade,
                Subject = Subject,
            }, "Semester"))
            {
                DataIndipendConv.Add(new List<int>() { 
                    (int)item.ScoreA, 
                    (int)item.ScoreB, 
                    (int)item.ScoreC });
            }
            // Moves the Semester 0 row to the end, undoing Save's (i + 1) % 4 mapping: stored
            // order 0, 1, 2, 3 becomes 1, 2, 3, 0 in memory.
            if (DataIndipendConv.Count > 0)
            {
                List<int> wk = DataIndipendConv[0];
                DataIndipendConv.RemoveAt(0);
                DataIndipendConv.Add(wk);
            }

            // 5段階評価
            DataFiveLevelABC.ForEach(s=>s.Clear());
            DataFiveLevelABC.Clear();
            {
                List<int> v1 = new List<int>();
                List<int> v2 = new List<int>();
                List<int> v3 = new List<int>();
                List<int> v4 = new List<int>();

                // 先頭の３件を０で埋めておく
                for (var i = 0; i < 3; i++)
                {
                    // Positions 0 to 2 are filled with 0, and saved rows with scores below 3 are
                    // dropped below. Scores 0 to 2 therefore always reload as 0 whatever was
                    // saved. For example, saved scores 0 to 9 reload as ten entries whose first
                    // three are 0.
                    v1.Add(0);
                    v2.Add(0);
                    v3.Add(0);
                    v4.Add(0);
                }

                
                foreach (var item in mManager.GetList(new FiveStageRatingSetting()
                        {
                            Grade = Grade,
                            Subject = Subject,
                }, "Score"))
                {
                    // Only scores 3 and above are appended. A list position equals its score as
                    // long as the saved scores run from 3 upward without gaps.
                    if (item.Score.Value >= 3)
                    {
                        v1.Add(item.RatingOf1st.Value);
                        v2.Add(item.RatingOf2nd.Value);
                        v3.Add(item.RatingOf3rd.Value);
                        v4.Add(item.RatingOfYear.Value);
                    }
                }

                // RatingOfYear goes into list 0 and the three terms into lists 1 to 3, which is
                // the layout Save writes back.
                DataFiveLevelABC.Add(v4);
                DataFiveLevelABC.Add(v1);
                DataFiveLevelABC.Add(v2);
                DataFiveLevelABC.Add(v3);
            }
            // 5段階評価 得点率 換算基準　 1学期～:年間
            DataFiveLevelRate.ForEach(s=>s.Clear());
            DataFiveLevelRate.Clear();
            {
 
                // 各学期分追加する
                foreach (var item in mManager.GetList(new FiveStageConversionSetting()
                {
                    Grade = Grade,
                    Subject = Subject,
                }, "Semester"))
                {
                    // Rows are kept in Semester order without rotation, matching Save's use of the
                    // row index as Semester. Each .Value throws if its column is null.
                    DataFiveLevelRate.Add(new List<int> { 
                        item.BoundaryOf5and4.Value,
                        item.BoundaryOf4and3.Value,
                        item.BoundaryOf3and2.Value,
                        item.BoundaryOf2and1.Value
                    });
                }
            }
        }
    }
}
