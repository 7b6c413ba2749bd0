// Stand-in for the Unity engine API (Canvas, CanvasGroup, CanvasScaler, RectTransformUtility), written for running
// the game's scripts outside Unity. A root screen-space overlay canvas covers the screen: its rect is the screen
// size over the scale factor, centred at half the screen, so world units on it are screen pixels.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine {
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour {
        [SerializeField] private RenderMode _renderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] private float _scaleFactor = 1f;
        [SerializeField] private Camera m_Camera;

        public RenderMode renderMode { get { return _renderMode; } set { _renderMode = value; FitScreen(); } }
        public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; } }
        public float scaleFactor { get { return _scaleFactor; } set { _scaleFactor = value; FitScreen(); } }
        [field: SerializeField] public int sortingOrder { get; set; }
        /// <summary>
        /// sortingLayerName and sortingLayerID are kept apart in this stub, so setting one leaves
        /// the other as it was; in Unity both name the same sorting layer and setting one changes
        /// the other.
        /// </summary>
        [field: SerializeField] public string sortingLayerName { get; set; } = "Default";
        [field: SerializeField] public int sortingLayerID { get; set; }
        [field: SerializeField] public bool overrideSorting { get; set; }
        [field: SerializeField] public bool pixelPerfect { get; set; }
        [field: SerializeField] public float planeDistance { get; set; } = 100f;
        [field: SerializeField] public float referencePixelsPerUnit { get; set; } = 100f;

        public bool isRootCanvas { get { return RootOf(this) == this; } }
        public Canvas rootCanvas { get { return RootOf(this); } }
        private static Canvas RootOf(Canvas c) {
            Canvas root = c;
            for (var t = c.transform.parent; t != null; t = t.parent) {
                var p = t.GetComponent<Canvas>();
                if (p != null && p.enabled) root = p;
            }
            return root;
        }

        public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }

        // The camera a pointer sees this canvas through (null: screen point == world point).
        internal Camera EventCamera {
            get {
                var root = rootCanvas;
                if (root.renderMode == RenderMode.ScreenSpaceOverlay) return null;
                if (root.renderMode == RenderMode.ScreenSpaceCamera) return root.worldCamera;
                return root.worldCamera != null ? root.worldCamera : Camera.main;
            }
        }

        internal override void OnActivated() {
            if (!_awakeCalled && !(transform is RectTransform)) gameObject.AddComponent<RectTransform>();
            _awakeCalled = true;
            FitScreen();
        }

        // A root overlay canvas (or a screen-space camera canvas without camera) spans the screen.
        internal void FitScreen() {
            if (gameObject == null || !isRootCanvas) return;
            if (!(renderMode == RenderMode.ScreenSpaceOverlay || (renderMode == RenderMode.ScreenSpaceCamera && worldCamera == null))) return;
            if (!(transform is RectTransform rt)) return;
            float s = _scaleFactor <= 0f ? 1f : _scaleFactor;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width / s, Screen.height / s);
            rt.localScale = new Vector3(s, s, s);
            rt.rotation = Quaternion.identity;
            rt.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
        }
    }

    public sealed class CanvasGroup : Behaviour {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_IgnoreParentGroups;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
        public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }
    }

    public static class RectTransformUtility {
        // Where the ray through the screen point meets the plane of the rect (not necessarily inside the rect).
        // Without a camera the screen point is taken straight onto the plane (screen units == world units).
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint) {
            worldPoint = Vector3.zero;
            Vector3 origin, dir;
            if (cam == null) { origin = new Vector3(screenPoint.x, screenPoint.y, -100f); dir = Vector3.forward; }
            else {
                origin = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
                dir = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 1f)) - origin;
            }
            var normal = rect.rotation * Vector3.back;
            float den = Vector3.Dot(dir, normal);
            if (Mathf.Abs(den) < 1e-6f) return false;
            float t = Vector3.Dot(rect.position - origin, normal) / den;
            if (cam != null && t < 0f) return false;
            worldPoint = origin + dir * t;
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var world)) return false;
            var local = rect.InverseTransformPoint(world);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) {
            return RectangleContainsScreenPoint(rect, screenPoint, null);
        }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) {
            if (rect == null) return false;
            if (!ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local)) return false;
            var r = rect.rect;
            return local.x >= r.xMin && local.x <= r.xMax && local.y >= r.yMin && local.y <= r.yMax;
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) {
            if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
            var s = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(s.x, s.y);
        }
    }
}

namespace UnityEngine.UI {
    public class CanvasScaler : UIBehaviour {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }

        [SerializeField] private ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] private float m_ScaleFactor = 1f;
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] private ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        [SerializeField] private float m_MatchWidthOrHeight;
        [SerializeField] private float m_ReferencePixelsPerUnit = 100f;

        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = Mathf.Max(0.01f, value); Apply(); } }
        public float referencePixelsPerUnit { get { return m_ReferencePixelsPerUnit; } set { m_ReferencePixelsPerUnit = value; } }

        protected override void OnEnable() { base.OnEnable(); Apply(); }
        protected virtual void Update() { Apply(); }

        // Sets the canvas scale factor from the screen size (the canvas then refits the screen).
        private void Apply() {
            if (gameObject == null || !isActiveAndEnabled) return;
            var canvas = GetComponent<Canvas>();
            if (canvas == null || !canvas.isRootCanvas) return;
            float s = m_ScaleFactor;
            // ConstantPhysicalSize falls through to the fixed scale factor here, just as
            // ConstantPixelSize does; Unity's scaler derives that mode's factor from Screen.dpi
            // and its physical unit settings.
            if (m_UiScaleMode == ScaleMode.ScaleWithScreenSize && m_ReferenceResolution.x > 0f && m_ReferenceResolution.y > 0f) {
                float w = Screen.width / m_ReferenceResolution.x, h = Screen.height / m_ReferenceResolution.y;
                if (m_ScreenMatchMode == ScreenMatchMode.Expand) s = Mathf.Min(w, h);
                else if (m_ScreenMatchMode == ScreenMatchMode.Shrink) s = Mathf.Max(w, h);
                else s = (float)Math.Pow(2.0, Mathf.Lerp((float)Math.Log(w, 2.0), (float)Math.Log(h, 2.0), m_MatchWidthOrHeight));
            }
            canvas.scaleFactor = s;
            canvas.referencePixelsPerUnit = m_ReferencePixelsPerUnit;
        }
    }
}
