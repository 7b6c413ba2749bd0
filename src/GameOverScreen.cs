/*
 * Shows or hides its own object; Show does not use the score it receives.
 */
using UnityEngine;

public class GameOverScreen : MonoBehaviour
{
    public void Show(int score)
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
