using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The voice sets a scene's VoiceOverManager can play by name.
/// </summary>
public enum VoiceType {
    CookieMaker = 0
}

/// <summary>
/// Plays a scene's voice-over clips by number, one at a time, and says when a voice has ended
/// (the scenes wire OnVoiceEnd to SledVoice.OnEndMusic and TreeVoice.OnEndVoice).
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class VoiceOverManager : MonoBehaviour {
    public static VoiceOverManager Instance { get; private set; }

    [SerializeField] private AudioClip[] _voices;
    public UnityEvent OnVoiceEnd = new UnityEvent();

    private AudioSource _audioSource;
    private Coroutine _playing;

    private void Awake() {
        Instance = this;
        _audioSource = GetComponent<AudioSource>();
    }

    public void StartVoice(VoiceType voice) {
        StartVoice((int)voice);
    }

    public void StartVoice(int index) {
        Reset();
        _playing = StartCoroutine(Play(_voices[index]));
    }

    /// <summary>
    /// Stops the current voice; its end is not reported.
    /// </summary>
    public void Reset() {
        if (_playing != null) {
            StopCoroutine(_playing);
            _playing = null;
        }
        if (_audioSource != null) {
            _audioSource.Stop();
        }
    }

    private IEnumerator Play(AudioClip clip) {
        _audioSource.clip = clip;
        _audioSource.Play();
        yield return new WaitForSeconds(clip.length);
        _playing = null;
        OnVoiceEnd.Invoke();
    }
}
