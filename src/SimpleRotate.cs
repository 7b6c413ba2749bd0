/*
 * Spins its object around the z axis at a constant rate.
 */
using UnityEngine;

public class SimpleRotate : MonoBehaviour {

    [SerializeField]
    private float speed = -60;

    private void Start ()
    {
    }

    void Update()
    {
        // speed is in degrees per second, so the default of -60 turns one full circle every six
        // seconds.
        transform.Rotate(Vector3.forward, speed * Time.deltaTime);
    }
}
