/*
 * Checks the main-database operations behind grade registration, roster reads, the chosen subject
 * and the current target. Each test uses a fresh test folder, and the shipped app data is copied
 * in where a test needs the shipped templates. Init looks up the shipped BasicData codes and
 * passes them to InitalizeGradeSetting with the π layout and zero social grades.
 * InitalizeGradeSetting returns 1 on success and -1 on failure in these tests.
 */
using System.Linq;
using Lorrelix.Common;
using Lorrelix.Model;
using SQliteDatabase;
using Xunit;

namespace Lorrelix.Tests
{
    public class CoreTests
    {
        private const int Year = 2023;

        /// <summary>
        /// The wizard's confirm step for a shipped material with the subject's standard textbook.
        /// </summary>
        private static int Init(int grade, string subject, string material, out string[] codes)
        {
            // The codes are handed back through out, so tests can match them against the stored
            // GradeSetting and PrintSetting rows.
            codes = DBOperation.FindBasicCode(Year, grade, material, subject, "標準" + subject);
            return DBInitalize.InitalizeGradeSetting(Year, grade, subject, material, "標準" + subject, codes,
                Const.SocialStudeisType.PAI, 0, 0, "", "");
        }

        [Fact]
        public void InitalizeGradeSettingCopiesTheShippedTemplates()
        {
            using var dir = new TestDirectory(withAppData: true);
            var db = AppMainManeger.CreateInstance(dir.Path + "/");

            Assert.Equal(1, Init(1, "数学", "Wプリント(確認プリントあり)", out var codes));
            // The main setting holds one row: the last one stored.
            Assert.True(DBOperation.AddMainSetting(Year, 13, "first"));
            Assert.True(DBOperation.AddMainSetting(Year, 27, "second"));

            // The W print material gives two basic codes, and the single GradeSetting row stores
            // them as BasicDataCode and BasicDataCode2.
            Assert.Equal(2, codes.Length);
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
            // GetMainnSetting returns an array whose items 1 and 2 hold the prefecture and the
            // send code, here the values from the second call.
            Assert.Equal((27, "second"), ((int)DBOperation.GetMainnSetting()[1], (string)DBOperation.GetMainnSetting()[2]));
        }

        [Fact]
        public void InitalizeGradeSettingAgainReplacesTheSettingAndDropsTheOldAnswers()
        {
            using var dir = new TestDirectory(withAppData: true);
            var db = AppMainManeger.CreateInstance(dir.Path + "/");
            Init(1, "数学", "学習の達成", out var first);
            // An answer is stored under the first front print so that the second registration can
            // be seen to delete it.
            var front = DBOperation.GetPrintCodeFromBasicCode(first[0], 1)[0];
            DBOperation.UpdateOrInsertQuestionData(new PrintQuestionData { PrintCode = front, StudentId = 1, AttributeNo = 4, Judgment = "〇" });

            // Registering the same grade and subject again returns 1 and still leaves a single
            // GradeSetting, now with the new material.
            Assert.Equal(1, Init(1, "数学", "Wプリント(確認プリントなし)", out var second));

            Assert.Equal("Wプリント(確認プリントなし)", db.GetList<GradeSetting>().Single().Material);
            Assert.Empty(db.GetList<PrintQuestionData>());
            Assert.Equal(2, db.GetList<PrintSetting>(new PrintSetting { BasicDataCode = second[0] }).Count);
        }

        [Fact]
        public void InitalizeGradeSettingRollsBackWhenAUnitHasNoPrints()
        {
            using var dir = new TestDirectory(withAppData: true);
            var db = AppMainManeger.CreateInstance(dir.Path + "/");
            var science = DBOperation.FindBasicCode(Year, 2, "学習の達成", "理科", "標準理科")[0];
            // Removing unit 2 of grade-2 science from the app data leaves that unit with no
            // prints. Init must then fail with -1 and keep no settings.
            AppDataManeger.GetInstance().ExecuteQuery($"delete from BasicDataUnitInfo where UnitOrder = 2 and BasicDataCode = '{science}'");

            Assert.Equal(-1, Init(2, "理科", "学習の達成", out _));

            Assert.Empty(db.GetList<GradeSetting>());
            Assert.Empty(db.GetList<PrintSetting>());
            Assert.Empty(db.GetList<RatingBaseSetting>());
            // The failed registration let go of its transaction, so the next one can start.
            Assert.Equal(1, Init(1, "数学", "学習の達成", out _));
        }

        [Fact]
        public void RosterReadsGiveClassNamesAndStudentsInOrder()
        {
            using var dir = new TestDirectory();
            var db = AppMainManeger.CreateInstance(dir.Path + "/");
            db.Insert(new ClassSetting { Grade = 1, Max = 2, Type = 1 });
            db.Insert(new ClassName { Grade = 1, Class = 1, Name = "A組" });
            // A name of one space reads back as an empty string, and GetClassName falls back to
            // the class number for it.
            db.Insert(new ClassName { Grade = 1, Class = 2, Name = " " });
            db.Insert(new Student { Grade = 1, Class = 1, No = 2, Gender = 2, Name = "花子" });
            db.Insert(new Student { Grade = 1, Class = 1, No = 3, Gender = 1, Name = "太郎" });
            db.Insert(new Student { Grade = 1, Class = 1, No = 1, Gender = 2, Name = "桜" });

            Assert.Equal((2, 1), (DBOperation.GetClassSettingInfo(1).Single().Max, DBOperation.GetClassSettingInfo(1).Single().RosterType));
            Assert.Equal(new[] { "A組", "" }, DBOperation.GetAllClassName(1));
            // A blank name reads as the class number.
            Assert.Equal("2", DBOperation.GetClassName(1, 2));
            Assert.Equal(1, DBOperation.GetClassNoFromClassName(1, "A組"));
            // The highest attendance number in A組 is 3, even though the students were inserted out
            // of order.
            Assert.Equal(3, DBOperation.GetMaxAttendenceNo(1, "A組"));
            // By gender (boys first), or by number.
            Assert.Equal(new[] { "太郎", "桜", "花子" }, DBOperation.GetStudentList(1, 1).Select(s => s.Name));
            Assert.Equal(new[] { "桜", "花子", "太郎" }, DBOperation.GetStudentList(1, 1, false).Select(s => s.Name));
        }

        [Fact]
        public void SelectedSubjectIsSavedAndReadBack()
        {
            using var dir = new TestDirectory();
            var subject = new SelectedSubjectInformation();
            Assert.Equal(0, subject.Get());
            // The value packs subject × 10 + grade, as the 52 below shows, so 31 is subject 3,
            // grade 1.
            subject.Save(31);
            Assert.Equal(31, subject.Get());
            // Subject 6 is out of range and reads as nothing chosen.
            subject.Save(61);
            Assert.Equal(0, subject.Get());
        }

        [Fact]
        public void ChosenSubjectAndGradeTakeTheStoredMaterial()
        {
            using var dir = new TestDirectory(withAppData: true);
            AppMainManeger.CreateInstance(dir.Path + "/");
            Init(2, "英語", "Wプリント(確認プリントあり)", out var codes);
            var model = CurrentTargetModel.Instance;

            // 52 = 英語 (5) grade 2. Grade 1 has no material, which sends the user to the wizard.
            Assert.True(DBOperation.CheckExistenceOfTeachingMaterials(Year, 52));
            Assert.False(DBOperation.CheckExistenceOfTeachingMaterials(Year, 51));
            // The stored label gives the material type the top screen shows; none reads as 0 (shown as ??).
            Assert.Equal(3, Utility.GetTeachingMaterialType(DBOperation.GetTeachingMarerial(Year, 52)));
            Assert.Equal(0, Utility.GetTeachingMaterialType(DBOperation.GetTeachingMarerial(Year, 51)));
            Assert.True(model.SetInfo(2, 5));

            // SetInfo takes grade, then subject, and loads the registered material: the W print
            // with confirm prints, both codes from Init, and the 標準英語 textbook.
            Assert.Equal((Materials.TYPE.WP, true, codes[0], codes[1], "標準英語"), (model.Material, model.WPKakunin, model.BasicDataCode, model.BasicDataCode2, model.TextBook));
            Assert.Equal("英語2年", model.SubjectString + model.GradeString);
            // An invalid grade keeps the current values.
            Assert.False(model.SetInfo(4, 5));
            Assert.Equal(2, model.Grade);
        }
    }
}
