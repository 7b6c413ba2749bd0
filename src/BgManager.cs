using UnityEngine;

/// <summary>
/// Holds which background the snowman stacker plays on (0 is the first one); found by the tag "BgManager".
/// </summary>
public class BgManager : MonoBehaviour {
    public int ChoosedScene;
}
