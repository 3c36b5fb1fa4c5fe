using Lorrelix.DBIO.OverallEval;
using Lorrelix.View.MainT.Evaluation;
using SQliteDatabase;
using Xunit;

namespace Lorrelix.Tests
{
    public class ReportTests
    {
        /// <summary>
        /// One student, grade 1, subject 3: two units in term 1, one user item, weights and
        /// boundaries for term 1 and the year.
        /// </summary>
        private static AppMainManeger MakeScores(TestDirectory dir, int ratingType, int fiveStageType)
        {
            var db = AppMainManeger.CreateInstance(dir.Path + "/");
            db.Insert(new Student { Grade = 1, Class = 1, No = 1, Gender = 1, Name = "a" });
            // An empty roster row is not a student.
            db.Insert(new Student { Grade = 1, Class = 1, No = 2, Gender = 0, Name = "名前を入力して下さい" });
            // The units are shown in swapped order; scores are keyed by the default order.
            db.Insert(new PrintSetting { BasicDataCode = "X", PrintCodeFront = "F1", PrintCodeBack = "B1", Grade = 1, Subject = 3, UnitOrder = 2, UnitOrderDefault = 1, Semester = 1, ScoreOfKnowledge = 50, ScoreOfThinking = 50 });
            db.Insert(new PrintSetting { BasicDataCode = "X", PrintCodeFront = "F2", PrintCodeBack = "B2", Grade = 1, Subject = 3, UnitOrder = 1, UnitOrderDefault = 2, Semester = 1, ScoreOfKnowledge = 20, ScoreOfThinking = 30 });
            void Print(int unit, int type, int view, int score, string abc = null) =>
                db.Insert(new PrintData { Grade = 1, Subject = 3, Semester = 1, Unit = unit, PrintType = type, StudentId = 1, ViewType = view, Score = score, ScoreABC = abc, Surface = 0 });
            Print(1, 1, 1, 40); Print(1, 1, 2, 25); Print(2, 1, 1, 10); Print(2, 1, 2, 30);
            Print(1, 1, 3, 0, "A"); Print(2, 1, 3, 0, "B");
            // A confirmation print (type 3) does not count.
            Print(1, 3, 1, 50);
            db.Insert(new UserItemSetting { Grade = 1, Subject = 3, Semester = 1, Unit = 1, Name = "u", ScoreOfKnowledge = 10, ScoreOfThinking = 10, ScoreOfSubjective = 10 });
            db.Insert(new UserItemData { UserItemId = 1, StudentId = 1, KnowledgeScore = 10, ThinkingScore = 5, SubjectiveScore = 8 });
            db.Insert(new MaterialWeightSetting { Grade = 1, Subject = 3, Semester = 1, Unit = 0, Weight = 60 });
            db.Insert(new MaterialWeightSetting { Grade = 1, Subject = 3, Semester = 1, Unit = 1, Weight = 40 });
            foreach (var semester in new[] { 0, 1 })
            {
                db.Insert(new PrintSemesterSetting { Grade = 1, Subject = 3, Semester = semester, View = 1, Score = 100, AbBoundary = 80, BcBoundary = 50 });
                db.Insert(new PrintSemesterSetting { Grade = 1, Subject = 3, Semester = semester, View = 2, Score = 100, AbBoundary = 80, BcBoundary = 50 });
                db.Insert(new RatingConversionSetting { Grade = 1, Subject = 3, Semester = semester, ScoreA = 90, ScoreB = 65, ScoreC = 25 });
                db.Insert(new FiveStageConversionSetting { Grade = 1, Subject = 3, Semester = semester, BoundaryOf5and4 = 80, BoundaryOf4and3 = 60, BoundaryOf3and2 = 40, BoundaryOf2and1 = 20 });
            }
            db.Insert(new ViewWeightSetting { Grade = 1, Subject = 3, Semester = 1, View = 3, Wegiht = 2 });
            db.Insert(new RatingBaseSetting { Grade = 1, Subject = 3, RatingType = ratingType, FiveStageType = fiveStageType });
            db.Insert(new FiveStageRatingSetting { Grade = 1, Subject = 3, Score = 7, RatingOf1st = 4, RatingOf2nd = 4, RatingOf3rd = 4, RatingOfYear = 3 });
            db.Insert(new RatingOfPrintAndOtherSetting { Grade = 1, Subject = 3, Print = "A", Knowledge = "B", Thinking = "B", Rating = "B" });
            return db;
        }

        [Fact]
        public void OverallEvalGivesRatesJudgementsAndFiveStage()
        {
            using var dir = new TestDirectory();
            MakeScores(dir, ratingType: 0, fiveStageType: 0);

            var student = Assert.Single(OverallEval.GetData(1, 3, "X"));
            var term = student.Semester[1];

            // Print: unit rates 80/50 (知) and 50/100 (思) averaged; weighted 60:40 with the user item.
            Check(term.Knowlage, 65, 100, 79, "B");
            Check(term.Thinking, 75, 50, 65, "B");
            // A and B convert to 90 and 65; 78.5 is above the A/B midpoint 77.5.
            Check(term.Subjective, 77.5, 80, 78.5, "A");
            // (79 + 65 + 90*2) / 4; B+B+A = 7 points.
            Assert.Equal(81, term.TotalScore);
            Assert.Equal(4, term.FiveStage);
            // The year is the mean of the terms with data, with weight 1 for every view.
            Assert.Equal(78, student.Semester[0].TotalScore);
            Assert.Equal(3, student.Semester[0].FiveStage);
            Assert.Null(student.Semester[2].TotalScore);
            Assert.Null(student.Semester[2].FiveStage);
        }

        private static void Check(EvaluationViewModel view, double print, double user, double rate, string abc)
        {
            Assert.Equal(new double?[] { print, user, rate }, new[] { view.PrintScore, view.UserScore, view.ViewScore });
            Assert.Equal(abc, view.AbcJudge);
        }

        [Fact]
        public void OverallEvalUsesTheSubjectiveTableAndRateFiveStage()
        {
            using var dir = new TestDirectory();
            MakeScores(dir, ratingType: 2, fiveStageType: 1);

            var term = Assert.Single(OverallEval.GetData(1, 3, "X")).Semester[1];

            // Print A with knowledge B and thinking B gives B in the print-and-other table.
            Assert.Equal("B", term.Subjective.AbcJudge);
            // (79 + 65 + 65*2) / 4 = 68.5, between the 4/3 and 5/4 boundaries.
            Assert.Equal(68.5, term.TotalScore);
            Assert.Equal(4, term.FiveStage);
        }
    }
}
