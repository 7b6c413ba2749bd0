/// <summary>
/// Names the mouse buttons by the indices Unity's Input.GetMouseButton takes.
/// </summary>
public enum MouseButton {
    LeftMouse = 0,
    RightMouse = 1,
    MiddleMouse = 2
}
