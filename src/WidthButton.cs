/*
 * Sets the stroke width on release: it highlights itself through the parent HoverManager, stores
 * the width on the current tab and on InkManager, and plays the eraser sound.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class WidthButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    private bool startSelected;
    [SerializeField]
    private float _width;

    [SerializeField]
    private Sprite _selectedSprite;

    private HoverManager _hoverManager;

    private TabSounds tabSounds;
   
    private void Start()
    {
        _hoverManager = GetComponentInParent<HoverManager>();
        
        // A button marked to start selected shows its highlight before any press.
        if(startSelected && _hoverManager != null)
        {
            _hoverManager.Hover(transform, _selectedSprite);
        }
        
        tabSounds = GetComponentInParent<TabSounds>();
    }

    /// <summary>
    /// Needed so that Unity delivers the pointer-up event.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if(_hoverManager != null)
        {
            _hoverManager.Hover(transform, _selectedSprite);
        }

        // Also stored on the tab, so SetTab applies it again when that tab is picked later.
        TabManager.Instance.currentTab.Width = _width;
		InkManager.Instance.Width = _width;
        tabSounds.PlaySound(TabSounds.SoundType.Eraser);
    }
}
