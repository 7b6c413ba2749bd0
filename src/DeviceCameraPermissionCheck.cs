/*
 * Raises the permission-allowed UnityEvent set in the Inspector once, when the component starts,
 * and does nothing more.
 */
using UnityEngine;
using System.Collections;

public class DeviceCameraPermissionCheck : MonoBehaviour {

    [SerializeField]
    private UnityEngine.Events.UnityEvent _permissionAllowed;
    [SerializeField]
    private UnityEngine.Events.UnityEvent _permissionDenied;
    	
	IEnumerator Start ()
    {
        _permissionAllowed.Invoke();
        yield break;
	}
}
