// Stands for the statistics server that Lorrelix.Model.ScoreStatistics posts to
// (AppConfig.StatisticsUrl, by default https://statistics.example/API/upload.php), which cannot be had.
// It listens on 127.0.0.1, stores each upload ({userId, prefecture, year, printData:[{printCode,
// studentNum, unitAverage, questionRate[], perspectiveRate[]}]}) in <data folder>/uploads.json and
// answers with the averages of what it holds, in the shape ScoreStaticsAverages reads:
// {statisticalData:[{prefecture, printData:[{printCode, unitAverage, questionRate[], perspectiveRate[]}]}]},
// one entry for the uploader's prefecture and one national entry, values as strings.
// Only the latest upload of each userId counts; averages are weighted by studentNum.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Unicode;

namespace StatisticsServer
{
    public class Upload
    {
        [JsonPropertyName("userId")] public string UserId { get; set; }
        [JsonPropertyName("prefecture")] public string Prefecture { get; set; }
        [JsonPropertyName("year")] public int? Year { get; set; }
        [JsonPropertyName("printData")] public List<UploadPrint> PrintData { get; set; } = new List<UploadPrint>();
    }

    public class UploadPrint
    {
        [JsonPropertyName("printCode")] public string PrintCode { get; set; }
        [JsonPropertyName("studentNum")] public int? StudentNum { get; set; }
        [JsonPropertyName("unitAverage")] public double? UnitAverage { get; set; }
        [JsonPropertyName("questionRate")] public List<double> QuestionRate { get; set; } = new List<double>();
        [JsonPropertyName("perspectiveRate")] public List<double> PerspectiveRate { get; set; } = new List<double>();
    }

    public sealed class Server : IDisposable
    {
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.Create(UnicodeRanges.All) };
        private readonly HttpListener listener = new HttpListener();
        private readonly string store;
        private readonly List<Upload> uploads;

        public Server(int port, string dataFolder)
        {
            Directory.CreateDirectory(dataFolder);
            store = Path.Combine(dataFolder, "uploads.json");
            uploads = File.Exists(store) ? JsonSerializer.Deserialize<List<Upload>>(File.ReadAllText(store)) : new List<Upload>();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            listener.BeginGetContext(OnContext, null);
        }

        private void OnContext(IAsyncResult ar)
        {
            HttpListenerContext ctx;
            try
            {
                ctx = listener.EndGetContext(ar);
                listener.BeginGetContext(OnContext, null);
            }
            catch (Exception) { return; } // stopped
            try
            {
                if (ctx.Request.HttpMethod != "POST") { Reply(ctx, 405, ""); return; }
                string body;
                using (var sr = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = sr.ReadToEnd();
                Upload up;
                try { up = JsonSerializer.Deserialize<Upload>(body); }
                catch (JsonException) { Reply(ctx, 400, ""); return; }
                if (up == null) { Reply(ctx, 400, ""); return; }
                string answer;
                lock (uploads)
                {
                    uploads.RemoveAll(u => u.UserId == up.UserId);
                    uploads.Add(up);
                    File.WriteAllText(store, JsonSerializer.Serialize(uploads, Json));
                    var codes = up.PrintData.Select(p => p.PrintCode).Distinct().ToList();
                    var result = new
                    {
                        statisticalData = new[]
                        {
                            new { prefecture = up.Prefecture, printData = Averages(uploads.Where(u => u.Prefecture == up.Prefecture), codes) },
                            new { prefecture = "全国", printData = Averages(uploads, codes) },
                        }
                    };
                    answer = JsonSerializer.Serialize(result, Json);
                }
                Console.WriteLine($"upload from {up.UserId} ({up.Prefecture}): {up.PrintData.Count} prints");
                Reply(ctx, 200, answer);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                try { Reply(ctx, 500, ""); } catch (Exception) { }
            }
        }

        private static List<object> Averages(IEnumerable<Upload> held, List<string> codes)
        {
            var list = new List<object>();
            foreach (var code in codes)
            {
                var prints = held.SelectMany(u => u.PrintData).Where(p => p.PrintCode == code).ToList();
                list.Add(new
                {
                    printCode = code,
                    unitAverage = Text(Mean(prints.Select(p => (p, p.UnitAverage ?? 0.0)))),
                    questionRate = Column(prints, p => p.QuestionRate),
                    perspectiveRate = Column(prints, p => p.PerspectiveRate),
                });
            }
            return list;
        }

        // Position i of the answer averages position i of every print that has one.
        private static List<string> Column(List<UploadPrint> prints, Func<UploadPrint, List<double>> values)
        {
            int n = prints.Select(p => values(p)?.Count ?? 0).DefaultIfEmpty(0).Max();
            return Enumerable.Range(0, n).Select(i => Text(Mean(prints.Where(p => values(p)?.Count > i).Select(p => (p, values(p)[i]))))).ToList();
        }

        private static double Mean(IEnumerable<(UploadPrint print, double value)> items)
        {
            double sum = 0, weight = 0;
            foreach (var (print, value) in items)
            {
                double w = Math.Max(print.StudentNum ?? 1, 1);
                sum += value * w;
                weight += w;
            }
            return weight == 0 ? 0 : sum / weight;
        }

        private static string Text(double v) => Math.Round(v, 3, MidpointRounding.AwayFromZero).ToString("0.###", CultureInfo.InvariantCulture);

        private static void Reply(HttpListenerContext ctx, int status, string json)
        {
            var bytes = Encoding.UTF8.GetBytes(json);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=UTF-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    public static class Program
    {
        // StatisticsServer [--port 8081] [--data <folder>]
        public static void Main(string[] args)
        {
            int port = 8081;
            string data = Directory.GetCurrentDirectory();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--data") data = args[i + 1];
            }
            using (new Server(port, data))
            {
                Console.WriteLine($"statistics server on http://127.0.0.1:{port}/API/upload.php, data in {data}; Ctrl+C stops it");
                var stop = new System.Threading.ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
        }
    }
}
