// Stand-in for the Unity engine's web requests and video player. A request is a real GET through
// HttpClient (file:// addresses read the file); its answer arrives on the next frame. The video
// player is a plain stand-in of the device: Prepare succeeds only for an address that answers.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        public string url;
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        internal byte[] data;

        public UnityWebRequest(string url) { this.url = url; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            Task<(byte[] data, long code, string error)> task = Get(url, false);
            Engine.Await(task, () =>
            {
                long code;
                (data, code, error) = task.Result;
                isNetworkError = code == 0;
                isHttpError = code >= 400;
                op.isDone = true;
            });
            return op;
        }

        // Answers the body and status code, or code 0 and the error when the address can't be reached.
        internal static async Task<(byte[] data, long code, string error)> Get(string url, bool headersOnly)
        {
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile) return File.Exists(uri.LocalPath) ? (File.ReadAllBytes(uri.LocalPath), 200, null) : (null, 0, "Cannot open file " + uri.LocalPath);
                using HttpResponseMessage response = await http.GetAsync(uri, headersOnly ? HttpCompletionOption.ResponseHeadersRead : HttpCompletionOption.ResponseContentRead);
                long code = (long)response.StatusCode;
                byte[] body = headersOnly ? null : await response.Content.ReadAsByteArrayAsync();
                return (body, code, code >= 400 ? "HTTP/1.1 " + code + " " + response.ReasonPhrase : null);
            }
            catch (Exception e)
            {
                return (null, 0, e.Message);
            }
        }

        /// <summary>
        /// Empty in this stub, while Unity's Dispose releases the resources the request holds.
        /// </summary>
        public void Dispose() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) { return new UnityWebRequest(uri); }
    }

    public static class DownloadHandlerTexture
    {
        // A texture sized from the PNG or JPEG header, or null when the bytes are no image.
        public static Texture2D GetContent(UnityWebRequest www)
        {
            byte[] b = www.data;
            if (b == null) return null;
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G') return new Texture2D(Int(b, 16, 4), Int(b, 20, 4));
            for (int i = 2; b.Length > 3 && b[0] == 0xFF && b[1] == 0xD8 && i + 9 < b.Length && b[i] == 0xFF; i += 2 + Int(b, i + 2, 2))
            {
                int marker = b[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC) return new Texture2D(Int(b, i + 7, 2), Int(b, i + 5, 2));
            }
            return null;
        }

        static int Int(byte[] b, int at, int length)
        {
            int v = 0;
            for (int i = 0; i < length; i++) v = v << 8 | b[at + i];
            return v;
        }
    }
}

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }
    public enum VideoAudioOutputMode { None, AudioSource, Direct }

    public class VideoPlayer : Behaviour
    {
        public VideoSource source;
        public string url;
        public bool isLooping;
        public bool playOnAwake = true;
        public float playbackSpeed = 1f;
        public double time;
        public VideoAudioOutputMode audioOutputMode;
        public Camera targetCamera;

        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public Texture texture { get; private set; }

        public void Prepare()
        {
            string address = url;
            isPrepared = false;
            var task = Networking.UnityWebRequest.Get(address, true);
            Engine.Await(task, () =>
            {
                bool ok = task.Result.code >= 200 && task.Result.code < 300;
                Debug.Log("VideoPlayer " + (ok ? "prepared " : "can't prepare ") + address);
                if (!ok || address != url) return;
                isPrepared = true;
                // This stub always makes the texture 1280 by 720, while Unity's player sizes its
                // texture to the video it prepares.
                texture = new RenderTexture(1280, 720, 0);
            });
        }

        public void Play()
        {
            // Does nothing unless the player is prepared in this stub, while Unity's Play prepares
            // the player first and then starts playback.
            if (!isPrepared) return;
            isPlaying = true;
            Debug.Log("VideoPlayer plays " + url);
        }

        public void EnableAudioTrack(ushort trackIndex, bool enabled) { }
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { }
    }
}
