// Stand-in for BestHTTP.HTTPRequest: sent for real with System.Net.Http, form fields url-encoded or
// multipart (once a value is longer than 256 chars), callback delivered on the frame loop. While the device has
// no connection (Application.internetReachability), a request fails unsent, with no response.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP.Cookies;

namespace BestHTTP
{
    public class HTTPRequest
    {
        private const int LongFieldLength = 256;
        private static readonly HttpRequestOptionsKey<TimeSpan> ConnectTimeoutKey = new HttpRequestOptionsKey<TimeSpan>("ConnectTimeout");
        private static readonly HttpClient Client = CreateClient();

        private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
        private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();
        private HTTPResponse _response;

        public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get, true, false, null) { }
        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, true, false, callback) { }
        public HTTPRequest(Uri uri, bool isKeepAlive, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, isKeepAlive, false, callback) { }
        public HTTPRequest(Uri uri, bool isKeepAlive, bool disableCache, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, isKeepAlive, disableCache, callback) { }
        public HTTPRequest(Uri uri, HTTPMethods methodType) : this(uri, methodType, true, false, null) { }
        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback) : this(uri, methodType, true, false, callback) { }
        public HTTPRequest(Uri uri, HTTPMethods methodType, bool isKeepAlive, OnRequestFinishedDelegate callback) : this(uri, methodType, isKeepAlive, false, callback) { }

        public HTTPRequest(Uri uri, HTTPMethods methodType, bool isKeepAlive, bool disableCache, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            IsKeepAlive = isKeepAlive;
            DisableCache = disableCache;
            Callback = callback;
        }

        public Uri Uri { get; set; }
        public HTTPMethods MethodType { get; set; }
        public bool IsKeepAlive { get; set; }
        public bool DisableCache { get; set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);

        public void AddField(string fieldName, string value) => _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));

        public void AddHeader(string name, string value) => _headers.Add(new KeyValuePair<string, string>(name, value ?? string.Empty));

        public HTTPRequest Send()
        {
            var offline = UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable;
            HTTPUpdateDelegator.Enqueue(this, Task.Run(() => SendAsync(offline)));
            return this;
        }

        internal void Finish()
        {
            Callback?.Invoke(this, _response);
        }

        /// <summary>
        /// Any failure, timeout or offline state leaves the response null with nothing else
        /// recorded. BestHTTP instead sets the request's State and Exception, which this stub
        /// lacks.
        /// </summary>
        private async Task SendAsync(bool offline)
        {
            using var timeout = new CancellationTokenSource(Timeout);
            try
            {
                if (offline) throw new HttpRequestException("Network is unreachable", new SocketException((int)SocketError.NetworkUnreachable));
                using var message = BuildMessage();
                using var answer = await Client.SendAsync(message, HttpCompletionOption.ResponseContentRead, timeout.Token);
                if (answer.Headers.TryGetValues("Set-Cookie", out var cookies))
                    foreach (var cookie in cookies) CookieJar.Store(Uri, cookie);
                var body = await answer.Content.ReadAsByteArrayAsync(timeout.Token);
                _response = new HTTPResponse((int)answer.StatusCode, body);
            }
            catch (Exception)
            {
                // Failed or timed out: the callback gets no response.
            }
        }

        private HttpRequestMessage BuildMessage()
        {
            var message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri);
            message.Options.Set(ConnectTimeoutKey, ConnectTimeout);
            if (!IsKeepAlive) message.Headers.ConnectionClose = true;
            // DisableCache sends a no-cache header here; in BestHTTP it makes the request skip the
            // plugin's own local cache.
            if (DisableCache) message.Headers.CacheControl = new CacheControlHeaderValue { NoCache = true };
            foreach (var header in _headers) message.Headers.TryAddWithoutValidation(header.Key, header.Value);
            var cookieHeader = CookieJar.GetHeader(Uri);
            if (!string.IsNullOrEmpty(cookieHeader)) message.Headers.TryAddWithoutValidation("Cookie", cookieHeader);
            if (_fields.Count > 0) message.Content = BuildForm();
            return message;
        }

        private HttpContent BuildForm()
        {
            if (!_fields.Exists(f => f.Value.Length > LongFieldLength))
                return new FormUrlEncodedContent(_fields);
            var boundary = "BestHTTP_" + Guid.NewGuid().ToString("N");
            var form = new MultipartFormDataContent(boundary);
            form.Headers.ContentType = MediaTypeHeaderValue.Parse("multipart/form-data; boundary=" + boundary);
            foreach (var field in _fields)
            {
                var part = new StringContent(field.Value);
                part.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "\"" + field.Key + "\"" };
                form.Add(part);
            }
            return form;
        }

        private static HttpClient CreateClient()
        {
            var handler = new SocketsHttpHandler
            {
                UseCookies = false,
                AllowAutoRedirect = true,
                ConnectCallback = async (context, token) =>
                {
                    context.InitialRequestMessage.Options.TryGetValue(ConnectTimeoutKey, out var limit);
                    using var connectTimeout = CancellationTokenSource.CreateLinkedTokenSource(token);
                    if (limit > TimeSpan.Zero) connectTimeout.CancelAfter(limit);
                    var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
                    try
                    {
                        await socket.ConnectAsync(context.DnsEndPoint, connectTimeout.Token);
                        return new NetworkStream(socket, true);
                    }
                    catch (OperationCanceledException) when (!token.IsCancellationRequested)
                    {
                        socket.Dispose();
                        throw new TimeoutException("Connection timed out");
                    }
                    catch
                    {
                        socket.Dispose();
                        throw;
                    }
                }
            };
            return new HttpClient(handler) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        }
    }
}
