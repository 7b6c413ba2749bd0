using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// A MonoBehaviour that represents the background plane.
    /// </summary>
    public class BackgroundPlaneBehaviour : BackgroundPlaneAbstractBehaviour
    {
    }
}
