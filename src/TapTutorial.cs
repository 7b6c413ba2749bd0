/*
 * Shows an animated tap hint once per profile and version, remembering in PlayerPrefs that it was
 * shown. Start builds the per-profile key and subscribes to the game's input event. When the
 * stored flag is not 1, it sets the animator's IsShown and saves the flag at once. The first input
 * while the object is active hides it; an input arriving while it is inactive only unsubscribes.
 */
using UnityEngine;

public class TapTutorial : MonoBehaviour
{

    private string TUTORIAL_PLAYER_PREFS = "SnomanStaker_IsTutorialShown";
    public bool _isTutorialShown = false;

    private bool _isUserTapped = false;
    private Animator _animator;

    public bool IsV2;

    void Start()
    {
        int profileID = AppController.Instance.Profiles.CurrentSelectedProfileID;
        // The profile ID and _v1 or _v2 are appended to the key, so profile 7 with IsV2 ends in
        // 7_v2.
        TUTORIAL_PLAYER_PREFS += profileID + "_v" + (IsV2 ? 2 : 1);
        _animator = GetComponent<Animator>();
        SnowmanStacker.OnUserInput += OnInput;
        // The hint shows only while this profile has not seen it.
        if (!ReadFromPlayerPrefs())
            ActivateTutorial();
    }

    private void ShowTutorial()
    {
        _animator.SetBool("IsShown", true);
        WriteToPlayerPrefs();
    }

    private void StopTutorial()
    {
        _animator.StopPlayback();
        gameObject.SetActive(false);
    }

    private void OnInput()
    {
        if (gameObject.activeSelf)
        {
            StopTutorial();
            _isTutorialShown = true;
            WriteToPlayerPrefs();
        }
        else
        {
            SnowmanStacker.OnUserInput -= OnInput;
        }
    }

    void OnDisable()
    {
        SnowmanStacker.OnUserInput -= OnInput;
    }

    public void ActivateTutorial()
    {
        ShowTutorial();
    }

    private void WriteToPlayerPrefs()
    {
        PlayerPrefs.SetInt(TUTORIAL_PLAYER_PREFS, 1);
    }

    public bool ReadFromPlayerPrefs()
    {
        _isTutorialShown = (PlayerPrefs.GetInt(TUTORIAL_PLAYER_PREFS, 0) == 1);

        return _isTutorialShown;
    }
}
