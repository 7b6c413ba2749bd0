// Stand-in for the Unity engine API (Camera, Gizmos), written for running the game's scripts outside
// Unity. A camera renders nothing, but its screen/viewport/world maths are real (orthographic and
// perspective), from its transform and the screen size (or its target texture's size).
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public sealed class Camera : Behaviour {
        [SerializeField] private bool _orthographic;
        [SerializeField] private float _orthographicSize = 5f;
        [SerializeField] private float _fieldOfView = 60f;
        [SerializeField] private float _depth;
        [SerializeField] private RenderTexture _targetTexture;
        [SerializeField] private Rect _rect = new Rect(0f, 0f, 1f, 1f);
        private float _aspect = -1f;
        // How many times Render() was called (it draws nothing).
        internal int RenderCount;

        public static Camera main {
            get {
                foreach (var go in Engine.AllGameObjects())
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                        foreach (var c in go.Components)
                            if (c is Camera cam && cam.enabled && !IsNull(cam)) return cam;
                return null;
            }
        }
        /// <summary>
        /// Always null in this stub; in Unity it is the camera being rendered while a render
        /// callback such as OnRenderObject runs, and null otherwise.
        /// </summary>
        public static Camera current { get { return null; } }

        public bool orthographic { get { return _orthographic; } set { _orthographic = value; } }
        public float orthographicSize { get { return _orthographicSize; } set { _orthographicSize = value; } }
        public float depth { get { return _depth; } set { _depth = value; } }
        public RenderTexture targetTexture { get { return IsNull(_targetTexture) ? null : _targetTexture; } set { _targetTexture = value; } }

        public Rect rect { get { return _rect; } set { _rect = value; } }
        private float TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        private float TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        public Rect pixelRect {
            get {
                float w = TargetWidth, h = TargetHeight;
                float x0 = Mathf.Clamp01(_rect.xMin), y0 = Mathf.Clamp01(_rect.yMin), x1 = Mathf.Clamp01(_rect.xMax), y1 = Mathf.Clamp01(_rect.yMax);
                return new Rect(x0 * w, y0 * h, (x1 - x0) * w, (y1 - y0) * h);
            }
            set {
                float w = TargetWidth, h = TargetHeight;
                _rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
            }
        }
        public float aspect {
            get {
                if (_aspect > 0f) return _aspect;
                var r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
            set { _aspect = value; }
        }

        /// <summary>
        /// Only counts the call; nothing is drawn and no target texture is written, unlike Unity,
        /// which renders the camera's view right away.
        /// </summary>
        public void Render() { RenderCount++; }

        // --- maths ---------------------------------------------------------------------------
        // Camera space here: x right, y up, z forward (distance in front of the camera); scale is ignored.
        private Vector3 ToCamera(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }
        private Vector3 FromCamera(Vector3 local) { return transform.position + transform.rotation * local; }
        private float HalfHeightAt(float distance) {
            return _orthographic ? _orthographicSize : distance * (float)Math.Tan(_fieldOfView * 0.5f * Math.PI / 180.0);
        }

        public Vector3 WorldToViewportPoint(Vector3 position) {
            var c = ToCamera(position);
            float d = c.z;
            if (!_orthographic && Math.Abs(d) < 1e-7f) d = d < 0 ? -1e-7f : 1e-7f;
            float hh = HalfHeightAt(d), hw = hh * aspect;
            float nx = hw == 0f ? 0f : c.x / hw, ny = hh == 0f ? 0f : c.y / hh;
            return new Vector3((nx + 1f) * 0.5f, (ny + 1f) * 0.5f, c.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position) {
            float hh = HalfHeightAt(position.z), hw = hh * aspect;
            return FromCamera(new Vector3((position.x * 2f - 1f) * hw, (position.y * 2f - 1f) * hh, position.z));
        }
        public Vector3 ViewportToScreenPoint(Vector3 position) {
            var r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 position) {
            var r = pixelRect;
            return new Vector3(r.width == 0f ? 0f : (position.x - r.x) / r.width, r.height == 0f ? 0f : (position.y - r.y) / r.height, position.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
    }

    public static class Gizmos {
        static Gizmos() { Engine.ResetStatics += () => { color = Color.white; matrix = Matrix4x4.identity; }; }
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        /// <summary>
        /// These draw methods do nothing here, whereas Unity draws the shapes in the Scene view
        /// during OnDrawGizmos and OnDrawGizmosSelected.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
