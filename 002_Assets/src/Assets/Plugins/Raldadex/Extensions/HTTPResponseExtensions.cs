using BestHTTP;
using LitJson;

namespace Assets.Plugins.Raldadex.Extensions
{
    /// <summary>
    /// Reads the outcome of a game server answer. A null response (no answer, timeout) is a failure
    /// with a server error. Success is HTTP 200; the error code is the body's errorCode.
    /// </summary>
    public static class HTTPResponseExtensions
    {
        private const string ErrorCodeKey = "errorCode";

        public static bool IsSuccessful(this HTTPResponse response)
        {
            return response != null && response.StatusCode == 200;
        }

        public static bool HasServerError(this HTTPResponse response)
        {
            return response == null || response.StatusCode >= 500;
        }

        /// <summary>
        /// The body's errorCode; otherwise 0 for a success and -1 for no response or an unreadable
        /// body.
        /// </summary>
        public static int GetErrorCode(this HTTPResponse response)
        {
            if (response == null)
            {
                return -1;
            }

            JsonData body = null;
            try
            {
                body = JsonMapper.ToObject(response.DataAsText);
            }
            catch (JsonException)
            {
            }

            if (body != null && body.IsObject && body.ContainsKey(ErrorCodeKey) && body[ErrorCodeKey].IsInt)
            {
                return (int)body[ErrorCodeKey];
            }

            return response.StatusCode == 200 ? 0 : -1;
        }
    }
}
