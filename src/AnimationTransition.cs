/*
 * Loads a chosen scene through the app controller once a named legacy Animation clip stops
 * playing.
 */
using UnityEngine;
using UnityEngine.UI;
using GAF.Core;
using Vuforia;

public class AnimationTransition : MonoBehaviour
{
    [SceneSelectAttribute]
    [SerializeField] private string _sceneToLoad;
    public Animation TargetAnimation;
	[SerializeField] private string _animationName = "C4D Animation Take";

	void Update()
	{
		// Checked every frame, so the load request repeats until this object goes away.
		if(!TargetAnimation.IsPlaying(_animationName))
		{
			StartTransition();
		}
	}

	public void StartTransition ()
	{	
		AppController.Instance.LoadScene(_sceneToLoad);
	}
}
