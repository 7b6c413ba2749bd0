/*
 * Holds tunable game values and exposes the most recently awakened instance through a static
 * property, which becomes null whenever any instance is destroyed.
 */
using UnityEngine;

public class GameSettings : MonoBehaviour
{
    public int InitCountLives = 3;
    public float CameraInitSpeed;
    public float CameraSpeedInscrease;
    public int IncreaseEveryNumTap;

    //Probability get bad decoration
    public int ProbabilityGetBadPercent = 10;
    public int ScoreForTap;

    private static GameSettings _instance;
    public static GameSettings Instance
    {
        get { return _instance; }
    }

    void Awake()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        _instance = null;
    }
}
