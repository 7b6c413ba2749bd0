/*
 * Keeps an inspector-set reference to a start-camera object and defines no behaviour.
 */
using UnityEngine;

public class RetakeButton : MonoBehaviour
{
	#region Variables

    [SerializeField] private GameObject StartCameraObject;

	#endregion
}
