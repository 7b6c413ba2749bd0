/*
 * Colour swatch button. Start caches the Image colour and the parent HoverManager, and applies the
 * hover at once when _startSelected is set. A press passes this transform and colour to
 * HoverManager and switches the Toggle on, but only when a HoverManager was found.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CookieColorButton : MonoBehaviour , IPointerDownHandler, IPointerUpHandler {
    [SerializeField]
    private bool _startSelected = false;

	Color32 _color = new Color32();
	HoverManager _hoverManager;

	void Start() {
		_color = GetComponent<Image>().color;
		_hoverManager = GetComponentInParent<HoverManager>();
        if (_startSelected && _hoverManager != null)
        {
            _hoverManager.Hover(transform, _color);
        }
	}

	public void OnPointerUp (PointerEventData eventData)
	{
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		if (_hoverManager != null) {
			_hoverManager.Hover(transform, _color );
			GetComponent<Toggle>().isOn = true;
		}
	}
}
