/*
 * Spawns a copy of _prefab in Awake and parents it under this object.
 */
using UnityEngine;

public class PrefabInstance : MonoBehaviour
{
    [SerializeField] private GameObject _prefab;

    private void Awake()
    {
        GameObject go = (GameObject)Instantiate(_prefab);
        go.transform.parent = transform;
    }
}
