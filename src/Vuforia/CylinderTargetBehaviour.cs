using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// A MonoBehaviour that represents a CylinderTarget.
    /// </summary>
    public class CylinderTargetBehaviour : CylinderTargetAbstractBehaviour
    {
    }
}
