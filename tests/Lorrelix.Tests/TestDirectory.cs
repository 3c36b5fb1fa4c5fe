using System;
using System.Globalization;
using System.IO;
using Xunit;

// The app reads AppConfig.dat, AppData.db and AppMain.db from the current directory and keeps
// its databases as singletons, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lorrelix.Tests
{
    /// <summary>
    /// An empty folder made the current directory and HOME (where the app keeps its Documents
    /// files) for one test, under the app's own ja-JP culture whatever the machine's; the shipped
    /// AppData.db is copied in when asked for.
    /// </summary>
    public sealed class TestDirectory : IDisposable
    {
        private readonly string previous = Directory.GetCurrentDirectory();
        private readonly string home = Environment.GetEnvironmentVariable("HOME");
        private readonly CultureInfo culture = CultureInfo.CurrentCulture;
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "lorrelix-" + Guid.NewGuid().ToString("N"));

        public TestDirectory(bool withAppData = false)
        {
            Directory.CreateDirectory(Path);
            if (withAppData)
            {
                File.Copy(System.IO.Path.Combine(AppContext.BaseDirectory, "AppData.db"), System.IO.Path.Combine(Path, "AppData.db"));
            }
            Directory.SetCurrentDirectory(Path);
            Environment.SetEnvironmentVariable("HOME", Path);
            CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("ja-JP");
            SQliteDatabase.AppDataManeger.CreateInstance(null);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(previous);
            Environment.SetEnvironmentVariable("HOME", home);
            CultureInfo.CurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = null;
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }
}
