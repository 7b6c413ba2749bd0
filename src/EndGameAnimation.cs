/*
 * Runs an end-of-game sequence over a stacked snowman. Init reads the stacker's snowman position,
 * scale and snowball lists, and when there are more recorded positions than live snowballs it
 * starts LerpToBottom. Each frame that coroutine calls CheckBalls, which uses Exchange to freeze
 * existing snowballs and move them onto the lower recorded positions as those come on screen. Once
 * every position is filled, it waits for the camera to return near its start height and then
 * raises OnDone and OnComplete. A second path, CheckStart with InitBalls and UpdateBalls, spawns a
 * pooled line of prefab balls and scrolls them toward a target, recycling balls that pass it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class EndGameAnimation : MonoBehaviour {
	
	public int ballCount;
	public bool start;
	public GameObject[] ballPrefabs;
	public float ballSize;
	public Camera ballCam;
	[HideInInspector]
	public Vector3 ballSpawnPosition;
	public Transform ballTargetPosition;
	public Transform lastBallPosition;
	public int ballPoolSize;
	private List<GameObject> balls;
	private Vector3 targetDirection;
	/// <summary>
	/// Counts balls placed on the line so far, both the initial pool and each recycled respawn; it
	/// is compared with ballCount to decide when to stop.
	/// </summary>
	private int shownBalls;

	private List<Vector3> _positions;
	private List<Vector3> _scales;
	private List<GameObject> _snowballs;
	/// <summary>
	/// _currentIndexTake counts exchanges and picks the live snowball to reuse next;
	/// _currentIndexPut is the next recorded position to fill, walking down to -1.
	/// </summary>
	private int _currentIndexTake;
	private int _currentIndexPut;
	private SnowmanStacker _stacker;
	private float _dY;

	public event Action OnDone = () => { };
	public UnityEvent OnComplete;

	public float TransitionTime = 2f;
	public float panSpeed = 1f;

	private Vector3 _cameraStartPosition;

	private Transform _camera;
	private void Start() {
		_camera = ballCam.transform;
		// Init reads _camera, so Start must have run before Init is called.
		_cameraStartPosition = _camera.position;
	}

	public void Init(int ballCount, SnowmanStacker stacker, float dy) {
		_stacker = stacker;
		_dY = dy;

		this._positions = stacker.snowman.SnowballPosition;
		this._scales = stacker.snowman.SnowBallScales;
		this._snowballs = stacker.snowman.snowballs;

		// For example, 12 recorded positions and 5 live snowballs give 7, so positions 7 down to 0
		// are filled later.
		_currentIndexPut = _positions.Count - _snowballs.Count;
		_currentIndexTake = 0;

		if (_currentIndexPut <= 0) {
			OnDone();
			return;
		}

		this.ballCount = ballCount;
		start = true;
		StartCoroutine(LerpToBottom(_camera.position));
	}

	/// <summary>
	/// Stacks of 7 positions or fewer replay no balls; they only wait for the camera, then raise
	/// OnDone and OnComplete.
	/// </summary>
	private IEnumerator LerpToBottom(Vector3 targetPosition) {
		if (_positions.Count <= 7) _currentIndexPut = -1;
		while (true) {
			if (_currentIndexPut < 0) {
				if ((_camera.position.y <= _cameraStartPosition.y + 0.1f)) {
					OnDone();
					
					if(OnComplete != null)
						OnComplete.Invoke();
					
					yield break;
				}
			}
			else
				CheckBalls();
			
			yield return 0;
		}
	}


	private void CheckBalls() {
		while (true) {
			if (_currentIndexPut < 0)
				break;

			Vector3 pos = _positions[_currentIndexPut];
			pos.y += 2f * _dY;

			// Each position is tested two _dY above its stored height and counts as visible once
			// its screen y exceeds 2 pixels; every position that became visible this frame is
			// placed, stopping at the first that has not.
			if (_stacker.cam.Camera.WorldToScreenPoint(pos).y > 2f && Exchange()) continue;

			break;
		}
	}

	private bool Exchange() {
		if (_currentIndexPut < 0) {
			_currentIndexPut = 0;
			return false;
		}

		// Takes live snowballs from the end of the list and wraps around: with 5 snowballs, take
		// counts 0 to 5 give indices 4, 3, 2, 1, 0, 4, so an object is moved again once take
		// passes the count.
		int index = _snowballs.Count - 1 - (_currentIndexTake % _snowballs.Count);

		// Stop disables the ball's update logic and its JellySprite, so it stays where it is
		// placed.
		_snowballs[index].GetComponent<Snowball>().Stop();

		_snowballs[index].transform.position = _positions[_currentIndexPut];
		_snowballs[index].transform.localScale = _scales[_currentIndexPut];

		_currentIndexPut--;
		_currentIndexTake++;

		return true;
	}

	private void UpdateBalls() {
		if (ShowMoreBalls() || !IsLastBallAtOrigin()) {
			var offset = targetDirection * panSpeed * Time.deltaTime;
			// The respawn point is one ballSize behind where the last ball ends up this frame; it
			// is read before any ball is removed.
			var spawnPosition = balls.Last().transform.position + offset - targetDirection * ballSize;
			var ballsCopy = balls.ToArray();
			var newBalls = new List<GameObject>();
			for (int i = 0; i < ballsCopy.Length; i++) {
				GameObject ball = ballsCopy[i];
				var position = ball.transform.position;
				position += offset;
				// A non-positive dot product means the moved position has reached or passed the
				// target along the travel direction.
				if (Vector3.Dot(ballTargetPosition.position - position, targetDirection) <= 0) {
					balls.Remove(ball);

					if (shownBalls < ballCount) {
						ball.transform.position = spawnPosition;
						spawnPosition -= targetDirection * ballSize;
						newBalls.Add(ball);
						shownBalls++;
					}
				} else {
					ball.transform.position = position;
				}
			}

			balls.AddRange(newBalls);
		} else {
			OnDone();
		}
	}

	private bool IsLastBallAtOrigin() {
		// True once the last ball has moved beyond lastBallPosition along the travel direction.
		return Vector3.Dot(lastBallPosition.position - balls.Last().transform.position, targetDirection) < 0;
	}

	private bool ShowMoreBalls() {
		return shownBalls < ballCount;
	}

	private void CheckStart() {
		if (start) {
			start = false;

			targetDirection = (ballTargetPosition.position - ballSpawnPosition).normalized;
			InitBalls();
		}
	}

	private void InitBalls() {
		// Example: ballCount 10 and ballPoolSize 4 create 4 balls spaced ballSize apart behind the
		// spawn point; the other 6 appear by recycling in UpdateBalls.
		int startCount = ballCount < ballPoolSize ? ballCount : ballPoolSize;
		shownBalls = startCount;
		balls = new List<GameObject>(startCount);
		for (int i = 0; i < startCount; i++) {
			Vector3 position = ballSpawnPosition;
			position -= targetDirection * (float)i * ballSize;
			GameObject ball = Instantiate(GetRandomPrefab(), position, Quaternion.identity) as GameObject;
			balls.Add(ball);
		}
	}

	private GameObject GetRandomPrefab() {
		return ballPrefabs[UnityEngine.Random.Range(0, ballPrefabs.Length)];
	}
}
