/*
 * Plays a short tutorial each time the object is enabled. After half a second it shows the wish
 * writer and pauses again. It then slides it from the first position to the second over 0.8 s and
 * swings it between the second and third positions six times at 0.6 s each, ending on the second.
 * Finally it hides it.
 */
using System.Collections;
using UnityEngine;

public class HandbookTutorial : BaseTutorial
{
    [SerializeField] private AnimationCurve _animationCurve;

    private void OnEnable()
	{
		StartCoroutine(Tutorial());
	}

    private IEnumerator Tutorial()
    {
        yield return new WaitForSeconds(0.5f);
        
        // Each nested coroutine is awaited, so the steps run strictly one after another.
        yield return StartCoroutine(ShowWishWriter());

        yield return new WaitForSeconds(0.5f);

		yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[0], _positions[1], 0.8f, _animationCurve));

		yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[1], _positions[2], 0.6f, _animationCurve));
		yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[2], _positions[1], 0.6f, _animationCurve));
		yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[1], _positions[2], 0.6f, _animationCurve));
		yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[2], _positions[1], 0.6f, _animationCurve));
		yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[1], _positions[2], 0.6f, _animationCurve));
		yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[2], _positions[1], 0.6f, _animationCurve));

        yield return StartCoroutine(HideWishWriter());
    }
}
