/*
 * Above YToMelt, the flake moves normally; at or below it, the flake fades by SpeedMelting per
 * second and is destroyed at zero.
 */
using UnityEngine;

public class SnowFlakeMelting : SnowFlake
{

	public float YToMelt;
	public float SpeedMelting = 0.3f;
	

	protected override void Update()
	{
		if (transform.position.y > YToMelt)
			base.Update();
		else
		{
			_alpha -= Time.deltaTime*SpeedMelting;
			if (_alpha <= 0f)
			{
				_alpha = 0f;
				Destroy(gameObject);
				return;
			}
			SetAlpha(_alpha);
		}
	}

}
