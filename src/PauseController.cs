using UnityEngine;

/// <summary>
/// Pauses by showing this object's Canvas and setting Time.timeScale to 0; Close restores time at
/// once but clears the static IsPaused flag 0.1 seconds later, and destruction resets both.
/// </summary>
public class PauseController : MonoBehaviour 
{

	public static bool IsPaused = false;

	private Canvas _canvas;

	void Awake ()
	{
		_canvas = GetComponent<Canvas>();
		_canvas.enabled = false;
	}

	public void Open ()
	{
		IsPaused = true;
		_canvas.enabled = true;
		Time.timeScale = 0;
	}

	public void Close ()
	{
		Invoke("UnPause", 0.1f);
		_canvas.enabled = false;
		Time.timeScale = 1;
	}

	private void UnPause ()
	{
		IsPaused = false;
	}

	public void Retry ()
	{
		Application.LoadLevel(Application.loadedLevelName);
	}

	void OnDestroy ()
	{
		IsPaused = false;
		Time.timeScale = 1;
	}

}
