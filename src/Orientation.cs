using UnityEngine;

public class Orientation : MonoBehaviour
{
    /// <summary>
    /// Default is Unknown, process skipped
    /// </summary>
    [SerializeField]
    private ScreenOrientation _orientation;

    private void Awake()
    {
        // Leaving the field at Unknown keeps the orientation from the player settings.
        if (_orientation != ScreenOrientation.Unknown)
        {
            Screen.orientation = _orientation;
        }
    }
}
