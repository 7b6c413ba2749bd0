using UnityEngine;

/// <summary>
/// Marks the hand that hints at drawing the sled track; the racer shows and hides its object on
/// the tutorial level.
/// </summary>
public class HandDrawLineFeedback : MonoBehaviour
{
}
