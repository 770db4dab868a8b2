// Stand-in for UnityEngine.Networking (Unity web requests): real HTTP through System.Net.Http, run on the thread pool;
// the result is applied on the main thread at EngineHost.AfterUpdate, so a coroutine yielding SendWebRequest resumes then.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient s_client = new HttpClient(new HttpClientHandler()) { Timeout = Timeout.InfiniteTimeSpan };
        static readonly HttpClient s_localClient = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = Timeout.InfiniteTimeSpan };
        static readonly List<UnityWebRequest> s_pending = new List<UnityWebRequest>();
        const int FirstFrameWaitMs = 2000; // the frame after sending waits this long for the answer, then polls each frame

        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        UnityWebRequestAsyncOperation m_Op;
        Task m_Task;
        CancellationTokenSource m_Cancel;
        bool m_Waited, m_Disposed;
        long m_Code;
        byte[] m_Body;
        string m_Failure;
        Result m_FailureKind;

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public int timeout { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }

        public UnityWebRequest() : this(null, "GET") { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method ?? "GET"; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };

        public void SetRequestHeader(string name, string value)
        {
            if (m_Op != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its request headers cannot be altered");
            m_Headers[name] = value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Disposed) throw new ObjectDisposedException(nameof(UnityWebRequest));
            if (m_Op != null) throw new InvalidOperationException("UnityWebRequest has already been sent; a request cannot be sent twice");
            m_Op = new UnityWebRequestAsyncOperation();
            m_Cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            byte[] upload = uploadHandler?.data;
            string contentType = uploadHandler?.contentType;
            var headers = new Dictionary<string, string>(m_Headers, StringComparer.OrdinalIgnoreCase);
            string u = url, m = method;
            var token = m_Cancel.Token;
            m_Task = Task.Run(() => Send(u, m, upload, contentType, headers, token));
            s_pending.Add(this);
            return m_Op;
        }

        async Task Send(string u, string m, byte[] upload, string contentType, Dictionary<string, string> headers, CancellationToken token)
        {
            try
            {
                var uri = new Uri(u, UriKind.Absolute);
                using var req = new HttpRequestMessage(new HttpMethod(m.ToUpperInvariant()), uri);
                if (upload != null)
                {
                    req.Content = new ByteArrayContent(upload);
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/octet-stream");
                }
                foreach (var h in headers)
                {
                    if (h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                    {
                        if (req.Content == null) continue;
                        req.Content.Headers.Remove(h.Key);
                        req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                var client = uri.IsLoopback ? s_localClient : s_client;
                using var resp = await client.SendAsync(req, token).ConfigureAwait(false);
                m_Body = await resp.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                m_Code = (long)resp.StatusCode;
                if (m_Code >= 400) { m_FailureKind = Result.ProtocolError; m_Failure = $"HTTP/1.1 {m_Code} {resp.ReasonPhrase}"; }
            }
            catch (OperationCanceledException) { m_FailureKind = Result.ConnectionError; m_Failure = m_Disposed ? "Request aborted" : "Request timeout"; }
            catch (HttpRequestException e) when (e.InnerException is System.Net.Sockets.SocketException se && se.SocketErrorCode == System.Net.Sockets.SocketError.HostNotFound)
            { m_FailureKind = Result.ConnectionError; m_Failure = "Cannot resolve destination host"; }
            catch (Exception) { m_FailureKind = Result.ConnectionError; m_Failure = "Cannot connect to destination host"; }
        }

        void Complete()
        {
            responseCode = m_Code;
            if (m_Failure == null || m_FailureKind == Result.ProtocolError)
            {
                if (downloadHandler != null && m_Body != null && !downloadHandler.Receive(m_Body) && m_Failure == null)
                { m_FailureKind = Result.DataProcessingError; m_Failure = "Failed to process data"; }
            }
            result = m_Failure == null ? Result.Success : m_FailureKind;
            error = m_Failure;
            m_Op.Finish();
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook()
        {
            EngineHost.AfterUpdate += Pump;
            EngineHost.Resetting += () => { foreach (var r in s_pending) r.m_Cancel?.Cancel(); s_pending.Clear(); };
        }

        static void Pump()
        {
            if (s_pending.Count == 0) return;
            foreach (var r in s_pending.ToArray())
            {
                if (!r.m_Task.IsCompleted && !r.m_Waited) { r.m_Waited = true; try { r.m_Task.Wait(FirstFrameWaitMs); } catch (Exception) { } }
                if (!r.m_Task.IsCompleted) continue;
                s_pending.Remove(r);
                if (!r.m_Disposed) r.Complete();
            }
        }

        public void Dispose()
        {
            if (m_Disposed) return;
            m_Disposed = true;
            if (s_pending.Remove(this)) m_Cancel?.Cancel();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal void Finish() { isDone = true; }
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler : IDisposable
    {
        byte[] m_Data;
        public byte[] data => m_Data;
        public string text
        {
            get
            {
                if (m_Data == null) return null;
                int skip = m_Data.Length >= 3 && m_Data[0] == 0xEF && m_Data[1] == 0xBB && m_Data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Data, skip, m_Data.Length - skip);
            }
        }
        internal virtual bool Receive(byte[] bytes) { m_Data = bytes; return true; }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }

        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;

        internal override bool Receive(byte[] bytes)
        {
            base.Receive(bytes);
            // This stub gives a blank texture that has only the image's width and height, while
            // Unity decodes the pixels; a body that is neither PNG nor JPEG makes Complete report
            // DataProcessingError.
            if (!ImageSize(bytes, out int w, out int h)) return false;
            texture = new Texture2D(w, h);
            return true;
        }

        // Reads the pixel size from a PNG header or a JPEG frame marker; nothing is decoded.
        static bool ImageSize(byte[] b, out int w, out int h)
        {
            w = h = 0;
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
            {
                w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                return w > 0 && h > 0;
            }
            if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) return false;
            int i = 2;
            while (i + 9 < b.Length)
            {
                if (b[i] != 0xFF) { i++; continue; }
                byte marker = b[i + 1];
                int len = (b[i + 2] << 8) | b[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    h = (b[i + 5] << 8) | b[i + 6];
                    w = (b[i + 7] << 8) | b[i + 8];
                    return w > 0 && h > 0;
                }
                i += 2 + len;
            }
            return false;
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
    }
}
