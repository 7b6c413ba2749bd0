using System;
using UnityEngine;
using System.Collections;
using Random=UnityEngine.Random;

public class LetterWriteTutorial : BaseTutorial {

	[SerializeField]
	private AnimationCurve _showColorCurve, _toButtonCurve;

	[SerializeField, Header("Scaling objects")]
    private Transform _colors;

    [SerializeField]
    private Transform _stickers;

    [SerializeField]
    private Transform _magic;


    public override void Start()
    {
        base.Start();

        StartCoroutine(Tutorial());
	}

	/* Tutorial flow.
	 * 1a.   Hand moves from off-screen to the letter
	 * 1b.	 Colors scale up while moving
	 * 2.	 Hand moves from letter to create writing tab
	 * 3.	 Hand moves to create writing button
	 * 4.	 Hand clicks stickers button
	 * 5.	 Hand clicks magic button
	 * 6.	 Hand moves offscreen 
	*/
	private IEnumerator Tutorial()
    {
		// Waits total a little over 3 s before the hand first moves, then pauses 3 s on the
		// letter.
		yield return new WaitForSeconds(3f);
		yield return StartCoroutine(_tween.Translation(_wishWriter, _wishWriter.transform, _positions[5], 0.8f, _showColorCurve));

		yield return new WaitForSeconds(3f);
		yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[5], _positions[0], 0.8f, _showColorCurve));
		
		// Not awaited: the colours pulse while the hand waits and then moves on.
		StartCoroutine(_tween.Scale(_colors, Vector3.one, new Vector3(1.1f, 1.1f, 1.1f), 1f, _starCurve));

        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[0], _positions[1], 0.8f, _showColorCurve));

		yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[1], _positions[4], 0.8f, _showColorCurve));
		// Stickers and magic buttons pulse as the hand arrives; the 0.3 s wait overlaps the 0.8 s
		// pulse.
		yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[4], _positions[2], 0.3f, _toButtonCurve));
		StartCoroutine(_tween.Scale(_stickers, Vector3.one, new Vector3(1.2f, 1.2f, 1.2f), 0.8f, _starCurve));
		yield return new WaitForSeconds(0.3f);
		yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[2], _positions[3], 0.3f, _toButtonCurve));
		StartCoroutine(_tween.Scale(_magic, Vector3.one, new Vector3(1.2f, 1.2f, 1.2f), 0.8f, _starCurve));
		yield return new WaitForSeconds(3f);
		yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[3], _positions[6], 0.8f, _showColorCurve));
	}
}
