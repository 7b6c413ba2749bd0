/*
 * Confirms deletion of the profile the activity feed is showing. OnEnable copies the feed's
 * CurrentId and shows that profile's look. DeleteProfile removes the profile, passes its id to
 * OnDeleteProfile listeners, then returns to the previous panel at the end of the frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DeleteProfilePanel : MonoBehaviour
{
    [SerializeField]
    private ActivityFeed _activityFeed;

    [SerializeField]
    private PanelAnimationController _panelAnimationController;

    public Image BackgroundImage;
    public Image HeadImage;
    public Image BodyImage;

    [SerializeField] public ChangeIntEvent OnDeleteProfile;

    private int _currentId;

    private void OnEnable()
    {
        // This is read on every enable, so the panel follows whichever profile CreateFeed set
        // last.
        _currentId = _activityFeed.CurrentId;

        var currentProfile = AppController.Instance.Profiles.ProfileLookInfo[_currentId-1];

        BackgroundImage.color = currentProfile.BackgroundColor;
        HeadImage.sprite = currentProfile.Head;
        BodyImage.sprite = currentProfile.Body;
    }

    public void DeleteProfile()
    {
        AppController.Instance.Profiles.DeleteProfile(_currentId);

        //fire off any delete actions
        if (OnDeleteProfile != null)
        {
            OnDeleteProfile.Invoke(_currentId);
        }
        StartCoroutine(ShowControl());
    }

    private IEnumerator ShowControl()
    {
        yield return new WaitForEndOfFrame();
        _panelAnimationController.ShowPreviousPanel();
    }
}
