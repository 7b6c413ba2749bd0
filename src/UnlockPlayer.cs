/*
 * On start, moves the current profile up to TourComplete if it is behind, then saves it.
 */
using UnityEngine;

public class UnlockPlayer : MonoBehaviour {

    void Start () {
        // Profiles already at or past TourComplete stay unchanged and are not saved.
        if (AppController.Instance.Profiles.GetCurrentProfile().ProfileState < ProfileState.TourComplete) {
            AppController.Instance.Profiles.GetCurrentProfile().ProfileState = ProfileState.TourComplete;
            AppController.Instance.Profiles.SaveProfile();
        }
    }
}
