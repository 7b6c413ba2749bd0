// Stand-in for the Unity engine API (UnityEngine.UI layout: LayoutGroup, Horizontal/VerticalLayoutGroup,
// LayoutElement, ContentSizeFitter, LayoutRebuilder), written for running the game's scripts outside Unity.
// Layout is done once a frame, in the LateUpdate of the first layout component (or at once through
// LayoutRebuilder.ForceRebuildLayoutImmediate): content size fitters first (deepest first), then the groups
// (outermost first) place their active children one after another from the top left, with padding and spacing.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public class LayoutElement : UIBehaviour {
        [SerializeField] private bool m_IgnoreLayout;
        [SerializeField] private float m_MinWidth = -1f, m_MinHeight = -1f, m_PreferredWidth = -1f, m_PreferredHeight = -1f;
        [SerializeField] private float m_FlexibleWidth = -1f, m_FlexibleHeight = -1f;

        public bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; } }
        public float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
        public float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
        public float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
        public float flexibleWidth { get { return m_FlexibleWidth; } set { m_FlexibleWidth = value; } }
        public float flexibleHeight { get { return m_FlexibleHeight; } set { m_FlexibleHeight = value; } }
    }

    public abstract class LayoutGroup : UIBehaviour {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value ?? new RectOffset(); } }
        public TextAnchor childAlignment { get { return m_ChildAlignment; } set { m_ChildAlignment = value; } }

        protected RectTransform rectTransform { get { return transform as RectTransform; } }

        // The children that take part: active RectTransforms not marked ignoreLayout.
        protected List<RectTransform> rectChildren {
            get {
                var list = new List<RectTransform>();
                foreach (Transform t in transform) {
                    if (!(t is RectTransform rt) || !t.gameObject.activeInHierarchy) continue;
                    var le = t.GetComponent<LayoutElement>();
                    if (le != null && le.isActiveAndEnabled && le.ignoreLayout) continue;
                    list.Add(rt);
                }
                return list;
            }
        }

        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        internal abstract float GetTotal(int axis, int kind);   // kind 0 min, 1 preferred, 2 flexible
        public float minWidth { get { return GetTotal(0, 0); } }
        public float preferredWidth { get { return GetTotal(0, 1); } }
        public float flexibleWidth { get { return GetTotal(0, 2); } }
        public float minHeight { get { return GetTotal(1, 0); } }
        public float preferredHeight { get { return GetTotal(1, 1); } }
        public float flexibleHeight { get { return GetTotal(1, 2); } }

        protected float GetAlignmentOnAxis(int axis) {
            return axis == 0 ? ((int)m_ChildAlignment % 3) * 0.5f : ((int)m_ChildAlignment / 3) * 0.5f;
        }
        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding) {
            float required = requiredSpaceWithoutPadding + (axis == 0 ? m_Padding.horizontal : m_Padding.vertical);
            float surplus = rectTransform.rect.size[axis] - required;
            return (axis == 0 ? m_Padding.left : m_Padding.top) + surplus * GetAlignmentOnAxis(axis);
        }

        // Puts the child at pos from the parent's left (x) or top (y) edge; with a size, also sizes it.
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos) { SetChildAlongAxis(rect, axis, pos, rect.sizeDelta[axis]); }
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size) {
            if (rect == null) return;
            var amin = rect.anchorMin; var amax = rect.anchorMax;
            amin[axis] = axis == 0 ? 0f : 1f; amax[axis] = amin[axis];
            rect.anchorMin = amin; rect.anchorMax = amax;
            var sd = rect.sizeDelta; sd[axis] = size; rect.sizeDelta = sd;
            var ap = rect.anchoredPosition;
            ap[axis] = axis == 0 ? pos + size * rect.pivot.x : -pos - size * (1f - rect.pivot.y);
            rect.anchoredPosition = ap;
        }

        protected virtual void LateUpdate() { LayoutRebuilder.RebuildFrame(); }
        protected override void OnEnable() { base.OnEnable(); }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildForceExpandWidth = true;
        [SerializeField] protected bool m_ChildForceExpandHeight = true;
        /// <summary>
        /// No childControlWidth or childControlHeight property exposes these two fields in this
        /// stub, so code cannot turn child size control on. In Unity both are public properties of
        /// the group.
        /// </summary>
        [SerializeField] protected bool m_ChildControlWidth;
        [SerializeField] protected bool m_ChildControlHeight;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public bool childForceExpandWidth { get { return m_ChildForceExpandWidth; } set { m_ChildForceExpandWidth = value; } }
        public bool childForceExpandHeight { get { return m_ChildForceExpandHeight; } set { m_ChildForceExpandHeight = value; } }
        // Off by default here: children keep their own size (sizeDelta) unless the group is told to size them.

        internal abstract bool IsVertical { get; }

        private void ChildSizes(RectTransform child, int axis, out float min, out float preferred, out float flexible) {
            bool control = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            bool expand = axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
            if (!control) { min = preferred = child.sizeDelta[axis]; flexible = 0f; }
            else {
                min = LayoutRebuilder.GetSize(child, axis, 0);
                preferred = Mathf.Max(min, LayoutRebuilder.GetSize(child, axis, 1));
                flexible = LayoutRebuilder.GetSize(child, axis, 2);
            }
            if (expand) flexible = Mathf.Max(flexible, 1f);
        }

        internal override float GetTotal(int axis, int kind) {
            var children = rectChildren;
            bool along = (axis == 1) == IsVertical;
            float total = 0f;
            foreach (var c in children) {
                ChildSizes(c, axis, out var min, out var pref, out var flex);
                float v = kind == 0 ? min : kind == 1 ? pref : flex;
                total = along ? total + v : Mathf.Max(total, v);
            }
            if (kind == 2) return total;
            if (along && children.Count > 1) total += m_Spacing * (children.Count - 1);
            return total + (axis == 0 ? m_Padding.horizontal : m_Padding.vertical);
        }

        protected void SetChildrenAlongAxis(int axis, bool isVertical) {
            float size = rectTransform.rect.size[axis];
            bool control = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            float alignment = GetAlignmentOnAxis(axis);
            var children = rectChildren;
            if (isVertical ^ (axis == 1)) {
                float inner = size - (axis == 0 ? m_Padding.horizontal : m_Padding.vertical);
                foreach (var child in children) {
                    ChildSizes(child, axis, out var min, out var pref, out var flex);
                    float required = Mathf.Clamp(inner, min, flex > 0f ? size : pref);
                    float start = GetStartOffset(axis, required);
                    if (control) SetChildAlongAxis(child, axis, start, required);
                    else SetChildAlongAxis(child, axis, start + (required - child.sizeDelta[axis]) * alignment);
                }
                return;
            }
            float pos = axis == 0 ? m_Padding.left : m_Padding.top;
            float totalPreferred = GetTotal(axis, 1), totalFlexible = GetTotal(axis, 2);
            if (totalFlexible == 0f && totalPreferred < size)
                pos = GetStartOffset(axis, totalPreferred - (axis == 0 ? m_Padding.horizontal : m_Padding.vertical));
            float perFlexible = size > totalPreferred && totalFlexible > 0f ? (size - totalPreferred) / totalFlexible : 0f;
            foreach (var child in children) {
                ChildSizes(child, axis, out _, out var pref, out var flex);
                // When the group is smaller than the total preferred size, each child still gets
                // its full preferred size here and the row overflows. Unity instead sizes every
                // child between its min and preferred size by the same fraction. Example: two
                // size-controlled children with min 50 and preferred 100 in a 150-wide group with
                // no padding or spacing get 100 each here, at x 0 and 100, but 75 each in Unity.
                float childSize = pref + flex * perFlexible;
                if (control) SetChildAlongAxis(child, axis, pos, childSize);
                else SetChildAlongAxis(child, axis, pos + (childSize - child.sizeDelta[axis]) * alignment);
                pos += childSize + m_Spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup {
        internal override bool IsVertical { get { return false; } }
        public override void SetLayoutHorizontal() { SetChildrenAlongAxis(0, false); }
        public override void SetLayoutVertical() { SetChildrenAlongAxis(1, false); }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup {
        internal override bool IsVertical { get { return true; } }
        public override void SetLayoutHorizontal() { SetChildrenAlongAxis(0, true); }
        public override void SetLayoutVertical() { SetChildrenAlongAxis(1, true); }
    }

    public class ContentSizeFitter : UIBehaviour {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }

        [SerializeField] protected FitMode m_HorizontalFit = FitMode.Unconstrained;
        [SerializeField] protected FitMode m_VerticalFit = FitMode.Unconstrained;

        public FitMode horizontalFit { get { return m_HorizontalFit; } set { m_HorizontalFit = value; } }
        public FitMode verticalFit { get { return m_VerticalFit; } set { m_VerticalFit = value; } }

        public virtual void SetLayoutHorizontal() { Fit(0); }
        public virtual void SetLayoutVertical() { Fit(1); }

        private void Fit(int axis) {
            var fit = axis == 0 ? m_HorizontalFit : m_VerticalFit;
            if (fit == FitMode.Unconstrained || !(transform is RectTransform rt)) return;
            float size = LayoutRebuilder.GetSize(rt, axis, fit == FitMode.MinSize ? 0 : 1);
            rt.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
        }

        protected virtual void LateUpdate() { LayoutRebuilder.RebuildFrame(); }
    }

    public static class LayoutRebuilder {
        private static int _lastFrame = -1;
        static LayoutRebuilder() { Engine.ResetStatics += () => _lastFrame = -1; }

        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) {
            if (layoutRoot != null) Rebuild(new[] { layoutRoot.transform });
        }
        // Layout is redone every frame anyway.

        internal static void RebuildFrame() {
            if (_lastFrame == Engine.FrameCount) return;
            _lastFrame = Engine.FrameCount;
            Rebuild(Engine.AllGameObjects().Where(g => g.transform.parent == null).Select(g => g.transform).ToList());
        }

        private static void Rebuild(IEnumerable<Transform> roots) {
            var fitters = new List<(ContentSizeFitter c, int depth)>();
            var groups = new List<(LayoutGroup g, int depth)>();
            foreach (var root in roots) Collect(root, 0, fitters, groups);
            foreach (var f in fitters.OrderByDescending(f => f.depth)) { f.c.SetLayoutHorizontal(); f.c.SetLayoutVertical(); }
            foreach (var g in groups.OrderBy(g => g.depth)) { g.g.SetLayoutHorizontal(); g.g.SetLayoutVertical(); }
        }

        private static void Collect(Transform t, int depth, List<(ContentSizeFitter, int)> fitters, List<(LayoutGroup, int)> groups) {
            if (!t.gameObject.activeInHierarchy) return;
            foreach (var c in t.GetComponents<ContentSizeFitter>()) if (c.enabled) fitters.Add((c, depth));
            foreach (var g in t.GetComponents<LayoutGroup>()) if (g.enabled) groups.Add((g, depth));
            foreach (Transform child in t) Collect(child, depth + 1, fitters, groups);
        }

        // The layout size an object asks for (kind 0 min, 1 preferred, 2 flexible): a LayoutElement's own value
        // wins, else its layout group's total, else an image's sprite size (min and flexible 0).
        internal static float GetSize(RectTransform rt, int axis, int kind) {
            var le = rt.GetComponent<LayoutElement>();
            if (le != null && le.isActiveAndEnabled) {
                float v = kind == 0 ? (axis == 0 ? le.minWidth : le.minHeight)
                        : kind == 1 ? (axis == 0 ? le.preferredWidth : le.preferredHeight)
                        : (axis == 0 ? le.flexibleWidth : le.flexibleHeight);
                if (v >= 0f) return v;
            }
            var group = rt.GetComponent<LayoutGroup>();
            if (group != null && group.isActiveAndEnabled) return group.GetTotal(axis, kind);
            if (kind != 1) return 0f;
            var image = rt.GetComponent<Image>();
            if (image != null && image.isActiveAndEnabled) return axis == 0 ? image.preferredWidth : image.preferredHeight;
            // Only a LayoutElement, a layout group or an Image gives a size in this stub. A Text
            // or any other component that reports its own layout size in Unity gives 0 here, so
            // such a child under a group with child size control asks for no space.
            return 0f;
        }
    }
}
