// Helper for the web stand-ins (UnityWebRequest, WWW): a plain GET that only reaches this machine (127.0.0.1/localhost); any other host,
// or any host while the device has no connection (Application.internetReachability), fails as it would with no internet.
using System;
using System.Net.Http;

namespace UnityEngine.Networking
{
    internal static class LocalHttp
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        // Runs to completion before returning, so the answer is there by the next frame.
        public static void Get(string url, out long status, out byte[] body, out string error)
        {
            status = 0;
            body = null;
            error = null;
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
            {
                error = "Malformed URL";
                return;
            }
            if (!uri.IsLoopback || Application.internetReachability == NetworkReachability.NotReachable)
            {
                error = "Cannot resolve destination host";
                return;
            }
            try
            {
                using (var response = Client.GetAsync(uri).GetAwaiter().GetResult())
                {
                    status = (long)response.StatusCode;
                    body = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    if (status >= 400) error = "HTTP/1.1 " + status + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = "Cannot connect to destination host (" + e.Message + ")";
            }
        }

        // A PNG's size from its header; other data is not an image we can read.
        public static Texture2D DecodeImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return null;
            int BigEndian(int at) => (data[at] << 24) | (data[at + 1] << 16) | (data[at + 2] << 8) | data[at + 3];
            return new Texture2D(BigEndian(16), BigEndian(20));
        }
    }
}
