/*
 * On Awake, jumps straight to the configured scene when the profile already reports the game
 * unlocked.
 */
using UnityEngine;

public class CheckUnlock : MonoBehaviour
{
    [SerializeField]
    [SceneSelect]
    private string _sceneToLoad;

    private void Awake()
    {
		if (AppController.Instance.Profiles.IsGameUnlocked())
        {
            AppController.Instance.LoadScene(_sceneToLoad);
        }
    }
}
