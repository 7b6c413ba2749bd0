/*
 * On release, it moves the shared highlight onto this button in its configured colour. It sets the
 * TabManager's brush when a TabManager exists, switches the ink manager to this brush and plays
 * the ink sound. A start-selected button takes the highlight at start.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InkButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    [SerializeField]
	private bool _startSelected;

    [SerializeField]
    private BrushType _brushType;
    
	[SerializeField]
	private Color32 _color;

	protected HoverManager hoverManager;
    private TabSounds _tabSounds;

    void Start()
    {
        hoverManager = GetComponentInParent<HoverManager>();

        if (_startSelected && hoverManager != null)
            hoverManager.Hover(transform, _color);

        _tabSounds = GetComponentInParent<TabSounds>();
    }

	public void OnPointerUp(PointerEventData eventData)
    {
        if (hoverManager != null)
            hoverManager.Hover(this.transform, _color);

        if (TabManager.Instance)
            TabManager.Instance.Brush = _brushType;
        
        // Unlike the tab brush, the ink switch and the sound run even when there is no TabManager.
        InkManager.Instance.SetInk(_brushType);
        _tabSounds.PlaySound(TabSounds.SoundType.Ink);
	}

    public void OnPointerDown(PointerEventData eventData)
    {
	}
}
