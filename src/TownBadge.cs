/*
 * Shows a badge for a GalleryType. ShowBadge activates the object, picks the matching sprite and
 * runs a coroutine that centres the badge and scales it up with a sound and a GAF clip. The
 * coroutine then flies the badge toward the parent's top-right corner while it spins and fades,
 * and finally reveals _newBadgeIcon. Awake caches the AudioSource, CanvasGroup and Image, which
 * must sit on the same object, and hides _newBadgeIcon until a badge has been shown.
 */
using System;
using System.Collections;
using GAF.Core;
using UnityEngine;
using UnityEngine.UI;

public class TownBadge : MonoBehaviour
{
	[Header("Badge Images")]
	public Sprite LetterWriter;
	public Sprite SnowFlakeMaker;
	public Sprite SnowManStacker;
	public Sprite SledRacer;
	public Sprite CookieMaker;
	public Sprite SnowmanStacker2;
	public Sprite SledRacer2;
	public Sprite TreeFinale;
	public Sprite GoodKidhandbook;
	public Sprite FaceMaker;

	[SerializeField]
	[Header("References")]
	private GameObject _newBadgeIcon;

	[SerializeField]
	private GAFBakedMovieClip _gafAnimation;


	private Image _image;
	private RectTransform _rectTransform;
	private CanvasGroup _canvasGroup;
	private AudioSource _audioSource;

	[SerializeField]
	[Header("Animation")]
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
		_audioSource = GetComponent<AudioSource>();
		_canvasGroup = GetComponent<CanvasGroup>();
		_image = GetComponent<Image>();
		_rectTransform = (RectTransform)transform;

		_newBadgeIcon.SetActive(false);
	}

	public void ShowBadge(GalleryType type)
	{
		// The object is activated first because Unity cannot start a coroutine on an inactive
		// GameObject.
		gameObject.SetActive(true);
		switch (type)
		{
			case GalleryType.LetterWriter:
				_image.sprite = LetterWriter;
				break;
			case GalleryType.SnowFlakeMaker:
				_image.sprite = SnowFlakeMaker;
				break;
			case GalleryType.SnowManStacker:
				_image.sprite = SnowManStacker;
				break;
			case GalleryType.SledRacer:
				_image.sprite = SledRacer;
				break;
			case GalleryType.CookieMaker:
				_image.sprite = CookieMaker;
				break;
			case GalleryType.SnowmanStacker2:
				_image.sprite = SnowmanStacker2;
				break;
			case GalleryType.SledRacer2:
				_image.sprite = SledRacer2;
				break;
			case GalleryType.TreeFinale:
				_image.sprite = TreeFinale;
				// TreeFinale returns before any animation, so the badge stays invisible at alpha 0
				// and only _newBadgeIcon appears.
				_canvasGroup.alpha = 0;
				_newBadgeIcon.SetActive(true);
				return;
			case GalleryType.GoodKidhandbook:
				_image.sprite = GoodKidhandbook;
				break;
			case GalleryType.FaceMaker:
				_image.sprite = FaceMaker;
				break;
			// None keeps whatever sprite the Image already has and still runs the animation; any
			// unlisted value throws.
			case GalleryType.None:
				break;
			default:
				throw new ArgumentOutOfRangeException("type", type, null);
		}

		StartCoroutine(RunAnimation());
	}

	private IEnumerator RunAnimation()
	{
		_rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
		_rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
		_rectTransform.anchoredPosition = new Vector2(0f, 0f);
		_canvasGroup.alpha = 0;

		_rectTransform.localScale = Vector3.zero;

		yield return new WaitForSeconds(_waitTime);

		_audioSource.Play();

		float timer = 0;
		float progress = 0;
		float curveProgress = 0;
		// Progress stays below 1, so the final scale is the curve's last sampled value; a zero
		// duration leaves the badge at scale zero.
		while (timer < _scaleUpAnimationTime)
		{
			progress = timer / _scaleUpAnimationTime;
			curveProgress = _scaleUpAnimation.Evaluate(progress);
			_rectTransform.localScale = Vector3.one * (curveProgress);
			_canvasGroup.alpha = curveProgress;
			timer += Time.deltaTime;
			yield return null;
		}

		// The GAF clip starts only after the scale-up ends, and a 1.5 second hold follows before
		// the move.
		_gafAnimation.play();

		yield return new WaitForSeconds(1.5f);

		_rectTransform.anchorMin = Vector2.one;
		_rectTransform.anchorMax = Vector2.one;
		RectTransform parentRect = (RectTransform)_rectTransform.parent;
		// Minus half the parent's size, measured from the top-right anchors, is the parent's
		// centre, so the flight starts where the scale-up ended; for example, 800x600 gives (-400,
		// -300).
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

			// A curve value of 0 keeps the badge upright at 360 degrees; a value of 0.5 gives 260.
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

		// Alpha is forced to 0 because the loop stops short of progress 1; the Image stays enabled
		// here.
		_canvasGroup.alpha = 0;
		_newBadgeIcon.SetActive(true);
	}
}
