/*
 * Plays the intro clip after a delay on start, then hands Tutorial to RepeatTutorial, passing the
 * clip length plus the delay.
 */
using UnityEngine;

/// <summary>
/// controller class for intro VO
/// </summary>
public class IntroVO : BaseVO
{
    [SerializeField] private float delay = 0f;
    [SerializeField] private AudioClip _introClip;
    public override void Start()
    {
        base.Start();

        Tutorial();
        _repeatTutorial = StartCoroutine(RepeatTutorial(null, Tutorial, _introClip.length + delay));
    }

    private void Tutorial()
    {
        _audioCoroutine = StartCoroutine(StartVoiceOver(_introClip, delay, null));
    }
}
