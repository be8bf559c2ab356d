// Stand-in for BestHTTP.HTTPResponse: status and body of a received answer.
using System.Text;

namespace BestHTTP
{
    public class HTTPResponse
    {
        private string _dataAsText;

        public HTTPResponse(int statusCode, byte[] data)
        {
            StatusCode = statusCode;
            Data = data;
        }

        public int StatusCode { get; }
        public byte[] Data { get; }
        public string DataAsText => _dataAsText ??= Data == null ? null : Encoding.UTF8.GetString(Data);
    }
}
