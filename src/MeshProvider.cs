using UnityEngine;

/// <summary>
/// An asset that makes the mesh builder of an ink; every stroke gets its own from CreateMesh.
/// </summary>
public abstract class MeshProvider : ScriptableObject {
    public abstract LineMeshBase CreateMesh();
}
