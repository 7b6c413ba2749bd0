/*
 * Runs the cookie decorating game: it switches between drawing, erasing, cutter and item modes and
 * copies the ColorSelector's colour and brush size into the InkManager. Each mode method compares
 * the requested brush with _currentBrush and does nothing on a repeat. The drawing and item
 * switches apply their effects through a 0.1 s coroutine. _items holds the placed item buttons:
 * drawing disables them, item mode enables them, erasing destroys the one under the pointer, and
 * Restart clears them together with the ink and stickers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class CookieMaker : AGame
{
	public const string TAG_CookieAsset = "CookieAsset";
	public const string TAG_CookieItemButton = "Cookie Item Button";
    

    public SpriteRenderer CookieBounds { get; set; }
    public GameObject CookieHeroPanel;
	public Camera UiCamera;
	public InkManager InkManager;
	public BrushType BrushType;
	public ColorSelector ColorSelector;
	public ItemSubMenuManager ItemSubMenu;
	public float DefaultWidth;
	public RectTransform StickerParent;
	public Toggle CutterToggle;
    public LineRecorder LineRecord;
	/// <summary>
	/// Brush number of the active mode: 2 is the cutter, 3 item mode and 4 the eraser. Because it
	/// starts at 3, a first ActivateItemMode call returns at once.
	/// </summary>
	int _currentBrush = 3;
	bool _eraseMode = false;

	GameObject _cookieAssetToDrag;
	Color[] _candyTexturePixels;

	public bool EraseMode {get{return _eraseMode;}}

	readonly List<Button> _items = new List<Button>();

	bool _drawingMode = false;

	void Start () {
        // Must be true before ActivateDrawMode runs, or that call returns before drawing is turned
        // on.
        ToggleValue = true;
		ActivateDrawMode((int)BrushType);
		InputManager.GetTap(0).Init(0);
    }

	void Update () {
        // While the cutter toggle is on, no dragging, erasing or eraser sound is processed.
        if (CutterToggle.isOn)
            return;
        ProcessTouch ();
		ProcessMouse ();
	}

    public void Restart()
    {
        InkManager.ClearAll();
        // Destroys each item's object, then empties the _items list.
        for (int i = 0; i < _items.Count; ++i)
            Destroy(_items[i].gameObject);
        _items.Clear();
        foreach (Transform sticker in StickerParent)
            Destroy(sticker.gameObject);
    }

    /// <summary>
    /// Gate read by ActivateDrawMode and ActivateItemMode; while it is false they record the new
    /// brush but change no mode.
    /// </summary>
    public bool ToggleValue { get; set; }

    public void ActivateDrawMode (int brushType) 
	{
        // This runs before the repeat check, so LineRecord follows the cutter toggle on every
        // call, even when the brush is unchanged.
        LineRecord.canDraw = !CutterToggle.isOn;
		if(_currentBrush == brushType){
			return;
		}
		_currentBrush = brushType;
		SFXManager.CallOnLifeLoosed (this);
		if(!ToggleValue){
			return;
		}
		
		_drawingMode = true;
		_eraseMode = false;
		// Brush 4 is the eraser: drawing still turns on, and UpdateDrag also destroys items under
		// the pointer.
		if(brushType == 4){
			_eraseMode = true;
		}
		StartCoroutine(ActivateDrawModeDel(brushType));
	}

	public void StopEraserSound(){
		SFXManager.CallSoundFadeOut (this, 0);
		_eraseMode = false;
	}


	/// <summary>
	/// After 0.1 s, turns ink drawing on with the chosen ink and disables the item menu and every
	/// placed item. Width is BrushSize / 100, so a size of 40 gives 0.4.
	/// </summary>
	public IEnumerator ActivateDrawModeDel(int brushType){
		yield return new WaitForSeconds(0.1f);
		InkManager.Color = ColorSelector.Color;
		InkManager.Width = ColorSelector.BrushSize / 100f; 
		if(ItemSubMenu != null) {
			ItemSubMenu.SetButtonsEnabled (false);
		}
		InkManager.DrawingEnabled = true;
		InkManager.SetInk ((BrushType)brushType);
		// Colour and width are set again after the ink type changes.
		InkManager.Width = ColorSelector.BrushSize / 100f;
		InkManager.Color = ColorSelector.Color;
		for(int i =0; i < _items.Count; i++)
		{
			_items[i].enabled = false;
		}
		yield return null;
	}

	/// <summary>
	/// Only records brush 2 and clears the drawing and erase flags; ink drawing and items are left
	/// as they are.
	/// </summary>
	public void ActivateCutterMode () {
		if (_currentBrush == 2)
			return;
		_currentBrush = 2;
		_drawingMode = false;
		_eraseMode = false;
	}

	public void ActivateItemMode () {
		if(_currentBrush == 3){
			return;
		}		
		_currentBrush = 3;
		if(!ToggleValue){
			return;
		}	
		_drawingMode = false;
		_eraseMode = false;
		StartCoroutine(ActivateItemModeWait());
	}

	/// <summary>
	/// After 0.1 s, stops ink drawing and re-enables every placed item button.
	/// </summary>
	public IEnumerator ActivateItemModeWait(){
		yield return new WaitForSeconds(0.1f);
		InkManager.DrawingEnabled = false;
		for(int i =0; i < _items.Count; i++)
		{
			_items[i].enabled = true;
		}
	}

	public void OnChangeColor () {
		InkManager.Color = ColorSelector.Color;
		InkManager.Width = ColorSelector.BrushSize / 100f;
		SFXManager.CallOnStackedBall (this);
	}

	public void OnEraserWidthChanged () {
		InkManager.Instance.Width = ColorSelector.BrushSize/100f;
    }

    /// <summary>
    /// Returns a random point inside the current cookie's sprite bounds, at bounds.min.z, in
    /// main-camera screen coordinates; CookieBounds must already be set.
    /// </summary>
    private Vector3 GetItemScreenPosition()
    {
        var x = UnityEngine.Random.Range(CookieBounds.bounds.min.x, CookieBounds.bounds.max.x);
        var y = UnityEngine.Random.Range(CookieBounds.bounds.min.y, CookieBounds.bounds.max.y);
        return Camera.main.WorldToScreenPoint(new Vector3(x,y, CookieBounds.bounds.min.z));
    }
    /// <summary>
    /// t grows by 3 per second, so the move takes about a third of a second. The last position set
    /// uses a t at or below 1, so obj can stop just short of dest.
    /// </summary>
    private IEnumerator MovingItem(Transform obj, Vector3 origin, Vector3 dest)
    {
        var t = 0f;
        while (t <= 1f)
        {
            obj.position = Vector3.Lerp(origin, dest, t);
            t += Time.deltaTime * 3f;
            yield return null;
        }
    }
    IEnumerator SetDrawMode () {
		yield return new WaitForSeconds(0.1f);
		ActivateDrawMode ((int)BrushType);
	}

	/// <summary>
	/// A began touch starts a drag and the looped eraser sound, an ended touch ends the drag and
	/// fades the sound, and any other phase updates the drag.
	/// </summary>
	void ProcessTouch () {
		for (int i = 0; i < Input.touchCount; i++) {
			if (Input.GetTouch (i).phase == TouchPhase.Began) {
				if (_cookieAssetToDrag == null) {
					BeginDrag ();
				}
				if(_eraseMode) {
					SFXManager.CallPlayLoopedSound(this, 0);
				}
			} else if (Input.GetTouch (i).phase == TouchPhase.Ended || Input.touchCount == 0) {
				if (_cookieAssetToDrag != null) {
					EndDrag ();
				}
				if(_eraseMode) {
					SFXManager.CallSoundFadeOut(this, 0);
				}
			} else {
				UpdateDrag ();
			}
		}
	}

	/// <summary>
	/// Release is checked separately, so a press and release in the same frame run both the begin
	/// and end branches.
	/// </summary>
	void ProcessMouse () {
	
		if (Input.GetMouseButtonDown (0)) {
			if (_cookieAssetToDrag == null) {
				BeginDrag ();
			}
			if (_eraseMode) {
				SFXManager.CallPlayLoopedSound (this, 0);
			}
		} else if (Input.GetMouseButton (0)) {
			UpdateDrag ();
		}
		if (Input.GetMouseButtonUp (0)) {
			if (_cookieAssetToDrag != null) {
				EndDrag ();
			}
			if (_eraseMode) {
				SFXManager.CallSoundFadeOut (this, 0);
			}
		}
	}

	/// <summary>
	/// Builds world rectangles from corner 0 (bottom-left) and corner 2 (top-right) of the panel
	/// and the dragged asset. When they do not overlap, the asset is destroyed and dropped from
	/// _items.
	/// </summary>
	void EndDrag () {
		RectTransform parentRectTransform = CookieHeroPanel.GetComponent<RectTransform>();
		RectTransform childRectTransform = _cookieAssetToDrag.GetComponent<RectTransform>();

		Vector3[] parentCorners = new Vector3[4];
		Vector3[] childCorners = new Vector3[4];

		parentRectTransform.GetWorldCorners(parentCorners);
		childRectTransform.GetWorldCorners(childCorners);

		Rect parent = new Rect(parentCorners[0].x, parentCorners[0].y, parentCorners[2].x-parentCorners[0].x, parentCorners[2].y-parentCorners[0].y);
		Rect child  = new Rect (childCorners[0].x, childCorners[0].y, childCorners[2].x - childCorners[0].x, childCorners[2].y - childCorners[0].y);
		
		if (!parent.Overlaps (child)) {
			_items.Remove (_cookieAssetToDrag.GetComponent<Button>());
			Destroy (_cookieAssetToDrag);
		}
		_cookieAssetToDrag = null;
	}

	/// <summary>
	/// In erase mode, the first item whose world rectangle contains the pointer, edges included, is
	/// destroyed. The break stops the loop after that, so each call erases at most one item.
	/// </summary>
	void UpdateDrag () {
		if (_cookieAssetToDrag != null) {
			_cookieAssetToDrag.transform.position = InputManager.GetTap (0).position;
		}
		if (_eraseMode) {
			Vector3 pos = InputManager.GetTap (0).position;
			for (int i = 0; i < _items.Count; i++) {
				RectTransform parentRectTransform = _items[i].GetComponent<RectTransform>();
				Vector3[] parentCorners = new Vector3[4];
				parentRectTransform.GetWorldCorners (parentCorners);

				if (pos.x < parentCorners[0].x || pos.x > parentCorners[2].x || pos.y < parentCorners[0].y || pos.y > parentCorners[2].y) {
					continue;
				}
				
				Destroy (_items [i].gameObject);
				_items.RemoveAt (i);
				break;
			}
		}
	}

	void BeginDrag () {
		if(CutterToggle.isOn){
			_drawingMode = false;
		}
		if (_drawingMode) {
			_cookieAssetToDrag = null;
		}
	}

	/// <summary>
	/// Blends compositeImage over baseImage with its bottom-left at (cx, cy) and returns the pixels
	/// row by row. Each channel is (1 - a) * base + a * top, and alpha is the larger of the two; a
	/// top red of 1 at a = 0.25 over a base red of 0.2 gives 0.4.
	/// </summary>
	Color[] CompositeAlphaImage (Texture2D baseImage, Texture2D compositeImage, int cx, int cy) {
		Color[] resultColors = new Color[compositeImage.width * compositeImage.height];
		int currentPixels = 0;
		for (int y = 0; y < compositeImage.height; y++) {
			for (int x = 0; x < compositeImage.width; x++) {
				Color topColor = compositeImage.GetPixel (x, y);
				Color baseColor = baseImage.GetPixel (cx + x, cy + y);
				var alpha = topColor.a;
				var r = (1.0f - alpha) * baseColor.r + (alpha) * topColor.r;
				var g = (1.0f - alpha) * baseColor.g + (alpha) * topColor.g;
				var b = (1.0f - alpha) * baseColor.b + (alpha) * topColor.b;
				var a = Mathf.Max (alpha, baseColor.a);
				resultColors [currentPixels] = new Color (r, g, b, a);
				currentPixels++;
			}
		}
		return resultColors;
	}
}
