using UnityEngine;

/// <summary>
/// The sled track's drawing guide: the start and end markers the track should join, and the
/// tutorial's guide line between them.
/// </summary>
public class PathController : MonoBehaviour
{
    public GameObject StartPoint;
    public GameObject EndPoint;

    [Tooltip("The tutorial's guide line, shown by DrawLine and hidden by ClearLine")]
    public GameObject GuideLine;

    private bool _isStartEndPointsEnabled;

    /// <summary>
    /// The last instance to wake becomes the Singleton.
    /// </summary>
    public static PathController Singleton { get; private set; }

    private void Awake()
    {
        Singleton = this;
    }

    public bool IsStartEndPointsEnabled
    {
        get { return _isStartEndPointsEnabled; }
        set
        {
            _isStartEndPointsEnabled = value;

            if (StartPoint != null)
                StartPoint.SetActive(value);
            if (EndPoint != null)
                EndPoint.SetActive(value);
        }
    }

    /// <summary>
    /// Shows the guide line; activating it restarts whatever animates it.
    /// </summary>
    public void DrawLine()
    {
        if (GuideLine != null)
            GuideLine.SetActive(true);
    }

    public void ClearLine()
    {
        if (GuideLine != null)
            GuideLine.SetActive(false);
    }
}
