// Stand-in for the game's backend server: a minimal HTTP/1.1 server on 127.0.0.1 in front of the Api.
//
// Wire contract (the client-side HTTPResponse extensions must match it):
//   Requests:  POST <path>, string form fields as application/x-www-form-urlencoded or multipart/form-data;
//              header "x-access-token: <token from /user/loginUser>" on the calls that need a session.
//   Success:   HTTP 200, JSON object body. No "errorCode" key, except /user/deleteByUserId which answers
//              200 {"errorCode":1,"message":...} (1 = MissingUserData, which the game treats as "deleted").
//   Client error: HTTP 400 (404 for /user/checkUserExist "not found" and for unknown paths),
//              body {"errorCode": <int, Assets.Scripts.Data.ErrorCode or 100>, "message": "..."}.
//              Login of an unknown userId: 400 {"errorCode":100} (the game re-registers).
//              Missing/unknown token: 400 {"errorCode":2} (InvalidUserSession).
//   Server failure: HTTP 500 {"errorCode":-1,"message":...}.
//   So: IsSuccessful = status 200; HasServerError = no response or status >= 500;
//   GetErrorCode = body "errorCode" when present, else 0 for 200 and -1 for no response / unparsable body.
// Also GET /avatar/<id>.png: a 1x1 PNG, the picture the sign-in stand-in gives its test users (no outside host is reachable).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace GameServer
{
    public sealed class Server : IDisposable
    {
        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        readonly Api _api;
        TcpListener _listener;

        /// dataFile (null = none) keeps the users between starts: read at start, written after each request.
        public Server(string dataFile = null)
        {
            _api = new Api(dataFile);
        }

        public int Port { get; private set; }

        /// Receives one line per handled request (null = silent).
        public Action<string> Log { get; set; }

        /// Starts listening on 127.0.0.1:port (0 = any free port, see Port) and returns this.
        public Server Start(int port = 0)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _ = AcceptLoop(_listener);
            return this;
        }

        public void Dispose()
        {
            _listener?.Stop();
            _listener = null;
        }

        async Task AcceptLoop(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(client));
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    stream.ReadTimeout = 10000;
                    var reader = new Reader(stream);
                    string requestLine = reader.ReadLine();
                    if (string.IsNullOrEmpty(requestLine))
                        return;
                    string[] parts = requestLine.Split(' ');
                    string path = parts.Length > 1 ? parts[1].Split('?')[0].TrimEnd('/') : "";

                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    for (string line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
                    {
                        int colon = line.IndexOf(':');
                        if (colon > 0)
                            headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }

                    if (path.StartsWith("/avatar/", StringComparison.Ordinal))
                    {
                        Write(stream, 200, AvatarPng, "image/png");
                        return;
                    }

                    if (headers.TryGetValue("Expect", out var expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                        stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));

                    byte[] body = ReadBody(reader, headers);
                    headers.TryGetValue("Content-Type", out var contentType);
                    var form = ParseForm(Encoding.UTF8.GetString(body), contentType ?? "");
                    headers.TryGetValue("x-access-token", out var token);

                    int status;
                    JsonObject reply;
                    try
                    {
                        (status, reply) = _api.Handle(path, form, token);
                    }
                    catch (ApiError e)
                    {
                        status = e.Status;
                        reply = new JsonObject { ["errorCode"] = e.Code, ["message"] = e.Message };
                    }
                    catch (Exception e)
                    {
                        status = 500;
                        reply = new JsonObject { ["errorCode"] = -1, ["message"] = e.Message };
                    }

                    Write(stream, status, reply.ToJsonString(JsonOptions));
                    Log?.Invoke($"{path} -> {status} {Describe(form, token)}");
                }
                catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
                {
                }
            }
        }

        static byte[] ReadBody(Reader reader, Dictionary<string, string> headers)
        {
            if (headers.TryGetValue("Transfer-Encoding", out var te) && te.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                var all = new MemoryStream();
                while (true)
                {
                    string sizeLine = reader.ReadLine() ?? "0";
                    int size = Convert.ToInt32(sizeLine.Split(';')[0].Trim(), 16);
                    if (size == 0)
                    {
                        while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                        return all.ToArray();
                    }
                    all.Write(reader.ReadExact(size));
                    reader.ReadLine();
                }
            }
            return headers.TryGetValue("Content-Length", out var cl) && int.TryParse(cl, out int length)
                ? reader.ReadExact(length)
                : Array.Empty<byte>();
        }

        static readonly byte[] AvatarPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        static void Write(Stream stream, int status, string json) =>
            Write(stream, status, Encoding.UTF8.GetBytes(json), "application/json; charset=utf-8");

        static void Write(Stream stream, int status, byte[] body, string contentType)
        {
            string reason = status switch { 200 => "OK", 400 => "Bad Request", 404 => "Not Found", _ => "Internal Server Error" };
            string head = $"HTTP/1.1 {status} {reason}\r\nContent-Type: {contentType}\r\n" +
                          $"Content-Length: {body.Length}\r\nConnection: close\r\n\r\n";
            stream.Write(Encoding.ASCII.GetBytes(head));
            stream.Write(body);
            stream.Flush();
        }

        /// Reads string fields from an url-encoded or multipart/form-data body.
        static Dictionary<string, string> ParseForm(string body, string contentType)
        {
            var form = new Dictionary<string, string>();
            int b = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && b >= 0)
            {
                string boundary = "--" + contentType.Substring(b + 9).Split(';')[0].Trim().Trim('"');
                foreach (string part in body.Split(boundary))
                {
                    int split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                    if (split < 0)
                        continue;
                    string partHeaders = part.Substring(0, split);
                    var m = Regex.Match(partHeaders, @"(?i)(?:^|[;\s])name=(?:""([^""]*)""|([^;\s]+))");
                    if (!m.Success)
                        continue;
                    string name = m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value;
                    string value = part.Substring(split + 4);
                    form[name] = value.EndsWith("\r\n", StringComparison.Ordinal) ? value.Substring(0, value.Length - 2) : value;
                }
                return form;
            }
            foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                form[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return form;
        }

        static string Describe(Dictionary<string, string> form, string token)
        {
            var fields = form.Select(kv => kv.Key + "=" + (kv.Value.Length > 60 ? kv.Value.Substring(0, 57) + "..." : kv.Value));
            if (!string.IsNullOrEmpty(token))
                fields = fields.Append("token=" + token.Substring(0, Math.Min(8, token.Length)));
            return string.Join(" ", fields);
        }

        /// Buffered reader over the connection: CRLF lines and exact byte counts.
        sealed class Reader
        {
            readonly Stream _stream;
            readonly byte[] _buffer = new byte[8192];
            int _pos, _len;

            public Reader(Stream stream) { _stream = stream; }

            int ReadByte()
            {
                if (_pos == _len)
                {
                    _len = _stream.Read(_buffer, 0, _buffer.Length);
                    _pos = 0;
                    if (_len <= 0)
                    {
                        _len = 0;
                        return -1;
                    }
                }
                return _buffer[_pos++];
            }

            public string ReadLine()
            {
                var line = new List<byte>();
                int c;
                while ((c = ReadByte()) >= 0 && c != '\n')
                    line.Add((byte)c);
                if (c < 0 && line.Count == 0)
                    return null;
                return Encoding.UTF8.GetString(line.ToArray()).TrimEnd('\r');
            }

            public byte[] ReadExact(int count)
            {
                var result = new byte[count];
                int got = 0;
                while (got < count)
                {
                    if (_pos == _len)
                    {
                        _len = _stream.Read(_buffer, 0, _buffer.Length);
                        _pos = 0;
                        if (_len <= 0)
                            throw new IOException("connection closed");
                    }
                    int n = Math.Min(count - got, _len - _pos);
                    Array.Copy(_buffer, _pos, result, got, n);
                    _pos += n;
                    got += n;
                }
                return result;
            }
        }
    }
}
