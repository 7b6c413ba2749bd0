/*
 * Tests for application start-up: how the app controller is created, how it reads and stores
 * profile state, how it moves between scenes and how it plays music. Each test builds a fresh
 * World, sets up any prefs or settings first, and then starts the app through the Start helper. It
 * then drives frames or simulated time through Engine and checks the results through the
 * controller's members.
 */
using System.IO;
using System.Linq;
using Prime31;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

/// <summary>The program's start: app controller, scene changes, profile store and music.</summary>
public class StartTests {
    /// <summary>
    /// Passes World.Scene("Next") along to World.StartApp, since later tests load "Next" by name; a
    /// null settings value leaves the choice of defaults to StartApp.
    /// </summary>
    private static AppController Start(AppSettings settings = null) { return World.StartApp(settings, World.Scene("Next")); }

    /// <summary>
    /// The prefs are written before Start, so what the assertions see is state the controller read
    /// while starting, not state set afterwards. After a scene load and one frame there is still
    /// exactly one AppController, and it is the same instance, so it survives the load and no
    /// second copy is made.
    /// </summary>
    [Fact]
    public void StartMakesOneAppControllerThatLoadsTheSavedStateAndOutlivesSceneLoads() {
        using var world = new World();
        // Profile ID 2 must come back as CurrentSelectedProfileID, so the selection is stored as
        // an int pref under this key.
        PlayerPrefs.SetInt("UnlockedGame", 1);
        PlayerPrefs.SetInt("currentSelectedProfileID", 2);

        var app = Start();

        Assert.True(app.Profiles.IsGameUnlocked());
        Assert.Equal(2, app.Profiles.CurrentSelectedProfileID);
        Assert.Equal(new[] { "Snowy", "Kitty", "Cookie", "Doe", "Teddy" }, app.Profiles.AllProfiles.Select(p => p.Name));
        Assert.True(app.Analytics.SessionStarted);
        Assert.True(Unibiller.Initialised);

        // A real scene change; Single below fails if the new scene adds a second controller or the
        // old one is destroyed.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Next");
        Engine.Frame();
        Assert.Equal("Next", Application.loadedLevelName);
        Assert.Single(Object.FindObjectsOfType<AppController>());
        Assert.True(app);
        Assert.Same(app, AppController.Instance);
    }

    /// <summary>
    /// The pref unlocking the game is set before start, yet IsGameUnlocked is false afterwards,
    /// which shows that test mode clears the stored prefs. The test profile then gets progress 7
    /// and ten badges, and each badge logs one analytics event containing "ClaimBadge", for 10
    /// events.
    /// </summary>
    [Fact]
    public void TestModeWipesPrefsAndTheTestProfileGetsFullProgress() {
        using var world = new World();
        PlayerPrefs.SetInt("UnlockedGame", 1);
        var settings = ScriptableObject.CreateInstance<AppSettings>();
        settings.TestMode = true;
        settings.UseTestProfile = true;

        var app = Start(settings);

        Assert.False(app.Profiles.IsGameUnlocked());
        var profile = app.Profiles.GetCurrentProfile();
        Assert.Equal(7, profile.Progress);
        Assert.Equal(10, profile.Badges.Count);
        Assert.Equal(10, app.Analytics.Events.Count(e => e.Contains("ClaimBadge")));
    }

    /// <summary>
    /// LoadScene has to pass through the "Transition" scene before "Next". While it waits, a
    /// LoadingPen's RectTransform width follows the progress value read before each frame.
    /// </summary>
    [Fact]
    public void LoadSceneGoesThroughTransitionShowingTheProgress() {
        using var world = new World();
        var app = Start();
        app.LoadScene("Next");

        // Collects each distinct scene name in order, starting from the current one, so the
        // expected list is Start, Transition, Next.
        var scenes = new System.Collections.Generic.List<string> { Application.loadedLevelName };
        float maxProgress = 0f, penWidth = 0f;
        // At most 20 frames, so a load that never finishes fails the assertions instead of looping
        // forever.
        for (int i = 0; i < 20 && Application.loadedLevelName != "Next"; i++) {
            // Read before the frame, because the pen width checked after the frame is expected to
            // reflect this earlier value.
            var shown = app.LoadProgress;
            Engine.Frame();
            if (scenes.Last() != Application.loadedLevelName) scenes.Add(Application.loadedLevelName);
            maxProgress = Mathf.Max(maxProgress, app.LoadProgress);
            var pen = Object.FindObjectOfType<LoadingPen>();
            if (pen != null && pen.transform is RectTransform rect && shown > 0f) {
                penWidth = rect.sizeDelta.x;
                // The pen is 303 units at full progress; for example a shown progress of 0.5 gives
                // a width of 151.5, compared to two decimal places.
                Assert.Equal(303f * shown, penWidth, 2);
            }
        }

        Assert.Equal(new[] { "Start", "Transition", "Next" }, scenes);
        // The highest progress ever reported is 0.9, not 1.
        Assert.Equal(0.9f, maxProgress, 3);
        Assert.True(penWidth > 0f);
    }

    /// <summary>
    /// Covers three scene helpers in turn: a splash Loader that moves on after a delay, a
    /// SceneSelect that loads on click, and a SceneSwitcher that toggles object groups.
    /// </summary>
    [Fact]
    public void SplashLoaderSceneSelectAndSceneSwitcher() {
        using var world = new World();
        var app = Start();
        // The scene builder adds the Loader to an inactive object so that _nextScene is set before
        // the component's Awake/OnEnable run.
        Engine.RegisterScene("Splash", () => {
            var go = new GameObject("Splash");
            go.SetActive(false);
            Host.SetField(go.AddComponent<Loader>(), "_nextScene", "Next");
            go.SetActive(true);
        });
        UnityEngine.SceneManagement.SceneManager.LoadScene("Splash");
        Engine.Frame();
        // Still on Splash after 0.9 s but on Next after 1.1 s in total, so the loader waits
        // between those two times.
        Engine.Run(0.9f);
        Assert.Equal("Splash", Application.loadedLevelName);
        Engine.Run(0.2f);
        Assert.Equal("Next", Application.loadedLevelName);

        var select = new GameObject("Select").AddComponent<SceneSelect>();
        Host.SetField(select, "_scene", "Start");
        // A null event argument is enough, so the click handler does not read the event data.
        select.OnPointerClick(null);
        World.Frames(10);
        Assert.Equal("Start", Application.loadedLevelName);

        var a = new GameObject("A");
        var b = new GameObject("B");
        var switcher = new GameObject("Switcher");
        switcher.SetActive(false);
        var s = switcher.AddComponent<SceneSwitcher>();
        s.ObjectsForScene0 = new[] { a };
        // The null entry checks that a missing object in a group is skipped and does not stop the
        // switch.
        s.ObjectsForScene1 = new[] { b, null };
        s.InitScene = 1;
        // Activating runs the switcher with InitScene 1: scene-1 objects turn on and scene-0
        // objects turn off.
        switcher.SetActive(true);
        Assert.False(a.activeSelf);
        Assert.True(b.activeSelf);
        s.SwitchToScene(0);
        Assert.True(a.activeSelf);
        Assert.False(b.activeSelf);
    }

    /// <summary>
    /// State written through the profile store must survive World.Restart: the unlock flag, the
    /// selected profile, progress, badges and saved images. Deleting a profile removes its image
    /// files and resets its data.
    /// </summary>
    [Fact]
    public void ProfilesImagesAndFlagsSurviveARestart() {
        using var world = new World();
        var profiles = Start().Profiles;
        // A 4x3 texture with one red pixel at (1, 2) lets the reloaded image be checked by size
        // and pixel colour.
        var image = new Texture2D(4, 3);
        image.SetPixel(1, 2, Color.red);
        image.Apply();

        // Profile 1 saves one image so that the later deletion of profile 2 can be shown to leave
        // profile 1's file in place.
        profiles.UseProfile(1);
        profiles.SaveImage(image, GalleryType.CookieMaker);
        profiles.UseProfile(2);
        profiles.SetProgress(3);
        profiles.AddBadge(GalleryType.SnowManStacker);
        profiles.SaveImage(image, GalleryType.LetterWriter);
        profiles.UnlockGame();

        world.Restart();
        profiles = Start().Profiles;

        Assert.True(profiles.IsGameUnlocked());
        Assert.Equal(2, profiles.CurrentSelectedProfileID);
        var kitty = profiles.GetCurrentProfile();
        Assert.Equal(3, kitty.Progress);
        Assert.Equal(new[] { GalleryType.SnowManStacker }, kitty.Badges);
        var feed = Assert.Single(kitty.Feed);
        // Image files are stored under the data path, in a folder per profile ID and then per
        // gallery type.
        Assert.StartsWith(Path.Combine(world.DataPath, "Profile2", "LetterWriter"), feed.ImageName);
        var loaded = Assert.Single(profiles.LoadImages(GalleryType.LetterWriter));
        Assert.Equal(4, loaded.width);
        Assert.Equal(Color.red, loaded.GetPixel(1, 2));

        // Deleting another child's profile leaves the current child's artwork alone.
        var cookieImage = profiles.GetProfileInfo(1).Feed[0].ImageName;
        profiles.UseProfile(1);
        // Profile 1 is selected first, so the profile being deleted is not the current one.
        profiles.DeleteProfile(2);
        Assert.False(File.Exists(feed.ImageName));
        Assert.True(File.Exists(cookieImage));
        var reset = profiles.GetProfileInfo(2);
        Assert.Equal("Kitty", reset.Name);
        Assert.Equal(0, reset.Progress);
        Assert.Empty(reset.Feed);
    }

    /// <summary>
    /// A FlagForUpdate only advances progress when its town step matches the current progress; at
    /// progress 1 a CookieMaker flag changes nothing, while a SnowManStacker flag moves progress to
    /// 2 and grants its badge.
    /// </summary>
    [Fact]
    public void FlagForUpdateMovesProgressOnOnlyForTheCurrentStep() {
        using var world = new World();
        var profiles = Start().Profiles;
        profiles.UnlockGame();
        profiles.SetProgress(1);

        // Fields are set after AddComponent on an active object, where Awake has already run, so
        // the flag must read them no earlier than Start on the next frame.
        FlagForUpdate Flag(GalleryType progress, GalleryType badge) {
            var go = new GameObject("Flag");
            var flag = go.AddComponent<FlagForUpdate>();
            Host.SetField(flag, "_progressInTown", progress);
            Host.SetField(flag, "_badge", badge);
            return flag;
        }

        Flag(GalleryType.CookieMaker, GalleryType.None);
        Engine.Frame();
        Assert.Equal(1, profiles.GetProgress());

        Flag(GalleryType.SnowManStacker, GalleryType.SnowManStacker);
        Engine.Frame();
        Assert.Equal(2, profiles.GetProgress());
        Assert.True(profiles.GetCurrentProfile().GainedNewProgress);
        Assert.True(profiles.HasBadge(GalleryType.SnowManStacker));
    }

    /// <summary>
    /// MusicManager plays the "Theme" clip at start; Crossfade fades the current clip out before
    /// switching; a SnapshotSetter asks the mixer for a one-second transition.
    /// </summary>
    [Fact]
    public void MusicPlaysTheDefaultClipThenCrossfadesAndSnapshotsCrossfadeTheMixer() {
        using var world = new World();
        var app = Start();
        var source = app.MusicManager.GetComponent<AudioSource>();
        Assert.True(source.isPlaying);
        Assert.Equal("Theme", source.clip.name);

        var carol = AudioClip.Create("Carol", 44100 * 10, 1, 44100, false);
        // A one-second crossfade from the playing clip (the first argument is null) to a 10 s mono
        // clip.
        app.MusicManager.Crossfade(null, carol, 1f);
        Engine.Run(0.5f);
        // Half-way through, the volume is between 0.3 and 0.7 and the old clip is still on, so the
        // fade-out comes before the clip swap.
        Assert.InRange(source.volume, 0.3f, 0.7f);
        Assert.Equal("Theme", source.clip.name);
        // By 2.5 s the new clip plays at full volume 1.
        Engine.Run(2f);
        Assert.Equal("Carol", source.clip.name);
        Assert.Equal(1f, source.volume);
        Assert.True(source.isPlaying);

        var mixer = (AudioMixer)World.Get(app.MusicManager, "_audioMixer");
        var snapshot = new AudioMixerSnapshot(mixer, "Quiet");
        var setter = new GameObject("Snapshot");
        // The setter is added while inactive so that _snapshot is set before it enables; after one
        // frame the mixer's latest transition targets that snapshot over 1 s.
        setter.SetActive(false);
        Host.SetField(setter.AddComponent<SnapshotSetter>(), "_snapshot", snapshot);
        setter.SetActive(true);
        Engine.Frame();
        var last = mixer.Transitions.Last();
        Assert.Same(snapshot, last.snapshots[0]);
        Assert.Equal(1f, last.time);
    }
}
