using Assets.Scripts.Device;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ButtonManager : MonoBehaviour
{
    [Header("Buttons")]
    [SerializeField] private GameObject _startButton;
    [SerializeField] private GameObject _photoButton;
    [SerializeField] private GameObject _doneButton;
    [SerializeField] private GameObject _backButton;
    [SerializeField] private GameObject _switchCamera;


    [Header("Render")]
    [SerializeField] private WebCamUI _webCam;
    [SerializeField] private RenderImage _renderImage;
    [SerializeField] private ResetEraser _resetEraser;
    [SerializeField] private Camera _backgroundCam;

    [Header("UI")]
    [SerializeField] private HideButton _hideButton;
    


    private bool _currentCamIsFront = true;
    private int _currentButtonPhase = 0;
    private Texture2D currentTexture;

    /// <summary>
    /// Refreshes the eraser once at startup, so it holds a state before any phase is chosen.
    /// </summary>
    private void Start()
    {        
        StartCoroutine(_resetEraser.UpdateOnce());
    }
    
    /// <summary>
    /// Start and Switch leave _currentButtonPhase unchanged, so Back always steps from the last
    /// Camera or Photo phase that was entered.
    /// </summary>
    public void SetButton(ButtonPhase phase)
    {
        switch (phase)
        {
            case ButtonPhase.Start:
                ToStart();
                break;
            case ButtonPhase.Camera:
                _currentButtonPhase = (int) phase;
                ToPhoto();
                break;
            case ButtonPhase.Photo:
                _currentButtonPhase = (int) phase;
                ToDone();
                break;
            case ButtonPhase.Back:
                // Back recurses with the phase whose enum value is one below the recorded one, so
                // it relies on the order of the ButtonPhase values.
                var index = _currentButtonPhase - 1;
                SetButton((ButtonPhase) index);
                break;
            case ButtonPhase.Switch:
                _webCam.SwitchCamera();
                break;
        }
    }

    private void ToPhoto()
    {
        _backButton.SetActive(true);
        _startButton.SetActive(false);
        _photoButton.SetActive(true);
        _switchCamera.SetActive(true);
        _doneButton.SetActive(false);

        _webCam.gameObject.SetActive(true);


        // Entering the camera phase always turns on the front camera; the photo it replaces in
        // the view is freed.
        if (_webCam.TargetTexture.texture is Texture2D) Destroy(_webCam.TargetTexture.texture);
        _webCam.TurnOnFrontCamera();
        _backgroundCam.gameObject.SetActive(true);

        // The ratio is width over height, so a 1080 by 1920 portrait screen gives 0.5625.
        _resetEraser.UpdateTextures = true;
        _resetEraser.SetEraserRatio(Screen.width / (float) Screen.height);
    }


    /// <summary>
    /// The back button stays as ToPhoto left it, so the user can still return from the captured
    /// photo.
    /// </summary>
    private void ToDone()
    {
        _startButton.SetActive(false);
        _photoButton.SetActive(false);
        _switchCamera.SetActive(false);
        _doneButton.SetActive(true);

        // The capture covers the full screen through the background camera, and OnComplete runs
        // once the coroutine has the texture.
        StartCoroutine(_renderImage.GetPhoto(new Rect(Vector2.zero, new Vector2(Screen.width, Screen.height)), _backgroundCam, OnComplete));
    }

    private void ToStart()
    {
        _backButton.SetActive(false);
        _startButton.SetActive(true);
        _photoButton.SetActive(false);
        _switchCamera.SetActive(false);
        _doneButton.SetActive(false);

        _resetEraser.UpdateTextures = false;
        StartCoroutine(_resetEraser.UpdateOnce());

        _webCam.TurnOffCamera();
        _webCam.gameObject.SetActive(false);
    }

    /// <summary>
    /// The previous capture is destroyed before the new one replaces it, so only one captured
    /// texture is held at a time.
    /// </summary>
    private void OnComplete(Texture2D tex)
    {
        Destroy(currentTexture);
        currentTexture = tex;
        _resetEraser.CaptureTexture(currentTexture);


        _webCam.TargetTexture.texture = _webCam.TakePhoto();
        // On iPhone the view's y scale is negated, which mirrors the displayed photo vertically.
        if(Application.platform == RuntimePlatform.IPhonePlayer){
            var scale = _webCam.transform.localScale;
            scale.y = -scale.y;
            _webCam.transform.localScale = scale;
        }
        _webCam.TurnOffCamera();
    }

    /// <summary>
    /// _currentCamIsFront starts true, matching ToPhoto, which always turns on the front camera
    /// first.
    /// </summary>
    private void SwitchCamera()
    {
        print(_currentCamIsFront);
        if (!_currentCamIsFront)
        {
            _webCam.TurnOnFrontCamera();
            _currentCamIsFront = true;
        }
        else
        {
            _webCam.TurnOnRearCamera();
            _currentCamIsFront = false;
        }
    }
    
}
