/*
 * Tests for the town map and the tree-decorating finale. Each scene is built from code: components
 * are added to inactive objects, private fields are set through World.Set, and the objects are
 * then activated. The tests drive these scenes with simulated touches, frames and timed runs. The
 * profile store from World.StartApp and the PlayerProgress calls set the progress the town reads
 * at start. The tree tests seed Random and reset a static counter so that spot placement repeats
 * from run to run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GAF.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The town map (the hub every game starts from) and the tree-decorating finale.</summary>
public class TownTreeTests {
    /// <summary>
    /// The seven games in town order; a profile's progress value indexes this array, so progress 2
    /// makes CookieMaker the next game.
    /// </summary>
    private static readonly GalleryType[] Steps = {
        GalleryType.SnowFlakeMaker, GalleryType.SnowManStacker, GalleryType.CookieMaker, GalleryType.SledRacer,
        GalleryType.SnowmanStacker2, GalleryType.SledRacer2, GalleryType.TreeFinale };

    /// <summary>
    /// A silent mono clip at 44100 Hz whose length in samples is 44100 times the seconds, so a 0.4
    /// s voice is 17640 samples.
    /// </summary>
    private static AudioClip Clip(string name, float seconds = 1f) { return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false); }
    /// <summary>
    /// A sprite over the whole blank texture with a centred pivot; only its size and identity
    /// matter to the tests.
    /// </summary>
    private static Sprite Spr(int w, int h) { return Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f)); }
    /// <summary>
    /// Built inactive so that fields can be set before Awake/OnEnable run on later-added
    /// components.
    /// </summary>
    private static GameObject Inactive(string name, Transform parent = null) {
        var go = World.Object(name, parent);
        go.SetActive(false);
        return go;
    }
    /// <summary>
    /// The RectTransform is listed first so the object is a UI element from creation; SetParent
    /// with false keeps its local layout instead of its world position.
    /// </summary>
    private static T Ui<T>(string name, Transform parent, params System.Type[] with) where T : Component {
        var go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(with).ToArray());
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }



    /// <summary>One frame with these touches, then none.</summary>
    private static void Touch(params Touch[] touches) {
        // Clearing the touches after the frame means the next frame sees no touch unless another
        // call supplies one.
        Engine.SetTouches(touches);
        Engine.Frame();
        Engine.SetTouches();
    }

    // ------------------------------------------------------------------------------------------- town

    private sealed class Town {
        /// <summary>
        /// Handles to one built town scene; Lit and Hint read the building's private fields, so
        /// they return the very objects TownGame toggles.
        /// </summary>
        public TownCamera Cam;
        public Camera Camera;
        public TownGame[] Games;
        public TownBadge Badge;
        public SpecialBadge Book, Ar;
        public GameObject NewBadgeIcon, Pinboard;
        public SpriteRenderer Lit(int i) { return ((SpriteRenderer[])World.Get(Games[i], "_activeImages"))[0]; }
        public GameObject Hint(int i) { return (GameObject)World.Get(Games[i], "_activeParticles"); }
    }

    /// <summary>
    /// The voice clip is named after the badge plus "Vo", which is how the book test recognises
    /// "BookVo".
    /// </summary>
    private static SpecialBadge Special(string name, Transform canvas) {
        var badge = Ui<SpecialBadge>(name, canvas, typeof(Image), typeof(CanvasGroup));
        badge.VoiceOver = Clip(name + "Vo", 2f);
        return badge;
    }

    /// <summary>The town scene: camera, seven buildings in a row, the badge canvas and the map.</summary>
    private static Town OpenTown() {
        // The event system is created so that the UI button and the badge canvas can receive
        // events.
        var t = new Town();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var camGo = Inactive("Main Camera");
        camGo.tag = "MainCamera";
        camGo.transform.position = new Vector3(0f, 0f, -10f);
        t.Camera = camGo.AddComponent<Camera>();
        t.Camera.orthographic = true;
        t.Camera.orthographicSize = 7f;
        t.Cam = camGo.AddComponent<TownCamera>();
        // The bounds are 60 x 30 world units, and a mask of -1 takes input on every layer.
        World.Set(t.Cam, "_cameraBounds", new Vector2(60f, 30f), "_inputMask", (LayerMask)(-1));
        camGo.SetActive(true);

        // Each building stands at x = -21 + 7i with y alternating 0, 1, so building 1 is at (-14,
        // 1) and building 2 at (-7, 0); each has a 3x3 collider for taps, a hint with a child
        // sprite, a lit sprite and its own intro scene name.
        t.Games = Steps.Select((type, i) => {
            var go = Inactive(type.ToString());
            go.transform.position = new Vector3(-21f + 7f * i, i % 2, 0f);
            go.AddComponent<BoxCollider2D>().size = new Vector2(3f, 3f);
            go.AddComponent<AudioSource>();
            var hint = World.Object("Hint", go.transform);
            World.Object("Pen", hint.transform).AddComponent<SpriteRenderer>();
            return World.Set(go.AddComponent<TownGame>(), "_activeParticles", hint, "_completeParticles", World.Object("Done", go.transform),
                "_activeImages", new[] { World.Object("Lit", go.transform).AddComponent<SpriteRenderer>() },
                "_sceneToLoad", "Anim_" + type + "_Intro", "_voClip", Clip(type + "Vo", 2f), "_timeToPlayVo", 3f, "_gameType", type);
        }).ToArray();

        // The 1024 x 768 canvas, together with the view size of 7, sets the 4:3 aspect behind the
        // camera bound numbers in the tests.
        var canvas = new GameObject("Canvas", typeof(RectTransform));
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(1024f, 768f);
        var badgeGo = new GameObject("TownBadge", typeof(RectTransform));
        badgeGo.transform.SetParent(canvas.transform, false);
        badgeGo.SetActive(false);
        badgeGo.AddComponent<Image>();
        badgeGo.AddComponent<CanvasGroup>();
        badgeGo.AddComponent<AudioSource>().clip = Clip("Pop", 2f);
        t.Badge = badgeGo.AddComponent<TownBadge>();
        t.Badge.SnowManStacker = Spr(10, 10);
        t.NewBadgeIcon = World.Object("NewBadge", canvas.transform);
        // The badge animation is told not to play on start; the tests expect its play log only
        // once the badge flies.
        var gaf = World.Object("Gaf", badgeGo.transform).AddComponent<GAFBakedMovieClip>();
        gaf.PlayOnStart = false;
        World.Set(t.Badge, "_newBadgeIcon", t.NewBadgeIcon, "_gafAnimation", gaf);
        badgeGo.SetActive(true);
        t.Book = Special("Book", canvas.transform);
        t.Ar = Special("AR", canvas.transform);
        t.Pinboard = Ui<Button>("Pinboard", canvas.transform).gameObject;

        // The map is built inactive and gets every reference before it is enabled, and the
        // buildings are enabled only after it.
        var mapGo = Inactive("TownMap");
        World.Set(mapGo.AddComponent<TownMap>(), "_camera", t.Cam, "_games", t.Games, "_townBadge", t.Badge, "_pinboardButton", t.Pinboard.GetComponent<Button>(), "_bookBadge", t.Book,
            "_arBadge", t.Ar, "_firstTimeClip", Clip("FirstTime", 30f), "_finishedClip", Clip("Finished", 30f),
            "_normalClip", Clip("Normal", 30f), "_mainClip", Clip("Main", 30f));
        mapGo.SetActive(true);
        foreach (var g in t.Games) g.gameObject.SetActive(true);
        return t;
    }

    /// <summary>
    /// Reads the AudioSource of the live controller's MusicManager, which the town map switches
    /// between its four music clips.
    /// </summary>
    private static AudioSource Music { get { return AppController.Instance.MusicManager.GetComponent<AudioSource>(); } }

    /// <summary>
    /// At progress 2 with no new progress pending, the map lights the finished buildings and points
    /// at the next one. Drags and pinches move and zoom the camera inside its bounds, and a still
    /// tap on the next building loads that game's scene.
    /// </summary>
    [Fact]
    public void TownMapShowsProgressPansAndZoomsWithinBoundsAndATapLoadsTheGame() {
        using var world = new World();
        var profiles = World.StartApp().Profiles;
        profiles.SetProgress(2);
        profiles.AddBadge(GalleryType.LetterWriter);
        // Marks progress as seen, so the map opens at rest and skips the fly-in animation that the
        // next test covers.
        PlayerProgress.HasSeenNewProgress();
        var t = OpenTown();
        Engine.Frame();

        // Two games done (lit, tappable), the third is next (hint, camera on it), the rest stay off.
        for (int i = 0; i < 7; i++) {
            // Buildings 0 and 1 are lit; 0 to 2 take taps; only building 2 shows the hint.
            Assert.Equal(i < 2, t.Lit(i).gameObject.activeSelf);
            Assert.Equal(i <= 2, t.Games[i].GetComponent<Collider2D>().enabled);
            Assert.Equal(i == 2, t.Hint(i).activeSelf);
        }
        // The camera starts over building 2 at (-7, 0).
        Assert.Equal(new Vector2(-7f, 0f), (Vector2)t.Cam.transform.position);
        Assert.False(t.Pinboard.activeSelf);

        // The latest badge, the letter, opens with the first-time music.
        Engine.Run(2.2f);
        Assert.Equal("FirstTime", Music.clip.name);

        // One finger drags the map along; a long drag stops at the bounds (60 wide, 4:3 view of size 7).
        Touch(new Touch(0, new Vector2(500f, 400f), TouchPhase.Began));
        Touch(new Touch(0, new Vector2(600f, 400f), TouchPhase.Moved));
        Touch(new Touch(0, new Vector2(600f, 400f), TouchPhase.Ended));
        // 100 px of a 768 px screen showing 14 world units is about 1.823 units; with the coasting
        // the camera moves 1.8 times that, from -7 to about -10.281, opposite to the finger.
        Assert.Equal(-7f - 100f * 14f / 768f * 1.8f, t.Cam.transform.position.x, 3); // coasting on by 0.8 of it
        Touch(new Touch(0, new Vector2(0f, 400f), TouchPhase.Began));
        Touch(new Touch(0, new Vector2(1000f, 400f), TouchPhase.Moved));
        Touch(new Touch(0, new Vector2(1000f, 400f), TouchPhase.Ended));
        // The left edge is -30 (half of 60) plus half the view width, 7 x 4/3 = 9.333, so the
        // camera stops at about -20.667.
        Assert.Equal(-30f + 7f * 4f / 3f, t.Cam.transform.position.x, 3);

        // Two fingers closing in by 20 px zoom out by 20 * 0.0625; a big pinch stops at the max zoom,
        // which pulls the camera further in from the edge.
        Touch(new Touch(0, new Vector2(450f, 384f), TouchPhase.Moved) { deltaPosition = new Vector2(10f, 0f) },
              new Touch(1, new Vector2(550f, 384f), TouchPhase.Moved) { deltaPosition = new Vector2(-10f, 0f) });
        // Fingers 100 px apart each move 10 px inward, a 20 px change, so the size grows from 7 by
        // 20 x 0.0625 to 8.25.
        Assert.Equal(8.25f, t.Camera.orthographicSize, 3);
        Touch(new Touch(0, new Vector2(450f, 384f), TouchPhase.Moved) { deltaPosition = new Vector2(300f, 0f) },
              new Touch(1, new Vector2(550f, 384f), TouchPhase.Moved) { deltaPosition = new Vector2(-300f, 0f) });
        // The zoom is capped at 10; a wider view raises the left limit to -30 + 10 x 4/3, about
        // -16.667, so the camera is pushed right.
        Assert.Equal(10f, t.Camera.orthographicSize);
        Assert.Equal(-30f + 10f * 4f / 3f, t.Cam.transform.position.x, 3);

        // A short still tap on the next building logs it and loads its scene through Transition.
        var at = (Vector2)t.Camera.WorldToScreenPoint(t.Games[2].transform.position);
        Touch(new Touch(0, at, TouchPhase.Began));
        Touch(new Touch(0, at, TouchPhase.Ended));
        Assert.Contains("TownMap/SelectGame/CookieMaker", AppController.Instance.Analytics.Events);
        World.Frames(10);
        Assert.Contains("Log: Loaded scene Transition", Engine.Log);
        Assert.Equal("Anim_CookieMaker_Intro", Application.loadedLevelName);
    }

    /// <summary>
    /// With progress 1 marked as seen and a finished stacker step and badge added, the map runs the
    /// fly-in. The finished building fades in, the book badge plays its voice, the new badge lands
    /// at the pinboard, and the camera then flies on to the next building.
    /// </summary>
    [Fact]
    public void NewProgressFadesInTheBuildingFliesToTheNextAndPinsTheNewBadge() {
        using var world = new World();
        var profiles = World.StartApp().Profiles;
        profiles.UnlockGame();
        profiles.SetProgress(1);
        PlayerProgress.HasSeenNewProgress();
        // The stacker was just finished.
        PlayerProgress.CompleteProgress(GalleryType.SnowManStacker);
        PlayerProgress.AddNewBadge(GalleryType.SnowManStacker);
        var t = OpenTown();
        Engine.Frame();

        Assert.True(t.Pinboard.activeSelf);
        Assert.Equal(new Vector2(-14f, 1f), (Vector2)t.Cam.transform.position);
        // Opening the map marks every badge state as 1.
        Assert.All(profiles.GetCurrentProfile().SeenBadgeState, s => Assert.Equal(1, s));

        // At 0.75 s the lit sprite is about half faded in and the finish particles are on; the
        // new-progress flag is cleared only by 2.55 s, when the fade has finished.
        Engine.Run(0.75f);
        Assert.InRange(t.Lit(1).color.a, 0.4f, 0.6f);
        Assert.True(((GameObject)World.Get(t.Games[1], "_completeParticles")).activeSelf);
        Assert.True(profiles.GetCurrentProfile().GainedNewProgress);
        Engine.Run(1.8f);
        Assert.False(profiles.GetCurrentProfile().GainedNewProgress);
        Assert.True(t.Lit(1).color.a >= 1f);
        // The step to the handbook shows the book badge with its voice.
        var bookVoice = t.Book.GetComponent<AudioSource>();
        Assert.True(bookVoice.isPlaying && bookVoice.clip.name == "BookVo");
        Assert.True(t.Badge.GetComponent<AudioSource>().isPlaying);
        Assert.False(t.Ar.GetComponent<Image>().enabled);

        // At 3.55 s the building's own voice and the badge animation play.
        Engine.Run(1f);
        Assert.True(t.Games[1].GetComponent<AudioSource>().isPlaying);
        Assert.Contains("Log: GAF: Gaf plays", Engine.Log);

        // The badge lands at the pinboard and leaves the new-badge mark there.
        Engine.Run(2f);
        Assert.True(t.NewBadgeIcon.activeSelf);
        Assert.Same(t.Badge.SnowManStacker, t.Badge.GetComponent<Image>().sprite);
        var landed = ((RectTransform)t.Badge.transform).anchoredPosition;
        Assert.True((landed - new Vector2(-140f, -140f)).magnitude < 15f, landed.ToString());
        Assert.False(t.Book.GetComponent<Image>().enabled);

        // After its wait the camera flies on to the next building and settles at the min zoom.
        Engine.Run(8f);
        Assert.Equal(new Vector2(-7f, 0f), (Vector2)t.Cam.transform.position);
        Assert.Equal(7f, t.Camera.orthographicSize);
    }

    [Fact]
    public void TheARStepShowsTheARBadgeAndTheSledBadgePlaysTheFinishedMusic() {
        using var world = new World();
        var profiles = World.StartApp().Profiles;
        profiles.SetProgress(3);
        PlayerProgress.HasSeenNewProgress();
        PlayerProgress.CompleteProgress(GalleryType.SledRacer);
        PlayerProgress.AddNewBadge(GalleryType.SledRacer);
        var t = OpenTown();
        // Progress 3 is the SledRacer step; by 2.5 s the AR badge shows instead of the book, and
        // the finished music plays.
        Engine.Run(2.5f);

        Assert.True(t.Ar.GetComponent<Image>().enabled);
        Assert.False(t.Book.GetComponent<Image>().enabled);
        Assert.Equal("Finished", Music.clip.name);
        // The game is still locked: no pinboard and no badge.
        Assert.False(t.Pinboard.activeSelf);
        Assert.False(t.Badge.gameObject.activeSelf);
        Assert.Equal(0, profiles.GetCurrentProfile().SeenBadgeState.Last());
    }

    [Fact]
    public void TownClockShowsTheTimeAndEndParticlesRunFromProgressSeven() {
        using var world = new World();
        var profiles = World.StartApp().Profiles;
        // Hand angles in degrees: hours x -30 + 90 and minutes x -6 + 90, so at 3:00 the hour hand
        // is at 0; the tolerances allow for time passing between the frame and the check.
        var clock = new GameObject("Clock").AddComponent<TownClock>();
        clock.hours = World.Object("Hours", clock.transform).transform;
        clock.minutes = World.Object("Minutes", clock.transform).transform;
        EndParticles Particles() {
            var end = new GameObject("EndParticles").AddComponent<EndParticles>();
            // One particle starts active and one inactive, so the two checks show the component
            // sets both to the same state.
            end.Particles = new[] { World.Object("Fireworks"), Inactive("Stars") };
            return end;
        }
        profiles.SetProgress(6);
        // At progress 6 every particle is turned off, including the one created active.
        var early = Particles();
        Engine.Frame();

        var now = System.DateTime.Now.TimeOfDay;
        Assert.True(Quaternion.Angle(Quaternion.Euler(0f, 0f, (float)now.TotalHours * -30f + 90f), clock.hours.localRotation) < 0.5f);
        Assert.True(Quaternion.Angle(Quaternion.Euler(0f, 0f, (float)now.TotalMinutes * -6f + 90f), clock.minutes.localRotation) < 1f);
        Assert.All(early.Particles, p => Assert.False(p.activeSelf));

        // At progress 7 every particle is turned on, including the one created inactive.
        profiles.SetProgress(7);
        var late = Particles();
        Engine.Frame();
        Assert.All(late.Particles, p => Assert.True(p.activeSelf));
    }

    [Fact]
    public void RestartButtonReloadsTheLetterScene() {
        using var world = new World();
        int built = 0;
        // The builder counts how often the scene is built, so a reload shows up as a second build.
        Engine.RegisterScene("WriteSantaLetter", () => {
            built++;
            new GameObject("EventSystem").AddComponent<EventSystem>();
            Ui<RestartButton>("Restart", new GameObject("Canvas", typeof(RectTransform)).transform);
        });
        Engine.LoadFirstScene("WriteSantaLetter");
        var button = Object.FindObjectOfType<RestartButton>();

        // A pointer-up alone is enough to trigger the restart.
        ExecuteEvents.Execute(button.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerUpHandler);
        Engine.Frame();

        Assert.Equal(2, built);
        // Unity's bool conversion is false here because the old button was destroyed with the
        // reloaded scene.
        Assert.False(button);
        Assert.Equal("WriteSantaLetter", Application.loadedLevelName);
    }

    // ------------------------------------------------------------------------------------------- tree

    private sealed class Tree {
        /// <summary>
        /// Handles to one built tree scene; Pieces reads the generator's private list, and Spots
        /// lists the visible ornament spots on every piece.
        /// </summary>
        public TreeFinaleManager Manager;
        public GameSettings Settings;
        public TreeFinaleCamera Cam;
        public Camera Camera;
        public TreeGenerator Generator;
        public Transform Ornaments, FxPool;
        public HealthBar Health;
        public GameObject GameOver, Hint;
        public AudioSource Voice, Drop;
        public List<TreePiece> Pieces { get { return (List<TreePiece>)World.Get(Generator, "_pieces"); } }
        public IEnumerable<GameObject> Spots { get { return Pieces.SelectMany(p => p._decorationPlaces).Where(s => s.activeSelf); } }

        /// <summary>A tap on the screen where the spot shows.</summary>
        public void Tap(GameObject spot) {
            // Only a Began touch, for one frame, at the spot's screen position; a tap needs no
            // release.
            Touch(new Touch(0, Camera.WorldToScreenPoint(spot.transform.position), TouchPhase.Began));
        }
        /// <summary>
        /// The spot rolls good or bad when it is enabled, so it is toggled while the chance is 100
        /// percent and the chance is then put back to 0 so that later rolls stay good.
        /// </summary>
        public void MakeBad(GameObject spot) {
            Settings.ProbabilityGetBadPercent = 100;
            spot.SetActive(false);
            spot.SetActive(true);
            Settings.ProbabilityGetBadPercent = 0;
        }
    }

    /// <summary>
    /// Ten numeral sprites, one for each digit 0 to 9.
    /// </summary>
    private static ImageNumber Number(string name, Transform parent) {
        var n = Ui<ImageNumber>(name, parent);
        n.NumeralSprites = Enumerable.Range(0, 10).Select(i => Spr(20, 30)).ToArray();
        return n;
    }

    /// <summary>The tree scene: settings, sounds, voices, camera, tree generator, HUD and game-over screen.</summary>
    private static Tree OpenTree() {
        // The counter is static, so it keeps its value from earlier tests; resetting it to 0 and
        // seeding Random with 14 makes each build place the same pieces and spots.
        typeof(TreePiece).GetField("_countInitGlobal", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
        Random.InitState(14);
        var t = new Tree();
        // 2 lives, a camera speed of 1 that rises by 0.5 every 2 good taps, no bad spots and 10
        // points per tap.
        t.Settings = World.Set(new GameObject("GameSettings").AddComponent<GameSettings>(), "InitCountLives", 2, "CameraInitSpeed", 1f,
            "CameraSpeedInscrease", 0.5f, "IncreaseEveryNumTap", 2, "ProbabilityGetBadPercent", 0, "ScoreForTap", 10);
        var sfx = new GameObject("SFX").AddComponent<SFXManager>();
        sfx.SoundEffectEvents = new[] { new SFX { EventClips = new[] { Clip("Drop") }, CurrentEventSource = t.Drop = sfx.gameObject.AddComponent<AudioSource>() } };
        var voice = new GameObject("VoiceOver").AddComponent<VoiceOverManager>();
        // Two 0.4 s voices; the test expects the second to follow the first, and the TreeVoice
        // listener hears when a voice ends.
        World.Set(voice, "_voices", new[] { Clip("Tap the tree", 0.4f), Clip("Keep going", 0.4f) });
        t.Voice = voice.GetComponent<AudioSource>();
        voice.OnVoiceEnd.AddListener(new GameObject("TreeVoice").AddComponent<TreeVoice>().OnEndVoice);

        var camGo = new GameObject("Main Camera") { tag = "MainCamera" };
        // The camera starts at y = 3; the tests expect it back there after a restart.
        camGo.transform.position = new Vector3(0f, 3f, -10f);
        t.Camera = camGo.AddComponent<Camera>();
        t.Camera.orthographic = true;
        t.Cam = camGo.AddComponent<TreeFinaleCamera>();

        // Prefabs: an ornament spot (with a glow the bad look hides), a tree piece, the trunk, the
        // pointer, the placed ornament and the tap effect.
        var spot = Inactive("Spot");
        spot.AddComponent<SpriteRenderer>().sprite = Spr(50, 50);
        spot.AddComponent<CircleCollider2D>().radius = 0.25f;
        var holder = spot.AddComponent<DecorationHolder>();
        holder.BadTexture = Spr(60, 60);
        holder.BadDecorationScale = 1.5f;
        World.Object("Sparkle", World.Object("Glow", spot.transform).transform);
        Engine.AsPrefab(spot);
        var pieceGo = Inactive("Piece");
        pieceGo.AddComponent<SpriteRenderer>().sprite = Spr(600, 100);
        // Each piece has exactly 3 spots, both at start and at most.
        var piece = World.Set(pieceGo.AddComponent<TreePiece>(), "DecorationPlacePrefab", spot, "DecorationCntInit", 3, "DecorationCntMax", 3,
            "YDispersion", 0.2f, "XDispersionPercent", 0.1f);
        Engine.AsPrefab(pieceGo);
        GameObject Prefab(string name, System.Type type) { var go = Inactive(name); go.AddComponent(type); return Engine.AsPrefab(go); }

        t.Hint = World.Object("TutorialHint");
        // 5 pieces per screen; the pointer prefab carries the only Animator in the scene, which
        // the test finds by type.
        t.Generator = World.Set(new GameObject("Tree").AddComponent<TreeGenerator>(), "TreePiecePrefab", new[] { piece },
            "TrunkPrefab", Prefab("Trunk", typeof(SpriteRenderer)), "TutorialPrefab", Prefab("Pointer", typeof(Animator)),
            "PiecePerScreen", 5, "InitSize", 2f, "DecreaseRate", 0.05f, "ShiftY", 2f, "ParentForDecorations", World.Object("Spots").transform,
            "TreeTutorial", World.Set(new GameObject("Tutorial").AddComponent<TreeTutorial>(), "_tutorial", t.Hint));

        var decorations = new GameObject("Decorations").AddComponent<Decoration>();
        t.Ornaments = World.Object("Ornaments").transform;
        World.Set(decorations, "_decorationPrefab", Prefab("Ornament", typeof(SpriteRenderer)), "_tree", t.Ornaments);
        var fxGo = Inactive("TreeFx");
        // The effect pool starts with 2 inactive effect objects as children of TreeFx.
        var fx = World.Set(fxGo.AddComponent<TreeFx>(), "_fxPrefab", Prefab("Sparkles", typeof(ParticleSystem)), "_startPoolSize", 2);
        fxGo.SetActive(true);
        t.FxPool = fxGo.transform;

        var canvas = new GameObject("Canvas", typeof(RectTransform)).transform;
        t.Health = Ui<HealthBar>("Health", canvas);
        t.Health.HealthImages = new[] { Ui<Image>("Life1", canvas), Ui<Image>("Life2", canvas) };
        t.Health.ScoreText = Ui<Text>("Score", canvas);
        var over = Ui<GameOverScreen>("GameOver", canvas);
        t.GameOver = over.gameObject;
        // The screenshot saver is built inactive with a disabled photo camera and the TreeFinale
        // gallery type; images it saves show up in LoadImages.
        var shotGo = Inactive("ScreenShot");
        var photo = new GameObject("PhotoCamera").AddComponent<Camera>();
        photo.enabled = false;
        var shot = World.Set(shotGo.AddComponent<SaveCreation>(), "_photoCamera", photo, "_galleryType", GalleryType.TreeFinale);
        shotGo.SetActive(true);

        t.Manager = World.Set(new GameObject("TreeFinaleManager").AddComponent<TreeFinaleManager>(), "HealthBar", t.Health,
            "GameSettings", t.Settings, "Camera", t.Cam, "TreeGenerator", t.Generator, "Decorations", decorations, "GameOverScreen", over,
            "TreeFX", fx, "EndScreenScore", Number("EndScore", t.GameOver.transform), "ScreenshotScore", Number("ShotScore", canvas), "ScreenShot", shot);
        // Deactivated after the manager has its references, so the game-over screen starts hidden.
        t.GameOver.SetActive(false);
        return t;
    }

    /// <summary>
    /// One full tree round: the tutorial pointer and voices, scoring and camera speed-ups, a bad
    /// spot costing a life, a missed spot ending the game, saving the best score and a screenshot,
    /// then a restart and a return to the menu.
    /// </summary>
    [Fact]
    public void TreeFinaleDecoratesScoresSpeedsUpLosesLivesAndSavesTheBestScore() {
        using var world = new World();
        var profiles = World.StartApp().Profiles;
        var t = OpenTree();
        Engine.Frame();

        // The pointer shows the first spot and the camera waits for the first tap; the voices play in turn.
        var first = t.Pieces[0]._decorationPlaces[0];
        var pointer = Object.FindObjectOfType<Animator>();
        Assert.Equal(first.transform.position, pointer.transform.position);
        Assert.True(pointer.GetBool("IsShown"));
        Assert.True(t.Hint.activeSelf);
        Assert.Equal("Tap the tree", t.Voice.clip.name);
        // The 0.4 s first voice has finished by 0.5 s and the second is playing.
        Engine.Run(0.5f);
        Assert.True(t.Voice.isPlaying && t.Voice.clip.name == "Keep going");
        // Before any tap the camera has not moved from y = 3.
        Assert.Equal(3f, t.Cam.transform.position.y);

        // A good tap hides the spot and the hint, adds 10 points, places an ornament at the spot's
        // x and y, and uses a pooled effect there.
        t.Tap(first);
        Assert.False(first.activeSelf);
        Assert.False(t.Hint.activeSelf);
        Assert.Equal("10", t.Health.ScoreText.text);
        var ornament = Assert.Single(t.Ornaments.Cast<Transform>());
        Assert.Equal((Vector2)first.transform.position, (Vector2)ornament.position);
        Assert.Contains(t.FxPool.Cast<Transform>(), fx => fx.gameObject.activeSelf && Vector2.Distance(fx.position, first.transform.position) < 1e-3f);
        Assert.True(t.Drop.isPlaying);

        // The camera climbs at the start speed, and every second good tap adds to it.
        float y = t.Cam.transform.position.y;
        // The climb speed is 1, so one second moves the camera 1 unit.
        Engine.Run(1f);
        Assert.Equal(1f, t.Cam.transform.position.y - y, 1);
        Assert.False(t.Voice.isPlaying);
        // Second good tap: 2 taps reach the step of 2, so the speed becomes 1 + 0.5 = 1.5 units
        // per second.
        t.Tap(t.Spots.First());
        Assert.Equal("20", t.Health.ScoreText.text);
        y = t.Cam.transform.position.y;
        Engine.Run(1f);
        Assert.Equal(1.5f, t.Cam.transform.position.y - y, 1);

        // A bad spot hides its glow and costs a life when tapped.
        var bad = t.Spots.First();
        var look = bad.GetComponent<SpriteRenderer>().sprite;
        var scale = bad.transform.localScale;
        t.MakeBad(bad);
        Assert.False(bad.transform.GetChild(0).gameObject.activeSelf);
        Assert.False(bad.transform.GetChild(0).GetChild(0).gameObject.activeSelf);
        // A bad tap leaves the score at 20 and takes the second life, whose image goes inactive
        // first.
        t.Tap(bad);
        Assert.Equal("20", t.Health.ScoreText.text);
        Assert.False(t.Health.HealthImages[1].gameObject.activeSelf);
        Assert.True(t.Health.HealthImages[0].gameObject.activeSelf);

        // Shown again with a good roll, the spot looks as it did before its bad roll.
        bad.SetActive(false);
        bad.SetActive(true);
        Assert.Same(look, bad.GetComponent<SpriteRenderer>().sprite);
        Assert.Equal(scale, bad.transform.localScale);
        Assert.True(bad.transform.GetChild(0).GetChild(0).gameObject.activeInHierarchy);

        // A good spot left to pass below the screen takes the last life; the tree keeps recycling.
        // (A roll that leaves the first piece with two spots when the game ends.)
        Random.InitState(1);
        for (int i = 0; i < 1200 && !t.GameOver.activeSelf; i++) Engine.Frame();
        Assert.True(t.GameOver.activeSelf);
        Assert.False(t.Health.HealthImages[0].gameObject.activeSelf);
        // By now pieces have been recycled above y = 8, so the tree kept growing while the game
        // ran.
        Assert.True(t.Pieces.Max(p => p.transform.position.y) > 8f);
        Assert.Equal(20, t.Manager.EndScreenScore.Value);
        Assert.Equal(20, t.Manager.ScreenshotScore.Value);
        // The best score and one screenshot are present only after this extra frame.
        Engine.Frame();
        Assert.Equal(20, profiles.GetCurrentProfile().HighscoreTree);
        Assert.Single(profiles.LoadImages(GalleryType.TreeFinale));
        y = t.Cam.transform.position.y;
        Engine.Run(0.5f);
        // After game over the camera no longer climbs.
        Assert.Equal(y, t.Cam.transform.position.y);

        // Restart: a bare tree at the bottom, full lives, no score, the pointer again.
        t.Manager.Restart();
        Engine.Frame();
        Assert.False(t.GameOver.activeSelf);
        Assert.Equal("0", t.Health.ScoreText.text);
        Assert.All(t.Health.HealthImages, i => Assert.True(i.gameObject.activeSelf));
        Assert.Empty(t.Ornaments.Cast<Transform>());
        Assert.Equal(3f, t.Cam.transform.position.y);
        Assert.Equal(0f, t.Pieces.Min(p => p.transform.position.y));
        Assert.Single(t.Pieces[0]._decorationPlaces, s => s.activeSelf); // its spots from the last game are gone
        Assert.True(t.Hint.activeSelf);
        t.Tap(t.Pieces[0]._decorationPlaces[0]);
        Assert.Equal("10", t.Health.ScoreText.text);

        // Within 10 frames the menu path loads the tree outro scene.
        t.Manager.ToMainMenu();
        World.Frames(10);
        Assert.Equal("Anim_TreeDecorator_Outro", Application.loadedLevelName);
    }

    /// <summary>
    /// A score of 10 only ties the stored best of 10, so the best stays 10 and no screenshot is
    /// saved.
    /// </summary>
    [Fact]
    public void AGameOverThatOnlyTiesTheRecordKeepsItWithoutAScreenshot() {
        using var world = new World();
        var profiles = World.StartApp().Profiles;
        profiles.GetCurrentProfile().HighscoreTree = 10;
        var t = OpenTree();
        Engine.Frame();
        t.Tap(t.Pieces[0]._decorationPlaces[0]);
        // ToList fixes the two spots first; Spots filters on activeSelf, and the taps change which
        // spots are active.
        foreach (var spot in t.Spots.Take(2).ToList()) {
            t.MakeBad(spot);
            t.Tap(spot);
        }
        // Two bad taps use up both lives; the game-over screen is checked after this frame.
        Engine.Frame();

        Assert.True(t.GameOver.activeSelf);
        Assert.Equal(10, t.Manager.EndScreenScore.Value);
        Assert.Equal(10, profiles.GetCurrentProfile().HighscoreTree);
        Assert.Empty(profiles.LoadImages(GalleryType.TreeFinale));
    }
}
