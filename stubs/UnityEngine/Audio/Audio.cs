// Stand-in for the Unity engine API (AudioClip, AudioSource, AudioMixer), written for running the game's
// scripts outside Unity. Nothing is heard: a source plays for its clip's length, measured on Time.time,
// and mixers record what they are asked.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine {
    public sealed class AudioClip : Object {
        private AudioClip() { }

        private int _samples, _frequency;

        public float length { get { return _frequency > 0 ? _samples / (float)_frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
            return new AudioClip { name = name, _samples = lengthSamples, _frequency = frequency };
        }
    }

    public sealed class AudioSource : Behaviour {
        [SerializeField] private AudioClip _clip;
        [SerializeField] private float _volume = 1f;
        [SerializeField] private bool _loop, _playOnAwake = true;

        private bool _playing;
        private float _start;

        /// <summary>How many times Play or PlayDelayed were called, and the last clip they played.</summary>
        public int PlayCount { get; private set; }
        public AudioClip LastPlayed { get; private set; }

        public AudioClip clip { get { return _clip; } set { _clip = value; } }
        public float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }
        public bool loop { get { return _loop; } set { _loop = value; } }
        public bool playOnAwake { get { return _playOnAwake; } set { _playOnAwake = value; } }

        // Playing from the call (a delayed start counts as playing) until the clip's length has passed
        // after its start; a looping source plays until stopped.
        public bool isPlaying {
            get { return _playing && _clip != null && (_loop || Time.time < _start + _clip.length); }
        }

        public void Play() { PlayDelayed(0f); }
        public void PlayDelayed(float delay) {
            _playing = true;
            _start = Time.time + Mathf.Max(0f, delay);
            PlayCount++;
            LastPlayed = _clip;
            Engine.Write("Audio: " + gameObject.name + " plays " + (_clip == null ? "no clip" : _clip.name) + (delay > 0f ? " after " + delay + " s" : ""));
        }
        public void Stop() { _playing = false; }

        // A source plays on enable when it is set to play on awake and holds a clip (as a scene or a
        // prefab copy would be); disabling it stops it.
        internal override void OnActivated() {
            _awakeCalled = true;
            if (_enabled && _playOnAwake && _clip != null && !_playing) Play();
        }
        internal override void OnDeactivated(bool objectInactive) { Stop(); }
    }
}

namespace UnityEngine.Audio {
    public class AudioMixer : Object {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        /// <summary>Every TransitionToSnapshots call, in order; CurrentSnapshot is the heaviest of the last.</summary>
        public readonly List<Transition> Transitions = new List<Transition>();
        public AudioMixerSnapshot CurrentSnapshot { get; private set; }

        public struct Transition {
            public AudioMixerSnapshot[] snapshots; public float[] weights; public float time;
        }

        public AudioMixer() { name = "AudioMixer"; }

        public bool SetFloat(string name, float value) {
            _floats[name] = value;
            Engine.Write("AudioMixer: " + this.name + " " + name + " = " + value);
            return true;
        }
        public bool GetFloat(string name, out float value) { return _floats.TryGetValue(name, out value); }

        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach) {
            snapshots = (snapshots ?? new AudioMixerSnapshot[0]).ToArray();
            weights = (weights ?? new float[0]).ToArray();
            Transitions.Add(new Transition { snapshots = snapshots, weights = weights, time = timeToReach });
            AudioMixerSnapshot best = null; float w = float.NegativeInfinity;
            for (int i = 0; i < snapshots.Length; i++)
                if (i < weights.Length && weights[i] > w) { w = weights[i]; best = snapshots[i]; }
            CurrentSnapshot = best;
            Engine.Write("AudioMixer: " + name + " to " + string.Join(", ", snapshots.Select(s => s == null ? "null" : s.name)) + " over " + timeToReach + " s");
        }
    }

    public class AudioMixerSnapshot : Object {
        public AudioMixerSnapshot() { name = "Snapshot"; }
        public AudioMixerSnapshot(AudioMixer mixer, string name) { audioMixer = mixer; this.name = name; }

        public AudioMixer audioMixer { get; set; }
    }
}
