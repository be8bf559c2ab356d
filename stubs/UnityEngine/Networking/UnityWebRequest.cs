// Stand-in for UnityEngine.Networking.UnityWebRequest (GET, text and texture downloads): answered at once through LocalHttp.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }

        public static UnityWebRequest Get(string uri) =>
            new UnityWebRequest { url = uri, downloadHandler = new DownloadHandlerBuffer() };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // LocalHttp's error text is thrown away here; Unity exposes it through an error
            // property, which this stub lacks.
            LocalHttp.Get(url, out var status, out var body, out _);
            isNetworkError = status == 0;
            isHttpError = status >= 400;
            if (downloadHandler != null) downloadHandler.Receive(body);
            var operation = new UnityWebRequestAsyncOperation();
            operation.Complete();
            return operation;
        }

        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) =>
            new UnityWebRequest { url = uri, downloadHandler = new DownloadHandlerTexture() };
    }

    public abstract class DownloadHandler
    {
        public byte[] data { get; private set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);

        internal virtual void Receive(byte[] body) => data = body;
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }

        internal override void Receive(byte[] body)
        {
            base.Receive(body);
            // Only a PNG header is read, so other formats give null, unlike Unity, which also
            // decodes JPEG.
            texture = LocalHttp.DecodeImage(body);
        }

        public static Texture2D GetContent(UnityWebRequest www) => ((DownloadHandlerTexture)www.downloadHandler).texture;
    }
}
