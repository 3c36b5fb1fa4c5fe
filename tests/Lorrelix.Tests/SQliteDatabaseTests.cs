/*
 * Tests the database layer: the upgrade steps that run when a database with a lowered DBVersion is
 * opened again, a trigger that stamps the change time, and logging into a unit-test file. The
 * upgrade tests build a database, write rows, set an older version string, then call
 * CreateInstance again on the same folder to trigger the steps.
 */
using System.IO;
using System.Linq;
using Lorrelix.Model;
using SQliteDatabase;
using Xunit;

namespace Lorrelix.Tests
{
    public class SQliteDatabaseTests
    {
        [Fact]
        public void OlderVersionRunsTheVersionSteps()
        {
            using var dir = new TestDirectory();
            var db = AppMainManeger.CreateInstance(dir.Path + "/");
            // This row should be gone after the upgrade step rebuilds EvaluationData.
            db.ExecuteQuery("insert into EvaluationData (Grade, Subject, StudentId) values (1, 3, 7)");
            db.ExecuteQuery("update DBVersion set Version = '1.0.5'");

            // Opening again reads the lowered version and runs every step up to the current one.
            db = AppMainManeger.CreateInstance(dir.Path + "/");

            // 1.0.5 -> 1.0.6 rebuilds EvaluationData without its rows.
            Assert.Empty(db.ExecuteReader("select * from EvaluationData"));
            Assert.Equal(AppMainManeger.VERSION, db.GetList<SQLiteWrapper.DBVersion>().Single().Version);
        }

        [Fact]
        public void VersionUpGradesBothSheetsOfAPrintByTheirSum()
        {
            using var dir = new TestDirectory(withAppData: true);
            var db = AppMainManeger.CreateInstance(dir.Path + "/");
            var codes = DBOperation.FindBasicCode(2023, 1, "学習の達成", "数学", "標準数学");
            // Sets up grade 1 from the first basic code found, giving a PrintSetting with front
            // and back print codes.
            DBInitalize.InitalizeGradeSetting(2023, 1, "数学", "学習の達成", "標準数学", codes, Lorrelix.Common.Const.SocialStudeisType.PAI, 0, 0, "", "");
            var print = db.GetList<PrintSetting>(new PrintSetting { BasicDataCode = codes[0] }, "UnitOrder")[0];
            db.Insert(new Student { Grade = 1, Class = 1, No = 1, Gender = 1, Name = "a" });
            int student = (int)db.GetList<Student>().Single().StudentId;
            // Both front knowledge questions (10 each) and the back one (10) are right: 30 of the
            // print's 30 points, above the A boundary 24, though the front alone (20) is not.
            foreach (var (code, attr) in new[] { (print.PrintCodeFront, 4), (print.PrintCodeFront, 5), (print.PrintCodeBack, 4) })
            {
                db.Insert(new PrintQuestionData { PrintCode = code, StudentId = student, AttributeNo = attr, Judgment = "〇" });
            }
            foreach (var surface in new[] { 1, 2 })
            {
                // One row per sheet with score 0, so the 20 and 10 checked below can only come
                // from the upgrade's recalculation.
                db.Insert(new PrintData { Grade = 1, Subject = print.Subject, Semester = print.Semester, Unit = print.UnitOrderDefault, PrintType = 1, StudentId = student, ViewType = 1, Surface = surface, Score = 0 });
            }
            db.ExecuteQuery("update DBVersion set Version = '1.1.0'");

            db = AppMainManeger.CreateInstance(dir.Path + "/");

            // Surface <= 2 keeps just the two sheet rows.
            var rows = db.GetList<PrintData>().Where(r => r.Surface <= 2).OrderBy(r => r.Surface).Select(r => $"{r.Score}{r.ScoreABC}");
            Assert.Equal(new[] { "20A", "10A" }, rows);
        }

        [Fact]
        public void TriggerStampsLastModified()
        {
            using var dir = new TestDirectory();
            var db = AppMainManeger.CreateInstance(dir.Path + "/");
            db.ExecuteQuery("insert into Student (Grade, Class, No, Gender, Name) values (1, 1, 1, 1, 'a')");
            // The stamp is blanked first so a value afterwards can only come from the trigger on
            // the Student update.
            db.ExecuteQuery("update DBVersion set LastModified = ''");
            db.ExecuteQuery("update Student set Name = 'b'");

            Assert.NotEqual("", db.GetList<SQLiteWrapper.DBVersion>().Single().LastModified);
        }

        [Fact]
        public void LogSetUnitTestSendsMessagesToItsFile()
        {
            FenteRix.Log.SetUnitTest();
            FenteRix.Log.Info("unit test message {0}", 42);
            // Flush writes any buffered messages before the file is read.
            NLog.LogManager.Flush();

            Assert.Contains("unit test message 42", File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "UnitTest.log")));
        }
    }
}
