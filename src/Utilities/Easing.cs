/*
 * Maps progress t to an eased value with the curve chosen by EasingType; Step, Linear, Sine and
 * the power curves give 0 at t = 0 and 1 at t = 1.
 */
using UnityEngine;

namespace Utilities {
    public static class Easing {
        /// <summary>
        /// Eases t (clamped to 0..1) in and out by the given type.
        /// </summary>
        public static float EaseInOut(float t, EasingType type) {
            t = Mathf.Clamp01(t);
            switch (type) {
                case EasingType.Step:
                    return t < 0.5f ? 0f : 1f;
                case EasingType.Linear:
                    return t;
                case EasingType.Sine:
                    return 0.5f - 0.5f * Mathf.Cos(Mathf.PI * t);
                default:
                    // Power is 2 at Quadratic and grows with the enum value; with power 2, t =
                    // 0.25 gives 0.5 * 0.5² = 0.125, and t = 0.75 mirrors this to 0.875.
                    var power = (int)type - (int)EasingType.Quadratic + 2;
                    return t < 0.5f
                        ? 0.5f * Mathf.Pow(2f * t, power)
                        : 1f - 0.5f * Mathf.Pow(2f * (1f - t), power);
            }
        }
    }
}
