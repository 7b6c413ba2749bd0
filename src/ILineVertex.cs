using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A source of stroke points, such as DrawabelCanvasEmitter; LineEmitter is initialised with one.
/// </summary>
public interface ILineVertex
{
    List<Vector2> GetVertices();
}
