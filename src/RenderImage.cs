using UnityEngine;
using System.Collections;

public class RenderImage : MonoBehaviour {
	public delegate void Callback(Texture2D tex);

	/// <summary>
	/// Renders renderCam into a temporary texture for one frame and reads sizeRect from it into a
	/// new RGB24 texture owned by the callback.
	/// </summary>
	public IEnumerator GetPhoto (Rect sizeRect, Camera renderCam, Callback callback)
	{
		renderCam.gameObject.SetActive(true);

		RenderTexture renderTex = RenderTexture.GetTemporary(Screen.width, Mathf.FloorToInt (Screen.height * renderCam.orthographicSize), 24);
		renderCam.targetTexture = renderTex;

		// ReadPixels must run after rendering has finished for the frame.
		yield return new WaitForEndOfFrame();

		RenderTexture.active = renderTex;
		Texture2D camTex = new Texture2D(Mathf.RoundToInt(sizeRect.width), Mathf.RoundToInt(sizeRect.height), TextureFormat.RGB24, false);
		camTex.ReadPixels(sizeRect, 0, 0);
		camTex.Apply();

		// The temporary texture is released, and the camera and the active target detached, before
		// the callback so none outlives the capture.
		RenderTexture.active = null;
		RenderTexture.ReleaseTemporary(renderTex);
		renderCam.targetTexture = null;

		renderCam.gameObject.SetActive(false);

		callback(camTex);
	}
}
