using UnityEngine;

/// <summary>
/// Sets the targeted framerate on launch
/// </summary>
internal class TargetFramerate : MonoBehaviour
{
    [SerializeField]
    private int _frameRate = 60;

    private void Awake()
    {
        // Later writes, such as those from TouchDirectedFramerate, replace this value.
        Application.targetFrameRate = _frameRate;
    }

}
