/*
 * A trigger volume that ends the current drop: when a jelly reference point of a snowball not yet
 * in the stack enters it, that ball is marked landed and passed to SnowmanStacker.OnEndStacking.
 */
using UnityEngine;

public class SnowballFallTrigger : MonoBehaviour {
	[SerializeField] private SnowmanStacker _snowmanStacker;
	
	void Awake () {
		if (_snowmanStacker == null)
			_snowmanStacker = FindObjectOfType<SnowmanStacker>();
	}
	
	void OnTriggerEnter2D(Collider2D col){
		if (col.gameObject.tag == "Snowball") {
			var jReferencePoint =col.gameObject.GetComponent<JellySpriteReferencePoint>();
			if (jReferencePoint != null) {
				Snowball sBall = jReferencePoint.ParentJellySprite.GetComponent<Snowball> ();
				if (!sBall.inStack) {
					sBall.Landed = true;

					_snowmanStacker.OnEndStacking(sBall);
				}
			}
		}
	}
}
