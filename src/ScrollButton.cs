/*
 * Keeps the handle and paper sprites in step with the attached Scrollbar. Values under 0.5 show
 * the down sprites, and 0.5 or more show the up sprites. The listener is added on enable and
 * removed on disable, and sprites change only when the value changes, not on enable. On release,
 * the ink is set to none and then to the current tab's brush.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    [SerializeField]
    private Image handle;
    [SerializeField]
    private Sprite handleUpSprite;
    [SerializeField]
    private Sprite handleDownSprite;
    [SerializeField]
    private Image paper;
    [SerializeField]
    private Sprite paperUpSprite;
    [SerializeField]
    private Sprite paperDownSprite;

    private Scrollbar _scrollbar;

    void Awake() {
		_scrollbar = GetComponent<Scrollbar>();
	}

	void OnEnable () {
		_scrollbar.onValueChanged.AddListener(OnValueChanged);
	}

	void OnDisable () {
		_scrollbar.onValueChanged.RemoveListener(OnValueChanged);
	}

	void OnValueChanged (float value) {
		if(value < 0.5f) {
			handle.sprite = handleDownSprite;
			paper.sprite = paperDownSprite;
		} else {
			handle.sprite = handleUpSprite;
			paper.sprite = paperUpSprite;
		}
	}

	public void OnPointerUp (PointerEventData eventData) {
        InkManager.Instance.SetInk(BrushType.none);
        InkManager.Instance.SetInk(TabManager.Instance.currentTab.brushType);
	}

	public void OnPointerDown (PointerEventData eventData) {
	}
}
