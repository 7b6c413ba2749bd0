/*
 * Waits for the GAF baked movie clip on this GameObject to stop playing, then drops the clip
 * asset's loaded texture references and loads the chosen scene through the app controller.
 */
using UnityEngine;
using UnityEngine.UI;
using GAF.Core;
using Vuforia;

public class GafTransition : MonoBehaviour
{
    [SceneSelectAttribute]
    [SerializeField] private string _sceneToLoad;
    private GAFBakedMovieClip _gafMovieClip;

	void Awake()
	{
		_gafMovieClip = GetComponent<GAFBakedMovieClip>();
	}

	void Update()
	{
		if(!_gafMovieClip.isPlaying())
		{
			StartTransition();
		}
	}

	public void StartTransition ()
	{
		_gafMovieClip.asset.dropLoadedTexturesReferences();
		AppController.Instance.LoadScene(_sceneToLoad);
	}
}
