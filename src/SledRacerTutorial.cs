/*
 * Plays a scripted tutorial each time the component is enabled. The _wishWriter object is snapped
 * to _positions[2], then moved by _tween coroutines from 2 to 0, from 0 to 1, and back to 2. The
 * _start and _end transforms get a short scale pulse along the way.
 */
using System.Collections;
using UnityEngine;

public class SledRacerTutorial : BaseTutorial {
    #region Inspector Settings
    [SerializeField]
    private float _audioDelay;
    [SerializeField]
    private AnimationCurve _animationCurve;
    [SerializeField]
    private Transform _start;
    [SerializeField]
    private Transform _end;
    #endregion

    #region Run-time
    private void OnEnable() {
        StartCoroutine(Tutorial());
    }

    private IEnumerator Tutorial() {
        // Position, rotation and scale are all copied, so every enable restarts from the same
        // pose; _positions needs at least three entries.
        _wishWriter.transform.localPosition = _positions[2].localPosition;
        _wishWriter.transform.eulerAngles = _positions[2].eulerAngles;
        _wishWriter.transform.localScale = _positions[2].localScale;

        yield return new WaitForSeconds(3.0f);

        yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[2], _positions[0], 2.5f, _animationCurve));

        yield return new WaitForSeconds(_audioDelay);

        // This call is not awaited, so the _start pulse (scale 5 to 6 over 0.5 s) runs alongside
        // the move from 0 to 1.
        StartCoroutine(_tween.Scale(_start, Vector3.one * 5, new Vector3(1.2f, 1.2f, 1.2f) * 5, 0.5f, _starCurve));

        yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[0], _positions[1], 3.0f, _animationCurve));

        // This one is awaited, so the return move waits for the _end pulse to finish.
        yield return StartCoroutine(_tween.Scale(_end, Vector3.one * 5, new Vector3(1.2f, 1.2f, 1.2f) * 5, 0.5f, _starCurve));

        yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[1], _positions[2], 1.5f, _animationCurve));
    }
    #endregion

    #region Editor
    /// <summary>
    /// Draws a cyan sphere of radius 10 at each point, and a green line linking each point to the
    /// one before it.
    /// </summary>
    private void OnDrawGizmosSelected() {
        for(int i = 0; i < _positions.Length; i++) {
            Gizmos.color = Color.cyan;

            Gizmos.DrawWireSphere(_positions[i].position, 10);

            if(i > 0) {
                Gizmos.color = Color.green;

                Gizmos.DrawLine(_positions[i].position, _positions[i - 1].position);
            }
        }
    }
    #endregion
}
