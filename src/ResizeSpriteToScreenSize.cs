/*
 * Scales this object's sprite to fill the view of an orthographic camera, the main camera unless
 * one is set, on Start in edit mode as well as play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ResizeSpriteToScreenSize : MonoBehaviour {
	
	public Camera CompareCamera;
	[Tooltip("This will try to stretch the width further out to its ratio if possible")]
	public bool TryUseRatio; 
	
	
	void Start () {
		Resize ();
	}
	
	private void Resize () {
		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();

		if (spriteRenderer == null)
		{
			return;
		}

		transform.localScale = Vector3.one;
		
		float spriteHeight = spriteRenderer.sprite.bounds.size.y; //the bounds are the original sprite scaled by pixels to units
		float spriteWidth = spriteRenderer.sprite.bounds.size.x;
		
		float worldScreenHeight = CompareCamera == null ? Camera.main.orthographicSize * 2.0f : CompareCamera.orthographicSize * 2.0f;
		// Example: orthographic size 5 on a 1920x1080 screen gives a 17.78 by 10 world area, so a
		// 2 by 2 sprite gets scale 8.89 by 5.
		float worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;

		Vector3 theScale = transform.localScale;
		theScale.x = worldScreenWidth / spriteWidth;
		theScale.y = worldScreenHeight / spriteHeight;

		// x is raised to y when smaller, so factors 3 and 5 become 5 and 5, keeping the sprite's
		// proportions while overflowing the width.
		if (TryUseRatio) {
			theScale.x = theScale.x < theScale.y ? theScale.y : theScale.x;
		}
		transform.localScale = theScale;
	}
}
