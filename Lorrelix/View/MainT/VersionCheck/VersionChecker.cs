/*
 * Checks a remote JSON endpoint for a newer application version and can download and unpack an
 * update package. Execute runs the HTTP request on a worker task while a modal wait dialog is
 * open. The dialog's Loaded handler awaits the reply and passes it to CheckVerion, which compares
 * versions, asks the user and calls Download. ExecuteNoWindow does the same comparison in the
 * background and reports only a true/false result through a callback. Each request is tried once
 * and, on any exception, retried with a WebProxy that bypasses local addresses; the fields
 * nowVersion, errMsg and _parent carry state between the worker and the UI steps.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Windows;
using Newtonsoft.Json;
using Lorrelix.Common;

namespace Lorrelix.View.MainT.VersionCheck
{
    /// <summary>
    /// One instance holds the state of one check at a time, because both entry points overwrite
    /// nowVersion, errMsg and VersionCheckState, so overlapping calls on the same instance share
    /// them.
    /// </summary>
    class VersionChecker
    {
        /// <summary>
        /// File name that must sit at the top level of the extracted update archive; Download joins
        /// it to the extraction folder to build UpdateProgram.
        /// </summary>
        public readonly string UPDATE_PROGRAM = "LorrelixUpdate.exe";
        /// <summary>
        /// Result of the last Execute run; it is reset to VersionUnknown at the start of each call
        /// and is final only after the wait dialog closes. ExecuteNoWindow resets it but never sets
        /// another value.
        /// </summary>
        public CheckResult VersionCheckState { get; private set; } = CheckResult.VersionUnknown;
        /// <summary>
        /// Full path of the extracted updater, set only after a download and extraction both
        /// succeed; otherwise it keeps its previous value.
        /// </summary>
        public string UpdateProgram { get; private set; }
        /// <summary>
        /// Owner window for the dialogs CheckVerion opens; only Execute assigns it.
        /// </summary>
        Window _parent = null;

        private string nowVersion = null;
        private string title = null;
        /// <summary>
        /// Written by the worker task when a request fails and read by the Loaded handler after the
        /// await to build the failure message.
        /// </summary>
        private string errMsg = null;

        public void Execute(Window window, string currentVersion, string versionCheckUrl)
        {
            // The Uri constructor throws on a malformed or empty URL before any dialog is shown or
            // request started.
            Uri url = new Uri(versionCheckUrl);

            this._parent = window;

            this.nowVersion = currentVersion;
            this.title = "バージョン情報の確認";

            // Created here but shown only at the end, so the Loaded handler can be attached before
            // the dialog appears.
            WaitDialog loading = new WaitDialog(window, "バージョンを確認しています・・・");

            VersionCheckState = CheckResult.VersionUnknown;

            // Starts at once on a thread-pool thread, so the request may finish before the dialog
            // loads; the task yields the response body, or an empty string with errMsg holding the
            // reason.
            var task = System.Threading.Tasks.Task.Run(() =>
            {
                this.errMsg = string.Empty;

                IWebProxy sysProxy = WebRequest.GetSystemWebProxy();
                try
                {
                    HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(url);
                    req.ContentType = "application/json; charset=UTF-8";
                    req.Method = "GET";

                    // オートプロキシ対応
                    var proxyAddress = sysProxy.GetProxy(url);
                    // GetProxy returns the target URI itself when no proxy applies, so a proxy is
                    // set only when the system settings name another host; this first attempt does
                    // not bypass local addresses.
                    if (proxyAddress != url)
                    {
                        req.Proxy = new WebProxy(proxyAddress, false, Const.PROXY_BYPASS_LIST);
                    }

                    // 結果取得
                    HttpWebResponse resp = (HttpWebResponse)req.GetResponse();

                    using (StreamReader sr = new StreamReader(resp.GetResponseStream()))
                    {
                        if (resp.StatusCode == HttpStatusCode.OK)
                        {
                            string json = sr.ReadToEnd();
                            SQliteDatabase.Log.Debug("", json);

                            return json;
                        }
                        else
                        {
                            this.errMsg = resp.StatusDescription;
                            return string.Empty;
                        }
                    }
                }
                catch( Exception e)
                {
                    // Any failure of the first attempt leads to one retry that differs only in
                    // bypassing the proxy for local addresses.
                    SQliteDatabase.Log.Warn(e);
                    try
                    {
                        HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(url);
                        req.ContentType = "application/json; charset=UTF-8";
                        req.Method = "GET";

                        // オートプロキシ対応
                        var proxyAddress = sysProxy.GetProxy(url);
                        if (proxyAddress != url)
                        {
                            req.Proxy = new WebProxy(proxyAddress, true, Const.PROXY_BYPASS_LIST);
                        }

                        // 結果取得
                        HttpWebResponse resp = (HttpWebResponse)req.GetResponse();

                        using (StreamReader sr = new StreamReader(resp.GetResponseStream()))
                        {
                            if (resp.StatusCode == HttpStatusCode.OK)
                            {
                                string json = sr.ReadToEnd();
                                SQliteDatabase.Log.Debug("", json);

                                return json;
                            }
                            else
                            {
                                this.errMsg = resp.StatusDescription;
                                return string.Empty;
                            }
                        }
                    }
                    catch (Exception e2)
                    {
                        // A second failure ends the attempts; its message becomes errMsg and the
                        // task yields an empty string.
                        this.errMsg = e2.Message;
                        return string.Empty;
                    }

                }
            });

            // Runs on the UI thread once the modal dialog is shown, so CheckVerion can open its
            // own dialogs on the UI thread while the wait dialog is still open.
            loading.Loaded += async (object sender, RoutedEventArgs args) =>
            {
                try
                {
                    var json = await task;
                    // An empty body means both attempts failed or the status was not OK, and
                    // errMsg explains which.
                    if (json != string.Empty)
                    {
                        VersionCheckState = CheckVerion(json);
                    }
                    else
                    {
                        VersionCheckState = CheckResult.VersionUnknown;
                        new MsgDialog(window, "情報取得に失敗:" + this.errMsg, title, true).ShowDialog();
                    }
                }
                catch (Exception e)
                {
                    VersionCheckState = CheckResult.VersionUnknown;
                    SQliteDatabase.Log.Error(e);
                    new MsgDialog(window, "情報取得に失敗:" + e.Message, title, true).ShowDialog();
                }
                finally
                {
                    // Closing the dialog ends the ShowDialog call below, so Execute returns only
                    // after the state is set and every follow-up dialog is dismissed.
                    loading.Close();
                }
            };

            // The answer is handled in the Loaded handler above, so the dialog is shown even when the
            // request has already finished (a fast reply was otherwise never handled).
            loading.ShowDialog();

            return;
        }

		/// <summary>
		/// 表示なしバージョンチェック
		/// </summary>
		public void ExecuteNoWindow(string currentVersion, string versionCheckUrl, Action<bool> callback)
        {
			// Empty inputs return before any task starts, so the callback is not called in that
			// case; a null argument throws here instead.
			if (currentVersion.Equals(string.Empty) ||
				versionCheckUrl.Equals(string.Empty))
            {
				return;
            }
			Uri url = new Uri(versionCheckUrl);
            
            this.nowVersion = currentVersion;

            VersionCheckState = CheckResult.VersionUnknown;

            // Started without being awaited; the callback runs on a thread-pool thread, not the UI
            // thread.
            System.Threading.Tasks.Task.Run(() =>
            {
                bool isNew = false;
                this.errMsg = string.Empty;

                IWebProxy sysProxy = WebRequest.GetSystemWebProxy();
                try
                {
                    HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(url);
                    req.ContentType = "application/json; charset=UTF-8";
                    req.Method = "GET";
                    // The first attempt hands the system proxy object to the request as it is.
                    req.Proxy = sysProxy;

                    // 結果取得
                    HttpWebResponse resp = (HttpWebResponse)req.GetResponse();

                    using (StreamReader sr = new StreamReader(resp.GetResponseStream()))
                    {
                        if (resp.StatusCode == HttpStatusCode.OK)
                        {
                            string json = sr.ReadToEnd();
                            SQliteDatabase.Log.Debug("", json);

                            dynamic ob = JsonConvert.DeserializeObject<ExpandoObject>(json);
                            dynamic vc = null;

                            // If the root object has a member named "2023", that nested object
                            // holds the version data; otherwise the root is read directly.
                            if (((IDictionary<string, object>)ob).ContainsKey(2023.ToString()))
                            {
                                vc = ((IDictionary<string, object>)ob)[2023.ToString()];
                            }
                            else
                            {
                                vc = ob;
                            }

                            // A missing version leaves isNew false without an error.
                            if (vc != null && vc.Version != null)
                            {
                                // Version.Parse compares numeric parts, e.g. "1.10.0" > "1.9.5" is
                                // true because 10 > 9; a malformed string throws and leads to the
                                // retry.
                                if (System.Version.Parse(vc.Version) > System.Version.Parse(this.nowVersion))
                                {
                                    isNew = true;
                                }
                            }
                        }
                        else
                        {
                            // リトライ
                            throw new Exception("invalid status: " + resp.StatusDescription);
                        }
                    }


                }
                catch (Exception)
                {
                    try
                    {
                        // The retry reads the body into VersionInfo directly, without looking for
                        // the nested "2023" member.
                        HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(url);
                        req.ContentType = "application/json; charset=UTF-8";
                        req.Method = "GET";

                        // オートプロキシ対応
                        var proxyAddress = sysProxy.GetProxy(url);
                        if (proxyAddress != url)
                        {
                            req.Proxy = new WebProxy(proxyAddress, true, Const.PROXY_BYPASS_LIST);
                        }

                        // 結果取得
                        HttpWebResponse resp = (HttpWebResponse)req.GetResponse();

                        using (StreamReader sr = new StreamReader(resp.GetResponseStream()))
                        {
                            if (resp.StatusCode == HttpStatusCode.OK)
                            {
                                string json = sr.ReadToEnd();
                                var versionInfo = JsonConvert.DeserializeObject < VersionInfo >(json);
                                if (versionInfo != null && versionInfo.Version != null)
                                {
                                    if (System.Version.Parse(versionInfo.Version) > System.Version.Parse(this.nowVersion))
                                    {
                                        isNew = true;
                                    }
                                }
                            }
                        }

                    }
                    catch (Exception ee)
                    {
                        // Returning here still runs the outer finally, so the callback receives
                        // false.
                        SQliteDatabase.Log.Warn(ee);
                        return;
                    }

                }
                finally
                {
                    // Runs once for every started check, with false whenever neither attempt found
                    // a higher version.
                    callback(isNew);
                }

            
            });

        }

        /// <summary>
        /// Compares the served version with nowVersion, asks the user whether to download when it
        /// is newer and maps each outcome to a CheckResult; any parse or member-access failure
        /// lands in the outer catch and yields VersionUnknown.
        /// </summary>
        private CheckResult CheckVerion(string json)
        {
            try
            {
                dynamic ob = JsonConvert.DeserializeObject<ExpandoObject>(json);
                dynamic vc = null;

                if (((IDictionary<string, object>)ob).ContainsKey(2023.ToString()))
                {
                    vc = ((IDictionary<string, object>)ob)[2023.ToString()];
                }
                else
                {
                    vc = ob;
                }
                Console.WriteLine(string.Format("VersionInfo:{0}", vc));

                //--------------------
                // バージョンチェック
                //--------------------
                if (System.Version.Parse(vc.Version) > System.Version.Parse(this.nowVersion))
                {
                    // Reached only when the served version is strictly greater; equal versions
                    // such as "2.0.0" against "2.0.0" go to the else branch and report
                    // SameVersion.
                    var message = string.Format("最新バージョン{0}をダウンロードできます。\nダウンロードしますか？", vc.Version);

                    // The server's note is appended below the prompt only when it has text.
                    if (vc.Message != null && vc.Message.Length > 0)
                    {
                        message += string.Format("\n【内容】\n{0}",vc.Message);
                    }

                    //-----------------------------------
                    // Ok/Cancelダイアログ表示
                    //-----------------------------------
                    var dlg = new MsgDialog(_parent, message, title, false);
                    dlg.ButtonOK.Content = "ダウンロード";
                    dlg.ButtonOK.Width = 150;
                    dlg.ButtonCancel.Content = "閉じる";
                    // Only true counts as accepting the download; false and null both fall through
                    // to CancelNewVersion.
                    bool? result = dlg.ShowDialogOKCancel();
                    if (result == true)
                    {
                        //------------------------------------
                        // 更新プログラムをダウンロード
                        //------------------------------------
                        try
                        {
                            // Download throws on network, extraction or missing-updater errors;
                            // each is shown to the user and mapped to
                            // FailureDownloadSiteNewVersion.
                            Download(vc.DownloadUrl);
                            return CheckResult.SuccessfullyDownloadSiteNewVersion;
                        }
                        catch (Exception e)
                        {
                            new MsgDialog(_parent, "ダウンロードエラー\n" + e.Message, title, false).ShowDialog();
                            SQliteDatabase.Log.Error(e);
                            return CheckResult.FailureDownloadSiteNewVersion;
                        }
                    }
                    else
                    {
                        return CheckResult.CancelNewVersion;
                    }
                }
                else
                {
                    new MsgDialog(_parent, "お使いのアプリは最新バージョンです。", title, false).ShowDialog();
                    return CheckResult.SameVersion;
                }
           }
            catch (Exception e)
            {
                SQliteDatabase.Log.Error(e, "解析エラー");
                new MsgDialog(_parent, "バージョン情報の照合に失敗しました。", title, false).ShowDialog();
                return CheckResult.VersionUnknown;
            }
        }


        private void Download(string url)
        {
            // A fresh GUID folder per call keeps each download apart, since ExtractToDirectory
            // fails if its target files already exist.
            string tempDir = Path.GetTempPath() + Guid.NewGuid().ToString();
            Console.WriteLine(tempDir);
            Directory.CreateDirectory(tempDir);

            string tempFile = tempDir + @"\file";
            string tempOut = tempDir + @"\out";
            bool downloaded = false;

            try
            {
                WebClient wc = new WebClient();

                var sysProxy = WebRequest.GetSystemWebProxy();

                // The first attempt uses the system proxy object unchanged, as in ExecuteNoWindow.
                wc.Proxy = sysProxy;
                wc.Encoding = System.Text.Encoding.UTF8;
                wc.DownloadFile(url, tempFile);
                downloaded = true;
            }
            catch (Exception esys)
            {
                SQliteDatabase.Log.Warn(esys);
                try
                {
                    var sp = WebRequest.GetSystemWebProxy();
                    Uri uri = new Uri(url);
                    var proxyAddress = sp.GetProxy(uri);
                    WebClient wc = new WebClient();
                    if (proxyAddress != uri)
                    {
                        // The retry sets a proxy only when the system settings name one for this
                        // URL, and then bypasses it for local addresses.
                        wc.Proxy = new WebProxy(proxyAddress, true, Const.PROXY_BYPASS_LIST);
                    }

                    wc.Encoding = System.Text.Encoding.UTF8;
                    wc.DownloadFile(url, tempFile);
                    downloaded = true;
                }
                catch (Exception)
                {
                    // Rethrowing sends the retry's error to CheckVerion; the finally block then
                    // skips extraction because downloaded is still false.
                    throw;
                }
            }
            finally
            {
                // Extraction runs only after a successful download, and any exception it raises
                // also goes to CheckVerion.
                if (downloaded)
                {
                    //展開
                    ZipFile.ExtractToDirectory(tempFile, tempOut);

                    string updateFile = tempOut + @"\" + UPDATE_PROGRAM;

                    if (!File.Exists(updateFile))
                    {
                        // An archive without the updater at its top level counts as a failed
                        // download, and UpdateProgram stays unchanged.
                        throw new FileNotFoundException("ダウンロードされたファイルに更新プログラムが見つかりません");
                    }

                    this.UpdateProgram = updateFile;
                }
            }
        }


        /// <summary>
        /// Outcome of an interactive check as stored in VersionCheckState; VersionUnknown covers
        /// both network and parse failures.
        /// </summary>
        public enum CheckResult
        {
            SameVersion,
            SuccessfullyDownloadSiteNewVersion,
            CancelNewVersion,
            FailureDownloadSiteNewVersion,
            VersionUnknown
        }
    }
}
