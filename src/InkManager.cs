using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns the current ink and the strokes drawn with it, which are its children, the newest one
/// first. Every frame it lets the LineRecorder take the pointer and grows the pending stroke's
/// mesh from the recorded points. A stroke is one brush: all the segments drawn with one ink
/// until the ink changes, the brush is saved, or everything is cleared.
/// </summary>
public class InkManager : MonoBehaviour
{
    /// <summary>
    /// One entry of the ink list. The entry's index is the number a saved brush keeps; SetInk
    /// picks the first entry of a brush type. The eraser is an ink whose material is the eraser
    /// material.
    /// </summary>
    [Serializable]
    public class Ink
    {
        public BrushType BrushType;
        public Material Material;
        public MeshProvider MeshProvider;
    }

    public static InkManager Instance { get; private set; }

    [SerializeField] private Ink[] _inks;
    [SerializeField] private LineRecorder _lineRecorder;
    /// <summary>
    /// Only in the handbook: finished brushes are handed to it to be stored on the page.
    /// </summary>
    [SerializeField] private DataSaver _dataSaver;
    [SerializeField] private Color _color = Color.black;
    [SerializeField] private float _width = 0.01f;
    [SerializeField] private bool _smoothing;
    /// <summary>
    /// Each new stroke sits this much nearer the camera than the one before, so it covers it.
    /// </summary>
    [SerializeField] private float _zStep = 0.001f;

    private int _inkIndex = -1;
    private bool _drawingEnabled = true;
    private InkBase _currentStroke;
    /// <summary>
    /// With a DataSaver: brushes finished by an ink change, newest first, with copies of their
    /// points (the recorder hands its points out again). They stay children, so ClearAll still
    /// removes them, until SaveCurrentBrush stores them on the page.
    /// </summary>
    private readonly List<KeyValuePair<InkBase, List<List<LineRecorder.LinePoint>>>> _unsavedBrushes =
        new List<KeyValuePair<InkBase, List<List<LineRecorder.LinePoint>>>>();
    private int _segmentCount;
    private float _nextZ;

    public Color Color
    {
        get { return _color; }
        set { _color = value; }
    }

    public float Width
    {
        get { return _width; }
        set { _width = value; }
    }

    /// <summary>
    /// Switching drawing off ends the segment under way.
    /// </summary>
    public bool DrawingEnabled
    {
        get { return _drawingEnabled; }
        set
        {
            _drawingEnabled = value;
            if (!value && _lineRecorder != null)
            {
                _lineRecorder.EndSegment();
                UpdateStroke();
            }
        }
    }

    /// <summary>
    /// A different recorder finishes the pending brush; the new one starts empty.
    /// </summary>
    public LineRecorder LineRecorder
    {
        get { return _lineRecorder; }
        set
        {
            if (_lineRecorder == value)
                return;
            FinishCurrentBrush();
            _lineRecorder = value;
            if (_lineRecorder != null)
                _lineRecorder.ClearLine();
        }
    }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    void Update()
    {
        if (!_drawingEnabled || _inkIndex < 0 || _lineRecorder == null)
            return;

        _lineRecorder.UpdateLine(_color, _width, _smoothing);
        UpdateStroke();
    }

    /// <summary>
    /// Feeds the recorder's points to the pending stroke, making the stroke at its first point.
    /// </summary>
    private void UpdateStroke()
    {
        if (_inkIndex < 0 || _lineRecorder == null)
            return;

        List<List<LineRecorder.LinePoint>> segments = _lineRecorder.lineSegments;
        if (_currentStroke == null)
        {
            if (segments.Count == 0 || (segments.Count == 1 && segments[0].Count == 0))
                return;
            _currentStroke = CreateStroke(_inkIndex, _nextZ);
            _currentStroke.transform.SetAsFirstSibling();
            _nextZ -= _zStep;
            _segmentCount = 0;
        }

        if (_lineRecorder.Changed || segments.Count != _segmentCount)
        {
            _currentStroke.UpdateMesh(segments);
            _segmentCount = segments.Count;
        }
    }

    /// <summary>
    /// none, sticker, or a brush without an ink stop drawing. Picking the ink already in use does
    /// nothing; another one finishes the pending brush first.
    /// </summary>
    public void SetInk(BrushType brushType)
    {
        int index = FindInk(brushType);
        if (index == _inkIndex)
            return;
        FinishCurrentBrush();
        _inkIndex = index;
    }

    private int FindInk(BrushType brushType)
    {
        if (brushType == BrushType.none || brushType == BrushType.sticker || _inks == null)
            return -1;
        for (int i = 0; i < _inks.Length; i++)
        {
            if (_inks[i] != null && _inks[i].BrushType == brushType)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Removes every stroke and forgets the pending brush.
    /// </summary>
    public void ClearAll()
    {
        _currentStroke = null;
        _unsavedBrushes.Clear();
        _segmentCount = 0;
        _nextZ = 0f;
        if (_lineRecorder != null)
            _lineRecorder.ClearLine();

        while (transform.childCount > 0)
        {
            Transform stroke = transform.GetChild(0);
            stroke.SetParent(null, false);
            Destroy(stroke.gameObject);
        }
    }

    /// <summary>
    /// Finishes the pending brush and, with a DataSaver, stores it and the brushes finished before
    /// it: each one's segments go to DataSaver.SaveBrush, which moves child 0, the newest stroke,
    /// onto the page. Without a DataSaver the strokes stay here. The next point starts a new stroke.
    /// </summary>
    public void SaveCurrentBrush()
    {
        FinishCurrentBrush();
        if (_dataSaver == null)
            return;
        foreach (var brush in _unsavedBrushes)
        {
            if (brush.Key != null)
                _dataSaver.SaveBrush(brush.Value, brush.Key.Ink, brush.Key.transform.localPosition.z);
        }
        _unsavedBrushes.Clear();
    }

    /// <summary>
    /// Ends the pending brush: its stroke is finished and stays a child; the recorder starts empty.
    /// </summary>
    private void FinishCurrentBrush()
    {
        if (_currentStroke != null)
        {
            _lineRecorder.EndSegment();
            UpdateStroke();
            if (_dataSaver != null)
                _unsavedBrushes.Insert(0, new KeyValuePair<InkBase, List<List<LineRecorder.LinePoint>>>(_currentStroke, CopySegments(_lineRecorder.lineSegments)));
            _currentStroke.Finish();
            _currentStroke = null;
        }
        _segmentCount = 0;
        if (_lineRecorder != null)
            _lineRecorder.ClearLine();
    }

    private static List<List<LineRecorder.LinePoint>> CopySegments(List<List<LineRecorder.LinePoint>> segments)
    {
        var copy = new List<List<LineRecorder.LinePoint>>(segments.Count);
        foreach (var segment in segments)
        {
            var points = new List<LineRecorder.LinePoint>(segment.Count);
            foreach (var p in segment)
            {
                points.Add(new LineRecorder.LinePoint
                {
                    pos = p.pos, normal = p.normal, color = p.color, width = p.width, progress = p.progress,
                    creationTime = p.creationTime, absoluteIndex = p.absoluteIndex, relativeIndex = p.relativeIndex
                });
            }
            copy.Add(points);
        }
        return copy;
    }

    /// <summary>
    /// Builds a finished stroke from saved points with the given ink at depth z. It is added as
    /// the last child; the caller usually moves it onto a page.
    /// </summary>
    public InkBase SetLinePoints(List<List<LineRecorder.LinePoint>> lineSegments, int ink, float z)
    {
        InkBase stroke = CreateStroke(ink, z);
        stroke.SetLinePoints(lineSegments);
        // Strokes drawn later go in front of the loaded ones.
        if (z - _zStep < _nextZ)
            _nextZ = z - _zStep;
        return stroke;
    }

    private InkBase CreateStroke(int ink, float z)
    {
        Ink inkData = _inks[ink];
        GameObject strokeObject = new GameObject("Stroke");
        strokeObject.layer = gameObject.layer;
        strokeObject.transform.SetParent(transform, false);
        strokeObject.transform.localPosition = new Vector3(0f, 0f, z);

        InkBase stroke = strokeObject.AddComponent<InkBase>();
        stroke.Init(ink, inkData.MeshProvider.CreateMesh(), inkData.Material);
        return stroke;
    }
}
