/*
 * Captures what the photo camera sees into a screen-sized texture and hands it to the profile
 * store as a saved image of the configured gallery type. Afterwards it either loads the configured
 * scene or restores the camera's original enabled state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class SaveCreation : MonoBehaviour
{
    [SerializeField, SceneSelect]
    private string _sceneToLoad;

    [SerializeField]
    private Camera _photoCamera;

    [SerializeField]
    private GameObject _stickerParent;

    [SerializeField]
    private Transform _photoCanvas;

    [SerializeField]
    private GalleryType _galleryType;

    private bool _startEnabled;

    private void Awake()
    {
        if (_photoCamera != null)
        {
            // The enabled state is remembered so the camera can be switched back after a capture
            // when no scene is loaded.
            _startEnabled = _photoCamera.enabled;
        }
    }

    public void TakeScreenshot(int id = -1)
    {
        // Coroutines cannot start on an inactive GameObject, so the object is activated first.
        gameObject.SetActive(true);

        StartCoroutine(TakePhoto(id));
    }

    IEnumerator TakePhoto(int id = -1)
    {
        // wait for graphics to render
        yield return new WaitForEndOfFrame();

        if (_photoCamera)
        {
            _photoCamera.enabled = true;
        }

        if (_stickerParent != null && _photoCanvas != null)
        {
            // The stickers are moved under the photo canvas, keeping their local layout, so the
            // camera renders them; they are not moved back afterwards.
            _stickerParent.transform.SetParent(_photoCanvas, false);
        }

        //Create the screen capture
        var tex = new Texture2D(Mathf.RoundToInt(Screen.width), Mathf.RoundToInt(Screen.height), TextureFormat.RGB24, false);
        // The camera renders into a temporary screen-sized target with a 24-bit depth buffer.
        // ReadPixels copies from whichever RenderTexture is active, so the target is set before
        // reading and cleared after.
        var rt = RenderTexture.GetTemporary(tex.width, tex.height, 24);
        _photoCamera.targetTexture = rt;
        _photoCamera.Render();
        RenderTexture.active = rt;
        tex.ReadPixels(new Rect(0, 0, tex.width, tex.height), 0, 0);
        _photoCamera.targetTexture = null;
        RenderTexture.active = null;
        RenderTexture.ReleaseTemporary(rt);

        // The id is passed through unchanged, and SaveImage skips handbook images with an id of 1
        // or less.
        AppController.Instance.Profiles.SaveImage(tex, _galleryType, id);

        // SaveImage has already written the PNG, so the texture is freed here.
        Destroy(tex);

        if (!string.IsNullOrEmpty(_sceneToLoad))
        {
            AppController.Instance.LoadScene(_sceneToLoad);
        }
        else if (_photoCamera)
        {
            _photoCamera.enabled = _startEnabled;
        }
    }
}
