// Stand-in for UnityEngine (the Unity engine): WWW and WWWForm — file:// and (on Android) jar:file:// read at once, http(s) through HttpClient (redirected per Engine.ServerAddress).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public partial class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        volatile bool done;
        byte[] data = new byte[0];
        public string url { get; }
        public string error { get; private set; }
        public bool isDone => done;
        /// <summary>
        /// Jumps from 0 to 1 only when the request completes, unlike Unity, which reports partial
        /// progress while downloading.
        /// </summary>
        public float progress => done ? 1f : 0f;
        public float uploadProgress => done ? 1f : 0f;
        public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();
        public byte[] bytes => done ? data : new byte[0];
        public string text
        {
            get
            {
                if (!done) return "";
                var d = data;
                int skip = d.Length >= 3 && d[0] == 0xEF && d[1] == 0xBB && d[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(d, skip, d.Length - skip);
            }
        }
        public Texture2D texture => new Texture2D(2, 2);
        /// <summary>
        /// Builds a clip from the URL's file name alone and ignores the downloaded data, unlike
        /// Unity, which makes the clip from the downloaded audio.
        /// </summary>
        public AudioClip audioClip => AudioClip.Create(Path.GetFileNameWithoutExtension(url), 1f);

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            if (url.StartsWith("jar:file://"))
            {
                // Only Android reads inside its package.
                int bang = url.IndexOf("!/assets/", StringComparison.Ordinal);
                if (Application.platform != RuntimePlatform.Android) { error = "Couldn't open file " + url; done = true; }
                else ReadFile(bang < 0 ? url.Substring(11) : Path.Combine(Application.dataPath, url.Substring(bang + 9)));
            }
            else if (url.StartsWith("file://")) ReadFile(Uri.UnescapeDataString(url.Substring(7)));
            else if (url.StartsWith("http://") || url.StartsWith("https://")) _ = Send(postData, headers);
            else { error = "<url> malformed"; done = true; }
        }

        void ReadFile(string path)
        {
            try { data = File.ReadAllBytes(path); }
            catch (Exception) { error = "Couldn't open file " + path; }
            done = true;
        }

        async Task Send(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var uri = new Uri(url);
                var target = uri;
                // When Engine.ServerAddress is set, the request goes to that server with the URL's
                // path and query, and the Host header keeps the URL's host; Unity's WWW always
                // sends to the URL itself.
                if (!string.IsNullOrEmpty(Engine.ServerAddress)) target = new Uri(new Uri(Engine.ServerAddress), uri.PathAndQuery);
                using var req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, target);
                if (target != uri) req.Headers.Host = uri.IsDefaultPort ? uri.Host : uri.Authority;
                if (postData != null)
                {
                    req.Content = new ByteArrayContent(postData);
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                if (headers != null)
                    foreach (var h in headers)
                    {
                        if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && req.Content != null) { req.Content.Headers.Remove("Content-Type"); req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
                        else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                using var resp = await client.SendAsync(req).ConfigureAwait(false);
                var body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                var rh = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { ["STATUS"] = $"HTTP/1.1 {(int)resp.StatusCode} {resp.ReasonPhrase}" };
                foreach (var h in resp.Headers.Concat(resp.Content.Headers)) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                responseHeaders = rh;
                data = body;
                if ((int)resp.StatusCode >= 400) error = $"{(int)resp.StatusCode} {resp.ReasonPhrase}";
            }
            catch (Exception e) { error = e.InnerException?.Message ?? e.Message; }
            finally { done = true; }
        }

        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "");
        public static string UnEscapeURL(string s) => Uri.UnescapeDataString((s ?? "").Replace('+', ' '));
        public void Dispose() { }
    }

    public partial class WWWForm
    {
        readonly List<(string name, string value)> fields = new List<(string, string)>();
        readonly List<(string name, byte[] data, string file, string mime)> files = new List<(string, byte[], string, string)>();
        readonly string boundary = "----StandInBoundary" + Guid.NewGuid().ToString("N");
        public void AddField(string fieldName, string value) => fields.Add((fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) => files.Add((fieldName, contents, fileName ?? "file.dat", mimeType ?? "application/octet-stream"));
        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=\"" + boundary + "\""
        };
        public byte[] data
        {
            get
            {
                if (files.Count == 0) return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.name) + "=" + WWW.EscapeURL(f.value))));
                var ms = new MemoryStream();
                void W(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                foreach (var f in fields) W($"--{boundary}\r\nContent-Disposition: form-data; name=\"{f.name}\"\r\n\r\n{f.value}\r\n");
                foreach (var f in files) { W($"--{boundary}\r\nContent-Disposition: form-data; name=\"{f.name}\"; filename=\"{f.file}\"\r\nContent-Type: {f.mime}\r\n\r\n"); ms.Write(f.data, 0, f.data.Length); W("\r\n"); }
                W($"--{boundary}--\r\n");
                return ms.ToArray();
            }
        }
    }
}
