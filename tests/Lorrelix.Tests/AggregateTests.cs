/*
 * Builds one print, P-01, in the app data store, and a roster with answers and prefecture figures
 * in a main database under a fresh test folder, then checks what SubQuestionSpreadsheetInput
 * derives from them. Every test runs Setup first and then calls, in order, the constructor with an
 * aggregate type, a MakeHeaderInfo method for the print, and Aggregate. The header call fixes
 * which attributes become columns, and Aggregate fills the row, person-count, average and
 * prefecture arrays from those columns. The expected values are worked out by hand from Setup's
 * data.
 */
using System.Linq;
using Lorrelix.View;
using Lorrelix.View.SubT2.SubQuestionSpreadsheet;
using SQliteDatabase;
using Xunit;

namespace Lorrelix.Tests
{
    /// <summary>
    /// 小問集計：SubQuestionSpreadsheetInput が PrintInfoAttribute と PrintQuestionData から集計する
    /// </summary>
    public class AggregateTests
    {
        private const string Print = "P-01";

        // 属性 4,5：正誤(知/思 各2点、大問1)、6+7：記述 10点＋2桁目(p2)（思、大問2）、8：主体的態度(s)、9：無効(n2)、3：氏名欄
        private static void Setup(TestDirectory dir)
        {
            // Attributes go to the app data store, while the roster, answers and prefecture
            // figures go to the main database created below; the aggregation reads both.
            var data = AppDataManeger.GetInstance();
            void Attr(int no, string type, string view, string score, string large) =>
                data.Insert(new PrintInfoAttribute { PrintCode = Print, AttributeNo = no, Type = type, View = view, Score = score, LargeQuestion = large, MiddleQuestion = "", SmallQuestion = no.ToString() });
            Attr(3, "x", "知", "5", "0");
            Attr(4, "x", "知", "2", "1");
            Attr(5, "x", "思", "2", "1");
            Attr(6, "p", "思", "10", "2");
            Attr(7, "p2", "思", "", "2");
            Attr(8, "s", "主", "", "3");
            Attr(9, "n2", "知", "4", "3");

            var main = AppMainManeger.CreateInstance(dir.Path + "/");
            main.Insert(new MainSetting { Year = 2023, Prefecture = 13, SendCode = "x" });
            main.Insert(new ClassSetting { Grade = 1, Max = 2, Type = 0 });
            main.Insert(new ClassName { Grade = 1, Class = 1, Name = "1組" });
            main.Insert(new ClassName { Grade = 1, Class = 2, Name = "2組" });
            int Student(int cls, int no, int gender, string name)
            {
                main.Insert(new Student { Grade = 1, Class = cls, No = no, Gender = gender, Name = name });
                // The id is assigned on insert, so the row is read back by grade, class and number
                // to get the id the answers refer to.
                return main.GetList(new Student { Grade = 1, Class = cls, No = no }).Single().StudentId.Value;
            }
            // Judgment carries 〇/× for the x items and A/B/C for the s item. The p and p2 items
            // carry PartScore instead and leave Judgment null.
            void Result(int id, int attr, string judge, int? part = null) =>
                main.Insert(new PrintQuestionData { PrintCode = Print, StudentId = id, AttributeNo = attr, Judgment = judge, PartScore = part });

            int a = Student(1, 1, 1, "A");
            int b = Student(1, 2, 2, "B");
            Student(1, 3, 1, "C"); // 受けていない
            int d = Student(2, 1, 2, "D");
            Result(a, 4, "〇"); Result(a, 5, "〇"); Result(a, 6, null, 1); Result(a, 7, null, 0); Result(a, 8, "A"); // 記述 1,0 → 10
            Result(b, 4, "×"); Result(b, 5, "〇"); Result(b, 6, null, 4); Result(b, 8, "B");                        // 記述 4
            Result(d, 4, "〇"); Result(d, 5, "×"); Result(d, 8, "A");                                                 // 記述 未記入 → 0

            // 都道府県平均（PrintCode はハイフンなしで保存される）
            void Ext(int type, int number, string value) =>
                main.Insert(new ExtStatistics { Prefecture = 13, PrintCode = "P01", Type = type, Number = number, Value = value });
            // As the asserts below read them, type 0 number 0 is the unit average and type 1
            // numbers 1 to 3 are the small-question rates. Type 2 has only numbers 0 and 1, so
            // nothing is stored for number 2.
            Ext(0, 0, "9.5");
            Ext(1, 1, "80"); Ext(1, 2, "60"); Ext(1, 3, "40");
            Ext(2, 0, "80"); Ext(2, 1, "45");
        }

        [Fact]
        public void ClassAggregationGivesMarksRatesPersonsAndPrefecture()
        {
            using var dir = new TestDirectory();
            Setup(dir);
            var input = new SubQuestionSpreadsheetInput(AggregateType.Class);
            input.SetFace(FACE_TYPE.FRONT);
            input.MakeHeaderInfoForGakusyuu(Print);
            input.Aggregate(1, "1組");

            // 見出し：小問は x/p の3つ、大問は2つ（配点 4 と 10）、満点14
            Assert.Equal(new[] { 4, 5, 6 }, input.SubSubQuestionAttrInfo.Select(s => s.AttributeNo));
            Assert.Equal(new[] { "4", "10" }, input.LargeLargeQuestionAttrInfo.Select(s => s.Score));
            Assert.Equal("14", input.ScoreScoreAttrInfo.Single().Score);
            // Viewpoint 知 counts only attribute 4, worth 2, since attributes 3 and 9 are not
            // columns. 思 counts attributes 5 and 6, 2 + 10 = 12.
            Assert.Equal(new[] { "2", "12" }, input.ViewViewpointAttrInfo.Take(2).Select(s => s.Score));

            // 児童生徒の行：未受験の C も並ぶ
            Assert.Equal(new[] { "A", "B", "C" }, input.SubViewPointRowData.Select(s => s.Name));
            Assert.Equal(new[] { "〇", "〇", "〇" }, input.SubViewPointRowData[0].Data);
            Assert.Equal(new[] { "×", "〇", "△" }, input.SubViewPointRowData[1].Data);
            // A scores 2 + 2 + 10 = 14, because the part scores 1 and 0 of attributes 6 and 7 read
            // as 10. B scores 0 + 2 + 4 = 6. C has no answers and shows "-".
            Assert.Equal(new[] { "14" }, input.ScoreViewPointRowData[0].Data);
            Assert.Equal(new[] { "6" }, input.ScoreViewPointRowData[1].Data);
            Assert.Equal(new[] { "-" }, input.ScoreViewPointRowData[2].Data);
            // For B by large question, 2 of 4 is 50 and 4 of 10 is 40. By viewpoint, 知 is 0 of 2,
            // so 0, and 思 is 6 of 12, so 50; the stored 主体 grade B follows.
            Assert.Equal(new[] { "50", "40" }, input.LargeViewPointRowData[1].Data);
            Assert.Equal(new[] { "0", "50", "B" }, input.ViewViewPointRowData[1].Data);

            // 人数：小問3（記述）は A が〇、B が△
            Assert.Equal(1, input.SubNumberOfPersonsMaru[2]);
            Assert.Equal(1, input.SubNumberOfPersonsSankaku[2]);
            Assert.Equal(1, input.ViewNumberOfPersonsMaru[2]);   // 主体的態度 A
            Assert.Equal(1, input.ViewNumberOfPersonsSankaku[2]); // 主体的態度 B

            // クラス平均と学校（学年）平均：D の記述は未記入で0点
            Assert.Equal(new[] { 50.0, 100.0, 70.0 }, input.SubAverageScoreRateClass);
            Assert.Equal(new[] { 100.0 * 2 / 3, 100.0 * 2 / 3, 100.0 * 14 / 30 }, input.SubAverageScoreRateSchool);
            // The score average is the mean raw mark, (14 + 6) / 2 = 10, not a rate. The 主体 share
            // is 50 because one of the two who sat, A, has grade A.
            Assert.Equal(10.0, input.ScoreAverageScoreRateClass.Single());
            Assert.Equal(50.0, input.ViewAverageScoreRateClass[2]);  // A の割合

            // 都道府県：小問は番号順、大問は配点で重み付け、得点は単元平均
            Assert.Equal(new[] { 80.0, 60.0, 40.0 }, input.SubAverageScoreRatePrefecture);
            // Large question 1 weights small questions 1 and 2 by their 2 marks each: (80 × 2 + 60
            // × 2) / 4 = 70. With no type 2 value numbered 2, the 主体 entry comes back as -1.
            Assert.Equal(70.0, input.LargeAverageScoreRatePrefecture[0]);
            Assert.Equal(9.5, input.ScoreAverageScoreRatePrefecture.Single());
            Assert.Equal(-1.0, input.ViewAverageScoreRatePrefecture[2]);
            // The bar graph entry for attribute 6 carries the same 70 as
            // SubAverageScoreRateClass[2].
            Assert.Equal(70.0, input.SubBarGraphInfos[2].ClassScoreRate);
        }

        [Fact]
        public void GradeAggregationGivesOneRowPerClass()
        {
            using var dir = new TestDirectory();
            Setup(dir);
            var input = new SubQuestionSpreadsheetInput(AggregateType.College);
            input.MakeHeaderInfoForWprint(Print, "");
            // Grade aggregation takes only the grade and gives one row per class instead of one
            // per student, and it leaves the class average arrays empty.
            input.Aggregate(1);

            Assert.Equal(new[] { "1組", "2組" }, input.SubViewPointRowDataClass.Select(s => s.ClassName));
            // Class 2 holds only D, so attribute 4 (〇) is 100, attribute 5 (×) is 0, and the
            // unanswered attribute 6 is 0. Class 1's mark is the mean of A's 14 and B's 6.
            Assert.Equal(new[] { "100", "0", "0" }, input.SubViewPointRowDataClass[1].Data);
            Assert.Equal(new[] { "10" }, input.ScoreViewPointRowDataClass[0].Data);
            // 知、思、A/B/C の割合（整数）
            Assert.Equal(new[] { "100", "0", "100", "0", "0" }, input.ViewViewPointRowDataClass[1].Data);
            Assert.Equal(100.0 * 2 / 3, input.ViewBarGraphInfosForGroup[2].SubjectSchool, 6);
            Assert.Empty(input.SubAverageScoreRateClass);
        }

        [Fact]
        public void PrintWithoutAttributesGivesEmptyHeader()
        {
            using var dir = new TestDirectory();
            Setup(dir);
            var input = new SubQuestionSpreadsheetInput(AggregateType.Class);
            // A print code with no attributes gives no header columns, yet the student rows are
            // still filled from class 1's roster of three.
            input.MakeHeaderInfoForGakusyuu("NONE");
            input.Aggregate(1, "1組");

            Assert.Empty(input.SubSubQuestionAttrInfo);
            Assert.Empty(input.ScoreScoreAttrInfo);
            Assert.Equal(3, input.SubViewPointRowData.Count);
        }
    }
}
