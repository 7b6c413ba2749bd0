// Stand-in for the Unity engine API (MonoBehaviour life cycle, coroutines, Invoke, yield instructions),
// written for running the game's scripts outside Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : IEnumerator {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction {
        private readonly float _until;
        public WaitForSecondsRealtime(float time) { _until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < _until; } }
    }
    public sealed class WaitUntil : CustomYieldInstruction {
        private readonly Func<bool> _p;
        public WaitUntil(Func<bool> predicate) { _p = predicate; }
        public override bool keepWaiting { get { return !_p(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction {
        private readonly Func<bool> _p;
        public WaitWhile(Func<bool> predicate) { _p = predicate; }
        public override bool keepWaiting { get { return _p(); } }
    }

    public sealed class Coroutine : YieldInstruction {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal readonly string MethodName;
        internal bool Done;
        internal object Waiting;
        internal float WaitUntil;
        internal int WaitFrame;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
            Owner = owner; Routine = routine; MethodName = methodName;
        }

        // Runs the routine until it yields something that is not yet over. Returns false when finished.
        internal void Step() {
            while (!Done) {
                if (Owner._destroyed || !Owner.gameObject.activeInHierarchy) { Done = true; return; }
                bool more;
                more = Routine.MoveNext();
                if (!more || Done) { Done = true; return; }
                var y = Routine.Current;
                Waiting = y;
                WaitFrame = Engine.FrameCount;
                // A wait for the end of the frame begun at the end of a frame lasts until the next frame's end.
                if (y is WaitForEndOfFrame && Engine.InEndOfFrame) WaitFrame++;
                if (y is WaitForSeconds w) WaitUntil = Time.time + w.Seconds;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) Waiting = Owner.StartCoroutine(nested);
                if (!Ready()) return;
            }
        }

        // Whether the current wait is over (called in the coroutine phase of a frame).
        internal bool Ready() {
            var y = Waiting;
            if (y is WaitForSeconds) return Time.time >= WaitUntil - 1e-6f && Engine.FrameCount > WaitFrame;
            if (y is WaitForEndOfFrame) return Engine.InEndOfFrame && Engine.FrameCount >= WaitFrame;
            if (y is Coroutine c) return c.Done;
            if (y is AsyncOperation op) return op.isDone;
            if (y is CustomYieldInstruction cy) return !cy.keepWaiting;
            if (y is WWW www) return www.isDone;
            // WaitForFixedUpdate has no case above, so it ends here on the next frame like a null
            // yield, whereas Unity resumes it after the next physics step, of which a frame may
            // hold none or several.
            return Engine.FrameCount > WaitFrame;
        }
    }

    public class MonoBehaviour : Behaviour {
        internal bool _started;
        internal readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal readonly List<Engine.InvokeEntry> Invokes = new List<Engine.InvokeEntry>();

        internal override void OnActivated() {
            if (!_awakeCalled) {
                _awakeCalled = true;
                Engine.Track(this);
                Engine.CallMessage(this, "Awake");
                if (_destroyed) return;
            }
            if (_enabled && !_enabledCalled && gameObject.activeInHierarchy) {
                _enabledCalled = true;
                Engine.CallMessage(this, "OnEnable");
            }
        }
        internal override void OnDeactivated(bool objectInactive) {
            if (_enabledCalled) {
                _enabledCalled = false;
                Engine.CallMessage(this, "OnDisable");
            }
            if (objectInactive) StopAllCoroutines();
        }
        internal override void OnDestroyed(bool callback) {
            StopAllCoroutines();
            CancelInvoke();
            if (callback) Engine.CallMessage(this, "OnDestroy");
            base.OnDestroyed(callback);
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }
        internal Coroutine StartCoroutine(IEnumerator routine, string name) {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                // On an inactive object this stub hands back a Coroutine already marked done,
                // where Unity returns null, so code that checks the result for null sees a value
                // here.
                return new Coroutine(this, routine, name) { Done = true };
            }
            var c = new Coroutine(this, routine, name);
            Coroutines.Add(c);
            c.Step();
            if (c.Done) Coroutines.Remove(c);
            return c;
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value) {
            var r = Engine.Invoke(this, methodName, value, out bool found) as IEnumerator;
            if (!found || r == null) throw new MissingMethodException(GetType().Name, methodName);
            return StartCoroutine(r, methodName);
        }
        public void StopCoroutine(IEnumerator routine) {
            if (routine == null) return;
            foreach (var c in Coroutines.Where(c => ReferenceEquals(c.Routine, routine)).ToList()) Stop(c);
        }
        public void StopCoroutine(Coroutine routine) {
            if (routine == null) return;
            Stop(routine);
        }
        public void StopCoroutine(string methodName) {
            foreach (var c in Coroutines.Where(c => c.MethodName == methodName).ToList()) Stop(c);
        }
        public void StopAllCoroutines() {
            foreach (var c in Coroutines.ToList()) c.Done = true;
            Coroutines.Clear();
        }
        private void Stop(Coroutine c) { c.Done = true; Coroutines.Remove(c); }

        public void Invoke(string methodName, float time) { Invokes.Add(new Engine.InvokeEntry(methodName, Time.time + time, -1)); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) {
            Invokes.Add(new Engine.InvokeEntry(methodName, Time.time + time, repeatRate));
        }
        public void CancelInvoke() { Invokes.Clear(); }
        public void CancelInvoke(string methodName) { Invokes.RemoveAll(i => i.Method == methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}
