/*
 * On Start, marks the game unlocked and saves the profile.
 */
using UnityEngine;

public class SuccesUnlockWriter : MonoBehaviour {
    private void Start() {
        AppController.Instance.Profiles.UnlockGame();
        AppController.Instance.Profiles.SaveProfile();
    }
}
