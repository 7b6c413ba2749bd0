/*
 * Colours and dresses a button with the current profile's looks on start. On press it logs an
 * analytics event and loads the profile selection scene.
 */
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

[RequireComponent(typeof(Button))]
public class ToProfileButton : MonoBehaviour
{
    public Image BackgroundImage;
    public Image HeadImage;
    public Image BodyImage;

    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnButtonPressed);
        // Looks are read once at start, so a later profile change shows only after the scene
        // reloads.
        ProfileLooks looks = AppController.Instance.Profiles.GetProfileLooks();
        BackgroundImage.color = looks.BackgroundColor;
        HeadImage.sprite = looks.Head;
        BodyImage.sprite = looks.Body;
    }

    private void OnButtonPressed()
    {
        AppController.Instance.Analytics.LogEvent(new EventHitBuilder().SetEventCategory("ProfileButton").SetEventAction("BackToHomeLP"));
        AppController.Instance.LoadScene("ProfileSelection");
    }
}
