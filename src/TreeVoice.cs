/*
 * Each OnEndVoice call moves an index through 0, 1 and 2 and then wraps it to 0. Reaching 1 resets
 * the voice-over and plays voice 1, wrapping to 0 plays voice 0, and 2 plays nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TreeVoice : MonoBehaviour
{
	public Vector3 Voice1FingerPos;
	public Vector3 Voice2FingerPos;
	public float Voice2FingerRot;
	public Vector3 Voice3FingerPos;
	public Transform Finger;
	private int _index;

	public float PauseTime = 1f;

	void Start () {
		_index = 0;
	}


	public void OnEndVoice()
	{

		_index++;

		if (_index >= 3)
		{
			_index = 0;
		}

		switch (_index)
		{
		case 0:
		
			StartVoice1();
			break;

		case 1:
			StartVoice2();
			break;
		}
	}

	private void StartVoice1()
	{
		VoiceOverManager.Instance.StartVoice(0);

	}

	private void StartVoice2()
	{

		VoiceOverManager.Instance.Reset();
		VoiceOverManager.Instance.StartVoice(1);

	}

	IEnumerator WaitForSec()
	{
		yield return new WaitForSeconds(PauseTime);
		OnEndVoice();
	}


}
