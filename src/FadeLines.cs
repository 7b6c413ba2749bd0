/*
 * After StartFading is called, fades the attached Image's alpha from 1 to 0 over one second and
 * then destroys its GameObject.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FadeLines : MonoBehaviour {

    private Image _image;

    private float _fadeTime = 1;

    private Color _color = Color.white;

    public void StartFading()
    {
        // The Image is fetched here rather than in Awake, so StartFading must run before Fade uses
        // _image.
        _image = GetComponent<Image>();
        StartCoroutine(Fade());
    }

	private IEnumerator Fade()
	{
	    while (_fadeTime > 0)
	    {
	        _fadeTime -= Time.deltaTime;
            _color.a = _fadeTime / 1;
            _image.color = _color;
            yield return 0;
	    }

        Destroy(gameObject);
	}
}
