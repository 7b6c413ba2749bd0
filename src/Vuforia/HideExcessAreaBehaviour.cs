using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// A MonoBehaviour that hides the excess area around the camera image.
    /// </summary>
    public class HideExcessAreaBehaviour : HideExcessAreaAbstractBehaviour
    {
    }
}
