// Stand-in for the Unity engine API (WWW), written for running the game's scripts outside Unity. It reads
// local files (plain paths and file:// URLs) at once, so it is done as soon as it is made; there is no
// network, so web URLs end with an error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine {
    public class WWW : CustomYieldInstruction, IDisposable {
        private readonly byte[] _bytes = new byte[0];
        private Texture2D _texture;

        public WWW(string url) {
            this.url = url;
            string path = LocalPath(url);
            if (path == null) { error = "Cannot connect to destination host"; return; }
            try {
                if (!File.Exists(path) && File.Exists(Uri.UnescapeDataString(path))) path = Uri.UnescapeDataString(path);
                _bytes = File.ReadAllBytes(path);
                responseHeaders["STATUS"] = "HTTP/1.1 200 OK";
            } catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException) {
                error = "Couldn't open file " + path;
            }
        }
        public WWW(string url, byte[] postData) : this(url) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url) { }

        // The file a URL names, or null for a web URL.
        private static string LocalPath(string url) {
            if (string.IsNullOrEmpty(url)) return "";
            int bang = url.IndexOf("!/assets/", StringComparison.Ordinal);
            if (url.StartsWith("jar:", StringComparison.OrdinalIgnoreCase) && bang >= 0)
                return Path.Combine(Application.streamingAssetsPath, url.Substring(bang + "!/assets/".Length));
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) {
                var rest = url.Substring(5).TrimStart('/', '\\');
                if (rest.Length >= 2 && rest[1] == ':') return rest;
                return Path.DirectorySeparatorChar == '/' ? "/" + rest : rest;
            }
            if (url.StartsWith("http:", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https:", StringComparison.OrdinalIgnoreCase)
                || url.StartsWith("ftp:", StringComparison.OrdinalIgnoreCase))
                return null;
            return url;
        }

        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url); }

        public string url { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public int size { get { return _bytes.Length; } }
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();
        public override bool keepWaiting { get { return false; } }

        public byte[] bytes { get { return (byte[])_bytes.Clone(); } }
        public string text {
            get {
                var s = Encoding.UTF8.GetString(_bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }
        // A new texture of the downloaded image (PNG); an 8 x 8 texture when the data is not an image.
        public Texture2D texture {
            get {
                if (Object.IsNull(_texture)) {
                    _texture = new Texture2D(2, 2);
                    if (!_texture.LoadImage(_bytes)) _texture.Resize(8, 8);
                }
                return _texture;
            }
        }
        public void LoadImageIntoTexture(Texture2D tex) {
            if (tex == null) throw new ArgumentNullException("tex");
            if (!tex.LoadImage(_bytes)) Debug.LogError("LoadImageIntoTexture: the data is not a PNG image (" + url + ")");
        }

        public void Dispose() { }
    }
}
