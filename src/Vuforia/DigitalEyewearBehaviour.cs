using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// A single class that takes care of everything related to Digital Eyewear.
    /// </summary>
    public class DigitalEyewearBehaviour : DigitalEyewearAbstractBehaviour
    {
        private static DigitalEyewearBehaviour mDigitalEyewearBehaviour = null;

        public static DigitalEyewearBehaviour Instance
        {
            get
            {
                // The search runs until an instance is found, then the result is cached.
                // FindObjectOfType returns null when none is active, and Unity's == null is also
                // true for a destroyed object, so either case triggers a new search.
                if (mDigitalEyewearBehaviour == null)
                {
                    mDigitalEyewearBehaviour = FindObjectOfType<DigitalEyewearBehaviour>();
                }

                return mDigitalEyewearBehaviour;
            }
        }
    }
}
