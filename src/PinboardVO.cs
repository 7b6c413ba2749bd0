/*
 * Plays pinboard voice-over on start: a clip chosen by badge type for each badge whose seen state
 * is below 2, and a first-time clip when no badge has reached state 2. Every clip start first
 * calls StopAudio and stores the new coroutine in _audioCoroutine.
 */
using UnityEngine;

public class PinboardVO : BaseVO
{

    [SerializeField]
    private AudioClip _firstTimeClip;

    [SerializeField]
    private AudioClip _faceDecoratorIntroClip;

    [SerializeField]
    private AudioClip _faceDecoratorOutroClip;

    [SerializeField]
    private AudioClip _handbookIntroClip;

    [SerializeField]
    private AudioClip _handbookOutroClip;

    public override void Start()
    {
        base.Start();

        CheckBadges();
    }


    private void CheckBadges()
    {
        var profile = AppController.Instance.Profiles.GetCurrentProfile();
        var badges = profile.Badges;
        var badgeState = profile.SeenBadgeState;

        // This stays true only if no badge has a seen state of 2 or more, which also holds when
        // the profile has no badges.
        var unseenBage = true;

        // SeenBadgeState is indexed with the Badges index, which relies on both lists being filled
        // in step.
        for (int i = 0; i < badges.Count; i++)
        {
            // Badge types not listed in the switch play nothing here.
            if (badgeState[i] < 2)
            {
                //Play VO for this badge
                switch (badges[i])
                {
                    case GalleryType.SledRacer:

                        StopAudio();
                        _audioCoroutine = StartCoroutine(StartVoiceOver(_faceDecoratorIntroClip, 1f, null));
                        break;

                    case GalleryType.FaceMaker:

                        StopAudio();
                        _audioCoroutine = StartCoroutine(StartVoiceOver(_faceDecoratorOutroClip, 1f, null));
                        break;

                    case GalleryType.SnowManStacker:

                        StopAudio();
                        _audioCoroutine = StartCoroutine(StartVoiceOver(_handbookIntroClip, 1f, null));
                        break;

                    case GalleryType.GoodKidhandbook:

                        StopAudio();
                        _audioCoroutine = StartCoroutine(StartVoiceOver(_handbookOutroClip, 1f, null));
                        break;

                }
            }
            else
            {
                unseenBage = false;
            }
        }

        // The first-time clip is started after the loop, so it comes after any badge clip started
        // above.
        if (unseenBage)
        {
            StopAudio();
            _audioCoroutine = StartCoroutine(StartVoiceOver(_firstTimeClip, 1f, null));
        }
    }
}
