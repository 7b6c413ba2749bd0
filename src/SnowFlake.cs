/*
 * Moves one UI snow flake. Awake caches the child Images and picks a random size factor. Each
 * frame the flake spins and, when a SnowFlakeSystem is set, moves, scales and fades along that
 * system's curves, sampled at the elapsed fraction of LifeTime, until that time runs out and the
 * object is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SnowFlake : MonoBehaviour
{
	private readonly List<Image> _images = new List<Image>();
	public SnowFlakeSystem System;

	public Vector3 targetScale = Vector3.one;
	protected float _alpha = 1f;

	public float NewInitSize = 1f;
	private float _time;
	public Vector3 Position;
	public float RotationVelocity;

	#region Config

	public float LifeTime { get; set; }
	public float Velocity { get; set; }
	public float InitSize { get; set; }

	#endregion

	public void SetSprite(Sprite spr)
	{
		for (var i = 0; i < _images.Count; i++)
		{
			_images[i].sprite = spr;
		}
	}

	public void SetAlpha(float a)
	{
		_alpha = a;
		for (var i = 0; i < _images.Count; i++)
		{
			var col = _images[i].color;
			col.a = a;
			_images[i].color = col;
		}

	}

	public void SetImage(Sprite _sprite)
	{
		var img = GetComponentsInChildren<Image>();
		foreach (var image in img)
		{
			image.sprite = _sprite;
		}
	}

	private void Awake()
	{
		var img = gameObject.GetComponentsInChildren<Image>();
		foreach (var image in img)
		{
			_images.Add(image);
		}
		// The size factor lies between 0.5 and 1 and scales the size curve in Update.
		NewInitSize = Random.Range(0.5f, 1f);
	}

	protected virtual void Update()
	{
		transform.Rotate(Vector3.forward, RotationVelocity*Time.deltaTime);

		// With no system set, the flake only rotates, and _time never advances, so it is never
		// destroyed.
		if (!System)
			return;

		// Normalised age: with a LifeTime of 4 and a _time of 1, t is 0.25.
		var t = _time/LifeTime;
		var v = new Vector3(System.VelocityXOverTime.Evaluate(t), System.VelocityYOverTime.Evaluate(t), 0);


		transform.position += v*Time.deltaTime*Velocity;
		transform.localScale = System.SizeOverLifeTime.Evaluate(t)*NewInitSize*Vector3.one;
		if (System.AlphaOverLifeTime.length > 0)
		{
			SetAlpha(System.AlphaOverLifeTime.Evaluate(t));
		}
		_time += Time.deltaTime;
		if (_time > LifeTime)
			Destroy(gameObject);
	}
}
