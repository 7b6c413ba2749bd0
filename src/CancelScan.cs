/*
 * Cancel button handler: loads the unlocked-app scene if the profile reports the game unlocked,
 * else the locked-app scene.
 */
using UnityEngine;

public class CancelScan : MonoBehaviour
{
    [SerializeField]
    [SceneSelect]
    private string _appLockedScene;

    [SerializeField]
    [SceneSelect]
    private string _appUnlockedScene;

    public void OnCancelClick()
    {
        AppController.Instance.LoadScene(AppController.Instance.Profiles.IsGameUnlocked() ? _appUnlockedScene : _appLockedScene);
    }
}
