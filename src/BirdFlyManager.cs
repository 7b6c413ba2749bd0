/*
 * Moves a bird along x every frame at Speed units per second; if Direction is set before Start, it
 * flies toward negative x with its sprite mirrored.
 */
using UnityEngine;

public class BirdFlyManager : MonoBehaviour 
{	
	public bool Direction;
	public float Speed = 1.0f;

	private int _directionSelector = 1;

	void Start () 
	{
		ChooseDirection();
	}
	
	void Update () 
	{
		Fly();
	}

	void ChooseDirection()
	{
		if(Direction)
		{
			_directionSelector = -1;
			transform.localScale = new Vector3((transform.localScale.x)*(-1),transform.localScale.y, transform.localScale.z);
		} else 
		{
			_directionSelector = 1;
		}
	}
	
	void Fly()
	{
		transform.position += new Vector3(Speed*_directionSelector*Time.deltaTime,0,0);
	}
}
