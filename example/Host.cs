/*
 * Builds in memory what the start scene would hold. It makes an inactive AppController root with
 * its audio, music and analytics components, a ProfileDirectory sized to ProfileCount, and loaders
 * that point at that one prefab. SetField fills private serialized fields by reflection, the way a
 * scene file's values would. The prefab must be made before any loader, since each loader is
 * handed it.
 */
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// What the start scene holds, made as Unity would load it: the AppControllerLoader with the
/// AppController prefab and its settings, profiles and music.
/// </summary>
public static class Host {
    public const int ProfileCount = 5;

    public static AppController MakeAppControllerPrefab(AppSettings settings = null) {
        var root = new GameObject("AppController");
        // The root stays inactive while components are added, so their Awake does not run before
        // SetField has filled their fields.
        root.SetActive(false);
        var controller = root.AddComponent<AppController>();
        root.AddComponent<AudioSource>();
        var music = root.AddComponent<MusicManager>();
        var analytics = root.AddComponent<GoogleAnalyticsV3>();

        var mixer = new AudioMixer();
        SetField(music, "_audioMixer", mixer);
        SetField(music, "_defaultSnapshot", new AudioMixerSnapshot());
        // 44100 * 30 samples of mono audio at 44100 Hz make a clip 30 seconds long.
        SetField(music, "_defaultClip", AudioClip.Create("Theme", 44100 * 30, 1, 44100, false));

        var profiles = ScriptableObject.CreateInstance<ProfileDirectory>();
        // AllProfiles gets ProfileCount null slots, while each ProfileLookInfo slot gets an empty
        // ProfileLooks.
        profiles.AllProfiles = new ProfileInfo[ProfileCount];
        profiles.ProfileLookInfo = new ProfileLooks[ProfileCount];
        for (int i = 0; i < ProfileCount; i++) profiles.ProfileLookInfo[i] = new ProfileLooks();

        // Without settings passed in, a fresh default AppSettings asset is used.
        SetField(controller, "_settings", settings ?? ScriptableObject.CreateInstance<AppSettings>());
        SetField(controller, "_Profiles", profiles);
        SetField(controller, "_musicManager", music);
        SetField(controller, "_analytics", analytics);
        Engine.AsPrefab(root);
        return controller;
    }

    /// <summary>An AppControllerLoader, as every scene holds one.</summary>
    public static AppControllerLoader MakeLoader(AppController prefab) {
        var go = new GameObject("AppControllerLoader");
        // The loader's prefab field is set while the object is inactive, and the object is
        // activated afterwards, so its Awake already sees the prefab.
        go.SetActive(false);
        var loader = go.AddComponent<AppControllerLoader>();
        SetField(loader, "_controllerPrefab", prefab);
        go.SetActive(true);
        return loader;
    }

    /// <summary>The Transition scene: a loading pen on a canvas.</summary>
    public static LoadingPen MakeTransitionScene() {
        var canvas = new GameObject("Canvas", typeof(RectTransform));
        var pen = new GameObject("LoadingPen", typeof(RectTransform));
        pen.transform.SetParent(canvas.transform, false);
        return pen.AddComponent<LoadingPen>();
    }

    public static void SetField(object target, string field, object value) {
        // Each class in the hierarchy is searched on its own with DeclaredOnly, because GetField
        // does not return private fields declared in base classes.
        for (var t = target.GetType(); t != null; t = t.BaseType) {
            var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                                      System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (f != null) { f.SetValue(target, value); return; }
        }
        // Reached only when no class up to object declares the field.
        throw new System.ArgumentException(target.GetType().Name + " has no field " + field);
    }
}
