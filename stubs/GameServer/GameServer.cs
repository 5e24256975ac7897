// Stand-in for the game server: an HTTP host on 127.0.0.1 that routes requests to the in-memory store.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace GameServerStandIn
{
    /// <summary>A running server. Start it with GameServer.Start(port); port 0 picks a free port.</summary>
    public sealed class GameServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly Store store = new Store();
        readonly Router api = new Router();
        readonly Router legacy = new Router();
        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public int Port { get; }
        /// <summary>e.g. http://127.0.0.1:4000; the game's API lives under BaseUrl + "/api".</summary>
        public string BaseUrl => "http://127.0.0.1:" + Port;
        /// <summary>Receives one line per request when set.</summary>
        public Action<string> Log { get; set; }

        GameServer(int port)
        {
            Port = port == 0 ? FreePort() : port;
            ApiRoutes.Register(api, store);
            LegacyRoutes.Register(legacy, store);
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Prefixes.Add("http://localhost:" + Port + "/");
            listener.Start();
            Task.Run(Loop);
        }

        public static GameServer Start(int port = 0) => new GameServer(port);

        /// <summary>Port from the setting GAME_SERVER_PORT, 4000 when unset.</summary>
        public static int PortFromSetting()
        {
            int port;
            return int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out port) ? port : 4000;
        }

        /// <summary>Ends the running arena now: its players get their tier boxes and the next arena starts.</summary>
        public void EndCurrentArena()
        {
            lock (store) store.EndCurrentArena();
        }

        public void Stop()
        {
            if (listener.IsListening) listener.Stop();
            listener.Close();
        }

        public void Dispose() => Stop();

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(ctx));
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            Res res;
            var req = new Req();
            try
            {
                string raw = ctx.Request.RawUrl ?? "/";
                int q = raw.IndexOf('?');
                req.Method = ctx.Request.HttpMethod;
                req.Query = HttpUtility.ParseQueryString(q < 0 ? "" : raw.Substring(q + 1));
                req.Segments = (q < 0 ? raw : raw.Substring(0, q)).Split('/', StringSplitOptions.RemoveEmptyEntries).Select(HttpUtility.UrlDecode).ToArray();
                req.Token = ctx.Request.Headers["X-Api-Token"];
                req.Ip = ctx.Request.RemoteEndPoint?.Address.ToString() ?? "";
                using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    req.RawBody = reader.ReadToEnd();
                try { req.Body = string.IsNullOrWhiteSpace(req.RawBody) ? null : JsonNode.Parse(req.RawBody); }
                catch (JsonException) { req.Body = null; }
                lock (store)
                {
                    store.Tick();
                    res = Dispatch(req);
                }
            }
            catch (Exception e)
            {
                res = Res.Error(500, "Server error", "", e.Message);
            }
            Log?.Invoke(string.Format("{0} {1} -> {2}", req.Method, ctx.Request.RawUrl, res.Status));
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(res.Body, JsonOptions));
                ctx.Response.StatusCode = res.Status;
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }
        }

        Res Dispatch(Req req)
        {
            var s = req.Segments;
            if (s.Length == 0 || s[0] != "api") return Res.NotFound();
            if (s.Length == 2 && s[1] == "status") return new Res(200, new { status = "ok" });
            if (s.Length > 1 && s[1] == "v1")
            {
                req.Segments = s.Skip(2).ToArray();
                if (!(req.Segments.Length == 1 && req.Segments[0] == "registrations"))
                {
                    req.User = store.UserByToken(req.Token);
                    if (req.User == null) return Res.Error(401, "Invalid API token", "X-Api-Token", "The X-Api-Token header is missing or unknown.");
                }
                return api.Run(req);
            }
            req.Segments = s.Skip(1).ToArray();
            return legacy.Run(req);
        }

        public static void Main(string[] args)
        {
            using (var server = Start(PortFromSetting()))
            {
                server.Log = Console.WriteLine;
                Console.WriteLine("Game server listening on " + server.BaseUrl);
                var done = new ManualResetEventSlim();
                Console.CancelKeyPress += (o, e) => { e.Cancel = true; done.Set(); };
                AppDomain.CurrentDomain.ProcessExit += (o, e) => done.Set();
                done.Wait();
            }
        }
    }

    /// <summary>One request: method, path segments below the route root, query, JSON body and caller.</summary>
    sealed class Req
    {
        public string Method, Token, Ip, RawBody;
        public string[] Segments;
        public NameValueCollection Query;
        public JsonNode Body;
        public User User;

        public int QInt(string key, int fallback = 0)
        {
            int v;
            return int.TryParse(Query[key], out v) ? v : fallback;
        }
    }

    sealed class Res
    {
        public int Status;
        public object Body;
        public Res(int status, object body) { Status = status; Body = body; }

        /// <summary>The client's error shape: {"errors":[{"message","field","detail"}]}.</summary>
        public static Res Error(int status, string message, string field = "", string detail = "", object meta = null) =>
            new Res(status, meta == null
                ? (object)new { errors = new[] { new { message, field, detail } } }
                : new { errors = new[] { new { message, field, detail } }, meta });

        public static Res NotFound(string what = "Route") => Error(404, what + " not found");
        public static Res Ok(object body) => new Res(200, body);
    }

    /// <summary>Matches "users/{id}/touch"-style patterns against path segments; {x} captures a segment.</summary>
    sealed class Router
    {
        readonly List<(string method, string[] pattern, Func<Req, string[], Res> handler)> routes = new();

        public void On(string method, string pattern, Func<Req, string[], Res> handler) =>
            routes.Add((method, pattern.Split('/', StringSplitOptions.RemoveEmptyEntries), handler));

        public Res Run(Req req)
        {
            bool pathKnown = false;
            foreach (var (method, pattern, handler) in routes)
            {
                if (pattern.Length != req.Segments.Length) continue;
                var args = new List<string>();
                bool match = true;
                for (int i = 0; i < pattern.Length && match; i++)
                {
                    if (pattern[i].StartsWith("{")) args.Add(req.Segments[i]);
                    else match = pattern[i] == req.Segments[i];
                }
                if (!match) continue;
                pathKnown = true;
                if (method == req.Method) return handler(req, args.ToArray());
            }
            return pathKnown ? Res.Error(405, "Method not allowed") : Res.NotFound();
        }
    }

    /// <summary>Reading values out of the JSON bodies the client sends.</summary>
    static class Body
    {
        public static JsonNode At(this JsonNode n, string key) => n is JsonObject o && o.TryGetPropertyValue(key, out var v) ? v : null;
        public static bool Has(this JsonNode n, string key) => n is JsonObject o && o.ContainsKey(key);

        public static string Str(this JsonNode n, string key)
        {
            var v = n.At(key) as JsonValue;
            return v == null ? null : v.TryGetValue(out string s) ? s : v.ToJsonString();
        }

        public static float Num(this JsonNode n, string key)
        {
            var v = n.At(key) as JsonValue;
            if (v == null) return 0;
            if (v.TryGetValue(out double d)) return (float)d;
            float f;
            return v.TryGetValue(out string s) && float.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f) ? f : 0;
        }

        public static bool Flag(this JsonNode n, string key)
        {
            var v = n.At(key) as JsonValue;
            return v != null && v.TryGetValue(out bool b) && b;
        }

        public static T[] Arr<T>(this JsonNode n, string key, Func<JsonNode, T> map) =>
            n.At(key) is JsonArray a ? a.Select(map).ToArray() : new T[0];
    }
}
