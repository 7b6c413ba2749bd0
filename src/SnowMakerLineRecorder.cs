/*
 * Records a touch or mouse stroke as segments of LinePoints, and accepts input only over opaque
 * pixels of MaskTexture. Each UpdateLine call samples the pointer and rejects it if it falls
 * outside VisibleTexture's bounds or on a transparent mask pixel. A point is added only after the
 * pointer has moved at least MinDistance. A turn of more than 90 degrees starts a new segment;
 * otherwise the gap is filled by cubic interpolation. When the pointer is released after drawing,
 * a new segment is opened and OnDrawFinish fires. Start builds the mask array; until then, all
 * input is rejected.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SnowMakerLineRecorder : LineRecorder
{
    public UnityEngine.Texture2D MaskTexture;
    public UnityEvent OnDrawFinish;
    public SpriteRenderer VisibleTexture;

    /// <summary>
    /// True where the mask pixel's alpha is below 0.5; those pixels block drawing.
    /// </summary>
    bool[,] _maskArray;

    /// <summary>
    /// World position of VisibleTexture's lower-left bounds corner, subtracted so pointer positions
    /// become relative to the sprite.
    /// </summary>
    Vector2 _shift;

    public override void UpdateLine(Color32 color, float width, bool doSmoothing, bool interpolate = true)
    {
        _smoothingEnabled = doSmoothing;
        if (isDragging)
            return;
        _changed = false;

        bool _down = UnityEngine.Input.touchCount > 0 || UnityEngine.Input.GetMouseButton(0);
       
        if (_down)
        {
            // The mask test uses the pointer position multiplied by size and compares it with
            // VisibleTexture's bounds; the stroke itself stores the unscaled position.
            Vector2 pos = GetScreenMouse() * size;
            _down = CheckMask(pos);
        }

        if (_down)
        {
            List<LinePoint> currentSegment = lineSegments[_currentSegment];
            Vector2 newPosition = GetScreenMouse();
            // Moves shorter than MinDistance from the last accepted point are dropped, so _p0 to
            // _p2 shift only on real movement.
            if (Vector2.Distance(newPosition, _p0) < MinDistance)
                        return;
            // _p0 is the newest point, and _p1 and _p2 are the two before it.
            _p2 = _p1;
            _p1 = _p0;
            _p0 = newPosition;

            // Cubic bezier control points 
            Vector2 prevPointDiff = _p1 - _p2, currPointDiff = _p0 - _p1;
            // Cosine of the turn: 1 for straight on, 0 for a right angle, and negative for a turn
            // of more than 90 degrees.
            float angle = Vector2.Dot(prevPointDiff.normalized, currPointDiff.normalized);
            Vector2 normal = new Vector2(-prevPointDiff.y, prevPointDiff.x);
            normal.Normalize();

            if (currentSegment.Count > 0)
            {
                // The new segment begins with the old segment's last point, so the stroke stays
                // joined at the sharp corner.
                if (currentSegment.Count >= 2 && angle < 0)
                {
                    LinePoint testPoint = currentSegment[currentSegment.Count - 1];
                    currentSegment = StartNewSegment();
                    currentSegment.Add(testPoint);

                    LinePoint lp1 = ProvideLinePoint(_p0, normal, _relativeIndex * PointSpacing, color, _absoluteIndex++, _relativeIndex++, width);
                    currentSegment.Add(lp1);
                    return;
                }
                else if (interpolate && currentSegment.Count >= 2)
                {
                    // Sharper turns and longer gaps get more points. At angle 0.5 the turn gives 6
                    // steps, but a gap of 1.0 with PointSpacing 0.125 gives 8, so 8 points are
                    // inserted.
                    int steps = 1 + Mathf.FloorToInt((1f - angle) * 10);

                    var distance = Vector2.Distance(_p1, _p0);
                    int diameterSteps = Mathf.FloorToInt(distance / PointSpacing);
                    if (steps < diameterSteps) steps = diameterSteps;

                    Vector2 prevPos = _p1;

                    for (int i = 1; i <= steps; i++)
                    {
                        // t runs from 1/steps up to 1, and each point's normal is perpendicular to
                        // the step from the previously inserted point.
                        float t = (float)i / (float)steps;
                        var intPos = CubicInterpolation(_p1, prevPointDiff, _p0, currPointDiff, t);
                        Vector2 diff = intPos - prevPos;
                        normal.x = -diff.y;
                        normal.y = diff.x;
                        normal.Normalize();
                        prevPos = intPos;
                        AddLinePoint(intPos, normal, color, width);
                    }

                }
                else
                {
                    LinePoint lp = ProvideLinePoint(_p0, normal, _relativeIndex * PointSpacing, color, _absoluteIndex++, _relativeIndex++, width);
                    currentSegment.Add(lp);
                }

                if (doSmoothing)
                {
                    SmoothSegment(currentSegment);
                }

            }
            else
            {
                // canDraw is checked only when a segment receives its first point.
                if (!canDraw)
                    return;

                LinePoint lp = ProvideLinePoint(_p0, normal, _relativeIndex * PointSpacing, color, _absoluteIndex++, _relativeIndex++, width);
                currentSegment.Add(lp);
            }
            _previousDown = true;
            _changed = true;
        }
        else
        {
            if (_previousDown)
            {
                // OnDrawFinish fires only when the current segment holds points; after an empty
                // press, _previousDown stays set and the check repeats on later frames.
                if (lineSegments.Count > 0 && lineSegments[_currentSegment].Count > 0)
                {
                    if (lineSegments[_currentSegment].Count > 0)
                    {
                        StartNewSegment();
                    }
                    OnDrawFinish.Invoke();
                    _previousDown = false;
                }
            }
        }
    }

    private bool CheckMask(Vector2 pos)
    {
        // With no mask, every position is rejected, so nothing can be drawn.
        if (_maskArray == null)
            return false;

        // adding shift
        pos -= _shift;
        // Normalizing position
        pos.x /= VisibleTexture.bounds.size.x;
        // For example, bounds starting at (−2, −1) with size 4 by 2 map the pointer (0, 0) to
        // (0.5, 0.5), which is mask pixel (128, 128) on a 256 by 256 mask.
        pos.y /= VisibleTexture.bounds.size.y;

        // Calculate if position is valid;
        if (pos.x < 0 || pos.x > 1 || pos.y < 0 || pos.y > 1)
        {
            return false;
        }

        // Convert position to array index
        int indexX = (int)Mathf.Clamp(pos.x * MaskTexture.width, 0, MaskTexture.width - 1);
        int indexY = (int)Mathf.Clamp(pos.y * MaskTexture.height, 0, MaskTexture.height - 1);

        // Return value
        return !_maskArray[indexX, indexY];

    }

    void Start()
    {
        // Each Start makes a fresh pool of 5000 LinePoint slots and sets its index to −1.
        _linePointPool = new LinePoint[5000];
        _linePointPoolIndex = -1;
        // _shift is read once here, so the mask stays aligned only while VisibleTexture keeps this
        // position.
        _shift = VisibleTexture.bounds.min;   
        FillArrayWithMask();
    }

    private void FillArrayWithMask()
    {
        if (_maskArray == null)
        {
            if (!MaskTexture)
                return;

            _maskArray = new bool[MaskTexture.width, MaskTexture.height];

            // GetPixels lists pixels left to right, row by row from the bottom, so x wraps to 0
            // and y rises at each row's end; MaskTexture must be readable.
            Color[] pixels = MaskTexture.GetPixels();
            int i = 0, x = 0, y = 0;

            for (; i < pixels.Length; ++i)
            {
                _maskArray[x, y] = pixels[i].a < 0.5f;
                x++;

                if (x >= MaskTexture.width)
                {
                    y += 1;
                    x = 0;
                }
            }
        }
    }
}
