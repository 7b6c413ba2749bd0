/*
 * Moves ObjectToPan vertically at Speed units per second toward the target chosen by PanUp or
 * PanDown, then stops there.
 */
using UnityEngine;

public class BackgroundPanning : MonoBehaviour {

	public Transform ObjectToPan;
	public float UpTargetY;
	public float DownTargetY;
	public float Speed;

	private bool _panning;
	private float _direction;
	private float _targetY;

	public void PanUp()
	{
		_panning = true;
		_direction = -1;
		_targetY = UpTargetY;
	}

	public void PanDown()
	{
		_panning = true;
		_direction = 1;
		_targetY = DownTargetY; 
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (!_panning)
		{
			return;
		}

		Vector3 pos = ObjectToPan.position;
		pos.y += _direction * Speed * Time.deltaTime;
		// This tests the position from before this frame's step, so the crossing frame overshoots
		// and the next frame snaps to the target.
		if((-ObjectToPan.position.y + _targetY) * _direction <= 0)
		{
			_panning = false;
			pos.y = _targetY;
		} 
		ObjectToPan.position = pos;
	}
}
