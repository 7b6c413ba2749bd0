// Stand-in for the Unity engine API (Animator, StateMachineBehaviour, legacy Animation), written for running
// the game's scripts outside Unity. There is no state machine: an Animator keeps its parameters and the host
// moves it from state to state with Play; a legacy Animation plays a clip for the clip's length.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public struct AnimatorStateInfo {
        internal string Name;
        public bool IsName(string name) {
            return Name != null && (name == Name || name == "Base Layer." + Name);
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public sealed class Animator : Behaviour {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        private readonly HashSet<string> _triggers = new HashSet<string>();
        private readonly Dictionary<int, string> _states = new Dictionary<int, string>();
        // Behaviours and the state each belongs to ("" = every state of the layer), kept for copies.
        [SerializeField] private List<StateMachineBehaviour> _behaviours = new List<StateMachineBehaviour>();
        [SerializeField] private List<string> _behaviourStates = new List<string>();

        /// <summary>Host side: whether the animator counts as between two states (false unless set).</summary>
        public bool InTransition { get; set; }

        public void SetBool(string name, bool value) { _parameters[name] = value; }
        public bool GetBool(string name) { return _parameters.TryGetValue(name, out var v) && v is bool b && b; }
        public void SetFloat(string name, float value) { _parameters[name] = value; }
        public float GetFloat(string name) { return _parameters.TryGetValue(name, out var v) && v is float f ? f : 0f; }
        public void SetTrigger(string name) { _triggers.Add(name); }
        /// <summary>Host side: whether a trigger was set (nothing consumes triggers here).</summary>
        public bool IsTriggerSet(string name) { return _triggers.Contains(name); }

        public void StopPlayback() { }
        public bool IsInTransition(int layerIndex) { return InTransition; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) {
            return new AnimatorStateInfo { Name = _states.TryGetValue(layerIndex, out var s) ? s : null };
        }

        /// <summary>Host side: moves the layer to a state. When the state changes, the behaviours of the
        /// state left get OnStateExit and those of the state entered get OnStateEnter.</summary>
        public void Play(string stateName) { Play(stateName, 0); }
        public void Play(string stateName, int layer) {
            if (layer < 0) layer = 0;
            if (stateName.StartsWith("Base Layer.")) stateName = stateName.Substring("Base Layer.".Length);
            _states.TryGetValue(layer, out var old);
            if (old == stateName) return;
            if (old != null) {
                var info = GetCurrentAnimatorStateInfo(layer);
                foreach (var b in BehavioursOf(old)) b.OnStateExit(this, info, layer);
            }
            _states[layer] = stateName;
            var now = GetCurrentAnimatorStateInfo(layer);
            foreach (var b in BehavioursOf(stateName)) b.OnStateEnter(this, now, layer);
        }

        /// <summary>Host side: adds a behaviour to a state (or, with a null or empty name, to every state).</summary>
        public void AddBehaviour(string stateName, StateMachineBehaviour behaviour) {
            _behaviours.Add(behaviour);
            _behaviourStates.Add(stateName ?? "");
        }
        public void AddBehaviour(StateMachineBehaviour behaviour) { AddBehaviour("", behaviour); }
        public T GetBehaviour<T>() where T : StateMachineBehaviour { return _behaviours.OfType<T>().FirstOrDefault(); }
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour { return _behaviours.OfType<T>().ToArray(); }

        private List<StateMachineBehaviour> BehavioursOf(string state) {
            var list = new List<StateMachineBehaviour>();
            for (int i = 0; i < _behaviours.Count; i++)
                if (_behaviourStates[i] == "" || _behaviourStates[i] == state) list.Add(_behaviours[i]);
            return list;
        }

        internal override void OnActivated() { _awakeCalled = true; }
    }

    public class AnimationClip : Object {
        public AnimationClip() { name = ""; }
        public AnimationClip(string name, float length) { this.name = name; this.length = length; }
        /// <summary>Seconds; the host sets it.</summary>
        public float length { get; set; }
    }

    public sealed class Animation : Behaviour {
        [SerializeField] private AnimationClip _clip;
        [SerializeField] private bool _playAutomatically = true;
        [SerializeField] private List<AnimationClip> _clips = new List<AnimationClip>();
        [SerializeField] private List<string> _clipNames = new List<string>();

        private AnimationClip _playing;
        private float _start;
        private bool _explicit;   // Play or Stop called since the last enable
        private float _enabledAt;

        public AnimationClip clip { get { return _clip; } set { _clip = value; } }
        public bool playAutomatically { get { return _playAutomatically; } set { _playAutomatically = value; } }

        public AnimationClip GetClip(string name) {
            int i = _clipNames.LastIndexOf(name);
            if (i >= 0) return _clips[i];
            return _clip != null && _clip.name == name ? _clip : null;
        }
        private string NameOf(AnimationClip c) {
            int i = _clips.IndexOf(c);
            return i >= 0 ? _clipNames[i] : c.name;
        }

        public bool Play() { return _clip != null && Start(_clip); }
        public bool Play(string animation) {
            var c = GetClip(animation);
            return c != null && Start(c);
        }
        private bool Start(AnimationClip c) {
            _explicit = true;
            _playing = c;
            _start = Time.time;
            Engine.Write("Animation: " + gameObject.name + " plays " + NameOf(c));
            return true;
        }
        public void Stop() { _explicit = true; _playing = null; }

        // The clip being played and its start: the last Play, or (with playAutomatically and nothing
        // asked since) the default clip from the time the component was enabled.
        private AnimationClip Current(out float start) {
            if (_explicit) { start = _start; return _playing; }
            start = _enabledAt;
            return _playAutomatically && _awakeCalled && isActiveAndEnabled ? _clip : null;
        }

        public bool isPlaying {
            get {
                var c = Current(out float start);
                return c != null && isActiveAndEnabled && Time.time < start + c.length;
            }
        }
        public bool IsPlaying(string name) {
            var c = Current(out float start);
            return c != null && NameOf(c) == name && isPlaying;
        }

        internal override void OnActivated() {
            _awakeCalled = true;
            if (_enabled) { _explicit = false; _playing = null; _enabledAt = Time.time; }
        }
    }
}
