/*
 * Plays a guided animation each time the object is enabled. After a one-second pause, _wishWriter
 * is placed at _positions[6], copying its position, rotation and scale. It is then tweened through
 * positions 0 to 5 and back to 6. The first two moves use _faceCurve, the next three use no curve,
 * and the last two use _toButtonCurve. With the waits included, the sequence takes 7.4 seconds. It
 * then disables its own GameObject and destroys _tween.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FaceMakerTutorial : BaseTutorial
{
    [SerializeField] private AnimationCurve _faceCurve;
    [SerializeField] private AnimationCurve _toButtonCurve;
       
    public void OnEnable()
    {
        StartCoroutine(Tutorial());
    }

    private IEnumerator Tutorial()
    {
        yield return new WaitForSeconds(1);
        
        _wishWriter.transform.localPosition = _positions[6].localPosition;
        _wishWriter.transform.localEulerAngles = _positions[6].localEulerAngles;
        _wishWriter.transform.localScale = _positions[6].localScale;

        _wishWriter.gameObject.SetActive(true);      

        // Each tween is yielded, so the moves run one after another and never overlap.
        yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[6], _positions[0], 0.8f, _faceCurve));
        yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[0], _positions[1], 0.6f, _faceCurve));
        yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[1], _positions[2], 0.6f, null));
        yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[2], _positions[3], 0.6f, null));
        yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[3], _positions[4], 0.6f, null));
        yield return new WaitForSeconds(0.6f);
        yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[4], _positions[5], 0.8f, _toButtonCurve));
        yield return new WaitForSeconds(1);
        yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[5], _positions[6], 0.8f, _toButtonCurve));

        gameObject.SetActive(false);

        Destroy(_tween);
    }
}
