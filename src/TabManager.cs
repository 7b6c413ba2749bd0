/*
 * Holds the selected TabButton and keeps InkManager's brush, width and color in step with it.
 * Instance is set in Start and cleared on destroy, so it is null before Start has run.
 */
using UnityEngine;

public class TabManager : MonoBehaviour {
	public TabButton currentTab;

	[SerializeField]
	private EraserSFX _eraserSound;

	private static TabManager instance;
	public static TabManager Instance{get { return instance; }}
	
	private TabButton[] buttonList;
	private TabSounds tabSounds;
	
	// Use this for initialization
	void Start () {
		instance = this;
		// Collected once, so tabs added later are not highlighted by SetTab.
		buttonList = GetComponentsInChildren<TabButton>();
		InkManager.Instance.SetInk(currentTab.brushType);
		InkManager.Instance.Color = currentTab.color;
	}

	void OnDestroy()
	{
		instance = null;
	}

	public void SetTab(TabButton button)
	{
		currentTab = button;
		InkManager.Instance.SetInk(button.brushType);

		if(_eraserSound)
		{
			_eraserSound.SetInk(button.brushType);
		}

		// A width of 0 or setColor set to false keeps the current ink value.
		if(button.Width != 0) InkManager.Instance.Width = button.Width;
		if(button.setColor) InkManager.Instance.Color = button.color;
		foreach(TabButton btn in buttonList)
			btn.SetSprite(btn == button ? true : false);
	}

	public BrushType Brush
	{
		get
		{
			return currentTab.brushType;
		}
		// Changes only the tab's stored brush; InkManager is not updated here.
		set
		{
			currentTab.brushType = value;
		}
	}

	/// <summary>
	/// Writes the color to the tab, the ink and the tab's special image, so reselecting the tab
	/// brings it back when setColor is on.
	/// </summary>
	public void SetColor(Color c)
	{
		currentTab.color = c;
		InkManager.Instance.Color = c;
		currentTab.SetSpecialColor(c);
	}
}
