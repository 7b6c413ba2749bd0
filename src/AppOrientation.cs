/*
 * Forces landscape-left on Awake. A coroutine tracks the device's orientation and switches between
 * the two landscape modes, keeping the last one while the device lies face up. Any other
 * orientation falls back to landscape-left.
 */
using UnityEngine;
using System.Collections;

public class AppOrientation : MonoBehaviour {
    private DeviceOrientation _currentOrientation = DeviceOrientation.LandscapeLeft;

    void Awake() {
        _currentOrientation = DeviceOrientation.LandscapeLeft;
        Screen.orientation = ScreenOrientation.LandscapeLeft;
    }

    private IEnumerator UpdateOrientation() {
        _currentOrientation = DeviceOrientation.LandscapeLeft;
        Screen.orientation = ScreenOrientation.LandscapeLeft;

        while (true) {
            // _currentOrientation holds the last landscape mode applied; only a change from it
            // leads into the switch.
            if (Input.deviceOrientation != _currentOrientation) {
                switch (Input.deviceOrientation) {
                    case DeviceOrientation.LandscapeLeft:
                        _currentOrientation = DeviceOrientation.LandscapeLeft;
                        Screen.orientation = ScreenOrientation.LandscapeLeft;
                        break;
                    case DeviceOrientation.LandscapeRight:
                        _currentOrientation = DeviceOrientation.LandscapeRight;
                        Screen.orientation = ScreenOrientation.LandscapeRight;
                        break;
                    // _currentOrientation is not updated here, so while the device stays face up
                    // this branch runs again on every check.
                    case DeviceOrientation.FaceUp:
                        // Hold in the last orientation
                        Screen.orientation = _currentOrientation == DeviceOrientation.LandscapeLeft
                            ? ScreenOrientation.LandscapeLeft
                            : ScreenOrientation.LandscapeRight;
                        break;
                    // Portrait, face-down and unknown orientations all reset to landscape-left.
                    default:
                        _currentOrientation = DeviceOrientation.LandscapeLeft;
                        Screen.orientation = ScreenOrientation.LandscapeLeft;
                        break;
                }

                yield return null;
            }
        }
    }
}
