/*
 * When the button is released, it captures the full screen through renderCam and puts the result
 * on both the fullscreen webcam material and the eraser material. It then stops the webcam and
 * swaps the UI over to the tabs and done button.
 */
using UnityEngine;
using Assets.Scripts.Device;
using UnityEngine.EventSystems;

public class CameraButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public RenderImage renderImage;
    public GameObject silhouet;
    public GameObject cameraQuad;
    public GameObject tabParent;
    public GameObject doneButton;
    
    public WebCam webcam;
    public Texture2D camTex;
    
    public Material fullscreenWebcam;
    public Material eraserMaterial;

    public RectTransform renderRect;
    public Camera renderCam;

    /// <summary>
    /// Left empty on purpose, because Unity only delivers OnPointerUp to objects that also handle
    /// pointer down.
    /// </summary>
    public void OnPointerDown (PointerEventData eventData)
    {
    }

    public void OnPointerUp (PointerEventData eventData)
    {
        StartCoroutine(renderImage.GetPhoto( new Rect(Vector2.zero, new Vector2(Screen.width, Screen.height)), renderCam, OnComplete));
    }

    /// <summary>
    /// The button deactivates itself last, so it can't start another capture until something
    /// re-enables it.
    /// </summary>
    private void OnComplete(Texture2D camTex)
    {
        fullscreenWebcam.mainTexture = camTex;
        eraserMaterial.mainTexture = camTex;

        webcam.TurnOffCamera();
        webcam.gameObject.SetActive(false);
        tabParent.SetActive(true);
        doneButton.SetActive(true);
        gameObject.SetActive(false);
    }
}
