/*
 * On release, it moves the shared hover highlight onto this button, tinted with the button's image
 * colour. When a TabManager exists, it also sets that colour and plays the colour sound. A
 * start-selected button takes the highlight at start.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HoverColorButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    [SerializeField]
	private bool _startSelected;
	
	private Color32 _color;
    private HoverManager _hoverManager;
    private TabSounds _tabSounds;

    void Start()
    {
        // The colour is read once at start, so later changes to the image tint are not picked up.
        _color = GetComponent<Image>().color;
        _hoverManager = GetComponentInParent<HoverManager>();

        if(_startSelected && _hoverManager != null)
            _hoverManager.Hover(transform, _color);

        _tabSounds = GetComponentInParent<TabSounds>();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (_hoverManager != null)
            _hoverManager.Hover(this.transform, _color);

        if (TabManager.Instance)
        {
            TabManager.Instance.SetColor(_color);
            _tabSounds.PlaySound(TabSounds.SoundType.Color);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
	}
}
