/*
 * On release, it captures the screen area under _renderRect through RenderImage and saves it to
 * the gallery, then shows the send screen instead of changing scene. The enclosing canvas switches
 * to screen-space-camera mode, the send screen's CanvasGroup fades in over one second and the
 * voice-over stops. When the fade ends, the swipe intro plays. _isProcessing blocks repeat
 * presses.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class SaveButtonWriter : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

	[SerializeField]
	private GameObject _sendScreen;

	[SerializeField]
    private RenderImage _renderImage;

    [SerializeField]
    private Camera _renderCam;
    
	[SerializeField]
    private RectTransform _renderRect;

	[SerializeField]
	private Transform _worldCanvas;
	[SerializeField]
	private GameObject _stickerParent;

	[SerializeField]
	private LetterWriterVO _voiceOver;

	[SerializeField]
	private GalleryType _galleryType;

	private bool _isProcessing;

    public void OnPointerDown(PointerEventData eventData)
    {
	}

	public void OnPointerUp (PointerEventData eventData)
	{
		if (_isProcessing)
			return;
		
		_isProcessing = true;
		
		_stickerParent.transform.SetParent(_worldCanvas, false);
		
		_renderCam.gameObject.SetActive(true);

		// Calculate scale.
		Vector2 scale = new Vector2(Screen.width/1920f, Screen.height/1080f);

		// Calculate size.
		Vector2 size = (_renderRect.sizeDelta * 0.5f) * scale.x;
		// Calculate position
		Vector2 position = RectTransformUtility.WorldToScreenPoint(_renderCam, _renderRect.position);

		// Calculate rect.
		Rect r = new Rect(position - size, size*2);

		// The half-size is half the sizeDelta scaled by the width ratio only. For example, a
		// 1920x1080 rect on a 960x540 screen gives 480x270, so the capture rect is 960x540 centred
		// on the rect's screen point.
		StartCoroutine(_renderImage.GetPhoto(r, _renderCam, OnComplete));
	}
	
	private void OnComplete (Texture2D camTex)
	{
		AppController.Instance.Profiles.SaveImage (camTex, _galleryType);

		_sendScreen.gameObject.SetActive(true);

		GetComponentInParent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;

		// Fade stuff in
		StartCoroutine(AlphaTween(_sendScreen.GetComponent<CanvasGroup>(), 1f));

		_voiceOver.StopAudio();
	}

	private IEnumerator AlphaTween (CanvasGroup canvasGroup, float time)
	{
		float timer = 0f;
		float progress = 0f;
		
		while(progress < 1f)
		{
			timer += Time.deltaTime;
			progress = timer / time;
			
			// Clamping makes the last frame set alpha to exactly 1, which also ends the loop.
			if(progress > 1f)
				progress = 1f;
			
			canvasGroup.alpha = Mathf.Lerp(0f, 1f, progress);

			yield return 1;
		}

		// Play swipe instructions.
		_voiceOver.PlaySwipeIntro();
	}
}
