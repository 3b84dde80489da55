// Stand-in for the game's servers: the HTTP side. An HttpListener on http://<host>:<http_port>/
// serves the web API under /api/<name> (the answer envelope {error,message,status,data}, or a bare
// array where the client reads one), the test hooks /api/_otp, /api/_captcha and /api/_userconfig,
// the user_config link /api/userconfig, and plain files the client downloads: game icons and
// avatars (blank PNGs), asset bundles (/bundles/<name>: {"name":"<name>"}, read by the engine stand-in), partner-game and event pages
// (tiny HTML). Every request runs under the state lock, one at a time.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Web;

namespace Server
{
    /// <summary>One web API call: its query and form fields and the session it carries.</summary>
    public class Req
    {
        public string Method;
        public string Name;
        public NameValueCollection Query;
        public NameValueCollection Form;
        public string Token;
        public Account User;

        public string Get(string key) => Form[key] ?? Query[key] ?? "";

        public int Int(string key, int def = 0) => int.TryParse(Get(key).Trim(), out int v) ? v : def;

        public long Money(string key) => Util.ParseMoney(Get(key));
    }

    public delegate object Handler(Req r);

    public class WebApi
    {
        public const string SessionExpired = "Phiên đăng nhập đã hết hạn hoặc tài khoản đã bị khóa. Vui lòng đăng nhập lại!";

        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            IncludeFields = true,
        };

        readonly State st;
        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, (Handler Handle, bool Auth)> routes = new Dictionary<string, (Handler, bool)>(StringComparer.OrdinalIgnoreCase);

        public WebApi(State state)
        {
            st = state;
        }

        public State State => st;

        /// <summary>auth: the call needs a live session (Authorization header); r.User is set.</summary>
        public void Route(string name, bool auth, Handler h) => routes[name] = (h, auth);

        public void Start()
        {
            listener.Prefixes.Add(st.Settings.BaseUrl);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); }
                    catch { return; }
                    ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop() => listener.Close();

        public static Dictionary<string, object> Ok(object data = null, string message = "Thành công") => new Dictionary<string, object>
        {
            { "error", 0 }, { "message", message }, { "status", 1 }, { "data", data ?? "" },
        };

        public static Dictionary<string, object> Err(int error, string message, object data = null) => new Dictionary<string, object>
        {
            { "error", error }, { "message", message }, { "status", 0 }, { "data", data ?? "" },
        };

        public static string ToJson(object o) => JsonSerializer.Serialize(o, JsonOptions);

        public static Dictionary<string, object> Page(IEnumerable<object> all, int pageNum, int pageSize, string listKey = "Entities", string countKey = "Count")
        {
            var list = all.ToList();
            if (pageNum < 1) pageNum = 1;
            if (pageSize < 1) pageSize = 10;
            return new Dictionary<string, object>
            {
                { listKey, list.Skip((pageNum - 1) * pageSize).Take(pageSize).ToList() },
                { countKey, list.Count },
            };
        }

        void Serve(HttpListenerContext ctx)
        {
            try
            {
                string path = ctx.Request.Url.AbsolutePath;
                if (path.StartsWith("/api/"))
                    Api(ctx, path.Substring(5).Trim('/'));
                else if (path.StartsWith("/icons/") || path.StartsWith("/avatars/"))
                    Send(ctx, 200, "image/png", Png.Blank(64, 64));
                else if (path.StartsWith("/bundles/"))
                    Send(ctx, 200, "application/octet-stream", Encoding.UTF8.GetBytes("{\"name\":\"" + path.Substring(9).Trim('/') + "\"}"));
                else if (path.StartsWith("/game/") || path.StartsWith("/event"))
                    Send(ctx, 200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes(
                        "<html><body><h1>" + WebUtility.HtmlEncode(path) + "</h1><p>" + WebUtility.HtmlEncode(ctx.Request.Url.Query) + "</p></body></html>"));
                else
                    Send(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("web error: " + e);
                try { Send(ctx, 500, "text/plain", Encoding.UTF8.GetBytes("server error")); } catch { }
            }
        }

        void Api(HttpListenerContext ctx, string name)
        {
            var r = new Req
            {
                Method = ctx.Request.HttpMethod,
                Name = name,
                Query = HttpUtility.ParseQueryString(ctx.Request.Url.Query),
                Form = ReadForm(ctx.Request),
            };
            string auth = ctx.Request.Headers["Authorization"] ?? "";
            if (auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                auth = auth.Substring(7);
            r.Token = auth.Trim();

            object answer;
            lock (st.Sync)
            {
                if (st.Tokens.TryGetValue(r.Token, out var acc) && acc.Token == r.Token)
                    r.User = acc;
                if (!routes.TryGetValue(name, out var route))
                    answer = Err(404, "Không tìm thấy API " + name);
                else if (route.Auth && r.User == null)
                    answer = name.Equals("GetMailNoti", StringComparison.OrdinalIgnoreCase) ? Err(2, "Ko") : Err(2, SessionExpired);
                else
                    answer = route.Handle(r);
            }
            // A sign-in that must show a captcha (error 111) is refused with 400: the client reads
            // that as ERROR, the branch where it shows the captcha.
            bool refused = answer is Dictionary<string, object> d && d["error"] is int e && e == 111;
            Send(ctx, refused ? 400 : 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(answer as string ?? ToJson(answer)));
        }

        static NameValueCollection ReadForm(HttpListenerRequest req)
        {
            if (!req.HasEntityBody)
                return new NameValueCollection();
            string body;
            using (var reader = new StreamReader(req.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            string type = req.ContentType ?? "";
            if (type.StartsWith("multipart/form-data"))
            {
                var form = new NameValueCollection();
                string boundary = "--" + type.Substring(type.IndexOf("boundary=") + 9).Trim('"');
                foreach (var part in body.Split(boundary))
                {
                    int head = part.IndexOf("\r\n\r\n");
                    int n = part.IndexOf("name=\"");
                    if (head < 0 || n < 0 || n > head)
                        continue;
                    string key = part.Substring(n + 6, part.IndexOf('"', n + 6) - n - 6);
                    string value = part.Substring(head + 4);
                    if (value.EndsWith("\r\n"))
                        value = value.Substring(0, value.Length - 2);
                    form.Add(key, value);
                }
                return form;
            }
            return HttpUtility.ParseQueryString(body);
        }

        static void Send(HttpListenerContext ctx, int code, string type, byte[] body)
        {
            ctx.Response.StatusCode = code;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }
    }

    /// <summary>A minimal PNG writer (8-bit greyscale) for the captcha image and blank icons.</summary>
    public static class Png
    {
        // 3x5 digit glyphs, one row per 3 bits.
        static readonly int[][] Glyphs =
        {
            new[] { 7, 5, 5, 5, 7 }, new[] { 2, 6, 2, 2, 7 }, new[] { 7, 1, 7, 4, 7 }, new[] { 7, 1, 7, 1, 7 },
            new[] { 5, 5, 7, 1, 1 }, new[] { 7, 4, 7, 1, 7 }, new[] { 7, 4, 7, 5, 7 }, new[] { 7, 1, 2, 2, 2 },
            new[] { 7, 5, 7, 5, 7 }, new[] { 7, 5, 7, 1, 7 },
        };

        public static byte[] Blank(int w, int h) => Encode(w, h, new byte[w * h].Select(_ => (byte)200).ToArray());

        /// <summary>Draws the digits of code, 4 pixels per glyph dot, with a little noise.</summary>
        public static byte[] Captcha(string code)
        {
            const int scale = 4;
            int w = code.Length * 4 * scale + 2 * scale, h = 7 * scale;
            var px = new byte[w * h];
            for (int i = 0; i < px.Length; i++)
                px[i] = (byte)(220 + Util.Rand.Next(36));
            for (int c = 0; c < code.Length; c++)
            {
                var g = Glyphs[code[c] - '0'];
                for (int row = 0; row < 5; row++)
                    for (int col = 0; col < 3; col++)
                        if ((g[row] & (4 >> col)) != 0)
                            for (int dy = 0; dy < scale; dy++)
                                for (int dx = 0; dx < scale; dx++)
                                    px[(scale + row * scale + dy) * w + scale + c * 4 * scale + col * scale + dx] = 20;
            }
            return Encode(w, h, px);
        }

        static byte[] Encode(int w, int h, byte[] grey)
        {
            var raw = new MemoryStream();
            for (int y = 0; y < h; y++)
            {
                raw.WriteByte(0);
                raw.Write(grey, y * w, w);
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true))
                raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            BE(ihdr, 0, w);
            BE(ihdr, 4, h);
            ihdr[8] = 8;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BE(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var len = new byte[4];
            BE(len, 0, data.Length);
            s.Write(len);
            var td = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(td);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in td)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            crc ^= 0xFFFFFFFF;
            var c = new byte[4];
            BE(c, 0, (int)crc);
            s.Write(c);
        }
    }
}
