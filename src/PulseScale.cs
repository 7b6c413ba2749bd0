using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// From enable until disable, starts a coroutine every _time seconds that lerps local scale from
/// _start to _end over _time seconds by an AnimationCurve.
/// </summary>
public class PulseScale : MonoBehaviour
{
    [SerializeField]
    private float _time;
    [SerializeField]
    private AnimationCurve _pulse;
    [SerializeField]
    private Vector3 _start;
    [SerializeField]
    private Vector3 _end;

    void OnEnable ()
    {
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

            // The curve output is the lerp factor, so a curve keyed 0, 1, 0 takes the scale from
            // _start to _end and back within one pulse.
            transform.localScale = Vector3.Lerp(_start, _end, _pulse.Evaluate(progress));

            yield return 1;
        }
    }
}
