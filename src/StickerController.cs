using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A sticker button in the cookie maker's scroll list: pressing it makes a CookieSticker that
/// follows the finger, and a tap tosses it onto the cookie. While the eraser is on, touching a
/// sticker removes it.
/// </summary>
public class StickerController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    public CookieMaker CookieMaker;
    public RectTransform StickerParent;
    public GameObject StickerPrefab;

    private ScrollRect _scrollRect;
    private Sprite _sprite;
    private CookieSticker _sticker;
    private Vector2 _downPosition;
    private bool _released;

    public bool EreserOn {
        get { return CookieMaker.EraseMode; }
    }

    private void Awake() {
        _scrollRect = GetComponentInParent<ScrollRect>();
        _sprite = transform.GetChild(0).GetComponent<Image>().sprite;
    }

    public void OnPointerDown(PointerEventData eventData) {
        _downPosition = eventData.position;
        _released = false;
        StartCoroutine(CreateSticker());
    }

    public void OnPointerUp(PointerEventData eventData) {
        // A drag starting from the button (the list takes it) also sends this; the sticker then
        // keeps following the finger.
        if (eventData.dragging) {
            return;
        }
        _released = true;
        // A tap that did not drag the sticker away tosses it onto the cookie.
        if (_sticker != null && Vector2.Distance(eventData.position, _downPosition) < 50f) {
            _sticker.TossSticker(transform.position);
        }
        _sticker = null;
    }

    private IEnumerator CreateSticker() {
        yield return new WaitForSeconds(0.1f);
        if (Mathf.Abs(_scrollRect.velocity.y) < 100) {
            var sticker = Instantiate(StickerPrefab);
            sticker.transform.SetParent(StickerParent, false);
            sticker.name = _sprite.name;
            _sticker = sticker.GetComponent<CookieSticker>();
            _sticker.SetSticker(_sprite, transform.position, this, _scrollRect);
            _scrollRect.velocity = Vector2.zero;
            if (_released) {
                _sticker.TossSticker(transform.position);
                _sticker = null;
            }
        }
    }
}
