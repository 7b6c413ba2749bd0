/*
 * Turns this object's Canvas into a world-space canvas on Start.
 */
using UnityEngine;

public class CanvasToWorld : MonoBehaviour {

    void Start () {
        Canvas canvas = GetComponent<Canvas>();
        canvas.worldCamera = null;
        canvas.renderMode = RenderMode.WorldSpace;
    }
}
