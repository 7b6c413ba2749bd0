/*
 * Animates a page turn. The page is placed under the child Mask, then this object's rotation,
 * position and image width move from start to end values over AnimationTime, each shaped by its
 * own curve. When done it calls back with the page and snaps every value back to its start, ready
 * for the next turn.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PageAnimation : MonoBehaviour
{
    #region Callback
    
    /// <summary>
    /// Receives the page that was tweened, so the caller can reparent it.
    /// </summary>
    public delegate void Callback(GameObject page);

    #endregion

    #region Variables

    [SerializeField] private float AnimationTime;

    [SerializeField] private AnimationCurve _rotationCurve;
    [SerializeField] private AnimationCurve _movementCurve;
    [SerializeField] private AnimationCurve _widthCurve;

    [SerializeField] private RectTransform _imageRect;

    [SerializeField] private Vector3 _startRotation;
    [SerializeField] private Vector3 _endRotation;
    [SerializeField] private Vector3 _startPosition;
    [SerializeField] private Vector3 _endPosition;

    [SerializeField] private float _startWidth;
    [SerializeField] private float _endWidth;

    private Transform _mask;
    #endregion

    #region Methods

    private void Awake()
    {
        _mask = GetComponentInChildren<Mask>().transform;
    }

    public void StartTween(Callback callback, GameObject page)
    {
        page.transform.SetParent(_mask, false);
        StartCoroutine(Tween(callback, page));
    }

    private IEnumerator Tween(Callback callback, GameObject page)
    {
        float timer = 0;
        float progress = 0;

        while (progress < 1)
        {
            timer += Time.deltaTime;

            progress = timer / AnimationTime;
            // Clamped so the last frame lands exactly on the end values and the loop ends.
            if (progress > 1)
            {
                progress = 1;
            }
            var rotateProgress = _rotationCurve.Evaluate(progress);
            var moveProgress = _movementCurve.Evaluate(progress);
            var widthProgress = _widthCurve.Evaluate(progress);

            // Update visuals
            transform.localEulerAngles = Vector3.Lerp(_startRotation, _endRotation, rotateProgress);
            transform.localPosition = Vector3.Lerp(_startPosition, _endPosition, moveProgress);
            // Height is fixed at 1200; only the width follows the curve.
            _imageRect.sizeDelta = new Vector2(Mathf.Lerp(_startWidth, _endWidth, widthProgress), 1200);

            yield return 1;
        }

        // The callback runs before the reset below, while the visuals still sit at their end
        // values.
        callback(page);

        transform.localEulerAngles = _startRotation;
        transform.localPosition = _startPosition;
        _imageRect.sizeDelta = new Vector2(_startWidth, 1200);
    }
    #endregion
}
