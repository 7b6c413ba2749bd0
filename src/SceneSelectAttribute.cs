using UnityEngine;

/// <summary>
/// Marks a string field that holds a scene name, so the inspector offers the scenes of the build.
/// </summary>
public class SceneSelectAttribute : PropertyAttribute {
}
