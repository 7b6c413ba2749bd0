/*
 * At Start, activates every Particles object once AppController's profile progress is at least 7,
 * else deactivates any that are active.
 */
using UnityEngine;

public class EndParticles : MonoBehaviour
{
	public GameObject[] Particles;

	// Use this for initialization
	void Start ()
	{
		if (AppController.Instance.Profiles.GetProgress() >= 7)
		{
			for (int i = 0; i < Particles.Length; i++)
			{
				Particles[i].SetActive(true);
			}
		}
		else
		{
			for (int i = 0; i < Particles.Length; i++)
			{
				if (Particles[i].activeSelf)
					Particles[i].SetActive(false);
			}
		}
	}
}
