/*
 * Builds a personal report for one student and one unit and binds it to this control. Init looks
 * up the student and the unit setting, then gathers print rows from the student's class for that
 * unit. From these it fills viewpoint scores, judgments and advice, and a knowledge-plus-thinking
 * total. It also fills per-question results with class averages, plus optional confirmation-print
 * figures and prefecture and national averages. The static helpers work only on the lists Init
 * passes to them. GetPersonalData returns the built model, and ReDrawLiveChart rebinds it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LiveCharts;
using Lorrelix.View.SubT2.SubQuestionSpreadsheet;
using SQliteDatabase;

namespace Lorrelix.View.MainT.PersonalReport
{
    /// <summary>
    /// PersonalReportView.xaml の相互作用ロジック
    /// 単元別個人票（1生徒・1単元）
    /// </summary>
    public partial class PersonalReportView : UserControl
    {
        /// <summary>
        /// The index order maps a judgment to its advice slot: A is 0, B is 1, C is 2.
        /// </summary>
        private static readonly string[] ABC = { "A", "B", "C" };

        /// <summary>
        /// Replaced on every Init call, including failed ones, so GetPersonalData returns the
        /// latest attempt.
        /// </summary>
        private PersonalReportModel Data = new PersonalReportModel();

        public PersonalReportView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 表示データを作成する
        /// </summary>
        /// <param name="studentId">生徒ID</param>
        /// <param name="subject">教科</param>
        /// <param name="basicDataCodes">基本データコード（[1]は確認プリント）</param>
        /// <param name="unitNumber">単元（PrintSetting.UnitOrder）</param>
        /// <param name="flags">表示フラグ</param>
        /// <returns>生徒と単元が見つかった場合true</returns>
        public bool Init(int studentId, int subject, string[] basicDataCodes, int unitNumber, PersonalReportViewFlags flags)
        {
            var db = AppMainManeger.GetInstance();
            var student = db.GetList(new Student { StudentId = studentId }).FirstOrDefault();
            // basicDataCodes[0] is read unconditionally, so the array needs at least one element.
            var unit = db.GetList(new PrintSetting { BasicDataCode = basicDataCodes[0], UnitOrder = unitNumber }).FirstOrDefault();
            this.Data = new PersonalReportModel();
            // On failure the blank model is still bound, so the view clears instead of showing the
            // previous student.
            if (student == null || unit == null)
            {
                this.DataContext = this.Data;
                return false;
            }
            // A missing unit info row falls back to an empty object, leaving the aims, advice and
            // print codes null.
            var info = AppDataManeger.GetInstance().GetList(new BasicDataUnitInfo { BasicDataCode = basicDataCodes[0], UnitOrder = unit.UnitOrderDefault }).FirstOrDefault() ?? new BasicDataUnitInfo();
            // 比較対象のクラスの生徒
            var classIds = db.GetList(new Student { Grade = student.Grade, Class = student.Class }).Select(s => s.StudentId).ToList();
            // PrintData.Unit は既定の単元順（UnitOrderDefault）
            var prints = db.GetList(new PrintData { Subject = subject, Unit = unit.UnitOrderDefault })
                .Where(p => p.PrintType != (int)DBOperation.BasicMaterial.WprintKakunin && classIds.Contains(p.StudentId)).ToList();
            // The prints hold every student of the same grade and class, without confirmation
            // prints, so the averages below are class averages. The attributes come from the front
            // print, then the back print.
            var attrs = GetAttributes(info);

            var d = this.Data;
            // Missing texts show as "-", the placeholder used throughout the report.
            d.SubjectName = ConstSubject.FindId(subject)?.Name ?? "-";
            d.UnitNumber = unit.UnitNumber ?? "-";
            d.UnitName = unit.UnitName ?? "-";
            d.Grade = $"{student.Grade}";
            // Falls back to the class number when no ClassName row exists.
            d.Class = db.GetList(new ClassName { Grade = student.Grade, Class = student.Class }).FirstOrDefault()?.Name ?? $"{student.Class}";
            d.No = $"{student.No}";
            d.Name = student.Name;
            d.IsClassVisible = flags.classNameOnOff ? Visibility.Visible : Visibility.Collapsed;

            // Null full marks and boundaries become 0. Advice is passed in A, B, C order, and the
            // large-question labels come from the attributes marked 知.
            d.Knowlage = MakeScore(prints, studentId, ConstView.Knowlage.Id, unit.ScoreOfKnowledge ?? 0, unit.AbBoundaryOfKnowledge ?? 0, unit.BcBoundaryOfKnowledge ?? 0,
                info.AimOfKnowledge, new[] { info.AdviceAOfKnowledge, info.AdviceBOfKnowledge, info.AdviceCOfKnowledge }, LargeNumbers(attrs, "知"));
            d.Thinking = MakeScore(prints, studentId, ConstView.Thinking.Id, unit.ScoreOfThinking ?? 0, unit.AbBoundaryOfThinking ?? 0, unit.BcBoundaryOfThinking ?? 0,
                info.AimOfThinking, new[] { info.AdviceAOfThinking, info.AdviceBOfThinking, info.AdviceCOfThinking }, LargeNumbers(attrs, "思"));
            // The first non-empty value among the student's subjective rows is used, with ScoreABC
            // preferred over Subjective. With none, the judgment shows "-" and the advice is
            // empty.
            var subjective = prints.Where(p => p.StudentId == studentId && p.ViewType == ConstView.Subjective.Id)
                .Select(p => string.IsNullOrEmpty(p.ScoreABC) ? p.Subjective : p.ScoreABC).FirstOrDefault(s => !string.IsNullOrEmpty(s));
            d.Subjective = new PrintScore
            {
                LargeNo = LargeNumbers(attrs, "主"),
                Content = info.AimOfSubjective ?? "",
                Judge = subjective ?? "-",
                Advice = Advice(subjective, new[] { info.AdviceAOfSubjective, info.AdviceBOfSubjective, info.AdviceCOfSubjective }),
            };

            // 合計（知＋思）
            int max = (unit.ScoreOfKnowledge ?? 0) + (unit.ScoreOfThinking ?? 0);
            // Subjective and unscored rows are excluded, so the sum covers both scored viewpoints.
            var mine = prints.Where(p => p.StudentId == studentId && p.ViewType != ConstView.Subjective.Id && p.Score.HasValue).ToList();
            // The total stays unset unless the student has scores and the combined full mark is
            // positive.
            if (mine.Count > 0 && max > 0)
            {
                int total = mine.Sum(p => p.Score.Value);
                d.TotalScoreRaw = $"{total}";
                d.TotalMaxRaw = $"{max}";
                d.TotalScore = $"{total}/{max}";
                // Example: 18/20 plus 24/30 gives 42/50. Summed boundaries of 40 and 25 give A;
                // with a total of 30 the result would be B.
                d.TotalJudge = Judge(total, (unit.AbBoundaryOfKnowledge ?? 0) + (unit.AbBoundaryOfThinking ?? 0), (unit.BcBoundaryOfKnowledge ?? 0) + (unit.BcBoundaryOfThinking ?? 0));
            }

            // The per-question rows compare against the same class IDs used for the viewpoint
            // averages.
            d.SubQuestionList = MakeQuestions(attrs, studentId, classIds);

            // 確認プリント
            if (basicDataCodes.Length > 1 && flags.kakuninnPrintOnOff)
            {
                // The confirmation print uses the second basic data code with the same default
                // unit order. With no row, the confirmation fields are not set.
                var confirmInfo = AppDataManeger.GetInstance().GetList(new BasicDataUnitInfo { BasicDataCode = basicDataCodes[1], UnitOrder = unit.UnitOrderDefault }).FirstOrDefault();
                if (confirmInfo != null)
                {
                    d.IsConfirmVisible = Visibility.Visible;
                    d.ConfirmList = MakeQuestions(GetAttributes(confirmInfo), studentId, classIds);
                    // Each count is correct answers over all listed questions, for example 3/5.
                    d.ConfirmKnowledge = CountCorrect(d.ConfirmList.Where(q => q.ViewPoint == "知"));
                    d.ConfirmThinking = CountCorrect(d.ConfirmList.Where(q => q.ViewPoint == "思"));
                    d.ConfirmSectionScoreTotal = CountCorrect(d.ConfirmList);
                }
            }

            // 都道府県平均・全国平均（集計データ送信で受け取った観点別得点率）
            var stats = db.GetList(new ExtStatistics { PrintCode = ExtStatistics.MakePC(info.FrontPrintCode ?? ""), Type = (int)ExtStatistics.ExtStatisticType.PRate });
            // The school's prefecture number is taken from the first MainSetting row.
            int? pref = db.GetList<MainSetting>().FirstOrDefault()?.Prefecture;
            foreach (var (score, number) in new[] { (d.Knowlage, (int)ExtStatistics.PRateItem.KNOWLEDGE), (d.Thinking, (int)ExtStatistics.PRateItem.THINKING) })
            {
                // Values that do not parse as doubles are dropped, and several rows for the same
                // area are averaged.
                var values = stats.Where(s => s.Number == number).Select(s => (s.Prefecture, ok: double.TryParse(s.Value, out double v), v)).Where(x => x.ok).ToList();
                var local = values.Where(x => x.Prefecture == pref).ToList();
                // A series stays unset when its flag is off or no value exists for that area.
                if (flags.prefectureAverageOnOff && local.Count > 0) score.chartScoreAvePref = new ChartValues<double> { local.Average(x => x.v) };
                // 全国は都道府県番号0（PREF_NAME の先頭）で保存されている
                var national = values.Where(x => x.Prefecture == 0).ToList();
                if (flags.nationalAverageOnOff && national.Count > 0) score.chartScoreAveNational = new ChartValues<double> { national.Average(x => x.v) };
            }

            this.DataContext = this.Data;
            return true;
        }

        /// <summary>
        /// 表示中の生徒のデータ
        /// </summary>
        public PersonalReportModel GetPersonalData()
        {
            return this.Data;
        }

        /// <summary>
        /// グラフを描き直す（バインディングを更新）
        /// </summary>
        public void ReDrawLiveChart()
        {
            // Clearing the DataContext first makes every binding re-read the model; assigning the
            // same object again alone would not.
            this.DataContext = null;
            this.DataContext = this.Data;
            this.UpdateLayout();
        }

        /// <summary>
        /// 観点別の得点、判定、得点率、クラス平均
        /// </summary>
        private static PrintScore MakeScore(List<PrintData> prints, int studentId, int view, int max, int ab, int bc, string aim, string[] advices, string largeNo)
        {
            // The defaults show "-" for unavailable values, while MaxRaw is filled even when no
            // score exists.
            var ret = new PrintScore { LargeNo = largeNo, Content = aim ?? "", Score = "-", Judge = "-", ScoreRate = "-", ScoreAverage = "-", Advice = "", ScoreRaw = "", MaxRaw = $"{max}" };
            // Scores are summed per student for this viewpoint, skipping unscored rows. A student
            // with no scored rows does not count toward the average.
            var byStudent = prints.Where(p => p.ViewType == view && p.Score.HasValue).GroupBy(p => p.StudentId).ToDictionary(g => g.Key, g => g.Sum(p => p.Score.Value));
            if (max > 0 && byStudent.Count > 0)
            {
                // Example: class totals of 15, 18 and 12 with a full mark of 20 average 15, which
                // gives 75.0.
                ret.ScoreAveRaw = System.Math.Round(byStudent.Values.Average() * 100.0 / max, 1);
                ret.ScoreAverage = $"{ret.ScoreAveRaw:0.0}";
                ret.chartScoreAverageRate = new ChartValues<double> { ret.ScoreAveRaw };
            }
            // A zero full mark, or a student with no scored rows, leaves the placeholders in
            // place.
            if (max > 0 && byStudent.TryGetValue(studentId, out int score))
            {
                ret.ScoreRaw = $"{score}";
                ret.Score = $"{score}/{max}";
                // Example: a score of 18 out of 20 gives 90.0, and with boundaries 16 and 10 the
                // judgment is A.
                ret.ScoreRateRaw = System.Math.Round(score * 100.0 / max, 1);
                ret.ScoreRate = $"{ret.ScoreRateRaw:0.0}";
                ret.Judge = Judge(score, ab, bc);
                ret.Advice = Advice(ret.Judge, advices);
                ret.chartScoreRate = new ChartValues<double> { ret.ScoreRateRaw };
            }
            return ret;
        }

        private static string Judge(int score, int ab, int bc)
        {
            // Boundaries are inclusive lower bounds. With ab 16 and bc 10, a score of 16 is A, 15
            // to 10 is B, and 9 is C.
            return score >= ab ? "A" : score >= bc ? "B" : "C";
        }

        private static string Advice(string judge, string[] advices)
        {
            // Any judgment other than A, B or C, including null or "-", gives empty advice, and a
            // null advice string also becomes empty.
            int i = System.Array.IndexOf(ABC, judge);
            return i >= 0 ? advices[i] ?? "" : "";
        }

        /// <summary>
        /// 単元の表面・裏面の小問（観点のあるもの）
        /// </summary>
        private static List<PrintInfoAttribute> GetAttributes(BasicDataUnitInfo info)
        {
            var adb = AppDataManeger.GetInstance();
            var ret = new List<PrintInfoAttribute>();
            // Front, then back codes, skipping empty ones. Rows come ordered by AttributeNo and
            // are kept only when View is set.
            foreach (var code in new[] { info.FrontPrintCode, info.BackPrintCode }.Where(c => !string.IsNullOrEmpty(c)))
            {
                ret.AddRange(adb.GetList(new PrintInfoAttribute { PrintCode = code }, "AttributeNo").Where(a => !string.IsNullOrEmpty(a.View)));
            }
            return ret;
        }

        private static string LargeNumbers(List<PrintInfoAttribute> attrs, string view)
        {
            // Distinct non-empty large-question labels for one viewpoint, one per line, in
            // attribute order.
            return string.Join("\n", attrs.Where(a => a.View == view).Select(a => a.LargeQuestion).Where(s => !string.IsNullOrEmpty(s)).Distinct());
        }

        /// <summary>
        /// 小問ごとの正誤とクラスの正答率
        /// </summary>
        private static List<SubQuestionData> MakeQuestions(List<PrintInfoAttribute> attrs, int studentId, List<int?> classIds)
        {
            var db = AppMainManeger.GetInstance();
            var ret = new List<SubQuestionData>();
            foreach (var code in attrs.Select(a => a.PrintCode).Distinct())
            {
                // Answers are fetched once per print code and filtered to the compared class.
                var answers = db.GetList(new PrintQuestionData { PrintCode = code }).Where(q => classIds.Contains(q.StudentId)).ToList();
                foreach (var a in attrs.Where(x => x.PrintCode == code))
                {
                    var q = answers.Where(x => x.AttributeNo == a.AttributeNo).ToList();
                    // 記述(p)は部分点を配点に照らして小問集計表と同じく〇△×にし、平均は得た点から出す
                    bool part = a.Type == "p";
                    // A non-numeric Score leaves point at 0.
                    int.TryParse(a.Score, out int point);
                    var mine = q.FirstOrDefault(x => x.StudentId == studentId);
                    // The judgment is "-" without an answer row. For p items, MarkOf turns the
                    // part score and full point into a mark; otherwise the stored Judgment is
                    // used.
                    var item = new SubQuestionData
                    {
                        LargeNo = a.LargeQuestion ?? "",
                        MiddleNo = a.MiddleQuestion ?? "",
                        SmallNo = a.SmallQuestion ?? "",
                        SmallContent = a.Summary ?? "",
                        ViewPoint = a.View,
                        SameQuestion = a.SameQuestion ?? "",
                        Judge = mine == null ? "-" : part ? SubQuestionSpreadsheetInput.MarkOf(mine.PartScore ?? 0, point) : mine.Judgment ?? "-",
                    };
                    if (q.Count > 0)
                    {
                        // Example: a p item worth 4 with class part scores 4, 2 and 0 gives
                        // 6×100/12 = 50.0. A check item with 2 of 5 answers marked 〇 gives 40.0.
                        item.AveRaw = System.Math.Round(part ? q.Sum(x => x.PartScore ?? 0) * 100.0 / (point * q.Count) : q.Count(x => x.Judgment == "〇") * 100.0 / q.Count, 1);
                        item.Average = $"{item.AveRaw:0.0}";
                    }
                    ret.Add(item);
                }
            }
            return ret;
        }

        private static string CountCorrect(IEnumerable<SubQuestionData> list)
        {
            // Counts 〇 judgments against every row, including rows shown as "-".
            return $"{list.Count(q => q.Judge == "〇")}/{list.Count()}";
        }
    }
}
