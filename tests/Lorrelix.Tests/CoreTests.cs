using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using Lorrelix.Common;
using Lorrelix.Model;
using SQliteDatabase;
using Xunit;

namespace Lorrelix.Tests
{
    public class CoreTests
    {
        private const int Year = 2023;

        private static int Init(int grade, string subject, string material, string textbook, string[] codes)
        {
            return DBInitalize.InitalizeGradeSetting(Year, grade, subject, material, textbook, codes,
                Const.SocialStudeisType.PAI, 0, 0, "", "");
        }

        [Fact]
        public void InitalizeGradeSettingCopiesTheShippedTemplates()
        {
            using var dir = new TestDirectory(withAppData: true);
            var db = AppMainManeger.CreateInstance(dir.Path + "/");
            var codes = DBOperation.FindBasicCode(Year, 1, "Wプリント(確認プリントあり)", "数学", "標準数学");
            Assert.Equal(2, codes.Length);

            Assert.Equal(1, Init(1, "数学", "Wプリント(確認プリントあり)", "標準数学", codes));

            var grade = db.GetList<GradeSetting>().Single();
            Assert.Equal((codes[0], codes[1]), (grade.BasicDataCode, grade.BasicDataCode2));
            var prints = db.GetList<PrintSetting>(new PrintSetting { BasicDataCode = codes[0] }, "UnitOrder");
            Assert.Equal(2, prints.Count);
            // Front 20 + back 10 knowledge points; the boundaries are the shipped ratios 0.8 and 0.5.
            Assert.Equal((20, 10, 30, 24, 15), (prints[0].ScoreOfKnowledge1, prints[0].ScoreOfKnowledge2, prints[0].ScoreOfKnowledge, prints[0].AbBoundaryOfKnowledge, prints[0].BcBoundaryOfKnowledge));
            Assert.Equal(4, db.GetList<PrintSetting>().Count);
            Assert.Equal(12, db.GetList<PrintSemesterSetting>().Count);
            Assert.Equal(12, db.GetList<UserItemSemesterSetting>().Count);
            Assert.Equal(0, db.GetList<RatingBaseSetting>().Single().RatingType);
            Assert.Equal(81, db.GetList<RatingOfPrintAndLearningAndOtherSetting>().Count);
            Assert.Equal(7, db.GetList<FiveStageRatingSetting>().Count);
            Assert.Equal(3, db.GetList<MaterialWeightSetting>().Count);
        }

        [Fact]
        public void InitalizeGradeSettingAgainReplacesTheSettingAndDropsTheOldAnswers()
        {
            using var dir = new TestDirectory(withAppData: true);
            var db = AppMainManeger.CreateInstance(dir.Path + "/");
            var first = DBOperation.FindBasicCode(Year, 1, "学習の達成", "数学", "標準数学");
            Init(1, "数学", "学習の達成", "標準数学", first);
            var front = DBOperation.GetPrintCodeFromBasicCode(first[0], 1)[0];
            DBOperation.UpdateOrInsertQuestionData(new PrintQuestionData { PrintCode = front, StudentId = 1, AttributeNo = 4, Judgment = "〇" });

            var second = DBOperation.FindBasicCode(Year, 1, "Wプリント(確認プリントなし)", "数学", "標準数学");

            Assert.Equal(1, Init(1, "数学", "Wプリント(確認プリントなし)", "標準数学", second));

            Assert.Equal("Wプリント(確認プリントなし)", db.GetList<GradeSetting>().Single().Material);
            Assert.Empty(db.GetList<PrintQuestionData>());
            Assert.Equal(2, db.GetList<PrintSetting>(new PrintSetting { BasicDataCode = second[0] }).Count);
        }

        [Fact]
        public void InitalizeGradeSettingRollsBackWhenAUnitHasNoPrints()
        {
            using var dir = new TestDirectory(withAppData: true);
            var db = AppMainManeger.CreateInstance(dir.Path + "/");
            var codes = DBOperation.FindBasicCode(Year, 2, "学習の達成", "理科", "標準理科");
            AppDataManeger.GetInstance().ExecuteQuery("delete from BasicDataUnitInfo where UnitOrder = 2");

            Assert.Equal(-1, Init(2, "理科", "学習の達成", "標準理科", codes));

            Assert.Empty(db.GetList<GradeSetting>());
            Assert.Empty(db.GetList<PrintSetting>());
            Assert.Empty(db.GetList<RatingBaseSetting>());
        }

        [Fact]
        public void ClassStudentAndMainSettingReadsAndWrites()
        {
            using var dir = new TestDirectory(withAppData: true);
            var db = AppMainManeger.CreateInstance(dir.Path + "/");
            Assert.False(DBOperation.CheckExistenceOfTeachingMaterials(Year, 31));
            Init(1, "数学", "学習の達成", "標準数学", DBOperation.FindBasicCode(Year, 1, "学習の達成", "数学", "標準数学"));
            Assert.True(DBOperation.CheckExistenceOfTeachingMaterials(Year, 31));
            Assert.False(DBOperation.CheckExistenceOfTeachingMaterials(Year, 32));

            Assert.True(DBOperation.AddMainSetting(Year, 13, "first"));
            Assert.True(DBOperation.AddMainSetting(Year, 27, "second"));
            var main = DBOperation.GetMainnSetting();
            Assert.Equal((27, "second"), ((int)main[1], (string)main[2]));

            db.Insert(new ClassSetting { Grade = 1, Max = 2, Type = 1 });
            db.Insert(new ClassName { Grade = 1, Class = 1, Name = "A組" });
            db.Insert(new ClassName { Grade = 1, Class = 2, Name = " " });
            db.Insert(new Student { Grade = 1, Class = 1, No = 2, Gender = 2, Name = "花子" });
            db.Insert(new Student { Grade = 1, Class = 1, No = 3, Gender = 1, Name = "太郎" });
            db.Insert(new Student { Grade = 1, Class = 1, No = 1, Gender = 2, Name = "桜" });

            Assert.Equal((2, 1), (DBOperation.GetClassSettingInfo(1).Single().Max, DBOperation.GetClassSettingInfo(1).Single().RosterType));
            Assert.Equal(new[] { "A組", "" }, DBOperation.GetAllClassName(1));
            // A blank name reads as the class number.
            Assert.Equal("2", DBOperation.GetClassName(1, 2));
            Assert.Equal(1, DBOperation.GetClassNoFromClassName(1, "A組"));
            Assert.Equal(3, DBOperation.GetMaxAttendenceNo(1, "A組"));
            Assert.Equal(new[] { "太郎", "桜", "花子" }, DBOperation.GetStudentList(1, 1).Select(s => s.Name));
            Assert.Equal(new[] { "桜", "花子", "太郎" }, DBOperation.GetStudentList(1, 1, false).Select(s => s.Name));
        }

        [Fact]
        public void SelectedSubjectIsSavedAndReadBack()
        {
            using var dir = new TestDirectory();
            var subject = new SelectedSubjectInformation();
            Assert.Equal(0, subject.Get());
            subject.Save(31);
            Assert.Equal(31, subject.Get());
            // Subject 6 is out of range and reads as nothing chosen.
            subject.Save(61);
            Assert.Equal(0, subject.Get());
        }

        [Fact]
        public void CurrentTargetModelTakesTheStoredGradeSetting()
        {
            using var dir = new TestDirectory(withAppData: true);
            AppMainManeger.CreateInstance(dir.Path + "/");
            var codes = DBOperation.FindBasicCode(Year, 2, "Wプリント(確認プリントあり)", "英語", "標準英語");
            Init(2, "英語", "Wプリント(確認プリントあり)", "標準英語", codes);
            var model = CurrentTargetModel.Instance;

            Assert.True(model.SetInfo(2, 5));

            Assert.Equal((Materials.TYPE.WP, true, codes[0], codes[1], "標準英語"), (model.Material, model.WPKakunin, model.BasicDataCode, model.BasicDataCode2, model.TextBook));
            Assert.Equal("英語2年", model.SubjectString + model.GradeString);
            // An invalid grade keeps the current values.
            Assert.False(model.SetInfo(4, 5));
            Assert.Equal(2, model.Grade);
        }

        [Fact]
        public void MakeJsonDataSummarisesTheStoredAnswers()
        {
            using var dir = new TestDirectory(withAppData: true);
            var db = AppMainManeger.CreateInstance(dir.Path + "/");
            var codes = DBOperation.FindBasicCode(Year, 1, "学習の達成", "数学", "標準数学");
            Init(1, "数学", "学習の達成", "標準数学", codes);
            var front = DBOperation.GetPrintCodeFromBasicCode(codes[0], 1)[0];
            var statistics = ScoreStatistics.Instance;
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            var make = typeof(ScoreStatistics).GetMethod("MakeJsonData", flags);
            var questionData = typeof(ScoreStatistics).GetField("QuestionData", flags);
            // Without a main setting nothing is made.
            Assert.False((bool)make.Invoke(statistics, null));

            DBOperation.AddMainSetting(Year, 13, "school");
            // Attribute 1 is the class box and is not counted; 4 and 5 are 〇× questions worth 10
            // (知), 6 a written one worth 20 (思) and 7 a choice (主).
            foreach (var (student, attr, judgment, part) in new[] {
                (1, 1, "1", 0), (1, 4, "〇", 0), (2, 4, "×", 0), (1, 5, "〇", 0), (2, 5, "〇", 0),
                (1, 6, "", 15), (2, 6, "", 5), (1, 7, "A", 0), (2, 7, "B", 0) })
            {
                DBOperation.UpdateOrInsertQuestionData(new PrintQuestionData { PrintCode = front, StudentId = student, AttributeNo = attr, Judgment = judgment, PartScore = part });
            }
            questionData.SetValue(statistics, new ConcurrentBag<PrintQuestionData>(db.GetList(new PrintQuestionData())));

            Assert.True((bool)make.Invoke(statistics, null));

            var header = (ScoreStatisticsHeader)typeof(ScoreStatistics).GetField("Header", flags).GetValue(statistics);
            Assert.Equal(("school", "東京都", 2023), (header.UserId, header.Prefecture, header.Year));
            var print = header.PrintData.Single();
            Assert.Equal((front, 2, 25.0), (print.PrintCode, print.StudentNum, print.UnitAverage));
            Assert.Equal(new[] { 50.0, 100.0, 50.0 }, print.QuestionRate);
            Assert.Equal(new[] { 75.0, 50.0, 50.0, 50.0, 0.0 }, print.PerspectiveRate);
        }
    }
}
