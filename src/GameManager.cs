using UnityEngine;

/// <summary>
/// Scene-wide references of the snowman stacker, reached through a static instance set on Awake.
/// Either object may be left empty.
/// </summary>
public class GameManager : MonoBehaviour {
    public static GameManager Instance { get; private set; }

    public GameObject SnowmanAngleFeedbackBar;
    public GameObject AngleTextGameObject;

    private void Awake() {
        Instance = this;
    }
}
