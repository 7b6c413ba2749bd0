/*
 * Sticker image that follows the pointer from its first press and fades in as it moves away from
 * where it was made. While held, pulling it up or down near its start, or letting go before it has
 * moved 80 units right, destroys it and lets the ScrollRect scroll again. Later drags keep the
 * grab offset. TossSticker instead flies it to a random spot in its parent. With the controller's
 * eraser on, a click or hover destroys it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CookieSticker : MonoBehaviour, 
	IEventSystemHandler,
	IBeginDragHandler,
	IDragHandler,
	IEndDragHandler,
	IPointerClickHandler,
	IPointerEnterHandler
{
	private RectTransform _rectTransform;
	private Vector2 _startPosition;
	private Image _image;
	private float _fadeDistance = 150f;
	private StickerController _stickerController;
	private IEnumerator _fadeAlpha;
	Color _imagecolor;
	Vector3 _dragOffset;

	/// <summary>
	/// Must run before the other members are used, since it sets the RectTransform, Image and
	/// controller they read. Starts fully transparent and starts both the fade and the first-drag
	/// follow.
	/// </summary>
	public void SetSticker(Sprite sprite, Vector3 position, StickerController stickerController, ScrollRect scrollRect) {
		_stickerController = stickerController;
		_rectTransform = GetComponent<RectTransform> ();
		_rectTransform.position = position;
		_startPosition = position;
		_image = GetComponent<Image> ();
		_imagecolor = new Color (1f, 1f, 1f, 0f);
		_image.sprite = sprite;
		_image.SetNativeSize ();
		_fadeAlpha = FadeAlpha ();
		StartCoroutine (_fadeAlpha);
		firstDrag = true;
		_moveSticker = MoveSticker (scrollRect);
		StartCoroutine (_moveSticker);
	}

	/// <summary>
	/// Ends the first-drag follow and moves the sticker to a random point kept 300 units inside
	/// each edge of the parent rect.
	/// </summary>
	public void TossSticker (Vector3 fromPosition) {
		StopCoroutine (_moveSticker);
		_moveSticker = null;
		var rect = (transform.parent as RectTransform).rect;
		var toPos = new Vector3(Random.Range(rect.xMin+300, rect.xMax-300), Random.Range(rect.yMin+300, rect.yMax-300));
		StartCoroutine (Toss (_rectTransform.localPosition, toPos));
	}
	
	private bool firstDrag;
	IEnumerator _moveSticker;
	/// <summary>
	/// _dragOffset is still zero here, so the sticker centres on the pointer. Moving more than 50
	/// right of the start turns vertical scrolling off; up to 50 right with over 50 of vertical
	/// travel counts as a scroll and destroys the sticker.
	/// </summary>
	IEnumerator MoveSticker (ScrollRect scrollRect) {
		Vector3 pos = Input.touchCount > 0 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
		transform.position = pos - _dragOffset;
		while (firstDrag) {
			if (Input.touchCount == 0 && !Input.GetMouseButton (0)) {
				firstDrag = false;
				scrollRect.vertical = true;
				if (transform.position.x < _startPosition.x + 80) {
					Destroy (this.gameObject);
				}
			} else {
				pos = Input.touchCount > 0 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
				transform.position = pos - _dragOffset;
				if (transform.position.x < _startPosition.x + 50) {
					if (Mathf.Abs (transform.position.y - _startPosition.y) > 50) {
						scrollRect.vertical = true;
						Destroy (this.gameObject);
					}
				} else {
					scrollRect.vertical = false;
				}
			}
			yield return null;
		}
		_moveSticker = null;
	}

	/// <summary>
	/// Alpha is distance / 150, so 75 units from the start gives 0.5. Once 150 is reached, alpha is
	/// set to exactly 1 and the fade stops.
	/// </summary>
	IEnumerator FadeAlpha () {
		var distance = 0f;
		while (distance < _fadeDistance) {
			distance = Vector3.Distance(_startPosition,_rectTransform.position);
			_imagecolor.a = distance / _fadeDistance;
			_image.color = _imagecolor;
			yield return null;
		}
		
		_imagecolor.a = 1f;
		_image.color = _imagecolor;
	}

	/// <summary>
	/// Vector3.Lerp clamps t at 1, so the frame where the timer passes 0.2 s lands exactly on
	/// toPos.
	/// </summary>
	IEnumerator Toss (Vector3 fromPos, Vector3 toPos) {
		var timer = 0f;
		var movetime = 0.2f;
		while (timer < movetime) {
			timer += Time.deltaTime;
			_rectTransform.localPosition = Vector3.Lerp (fromPos, toPos, timer/movetime);
			yield return null;
		}
	}

	#region IBeginDragHandler implementation
	
	/// <summary>
	/// Stores the offset from the grab point so later drags keep that point under the pointer; the
	/// sibling move draws the sticker above the others.
	/// </summary>
	public void OnBeginDrag (PointerEventData data)
	{
		Vector3 globalMousePos;
		if (RectTransformUtility.ScreenPointToWorldPointInRectangle(_rectTransform, data.position, data.pressEventCamera, out globalMousePos))
		{
			_dragOffset = _rectTransform.position - globalMousePos;
		}
		transform.SetAsLastSibling ();
	}
	
	#endregion
	#region IDragHandler implementation
	
	public void OnDrag (PointerEventData data)
	{
		Vector3 globalMousePos;
		if (RectTransformUtility.ScreenPointToWorldPointInRectangle(_rectTransform, data.position, data.pressEventCamera, out globalMousePos))
		{
			_rectTransform.position = globalMousePos + _dragOffset;
		}
	}
	
	#endregion
	#region IEndDragHandler implementation
	
	public void OnEndDrag (PointerEventData data)
	{
	}
	#endregion
	#region IPointerClickHandler implementation
	
	public void OnPointerClick (PointerEventData eventData)
	{
		if (_stickerController.EreserOn) {
			Destroy (this.gameObject);
		}
	}
	#endregion
	#region IPointerEnterHandler implementation
	
	/// <summary>
	/// Hovering over a sticker erases it as a click does, so the eraser can sweep across several.
	/// </summary>
	public void OnPointerEnter (PointerEventData eventData)
	{
		if (_stickerController.EreserOn) {
			Destroy (this.gameObject);
		}
	}
	#endregion
}
