/*
 * Loops the object through PpatrolPoint at Speed units per second, beginning at the first point.
 */
using UnityEngine;

public class WayPointForhand : MonoBehaviour
{
    public Transform[] PpatrolPoint;
    public float Speed;

    void Start()
    {
        transform.position = PpatrolPoint[0].position;
        _currentPoint = 0;
    }

    void Update()
    {
        // Arrival is exact because MoveTowards snaps onto the target on the final step.
        if (transform.position == PpatrolPoint[_currentPoint].position)
        {
            _currentPoint++;
        }
        // Moving past the final index sends the object back toward point 0.
        if (_currentPoint >= PpatrolPoint.Length)
        {
            _currentPoint = 0;
        }

        transform.position = Vector3.MoveTowards(transform.position, PpatrolPoint[_currentPoint].position, Speed * Time.deltaTime);
    }

    private int _currentPoint;
}
