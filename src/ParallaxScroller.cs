/*
 * Each LateUpdate turns the tracked rect's x into a 0–1 scroll fraction and hands it to every
 * ParallaxElement under this object. The range is the width of _targetSize beyond the canvas,
 * which starts at _startBase. RemoveSpace shrinks that range, and LockAtHalf passes through to the
 * elements.
 */
using UnityEngine;

public class ParallaxScroller : MonoBehaviour
{
    [SerializeField] private RectTransform _targetRect;

    private Vector2 _canvasSize;
    private Vector2 _targetSize;
    private RectTransform _canvasRect;
    private float _canvasWidth;
    private float _startBase = 4150f;
    private ParallaxElement[] _parallaxItems;

    private void Awake() {
        _canvasSize = new Vector2(1080f * Camera.main.aspect, 1080f);
        _targetSize = new Vector2(_startBase + _canvasSize.x, 1080f);
        _parallaxItems = GetComponentsInChildren<ParallaxElement>();
        for (int x=0;x<_parallaxItems.Length;x++) {
            _parallaxItems.Initialize();
        }
    }

    private void LateUpdate() {

        // Clamped between 0 and minus the overflow, then negated: with overflow 4150 and x =
        // -2075, the value is 0.5.
        float targetX = Mathf.Min(0f,_targetRect.anchoredPosition.x);
        targetX = Mathf.Max(targetX,(_targetSize.x - _canvasSize.x)*-1f);
        targetX *= -1f;
        var overflow = _targetSize.x - _canvasSize.x;
        float value = targetX / overflow;
        for (int x=0;x<_parallaxItems.Length;x++ ){
            _parallaxItems[x].Change(value);  
        }
    }

    /// <summary>
    /// Shrinking the target width reduces the overflow, so the same x gives a larger fraction.
    /// </summary>
    public void RemoveSpace(float value) {
        _targetSize.x -= value;
    }

    public void LockAtHalf() {
        for (int x = 0; x < _parallaxItems.Length; x++) {
            _parallaxItems[x].LockAtHalf();
        }
    }

}
