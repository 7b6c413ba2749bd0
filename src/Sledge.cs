/*
 * Sets the 2D rigidbody's centre of mass from a marker transform at start, and shows both points
 * in the editor.
 */
using UnityEngine;

public class Sledge : MonoBehaviour
{
    public Rigidbody2D Rigidbody;
    public Transform CenterOfMass;

    void Start()
    {
        Vector2 local = new Vector2(CenterOfMass.localPosition.x , CenterOfMass.localPosition.y);
        // The marker's local offset is scaled by a tenth; a marker at (1, -2) gives a centre of
        // mass of (0.1, -0.2).
        Rigidbody.centerOfMass = local * 0.1f;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawSphere(CenterOfMass.transform.position, 0.05f);
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(Rigidbody.transform.position, 0.03f);
    }
}
