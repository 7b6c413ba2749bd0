using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One stroke: a GameObject with a MeshFilter and a MeshRenderer showing the mesh that its ink's
/// MeshProvider made. InkManager grows it while it is drawn; once finished its points are baked
/// into the mesh and the builder's buffers are dropped.
/// </summary>
public class InkBase : MonoBehaviour {
    private LineMeshBase _lineMesh;
    private bool _finished;

    /// <summary>
    /// The index of the ink in InkManager's list, which is what DataSaver stores with the brush.
    /// </summary>
    public int Ink { get; private set; }

    public void Init(int ink, LineMeshBase lineMesh, Material material) {
        Ink = ink;
        _lineMesh = lineMesh;

        var meshFilter = GetComponent<MeshFilter>();
        if (meshFilter == null) {
            meshFilter = gameObject.AddComponent<MeshFilter>();
        }
        meshFilter.sharedMesh = lineMesh.GetMesh();

        var meshRenderer = GetComponent<MeshRenderer>();
        if (meshRenderer == null) {
            meshRenderer = gameObject.AddComponent<MeshRenderer>();
        }
        meshRenderer.sharedMaterial = material;
    }

    /// <summary>
    /// Feeds the recorder's segments while the stroke is being drawn; a finished stroke ignores it.
    /// </summary>
    public void UpdateMesh(List<List<LineRecorder.LinePoint>> segments) {
        if (_finished || segments == null || segments.Count == 0) {
            return;
        }
        _lineMesh.UpdateMesh(segments);
    }

    /// <summary>
    /// Builds the whole stroke from saved points and finishes it.
    /// </summary>
    public void SetLinePoints(List<List<LineRecorder.LinePoint>> segments) {
        if (_finished) {
            return;
        }
        _lineMesh.SetLinePoints(segments);
        Finish();
    }

    public void Finish() {
        if (_finished) {
            return;
        }
        _finished = true;
        if (_lineMesh != null) {
            _lineMesh.DiscardData();
        }
    }

    void OnDestroy() {
        // Meshes made at run time are not freed with the object.
        if (_lineMesh != null && _lineMesh.GetMesh() != null) {
            Destroy(_lineMesh.GetMesh());
        }
    }
}
