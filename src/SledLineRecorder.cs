using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Records the sled track. While ReadyToDraw is set, the finger's stroke is recorded (InkManager
/// draws it with the snowSlide ink the racer picks) and an edge collider follows its points, so
/// the sled can ride on it. Lifting the finger after a track of at least two points raises
/// OnDrawFinish; a shorter one is dropped.
/// </summary>
public class SledLineRecorder : LineRecorder
{
    public UnityEvent OnDrawStart = new UnityEvent();
    public UnityEvent OnDrawFinish = new UnityEvent();

    [Tooltip("The track's collider; found or added on this object when left empty")]
    [SerializeField]
    private EdgeCollider2D _trackCollider;

    private bool _readyToDraw;
    private readonly List<Vector2> _trackPoints = new List<Vector2>();

    /// <summary>
    /// Nothing is recorded while this is off; the racer turns it on when a level is set up and off
    /// once the track is drawn.
    /// </summary>
    public bool ReadyToDraw
    {
        get { return _readyToDraw; }
        set { _readyToDraw = value; }
    }

    private void Awake()
    {
        if (_trackCollider == null)
            _trackCollider = GetComponent<EdgeCollider2D>();
        if (_trackCollider == null)
            _trackCollider = gameObject.AddComponent<EdgeCollider2D>();

        // No track yet, so nothing for the sled to hit.
        _trackCollider.enabled = false;
    }

    public override void UpdateLine(Color32 color, float width, bool doSmoothing, bool interpolate = true)
    {
        if (!_readyToDraw)
        {
            _changed = false;
            return;
        }

        bool wasDrawing = _previousDown;

        base.UpdateLine(color, width, doSmoothing, interpolate);

        if (_changed)
            UpdateCollider();

        if (!wasDrawing && _previousDown)
        {
            OnDrawStart.Invoke();
        }
        else if (wasDrawing && !_previousDown)
        {
            // A tap leaves a single point, which is no track: it is dropped, so the player may draw again.
            if (_trackPoints.Count >= 2)
                OnDrawFinish.Invoke();
            else
                Reset();
        }
    }

    /// <summary>
    /// Removes the track: its points and its collider.
    /// </summary>
    public void Reset()
    {
        ClearLine();
        _trackPoints.Clear();

        if (_trackCollider != null)
            _trackCollider.enabled = false;
    }

    /// <summary>
    /// The collider runs through every recorded point in order, in this object's space: a point's
    /// normalised position times size. A segment started at a sharp turn repeats the point before
    /// it, which is taken once.
    /// </summary>
    private void UpdateCollider()
    {
        _trackPoints.Clear();

        foreach (var segment in lineSegments)
        {
            foreach (var point in segment)
            {
                Vector2 local = Vector2.Scale(point.pos, size);
                if (_trackPoints.Count > 0 && _trackPoints[_trackPoints.Count - 1] == local)
                    continue;
                _trackPoints.Add(local);
            }
        }

        // An edge collider needs two points at least.
        if (_trackPoints.Count >= 2)
        {
            _trackCollider.points = _trackPoints.ToArray();
            _trackCollider.enabled = true;
        }
        else
        {
            _trackCollider.enabled = false;
        }
    }
}
