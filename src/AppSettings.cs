/*
 * ScriptableObject asset holding debug flags that AppController reads in Awake.
 */
using UnityEngine;

[CreateAssetMenu]
public class AppSettings : ScriptableObject {
    [Header("Test Settings")]
    public bool TestMode;
    public bool UseTestProfile;
}
