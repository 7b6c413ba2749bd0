// Stand-in for the Unity engine API (Mesh, CombineInstance), written for running the game's scripts
// outside Unity. A mesh keeps its vertex arrays; getters hand out copies, as Unity's do.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public struct CombineInstance {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    // The arrays are only ever replaced, never changed in place, so copies of a mesh may share them.
    public sealed class Mesh : Object {
        private Vector3[] _vertices = new Vector3[0];
        private Vector3[] _normals = new Vector3[0];
        private Vector4[] _tangents = new Vector4[0];
        private Vector2[] _uv = new Vector2[0], _uv2 = new Vector2[0], _uv3 = new Vector2[0], _uv4 = new Vector2[0];
        private Color[] _colors = new Color[0];
        private int[][] _subMeshes = { new int[0] };
        private Bounds _bounds;
        // The MeshFilter that made this mesh as its own instance (MeshFilter.mesh), if any.
        internal object Owner;

        public Mesh() { name = ""; }

        internal Mesh Instantiated(object owner) {
            return new Mesh {
                _vertices = _vertices, _normals = _normals, _tangents = _tangents, _uv = _uv, _uv2 = _uv2, _uv3 = _uv3, _uv4 = _uv4,
                _colors = _colors, _subMeshes = (int[][])_subMeshes.Clone(), _bounds = _bounds, name = name + " Instance", Owner = owner
            };
        }

        public int vertexCount { get { return _vertices.Length; } }
        public int subMeshCount {
            get { return _subMeshes.Length; }
            set {
                if (value < 0) throw new ArgumentException("subMeshCount");
                var n = new int[value][];
                for (int i = 0; i < value; i++) n[i] = i < _subMeshes.Length ? _subMeshes[i] : new int[0];
                _subMeshes = n;
            }
        }
        public Bounds bounds { get { return _bounds; } set { _bounds = value; } }

        private static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }
        private bool SizeOk(int length, string what) {
            if (length == 0 || length == _vertices.Length) return true;
            Debug.LogError("Mesh." + what + " is too small/large. The supplied array needs to be the same size as the Mesh.vertices array.");
            return false;
        }

        public Vector3[] vertices {
            get { return Copy(_vertices); }
            set {
                _vertices = Copy(value);
                int n = _vertices.Length;
                if (_normals.Length != 0 && _normals.Length != n) _normals = new Vector3[0];
                if (_tangents.Length != 0 && _tangents.Length != n) _tangents = new Vector4[0];
                if (_uv.Length != 0 && _uv.Length != n) _uv = new Vector2[0];
                if (_uv2.Length != 0 && _uv2.Length != n) _uv2 = new Vector2[0];
                if (_uv3.Length != 0 && _uv3.Length != n) _uv3 = new Vector2[0];
                if (_uv4.Length != 0 && _uv4.Length != n) _uv4 = new Vector2[0];
                if (_colors.Length != 0 && _colors.Length != n) _colors = new Color[0];
            }
        }
        public Vector3[] normals { get { return Copy(_normals); } set { if (SizeOk(Len(value), "normals")) _normals = Copy(value); } }
        public Vector4[] tangents { get { return Copy(_tangents); } set { if (SizeOk(Len(value), "tangents")) _tangents = Copy(value); } }
        public Vector2[] uv { get { return Copy(_uv); } set { if (SizeOk(Len(value), "uv")) _uv = Copy(value); } }
        public Vector2[] uv2 { get { return Copy(_uv2); } set { if (SizeOk(Len(value), "uv2")) _uv2 = Copy(value); } }
        public Vector2[] uv3 { get { return Copy(_uv3); } set { if (SizeOk(Len(value), "uv3")) _uv3 = Copy(value); } }
        public Vector2[] uv4 { get { return Copy(_uv4); } set { if (SizeOk(Len(value), "uv4")) _uv4 = Copy(value); } }
        public Color[] colors { get { return Copy(_colors); } set { if (SizeOk(Len(value), "colors")) _colors = Copy(value); } }
        public Color32[] colors32 {
            get { return _colors.Select(c => (Color32)c).ToArray(); }
            set { if (SizeOk(Len(value), "colors")) _colors = value == null ? new Color[0] : value.Select(c => (Color)c).ToArray(); }
        }
        private static int Len<T>(T[] a) { return a == null ? 0 : a.Length; }

        public int[] triangles {
            get { return _subMeshes.SelectMany(s => s).ToArray(); }
            set {
                if (!IndicesOk(value)) return;
                _subMeshes = new[] { Copy(value) };
                RecalculateBounds();
            }
        }
        /// <summary>
        /// Only checks that each index names an existing vertex; Unity also rejects a triangle list
        /// whose length is not a multiple of three, but such a list is accepted here.
        /// </summary>
        private bool IndicesOk(int[] indices) {
            if (indices == null) return true;
            foreach (var i in indices)
                if (i < 0 || i >= _vertices.Length) {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + indices.Length + ", VertexCount: " + _vertices.Length);
                    return false;
                }
            return true;
        }

        public int[] GetTriangles(int submesh) { CheckSub(submesh); return Copy(_subMeshes[submesh]); }
        public void SetTriangles(int[] triangles, int submesh) { SetTriangles(triangles, submesh, true); }
        public void SetTriangles(int[] triangles, int submesh, bool calculateBounds) {
            CheckSub(submesh);
            if (!IndicesOk(triangles)) return;
            var subs = (int[][])_subMeshes.Clone();
            subs[submesh] = Copy(triangles);
            _subMeshes = subs;
            if (calculateBounds) RecalculateBounds();
        }
        public void SetTriangles(List<int> triangles, int submesh) { SetTriangles(triangles.ToArray(), submesh, true); }
        public void SetTriangles(List<int> triangles, int submesh, bool calculateBounds) { SetTriangles(triangles.ToArray(), submesh, calculateBounds); }
        private void CheckSub(int submesh) {
            if (submesh < 0 || submesh >= _subMeshes.Length) throw new IndexOutOfRangeException("Failed getting triangles. Submesh index is out of bounds.");
        }

        public void GetVertices(List<Vector3> result) { result.Clear(); result.AddRange(_vertices); }
        public void SetColors(List<Color> inColors) { colors = inColors.ToArray(); }
        public void SetColors(List<Color32> inColors) { colors32 = inColors.ToArray(); }

        public void Clear() { Clear(true); }
        /// <summary>
        /// keepVertexLayout is ignored in this stub, and every array is emptied either way; in
        /// Unity, false also resets the mesh's vertex attribute layout.
        /// </summary>
        public void Clear(bool keepVertexLayout) {
            _vertices = new Vector3[0]; _normals = new Vector3[0]; _tangents = new Vector4[0];
            _uv = new Vector2[0]; _uv2 = new Vector2[0]; _uv3 = new Vector2[0]; _uv4 = new Vector2[0];
            _colors = new Color[0];
            _subMeshes = new int[_subMeshes.Length][];
            for (int i = 0; i < _subMeshes.Length; i++) _subMeshes[i] = new int[0];
            _bounds = new Bounds();
        }

        public void RecalculateBounds() {
            if (_vertices.Length == 0) { _bounds = new Bounds(); return; }
            Vector3 min = _vertices[0], max = _vertices[0];
            foreach (var v in _vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            var b = new Bounds();
            b.SetMinMax(min, max);
            _bounds = b;
        }

        public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) { CombineMeshes(combine, mergeSubMeshes, true); }
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices) {
            var verts = new List<Vector3>(); var norms = new List<Vector3>(); var cols = new List<Color>();
            var uvs = new List<Vector2>(); var uvs2 = new List<Vector2>();
            bool anyNormals = false, anyColors = false, anyUv = false, anyUv2 = false;
            var parts = new List<int[]>();
            foreach (var ci in combine) {
                if (IsNull(ci.mesh)) continue;
                anyNormals |= ci.mesh._normals.Length > 0; anyColors |= ci.mesh._colors.Length > 0;
                anyUv |= ci.mesh._uv.Length > 0; anyUv2 |= ci.mesh._uv2.Length > 0;
            }
            foreach (var ci in combine) {
                var m = ci.mesh;
                if (IsNull(m)) continue;
                int offset = verts.Count, n = m._vertices.Length;
                var mat = useMatrices ? ci.transform : Matrix4x4.identity;
                for (int i = 0; i < n; i++) {
                    verts.Add(mat.MultiplyPoint3x4(m._vertices[i]));
                    if (anyNormals) norms.Add(m._normals.Length == n ? mat.MultiplyVector(m._normals[i]).normalized : Vector3.zero);
                    if (anyColors) cols.Add(m._colors.Length == n ? m._colors[i] : Color.white);
                    if (anyUv) uvs.Add(m._uv.Length == n ? m._uv[i] : Vector2.zero);
                    if (anyUv2) uvs2.Add(m._uv2.Length == n ? m._uv2[i] : Vector2.zero);
                }
                int sub = Math.Max(0, Math.Min(ci.subMeshIndex, m._subMeshes.Length - 1));
                parts.Add(m._subMeshes[sub].Select(t => t + offset).ToArray());
            }
            // The combined mesh keeps only positions, normals, colors, uv and uv2, so its
            // tangents, uv3 and uv4 come out empty here; Unity's CombineMeshes carries those over
            // as well.
            Clear();
            _vertices = verts.ToArray();
            _normals = norms.ToArray(); _colors = cols.ToArray(); _uv = uvs.ToArray(); _uv2 = uvs2.ToArray();
            _subMeshes = mergeSubMeshes || parts.Count == 0 ? new[] { parts.SelectMany(p => p).ToArray() } : parts.ToArray();
            RecalculateBounds();
        }
    }
}
