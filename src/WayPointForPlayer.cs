/*
 * Moves the object through PatrolPoint in order at Speed units per second, looping back to the
 * first point after the last.
 */
using UnityEngine;

public class WayPointForPlayer : MonoBehaviour
{
    public Transform[] PatrolPoint;
    public float Speed;

    void Start()
    {
        transform.position = PatrolPoint[0].position;
        _currentPoint = 0;
    }

    void Update()
    {
        // MoveTowards returns the target itself once it is within one step, so this test passes on
        // arrival.
        if (transform.position == PatrolPoint[_currentPoint].position)
        {
            _currentPoint++;
        }
        // With three points, index 3 wraps to 0.
        if (_currentPoint >= PatrolPoint.Length)
        {
            _currentPoint = 0;
        }

        transform.position = Vector3.MoveTowards(transform.position, PatrolPoint[_currentPoint].position, Speed * Time.deltaTime);
    }

    private int _currentPoint;
}
