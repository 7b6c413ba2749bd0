// Stand-in for the Unity engine API (UnityEngine.Video, UnityEngine.Android), written for running the game's
// scripts outside Unity. The scripts only import these namespaces; the types here keep them in being.
namespace UnityEngine.Video {
    public sealed class VideoClip : Object { }
}

namespace UnityEngine.Android {
    public static class Permission {
        public const string Camera = "android.permission.CAMERA";
    }
}
