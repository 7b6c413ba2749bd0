// Stand-in for the Unity engine API (GameObject, Component, Behaviour), written for running the game's
// scripts outside Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object {
        internal readonly List<Component> Components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _dontDestroy;
        internal bool _awoken;
        private Transform _transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, true) { }
        public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)), true) {
            foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        internal GameObject(string name, bool rect, bool register) {
            this.name = name;
            _transform = rect ? new RectTransform() : new Transform();
            _transform.Attach(this);
            if (register) { Engine.Register(this); _awoken = true; }
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy {
            // A destroyed object reads as inactive here, whereas Unity throws a
            // MissingReferenceException when a destroyed object is accessed.
            get { return !_destroyed && _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value) {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            bool now = activeInHierarchy;
            if (!was && now) ActivateTree();
            else if (was && !now) DeactivateTree();
        }

        // Runs Awake/OnEnable on every component of the now-active hierarchy that has not had them.
        internal void ActivateTree() {
            _awoken = true;
            if (!activeInHierarchy) return;
            foreach (var c in Components.ToArray()) c.OnActivated();
            foreach (Transform child in transform.Children.ToArray())
                if (child.gameObject._activeSelf) child.gameObject.ActivateTree();
        }
        private void DeactivateTree() {
            foreach (var c in Components.ToArray()) c.OnDeactivated(true);
            foreach (Transform child in transform.Children.ToArray())
                if (child.gameObject._activeSelf) child.gameObject.DeactivateTree();
        }

        internal void ReplaceTransform(Transform t) {
            var old = _transform;
            Components[Components.FindIndex(c => ReferenceEquals(c, old))] = t;
            _transform = t;
            t.TakeOver(old);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) {
            if (type == typeof(RectTransform)) {
                if (!(transform is RectTransform)) { var rt = new RectTransform(); rt.gameObjectRaw = this; ReplaceTransform(rt); }
                return transform;
            }
            if (type == typeof(Transform)) return transform;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in r.Types) if (GetComponent(t) == null && !t.IsAbstract) AddComponent(t);
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            if (_awoken && activeInHierarchy) c.OnActivated();
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) {
            foreach (var c in Components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type) {
            return Components.FirstOrDefault(c => c.GetType().Name == type);
        }
        public T[] GetComponents<T>() { return Components.OfType<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return Components.Where(type.IsInstanceOfType).ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type, false).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) {
            var list = new List<Component>();
            Collect(this, type, includeInactive, list);
            return list.ToArray();
        }
        private static void Collect(GameObject go, Type type, bool includeInactive, List<Component> list) {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.Components.Where(type.IsInstanceOfType));
            foreach (Transform child in go.transform.Children) Collect(child.gameObject, type, includeInactive, list);
        }
        public T GetComponentInParent<T>() {
            for (var t = transform; t != null; t = t.parent) {
                if (!t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent<T>();
                if (c != null && !(c is Object o && !o)) return c;
            }
            return default(T);
        }
        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
        public T[] GetComponentsInParent<T>(bool includeInactive) {
            var list = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        public bool CompareTag(string t) { return tag == t; }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) {
            bool found = false;
            foreach (var c in Components.ToArray())
                if (c is MonoBehaviour mb && !Object.IsNull(mb)) found |= Engine.CallMessage(mb, methodName, value);
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        /// <summary>
        /// The options argument is ignored, so no error is logged when nothing receives the
        /// message, unlike Unity under RequireReceiver.
        /// </summary>
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
            foreach (var c in GetComponentsInChildren<MonoBehaviour>(false)) Engine.CallMessage(c, methodName, value);
        }

        public static GameObject Find(string name) {
            if (name.Contains("/")) {
                var parts = name.Trim('/').Split('/');
                foreach (var root in Engine.AllGameObjects().Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy)) {
                    var t = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return Engine.AllGameObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
        /// <summary>
        /// A tag that is not defined simply finds nothing here, while Unity throws a UnityException
        /// for a tag missing from the project's tag list.
        /// </summary>
        public static GameObject FindWithTag(string tag) {
            return Engine.AllGameObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }

        internal override void DestroyNow() {
            if (_destroyed) return;
            foreach (Transform child in transform.Children.ToArray()) child.gameObject.DestroyNow();
            bool active = activeInHierarchy;
            foreach (var c in Components.ToArray()) {
                if (active) c.OnDeactivated(true);
                c.OnDestroyed(active || _awoken);
            }
            if (transform.parent != null) transform.parent.Children.RemoveAll(c => ReferenceEquals(c, transform));
            base.DestroyNow();
            Engine.Unregister(this);
        }
    }

    public class Component : Object {
        private GameObject _gameObject;
        internal GameObject gameObjectRaw { set { _gameObject = value; } }
        internal bool _awakeCalled, _enabledCalled;

        internal void Attach(GameObject go) {
            _gameObject = go;
            go.Components.Add(this);
        }

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject.transform; } }
        public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
        public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>() { return _gameObject.GetComponentsInParent<T>(); }
        public bool CompareTag(string t) { return _gameObject.CompareTag(t); }
        public void SendMessage(string methodName) { _gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { _gameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { _gameObject.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { _gameObject.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName) { _gameObject.BroadcastMessage(methodName); }

        internal virtual void OnActivated() { }
        internal virtual void OnDeactivated(bool objectInactive) { }
        internal virtual void OnDestroyed(bool callback) { _destroyed = true; }

        internal override void DestroyNow() {
            if (_destroyed) return;
            // Destroying a Transform destroys its whole GameObject here, whereas Unity refuses
            // with an error and leaves the Transform in place.
            if (this is Transform) { _gameObject.DestroyNow(); return; }
            bool active = _gameObject.activeInHierarchy;
            if (active) OnDeactivated(true);
            OnDestroyed(_awakeCalled);
            _gameObject.Components.RemoveAll(c => ReferenceEquals(c, this));
        }
    }

    public class Behaviour : Component {
        internal bool _enabled = true;
        public bool enabled {
            get { return _enabled; }
            set {
                if (_enabled == value) return;
                _enabled = value;
                if (!gameObject.activeInHierarchy || !_awakeCalled) return;
                if (value) OnActivated(); else OnDeactivated(false);
            }
        }
        public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }
    }
}
