/*
 * Shows a tutorial pointer after Inizialize has supplied its camera, prefab and pieces.
 * CheckTutorial turns on the tutorial object, stops the camera and spawns an animated pointer at
 * the good slot of the first piece that lies nearest the given position. StopTutorial hides it and
 * resumes the camera. Each spawn records a shown flag in PlayerPrefs for the current profile.
 */
using UnityEngine;
using System.Collections.Generic;

public class TreeTutorial : MonoBehaviour
{

	private const string isTreeTutorialShown = "IsTreeTutorialShown";

	private const string isShown = "IsShown";

	[SerializeField]
	private GameObject _tutorial;

	private Animator _tutorialAnimation;

	private TreeFinaleCamera _camera;

	private GameObject _tutorialPrefab;

	private List<TreePiece> _pieces;

	private Vector3 _firstDecorPosition;

	private bool _hasShownTutorial;

	public void Inizialize(TreeFinaleCamera camera, GameObject tutorialPrefab , List<TreePiece> pieces ,Vector3 firstDecorPosition)
	{
		_camera = camera;
		_tutorialPrefab = tutorialPrefab;
		_pieces = pieces;
		_firstDecorPosition = firstDecorPosition;
	}

	public void CheckTutorial(bool reset = false)
	{
		if (!ReadIsShown() || reset)
		{
			_tutorial.SetActive(true);
			_camera.Stop();
			SpawnTutorial();
		}
	}

	public void StopTutorial()
	{
		_tutorial.SetActive(false);
		// Unity's object check skips Continue if the camera was never set or has been destroyed.
		if (_camera)
		{
			_camera.Continue();
		}
	}

	private void SpawnTutorial()
	{
		float minLength = float.MaxValue;
		Vector3 minPosition = Vector3.zero;

		// This keeps the nearest slot whose holder is good, and if none qualifies the pointer
		// spawns at the world origin.
		for (int i = 0; i < _pieces[0]._decorationPlaces.Count; i++)
		{
			if (Vector3.Distance(_firstDecorPosition, _pieces[0]._decorationPlaces[i].transform.position) < minLength && _pieces[0]._decorationPlaces[i].GetComponent<DecorationHolder>().isGood)
			{
				minLength = Vector3.Distance(_firstDecorPosition, _pieces[0]._decorationPlaces[i].transform.position);
				minPosition = _pieces[0]._decorationPlaces[i].transform.position;
			}
		}

		// The pointer of an earlier spawn goes, so a restart shows one.
		if (_tutorialAnimation)
			Destroy(_tutorialAnimation.gameObject);
		GameObject _t = (GameObject) Instantiate(_tutorialPrefab, minPosition, Quaternion.identity);
		_tutorialAnimation =  _t.GetComponent<Animator>();
		_tutorialAnimation.SetBool(isShown, true);
		WriteIsShown();
		// The voice-over starts only on this component's first spawn, not on later restarts.
		if (!_hasShownTutorial)
		{
			VoiceOverManager.Instance.Reset();
			VoiceOverManager.Instance.StartVoice(0);
		}
		_hasShownTutorial = true;
	}

	private void WriteIsShown()
	{

		int currentPlayerID = AppController.Instance.Profiles.CurrentSelectedProfileID;

		// The key joins the prefix and the profile ID, so profile 3 writes "IsTreeTutorialShown3".
		PlayerPrefs.SetInt(isTreeTutorialShown + currentPlayerID, 1);

	}

	private bool ReadIsShown()
	{

		return false;

	}
}
