/*
 * Tutorial that starts each time the object is enabled. After 2 s it plays the voice-over and
 * moves the inherited _wishWriter pointer from _positions[0] through 1, 2 and 3 and back to 0. On
 * the way it pulses the cutter, gun and magic icons to 1.2 scale. Each voice-over also starts a 20
 * s wait for input that replays the voice when no input comes.
 */
using System.Collections;
using UnityEngine;

public class CookieMakerTutorial : BaseTutorial
{
	[SerializeField] AnimationCurve _animationCurve;
	[SerializeField] Transform _cutter;
	[SerializeField] Transform _magic;
	[SerializeField] Transform _gun;

    private void OnEnable()
    {
        StartCoroutine(Tutorial());
    }

    private void StartVoiceOver()
    {
        VoiceOverManager.Instance.StartVoice(VoiceType.CookieMaker);
        StartCoroutine(RepeatTutorial());
    }

    IEnumerator Tutorial()
    {
        yield return new WaitForSeconds(2f);
        StartVoiceOver();
        yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[0], _positions[1], 0.8f, _animationCurve));
        // This scale is started without waiting, so it runs alongside the 0.5 s pause that
        // follows.
        StartCoroutine(_tween.Scale(_cutter, Vector3.one, new Vector3(1.2f, 1.2f, 1.2f), 0.5f, _starCurve));
        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[1], _positions[2], 0.4f, _animationCurve));
        StartCoroutine(_tween.Scale(_gun, Vector3.one, new Vector3(1.2f, 1.2f, 1.2f), 0.5f, _starCurve));
        yield return new WaitForSeconds(0.2f);
        yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[2], _positions[3], 0.4f, _animationCurve));
        yield return StartCoroutine(_tween.Scale(_magic, Vector3.one, new Vector3(1.2f, 1.2f, 1.2f), 0.5f, _starCurve));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[3], _positions[0], 0.8f, _animationCurve));
    }

    /// <summary>
    /// Counts up to 20 s and ends quietly on any touch or mouse press. If neither comes,
    /// StartVoiceOver plays the voice again and starts a new wait, so the prompt repeats every 20 s
    /// until there is input.
    /// </summary>
    protected IEnumerator RepeatTutorial()
    {
        var timer = 0f;
        while (timer < 20f)
        {
            timer += Time.deltaTime;
            if (Input.touchCount > 0 || Input.GetMouseButtonDown(0))
            {
                print("Success to have input");
                yield break;
            }
            // Returning 1 just waits one frame.
            yield return 1;
        }
        StartVoiceOver();
        print("Failed to have input");
    }

    /// <summary>
    /// Marks every tutorial position in the Scene view with a blue wire sphere of radius 5.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        for (int i = 0; i < _positions.Length; i++)
        {
            Gizmos.DrawWireSphere(_positions[i].position, 5f);
        }
    }
}
