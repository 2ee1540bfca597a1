// Stand-in for Unity's networking module (UnityWebRequest, its handlers, WWW, WWWForm) and Ping: real HTTP through HttpClient, finished on the main thread at the start of a frame.
// Setting STUDIO_HTTP_HOST (or UnityEngine.StandIn.WebRedirect.Host), e.g. "http://127.0.0.1:8080", sends every request to that host instead of the one in its URL.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.StandIn
{
    public static class WebRedirect
    {
        public static string Host = Environment.GetEnvironmentVariable("STUDIO_HTTP_HOST");

        internal static Uri Apply(string url)
        {
            var uri = new Uri(url);
            if (string.IsNullOrEmpty(Host))
            {
                return uri;
            }
            var to = new Uri(Host.Contains("://") ? Host : "http://" + Host);
            return new UriBuilder(uri) { Scheme = to.Scheme, Host = to.Host, Port = to.Port }.Uri;
        }
    }

    // Requests finish off the main thread; their results are handed over when a frame starts.
    static class WebPump
    {
        static readonly List<UnityWebRequest> pending = new List<UnityWebRequest>();

        static WebPump()
        {
            Player.FrameStarted += Pump;
        }

        internal static void Add(UnityWebRequest request)
        {
            lock (pending)
            {
                pending.Add(request);
            }
        }

        static void Pump()
        {
            UnityWebRequest[] ready;
            lock (pending)
            {
                ready = pending.FindAll(r => r.task.IsCompleted).ToArray();
                pending.RemoveAll(r => r.task.IsCompleted);
            }
            foreach (var r in ready)
            {
                r.Finish();
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }

        /// <summary>
        /// Empty in this stub, unlike Unity, where Dispose frees the handler's native memory, so
        /// data stays readable afterwards.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public class DownloadHandler : IDisposable
    {
        byte[] _data;

        public bool isDone { get; private set; }
        public byte[] data => _data;
        public string text => _data == null ? null : Encoding.UTF8.GetString(_data);

        internal virtual void Receive(byte[] bytes)
        {
            _data = bytes;
            isDone = true;
        }

        /// <summary>
        /// Empty in this stub, unlike Unity, where Dispose frees the handler's native memory, so
        /// data and text still answer afterwards.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }

        internal override void Receive(byte[] bytes)
        {
            base.Receive(bytes);
            var t = new Texture2D(2, 2);
            texture = t.LoadImage(bytes) ? t : null;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }

        internal void Finish()
        {
            Complete();
        }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        readonly Dictionary<string, string> _requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> _responseHeaders;
        CancellationTokenSource _cancel;
        UnityWebRequestAsyncOperation _operation;
        internal Task<Outcome> task;

        public string url;
        public string method = "GET";
        public int timeout;
        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;

        public UnityWebRequest()
        {
        }

        public UnityWebRequest(string url) : this(url, "GET")
        {
        }

        public UnityWebRequest(string url, string method) : this(url, method, null, null)
        {
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public bool isDone { get; private set; }
        public Result result { get; private set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            return new UnityWebRequest(uri, "PUT", new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        }

        public static UnityWebRequest Put(string uri, string bodyData)
        {
            return Put(uri, Encoding.UTF8.GetBytes(bodyData));
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var upload = new UploadHandlerRaw(formData.data.Length > 0 ? formData.data : null) { contentType = formData.headers["Content-Type"] };
            return new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), upload);
        }

        public void SetRequestHeader(string name, string value)
        {
            // A header set after SendWebRequest is stored but never sent, since the message was
            // already built then; Unity instead throws when the headers of a request already sent
            // are changed.
            _requestHeaders[name] = value;
        }

        public Dictionary<string, string> GetResponseHeaders()
        {
            return _responseHeaders;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_operation != null)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be sent again.");
            }
            _operation = new UnityWebRequestAsyncOperation { webRequest = this };
            _cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            try
            {
                task = Send(BuildMessage(), _cancel.Token, downloadHandler != null);
            }
            catch (Exception e) when (e is UriFormatException || e is ArgumentException || e is InvalidOperationException)
            {
                task = Task.FromResult(new Outcome { error = "Malformed URL: " + e.Message });
            }
            StandIn.WebPump.Add(this);
            return _operation;
        }

        HttpRequestMessage BuildMessage()
        {
            var message = new HttpRequestMessage(new HttpMethod(method), StandIn.WebRedirect.Apply(url));
            if (uploadHandler != null && uploadHandler.data != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data);
                message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType ?? "application/octet-stream");
            }
            foreach (var h in _requestHeaders)
            {
                if (h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                {
                    if (message.Content != null)
                    {
                        message.Content.Headers.Remove(h.Key);
                        message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                else
                {
                    message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            }
            return message;
        }

        internal class Outcome
        {
            public long code;
            public byte[] body;
            public Dictionary<string, string> headers;
            public string error;
        }

        static async Task<Outcome> Send(HttpRequestMessage message, CancellationToken token, bool keepBody)
        {
            var outcome = new Outcome();
            try
            {
                using (message)
                using (var response = await client.SendAsync(message, token).ConfigureAwait(false))
                {
                    outcome.code = (long)response.StatusCode;
                    outcome.headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var h in response.Headers)
                    {
                        outcome.headers[h.Key] = string.Join(", ", h.Value);
                    }
                    foreach (var h in response.Content.Headers)
                    {
                        outcome.headers[h.Key] = string.Join(", ", h.Value);
                    }
                    var body = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                    outcome.body = keepBody ? body : null;
                    if (outcome.code >= 400)
                    {
                        outcome.error = "HTTP/1.1 " + outcome.code + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                outcome.error = token.IsCancellationRequested ? "Request timeout" : "Request aborted";
            }
            catch (HttpRequestException e)
            {
                outcome.error = e.InnerException is System.Net.Sockets.SocketException s && s.SocketErrorCode == System.Net.Sockets.SocketError.HostNotFound
                    ? "Cannot resolve destination host" : "Cannot connect to destination host";
            }
            catch (Exception e) when (e is IOException || e is UriFormatException || e is InvalidOperationException)
            {
                outcome.error = e.Message;
            }
            return outcome;
        }

        internal void Finish()
        {
            var o = task.Result;
            if (_aborted)
            {
                o = new Outcome { error = "Request aborted" };
            }
            responseCode = o.code;
            error = o.error;
            _responseHeaders = o.headers;
            result = o.code >= 400 ? Result.ProtocolError : o.error != null ? Result.ConnectionError : Result.Success;
            if (o.body != null)
            {
                downloadHandler?.Receive(o.body);
            }
            isDone = true;
            _operation.Finish();
        }

        bool _aborted;

        public void Abort()
        {
            if (_cancel != null && !isDone)
            {
                _aborted = true;
                _cancel.Cancel();
            }
        }

        public void Dispose()
        {
            Abort();
            _cancel?.Dispose();
            _cancel = null;
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri, "GET", new DownloadHandlerTexture(), null);
        }
    }
}

namespace UnityEngine
{
    // Fields sent as application/x-www-form-urlencoded.
    public class WWWForm
    {
        readonly List<string> _fields = new List<string>();

        public void AddField(string fieldName, string value)
        {
            _fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? ""));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };

        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", _fields));
    }

    // Legacy WWW: a GET, or a POST when given a form or bytes; yield it to wait until done.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest _request;

        public WWW(string url) : this(url, (byte[])null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data)
        {
        }

        WWW(string url, byte[] postData)
        {
            _request = postData == null ? UnityWebRequest.Get(url)
                : new UnityWebRequest(url, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(postData) { contentType = "application/x-www-form-urlencoded" });
            _request.SendWebRequest();
        }

        public bool isDone => _request.isDone;
        public override bool keepWaiting => !_request.isDone;
        public string error => _request.isDone ? _request.error : null;
        public string text => _request.downloadHandler.text ?? "";

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(_request.downloadHandler.data);
                return t;
            }
        }

        public void Dispose()
        {
            _request.Dispose();
        }
    }

    // Sends no ICMP: the stand-in reports the ping as done and failed (time -1).
    public sealed class Ping
    {
        public Ping(string address)
        {
            ip = address;
        }

        public string ip { get; }
        public bool isDone => true;
        public int time => -1;
    }
}
