// Stand-in for UnityEngine.Networking: real HTTP through HttpClient; the response (or the failure)
// is awaited at the next frame, so simulated frames cannot outrun it and a request takes one frame.
// A failed request leaves an error and an empty text.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; } = new byte[0];

        public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        /// <summary>A texture of the fetched picture's size when it is a PNG, else blank.</summary>
        public static Texture2D GetContent(UnityWebRequest www)
        {
            byte[] d = www.downloadHandler.data;
            if (!string.IsNullOrEmpty(www.error)) return null;
            bool png = d.Length > 24 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G';
            int w = png ? d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19] : 100;
            int h = png ? d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23] : 100;
            return new Texture2D(w, h) { name = www.url };
        }
    }

    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public string url { get; private set; }

        public string error { get; private set; }

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest { url = uri }; }

        public AsyncOperation SendWebRequest()
        {
            Task task = Fetch();
            var op = new AsyncOperation { finished = () => { task.Wait(); return true; } };
            Engine.operations.Add(op);
            return op;
        }

        /// <summary>Lets go of the response it holds.</summary>
        public void Dispose() { downloadHandler.data = new byte[0]; }

        [Obsolete("Use SendWebRequest")]
        public AsyncOperation Send() { return SendWebRequest(); }

        private async Task Fetch()
        {
            try
            {
                HttpResponseMessage response = await client.GetAsync(url);
                downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode) error = "HTTP/1.1 " + (int)response.StatusCode;
            }
            catch (Exception e)
            {
                error = e.Message;
                downloadHandler.data = new byte[0];
            }
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) { return UnityWebRequest.Get(uri); }
    }
}
