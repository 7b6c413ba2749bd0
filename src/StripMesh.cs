/*
 * Builds a strip mesh for recorded line segments. Each point becomes two vertices on the line
 * itself, with the side offset (perpendicular times width) stored in uv2 and creation time in z. A
 * single-point segment becomes a 16-vertex fan dot, and longer segments can get round caps at both
 * ends. SetLinePoints builds every segment. UpdateMesh rebuilds the newest segment from its saved
 * start offsets, so a growing segment overwrites its earlier geometry rather than appending.
 * Arrays double in size when a vertex write reaches capacity.
 */
using System.Collections.Generic;
using UnityEngine;

public class StripMesh : LineMeshBase {
    /// <summary>
    /// Cap loops run for s = 1 to 3, so each cap adds 3 vertex pairs and 6 triangles.
    /// </summary>
    private const int CapSegments = 5;
    private readonly bool _addLineCaps;
    private readonly Mesh _mesh;
    private Color32[] _colors;
    private int _currentSegment;
    private int _currentVertexIndex;
    /// <summary>
    /// _indexOffset and _vertexIndexOffset mark where the current segment's indices and vertices
    /// start; _maxindex and _currentVertexIndex are the next free slots.
    /// </summary>
    private int _indexOffset;
    private int[] _indices;
    private int _maxindex;
    private Vector2[] _normals;
    private Vector2[] _uvs;
    private int _vertexCount = 256;
    private int _vertexIndexOffset;
    private Vector3[] _vertices;

    public StripMesh(bool addLineCaps = true) : base() {
        _addLineCaps = addLineCaps;

        InitBufferSize(_vertexCount);

        _mesh = new Mesh();
    }

    public override Mesh GetMesh() {
        return _mesh;
    }

    public override void DiscardData() {
        _vertices = null;
        _uvs = null;
        _normals = null;
        _colors = null;
        _indices = null;
    }

    public override void SetLinePoints(List<List<LineRecorder.LinePoint>> lineSegments) {
        for (var s = 0; s < lineSegments.Count; s++) {
            _currentSegment = s;
            // Each segment starts where the previous one ended, and these offsets are what
            // UpdateMesh later rewinds to.
            _indexOffset = _maxindex;
            _vertexIndexOffset = _currentVertexIndex;

            var segment = lineSegments[_currentSegment];

            if (segment.Count == 0) {
                continue;
            }
            if (segment.Count == 1) {
                DrawDot(segment[0]);
            } else {
                ProcessSegment(segment);
            }
        }
        setBuffers();
    }

    private int getPointCount(List<List<LineRecorder.LinePoint>> lineSegments) {
        var i = 0;
        for (var s = 0; s < lineSegments.Count; s++) {
            var segment = lineSegments[_currentSegment];
            for (var p = 0; p < segment.Count; p++) {
                i++;
            }
        }
        return i;
    }

    public override void UpdateMesh(List<List<LineRecorder.LinePoint>> segments) {
        var segmentCount = segments.Count - 1;
        do {
            if (segmentCount > _currentSegment) {
                _currentSegment++;
                _indexOffset = _maxindex;
                // A new segment begins at the end of the previous build.
                _vertexIndexOffset = _currentVertexIndex;
            }

            var segment = segments[_currentSegment];
            var count = segment.Count;
            if (count == 0) {
                return;
            }

            // Rewinding the index cursor makes this segment's triangles be rewritten rather than
            // appended.
            _maxindex = _indexOffset;
            if (count == 1) {
                DrawDot(segment[0]);
            } else {
                ProcessSegment(segment);
            }
            setBuffers();
        } while (segmentCount > _currentSegment);
    }

    private void setBuffers() {
        _mesh.RecalculateBounds();
        // Whole capacity arrays are uploaded, so unused vertices stay at their default values.
        _mesh.Clear();
        _mesh.vertices = _vertices;
        _mesh.uv = _uvs;
        _mesh.uv2 = _normals;
        _mesh.colors32 = _colors;
        // Indices past _maxindex may be left from a longer earlier build of the last segment,
        // e.g. a dot, so they are cleared.
        System.Array.Clear(_indices, _maxindex, _indices.Length - _maxindex);
        _mesh.triangles = _indices;
        _mesh.bounds = new Bounds(new Vector3(), new Vector3(4f, 4f, 0.001f));
    }

    /// <summary>
    /// The 16 rim vertices sit at i*2π/15, so the first and last coincide and close the ring; 15
    /// triangles fan out from the centre. The centre has uv y 0.5 and a zero normal; the rim has uv
    /// y 1.
    /// </summary>
    private void DrawDot(LineRecorder.LinePoint point) {
        const int segCount = 16;
        var stepAngle = Mathf.PI*2/(segCount - 1);

        var firstPointIndex = _currentVertexIndex;
        AddPoint(point, new Vector2(point.progress, 0.5f), new Vector2(0f, 0f));

        for (var i = 0; i < segCount; i++) {
            var a = i*stepAngle;
            var cos = Mathf.Cos(a);
            var sin = Mathf.Sin(a);
            // Unit direction (sin, cos), scaled by the point's width in AddPoint.
            AddPoint(point, new Vector2(point.progress, 1f), new Vector2(sin, cos));
        }

        for (var i = 1; i < segCount; i++) {
            _indices[_maxindex++] = firstPointIndex;
            _indices[_maxindex++] = firstPointIndex + i;
            _indices[_maxindex++] = firstPointIndex + i + 1;
        }
    }

    /// <summary>
    /// Needs at least two points, since the first point reads its successor. Direction is forward
    /// at the start, backward at the end and central in between; for points (0,0), (1,0), (2,1) the
    /// middle point uses (2,1)/√5.
    /// </summary>
    private void ProcessSegment(List<LineRecorder.LinePoint> segment) {
        var count = segment.Count;

        // Rewinds to the segment's first vertex, so a rebuild overwrites the previous one.
        _currentVertexIndex = _vertexIndexOffset;

        var nextSegment = new Vector2();
        for (var p = 0; p < count; p++) {
            var point = segment[p];

            if (p == 0) {
                nextSegment = (segment[p + 1].pos - point.pos);
            } else if (p == count - 1) {
                nextSegment = (point.pos - segment[p - 1].pos);
            } else {
                nextSegment = (segment[p + 1].pos - segment[p - 1].pos);
            }

            nextSegment.Normalize();

            var uv = new Vector2(point.progress, 0);
            // (y, −x) and (−y, x) are the right and left perpendiculars, giving the pair uv y 0
            // and uv y 1.
            AddPoint(point, uv, new Vector2(nextSegment.y, -nextSegment.x));
            uv = new Vector2(point.progress, 1);
            AddPoint(point, uv, new Vector2(-nextSegment.y, nextSegment.x));
        }

        // Consecutive pairs form quads from triangles (i, i+1, i+2) and (i+2, i+1, i+3); 4 points
        // make 3 quads and 18 indices.
        var index = _vertexIndexOffset;
        for (var s = 0; s < count - 1; s++) {
            _indices[_maxindex++] = index;
            _indices[_maxindex++] = index + 1;
            _indices[_maxindex++] = index + 2;

            _indices[_maxindex++] = index + 2;
            _indices[_maxindex++] = index + 1;
            _indices[_maxindex++] = index + 3;

            index += 2;
        }

        if (_addLineCaps) {
            // firstPointIndex is the last pair's first vertex, for the end cap; secondPointIndex
            // is the segment's first vertex, for the start cap.
            var firstPointIndex = _currentVertexIndex - 2;
            var secondPointIndex = _vertexIndexOffset;

            // Cap direction comes from each point's stored normal field, not from the direction
            // computed above.
            nextSegment = segment[0].normal;
            AddCap2(segment[0], new Vector2(nextSegment.y, -nextSegment.x), true, secondPointIndex);
            nextSegment = segment[count - 1].normal;
            AddCap2(segment[count - 1], new Vector2(nextSegment.y, -nextSegment.x), false, firstPointIndex);
        }
    }

    /// <summary>
    /// Adds a rounded cap as a fan of vertex pairs at angles s*π/8 and π − s*π/8, rotated by a1.
    /// Each step joins the previous pair attach1/attach2 to the new pair with two triangles, then
    /// moves the attachment to the new pair. uv x extends past progress by sin*width, and uv y maps
    /// cos into 0..1; flip mirrors both for the start cap. Example: s=1 gives y ≈ 0.962 and x ≈
    /// 0.383.
    /// </summary>
    private void AddCap2(LineRecorder.LinePoint point, Vector2 dir, bool flip, int attachVertexIndex) {
        int attach1;
        int attach2;
        if (flip) {
            attach1 = attachVertexIndex;
            attach2 = attach1 + 1;
        } else {
            attach2 = attachVertexIndex;
            attach1 = attach2 + 1;
        }

        const float stepAngle = Mathf.PI/8;

        var a1 = flip ? Mathf.Atan2(-dir.x, -dir.y) : Mathf.Atan2(dir.x, dir.y);
        a1 -= Mathf.PI/2;

        for (var s = 1; s < CapSegments - 1; s++) {
            var angle = s*stepAngle;
            var y = Mathf.Cos(angle)*0.5f + 0.5f;
            if (flip) { y = 1f - y; }
            var x = Mathf.Sin(angle);
            if (flip) { x *= -1f; }
            angle += a1;
            var uv = new Vector2(point.progress + x*point.width, y);
            AddPoint(point, uv, new Vector2(Mathf.Sin(angle), Mathf.Cos(angle)));

            angle = Mathf.PI - s*stepAngle;
            y = Mathf.Cos(angle)*0.5f + 0.5f;
            if (flip) { y = 1f - y; }
            x = Mathf.Sin(angle);
            if (flip) { x *= -1f; }
            angle += a1;
            uv = new Vector2(point.progress + x*point.width, y);
            AddPoint(point, uv, new Vector2(Mathf.Sin(angle), Mathf.Cos(angle)));

            _indices[_maxindex++] = attach1;
            _indices[_maxindex++] = _currentVertexIndex - 2;
            _indices[_maxindex++] = _currentVertexIndex - 1;

            _indices[_maxindex++] = attach1;
            _indices[_maxindex++] = _currentVertexIndex - 1;
            _indices[_maxindex++] = attach2;

            attach1 = _currentVertexIndex - 2;
            attach2 = _currentVertexIndex - 1;
        }
    }

    private void AddPoint(LineRecorder.LinePoint point, Vector2 uv, Vector2 normal) {
        var i = _currentVertexIndex;
        // One vertex is written per call, so a single doubling is enough.
        if (i >= _vertexCount) {
            DoubleBufferSize();
        }

        _vertices[i] = point.pos;
        _vertices[i].z = point.creationTime;
        _uvs[i] = uv;
        _normals[i] = normal*point.width;
        _colors[i] = point.color;
        _currentVertexIndex++;
    }

    private void InitBufferSize(int vertexCount) {
        // Arrays are sized from the field, not the argument; the constructor passes the field
        // itself, so both match. Indices get 6 slots per vertex of capacity.
        _vertices = new Vector3[_vertexCount];
        _uvs = new Vector2[_vertexCount];
        _normals = new Vector2[_vertexCount];
        _colors = new Color32[_vertexCount];
        _indices = new int[_vertexCount*6];

        _vertexCount = vertexCount;
    }

    private void DoubleBufferSize() {
        _vertexCount *= 2;

        System.Array.Resize(ref _vertices, _vertexCount);
        System.Array.Resize(ref _uvs, _vertexCount);
        System.Array.Resize(ref _normals, _vertexCount);
        System.Array.Resize(ref _colors, _vertexCount);
        // Indices keep 6 slots per vertex after each growth.
        System.Array.Resize(ref _indices, _vertexCount*6);
    }
}
