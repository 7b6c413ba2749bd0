/*
 * Drives a photo button on a page. The first press starts the front camera preview on a RawImage.
 * The next press takes a photo, shows it and stops the camera, then saves it as PNG for the
 * current page along with whether it was front-facing. Shortly after enabling, the current page's
 * saved photo is loaded through DataSaver's callback; if the screen still has no texture, it is
 * made transparent. Disabling turns the camera off and resets the button.
 */
using Assets.Scripts.Device;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class WebCamPhoto : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	#region Variables

    [SerializeField] private PageManager _pageManager;

    [SerializeField] private WebCamUI _webCam;
    [SerializeField] private RawImage _webCamScreen;

    [SerializeField] private Sprite _defaultSprite;
    [SerializeField] private Sprite _takePhotoSprite;

    [SerializeField] private GameObject _switchCameraButton;

	[SerializeField] private ResetEraser _resetEraser;

    [SerializeField] private DataSaver _dataSaver;

    private Image _buttonImage;

	#endregion
	
	#region MonoBehaviour

    private void Awake()
    {
        _buttonImage = GetComponent<Image>();
    }

    private void OnEnable()
    {
        // Invoke finds CheckCamera by name, so a rename must update this string.
        Invoke("CheckCamera", .4F);
    }

    private void CheckCamera()
    {
        LoadImage();
        if (_webCamScreen.texture == null)
        {
            _webCamScreen.color = new Color(1,1,1,0);
        }
    }

    private void OnDisable()
    {
        _webCam.TurnOffCamera();
        _buttonImage.sprite = _defaultSprite;
        _switchCameraButton.SetActive(false);
    }

    #endregion
	
    #region Methods

    private void SaveImage(Texture2D photo)
    {
        var photoByteArray = photo.EncodeToPNG();
        _dataSaver.SavePhoto(_pageManager.CurrentPage, photoByteArray, _webCam.IsFrontFacing);
        _pageManager.SaveScreenShot();
    }

    private void LoadImage()
    {
        _dataSaver.LoadPhoto(_pageManager.CurrentPage, ImageCallback);
    }

    public void ImageCallback(byte[] data, bool flipped)
    {
        if (data == null) return;

        // LoadImage resizes the texture to the decoded image's size.
        var photo = new Texture2D(2, 2);
        photo.LoadImage(data);
        // The photo shown before is replaced, so its texture is freed.
        if (_webCamScreen.texture is Texture2D) Destroy(_webCamScreen.texture);
        _webCamScreen.texture = photo;
        _webCamScreen.color = Color.white;
        ScaleTo(photo, flipped, true);
    }

	/// <summary>
	/// The x scale is the aspect ratio, mirrored for front-facing shots; e.g. 1280x720 gives 1.778,
	/// so a live front-facing photo gets x -1.778. On iPhone, a loaded front-facing photo instead
	/// gets x 1.778 and y -1.
	/// </summary>
	private void ScaleTo(Texture photo, bool isFrontFacing, bool isLoading = false)
	{
		var scale = (float)photo.width / (float)photo.height;
		var flipX = 1;
		var flipY = 1;

		if (Application.platform == RuntimePlatform.IPhonePlayer && isLoading && isFrontFacing)
		{
			flipY = -1;
			flipX = -1;
		}
		
		_webCamScreen.transform.localScale = new Vector3(scale * (isFrontFacing ? -flipX : flipX), flipY, 1);
		
		var imageRect = _webCamScreen.GetComponent<RectTransform>();
		var size = imageRect.sizeDelta.y;
		
		// The rect becomes square: its height, unless height times scale falls short of the width,
		// then width divided by scale; e.g. 800x600 at 1.778 gives 1067, so size stays 600.
		if (imageRect.sizeDelta.y * scale < imageRect.sizeDelta.x)
		{
			size = imageRect.sizeDelta.x * (1 / scale);
		}
			
		imageRect.sizeDelta = new Vector2(size, size);
	}

    #endregion

	#region IPointerEvents

	public void OnPointerUp(PointerEventData eventData)
	{
		// While the camera is off, a press starts the preview; while it runs, a press takes the
		// photo.
		if (!_webCam.IsRunning)
		{
            // The preview replaces the photo shown, so its texture is freed.
            if (_webCamScreen.texture is Texture2D) Destroy(_webCamScreen.texture);
            _webCam.TargetTexture = _webCamScreen;
			_webCam.TurnOnFrontCamera();
            _buttonImage.sprite = _takePhotoSprite;
            _webCamScreen.color = Color.white;
            _switchCameraButton.SetActive(true);

            _resetEraser.UpdateTextures = true;
        }
        else
        {
            var photo = _webCam.TakePhoto();

            _webCamScreen.texture = photo;
			ScaleTo(photo, _webCam.IsFrontFacing);
						
			_webCam.TurnOffCamera();
			_buttonImage.sprite = _defaultSprite;
            _switchCameraButton.SetActive(false);

            _resetEraser.UpdateTextures = false;
            SaveImage(photo);
        }
    }

    /// <summary>
    /// Left empty, but pointer-up only reaches objects that also handle pointer-down.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
    }

	#endregion
}
