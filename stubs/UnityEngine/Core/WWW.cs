// Stand-in for the Unity engine (WWW, WWWForm): written from the project's callers; real HTTP with HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public Dictionary<string, string> headers = new Dictionary<string, string>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

        internal HttpContent Content() { return new FormUrlEncodedContent(fields); }
        public byte[] data { get { return Content().ReadAsByteArrayAsync().Result; } }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        Task task;
        byte[] result;
        string err;
        float prog;
        public string url { get; private set; }
        public Dictionary<string, string> responseHeaders { get; private set; }

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            responseHeaders = new Dictionary<string, string>();
            task = Run(postData, headers ?? new Dictionary<string, string>());
        }
        static Dictionary<string, string> Merge(Dictionary<string, string> h, string k, string v) { var d = new Dictionary<string, string>(h); if (!d.ContainsKey(k)) d[k] = v; return d; }

        async Task Run(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("file://") || !url.Contains("://"))
                {
                    string p = url.StartsWith("file://") ? url.Substring(7) : url;
                    if (File.Exists(p)) result = File.ReadAllBytes(p); else err = "Couldn't open file " + p;
                    return;
                }
                var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null) req.Content = new ByteArrayContent(postData);
                foreach (var h in headers)
                {
                    if (h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)) { if (req.Content != null) { req.Content.Headers.Remove(h.Key); req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); } }
                    else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using (var res = await client.SendAsync(req).ConfigureAwait(false))
                {
                    result = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    var rh = new Dictionary<string, string>();
                    rh["STATUS"] = "HTTP/1.1 " + (int)res.StatusCode + " " + res.ReasonPhrase;
                    foreach (var h in res.Headers.Concat(res.Content.Headers)) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    responseHeaders = rh;
                    if (!res.IsSuccessStatusCode) err = (int)res.StatusCode + " " + res.ReasonPhrase;
                }
            }
            catch (Exception e) { err = e.InnerException?.Message ?? e.Message; }
            finally { prog = 1f; }
        }

        public bool isDone { get { return task.IsCompleted; } }
        public float progress { get { return isDone ? 1f : prog; } }
        public string error { get { return isDone ? err : null; } }
        public byte[] bytes { get { Wait(); return result ?? new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        /// <summary>
        /// Unity decodes the image; this stub gives a blank texture that takes only its size from
        /// the PNG header (big-endian width at byte 16, height at byte 20), or 2×2 for anything
        /// else.
        /// </summary>
        public Texture2D texture { get { byte[] b = bytes; bool png = b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G'; return new Texture2D(png ? Be(b, 16) : 2, png ? Be(b, 20) : 2) { name = url }; } }
        static int Be(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }
        public AssetBundle assetBundle { get { return err != null ? null : AssetBundle.FromBytes(bytes, Path.GetFileNameWithoutExtension(new Uri(url, UriKind.RelativeOrAbsolute).IsAbsoluteUri ? new Uri(url).AbsolutePath : url)); } }
        void Wait() { try { task.Wait(); } catch { } }
        /// <summary>
        /// Empty here; disposing does not abort a running request, unlike Unity.
        /// </summary>
        public void Dispose() { }

    }
}
