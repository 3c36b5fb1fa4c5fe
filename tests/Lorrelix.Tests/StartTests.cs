/*
 * Tests the start of the program: DisplayControlInfo.GetInfo with and without a saved AppConfig,
 * the saved start-up screen, replacement of the reference data by AppDataNew.db, statistics
 * sending and the version check. The last two run against local stub servers on a port from
 * FreePort, and each server is disposed at the end of its using block. Static state is cleared
 * through ResetStart after every test, and the two GetInfo tests also clear it before they run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Lorrelix.Model;
using Lorrelix.View.MainT.VersionCheck;
using SQliteDatabase;
using Xunit;

namespace Lorrelix.Tests
{
    /// <summary>
    /// The start: reading the settings; statistics sending and the version check against their
    /// replacement servers in stubs/, started here on 127.0.0.1 with a free port and stopped at the end.
    /// </summary>
    public class StartTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test and disposes it afterwards, so every test
        /// ends with ResetStart.
        /// </summary>
        public void Dispose() => ResetStart();

        private static int FreePort()
        {
            // Port 0 lets the operating system pick a free loopback port; the listener is stopped
            // so that the stub server can bind to that port.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void ScoreStatisticsSendsTheAnswerRatesAndStoresTheAverages()
        {
            using var dir = new TestDirectory(withAppData: true);
            var main = AppMainManeger.CreateInstance(dir.Path + "/");
            var codes = DBOperation.FindBasicCode(2023, 1, "学習の達成", "数学", "標準数学");
            DBInitalize.InitalizeGradeSetting(2023, 1, "数学", "学習の達成", "標準数学", codes, Lorrelix.Common.Const.SocialStudeisType.PAI, 0, 0, "", "");
            // The front print code of the first basic code, under which the answers below are
            // stored.
            var front = DBOperation.GetPrintCodeFromBasicCode(codes[0], 1)[0];
            // Attribute 1 is the class box and is not counted; 4 and 5 are 〇× questions worth 10
            // (知), 6 a written one worth 20 (思) and 7 a choice (主).
            foreach (var (student, attr, judgment, part) in new[] {
                (1, 1, "1", 0), (1, 4, "〇", 0), (2, 4, "×", 0), (1, 5, "〇", 0), (2, 5, "〇", 0),
                (1, 6, "", 15), (2, 6, "", 5), (1, 7, "A", 0), (2, 7, "B", 0) })
            {
                main.Insert(new PrintQuestionData { PrintCode = front, StudentId = student, AttributeNo = attr, Judgment = judgment, PartScore = part });
            }
            var results = new List<bool>();
            // Records each send result in order, so the two Exec calls can be told apart.
            EventHandler<ScoreStatistics.SendResultArgs> done = (s, a) => results.Add(a.result);
            var config = AppConfig.GetInstance();
            // AppConfig is a single shared instance, so the real URL is saved here and put back in
            // the finally block.
            string address = config.StatisticsUrl;
            int port = FreePort();
            ScoreStatistics.Instance.SendComplete += done;
            try
            {
                using var server = new StatisticsServer.Server(port, Path.Combine(dir.Path, "server"));
                config.StatisticsUrl = $"http://127.0.0.1:{port}/API/upload.php";
                // Without a main setting nothing is sent.
                ScoreStatistics.Instance.Exec();
                DBOperation.AddMainSetting(2023, 13, "school");
                // The second call comes after a main setting is added and should report success.
                ScoreStatistics.Instance.Exec();
            }
            finally
            {
                ScoreStatistics.Instance.SendComplete -= done;
                config.StatisticsUrl = address;
            }

            Assert.Equal(new[] { false, true }, results);
            // The server answers with the one upload it holds: unit average 25, question rates
            // 50/100/50, viewpoint rates 知 75, 思 50, A/B/C 50/50/0.
            var rows = main.GetList<ExtStatistics>().Where(r => r.Prefecture == 13 && r.PrintCode == front.Replace("-", ""))
                .OrderBy(r => r.Type).ThenBy(r => r.Number).Select(r => $"{r.Type}:{r.Number}={r.Value}");
            // The expected 25 is the mean of the two students' totals: 35 (10 + 10 + 15) and 15 (0
            // + 10 + 5).
            Assert.Equal(new[] { "0:0=25", "1:1=50", "1:2=100", "1:3=50", "2:0=75", "2:1=50", "2:2=50", "2:3=50", "2:4=0" }, rows);
        }

        [Fact]
        public async Task VersionCheckFindsANewerVersionAndNoneWhenTheyMatch()
        {
            using var dir = new TestDirectory();
            // The version file lists 1.2.0 under the key "2023".
            File.WriteAllText(Path.Combine(dir.Path, "version.json"),
                "{\"2023\":{\"Version\":\"1.2.0\",\"DownloadUrl\":\"http://127.0.0.1/update.zip\",\"Message\":\"\"}}");
            int port = FreePort();
            using (new UpdateServer.Server(port, dir.Path))
            {
                string url = $"http://127.0.0.1:{port}/version.json";
                // An older current version reports a newer one, and an equal version reports none.
                Assert.True(await Check("1.1.5", url));
                Assert.False(await Check("1.2.0", url));
            }
        }

        private static Task<bool> Check(string current, string url)
        {
            // The callback completes the task; TrySetResult ignores any call after the first.
            var result = new TaskCompletionSource<bool>();
            // The constructor stores the (null) parent Window, a WPF type that does not load on Linux;
            // ExecuteNoWindow itself needs no WPF, so the checker is made without it.
            var checker = (VersionChecker)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(VersionChecker));
            checker.ExecuteNoWindow(current, url, isNew => result.TrySetResult(isNew));
            // WaitAsync fails with a TimeoutException if the callback has not come within 30
            // seconds.
            return result.Task.WaitAsync(TimeSpan.FromSeconds(30));
        }

        /// <summary>
        /// DisplayControlInfo and AppMainManeger are process-wide; each run of the start begins
        /// with nothing loaded.
        /// </summary>
        private static void ResetStart()
        {
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
            // Clears the loaded-config flag and ExistenceOfAppConfig, then drops the stored
            // AppMainManeger so the next start creates a new one.
            typeof(DisplayControlInfo).GetField("_loadAppConfig", flags).SetValue(null, false);
            typeof(DisplayControlInfo).GetProperty(nameof(DisplayControlInfo.ExistenceOfAppConfig)).SetValue(DisplayControlInfo.GetInstance(), false);
            typeof(AppMainManeger).GetField("_instance", flags).SetValue(null, null);
        }

        [Fact]
        public void GetInfoWithoutAppConfigTakesTheFirstRunPath()
        {
            using var dir = new TestDirectory();
            ResetStart();

            DisplayControlInfo.GetInfo(false);

            Assert.False(DisplayControlInfo.GetInstance().ExistenceOfAppConfig);
        }

        [Fact]
        public void GetInfoWithAppConfigOpensItsDatabase()
        {
            using var dir = new TestDirectory();
            ResetStart();
            // The trailing slash is kept, because SaveDestinationFolder is later compared with
            // this exact string.
            var data = Path.Combine(dir.Path, "data") + "/";
            Directory.CreateDirectory(data);
            var config = AppConfig.GetInstance();
            config.DataPath = data;
            config.SendFlag = true;
            config.SchoolAffairs = 7;
            // Saving writes the settings that GetInfo reads next.
            config.Save();

            DisplayControlInfo.GetInfo(false);

            var info = DisplayControlInfo.GetInstance();
            Assert.True(info.ExistenceOfAppConfig);
            Assert.True(File.Exists(Path.Combine(data, "AppMain.db")));
            // The new database has the 26 tables and DBVersion, the change-time triggers and the current version.
            var db = AppMainManeger.GetInstance();
            // sqlite_sequence is SQLite's own table for AUTOINCREMENT counters, so it is left out
            // of the count.
            Assert.Equal(27, db.ExecuteReader("select name from sqlite_master where type = 'table' and name <> 'sqlite_sequence'").Count);
            Assert.Equal(50, db.ExecuteReader("select name from sqlite_master where type = 'trigger'").Count);
            Assert.Equal(AppMainManeger.VERSION, db.GetList<SQLiteWrapper.DBVersion>().Single().Version);
            Assert.Equal(data, info.SaveDestinationFolder);
            Assert.True(info.SendEnable);
            // A stored school-affairs value outside 0..3 is read as 0.
            Assert.Equal(0, (int)info.SchoolAffairs);
        }

        [Fact]
        public void StartUpScreenIsSavedAndOtherContentReadsAsUndefined()
        {
            using var dir = new TestDirectory();
            var info = new StartUpScreenInformation();
            // With nothing saved yet, Get returns Undefined.
            Assert.Equal(DisplayControlInfo.Screen.Undefined, info.Get());
            info.Save(DisplayControlInfo.Screen.SubjectSelection);
            Assert.Equal(DisplayControlInfo.Screen.SubjectSelection, info.Get());
            // Only "1" and "2" are read; a trailing newline is not.
            File.WriteAllText(info.GetFileName(), "2\n");
            Assert.Equal(DisplayControlInfo.Screen.Undefined, info.Get());
        }

        [Fact]
        public void AppDataNewReplacesTheReferenceDataWhenTheMainDatabaseOpens()
        {
            using var dir = new TestDirectory(withAppData: true);
            // These relative paths resolve against the current directory, where the reference
            // database is found.
            File.Copy("AppData.db", "AppDataNew.db");
            using (var con = new System.Data.SQLite.SQLiteConnection("Data Source=AppDataNew.db"))
            {
                con.Open();
                using var cmd = new System.Data.SQLite.SQLiteCommand("update AppData set SupportUrl = 'http://127.0.0.1/new/'", con);
                cmd.ExecuteNonQuery();
            }
            // Releases pooled connections that could keep AppDataNew.db open while it is being
            // replaced.
            System.Data.SQLite.SQLiteConnection.ClearAllPools();

            AppMainManeger.CreateInstance(dir.Path + "/");

            // After the swap, the new file no longer exists and its changed SupportUrl is what the
            // reference data returns.
            Assert.False(File.Exists("AppDataNew.db"));
            Assert.Equal("http://127.0.0.1/new/", DBOperation.GetAppDataSetting().SupportUrl);
        }
    }
}
