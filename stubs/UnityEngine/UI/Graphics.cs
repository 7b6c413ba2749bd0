// Stand-in for the Unity engine API (UnityEngine.UI graphics: Graphic, Image, RawImage, Text, Mask), written for
// running the game's scripts outside Unity. Nothing is drawn: the graphics keep their values, and cross-fades set
// the target of the CanvasRenderer at once.
using UnityEngine.EventSystems;

namespace UnityEngine {
    public enum TextAnchor { UpperLeft = 0, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public sealed class CanvasRenderer : Component {
        private Color _color = Color.white;
        public Color GetColor() { return _color; }
        public void SetColor(Color color) { _color = color; }
        public void SetAlpha(float alpha) { _color.a = alpha; }
    }
}

namespace UnityEngine.UI {
    public abstract class Graphic : UIBehaviour {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;
        [SerializeField] private Material m_Material;

        // A graphic lives on a RectTransform: a plain Transform is swapped for one, as Unity does.
        protected override void Awake() {
            base.Awake();
            if (!(transform is RectTransform)) gameObject.AddComponent<RectTransform>();
        }

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }
        /// <summary>
        /// Unity's Graphic gives the white texture here; this stub gives null.
        /// </summary>
        public virtual Texture mainTexture { get { return null; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        // The nearest enabled Canvas at or above this object.
        public Canvas canvas {
            get {
                for (var t = transform; t != null; t = t.parent) {
                    var c = t.GetComponent<Canvas>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        public CanvasRenderer canvasRenderer {
            get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); }
        }

        public virtual void SetNativeSize() { }
        /// <summary>
        /// Unity's Graphic.Raycast also walks the parents for raycast filters and canvas groups
        /// that stop raycasts; this stub only checks that the graphic is active and enabled.
        /// </summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera) { return isActiveAndEnabled; }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB) {
            var c = canvasRenderer.GetColor();
            if (useRGB) { c.r = targetColor.r; c.g = targetColor.g; c.b = targetColor.b; }
            if (useAlpha) c.a = targetColor.a;
            canvasRenderer.SetColor(c);
        }
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { canvasRenderer.SetAlpha(alpha); }
    }

    public abstract class MaskableGraphic : Graphic {
    }

    public class Image : MaskableGraphic {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Type m_Type = Type.Simple;
        private Sprite _overrideSprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Sprite overrideSprite { get { return _overrideSprite != null ? _overrideSprite : m_Sprite; } set { _overrideSprite = value; } }
        public Type type { get { return m_Type; } set { m_Type = value; } }
        /// <summary>
        /// Without a sprite, Unity's Image falls back to its material's main texture or the white
        /// texture; here that case gives null.
        /// </summary>
        public override Texture mainTexture { get { var s = overrideSprite; return s != null ? s.texture : null; } }

        // Sprite pixels per canvas unit: the sprite's pixels per unit over the canvas reference (100).
        public float pixelsPerUnit {
            get {
                var s = overrideSprite;
                float spritePpu = s != null ? s.pixelsPerUnit : 100f;
                var c = canvas;
                float refPpu = c != null ? c.referencePixelsPerUnit : 100f;
                return refPpu <= 0f ? spritePpu / 100f : spritePpu / refPpu;
            }
        }

        // The sprite's size in canvas units (zero without a sprite); what a layout asks of the image.
        public float preferredWidth { get { var s = overrideSprite; return s == null ? 0f : s.rect.width / pixelsPerUnit; } }
        public float preferredHeight { get { var s = overrideSprite; return s == null ? 0f : s.rect.height / pixelsPerUnit; } }

        public override void SetNativeSize() {
            if (overrideSprite == null || rectTransform == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(preferredWidth, preferredHeight);
        }
    }

    public class RawImage : MaskableGraphic {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
        public override Texture mainTexture { get { return m_Texture; } }

        public override void SetNativeSize() {
            if (m_Texture == null || rectTransform == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(m_Texture.width * m_UVRect.width, m_Texture.height * m_UVRect.height);
        }
    }

    public class Text : MaskableGraphic {
        [SerializeField] private string m_Text = "";
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
    }

    public class Mask : UIBehaviour {
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Graphic graphic { get { return GetComponent<Graphic>(); } }
    }

    public class RectMask2D : UIBehaviour {
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }
}
