/*
 * Plays one of four clips assigned in the inspector through the AudioSource on this GameObject,
 * picked by the SoundType passed to PlaySound.
 */
using UnityEngine;

public class TabSounds : MonoBehaviour {

    [SerializeField]
    AudioClip _toolSound;

    [SerializeField]
    AudioClip _eraserSound;

    [SerializeField]
    AudioClip _colorSound;

    [SerializeField]
    AudioClip _inkSound;

    AudioSource audioSource;

    void Start () {
        // PlaySound depends on this cached source, so Start must have run and this GameObject must
        // carry an AudioSource.
        audioSource = GetComponent<AudioSource>();
	}
	
    public enum SoundType{
        Tool,
        Color,
        Ink,
        Eraser

    }

    public void PlaySound(SoundType soundType)
    {
        switch (soundType)
        {
            case TabSounds.SoundType.Tool:
                Play(_toolSound);
                break;

            case TabSounds.SoundType.Color:
                Play(_colorSound);
                break;

            case TabSounds.SoundType.Ink:
                Play(_inkSound);
                break;

            case TabSounds.SoundType.Eraser:
                Play(_eraserSound);
                break;
        }
    }

    void Play(AudioClip clip)
    {
        // Swapping the clip and calling Play restarts the source, so a new sound cuts off any
        // sound still playing.
        audioSource.clip = clip;
        audioSource.Play();
    }
}
