using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// On enable, records the local position and then, every _time seconds, starts a coroutine that
/// moves the object between that start and start plus _translate along an AnimationCurve; disabling
/// stops new runs.
/// </summary>
public class PulsePosition : MonoBehaviour
{
    [SerializeField]
    private float _time;
    [SerializeField]
    private AnimationCurve _pulse;
    [SerializeField]
    private Vector3 _translate;
    private Vector3 _start, _end;

    void OnEnable ()
    {
        // Recorded on every enable, so the start is wherever the object sits at that moment, not
        // where it first was.
        _start = transform.localPosition;
        _end = _start + _translate;
        InvokePulse();

    }

    void OnDisable ()
    {
        CancelInvoke("StartPulsate");
    }

    private void InvokePulse ()
    {
        InvokeRepeating("StartPulsate", 0f, _time);
    }

    private void StartPulsate ()
    {
        StartCoroutine(Pulsate());
    }

    public IEnumerator Pulsate ()
    {

        float timer = 0;
        float progress = 0;

        while (progress < 1)
        {

            timer += Time.deltaTime;
            progress = timer / _time;

            if (progress > 1)
                progress = 1;

            transform.localPosition = Vector3.Lerp(_start, _end, _pulse.Evaluate(progress));

            yield return 1;
        }
    }
}
