/*
 * Follows the first touch in world space and plays a particle trail and a sound while it is down.
 * At random intervals from _spawnTime, it asks FlakeManager for a flake pushed by the movement
 * since the last spawn. Enabling it releases the static flakes, and OnFirstTouch fires only on the
 * first touch.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class FlakeMaker : MonoBehaviour
{
    [SerializeField]
    private FlakeManager _flakeManager;

    [SerializeField]
    private MinMaxValue _spawnTime;
	[SerializeField]
	private ParticleSystem _particleSystem;
    [SerializeField]
    private Flake[] _staticFlakes;
    [SerializeField]
    private AudioSource _magicSound;
    [Space(10)]
    public UnityEvent OnFirstTouch;

    private bool _hasFiredFirstTouch;

    private Camera _camera;
    private Transform _transform;
    private float _timer;
    private Vector3 _oldPosition = Vector3.zero;
    private Vector3 _oldSpawnPosition = Vector3.zero;

    private void Awake()
    {
        _camera = Camera.main;
        _transform = transform;
        _particleSystem.Stop();
    }

    private void OnEnable()
    {
        for (int i = 0; i < _staticFlakes.Length; i++)
        {
            _staticFlakes[i].Fall();
        }
    }

	// Update is called once per frame
	void Update ()
	{
	    if (Input.touchCount <= 0)
	    {
	        return;
	    }
	    if (Input.GetTouch(0).phase == TouchPhase.Began)
	    {
	        BeginTrail(Input.GetTouch(0).position);
	    }
        else if (Input.GetTouch(0).phase == TouchPhase.Canceled || Input.GetTouch(0).phase == TouchPhase.Ended)
        {
            EndTrail(Input.GetTouch(0).position);
	    }
	    else
	    {
	        UpdateTrail(Input.GetTouch(0).position);
	    }
	}
    
    void BeginTrail(Vector3 screenPosition)
    {
        if (!_hasFiredFirstTouch && OnFirstTouch != null)
        {
            _hasFiredFirstTouch = true;
            OnFirstTouch.Invoke();
        }
        _magicSound.Play();
        _oldPosition = _camera.ScreenToWorldPoint(screenPosition);
        _transform.position = _oldPosition;
        _particleSystem.Play();
        _timer = _spawnTime.RandomValue();
    }

    void EndTrail(Vector3 screenPosition)
    {
        _transform.position = _camera.ScreenToWorldPoint(screenPosition);
        _magicSound.Stop();
        _particleSystem.Stop();
    }

    void UpdateTrail(Vector3 screenPosition)
    {
        _transform.position = _camera.ScreenToWorldPoint(screenPosition);
        _timer -= Time.deltaTime;
        if (_timer <= 0)
        {
            // If the touch has moved 0.05 units or less since the last spawn, no flake is made and
            // the timer stays expired. The spawn then happens on the first later frame with enough
            // movement.
            if (Vector3.Distance(_oldSpawnPosition, _transform.position) <= 0.05f)
            {
                return;
            }
            // The offset is old minus new position, the reverse of the movement, and SpawnFlake
            // negates it again.
            SpawnFlake(_oldPosition - _transform.position);
            _oldPosition = _transform.position;
            _oldSpawnPosition = _oldPosition;
            _timer = _spawnTime.RandomValue();
        }
    }

    void SpawnFlake(Vector3 change)
    {
        var flakeScale = UnityEngine.Random.Range(0.5f, 2f);
        var forceDirection = change;
        // Example: moving 1 unit right and 0.5 down gives a change of (-1, 0.5). Multiplying by
        // -20 gives (20, -10), and x stays inside the ±50 clamp. The y value becomes 10 and then
        // 15, so the force is (20, 15) and never points downward.
        forceDirection *= -20;
        forceDirection.x = Mathf.Clamp(forceDirection.x, -50, 50);
        forceDirection.y = Mathf.Abs(forceDirection.y);
        forceDirection.y = forceDirection.y * 1.5f;
        _flakeManager.CreateSnowFlake(_transform.position, forceDirection, flakeScale);
    }

}
