/*
 * On release, it clears all ink and destroys every child of the sticker parent, keeping the parent
 * itself.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ResetButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

	public Transform stickerParent;

    public void OnPointerDown(PointerEventData eventData)
    {
    }

	public void OnPointerUp (PointerEventData eventData)
    {
		InkManager.Instance.ClearAll();

		// Destroy is deferred until the end of the frame, so the children stay in place while this
		// loop walks them.
		foreach (Transform child in stickerParent)
			Destroy(child.gameObject);
	}
}
