/*
 * Plays numbered voice prompts through VoiceOverManager in reply to game events. Start marks the
 * tutorial as seen for the current profile and variant. _once lets the draw prompt play a single
 * time, and _prevSound records which prompt OnEndMusic should follow up. Each handler except
 * OnEndMusic and ResetOnThrow returns early while _blocked is set.
 */
using UnityEngine;

public class SledVoice : MonoBehaviour
{
    [SerializeField]
    private GameObject _tapTutorial;

    public Vector2 VoiceFailRetry;
    public Vector2 VoiceFailMenu;

    public bool IsV2;


    private bool _blocked;
    private bool _once; // Только один раз воспроизводить..

    private int _prevSound = -1;
	
	void Start ()
    {
        int id = AppController.Instance.Profiles.CurrentSelectedProfileID;

        _blocked = false;

        // For example, with IsV2 false and profile 7 the key is "SledRacer_tutorial_1_id7", stored
        // as 1.
        PlayerPrefs.SetInt("SledRacer_tutorial_" + (IsV2 ? 2 : 1) + "_id" + id, 1); // Проходил..
    }
	
    public void OnFail()
    {
        if (_blocked)
            return;

        VoiceOverManager.Instance.Reset();
        VoiceOverManager.Instance.StartVoice(1);

        _prevSound = -1;
    }

    public void OnFailRetry()
    {
        if (_blocked)
            return;

        _prevSound = -1;
    }

    public void OnFailMenu()
    {
        if (_blocked)
            return;

        _prevSound = -1;
    }

    public void OnStartDraw()
    {
        if (_blocked)
            return;

        if (_once)
            return;

        _prevSound = -1;
    }

    public void OnEndDraw()
    {
        if (_blocked)
            return;

        if (_once)
            return;

        // _prevSound is stored as 3 so that, when this prompt ends, OnEndMusic chains to
        // OnLetKeep.
        VoiceOverManager.Instance.StartVoice(3);
        _prevSound = 3;

        _tapTutorial.SetActive(true);

        _once = true;
    }

    public void OnEndMusic()
    {
        // Only 3 and 10 lead anywhere; -1 or any other value makes this a no-op.
        if(_prevSound == 3) // 3 voice
        {
            OnLetKeep();
        }
        else if(_prevSound == 10)
        {
            V2StartDraw(); // 10  voice
        }
    }

    /// <summary>
    /// The follow-up of prompt 3, which OnEndDraw played once and then set _once.
    /// </summary>
    public void OnLetKeep()
    {
        if (_blocked)
            return;

        // Unlike the draw handlers, this one does not check _once, so the chained call still runs
        // after OnEndDraw set it.
        VoiceOverManager.Instance.StartVoice(0);
        _prevSound = -1;

        _once = true;
    }

    public void V2StartDraw()
    {
        if (_blocked)
            return;

        if (_once)
            return;

        VoiceOverManager.Instance.Reset();
        VoiceOverManager.Instance.StartVoice(3);
        // Prompt 3 plays here too, but _prevSound is cleared, so OnEndMusic does not chain to
        // OnLetKeep afterwards.
        _prevSound = -1;

        _once = true;
    }

    /// <summary>
    /// Skips the _blocked check and sets _once, so later draw prompts no longer play.
    /// </summary>
    public void ResetOnThrow()
    {
        VoiceOverManager.Instance.Reset();
        _once = true;
    }
}
