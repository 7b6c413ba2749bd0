/*
 * Turns the canvas drawing into a captured snow flake. Start spawns the prefab on layer 13,
 * showing the canvas texture. The tenth Update copies the camera's target texture into
 * SnowFlakeTexture, then disables the camera and this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class SnowFlakeRenderer : MonoBehaviour
{
	public SnowFlake SnowFlakePrefab;
	public DrawableCanvasNew Canvas;
	public Camera CameraObject;
	public Image BgImage;
	public AnimationCurve XDensity;
	public AnimationCurve YDensity;

	public Texture2D SnowFlakeTexture
	{
		get; private set;
	}

	private int _xUpdate;

	private void Start()
	{
		SnowFlakeTexture = null;
		_xUpdate = 0;
		var spr = Sprite.Create(Canvas.Texture,
					new Rect(0, 0, Canvas.TextureWidth, Canvas.TextureHeight), Vector2.zero, 100f);
		var t = Instantiate(SnowFlakePrefab);
		t.transform.SetParent(transform);
		t.transform.localScale = Vector3.one;
		t.transform.localPosition = Vector3.zero;
		t.gameObject.layer = 13;
		
		var childsObj = t.GetComponentsInChildren<Image>();
		foreach (var child in childsObj)
			child.sprite = spr;
	}

	private void Update()
	{
		_xUpdate++;
		// This passes only when the counter equals 10, so nine frames run before the capture.
		if (_xUpdate < 10 || _xUpdate > 10)
			return;
		
		var width = CameraObject.targetTexture.width;
		var height = CameraObject.targetTexture.height;

		SnowFlakeTexture = new Texture2D(width, height, TextureFormat.ARGB32, false);
		// ReadPixels reads from the active render texture, so the camera's target is made active
		// first; Apply uploads the copied pixels.
		RenderTexture.active = CameraObject.targetTexture;
		SnowFlakeTexture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		SnowFlakeTexture.Apply();
		RenderTexture.active = null;
		CameraObject.gameObject.SetActive(false);
		gameObject.SetActive(false);
	}

}
