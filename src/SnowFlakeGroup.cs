/*
 * Fades in, and optionally grows, every SnowFlake under this object. Start gives each flake the
 * canvas sprite, hides it and sets its scale from _curScale. After StartAnimation, each frame
 * raises alpha and scale by their speeds, clamped to 1 and TargetScale.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SnowFlakeGroup : MonoBehaviour
{
	private readonly List<SnowFlake> _flakes = new List<SnowFlake>();

	public float AlphaSpeed = 0.1f;
	public float ScaleSpeed = 0.1f;
	public bool NeedScale = true;

	public float TargetScale;
	public DrawableCanvasNew Canvas;

	private float _curAlpha;
	private float _curScale;

	private bool _play;

	public void StartAnimation()
	{
		_play = true;
	}

	private void Start()
	{
		Sprite spr = null;
		if (Canvas)
		{
			spr = new Sprite();
			spr = Sprite.Create(Canvas.Texture, new Rect(0, 0, Canvas.TextureWidth, Canvas.TextureHeight), Vector2.zero, 100f);
		}

		var childsObj = gameObject.GetComponentsInChildren<SnowFlake>();
		foreach (var obj in childsObj)
		{
			_flakes.Add(obj);
			obj.SetSprite(spr);
			if (NeedScale)
				obj.transform.localScale = Vector3.one * _curScale;	
			obj.SetAlpha(0);
		}
	}

	private void Update()
	{
		if (!_play)
			return;
		// The clamps at the end make these exact comparisons reachable; the frame that finds them
		// still runs the steps below.
		if (_curAlpha == 1 && _curScale == TargetScale)
			_play = false;

		_curScale += Time.deltaTime * ScaleSpeed;
		_curAlpha += Time.deltaTime * AlphaSpeed;

		for (var i = 0; i < _flakes.Count; i++)
		{
			var snow = _flakes[i];
			snow.SetAlpha(_curAlpha);
			if (NeedScale)
				snow.transform.localScale = snow.targetScale*_curScale;
		}

		if (_curScale >= TargetScale)
			_curScale = TargetScale;

		if (_curAlpha >= 1)
			_curAlpha = 1;

	}

}
