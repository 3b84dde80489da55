// Stand-in for the Unity engine's web requests: WWW, WWWForm and UnityEngine.Networking
// (UnityWebRequest and its handlers). Real HTTP with HttpClient on a worker thread; the result is
// applied on the main loop (EngineLoop.Post), so a coroutine yielding the request resumes on a frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, byte[]>> m_Fields = new List<KeyValuePair<string, byte[]>>();
        readonly List<string> m_FileNames = new List<string>();
        readonly List<string> m_Types = new List<string>();
        readonly string m_Boundary = "----UnityForm" + Guid.NewGuid().ToString("N").Substring(0, 16);
        bool m_Multipart;

        public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }

        public void AddField(string fieldName, string value, Encoding e)
        {
            m_Fields.Add(new KeyValuePair<string, byte[]>(fieldName, e.GetBytes(value ?? "")));
            m_FileNames.Add(null);
            m_Types.Add(null);
        }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_Multipart = true;
            m_Fields.Add(new KeyValuePair<string, byte[]>(fieldName, contents ?? new byte[0]));
            m_FileNames.Add(fileName ?? fieldName + ".dat");
            m_Types.Add(mimeType ?? "application/octet-stream");
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = m_Multipart ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded";
                return h;
            }
        }

        /// <summary>The body: url-encoded fields, or multipart when binary data was added.</summary>
        public byte[] data
        {
            get
            {
                if (!m_Multipart)
                {
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < m_Fields.Count; i++)
                    {
                        if (i > 0) sb.Append('&');
                        sb.Append(WWW.EscapeURL(m_Fields[i].Key)).Append('=').Append(WWW.EscapeURL(Encoding.UTF8.GetString(m_Fields[i].Value)));
                    }
                    return Encoding.ASCII.GetBytes(sb.ToString());
                }
                using (MemoryStream ms = new MemoryStream())
                {
                    for (int i = 0; i < m_Fields.Count; i++)
                    {
                        StringBuilder head = new StringBuilder();
                        head.Append("--").Append(m_Boundary).Append("\r\n");
                        head.Append("Content-Disposition: form-data; name=\"").Append(m_Fields[i].Key).Append('"');
                        if (m_FileNames[i] != null) head.Append("; filename=\"").Append(m_FileNames[i]).Append('"');
                        head.Append("\r\n");
                        head.Append("Content-Type: ").Append(m_Types[i] ?? "text/plain; charset=\"utf-8\"").Append("\r\n\r\n");
                        byte[] hb = Encoding.UTF8.GetBytes(head.ToString());
                        ms.Write(hb, 0, hb.Length);
                        ms.Write(m_Fields[i].Value, 0, m_Fields[i].Value.Length);
                        ms.Write(new byte[] { 13, 10 }, 0, 2);
                    }
                    byte[] end = Encoding.UTF8.GetBytes("--" + m_Boundary + "--\r\n");
                    ms.Write(end, 0, end.Length);
                    return ms.ToArray();
                }
            }
        }
    }

    /// <summary>The result of one HTTP exchange, applied on the main loop.</summary>
    internal sealed class HttpResult
    {
        public long code;
        public byte[] data = new byte[0];
        public string error;
        public bool networkError;
        public string statusLine;
        public Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }

    internal static class Http
    {
        static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { UseCookies = false, AllowAutoRedirect = true })
        {
            Timeout = Timeout.InfiniteTimeSpan
        };

        /// <summary>Sends on a worker thread; `done` runs on the main loop.</summary>
        internal static CancellationTokenSource Send(string method, string url, byte[] body, Dictionary<string, string> headers, int timeoutSeconds, Action<HttpResult> done)
        {
            CancellationTokenSource cts = timeoutSeconds > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds)) : new CancellationTokenSource();
            Task.Run(async () =>
            {
                HttpResult r = new HttpResult();
                try
                {
                    using (HttpRequestMessage req = new HttpRequestMessage(new HttpMethod(method), url))
                    {
                        if (body != null) req.Content = new ByteArrayContent(body);
                        foreach (KeyValuePair<string, string> h in headers)
                        {
                            if (h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                            {
                                if (req.Content == null) req.Content = new ByteArrayContent(new byte[0]);
                                req.Content.Headers.Remove(h.Key);
                                req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                            }
                            else
                            {
                                req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                            }
                        }
                        using (HttpResponseMessage resp = await s_Client.SendAsync(req, cts.Token).ConfigureAwait(false))
                        {
                            r.code = (long)resp.StatusCode;
                            r.data = await resp.Content.ReadAsByteArrayAsync(cts.Token).ConfigureAwait(false);
                            r.statusLine = "HTTP/" + resp.Version + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                            foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Headers) r.headers[h.Key] = string.Join(", ", h.Value);
                            foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Content.Headers) r.headers[h.Key] = string.Join(", ", h.Value);
                            if (r.code >= 400) r.error = "HTTP/1.1 " + r.code + " " + resp.ReasonPhrase;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    r.networkError = true;
                    r.error = cts.IsCancellationRequested && timeoutSeconds > 0 ? "Request timeout" : "Request aborted";
                }
                catch (Exception ex) when (ex is HttpRequestException || ex is IOException || ex is InvalidOperationException || ex is UriFormatException || ex is NotSupportedException || ex is ArgumentException)
                {
                    r.networkError = true;
                    r.error = ex is InvalidOperationException || ex is UriFormatException || ex is ArgumentException ? "Cannot resolve destination host" : "Cannot connect to destination host";
                }
                EngineLoop.Post(() => done(r));
            });
            return cts;
        }
    }

    /// <summary>The engine's older web request: starts at construction; yield it to wait.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        HttpResult m_Result;
        bool m_Done;

        public WWW(string url) : this(url, null, new Dictionary<string, string>()) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData) : this(url, postData, new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Http.Send(postData == null ? "GET" : "POST", url, postData, headers ?? new Dictionary<string, string>(), 0, r =>
            {
                m_Result = r;
                m_Done = true;
            });
        }

        public string url { get; private set; }
        public bool isDone { get { return m_Done; } }
        /// <summary>
        /// Progress is only ever 0 or 1 in this stub, unlike Unity, which reports partial progress
        /// while the request runs.
        /// </summary>
        public float progress { get { return m_Done ? 1f : 0f; } }
        public float uploadProgress { get { return m_Done ? 1f : 0f; } }
        public override bool keepWaiting { get { return !m_Done; } }
        public byte[] bytes { get { return m_Done ? m_Result.data : new byte[0]; } }
        public int bytesDownloaded { get { return bytes.Length; } }
        public string text { get { return m_Done ? Encoding.UTF8.GetString(m_Result.data) : ""; } }
        public string error { get { return m_Done ? m_Result.error : null; } }

        public Dictionary<string, string> responseHeaders
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                if (!m_Done) return h;
                foreach (KeyValuePair<string, string> kv in m_Result.headers) h[kv.Key.ToUpperInvariant()] = kv.Value;
                if (m_Result.statusLine != null) h["STATUS"] = m_Result.statusLine;
                return h;
            }
        }

        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                if (m_Done) t.LoadImage(m_Result.data);
                return t;
            }
        }

        public Texture2D textureNonReadable { get { return texture; } }

        public void LoadImageIntoTexture(Texture2D texture)
        {
            if (m_Done && texture != null) texture.LoadImage(m_Result.data);
        }

        public AssetBundle assetBundle
        {
            get { return m_Done && m_Result.error == null ? AssetBundle.LoadFromMemory(m_Result.data) : null; }
        }

        /// <summary>
        /// Dispose does nothing here, while in Unity disposing a WWW stops a request that is still
        /// running and frees its native resources.
        /// </summary>
        public void Dispose() { }

        public static string EscapeURL(string s) { return UnityWebRequest.EscapeURL(s); }
        public static string EscapeURL(string s, Encoding e) { return UnityWebRequest.EscapeURL(s, e); }
        public static string UnEscapeURL(string s) { return UnityWebRequest.UnEscapeURL(s); }
        public static string UnEscapeURL(string s, Encoding e) { return UnityWebRequest.UnEscapeURL(s, e); }
    }
}

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data { get { return m_Data; } }
        public string contentType { get; set; }
        /// <summary>
        /// This is always 1 in this stub, whereas Unity reports how much of the upload has been
        /// sent.
        /// </summary>
        public float progress { get { return 1f; } }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_Data = data; }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] m_Data;
        internal bool m_Done;

        public bool isDone { get { return m_Done; } }
        public byte[] data { get { return m_Data; } }
        public string text { get { return m_Data == null ? null : Encoding.UTF8.GetString(m_Data); } }
        public virtual void Dispose() { }
        internal virtual void Received(byte[] data, bool ok)
        {
            m_Data = data;
            m_Done = true;
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public static string GetContent(UnityWebRequest www) { return www.downloadHandler?.text; }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D m_Texture;

        public DownloadHandlerTexture() { }
        /// <summary>
        /// The readable flag is ignored, so the texture is built the same way either way; in Unity,
        /// passing false gives a texture that is not readable from script.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { }

        public Texture2D texture { get { return m_Texture; } }

        internal override void Received(byte[] data, bool ok)
        {
            base.Received(data, ok);
            if (!ok) return;
            m_Texture = new Texture2D(2, 2);
            m_Texture.LoadImage(data);
        }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            return (www.downloadHandler as DownloadHandlerTexture)?.texture;
        }
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        readonly string m_Url;
        AssetBundle m_Bundle;

        /// <summary>
        /// The crc here, and the version in the next overload, are ignored, so no check is made;
        /// Unity compares a nonzero crc with the downloaded bundle and fails the load when they
        /// differ.
        /// </summary>
        public DownloadHandlerAssetBundle(string url, uint crc) { m_Url = url; }
        public DownloadHandlerAssetBundle(string url, uint version, uint crc) { m_Url = url; }

        public AssetBundle assetBundle { get { return m_Bundle; } }

        /// <summary>The bundle is named like the last segment of its URL.</summary>
        internal override void Received(byte[] data, bool ok)
        {
            base.Received(data, ok);
            if (!ok) return;
            m_Bundle = AssetBundle.LoadFromMemory(data);
            if (string.IsNullOrEmpty(m_Bundle.name))
            {
                string path = m_Url.Split('?')[0].TrimEnd('/');
                m_Bundle.name = path.Substring(path.LastIndexOf('/') + 1);
            }
        }

        public static AssetBundle GetContent(UnityWebRequest www)
        {
            return (www.downloadHandler as DownloadHandlerAssetBundle)?.assetBundle;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbHEAD = "HEAD";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";
        public const string kHttpVerbCREATE = "CREATE";
        public const string kHttpVerbDELETE = "DELETE";

        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        HttpResult m_Result;
        UnityWebRequestAsyncOperation m_Op;
        CancellationTokenSource m_Cts;

        public UnityWebRequest() { method = kHttpVerbGET; }
        public UnityWebRequest(string url) : this() { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public Uri uri { get { return new Uri(url); } set { url = value.ToString(); } }
        public string method { get; set; }
        public int timeout { get; set; }
        /// <summary>
        /// Setting redirectLimit, useHttpContinue or chunkedTransfer has no effect in this stub,
        /// because Send never reads them, while Unity applies them to the request; here redirects
        /// follow the HttpClient handler's own limit.
        /// </summary>
        public int redirectLimit { get; set; } = 32;
        public bool useHttpContinue { get; set; } = true;
        public bool chunkedTransfer { get; set; }
        /// <summary>
        /// Both dispose flags are stored but never read, since Dispose below is empty.
        /// </summary>
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone { get { return m_Result != null; } }
        public bool isNetworkError { get { return m_Result != null && m_Result.networkError; } }
        public bool isHttpError { get { return m_Result != null && !m_Result.networkError && m_Result.code >= 400; } }
        public bool isModifiable { get { return m_Op == null; } }
        public long responseCode { get { return m_Result == null ? -1 : m_Result.code; } }
        public string error { get { return m_Result?.error; } }
        /// <summary>
        /// Both progress values jump from 0 straight to 1 on completion, with -1 before sending,
        /// unlike Unity, which reports fractions in between.
        /// </summary>
        public float downloadProgress { get { return m_Result == null ? (m_Op == null ? -1f : 0f) : 1f; } }
        public float uploadProgress { get { return m_Result == null ? (m_Op == null ? -1f : 0f) : 1f; } }
        public ulong downloadedBytes { get { return m_Result == null ? 0UL : (ulong)m_Result.data.Length; } }
        public ulong uploadedBytes { get { return m_Result == null || uploadHandler?.data == null ? 0UL : (ulong)uploadHandler.data.Length; } }

        public Result result
        {
            get
            {
                if (m_Result == null) return Result.InProgress;
                if (m_Result.networkError) return Result.ConnectionError;
                return m_Result.code >= 400 ? Result.ProtocolError : Result.Success;
            }
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        }

        public static UnityWebRequest Delete(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbDELETE);
        }

        public static UnityWebRequest Head(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbHEAD);
        }

        /// <summary>The string is sent as it is, as application/x-www-form-urlencoded.</summary>
        public static UnityWebRequest Post(string uri, string postData)
        {
            return Post(uri, postData, "application/x-www-form-urlencoded");
        }

        public static UnityWebRequest Post(string uri, string postData, string contentType)
        {
            UploadHandlerRaw up = new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")) { contentType = contentType };
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), up);
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UploadHandlerRaw up = new UploadHandlerRaw(formData.data) { contentType = formData.headers["Content-Type"] };
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), up);
        }

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            WWWForm form = new WWWForm();
            foreach (KeyValuePair<string, string> kv in formFields) form.AddField(kv.Key, kv.Value);
            return Post(uri, form);
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            UploadHandlerRaw up = new UploadHandlerRaw(bodyData) { contentType = "application/octet-stream" };
            return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), up);
        }

        public static UnityWebRequest Put(string uri, string bodyData) { return Put(uri, Encoding.UTF8.GetBytes(bodyData ?? "")); }

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            m_Headers[name] = value;
        }

        public string GetRequestHeader(string name) { return m_Headers.TryGetValue(name, out string v) ? v : null; }

        public string GetResponseHeader(string name)
        {
            return m_Result != null && m_Result.headers.TryGetValue(name, out string v) ? v : null;
        }

        public Dictionary<string, string> GetResponseHeaders()
        {
            return m_Result == null ? null : new Dictionary<string, string>(m_Result.headers);
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Op != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be sent again.");
            m_Op = new UnityWebRequestAsyncOperation { webRequest = this };
            Dictionary<string, string> headers = new Dictionary<string, string>(m_Headers, StringComparer.OrdinalIgnoreCase);
            byte[] body = uploadHandler?.data;
            if (body != null && !headers.ContainsKey("Content-Type") && uploadHandler.contentType != null) headers["Content-Type"] = uploadHandler.contentType;
            m_Cts = Http.Send(method ?? kHttpVerbGET, url, body, headers, timeout, r =>
            {
                if (m_Result != null) return;
                m_Result = r;
                downloadHandler?.Received(r.data, !r.networkError && r.code < 400);
                m_Op.Complete();
            });
            return m_Op;
        }

        [Obsolete] public AsyncOperation Send() { return SendWebRequest(); }

        public void Abort()
        {
            m_Cts?.Cancel();
        }

        /// <summary>
        /// Dispose does nothing here; Unity frees the native request and disposes the handlers as
        /// the two dispose flags direct.
        /// </summary>
        public void Dispose() { }

        public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }

        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            if (s.Length == 0) return "";
            return Encoding.ASCII.GetString(WebUtility.UrlEncodeToBytes(e.GetBytes(s), 0, e.GetByteCount(s)));
        }

        public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }

        public static string UnEscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            if (s.IndexOf('%') < 0 && s.IndexOf('+') < 0) return s;
            byte[] b = Encoding.ASCII.GetBytes(s);
            return e.GetString(WebUtility.UrlDecodeToBytes(b, 0, b.Length));
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) { return GetTexture(uri, false); }

        public static UnityWebRequest GetTexture(string uri, bool nonReadable)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null);
        }
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri) { return GetAssetBundle(uri, 0u); }

        public static UnityWebRequest GetAssetBundle(string uri, uint crc)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAssetBundle(uri, crc), null);
        }

        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAssetBundle(uri, version, crc), null);
        }

        /// <summary>
        /// The hash is ignored, so no caching happens; Unity uses it to store the bundle and reuse
        /// it from its cache.
        /// </summary>
        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc = 0)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAssetBundle(uri, crc), null);
        }
    }
}

namespace UnityEngine
{
    [Serializable]
    public struct Hash128
    {
        readonly string m_Text;
        Hash128(string text) { m_Text = text; }
        /// <summary>
        /// Parse keeps the string as given with no hex check, unlike Unity, which parses a 32-digit
        /// hex value.
        /// </summary>
        public static Hash128 Parse(string hashString) { return new Hash128(hashString); }
        /// <summary>
        /// Compute gives 8 hex digits from string.GetHashCode, which .NET can vary from one process
        /// to the next; Unity returns a 128-bit hash that is the same on every run.
        /// </summary>
        public static Hash128 Compute(string data) { return new Hash128(data.GetHashCode().ToString("x8")); }
        public bool isValid { get { return !string.IsNullOrEmpty(m_Text); } }
        public override string ToString() { return m_Text ?? "00000000000000000000000000000000"; }
    }
}
