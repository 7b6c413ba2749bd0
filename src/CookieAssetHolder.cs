/*
 * Component whose only content is a public Sprite reference.
 */
using UnityEngine;

public class CookieAssetHolder : MonoBehaviour {
	public Sprite Sprite;
}
