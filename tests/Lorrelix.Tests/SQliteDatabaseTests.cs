using System.IO;
using System.Linq;
using SQliteDatabase;
using Xunit;

namespace Lorrelix.Tests
{
    public class SQliteDatabaseTests
    {
        [Fact]
        public void CreateInstanceOnEmptyFolderCreatesTablesAndTriggers()
        {
            using var dir = new TestDirectory();
            var db = AppMainManeger.CreateInstance(dir.Path + "/");

            Assert.True(File.Exists(Path.Combine(dir.Path, "AppMain.db")));
            var tables = db.ExecuteReader("select name from sqlite_master where type='table'").Select(r => (string)r["name"]).ToList();
            Assert.Contains("PrintData", tables);
            Assert.Contains("ExtStatistics", tables);
            Assert.Contains("DBVersion", tables);
            var triggers = db.ExecuteReader("select name from sqlite_master where type='trigger'");
            Assert.Equal(50, triggers.Count);
            Assert.Equal(AppMainManeger.VERSION, db.GetList<SQLiteWrapper.DBVersion>().Single().Version);
        }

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
        public void AppConfigSavesAndLoads()
        {
            using var dir = new TestDirectory();
            var config = AppConfig.GetInstance();
            config.DataPath = "data";
            config.SchoolAffairs = 2;
            config.BackupFlag = true;
            Assert.True(config.Save());

            config.DataPath = "";
            config.SchoolAffairs = 0;
            config.BackupFlag = false;
            Assert.True(config.Load());

            Assert.Equal("data", config.DataPath);
            Assert.Equal(2, config.SchoolAffairs);
            Assert.True(config.BackupFlag);
        }

        [Fact]
        public void AppConfigLoadWithoutFileKeepsValues()
        {
            using var dir = new TestDirectory();
            var config = AppConfig.GetInstance();
            config.DataPath = "kept";

            Assert.False(config.Load());
            Assert.Equal("kept", config.DataPath);
        }

        [Fact]
        public void LogSetUnitTestWritesToItsFile()
        {
            FenteRix.Log.SetUnitTest();
            FenteRix.Log.Info("unit test message {0}", 42);
            NLog.LogManager.Flush();

            string file = Path.Combine(System.AppContext.BaseDirectory, "UnitTest.log");
            Assert.Contains("unit test message 42", File.ReadAllText(file));
        }
    }
}
