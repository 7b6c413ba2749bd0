/*
 * Plays a badge reveal with a voice-over. Awake hides the badge by zeroing the CanvasGroup alpha
 * and disabling the Image. Show starts a coroutine that centres the badge and scales it up, then
 * flies it toward the parent's top-right corner while it spins and fades, and finally hides it
 * again. Audio goes through the BaseVO members StopAudio, StartVoiceOver and _audioCoroutine. A
 * CanvasGroup and an Image must sit next to the required AudioSource.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
public class SpecialBadge : BaseVO
{
	private RectTransform _rectTransform;
	private CanvasGroup _canvasGroup;
	public AudioClip VoiceOver;

	[SerializeField]
	private float _waitTime = 1;

	[SerializeField]
	private float _scaleUpAnimationTime = 1;

	[SerializeField]
	private AnimationCurve _scaleUpAnimation = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1, 1));

	[SerializeField]
	private float _moveToPinboardTime = 1;

	[SerializeField]
	private AnimationCurve _moveToPinboardRotation = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1, 1));

	[SerializeField]
	private AnimationCurve _moveToPinboardScale = new AnimationCurve(new Keyframe(0f, 1), new Keyframe(1, 0.5f));

	private void Awake()
	{
		_canvasGroup = GetComponent<CanvasGroup>();
		_rectTransform = (RectTransform) transform;
		_canvasGroup.alpha = 0;
		GetComponent<Image>().enabled = false;
	}

	public void Show()
	{
		StartCoroutine(RunAnimation());
	}

	private IEnumerator RunAnimation()
	{
		GetComponent<Image>().enabled = true;
		_rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
		_rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
		_rectTransform.anchoredPosition = new Vector2(0f, 0f);
		_canvasGroup.alpha = 0;

		_rectTransform.localScale = Vector3.zero;

		yield return new WaitForSeconds(_waitTime);

		StopAudio();

		// Stops any audio BaseVO is playing before starting this voice-over, and keeps the new
		// coroutine in _audioCoroutine.
		_audioCoroutine = StartCoroutine(StartVoiceOver(VoiceOver, 1f, null));

		float timer = 0;
		float progress = 0;
		float curveProgress = 0;
		// The loop ends before progress reaches 1, so the final scale and alpha are the curve
		// value at the last sampled frame; a zero duration skips the loop and leaves the badge at
		// scale zero.
		while (timer < _scaleUpAnimationTime)
		{
			progress = timer / _scaleUpAnimationTime;
			curveProgress =_scaleUpAnimation.Evaluate(progress);
			_rectTransform.localScale = Vector3.one * (curveProgress);
			_canvasGroup.alpha = curveProgress;
			timer += Time.deltaTime;
			yield return null;
		}
		
		yield return new WaitForSeconds(1f);

		_rectTransform.anchorMin = Vector2.one;
		_rectTransform.anchorMax = Vector2.one;
		RectTransform parentRect = (RectTransform)_rectTransform.parent;
		// With anchors at the top-right corner, minus half the parent's size is the parent's
		// centre, so the badge does not jump when re-anchored; for example, an 800x600 parent
		// gives (-400, -300).
		_rectTransform.anchoredPosition = (parentRect.sizeDelta / 2) * -1;

		Vector3 startScale = _rectTransform.localScale;
		Vector2 startPos = _rectTransform.anchoredPosition;
		float rotation = 359;
		Vector2 endPos = new Vector2(-140, -140);

		timer = 0;
		while (timer < _moveToPinboardTime)
		{
			progress = timer/_moveToPinboardTime;
			curveProgress = _moveToPinboardRotation.Evaluate(progress);

			_rectTransform.localScale = Vector3.Lerp(startScale, Vector3.one, progress);
			_rectTransform.anchoredPosition = Vector2.Lerp(startPos, endPos, progress);

			_rectTransform.localScale = Vector3.one * _moveToPinboardScale.Evaluate(progress);

			rotation = 360f - (curveProgress * 200);
			_rectTransform.localRotation = Quaternion.AngleAxis(rotation, Vector3.forward);

			if (progress > 0.5f)
			{
				// In the second half, alpha falls linearly from 1 to 0; for example, progress 0.75
				// gives 0.5.
				_canvasGroup.alpha = 1f - ((progress * 2f) - 1f);
			}

			timer += Time.deltaTime;
			yield return null;
		}
		
		_canvasGroup.alpha = 0;
		GetComponent<Image>().enabled = false;
	}
}
