/*
 * Builds each student's evaluation for a grade and subject. Students, units, prints, user items,
 * learning records and every weighting and conversion setting are loaded once. For semesters 1 to
 * 3 it then derives per-view print rates, item rates and a weighted view score, and Judge turns
 * these into ABC judgments, a total rate and a five-stage rating. The year entry at index 0 of
 * Semester is built last from the mean of the three semesters and judged with semester 0 settings.
 * Rates are percentages rounded to one decimal, and missing data is carried as null rather than
 * zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorrelix.Model;
using Lorrelix.View.MainT.Evaluation;
using SQliteDatabase;

namespace Lorrelix.DBIO.OverallEval
{
    /// <summary>
    /// 総合判定の算出
    /// プリント(PrintData)とユーザ独自項目(UserItemData)の得点率を評価材の重みづけで合わせ、
    /// 観点ごとのABC判定、観点の重みづけによる総合得点率、5段階評定を学期ごと(0:年間)に求める
    /// </summary>
    public static class OverallEval
    {
        /// <summary>
        /// Index order gives the points: 3 - IndexOf scores A as 3, B as 2 and C as 1. Any other
        /// value gets -1, which callers filter out before scoring.
        /// </summary>
        private static readonly string[] ABC = { "A", "B", "C" };

        /// <summary>
        /// 現在の学年・教科の全生徒の総合判定
        /// </summary>
        public static List<EvaluationDataModel> GetData()
        {
            return GetData(CurrentTargetModel.Instance.Grade, CurrentTargetModel.Instance.Subject, CurrentTargetModel.Instance.BasicDataCode);
        }

        /// <summary>
        /// 指定した学年・教科の全生徒の総合判定（組、番号順）
        /// </summary>
        public static List<EvaluationDataModel> GetData(int grade, int subject, string basicDataCode)
        {
            var db = AppMainManeger.GetInstance();
            // 名簿の未入力行（ClassRosterBase.MSG_INPUT_PLACEHOLDER / MSG_INPUT_INIT_NAME）は除く
            var students = db.GetList(new Student { Grade = grade }, "Class, No").Where(s => !string.IsNullOrEmpty(s.Name) && s.Name != "名前を入力して下さい" && s.Name != "(未定)").ToList();
            // Units are selected only by basic data code; each unit's Semester decides which
            // semester's print rate it feeds.
            var units = db.GetList(new PrintSetting { BasicDataCode = basicDataCode });
            // 確認プリントは評価に使わない
            var prints = db.GetList(new PrintData { Grade = grade, Subject = subject }).Where(p => p.PrintType != (int)DBOperation.BasicMaterial.WprintKakunin).ToList();
            var items = db.GetList(new UserItemSetting { Grade = grade, Subject = subject });
            // The item data table is read in full and then narrowed to the ids of this grade and
            // subject's items.
            var itemData = db.GetList<UserItemData>().Where(d => items.Any(i => i.UserItemId == d.UserItemId)).ToList();
            var learnings = db.GetList(new LearningData { Grade = grade, Subject = subject });
            // These settings are shared by every student. Base is never null: when no row exists,
            // a default with RatingType 0 and FiveStageType 0 is used.
            var settings = new Settings
            {
                MaterialWeights = db.GetList(new MaterialWeightSetting { Grade = grade, Subject = subject }),
                ViewWeights = db.GetList(new ViewWeightSetting { Grade = grade, Subject = subject }),
                Boundaries = db.GetList(new PrintSemesterSetting { Grade = grade, Subject = subject }),
                Conversions = db.GetList(new RatingConversionSetting { Grade = grade, Subject = subject }),
                Base = db.GetList(new RatingBaseSetting { Grade = grade, Subject = subject }).FirstOrDefault() ?? new RatingBaseSetting { RatingType = 0, FiveStageType = 0 },
                PrintAndLeaning = db.GetList(new RatingOfPrintAndLeaningSetting { Grade = grade, Subject = subject }),
                PrintAndOther = db.GetList(new RatingOfPrintAndOtherSetting { Grade = grade, Subject = subject }),
                PrintAndLearningAndOther = db.GetList(new RatingOfPrintAndLearningAndOtherSetting { Grade = grade, Subject = subject }),
                FiveStageRatings = db.GetList(new FiveStageRatingSetting { Grade = grade, Subject = subject }),
                FiveStageConversions = db.GetList(new FiveStageConversionSetting { Grade = grade, Subject = subject }),
            };

            var result = new List<EvaluationDataModel>();
            foreach (var student in students)
            {
                var model = new EvaluationDataModel
                {
                    Grade = grade.ToString(),
                    Subject = subject,
                    ClassNumber = student.Class,
                    Class = student.Class ?? 0,
                    No = student.No ?? 0,
                    Name = student.Name,
                    Gender = student.GenderString,
                };
                // Each student's rows are picked from the lists loaded once above.
                var myPrints = prints.Where(p => p.StudentId == student.StudentId).ToList();
                var myItems = itemData.Where(d => d.StudentId == student.StudentId).ToList();
                var myLearnings = learnings.Where(l => l.StudentId == student.StudentId).ToList();

                // Slot 0 is reserved for the year result and filled at the end, so Semester[1] to
                // Semester[3] line up with the semester numbers.
                model.Semester.Add(null);
                for (int semester = 1; semester <= 3; semester++)
                {
                    var sem = new EvaluationSemesterModel();
                    foreach (var view in new[] { ConstView.Knowlage.Id, ConstView.Thinking.Id, ConstView.Subjective.Id })
                    {
                        // GetView returns the view object held by sem, so the assignments below
                        // fill sem directly.
                        var vm = GetView(sem, view);
                        // Only this semester's units count. The semester's conversion setting is
                        // passed because the subjective view turns ABC letters into values.
                        vm.PrintScore = PrintRate(myPrints, units.Where(u => u.Semester == semester).ToList(), view, settings.Conversion(semester));
                        // Items of this semester get this view's rate; items the student has no
                        // data for, or with no score or no positive full mark, are dropped.
                        var itemRates = items.Where(i => i.Semester == semester)
                            .Select(i => (item: i, rate: ItemRate(myItems.FirstOrDefault(d => d.UserItemId == i.UserItemId), i, view)))
                            .Where(x => x.rate.HasValue).ToList();
                        // An empty list averages to NaN, which Round turns into null, so a student
                        // with no item rates gets UserScore null, not 0.
                        vm.UserScore = Round(itemRates.Select(x => x.rate.Value).DefaultIfEmpty(double.NaN).Average());
                        // 評価材の重みづけ　Unit 0:プリント、それ以外:同じUnitのユーザ独自項目
                        double sum = 0, weight = 0;
                        foreach (var mw in settings.MaterialWeights.Where(m => m.Semester == semester))
                        {
                            // Unit 0 takes the print rate. Any other unit takes the first item
                            // rate with the same Unit, or null when none matches.
                            double? rate = mw.Unit == 0 ? vm.PrintScore : itemRates.Where(x => x.item.Unit == mw.Unit).Select(x => x.rate).FirstOrDefault();
                            // Materials without a rate or without a positive weight are skipped,
                            // so the remaining weights are renormalised.
                            if (rate.HasValue && (mw.Weight ?? 0) > 0)
                            {
                                sum += rate.Value * mw.Weight.Value;
                                weight += mw.Weight.Value;
                            }
                        }
                        // Example: a print rate of 80 with weight 2 and an item at 60 with weight
                        // 1 give (160 + 60) / 3 = 73.33, stored as 73.3. With no usable material
                        // the score is null.
                        vm.ViewScore = weight > 0 ? Round(sum / weight) : null;
                    }
                    // Judge gets only this semester's learning records.
                    Judge(sem, semester, settings, myLearnings.Where(l => l.Semester == semester).ToList());
                    model.Semester.Add(sem);
                }

                // 年間：各学期の値の平均
                var year = new EvaluationSemesterModel();
                foreach (var view in new[] { ConstView.Knowlage.Id, ConstView.Thinking.Id, ConstView.Subjective.Id })
                {
                    // Skip(1) passes over the null placeholder in slot 0, leaving the three
                    // semester objects.
                    var terms = model.Semester.Skip(1).Select(t => GetView(t, view)).ToList();
                    var vm = GetView(year, view);
                    // Mean ignores nulls: a view scored only in semesters 1 and 3, at 70 and 80,
                    // averages to 75.
                    vm.PrintScore = Mean(terms.Select(t => t.PrintScore));
                    vm.UserScore = Mean(terms.Select(t => t.UserScore));
                    vm.ViewScore = Mean(terms.Select(t => t.ViewScore));
                }
                // The year is judged with semester 0 settings and all of the student's learning
                // records.
                Judge(year, 0, settings, myLearnings);
                // Replaces the null placeholder added before the semester loop.
                model.Semester[0] = year;
                result.Add(model);
            }
            return result;
        }

        /// <summary>
        /// ABC判定、総合得点率、5段階評定
        /// </summary>
        private static void Judge(EvaluationSemesterModel sem, int semester, Settings s, List<LearningData> learnings)
        {
            // Null when this semester has no conversion row; subjective print judgment and
            // conversion then yield nothing.
            var conv = s.Conversion(semester);
            foreach (var view in new[] { ConstView.Knowlage.Id, ConstView.Thinking.Id })
            {
                var vm = GetView(sem, view);
                // Without a boundary row or a view score, that view's AbcJudge is not set here.
                var b = s.Boundaries.FirstOrDefault(x => x.Semester == semester && x.View == view);
                if (vm.ViewScore.HasValue && b != null)
                {
                    // 境界値は満点(Score)に対する点数
                    double full = (b.Score ?? 0) > 0 ? b.Score.Value : 100;
                    // Full is 100 when Score is missing or not positive. Example: full 50 with AB
                    // boundary 40 and BC boundary 25 gives cutoffs of 80% and 50%, so a view score
                    // of 65 is B.
                    vm.AbcJudge = vm.ViewScore >= b.AbBoundary * 100.0 / full ? "A" : vm.ViewScore >= b.BcBoundary * 100.0 / full ? "B" : "C";
                }
            }

            // 主体的：換算値(A,B,Cの得点)の中間を境界とする
            var subj = sem.Subjective;
            string print = "";
            if (subj.ViewScore.HasValue && conv != null)
            {
                // The cutoffs sit midway between the converted values. Example: A 90, B 70 and C
                // 50 give cutoffs of 80 and 60, so a subjective score of 75 is B.
                print = subj.ViewScore >= (conv.ScoreA + conv.ScoreB) / 2.0 ? "A" : subj.ViewScore >= (conv.ScoreB + conv.ScoreC) / 2.0 ? "B" : "C";
            }
            // Empty string when no record holds A, B or C.
            string learning = LearningJudge(learnings);
            string k = sem.Knowlage.AbcJudge, t = sem.Thinking.AbcJudge;
            string rating = null;
            // Rating tables are consulted only once a print judgment exists; every lookup compares
            // the strings exactly.
            if (print != "")
            {
                // A RatingType matching none of the three cases leaves rating null, so the print
                // judgment is used.
                switch (s.Base.RatingType)
                {
                    case View.ComprehensiveEvaluationSettingBase.CRITERIA_INDIPEND_TYPE_P_P: // プリント + ポートフォリオ
                        rating = s.PrintAndLeaning.FirstOrDefault(r => r.Print == print && r.Leaning == learning)?.Rating;
                        break;
                    case View.ComprehensiveEvaluationSettingBase.CRITERIA_INDIPEND_TYPE_P_O: // プリント + 他の2観点
                        rating = s.PrintAndOther.FirstOrDefault(r => r.Print == print && r.Knowledge == k && r.Thinking == t)?.Rating;
                        break;
                    case View.ComprehensiveEvaluationSettingBase.CRITERIA_INDIPEND_TYPE_P_P_O: // プリント + ポートフォリオ + 他の2観点
                        rating = s.PrintAndLearningAndOther.FirstOrDefault(r => r.Print == print && r.Leaning == learning && r.Knowledge == k && r.Thinking == t)?.Rating;
                        break;
                }
            }
            // 表にない組合せ（未入力の観点がある等）はプリントのみで判定する
            subj.AbcJudge = string.IsNullOrEmpty(rating) ? print : rating;

            // 総合得点率：観点の重みづけ、主体的はABCの換算値
            double sum = 0, weight = 0;
            foreach (var view in new[] { ConstView.Knowlage.Id, ConstView.Thinking.Id, ConstView.Subjective.Id })
            {
                var vm = GetView(sem, view);
                // The subjective view contributes its final letter converted back to a value, not
                // its ViewScore; the other two views use ViewScore.
                double? rate = view == ConstView.Subjective.Id ? Convert(vm.AbcJudge, conv) : vm.ViewScore;
                // A view with no weight row counts with weight 1; a weight of 0 or less leaves it
                // out. Example: 80 with weight 2, 60 with weight 1 and B as 70 with weight 1 give
                // 290 / 4 = 72.5.
                int w = s.ViewWeights.FirstOrDefault(x => x.Semester == semester && x.View == view)?.Wegiht ?? 1;
                if (rate.HasValue && w > 0)
                {
                    sum += rate.Value * w;
                    weight += w;
                }
            }
            sem.TotalScore = weight > 0 ? Round(sum / weight) : null;

            // 5段階評定
            if (s.Base.FiveStageType == View.ComprehensiveEvaluationSettingBase.FIVE_LEVEL_TYPE_RATE)
            {
                // 得点率による換算
                var fc = s.FiveStageConversions.FirstOrDefault(x => x.Semester == semester);
                if (sem.TotalScore.HasValue && fc != null)
                {
                    double r = sem.TotalScore.Value;
                    // Example: boundaries of 90, 75, 50 and 30 with a total of 72.5 give 3.
                    sem.FiveStage = r >= fc.BoundaryOf5and4 ? 5 : r >= fc.BoundaryOf4and3 ? 4 : r >= fc.BoundaryOf3and2 ? 3 : r >= fc.BoundaryOf2and1 ? 2 : 1;
                }
            }
            else
            {
                // ABC判定による換算（A:3,B:2,C:1 の3観点合計）
                var abc = new[] { sem.Knowlage.AbcJudge, sem.Thinking.AbcJudge, sem.Subjective.AbcJudge };
                // All three views need A, B or C; otherwise FiveStage is not set.
                if (abc.All(x => Array.IndexOf(ABC, x) >= 0))
                {
                    // Example: A, B and B give 3 + 2 + 2 = 7, which selects the row whose Score is
                    // 7.
                    int score = abc.Sum(x => 3 - Array.IndexOf(ABC, x));
                    var fr = s.FiveStageRatings.FirstOrDefault(x => x.Score == score);
                    if (fr != null)
                    {
                        // Semester 0, the year, reads RatingOfYear.
                        sem.FiveStage = semester == 1 ? fr.RatingOf1st : semester == 2 ? fr.RatingOf2nd : semester == 3 ? fr.RatingOf3rd : fr.RatingOfYear;
                    }
                }
            }
        }

        /// <summary>
        /// プリントの得点率：単元ごとの得点率の平均（未入力の単元は除く）
        /// 主体的はABCを換算値にして平均する
        /// </summary>
        private static double? PrintRate(List<PrintData> prints, List<PrintSetting> units, int view, RatingConversionSetting conv)
        {
            // One rate per unit, so every unit counts equally whatever its full mark.
            var rates = new List<double>();
            foreach (var unit in units)
            {
                // PrintData.Unit は既定の単元順（UnitOrderDefault）
                var rows = prints.Where(p => p.Unit == unit.UnitOrderDefault && p.ViewType == view).ToList();
                if (view == ConstView.Subjective.Id)
                {
                    // Each row offers ScoreABC, or Subjective when ScoreABC is empty; the first
                    // non-empty letter becomes the unit's grade.
                    var abc = rows.Select(p => string.IsNullOrEmpty(p.ScoreABC) ? p.Subjective : p.ScoreABC).FirstOrDefault(x => !string.IsNullOrEmpty(x));
                    // With no letter or no conversion setting, the unit is left out of the
                    // average.
                    double? value = Convert(abc, conv);
                    if (value.HasValue) rates.Add(value.Value);
                    continue;
                }
                // A missing or zero full mark skips the unit, which also avoids dividing by zero.
                int full = (view == ConstView.Knowlage.Id ? unit.ScoreOfKnowledge : unit.ScoreOfThinking) ?? 0;
                var scores = rows.Where(p => p.Score.HasValue).ToList();
                if (full > 0 && scores.Count > 0)
                {
                    // The scores of all matching rows are summed first. Example: rows of 12 and 18
                    // against a full mark of 40 give 75.0.
                    rates.Add(scores.Sum(p => p.Score.Value) * 100.0 / full);
                }
            }
            // Example: units at 75 and 90 give 82.5; with no usable unit the result is null.
            return rates.Count > 0 ? Round(rates.Average()) : null;
        }

        /// <summary>
        /// ユーザ独自項目の得点率（満点に対する割合）
        /// </summary>
        private static double? ItemRate(UserItemData data, UserItemSetting item, int view)
        {
            // No data row means no rate, which drops the item from both UserScore and the material
            // weighting.
            if (data == null) return null;
            // Any view id other than knowledge or thinking reads the subjective score.
            int? score = view == ConstView.Knowlage.Id ? data.KnowledgeScore : view == ConstView.Thinking.Id ? data.ThinkingScore : data.SubjectiveScore;
            int? full = view == ConstView.Knowlage.Id ? item.ScoreOfKnowledge : view == ConstView.Thinking.Id ? item.ScoreOfThinking : item.ScoreOfSubjective;
            // A missing score or a full mark that is not positive gives null. Example: 7 out of 10
            // gives 70.
            if (!score.HasValue || (full ?? 0) <= 0) return null;
            return score.Value * 100.0 / full.Value;
        }

        /// <summary>
        /// ポートフォリオのABC（A:3,B:2,C:1 の平均を四捨五入）
        /// </summary>
        private static string LearningJudge(List<LearningData> learnings)
        {
            // Values other than A, B and C, null included, are ignored.
            var points = learnings.Select(l => Array.IndexOf(ABC, l.Score)).Where(i => i >= 0).Select(i => 3 - i).ToList();
            if (points.Count == 0) return "";
            double ave = points.Average();
            // Example: A, A and B score 3, 3 and 2, averaging 2.67, so A; B and C average 1.5, so
            // B.
            return ave >= 2.5 ? "A" : ave >= 1.5 ? "B" : "C";
        }

        /// <summary>
        /// ABC → 換算値
        /// </summary>
        private static double? Convert(string abc, RatingConversionSetting conv)
        {
            // Unknown letters, empty strings and null also give null through the switch.
            if (conv == null) return null;
            switch (abc)
            {
                case "A": return conv.ScoreA;
                case "B": return conv.ScoreB;
                case "C": return conv.ScoreC;
            }
            return null;
        }

        private static EvaluationViewModel GetView(EvaluationSemesterModel sem, int view)
        {
            // Any id that is not knowledge or thinking maps to Subjective.
            return view == ConstView.Knowlage.Id ? sem.Knowlage : view == ConstView.Thinking.Id ? sem.Thinking : sem.Subjective;
        }

        private static double? Mean(IEnumerable<double?> values)
        {
            var list = values.Where(v => v.HasValue).Select(v => v.Value).ToList();
            // Null when every value is null.
            return list.Count > 0 ? Round(list.Average()) : null;
        }

        private static double? Round(double value)
        {
            // NaN becomes null so empty averages stay missing; any other value is rounded to one
            // decimal with halves away from zero, so 72.25 becomes 72.3.
            return double.IsNaN(value) ? (double?)null : Math.Round(value, 1, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 学年・教科の評価設定
        /// </summary>
        private class Settings
        {
            /// <summary>
            /// Filled once per GetData call and read by Judge for every student.
            /// </summary>
            public List<MaterialWeightSetting> MaterialWeights;
            public List<ViewWeightSetting> ViewWeights;
            public List<PrintSemesterSetting> Boundaries;
            public List<RatingConversionSetting> Conversions;
            public RatingBaseSetting Base;
            public List<RatingOfPrintAndLeaningSetting> PrintAndLeaning;
            public List<RatingOfPrintAndOtherSetting> PrintAndOther;
            public List<RatingOfPrintAndLearningAndOtherSetting> PrintAndLearningAndOther;
            public List<FiveStageRatingSetting> FiveStageRatings;
            public List<FiveStageConversionSetting> FiveStageConversions;

            /// <summary>
            /// First row for the semester, or null when there is none.
            /// </summary>
            public RatingConversionSetting Conversion(int semester) => Conversions.FirstOrDefault(c => c.Semester == semester);
        }
    }
}
