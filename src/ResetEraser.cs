/*
 * Gives the eraser and fullscreen background materials one of three textures. These are the
 * default image (ResetTexture, also run on Awake), a captured still (CaptureTexture, which stops
 * live updates), or the render camera's output taken once through UpdateOnce. A render texture
 * created here is kept in renderTex so it can be destroyed when it is replaced or when the
 * component is disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResetEraser : MonoBehaviour
{
	public bool UpdateTextures;
	
	[SerializeField]
	private Camera RenderCam;
    [SerializeField]
    private Material Eraser;
    [SerializeField]
    private Material FullscreenBackground;
    [SerializeField]
    private Texture2D Default;

	private RenderTexture renderTex;
	private Texture2D eraserTex;

    void Awake ()
    {
		ResetTexture();
	}
	
	/// <summary>
	/// While UpdateTextures is set, both materials show the live render camera output, creating a
	/// screen-sized target if none is set, which UpdateOnce and OnDisable destroy.
	/// </summary>
	void Update ()
	{
		if (UpdateTextures)
		{
			if (RenderCam.targetTexture == null)
			{
				renderTex = new RenderTexture(Screen.width, Screen.height, 24);
				RenderCam.targetTexture = renderTex;
			}

	        Eraser.mainTexture = RenderCam.targetTexture;
            FullscreenBackground.mainTexture = RenderCam.targetTexture;
		}
	}

	public void ResetTexture ()
	{
		// Without a default texture nothing changes, not even the eraser aspect.
		if (!Default)
			return;

		float aspectRatio = (float)Screen.width / (float)Screen.height;
		SetEraserRatio(aspectRatio);

		Eraser.mainTexture = Default;
		FullscreenBackground.mainTexture = Default;
        // The background aspect follows the texture, so 2048 by 1024 gives 2, while the eraser
        // aspect follows the screen.
        FullscreenBackground.SetFloat("_Aspect", (float)Default.width / (float)Default.height);
    }

	public void SetEraserRatio (float ratio)
	{
		Eraser.SetFloat("_Aspect", ratio);
	}

	public void CaptureTexture (Texture2D _tex)
	{
		UpdateTextures = false;
		Eraser.mainTexture = _tex;
		FullscreenBackground.mainTexture = _tex;
        FullscreenBackground.SetFloat("_Aspect", (float)_tex.width / (float)_tex.height);
    }

	public IEnumerator UpdateOnce ()
	{
		RenderCam.gameObject.SetActive(true);
		yield return new WaitForEndOfFrame();

        if (renderTex)
            Destroy(renderTex);
		
		renderTex = new RenderTexture(Screen.width, Screen.height, 24);
        RenderCam.targetTexture = renderTex;

        // Waits one more frame after assigning the new target before handing it to the materials.
        yield return 1;

        Eraser.mainTexture = RenderCam.targetTexture;
        FullscreenBackground.mainTexture = RenderCam.targetTexture;
    }

	void OnDisable ()
	{
		if (renderTex)
			Destroy(renderTex);
	}
}
