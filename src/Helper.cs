using UnityEngine;

public static class Helper {
    /// <summary>
    /// The world point under a screen point, on the plane at depth z.
    /// </summary>
    public static Vector3 GetScreenToWorldPoint(Camera camera, Vector3 screenPoint, float z) {
        screenPoint.z = z - camera.transform.position.z;
        var point = camera.ScreenToWorldPoint(screenPoint);
        point.z = z;
        return point;
    }
}
