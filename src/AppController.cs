/*
 * Persistent singleton that owns the app's settings, profile store, music manager and analytics,
 * and drives every scene change. Awake publishes the instance, keeps it across scene loads,
 * optionally wipes saved prefs, initialises profiles and can seed a test profile. Start opens an
 * analytics session and hooks Unibill purchase and restore events. When the unlock item is bought
 * or restored, the game is unlocked, the profile saved and profile selection loaded. LoadScene
 * routes each change through a "Transition" scene, whose load progress is exposed through
 * LoadProgress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using UnityEngine;
using Action = System.Action;
using Object = UnityEngine.Object;

public class AppController : MonoBehaviour, IAppController {
    /// <summary>
    /// Assigned in Awake, so it is unset until this component has woken, and a later Awake replaces
    /// it.
    /// </summary>
    public static AppController Instance { get; private set; }
    public static string UnlockPurchaseId = "com.bridalin.wishwriter.Unlock";

    [SerializeField] private AppSettings _settings;
    public AppSettings Settings {
        get { return _settings; }
    }

    [SerializeField] private ProfileDirectory _Profiles;
    public ProfileDirectory Profiles {
        get { return _Profiles; }
    }

    [SerializeField] private MusicManager _musicManager;
    public MusicManager MusicManager {
        get { return _musicManager; }
    }

    [SerializeField] private GoogleAnalyticsV3 _analytics;
    public GoogleAnalyticsV3 Analytics {
        get { return _analytics; }
    }

    private float _loadProgress;
    public float LoadProgress {
        get { return _loadProgress; }
    }

    /// <summary>
    /// Held so that a new LoadScene call stops a load still in progress before starting its own.
    /// </summary>
    private IEnumerator _loadSceneEnumerator;

    void Awake() {
        Instance = this;

        DontDestroyOnLoad(gameObject);

        // Runs before Profiles.Init, so in test mode profiles load from emptied PlayerPrefs.
        if(_settings.TestMode) {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }

        Profiles.Init();

        // Builds a fixed debug profile: profile 1 is deleted, progress is set to 7 and the ten
        // listed badges are added.
        if(_settings.UseTestProfile) {
            Profiles.DeleteProfile(1);
            Profiles.SetProgress(7);
            Profiles.AddBadge(GalleryType.TreeFinale);
            Profiles.AddBadge(GalleryType.CookieMaker);
            Profiles.AddBadge(GalleryType.FaceMaker);
            Profiles.AddBadge(GalleryType.GoodKidhandbook);
            Profiles.AddBadge(GalleryType.LetterWriter);
            Profiles.AddBadge(GalleryType.SledRacer);
            Profiles.AddBadge(GalleryType.SledRacer2);
            Profiles.AddBadge(GalleryType.SnowFlakeMaker);
            Profiles.AddBadge(GalleryType.SnowManStacker);
            Profiles.AddBadge(GalleryType.SnowmanStacker2);

        }
    }

    void Start() {
        InitializeAnalytics();
        InitializeUnibill();
    }

    public void LoadScene(string scene) {
        if (_loadSceneEnumerator != null) {
            StopCoroutine(_loadSceneEnumerator);
        }

        _loadSceneEnumerator = DoLoadScene(scene);
        StartCoroutine(_loadSceneEnumerator);
    }

    /// <summary>
    /// If the requested scene is already loaded, loading is skipped and only unused assets are
    /// released. Otherwise the Transition scene is loaded first, and the target scene loads
    /// asynchronously behind it.
    /// </summary>
    private IEnumerator DoLoadScene(string scene) {
        _loadProgress = 0.0f;

        if (Application.loadedLevelName != scene) {
            Application.LoadLevel("Transition");
            // The synchronous load takes effect after the current frame, so this polls until
            // Transition is actually active.
            while (Application.loadedLevelName != "Transition") { yield return 1; }

            yield return 0;

            var async = Application.LoadLevelAsync(scene);
            // Activation is held back, so Unity reports progress up to 0.9 while loading;
            // LoadProgress therefore tracks values from 0 to about 0.9 during the load.
            async.allowSceneActivation = false;
            while (!async.isDone) {
                _loadProgress = async.progress;

                // Once loading has reached 0.9, one more frame is yielded and then activation is
                // allowed, which lets isDone become true.
                if (async.progress >= 0.9f) {
                    yield return 1;
                    async.allowSceneActivation = true;
                }

                yield return 1;
            }
        }

        // Waits until the target scene is active, so unused-asset cleanup runs after the old
        // scenes are gone.
        while (Application.loadedLevelName != scene) { yield return null; }

        Resources.UnloadUnusedAssets();
    }

    private void InitializeAnalytics() {
        _analytics.StartSession();
    }

    private void InitializeUnibill() {
        // Handlers are attached before Initialise, so events raised during initialisation are not
        // missed.
        Unibiller.onTransactionsRestored += Unibiller_onTransactionsRestored;
        Unibiller.onPurchaseComplete += Unibiller_onPurchaseComplete;
        Unibiller.Initialise(null);
    }

    private void Unibiller_onTransactionsRestored(bool obj) {
        EtceteraAndroid.showAlert("Wish Writer", "Your in-app purchases have been restored.", "Ok");
        // The alert shows on every restore; the game is unlocked only if the unlock item has a
        // purchase count above zero.
        if(Unibiller.GetPurchaseCount(Unibiller.GetPurchasableItemById(UnlockPurchaseId)) > 0) {
            Instance.Profiles.UnlockGame();
            Instance.Profiles.SaveProfile(-1);
            LoadScene("ProfileSelection");
        }
    }

    private void Unibiller_onPurchaseComplete(PurchasableItem obj) {
        // Only the unlock item triggers the unlock; other completed purchases are ignored.
        if(obj.Id == UnlockPurchaseId) {
            Instance.Profiles.UnlockGame();
            Instance.Profiles.SaveProfile(-1);
            LoadScene("ProfileSelection");
        }
    }
}
