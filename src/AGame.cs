using UnityEngine;

/// <summary>
/// Base of the mini-games: leaving a game goes back to the town map, where games are started from.
/// </summary>
public abstract class AGame : MonoBehaviour {
    public void ToMainMenu() {
        AppController.Instance.LoadScene("TownMap");
    }
}
