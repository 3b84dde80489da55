// Stand-in for the game's servers: the Tai Xiu chat, a plain WebSocket at ws://<host>:<chat_port>/chat
// speaking the client's socket.io-style text frames 42["event","arg",...] (no Engine.IO handshake).
// adduser names the socket; history answers updatehistory with the last messages (a JSON array
// escaped inside a string); sendchat ["<vip digit><text>", md5(lower(name) + salt)] is checked
// against the salt the client's code holds and broadcast to every socket as updatechat.
// Served with HttpListener's WebSockets: WebSocketSharp-netstandard 1.0.1's server cannot open a
// session on .NET (its WebSocket.open calls Delegate.BeginInvoke, unsupported there).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Server
{
    public class Chat
    {
        const string Salt = "CHAT_SALT_PLACEHOLDER";

        class Line
        {
            public int Id;
            public string User;
            public string Content;
            public string Create;
        }

        class Client
        {
            public WebSocket Socket;
            public string Name = "";
            public readonly SemaphoreSlim SendLock = new SemaphoreSlim(1, 1);
        }

        readonly List<Line> lines = new List<Line>();
        readonly List<Client> clients = new List<Client>();
        readonly object sync = new object();
        readonly HttpListener listener = new HttpListener();
        int nextId = 1;

        /// <summary>Quotes and backslashes would break the client's split on "," and its unescaping.</summary>
        static string Clean(string s) => s.Replace("\\", "/").Replace("\"", "'").Replace("\r", " ").Replace("\n", " ");

        public void Start(Settings settings)
        {
            listener.Prefixes.Add("http://" + settings.host + ":" + settings.chat_port + "/");
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = await listener.GetContextAsync(); }
                    catch { return; }
                    _ = Serve(ctx);
                }
            });
        }

        public void Stop() => listener.Close();

        async Task Serve(HttpListenerContext ctx)
        {
            if (!ctx.Request.IsWebSocketRequest || !ctx.Request.Url.AbsolutePath.StartsWith("/chat"))
            {
                ctx.Response.StatusCode = 400;
                ctx.Response.Close();
                return;
            }
            var c = new Client { Socket = (await ctx.AcceptWebSocketAsync(null)).WebSocket };
            lock (sync)
                clients.Add(c);
            var buffer = new byte[8192];
            var text = new StringBuilder();
            try
            {
                while (c.Socket.State == WebSocketState.Open)
                {
                    var res = await c.Socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (res.MessageType == WebSocketMessageType.Close)
                        break;
                    text.Append(Encoding.UTF8.GetString(buffer, 0, res.Count));
                    if (!res.EndOfMessage)
                        continue;
                    await OnMessage(c, text.ToString());
                    text.Clear();
                }
                await c.Socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
            }
            catch (Exception)
            {
            }
            finally
            {
                lock (sync)
                    clients.Remove(c);
                c.Socket.Dispose();
            }
        }

        async Task OnMessage(Client c, string frame)
        {
            if (!frame.StartsWith("42["))
                return;
            List<string> args;
            try
            {
                args = JsonSerializer.Deserialize<List<string>>(frame.Substring(2));
            }
            catch (JsonException)
            {
                return;
            }
            if (args == null || args.Count == 0)
                return;
            switch (args[0])
            {
                case "adduser":
                    c.Name = args.Count > 1 ? Clean(args[1]) : "";
                    break;
                case "history":
                    await Send(c, HistoryFrame());
                    break;
                case "sendchat":
                    if (args.Count < 3 || c.Name.Length == 0 || args[1].Trim().Length < 2)
                        return;
                    if (args[2] != Util.Md5(c.Name.ToLowerInvariant() + Salt))
                        return;
                    string update = Add(c.Name, Clean(args[1]));
                    List<Client> all;
                    lock (sync)
                        all = clients.ToList();
                    foreach (var other in all)
                        await Send(other, update);
                    break;
            }
        }

        static async Task Send(Client c, string frame)
        {
            await c.SendLock.WaitAsync();
            try
            {
                if (c.Socket.State == WebSocketState.Open)
                    await c.Socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(frame)), WebSocketMessageType.Text, true, CancellationToken.None);
            }
            catch (Exception)
            {
            }
            finally
            {
                c.SendLock.Release();
            }
        }

        string Add(string user, string content)
        {
            lock (sync)
            {
                var line = new Line { Id = nextId++, User = user, Content = content, Create = DateTime.Now.ToString("HH:mm:ss") };
                lines.Add(line);
                if (lines.Count > 50)
                    lines.RemoveAt(0);
                return "42[\"updatechat\",\"" + line.User + "\",\"" + line.Content + "\",\"" + line.Create + "\"]";
            }
        }

        string HistoryFrame()
        {
            lock (sync)
            {
                var items = lines.Skip(Math.Max(0, lines.Count - 30)).Select(l =>
                    "{\\\"Id\\\":" + l.Id + ",\\\"Username\\\":\\\"" + l.User + "\\\",\\\"Content\\\":\\\"" + l.Content + "\\\",\\\"Create\\\":\\\"" + l.Create + "\\\"}");
                return "42[\"updatehistory\",\"[" + string.Join(",", items) + "]\"]";
            }
        }
    }
}
