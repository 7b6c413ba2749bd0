using UnityEngine;
using System.Collections;

/// <summary>
/// Shows or hides this object with a coroutine that, over TransitionTime, scales it between zero
/// and one and fades a CanvasGroup's alpha when each option is on, then deactivates it after hiding
/// if CanDisable is set.
/// </summary>
public class SimpleShowHide : MonoBehaviour {
	[Tooltip("Should the Element scale")]
	public bool UseScale;
	[Tooltip("Should the Element use alpha fade")]
	public bool UseAlpha;


	private CanvasGroup _canvasGroup;
	private Transform _transform;
	[Tooltip("The time the transition takes to switch from states")]
	public float TransitionTime = 0.2f;
	public bool CanDisable = true;

	private AnimationCurve curve = new AnimationCurve (new Keyframe (0.0f, 0f), new Keyframe (1f, 1f));

	void Awake()
	{
		
		// UseAlpha and UseScale must be set before Awake, because the components they need are
		// cached only here.
		if (UseAlpha) {
			_canvasGroup = GetComponent<CanvasGroup>();
			
			if (_canvasGroup == null)
			{
				_canvasGroup = gameObject.AddComponent<CanvasGroup>();
			}
		}

		if (UseScale) {
			_transform = transform;
		}
	}

	public void Show()
	{
		gameObject.SetActive(true);
		// A transition still running would end after this one and undo it.
		StopCoroutine("Switch");
		StartCoroutine("Switch", true);
	}
	
	public void Hide()
	{
		// An inactive object cannot start coroutines, so hiding one that is already off is
		// skipped.
		if (gameObject.activeSelf) {
			StopCoroutine("Switch");
			StartCoroutine("Switch", false);
		}
	}
	
	private IEnumerator Switch(bool show = false)
	{
		float timer = 0.0f;
		float progress = 0.0f;
		
		while(timer < TransitionTime)
		{
			timer += Time.deltaTime;
			// Example: with TransitionTime 0.2 and 0.05 seconds elapsed, progress is 0.25, giving
			// scale 0.25 on show or 0.75 on hide through the linear curve.
			progress = Mathf.Min(timer / TransitionTime, 1f);
			if (UseScale) {
				float curveProgress = curve.Evaluate(progress);
				_transform.localScale = show ? Vector3.one * curveProgress : Vector3.one * (1f - curveProgress);
			}

			if (UseAlpha) {
				_canvasGroup.alpha = show ? progress : 1f - progress;
			}
			
			yield return null;
		}

		// With CanDisable false, a hidden object stays active at zero scale or alpha.
		if (CanDisable) {
			gameObject.SetActive(show);
		}
	}
}
