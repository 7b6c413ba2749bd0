/*
 * On release, it captures the screen area under _renderRect through the render camera. When
 * RenderImage returns the texture, it saves the image to the gallery for _galleryType and loads
 * the configured scene. _isProcessing blocks repeat presses and is not cleared in this class.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SaveButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

	[SceneSelect]
	[SerializeField]
	private string _scene;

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
		Vector3 scale = new Vector3(Screen.width/1920f, Screen.height/1080f);

		// Calculate size.
		Vector2 size = new Vector2(_renderRect.sizeDelta.x*0.5f*scale.x, _renderRect.sizeDelta.y * 0.5f * scale.x);
		// Calculate position
		Vector2 position = RectTransformUtility.WorldToScreenPoint(_renderCam, _renderRect.position);

		// Calculate rect.
		Rect r = new Rect(position - size, size*2);

		// Both size axes use the width ratio. On a 1280x720 screen scale.x is 0.667, so a 600x400
		// rect gives a half-size of 200x133.3 and a 400x266.7 capture rect centred on the rect's
		// screen point.
		StartCoroutine(_renderImage.GetPhoto(r, _renderCam, OnComplete));
	}
	
	private void OnComplete (Texture2D camTex)
	{
		AppController.Instance.Profiles.SaveImage (camTex, _galleryType);
		AppController.Instance.LoadScene(_scene);
	}
	
	void Update ()
	{
	}
}
