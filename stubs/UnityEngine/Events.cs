// Stand-in for the Unity engine API (UnityEngine.Events), written for running the game's scripts outside
// Unity. Listeners wired in a scene are added by the host with AddListener.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events {
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase {
        internal readonly List<Delegate> Listeners = new List<Delegate>();

        protected void Fire(params object[] args) {
            foreach (var d in Listeners.ToArray()) {
                if (d.Target is Object o && !o) continue;
                d.DynamicInvoke(args);
            }
        }

        // A copy for Instantiate: listeners on objects inside the copied hierarchy point at their copies.
        internal UnityEventBase CloneFor(Dictionary<object, object> map) {
            // Unity copies only listeners set in the inspector; here every listener is copied, and
            // targets inside the copied hierarchy are swapped for their copies.
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (var d in Listeners) {
                if (d.Target != null && map.TryGetValue(d.Target, out var nt))
                    copy.Listeners.Add(Delegate.CreateDelegate(d.GetType(), nt, d.Method));
                else copy.Listeners.Add(d);
            }
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase {
        public void AddListener(UnityAction call) { Listeners.Add(call); }
        public void RemoveListener(UnityAction call) { Listeners.Remove(call); }
        public void Invoke() { Fire(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase {
        public void AddListener(UnityAction<T0> call) { Listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Listeners.Remove(call); }
        public void Invoke(T0 arg0) { Fire(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase {
        public void AddListener(UnityAction<T0, T1> call) { Listeners.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Listeners.Remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { Fire(arg0, arg1); }
    }
}

namespace UnityEngine.Serialization {
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute {
        /// <summary>
        /// The old name is dropped here; Unity's attribute keeps it in its oldName property.
        /// </summary>
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
