using System.Collections.Generic;
using UnityEngine;

public static class TransformExtensions {
    /// <summary>
    /// Every descendant of the transform, depth first; the transform itself is not included.
    /// </summary>
    public static List<Transform> GetAllChildrenRecursive(this Transform transform) {
        var result = new List<Transform>();
        foreach (Transform child in transform) {
            result.Add(child);
            result.AddRange(child.GetAllChildrenRecursive());
        }
        return result;
    }
}
