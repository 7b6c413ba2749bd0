using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records the pointer (touch 0, else the mouse) as segments of points in normalised screen units
/// (0..1 on both axes). A stroke that ends leaves an empty segment behind it, so the last segment
/// is always the one being drawn, or the next one to be drawn. InkManager calls UpdateLine once a
/// frame and turns the segments into the current stroke's mesh.
/// </summary>
public class LineRecorder : MonoBehaviour
{
    public class LinePoint
    {
        public Vector2 pos;
        public Vector2 normal;
        public Color32 color;
        public float width;
        /// <summary>
        /// Distance along the brush, relativeIndex * PointSpacing; the meshes use it as u.
        /// </summary>
        public float progress;
        public float creationTime;
        /// <summary>
        /// Counts every point the recorder made since it was created.
        /// </summary>
        public int absoluteIndex;
        /// <summary>
        /// Counts the points of one brush and does not restart at a new segment, so it can serve
        /// as a vertex slot for the whole brush.
        /// </summary>
        public int relativeIndex;
    }

    /// <summary>
    /// Set while a sticker follows the finger; no line is recorded meanwhile.
    /// </summary>
    public static bool isDragging;

    /// <summary>
    /// A new segment may start only while this is set; a segment already under way goes on.
    /// </summary>
    public bool canDraw = true;
    /// <summary>
    /// The pointer must move this far, in normalised units, before a point is added.
    /// </summary>
    public float MinDistance = 0.002f;
    /// <summary>
    /// The largest gap between interpolated points, and the progress step per point.
    /// </summary>
    public float PointSpacing = 0.005f;
    /// <summary>
    /// The world size of the screen, to turn a normalised position into world units.
    /// </summary>
    public Vector2 size = Vector2.one;

    /// <summary>
    /// Starts with one empty segment, so it is ready before the first frame.
    /// </summary>
    public List<List<LinePoint>> lineSegments = new List<List<LinePoint>> { new List<LinePoint>() };

    protected int _currentSegment;
    protected int _relativeIndex;
    protected int _absoluteIndex;
    protected int _linePointPoolIndex = -1;
    protected LinePoint[] _linePointPool = new LinePoint[1000];
    /// <summary>
    /// The last three pointer positions that were taken, _p0 being the newest.
    /// </summary>
    protected Vector2 _p0, _p1, _p2;
    protected bool _smoothingEnabled;
    protected bool _changed;
    protected bool _previousDown;

    /// <summary>
    /// True when the last UpdateLine added or moved points.
    /// </summary>
    public bool Changed { get { return _changed; } }

    /// <summary>
    /// Adds the pointer's position to the current segment while it is down. Above MinDistance from
    /// the last position a point is added; with interpolate, a curve through the last moves is
    /// sampled at most PointSpacing apart. A turn of more than 90 degrees starts a new segment,
    /// seeded with the previous point. Letting go ends the segment.
    /// </summary>
    public virtual void UpdateLine(Color32 color, float width, bool doSmoothing, bool interpolate = true)
    {
        _smoothingEnabled = doSmoothing;
        if (isDragging)
            return;
        _changed = false;

        bool down = Input.touchCount > 0 || Input.GetMouseButton(0);
        if (!down)
        {
            EndSegment();
            return;
        }

        List<LinePoint> currentSegment = lineSegments[_currentSegment];
        // A press that was not seen going down (e.g. after a sticker drag) starts a new segment.
        if (!_previousDown && currentSegment.Count > 0)
            currentSegment = StartNewSegment();

        Vector2 newPosition = GetScreenMouse();

        if (currentSegment.Count == 0)
        {
            if (!canDraw)
                return;
            _p0 = _p1 = _p2 = newPosition;
            currentSegment.Add(ProvideLinePoint(newPosition, Vector2.zero, _relativeIndex * PointSpacing, color, _absoluteIndex++, _relativeIndex++, width));
            _previousDown = true;
            _changed = true;
            return;
        }

        _previousDown = true;
        if (Vector2.Distance(newPosition, _p0) < MinDistance)
            return;

        _p2 = _p1;
        _p1 = _p0;
        _p0 = newPosition;

        Vector2 prevPointDiff = _p1 - _p2, currPointDiff = _p0 - _p1;
        Vector2 normal = new Vector2(-currPointDiff.y, currPointDiff.x);
        normal.Normalize();

        if (currentSegment.Count == 1)
        {
            // The first point gets its direction from the second one.
            currentSegment[0].normal = normal;
            AddLinePoint(_p0, normal, color, width);
        }
        else if (Vector2.Dot(prevPointDiff.normalized, currPointDiff.normalized) < 0)
        {
            LinePoint lastPoint = currentSegment[currentSegment.Count - 1];
            currentSegment = StartNewSegment();
            currentSegment.Add(lastPoint);
            AddLinePoint(_p0, normal, color, width);
        }
        else if (interpolate)
        {
            int steps = Mathf.Max(1, Mathf.CeilToInt(Vector2.Distance(_p1, _p0) / PointSpacing));
            Vector2 prevPos = _p1;
            for (int i = 1; i <= steps; i++)
            {
                float t = (float)i / steps;
                Vector2 intPos = i == steps ? _p0 : CubicInterpolation(_p1, prevPointDiff, _p0, currPointDiff, t);
                Vector2 diff = intPos - prevPos;
                Vector2 intNormal = new Vector2(-diff.y, diff.x);
                intNormal.Normalize();
                prevPos = intPos;
                AddLinePoint(intPos, intNormal, color, width);
            }
        }
        else
        {
            AddLinePoint(_p0, normal, color, width);
        }

        if (doSmoothing)
            SmoothSegment(currentSegment);

        _changed = true;
    }

    /// <summary>
    /// Ends the segment under way, leaving an empty one to draw into next.
    /// </summary>
    public void EndSegment()
    {
        if (lineSegments[_currentSegment].Count > 0)
        {
            StartNewSegment();
            _changed = true;
        }
        _previousDown = false;
    }

    /// <summary>
    /// Forgets the brush: one empty segment again, relativeIndex from 0, and the pooled points are
    /// handed out anew, so the old segments must not be read after this.
    /// </summary>
    public void ClearLine()
    {
        lineSegments = new List<List<LinePoint>> { new List<LinePoint>() };
        _currentSegment = 0;
        _relativeIndex = 0;
        _linePointPoolIndex = -1;
        _previousDown = false;
        _changed = false;
    }

    /// <summary>
    /// The pointer position divided by the screen size.
    /// </summary>
    protected Vector2 GetScreenMouse()
    {
        Vector2 pos = Input.touchCount > 0 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
        return new Vector2(pos.x / Screen.width, pos.y / Screen.height);
    }

    protected List<LinePoint> StartNewSegment()
    {
        lineSegments.Add(new List<LinePoint>());
        _currentSegment = lineSegments.Count - 1;
        return lineSegments[_currentSegment];
    }

    /// <summary>
    /// Takes the next point from the pool, growing it when it runs out.
    /// </summary>
    protected LinePoint ProvideLinePoint(Vector2 pos, Vector2 normal, float progress, Color32 color, int absoluteIndex, int relativeIndex, float width)
    {
        _linePointPoolIndex++;
        if (_linePointPool == null)
            _linePointPool = new LinePoint[1000];
        if (_linePointPoolIndex >= _linePointPool.Length)
            System.Array.Resize(ref _linePointPool, _linePointPool.Length * 2);

        LinePoint point = _linePointPool[_linePointPoolIndex];
        if (point == null)
        {
            point = new LinePoint();
            _linePointPool[_linePointPoolIndex] = point;
        }
        point.pos = pos;
        point.normal = normal;
        point.progress = progress;
        point.color = color;
        point.absoluteIndex = absoluteIndex;
        point.relativeIndex = relativeIndex;
        point.width = width;
        point.creationTime = Time.time;
        return point;
    }

    protected void AddLinePoint(Vector2 pos, Vector2 normal, Color32 color, float width)
    {
        LinePoint point = ProvideLinePoint(pos, normal, _relativeIndex * PointSpacing, color, _absoluteIndex++, _relativeIndex++, width);
        lineSegments[_currentSegment].Add(point);
    }

    /// <summary>
    /// Cubic Hermite curve from p0, leaving along m0, to p1, arriving along m1; t runs 0..1.
    /// </summary>
    protected Vector2 CubicInterpolation(Vector2 p0, Vector2 m0, Vector2 p1, Vector2 m1, float t)
    {
        float t2 = t * t, t3 = t2 * t;
        return (2f * t3 - 3f * t2 + 1f) * p0 + (t3 - 2f * t2 + t) * m0 + (-2f * t3 + 3f * t2) * p1 + (t3 - t2) * m1;
    }

    /// <summary>
    /// Evens out the newest points (1-2-1 average), keeping both ends of the segment in place.
    /// Only a short tail is touched, so older points settle after a few frames.
    /// </summary>
    protected void SmoothSegment(List<LinePoint> segment)
    {
        const int window = 4;
        int count = segment.Count;
        for (int i = Mathf.Max(1, count - 1 - window); i < count - 1; i++)
            segment[i].pos = (segment[i - 1].pos + segment[i].pos * 2f + segment[i + 1].pos) * 0.25f;
    }
}
