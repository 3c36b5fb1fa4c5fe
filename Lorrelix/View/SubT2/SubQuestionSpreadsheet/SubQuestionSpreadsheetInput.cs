/*
 * Builds the figures for a sub-question summary table from print attributes and graded results. A
 * header method (MakeHeaderInfoForGakusyuu, or MakeHeaderInfoForWprint after SetFace) first fills
 * the header lists plus _printCodes, _attributes and _largeMembers. Aggregate must come after it,
 * because every per-student array and total is indexed by position in SubSubQuestionAttrInfo.
 * Aggregate turns each grade student's results into a StudentScore and pools them into class and
 * school Totals. It reads prefecture and national Totals from ExtStatistics. It then writes
 * student rows (class mode) or class rows (grade mode), person counts, averages and bar-graph
 * values into the public lists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Lorrelix.Common;
using Lorrelix.DBIO;
using SQliteDatabase;

namespace Lorrelix.View.SubT2.SubQuestionSpreadsheet
{
    /// <summary>
    /// 小問集計表の集計データ
    /// PrintInfoAttribute（問題属性）を見出しに、PrintQuestionData（採点結果）をクラス別または学年別に集計する。
    /// 小問・大問・観点・得点の4領域それぞれに、見出し、行データ、人数（〇△×）、平均得点率、グラフ値を持つ。
    /// 値が無いところは -1 とする。
    /// </summary>
    public class SubQuestionSpreadsheetInput
    {
        /// <summary>
        /// Marks a missing value in every rate, share and average; Text shows it as "-", and
        /// callers test for it by exact equality.
        /// </summary>
        private const double CST_INVALID = -1.0;
        /// <summary>
        /// These marks are compared with PrintQuestionData.Judgment and are also what MarkOf
        /// returns.
        /// </summary>
        private const string CST_MARU = "〇";
        private const string CST_SANKAKU = "△";
        private const string CST_BATSU = "×";
        /// <summary>
        /// Looked up in Const.PREF_NAME to find the national index; if it is absent, IndexOf gives
        /// -1 and the national totals stay all -1.
        /// </summary>
        private const string CST_NATIONAL = "全国";
        // 観点の並び：知、思、主体的態度 A/B/C
        private static readonly string[] CST_VIEWS = { "知", "思" };
        private static readonly string[] CST_VIEW_SUMMARY = { "知識・技能", "思考・判断・表現" };
        /// <summary>
        /// A, B and C follow the views, at index CST_VIEWS.Length + k in Totals.View and in the
        /// view header.
        /// </summary>
        private static readonly string[] CST_ABC = { "A", "B", "C" };

        #region 見出し
        /// <summary>
        /// A sub-question's position in this list is the index used by the StudentScore arrays,
        /// Totals.Sub, _largeMembers and the Sub result lists.
        /// </summary>
        public List<SubQuestionAttrInfo> SubSubQuestionAttrInfo { get; private set; } = new List<SubQuestionAttrInfo>();
        /// <summary>
        /// One entry per distinct print code and large-question number, in first-seen order; Score
        /// holds the summed sub-question scores as a string.
        /// </summary>
        public List<LargeQuestionAttrInfo> LargeLargeQuestionAttrInfo { get; private set; } = new List<LargeQuestionAttrInfo>();
        /// <summary>
        /// Always five entries: the two views with summed scores, then A, B and C with empty
        /// Summary and Score.
        /// </summary>
        public List<ViewpointAttrInfo> ViewViewpointAttrInfo { get; private set; } = new List<ViewpointAttrInfo>();
        /// <summary>
        /// Empty when no sub-question was found, otherwise one entry holding the full score.
        /// </summary>
        public List<ScoreAttrInfo> ScoreScoreAttrInfo { get; private set; } = new List<ScoreAttrInfo>();
        #endregion

        #region 行データ（クラス：児童生徒ごと / 学年：クラスごと）
        /// <summary>
        /// Filled only in class mode, with one row per student on the class list, including
        /// students who have no results.
        /// </summary>
        public List<ViewPointRowData> SubViewPointRowData { get; private set; } = new List<ViewPointRowData>();
        public List<ViewPointRowData> LargeViewPointRowData { get; private set; } = new List<ViewPointRowData>();
        public List<ViewPointRowData> ViewViewPointRowData { get; private set; } = new List<ViewPointRowData>();
        public List<ViewPointRowData> ScoreViewPointRowData { get; private set; } = new List<ViewPointRowData>();
        /// <summary>
        /// Filled only in grade mode, with one row per class number from 1 to the grade's Max.
        /// </summary>
        public List<ViewPointRowDataClass> SubViewPointRowDataClass { get; private set; } = new List<ViewPointRowDataClass>();
        public List<ViewPointRowDataClass> LargeViewPointRowDataClass { get; private set; } = new List<ViewPointRowDataClass>();
        public List<ViewPointRowDataClass> ViewViewPointRowDataClass { get; private set; } = new List<ViewPointRowDataClass>();
        public List<ViewPointRowDataClass> ScoreViewPointRowDataClass { get; private set; } = new List<ViewPointRowDataClass>();
        #endregion

        #region 人数（〇：満点 / △：部分 / ×：0点、主体的態度は A / B / C）
        /// <summary>
        /// MakePersons adds one count per header column; in the View lists the third entry is the
        /// count of A, B or C respectively.
        /// </summary>
        public List<int> SubNumberOfPersonsMaru { get; private set; } = new List<int>();
        public List<int> SubNumberOfPersonsSankaku { get; private set; } = new List<int>();
        public List<int> SubNumberOfPersonsBatsu { get; private set; } = new List<int>();
        public List<int> LargeNumberOfPersonsMaru { get; private set; } = new List<int>();
        public List<int> LargeNumberOfPersonsSankaku { get; private set; } = new List<int>();
        public List<int> LargeNumberOfPersonsBatsu { get; private set; } = new List<int>();
        public List<int> ViewNumberOfPersonsMaru { get; private set; } = new List<int>();
        public List<int> ViewNumberOfPersonsSankaku { get; private set; } = new List<int>();
        public List<int> ViewNumberOfPersonsBatsu { get; private set; } = new List<int>();
        public List<int> ScoreNumberOfPersonsMaru { get; private set; } = new List<int>();
        public List<int> ScoreNumberOfPersonsSankaku { get; private set; } = new List<int>();
        public List<int> ScoreNumberOfPersonsBatsu { get; private set; } = new List<int>();
        #endregion

        #region 平均得点率（得点は平均点）
        /// <summary>
        /// SetAverage replaces these lists on each Aggregate. The Class lists are empty in grade
        /// mode, and the Score lists hold average points, not rates.
        /// </summary>
        public List<double> SubAverageScoreRateClass { get; private set; } = new List<double>();
        public List<double> SubAverageScoreRateSchool { get; private set; } = new List<double>();
        public List<double> SubAverageScoreRatePrefecture { get; private set; } = new List<double>();
        public List<double> SubAverageScoreRateNationwide { get; private set; } = new List<double>();
        public List<double> LargeAverageScoreRateClass { get; private set; } = new List<double>();
        public List<double> LargeAverageScoreRateSchool { get; private set; } = new List<double>();
        public List<double> LargeAverageScoreRatePrefecture { get; private set; } = new List<double>();
        public List<double> LargeAverageScoreRateNationwide { get; private set; } = new List<double>();
        public List<double> ViewAverageScoreRateClass { get; private set; } = new List<double>();
        public List<double> ViewAverageScoreRateSchool { get; private set; } = new List<double>();
        public List<double> ViewAverageScoreRatePrefecture { get; private set; } = new List<double>();
        public List<double> ViewAverageScoreRateNationwide { get; private set; } = new List<double>();
        /// <summary>
        /// The ForGroup lists carry the same values as the plain School, Prefecture and Nationwide
        /// view lists.
        /// </summary>
        public List<double> ViewAverageScoreRateSchoolForGroup { get; private set; } = new List<double>();
        public List<double> ViewAverageScoreRatePrefectureForGroup { get; private set; } = new List<double>();
        public List<double> ViewAverageScoreRateNationwideForGroup { get; private set; } = new List<double>();
        public List<double> ScoreAverageScoreRateClass { get; private set; } = new List<double>();
        public List<double> ScoreAverageScoreRateSchool { get; private set; } = new List<double>();
        public List<double> ScoreAverageScoreRatePrefecture { get; private set; } = new List<double>();
        public List<double> ScoreAverageScoreRateNationwide { get; private set; } = new List<double>();
        #endregion

        #region グラフ
        /// <summary>
        /// ViewBarGraphInfos and ViewBarGraphInfosForGroup receive the same BarGraphInfo objects.
        /// </summary>
        public List<BarGraphInfo> SubBarGraphInfos { get; private set; } = new List<BarGraphInfo>();
        public List<BarGraphInfo> LargeBarGraphInfos { get; private set; } = new List<BarGraphInfo>();
        public List<BarGraphInfo> ViewBarGraphInfos { get; private set; } = new List<BarGraphInfo>();
        public List<BarGraphInfo> ViewBarGraphInfosForGroup { get; private set; } = new List<BarGraphInfo>();
        public List<BarGraphInfo> ScoreBarGraphInfos { get; private set; } = new List<BarGraphInfo>();
        #endregion

        /// <summary>
        /// In Aggregate, selects per-student rows for Class and per-class rows for any other value;
        /// it is only assigned in the constructor.
        /// </summary>
        private AggregateType _aggregateType;
        /// <summary>
        /// Read only by MakeHeaderInfoForWprint, so it must be set before that call to affect the
        /// column order.
        /// </summary>
        private FACE_TYPE _face = FACE_TYPE.FRONT;
        // 集計対象のプリントコード（Wプリントは両面）
        private List<string> _printCodes = new List<string>();
        // 対象プリントの全属性（p2 / s を含む）
        private List<PrintInfoAttribute> _attributes = new List<PrintInfoAttribute>();
        // 大問ごとの小問インデックス
        private List<List<int>> _largeMembers = new List<List<int>>();

        public SubQuestionSpreadsheetInput(AggregateType aggregateType)
        {
            _aggregateType = aggregateType;
        }

        /// <summary>
        /// 面を設定する（Wプリントでは設定した面の小問を先に並べる）
        /// </summary>
        public void SetFace(FACE_TYPE face)
        {
            // Has no effect on a header that is already built; the W-print header method has to
            // run again afterwards.
            _face = face;
        }

        /// <summary>
        /// 学習の達成：選択面のプリントコード1つで見出しを作る
        /// </summary>
        public void MakeHeaderInfoForGakusyuu(string printCode)
        {
            // Passed as a one-element array; a null or empty code leaves every header list empty.
            MakeHeaderInfo(new[] { printCode });
        }

        /// <summary>
        /// Wプリント：表裏2つのプリントコードで見出しを作る
        /// </summary>
        public void MakeHeaderInfoForWprint(string printCodeS, string printCodeB)
        {
            // The chosen side's code goes first, and MakeHeaderInfo keeps code order, so its
            // sub-questions take the low indexes. With BACK, the back sheet's questions come
            // before the front's.
            if (_face == FACE_TYPE.BACK)
            {
                MakeHeaderInfo(new[] { printCodeB, printCodeS });
            }
            else
            {
                MakeHeaderInfo(new[] { printCodeS, printCodeB });
            }
        }

        private void MakeHeaderInfo(string[] printCodes)
        {
            // Null or empty codes are dropped, and a repeated code is kept once at its first
            // position, so equal front and back codes aggregate a single print.
            _printCodes = printCodes.Where(s => string.IsNullOrEmpty(s) == false).Distinct().ToList();
            // Only header state is cleared here; result lists from an earlier Aggregate stay until
            // Aggregate runs again.
            _attributes.Clear();
            SubSubQuestionAttrInfo.Clear();
            LargeLargeQuestionAttrInfo.Clear();
            ViewViewpointAttrInfo.Clear();
            ScoreScoreAttrInfo.Clear();
            _largeMembers.Clear();

            // Attributes are read through AppDataManeger, while Aggregate reads students and
            // results through AppMainManeger.
            AppDataManeger data = AppDataManeger.GetInstance();
            foreach (string printCode in _printCodes)
            {
                // 属性番号1～3（氏名欄等）と無効設問は除外
                var attrs = data.GetList<PrintInfoAttribute>(new PrintInfoAttribute() { PrintCode = printCode })
                                .Where(s => s.AttributeNo >= 4 && s.Type != "n2")
                                .OrderBy(s => s.AttributeNo);
                // Appending per code keeps all of one print's attributes together, ordered by
                // attribute number.
                _attributes.AddRange(attrs);
            }

            // 小問：正誤(x)と記述(p)
            var largeIndex = new Dictionary<string, int>();
            // Only x and p attributes become columns; p2 and s attributes stay in _attributes for
            // MakeStudentScore.
            foreach (var attr in _attributes.Where(s => s.Type == "x" || s.Type == "p"))
            {
                SubSubQuestionAttrInfo.Add(new SubQuestionAttrInfo()
                {
                    PrintCode = attr.PrintCode,
                    AttributeNo = attr.AttributeNo.GetValueOrDefault(),
                    Type = attr.Type,
                    View = attr.View,
                    Score = attr.Score,
                    LargeQuestion = attr.LargeQuestion,
                    MiddleQuestion = attr.MiddleQuestion,
                    SmallQuestion = attr.SmallQuestion,
                    Summary = attr.Summary,
                    Trend = attr.Trend,
                });

                // 大問：プリント内の大問番号ごとにまとめる
                string key = attr.PrintCode + "\t" + attr.LargeQuestion;
                // The key joins print code and large-question number with a tab, so the same
                // number on front and back makes two large questions.
                if (largeIndex.ContainsKey(key) == false)
                {
                    // The count read before Add is the index the new entry gets; _largeMembers
                    // grows in step, so both lists share indexes.
                    largeIndex.Add(key, LargeLargeQuestionAttrInfo.Count);
                    // Summary comes from the first sub-question of the large question; Score
                    // starts at "0" and is summed below.
                    LargeLargeQuestionAttrInfo.Add(new LargeQuestionAttrInfo()
                    {
                        LargeQuestion = attr.LargeQuestion,
                        Summary = attr.Summary,
                        Score = "0",
                    });
                    _largeMembers.Add(new List<int>());
                }
                int idx = largeIndex[key];
                // Count - 1 is the index of the sub-question just added.
                _largeMembers[idx].Add(SubSubQuestionAttrInfo.Count - 1);
                // Scores are strings, and ParseInt treats non-numeric ones as 0. Example: sub
                // scores "3" and "5" take the large score from "0" to "3" to "8".
                LargeLargeQuestionAttrInfo[idx].Score = (ParseInt(LargeLargeQuestionAttrInfo[idx].Score) + ParseInt(attr.Score)).ToString();
            }

            // 観点：知、思、主体的態度の A/B/C
            for (int i = 0; i < CST_VIEWS.Length; i++)
            {
                // A view's score is the sum of the scores of sub-questions tagged with it;
                // sub-questions with any other View value belong to no view.
                int point = SubSubQuestionAttrInfo.Where(s => s.View == CST_VIEWS[i]).Sum(s => ParseInt(s.Score));
                ViewViewpointAttrInfo.Add(new ViewpointAttrInfo() { Summary = CST_VIEW_SUMMARY[i], Score = point.ToString(), View = CST_VIEWS[i] });
            }
            foreach (string abc in CST_ABC)
            {
                ViewViewpointAttrInfo.Add(new ViewpointAttrInfo() { Summary = string.Empty, Score = string.Empty, View = abc });
            }

            // 得点：満点1項目
            if (SubSubQuestionAttrInfo.Count > 0)
            {
                // FullScore sums every sub-question score, so this matches the column total.
                ScoreScoreAttrInfo.Add(new ScoreAttrInfo() { Score = FullScore().ToString() });
            }
        }

        /// <summary>
        /// 学年で集計する
        /// </summary>
        public void Aggregate(int grade)
        {
            // Passes no class name; the class name is read only in class mode.
            Aggregate(grade, null);
        }

        /// <summary>
        /// クラス（className）または学年（AggregateType.College）で集計する
        /// </summary>
        public void Aggregate(int grade, string className)
        {
            // Clears rows, counts and graphs; the average lists are replaced later in SetAverage.
            ClearResult();

            AppMainManeger main = AppMainManeger.GetInstance();

            // 学年の全児童生徒と、対象プリントの採点結果
            List<Student> gradeStudents = main.GetList<Student>(new Student() { Grade = grade });
            // A null StudentId becomes 0, both here and when results are filtered below.
            var gradeIds = new HashSet<int>(gradeStudents.Select(s => s.StudentId.GetValueOrDefault()));
            var results = new List<PrintQuestionData>();
            foreach (string printCode in _printCodes)
            {
                // Results are kept only for students of this grade.
                results.AddRange(main.GetList<PrintQuestionData>(new PrintQuestionData() { PrintCode = printCode })
                                     .Where(s => gradeIds.Contains(s.StudentId.GetValueOrDefault())));
            }
            var scores = new Dictionary<int, StudentScore>();
            // Students with no results on any target print are left out of scores, so they count
            // in no total, rate or person count.
            foreach (int id in gradeIds)
            {
                StudentScore score = MakeStudentScore(id, results);
                if (score != null)
                {
                    scores.Add(id, score);
                }
            }

            // 学校（学年全体）
            Totals school = MakeTotals(scores.Values);
            // 都道府県・全国（ExtStatistics）
            Totals prefecture = MakeExtTotals(GetPrefecture());
            // Both external totals use the same header indexes as the school totals, so all four
            // line up by column.
            Totals national = MakeExtTotals(Array.IndexOf(Const.PREF_NAME, CST_NATIONAL));

            if (_aggregateType == AggregateType.Class)
            {
                // The class list may include students with no results; they still get a row.
                int classNo = DBOperation.GetClassNoFromClassName(grade, className);
                List<StudentInfo> students = DBOperation.GetStudentList(grade, classNo, false);
                var classScores = new List<StudentScore>();
                foreach (StudentInfo student in students)
                {
                    // TryGetValue leaves score null for such students, and AddStudentRow then
                    // writes a placeholder row.
                    scores.TryGetValue(student.StudentId, out StudentScore score);
                    AddStudentRow(student, score);
                    if (score != null)
                    {
                        classScores.Add(score);
                    }
                }
                // Class totals pool only students who have a StudentScore.
                Totals cls = MakeTotals(classScores);
                // In class mode the person counts cover just the class; in grade mode they cover
                // the whole grade.
                MakePersons(classScores);
                SetAverage(cls, school, prefecture, national);
            }
            else
            {
                // Uses Max from the first class-setting row; with no rows, max is 0 and no class
                // rows are added.
                int max = DBOperation.GetClassSettingInfo(grade).Select(s => s.Max).FirstOrDefault();
                for (int classNo = 1; classNo <= max; classNo++)
                {
                    // Matches students by Class number and keeps only those with a StudentScore,
                    // so a class with none gets all -1 totals, shown as "-".
                    var classScores = gradeStudents.Where(s => s.Class == classNo)
                                                   .Where(s => scores.ContainsKey(s.StudentId.GetValueOrDefault()))
                                                   .Select(s => scores[s.StudentId.GetValueOrDefault()]).ToList();
                    AddClassRow(classNo, DBOperation.GetClassName(grade, classNo), MakeTotals(classScores));
                }
                MakePersons(scores.Values.ToList());
                // A null class total makes SetAverage leave the class lists empty and put -1 in
                // every bar's class value.
                SetAverage(null, school, prefecture, national);
            }
        }

        #region 集計

        /// <summary>
        /// 一人分の得点（小問ごとの得点と判定、主体的態度）
        /// </summary>
        private class StudentScore
        {
            // 小問ごとの得点（null：集計対象外）と配点
            public double?[] Earned;
            /// <summary>
            /// Earned stays null for an x question judged neither 〇 nor ×, and for a p question on
            /// a print where the student has no rows. Point is the parsed column score. Mark is the
            /// x judgment text or the MarkOf mark for p, and stays empty otherwise.
            /// </summary>
            public double[] Point;
            public string[] Mark;
            // 主体的態度の選択（A/B/C、無ければ null）
            public string Abc;
        }

        /// <summary>
        /// 集計値（得点率、A/B/C割合、平均点）
        /// </summary>
        private class Totals
        {
            /// <summary>
            /// Sub is indexed like SubSubQuestionAttrInfo, and Large like _largeMembers.
            /// </summary>
            public double[] Sub;
            public double[] Large;
            // 知、思、A、B、C
            public double[] View;
            // 平均点と得点率
            public double ScoreAverage;
            /// <summary>
            /// ScoreRate is a percentage over all sub-questions, while ScoreAverage is in points.
            /// </summary>
            public double ScoreRate;
        }

        private StudentScore MakeStudentScore(int studentId, List<PrintQuestionData> results)
        {
            // Scans every result for each student, keeping only this student's rows across all
            // target prints.
            var mine = results.Where(s => s.StudentId == studentId).ToList();
            // プリントを受けていない（結果が無い）児童生徒は集計しない
            if (mine.Count == 0)
            {
                return null;
            }

            // The arrays take their size from the header, so the header must be built before
            // Aggregate.
            int count = SubSubQuestionAttrInfo.Count;
            var score = new StudentScore() { Earned = new double?[count], Point = new double[count], Mark = new string[count] };
            for (int i = 0; i < count; i++)
            {
                SubQuestionAttrInfo attr = SubSubQuestionAttrInfo[i];
                int point = ParseInt(attr.Score);
                score.Point[i] = point;
                score.Mark[i] = string.Empty;
                // True when the student has any row on this sub-question's print; only p questions
                // use it.
                bool sat = mine.Any(s => s.PrintCode == attr.PrintCode);
                // Sorting by descending PrintQuestionDataId makes the newest row win when a
                // question has several rows.
                var rows = mine.Where(s => s.PrintCode == attr.PrintCode && s.AttributeNo == attr.AttributeNo)
                               .OrderByDescending(s => s.PrintQuestionDataId).ToList();
                if (attr.Type == "x")
                {
                    // 正誤：〇と×だけを数える
                    string judge = rows.Select(s => s.Judgment).FirstOrDefault();
                    // Any other judgment, such as △ or none, leaves Earned null, so the question
                    // drops out of rates. Mark still keeps the text, and MakePersons still counts
                    // a △.
                    if (judge == CST_MARU)
                    {
                        score.Earned[i] = point;
                    }
                    else if (judge == CST_BATSU)
                    {
                        score.Earned[i] = 0;
                    }
                    score.Mark[i] = judge ?? string.Empty;
                }
                else if (sat)
                {
                    // 記述：部分点（続く p2 属性は2桁目）、未記入は0点
                    int? part1 = rows.Select(s => s.PartScore).FirstOrDefault();
                    // The next attribute number on the same print is checked in _attributes; only
                    // a p2 type there is read as a second digit.
                    var p2 = _attributes.FirstOrDefault(s => s.PrintCode == attr.PrintCode && s.AttributeNo == attr.AttributeNo + 1);
                    int value = part1.GetValueOrDefault();
                    if (p2 != null && p2.Type == "p2")
                    {
                        int? part2 = mine.Where(s => s.PrintCode == attr.PrintCode && s.AttributeNo == attr.AttributeNo + 1)
                                         .OrderByDescending(s => s.PrintQuestionDataId).Select(s => s.PartScore).FirstOrDefault();
                        if (part2.HasValue)
                        {
                            // The digits are tried as part1 then part2, swapped if that exceeds
                            // the score, then clamped. Example with score 15: part1 2 and part2 1
                            // give 21, which is too big, so the value becomes 12. With score 10,
                            // both 21 and 12 exceed it, so the value becomes 10.
                            value = part1.GetValueOrDefault() * 10 + part2.Value;
                            if (value > point)
                            {
                                value = part2.Value * 10 + part1.GetValueOrDefault();
                            }
                            if (value > point)
                            {
                                value = point;
                            }
                        }
                    }
                    score.Earned[i] = value;
                    // MarkOf compares the earned value with the column score: full gives 〇, 0
                    // gives ×, and anything between gives △.
                    score.Mark[i] = MarkOf(value, point);
                }
            }
            // 主体的態度：選択(s)の判定
            var sAttrs = _attributes.Where(s => s.Type == "s").ToList();
            // Takes the first A, B or C judgment among the student's rows on s attributes,
            // skipping other judgments; with none, Abc stays null.
            score.Abc = mine.Where(s => sAttrs.Any(a => a.PrintCode == s.PrintCode && a.AttributeNo == s.AttributeNo))
                            .Select(s => s.Judgment).FirstOrDefault(s => CST_ABC.Contains(s));
            return score;
        }

        private Totals MakeTotals(IEnumerable<StudentScore> scores)
        {
            var list = scores.ToList();
            var totals = new Totals();
            // Rates pool points over students rather than averaging per-student rates. Example: 3
            // of 5 and 5 of 5 on one column give 80.
            totals.Sub = Enumerable.Range(0, SubSubQuestionAttrInfo.Count).Select(i => Rate(list, new[] { i })).ToArray();
            totals.Large = _largeMembers.Select(m => Rate(list, m)).ToArray();
            var view = new List<double>();
            foreach (string v in CST_VIEWS)
            {
                view.Add(Rate(list, ViewMembers(v)));
            }
            // Null Abc values are dropped before the shares are taken.
            view.AddRange(AbcShares(list.Select(s => s.Abc)));
            totals.View = view.ToArray();
            var all = Enumerable.Range(0, SubSubQuestionAttrInfo.Count).ToList();
            totals.ScoreRate = Rate(list, all);
            // The mean of each student's earned total, in points; an empty group gives -1.
            totals.ScoreAverage = list.Count > 0 ? list.Average(s => StudentTotal(s)) : CST_INVALID;
            return totals;
        }

        /// <summary>
        /// 都道府県・全国の集計値を ExtStatistics から作る（prefecture：PREF_NAME の番号）
        /// </summary>
        private Totals MakeExtTotals(int prefecture)
        {
            // Starting at -1 means any value absent from ExtStatistics shows as "-"; Large is
            // filled from Sub at the end.
            var totals = new Totals()
            {
                Sub = Enumerable.Repeat(CST_INVALID, SubSubQuestionAttrInfo.Count).ToArray(),
                View = Enumerable.Repeat(CST_INVALID, CST_VIEWS.Length + CST_ABC.Length).ToArray(),
                ScoreAverage = CST_INVALID,
                ScoreRate = CST_INVALID,
            };
            List<ExtStatistics> ext = new List<ExtStatistics>();
            // A negative index (no prefecture setting, or no national entry) leaves ext empty and
            // every value -1.
            if (prefecture >= 0)
            {
                ext = AppMainManeger.GetInstance().GetList<ExtStatistics>(new ExtStatistics() { Prefecture = prefecture });
            }

            double average = 0;
            bool hasAverage = false;
            var viewSum = new double[totals.View.Length];
            var viewWeight = new double[totals.View.Length];
            foreach (string printCode in _printCodes)
            {
                // ExtStatistics rows are matched through ExtStatistics.MakePC of the print code.
                var mine = ext.Where(s => s.PrintCode == ExtStatistics.MakePC(printCode)).ToList();
                // 小問の得点率：プリント内の小問順に 1 から
                var subIdx = Enumerable.Range(0, SubSubQuestionAttrInfo.Count).Where(i => SubSubQuestionAttrInfo[i].PrintCode == printCode).ToList();
                for (int n = 0; n < subIdx.Count; n++)
                {
                    // QRate's number is the sub-question's 1-based position within its own print.
                    // Example: if the second print's columns sit at indexes 4 and 5, they read
                    // numbers 1 and 2.
                    totals.Sub[subIdx[n]] = ExtValue(mine, ExtStatistics.ExtStatisticType.QRate, n + 1);
                }
                // UnitAve uses number 0, one value per print; the averages of two sides are added
                // into one total.
                double unitAve = ExtValue(mine, ExtStatistics.ExtStatisticType.UnitAve, 0);
                if (unitAve != CST_INVALID)
                {
                    average += unitAve;
                    hasAverage = true;
                }
                // 観点：知・思は配点で重み付け、A/B/C はそのまま平均
                for (int v = 0; v < totals.View.Length; v++)
                {
                    // PRate's number is the View index itself: 0 and 1 for the views, 2 to 4 for
                    // A, B and C.
                    double value = ExtValue(mine, ExtStatistics.ExtStatisticType.PRate, v);
                    if (value == CST_INVALID)
                    {
                        continue;
                    }
                    // Views are weighted by this print's score for that view, and A/B/C by 1.
                    // Example: 80 with weight 20 and 60 with weight 10 give (1600 + 600) / 30 =
                    // 73.3. A print with no questions in a view adds weight 0, so its value has no
                    // effect.
                    double weight = v < CST_VIEWS.Length ? subIdx.Where(i => SubSubQuestionAttrInfo[i].View == CST_VIEWS[v]).Sum(i => ParseInt(SubSubQuestionAttrInfo[i].Score)) : 1;
                    viewSum[v] += value * weight;
                    viewWeight[v] += weight;
                }
            }
            for (int v = 0; v < totals.View.Length; v++)
            {
                // A view with no weighted value stays -1.
                totals.View[v] = viewWeight[v] > 0 ? viewSum[v] / viewWeight[v] : CST_INVALID;
            }
            // 大問：小問の得点率を配点で重み付け
            totals.Large = _largeMembers.Select(m => WeightedRate(totals.Sub, m)).ToArray();
            if (hasAverage)
            {
                totals.ScoreAverage = average;
                int full = FullScore();
                // Example: a summed average of 35 on a full score of 50 gives a rate of 70.
                totals.ScoreRate = full > 0 ? average * 100 / full : CST_INVALID;
            }
            return totals;
        }

        /// <summary>
        /// Averages rates weighted by each sub-question's score, skipping -1 entries. Example: 50
        /// on a 4-point question and 100 on a 6-point question give 80. Zero total weight gives -1.
        /// </summary>
        private double WeightedRate(double[] rates, List<int> members)
        {
            double sum = 0;
            double weight = 0;
            foreach (int i in members.Where(i => rates[i] != CST_INVALID))
            {
                int point = ParseInt(SubSubQuestionAttrInfo[i].Score);
                sum += rates[i] * point;
                weight += point;
            }
            return weight > 0 ? sum / weight : CST_INVALID;
        }

        /// <summary>
        /// 得点率（得点合計 / 配点合計 × 100）。集計対象が無ければ -1
        /// </summary>
        private double Rate(List<StudentScore> scores, IEnumerable<int> members)
        {
            // Members whose Earned is null are left out of both sums. Example: 3 of 5 plus one
            // unjudged 5-point question gives 60.
            double earned = 0;
            double point = 0;
            foreach (StudentScore score in scores)
            {
                foreach (int i in members.Where(i => score.Earned[i].HasValue))
                {
                    earned += score.Earned[i].Value;
                    point += score.Point[i];
                }
            }
            return point > 0 ? earned * 100 / point : CST_INVALID;
        }

        private List<int> ViewMembers(string view)
        {
            // Returns the sub-question indexes whose View equals the given value.
            return Enumerable.Range(0, SubSubQuestionAttrInfo.Count).Where(i => SubSubQuestionAttrInfo[i].View == view).ToList();
        }

        /// <summary>
        /// A/B/C の人数割合（%）。選択が無ければ -1
        /// </summary>
        private static List<double> AbcShares(IEnumerable<string> abc)
        {
            // Shares are taken over students who made a choice, not over all students. Example: A,
            // A, B, C gives 50, 25, 25.
            var list = abc.Where(s => s != null).ToList();
            return CST_ABC.Select(c => list.Count > 0 ? (double)list.Count(s => s == c) * 100 / list.Count : CST_INVALID).ToList();
        }

        private static double StudentTotal(StudentScore score)
        {
            // Adds only the non-null earned values, in points.
            return score.Earned.Where(s => s.HasValue).Sum(s => s.Value);
        }

        #endregion

        #region 結果の格納

        private void ClearResult()
        {
            // The average lists are not included because SetAverage replaces them.
            foreach (var list in new System.Collections.IList[]
            {
                SubViewPointRowData, LargeViewPointRowData, ViewViewPointRowData, ScoreViewPointRowData,
                SubViewPointRowDataClass, LargeViewPointRowDataClass, ViewViewPointRowDataClass, ScoreViewPointRowDataClass,
                SubNumberOfPersonsMaru, SubNumberOfPersonsSankaku, SubNumberOfPersonsBatsu,
                LargeNumberOfPersonsMaru, LargeNumberOfPersonsSankaku, LargeNumberOfPersonsBatsu,
                ViewNumberOfPersonsMaru, ViewNumberOfPersonsSankaku, ViewNumberOfPersonsBatsu,
                ScoreNumberOfPersonsMaru, ScoreNumberOfPersonsSankaku, ScoreNumberOfPersonsBatsu,
                SubBarGraphInfos, LargeBarGraphInfos, ViewBarGraphInfos, ViewBarGraphInfosForGroup, ScoreBarGraphInfos,
            })
            {
                list.Clear();
            }
        }

        /// <summary>
        /// クラス集計：児童生徒一人の行（小問は判定、大問・観点は得点率、得点は点数）
        /// </summary>
        private void AddStudentRow(StudentInfo student, StudentScore score)
        {
            // Any gender other than the two Student.GENDER values gives an empty string.
            string gender = student.Gender == Student.GENDER.MALE ? "男" : student.Gender == Student.GENDER.FEMALE ? "女" : string.Empty;
            ViewPointRowData NewRow(List<string> data) => new ViewPointRowData()
            {
                Gender = gender,
                Number = student.No,
                Name = student.Name,
                StudentId = student.StudentId,
                Data = data,
            };

            // A student without results gets a placeholder row: empty marks, "-" per large
            // question, three "-" for the two views and the A/B/C column, and "-" for the score.
            if (score == null)
            {
                SubViewPointRowData.Add(NewRow(SubSubQuestionAttrInfo.Select(s => string.Empty).ToList()));
                LargeViewPointRowData.Add(NewRow(_largeMembers.Select(s => "-").ToList()));
                ViewViewPointRowData.Add(NewRow(new List<string> { "-", "-", "-" }));
                ScoreViewPointRowData.Add(NewRow(new List<string> { "-" }));
                return;
            }
            // Rate over a one-item list gives this student's own rate.
            var one = new List<StudentScore> { score };
            SubViewPointRowData.Add(NewRow(score.Mark.ToList()));
            LargeViewPointRowData.Add(NewRow(_largeMembers.Select(m => Text(Rate(one, m))).ToList()));
            var view = CST_VIEWS.Select(v => Text(Rate(one, ViewMembers(v)))).ToList();
            // The view row holds the two view rates, then the A/B/C letter, or "-" if there is
            // none.
            view.Add(score.Abc ?? "-");
            ViewViewPointRowData.Add(NewRow(view));
            // The score column shows earned points, not a rate.
            ScoreViewPointRowData.Add(NewRow(new List<string> { Text(StudentTotal(score)) }));
        }

        /// <summary>
        /// 学年集計：クラス一つの行（得点率、A/B/C割合、平均点）
        /// </summary>
        private void AddClassRow(int classNo, string className, Totals totals)
        {
            ViewPointRowDataClass NewRow(IEnumerable<string> data) => new ViewPointRowDataClass()
            {
                ClassName = className,
                ClassNo = classNo,
                Data = data.ToList(),
            };
            SubViewPointRowDataClass.Add(NewRow(totals.Sub.Select(s => Text(s))));
            LargeViewPointRowDataClass.Add(NewRow(totals.Large.Select(s => Text(s))));
            // A/B/C の割合はそのまま表示されるので整数にする
            ViewViewPointRowDataClass.Add(NewRow(totals.View.Select((s, i) => i < CST_VIEWS.Length || s == CST_INVALID ? Text(s) : ((int)Math.Truncate(s)).ToString())));
            // The score column shows the class average in points.
            ScoreViewPointRowDataClass.Add(NewRow(new[] { Text(totals.ScoreAverage) }));
        }

        /// <summary>
        /// 人数：小問は判定の〇△×、大問・観点・得点は満点／部分／0点、主体的態度は A/B/C
        /// </summary>
        private void MakePersons(List<StudentScore> scores)
        {
            // Counts by Mark text, so an x question judged △ counts under △ even though it is left
            // out of rates.
            for (int i = 0; i < SubSubQuestionAttrInfo.Count; i++)
            {
                SubNumberOfPersonsMaru.Add(scores.Count(s => s.Mark[i] == CST_MARU));
                SubNumberOfPersonsSankaku.Add(scores.Count(s => s.Mark[i] == CST_SANKAKU));
                SubNumberOfPersonsBatsu.Add(scores.Count(s => s.Mark[i] == CST_BATSU));
            }
            void Count(IEnumerable<int> members, List<int> maru, List<int> sankaku, List<int> batsu)
            {
                // Each student's rate over the members is marked against 100: 100 is 〇, 0 is ×,
                // and anything between is △. Students with no counted question (rate -1) are
                // skipped.
                var marks = scores.Select(s => Rate(new List<StudentScore> { s }, members))
                                  .Where(r => r != CST_INVALID)
                                  .Select(r => MarkOf(r, 100)).ToList();
                maru.Add(marks.Count(s => s == CST_MARU));
                sankaku.Add(marks.Count(s => s == CST_SANKAKU));
                batsu.Add(marks.Count(s => s == CST_BATSU));
            }
            foreach (var members in _largeMembers)
            {
                Count(members, LargeNumberOfPersonsMaru, LargeNumberOfPersonsSankaku, LargeNumberOfPersonsBatsu);
            }
            foreach (string v in CST_VIEWS)
            {
                Count(ViewMembers(v), ViewNumberOfPersonsMaru, ViewNumberOfPersonsSankaku, ViewNumberOfPersonsBatsu);
            }
            // The A/B/C counts become the third entry of the 〇, △ and × view lists, in that order.
            ViewNumberOfPersonsMaru.Add(scores.Count(s => s.Abc == CST_ABC[0]));
            ViewNumberOfPersonsSankaku.Add(scores.Count(s => s.Abc == CST_ABC[1]));
            ViewNumberOfPersonsBatsu.Add(scores.Count(s => s.Abc == CST_ABC[2]));
            // The score column marks each student's rate over all sub-questions.
            Count(Enumerable.Range(0, SubSubQuestionAttrInfo.Count), ScoreNumberOfPersonsMaru, ScoreNumberOfPersonsSankaku, ScoreNumberOfPersonsBatsu);
        }

        /// <summary>
        /// 平均とグラフ値（cls は学年集計では null）
        /// </summary>
        private void SetAverage(Totals cls, Totals school, Totals prefecture, Totals national)
        {
            // These lists are replaced, not cleared; the class lists are empty in grade mode.
            SubAverageScoreRateClass = cls?.Sub.ToList() ?? new List<double>();
            SubAverageScoreRateSchool = school.Sub.ToList();
            SubAverageScoreRatePrefecture = prefecture.Sub.ToList();
            SubAverageScoreRateNationwide = national.Sub.ToList();
            LargeAverageScoreRateClass = cls?.Large.ToList() ?? new List<double>();
            LargeAverageScoreRateSchool = school.Large.ToList();
            LargeAverageScoreRatePrefecture = prefecture.Large.ToList();
            LargeAverageScoreRateNationwide = national.Large.ToList();
            ViewAverageScoreRateClass = cls?.View.ToList() ?? new List<double>();
            ViewAverageScoreRateSchool = school.View.ToList();
            ViewAverageScoreRatePrefecture = prefecture.View.ToList();
            ViewAverageScoreRateNationwide = national.View.ToList();
            ViewAverageScoreRateSchoolForGroup = school.View.ToList();
            ViewAverageScoreRatePrefectureForGroup = prefecture.View.ToList();
            ViewAverageScoreRateNationwideForGroup = national.View.ToList();
            // The score lists hold average points.
            ScoreAverageScoreRateClass = cls == null ? new List<double>() : new List<double> { cls.ScoreAverage };
            ScoreAverageScoreRateSchool = new List<double> { school.ScoreAverage };
            ScoreAverageScoreRatePrefecture = new List<double> { prefecture.ScoreAverage };
            ScoreAverageScoreRateNationwide = new List<double> { national.ScoreAverage };

            // Bar calls value at once, so the lambdas below read the loop index while it is still
            // current.
            BarGraphInfo Bar(Func<Totals, double> value) => new BarGraphInfo()
            {
                ClassScoreRate = cls == null ? CST_INVALID : value(cls),
                SchoolScoreRateAverage = value(school),
                PrefecturalScoreRateAverage = value(prefecture),
                NationalScoreRateAverage = value(national),
            };
            for (int i = 0; i < SubSubQuestionAttrInfo.Count; i++)
            {
                SubBarGraphInfos.Add(Bar(t => t.Sub[i]));
            }
            for (int i = 0; i < _largeMembers.Count; i++)
            {
                LargeBarGraphInfos.Add(Bar(t => t.Large[i]));
            }
            // One bar per view column: the two views, then A, B and C.
            for (int i = 0; i < CST_VIEWS.Length + CST_ABC.Length; i++)
            {
                BarGraphInfo bar = Bar(t => t.View[i]);
                if (i >= CST_VIEWS.Length)
                {
                    // 主体的態度：クラスの A/B/C 割合と、学校・都道府県・全国の割合
                    Totals own = cls ?? school;
                    bar.AttitudeRateA = own.View[CST_VIEWS.Length];
                    bar.AttitudeRateB = own.View[CST_VIEWS.Length + 1];
                    bar.AttitudeRateC = own.View[CST_VIEWS.Length + 2];
                    bar.SubjectSchool = school.View[i];
                    bar.SubjectPref = prefecture.View[i];
                    bar.SubjectNational = national.View[i];
                }
                // The same object is added to both lists, so a change to one shows in the other.
                ViewBarGraphInfos.Add(bar);
                ViewBarGraphInfosForGroup.Add(bar);
            }
            // Unlike the score lists, the score bar uses ScoreRate rather than the average.
            if (ScoreScoreAttrInfo.Count > 0)
            {
                ScoreBarGraphInfos.Add(Bar(t => t.ScoreRate));
            }
        }

        #endregion

        #region 共通

        private int FullScore()
        {
            // Sum of all sub-question scores; non-numeric scores count as 0.
            return SubSubQuestionAttrInfo.Sum(s => ParseInt(s.Score));
        }

        private int GetPrefecture()
        {
            // The main-setting value under key 1 is used as the PREF_NAME index; a missing or null
            // value gives -1.
            Dictionary<int, object> setting = DBOperation.GetMainnSetting();
            if (setting.ContainsKey(1) && setting[1] != null)
            {
                return Convert.ToInt32(setting[1]);
            }
            return -1;
        }

        private static double ExtValue(List<ExtStatistics> ext, ExtStatistics.ExtStatisticType type, int number)
        {
            // Takes the first row of that type and number; no row or an unparseable value gives
            // -1. Parsing uses the invariant culture, so a period is the decimal point.
            string value = ext.Where(s => s.Type == (int)type && s.Number == number).Select(s => s.Value).FirstOrDefault();
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double result))
            {
                return result;
            }
            return CST_INVALID;
        }

        /// <summary>
        /// 満点は〇、0点は×、その間は△
        /// </summary>
        internal static string MarkOf(double value, double full)
        {
            // With a full score of 0, any nonnegative value is marked 〇.
            if (value >= full)
            {
                return CST_MARU;
            }
            return value <= 0 ? CST_BATSU : CST_SANKAKU;
        }

        private static string Text(double value)
        {
            // The invariant culture keeps a period as the decimal mark; -1 becomes "-".
            return value == CST_INVALID ? "-" : value.ToString(CultureInfo.InvariantCulture);
        }

        private static int ParseInt(string value)
        {
            // Null, empty or non-numeric text becomes 0.
            return int.TryParse(value, out int result) ? result : 0;
        }

        #endregion
    }
}
