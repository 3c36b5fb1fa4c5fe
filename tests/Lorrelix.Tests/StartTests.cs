using System;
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
        public void Dispose() => ResetStart();

        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void ScoreStatisticsSendsThePrintsAndStoresTheAverages()
        {
            using var dir = new TestDirectory();
            var main = AppMainManeger.CreateInstance(dir.Path + "/");
            main.Insert(new MainSetting { Year = 2023, Prefecture = 13, SendCode = "me" });
            main.Insert(new PrintSetting { BasicDataCode = "B", PrintCodeFront = "P-1", PrintCodeBack = "", Grade = 1, Subject = 3, UnitOrderDefault = 1 });
            var data = AppDataManeger.GetInstance();
            data.Insert(new PrintInfoAttribute { PrintCode = "P-1", AttributeNo = 4, Type = "x", View = "知", Score = "2" });
            data.Insert(new PrintInfoAttribute { PrintCode = "P-1", AttributeNo = 5, Type = "x", View = "思", Score = "3" });
            foreach (var (student, attr, judgment) in new[] { (1, 4, "〇"), (2, 4, "×"), (1, 5, "〇"), (2, 5, "〇") })
            {
                main.Insert(new PrintQuestionData { PrintCode = "P-1", StudentId = student, AttributeNo = attr, Judgment = judgment });
            }
            // The server already holds another school of the same prefecture.
            var store = Path.Combine(dir.Path, "server");
            Directory.CreateDirectory(store);
            File.WriteAllText(Path.Combine(store, "uploads.json"),
                "[{\"userId\":\"other\",\"prefecture\":\"東京都\",\"year\":2023,\"printData\":[{\"printCode\":\"P1\",\"studentNum\":2," +
                "\"unitAverage\":8,\"questionRate\":[100,50],\"perspectiveRate\":[100,50,0,0,0]}]}]");

            int port = FreePort();
            var config = AppConfig.GetInstance();
            string address = config.StatisticsUrl;
            bool? sent = null;
            EventHandler<ScoreStatistics.SendResultArgs> done = (s, a) => sent = a.result;
            using (new StatisticsServer.Server(port, store))
            {
                config.StatisticsUrl = $"http://127.0.0.1:{port}/API/upload.php";
                ScoreStatistics.Instance.SendComplete += done;
                try
                {
                    ScoreStatistics.Instance.Exec();
                }
                finally
                {
                    ScoreStatistics.Instance.SendComplete -= done;
                    config.StatisticsUrl = address;
                }
            }

            Assert.True(sent);
            Assert.Contains("\"me\"", File.ReadAllText(Path.Combine(store, "uploads.json")));
            // Own print: 2 of 2 points and 6 of 6, 2 pupils -> average 4, rates 50/100. Held: 8, 100/50.
            var rows = main.GetList<ExtStatistics>().Where(r => r.Prefecture == 13 && r.PrintCode == "P1")
                .OrderBy(r => r.Type).ThenBy(r => r.Number).Select(r => $"{r.Type}:{r.Number}={r.Value}");
            Assert.Equal(new[] { "0:0=6", "1:1=75", "1:2=75", "2:0=75", "2:1=75", "2:2=0", "2:3=0", "2:4=0" }, rows);
        }

        [Fact]
        public async Task VersionCheckFindsANewerVersionAndNoneWhenTheyMatch()
        {
            using var dir = new TestDirectory();
            File.WriteAllText(Path.Combine(dir.Path, "version.json"),
                "{\"2023\":{\"Version\":\"1.2.0\",\"DownloadUrl\":\"http://127.0.0.1/update.zip\",\"Message\":\"\"}}");
            int port = FreePort();
            using (new UpdateServer.Server(port, dir.Path))
            {
                string url = $"http://127.0.0.1:{port}/version.json";
                Assert.True(await Check("1.1.5", url));
                Assert.False(await Check("1.2.0", url));
            }
        }

        private static Task<bool> Check(string current, string url)
        {
            var result = new TaskCompletionSource<bool>();
            // The constructor stores the (null) parent Window, a WPF type that does not load on Linux;
            // ExecuteNoWindow itself needs no WPF, so the checker is made without it.
            var checker = (VersionChecker)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(VersionChecker));
            checker.ExecuteNoWindow(current, url, isNew => result.TrySetResult(isNew));
            return result.Task.WaitAsync(TimeSpan.FromSeconds(30));
        }

        /// <summary>
        /// DisplayControlInfo and AppMainManeger are process-wide; each run of the start begins
        /// with nothing loaded.
        /// </summary>
        private static void ResetStart()
        {
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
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
            var data = Path.Combine(dir.Path, "data") + "/";
            Directory.CreateDirectory(data);
            var config = AppConfig.GetInstance();
            config.DataPath = data;
            config.SendFlag = true;
            config.SchoolAffairs = 7;
            config.Save();

            DisplayControlInfo.GetInfo(false);

            var info = DisplayControlInfo.GetInstance();
            Assert.True(info.ExistenceOfAppConfig);
            Assert.True(File.Exists(Path.Combine(data, "AppMain.db")));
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
            File.Copy("AppData.db", "AppDataNew.db");
            using (var con = new System.Data.SQLite.SQLiteConnection("Data Source=AppDataNew.db"))
            {
                con.Open();
                using var cmd = new System.Data.SQLite.SQLiteCommand("update AppData set SupportUrl = 'http://127.0.0.1/new/'", con);
                cmd.ExecuteNonQuery();
            }
            System.Data.SQLite.SQLiteConnection.ClearAllPools();

            AppMainManeger.CreateInstance(dir.Path + "/");

            Assert.False(File.Exists("AppDataNew.db"));
            Assert.Equal("http://127.0.0.1/new/", DBOperation.GetAppDataSetting().SupportUrl);
        }

        [Fact]
        public void TheStoredMaterialNameGivesTheMaterialTypeTheTopScreenShows()
        {
            using var dir = new TestDirectory(withAppData: true);
            AppMainManeger.CreateInstance(dir.Path + "/");
            // The wizard stores the confirm page's label as GradeSetting.Material.
            var codes = DBOperation.FindBasicCode(2023, 2, "Wプリント(確認プリントあり)", "英語", "標準英語");
            Assert.Equal(1, DBInitalize.InitalizeGradeSetting(2023, 2, "英語", "Wプリント(確認プリントあり)", "標準英語", codes,
                Lorrelix.Common.Const.SocialStudeisType.PAI, 0, 0, "", ""));

            Assert.Equal(3, Utility.GetTeachingMaterialType(DBOperation.GetTeachingMarerial(2023, 52)));
            // A grade without material reads as none (shown as ??).
            Assert.Equal(0, Utility.GetTeachingMaterialType(DBOperation.GetTeachingMarerial(2023, 51)));
        }
    }
}
