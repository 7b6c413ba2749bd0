using UnityEngine;

/// <summary>
/// The sled racer's main camera. The racer sends it messages: StartZoomFollowing(sled) makes it
/// follow the sled and zoom in, StopZoomFollowing leaves it where it is, and ResetZoomFast puts it
/// back on its starting view at once.
/// </summary>
[RequireComponent(typeof(Camera))]
public class SledCamera : MonoBehaviour
{
    [Tooltip("The orthographic size while following the sled")]
    public float FollowSize = 5;

    [Tooltip("Where the camera looks relative to the sled")]
    public Vector2 FollowOffset;

    [Tooltip("How fast the camera catches up with the sled")]
    public float FollowSpeed = 4;

    [Tooltip("How fast the camera zooms to FollowSize")]
    public float ZoomSpeed = 2;

    private Camera _camera;
    private Transform _target;
    private bool _isFollowing;
    private Vector3 _startPosition;
    private float _startSize;

    /// <summary>
    /// The view at Awake is the one ResetZoomFast returns to.
    /// </summary>
    private void Awake()
    {
        _camera = GetComponent<Camera>();
        _startPosition = transform.position;
        _startSize = _camera.orthographicSize;
    }

    /// <summary>
    /// Runs after the sled has moved for the frame, so the view does not lag one frame behind.
    /// </summary>
    private void LateUpdate()
    {
        if (!_isFollowing || _target == null)
            return;

        Vector3 goal = _target.position + (Vector3)FollowOffset;
        // The camera keeps its own depth.
        goal.z = transform.position.z;

        transform.position = Vector3.Lerp(transform.position, goal, FollowSpeed * Time.deltaTime);
        _camera.orthographicSize = Mathf.Lerp(_camera.orthographicSize, FollowSize, ZoomSpeed * Time.deltaTime);
    }

    private void StartZoomFollowing(Transform target)
    {
        _target = target;
        _isFollowing = true;
    }

    /// <summary>
    /// The camera stays on its current position and zoom.
    /// </summary>
    private void StopZoomFollowing()
    {
        _isFollowing = false;
    }

    /// <summary>
    /// Jumps back to the starting view; following, if on, carries on from there.
    /// </summary>
    private void ResetZoomFast()
    {
        transform.position = _startPosition;
        _camera.orthographicSize = _startSize;
    }
}
