/*
 * Shows the pinboard button when the profile's progress is above zero, and otherwise the profile
 * button, by hiding the other one.
 */
using UnityEngine;

public class ChooseButton : MonoBehaviour {

    public GameObject ProfileButton;
    public GameObject PinboardButton;

    void Start () {
        if (AppController.Instance.Profiles.GetProgress() > 0)
        {
            ProfileButton.SetActive(false);
        }
        else 
        {
            PinboardButton.SetActive(false);
        }
    }
}
