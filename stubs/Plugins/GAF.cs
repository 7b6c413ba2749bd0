// Stand-in for the GAF animation player (GAF.Core.GAFBakedMovieClip), written for running the game outside Unity: a clip
// draws nothing; it plays for Duration seconds of game time (counted lazily from Time.time), then stops.
using UnityEngine;

namespace GAF.Core {
    public class GAFAnimationAsset : ScriptableObject {
        /// <summary>How many times the player dropped its loaded texture references.</summary>
        public int TextureReferenceDrops { get; private set; }
        public void dropLoadedTexturesReferences() {
            TextureReferenceDrops++;
            Debug.Log("GAF: texture references dropped for asset " + name);
        }
    }

    public class GAFBakedMovieClip : MonoBehaviour {
        public GAFAnimationAsset asset = new GAFAnimationAsset { name = "GAFAnimationAsset" };
        /// <summary>Length of the clip in seconds.</summary>
        public float Duration = 1f;
        /// <summary>When true the clip starts by itself when the object starts, as a clip set to play automatically.</summary>
        public bool PlayOnStart = true;

        private bool _playing;
        private float _startTime;

        private void Start() { if (PlayOnStart) play(); }

        public void play() {
            _playing = true;
            _startTime = Time.time;
            Debug.Log("GAF: " + name + " plays");
        }

        public bool isPlaying() {
            if (_playing && Time.time >= _startTime + Duration) _playing = false;
            return _playing;
        }
    }
}
