using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ornaments put on the tree in the tree finale; each stays where it was placed.
/// </summary>
public class Decoration : MonoBehaviour {
    [SerializeField] private GameObject _decorationPrefab;
    [SerializeField] private Transform _tree;

    private readonly List<GameObject> _decorations = new List<GameObject>();

    public void PutDecoration(Vector3 worldPos) {
        var decoration = Instantiate(_decorationPrefab, worldPos, Quaternion.identity);
        decoration.transform.SetParent(_tree, true);
        _decorations.Add(decoration);
    }

    public void Reset() {
        foreach (var decoration in _decorations) {
            Destroy(decoration);
        }
        _decorations.Clear();
    }
}
