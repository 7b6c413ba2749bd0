// Stand-in for the Unity engine API (ParticleSystem), written for running the game's scripts outside Unity.
// No particles are made: a system keeps its settings and plays for its duration (always, when looping),
// and counts as alive until its particles' lifetime has passed after it stopped emitting (Time.time).
namespace UnityEngine {
    public sealed class ParticleSystem : Component {
        [SerializeField] private float _duration = 5f, _startLifetime = 5f, _emissionRate = 10f;
        [SerializeField] private bool _loop = true, _playOnAwake = true;

        private bool _playing;
        private float _start, _stoppedAt = float.NegativeInfinity;

        public struct MainModule {
            private readonly ParticleSystem _ps;
            internal MainModule(ParticleSystem ps) { _ps = ps; }
            public float duration { get { return _ps._duration; } set { _ps._duration = value; } }
            public bool loop { get { return _ps._loop; } set { _ps._loop = value; } }
            public float startLifetime { get { return _ps._startLifetime; } set { _ps._startLifetime = value; } }
            public bool playOnAwake { get { return _ps._playOnAwake; } set { _ps._playOnAwake = value; } }
        }

        /// <summary>Host side: the settings an inspector would hold (duration, loop, start lifetime, play on awake).</summary>
        public MainModule main { get { return new MainModule(this); } }
        public float emissionRate { get { return _emissionRate; } set { _emissionRate = value; } }

        // When emission ends (or ended): the stop, or the end of a non-looping run.
        private float EmissionEnd {
            get {
                if (!_playing) return _stoppedAt;
                return _loop ? float.PositiveInfinity : _start + _duration;
            }
        }

        public bool isPlaying { get { return _playing && Time.time < EmissionEnd; } }
        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren) {
            if (withChildren) foreach (var ps in Children()) if (ps != this && ps.IsAlive(false)) return true;
            return isPlaying || Time.time < EmissionEnd + _startLifetime;
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren) {
            foreach (var ps in withChildren ? Children() : new[] { this }) {
                if (ps.isPlaying) continue;
                ps._playing = true;
                ps._start = Time.time;
            }
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) {
            foreach (var ps in withChildren ? Children() : new[] { this }) {
                if (!ps._playing) continue;
                ps._stoppedAt = Mathf.Min(Time.time, ps.EmissionEnd);
                ps._playing = false;
            }
        }

        private ParticleSystem[] Children() {
            var list = gameObject.GetComponentsInChildren<ParticleSystem>(false);
            return System.Array.IndexOf(list, this) >= 0 ? list : new[] { this };
        }

        // Plays on activation when set to play on awake; deactivation stops it and clears its particles.
        internal override void OnActivated() {
            if (_playOnAwake) Play(false);
        }
        internal override void OnDeactivated(bool objectInactive) {
            _playing = false;
            _stoppedAt = float.NegativeInfinity;
        }
    }
}
