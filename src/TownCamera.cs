/*
 * Drives an orthographic 2D town camera: a one-finger drag pans it, release flings it with
 * decaying inertia, short taps hit colliders on the input mask, two-finger pinches zoom, and
 * coroutines fly it between points. Update reads touches unless a coroutine has set _disabled,
 * while LateUpdate refreshes the view extents and clamps the position every frame, so scripted
 * moves also stay inside _cameraBounds. Drag state (_fingerId, _startPosition, camera_position,
 * _isSingleTouch) is set by PressDown and cleared by PressUp, MoveCamera or PinchZoom.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class TownCamera : MonoBehaviour
{
    [Tooltip("The bounds in which the camera should be constrained")]
    [SerializeField]
    private Vector2 _cameraBounds = new Vector2(12, 12);

    [SerializeField]
    [Tooltip("The layers that recieve input")]
    private LayerMask _inputMask;

    private Transform _transform;
    private Camera _camera;

    /// <summary>
    /// -1 means no finger owns the drag; otherwise the id passed to PressDown (0 for the mouse).
    /// </summary>
    private int _fingerId = -1;

    #region Tap Settings

    [Header("Tap Settings")]
    [SerializeField]
    [Tooltip("The max time of a tap")]
    private float _tapTime = 0.7f;

    [SerializeField]
    [Tooltip("The max offset a tap can have")]
    private float _tapOffset = 8.0f;

    #endregion

    #region Zoom Settings

    [Header("Zoom Settings")]
    private float _zoomSpeed = 0.1f;

    [SerializeField]
    private float _minZoom = 7;

    /// <summary>
    /// CheckForMaxZoom lowers this at Start so the view cannot outgrow _cameraBounds.
    /// </summary>
    [SerializeField]
    private float _maxZoom = 10;

    #endregion

    #region Scroll Settings

    [Header("Scroll Settings")]
    [Tooltip("The slowdown of the acceleration of the camera")]
    [Range(0.0f, 1.0f)]
    [SerializeField]
    private float _inertia = 0.8f;

    [Tooltip("The speed of the camera movement from one game to another")]
    [SerializeField]
    private AnimationCurve _transitionSpeed = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

    [SerializeField]
    private AnimationCurve _zoomCurve = new AnimationCurve(new Keyframe(0, 7), new Keyframe(0.5f, 10), new Keyframe(1f, 7));

    [SerializeField]
    private AnimationCurve _newZoomCurve = new AnimationCurve(new Keyframe(0, 7.8f), new Keyframe(0.5f, 9f), new Keyframe(1f, 7.8f));

    #endregion

    /// <summary>
    /// Camera position at the latest drag frame; with _velocity it yields the fling on release.
    /// </summary>
    private Vector3 _lastPosition = Vector3.zero;
    private Vector3 _velocity = Vector3.zero;
    /// <summary>
    /// Fling step still to apply; SlowDown subtracts it from the position each frame while it
    /// decays.
    /// </summary>
    private Vector3 _acceleration = Vector3.zero;

    private Vector2 _min;
    private Vector2 _max;

    /// <summary>
    /// Half-height and half-width of the view in world units, cached from orthographicSize by
    /// ChangeCameraSize.
    /// </summary>
    private float _verticalExtent;
    private float _horizontalExtent;

    private Vector3 _startPosition;
    /// <summary>
    /// Camera position at drag start; MoveCamera offsets from this anchor rather than from the
    /// previous frame.
    /// </summary>
    private Vector3 camera_position;
    private Vector3 current_position;

    private float _tapTimer;

    private bool _isSingleTouch;
    /// <summary>
    /// True while a coroutine runs; Update then skips input and inertia.
    /// </summary>
    private bool _disabled;

    private void Awake()
    {
        _transform = this.transform;
        _camera = this.GetComponent<Camera>();
    }

    // Use this for initialization
    private void Start()
    {
        // Normalises pinch speed to screen width: at 1280 px the default 0.1 becomes 0.05, at 640
        // px it stays 0.1, so a pinch across the same fraction of the screen zooms about equally.
        _zoomSpeed *= 1280f / Screen.width / 2f;

        CheckForMaxZoom();
        // Extents must exist before the first LateUpdate clamp.
        ChangeCameraSize();
    }

    // Update is called once per frame
    private void Update()
    {
        if (_disabled)
        {
            return;
        }

        UpdateTouch();
        // Inertia only runs while no finger is dragging, so a new press halts the glide.
        if (!_isSingleTouch)
            SlowDown();
    }

    private void LateUpdate()
    {
        // _verticalExtent equals orthographicSize as of the last ChangeCameraSize, so a mismatch
        // means pinch or a coroutine changed the zoom and _min/_max must be recomputed before
        // clamping.
        if (_camera.orthographicSize != _verticalExtent)
        {
            ChangeCameraSize();
        }
        // Not gated by _disabled, so coroutine moves are clamped too.
        ClampCameraPosition();
    }

    public void MoveToPoint(float waitTime, Vector3 to)
    {
        // Goes through LerpToPoint with a fixed 0.5 s pause at the midpoint.
        StartCoroutine(LerpToPoint(waitTime, 0.5f, GetPointInBounds(to)));
    }

    public void SetToPoint(Vector3 point)
    {
        _transform.position = GetPointInBounds(point);
    }

    public void MoveFromToPoint(Vector3 from, Vector3 to, float waitTime, float midWaitTime)
    {
        // Teleports to the clamped start; LerpToPoint then moves toward the origin and on to the
        // target.
        _transform.position = GetPointInBounds(from);
        StartCoroutine(LerpToPoint(waitTime, midWaitTime, GetPointInBounds(to)));
    }

    public void MoveCameraFromToPoint(Vector3 from, Vector3 to, float waitTime, float moveTime = 2f)
    {
        _transform.position = GetPointInBounds(from);
        StartCoroutine(LerpToPosition(waitTime, moveTime, GetPointInBounds(to)));
    }

    public void Zoom(float waitTime, float zoomTime, float toZoom)
    {
        // AutoZoom clamps toZoom to the zoom limits.
        StartCoroutine(AutoZoom(waitTime, zoomTime, toZoom));
    }

    public void SetPosition(Vector3 point)
    {
        // Not clamped here; the next LateUpdate clamps it.
        point.z = -10;
        _transform.position = point;
    }

    private Vector3 GetPointInBounds(Vector3 point)
    {
        point.z = -10;
        // Same limits as _min/_max, computed from the current extents: with bounds 12 wide and
        // half-width 4, x is held to -2..2.
        point.x = Mathf.Clamp(point.x, -_cameraBounds.x / 2.0f + _horizontalExtent, _cameraBounds.x / 2.0f - _horizontalExtent);
        point.y = Mathf.Clamp(point.y, -_cameraBounds.y / 2.0f + _verticalExtent, _cameraBounds.y / 2.0f - _verticalExtent);
        return point;
    }

    /// <summary>
    /// Caps _maxZoom so the full view fits: e.g. bounds 30 by 20 and aspect 16:9 give a half-height
    /// cap of 10, then 15 / 1.78 ≈ 8.4 for the width.
    /// </summary>
    private void CheckForMaxZoom()
    {
        if (_maxZoom > _cameraBounds.y / 2.0f)
            _maxZoom = _cameraBounds.y / 2.0f;

        if (_maxZoom * _camera.aspect > _cameraBounds.x / 2.0f)
            _maxZoom = _cameraBounds.x / 2.0f / _camera.aspect;
    }

    /// <summary>
    /// PressUp sets _acceleration to minus the last drag step, so subtracting it continues the drag
    /// direction. With inertia 0.8 and a last step of +0.5 x the camera moves +0.4, +0.32, +0.256
    /// ... for seven frames, then the step drops under 0.1 and is zeroed; the decay is per frame,
    /// not per second.
    /// </summary>
    private void SlowDown()
    {
        if (_acceleration == Vector3.zero)
            return;

        _acceleration *= _inertia;

        if (Mathf.Abs(_acceleration.magnitude) < 0.1)
        {
            _acceleration = Vector3.zero;
        }

        _transform.position = _transform.position - _acceleration;
    }

    //Input Part
    private void UpdateMouse()
    {
        MousePress();
        // Scroll wheel uses 80 times the pinch factor; scrolling up shrinks orthographicSize,
        // zooming in.
        _camera.orthographicSize -= Input.GetAxis("Mouse ScrollWheel") * (_zoomSpeed * 80);
        ClampZoom();
    }

    /// <summary>
    /// Exactly one touch drags or taps, exactly two pinch; any other count is ignored.
    /// </summary>
    private void UpdateTouch()
    {
        if (Input.touchCount == 1)
            TouchPress();

        if (Input.touchCount == 2)
            PinchZoom();
    }

    private void MousePress()
    {
        // Mirrors TouchPress with finger id 0: press starts a drag unless over UI, hold drags,
        // release may tap.
        if (Input.GetMouseButtonDown((int)MouseButton.LeftMouse))
        {
            if (!EventSystem.current.IsPointerOverGameObject())
            {
                PressDown(Input.mousePosition, 0);
            }
        }
        else if (Input.GetMouseButton((int)MouseButton.LeftMouse))
        {
            if (_isSingleTouch)
            {
                MoveCamera(Input.mousePosition, 0);
            }
        }
        else if (Input.GetMouseButtonUp((int)MouseButton.LeftMouse))
        {
            if (!EventSystem.current.IsPointerOverGameObject())
            {
                PressUp(Input.mousePosition);
            }
            _isSingleTouch = false;
            _fingerId = -1;
        }
    }

    private void TouchPress()
    {
        if (Input.GetTouch(0).phase == TouchPhase.Began)
        {
            // A press that begins over a UI element starts neither a drag nor a tap.
            if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
            {
                PressDown(Input.GetTouch(0).position, Input.GetTouch(0).fingerId);
            }
        }
        else if (Input.GetTouch(0).phase == TouchPhase.Moved)
        {
            if (_isSingleTouch)
            {
                MoveCamera(Input.GetTouch(0).position, Input.GetTouch(0).fingerId);
            }
        }
        else if (Input.GetTouch(0).phase == TouchPhase.Ended)
        {
            if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
            {
                // Only a drag that started off-UI can end as a tap or fling.
                if (_isSingleTouch)
                {
                    PressUp(Input.GetTouch(0).position);
                }
            }
            // Reset even when released over UI, so the next press starts clean.
            _isSingleTouch = false;
            _fingerId = -1;
        }
    }

    /// <summary>
    /// Anchors a drag; _velocity is zeroed so a press released without movement produces no fling.
    /// </summary>
    private void PressDown(Vector2 touchPosition, int fingerId)
    {
        _isSingleTouch = true;
        _fingerId = fingerId;

        _startPosition = touchPosition;

        camera_position = _lastPosition = _transform.position;

        _tapTimer = Time.timeSinceLevelLoad;

        _velocity = Vector3.zero;
    }

    private void PressUp(Vector2 touchPosition)
    {
        Vector3 pokePoint = _camera.ScreenToWorldPoint(touchPosition);
        Vector2 pokePoint2D = new Vector2(pokePoint.x, pokePoint.y);

        _isSingleTouch = false;
        _fingerId = -1;

        // Tap test: a release 0.3 s and 5 px from the press is a tap; 12 px away or after 0.8 s
        // falls through to the fling below, as does a tap that hits no collider.
        if ((Time.timeSinceLevelLoad - _tapTimer) < _tapTime && Vector2.Distance(_startPosition, touchPosition) < _tapOffset)
        {
            // Collider under the point on _inputMask; a TownGame handler takes precedence over an
            // Animator.
            Collider2D active_collider = Physics2D.OverlapPoint(pokePoint2D, _inputMask);
            if (active_collider != null)
            {
                TownGame game = active_collider.GetComponent<TownGame>();
                if (game != null)
                {
                    game.OnTouchUp();
                }
                else
                {
                    Animator anim = active_collider.GetComponent<Animator>();
                    if (anim != null)
                    {
                        anim.SetTrigger("Run");
                    }
                }

                // A handled tap also stops any glide.
                _acceleration = Vector3.zero;
                return;
            }
        }

        // dv is movement since the last drag frame, normally zero, so the fling step becomes minus
        // the last drag step.
        Vector3 newPos = _transform.position;
        Vector3 dv = newPos - _lastPosition;
        _acceleration = dv - _velocity;
    }

    private void MoveCamera(Vector3 pos, int fingerId)
    {
        // Only the finger that started the drag moves the camera; any other cancels the drag.
        if (_fingerId == fingerId)
        {
            current_position = pos;

            // Both screen points get the same z, so that term cancels in the difference.
            current_position.z = _startPosition.z = camera_position.y;

            Vector3 MoveVector = _camera.ScreenToWorldPoint(current_position) - _camera.ScreenToWorldPoint(_startPosition);
            // Negated so the world follows the finger: dragging right moves the camera left.
            MoveVector = MoveVector * -1;

            // Each frame's result depends only on the anchor and the current finger position.
            Vector3 newCamPos = camera_position + MoveVector;

            _transform.position = newCamPos;
        }
        else
        {
            _isSingleTouch = false;
            _fingerId = -1;
        }

        Vector3 newPos = _transform.position;
        _velocity = newPos - _lastPosition;
        _lastPosition = newPos;
    }

    private void PinchZoom()
    {
        // A second finger ends any drag, so the camera doesn't pan while pinching.
        if (_isSingleTouch)
        {
            _isSingleTouch = false;
        }

        Touch touch1 = Input.GetTouch(0);
        Touch touch2 = Input.GetTouch(1);
        Vector2 touch1last = touch1.position - touch1.deltaPosition;
        Vector2 touch2last = touch2.position - touch2.deltaPosition;
        float touchDelta = (touch1last - touch2last).magnitude;
        float touch = (touch1.position - touch2.position).magnitude;
        // Finger spread last frame minus now: spreading from 300 to 340 px gives -40, and with
        // _zoomSpeed 0.05 orthographicSize drops by 2, zooming in.
        float zoom = touchDelta - touch;

        _camera.orthographicSize += zoom * _zoomSpeed;

        ClampZoom();
    }

    private void ClampCameraPosition()
    {
        Vector3 clampedPosition = _transform.position;
        // If the view is wider than the bounds, _min.x exceeds _max.x, so the axis is centred at 0
        // instead.
        clampedPosition.x = _horizontalExtent > _cameraBounds.x / 2.0f ? 0.0f : Mathf.Clamp(clampedPosition.x, _min.x, _max.x);
        clampedPosition.y = _verticalExtent > _cameraBounds.y / 2.0f ? 0.0f : Mathf.Clamp(clampedPosition.y, _min.y, _max.y);
        clampedPosition.z = -10;
        _transform.position = clampedPosition;
    }

    private void ClampZoom()
    {
        _camera.orthographicSize = Mathf.Clamp(_camera.orthographicSize, _minZoom, _maxZoom);
    }

    /// <summary>
    /// Example: bounds 12 by 12, size 4, aspect 1.5 give half-height 4, half-width 6, x range 0..0
    /// and y range -2..2.
    /// </summary>
    private void ChangeCameraSize()
    {
        _verticalExtent = _camera.orthographicSize;
        _horizontalExtent = _verticalExtent * _camera.aspect;
        _min.x = -_cameraBounds.x / 2.0f + _horizontalExtent;
        _max.x = _cameraBounds.x / 2.0f - _horizontalExtent;
        _min.y = -_cameraBounds.y / 2.0f + _verticalExtent;
        _max.y = _cameraBounds.y / 2.0f - _verticalExtent;
    }

    #region Coroutines

    /// <summary>
    /// Input stays off through the wait and the tween; the target is clamped first, so a request
    /// above _maxZoom ends there. Linear over zoomTime, then snapped to the exact target.
    /// </summary>
    private IEnumerator AutoZoom(float waitTime, float zoomTime, float toZoom)
    {
        _disabled = true;
        yield return new WaitForSeconds(waitTime);
        float timer = 0.0f;
        float progress = 0.0f;
        float startZoom = _camera.orthographicSize;
        toZoom = Mathf.Clamp(toZoom, _minZoom, _maxZoom);
        while (timer < zoomTime)
        {
            timer += Time.deltaTime;
            progress = Mathf.Clamp01(timer / zoomTime);
            _camera.orthographicSize = Mathf.Lerp(startZoom, toZoom, progress);
            yield return 0;
        }

        _camera.orthographicSize = toZoom;

        _disabled = false;
    }

    /// <summary>
    /// After waitTime, pans with _transitionSpeed easing while the size follows _newZoomCurve;
    /// progress is clamped, so the last frame lands on 'to' when the curve ends at 1. Size then
    /// resets to _minZoom.
    /// </summary>
    private IEnumerator LerpToPosition(float waitTime, float movetime, Vector3 to)
    {
        _disabled = true;
        yield return new WaitForSeconds(waitTime);
        float timer = 0.0f;
        float progress = 0.0f;

        Vector3 from = _transform.position;
        from.z = -10;
        to.z = -10;

        float zoom = _minZoom;

        while (timer < movetime)
        {
            timer += Time.deltaTime;

            progress = Mathf.Clamp01(timer / movetime);
            float curve = _transitionSpeed.Evaluate(progress);
            Vector3 pos = Vector3.Lerp(from, to, curve);
            _transform.position = pos;

            zoom = _newZoomCurve.Evaluate(progress);

            _camera.orthographicSize = zoom;

            yield return 0;
        }

        _camera.orthographicSize = _minZoom;

        _disabled = false;
    }

    /// <summary>
    /// Two legs of a fixed 2 s: from the start toward the world origin, then after midWaitTime out
    /// to 'to' by running the timer back down, so progress 0 maps to 'to'. Both legs read
    /// _zoomCurve, so the default curve rises and falls on each leg; the size ends at _minZoom.
    /// </summary>
    private IEnumerator LerpToPoint(float waitTime, float midWaitTime, Vector3 to)
    {
        _disabled = true;
        yield return new WaitForSeconds(waitTime);
        float time = 2.0f;

        float timer = 0.0f;
        float progress = 0.0f;

        Vector3 from = _transform.position;
        from.z = -10;
        to.z = -10;

        Vector3 center = new Vector3(0, 0, -10);

        float zoom = _minZoom;

        while (timer < time)
        {
            timer += Time.deltaTime;

            progress = timer / time;
            float curve = _transitionSpeed.Evaluate(progress);
            Vector3 pos = Vector3.Lerp(from, center, curve);
            _transform.position = pos;

            zoom = _zoomCurve.Evaluate(progress);

            _camera.orthographicSize = zoom;

            yield return null;
        }

        yield return new WaitForSeconds(midWaitTime);

        while (timer > 0.0f)
        {
            timer -= Time.deltaTime;

            progress = timer / time;
            float curve = _transitionSpeed.Evaluate(progress);
            Vector3 pos = Vector3.Lerp(to, center, curve);
            _transform.position = pos;

            zoom = _zoomCurve.Evaluate(progress);

            _camera.orthographicSize = zoom;

            yield return null;
        }

        _camera.orthographicSize = _minZoom;

        _disabled = false;
    }

    #endregion Coroutines

    #region Gizmos

    /// <summary>
    /// Editor aid: red outlines the current view 10 units in front of the camera, green the
    /// _cameraBounds rectangle.
    /// </summary>
    private void OnDrawGizmos()
    {
        var cam = GetComponent<Camera>();
        if (cam == null)
            return;
        var topLeft = cam.ViewportToWorldPoint(new Vector3(0, 1, 10));
        var topRight = cam.ViewportToWorldPoint(new Vector3(1, 1, 10));
        var bottomLeft = cam.ViewportToWorldPoint(new Vector3(0, 0, 10));
        var bottomRight = cam.ViewportToWorldPoint(new Vector3(1, 0, 10));

        Gizmos.color = Color.red;

        Gizmos.DrawLine(topLeft, topRight);
        Gizmos.DrawLine(topRight, bottomRight);
        Gizmos.DrawLine(bottomRight, bottomLeft);
        Gizmos.DrawLine(bottomLeft, topLeft);

        var topLeftBound = new Vector3(-_cameraBounds.x / 2.0f, _cameraBounds.y / 2.0f, 10);
        var topRightBound = new Vector3(_cameraBounds.x / 2.0f, _cameraBounds.y / 2.0f, 10);
        var bottomLeftBound = new Vector3(-_cameraBounds.x / 2.0f, -_cameraBounds.y / 2.0f, 10);
        var bottomRightBound = new Vector3(_cameraBounds.x / 2.0f, -_cameraBounds.y / 2.0f, 10);

        Gizmos.color = Color.green;

        Gizmos.DrawLine(topLeftBound, topRightBound);
        Gizmos.DrawLine(topRightBound, bottomRightBound);
        Gizmos.DrawLine(bottomRightBound, bottomLeftBound);
        Gizmos.DrawLine(bottomLeftBound, topLeftBound);
    }

    #endregion Gizmos
}
