/*
 * Moves its camera straight up at a constant speed while moving is on. Init must be called first,
 * because it captures the camera, the starting speed and the position that Reset returns to. Speed
 * increases add to the velocity and are not undone by Reset; Stop and Continue only toggle motion.
 */
using UnityEngine;

public class TreeFinaleCamera : MonoBehaviour
{
    // is moving?
    private bool _isMoving = false;
    // velocity
    private float _velocity = 0.0f;

    // camera
    private Camera _camera;
    public Camera Camera
    {
        get { return _camera; }
    }

    public Vector3 _originalPos;

    public void Init(float initSpeed)
    {
        _camera = GetComponent<Camera>();
        _velocity = initSpeed;
        _originalPos = transform.position;
    }

    public void IncreaseSpeed(float speed)
    {
        _velocity += speed;
    }

    public void Continue()
    {
        _isMoving = true;
    }

    public void Stop()
    {
        _isMoving = false;
    }

    public void Reset()
    {
        transform.position = _originalPos;
        _isMoving = false;
    }

    void Update()
    {
        if (!_isMoving) return;
        // move up the camera
        transform.position += Vector3.up * _velocity * Time.deltaTime;
    }
}
