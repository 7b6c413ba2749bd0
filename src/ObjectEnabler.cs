/*
 * Hides each listed object at Start and reactivates it after its own _delay, each on its own
 * coroutine. WaitForSeconds counts scaled time, so Time.timeScale stretches the delays.
 */
using UnityEngine;

/// <summary>
/// Turns object on or off after delay
/// </summary>
public class ObjectEnabler : MonoBehaviour
{
    [SerializeField]
    private EnabledObject[] _objects;

    private void Start()
    {
        for (var i = 0; i < _objects.Length; i++)
        {
            _objects[i]._gameObject.SetActive(false);
            StartCoroutine(DelayedEnable(_objects[i]));
        }
    }

    private System.Collections.IEnumerator DelayedEnable(EnabledObject obj)
    {
        yield return new WaitForSeconds(obj._delay);
        obj._gameObject.SetActive(true);
    }
}
