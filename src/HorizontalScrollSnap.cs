/*
 * Makes a horizontal ScrollRect come to rest with one of its content's children at the view
 * centre, after a drag or on request. Start waits for the end of a frame to record each child's
 * anchored x. Each drag end or ForceSnapToId then starts the Snap coroutine, which waits for a
 * fling to slow below velocityTreshold, picks a child index, raises OnSnapPositionChanged with it
 * and eases the content there over snapTime. _targetID carries a forced index into
 * GetNearestItemPositionID. _isSnapping and _snapEnumerator let a new drag stop a snap that is
 * still running.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class HorizontalScrollSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    private ScrollRect _scrollRect;
    private RectTransform _content;
    
    private bool _isSnapping = false;
    /// <summary>
    /// Anchored x of each content child, filled once by GetButtonPositions; Snap and
    /// GetNearestItemPositionID read it, so they rely on that coroutine having finished.
    /// </summary>
    private float[] _itemPositions;
    private Vector2 _centerPosition = Vector2.zero;
    /// <summary>
    /// -1 means no forced target; any other value is used once by GetNearestItemPositionID and then
    /// reset.
    /// </summary>
    private int _targetID = -1;
    private IEnumerator _snapEnumerator;

    [SerializeField] public ChangeIntEvent OnSnapPositionChanged;
    [Tooltip("The time it takes to snap to a point")] public float snapTime = 0.3f;
    public float velocityTreshold = 300f;
	// Use this for initialization
	void Start () {
	    _scrollRect = GetComponent<ScrollRect>();
        _content = _scrollRect.content;
        StartCoroutine(GetButtonPositions());
	}

    private IEnumerator GetButtonPositions() {
        // Reading at the end of the frame takes the children's positions from a frame that has
        // already been laid out.
        yield return new WaitForEndOfFrame();

        int count = _content.childCount;
        // Half the width of a 1080-tall view at the camera's aspect; at 16:9 that is 1920 / 2 =
        // 960.
        _centerPosition.x = 1080f*Camera.main.aspect/ 2f;
        _itemPositions = new float[count];
        for (int x = 0; x < count; x++) {
            _itemPositions[x] = (_content.GetChild(x) as RectTransform).anchoredPosition.x;
        }


    }


    private IEnumerator Snap()
    {
        _isSnapping = true;
        float _timeToSnap = snapTime;
        // Under ScrollRect inertia a fling keeps moving, and the index is only chosen once the x
        // speed has fallen to velocityTreshold.
        while (Mathf.Abs(_scrollRect.velocity.x) > velocityTreshold) {
            yield return null;
        }

        int id = GetNearestItemPositionID();

        if (OnSnapPositionChanged != null) {
            OnSnapPositionChanged.Invoke(id);
        }

        // Content x that brings the child's x to the view centre: a child at 2000 with centre 960
        // gives -1040.
        float endPosition = _itemPositions[id] * -1f + _centerPosition.x;
        _scrollRect.velocity = Vector2.zero;

        while (_timeToSnap > 0f) {
            _timeToSnap -= Time.deltaTime;
            if (_timeToSnap < 0f) {
                _timeToSnap = 0f;
            }
            // Runs from 0 to 1 as _timeToSnap counts down; the clamp above makes the last step
            // exactly 1, so the content lands on endPosition.
            var progress = 1f-(_timeToSnap/snapTime);

            // Each frame starts from the current x, so the motion eases out rather than running
            // linearly.
            LerpScrollRect(_content.anchoredPosition.x, endPosition, progress);
            // Zeroing velocity every frame keeps ScrollRect inertia from pushing against the lerp.
            _scrollRect.velocity =Vector2.zero;

            yield return null;
        }

        _scrollRect.velocity = Vector2.zero;
        _isSnapping = false;


    }
    
    /// <summary>
    /// A pending forced id wins. Otherwise content past 0 gives index 0, and any other position
    /// picks the child closest to the view centre in content space: content at -1040 with centre
    /// 960 looks for x = 2000. With no children it returns -1.
    /// </summary>
    public int GetNearestItemPositionID() {
        if (_targetID != -1) {
            var returnId = _targetID;
            _targetID = -1;
            return returnId;
        }

        if (_content.anchoredPosition.x > 0f) {
            return 0;
        }

        var currentPositionValue =  Mathf.Abs(_content.anchoredPosition.x) + _centerPosition.x;
        var lastDifference = float.MaxValue;
        var lastIndex = -1;
        for (var x = 0; x < _itemPositions.Length; x++) {
            var difference = GetDifference(currentPositionValue, _itemPositions[x]);
            if (difference < lastDifference) {
                lastDifference = difference;
                lastIndex = x;
            }
        }
        return lastIndex;
    }

    public float GetDifference(float first, float second) {
        return Mathf.Abs(first - second);
    }


    private void LerpScrollRect(float startPosition, float endPosition, float progress) {
        var firstPos = _content.anchoredPosition;
        var endPos = _content.anchoredPosition; ;
        firstPos.x = startPosition;
        endPos.x = endPosition;
        _content.anchoredPosition = Vector2.Lerp(firstPos, endPos, progress);
    }

    /// <summary>
    /// Ignored while a snap runs, so a forced id cannot replace a snap in progress.
    /// </summary>
    public void ForceSnapToId(int id) {
        if (_isSnapping) {
            return;
        }
        _targetID = id;
        _snapEnumerator = Snap();
        StartCoroutine(_snapEnumerator);
    }


    /// <summary>
    /// Stopping the running snap gives control back to the drag; OnEndDrag starts a fresh one.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData) {
        if (_isSnapping) {
            if (_snapEnumerator != null) {
                StopCoroutine(_snapEnumerator);
                _isSnapping = false;
                _snapEnumerator = null;
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData) {
        _snapEnumerator = Snap();

        StartCoroutine(_snapEnumerator);
    }
}

[Serializable]
public class ChangeIntEvent : UnityEvent<int>
{
}
