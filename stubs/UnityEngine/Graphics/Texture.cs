// Stand-in for the Unity engine API (Texture, Texture2D, RenderTexture), written for running the game's
// scripts outside Unity. Texture2D keeps real pixels (row 0 is the bottom row) and reads/writes real PNG
// files through BigGustave; a camera renders nothing, so ReadPixels gives blank pixels.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public enum TextureFormat {
        Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12,
        RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20,
        PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34, ETC2_RGBA8 = 47, R8 = 63
    }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGBFloat = 11, RHalf = 15, R8 = 16, RFloat = 14 }
    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }

    public class Texture : Object {
        internal int _width, _height;
        public virtual int width { get { return _width; } set { _width = value; } }
        public virtual int height { get { return _height; } set { _height = value; } }
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public Texture() { name = ""; }
    }

    public class Texture2D : Texture {
        /// <summary>
        /// Every format is held as 8-bit Color32 at mip level 0 only. Half and float formats
        /// therefore lose precision that Unity keeps, and lower mip levels are never built.
        /// </summary>
        private Color32[] _pixels;
        // Object.Instantiate copies a texture member by member; the copy takes its own pixel array.
        internal override void OnCloned() { _pixels = (Color32[])_pixels.Clone(); }
        public TextureFormat format { get; private set; }
        public int mipmapCount { get; private set; }
        // How many times Apply was called (the upload to the graphics card is not simulated).
        internal int ApplyCount;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }
        /// <summary>
        /// linear is ignored; in Unity it puts the texture in linear colour space instead of sRGB.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) {
            this.format = format;
            mipmapCount = mipmap ? MipCount(width, height) : 1;
            Allocate(width, height);
        }

        public override int width { get { return _width; } set { throw new NotSupportedException("Texture2D size is changed with Resize or LoadImage."); } }
        public override int height { get { return _height; } set { throw new NotSupportedException("Texture2D size is changed with Resize or LoadImage."); } }

        private static int MipCount(int w, int h) { int n = 1, s = Math.Max(w, h); while (s > 1) { s >>= 1; n++; } return n; }
        private void Allocate(int w, int h) {
            _width = Math.Max(0, w); _height = Math.Max(0, h);
            _pixels = new Color32[_width * _height];
            if (!HasAlpha(format)) for (int i = 0; i < _pixels.Length; i++) _pixels[i].a = 255;
        }

        internal static bool HasAlpha(TextureFormat f) {
            switch (f) {
                case TextureFormat.RGB24: case TextureFormat.RGB565: case TextureFormat.DXT1: case TextureFormat.R16:
                case TextureFormat.RHalf: case TextureFormat.RGHalf: case TextureFormat.RFloat: case TextureFormat.RGFloat:
                case TextureFormat.PVRTC_RGB2: case TextureFormat.PVRTC_RGB4: case TextureFormat.ETC_RGB4: case TextureFormat.R8:
                    return false;
                default: return true;
            }
        }
        private Color32 Store(Color32 c) { if (!HasAlpha(format)) c.a = 255; return c; }

        private int Wrap(int v, int size) {
            if (size <= 0) return 0;
            switch (wrapMode) {
                case TextureWrapMode.Clamp: return v < 0 ? 0 : v >= size ? size - 1 : v;
                case TextureWrapMode.Mirror: {
                    int period = size * 2, m = ((v % period) + period) % period;
                    return m < size ? m : period - 1 - m;
                }
                case TextureWrapMode.MirrorOnce: { int a = v < 0 ? -v - 1 : v; return a >= size ? size - 1 : a; }
                default: return ((v % size) + size) % size;
            }
        }
        private void CheckMip(int miplevel) {
            if (miplevel < 0 || miplevel >= mipmapCount) throw new ArgumentException("Invalid mip level " + miplevel);
        }

        // --- pixels --------------------------------------------------------------------------
        public Color GetPixel(int x, int y) {
            if (_pixels.Length == 0) return Color.clear;
            return _pixels[Wrap(y, _height) * _width + Wrap(x, _width)];
        }
        public void SetPixel(int x, int y, Color color) {
            if (_pixels.Length == 0) return;
            _pixels[Wrap(y, _height) * _width + Wrap(x, _width)] = Store(color);
        }

        public Color[] GetPixels() { return GetPixels(0); }
        public Color[] GetPixels(int miplevel) {
            CheckMip(miplevel);
            // Any valid mip level gives the full-size level-0 pixels, and the block overloads and
            // SetPixels also act on level 0. Unity reads or writes that level's smaller image.
            return GetPixels(0, 0, _width, _height, 0);
        }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) { return GetPixels(x, y, blockWidth, blockHeight, 0); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel) {
            CheckMip(miplevel);
            CheckBlock(x, y, blockWidth, blockHeight);
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) result[j * blockWidth + i] = _pixels[(y + j) * _width + x + i];
            return result;
        }
        public Color32[] GetPixels32() { return GetPixels32(0); }
        public Color32[] GetPixels32(int miplevel) { CheckMip(miplevel); return (Color32[])_pixels.Clone(); }

        public void SetPixels(Color[] colors) { SetPixels(colors, 0); }
        public void SetPixels(Color[] colors, int miplevel) { CheckMip(miplevel); SetPixels(0, 0, _width, _height, colors, 0); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors) { SetPixels(x, y, blockWidth, blockHeight, colors, 0); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel) {
            if (colors == null) throw new ArgumentNullException("colors");
            SetPixels32(x, y, blockWidth, blockHeight, Array.ConvertAll(colors, c => (Color32)c), miplevel);
        }
        public void SetPixels32(Color32[] colors) { SetPixels32(colors, 0); }
        public void SetPixels32(Color32[] colors, int miplevel) { CheckMip(miplevel); SetPixels32(0, 0, _width, _height, colors, 0); }
        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors) { SetPixels32(x, y, blockWidth, blockHeight, colors, 0); }
        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors, int miplevel) {
            CheckMip(miplevel);
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors == null) throw new ArgumentNullException("colors");
            if (colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) _pixels[(y + j) * _width + x + i] = Store(colors[j * blockWidth + i]);
        }
        private void CheckBlock(int x, int y, int w, int h) {
            if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > _width || y + h > _height)
                throw new ArgumentException(string.Format("Texture rectangle is out of bounds ({0},{1},{2},{3} in {4}x{5})", x, y, w, h, _width, _height));
        }

        public void Apply() { Apply(true, false); }
        public void Apply(bool updateMipmaps) { Apply(updateMipmaps, false); }
        /// <summary>
        /// makeNoLongerReadable is ignored, so the pixels stay readable afterwards. In Unity,
        /// reading pixels from a texture made non-readable throws.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { ApplyCount++; }

        public bool Resize(int width, int height) { Allocate(width, height); return true; }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) {
            this.format = format;
            mipmapCount = hasMipMap ? MipCount(width, height) : 1;
            Allocate(width, height);
            return true;
        }

        // Copies a rectangle of the active RenderTexture (or of the screen) into this texture. Nothing is
        // ever rendered, so the pixels read are blank (transparent black).
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) {
            var rt = RenderTexture.active;
            int srcW = rt != null ? rt.width : Screen.width, srcH = rt != null ? rt.height : Screen.height;
            int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
            if (sx < 0 || sy < 0 || sx + w > srcW || sy + h > srcH)
                Debug.LogError("Trying to read pixel out of bounds");
            for (int j = 0; j < h; j++) {
                int ty = destY + j, syy = sy + j;
                if (ty < 0 || ty >= _height || syy < 0 || syy >= srcH) continue;
                for (int i = 0; i < w; i++) {
                    int tx = destX + i, sxx = sx + i;
                    if (tx < 0 || tx >= _width || sxx < 0 || sxx >= srcW) continue;
                    _pixels[ty * _width + tx] = Store(rt != null ? rt.ReadPixel(sxx, syy) : new Color32(0, 0, 0, 0));
                }
            }
        }

        // --- PNG -----------------------------------------------------------------------------
        public byte[] EncodeToPNG() {
            bool alpha = HasAlpha(format);
            var builder = BigGustave.PngBuilder.Create(Math.Max(1, _width), Math.Max(1, _height), alpha);
            for (int y = 0; y < _height; y++) {
                int row = _height - 1 - y;
                for (int x = 0; x < _width; x++) {
                    var c = _pixels[y * _width + x];
                    builder.SetPixel(new BigGustave.Pixel(c.r, c.g, c.b, alpha ? c.a : (byte)255, false), x, row);
                }
            }
            return builder.Save();
        }

        // Reads a PNG (the only image format of the stand-in): the texture takes its size and pixels.
        // Returns false, leaving the texture as it was, when the data is not a PNG.
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }
        /// <summary>
        /// markNonReadable is ignored; in Unity it leaves the loaded texture non-readable.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable) {
            if (data == null || data.Length == 0) return false;
            BigGustave.Png png;
            try { png = BigGustave.Png.Open(data); }
            catch (Exception) { return false; }
            format = TextureFormat.ARGB32;
            mipmapCount = mipmapCount > 1 ? MipCount(png.Width, png.Height) : 1;
            Allocate(png.Width, png.Height);
            for (int row = 0; row < _height; row++) {
                int y = _height - 1 - row;
                for (int x = 0; x < _width; x++) {
                    var p = png.GetPixel(x, row);
                    _pixels[y * _width + x] = new Color32(p.R, p.G, p.B, p.A);
                }
            }
            return true;
        }
    }

    public class RenderTexture : Texture {
        /// <summary>
        /// Pooled temporaries stay in this list until Engine.ResetStatics clears it. Unity destroys
        /// pooled render textures that are left unused for a few frames.
        /// </summary>
        private static readonly List<RenderTexture> _temporary = new List<RenderTexture>();
        private static RenderTexture _active;
        static RenderTexture() { Engine.ResetStatics += () => { _active = null; _temporary.Clear(); }; }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        internal bool InTemporaryUse;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) {
            _width = width; _height = height; this.depth = depth; this.format = format;
        }
        /// <summary>
        /// readWrite is ignored; Unity uses it to choose between linear and sRGB conversion.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
            : this(width, height, depth, format) { }

        public static RenderTexture active { get { return IsNull(_active) ? null : _active; } set { _active = value; } }

        public bool Create() { return true; }
        public void Release() { }

        // Nothing is rendered into a render texture: every pixel reads as transparent black.
        internal Color32 ReadPixel(int x, int y) { return new Color32(0, 0, 0, 0); }

        public static RenderTexture GetTemporary(int width, int height) { return GetTemporary(width, height, 0, RenderTextureFormat.Default); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) {
            foreach (var t in _temporary)
                if (!t.InTemporaryUse && !IsNull(t) && t._width == width && t._height == height && t.depth == depthBuffer && t.format == format) {
                    t.InTemporaryUse = true;
                    return t;
                }
            var rt = new RenderTexture(width, height, depthBuffer, format) { name = "TempBuffer " + (_temporary.Count + 1) };
            rt.Create();
            rt.InTemporaryUse = true;
            _temporary.Add(rt);
            return rt;
        }
        /// <summary>
        /// readWrite is dropped here as well, so only size, depth and format pick a pooled texture.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite) {
            return GetTemporary(width, height, depthBuffer, format);
        }
        public static void ReleaseTemporary(RenderTexture temp) {
            if (ReferenceEquals(temp, null)) return;
            if (!_temporary.Contains(temp)) { Debug.LogError("Attempting to release RenderTexture that was not gotten as a temp buffer"); return; }
            temp.InTemporaryUse = false;
        }
    }
}
