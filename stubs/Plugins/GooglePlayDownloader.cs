// Stand-in for the Google Play OBB Downloader plugin (GooglePlayDownloader), written for running the game outside the app store.
// Expansion files are looked for, as real files, in persistentDataPath/obb under the fixed names
// "main.1.com.game.obb" and "patch.1.com.game.obb" (version code 1 and a neutral package id);
// FetchOBB only records the request: the store download is not rebuilt.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader {
    public const string MainObbName = "main.1.com.game.obb";
    public const string PatchObbName = "patch.1.com.game.obb";

    /// <summary>How many times the game asked the store to download the expansion files.</summary>
    public static int FetchRequests { get; private set; }

    static GooglePlayDownloader() { Engine.ResetStatics += () => FetchRequests = 0; }

    public static bool RunningOnAndroid() { return Application.platform == RuntimePlatform.Android; }

    public static string GetExpansionFilePath() { return Path.Combine(Application.persistentDataPath, "obb"); }

    public static string GetMainOBBPath(string expansionFilePath) { return Existing(expansionFilePath, MainObbName); }
    public static string GetPatchOBBPath(string expansionFilePath) { return Existing(expansionFilePath, PatchObbName); }

    private static string Existing(string folder, string file) {
        if (folder == null) return null;
        string path = Path.Combine(folder, file);
        return File.Exists(path) ? path : null;
    }

    public static void FetchOBB() {
        FetchRequests++;
        Debug.Log("GooglePlayDownloader: expansion file download requested");
    }
}
