// Stand-in for the Unity engine API (UnityEngine.EventSystems input modules), written for running the game's
// scripts outside Unity. A StandaloneInputModule beside the current EventSystem turns the host's input
// (Engine.SetMouse / Engine.SetTouches) into pointer events each frame: enter/exit, down, up, click, and the drag
// events once the pointer moved past the drag threshold. Without the module nothing is sent on its own.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems {
    public abstract class BaseInputModule : UIBehaviour {
        protected EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }
        public abstract void Process();
    }

    public class StandaloneInputModule : BaseInputModule {
        private readonly Dictionary<int, PointerEventData> _pointers = new Dictionary<int, PointerEventData>();
        private bool _hadMouse;

        public override void Process() {
            var es = eventSystem;
            if (es == null) return;
            if (Input.touchCount > 0) {
                foreach (var touch in Input.touches) {
                    bool pressed = touch.phase == TouchPhase.Began, released = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
                    var data = Pointer(es, touch.fingerId, touch.position, pressed);
                    ProcessPress(data, pressed, released);
                    if (!released) { ProcessMove(data); ProcessDrag(es, data); }
                    else { HandleExitAndEnter(data, null); _pointers.Remove(touch.fingerId); }
                }
                return;
            }
            Vector2 pos = Input.mousePosition;
            var mouse = Pointer(es, -1, pos, !_hadMouse);
            _hadMouse = true;
            // Only the left button is read here, and nothing is sent for the mouse wheel, for the
            // right or middle buttons, or for move, submit or cancel navigation. Unity's
            // StandaloneInputModule differs: it also processes the right and middle buttons, sends
            // scroll events from the wheel, and sends navigation events from the input axes and
            // the submit and cancel buttons.
            ProcessPress(mouse, Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0));
            ProcessMove(mouse);
            ProcessDrag(es, mouse);
        }

        // The pointer's data for this frame: position, delta and what lies under it.
        private PointerEventData Pointer(EventSystem es, int id, Vector2 position, bool fresh) {
            if (!_pointers.TryGetValue(id, out var data)) { data = new PointerEventData(es) { pointerId = id, position = position }; _pointers[id] = data; fresh = true; }
            data.Reset();
            data.delta = fresh ? Vector2.zero : position - data.position;
            data.position = position;
            data.button = PointerEventData.InputButton.Left;
            var hits = new List<RaycastResult>();
            es.RaycastAll(data, hits);
            data.pointerCurrentRaycast = hits.FirstOrDefault();
            return data;
        }

        private static void ProcessPress(PointerEventData data, bool pressed, bool released) {
            var over = data.pointerCurrentRaycast.gameObject;
            if (pressed) {
                data.eligibleForClick = true;
                data.delta = Vector2.zero;
                data.dragging = false;
                data.useDragThreshold = true;
                data.pressPosition = data.position;
                data.pointerPressRaycast = data.pointerCurrentRaycast;
                var es = EventSystem.current;
                if (es != null && ExecuteEvents.GetEventHandler<ISelectHandler>(over) != es.currentSelectedGameObject && !es.alreadySelecting)
                    es.SetSelectedGameObject(null, data);
                if (data.pointerEnter != over) { HandleExitAndEnter(data, over); }
                var pressedGo = ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.pointerDownHandler)
                    ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
                float time = Time.unscaledTime;
                if (pressedGo != null && pressedGo == data.lastPress && time - data.clickTime < 0.3f) data.clickCount++;
                else data.clickCount = 1;
                data.clickTime = time;
                data.pointerPress = pressedGo;
                data.rawPointerPress = over;
                data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
                if (data.pointerDrag != null) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
            }
            if (released) {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
                if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
                    ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
                else if (data.pointerDrag != null && data.dragging)
                    ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.dropHandler);
                data.eligibleForClick = false;
                data.pointerPress = null;
                data.rawPointerPress = null;
                if (data.pointerDrag != null && data.dragging) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
                data.dragging = false;
                data.pointerDrag = null;
                if (over != data.pointerEnter) { HandleExitAndEnter(data, null); HandleExitAndEnter(data, over); }
            }
        }

        private static void ProcessMove(PointerEventData data) { HandleExitAndEnter(data, data.pointerCurrentRaycast.gameObject); }

        private static void ProcessDrag(EventSystem es, PointerEventData data) {
            if (!data.IsPointerMoving() || data.pointerDrag == null) return;
            if (!data.dragging && (!data.useDragThreshold || (data.pressPosition - data.position).sqrMagnitude >= (float)es.pixelDragThreshold * es.pixelDragThreshold)) {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                data.dragging = true;
            }
            if (!data.dragging) return;
            if (data.pointerPress != data.pointerDrag) {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                data.eligibleForClick = false;
                data.pointerPress = null;
                data.rawPointerPress = null;
            }
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
        }

        // Exit for the objects left (up to the common parent), enter for the ones newly under the pointer.
        private static void HandleExitAndEnter(PointerEventData data, GameObject newEnter) {
            if (newEnter == null || data.pointerEnter == null) {
                foreach (var h in data.hovered.ToList()) ExecuteEvents.Execute(h, data, ExecuteEvents.pointerExitHandler);
                data.hovered.Clear();
                if (newEnter == null) { data.pointerEnter = null; return; }
            }
            if (data.pointerEnter == newEnter) return;
            GameObject common = null;
            if (data.pointerEnter != null)
                for (var t = newEnter.transform; t != null && common == null; t = t.parent)
                    if (data.pointerEnter.transform.IsChildOf(t)) common = t.gameObject;
            if (data.pointerEnter != null) {
                for (var t = data.pointerEnter.transform; t != null; t = t.parent) {
                    if (common != null && t == common.transform) break;
                    ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
                    data.hovered.Remove(t.gameObject);
                }
            }
            data.pointerEnter = newEnter;
            for (var t = newEnter.transform; t != null && t.gameObject != common; t = t.parent) {
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
                data.hovered.Add(t.gameObject);
            }
        }
    }
}
