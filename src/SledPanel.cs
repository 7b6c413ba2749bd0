using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One of the sled racer's popups (end, missed, stuck, screenshot): shows the level reached and
/// the hearts collected.
/// </summary>
public class SledPanel : MonoBehaviour
{
    public Text LevelText;
    public Text HeartsText;

    /// <summary>
    /// Activates the panel with the given numbers; either label may be left out.
    /// </summary>
    public void ShowPanel(int levelNumber, int hearts)
    {
        if (LevelText != null)
            LevelText.text = levelNumber.ToString();

        if (HeartsText != null)
            HeartsText.text = hearts.ToString();

        gameObject.SetActive(true);
    }
}
