// Stand-in for the Unity engine API (Renderer, SpriteRenderer, MeshRenderer, MeshFilter), written for
// running the game's scripts outside Unity. Nothing is drawn: renderers keep their settings, materials
// and meshes, and report world bounds from the transform.
using System;
using System.Linq;

namespace UnityEngine {
    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }

    public class Renderer : Component {
        [SerializeField] private bool _enabled = true;
        [SerializeField] private Material[] _materials = new Material[0];
        [SerializeField] private int _sortingOrder;
        [SerializeField] private string _sortingLayerName = "Default";

        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        public int sortingOrder { get { return _sortingOrder; } set { _sortingOrder = value; } }
        public string sortingLayerName { get { return _sortingLayerName; } set { _sortingLayerName = value ?? "Default"; } }
        public int sortingLayerID { get { return 0; } set { } }

        public Material sharedMaterial {
            get { return _materials.Length > 0 && !IsNull(_materials[0]) ? _materials[0] : null; }
            set {
                if (_materials.Length == 0) _materials = new[] { value };
                else { _materials = (Material[])_materials.Clone(); _materials[0] = value; }
            }
        }
        public Material[] sharedMaterials {
            get { return (Material[])_materials.Clone(); }
            set { _materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        // The renderer's own copy of its first material, made on first use; changes to it do not reach the
        // shared material. A material made at run time and given through this setter is taken as the
        // renderer's own. With no material at all the renderer gets a default one.
        public Material material {
            get {
                var m = sharedMaterial;
                if (m == null) m = new Material(Shader.Find(DefaultShader)) { name = "Default-Material", Owner = this };
                else if (!ReferenceEquals(m.Owner, this)) m = m.Instantiated(this);
                sharedMaterial = m;
                return m;
            }
            set {
                if (!IsNull(value) && value.Owner == null) value.Owner = this;
                sharedMaterial = value;
            }
        }
        public Material[] materials {
            get {
                var copy = (Material[])_materials.Clone();
                for (int i = 0; i < copy.Length; i++)
                    if (!IsNull(copy[i]) && !ReferenceEquals(copy[i].Owner, this)) copy[i] = copy[i].Instantiated(this);
                _materials = copy;
                return (Material[])copy.Clone();
            }
            set {
                if (value != null) foreach (var m in value) if (!IsNull(m) && m.Owner == null) m.Owner = this;
                sharedMaterials = value;
            }
        }

        internal virtual string DefaultShader { get { return "Standard"; } }

        // Bounds in the object's own space; false when there is nothing to bound.
        internal virtual bool LocalBounds(out Bounds local) { local = new Bounds(); return false; }

        public Bounds bounds {
            get {
                if (!LocalBounds(out var local)) return new Bounds(transform.position, Vector3.zero);
                var m = transform.localToWorldMatrix;
                Vector3 lo = local.min, hi = local.max;
                var result = new Bounds(m.MultiplyPoint3x4(lo), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    result.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
                return result;
            }
        }
    }

    public sealed class SpriteRenderer : Renderer {
        [SerializeField] private Sprite _sprite;
        [SerializeField] private Color _color = Color.white;
        [SerializeField] private bool _flipX, _flipY;
        [SerializeField] private Vector2 _size;

        private SpriteRenderer() { sharedMaterial = new Material(Shader.Find(DefaultShader)) { name = "Sprites-Default" }; }
        internal override string DefaultShader { get { return "Sprites/Default"; } }

        public Sprite sprite { get { return IsNull(_sprite) ? null : _sprite; } set { _sprite = value; if (value != null) _size = value.bounds.size; } }
        public Color color { get { return _color; } set { _color = value; } }
        public bool flipX { get { return _flipX; } set { _flipX = value; } }
        public bool flipY { get { return _flipY; } set { _flipY = value; } }
        public Vector2 size { get { return _size; } set { _size = value; } }
        public SpriteDrawMode drawMode { get; set; }

        internal override bool LocalBounds(out Bounds local) {
            var s = sprite;
            if (s == null) { local = new Bounds(); return false; }
            local = s.bounds;
            if (drawMode != SpriteDrawMode.Simple) local.size = new Vector3(_size.x, _size.y, local.size.z);
            var c = local.center;
            if (_flipX) c.x = -c.x;
            if (_flipY) c.y = -c.y;
            local.center = c;
            return true;
        }
    }

    public sealed class MeshRenderer : Renderer {
        internal override bool LocalBounds(out Bounds local) {
            var f = GetComponent<MeshFilter>();
            var mesh = f == null ? null : f.sharedMesh;
            if (mesh == null) { local = new Bounds(); return false; }
            local = mesh.bounds;
            return true;
        }
    }

    public sealed class SkinnedMeshRenderer : Renderer {
        [SerializeField] private Mesh _sharedMesh;
        public Mesh sharedMesh { get { return IsNull(_sharedMesh) ? null : _sharedMesh; } set { _sharedMesh = value; } }
        internal override bool LocalBounds(out Bounds local) {
            if (sharedMesh == null) { local = new Bounds(); return false; }
            local = sharedMesh.bounds;
            return true;
        }
    }

    public sealed class MeshFilter : Component {
        [SerializeField] private Mesh _mesh;

        public Mesh sharedMesh { get { return IsNull(_mesh) ? null : _mesh; } set { _mesh = value; } }
        // The filter's own copy of its mesh, made on first use (a new empty mesh when there is none).
        // A mesh made at run time and given through this setter is taken as the filter's own.
        public Mesh mesh {
            get {
                var m = sharedMesh;
                if (m == null) m = new Mesh { Owner = this };
                else if (!ReferenceEquals(m.Owner, this)) m = m.Instantiated(this);
                _mesh = m;
                return m;
            }
            set {
                if (!IsNull(value) && value.Owner == null) value.Owner = this;
                _mesh = value;
            }
        }
    }
}
