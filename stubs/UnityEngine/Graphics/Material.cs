// Stand-in for the Unity engine API (Material, Shader), written for running the game's scripts outside
// Unity. A material keeps the property values it is given, per instance.
using System.Collections.Generic;

namespace UnityEngine {
    public sealed class Shader : Object {
        private static readonly Dictionary<string, Shader> _byName = new Dictionary<string, Shader>();
        static Shader() { Engine.ResetStatics += () => _byName.Clear(); }

        /// <summary>
        /// Settable in this stub; in Unity a shader's renderQueue is read-only and comes from the
        /// shader's Queue tag.
        /// </summary>
        public int renderQueue { get; set; } = 2000;
        private Shader(string name) { this.name = name; }

        // Any name is found: the stand-in has no shader files, only the names the game asks for.
        public static Shader Find(string name) {
            // Unity's Shader.Find returns null for a name with no shader in the build; here every
            // non-null name gives a shader, the same object each time until statics are reset.
            if (name == null) return null;
            if (!_byName.TryGetValue(name, out var s) || IsNull(s)) _byName[name] = s = new Shader(name);
            return s;
        }
    }

    public class Material : Object {
        private Dictionary<string, object> _props = new Dictionary<string, object>();
        private int _renderQueue = -1;
        // The renderer that made this material as its own instance (Renderer.material), if any.
        internal object Owner;

        // Object.Instantiate copies a material member by member; the copy takes its own tables (and no owner).
        internal override void OnCloned() {
            _props = new Dictionary<string, object>(_props);
            Owner = null;
        }

        public Material(Shader shader) { this.shader = shader; name = ""; }
        public Material(Material source) {
            name = source.name;
            CopyFrom(source);
        }
        public Material(string contents) { shader = Shader.Find("Standard"); name = ""; }

        private void CopyFrom(Material source) {
            shader = source.shader;
            _renderQueue = source._renderQueue;
            foreach (var p in source._props) _props[p.Key] = p.Value;
        }

        internal Material Instantiated(object owner) {
            var m = new Material(this) { name = name + " (Instance)" };
            m.Owner = owner;
            return m;
        }

        public Shader shader { get; set; }
        public int renderQueue {
            get { return _renderQueue >= 0 ? _renderQueue : shader != null ? shader.renderQueue : 2000; }
            set { _renderQueue = value; }
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        private T Get<T>(string name, T fallback) { return _props.TryGetValue(name, out var v) && v is T t ? t : fallback; }

        public void SetColor(string name, Color value) { _props[name] = value; }
        public Color GetColor(string name) {
            if (_props.TryGetValue(name, out var v) && v is Vector4 vec) return vec;
            return Get(name, name == "_Color" ? Color.white : Color.clear);
        }

        public void SetFloat(string name, float value) { _props[name] = value; }
        public float GetFloat(string name) {
            if (_props.TryGetValue(name, out var v) && v is int i) return i;
            return Get(name, 0f);
        }
        public void SetInt(string name, int value) { SetFloat(name, value); }
        public int GetInt(string name) { return (int)GetFloat(name); }

        public void SetVector(string name, Vector4 value) { _props[name] = value; }
        public Vector4 GetVector(string name) {
            if (_props.TryGetValue(name, out var v) && v is Color c) return c;
            return Get(name, Vector4.zero);
        }

        public void SetTexture(string name, Texture value) { _props[name] = value; }
        public Texture GetTexture(string name) { var t = Get<Texture>(name, null); return IsNull(t) ? null : t; }

        public void Lerp(Material start, Material end, float t) {
            foreach (var p in start._props)
                if (p.Value is Color a && end._props.TryGetValue(p.Key, out var bv) && bv is Color b) _props[p.Key] = Color.Lerp(a, b, t);
                else if (p.Value is float fa && end._props.TryGetValue(p.Key, out var fb) && fb is float fbb) _props[p.Key] = Mathf.Lerp(fa, fbb, t);
        }
    }
}
