// Stand-in for the Unity engine API (UnityEngine.UI controls: Selectable, Button, Toggle, ToggleGroup, InputField,
// Scrollbar), written for running the game's scripts outside Unity. The controls react to the pointer events that
// ExecuteEvents sends them; colour transitions are not drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler,
        ISelectHandler, IDeselectHandler {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;
        [SerializeField] private Transition m_Transition = Transition.ColorTint;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }
        public Transition transition { get { return m_Transition; } set { m_Transition = value; } }

        protected bool isPointerInside { get; private set; }
        protected bool isPointerDown { get; private set; }
        protected bool hasSelection { get; private set; }

        protected override void Awake() {
            base.Awake();
            if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>();
        }
        protected override void OnDisable() {
            isPointerInside = isPointerDown = hasSelection = false;
            base.OnDisable();
        }

        // Interactable, and no enabled CanvasGroup above (up to one that ignores its parents) forbids it.
        public virtual bool IsInteractable() {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent) {
                bool stop = false;
                foreach (var g in t.GetComponents<CanvasGroup>()) {
                    if (!g.enabled) continue;
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) stop = true;
                }
                if (stop) break;
            }
            return true;
        }

        public virtual void Select() {
            var es = EventSystem.current;
            if (es == null || es.alreadySelecting) return;
            es.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData) {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable() && EventSystem.current != null && !EventSystem.current.alreadySelecting)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            isPointerDown = true;
        }
        public virtual void OnPointerUp(PointerEventData eventData) {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            isPointerDown = false;
        }
        public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; }
        public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; }
        public virtual void OnSelect(BaseEventData eventData) { hasSelection = true; }
        public virtual void OnDeselect(BaseEventData eventData) { hasSelection = false; }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler {
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        // Fires onClick while the button is active, enabled and interactable.
        private void Press() {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
        public virtual void OnPointerClick(PointerEventData eventData) {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }
        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler {
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;
        [SerializeField] private ToggleEvent m_OnValueChanged = new ToggleEvent();
        public Graphic graphic;

        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }
        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        public ToggleGroup group {
            get { return m_Group; }
            set { m_Group = value; SetToggleGroup(m_Group, true); ShowState(); }
        }

        protected override void OnEnable() { base.OnEnable(); SetToggleGroup(m_Group, false); ShowState(); }
        protected override void OnDisable() { SetToggleGroup(null, false); base.OnDisable(); }

        private void SetToggleGroup(ToggleGroup newGroup, bool setMember) {
            var old = m_Group;
            if (m_Group != null) m_Group.UnregisterToggle(this);
            if (setMember) m_Group = newGroup;
            // Toggles here switch instantly; Unity's Toggle fades its graphic over a short time
            // when its toggle transition is Fade, its default, and this stub has no such setting.
            if (newGroup != null && IsActive()) newGroup.RegisterToggle(this);
            if (newGroup != null && newGroup != old && m_IsOn && IsActive()) newGroup.NotifyToggleOn(this);
        }

        // Turning on switches the rest of the group off; the last one on stays on unless the group allows none.
        private void Set(bool value, bool sendCallback) {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && IsActive()) {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)) {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, sendCallback);
                }
            }
            ShowState();
            if (sendCallback) m_OnValueChanged.Invoke(m_IsOn);
        }

        private void ShowState() {
            if (graphic != null) graphic.CrossFadeAlpha(m_IsOn ? 1f : 0f, 0f, true);
        }

        private void InternalToggle() {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
        public virtual void OnPointerClick(PointerEventData eventData) {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            InternalToggle();
        }
        public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }
    }

    public class ToggleGroup : UIBehaviour {
        [SerializeField] private bool m_AllowSwitchOff;
        private readonly List<Toggle> _toggles = new List<Toggle>();

        public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

        public void RegisterToggle(Toggle toggle) { if (!_toggles.Contains(toggle)) _toggles.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) { _toggles.Remove(toggle); }

        public void NotifyToggleOn(Toggle toggle) { NotifyToggleOn(toggle, true); }
        public void NotifyToggleOn(Toggle toggle, bool sendCallback) {
            if (toggle == null || !_toggles.Contains(toggle))
                throw new ArgumentException(string.Format("Toggle {0} is not part of ToggleGroup {1}", toggle, this));
            foreach (var t in _toggles.ToList()) {
                if (t == toggle) continue;
                if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
            }
        }

        public bool AnyTogglesOn() { return _toggles.Any(t => t != null && t.isOn); }
        public IEnumerable<Toggle> ActiveToggles() { return _toggles.Where(t => t != null && t.isOn).ToList(); }

        public void SetAllTogglesOff() { SetAllTogglesOff(true); }
        public void SetAllTogglesOff(bool sendCallback) {
            bool old = m_AllowSwitchOff;
            m_AllowSwitchOff = true;
            foreach (var t in _toggles.ToList()) { if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false); }
            m_AllowSwitchOff = old;
        }
    }

    public class InputField : Selectable, IPointerClickHandler, ISubmitHandler, IUpdateSelectedHandler {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] private Text m_TextComponent;
        [SerializeField] private Graphic m_Placeholder;
        [SerializeField] private ContentType m_ContentType = ContentType.Standard;
        [SerializeField] private LineType m_LineType = LineType.SingleLine;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private string m_Text = "";
        private bool _focused;

        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; UpdateLabel(); } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        // Setting the text drops characters the content type refuses, cuts at the character limit, shows it in
        // the text component and fires onValueChanged when it changed.
        public string text {
            get { return m_Text; }
            set {
                var v = Filter(value ?? "");
                if (v == m_Text) return;
                m_Text = v;
                UpdateLabel();
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        private string Filter(string v) {
            v = v.Replace("\0", "");
            if (m_LineType == LineType.SingleLine) v = v.Replace("\n", "").Replace("\r", "").Replace("\t", "");
            // Only the number, pin and alphanumeric types are filtered here, so Name and
            // EmailAddress text passes through unchanged, while Unity's InputField validates
            // characters for those two types as well.
            switch (m_ContentType) {
                case ContentType.IntegerNumber:
                    v = new string(v.Where((c, i) => char.IsDigit(c) || (c == '-' && i == 0)).ToArray()); break;
                case ContentType.DecimalNumber: {
                    bool dot = false;
                    v = new string(v.Where((c, i) => char.IsDigit(c) || (c == '-' && i == 0) || (c == '.' && !dot && (dot = true))).ToArray());
                    break;
                }
                case ContentType.Pin:
                    v = new string(v.Where(char.IsDigit).ToArray()); break;
                case ContentType.Alphanumeric:
                    v = new string(v.Where(c => (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || char.IsDigit(c)).ToArray()); break;
            }
            if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit) v = v.Substring(0, m_CharacterLimit);
            return v;
        }

        private void UpdateLabel() {
            if (m_TextComponent != null)
                m_TextComponent.text = m_ContentType == ContentType.Password ? new string('*', m_Text.Length) : m_Text;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }

        protected override void OnEnable() { base.OnEnable(); UpdateLabel(); }
        protected override void OnDisable() { _focused = false; base.OnDisable(); }

        /// <summary>
        /// Unlike Unity, which also returns early when the text component or its font is missing
        /// and opens the touch keyboard on mobile, this stub only needs the field to be active and
        /// interactable, and it sets the focus flag.
        /// </summary>
        public void ActivateInputField() {
            if (!IsActive() || !IsInteractable()) return;
            _focused = true;
        }
        // Leaving the field ends the edit: onEndEdit gets the text.
        public void DeactivateInputField() {
            if (!_focused) return;
            _focused = false;
            m_OnEndEdit.Invoke(m_Text);
        }
        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            ActivateInputField();
        }
        public virtual void OnSubmit(BaseEventData eventData) {
            if (!IsActive() || !IsInteractable()) return;
            if (_focused) DeactivateInputField(); else ActivateInputField();
        }
        /// <summary>
        /// Empty in this stub, so keys typed while the field is selected never change the text;
        /// Unity's InputField reads keyboard input here. Tests have to set text directly.
        /// </summary>
        public virtual void OnUpdateSelected(BaseEventData eventData) { }
    }

    /// <summary>
    /// This Scrollbar moves only by drag or by setting value. Unity's Scrollbar also handles
    /// pointer down on the track and steps the handle toward the pointer, repeating while the
    /// button is held; that handling is absent here.
    /// </summary>
    public class Scrollbar : Selectable, IBeginDragHandler, IDragHandler, IInitializePotentialDragHandler {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] private RectTransform m_HandleRect;
        [SerializeField] private Direction m_Direction = Direction.LeftToRight;
        [SerializeField] private float m_Value;
        [SerializeField] private float m_Size = 0.2f;
        [SerializeField] private int m_NumberOfSteps;
        [SerializeField] private ScrollEvent m_OnValueChanged = new ScrollEvent();
        private Vector2 _grabOffset;

        public Direction direction { get { return m_Direction; } set { m_Direction = value; UpdateHandle(); } }
        public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); UpdateHandle(); } }
        public ScrollEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        // Clamped to 0..1 (and rounded to the steps, if any); onValueChanged fires when it changes.
        public float value {
            get {
                float v = m_Value;
                if (m_NumberOfSteps > 1) v = Mathf.Round(v * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1);
                return v;
            }
            set { Set(value, true); }
        }

        private void Set(float input, bool sendCallback) {
            float before = value;
            m_Value = Mathf.Clamp01(input);
            if (before == value) return;
            UpdateHandle();
            if (sendCallback) m_OnValueChanged.Invoke(value);
        }

        private int Axis { get { return m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft ? 0 : 1; } }
        private bool Reversed { get { return m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom; } }

        // Places the handle's anchors along the track for the value and size.
        private void UpdateHandle() {
            if (m_HandleRect == null) return;
            int axis = Axis;
            Vector2 min = Vector2.zero, max = Vector2.one;
            float moveable = (1f - m_Size) * value;
            float lo = Reversed ? 1f - moveable - m_Size : moveable, hi = lo + m_Size;
            if (axis == 0) { min.x = lo; max.x = hi; } else { min.y = lo; max.y = hi; }
            m_HandleRect.anchorMin = min;
            m_HandleRect.anchorMax = max;
        }

        protected override void OnEnable() { base.OnEnable(); Set(m_Value, false); UpdateHandle(); }

        private RectTransform Track { get { return m_HandleRect != null ? m_HandleRect.parent as RectTransform : null; } }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { eventData.useDragThreshold = false; }
        public virtual void OnBeginDrag(PointerEventData eventData) {
            _grabOffset = Vector2.zero;
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable() || m_HandleRect == null) return;
            if (RectTransformUtility.RectangleContainsScreenPoint(m_HandleRect, eventData.position, eventData.enterEventCamera)
                && RectTransformUtility.ScreenPointToLocalPointInRectangle(m_HandleRect, eventData.position, eventData.pressEventCamera, out var local))
                _grabOffset = local - m_HandleRect.rect.center;
        }
        // Moves the value so the handle follows the pointer along the track.
        public virtual void OnDrag(PointerEventData eventData) {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            var track = Track;
            if (track == null) return;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(track, eventData.position, eventData.pressEventCamera, out var local)) return;
            var r = track.rect;
            int axis = Axis;
            var p = local - _grabOffset - r.position;
            float length = (axis == 0 ? r.width : r.height) * (1f - m_Size);
            if (length <= 0f) return;
            float v = ((axis == 0 ? p.x : p.y) - (axis == 0 ? r.width : r.height) * m_Size * 0.5f) / length;
            Set(Reversed ? 1f - v : v, true);
        }
    }
}
