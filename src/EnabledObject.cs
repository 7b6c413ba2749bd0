using UnityEngine;

/// <summary>
/// An object that ObjectEnabler shows after a delay.
/// </summary>
[System.Serializable]
public class EnabledObject {
    public GameObject _gameObject;
    public float _delay;
}
