using System.Linq;
using Lorrelix.Common;
using Lorrelix.Model;
using SQliteDatabase;
using Xunit;

namespace Lorrelix.Tests
{
    /// <summary>
    /// The initial setting wizard's social-studies branch: the grade pair its textbook and
    /// confirm pages look the BasicData row up by, and the pair the confirm step stores.
    /// </summary>
    public class DialogsTests
    {
        [Fact]
        public void SocialStudiesLayoutGivesTheGradePairTheConfirmStepStores()
        {
            using var dir = new TestDirectory(withAppData: true);
            var db = AppMainManeger.CreateInstance(dir.Path + "/");
            // π: both books in the same grade; 座布団: one book (second grade 0) until grade 3.
            Assert.Equal((1, 1), Materials.GetSocGrade(1, InitSetupModel.SOC_TYPE.PAI));
            Assert.Equal((1, 0), Materials.GetSocGrade(1, InitSetupModel.SOC_TYPE.ZAB));
            Assert.Equal((3, 3), Materials.GetSocGrade(3, InitSetupModel.SOC_TYPE.ZAB));
            var row = AppDataManeger.GetInstance().GetList<BasicData>(new BasicData { Material = "学習の達成", Subject = "社会" })
                .Single(s => s.Grade == 1 && s.Grade2 == 0);

            Assert.Equal(1, DBInitalize.InitalizeGradeSetting(2023, 1, "社会", "学習の達成", "地理:" + row.Textbook,
                new[] { row.BasicDataCode }, Const.SocialStudeisType.ZAB, 1, 0, row.Textbook, row.Textbook2));

            var grade = db.GetList<GradeSetting>().Single();
            Assert.Equal((row.BasicDataCode, "1", "1", "0", "標準社会"),
                (grade.BasicDataCode, grade.SocialStudeisType, grade.SocialGrade1, grade.SocialGrade2, grade.SocialTextBook1));
        }
    }
}
