/*
 * Pins the object to the world position and rotation it had on Awake. LateUpdate overwrites any
 * movement made during the frame's updates.
 */
using UnityEngine;

public class HoldInPlace : MonoBehaviour {

	Vector3 _holdPosition;
	Quaternion _holdRotation;
	
	void Awake()
	{
		_holdPosition = transform.position;
		_holdRotation = transform.rotation;
	}
	
	void LateUpdate ()
	{
		transform.position = _holdPosition;
		transform.rotation = _holdRotation;
	}
}
