/*
 * Writes the score as plain text and shows one image per remaining life.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthBar : MonoBehaviour
{
    public Image[] HealthImages;
    public Text ScoreText;

    public void UpdateScore(int score)
    {
        ScoreText.text = score.ToString();
    }

    public void UpdateHealth(int health)
    {
        for(int i = 0; i < HealthImages.Length; i++)
        {
            // Image i is visible when i < health, so health 2 shows images 0 and 1, and zero or
            // less hides all of them.
            HealthImages[i].gameObject.SetActive(i <= health - 1);
        }
    }
}
