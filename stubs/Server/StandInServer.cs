// Part of the server stand-in (stubs/Server): start/stop, the HTTP side on 127.0.0.1 (one endpoint
// for every web op, plus /collect for analytics hits) and the test-facing settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Server.Wire;

namespace Server
{
    /// <summary>One request that reached /collect (the analytics recorder).</summary>
    public sealed class AnalyticsHit
    {
        public string Method { get; set; }
        public string Query { get; set; }
        public string Body { get; set; }
        /// <summary>Form fields from the query string and the body, later ones win.</summary>
        public Dictionary<string, string> Parameters { get; set; }
    }

    /// <summary>A report as Report_Submit kept it.</summary>
    public sealed class KeptReport
    {
        public string UserId { get; set; }
        public string ApplicationId { get; set; }
        public ReportModel Report { get; set; }
    }

    /// <summary>A transaction Transaction_Validate accepted.</summary>
    public sealed class KeptTransaction
    {
        public string UserId { get; set; }
        public string ApplicationId { get; set; }
        public TransactionModel Transaction { get; set; }
    }

    public sealed class StandInServer
    {
        const int MaxBodyBytes = 1 << 20;
        const int MaxKept = 1000;

        readonly HttpListener listener;
        readonly WebOps web;
        readonly SocketGroups sockets;
        readonly object keptLock = new object();
        readonly List<AnalyticsHit> analyticsHits = new List<AnalyticsHit>();
        volatile bool stopped;

        public int HttpPort { get; private set; }
        public int TcpPort { get; private set; }

        /// <summary>Transaction_Validate refuses (401) unless this is set.</summary>
        public bool AllowTransactions { get => web.AllowTransactions; set => web.AllowTransactions = value; }

        /// <summary>Minimum app version Application_Check answers with.</summary>
        public string MinimumVersion { get => web.MinimumVersion; set => web.MinimumVersion = value ?? "0"; }

        public IReadOnlyList<KeptReport> Reports => web.GetReports();
        public IReadOnlyList<KeptTransaction> Transactions => web.GetTransactions();
        public IReadOnlyList<AnalyticsHit> AnalyticsHits { get { lock (keptLock) return analyticsHits.ToArray(); } }

        StandInServer(HttpListener listener, int httpPort, SocketGroups sockets, WebOps web)
        {
            this.listener = listener;
            this.HttpPort = httpPort;
            this.sockets = sockets;
            this.TcpPort = sockets.Port;
            this.web = web;
        }

        /// <summary>Starts both sides on 127.0.0.1. A port of 0 picks a free one.</summary>
        public static StandInServer Start(int httpPort = 5080, int tcpPort = 11500)
        {
            var web = new WebOps(LocalizationData.LoadBesideServer());
            // Public containers (user "0") the server holds from the start: metadata.json beside the server.
            string seed = Path.Combine(Path.GetDirectoryName(typeof(StandInServer).Assembly.Location), "metadata.json");
            if (File.Exists(seed))
                foreach (var c in JArray.Parse(File.ReadAllText(seed)))
                    web.SetContainer((string)c["ApplicationId"], "0", (string)c["Name"], c["Data"].ToString(Newtonsoft.Json.Formatting.None));
            HttpListener listener = null;
            int port = httpPort;
            for (int attempt = 0; ; attempt++)
            {
                if (httpPort == 0) port = FreePort();
                listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                try { listener.Start(); break; }
                catch (HttpListenerException) when (httpPort == 0 && attempt < 5) { listener.Close(); }
            }
            SocketGroups sockets;
            try { sockets = SocketGroups.Start(tcpPort, web); }
            catch { listener.Close(); throw; }
            var server = new StandInServer(listener, port, sockets, web);
            Task.Run(server.AcceptLoop);
            return server;
        }

        public void Stop()
        {
            if (stopped) return;
            stopped = true;
            try { listener.Stop(); listener.Close(); } catch (Exception) { }
            sockets.Stop();
        }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        async Task AcceptLoop()
        {
            while (!stopped)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync().ConfigureAwait(false); }
                catch (Exception) { if (stopped) return; continue; }
                _ = Task.Run(() => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                string body = ReadBody(request);
                WebAnswer answer;
                if (body == null)
                    answer = WebAnswer.Fail(413, "body too large");
                else if (request.Url.AbsolutePath.TrimEnd('/') == "/collect")
                    answer = RecordHit(request, body);
                else if (request.HttpMethod != "POST")
                    answer = WebAnswer.Fail(405, "web ops are POSTed");
                else
                    answer = web.Handle(body);

                byte[] bytes = Encoding.UTF8.GetBytes(answer.Body ?? "");
                response.StatusCode = answer.Status;
                response.ContentType = answer.Json ? "application/json; charset=utf-8" : "text/plain; charset=utf-8";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Server stand-in: request failed: " + e.Message);
                try { response.StatusCode = 500; } catch (Exception) { }
            }
            finally
            {
                try { response.Close(); } catch (Exception) { }
            }
        }

        static string ReadBody(HttpListenerRequest request)
        {
            if (!request.HasEntityBody) return "";
            var buffer = new MemoryStream();
            var chunk = new byte[8192];
            int n;
            while ((n = request.InputStream.Read(chunk, 0, chunk.Length)) > 0)
            {
                buffer.Write(chunk, 0, n);
                if (buffer.Length > MaxBodyBytes) return null;
            }
            return (request.ContentEncoding ?? Encoding.UTF8).GetString(buffer.ToArray());
        }

        WebAnswer RecordHit(HttpListenerRequest request, string body)
        {
            string query = request.Url.Query.TrimStart('?');
            var parameters = new Dictionary<string, string>();
            AddForm(parameters, query);
            AddForm(parameters, body);
            lock (keptLock)
            {
                if (analyticsHits.Count >= MaxKept) analyticsHits.RemoveAt(0);
                analyticsHits.Add(new AnalyticsHit { Method = request.HttpMethod, Query = query, Body = body, Parameters = parameters });
            }
            return WebAnswer.Ok("");
        }

        static void AddForm(Dictionary<string, string> into, string form)
        {
            if (string.IsNullOrEmpty(form)) return;
            foreach (string pair in form.Split('&', '\n'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? "" : pair.Substring(eq + 1);
                into[WebUtility.UrlDecode(key)] = WebUtility.UrlDecode(value);
            }
        }
    }

    /// <summary>What a web op answers: 200 with the body, or a failure status with a short message.</summary>
    internal readonly struct WebAnswer
    {
        public readonly int Status;
        public readonly string Body;
        public readonly bool Json;

        WebAnswer(int status, string body, bool json) { Status = status; Body = body; Json = json; }

        public static WebAnswer Ok(string text) => new WebAnswer(200, text, false);
        public static WebAnswer OkJson(object value) => new WebAnswer(200, JsonConvert.SerializeObject(value), true);
        public static WebAnswer OkJsonText(string json) => new WebAnswer(200, json, true);
        /// <summary>The message must not hold another status code: the client searches the failure text for them.</summary>
        public static WebAnswer Fail(int status, string message) => new WebAnswer(status, message, false);
    }
}
