using System.IO;
using System.Linq;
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
            db.ExecuteQuery("insert into EvaluationData (Grade, Subject, StudentId) values (1, 3, 7)");
            db.ExecuteQuery("update DBVersion set Version = '1.0.5'");

            db = AppMainManeger.CreateInstance(dir.Path + "/");

            // 1.0.5 -> 1.0.6 rebuilds EvaluationData without its rows.
            Assert.Empty(db.ExecuteReader("select * from EvaluationData"));
            Assert.Equal(AppMainManeger.VERSION, db.GetList<SQLiteWrapper.DBVersion>().Single().Version);
        }

        [Fact]
        public void TriggerStampsLastModified()
        {
            using var dir = new TestDirectory();
            var db = AppMainManeger.CreateInstance(dir.Path + "/");
            db.ExecuteQuery("insert into Student (Grade, Class, No, Gender, Name) values (1, 1, 1, 1, 'a')");
            db.ExecuteQuery("update DBVersion set LastModified = ''");
            db.ExecuteQuery("update Student set Name = 'b'");

            Assert.NotEqual("", db.GetList<SQLiteWrapper.DBVersion>().Single().LastModified);
        }

        [Fact]
        public void LogSetUnitTestSendsMessagesToItsFile()
        {
            FenteRix.Log.SetUnitTest();
            FenteRix.Log.Info("unit test message {0}", 42);
            NLog.LogManager.Flush();

            Assert.Contains("unit test message 42", File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "UnitTest.log")));
        }
    }
}
