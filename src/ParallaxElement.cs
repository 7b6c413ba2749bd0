/*
 * Moves one UI element sideways in proportion to a 0–1 scroll value from the scroller, keeping its
 * y.
 */
using System;
using UnityEngine;

public class ParallaxElement : MonoBehaviour
{
    private RectTransform _rectTransform;
    private Vector2 _originalPosition;
    private float _originalWidth = 5400f;
    private float _rectWidth = 0f;
    private Vector2 _canvasSize;

    [Range(0,1),Tooltip("The intensity of the scrolling of this element")]
    public float intensity = 1f;

    private void Awake() {
        _rectTransform = GetComponent<RectTransform>();
        _originalPosition = _rectTransform.anchoredPosition;
        _rectWidth = _originalWidth;
        _canvasSize = new Vector2(1080f*Camera.main.aspect, 1080f);
    }


    public void Change(float value) {
        Vector2 position = _rectTransform.anchoredPosition;
        // The shift is the width beyond the canvas times value and intensity: with width 5400,
        // canvas 1920, value 0.5 and intensity 1, x moves 1740 left of its start.
        position.x = _originalPosition.x + -(_rectWidth - _canvasSize.x) * value  * intensity;
        _rectTransform.anchoredPosition = position;
    }

    /// <summary>
    /// Halving the width shrinks the shift for every later Change.
    /// </summary>
    public void LockAtHalf() {
        _rectWidth = _originalWidth/2f;
    }
}
