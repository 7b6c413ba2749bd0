/*
 * Base for voice-over components. StartVoiceOver waits a delay, plays a clip to its end, then runs
 * an optional callback. RepeatTutorial waits for a touch or click, calling success on input, or
 * calling fail on timeout and starting itself again. StopAudio cancels only a coroutine that a
 * subclass has stored in _audioCoroutine.
 */
using System.Collections;
using UnityEngine;

public class BaseVO : MonoBehaviour {
    protected delegate void Callback();

    protected AudioSource _audioSource;
    protected Coroutine _audioCoroutine;
    protected Coroutine _repeatTutorial;

    public virtual void Start() {
        // Fetched in Start, so StartVoiceOver must not run before this component's Start.
        _audioSource = GetComponent<AudioSource>();
    }
    
    public void StopAudio() {
        if (_audioCoroutine != null) {
            StopCoroutine(_audioCoroutine);
            _audioCoroutine = null;
        }
    }

    protected IEnumerator StartVoiceOver(AudioClip clip, float delay, Callback callback) {
        yield return new WaitForSeconds(delay);

        _audioSource.clip = clip;

        _audioSource.Play();
        // isPlaying turns false when the clip ends or is stopped, so either one triggers the
        // callback.
        while (_audioSource.isPlaying) {
            yield return 1;
        }

        if (callback != null) {
            callback();
        }
    }

    protected IEnumerator RepeatTutorial(Callback success = null, Callback fail = null, float delay = 0) {
        float timer = 0;
        // The first run lasts 15 s plus delay; for example, a delay of 5 gives a 20 s window for
        // input.
        while (timer < 15 + delay) {
            timer += Time.deltaTime;

            if (Input.touchCount > 0 || Input.GetMouseButtonDown(0)) {
                StopCoroutine(_repeatTutorial);
                if (success != null) {
                    success();
                }

                yield break;
            }

            yield return 1;
        }

        if (fail != null) {
            fail();
        }

        // The restart passes no delay, so later cycles last 15 s, and its handle replaces
        // _repeatTutorial.
        _repeatTutorial = StartCoroutine(RepeatTutorial(success, fail));
    }
}
