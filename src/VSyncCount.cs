/*
 * Applies _syncCount in Awake; the enum's order maps to vSyncCount values 0, 1 and 2.
 */
using UnityEngine;

public class VSyncCount : MonoBehaviour
{
    private enum VSync { Never, EveryFrame, TwoFrames };
    
    [SerializeField]
    private VSync _syncCount = VSync.EveryFrame;

    private void Awake()
    {
        QualitySettings.vSyncCount = (int)_syncCount;
    }
}
