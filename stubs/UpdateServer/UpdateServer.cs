// Stands for the version-check and update-download server of Lorrelix
// (Lorrelix.View.MainT.VersionCheck.VersionChecker; its address is AppData.DownloadUrl in AppData.db),
// which cannot be had. It listens on 127.0.0.1 and serves the files of the folder it is given:
// GET / and GET /version.json answer <folder>/version.json, the version JSON VersionChecker reads
// ({"2023":{"Version":"x.y.z","DownloadUrl":"…","Message":"…"}} or a top-level {Version, DownloadUrl, Message});
// GET /<name> answers <folder>/<name>, e.g. the update package (a zip holding LorrelixUpdate.exe)
// that the DownloadUrl in version.json names.
using System;
using System.IO;
using System.Net;

namespace UpdateServer
{
    public sealed class Server : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string folder;

        public Server(int port, string folder)
        {
            this.folder = folder;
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
                // Only files directly in the folder are served.
                string name = Path.GetFileName(Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath));
                if (name.Length == 0) name = "version.json";
                string file = Path.Combine(folder, name);
                if (ctx.Request.HttpMethod != "GET" || !File.Exists(file))
                {
                    ctx.Response.StatusCode = ctx.Request.HttpMethod != "GET" ? 405 : 404;
                    ctx.Response.Close();
                    return;
                }
                byte[] bytes = File.ReadAllBytes(file);
                ctx.Response.ContentType = name.EndsWith(".json", StringComparison.OrdinalIgnoreCase)
                    ? "application/json; charset=UTF-8" : "application/octet-stream";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
                Console.WriteLine($"GET {name}");
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                try { ctx.Response.StatusCode = 500; ctx.Response.Close(); } catch (Exception) { }
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    public static class Program
    {
        // UpdateServer <folder> [--port 8082]
        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: UpdateServer <folder> [--port 8082]");
                Environment.Exit(2);
            }
            int port = args.Length > 2 && args[1] == "--port" ? int.Parse(args[2]) : 8082;
            using (new Server(port, Path.GetFullPath(args[0])))
            {
                Console.WriteLine($"update server on http://127.0.0.1:{port}/version.json, folder {args[0]}; Ctrl+C stops it");
                var stop = new System.Threading.ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
        }
    }
}
