/*
 * Moves this object through PatrolPoint in order at Speed units per second, looping back to the
 * first point after the last.
 */
using UnityEngine;

public class waypointdemo : MonoBehaviour {

	public Transform[] PatrolPoint;

	public float Speed;
	
	private int _currentPoint;

	private SledRacer SledRacer;
	// Use this for initialization

	void Start () 
	{
		transform.position = PatrolPoint[0].position;
		_currentPoint = 0;
	}
	// Update is called once per frame
	void Update () 
	{
		// Unity's Vector3 equality tolerates tiny differences, and MoveTowards lands exactly on
		// the target once it is within one step.
		if (transform.position == PatrolPoint[_currentPoint].position)
		{
			_currentPoint ++;
		}
		if (_currentPoint >= PatrolPoint.Length)
		{
			_currentPoint = 0;
		}

		transform.position = Vector3.MoveTowards(transform.position, PatrolPoint[_currentPoint].position, Speed * Time.deltaTime);
	}
}
