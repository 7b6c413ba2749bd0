/*
 * Each time the object is enabled, it waits two seconds and then tweens the wish writer along
 * _positions; StopTutorial halts every coroutine on this component and deactivates the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SnowFlakeTutorial_p2 : BaseTutorial  {

    [SerializeField]
    private AnimationCurve _animCurve;

    public void OnEnable()
    {
        StartCoroutine(Tutorial());
    }

    public void StopTutorial()
    {
        StopAllCoroutines();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The stroke from 1 to 2 is played twice, and the pointer then goes back from 2 to 0.
    /// </summary>
    IEnumerator Tutorial()
    {
        yield return new WaitForSeconds(2);


        yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[0], _positions[1], 0.5f, null));

        // Both strokes use _animCurve and last 2 seconds each, while the moves toward and away
        // from the stroke take 0.5 seconds with no curve.
        yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[1], _positions[2], 2, _animCurve));
        yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[1], _positions[2], 2, _animCurve));

        yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[2], _positions[0], 0.5f, null));

    }
}
