/*
 * Serializable container pairing audio clips with a source and playback settings.
 */
using UnityEngine;

[System.Serializable]
public class SFX
{
    public AudioClip[] EventClips;
    public bool IsRandomOrNormalPlayback;
    public AudioSource CurrentEventSource;
    public int LastPlayedTrack;

    public bool Enabled = true;

}
