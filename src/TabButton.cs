/*
 * A tool tab that is selected by pressing and releasing on it without leaving it. Selection moves
 * the tab's transform to the top of its siblings and plays the tool sound. It also hands the
 * button to TabManager, which applies its brush, width and color and calls SetSprite on every tab.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TabButton : Selectable{
	public Sprite top;
	public Sprite bottom;
	public BrushType brushType;
	public bool setColor;
	public Color32 color;
	/// <summary>
	/// A width of zero leaves the ink width unchanged when this tab is chosen.
	/// </summary>
	public float Width;
	public Transform tab;
	public Image specialImage;
	
	private Image backdrop;
	private bool cancel;
	
	private TabSounds tabSounds;

	protected override void Awake () {
		base.Awake();
		backdrop = GetComponent<Image>();
		tabSounds = GetComponentInParent<TabSounds>();
	}

    public void SetSprite(bool select)
    {
		backdrop.sprite = select? top : bottom;
		// The special image is visible only on the selected tab.
		if(specialImage != null) specialImage.gameObject.SetActive(select);
    }

	public void SetSpecialColor(Color color)
	{
		if(specialImage != null)
		{
			Color newColor = color;
			// Alpha is forced to 1, so a transparent color still shows.
			newColor.a = 1f;
			specialImage.color = newColor;
		}
	}
	
	public override void OnPointerDown(PointerEventData eventData)
	{
		base.OnPointerDown(eventData);
		cancel = false;
	}

	public override void OnPointerUp(PointerEventData eventData)
	{
		base.OnPointerUp(eventData);

		if(!cancel)
		{
			tab.SetAsLastSibling();
			TabManager.Instance.SetTab(this);
			tabSounds.PlaySound(TabSounds.SoundType.Tool);
		}
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		base.OnPointerExit(eventData);
		// Leaving the button before release cancels the selection.
		cancel = true;
	}

}
