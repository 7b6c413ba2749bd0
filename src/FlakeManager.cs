/*
 * Keeps a pool of inactive flake instances parented to this object, and Awake pre-creates
 * _cacheAmount of them. CreateSnowFlake takes one out, making a new one if the pool is empty, then
 * positions and activates it. PoolBack deactivates a flake and returns it.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlakeManager : MonoBehaviour
{
    [SerializeField]
    private GameObject _flakePrefab;

    [SerializeField]
    private int _cacheAmount;

    private List<GameObject> _pool;

    private void Awake()
    {
        _pool = new List<GameObject>();
        for (var i = 0; i < _cacheAmount; i++)
        {
            CreateFlake();
        }
    }

    public void CreateSnowFlake(Vector3 spawnPosition, Vector3 directionForce, float flakeScale)
    {
        if (_pool.Count == 0)
        {
            CreateFlake();
        }
        // Every spawned flake gets z = 1, whatever z the caller passed.
        spawnPosition.z = 1;
        GameObject flake = _pool[0];
        // Taking index 0 reuses the oldest pooled flake first, since PoolBack appends to the end.
        _pool.Remove(flake);
        flake.transform.position = spawnPosition;
        flake.SetActive(true);
        flake.GetComponent<Flake>().Create(this, directionForce, flakeScale);
    }

    public void PoolBack(GameObject flake)
    {
        flake.SetActive(false);
        flake.transform.SetParent(transform, false);
        _pool.Add(flake);
    }

    private void CreateFlake()
    {
        GameObject flake = Instantiate(_flakePrefab);
        flake.SetActive(false);
        flake.transform.SetParent(transform, false);
        _pool.Add(flake);
    }
}
