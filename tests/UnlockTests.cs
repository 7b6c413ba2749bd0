/*
 * Drives the unlock flow, the end of the intro and the animated scene transitions through a
 * simulated engine. Each test opens a World and starts an app with named scenes. Most components
 * are built on an inactive GameObject, given their private fields through Host.SetField, and then
 * activated, so their startup sees the wiring. Engine.Frame and Engine.Run advance simulated time,
 * and World.Frames lets queued scene loads finish. The tests then check the loaded level,
 * analytics events, profile state and recorded camera calls. After world.Restart, a second
 * World.StartApp shows which state survives a restart.
 */
using System.Linq;
using GAF.Core;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;

/// <summary>Unlocking by scanning the product, the end of the intro, and the animated scene transitions.</summary>
public class UnlockTests {
    private const string Success = "UnlockWishWriterSuccess";   // the scene UnlockWishWriter loads

    /// <summary>
    /// Builds a scene entry whose setup adds a SuccesUnlockWriter, so reaching the success scene
    /// runs that component.
    /// </summary>
    private static (string, System.Action) SuccessScene() {
        return World.Scene(Success, () => new GameObject("Success").AddComponent<SuccesUnlockWriter>());
    }

    [Fact]
    public void ScanningTheProductUnlocksTheGameOnlyWithATargetInView() {
        using var world = new World();
        var app = World.StartApp(World.Scene("Scan"), SuccessScene());
        app.LoadScene("Scan");
        World.Frames(10);

        var arCamera = new GameObject("ARCamera");
        // The AR camera is present, but its behaviour is added disabled; the assertions below show
        // Vuforia stays uninitialized until the scanner's first frame.
        arCamera.SetActive(false);
        arCamera.AddComponent<VuforiaBehaviour>().enabled = false;
        arCamera.SetActive(true);
        var animator = new GameObject("Brushes").AddComponent<Animator>();
        var particles = new GameObject("Sparkles").AddComponent<ParticleSystem>();
        var unlockAnimation = World.Make<UnlockAnimationController>("UnlockAnimation", ("_animator", animator), ("_particleSystem", particles));
        var initializing = new GameObject("Initializing");
        var searching = new GameObject("Searching");
        var scanGo = new GameObject("Scanner", typeof(AudioSource));
        // The scanner is kept inactive until every field is set; activating it shows the
        // initializing panel at once, before any frame runs.
        scanGo.SetActive(false);
        var scan = scanGo.AddComponent<UnlockWishWriter>();
        Host.SetField(scan, "_initializePanel", initializing);
        Host.SetField(scan, "_progressPanel", searching);
        Host.SetField(scan, "_animation", unlockAnimation);
        Host.SetField(scan, "_animator", animator);
        Host.SetField(scan, "_troubleshootClips", new[] { AudioClip.Create("LookAtTheBox", 44100, 1, 44100, false) });
        scanGo.SetActive(true);
        Assert.True(initializing.activeSelf);
        Assert.False(VuforiaManager.Instance.Initialized);

        // One frame initializes Vuforia, swaps the initializing panel for the searching one, and
        // sets continuous autofocus on the camera.
        Engine.Frame();
        Assert.True(VuforiaManager.Instance.Initialized);
        Assert.False(initializing.activeSelf);
        Assert.True(searching.activeSelf);
        Assert.Contains("SetFocusMode FOCUS_MODE_CONTINUOUSAUTO", CameraDevice.Instance.Calls);
        Engine.Run(21f);                       // nothing in view: the troubleshooting voice plays, nothing unlocks
        Assert.True(scanGo.GetComponent<AudioSource>().isPlaying);
        Assert.False(particles.isPlaying);
        Assert.DoesNotContain(app.Analytics.Events, e => e.StartsWith("UnlockApp/"));

        // Skip(1) drops the autofocus call. Switching to the front camera is a full stop, deinit,
        // init and start sequence, and the flash toggle then turns the torch on.
        scan.SwitchCamera();
        scan.ToggleFlash();
        Assert.Equal(new[] { "Stop", "Deinit", "Init CAMERA_FRONT", "Start", "SetFlashTorchMode True" }, CameraDevice.Instance.Calls.Skip(1));

        // With the product in view, one frame records exactly one UnlockApp event, starts the
        // sparkles and hides the searching panel. The Start trigger follows after about a second.
        StateManager.PutTargetInViewForTest("Product");
        Engine.Frame();
        Assert.Single(app.Analytics.Events, e => e.StartsWith("UnlockApp/"));
        Assert.True(particles.isPlaying);
        Assert.False(searching.activeSelf);
        Engine.Run(1.1f);
        Assert.True(animator.IsTriggerSet("Start"));
        Engine.Run(20f);                       // found: the troubleshooting voice plays no more
        // Across both long waits the clip played only once, so finding the target stops the
        // repeating troubleshooting prompt.
        Assert.Single(Engine.Log, l => l.EndsWith("plays LookAtTheBox"));

        // The success scene waits for the animator to reach Done and leave its transition; while
        // InTransition is true the level stays Scan.
        animator.InTransition = true;
        animator.Play("Done");
        World.Frames(10);
        Assert.Equal("Scan", Application.loadedLevelName);
        animator.InTransition = false;
        World.Frames(10);
        Assert.Equal(Success, Application.loadedLevelName);
        // Loading the success scene marks the game unlocked without logging a second UnlockApp
        // event.
        Assert.True(app.Profiles.IsGameUnlocked());
        Assert.Single(app.Analytics.Events, e => e.StartsWith("UnlockApp/"));

        // After a restart the unlock is still reported, so it is persisted rather than held in
        // memory.
        world.Restart();
        Assert.True(World.StartApp().Profiles.IsGameUnlocked());
    }

    [Fact]
    public void CancelScanLeavesForTheLockedOrTheUnlockedScene() {
        using var world = new World();
        var app = World.StartApp(World.Scene("Locked"), World.Scene("Unlocked"));
        // Each call makes a fresh CancelScan, so the lock state is read anew when the button is
        // clicked.
        CancelScan Cancel() { return World.Make<CancelScan>("Cancel", ("_appLockedScene", "Locked"), ("_appUnlockedScene", "Unlocked")); }

        Cancel().OnCancelClick();
        World.Frames(10);
        Assert.Equal("Locked", Application.loadedLevelName);

        app.Profiles.UnlockGame();
        Cancel().OnCancelClick();
        World.Frames(10);
        Assert.Equal("Unlocked", Application.loadedLevelName);
    }

    [Fact]
    public void EndOfTheIntroCompletesTheTourAndUnlocksTheProfileList() {
        using var world = new World();
        var app = World.StartApp(World.Scene("IntroEnd", () => new GameObject("Unlock").AddComponent<UnlockPlayer>()), World.Scene("TownMap"));
        // Profile 1 must be the current profile before IntroEnd loads, since the UnlockPlayer
        // marks the current profile's tour complete.
        app.Profiles.UseProfile(1);
        app.LoadScene("IntroEnd");
        World.Frames(10);
        Assert.Equal(ProfileState.TourComplete, app.Profiles.GetCurrentProfile().ProfileState);

        // After a restart, profile 1's info reports PLAYED, derived from the saved TourComplete
        // state.
        world.Restart();
        app = World.StartApp(World.Scene("TownMap"));
        Assert.Equal(ProfileInfo.ProfileStateType.PLAYED, app.Profiles.GetProfileInfo(1).ProfileState);

        // The profile list (its carousel only, no cards) under the animator that plays its entrance.
        new GameObject("Camera", typeof(Camera)).tag = "MainCamera";
        var root = new GameObject("ProfileScreen");
        var animator = root.AddComponent<Animator>();
        var content = new GameObject("Content", typeof(RectTransform), typeof(HorizontalLayoutGroup));
        var listGo = new GameObject("ProfileList", typeof(RectTransform), typeof(ScrollRect), typeof(HorizontalScrollSnap));
        listGo.transform.SetParent(root.transform, false);
        // The list stays inactive while its content, scroll rect and an empty selection array are
        // set.
        listGo.SetActive(false);
        var list = listGo.AddComponent<ProfileListController>();
        list.ContentRect = (RectTransform)content.transform;
        Host.SetField(list, "_scrollRect", listGo.GetComponent<ScrollRect>());
        Host.SetField(list, "_profileSelections", new ProfileSelection[0]);
        listGo.SetActive(true);
        // Lock(true) disables scrolling. The UnlockAfterAnimation attached to the Entrance state
        // keeps it locked during the entrance and re-enables both ScrollRect and
        // HorizontalScrollSnap once the animator moves on to Idle.
        list.Lock(true);
        animator.AddBehaviour("Entrance", ScriptableObject.CreateInstance<UnlockAfterAnimation>());
        animator.Play("Entrance");
        Assert.False(listGo.GetComponent<ScrollRect>().enabled);
        animator.Play("Idle");
        Assert.True(listGo.GetComponent<ScrollRect>().enabled);
        Assert.True(listGo.GetComponent<HorizontalScrollSnap>().enabled);

        World.Call(list, "PlayGame");          // the play button on the first card
        root.SetActive(false);                 // without cards the list must not start
        World.Frames(10);
        Assert.Equal("TownMap", Application.loadedLevelName);
        ProfileListController.SelectedProfile = -1;   // kept across scene loads: clear it for the next test
    }

    [Fact]
    public void AnimatedTransitionsLoadTheirSceneOnlyOnceTheAnimationHasStopped() {
        using var world = new World();
        // Assigned by the Cartoon scene's setup so the test can inspect the movie clip after that
        // scene loads.
        GAFBakedMovieClip gaf = null;
        var app = World.StartApp(
            World.Scene("Film", () => {
                var go = new GameObject("Film");
                go.SetActive(false);
                var anim = go.AddComponent<Animation>();
                // The clip lasts 2 s: at 1.8 s the level is still Film, and after 0.3 s more (2.1
                // s in all) Cartoon loads.
                anim.clip = new AnimationClip("C4D Animation Take", 2f);
                var t = go.AddComponent<AnimationTransition>();
                t.TargetAnimation = anim;
                Host.SetField(t, "_sceneToLoad", "Cartoon");
                go.SetActive(true);
            }),
            World.Scene("Cartoon", () => {
                var go = new GameObject("Cartoon");
                go.SetActive(false);
                gaf = go.AddComponent<GAFBakedMovieClip>();
                gaf.Duration = 2f;
                Host.SetField(go.AddComponent<GafTransition>(), "_sceneToLoad", "TownMap");
                go.SetActive(true);
            }),
            World.Scene("TownMap"));

        app.LoadScene("Film");
        // Frames until Film is the loaded level, bounded at 20 so a stuck load fails the assertion
        // instead of looping.
        for (int i = 0; i < 20 && Application.loadedLevelName != "Film"; i++) Engine.Frame();
        Engine.Run(1.8f);
        Assert.Equal("Film", Application.loadedLevelName);
        Engine.Run(0.3f);
        for (int i = 0; i < 20 && Application.loadedLevelName != "Cartoon"; i++) Engine.Frame();
        Assert.Equal("Cartoon", Application.loadedLevelName);

        Engine.Run(1.8f);
        Assert.Equal("Cartoon", Application.loadedLevelName);
        // No texture references are dropped while the clip plays; once TownMap loads, the count is
        // positive.
        Assert.Equal(0, gaf.asset.TextureReferenceDrops);
        Engine.Run(0.3f);
        World.Frames(10);
        Assert.Equal("TownMap", Application.loadedLevelName);
        Assert.True(gaf.asset.TextureReferenceDrops > 0);
    }

    [Fact]
    public void EndPenShowsAPenOnlyFromProgressSeven() {
        using var world = new World();
        var app = World.StartApp();
        // Builds an EndPen with two pens, each holding a sprite child, and sets Pens before
        // activation so startup sees them.
        EndPen Pens() {
            var go = new GameObject("EndPen");
            go.SetActive(false);
            var pen = go.AddComponent<EndPen>();
            pen.Pens = Enumerable.Range(0, 2).Select(i => {
                var p = new GameObject("Pen" + i);
                new GameObject("Sprite", typeof(SpriteRenderer)).transform.SetParent(p.transform, false);
                return p.transform;
            }).ToArray();
            go.SetActive(true);
            return pen;
        }
        int Shown(EndPen e) { return e.Pens.Count(p => p.gameObject.activeSelf); }

        // At progress 6, no pen shows even after 11 s.
        app.Profiles.SetProgress(6);
        var early = Pens();
        Engine.Run(11f);
        Assert.Equal(0, Shown(early));

        // At progress 7, no pen shows at 9.5 s and exactly one shows at 10.5 s, while the earlier
        // EndPen still shows none.
        app.Profiles.SetProgress(7);
        var done = Pens();
        Engine.Run(9.5f);
        Assert.Equal(0, Shown(done));
        Engine.Run(1f);
        Assert.Equal(1, Shown(done));
        Assert.Equal(0, Shown(early));
    }
}
