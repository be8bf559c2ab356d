// Stand-in for BestHTTP.HTTPResponse: status, reason phrase, headers and body of a received answer.
using System.Collections.Generic;
using System.Text;

namespace BestHTTP
{
    public class HTTPResponse
    {
        private string _dataAsText;

        public HTTPResponse(int statusCode, string message, Dictionary<string, List<string>> headers, byte[] data)
        {
            StatusCode = statusCode;
            Message = message;
            Headers = headers;
            Data = data;
        }

        public int StatusCode { get; }
        public string Message { get; }
        public Dictionary<string, List<string>> Headers { get; }
        public byte[] Data { get; }
        public string DataAsText => _dataAsText ??= Data == null ? null : Encoding.UTF8.GetString(Data);
    }
}
