/*
 * Plays an erase sound only while the eraser brush is selected. A first touch beginning starts the
 * sound, and that touch ending or being cancelled stops it. SetInk with any other brush stops the
 * sound at once.
 */
using UnityEngine;

public class EraserSFX : MonoBehaviour {
    AudioSource sound;
    bool isErasing;
    
    void Awake()
    {
        sound = GetComponent<AudioSource>();
    }

	void Update ()
    {
        if (!isErasing)
            return;

	    // Only the first touch is checked, so other fingers neither start nor stop the sound.
	    if(Input.touchCount > 0)
        {
            if(Input.GetTouch(0).phase == TouchPhase.Began)
            {
                if (!sound.isPlaying)
                    sound.Play();
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
            {
                if (sound.isPlaying)
                    sound.Stop();
            }
        }
	}

    public void SetInk(BrushType brushType)
    {
        isErasing = brushType == BrushType.eraser;
        if(!isErasing && sound.isPlaying)
            sound.Stop();
    }
}
