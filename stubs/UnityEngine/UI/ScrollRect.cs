// Stand-in for the Unity engine API (UnityEngine.UI.ScrollRect), written for running the game's scripts outside
// Unity. Dragging moves the content with the pointer; after a drag the content coasts with its velocity (inertia),
// and each LateUpdate an elastic view pulls out-of-bounds content back, a clamped one keeps it inside.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        /// <summary>
        /// Unlike Unity's ScrollRect, this stub has no horizontal or vertical scrollbar fields, so
        /// no scrollbar follows or drives the content.
        /// </summary>
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        /// <summary>
        /// Elasticity, deceleration rate and scroll sensitivity have no public properties in this
        /// stub, so they keep these serialized values. In Unity, elasticity, decelerationRate and
        /// scrollSensitivity can be set from code.
        /// </summary>
        [SerializeField] private float m_Elasticity = 0.1f;
        [SerializeField] private bool m_Inertia = true;
        [SerializeField] private float m_DecelerationRate = 0.135f;
        [SerializeField] private float m_ScrollSensitivity = 1f;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        private Vector2 _velocity, _startCursor, _contentStart, _prevPosition;
        private bool _dragging, _hasPrev;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Vector2 velocity { get { return _velocity; } set { _velocity = value; } }

        protected RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : transform as RectTransform; } }

        // --- bounds: the content's rect and the view's rect, both in the view's local space -------------------
        private void Bounds(out Vector2 viewMin, out Vector2 viewMax, out Vector2 contentMin, out Vector2 contentMax) {
            var vr = viewRect.rect;
            viewMin = vr.min; viewMax = vr.max;
            if (m_Content == null) { contentMin = viewMin; contentMax = viewMax; return; }
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            contentMin = new Vector2(float.MaxValue, float.MaxValue);
            contentMax = new Vector2(float.MinValue, float.MinValue);
            foreach (var c in corners) {
                var p = viewRect.InverseTransformPoint(c);
                contentMin = new Vector2(Mathf.Min(contentMin.x, p.x), Mathf.Min(contentMin.y, p.y));
                contentMax = new Vector2(Mathf.Max(contentMax.x, p.x), Mathf.Max(contentMax.y, p.y));
            }
            // Content smaller than the view counts as view-sized, placed by the content's pivot.
            var size = contentMax - contentMin;
            var center = (contentMin + contentMax) * 0.5f;
            var viewSize = viewMax - viewMin;
            var pivot = m_Content.pivot;
            if (viewSize.x > size.x) { center.x -= (viewSize.x - size.x) * (pivot.x - 0.5f); size.x = viewSize.x; }
            if (viewSize.y > size.y) { center.y -= (viewSize.y - size.y) * (pivot.y - 0.5f); size.y = viewSize.y; }
            contentMin = center - size * 0.5f;
            contentMax = center + size * 0.5f;
        }

        // How far the content must move (after moving by delta) to lie within the view on the scrolling axes.
        private Vector2 CalculateOffset(Vector2 delta) {
            var offset = Vector2.zero;
            if (m_MovementType == MovementType.Unrestricted) return offset;
            Bounds(out var vMin, out var vMax, out var cMin, out var cMax);
            cMin += delta; cMax += delta;
            if (m_Horizontal) {
                if (cMin.x > vMin.x) offset.x = vMin.x - cMin.x;
                else if (cMax.x < vMax.x) offset.x = vMax.x - cMax.x;
            }
            if (m_Vertical) {
                if (cMax.y < vMax.y) offset.y = vMax.y - cMax.y;
                else if (cMin.y > vMin.y) offset.y = vMin.y - cMin.y;
            }
            return offset;
        }

        // --- normalized position: 0 = content at its left/bottom end in view, 1 = right/top end -------------------
        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }
        public Vector2 normalizedPosition {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }

        private float GetNormalized(int axis) {
            Bounds(out var vMin, out var vMax, out var cMin, out var cMax);
            float cSize = cMax[axis] - cMin[axis], vSize = vMax[axis] - vMin[axis];
            if (cSize <= vSize || Mathf.Approximately(cSize, vSize)) return vMin[axis] > cMin[axis] ? 1f : 0f;
            return (vMin[axis] - cMin[axis]) / (cSize - vSize);
        }

        private void SetNormalized(float value, int axis) {
            if (m_Content == null) return;
            Bounds(out var vMin, out var vMax, out var cMin, out var cMax);
            float hidden = (cMax[axis] - cMin[axis]) - (vMax[axis] - vMin[axis]);
            float wantedMin = vMin[axis] - value * hidden;
            // The move is made in the view's space; turn it into the content's parent space.
            var moveView = axis == 0 ? new Vector3(wantedMin - cMin[axis], 0f, 0f) : new Vector3(0f, wantedMin - cMin[axis], 0f);
            var world = viewRect.TransformVector(moveView);
            var move = m_Content.parent != null ? m_Content.parent.InverseTransformVector(world) : world;
            if (Mathf.Abs(move[axis]) > 0.01f) {
                var lp = m_Content.localPosition;
                lp[axis] += move[axis];
                m_Content.localPosition = lp;
                var v = _velocity; v[axis] = 0f; _velocity = v;
            }
        }

        private void SetContentAnchoredPosition(Vector2 position) {
            if (!m_Horizontal) position.x = m_Content.anchoredPosition.x;
            if (!m_Vertical) position.y = m_Content.anchoredPosition.y;
            if (position != m_Content.anchoredPosition) m_Content.anchoredPosition = position;
        }

        // --- dragging ---------------------------------------------------------------------------------------------
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            _velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData) {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            _startCursor = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out _startCursor);
            _contentStart = m_Content.anchoredPosition;
            _dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData) {
            if (!_dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out var cursor)) return;
            var position = _contentStart + (cursor - _startCursor);
            var offset = CalculateOffset(position - m_Content.anchoredPosition);
            position += offset;
            if (m_MovementType == MovementType.Elastic) {
                var viewSize = viewRect.rect.size;
                if (offset.x != 0f) position.x -= RubberDelta(offset.x, viewSize.x);
                if (offset.y != 0f) position.y -= RubberDelta(offset.y, viewSize.y);
            }
            SetContentAnchoredPosition(position);
        }

        public virtual void OnEndDrag(PointerEventData eventData) {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            _dragging = false;
        }

        public virtual void OnScroll(PointerEventData data) {
            if (!IsActive() || m_Content == null) return;
            var delta = data.scrollDelta;
            delta.y *= -1f;
            if (m_Vertical && !m_Horizontal) { if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x; delta.x = 0f; }
            if (m_Horizontal && !m_Vertical) { if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y; delta.y = 0f; }
            var position = m_Content.anchoredPosition + delta * m_ScrollSensitivity;
            if (m_MovementType == MovementType.Clamped) position += CalculateOffset(position - m_Content.anchoredPosition);
            SetContentAnchoredPosition(position);
        }

        private static float RubberDelta(float overStretching, float viewSize) {
            if (viewSize == 0f) return 0f;
            return (1f - 1f / (Mathf.Abs(overStretching) * 0.55f / viewSize + 1f)) * viewSize * Mathf.Sign(overStretching);
        }

        protected override void OnEnable() { base.OnEnable(); _hasPrev = false; }
        protected override void OnDisable() { _dragging = false; _velocity = Vector2.zero; base.OnDisable(); }

        // --- per frame: elastic pull, inertia, velocity while dragging, onValueChanged ------------------------------
        protected virtual void LateUpdate() {
            if (m_Content == null) return;
            float dt = Time.unscaledDeltaTime;
            var offset = CalculateOffset(Vector2.zero);
            if (!_dragging && (offset != Vector2.zero || _velocity != Vector2.zero) && dt > 0f) {
                var position = m_Content.anchoredPosition;
                for (int axis = 0; axis < 2; axis++) {
                    if (m_MovementType == MovementType.Elastic && offset[axis] != 0f) {
                        float speed = _velocity[axis];
                        position[axis] = SmoothDamp(position[axis], position[axis] + offset[axis], ref speed, m_Elasticity, dt);
                        if (Mathf.Abs(speed) < 1f) speed = 0f;
                        var v = _velocity; v[axis] = speed; _velocity = v;
                    } else if (m_Inertia) {
                        var v = _velocity;
                        v[axis] *= Mathf.Pow(m_DecelerationRate, dt);
                        if (Mathf.Abs(v[axis]) < 1f) v[axis] = 0f;
                        _velocity = v;
                        position[axis] += _velocity[axis] * dt;
                    } else {
                        var v = _velocity; v[axis] = 0f; _velocity = v;
                    }
                }
                if (m_MovementType == MovementType.Clamped) position += CalculateOffset(position - m_Content.anchoredPosition);
                SetContentAnchoredPosition(position);
            }
            if (_dragging && m_Inertia && _hasPrev && dt > 0f) {
                var newVelocity = (m_Content.anchoredPosition - _prevPosition) / dt;
                _velocity = Vector2.Lerp(_velocity, newVelocity, dt * 10f);
            }
            // onValueChanged fires here only when the content's anchored position changed since
            // the last frame. Unity also fires it when the content's or the view's bounds change,
            // for example when the content is resized without moving.
            if (_hasPrev && m_Content.anchoredPosition != _prevPosition) m_OnValueChanged.Invoke(normalizedPosition);
            _prevPosition = m_Content.anchoredPosition;
            _hasPrev = true;
        }

        private static float SmoothDamp(float current, float target, ref float velocity, float smoothTime, float dt) {
            smoothTime = Mathf.Max(0.0001f, smoothTime);
            float omega = 2f / smoothTime, x = omega * dt;
            float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
            float change = current - target;
            float temp = (velocity + omega * change) * dt;
            velocity = (velocity - omega * temp) * exp;
            float result = target + (change + temp) * exp;
            if ((target - current > 0f) == (result > target)) { result = target; velocity = (result - target) / dt; }
            return result;
        }
    }
}
