// Stand-in for the obsolete UnityEngine.WWW: a GET answered at once through LocalHttp (only this machine is reachable).
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, System.IDisposable
    {
        public WWW(string url)
        {
            LocalHttp.Get(url, out _, out var body, out var err);
            bytes = body ?? new byte[0];
            error = err;
        }

        public byte[] bytes { get; }
        public string error { get; }
        public Texture2D texture => error == null ? LocalHttp.DecodeImage(bytes) : null;

        public override bool keepWaiting => false;

        // Form encoding as Unity's: spaces become '+', other reserved characters %xx (lower case).
        public static string EscapeURL(string s) => System.Web.HttpUtility.UrlEncode(s);

        public void Dispose() { }
    }
}
