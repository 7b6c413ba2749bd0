using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One tap per finger index, merging that touch and the mouse. A tap is read once per frame, so
/// every caller in a frame sees the same press and release.
/// </summary>
public static class InputManager {
    private static readonly Dictionary<int, Tap> _taps = new Dictionary<int, Tap>();

    public static Tap GetTap(int index = 0) {
        Tap tap;
        if (!_taps.TryGetValue(index, out tap)) {
            tap = new Tap();
            tap.Init(index);
            _taps[index] = tap;
        }
        tap.Refresh();
        return tap;
    }
}

public class Tap {
    public Vector3 position;
    public bool down;
    public bool up;
    public bool press;

    private int _index;
    private int _frame = -1;

    public void Init(int index) {
        _index = index;
        _frame = -1;
        down = up = press = false;
    }

    internal void Refresh() {
        if (_frame == Time.frameCount) {
            return;
        }
        _frame = Time.frameCount;

        var wasPressed = press;
        press = false;
        if (Input.touchCount > _index) {
            var touch = Input.GetTouch(_index);
            position = touch.position;
            press = touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
        } else if (_index == 0) {
            position = Input.mousePosition;
            press = Input.GetMouseButton(0);
        }
        down = press && !wasPressed;
        up = !press && wasPressed;
    }
}
