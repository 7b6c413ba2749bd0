/*
 * On Start, hands the assigned audio mixer snapshot to the app's music manager for a crossfade.
 */
using UnityEngine;
using UnityEngine.Audio;

public class SnapshotSetter : MonoBehaviour {

    [SerializeField]
    private AudioMixerSnapshot _snapshot;
	    
    void Start ()
    {
        AppController.Instance.MusicManager.CrossfadeSnapshot(_snapshot, 1f);
    }

}
