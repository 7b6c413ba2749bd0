// Stand-in for the Unity engine API (objects, Instantiate, Destroy, Unity's null), written for running
// the game's scripts outside Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        private static int _nextId = 1;
        private int _id = _nextId++;
        internal bool _destroyed;

        public virtual string name { get; set; }

        public override string ToString() { return name; }
        public override int GetHashCode() { return _id; }
        public override bool Equals(object other) {
            var o = other as Object;
            // As in Unity: only a non-Object is unequal outright, so a destroyed object still equals itself
            // (and a parent's child list can drop it).
            if (o == null && other != null && !(other is Object)) return false;
            return this == o;
        }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }

        public static bool operator ==(Object a, Object b) {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        // --- Destroy ---------------------------------------------------------------------------
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// allowDestroyingAssets is ignored, so any object goes through DestroyNow, while Unity
        /// refuses to destroy an asset unless this argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) {
            if (IsNull(obj)) return;
            obj.DestroyNow();
        }
        internal virtual void DestroyNow() { _destroyed = true; }

        public static void DontDestroyOnLoad(Object target) {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject._dontDestroy = true;
        }

        // --- Find -----------------------------------------------------------------------------
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type) {
            var result = new List<Object>();
            foreach (var go in Engine.AllGameObjects()) {
                if (!go.activeInHierarchy) continue;
                // A type that a GameObject fits into, such as Object itself, collects only the
                // active game objects and skips their components, while Unity's search for Object
                // also returns components.
                if (type.IsAssignableFrom(typeof(GameObject))) { result.Add(go); continue; }
                foreach (var c in go.Components)
                    if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) result.Add(c);
            }
            return result.ToArray();
        }

        // --- Instantiate ----------------------------------------------------------------------
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object {
            return (T)Clone(original, parent, worldPositionStays, null, null);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
            return (T)Clone(original, null, false, position, rotation);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object {
            return (T)Clone(original, parent, true, position, rotation);
        }
        public static Object Instantiate(Object original) { return Clone(original, null, false, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
            return Clone(original, null, false, position, rotation);
        }

        private static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot) {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) {
                // This member-by-member copy shares any array, list or class instance with the
                // original unless an OnCloned override replaces it, whereas Unity copies an asset
                // through serialization so the clone gets its own.
                var copy = (Object)original.MemberwiseClone();
                copy._destroyedReset();
                copy._id = _nextId++;
                copy.OnCloned();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var newGo = CloneTree(srcGo, map);
            newGo.name = srcGo.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component srcC && !(srcC is Transform)) CopyFields(srcC, (Component)pair.Value, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Transform st) ((Transform)pair.Value).CopyLocalFrom(st);
            if (parent != null) newGo.transform.SetParent(parent, worldStays);
            if (pos.HasValue) newGo.transform.position = pos.Value;
            if (rot.HasValue) newGo.transform.rotation = rot.Value;
            Engine.Register(newGo);
            newGo.ActivateTree();
            return original is GameObject ? (Object)newGo : (Object)map[original];
        }

        internal void _destroyedReset() { _destroyed = false; }

        // Called on the member-by-member copy Instantiate makes of an asset, so it can take its own tables.
        internal virtual void OnCloned() { }

        private static GameObject CloneTree(GameObject src, Dictionary<object, object> map) {
            var go = new GameObject(src.name, src.transform is RectTransform, false);
            go._activeSelf = src._activeSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.Components) {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.Attach(go);
                map[c] = nc;
            }
            foreach (Transform child in src.transform) {
                var cgo = CloneTree(child.gameObject, map);
                cgo.transform.SetParentRaw(go.transform);
            }
            return go;
        }

        private static readonly Dictionary<Type, FieldInfo[]> _fieldCache = new Dictionary<Type, FieldInfo[]>();
        internal static FieldInfo[] SerializedFields(Type t) {
            if (_fieldCache.TryGetValue(t, out var f)) return f;
            var list = new List<FieldInfo>();
            for (var ty = t; ty != null && ty != typeof(Component) && ty != typeof(Object) && ty != typeof(object); ty = ty.BaseType)
                foreach (var fi in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!fi.IsNotSerialized && (fi.IsPublic || fi.IsDefined(typeof(SerializeField), true)) && !fi.IsInitOnly)
                        list.Add(fi);
            return _fieldCache[t] = list.ToArray();
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map) {
            foreach (var fi in SerializedFields(src.GetType()))
                fi.SetValue(dst, CopyValue(fi.GetValue(src), map));
            if (dst is Behaviour db && src is Behaviour sb) db._enabled = sb._enabled;
        }

        private static object CopyValue(object v, Dictionary<object, object> map) {
            if (v == null) return null;
            if (v is Object uo) return map.TryGetValue(uo, out var m) ? m : uo;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Array arr) {
                var copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && t.IsGenericType) {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var e in list) copy.Add(CopyValue(e, map));
                return copy;
            }
            if (v is Events.UnityEventBase ev) return ev.CloneFor(map);
            if (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsValueType && t.Namespace != "System") {
                var copy = Activator.CreateInstance(t, true);
                CopyFields(v, copy, map);
                return copy;
            }
            // Any other value, such as a dictionary, a set or an instance of a class without
            // Serializable, goes to the clone by reference and stays shared with the original;
            // Unity does not serialize such fields, so its clone keeps what the new component's
            // constructor set.
            return v;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    public class PropertyAttribute : Attribute { }
    /// <summary>
    /// These attributes and the menu attributes below drop their arguments, while Unity's versions
    /// keep them in public members such as header, tooltip, min, max and height.
    /// </summary>
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute {
        internal readonly Type[] Types;
        public RequireComponent(params Type[] types) { Types = types; }
    }
    public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } }
    public sealed class DisallowMultipleComponent : Attribute { }
    public sealed class ExecuteInEditMode : Attribute { }
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
    public sealed class ContextMenu : Attribute { public ContextMenu(string name) { } }

    public class ScriptableObject : Object {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type t) {
            var so = (ScriptableObject)Activator.CreateInstance(t, true);
            so.name = "";
            Engine.CallMessage(so, "Awake");
            Engine.CallMessage(so, "OnEnable");
            return so;
        }
    }
}
