/*
 * Spawns a sticker from a scrolling list when a press is not part of a scroll. After 0.1 seconds,
 * a vertical scroll speed under 100 counts as a pick. The sticker is created at the button's
 * position beside stickerParent and made the active drag through Sticker.Init, and the list stops.
 * MoveSticker then locks vertical scrolling while the pointer is right of its start and unlocks it
 * on release.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class StickerButton : MonoBehaviour, IPointerDownHandler {
	public RectTransform stickerParent;
	public GameObject stickerPrefab;

	private ScrollRect _scrollRect;
	private Sprite _sprite;

	void Awake()
	{
		_scrollRect = GetComponentInParent<ScrollRect>();
		_sprite = transform.GetChild(0).GetComponent<Image>().sprite;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		StartCoroutine(CreateSticker());
	}
	
	IEnumerator CreateSticker()
	{
		// The delay lets a swipe through the list build up velocity before the check.
		yield return new WaitForSeconds(0.1f);
		if(Mathf.Abs( _scrollRect.velocity.y) < 100)
		{
			GameObject sticker = Instantiate(stickerPrefab) as GameObject;
			sticker.transform.SetParent(stickerParent.parent, false);
			sticker.transform.position = transform.position;
			sticker.GetComponent<Sticker>().Init(_sprite, stickerParent);
			sticker.name = _sprite.name; 
			_scrollRect.velocity = Vector2.zero;
			StartCoroutine(MoveSticker(_scrollRect));
			
		}
	}
	
	IEnumerator MoveSticker(ScrollRect scrollRect)
	{
		bool check = true;
		Vector3 pos = Input.touchCount > 0 ? (Vector3)Input.GetTouch(0).position : Input.mousePosition;
		Vector3 _startPosition = pos;
		while(check)
		{
			if(Input.touchCount == 0 && !Input.GetMouseButton(0))
			{
				check = false;
				scrollRect.vertical = true;
			}
			else
			{
				pos = Input.touchCount > 0 ? (Vector3)Input.GetTouch(0).position : Input.mousePosition;
				// Example: from a start of (100, 500), reaching (160, 505) is at least 50 to the
				// right, so scrolling locks; staying left and moving more than 50 vertically
				// unlocks it.
				if(pos.x < _startPosition.x + 50)
				{
					if(Mathf.Abs(pos.y - _startPosition.y) > 50)
					{
						scrollRect.vertical = true;
					}
				}
				else
				{
					scrollRect.vertical = false;				
				}
				
			}
			yield return null;
		}
	}
}
