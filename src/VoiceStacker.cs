/*
 * Plays voice-over clips at tutorial moments, with flags limiting repeats. Start writes 1 under a
 * per-version, per-profile tutorial key in PlayerPrefs. FirstBall plays clip 2 once, and only when
 * IsV2 is false. StartGame plays clip 1 on each call until FirstBall has played. BallFall plays
 * clip 0 once until Reset clears its flag.
 */
using UnityEngine;

public class VoiceStacker : MonoBehaviour
{
    private bool _once = false;
    private bool _firstFallBall = false;
    private bool _blockTutorial = false;

    public bool IsV2;

    void Start()
    {
        int profileID = AppController.Instance.Profiles.CurrentSelectedProfileID;
        PlayerPrefs.SetInt("SnowManStacker_tutorial_" + (IsV2 ? 2 : 1) + "_id" + profileID, 1);
    }

    public void FirstBall()
    {
        if (_blockTutorial || IsV2)
            return;

        if(!_once)
        {
            VoiceOverManager.Instance.Reset();
            
            VoiceOverManager.Instance.StartVoice(2);

            _once = true;
        }
    }

    public void StartGame()
    {
        if (_blockTutorial)
            return;

        if(!_once)
        {
            VoiceOverManager.Instance.StartVoice(1);

            _once = false;
        } 
    }

    public void BallFall()
    {
        if (_blockTutorial)
            return;

        if(!_firstFallBall)
        {
            VoiceOverManager.Instance.Reset();
           
            VoiceOverManager.Instance.StartVoice(0);

            _firstFallBall = true;
        }
    }

    public void Reset()
    {
        _firstFallBall = false;
    }
}
