using UnityEngine;

/// <summary>
/// Placeholder component with no behaviour.
/// </summary>
public class TownInneractiveItem : MonoBehaviour {
    // Use this for initialization
    private void Start() {
    }

    // Update is called once per frame
    private void Update() {
    }
}
