/*
 * Owns one highlight object, created from the prefab on Awake and placed under startPos. Each
 * Hover overload moves it under the given button at local zero. The colour and sprite overloads
 * also restyle the Image on its first child, and the sprite overload also resizes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class HoverManager : MonoBehaviour {

    public Transform startPos;
    public GameObject hoverPrefab;
    
	private GameObject hover;
    private Image hoverImage;

	void Awake ()
    {
        hover = GameObject.Instantiate(hoverPrefab);
        hoverImage = hover.transform.GetChild(0).GetComponent<Image>();
        // Passing false keeps local values, so the highlight sits relative to its new parent, and
        // resetting localPosition centres it there.
        hover.transform.SetParent(startPos, false);
        hover.transform.localPosition = Vector3.zero;
	}

    public void Hover(Transform button)
    {
        hover.transform.SetParent(button, false);
        hover.transform.localPosition = Vector3.zero;
    }

    public void Hover(Transform button, Color32 color)
    {
        hover.transform.SetParent(button, false);
        hover.transform.localPosition = Vector3.zero;

        hoverImage.color = color;
        
	}

    public void Hover(Transform button, Sprite selected)
    {
        // The sprite is set first because SetNativeSize sizes the image from its current sprite.
        hoverImage.sprite = selected;
        hoverImage.SetNativeSize();
        hover.transform.SetParent(button, false);
        hover.transform.localPosition = Vector3.zero;
    }
}
