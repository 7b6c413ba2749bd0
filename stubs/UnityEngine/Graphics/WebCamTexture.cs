// Stand-in for the Unity engine API (WebCamTexture, WebCamDevice), written for running the game's scripts
// outside Unity. There is no camera device: the stand-in lists a front and a rear camera, and a playing
// camera delivers frames of one plain colour.
using System.Linq;

namespace UnityEngine {
    public struct WebCamDevice {
        private readonly string _name;
        private readonly bool _front;
        /// <summary>For the host: a device to list in WebCamTexture.devices.</summary>
        public WebCamDevice(string name, bool isFrontFacing) { _name = name; _front = isFrontFacing; }
        public string name { get { return _name; } }
        public bool isFrontFacing { get { return _front; } }
    }

    public sealed class WebCamTexture : Texture {
        private static WebCamDevice[] _devices = DefaultDevices();
        static WebCamTexture() {
            Engine.ResetStatics += () => { _devices = DefaultDevices(); FrameColor = DefaultFrameColor; FrameRotationAngle = 0; FrameSize = new Vector2(640, 480); };
        }
        private static WebCamDevice[] DefaultDevices() {
            return new[] { new WebCamDevice("Front Camera", true), new WebCamDevice("Rear Camera", false) };
        }
        private static readonly Color DefaultFrameColor = new Color(0.5f, 0.5f, 0.5f, 1f);

        /// <summary>The cameras the device has (the host may replace them, e.g. with none).</summary>
        public static WebCamDevice[] devices { get { return (WebCamDevice[])_devices.Clone(); } set { _devices = value ?? new WebCamDevice[0]; } }
        /// <summary>For the host: the plain colour of every frame a playing camera delivers.</summary>
        public static Color FrameColor { get; set; } = DefaultFrameColor;
        /// <summary>For the host: the videoRotationAngle a playing camera reports.</summary>
        public static int FrameRotationAngle { get; set; }
        /// <summary>For the host: the frame size of a playing camera.</summary>
        public static Vector2 FrameSize { get; set; } = new Vector2(640, 480);

        private bool _playing, _paused, _started;
        private string _deviceName = "";

        public WebCamTexture(string deviceName) {
            _deviceName = deviceName ?? "";
            // Until the first frame arrives a web cam texture reports 16 x 16.
            _width = 16; _height = 16;
        }

        public string deviceName {
            get { return _deviceName; }
            set { if (_playing) Debug.LogError("Cannot change the device of a playing WebCamTexture"); else _deviceName = value ?? ""; }
        }
        public bool isPlaying { get { return _playing && !_destroyed; } }
        public bool didUpdateThisFrame { get { return isPlaying && !_paused; } }
        public int videoRotationAngle { get { return _started ? FrameRotationAngle : 0; } }

        public void Play() {
            if (_destroyed) return;
            var list = _devices;
            if (list.Length == 0) { Debug.LogError("Cannot start webcam: no devices"); return; }
            if (_deviceName != "" && !list.Any(d => d.name == _deviceName)) {
                Debug.LogError("Cannot find webcam device " + _deviceName + ".");
                return;
            }
            if (_deviceName == "") _deviceName = list[0].name;
            if (!_playing) Engine.Write("WebCamTexture.Play " + _deviceName);
            _playing = true; _paused = false; _started = true;
            _width = (int)FrameSize.x;
            _height = (int)FrameSize.y;
        }
        public void Pause() { if (_playing) _paused = true; }
        public void Stop() {
            if (_playing) Engine.Write("WebCamTexture.Stop " + _deviceName);
            _playing = false; _paused = false;
        }
        internal override void DestroyNow() { Stop(); base.DestroyNow(); }

        public Color GetPixel(int x, int y) { return _started ? FrameColor : Color.clear; }
        public Color[] GetPixels() { return GetPixels(0, 0, _width, _height); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) {
            var c = _started ? FrameColor : Color.clear;
            return Enumerable.Repeat(c, blockWidth * blockHeight).ToArray();
        }
        public Color32[] GetPixels32() { return GetPixels32(null); }
        public Color32[] GetPixels32(Color32[] colors) {
            int n = _width * _height;
            if (colors == null || colors.Length < n) colors = new Color32[n];
            Color32 c = _started ? FrameColor : Color.clear;
            for (int i = 0; i < n; i++) colors[i] = c;
            return colors;
        }
    }
}
