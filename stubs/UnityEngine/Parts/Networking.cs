// Stand-in for Unity's UnityEngine.Networking web requests (not the real engine): real HTTP through HttpClient, finished on StandInHost's frame loop.
// Only loopback hosts and the hosts mapped by the env var UNITY_STANDIN_HOSTS ("game.example=http://127.0.0.1:5080;...") are reached;
// any other host fails as a connection error without going out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking {
    public interface IMultipartFormSection {
        string sectionName { get; }
        byte[] sectionData { get; }
        string fileName { get; }
        string contentType { get; }
    }

    public class MultipartFormDataSection : IMultipartFormSection {
        public MultipartFormDataSection(string name, string data) {
            sectionName = name;
            sectionData = Encoding.UTF8.GetBytes(data ?? "");
        }

        public string sectionName { get; }
        public byte[] sectionData { get; }
        public string fileName => null;
        public string contentType => "text/plain; charset=utf-8";
    }

    public class MultipartFormFileSection : IMultipartFormSection {
        public MultipartFormFileSection(string name, byte[] data, string fileName, string contentType) {
            sectionName = name;
            sectionData = data;
            this.fileName = fileName;
            this.contentType = contentType;
        }

        public string sectionName { get; }
        public byte[] sectionData { get; }
        public string fileName { get; }
        public string contentType { get; }
    }

    public class UploadHandler {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation {
        internal UnityWebRequestAsyncOperation() { }
    }

    public class UnityWebRequest : IDisposable {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        // What the request task brings back: a status line and body, or the error text of a failed connection.
        sealed class Response {
            public long code;
            public string statusLine;
            public byte[] body;
            public string failure;
        }

        /// <summary>
        /// Redirects are not followed in this stub, so a 3xx answer ends the request as it is and,
        /// being below 400, comes out as Success; Unity follows redirects up to redirectLimit,
        /// which is 32 by default.
        /// </summary>
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };
        static readonly List<UnityWebRequest> pending = new List<UnityWebRequest>();
        static readonly TimeSpan WaitCap = TimeSpan.FromSeconds(30);

        readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        UnityWebRequestAsyncOperation operation;
        Task<Response> task;
        CancellationTokenSource cancel;
        bool disposed;

        static UnityWebRequest() {
            StandInHost.FrameUpdate += FinishArrived;
            StandInHost.Resetting += AbortAll;
        }

        public UnityWebRequest(string url, string method) {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        // Seconds; 0 waits without limit.
        public int timeout { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public long responseCode { get; private set; }
        public string error { get; private set; }

        public static UnityWebRequest Get(string uri) {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public static UnityWebRequest Put(string uri, string bodyData) {
            return new UnityWebRequest(uri, "PUT") { uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(bodyData ?? "")), downloadHandler = new DownloadHandlerBuffer() };
        }

        public static UnityWebRequest Delete(string uri) {
            return new UnityWebRequest(uri, "DELETE");
        }

        // A multipart/form-data body, one part per section.
        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections) {
            string boundary = "standin-" + Guid.NewGuid().ToString("N");
            var body = new MemoryStream();
            void Write(string s) { byte[] b = Encoding.UTF8.GetBytes(s); body.Write(b, 0, b.Length); }
            foreach (var section in multipartFormSections) {
                Write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + section.sectionName + "\"");
                if (section.fileName != null) Write("; filename=\"" + section.fileName + "\"");
                Write("\r\nContent-Type: " + (section.contentType ?? "application/octet-stream") + "\r\n\r\n");
                body.Write(section.sectionData ?? Array.Empty<byte>());
                Write("\r\n");
            }
            Write("--" + boundary + "--\r\n");
            var upload = new UploadHandlerRaw(body.ToArray()) { contentType = "multipart/form-data; boundary=" + boundary };
            return new UnityWebRequest(uri, "POST") { uploadHandler = upload, downloadHandler = new DownloadHandlerBuffer() };
        }

        public void SetRequestHeader(string name, string value) { headers[name] = value; }

        // Starts the request; the operation is done at the end of the frame it is in (or the next one).
        public UnityWebRequestAsyncOperation SendWebRequest() {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its state cannot be altered");
            operation = new UnityWebRequestAsyncOperation();
            cancel = new CancellationTokenSource();
            if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            string failure = Route(url, out Uri target);
            task = failure != null ? Task.FromResult(new Response { failure = failure }) : Send(target);
            pending.Add(this);
            return operation;
        }

        // The address the request really goes to: a loopback URL as it is, a mapped host's URL moved onto its base address.
        static string Route(string url, out Uri target) {
            target = null;
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri)) return "Malformed URL";
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) return "Unsupported Protocol";
            if (uri.IsLoopback) { target = uri; return null; }
            string map = Environment.GetEnvironmentVariable("UNITY_STANDIN_HOSTS") ?? "";
            foreach (string entry in map.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)) {
                int eq = entry.IndexOf('=');
                if (eq <= 0) continue;
                string host = entry.Substring(0, eq).Trim();
                if (!string.Equals(host, uri.Host, StringComparison.OrdinalIgnoreCase) && !string.Equals(host, uri.Authority, StringComparison.OrdinalIgnoreCase)) continue;
                if (Uri.TryCreate(entry.Substring(eq + 1).Trim().TrimEnd('/') + uri.PathAndQuery, UriKind.Absolute, out target)) return null;
                return "Malformed URL";
            }
            return "Cannot resolve destination host";
        }

        async Task<Response> Send(Uri target) {
            CancellationToken token = cancel.Token;
            try {
                var message = new HttpRequestMessage(new HttpMethod(method), target);
                if (uploadHandler?.data != null) {
                    message.Content = new ByteArrayContent(uploadHandler.data);
                    string type = headers.TryGetValue("Content-Type", out string set) ? set : uploadHandler.contentType ?? "application/octet-stream";
                    message.Content.Headers.TryAddWithoutValidation("Content-Type", type);
                }
                foreach (var header in headers) {
                    if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) continue;
                    if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value)) message.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                using (HttpResponseMessage response = await client.SendAsync(message, token).ConfigureAwait(false)) {
                    int code = (int)response.StatusCode;
                    return new Response {
                        code = code,
                        statusLine = "HTTP/" + response.Version.ToString(2) + " " + code + " " + (response.ReasonPhrase ?? response.StatusCode.ToString()),
                        body = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false),
                    };
                }
            } catch (OperationCanceledException) {
                return new Response { failure = disposed ? "Request aborted" : "Request timeout" };
            } catch (HttpRequestException) {
                return new Response { failure = "Cannot connect to destination host" };
            } catch (Exception e) {
                return new Response { failure = e.Message };
            }
        }

        // The frame waits for the answers in flight (each within its timeout, the frame at most WaitCap), so a request sent
        // before a frame's end is done at that frame's end, however fast the host runs frames.
        static void FinishArrived() {
            // Unlike Unity, where frames keep running while a request is in flight, this stub
            // holds the frame loop until every pending answer has arrived or WaitCap has passed.
            if (pending.Count > 0) Task.WaitAll(pending.Select(r => (Task)r.task).ToArray(), WaitCap);
            foreach (var request in pending.ToArray()) {
                if (!request.task.IsCompleted) continue;
                pending.Remove(request);
                try {
                    request.Finish(request.task.Result);
                } catch (Exception e) {
                    Debug.LogException(e);
                }
            }
        }

        void Finish(Response response) {
            if (response.failure != null) {
                result = Result.ConnectionError;
                error = response.failure;
            } else {
                responseCode = response.code;
                if (downloadHandler != null) downloadHandler.data = response.body;
                result = response.code >= 400 ? Result.ProtocolError : Result.Success;
                error = response.code >= 400 ? response.statusLine : null;
            }
            operation.progress = 1f;
            operation.isDone = true;
        }

        static void AbortAll() {
            foreach (var request in pending) request.cancel.Cancel();
            pending.Clear();
        }

        public void Dispose() {
            if (disposed) return;
            disposed = true;
            if (pending.Remove(this)) cancel.Cancel();
        }
    }
}
