/*
 * Plays sound effects in response to static game events. Awake publishes the component in
 * Instance, and Start calls Initialize, which gives each SoundEffectEvents entry an AudioSource if
 * it lacks one and subscribes the private listeners. The static Call methods raise an event with a
 * fixed id or a caller-supplied index. Each listener maps the event to one entry of
 * SoundEffectEvents and one PlaySound overload. The overloads differ in whether they restart a
 * playing source, loop it, or lower its volume.
 */
using UnityEngine;
using System;

public class SFXManager : MonoBehaviour {
	/// <summary>
	/// Every event passes the sender and an int that only PlayLoopedSound and FadeOutSound use as
	/// an index into SoundEffectEvents.
	/// </summary>
	public delegate void IntParameterId(object sender, int trackId);
	
	/// <summary>
	/// Set in Awake; if several managers exist, the last one to wake is kept.
	/// </summary>
	public static SFXManager Instance;
	public SFX[] SoundEffectEvents;

	private void Awake() {
	    Instance = this;
	}

	// Use this for initialization
	void Start () {
		Initialize ();
	}
    
    /// <summary>
    /// The static events start with no listeners, so every Call method below throws until
    /// Initialize has subscribed one to each. Listeners are never removed.
    /// </summary>
    public static event IntParameterId OnStackedBall;
    public static event IntParameterId OnDroppedBall;
    public static event IntParameterId OnDestroyedBall;
    public static event IntParameterId OnScreenTouched;
    public static event IntParameterId OnLifeLoosed;
    public static event IntParameterId OnTowerTumbled;
    public static event IntParameterId OnFadeOutSound;
    public static event IntParameterId OnPlayLoopedSound;

    /// <summary>
    /// PlaySound_1 through PlaySound_5 ignore the id argument; the entry played depends on which
    /// listener Initialize attached, and this event reaches PlaySound_3.
    /// </summary>
    public static void CallOnScreenTouched(object sender){
		OnScreenTouched (sender,4);
	}
	
	/// <summary>
	/// Stacking has two listeners, so entries 1 and 4 are both played, in subscription order.
	/// </summary>
	public static void CallOnStackedBall(object sender) {
		OnStackedBall (sender,1);
	}
	
	public static void CallOnDroppedBall(object sender) {
		OnDroppedBall (sender,0);
	}
	
	public static void CallOnDestroyedBall(object sender) {
		OnDestroyedBall (sender,3);
	}
	
	public static void CallOnLifeLoosed(object sender) {
		OnLifeLoosed (sender, 2);
	}

    public static void CallTowerTumbling(object sender)
    {
        OnTowerTumbled(sender, 5);
    }

    public static void CallSoundFadeOut(object sender,int index)
    {
        OnFadeOutSound(sender, index);
    }

    public static void CallPlayLoopedSound(object sender,int index)
    {
        OnPlayLoopedSound(sender, index);
    }

   

    #region Listeners

    private void PlaySound_0(object sender, int index) {
        SFX drop = SoundEffectEvents[0];
        // Uses the four-argument overload with playAnayway true, so clip 0 of entry 0 restarts
        // even if it is already playing.
        PlaySound(drop.CurrentEventSource, drop.EventClips[0], false, true);
    }
    private void PlaySound_1(object sender, int index) {
        PlaySound(1);
    }
    private void PlaySound_2(object sender, int index) {
        PlaySound(2);
    }
    private void PlaySound_3(object sender, int index) {
        PlaySound(3);
    }

    private void PlaySound_4(object sender, int index) {
        PlaySound(4);
    }

    private void PlaySound_5(object sender, int index)
    {
        // With fewer than six entries, tumbling plays nothing.
        if (SoundEffectEvents.Length <= 5) return;
        PlaySound(SoundEffectEvents[5].CurrentEventSource, SoundEffectEvents[5].EventClips[0], false);
    }

    private void PlayLoopedSound(object sender, int index)
    {
        if (index >= SoundEffectEvents.Length) return;
        PlaySound(SoundEffectEvents[index].CurrentEventSource, SoundEffectEvents[index].EventClips[0],0);
    }

    private void FadeOutSound(object sender, int index)
    {
        if (index >= SoundEffectEvents.Length) return;
        FadeOutSound(SoundEffectEvents[index].CurrentEventSource);
    }
    #endregion





    public void PlaySound(int eventId) {
        SFX sfxToPlay;
		try
		{
			// An out-of-range eventId throws IndexOutOfRangeException, which is caught and treated
			// as nothing to play.
			sfxToPlay = SoundEffectEvents[eventId];
        }
        catch(Exception)
        {
			return;
		}

		//don't play the SFX if it's disabled
		if (!sfxToPlay.Enabled) {
			return;
		}

		int trackToPlay;
		// When IsRandomOrNormalPlayback is true, clips play in sequence through GetNextTrack; when
		// false, a random clip is picked.
		if (sfxToPlay.IsRandomOrNormalPlayback) {
			trackToPlay = GetNextTrack(sfxToPlay);
		} else {
			trackToPlay = RandomizeTrack(sfxToPlay.EventClips);
        }
		
		PlaySound(sfxToPlay.CurrentEventSource, sfxToPlay.EventClips[trackToPlay]);
	}

	/// <summary>
	/// Inits all available sfx 
	/// </summary>
	void Initialize() {
		for (int i = 0; i < this.SoundEffectEvents.Length; i++) {
			// Unity's bool conversion treats a missing or destroyed source as false; every added
			// source lives on this manager's GameObject.
			if (!this.SoundEffectEvents[i].CurrentEventSource) {
				this.SoundEffectEvents[i].CurrentEventSource = base.gameObject.AddComponent<AudioSource>();
			}
			this.SoundEffectEvents[i].CurrentEventSource.playOnAwake = false;
		}

        //Attach Listeners to events
        OnDroppedBall += PlaySound_0;
        OnStackedBall += PlaySound_1;
        OnLifeLoosed += PlaySound_2;
        OnScreenTouched += PlaySound_3;
        OnDestroyedBall += PlaySound_3;
        OnStackedBall += PlaySound_4;
        OnTowerTumbled += PlaySound_5;
        OnPlayLoopedSound += PlayLoopedSound;
        OnFadeOutSound += FadeOutSound;
    }
    
    /// <summary>
    /// Play is called only when the source is idle, so this call does not restart a sound that is
    /// already playing.
    /// </summary>
    private void PlaySound(AudioSource source, AudioClip clip) {
		if(!clip || !source) {
			return;
		}

		source.clip = clip;

		//Don't try to play the sfx if it's already playing
		if (!source.isPlaying) {
			source.Play ();
		}
	}
    private void PlaySound(AudioSource source, AudioClip clip,bool IsShaking)
    {
        if (!clip || !source)
        {
            return;
        }

        source.clip = clip;

        // With IsShaking false the clip is played at once, then set to half volume and looping,
        // and PlayDelayed is called with a 5 second delay.
        if (!IsShaking)
        {
            source.Play();
            IsShaking = true;
            source.volume = 0.5f;
            source.loop = true;
            source.PlayDelayed(5);
        }
    }
    private void PlaySound(AudioSource source, AudioClip clip,int someNumber)
    {
        if (!clip || !source)
        {
            return;
        }

        // Starts half-volume looping playback only when the source is idle, so repeated calls keep
        // a single loop running.
        if (!source.isPlaying)
        {
            source.clip = clip;
            source.volume = 0.5f;
            source.loop = true;
            source.Play();
        }
    }
    /// <summary>
    /// playAnayway true skips the isPlaying check and restarts the clip; false hands over to the
    /// IsShaking overload.
    /// </summary>
    private void PlaySound(AudioSource source, AudioClip clip, bool IsShaking,bool playAnayway)
    {
        if (playAnayway)
        {
            if (!clip || !source)
            {
                return;
            }

            source.clip = clip;
            source.Play();
        }
        else
        {
            PlaySound(source, clip, IsShaking);
        }
    }

    void FadeOutSound(AudioSource source)
    {
        // Any exception from Stop, such as one from a null source, is swallowed.
        try
        {
            source.Stop();
        }
        catch(Exception)
        {
            
        }
    }

	private int RandomizeTrack(AudioClip[] clips) {
		// Random.Range with int arguments excludes the upper bound, so the result is always a
		// valid clip index.
		return UnityEngine.Random.Range(0, clips.Length);
    }

	private int GetNextTrack(SFX currentSFX) {
		//increase array index (when ever coming to end of the array move to beginning/index 0)
		if (currentSFX.LastPlayedTrack == currentSFX.EventClips.Length - 1) {
			// Cycles 0, 1, and so on up to the last index, then back to 0; for example, with 3
			// clips and LastPlayedTrack 2 the next track is 0.
			currentSFX.LastPlayedTrack = 0;
		} else {
			currentSFX.LastPlayedTrack++;
		}
		
		return currentSFX.LastPlayedTrack;
	}
}
