/*
 * Hides its object on the first user input after being enabled, and listens for input only while
 * enabled.
 */
using UnityEngine;

public class SnowmanTutorial : MonoBehaviour
{
    void OnEnable()
    {
        SnowmanStacker.OnUserInput += DisableTutorial;
    }

    void OnDisable()
    {
        SnowmanStacker.OnUserInput -= DisableTutorial;
    }

    void DisableTutorial()
    {
        gameObject.SetActive(false);
    }
}
