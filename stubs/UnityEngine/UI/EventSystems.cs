// Stand-in for the Unity engine API (UnityEngine.EventSystems: event data, handler interfaces, ExecuteEvents,
// EventSystem with a plain geometric UI raycast), written for running the game's scripts outside Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems {
    public abstract class UIBehaviour : MonoBehaviour {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
        public bool IsDestroyed() { return this == null; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public class BaseEventData {
        /// <summary>
        /// The event system argument is dropped here; Unity's BaseEventData keeps it and exposes
        /// currentInputModule and selectedObject from it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
        public bool used { get; private set; }
        public void Use() { used = true; }
        public void Reset() { used = false; }
    }

    public struct RaycastResult {
        private GameObject _gameObject;
        public GameObject gameObject { get { return _gameObject; } set { _gameObject = value; } }
        public float distance;
        public float index;
        public int depth;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector3 worldNormal;
        public Vector2 screenPosition;
        // The camera the hit canvas is seen through (null for a screen-space overlay canvas).
        internal Camera EventCamera;
        public bool isValid { get { return _gameObject != null; } }
        public void Clear() { this = default(RaycastResult); }
        public override string ToString() { return isValid ? "Name: " + _gameObject.name + ", depth: " + depth : ""; }
    }

    public class PointerEventData : BaseEventData {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public GameObject pointerEnter { get; set; }
        public GameObject lastPress { get; private set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public List<GameObject> hovered = new List<GameObject>();
        public bool eligibleForClick { get; set; }
        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public float clickTime { get; set; }
        public int clickCount { get; set; }
        public Vector2 scrollDelta { get; set; }
        public bool useDragThreshold { get; set; } = true;
        public bool dragging { get; set; }
        public InputButton button { get; set; }

        private GameObject _pointerPress;
        public GameObject pointerPress {
            get { return _pointerPress; }
            set { if (_pointerPress == value) return; lastPress = _pointerPress; _pointerPress = value; }
        }

        // Unity reads these from the raycaster that made the hit; here they come from the hit canvas, or the
        // host sets them when it builds the event by hand.
        private Camera _enterCamera, _pressCamera;
        private bool _enterCameraSet, _pressCameraSet;
        public Camera enterEventCamera {
            get { return _enterCameraSet ? _enterCamera : pointerCurrentRaycast.EventCamera; }
            set { _enterCamera = value; _enterCameraSet = true; }
        }
        public Camera pressEventCamera {
            get { return _pressCameraSet ? _pressCamera : pointerPressRaycast.EventCamera; }
            set { _pressCamera = value; _pressCameraSet = true; }
        }

        public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }
    }

    public static class ExecuteEvents {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static T ValidateEventData<T>(BaseEventData data) where T : class {
            var t = data as T;
            if (t == null) throw new ArgumentException("Invalid type: " + (data == null ? "null" : data.GetType().Name) + " passed to event expecting " + typeof(T).Name);
            return t;
        }

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag { get; } = (h, d) => h.OnInitializePotentialDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, d) => h.OnBeginDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IDragHandler> dragHandler { get; } = (h, d) => h.OnDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, d) => h.OnEndDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IDropHandler> dropHandler { get; } = (h, d) => h.OnDrop(ValidateEventData<PointerEventData>(d));
        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);

        // Components of an active object that take the event: active and enabled behaviours, in component order.
        private static List<T> Handlers<T>(GameObject go) where T : IEventSystemHandler {
            var list = new List<T>();
            if (go == null || !go.activeInHierarchy) return list;
            foreach (var c in go.GetComponents<Component>())
                if (c is T h && !(c is Behaviour b && !b.isActiveAndEnabled) && c) list.Add(h);
            return list;
        }

        // Calls the functor on every handler of type T on the target. A handler that throws is logged and the
        // others still run, as in Unity. True when the target had at least one handler.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler {
            var handlers = Handlers<T>(target);
            foreach (var h in handlers) {
                if (h is Object o && !o) continue;
                try { functor(h, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handlers.Count > 0;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler {
            if (root == null) return null;
            for (var t = root.transform; t != null; t = t.parent)
                if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            return null;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler { return Handlers<T>(go).Count > 0; }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler {
            if (root == null) return null;
            for (var t = root.transform; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }
    }

    public class EventSystem : UIBehaviour {
        private static readonly List<EventSystem> _systems = new List<EventSystem>();
        static EventSystem() { Engine.ResetStatics += () => _systems.Clear(); }

        public static EventSystem current {
            get { _systems.RemoveAll(s => s == null); return _systems.Count > 0 ? _systems[0] : null; }
            set {
                int i = _systems.IndexOf(value);
                if (i < 0) return;
                _systems.RemoveAt(i);
                _systems.Insert(0, value);
            }
        }

        [SerializeField] private int m_DragThreshold = 10;
        private GameObject _selected;
        private bool _selecting;

        public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }
        public GameObject currentSelectedGameObject { get { return _selected; } }
        public bool alreadySelecting { get { return _selecting; } }

        protected override void OnEnable() { base.OnEnable(); if (!_systems.Contains(this)) _systems.Add(this); }
        protected override void OnDisable() { _systems.Remove(this); base.OnDisable(); }

        // The current event system lets its first enabled input module turn this frame's input into events.
        protected virtual void Update() {
            if (current != this) return;
            // Unity first lets every input module update, then runs the first one that reports
            // itself supported and ready to activate; here the first enabled module runs with no
            // such checks.
            foreach (var m in GetComponents<BaseInputModule>()) if (m.isActiveAndEnabled) { m.Process(); break; }
        }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) {
            if (_selecting) { Debug.LogError("Attempting to select " + selected + " while already selecting an object."); return; }
            _selecting = true;
            try {
                if (selected == _selected) return;
                ExecuteEvents.Execute(_selected, pointer, ExecuteEvents.deselectHandler);
                _selected = selected;
                ExecuteEvents.Execute(_selected, pointer, ExecuteEvents.selectHandler);
            } finally { _selecting = false; }
        }

        // The pointer is over a UI graphic that takes raycasts: the mouse for ids below 0, else the touch with
        // that finger id (none: false). The hit test is done at once on the current input.
        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }
        public bool IsPointerOverGameObject(int pointerId) {
            // In Unity this asks the current input module, which answers from the pointer data of
            // its last processed frame, so a hit found by a physics raycaster also counts; here
            // only UI graphics are hit-tested.
            Vector2 pos;
            if (pointerId < 0) pos = Input.mousePosition;
            else {
                var touches = Input.touches.Where(t => t.fingerId == pointerId).ToList();
                if (touches.Count == 0) return false;
                pos = touches[0].position;
            }
            var results = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { position = pos, pointerId = pointerId }, results);
            return results.Count > 0;
        }

        // Every raycast-target graphic under an enabled canvas whose rect holds the point (and every mask above
        // it too), topmost first: overlay canvases, then higher sorting order, then later in the hierarchy.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) {
            // Unity gathers hits only from active raycaster components, so a canvas without a
            // GraphicRaycaster is never hit, and it also sorts by sorting layer and camera
            // distance; here every graphic under an enabled canvas is tested and neither of those
            // is compared.
            raycastResults.Clear();
            var hits = new List<(RaycastResult r, int overlay, int order, int drawIndex)>();
            int drawIndex = 0;
            foreach (var root in Engine.AllGameObjects().Where(g => g.transform.parent == null).ToList())
                Visit(root.transform, eventData.position, hits, ref drawIndex);
            int i = 0;
            foreach (var h in hits.OrderByDescending(h => h.overlay).ThenByDescending(h => h.order).ThenByDescending(h => h.drawIndex)) {
                var r = h.r;
                r.index = i++;
                raycastResults.Add(r);
            }
        }

        private static void Visit(Transform t, Vector2 screen, List<(RaycastResult, int, int, int)> hits, ref int drawIndex) {
            var go = t.gameObject;
            if (!go.activeInHierarchy) return;
            int index = drawIndex++;
            foreach (var g in go.GetComponents<Graphic>()) {
                if (!g.isActiveAndEnabled || !g.raycastTarget) continue;
                var canvas = g.canvas;
                if (canvas == null || !canvas.isActiveAndEnabled) continue;
                if (!BlocksRaycasts(t)) continue;
                var cam = canvas.EventCamera;
                // Unity's GraphicRaycaster also calls the graphic's own Raycast, which applies
                // raycast filters such as an Image alpha threshold; that call is not made in this
                // stub.
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, screen, cam)) continue;
                if (!InsideMasks(t, screen, cam)) continue;
                RectTransformUtility.ScreenPointToWorldPointInRectangle(g.rectTransform, screen, cam, out var world);
                var root = canvas.rootCanvas;
                var sorting = canvas.overrideSorting || canvas == root ? canvas : root;
                var r = new RaycastResult {
                    gameObject = go, depth = index, sortingOrder = sorting.sortingOrder, screenPosition = screen,
                    worldPosition = world, worldNormal = g.transform.rotation * Vector3.back, EventCamera = cam,
                    distance = cam == null ? 0f : Vector3.Distance(cam.transform.position, world)
                };
                int overlay = root.renderMode == RenderMode.ScreenSpaceOverlay || (root.renderMode == RenderMode.ScreenSpaceCamera && root.worldCamera == null) ? 1 : 0;
                hits.Add((r, overlay, r.sortingOrder, index));
                break;
            }
            foreach (Transform child in t) Visit(child, screen, hits, ref drawIndex);
        }

        private static bool BlocksRaycasts(Transform t) {
            for (; t != null; t = t.parent) {
                bool stop = false;
                foreach (var g in t.GetComponents<CanvasGroup>()) {
                    if (!g.enabled) continue;
                    if (!g.blocksRaycasts) return false;
                    if (g.ignoreParentGroups) stop = true;
                }
                if (stop) return true;
            }
            return true;
        }

        private static bool InsideMasks(Transform t, Vector2 screen, Camera cam) {
            for (; t != null; t = t.parent) {
                var mask = t.GetComponent<Mask>();
                if (mask != null && mask.isActiveAndEnabled && t is RectTransform rt && !RectTransformUtility.RectangleContainsScreenPoint(rt, screen, cam)) return false;
                var rmask = t.GetComponent<RectMask2D>();
                if (rmask != null && rmask.isActiveAndEnabled && t is RectTransform rt2 && !RectTransformUtility.RectangleContainsScreenPoint(rt2, screen, cam)) return false;
                if (t.GetComponent<Canvas>() is Canvas c && c.rootCanvas == c) break;
            }
            return true;
        }

        public override string ToString() { return "EventSystem, selected: " + (_selected != null ? _selected.name : "none"); }
    }
}
