/*
 * Shows a WPF column chart of how students' per-unit scores spread over ten equal bands of each
 * unit's maximum, for a semester, a span of units or each chosen unit. Each Init method stores a
 * copy of its options, requests score rows with the current grade and subject into PrintDatas,
 * selects the students of the chosen classes and calls CalcScoreTable. CalcScoreTable narrows the
 * rows by student, semester units, unit span, viewpoint and material, and looks up each unit's
 * maximum through GetMaxScore. CalcScoreTableCalc then sums one score per student and unit into a
 * ScoreTable, whose band shares become the chart's series. When the control becomes visible again,
 * the last Init runs again with the stored options.
 */
using LiveCharts;
using LiveCharts.Wpf;
using Lorrelix.Common;
using Lorrelix.Define;
using Lorrelix.Model;
using SQliteDatabase;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lorrelix.View.SubT2.ScoreDistribution
{
    /// <summary>
    /// ScoreDistributionView.xaml の相互作用ロジック
    /// </summary>
    public partial class ScoreDistributionView : UserControl
    {
        #region 設定クラス定義
        public enum OPTION_TYPE
        {
            UnitNumber,
            UnitRange,
            Semester
        }
        /// <summary>
        /// Options for one chart request. How Values is read depends on the Init method:
        /// InitSemester reads Values[0] as a semester index from 0 to 3, InitUnitRange reads
        /// Values[0] and Values[1] as the first and last unit, and InitUnitNumber treats every
        /// element as one unit to plot. ViewType also indexes ViewNames, so it must be 0, 1 or 2.
        /// </summary>
        public class OptionValue
        {
            /// <summary>
            /// 表示対象組番号
            /// </summary>
            public int[] Classes;
            /// <summary>
            /// 表示観点（0=すべて、1=知識・技能、2=思考・判断・表現）
            /// </summary>
            public int ViewType;
            /// <summary>
            /// 表示ないようリスト
            /// </summary>
            public int[] Values;
            /// <summary>
            /// 確認テストか
            /// </summary>
            public bool IsConfirm;
            /// <summary>
            /// 複製する
            /// </summary>
            /// <returns></returns>
            public ScoreDistributionView.OptionValue Copy()
            {
                // Makes new arrays and copies each element, so the stored LastOptions does not
                // change when the caller later edits its own Classes or Values arrays. A null
                // Classes or Values throws here because its Length is read.
                var copy = new ScoreDistributionView.OptionValue()
                {
                    Classes = new int[this.Classes.Length],
                    ViewType = this.ViewType,
                    Values = new int[this.Values.Length],
                    IsConfirm = this.IsConfirm,
                };

                for (int i = 0; i < this.Classes.Length; i++)
                {
                    copy.Classes[i] = this.Classes[i];
                }

                for (int i = 0; i < this.Values.Length; i++)
                {
                    copy.Values[i] = this.Values[i];
                }
                
                return copy;
            }
        }

        /// <summary>
        /// Accumulates one chart series. Each Countup call places one student-unit score into one
        /// of ten bands and adds to the running total used for the average.
        /// </summary>
        private class ScoreTable
        {
            /// <summary>
            /// Lower bound of each band, rebuilt from the maximum score in Countup. Band i covers
            /// scores from thresholds[i] up to just below thresholds[i+1], and band 9 has no upper
            /// bound.
            /// </summary>
            public int[] thresholds = new int[10]; // 得点分ける
            /// <summary>
            /// Number of scores placed in each band, with indexes matching thresholds.
            /// </summary>
            public int[] counts = new int[10]; // カウント

            /// <summary>
            /// Sum of score/maxScore ratios when IsConfirm is false, or of raw scores when it is
            /// true. GetAverage divides it by totalCount.
            /// </summary>
            public double totalScore;
            /// <summary>
            /// Counts every Countup call, including a score below thresholds[0] that lands in no
            /// band, so the band shares from GetChartValues can then sum to less than one.
            /// </summary>
            public int totalCount;
            public bool IsConfirm = false;

            /// <summary>
            /// Maximum used for the current thresholds. It starts at 0, so the first call with any
            /// nonzero maximum builds them, and later calls with the same maximum reuse them.
            /// </summary>
            int lastMaxScore;

            /// <summary>
            /// Only a true argument changes IsConfirm, which then makes Countup add raw scores
            /// instead of ratios.
            /// </summary>
            public ScoreTable(bool isConfirm = false)
            {
                if (isConfirm)
                {
                    IsConfirm = true;
                }
            }

            public void Countup(int maxScore, int score)
            {
                // Thresholds are recomputed only when the maximum differs from the previous call.
                // With maxScore 20 they become 0, 2, 4 and so on up to 18.
                if (this.lastMaxScore != maxScore)
                {
                    for (int i = 0; i < 10; i++)
                    {
                        thresholds[i] = (int)(maxScore * i * 0.1);
                    }
                    this.lastMaxScore = maxScore;
                }

                // Scans from the top band down and counts the score in the first band whose lower
                // bound it reaches. With maxScore 20, a score of 13 stops at thresholds[6] = 12
                // and a full 20 stops at thresholds[9] = 18. A negative score matches no band.
                for (int i = 9; i >= 0; i--)
                {
                    if (score >= thresholds[i])
                    {
                        counts[i]++;
                        break;
                    }
                }
                // With maxScore 20 and score 13, the ratio path adds 0.65. A maxScore of 0 makes
                // this double division give infinity or NaN rather than throw.
                if (!IsConfirm)
                {
                    totalScore += (double)score / maxScore;
                }
                else
                {
                    totalScore += score;
                }
                totalCount++;
            }

            public double GetAverage()
            {
                // Returns 0 when nothing was counted, so an empty selection shows an average of
                // 0.0% instead of dividing by zero.
                if (totalCount == 0)
                {
                    return 0.0;
                }
                return totalScore / totalCount;
            }

            /// <summary>
            /// Gives each band's share of all counted scores as ten values in band order, lining up
            /// with the ten axis labels. With no counts, every value is 0.
            /// </summary>
            public ChartValues<double> GetChartValues()
            {
                var result = new ChartValues<double>();
                for (int i = 0; i < 10; i++)
                {
                    if (totalCount != 0)
                    {
                        result.Add(counts[i] / (double)totalCount);
                    }
                    else
                    {
                        result.Add(0.0);
                    }
                }
                return result;
            }
        }
        #endregion

        #region 内部変数や定数
        // 表示タイトル
        public string[] AxisXLabels { get; } = new string[]
        {
            "0〜10", "10〜20", "20〜30", "30〜40", "40〜50", "50〜60", "60〜70", "70〜80", "80〜90", "90〜100"
        };

        /// <summary>
        /// Band labels for confirm tests, which GetMaxScoreCalc scores out of 20 per unit, giving
        /// thresholds 0, 2, 4 and so on up to 18. Each label names the two whole scores its band
        /// holds, and the last band also takes 20.
        /// </summary>
        public string[] AxisXLabelsConfirm { get; } = new string[]
        {
            "0〜1", "2〜3", "4〜5", "6〜7", "8〜9", "10〜11", "12〜13", "14〜15", "16〜17", "18〜19"
        };

        /// <summary>
        /// The Init methods swap these titles onto the X axis according to IsConfirm.
        /// </summary>
        public string AxisXTitle = "得点率（%）";
        public string AxisXTitleConfirm = "得点";

        /// <summary>
        /// 表示用データ
        /// </summary>
        public SeriesCollection ValueCollection { get; set; }
        /// <summary>
        /// 表示用軸フォーマット処理
        /// </summary>
        public Func<double, string> AxisXFormatter { get; } = value => value.ToString("0.0%");
        /// <summary>
        /// 表示用軸フォーマット処理
        /// </summary>
        public Func<double, string> AxisYFormatter { get; } = value => value.ToString("0.0%");

        // 学年
        int Grade;
        // 教科
        int Subject;
        // 資料
        string BasicDataCode;

        // 解析データ
        List<PrintData> PrintDatas;

        // 番号表示
        readonly string[] UnitNumberString = new string[]
        {
            "①", "②", "③", "④", "⑤", "⑥", "⑦", "⑧", "⑨", "⑩"
        };

        // 学期表示
        readonly string[] SemesterString = new string[]
        {
            "通年", "1学期", "2学期", "3学期"
        };

        // 観点表示
        readonly string[] ViewNames = new string[]
        {
            "総合", "知識・技能", "思考・判断・表現"
        };

        /// <summary>
        /// Records which Init method produced the current chart, so UserControl_IsVisibleChanged
        /// can run the same one again.
        /// </summary>
        enum INIT_TYPE
        {
            SEMESTER,
            UNIT_NUMBER,
            UNIT_RANGE
        }
        /// <summary>
        /// Holds SEMESTER, the first member, until an Init method sets it.
        /// </summary>
        private INIT_TYPE LastInitType;
        /// <summary>
        /// Copied options of the last Init call, replayed when the control is shown again.
        /// </summary>
        private OptionValue LastOptions;
        #endregion

        #region メソッド
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ScoreDistributionView()
        {
            InitializeComponent();
            // GetStudents uses the Grade captured here and GetMaxScore uses the BasicDataCode
            // captured here. The Init methods and CalcScoreTable read CurrentTargetModel again at
            // call time, so the two can differ if the current target changes after construction.
            this.Grade = CurrentTargetModel.Instance.Grade;
            this.Subject = CurrentTargetModel.Instance.Subject;
            this.BasicDataCode = CurrentTargetModel.Instance.BasicDataCode;
            // Bindings on this control resolve against this instance's public properties.
            DataContext = this;
        }


        /// <summary>
        /// 初期化処理 master1 : 学期
        /// </summary>
        /// <param name="option"></param>
        public void InitSemester(OptionValue option)
        {
            // The kind and a copy of the options are stored before any other work, so a later
            // reshow repeats this request even if the caller changes its arrays.
            this.LastInitType = INIT_TYPE.SEMESTER;
            this.LastOptions = option.Copy();
            // 得点解析データ取得
            PrintDatas = AppMainManeger.GetInstance().GetList<PrintData>(new PrintData()
            {
                Grade = CurrentTargetModel.Instance.Grade,
                Subject =CurrentTargetModel.Instance.Subject
            });

            // タイトル
            ViewName.Text = this.ViewNames[option.ViewType];
            // The average text and the series collection are reset before the early return below,
            // so an empty class selection leaves a blank chart and no average.
            ScoreAverage.Text = "";

            ValueCollection = new SeriesCollection();

            // 対象生徒取得
            var students = GetStudents(option.Classes);

            // With no students, the chart gets the empty collection, while the axis labels and
            // titles keep whatever the previous call set.
            if (students.Count == 0)
            {
                Chart.Series = ValueCollection;
                return;
            }

            // 学期単位では1つ
            int semester = option.Values[0];

            // 表示対象によってレイアウト更新
            if (!option.IsConfirm)
            {
                // Non-confirm charts use percentage bands of each unit's maximum. The Y axis
                // minimum is fixed at 0 here, while the confirm branch leaves it as it was.
                Chart.AxisX.First().Labels = AxisXLabels;
                Chart.AxisX.First().Title = AxisXTitle;
                Chart.AxisY.First().MinValue = 0;
            }
            else
            {
                Chart.AxisX.First().Labels = AxisXLabelsConfirm;
                Chart.AxisX.First().Title = AxisXTitleConfirm;
            }

            // 対象データで解析
            var table = CalcScoreTable(students, semester, option.ViewType, option.IsConfirm);
            // semester also indexes SemesterString, so it must be 0 to 3; with 0 the label shows
            // 通年 and CalcScoreTable passes a null semester. The format " 0.0%" multiplies by 100,
            // so an average of 0.734 shows as " 73.4%".
            ScoreAverage.Text = $"{SemesterString[semester]}：平均得点率 = {table.GetAverage(): 0.0%}";

            // A single untitled series with a value label on each column; the legend is hidden
            // because there is only one series.
            ValueCollection.Add(new ColumnSeries
            {
                StrokeThickness = 1,
                DataLabels = true,
                Stroke = Brushes.Black,
                Title = "",
                Values = table.GetChartValues(),
            });
            Chart.Series = ValueCollection;
            Chart.LegendLocation = LegendLocation.None;
        }

        /// <summary>
        /// 初期化処理 master2 : 単元範囲
        /// </summary>
        /// <param name="option"></param>
        public void InitUnitRange(OptionValue option)
        {
            // Same flow as InitSemester, but the data is limited to a span of units instead of a
            // semester.
            this.LastInitType = INIT_TYPE.UNIT_RANGE;
            this.LastOptions = option.Copy();
            // 得点解析データ取得
            PrintDatas = AppMainManeger.GetInstance().GetList<PrintData>(new PrintData()
            {
                Grade = CurrentTargetModel.Instance.Grade,
                Subject = CurrentTargetModel.Instance.Subject
            });

            // タイトル
            ViewName.Text = this.ViewNames[option.ViewType];
            ScoreAverage.Text = "";

            ValueCollection = new SeriesCollection();

            // 対象生徒取得
            var students = GetStudents(option.Classes);

            if (students.Count == 0)
            {
                Chart.Series = ValueCollection;
                return;
            }

            // 単元範囲では2つの値がある
            int from = option.Values[0];
            // Values must hold at least two elements. from and to are compared against
            // UnitOrderDefault, and the units between them follow UnitOrder rather than numeric
            // order.
            int to = option.Values[1];

            // 表示対象によってレイアウト更新
            if (!option.IsConfirm)
            {
                Chart.AxisX.First().Labels = AxisXLabels;
                Chart.AxisX.First().Title = AxisXTitle;
                Chart.AxisY.First().MinValue = 0;
            }
            else
            {
                Chart.AxisX.First().Labels = AxisXLabelsConfirm;
                Chart.AxisX.First().Title = AxisXTitleConfirm;
            }

            // 学期は無視
            var table = CalcScoreTable(students, 0, option.ViewType, from, to, option.IsConfirm);
            // The label shows the unit numbers exactly as given in the options, for example 単元3～5.
            ScoreAverage.Text = $"単元{from}～{to}：平均得点率 = {table.GetAverage(): 0.0%}";

            ValueCollection.Add(new ColumnSeries
            {
                StrokeThickness = 1,
                DataLabels = true,
                Stroke = Brushes.Black,
                Title = "",
                Values = table.GetChartValues(),
            });
            Chart.Series = ValueCollection;
            Chart.LegendLocation = LegendLocation.None;
        }

        /// <summary>
        /// 初期化処理 master3 : 単元番号
        /// </summary>
        /// <param name="option"></param>
        public void InitUnitNumber(OptionValue option)
        {
            // Same flow again, but each element of Values yields its own series and its own line
            // of averages.
            this.LastInitType = INIT_TYPE.UNIT_NUMBER;
            this.LastOptions = option.Copy();
            // 得点解析データ取得
            PrintDatas = AppMainManeger.GetInstance().GetList<PrintData>(new PrintData()
            {
                Grade = CurrentTargetModel.Instance.Grade,
                Subject = CurrentTargetModel.Instance.Subject
            });

            // タイトル
            ViewName.Text = this.ViewNames[option.ViewType];
            ScoreAverage.Text = "";

            ValueCollection = new SeriesCollection();

            // 対象生徒取得
            var students = GetStudents(option.Classes);

            if (students.Count == 0)
            {
                Chart.Series = ValueCollection;
                return;
            }

            // 表示対象によってレイアウト更新
            if (!option.IsConfirm)
            {
                Chart.AxisX.First().Labels = AxisXLabels;
                Chart.AxisX.First().Title = AxisXTitle;
                Chart.AxisY.First().MinValue = 0;
            }
            else
            {
                Chart.AxisX.First().Labels = AxisXLabelsConfirm;
                Chart.AxisX.First().Title = AxisXTitleConfirm;
            }

            // 単元数値事に算出して格納
            for (int index = 0; index < option.Values.Length; index++)
            {
                // Each selected unit becomes its own series by passing it as both ends of the
                // range; the circled number shown is the unit number, written as plain digits when
                // it lies outside UnitNumberString.
                var i = option.Values[index];
                var unitLabel = (i >= 1 && i <= UnitNumberString.Length) ? UnitNumberString[i - 1] : i.ToString();
                // Passing the unit as both from and to makes the range walks in CalcScoreTable and
                // GetMaxScore start and stop on the same setting, so only that unit is counted.
                var table = CalcScoreTable(students, 0, option.ViewType, i, i, option.IsConfirm);
                // ScoreAverage was cleared above, so a newline separates the lines only from the
                // second unit on.
                if (ScoreAverage.Text.Length != 0)
                {
                    ScoreAverage.Text += "\n";
                }
                ScoreAverage.Text += $"単元{unitLabel}：平均得点率 = {table.GetAverage(): 0.0%}";

                ValueCollection.Add(new ColumnSeries
                {
                    StrokeThickness = 1,
                    DataLabels = true,
                    Stroke = Brushes.Black,
                    Title = "単元" + unitLabel,
                    Values = table.GetChartValues(),
                });
            }
            Chart.Series = ValueCollection;
            // Several series can appear here, one per unit, so the legend is shown on the right
            // with the series titles.
            Chart.LegendLocation = LegendLocation.Right;
        }

        /// <summary>
        /// 対象生徒取得
        /// </summary>
        /// <param name="classes"></param>
        /// <returns></returns>
        List<Student> GetStudents(int[] classes)
        {
            // 対象生徒取得
            var conditions = $"Grade={this.Grade}";
            // Null or empty classes keep only the grade condition, so every class of the grade is
            // included.
            if (classes != null && classes.Length > 0)
            {
                StringBuilder tmp = new StringBuilder();
                foreach (var i in  classes)
                {
                    if (tmp.Length > 0)
                    {
                        tmp.Append(" OR ");
                    }
                    // For classes {1, 3} and grade 2, the final condition reads "Grade=2 AND
                    // (Class=1 OR Class=3)".
                    tmp.Append("Class=").Append(i);
                }
                // The parentheses keep the OR list under the grade condition. Without them, "A AND
                // B OR C" would match class C of any grade.
                conditions += " AND (" + tmp.ToString() + ")";
            }
            return AppMainManeger.GetInstance().GetList<Student>(conditions, null);
        }

        /// <summary>
        /// 最大得点取得
        /// </summary>
        /// <param name="printSettings"></param>
        /// <param name="viewType"></param>
        /// <param name="isConfirm"></param>
        /// <returns></returns>
        private Dictionary<int, int> GetMaxScoreCalc(List<PrintSetting> printSettings, int viewType, bool isConfirm)
        {
            var result = new Dictionary<int, int>();
            // An empty settings list yields null rather than an empty dictionary, so callers get
            // null whenever no unit matched.
            if (printSettings.Count == 0)
            {
                return null;
            }

            // 対象単元で単元ごとの満点を求める
            if (!isConfirm)
            {
                foreach (var setting in printSettings)
                {
                    var value = 0;
                    // The maximum follows the chosen viewpoint: knowledge only, thinking only, or
                    // both for any other viewType. A unit with knowledge 30 and thinking 20 gets
                    // 50 for the combined view. A null score in a field that is read throws from
                    // .Value.
                    if (viewType == ConstView.Knowlage.Id)
                    {
                        value += setting.ScoreOfKnowledge.Value;
                    }
                    else if (viewType == ConstView.Thinking.Id)
                    {
                        value += setting.ScoreOfThinking.Value;
                    }
                    else
                    {
                        value += setting.ScoreOfKnowledge.Value;
                        value += setting.ScoreOfThinking.Value;
                    }
                    // Keys are UnitOrderDefault, with null mapped to 0. Add throws if two settings
                    // share a key.
                    result.Add(setting.UnitOrderDefault ?? 0, value);
                }
            }
            else
            {
                foreach(var i in  printSettings)
                {
                    // Every unit of a confirm test gets a maximum of 20 regardless of its stored
                    // scores, which matches the layout of AxisXLabelsConfirm.
                    result.Add(i.UnitOrderDefault ?? 0, 20);
                }
            }
            return result;
        }

        /// <summary>
        /// MAX得点取得 from to版
        /// </summary>
        /// <param name="basicCode"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="viewType"></param>
        /// <returns></returns>
        private Dictionary<int, int> GetMaxScore(string basicCode, int from, int to, int viewType, bool isConfirm)
        {
            var printSettings = AppMainManeger.GetInstance().GetList<PrintSetting>(new PrintSetting()
            {
                BasicDataCode = basicCode
            });

            // Settings are walked in UnitOrder, so the range follows that order. For
            // UnitOrderDefault values ordered 1, 2, 5, 3, 4 and a range from 2 to 3, units 2, 5
            // and 3 are taken.
            var sortPrintSettings = printSettings.OrderBy(s => s.UnitOrder);

            // 対象単元で単元ごとの満点を求める
            var setting = new List<PrintSetting>();
            var flag = false;
            foreach (var printSetting in sortPrintSettings)
            {
                // Collection starts at the first setting whose UnitOrderDefault equals from and
                // stops after the one equal to to. If from is never found, nothing is collected
                // and the result is null; if to is never found, collection runs to the last
                // setting.
                if (!flag && printSetting.UnitOrderDefault == from)
                {
                    flag = true;
                }
                if (flag)
                {
                    setting.Add(printSetting);
                    if (printSetting.UnitOrderDefault == to)
                    {
                        flag = false;
                    }
                }
            }

            return GetMaxScoreCalc(setting, viewType, isConfirm);
        }

        /// <summary>
        /// MAX得点取得 学期指定
        /// </summary>
        /// <param name="basicCode"></param>
        /// <param name="semester"></param>
        /// <param name="viewType"></param>
        /// <param name="isConfirm"></param>
        /// <returns></returns>
        Dictionary<int, int> GetMaxScore(string basicCode, int semester, int viewType, bool isConfirm)
        {
            int? s = null;
            // Only 1 to 3 become a Semester condition. Any other value, such as 0 for the whole
            // year, leaves the condition null.
            if (semester >= 1 && semester <= 3)
            {
                s = semester;
            }

            var printSettings = AppMainManeger.GetInstance()
                .GetList<PrintSetting>(new PrintSetting()
                {
                    BasicDataCode = basicCode,
                    Semester = s
                });

            var sortPrintSettings = printSettings.OrderBy(x => x.UnitOrder);

            // The list is sorted first, though the resulting dictionary is looked up by unit
            // number only.
            return GetMaxScoreCalc(sortPrintSettings.ToList(), viewType, isConfirm);
        }

        /// <summary>
        /// 表示用得点算出 単元範囲指定
        /// </summary>
        /// <param name="studentIds"></param>
        /// <param name="semester"></param>
        /// <param name="viewType"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="isConfirm"></param>
        /// <returns></returns>
        private ScoreTable CalcScoreTable(List<Student> students, int semester, int viewType, int? from, int? to, bool isConfirm)
        {
            // With no score rows loaded, this returns null instead of a table.
            if (PrintDatas == null)
            {
                return null;
            }

            int? targetSemester = null;
            if (semester >= 1 && semester <= 3)
            {
                targetSemester = semester;
            }

            // 取得した学期の単元範囲
            var unitSettings = AppMainManeger.GetInstance().GetList<PrintSetting>(new PrintSetting()
            {
                BasicDataCode = CurrentTargetModel.Instance.BasicDataCode,
                Semester = targetSemester
            });
            // Unit numbers of the settings matched for the semester; rows whose Unit is not among
            // them are dropped below.
            var unitsInSemester = unitSettings.Select(s => s.UnitOrderDefault).ToList();

            // 観点
            int? view = null;
            // Only viewpoints 1 and 2 filter rows by ViewType; 0 keeps every viewpoint.
            if (viewType == 1 || viewType == 2)
            {
                view = viewType;
            }

            // 得点集計用クラス
            var table = new ScoreTable();

            // ユニークな生徒IDを取得
            var studentIds = students.Select(s => s.StudentId).Distinct();

            // 範囲指定モードが有効かどうかのフラグ（fromからtoまで）
            var unitRange = false;
            // Range mode needs both ends. The semester overload passes two nulls, so every unit of
            // the basic data becomes valid.
            if (from != null && to != null)
            {
                unitRange = true;
            }

            // 範囲指定モード用のフィルタリング
            var validUnits = new List<int?>();
            var isInRange = false;
            var setting = AppMainManeger.GetInstance().GetList<PrintSetting>(new PrintSetting()
            {
                BasicDataCode = CurrentTargetModel.Instance.BasicDataCode
            });
            // Same walk as the range version of GetMaxScore, so the rows kept and the maxima
            // looked up cover the same units.
            foreach(var i in  setting.OrderBy(s => s.UnitOrder))
            {
                if (!isInRange && i.UnitOrderDefault == from)
                {
                    isInRange = true;
                }
                if (!unitRange)
                {
                    validUnits.Add(i.UnitOrderDefault);
                }
                else if (isInRange)
                {
                    validUnits.Add(i.UnitOrderDefault);
                    if (i.UnitOrderDefault == to)
                    {
                        isInRange = false;
                    }
                }
            }

            // 学期・観点・生徒IDでフィルタリング
            var filterdPrintDatas = this.PrintDatas
                .Where(s => studentIds.Contains(s.StudentId))
                .Where(s => unitsInSemester.Contains(s.Unit))
                .Where(s => validUnits.Contains(s.Unit))

                .Where(s => !view.HasValue || s.ViewType == view.Value)
                .Where(s =>
                {
                    // The material picks which print type counts. WB keeps only lesson prints; WP
                    // keeps regular prints, or confirm prints for confirm tests; any other
                    // material passes every row through this filter. This lambda runs when the
                    // query is enumerated in the ToList call below.
                    if (CurrentTargetModel.Instance.Material == Materials.TYPE.WB)
                    {
                        // WBの場合は授業で判定
                        if (s.PrintType == (int)PDPrintType.TYPE.WB_LESSON)
                        {
                            return true;
                        }
                        return false;
                    }
                    else if (CurrentTargetModel.Instance.Material == Materials.TYPE.WP)
                    {
                        // WPの場合は授業および復習テストで判定
                        if (!isConfirm)
                        {
                            if (s.PrintType == (int)PDPrintType.TYPE.WP)
                            {
                                return true;
                            }
                            return false;
                        }
                        else
                        {
                            if (s.PrintType == (int)PDPrintType.TYPE.WP_CONFIRM)
                            {
                                return true;
                            }
                            return false;
                        }
                    }
                    return true;
                })
                ;

            Dictionary<int, int> unitMaxScores = null;

            // Maxima come from the same source as the filters: the unit range when both ends are
            // set, otherwise the semester.
            if (from != null && to != null)
            {
                unitMaxScores = this.GetMaxScore(BasicDataCode, from.Value, to.Value, viewType, isConfirm);
            }
            else
            {
                unitMaxScores = this.GetMaxScore(BasicDataCode, semester, viewType, isConfirm);
            }


            // studentIds and the filtered rows stay deferred queries until these ToList calls. The
            // table is filled in place through Countup.
            this.CalcScoreTableCalc(
                studentIds.ToList(),
                filterdPrintDatas.ToList(),
                unitMaxScores,
                ref table);
            
            return table;
        }

        /// <summary>
        /// 表示用得点算出 学期指定
        /// </summary>
        /// <param name="studentIds"></param>
        /// <param name="semester"></param>
        /// <param name="viewType"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="isConfirm"></param>
        /// <returns></returns>
        ScoreTable CalcScoreTable(List<Student> students, int semester, int viewType, bool isConfirm)
        {
            // Semester form: no unit range is given, so every unit of the semester counts.
            return CalcScoreTable(students, semester, viewType, null,  null, isConfirm);
        }

        /// <summary>
        /// 表示用データ算出
        /// </summary>
        /// <param name="studentIds"></param>
        /// <param name="printDatas"></param>
        /// <param name="maxScores"></param>
        /// <param name="table"></param>
        void CalcScoreTableCalc(List<int?> studentIds, List<PrintData> printDatas, Dictionary<int, int> maxScores, ref ScoreTable table)
        {
            // ユニットでまとめる
            if (printDatas.Count() == 0)
            {
                // With no rows, the table stays empty, giving ten zero shares and an average of 0.
                return;
            }
            // Each distinct unit and student forms one sample: the student's scores for that unit
            // are summed into one value and counted once. Students with no scored row for a unit
            // are skipped rather than counted as zero.
            foreach (var unit in  printDatas.Select(s => s.Unit).Distinct())
            {
                // 生徒でまとめる
                foreach (var id in studentIds)
                {
                    var score = 0;
                    var hasScore = false;
                    var filterd = printDatas.Where(s => s.StudentId == id).Where(s => s.Unit == unit);
                    // Both viewpoint kinds are summed. When rows were already filtered to one
                    // viewpoint, the other kind finds no rows and adds nothing.
                    foreach (var view in new List<int>() { (int)ViewType.ViewTypes.Knowledges, (int)ViewType.ViewTypes.Calculation })
                    {
                        if (CurrentTargetModel.Instance.Material == Materials.TYPE.WB)
                        {
                            // WBの場合
                            var entries = filterd.Where(s => s.ViewType == view).Where(s => s.Surface == (int)WBPaperSurfaceType.Upper);
                            // An upper row whose score is null adds nothing and does not fall
                            // through to the lower surface, which is read only when no upper row
                            // exists.
                            if (entries.Count() > 0)
                            {
                                if (entries.First().Score.HasValue)
                                {
                                    hasScore = true;
                                    score += entries.First().Score.Value;
                                }
                            }
                            else
                            {
                                var entriesWrong = filterd.Where(s => s.ViewType == view).Where(s => s.Surface == (int)WBPaperSurfaceType.Lower);
                                if (entriesWrong.Count() > 0)
                                {
                                    if (entriesWrong.First().Score.HasValue)
                                    {
                                        hasScore = true;
                                        score += entriesWrong.First().Score.Value;
                                    }
                                }
                            }

                            // The confirm paper is added on top of the lesson score, and its
                            // wrong-answer surface is read only when no confirm row exists. For
                            // example, 8 on the upper surface plus 6 on the confirm paper gives
                            // 14.
                            var entriesConfirm = filterd.Where(s => s.ViewType == view).Where(s => s.Surface == (int)WBPaperSurfaceType.ConfirmPaper);
                            if (entriesConfirm.Count() > 0)
                            {
                                if (entriesConfirm.First().Score.HasValue)
                                {
                                    hasScore = true;
                                    score += entriesConfirm.First().Score.Value;
                                }
                            }
                            else
                            {
                                var entriesWrongConfirm = filterd.Where(s => s.ViewType == view).Where(s => s.Surface == (int)WBPaperSurfaceType.ConfirmPaperWrong);
                                if (entriesWrongConfirm.Count() > 0)
                                {
                                    if (entriesWrongConfirm.First().Score.HasValue)
                                    {
                                        hasScore = true;
                                        score += entriesWrongConfirm.First().Score.Value;
                                    }
                                }
                            }
                        }
                        else if (CurrentTargetModel.Instance.Material == Materials.TYPE.WP)
                        {
                            // For WP, the first problem-surface row is used. Only when there is
                            // none are all right and wrong collection rows summed, with each
                            // scored row adding to the total.
                            var entriesWp = filterd.Where(s => s.ViewType == view).Where(s => s.Surface == (int)WPPaperSurfaceType.Problem);
                            if (entriesWp.Count() > 0)
                            {
                                if (entriesWp.First().Score.HasValue)
                                {
                                    hasScore = true;
                                    score += entriesWp.First().Score.Value;
                                }
                            }
                            else
                            {
                                var entriesWrongWp = filterd.Where(s => s.ViewType == view).Where(s => s.Surface == (int)WPPaperSurfaceType.ProblemCollectionRight || s.Surface == (int)WPPaperSurfaceType.ProblemCollectionWrong);
                                foreach(var sc in entriesWrongWp)
                                {
                                    if (sc.Score.HasValue)
                                    {
                                        hasScore = true;
                                        score += sc.Score.Value;
                                    }
                                }
                            }
                        }
                    }

                    // 集計
                    if (hasScore && maxScores.ContainsKey(unit.Value))
                    {
                        // A sample is counted only when some row had a score and the unit has a
                        // maximum. With a maximum of 20 and a summed score of 13, it lands in band
                        // 6 and adds 0.65 to the total.
                        table.Countup(maxScores[unit.Value], score);
                    }
                }

            }
        }
        #endregion

        #region WPFイベント
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Nothing is redrawn before the first load or when the control is being hidden.
            if (this.IsLoaded)
            {
                var value = (bool)e.NewValue;
                if (value)
                {
                    // Becoming visible again rebuilds the chart with the stored kind and options,
                    // which also reloads the score rows.
                    if (this.LastInitType == INIT_TYPE.SEMESTER)
                    {
                        this.InitSemester(this.LastOptions);
                    }
                    else if (this.LastInitType == INIT_TYPE.UNIT_NUMBER)
                    {
                        this.InitUnitNumber(this.LastOptions);
                    }
                    else if (this.LastInitType == INIT_TYPE.UNIT_RANGE)
                    {
                        this.InitUnitRange(this.LastOptions);
                    }
                }
            }
        }
        #endregion
    }
}
