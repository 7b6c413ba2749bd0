/*
 * Builds a particle mesh with one quad per recorded line point, or a random share or several
 * copies of it, depending on _amountMultiplier. All four corners of a quad share the point's
 * position, with creation time in z; the corner offset goes in uv2 and a sprite-sheet cell in uv.
 * A quad's slot comes from the point's relativeIndex, so rewriting a point overwrites its quad.
 * Buffers start at 256 vertices and double up to 65000, with triangles and random values filled
 * for every quad of capacity in advance. SetLinePoints builds from all segments, and UpdateMesh
 * then appends points from where the last call stopped.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticlesMesh : LineMeshBase {
    /// <summary>
    /// Corner offsets in the order used by the triangles (0,1,2) and (0,2,3); they are written to
    /// uv2.
    /// </summary>
    private static readonly Vector2[] Corners = {
        new Vector2(-1, -1),
        new Vector2(1, -1),
        new Vector2(1, 1),
        new Vector2(-1, 1)
    };

    private readonly float _amountMultiplier;
    private readonly bool _encodeColors;
    private readonly bool _encodeNormal;
    private readonly bool _encodeRandom;
    private readonly Mesh _mesh;
    /// <summary>
    /// UV corners for each sprite cell, indexed by cell number y*_spritesX + x and by corner 0 to
    /// 3.
    /// </summary>
    private readonly Vector2[,] _spritePositions;
    private readonly int _spritesX;
    private readonly int _spritesY;
    private Color32[] _colors;
    /// <summary>
    /// _currentSegment and _currentIndex mark how far points have been consumed, so UpdateMesh can
    /// resume there.
    /// </summary>
    private int _currentIndex;
    private int _currentSegment;
    private int[] _indices;
    private Vector2[] _localPositions;
    private Vector2[] _normals;
    private Vector3[] _random;
    private Vector2[] _uvs;
    private int _vertexCount = 256;
    private Vector3[] _vertices;

    public ParticlesMesh(int spritesX, int spritesY, float amountMultiplier, bool encodeNormal, bool encodeRandom, bool encodeColors) : base() {
        _encodeNormal = encodeNormal;
        _encodeRandom = encodeRandom;
        _encodeColors = encodeColors;

        // Runs after the encode flags are set, because they decide which optional arrays are
        // allocated.
        InitBufferSize(_vertexCount);

        _mesh = new Mesh();
        // Fills indices and random values for the initial 64 quads (256 vertices).
        SetTriangles();
        _currentSegment = 0;
        _currentIndex = 0;

        _amountMultiplier = amountMultiplier;
        _spritesX = spritesX;
        _spritesY = spritesY;

        // Example: 4×2 sprites give a cell size of (0.25, 0.5); cell 5 is x=1, y=1, with corners
        // (0.25,0.5), (0.5,0.5), (0.5,1) and (0.25,1).
        var spriteSize = new Vector2(1f/_spritesX, 1f/_spritesY);
        var corners = new[] {new Vector2(), new Vector2(spriteSize.x, 0), spriteSize, new Vector2(0, spriteSize.y)};
        _spritePositions = new Vector2[_spritesX*_spritesY, 4];
        for (var y = 0; y < _spritesY; y++) {
            for (var x = 0; x < _spritesX; x++) {
                for (var c = 0; c < 4; c++) {
                    _spritePositions[y*_spritesX + x, c] = new Vector2(x*spriteSize.x, y*spriteSize.y) + corners[c];
                }
            }
        }
    }

    public override Mesh GetMesh() {
        return _mesh;
    }

    /// <summary>
    /// Frees the CPU-side arrays; the mesh keeps data already uploaded, but adding points or
    /// SetData afterwards works on null arrays.
    /// </summary>
    public override void DiscardData() {
        _vertices = null;
        _localPositions = null;
        _uvs = null;
        _normals = null;
        _colors = null;
        _random = null;
        _indices = null;

    }

    /// <summary>
    /// Walks each segment from its first point and uploads once at the end. The cursor is left at
    /// the last segment's end, so UpdateMesh continues after it.
    /// </summary>
    public override void SetLinePoints(List<List<LineRecorder.LinePoint>> lineSegments) {
        for (var i = 0; i < lineSegments.Count; i++) {
            _currentSegment = i;
            _currentIndex = 0;
            var segment = lineSegments[_currentSegment];
            var count = segment.Count;

            for (var p = 0; p < count; p++) {
                AddParticlesForPoint(segment[p]);
            }
        }
        SetData();
    }

    /// <summary>
    /// Loops until _currentIndex reaches the segment length; AddParticlesForPoint advances
    /// _currentIndex once per point, and that increment is what ends the loop.
    /// </summary>
    private void AddNewPoints(int segmentLength, List<LineRecorder.LinePoint> segment) {
        while (_currentIndex < segmentLength) {
            AddParticlesForPoint(segment[_currentIndex]);
        }
    }

    private void AddParticlesForPoint(LineRecorder.LinePoint point) {
        if (_amountMultiplier < 1) {
            // Example: a multiplier of 0.3 gives a quad to about 30% of points; a skipped point's
            // slot keeps whatever it held.
            if (Random.value < _amountMultiplier) { AddQuad(point); }
        } else if (_amountMultiplier > 1) {
            // A fractional multiplier such as 2.5 runs three times here, and getPointIndex
            // strides by three quads per point.
            for (var i = 0; i < _amountMultiplier; i++) {
                // The i*4 offset gives each copy its own quad within the point's stride.
                AddQuad(point, i*4);
            }
        } else {
            AddQuad(point);
        }
        // Counts every point consumed, including ones skipped at random.
        _currentIndex++;
    }

    /// <summary>
    /// Steps to a newer segment when one exists, adds its not-yet-seen points and uploads. This
    /// repeats until the last segment is reached. An empty current segment returns without
    /// uploading.
    /// </summary>
    public override void UpdateMesh(List<List<LineRecorder.LinePoint>> segments) {
        do {
            if (segments.Count - 1 > _currentSegment) {
                _currentSegment++;
                _currentIndex = 0;
            }

            var segment = segments[_currentSegment];
            var count = segment.Count;
            if (count == 0) {
                return;
            }

            AddNewPoints(count, segment);
            SetData();
        } while (segments.Count - 1 > _currentSegment);
    }

    private void SetData() {
        _mesh.vertices = _vertices;
        _mesh.uv = _uvs;
        _mesh.uv2 = _localPositions;
        if (_encodeNormal) {
            _mesh.uv3 = _normals;
        }
        if (_encodeRandom) {
            _mesh.normals = _random;
        }
        if (_encodeColors) {
            _mesh.colors32 = _colors;
        }
    }

    /// <summary>
    /// updateOnly moves existing corners rather than writing new ones.
    /// </summary>
    private void AddQuad(LineRecorder.LinePoint point, int indexOffset = 0, bool updateOnly = false) {
        if (updateOnly) {
            for (var c = 0; c < 4; c++) {
                UpdatePoint(point, c);
            }
        } else {
            // Wraps relativeIndex onto the sheet; with 8 cells, relativeIndex 10 uses cell 2.
            var r = point.relativeIndex%(_spritesX*_spritesY);
            for (var c = 0; c < 4; c++) {
                AddPoint(point, indexOffset + c, Corners[c], _spritePositions[r, c]);
            }
        }
    }

    /// <summary>
    /// The slot depends only on relativeIndex. Example: relativeIndex 3 with multiplier 2.5 strides
    /// ceil(2.5)=3 quads, giving 3*3*4=36; copy 1, corner 2 adds 4+2, giving vertex 42.
    /// </summary>
    private int getPointIndex(LineRecorder.LinePoint point, int indexOffset) {
        var r = point.relativeIndex;
        if (_amountMultiplier > 1) {
            r *= Mathf.CeilToInt(_amountMultiplier);
        }
        r *= 4;

        var i = r + indexOffset;
        return i;
    }

    private void AddPoint(LineRecorder.LinePoint point, int indexOffset, Vector2 offset, Vector2 uv) {
        var i = getPointIndex(point, indexOffset);

        // A loop, because one doubling may not reach a large index; past the cap the quad is
        // dropped.
        while (i >= _vertexCount) {
            // At the 65000 cap, a corner whose index lies past capacity is not written.
            if (_vertexCount == 65000) { return; }
            DoubleBufferSize();
        }

        _vertices[i] = point.pos;
        _vertices[i].z = point.creationTime;
        _localPositions[i] = offset;
        _uvs[i] = uv;
        if (_encodeColors) { _colors[i] = point.color; }
        // The random channel is not written here; SetTriangles fills it per quad.
        if (_encodeNormal) { _normals[i] = point.normal; }
    }

    /// <summary>
    /// Moves only x, y and the normal, keeping creation time in z and the UVs.
    /// </summary>
    private void UpdatePoint(LineRecorder.LinePoint point, int indexOffset) {
        var i = getPointIndex(point, indexOffset);
        _vertices[i].x = point.pos.x;
        _vertices[i].y = point.pos.y;
        if (_encodeNormal) { _normals[i] = point.normal; }
    }

    private void InitBufferSize(int vertexCount) {
        _vertices = new Vector3[vertexCount];
        _localPositions = new Vector2[vertexCount];
        _uvs = new Vector2[vertexCount];
        if (_encodeColors) { _colors = new Color32[vertexCount]; }
        if (_encodeRandom) { _random = new Vector3[vertexCount]; }
        if (_encodeNormal) { _normals = new Vector2[vertexCount]; }

        // Example: 256 vertices make 64 quads, which need 384 indices.
        var quadCount = vertexCount/4;
        _indices = new int[quadCount*6];
    }

    private void DoubleBufferSize() {
        var oldQuadCount = _vertexCount/4;

        _vertexCount *= 2;
        // Doubling runs 256 → 512 → … → 32768, then 65536 is clamped to 65000, which is 16250
        // quads.
        if (_vertexCount > 65000) {
            _vertexCount = 65000;
        }

        System.Array.Resize(ref _vertices, _vertexCount);
        System.Array.Resize(ref _localPositions, _vertexCount);
        System.Array.Resize(ref _uvs, _vertexCount);
        if (_encodeColors) { System.Array.Resize(ref _colors, _vertexCount); }
        if (_encodeRandom) { System.Array.Resize(ref _random, _vertexCount); }
        if (_encodeNormal) { System.Array.Resize(ref _normals, _vertexCount); }

        var newQuadCount = _vertexCount/4;
        System.Array.Resize(ref _indices, newQuadCount*6);

        // Only quads added by the growth get new triangles and random values; earlier ones keep
        // theirs.
        SetTriangles(oldQuadCount);
    }

    private void SetTriangles(int oldQuadCount = 0) {
        // Clearing first, then re-uploading vertices, keeps the new triangle indices within the
        // current vertex count when they are assigned.
        _mesh.Clear();
        SetData();
        var quadCount = _indices.Length/6;
        var index = oldQuadCount*6;
        for (var i = oldQuadCount; i < quadCount; i++) {
            if (_encodeRandom) {
                // One random vector per quad, copied to all four corners.
                var random = new Vector3(Random.value, Random.value, Random.value);
                for (var c = 0; c < 4; c++) {
                    _random[i*4 + c] = random;
                }
            }

            var quadIndex = i*4;
            _indices[index++] = quadIndex;
            _indices[index++] = quadIndex + 1;
            _indices[index++] = quadIndex + 2;

            _indices[index++] = quadIndex;
            _indices[index++] = quadIndex + 2;
            _indices[index++] = quadIndex + 3;
        }
        _mesh.triangles = _indices;
        // Fixed bounds, 4 units wide and tall and nearly flat around the origin, replace any
        // computed bounds.
        _mesh.bounds = new Bounds(new Vector3(), new Vector3(4f, 4f, 0.001f));
    }
}
