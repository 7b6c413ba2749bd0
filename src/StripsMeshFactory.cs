/*
 * ScriptableObject factory whose CreateMesh returns a new StripMesh with line caps.
 */
using UnityEngine;

[CreateAssetMenu]
public class StripsMeshFactory : MeshProvider {
    public override LineMeshBase CreateMesh() {
        return new StripMesh();
    }
}
