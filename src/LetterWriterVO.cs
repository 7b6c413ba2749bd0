using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LetterWriterVO : BaseVO {

    [SerializeField]
    private AudioClip _introClip;

    [SerializeField]
    private AudioClip _tutorialClip;
	
	[SerializeField]
	private AudioClip _swipeIntroClip;

	[SerializeField]
	private AudioClip _swipeIdleClip;

	[SerializeField]
	private List<AudioClip> _randomClips;

    [SerializeField]
    private LetterWriteTutorial _tutorial;
    
	/// <summary>
	/// The tutorial repeat and the intro voice-over both start here; the intro ends by queuing the
	/// tutorial clip, which then starts random idle clips.
	/// </summary>
	public override void Start()
    {
        base.Start();

        // Repeat tutorial until finished.
        _repeatTutorial = StartCoroutine(RepeatTutorial(OnRandomClipEnd, OnIntroEnd, _introClip.length));

        _audioCoroutine = StartCoroutine(StartVoiceOver(_introClip, 2f, OnIntroEnd));
	}
    
    private void OnDisable()
    {
        StopAudio();
    }

    private void OnIntroEnd()
    {
        StopAudio();

        _audioCoroutine = StartCoroutine(StartVoiceOver(_tutorialClip, 2f, OnRandomClipEnd));
    }

    private void OnRandomClipEnd()
    {
        StartCoroutine(RandomClipDelay());
    }

    private IEnumerator RandomClipDelay()
    {
        int randomDelay = UnityEngine.Random.Range(60, 90);

        yield return new WaitForSeconds(randomDelay);
		
		// Each random clip plays once and is removed, so the chain stops once the list is empty.
		if (_randomClips.Count > 0)
        {
            // Drawn after the wait, as another chain may have removed a clip meanwhile. Range with
            // int arguments excludes the upper bound, so any clip left can be picked.
            int clip = UnityEngine.Random.Range(0, _randomClips.Count);
            StopAudio();
            _audioCoroutine = StartCoroutine(StartVoiceOver(_randomClips[clip], 0f, OnRandomClipEnd));
            _randomClips.RemoveAt(clip);
        }
    }

    /// <summary>
    /// Plays the swipe intro clip.
    /// </summary>
    public void PlaySwipeIntro ()
	{
		StopAudio();
		_audioCoroutine = StartCoroutine(StartVoiceOver(_swipeIntroClip, 2f, OnSwipeIntroClipEnd));
	}
	
	private void OnSwipeIntroClipEnd ()
	{
		StopAudio();
    }
}
