/*
 * Fires the inspector-configured _start event once, when Start runs.
 */
using UnityEngine;
using UnityEngine.Events;

public class StartEvent : MonoBehaviour
{
    [SerializeField]
    private UnityEvent _start;

    private void Start()
    {
        _start.Invoke();
    }
}
