/*
 * Runs the game headless. It resets Engine on a data folder, which is the first argument or a
 * folder under the temp path, and registers four scenes that each hold a loader for the shared
 * prefab. It loads Start, steps frames and prints each scene change, then reports the controller,
 * analytics and profiles. Finally it loads TownMap and reports whether music plays.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Starts the game as Unity would: the start scene with its AppControllerLoader and a splash Loader,
/// then frames through the scene changes. Prints the scenes it passed through and the profiles.
/// </summary>
public static class Program {
    public static int Main(string[] args) {
        var dataPath = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "game-example-data");
        Engine.Reset(dataPath);
        Console.WriteLine("persistentDataPath: " + dataPath);

        var prefab = Host.MakeAppControllerPrefab();
        Engine.RegisterScene("Start", () => {
            Host.MakeLoader(prefab);
            var splash = new GameObject("Splash");
            splash.SetActive(false);
            // The splash Loader is filled while inactive, so _nextScene is set before its Awake
            // runs.
            Host.SetField(splash.AddComponent<Loader>(), "_nextScene", "ProfileSelection");
            splash.SetActive(true);
        });
        Engine.RegisterScene("Transition", () => { Host.MakeLoader(prefab); Host.MakeTransitionScene(); });
        Engine.RegisterScene("ProfileSelection", () => Host.MakeLoader(prefab));
        Engine.RegisterScene("TownMap", () => Host.MakeLoader(prefab));

        // scene starts null, so the first Track call always prints.
        string scene = null;
        void Track() {
            if (Application.loadedLevelName == scene) return;
            scene = Application.loadedLevelName;
            Console.WriteLine("scene: " + scene);
        }

        Engine.LoadFirstScene("Start");
        Track();
        // 120 frames are the budget for the splash to reach ProfileSelection.
        for (int i = 0; i < 120; i++) { Engine.Frame(); Track(); }

        var app = AppController.Instance;
        // Each scene builds a loader, so this count shows how many controllers exist after the
        // scene changes.
        Console.WriteLine("AppController instances: " + UnityEngine.Object.FindObjectsOfType<AppController>().Length);
        Console.WriteLine("analytics session started: " + app.Analytics.SessionStarted);
        Console.WriteLine("game unlocked: " + app.Profiles.IsGameUnlocked());
        foreach (var p in app.Profiles.AllProfiles)
            Console.WriteLine("profile " + p.Id + ": " + p.Name + ", progress " + p.Progress + ", state " + p.ProfileState);

        app.LoadScene("TownMap");
        for (int i = 0; i < 30; i++) { Engine.Frame(); Track(); }
        Console.WriteLine("music playing: " + app.MusicManager.GetComponent<AudioSource>().isPlaying);
        // The exit code is 0 only if the last load reached TownMap, and 1 otherwise.
        return Application.loadedLevelName == "TownMap" ? 0 : 1;
    }
}
