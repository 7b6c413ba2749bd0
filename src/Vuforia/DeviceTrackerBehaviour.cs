using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// A MonoBehaviour that represents the device tracker.
    /// </summary>
    public class DeviceTrackerBehaviour : DeviceTrackerAbstractBehaviour
    {
    }
}
