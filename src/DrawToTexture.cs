using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Paints touch 0 (or the held mouse) into Canvas.Texture. The pointer is mapped onto the canvas
/// Image's rectangle, and the brush is stamped along the stroke from the previous pointer position
/// to the current one. The brush texture's alpha is the coverage; without a readable brush a round
/// one is used. _radius is a fraction of the texture width (SnowMaker sets brush size / 1000).
/// With _erase the brush clears the pixels to transparent instead of painting color.
/// </summary>
public class DrawToTexture : MonoBehaviour
{
    public DrawableCanvasNew Canvas;

    public bool _erase;
    public Color color = Color.white;
    public float _radius = 0.05f;

    private float[] _brushAlpha;
    private int _brushWidth;
    private int _brushHeight;

    private bool _drawing;
    private Vector2 _lastPoint;

    /// <summary>
    /// Reads the brush's alpha once. A null or unreadable texture falls back to the round brush.
    /// </summary>
    public void ChangeTexture(Texture brushTex)
    {
        _brushAlpha = null;
        var tex = brushTex as Texture2D;
        if (tex == null)
        {
            return;
        }
        Color[] pixels = tex.GetPixels();
        _brushAlpha = new float[pixels.Length];
        for (int i = 0; i < pixels.Length; i++)
        {
            _brushAlpha[i] = pixels[i].a;
        }
        _brushWidth = tex.width;
        _brushHeight = tex.height;
    }

    void Update()
    {
        if (!Canvas)
        {
            return;
        }

        bool down;
        bool began = false;
        bool ended = false;
        Vector2 screenPos;
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            screenPos = touch.position;
            down = true;
            began = touch.phase == TouchPhase.Began;
            ended = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
        }
        else
        {
            screenPos = Input.mousePosition;
            down = Input.GetMouseButton(0);
        }

        if (!down)
        {
            _drawing = false;
            return;
        }

        Vector2 point;
        if (!ScreenToTexture(screenPos, out point))
        {
            _drawing = false;
            return;
        }

        if (!_drawing || began)
        {
            PaintSegment(point, point);
        }
        else if (point != _lastPoint)
        {
            // A pointer held still adds nothing, so a soft brush does not build up in one place.
            PaintSegment(_lastPoint, point);
        }
        _lastPoint = point;
        // The end position of a lifted finger is still painted; the next touch starts a new stroke.
        _drawing = !ended;
    }

    /// <summary>
    /// Maps a screen position to texture pixels through the rectangle of Canvas.ImageToRender (the
    /// whole screen when there is no image). Points outside the texture are kept, and clipped when
    /// painting.
    /// </summary>
    private bool ScreenToTexture(Vector2 screenPos, out Vector2 point)
    {
        point = Vector2.zero;
        float u, v;
        Image image = Canvas.ImageToRender;
        if (image)
        {
            RectTransform rt = image.rectTransform;
            Vector2 local;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, screenPos, EventCamera(rt), out local))
            {
                return false;
            }
            Rect rect = rt.rect;
            if (rect.width <= 0 || rect.height <= 0)
            {
                return false;
            }
            u = (local.x - rect.xMin) / rect.width;
            v = (local.y - rect.yMin) / rect.height;
        }
        else
        {
            if (Screen.width <= 0 || Screen.height <= 0)
            {
                return false;
            }
            u = screenPos.x / Screen.width;
            v = screenPos.y / Screen.height;
        }
        point = new Vector2(u * Canvas.TextureWidth, v * Canvas.TextureHeight);
        return true;
    }

    /// <summary>
    /// The camera the image's root canvas is seen through; an overlay canvas (or none) maps screen
    /// points without one.
    /// </summary>
    private static Camera EventCamera(RectTransform rt)
    {
        Canvas canvas = rt.GetComponentInParent<Canvas>();
        if (canvas == null)
        {
            return null;
        }
        canvas = canvas.rootCanvas;
        if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
        {
            return null;
        }
        return canvas.worldCamera;
    }

    /// <summary>
    /// Stamps the brush every quarter radius from 'from' (exclusive, unless the segment is a single
    /// point) to 'to', inside one block of pixels read and written back once.
    /// </summary>
    private void PaintSegment(Vector2 from, Vector2 to)
    {
        Texture2D tex = Canvas.Texture;
        float radius = Mathf.Max(0.5f, _radius * Canvas.TextureWidth);

        int x0 = Mathf.Max(0, Mathf.FloorToInt(Mathf.Min(from.x, to.x) - radius));
        int y0 = Mathf.Max(0, Mathf.FloorToInt(Mathf.Min(from.y, to.y) - radius));
        int x1 = Mathf.Min(tex.width, Mathf.CeilToInt(Mathf.Max(from.x, to.x) + radius));
        int y1 = Mathf.Min(tex.height, Mathf.CeilToInt(Mathf.Max(from.y, to.y) + radius));
        if (x1 <= x0 || y1 <= y0)
        {
            return;
        }
        int blockWidth = x1 - x0;
        int blockHeight = y1 - y0;
        Color[] block = tex.GetPixels(x0, y0, blockWidth, blockHeight);

        float distance = Vector2.Distance(from, to);
        if (distance <= 0)
        {
            Stamp(block, x0, y0, blockWidth, blockHeight, to, radius);
        }
        else
        {
            float spacing = Mathf.Max(1f, radius * 0.25f);
            int steps = Mathf.CeilToInt(distance / spacing);
            for (int i = 1; i <= steps; i++)
            {
                Stamp(block, x0, y0, blockWidth, blockHeight, Vector2.Lerp(from, to, (float)i / steps), radius);
            }
        }

        tex.SetPixels(x0, y0, blockWidth, blockHeight, block);
        tex.Apply();
    }

    private void Stamp(Color[] block, int blockX, int blockY, int blockWidth, int blockHeight, Vector2 center, float radius)
    {
        int sx0 = Mathf.Max(blockX, Mathf.FloorToInt(center.x - radius));
        int sy0 = Mathf.Max(blockY, Mathf.FloorToInt(center.y - radius));
        int sx1 = Mathf.Min(blockX + blockWidth, Mathf.CeilToInt(center.x + radius));
        int sy1 = Mathf.Min(blockY + blockHeight, Mathf.CeilToInt(center.y + radius));

        for (int y = sy0; y < sy1; y++)
        {
            for (int x = sx0; x < sx1; x++)
            {
                float coverage = Coverage(x + 0.5f - center.x, y + 0.5f - center.y, radius);
                if (coverage <= 0)
                {
                    continue;
                }
                int index = (y - blockY) * blockWidth + (x - blockX);
                block[index] = _erase ? Erase(block[index], coverage) : Paint(block[index], coverage);
            }
        }
    }

    /// <summary>
    /// Brush alpha at an offset from the stamp centre; the brush texture spans the square of side
    /// twice the radius. The round brush has a one pixel soft edge.
    /// </summary>
    private float Coverage(float dx, float dy, float radius)
    {
        if (_brushAlpha == null)
        {
            float dist = Mathf.Sqrt(dx * dx + dy * dy);
            return Mathf.Clamp01(radius - dist + 0.5f);
        }
        float u = dx / (2f * radius) + 0.5f;
        float v = dy / (2f * radius) + 0.5f;
        if (u < 0 || u >= 1 || v < 0 || v >= 1)
        {
            return 0;
        }
        int bx = Mathf.Min(_brushWidth - 1, (int)(u * _brushWidth));
        int by = Mathf.Min(_brushHeight - 1, (int)(v * _brushHeight));
        return _brushAlpha[by * _brushWidth + bx];
    }

    /// <summary>
    /// color laid over the pixel with the brush coverage as extra alpha.
    /// </summary>
    private Color Paint(Color dst, float coverage)
    {
        float srcA = color.a * coverage;
        float outA = srcA + dst.a * (1f - srcA);
        if (outA <= 0)
        {
            return Color.clear;
        }
        float dstWeight = dst.a * (1f - srcA);
        return new Color(
            (color.r * srcA + dst.r * dstWeight) / outA,
            (color.g * srcA + dst.g * dstWeight) / outA,
            (color.b * srcA + dst.b * dstWeight) / outA,
            outA);
    }

    private static Color Erase(Color dst, float coverage)
    {
        dst.a *= 1f - coverage;
        return dst.a <= 0 ? Color.clear : dst;
    }
}
