using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// From enable until disable, starts a coroutine every _time seconds that fades this object's Image
/// from transparent white to opaque white, shaped by an AnimationCurve.
/// </summary>
public class Pulse : MonoBehaviour {
    [SerializeField]
    private float _time;
    [SerializeField]
    private AnimationCurve _pulse;
    private Image _image;

    void OnEnable () {
        _image = GetComponent<Image>();
        InvokePulse();
    }

    void OnDisable () {
        CancelInvoke("StartPulsate");
    }

    private void InvokePulse () {
        InvokeRepeating("StartPulsate", 0f, _time);
    }

    private void StartPulsate () {
        StartCoroutine(Pulsate());
    }
    
    public IEnumerator Pulsate () {

        float timer = 0;
        float progress = 0;

        while (progress < 1) {

            timer += Time.deltaTime;
            // Clamped so the last frame evaluates the curve at its end; with _time 2 and 0.5
            // seconds elapsed, progress is 0.25.
            progress = timer / _time;

            if (progress > 1)
                progress = 1;

            _image.color = Color.Lerp(new Color(1f, 1f, 1, 0f), Color.white, _pulse.Evaluate(progress));

            yield return 1;
        }
    }
}
