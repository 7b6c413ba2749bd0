/*
 * Controls one pooled snowflake. Its Rigidbody2D, transform and child MeshRenderers are cached
 * once, by Awake or by Create. Create pushes the flake with a force and torque, scales it in over
 * 0.3 seconds, and checks every half second until it drops below y -10, then returns it to its
 * FlakeManager. Static flakes instead start kinematic with a random spin until Fall releases them.
 */
using System;
using System.Collections;
using UnityEngine;

public class Flake : MonoBehaviour
{
    [SerializeField]
    private bool _isStaticFlake;


    private bool _hasInitialized;
    private Rigidbody2D _rigidbody2D;
    private Transform _transform;
    private WaitForSeconds _wait;
    private FlakeManager _flakeManager;
    private MeshRenderer[] _spriteParts;

    private void Awake()
    {
        Init();
    }

    private void Start()
    {
        if (!_isStaticFlake)
        {
            return;
        }
        // A kinematic body ignores gravity and forces, so the flake stays in place while its
        // angular velocity still spins it.
        _rigidbody2D.isKinematic = true;
        _rigidbody2D.angularVelocity = UnityEngine.Random.Range(-35f, 35f);
    }

    private void OnDisable()
    {
        // Stops the return check and the scale-in when the pool deactivates the flake; Create
        // starts fresh ones on reuse.
        StopAllCoroutines();
    }

    public void Init()
    {
        if (_hasInitialized)
        {
            return;
        }

        _hasInitialized = true;
        _rigidbody2D = GetComponent<Rigidbody2D>();
        _transform = transform;
        _wait = new WaitForSeconds(0.5f);
        _spriteParts = GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < _spriteParts.Length; i++)
        {
            _spriteParts[i].sortingOrder = 20;
        }
    }

    public void Create(FlakeManager flakeManager, Vector3 force, float size)
    {
        Init();
        _flakeManager = flakeManager;

        _rigidbody2D.isKinematic = false;
        _rigidbody2D.AddForce(force);
        // The force's x component doubles as the torque, so sideways throws also spin, and harder
        // throws spin faster.
        _rigidbody2D.AddTorque(force.x);
        StartCoroutine(CheckForReturn());
        StartCoroutine(ScaleShow(Vector3.one * size));
    }

    public void Fall()
    {
        _rigidbody2D.isKinematic = false;
    }

    private void PoolBack()
    {
        _flakeManager.PoolBack(gameObject);
    }

    private IEnumerator CheckForReturn()
    {
        while (_transform.position.y > -10)
        {
            yield return _wait;
        }

        PoolBack();
    }

    private IEnumerator ScaleShow(Vector3 endSize)
    {
        float showTime = 0.3f;
        float timer = 0;

        var c = Color.white;
        c.a = 0;

        while (timer < showTime)
        {
            timer += Time.deltaTime;
            _transform.localScale = Vector3.Lerp(Vector3.zero, endSize, timer/showTime);

            yield return 0;
        }
    }
}
