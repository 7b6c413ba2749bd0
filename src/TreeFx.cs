/*
 * Pools effect objects so taps can show a short effect without instantiating each time. Awake
 * fills the pool, and PlayFX takes the first pooled object, places and activates it. A coroutine
 * then hides it and returns it after the configured delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TreeFx : MonoBehaviour
{
    [SerializeField] private GameObject _fxPrefab;
    [SerializeField] private int _startPoolSize = 16;
    [SerializeField] private float _delayTime = 1f;

    private WaitForSeconds _wait;
    private List<GameObject> _pool = null;

    private void Awake()
    {
        // One WaitForSeconds is built once and shared by every return coroutine.
        _wait = new WaitForSeconds(_delayTime);
        _pool = new List<GameObject>();

        for (int i = 0; i < _startPoolSize; ++i)
        {
            CreateFX();
        }
    }

    public void PlayFX(Vector3 position)
    {
        // An empty pool grows by one instance, so overlapping effects never wait for a free one.
        if (_pool.Count == 0)
        {
            CreateFX();
        }

        // Z is forced to zero so the effect sits on the 2D play plane whatever depth the caller's
        // point had.
        position.z = 0f;

        GameObject obj = _pool[0];
        _pool.Remove(obj);

        obj.transform.position = position;
        obj.SetActive(true);

        StartCoroutine(PoolBackAfterDelay(obj));
    }

    private void CreateFX()
    {
        GameObject obj = Instantiate(_fxPrefab);
        obj.SetActive(false);
        obj.transform.SetParent(transform);
        _pool.Add(obj);
    }

    private IEnumerator PoolBackAfterDelay(GameObject obj)
    {
        yield return _wait;

        obj.SetActive(false);
        _pool.Add(obj);
    }
}
