using System.Collections.Generic;
using System.Linq;
using Lorrelix.Common;
using Lorrelix.Model;
using SQliteDatabase;
using Xunit;

namespace Lorrelix.Tests
{
    /// <summary>
    /// The initial setting wizard (B1) without its window: the model it fills, the textbook
    /// lookup its textbook page runs against AppData.db, and the writes its confirm step makes;
    /// and the class dialog's result.
    /// </summary>
    public class DialogsTests
    {
        /// <summary>
        /// The textbook page's lookup: textbooks that some BasicData row names for the material
        /// and the subject's grade pair (SettingWindowTextBook.GetCompliantItemSocial).
        /// </summary>
        private static BasicData[] SocialRows(InitSetupModel model, out string[] books)
        {
            (int gr1, int gr2) = Materials.GetSocGrade(model.Grade, model.SocType);
            var rows = AppDataManeger.GetInstance().GetList<BasicData>(new BasicData
            {
                Material = model.MaterialName,
                Subject = SubjectSetting.Instance.GetString(model.Subject, SubjectSetting.STRING_TYPE.NAME)
            }).Where(s => s.Grade == gr1 && s.Grade2 == gr2).ToArray();
            books = AppDataManeger.GetInstance().GetList<TextBookData>(new TextBookData { Subject = model.Subject })
                .Where(b => rows.Any(r => r.Textbook == b.Name)).Select(b => b.Name).ToArray();
            return rows;
        }

        [Fact]
        public void ZabutonFirstGradeOffersOneBookAndTheConfirmStepStoresTheSocialPair()
        {
            using var dir = new TestDirectory(withAppData: true);
            var db = AppMainManeger.CreateInstance(dir.Path + "/");
            // A new model starts on 学習の達成, the material the social branch of DBInitalize keys on.
            var model = new InitSetupModel { Subject = 2, Grade = 1, Year = 2023, SocType = InitSetupModel.SOC_TYPE.ZAB };

            var rows = SocialRows(model, out var books);

            Assert.Equal(new[] { "標準社会" }, books);
            // With one book the second combo is empty and the first book is stored for both;
            // the confirm step matches the row on both names.
            model.SocFirst.BookName = model.SocSecond.BookName = books[0];
            var code = rows.Single(s => s.Textbook == model.SocFirst.BookName && s.Textbook2 == model.SocSecond.BookName).BasicDataCode;
            (int gr1, int gr2) = Materials.GetSocGrade(model.Grade, model.SocType);

            Assert.Equal(1, DBInitalize.InitalizeGradeSetting(model.Year, model.Grade, Utility.GetSubjectString(model.Subject),
                model.MaterialName, "地理:" + books[0], new[] { code }, Const.SocialStudeisType.ZAB, gr1, gr2,
                model.SocFirst.BookName, model.SocSecond.BookName));
            Assert.True(DBOperation.AddMainSetting(model.Year, model.PrefNumber ?? 0, "uuid"));

            var grade = db.GetList<GradeSetting>().Single();
            Assert.Equal((code, "1", "1", "0"), (grade.BasicDataCode, grade.SocialStudeisType, grade.SocialGrade1, grade.SocialGrade2));
            Assert.Equal(0, (int)DBOperation.GetMainnSetting()[1]);
        }

        [Fact]
        public void PaiThirdGradeUsesTheSameGradePairAsZabuton()
        {
            using var dir = new TestDirectory(withAppData: true);
            var pai = new InitSetupModel { Subject = 2, Grade = 3, SocType = InitSetupModel.SOC_TYPE.PAI };
            var zab = new InitSetupModel { Subject = 2, Grade = 3, SocType = InitSetupModel.SOC_TYPE.ZAB };

            // From grade 3 both layouts read history and civics, so both find the same row.
            Assert.Equal(SocialRows(pai, out _).Single().BasicDataCode, SocialRows(zab, out _).Single().BasicDataCode);
        }

        [Fact]
        public void ClassResultJoinsTheChosenClassesWithCommas()
        {
            // The class dialog's answer as the screens store it; no choice gives an empty string.
            Assert.Equal("1,3", new Dialog.ClassResult { ListClassName = new List<string> { "1", "3" } }.GetClassCSV());
            Assert.Equal("", new Dialog.ClassResult { ListClassName = new List<string>() }.GetClassCSV());
        }
    }
}
