using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places a pickup on each spawn point of the current level. The spawn points sit under the level
/// objects, so only the active level's points are used. Spawning is wired to the racer's
/// OnLevelSetup event.
/// </summary>
public class PickupSpawner : MonoBehaviour
{
    [Tooltip("A pickup: a trigger collider with a SledTrigger of kind Pickup")]
    public GameObject PickupPrefab;

    [Tooltip("The spawn points of every level; those of inactive levels are skipped")]
    public Transform[] SpawnPoints;

    private readonly List<GameObject> _spawned = new List<GameObject>();

    /// <summary>
    /// Removes the pickups left from before, then places new ones on the active points.
    /// </summary>
    public void SpawnPickups()
    {
        DespawnPickups();

        if (PickupPrefab == null || SpawnPoints == null)
            return;

        foreach (var point in SpawnPoints)
        {
            if (point == null || !point.gameObject.activeInHierarchy)
                continue;

            var pickup = Instantiate(PickupPrefab, point.position, point.rotation);
            pickup.transform.SetParent(transform, true);
            pickup.SetActive(true);
            _spawned.Add(pickup);
        }
    }

    /// <summary>
    /// The number placed by the last spawn, taken or not; zero after a despawn.
    /// </summary>
    public int GetSpawnedPickupsCount()
    {
        return _spawned.Count;
    }

    public void DespawnPickups()
    {
        foreach (var pickup in _spawned)
        {
            if (pickup != null)
                Destroy(pickup);
        }

        _spawned.Clear();
    }
}
