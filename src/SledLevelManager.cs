using UnityEngine;

/// <summary>
/// Holds the sled racer's level objects and keeps only the current one active.
/// </summary>
public class SledLevelManager : MonoBehaviour
{
    [Tooltip("The level objects in play order; only the current one is active")]
    public GameObject[] Levels;

    private int _currentLevel;

    /// <summary>
    /// Shows the current level once the scene's objects are all set up, before the first frame.
    /// </summary>
    private void Start()
    {
        ShowCurrentLevel();
    }

    /// <summary>
    /// Goes back to the first level.
    /// </summary>
    public void Reset()
    {
        _currentLevel = 0;
        ShowCurrentLevel();
    }

    /// <summary>
    /// Moves on to the next level. Returns false, and leaves the current level in place, when the
    /// current level is the last one.
    /// </summary>
    public bool NextLevel()
    {
        if (Levels == null || _currentLevel + 1 >= Levels.Length)
            return false;

        _currentLevel++;
        ShowCurrentLevel();
        return true;
    }

    private void ShowCurrentLevel()
    {
        if (Levels == null)
            return;

        // The others are switched off first, so the new level's objects wake into a scene
        // without the old ones.
        for (int i = 0; i < Levels.Length; i++)
        {
            if (i != _currentLevel && Levels[i] != null)
                Levels[i].SetActive(false);
        }

        if (_currentLevel < Levels.Length && Levels[_currentLevel] != null)
            Levels[_currentLevel].SetActive(true);
    }
}
