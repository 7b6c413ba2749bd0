/*
 * Base behaviour for tutorials that fades a wish-writer object in at the first configured position
 * and later fades it out. Start must run before either coroutine, since it fetches the CanvasGroup
 * and adds the tween they use.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BaseTutorial : MonoBehaviour {
    [SerializeField]
    protected Transform[] _positions;
    [SerializeField]
    protected Transform _wishWriter;
    [SerializeField]
    protected AnimationCurve _starCurve;

    protected CanvasGroup _canvasGroup;
    protected TutorialTween _tween;

    public virtual void Start() {
        _canvasGroup = _wishWriter.GetComponent<CanvasGroup>();
        _tween = gameObject.AddComponent<TutorialTween>();
    }

    void Update() {
        // A left click or any touch deactivates the whole tutorial object, which also stops its
        // running coroutines.
        if (Input.GetMouseButtonDown(0) || Input.touchCount > 0) {
            Stop();
        }
    }

    void Stop() {
        gameObject.SetActive(false);
    }

    protected IEnumerator ShowWishWriter() {
        // Needs at least one entry in _positions.
        _wishWriter.transform.localPosition = _positions[0].localPosition;
        _wishWriter.transform.eulerAngles = _positions[0].eulerAngles;
        _wishWriter.transform.localScale = _positions[0].localScale;
        _wishWriter.gameObject.SetActive(true);
        // The 0.75-second fade is not awaited, so callers resume after 0.5 seconds while it
        // finishes.
        StartCoroutine(_tween.Alpha(_canvasGroup, 0, 1, 0.75f, null));

        yield return new WaitForSeconds(0.5f);
    }

    protected IEnumerator HideWishWriter() {
        yield return new WaitForSeconds(0.5f);

        // Deactivating only after the fade completes keeps the object visible until fully
        // transparent.
        yield return StartCoroutine(_tween.Alpha(_canvasGroup, 1, 0, 0.75f, null));
        _wishWriter.gameObject.SetActive(false);
    }
}
