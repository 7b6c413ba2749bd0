using UnityEngine;

public class CopyUiPosition : MonoBehaviour {

	public RectTransform RectTransform;

	// Update is called once per frame
	void Update () 
	{
		// Copied every frame, so this object keeps following the UI element as it moves.
		transform.position = RectTransform.position;
	}
}
