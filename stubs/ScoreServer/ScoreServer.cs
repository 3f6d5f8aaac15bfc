// Stand-in for the game's global score server (which can't be had here): a small
// HTTP server on a loopback port that keeps posted scores in memory while it runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ScoreServerStub
{
    public class ScoreServer : IDisposable
    {
        const int PageSize = 24;
        static readonly string[] ModeNames = { "Classic", "Ltd. Silos", "Ltd. Resources", "Instant Death", "Endless" };

        class Row { public string Name; public int Score; public string UserId; public int Mode; public int Seq; public Dictionary<string, string> Fields; }

        readonly HttpListener listener = new HttpListener();
        readonly List<Row> rows = new List<Row>();
        readonly object gate = new object();

        public int Port { get; }

        ScoreServer(int port) { Port = port; }

        public static ScoreServer Start(int port)
        {
            if (port == 0) // pick a free loopback port
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start(); port = ((IPEndPoint)probe.LocalEndpoint).Port; probe.Stop();
            }
            var server = new ScoreServer(port);
            // Wildcard host: the game uses this as an HTTP proxy, so requests name other hosts.
            server.listener.Prefixes.Add("http://*:" + port + "/");
            server.listener.Start();
            new Thread(server.Loop) { IsBackground = true }.Start();
            return server;
        }

        public void Dispose() { try { listener.Close(); } catch (ObjectDisposedException) { } }

        void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch (Exception) { return; }
                try { Handle(ctx); }
                catch (Exception) { try { ctx.Response.Abort(); } catch (Exception) { } }
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            string body;
            using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            var form = ParseForm(body);
            string path = ctx.Request.Url.AbsolutePath, reply;
            int status = 200;
            if (path.EndsWith("/dg_app/postscore_vg.php")) reply = PostScore(form);
            else if (path.EndsWith("/dg_app/getscores_vg.php")) reply = GetScores(form);
            else if (path.EndsWith("/dg_app/gethighestscore_vg.php")) reply = GetHighest(form);
            else { status = 404; reply = "Error 404 - not found"; }
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "text/plain";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        string PostScore(Dictionary<string, string> form)
        {
            if (!TryInt(form, "score", out int score) || !TryInt(form, "mode", out int mode)) return "error: bad score";
            lock (gate)
                rows.Add(new Row { Name = Get(form, "name"), Score = score, UserId = Get(form, "userid"), Mode = mode, Seq = rows.Count, Fields = form });
            return "ok";
        }

        string GetScores(Dictionary<string, string> form)
        {
            TryInt(form, "mode", out int mode);
            if (!TryInt(form, "page", out int page) || page < 1) page = 1;
            List<Row> ranked = Ranked(mode);
            if (ranked.Count == 0) return "No Scores Flynn";
            var sb = new StringBuilder();
            foreach (Row r in ranked.Skip((page - 1) * PageSize).Take(PageSize))
                sb.Append(Uri.EscapeDataString(r.Name)).Append(',').Append(r.Score).Append(',').Append(Uri.EscapeDataString(r.UserId)).Append('|');
            return sb.ToString();
        }

        string GetHighest(Dictionary<string, string> form)
        {
            string userId = Get(form, "userid");
            Row best;
            lock (gate)
                best = rows.Where(r => r.UserId == userId).OrderByDescending(r => r.Score).ThenBy(r => r.Seq).FirstOrDefault();
            if (best == null) return "No global score yet - save one at the end of a game!";
            List<Row> ranked = Ranked(best.Mode);
            string modeName = best.Mode >= 0 && best.Mode < ModeNames.Length ? ModeNames[best.Mode] : "mode " + best.Mode;
            return "Your best global score: " + best.Score + " (rank " + (ranked.IndexOf(best) + 1) + " of " + ranked.Count + " in " + modeName + ")";
        }

        List<Row> Ranked(int mode)
        {
            lock (gate)
                return rows.Where(r => r.Mode == mode).OrderByDescending(r => r.Score).ThenBy(r => r.Seq).ToList();
        }

        static string Get(Dictionary<string, string> form, string key) => form.TryGetValue(key, out string v) ? v : "";

        static bool TryInt(Dictionary<string, string> form, string key, out int value) =>
            int.TryParse(Get(form, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);

        static Dictionary<string, string> ParseForm(string body)
        {
            var form = new Dictionary<string, string>();
            foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? "" : pair.Substring(eq + 1);
                form[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
            }
            return form;
        }

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8765;
            ScoreServer server = Start(port);
            Console.WriteLine("Score server listening on http://127.0.0.1:" + server.Port + "/ (use http_proxy=http://127.0.0.1:" + server.Port + ")");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
