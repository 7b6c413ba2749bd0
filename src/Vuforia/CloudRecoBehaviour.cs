using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// A MonoBehaviour that allows configuring and using the CloudReco feature.
    /// </summary>
    public class CloudRecoBehaviour : CloudRecoAbstractBehaviour
    {

    }
}
