/*
 * Shifts this object vertically in Start by how far the screen's aspect differs from 16:9.
 */
using UnityEngine;

public class SetOffset : MonoBehaviour {

	// Use this for initialization
	void Start () {
        Vector3 ModifiedPos = transform.localPosition;
        // Example: a 16:9 screen gives 0, while a 4:3 screen gives 1080 / 1.333 × 1.778 − 1080 =
        // 360, moving the object up.
        ModifiedPos.y += 1080f / ((float)Screen.width / (float)Screen.height) * (16f / 9f) - 1080;
        transform.localPosition = ModifiedPos;
	}
}
