/*
 * Plays background music on this object's AudioSource: an optional intro once, then a main clip
 * repeated. Crossfade fades the volume out, snaps the mixer back to the default snapshot and stops
 * the running play routine. It then starts the new clips while fading back in. The _isBusy flag
 * drops crossfade requests that arrive while one is running, and _playRoutine lets the next
 * crossfade stop the current music.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Responsible for swapping background music
/// </summary>
public class MusicManager : MonoBehaviour
{
    #region Instance variables

    [SerializeField] private AudioMixer _audioMixer;
    [SerializeField] private AudioMixerSnapshot _defaultSnapshot;

    [SerializeField] private AudioClip _defaultClip;
    private AudioSource _audioSource;
    private Coroutine _playRoutine;

    private bool _isBusy;

    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        _audioSource = GetComponent<AudioSource>();
    }

    private void Start()
    {
        if (_defaultClip != null)
        {
			Play(null, _defaultClip);
        }
    }

    #endregion
    
    #region Instance methods

    /// <summary>
    /// Plays introAudio once if its set, then plays mainClip on repeat
    /// </summary>
    public void Play(AudioClip introClip, AudioClip mainClip)
    {
        // The routine is stored so a later Crossfade can stop it.
        _playRoutine = StartCoroutine(DoPlayMusic(introClip, mainClip));
    }

    /// <summary>
    /// Crossfades smoothly to another set of AudioClips
    /// </summary>
	public void Crossfade(AudioClip introClip, AudioClip mainClip, float duration = 2)
	{
		if (_isBusy == false)
		{
			StartCoroutine(DoCrossfade(introClip, mainClip, duration));
		}
	}

	public void CrossfadeSnapshot(AudioMixerSnapshot snapshot, float duration = 1)
	{
		// Moves the whole mixer to this one snapshot at full weight over duration seconds.
		_audioMixer.TransitionToSnapshots(new[] { snapshot }, new[] { 1.0f }, duration);
	}

	#endregion

	#region Coroutines

	private IEnumerator DoCrossfade(AudioClip introClip, AudioClip mainClip, float duration)
    {
        _isBusy = true;

        yield return StartCoroutine(DoChangeVolume(duration, x => 1 - x));

        // The ramp loop stops before reaching its target, so the exact end volumes are set here
        // and after the fade-in.
        _audioSource.volume = 0;
        _audioMixer.TransitionToSnapshots(new [] { _defaultSnapshot }, new [] { 1.0f }, 0);

        if (_playRoutine != null)
        {
            StopCoroutine(_playRoutine);
        }

        _playRoutine = StartCoroutine(DoPlayMusic(introClip, mainClip));
        yield return StartCoroutine(DoChangeVolume(duration, x => x));

        _audioSource.volume = 1;
        _isBusy = false;
    }

    /// <summary>
    /// Passes rampFunc the elapsed fraction from 0 to 1, e.g. duration 2 with 1.5 s left gives
    /// 0.25, so the fade-out sets volume 0.75.
    /// </summary>
    private IEnumerator DoChangeVolume(float duration, Func<float, float> rampFunc)
    {
        var targetTime = Time.time + duration;
        while (Time.time < targetTime)
        {
            _audioSource.volume = rampFunc(1 - (targetTime - Time.time) / duration);
            yield return null;
        }
    }

    private IEnumerator DoPlayMusic(AudioClip introClip, AudioClip mainClip)
    {
        if (introClip != null)
        {
            _audioSource.clip = introClip;
            _audioSource.loop = false;
            _audioSource.Play();

            yield return new WaitForSeconds(_audioSource.clip.length);
        }

        _audioSource.clip = mainClip;
        // Looping is off; the loop below replays the clip after waiting its length instead.
        _audioSource.loop = false;

        while (true)
        {
            _audioSource.Play();
            yield return new WaitForSeconds(_audioSource.clip.length);
        }
    }

    #endregion
}
