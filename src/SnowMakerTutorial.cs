/*
 * Runs the voice-over tutorial for the snow-making screen. Start records in PlayerPrefs that the
 * current profile has seen it, shows the dotted guide and, after two seconds, plays voice 0 unless
 * drawing has begun. StartVoice2 and StartVoice3 stop the current voice and play voice 1 or 2;
 * StartVoice2 also hides the guide and the hint image. OnDrawBegan silences the voice and hides
 * the hint image.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SnowMakerTutorial : MonoBehaviour 
{
    public RectTransform Image;
    public Vector2 Voice1Pos2;
    public float Voice1Rot2;
    public UnityEngine.UI.Image DottedImage;
    int _blockTutorial;

    bool _drawing;

    void Start()
    {
        var curId = AppController.Instance.Profiles.CurrentSelectedProfileID;

		// The key joins the fixed prefix with the profile ID, so each profile has its own flag; it
		// is set to 1 on every start.
		PlayerPrefs.SetInt("SnowMaker_tutorial_id" + curId, 1);

        if(DottedImage)
            DottedImage.gameObject.SetActive(false);

        if(_blockTutorial == 1)
            return;

        if (DottedImage)
            DottedImage.gameObject.SetActive(true);

        StartCoroutine(StartTurotial());
    }

    IEnumerator StartTurotial()
    {
        yield return new WaitForSeconds(2);
        // If the player starts drawing within the first two seconds, the opening voice is skipped.
        if (_drawing)
            yield break;
        VoiceOverManager.Instance.StartVoice(0);
    }

    public void Voice1NextPos()
    {
        if(_blockTutorial == 1)
            return;
    }

    public void StartVoice2()
    {
        if (_blockTutorial == 1)
            return;

        if (DottedImage)
            DottedImage.gameObject.SetActive(false);

        VoiceOverManager.Instance.Reset();

        Image.gameObject.SetActive(false);

        VoiceOverManager.Instance.StartVoice(1);
    }

    public void StartVoice3()
    {
        if (_blockTutorial == 1)
            return;
        VoiceOverManager.Instance.Reset();
        VoiceOverManager.Instance.StartVoice(2);

    }

    public void OnDrawBegan()
    {
        if (_blockTutorial == 1)
            return;

        _drawing = true;
        VoiceOverManager.Instance.Reset();
        
        Image.gameObject.SetActive(false);
    }
}
