/*
 * A draggable sticker image placed on a canvas area. While it is the static active sticker and
 * LineRecorder.isDragging is set, Update moves it with the pointer and makes it half transparent
 * outside stickerParent's rect. A release inside reparents it into stickerParent; a release
 * outside either slides it to a random spot inside or destroys it. During a drag the ink is
 * switched to sticker and afterwards back to the tab's brush, and the eraser tab deletes any
 * sticker it presses or moves onto.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Sticker : Selectable {
	/// <summary>
	/// Margin in local units kept from each edge when a random spot is picked.
	/// </summary>
	float _randomOffset = 150f;
	public void Init(Sprite sprite, RectTransform sParent, bool isActive = true)
	{
		stickerParent = sParent;
		cRect = sParent.rect;
		// A new sticker starts dragging at once; offset is still zero, so the sticker centers on
		// the pointer.
		if(isActive)
		{
			LineRecorder.isDragging = true;
			active = this;
		}
		Image = GetComponent<Image>();
		Image.sprite = sprite;
		Image.SetNativeSize();
	}
	
	/// <summary>
	/// Shared by all stickers, so only one follows the pointer at a time.
	/// </summary>
	static Sticker active;
	Rect cRect;
	Vector2 offset;
	Image Image;
	RectTransform stickerParent;
	void Update()
	{
		if(!LineRecorder.isDragging || active != this)
			return;
		Vector2 pos;
		if(Input.touchCount > 0) pos = Input.GetTouch(0).position;
		else pos = (Vector2)Input.mousePosition;
		transform.position = pos - offset;
		SetAlpha();
		// No touches and no mouse button means the drag ended this frame.
		if(Input.touchCount == 0 && !Input.GetMouseButton(0))
		{
			LineRecorder.isDragging = false;
			if(Image.color.a < 1f)
			{
				// A sticker dropped outside on the left returns into the area; one dropped on the
				// right is discarded.
				if(transform.localPosition.x < 0f)
				{
					SetRandomPos();
				}
				else Destroy(gameObject);
			}
			else
			{
				transform.SetParent(stickerParent, true);
				cRect = stickerParent.rect;
			}
		}
	}

	void SetAlpha()
	{
		// Before reparenting, the sticker is a sibling of stickerParent, so the rect is shifted by
		// the parent's local position; after reparenting, local positions already share the rect's
		// space.
		Vector3 current = transform.parent != stickerParent? stickerParent.localPosition : Vector3.zero;
		// The nested ifs act as one AND: the sticker is fully opaque only when it is strictly
		// inside all four edges.
		if(transform.localPosition.x > current.x + cRect.xMin)
		if(transform.localPosition.x < current.x + cRect.xMax)
		if(transform.localPosition.y > current.y + cRect.yMin)
		if(transform.localPosition.y < current.y + cRect.yMax)
		{
			Image.color = Color.white;
			
			return;
		}
		Image.color = new Color(1f, 1f, 1f, .5f);
	}

	void SetRandomPos()
	{
		// Picks a point inset by _randomOffset from each edge of the rect.
		Vector3 pos = stickerParent.localPosition + new Vector3(UnityEngine.Random.Range(cRect.xMin + _randomOffset, cRect.xMax - _randomOffset), UnityEngine.Random.Range(cRect.yMin + _randomOffset, cRect.yMax - _randomOffset));
		
		// On any of these conditions, y falls back to a random whole number from -400 to 399.
		if(pos.y > cRect.yMax || Camera.main.WorldToScreenPoint(pos).y > 400f || Camera.main.WorldToScreenPoint(pos).y < -400f)
		   pos.y = UnityEngine.Random.Range(-400, 400);

		StartCoroutine(Translation(transform.localPosition, pos));
	}
	
	public override void OnPointerDown(PointerEventData eventData)
	{
		base.OnPointerDown(eventData);
		if(TabManager.Instance.currentTab.brushType == BrushType.eraser)
		{
			Destroy(gameObject);
			return;
		}
		InkManager.Instance.SetInk(BrushType.sticker);
		LineRecorder.isDragging = true;
		active = this;
		transform.SetAsLastSibling();
		// The grab offset keeps the sticker from jumping to center on the pointer.
		offset = eventData.position - (Vector2)transform.position;
	}
	
	public override void OnPointerUp(PointerEventData eventData)
	{
		base.OnPointerUp(eventData);
		InkManager.Instance.SetInk(TabManager.Instance.Brush);
		LineRecorder.isDragging = false;
		active = null;
		// A sticker dropped while half transparent, that is outside the area, is destroyed.
		if(Image.color.a < 1f)
			Destroy(gameObject);
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		base.OnPointerEnter(eventData);
		if(TabManager.Instance.currentTab.brushType == BrushType.eraser)
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Slides linearly over 0.2 seconds, then reparents and refreshes alpha the same way a drop
	/// inside does.
	/// </summary>
	IEnumerator Translation(Vector3 fromPos, Vector3 toPos)
	{
		float timer = 0f;
		float progress = 0f;
		while(progress < 1f)
		{
			timer += Time.deltaTime;
			progress = timer / 0.2f;
			if(progress > 1f) progress = 1f;
			transform.localPosition = Vector3.Lerp(fromPos, toPos, progress);
			yield return 1;
		}
		transform.SetParent(stickerParent, true);
		cRect = stickerParent.rect;
		SetAlpha();
	}
}
