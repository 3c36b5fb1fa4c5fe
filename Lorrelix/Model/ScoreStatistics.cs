/*
 * Builds per-print score statistics from the stored answer data, posts them as JSON to a
 * statistics server, and stores the averages the server sends back. Exec is the entry point: it
 * loads the question data into QuestionData, reads debug switches from the command line, and then
 * MakeJsonData fills Header by calling GetPrintStatistics for each front and back print code.
 * SendData posts Header and retries once without a proxy, and GetResponseData leaves the parsed
 * reply in RecvData, which SaveStatics then writes as ExtStatistics rows. The class is a
 * singleton, so Header, the debug flags and RecvData are shared by every Exec call.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Unicode;
using System.Net;
using SQliteDatabase;
using System.Data.SQLite;

namespace Lorrelix.Model
{
    /// <summary>
    /// スコア統計ユーティリティ
    /// </summary>
    public class ScoreStatistics
    {
        //----------
        // 定数項目
        //----------
        // 開発者用端末uniquekey
        private readonly string DEBUG_ID = "00000000-0000-0000-0000-000000000000";
        // サーバーURL（AppConfig.datのStatisticsUrl）
        private string URL_STRING => AppConfig.GetInstance().StatisticsUrl;
        /// <summary>
        /// Used in place of the configured URL when IsDebug is set; the first attempt and the retry
        /// in SendData choose between the two URLs in the same way.
        /// </summary>
        private readonly string URL_STRING_DEBUG = "https://statistics.example/API/upload_test.php";
        // デバッグ用ダミーファイル
        private readonly string DUMMY_JSON_FILE = "statistics.json";

        //----------
        // 内部プロパティ
        //----------
        // 入力データ
        private ConcurrentBag<PrintQuestionData> QuestionData;
        // 送信データ
        private ScoreStatisticsHeader Header = new ScoreStatisticsHeader();
        // 送信先URLの切替え制御フラグ
        private bool IsDebug;
        /// <summary>
        /// Set by the /debug_dummy_statics argument; GetResponseData then replaces the server reply
        /// with the contents of DUMMY_JSON_FILE when that file exists.
        /// </summary>
        private bool DebugUseDummyStatics;
        // 受信データ
        ScoreStaticsAverages RecvData;

        //----------
        // イベント
        //----------
        public event EventHandler<SendResultArgs> SendComplete;
        /// <summary>
        /// Passed with SendComplete: result is true only when a request got an HTTP 200 reply;
        /// sentTime keeps its default when MakeJsonData fails before anything is sent.
        /// </summary>
        public class SendResultArgs : EventArgs
        {
            public bool result;
            public DateTime sentTime;
        }

        //----------
        // シングルトン
        //----------
        // インスタンスは一つしかない
        private static ScoreStatistics instance = new ScoreStatistics();
        /// <summary>
        /// The single instance is created by the static initializer, so every caller works on the
        /// same fields.
        /// </summary>
        public static ScoreStatistics Instance
        {
            get
            {
                return instance;
            }
        }

        // コンストラクタをprivateにして、外部から生成できないように
        private ScoreStatistics()
        {
        }

        /// <summary>
        /// 実行
        /// </summary>
        public void Exec()
        {
            // 対象データの取得
            AppMainManeger manager = AppMainManeger.GetInstance();
            // Snapshot of all PrintQuestionData rows; GetPrintStatistics filters this bag by print
            // code, so it must be filled before MakeJsonData runs.
            QuestionData = new ConcurrentBag<PrintQuestionData>(manager.GetList(new PrintQuestionData()));

            // 送信データ作成
            foreach (string arg in Environment.GetCommandLineArgs())
            {
                // The flags are only ever set here and never cleared, so once a debug argument is
                // seen it stays on for later Exec calls on the singleton.
                if (arg.Equals("/debug_send"))
                {
                    IsDebug = true;
                }

                if (arg.Equals("/debug_dummy_statics"))
                {
                    DebugUseDummyStatics = true;
                }
            }

            // When there is no MainSetting row nothing is sent, and listeners still receive a
            // result of false.
            if (!this.MakeJsonData())
            {
                if (SendComplete != null)
                {
                    SendResultArgs args = new SendResultArgs() { result = false };
                    SendComplete(this, args);
                }
                return;
            }

            // 送信
            if (this.SendData())
            {
                // SendData returns true only when a reply was received and parsed, so local
                // statistics are replaced only after a full round trip.
                this.SaveStatics();
            }
        }

        /// <summary>
        /// Fills Header from the first MainSetting row and from every PrintSetting, and returns
        /// false only when no MainSetting row exists. A print code with no question data gets null
        /// from GetPrintStatistics and is left out.
        /// </summary>
        private bool MakeJsonData()
        {
            // Header情報をセット
            AppMainManeger main = AppMainManeger.GetInstance();

            // MainSetting
            List<MainSetting> lstMainSet = main.GetList(new MainSetting());
            if (lstMainSet.Count > 0)
            {
                MainSetting mainSetting = lstMainSet.First();

                if (this.IsDebug)
                {
                    // Debug sends use a fixed developer id in place of the setting's SendCode.
                    this.Header.UserId = DEBUG_ID;
                }
                else
                {
                    this.Header.UserId = mainSetting.SendCode;
                }

                // A null Prefecture falls back to index 0 of PREF_NAME; the name, not the index,
                // is what gets sent.
                this.Header.Prefecture = Common.Const.PREF_NAME[mainSetting.Prefecture.GetValueOrDefault()];
                this.Header.Year = mainSetting.Year;
                // A fresh list on each run, so prints from an earlier Exec are not sent again.
                this.Header.PrintData = new List<ScoreStatisticsPrint>();
            }
            else
            {
                return false;
            }

            // PrintData
            List<PrintSetting> lstPrintSetting = main.GetList(new PrintSetting());
            // Front and back codes of one setting are handled the same way, and each produces its
            // own entry.
            foreach (PrintSetting printSetting in lstPrintSetting)
            {
                if (!string.IsNullOrEmpty(printSetting.PrintCodeFront)) {
                    ScoreStatisticsPrint print = this.GetPrintStatistics(printSetting.PrintCodeFront, printSetting);
                    if (print != null)
                    {
                        this.Header.PrintData.Add(print);
                    }
                }

                if (!string.IsNullOrEmpty(printSetting.PrintCodeBack))
                {
                    ScoreStatisticsPrint print = this.GetPrintStatistics(printSetting.PrintCodeBack, printSetting);
                    if (print != null)
                    {
                        this.Header.PrintData.Add(print);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Serializes Header and posts it. The return value reports whether the reply was parsed,
        /// while SendComplete reports whether an HTTP 200 reply arrived.
        /// </summary>
        private bool SendData()
        {
            bool sendComplete = false;
            bool receiveComplete = false;
            var serializeOptions = new JsonSerializerOptions
            {
                Encoder = JavaScriptEncoder.Create(UnicodeRanges.All)
            };

            string sendStr = JsonSerializer.Serialize(Header, serializeOptions);
            Log.Debug("", "Send Statistics: {0}", sendStr);

            // アクセスするURIを作る
            HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(IsDebug ? URL_STRING_DEBUG : URL_STRING);

            // The first attempt uses the system proxy; on any failure the request is sent again
            // once without a proxy.
            try
            {
                IWebProxy proxy = WebRequest.GetSystemWebProxy();

                // HttpWebRequestの作成
                webReq.ContentType = "application/json; charset=UTF-8";
                webReq.Method = "POST";
                webReq.Proxy = proxy;

                // POST送信する文字列を作る
                using (var stream = new StreamWriter(webReq.GetRequestStream()))
                {
                    stream.Write(sendStr);
                }

                // GetResponse throws a WebException for error statuses, which sends control into
                // the retry path below.
                HttpWebResponse webResp = (HttpWebResponse)webReq.GetResponse();
                // レスポンス受信完了
                if (webResp.StatusCode == HttpStatusCode.OK)
                {
                    sendComplete = true;
                    receiveComplete = this.GetResponseData(webResp);
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
                // プロキシ設定変更して再トライ
                webReq = (HttpWebRequest)WebRequest.Create(IsDebug ? URL_STRING_DEBUG : URL_STRING);
                webReq.ContentType = "application/json; charset=UTF-8";
                webReq.Method = "POST";
                // A null proxy makes the retry connect directly.
                webReq.Proxy = null;
                try
                { 
                    using (var stream = new StreamWriter(webReq.GetRequestStream()))
                    {
                        stream.Write(sendStr);
                    }

                    HttpWebResponse webResp = (HttpWebResponse)webReq.GetResponse();
                    // レスポンス受信完了
                    if (webResp.StatusCode == HttpStatusCode.OK)
                    {
                        sendComplete = true;
                        receiveComplete = this.GetResponseData(webResp);
                    }
                }
                catch (Exception e2)
                {
                    // A second failure is only logged, and both flags stay false.
                    Log.Error(e2);
                }
            }
            finally
            {
                // スコア結果送信完了
                if (SendComplete != null)
                {
                    // Raised in finally, so listeners are notified once per SendData call whether
                    // or not either attempt succeeded.
                    SendResultArgs args = new SendResultArgs();
                    args.result = sendComplete;
                    args.sentTime = DateTime.Now;

                    SendComplete(this, args);
                }
            }

            // True only when GetResponseData parsed the reply. A 200 reply with unreadable JSON
            // still reports a successful send to listeners, but SaveStatics is skipped.
            return receiveComplete;
        }

        /// <summary>
        /// 送信結果レスポンスデータ受け取り
        /// </summary>
        private bool GetResponseData(HttpWebResponse httpWebResponse)
        {
            // Reads the whole body, optionally swaps in the dummy file, and deserializes it into
            // RecvData; returns false only when deserialization throws.
            bool result = true;
            // Jsonデータ取得
            string recvData = "";
            using (StreamReader sr = new StreamReader(httpWebResponse.GetResponseStream()))
            {
                recvData = sr.ReadToEnd();
                Log.Info("", "Receive Statics Data.");
                Log.Debug("", recvData);
                // The real reply is logged before the dummy file replaces it.
                if (this.DebugUseDummyStatics && File.Exists(this.DUMMY_JSON_FILE))
                {
                    recvData = File.ReadAllText(this.DUMMY_JSON_FILE);
                }

                // デシリアライズ
                try
                {
                    // JSON keys are matched through the JsonPropertyName attributes on
                    // ScoreStaticsAverages.
                    this.RecvData = JsonSerializer.Deserialize<ScoreStaticsAverages>(recvData);
                }
                catch (Exception e)
                {
                    Log.Warn("", "Received statics data could not deserialize.");
                    Log.Warn(e);
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Computes statistics for one print code from QuestionData and that print's attribute
        /// rows, and returns null when no question data has the code. QuestionRate gets one entry
        /// for each scored attribute. PerspectiveRate always gets five entries: the 知 and 思
        /// achievement rates, then three choice shares.
        /// </summary>
        private ScoreStatisticsPrint GetPrintStatistics(string printCode, PrintSetting printSetting)
        {
            // 対象帳票の印刷設定情報の取得
            AppMainManeger main = AppMainManeger.GetInstance();
            AppDataManeger data = AppDataManeger.GetInstance();

            ScoreStatisticsPrint statistics = new ScoreStatisticsPrint();
            statistics.QuestionRate = new List<double>();
            statistics.PerspectiveRate = new List<double>();

            // 帳票情報取得
            List<PrintInfoAttribute> lstPrintAttr = data.GetList<PrintInfoAttribute>(
                new PrintInfoAttribute() { PrintCode = printCode });

            // 対象帳票の印刷データ取得
            var printData = this.QuestionData.Where(s => s.PrintCode == printCode);

            if (printData.Count() < 1) {
                return null;
            }

            // Hyphens are removed only from the code that is sent; the filtering above used the
            // original code.
            statistics.PrintCode = printCode.Replace("-", "");

            // 生徒数算出
            var lstStudent = printData.Select(s => s.StudentId).Distinct();
            // Counts distinct StudentId values, so a student with several rows counts once.
            statistics.StudentNum = lstStudent.Count();

            // 単元平均点の算出
            int chiUnitScore = 0;
            int chiUnitPoint = 0;
            int shiUnitScore = 0;
            int shiUnitPoint = 0;
            // Counts of A, B and C answers across all type s attributes, used for the choice
            // shares at the end.
            int multi1 = 0;
            int multi2 = 0;
            int multi3 = 0;

            // 各単元の得点合計、配点合計を集計
            foreach (PrintInfoAttribute attr in lstPrintAttr)
            {
                // 属性番号1～3と無効設問は除外
                if (attr.AttributeNo < 4 || attr.Type == "n2")
                {
                    continue;
                }
                // A deferred query, evaluated again each time it is counted or enumerated below.
                var lstPrintData = printData.Where(s => s.AttributeNo == attr.AttributeNo);

                // 正誤データを単元ごとに算出
                int unitScore = 0;
                int unitPoint = 0;
                // count is the number of answers the rate divides by. It stays 0 for types other
                // than x and p, so those types add no question rate.
                int count = 0;
                try
                {
                    // A non-numeric Score leaves the point value at 0, and that question's rate is
                    // then left out.
                    unitPoint = Int32.Parse(attr.Score);
                }
                catch
                {
                }

                // For type x, only 〇 and × rows count as answered, and each 〇 earns the full point
                // value. Example: 3 〇, 1 × and 5 points give unitScore 15 and count 4.
                if (attr.Type == "x")
                {
                    unitScore = lstPrintData.Where(s => s.Judgment == "〇").Count() * unitPoint;
                    count = lstPrintData.Where(s => s.Judgment == "〇" || s.Judgment == "×").Count();
                }

                // 記述設問データを単元ごとに算出
                if (attr.Type == "p")
                {
                    // Each distinct student's written score, capped at the configured maximum, is
                    // added up. count becomes the number of students, so a student with no row
                    // adds 0 but still counts.
                    foreach (int? student in lstStudent)
                    {
                        // 設定の記述設問配点
                        int maxScore = Int32.Parse(attr.Score);

                        // 部分点
                        // 部分点2
                        int? part2 = null;
                        // A type p2 attribute directly after this one holds a second partial-score
                        // digit. When a student has several p2 rows, the row with the highest
                        // PrintQuestionDataId is used.
                        var lstPart2 = lstPrintAttr.Where(s => s.AttributeNo == attr.AttributeNo + 1);
                        if (lstPart2.Count() > 0 && lstPart2.First().Type == "p2")
                        {
                            // 部分点2データ抽出
                            var part2Data = printData.Where(s => s.AttributeNo == attr.AttributeNo + 1 && s.StudentId == student).OrderByDescending(s => s.PrintQuestionDataId);
                            if (part2Data.Count() > 0)
                            {
                                part2 = part2Data.First().PartScore;
                            }
                        }

                        // 部分点1
                        var part1Data = lstPrintData.Where(s => s.AttributeNo == attr.AttributeNo && s.StudentId == student).FirstOrDefault();
                        int? part1 = part1Data?.PartScore;

                        int score;
                        // The two partial scores form a two-digit number with part1 as the tens
                        // digit. If that exceeds the maximum, the digits are swapped, and if the
                        // result is still too high the maximum is used. Example: part1 2, part2 1
                        // and max 15 give 21, then 12.
                        if (part2.HasValue)
                        {
                            score = part1.GetValueOrDefault() * 10 + part2.GetValueOrDefault();
                            if (score > maxScore)
                            {
                                score = part2.GetValueOrDefault() * 10 + part1.GetValueOrDefault();
                            }
                            if (score > maxScore)
                            {
                                score = maxScore;
                            }
                        }
                        else
                        {
                            // 生徒の得点
                            score = part1.GetValueOrDefault();
                        }

                        unitScore += score;
                    }
                    count = lstStudent.Count();
                }

                // 選択設問データを単元ごとに算出
                if (attr.Type == "s")
                {
                    multi1 += lstPrintData.Where(s => s.Judgment == "A").Count();
                    multi2 += lstPrintData.Where(s => s.Judgment == "B").Count();
                    multi3 += lstPrintData.Where(s => s.Judgment == "C").Count();
                }

                // 正答率 
                if (count > 0 && unitPoint > 0)
                {
                    // Percentage of the points possible for this attribute, rounded to 3 decimals.
                    // Example: unitScore 15, count 4 and unitPoint 5 give 1500/20 = 75.
                    double val = (double)unitScore * 100 / ((double)count * (double)unitPoint);
                    statistics.QuestionRate.Add(Math.Round(val, 3, MidpointRounding.AwayFromZero));
                }

                // Only attributes with view 知 or 思 feed the unit average and the achievement
                // rates; other attributes affect QuestionRate only.
                if (attr.View == "知")
                {
                    chiUnitScore += unitScore;
                    chiUnitPoint += unitPoint;
                }
                else if (attr.View == "思")
                {
                    shiUnitScore += unitScore;
                    shiUnitPoint += unitPoint;
                }
            }

            // 単元平均点
            if (chiUnitPoint + shiUnitPoint == 0 || lstStudent.Count() < 1)
            {
                statistics.UnitAverage = 0.0;
            }
            else
            {
                // Average points per student across both views. Example: 120 total points over 4
                // students gives 30.
                double result = ((double)chiUnitScore + (double)shiUnitScore) / (int)statistics.StudentNum;
                statistics.UnitAverage = Math.Round(result, 3, MidpointRounding.AwayFromZero);
            }

            // 達成率
            if (chiUnitPoint == 0 || lstStudent.Count() < 1)
            {
                statistics.PerspectiveRate.Add(0.0);
            }
            else
            {
                // Score as a percentage of the points available to all students. Example:
                // chiUnitScore 60, chiUnitPoint 20 and 4 students give 6000/80 = 75.
                double result = (double)chiUnitScore * 100 / ((double)chiUnitPoint * (int)statistics.StudentNum);
                statistics.PerspectiveRate.Add(Math.Round(result, 3, MidpointRounding.AwayFromZero));
            }
            if (shiUnitPoint == 0 || lstStudent.Count() < 1)
            {
                statistics.PerspectiveRate.Add(0.0);
            }
            else
            {
                // The same ratio as the 知 rate, computed in a different order.
                double result = (double)shiUnitScore / (int)statistics.StudentNum * 100 / shiUnitPoint;
                statistics.PerspectiveRate.Add(Math.Round(result, 3, MidpointRounding.AwayFromZero));
            }

            // 構成比率
            double tot = multi1 + multi2 + multi3;
            // Shares of A, B and C among all choice answers, as percentages. There are always
            // three entries, all 0 when there are no such answers. Example: counts 2, 1 and 1 give
            // 50, 25 and 25.
            if (tot < 1)
            {
                statistics.PerspectiveRate.Add(0.0);
                statistics.PerspectiveRate.Add(0.0);
                statistics.PerspectiveRate.Add(0.0);
            }
            else
            {
                double val1 = (double)multi1 * 100 / tot;
                statistics.PerspectiveRate.Add(Math.Round(val1, 3, MidpointRounding.AwayFromZero));

                double val2 = (double)multi2 * 100 / tot;
                statistics.PerspectiveRate.Add(Math.Round(val2, 3, MidpointRounding.AwayFromZero));

                double val3 = (double)multi3 * 100 / tot;
                statistics.PerspectiveRate.Add(Math.Round(val3, 3, MidpointRounding.AwayFromZero));
            }

            return statistics;
        }
        /// <summary>
        /// Replaces locally stored statistics with RecvData inside one transaction. For each
        /// prefecture found in PREF_NAME and each of its prints, the existing rows for that print
        /// and prefecture index are deleted and written again.
        /// </summary>
        private void SaveStatics()
        {
            if (RecvData == null)
            {
                return;
            }

            var manager = AppMainManeger.GetInstance();
            try
            {
                manager.BeginTransaction();
                foreach (var prefStatics in RecvData.PrefData)
                {
                    // Prefectures whose name is not in PREF_NAME are skipped; the stored key is
                    // the array index, not the name.
                    int? prefIndex = Array.IndexOf(Common.Const.PREF_NAME, prefStatics.Prefecture);
                    if (prefIndex < 0)
                    {
                        continue;
                    }

                    foreach (var printStatics in prefStatics.PrintData)
                    {
                        var paramDelete = new SQLiteParameter[]
                        {
                            new SQLiteParameter("@PrintCode", printStatics.PrintCode),
                            new SQLiteParameter("@Prefecture", prefIndex),
                        };

                        manager.DeleteAll<ExtStatistics>("PrintCode=@PrintCode AND Prefecture=@Prefecture", paramDelete);

                        int index;
                        // Rows are told apart by Type: 0 is the unit average with Number 0, 1 is
                        // the question rates numbered from 1, and 2 is the perspective rates
                        // numbered from 0.
                        var insertUnitAverage = new ExtStatistics()
                        {
                            Prefecture = prefIndex,
                            PrintCode = printStatics.PrintCode,
                            Type = 0,
                            Number = 0,
                            Value = printStatics.UnitAverage,
                        };
                        manager.Insert(insertUnitAverage);

                        index = 1;
                        foreach (var val in printStatics.QuestionRate)
                        {
                            var insertQuestion = new ExtStatistics()
                            {
                                Prefecture = prefIndex,
                                PrintCode = printStatics.PrintCode,
                                Type = 1,
                                Number = index++,
                                Value = val,
                            };
                            manager.Insert(insertQuestion);
                        }

                        index = 0;
                        foreach (var val in printStatics.PerspectRate)
                        {
                            var insertPersp = new ExtStatistics()
                            {
                                Prefecture = prefIndex,
                                PrintCode = printStatics.PrintCode,
                                Type = 2,
                                Number = index++,
                                Value = val,
                            };
                            manager.Insert(insertPersp);
                        }
                    }                    
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
                Log.Warn("", "Rollback...");
                manager.RollbackTransaction();
            }
            finally
            {
                manager.CommitTransaction();
            }
        }
    }

    //-----------------------------------------------
    //  送信データ
    //-----------------------------------------------
    public class ScoreStatisticsHeader
    {
        /// <summary>
        /// UUID
        /// </summary>
        [JsonPropertyName("userId")]
        public string UserId { get; set; }

        /// <summary>
        /// 都道府県
        /// </summary>
        [JsonPropertyName("prefecture")]
        public string Prefecture { get; set; }

        /// <summary>
        /// 学年
        /// </summary>
        [JsonPropertyName("year")]
        public int? Year { get; set; }

        /// <summary>
        /// 帳票別スコア統計データ
        /// </summary>
        [JsonPropertyName("printData")]
        public IList<ScoreStatisticsPrint> PrintData { get; set; }
    }

    /// <summary>
    /// One entry per print code in Header.PrintData, filled by GetPrintStatistics.
    /// </summary>
    public class ScoreStatisticsPrint
    {
        /// <summary>
        /// 帳票記号
        /// </summary>
        [JsonPropertyName("printCode")]
        public string PrintCode { get; set; }

        /// <summary>
        /// 生徒数
        /// </summary>
        [JsonPropertyName("studentNum")]
        public int? StudentNum { get; set; }

        /// <summary>
        /// 単元平均値
        /// </summary>
        [JsonPropertyName("unitAverage")]
        public double? UnitAverage { get; set; }

        /// <summary>
        /// 各設問の正解率
        /// </summary>
        [JsonPropertyName("questionRate")]
        public IList<double> QuestionRate { get; set; }

        /// <summary>
        /// 各観点の達成率
        /// </summary>
        [JsonPropertyName("perspectiveRate")]
        public IList<double> PerspectiveRate { get; set; }
    }
}
