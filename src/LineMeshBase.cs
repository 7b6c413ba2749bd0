using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns recorded line points into a mesh. SetLinePoints builds a whole stroke at once, UpdateMesh
/// is fed the recorder's growing segments every frame while the stroke is drawn.
/// </summary>
public abstract class LineMeshBase {
    protected LineMeshBase() {
    }

    public abstract Mesh GetMesh();

    /// <summary>
    /// Frees the builder's buffers once the stroke is finished; the mesh keeps its data.
    /// </summary>
    public abstract void DiscardData();

    public abstract void SetLinePoints(List<List<LineRecorder.LinePoint>> lineSegments);

    public abstract void UpdateMesh(List<List<LineRecorder.LinePoint>> segments);
}
