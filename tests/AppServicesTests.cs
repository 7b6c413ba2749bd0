/*
 * Exercises the app's shared services end to end. Each test opens a World in a using block, builds
 * scenes or single objects, and sets their private fields by name. It then advances frames or
 * seconds through Engine and World and checks what the stubbed platform recorded: store purchase
 * requests, alerts, shares, opened URLs, analytics events, PlayerPrefs and the loaded scene name.
 * Calling world.Restart and then building the objects again is how a test checks that an unlock or
 * a setting survives a restart. Objects that must be fully wired before they wake are built
 * inactive and switched on last.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Prime31;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>App-wide services: purchase and restore, settings, sound, pause, platform set-up, expansion file, countdown.</summary>
public class AppServicesTests {
    /// <summary>
    /// The handlers in Selectables.cs act only on a left click, so these tests rely on a freshly
    /// made event counting as the left button.
    /// </summary>
    private static PointerEventData Click() { return new PointerEventData(null); }

    [Fact]
    public void BuyingTheFullGameUnlocksOnlyWhenTheStoreCompletesThePurchase() {
        using var world = new World();
        Purchaser purchaser = null;
        Text label = null;
        GameObject editorButton = null;
        var paywall = World.Scene("Unlock", () => {
            var go = new GameObject("Paywall");
            // Kept inactive while it is built, so its components wake only at 375, after the scene
            // field and the label and button children are in place.
            go.SetActive(false);
            Host.SetField(go.AddComponent<CheckUnlock>(), "_sceneToLoad", "ProfileSelection");
            purchaser = go.AddComponent<Purchaser>();
            label = new GameObject("Label").AddComponent<Text>();
            label.transform.SetParent(go.transform, false);
            label.text = "Buy";
            label.gameObject.AddComponent<PurchaseText>();
            editorButton = new GameObject("EditorBuy", typeof(Button), typeof(PurchaseInEditor));
            editorButton.transform.SetParent(go.transform, false);
            go.SetActive(true);
        });
        var app = World.StartApp(paywall, World.Scene("ProfileSelection"));
        app.LoadScene("Unlock");
        World.Frames(10);
        Assert.Equal("Unlock", Application.loadedLevelName);
        Assert.Equal("Unlock in the Play Store", label.text);
        // One more frame, so that the editor button's removal has taken effect before the check.
        // The check uses == null rather than Assert.Null, because a destroyed Unity object
        // compares equal to null while the reference itself is still set.
        Engine.Frame();
        Assert.True(editorButton == null);   // the editor's free unlock is gone on a device

        purchaser.PurchaseWishWriterUnlock();
        World.Frames(10);
        // Asking the store is not enough: the game stays locked and on the paywall until the store
        // reports the purchase as completed.
        Assert.Equal(new[] { AppController.UnlockPurchaseId }, Unibiller.PurchaseRequests);
        Assert.False(app.Profiles.IsGameUnlocked());
        Assert.Equal("Unlock", Application.loadedLevelName);

        // A completed purchase of any other item id is ignored, so only the unlock id can open the
        // game.
        Unibiller.CompletePurchaseForTest("some.other.item");
        World.Frames(10);
        Assert.False(app.Profiles.IsGameUnlocked());

        Unibiller.CompletePurchaseForTest(AppController.UnlockPurchaseId);
        World.Frames(10);
        Assert.True(app.Profiles.IsGameUnlocked());
        Assert.Equal("ProfileSelection", Application.loadedLevelName);

        // After a restart the unlock is read back, and the paywall scene sends the player straight
        // on to ProfileSelection.
        world.Restart();
        app = World.StartApp(paywall, World.Scene("ProfileSelection"));
        Assert.True(app.Profiles.IsGameUnlocked());
        app.LoadScene("Unlock");
        World.Frames(20);
        Assert.Equal("ProfileSelection", Application.loadedLevelName);
    }

    [Fact]
    public void RestoringPurchasesShowsTheAlertAndUnlocksOnlyWhatWasBought() {
        using var world = new World();
        var app = World.StartApp(World.Scene("ProfileSelection"));
        var settings = new GameObject("Settings").AddComponent<SettingsPanel>();

        settings.RestorePurchases();
        World.Frames(10);
        // With nothing owned in the store, a restore still shows one alert and logs its event, but
        // it unlocks nothing and leaves the scene at Start.
        Assert.Single(EtceteraAndroid.Alerts);
        Assert.Contains("Settings/RestorePurchases", app.Analytics.Events);
        Assert.False(app.Profiles.IsGameUnlocked());
        Assert.Equal("Start", Application.loadedLevelName);

        Unibiller.SetOwnedInStoreForTest(AppController.UnlockPurchaseId);
        settings.RestorePurchases();
        World.Frames(10);
        Assert.Equal(2, EtceteraAndroid.Alerts.Count);
        Assert.True(app.Profiles.IsGameUnlocked());
        Assert.Equal("ProfileSelection", Application.loadedLevelName);
        // The restored unlock is kept in PlayerPrefs under UnlockedGame as 1.
        Assert.Equal(1, PlayerPrefs.GetInt("UnlockedGame"));
    }

    [Fact]
    public void SettingsPagesShareOpenUrlAndAnalyticsClicksAreLogged() {
        using var world = new World();
        var app = World.StartApp();
        var canvas = new GameObject("Canvas", typeof(RectTransform));
        GameObject Page(string name, bool active) {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(canvas.transform, false);
            go.SetActive(active);
            return go;
        }
        var settingsPage = Page("SettingsPage", false);
        // startHidden is cleared while the page is still inactive, so the Panel starts shown when
        // it is switched on at 443.
        settingsPage.AddComponent<Panel>().startHidden = false;
        settingsPage.SetActive(true);
        var about = Page("About", false).AddComponent<SimpleShowHide>();
        var terms = Page("Terms", false).AddComponent<SimpleShowHide>();
        var manage = Page("ManageProfiles", true).AddComponent<SimpleShowHide>();
        var panel = World.Make<SettingsPanel>("Settings", ("_settingsPanel", settingsPage.GetComponent<Panel>()),
            ("_aboutPanel", about), ("_termsPanel", terms), ("_manageProfilesPanel", manage),
            ("_appShareButton", (RectTransform)Page("Share", true).transform));

        panel.ShowAbout();
        Engine.Run(1f);
        Assert.True(about.gameObject.activeSelf);
        Assert.False(settingsPage.activeSelf);
        Assert.False(manage.gameObject.activeSelf);
        panel.ShowTerms();
        Engine.Run(1f);
        Assert.True(terms.gameObject.activeSelf);
        var page = settingsPage.GetComponent<Panel>();
        // Interrupting a running show or hide must still end in the state of the last call, here
        // shown for both pages.
        page.Show(); page.Hide(); page.Show();           // back, close and back again before it ends
        terms.Hide(); terms.Show();
        Engine.Run(1f);
        Assert.True(settingsPage.activeSelf);
        Assert.True(terms.gameObject.activeSelf);
        panel.ShareThisApp();
        var share = Assert.Single(EtceteraAndroid.Shares);
        Assert.Equal((string)World.Get(panel, "_appShareText"), share.Text);
        Assert.Null(share.ImagePath);

        var link = new GameObject("Link").AddComponent<OpenUrl>();
        // The assert at 474 lists exactly one URL, which proves this click with no URL opened
        // nothing.
        link.OnPointerClick(Click());          // no URL set: nothing opens
        link.UrlToOpen = "https://example.org/privacy";
        link.OnPointerClick(Click());
        Assert.Equal(new[] { "https://example.org/privacy" }, Application.OpenedUrls);

        World.Make<AnalyticsClick>("Help", ("_eventCategory", "Parents"), ("_eventAction", "Help"), ("_eventLabel", "Settings"))
            .OnPointerClick(Click());
        // Events are logged in call order as category/action/label joined by slashes. For example,
        // the Help click gives Parents/Help/Settings.
        Assert.Equal(new[] { "Settings/AboutApp", "Settings/Terms", "Settings/ShareApp", "Parents/Help/Settings" }, app.Analytics.Events);
    }

    [Fact]
    public void SoundToggleMutesTheMixerAndRemembersItAfterARestart() {
        using var world = new World();
        (Button, Image, AudioMixer) MakeToggle() {
            var go = new GameObject("Sound", typeof(Button));
            go.SetActive(false);
            var image = new GameObject("Off").AddComponent<Image>();
            var mixer = new AudioMixer();
            var toggle = go.AddComponent<SoundToggleButton>();
            // The image marks the muted state, and the named mixer parameters (two here) are each
            // set together.
            Host.SetField(toggle, "_disabledImage", image);
            Host.SetField(toggle, "_audioMixer", mixer);
            Host.SetField(toggle, "_mixerValues", new[] { "MusicVolume", "SfxVolume" });
            Host.SetField(toggle, "_playerPref", "Sound");
            go.SetActive(true);
            Engine.Frame();
            return (go.GetComponent<Button>(), image, mixer);
        }
        float Volume(AudioMixer m, string p) { Assert.True(m.GetFloat(p, out float v)); return v; }

        var (button, image, mixer) = MakeToggle();
        Assert.False(image.enabled);
        // Unmuted means 0 on every listed parameter; the click at 504 mutes, which gives -80 on
        // both of them and shows the image.
        Assert.Equal(0f, Volume(mixer, "MusicVolume"));

        button.OnPointerClick(Click());
        Assert.True(image.enabled);
        Assert.Equal(-80f, Volume(mixer, "MusicVolume"));
        Assert.Equal(-80f, Volume(mixer, "SfxVolume"));

        // After the restart the toggle starts muted from the saved Sound preference. Clicking
        // unmutes it, and the preference is then 1.
        world.Restart();
        (button, image, mixer) = MakeToggle();
        Assert.True(image.enabled);
        Assert.Equal(-80f, Volume(mixer, "SfxVolume"));
        button.OnPointerClick(Click());
        Assert.False(image.enabled);
        Assert.Equal(0f, Volume(mixer, "SfxVolume"));
        Assert.Equal(1, PlayerPrefs.GetInt("Sound"));
    }

    [Fact]
    public void PauseStopsTimeCloseResumesAndRetryReloadsTheSceneUnpaused() {
        using var world = new World();
        var app = World.StartApp(World.Scene("Game", () => new GameObject("Pause", typeof(Canvas), typeof(PauseController))));
        app.LoadScene("Game");
        World.Frames(10);
        var pause = UnityEngine.Object.FindObjectOfType<PauseController>();
        var canvas = pause.GetComponent<Canvas>();
        Assert.False(canvas.enabled);

        pause.Open();
        Assert.True(PauseController.IsPaused);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(canvas.enabled);
        pause.Close();
        Assert.Equal(1f, Time.timeScale);
        Assert.False(canvas.enabled);
        // IsPaused is checked only after 0.2 seconds of running, not straight after Close.
        Engine.Run(0.2f);
        Assert.False(PauseController.IsPaused);

        pause.Open();
        pause.Retry();
        World.Frames(10);
        Assert.Equal("Game", Application.loadedLevelName);
        // Reloading the scene destroys the old controller, so the old reference compares equal to
        // null. A new one is found, and the game is unpaused at normal speed.
        Assert.True(pause == null);
        var reloaded = UnityEngine.Object.FindObjectOfType<PauseController>();
        Assert.NotNull(reloaded);
        Assert.False(PauseController.IsPaused);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void PlatformSetUpHidesContentSetsScreenAndFrameRatesAndQuitsOnEscape() {
        using var world = new World();
        Application.platform = RuntimePlatform.Android;
        var notOnAndroid = World.Make<PlatformSpecificContent>("NotOnAndroid", ("AndroidEnabled", false));
        var notOnIos = World.Make<PlatformSpecificContent>("NotOnIos", ("IPhoneEnabled", false), ("EditorEnabled", false));
        // On Android the object that disables Android is switched off. The one that disables iOS
        // and the editor stays on.
        Assert.False(notOnAndroid.gameObject.activeSelf);
        Assert.True(notOnIos.gameObject.activeSelf);

        World.Make<Orientation>("Orientation", ("_orientation", ScreenOrientation.Portrait));
        Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
        // An Orientation with no value set leaves the orientation that was set at 559 unchanged.
        World.Make<Orientation>("Unset");
        Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        // The VSync enum is a non-public nested type, so its member with value 2 is made by
        // reflection from the number.
        var vsync = typeof(VSyncCount).GetNestedType("VSync", System.Reflection.BindingFlags.NonPublic);
        World.Make<VSyncCount>("VSync", ("_syncCount", Enum.ToObject(vsync, 2)));
        Assert.Equal(2, QualitySettings.vSyncCount);
        World.Make(typeof(VSyncCount).Assembly.GetType("TargetFramerate"), "Framerate", ("_frameRate", 45));   // an internal class
        Assert.Equal(45, Application.targetFrameRate);

        // Traced: a frame after creation the rate is the active 50, and after 0.6 s with no touch
        // it drops to the idle 20. A touch brings back 50, which still holds 0.3 s after release
        // and is 20 after 0.6 s. The drop therefore comes between 0.3 and 0.6 s after the last
        // touch.
        World.Make<TouchDirectedFramerate>("TouchRate", ("_activeFrameRate", 50), ("_idleFrameRate", 20));
        Engine.Frame();
        Assert.Equal(50, Application.targetFrameRate);
        Engine.Run(0.6f);
        Assert.Equal(20, Application.targetFrameRate);
        Engine.SetTouches(new Touch(0, new Vector2(10, 10), TouchPhase.Began));
        World.Frames(2);
        Assert.Equal(50, Application.targetFrameRate);
        Engine.SetTouches();
        Engine.Run(0.3f);                    // the grace period after release
        Assert.Equal(50, Application.targetFrameRate);
        Engine.Run(0.3f);
        Assert.Equal(20, Application.targetFrameRate);

        new GameObject("Quit").AddComponent<QuitOnEscape>();
        Engine.Frame();
        Assert.Equal(0, Application.QuitCount);
        Engine.PressKey(KeyCode.Escape);
        Engine.Frame();
        Assert.Equal(1, Application.QuitCount);
        // QualitySettings is static, so the count of 2 set above is put back here.
        QualitySettings.vSyncCount = 0;
    }

    [Fact]
    public void ExpansionFileCopiesTheArDataAndLoadsTheMainSceneOrWaitsForTheDownload() {
        using var world = new World();
        string qcar = Path.Combine(Application.persistentDataPath, "QCAR");
        Engine.RegisterScene("Main", () => { });
        Engine.RegisterScene("Obb", () => World.Make<DownloadObb>("Obb", ("_mainSceneName", "Main")));
        // Loads Obb as the first scene and runs one frame, so DownloadObb starts.
        void Launch() { Engine.LoadFirstScene("Obb"); Engine.Frame(); }

        // Off Android the main scene loads at once, without the store.
        Launch();
        // Off Android, one more frame is enough for Main to load, and no QCAR folder is created.
        Engine.Frame();
        Assert.Equal("Main", Application.loadedLevelName);
        Assert.False(Directory.Exists(qcar));

        // The AR data ships in streaming assets; DownloadObb's own list names the two files.
        var names = AllCopied();
        foreach (var n in names) File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "QCAR", n), "data of " + n);
        // The dry run leaves a QCAR folder behind (deleting a missing folder would throw), so it
        // is removed before the Android runs.
        Directory.Delete(qcar, true);

        Application.platform = RuntimePlatform.Android;
        // The expansion folder exists but holds no main file yet, so the app asks the store once
        // and waits on the Obb scene without copying anything.
        string obb = GooglePlayDownloader.GetExpansionFilePath();
        Directory.CreateDirectory(obb);
        Launch();
        Engine.Run(3f);
        Assert.Equal(1, GooglePlayDownloader.FetchRequests);
        Assert.Equal("Obb", Application.loadedLevelName);
        Assert.False(Directory.Exists(qcar));

        // Once the main expansion file appears, Main loads within a second and the AR files are
        // copied.
        File.WriteAllText(Path.Combine(obb, GooglePlayDownloader.MainObbName), "expansion");
        Engine.Run(1f);
        Assert.Equal("Main", Application.loadedLevelName);
        AssertCopied(names, qcar);

        // With the expansion file already present, a new launch makes no second fetch request and
        // loads Main within 0.1 s, copying the files again.
        Directory.Delete(qcar, true);
        Launch();
        Engine.Run(0.1f);
        Assert.Equal("Main", Application.loadedLevelName);
        Assert.Equal(1, GooglePlayDownloader.FetchRequests);
        AssertCopied(names, qcar);

        Directory.Delete(Path.Combine(Application.streamingAssetsPath, "QCAR"), true);
        Launch();
        Engine.Run(0.1f);
        AssertCopied(names, qcar);   // a failed read keeps the earlier copy
    }

    // Runs DownloadObb's copy with nothing in streaming assets and returns the file names it reads.
    private static string[] AllCopied() {
        Directory.CreateDirectory(Path.Combine(Application.streamingAssetsPath, "QCAR"));
        var obb = World.Make<DownloadObb>("Dry");
        // Steps the private coroutine by hand and records only the url of each WWW it yields, so
        // no download is awaited and no file is written.
        var copy = (IEnumerator)World.Call(obb, "CopyStreamingAssets");
        var names = new System.Collections.Generic.List<string>();
        while (copy.MoveNext()) if (copy.Current is WWW w) names.Add(Path.GetFileName(w.url));
        // Removed at once, so the dry object takes no part in the frames that follow.
        UnityEngine.Object.DestroyImmediate(obb.gameObject);
        // Sorted so that AssertCopied can expect exactly two names, a .dat one first and an .xml
        // one second.
        return names.OrderBy(n => n).ToArray();
    }

    private static void AssertCopied(string[] names, string qcar) {
        Assert.Equal(new[] { ".dat", ".xml" }, names.Select(Path.GetExtension));
        foreach (var n in names) Assert.Equal("data of " + n, File.ReadAllText(Path.Combine(qcar, n)));
    }

    [Fact]
    public void ChristmasCounterShowsTheDaysLeftToChristmasEve() {
        using var world = new World();
        var go = new GameObject("Counter");
        go.SetActive(false);
        go.AddComponent<ChristmasCounter>();
        var number = new GameObject("Number", typeof(RectTransform)).AddComponent<ImageNumber>();
        number.transform.SetParent(go.transform, false);
        // Each numeral sprite is named after its digit, so the digits shown can be read back from
        // the sprite names.
        for (int i = 0; i < 10; i++) {
            number.NumeralSprites[i] = Sprite.Create(new Texture2D(40, 60), new Rect(0, 0, 40, 60), Vector2.zero);
            number.NumeralSprites[i].name = i.ToString();
        }
        go.SetActive(true);
        Engine.Frame();

        int left = 0;
        // Counts days from today up to, but not including, 24 December. For example, on 20
        // December it counts 20, 21, 22 and 23, giving 4; from the 24th to the end of the year the
        // loop never runs and gives 0.
        for (var day = DateTime.Today; day < new DateTime(DateTime.Today.Year, 12, 24); day = day.AddDays(1)) left++;
        // Joins the sprite names of the child images that have a sprite, in hierarchy order, which
        // gives the number as displayed.
        var shown = string.Concat(number.GetComponentsInChildren<Image>().Where(i => i.sprite != null).Select(i => i.sprite.name));
        Assert.Equal(left.ToString(), shown);
    }
}
