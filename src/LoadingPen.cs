/*
 * Each frame, sets a bar's width from AppController's load progress at a fixed height of 100, e.g.
 * progress 0.5 gives 151.5 of a full 303; it starts at zero width.
 */
using UnityEngine;

public class LoadingPen : MonoBehaviour
{
    #region Instance variables

    private RectTransform _rectTransform;
    private Vector2 _size = new Vector2(303, 100);
    private Vector2 _currentSize = new Vector2(0, 100);

    #endregion

    #region MonoBehaviour

    private void Start()
    {
        _rectTransform = (RectTransform)transform;
        _rectTransform.sizeDelta = _currentSize;
    }

    private void Update()
    {
        _currentSize.x = _size.x * AppController.Instance.LoadProgress;
        _rectTransform.sizeDelta = _currentSize;
    }

    #endregion
}
