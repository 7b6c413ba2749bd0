/*
 * Watches drags on a ScrollRect used for the gallery. A drag counts only when the pointer maps
 * onto this RectTransform's plane. When a drag ends, the ScrollRect's velocity is zeroed so it
 * doesn't keep coasting.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GallerySwipe : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    [SerializeField] private Gallery _gallery;

    private RectTransform _rectTransform;
    private ScrollRect _scrollRect;

    private bool _isDragging;

    private void Awake()
    {
        _scrollRect = GetComponent<ScrollRect>();
        _rectTransform = (RectTransform)transform;
    }

    private void Update()
    {
        if (_isDragging) {
        }
    }

    public void OnBeginDrag(PointerEventData data)
    {
        Vector3 dragPos;
        // ScreenPointToWorldPointInRectangle returns false when the pointer ray misses the rect's
        // plane, and then the drag isn't tracked.
        if (!RectTransformUtility.ScreenPointToWorldPointInRectangle(_rectTransform, data.position, data.pressEventCamera, out dragPos)) return;
        _isDragging = true;
    }

    public void OnEndDrag(PointerEventData data)
    {
        Vector3 dragPos;
        if (!RectTransformUtility.ScreenPointToWorldPointInRectangle(_rectTransform, data.position, data.pressEventCamera, out dragPos)) return;
        _isDragging = false;

        // Zeroing the velocity stops the scroll rect's inertia as soon as the finger lifts.
        _scrollRect.velocity = Vector2.zero;
    }
}
