using System.Collections;
using UnityEngine;

public class TouchDirectedFramerate : MonoBehaviour
{
    ///
    /// The frame rate to use when the user is touching the screen
    ///
    [SerializeField]
    private int _activeFrameRate = 60;
    public int ActiveFrameRate
    {
        // In the editor both rates read 60, whatever is configured.
        get { return Application.isEditor ? 60 : _activeFrameRate; }
        set { _activeFrameRate = value; }
    }
    /// 
    /// The framerate to use when the user has not touched the screen for gracePeriod seconds
    ///
    [SerializeField]
    private int _idleFrameRate = 30;
    public int IdleFrameRate
    {
        get { return Application.isEditor ? 60 : _idleFrameRate; }
        set { _idleFrameRate = value; }
    }
    /// 
    /// How long to wait until after you stop touching the screen before going back into Idle Mode
    ///
    [SerializeField]
    private float _gracePeriod = .5f;

    /// <summary>
    /// Uses the active rate while the screen is touched and holds it for the grace period after
    /// release. It then uses the idle rate until the next touch.
    /// </summary>
    private IEnumerator Start()
    {
        // The grace period is read only once, here, so later changes to it have no effect.
        var pause = new WaitForSeconds(_gracePeriod);
        while(enabled)
        {
            Application.targetFrameRate = ActiveFrameRate;
            while(Input.touchCount > 0)
            {
                yield return null;
            }
            yield return pause;
            Application.targetFrameRate = IdleFrameRate;
            while(Input.touchCount == 0)
            {
                yield return null;
            }
        }
    }
}
