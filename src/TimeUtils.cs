/*
 * Static helpers for scaling game time and for coroutine waits.
 */
using System.Collections;
using UnityEngine;

public static class TimeUtils
{
    private static readonly float _baseFixedDeltaTime;

    /// <summary>
    /// The fixed step is captured at first use, so every factor scales the original: with a 0.02 s
    /// step and factor 0.5, the step becomes 0.01 s.
    /// </summary>
    static TimeUtils()
    {
        _baseFixedDeltaTime = Time.fixedDeltaTime;
    }

    public static void SetSlowmotion(float factor)
    {
        Time.timeScale = factor;
        Time.fixedDeltaTime = factor * _baseFixedDeltaTime;
    }

    public static void StopSlowMotion(float resumeTimeScale = 1f)
    {
        SetSlowmotion(resumeTimeScale);
    }

    public static IEnumerator WaitForRealSeconds(float time) 
    {
        // Real time is used, so the wait still ends when timeScale is 0.
        float endTime = Time.realtimeSinceStartup + time; 
        while (Time.realtimeSinceStartup < endTime) 
        {
            yield return null; 
        }
    }

    public static IEnumerator WaitForFrames(int frames)
    {
        // A count of zero or less ends the wait immediately.
        while (frames-- > 0)
        {
            yield return null;
        }
    }
}
