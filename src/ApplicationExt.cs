/*
 * Platform checks. IsWebPlayer is true for both the Mac and Windows web players.
 */
using UnityEngine;

public static class ApplicationExt {
    public static bool IsIos() {
        return Application.platform == RuntimePlatform.IPhonePlayer;
    }

    public static bool IsAndroid() {
        return Application.platform == RuntimePlatform.Android;
    }

    public static bool IsWebPlayer() {
        return Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer;
    }

    public static bool IsEditor() {
        return Application.isEditor;
    }
}
