/*
 * After a one-second wait, it shows the hand at the first position and repeats a cycle. Each cycle
 * tweens the canvas group's alpha from 0 to 1 over 0.5 s, pauses 1.7 s, moves the hand to the
 * second position over _time along _curve, pauses 0.5 s and snaps it back. The hand is hidden at
 * the end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SwipeTutorial : BaseTutorial {
	[SerializeField]
	private float _time;

	[SerializeField]
	private float _delay;
	
	[SerializeField]
	private int _loops;
	
	[SerializeField]
	private AnimationCurve _curve;

	public override void Start()
    {
		base.Start();
		StartCoroutine(Tutorial());
	}

	private IEnumerator Tutorial ()
	{
		int loop = 0;
		yield return new WaitForSeconds(1f);

		_wishWriter.gameObject.SetActive(true);
		
		_wishWriter.localPosition = _positions[0].localPosition;
		_wishWriter.localEulerAngles = _positions[0].localEulerAngles;

		// Runs _loops + 1 times, so 2 gives passes 0, 1 and 2.
		while(loop <= _loops)
		{
			StartCoroutine(_tween.Alpha(_canvasGroup, 0f, 1f, 0.5f));
			yield return new WaitForSeconds(1.5f);
			yield return new WaitForSeconds(0.2f);
			yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[0], _positions[1], _time, _curve));
			yield return new WaitForSeconds(0.5f);

			_wishWriter.localPosition = _positions[0].localPosition;
			_wishWriter.localEulerAngles = _positions[0].localEulerAngles;

			++loop;
		}

		_wishWriter.gameObject.SetActive(false);
	}
}
