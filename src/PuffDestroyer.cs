using UnityEngine;

/// <summary>
/// Removes a puff object once its particle system has stopped and has no live particles.
/// </summary>
public class PuffDestroyer : MonoBehaviour {
	public ParticleSystem Particles;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if (Particles.IsAlive () == false && Particles.isPlaying == false)
			Destroy (gameObject);
		
	}

	void OnApplicationQuit()
	{
		Destroy(gameObject);
	}
}
