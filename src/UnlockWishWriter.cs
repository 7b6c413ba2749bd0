/*
 * Runs an unlock screen through three states: Initialize while Vuforia starts, Progress while
 * scanning for any tracked target, and Found once one is seen. In Found, the success scene loads
 * when the animator reaches its Done state. SetState keeps the two panels matched to the state, so
 * Found hides both. While scanning, troubleshooting clips play on a timer. Pausing turns the torch
 * off, and resuming restores continuous autofocus.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using Vuforia;

[RequireComponent(typeof(AudioSource))]
public class UnlockWishWriter : MonoBehaviour
{
	private enum State
	{
		Initialize,
		Progress,
		Found
	}

	private enum Facing
	{
		Front,
		Rear
	}

	[SerializeField]
	private GameObject _initializePanel;
	
	[SerializeField]
	private GameObject _progressPanel;
	
	[SerializeField]
	private UnlockAnimationController _animation;
	
	[SerializeField]
	private Animator _animator;

	/// <summary>
	/// Seconds between troubleshooting clips; the first clip plays only after one full wait.
	/// </summary>
	[SerializeField]
	private float _troubleshootDelay = 20f;
	
	[SerializeField]
	private AudioClip[] _troubleshootClips;
	
	private State _state;
	
	private AudioSource _audioSource;
	
	private float[] _trackingValues;

	private Facing _facing = Facing.Rear;

	private StateManager _stateManager;
	
	private bool _flashMode;

	private void Awake()
	{
		_trackingValues = new float[7];
		_audioSource = GetComponent<AudioSource>();
		SetState(State.Initialize);
	}

	private IEnumerator Start()
	{
		AppController.Instance.Analytics.LogEvent(new EventHitBuilder().SetEventCategory("WishWriter").SetEventAction("Yes"));
		VuforiaBehaviour.Instance.RegisterOnPauseCallback(OnPaused);
		_stateManager = TrackerManager.Instance.GetStateManager();
		VuforiaBehaviour.Instance.enabled = true;
		// Polls once per frame until Vuforia reports it is initialised, and only then sets the
		// focus mode and starts scanning.
		while (!VuforiaManager.Instance.Initialized)
		{
			yield return null;
		}
		CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
		SetState(State.Progress);
		StartCoroutine(DoPlayTroubleshootingInstructions());
	}

	private void OnPaused(bool paused)
	{
		if (!paused)
		{
			CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
		}
		else
		{
			// Pausing also clears the stored flag, so a later toggle turns the torch back on.
			SetFlashMode(false);
		}
	}

	private void Update()
	{
		switch (_state)
		{
		case State.Progress:
			if (!VuforiaManager.Instance.Initialized)
			{
				break;
			}
			// Any active trackable counts as found, whichever target it is.
			var lastActiveTrackers = _stateManager.GetActiveTrackableBehaviours().ToList();
			if (lastActiveTrackers.Count > 0)
			{
				AppController.Instance.Analytics.LogEvent(new EventHitBuilder().SetEventCategory("UnlockApp").SetEventAction("UnlockWithWishWriter"));
				_animation.StartAnimation();
				// Leaving Progress stops detection, so the unlock is logged and the animation
				// started only once.
				SetState(State.Found);
			}
			break;
		case State.Found:
			if (_animator.GetCurrentAnimatorStateInfo(0).IsName("Done") && !_animator.IsInTransition(0))
			{
				// The state is not changed here, so this runs again on every later frame the
				// condition still holds.
				AppController.Instance.LoadScene("UnlockWishWriterSuccess");
			}
			break;
		}
	}

	public void SwitchCamera()
	{
		// Facing starts as Rear, so the first call switches to the front camera.
		_facing = (_facing == Facing.Front ? Facing.Rear : Facing.Front);
		CameraDevice.Instance.Stop();
		CameraDevice.Instance.Deinit();
		CameraDevice.Instance.Init(_facing == Facing.Front ? CameraDevice.CameraDirection.CAMERA_FRONT : CameraDevice.CameraDirection.CAMERA_BACK);
		CameraDevice.Instance.Start();
	}
	
	private void SetState(State state)
	{
		_initializePanel.SetActive(state == State.Initialize);
		_progressPanel.SetActive(state == State.Progress);
		_state = state;
	}

	/// <summary>
	/// Plays one clip every _troubleshootDelay seconds while still searching, starting at a random
	/// clip and cycling, e.g. with 3 clips starting at 2: 2, 0, 1, 2. The state is checked again
	/// after each wait, so no clip plays once the target is found.
	/// </summary>
	private IEnumerator DoPlayTroubleshootingInstructions()
	{
		int idx = Random.Range(0, _troubleshootClips.Length);
		while (_state == State.Progress)
		{
			yield return new WaitForSeconds(_troubleshootDelay);
			if (_state != State.Progress)
			{
				yield break;
			}
			_audioSource.clip = _troubleshootClips[idx];
			_audioSource.Play();
			idx = (idx + 1) % _troubleshootClips.Length;
		}
	}

	public void ToggleFlash()
	{
		SetFlashMode(!_flashMode);
	}

	public void SetFlashMode(bool mode)
	{
		// This flag is what ToggleFlash flips, and it records the last requested mode.
		_flashMode = mode;
		CameraDevice.Instance.SetFlashTorchMode(_flashMode);
	}
}
