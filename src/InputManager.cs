using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One tap per finger index, merging that touch and the mouse. A tap is read from this frame's
/// input, so every caller in a frame sees the same press and release.
/// </summary>
public static class InputManager {
    private static readonly Dictionary<int, Tap> _taps = new Dictionary<int, Tap>();

    public static Tap GetTap(int index = 0) {
        Tap tap;
        if (!_taps.TryGetValue(index, out tap)) {
            tap = new Tap();
            _taps[index] = tap;
        }
        tap.Init(index);
        return tap;
    }
}

public class Tap {
    public Vector3 position;
    public bool down;
    public bool up;
    public bool press;

    /// <summary>
    /// Reads touch index for this frame; with no such touch, tap 0 reads the mouse.
    /// </summary>
    public void Init(int index) {
        if (Input.touchCount > index) {
            var touch = Input.GetTouch(index);
            position = touch.position;
            down = touch.phase == TouchPhase.Began;
            up = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
            press = !up;
        } else if (index == 0) {
            position = Input.mousePosition;
            down = Input.GetMouseButtonDown(0);
            up = Input.GetMouseButtonUp(0);
            press = Input.GetMouseButton(0);
        } else {
            down = up = press = false;
        }
    }
}
