/*
 * xUnit tests of the snowman stacker built from a Scene that Play wires the way the game scene is
 * wired. Play first clears static events and the pause flag so earlier worlds leave nothing
 * behind. It then starts the app on a profile, builds every object inactive and wires it before
 * activation, runs the 4.1 s intro and drops the start ball into the fall trigger. The tests then
 * use Drop to hold the pointer until a ball grows and is released, and Land, Fall and Hit to
 * deliver physics messages through SendMessage. Between steps they check lives, sounds, scores,
 * camera height, gallery shots and the end replay.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

/// <summary>The snowman stacker: stacking, losing, best scores and the scene around the stack.</summary>
public class SnowmanStackerTests {
    /// <summary>The objects of the stacker scene, wired as the scene wires them.</summary>
    private sealed class Scene {
        public SnowmanStacker Stacker;
        public Camera Camera;
        public Mesh BgMesh;
        public SFX[] Sounds;
        public AudioSource Voice, Warning;
        public GameObject Popup, Ground, Tutorial, BirdsParent;
        public List<GameObject> Lives;
        public SnowballFallTrigger FallTrigger;
        public TapTutorial Tap;
        public Transform Tree;
        public UIFeetCounter FeetPanel;
        /// <summary>
        /// Counts how many times EndGameAnimation.OnComplete has fired.
        /// </summary>
        public int Completed;

        /// <summary>
        /// Reads the stacker's private snowballList through World.Get; Last() is the newest ball.
        /// </summary>
        public List<Snowball> Balls { get { return (List<Snowball>)World.Get(Stacker, "snowballList"); } }
        public Snowman Snowman { get { return Stacker.snowman; } }
    }

    private static AudioClip Clip(string name, float seconds = 1f) { return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false); }
    /// <summary>
    /// Pivot at bottom centre (0.5, 0).
    /// </summary>
    private static Sprite Spr() { return Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0f)); }
    private static GameObject Off(string name, params System.Type[] types) {
        // Off builds objects inactive so the components added here wait for activation before
        // Awake.
        var go = new GameObject(name);
        go.SetActive(false);
        foreach (var t in types) go.AddComponent(t);
        return go;
    }
    private static ImageNumber Number(string name) {
        var n = new GameObject(name, typeof(RectTransform)).AddComponent<ImageNumber>();
        // Ten identical digit sprites, one for each numeral 0-9.
        n.NumeralSprites = Enumerable.Repeat(Spr(), 10).ToArray();
        return n;
    }

    // A jelly ball: a mesh, a sorter, the root body the game calls "super", the Snowball and its jelly body;
    // a child names the part.
    private static GameObject Ball(string part, GameObject puff) {
        // The tag "Snowball" is what the stacker's contacts look for.
        var go = Off(part, typeof(MeshRenderer), typeof(SpriteSorter), typeof(Rigidbody2D), typeof(Snowball), typeof(JellySprite));
        go.tag = "Snowball";
        // The child named after the part lets tests check a ball's part with transform.Find.
        World.Object(part, go.transform);
        var ball = go.GetComponent<Snowball>();
        // Each ball gets the shared puff particle system and puffs at its own position.
        ball._puff = puff.GetComponent<ParticleSystem>();
        ball._puffPosition = go.transform;
        return Engine.AsPrefab(go);
    }

    /// <summary>
    /// Starts the app on a profile, builds the stacker scene on the given background and plays the intro;
    /// the start ball, pinned at the spawn point, lands in the ground trigger.
    /// </summary>
    private static Scene Play(int background = 0, int profile = 1, System.Action<ProfileInfo> before = null) {
        // Static events keep the listeners of earlier worlds; a new scene starts without them.
        foreach (var f in typeof(SFXManager).GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(SFXManager.IntParameterId)))
            f.SetValue(null, null);
        // OnUserInput is a non-public static event, so reflection is used to clear it.
        typeof(SnowmanStacker).GetField("OnUserInput", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        SnowmanStackerCamera.OnCameraResetted = null;
        PauseController.IsPaused = false;

        // The app starts from TownMap, the scene the main-menu button is expected to return to.
        World.StartApp(World.Scene("TownMap"));
        AppController.Instance.Profiles.UseProfile(profile);
        // The before callback can seed the current profile's best scores before the scene reads
        // them.
        before?.Invoke(AppController.Instance.Profiles.GetCurrentProfile());

        var sc = new Scene();
        // ChoosedScene picks the background: 0 stores in HighscoreStacker and the SnowManStacker
        // gallery, 1 in HighscoreStacker2 and SnowmanStacker2.
        new GameObject("BgManager") { tag = "BgManager" }.AddComponent<BgManager>().ChoosedScene = background;
        new GameObject("GameManager").AddComponent<GameManager>();
        var sfx = new GameObject("SFX").AddComponent<SFXManager>();
        // Six one-clip effects; tests read indexes 0 (release), 1 and 4 (landing), 2 (fall) and 3
        // (ground touch).
        sc.Sounds = sfx.SoundEffectEvents = Enumerable.Range(0, 6).Select(i => new SFX { EventClips = new[] { Clip("sfx" + i) } }).ToArray();
        var voice = new GameObject("VoiceOver").AddComponent<VoiceOverManager>();
        // Voice order matters: tests identify the last played clip by the names fall, start and
        // first.
        Host.SetField(voice, "_voices", new[] { Clip("fall"), Clip("start"), Clip("first") });
        sc.Voice = voice.GetComponent<AudioSource>();
        var snowman = new GameObject("Snowman").AddComponent<Snowman>();

        // The camera, with the gradient background and the "Objects" holder as children.
        var camGo = Off("Main Camera");
        camGo.tag = "MainCamera";
        // The camera starts at y 2, the height it is expected to return to on retry.
        camGo.transform.position = new Vector3(0f, 2f, -10f);
        sc.Camera = camGo.AddComponent<Camera>();
        sc.Camera.orthographic = true;
        var cam = camGo.AddComponent<SnowmanStackerCamera>();
        cam.snow = new GameObject("Snow");
        cam.Snowman = snowman;
        World.Object("Objects", camGo.transform);
        var bgGo = World.Object("Gradient", camGo.transform);
        // A four-vertex mesh whose colours the background rewrites; tests read colors[1].
        bgGo.AddComponent<MeshFilter>().mesh = sc.BgMesh = new Mesh { vertices = new Vector3[4] };
        var bg = bgGo.AddComponent<SnowmanStackerBackground>();
        bg.camTransform = camGo.transform;
        bg.colorSequence = new List<Color> { Color.blue, Color.black };
        // The colour is blue at camera height 0 and black at 4, so a climb past 4 turns the mesh
        // black.
        bg.camHeightMap = new List<float> { 0f, 4f };
        bg.starsParent = World.Object("Stars").transform;
        bg.objectsParent = World.Object("FarObjects").transform;
        // Stars appear only above height 1000, far beyond any climb in these tests.
        bg.starsMinHeight = 1000f;
        camGo.SetActive(true);
        World.Object("Grain", World.Object("Background", World.Object("SnowStackerScene").transform).transform).tag = "Grain";

        var puff = Off("Puff");
        var ps = puff.AddComponent<ParticleSystem>();
        var main = ps.main;
        main.loop = false;
        // A 0.3 s non-looping puff, so its PuffDestroyer has finished well before a 3 s wait.
        main.duration = main.startLifetime = 0.3f;
        puff.AddComponent<PuffDestroyer>().Particles = ps;
        Engine.AsPrefab(puff);
        // The bottom prefab is also the StartBall.
        var bottom = Ball("Bottom", puff);

        var shot = Off("ScreenShot").AddComponent<SaveCreation>();
        Host.SetField(shot, "_photoCamera", new GameObject("PhotoCamera").AddComponent<Camera>());
        // The screenshot gallery follows the background choice, matching the shot counts checked
        // later.
        Host.SetField(shot, "_galleryType", background == 0 ? GalleryType.SnowManStacker : GalleryType.SnowmanStacker2);
        shot.gameObject.SetActive(true);
        var end = new GameObject("EndGameAnimation").AddComponent<EndGameAnimation>();
        end.ballCam = sc.Camera;
        end.OnComplete = new UnityEvent();
        end.OnComplete.AddListener(() => sc.Completed++);

        // Created inactive so every field below is set before the stacker's Awake.
        var s = sc.Stacker = Off("SnowmanStacker").AddComponent<SnowmanStacker>();
        s.snowman = snowman;
        s.ObjectsToHideOnSwitch = new GameObject[0];
        s.endPopup = sc.Popup = new GameObject("EndPopup", typeof(RectTransform));
        s.EndHeightNumber = Number("EndHeight");
        s.ScreenShot = shot;
        s.ScreenshotImageNumber = Number("ShotHeight");
        s.BackPanel = new GameObject("BackPanel", typeof(RectTransform)).AddComponent<Image>();
        s.HighscorePanelSprite = Spr();
        s.YourScorePanelSprite = Spr();
        s.FeetCounter = Number("Feet");
        s.snowballMinSize = 0.3f;
        // Ball sizes range from 0.3 to 1; holding for 30 frames grows a ball to 0.45.
        s.snowballMaxSize = 1f;
        s.snowmanBottomPrefabs = new List<GameObject> { bottom };
        s.snowmanTorsoPrefabs = new List<GameObject> { Ball("Torso", puff) };
        s.snowmanHeadPrefabs = new List<GameObject> { Ball("Head", puff) };
        s.StartBall = bottom;
        s.cam = cam;
        s.feetMeterGo = new GameObject("FeetMeter");
        // playEndgameAnimation runs the replay, which calls OnComplete when it finishes.
        s.playEndgameAnimation = true;
        s.endgameAni = end;
        s.firstBallSpawnPoint = World.Object("Spawn").transform;
        // The start ball spawns at (0, 0.5); a ball held near it is too close and is discarded.
        s.firstBallSpawnPoint.position = new Vector3(0f, 0.5f, 0f);
        s.FadeScreen = new GameObject("Fade").AddComponent<CanvasGroup>();
        s.HSBeatEffect = Engine.AsPrefab(Off("HSBeat", typeof(ParticleSystem)));
        s.WarningArrow = Off("WarningArrow").transform;
        s.VoiceStacker = new GameObject("VoiceStacker").AddComponent<VoiceStacker>();
        // Three life markers, turned off one per lost ball.
        s.livesUIObjects = sc.Lives = Enumerable.Range(0, 3).Select(i => new GameObject("Life" + i)).ToList();
        var sounds = new GameObject("StackerSounds");
        Host.SetField(s, "_towerTumbleSound", sounds.AddComponent<AudioSource>());
        Host.SetField(s, "_warningSFX", sc.Warning = sounds.AddComponent<AudioSource>());
        sc.Warning.clip = Clip("warning");
        // Activated only after all fields, including the private sounds, are set.
        s.gameObject.SetActive(true);

        // The end popup on a canvas, with its Retry button; an EventSystem turns clicks into button events.
        sc.Popup.transform.SetParent(new GameObject("Canvas", typeof(RectTransform), typeof(Canvas)).transform, false);
        var retry = (RectTransform)new GameObject("Retry", typeof(RectTransform), typeof(Image)).transform;
        retry.SetParent(sc.Popup.transform, false);
        retry.sizeDelta = new Vector2(100f, 50f);
        // The Retry button is 100 x 50 at (500, 300), where a test later clicks.
        retry.position = new Vector2(500f, 300f);
        retry.gameObject.AddComponent<Button>().onClick.AddListener(s.OnButtonPressedRetry);
        // StandaloneInputModule reads the simulated mouse and sends the click to the button.
        new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem), typeof(UnityEngine.EventSystems.StandaloneInputModule));

        sc.FeetPanel = s.FeetCounterPanel = new GameObject("FeetPanel", typeof(RectTransform), typeof(CanvasGroup)).AddComponent<UIFeetCounter>();
        sc.FeetPanel.txtFeetCounter = Number("PanelFeet");
        sc.FallTrigger = new GameObject("FallTrigger").AddComponent<SnowballFallTrigger>();
        sc.Ground = new GameObject("Ground");
        // The ground is a trigger; a ball touching it plays effect 3 and costs a life.
        sc.Ground.AddComponent<BoxCollider2D>().isTrigger = true;
        sc.Tutorial = new GameObject("Tutorial", typeof(SnowmanTutorial));
        sc.Tap = new GameObject("TapTutorial", typeof(Animator)).AddComponent<TapTutorial>();

        var piece = Off("TreePiece");
        piece.AddComponent<SpriteRenderer>().sprite = Spr();
        var tree = Off("Tree").AddComponent<DecorationTree>();
        tree.snowmanStacker = s;
        tree.TreePiecePrefab = new[] { Engine.AsPrefab(piece) };
        tree.PiecePerScreen = 3;
        tree.InitSize = 1f;
        // Pieces start at size 1 and shrink by 0.1 going up, three per screen height, from a root
        // at (4, -2).
        tree.DecreaseRate = 0.1f;
        tree.MainCamera = sc.Camera;
        tree.root = World.Object("TreeRoot").transform;
        tree.root.position = new Vector3(4f, -2f, 0f);
        tree.gameObject.SetActive(true);
        sc.Tree = tree.transform;

        var bird = Off("Bird");
        bird.AddComponent<BirdFlyManager>().Speed = 2f;
        var birds = new GameObject("Birds").AddComponent<BirdsManager>();
        // One bird spawned at 3 feet, flying in direction true.
        birds.Birds = new List<BirdSpawner> { new BirdSpawner { BirdId = 0, HeightFeet = 3, Direction = true } };
        birds.BirdsParent = sc.BirdsParent = new GameObject("BirdsParent");
        birds.BirdType = new[] { Engine.AsPrefab(bird) };

        // 4.1 s of intro, then the start ball is sent into the fall trigger.
        Engine.Run(4.1f);
        Fall(sc, sc.Balls[0].gameObject);
        return sc;
    }

    private static Vector3 ScreenAt(Scene sc, Vector3 world) { return sc.Camera.WorldToScreenPoint(world); }

    /// <summary>Waits a second, holds the screen at a world point for some frames, lets go; gives the new ball.</summary>
    private static GameObject Drop(Scene sc, float x, float y, int hold = 6) {
        var at = new Vector3(x, y, 0f);
        // The pointer is released first and the test waits a second, so the previous ball settles.
        Engine.SetMouse(ScreenAt(sc, at), false);
        Engine.Run(1f);
        // A hold of 6 frames grows a ball smaller than the 30-frame hold of the first test.
        for (int i = 0; i < hold; i++) { Engine.SetMouse(ScreenAt(sc, at), true); Engine.Frame(); }
        Engine.SetMouse(ScreenAt(sc, at), false);
        Engine.Frame();
        // The newly released ball is the last in the stacker's list.
        return sc.Balls.Last().gameObject;
    }

    /// <summary>
    /// Index 1 of the jelly body's reference points stands for the ball's contact point.
    /// </summary>
    private static JellySprite.ReferencePoint Point(GameObject ball) { return ball.GetComponent<JellySprite>().ReferencePoints[1]; }

    /// <summary>The engine's contact of a point of the falling ball with a point of the ball below, sent to both.</summary>
    private static void Land(GameObject ball, GameObject on) {
        JellySprite.ReferencePoint a = Point(ball), b = Point(on);
        // Each side gets a collision whose colliders are swapped, as the physics engine would
        // report the contact to each body.
        a.GameObject.SendMessage("OnCollisionEnter2D", new Collision2D(b.Collider2D, a.Collider2D));
        b.GameObject.SendMessage("OnCollisionEnter2D", new Collision2D(a.Collider2D, b.Collider2D));
    }

    /// <summary>A point of the ball enters the fall trigger under the stack.</summary>
    private static void Fall(Scene sc, GameObject ball) { sc.FallTrigger.SendMessage("OnTriggerEnter2D", Point(ball).Collider2D); }

    /// <summary>The ball's body hits another ball (a steep hit when it comes from the side).</summary>
    private static void Hit(GameObject ball, GameObject other) { ball.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = other }); }

    /// <summary>
    /// Counts feed entries of the given gallery type on the current profile.
    /// </summary>
    private static int Shots(GalleryType type) { return AppController.Instance.Profiles.GetCurrentProfile().Feed.Count(f => f.Type == type); }

    [Fact]
    public void HoldingGrowsABallAtThePointerAndALandedBallIsStackedInBottomTorsoHeadOrder() {
        using var world = new World();
        var sc = Play();
        var start = sc.Balls[0].gameObject;
        // The start ball is in the stack after the intro, and the height counter shows 1.
        Assert.True(start.GetComponent<Snowball>().inStack);
        Assert.Equal(1, sc.Stacker.FeetCounter.Value);

        var at = new Vector3(0.5f, 2.5f, 0f);
        Engine.SetMouse(ScreenAt(sc, at), true);
        World.Frames(30);
        var ball = sc.Balls.Last().gameObject;
        Assert.Equal(0.45f, ball.transform.localScale.x, 3);
        Assert.Equal(0.5f, ball.transform.position.x, 2);
        Assert.Equal(2.5f, ball.transform.position.y, 2);
        // While growing, the ball's contact colliders stay off, so it cannot collide before
        // release.
        Assert.False(Point(ball).Collider2D.enabled);
        Assert.Equal(0, sc.Warning.PlayCount);

        Engine.SetMouse(ScreenAt(sc, at), false);
        Engine.Frame();
        Assert.False(ball.GetComponent<Snowball>().spawning);
        Assert.True(Point(ball).Collider2D.enabled);
        // On release the mass is 0.9, twice the 0.45 scale, and the release effect 0 plays once.
        Assert.Equal(0.9f, ball.GetComponent<JellySprite>().m_Mass, 3);
        Assert.Equal(1, sc.Sounds[0].CurrentEventSource.PlayCount);

        // Landing on the start ball adds it to the stack, making two balls.
        Land(ball, start);
        Assert.True(ball.GetComponent<Snowball>().inStack);
        Assert.Equal(2, sc.Snowman.SnowballCount());
        // A point of the ball below (tagged, but no Snowball) entering the ball's trigger is passed over.
        ball.SendMessage("OnTriggerEnter2D", Point(start).Collider2D);
        // The landing made exactly one puff; it and effects 1 and 4 each played once.
        Assert.Single(Object.FindObjectsOfType<PuffDestroyer>());
        Assert.Equal(1, sc.Sounds[1].CurrentEventSource.PlayCount);
        Assert.Equal(1, sc.Sounds[4].CurrentEventSource.PlayCount);
        Assert.Equal(2.725f, sc.Stacker.feet, 3);
        Assert.Equal(2, sc.Stacker.FeetCounter.Value);
        // After 3 s the camera has risen to 3.225, the feet panel is fully shown and the puff is
        // gone.
        Engine.Run(3f);
        Assert.Equal(3.225f, sc.Camera.transform.position.y, 2);
        Assert.Equal(1f, sc.FeetPanel.GetComponent<CanvasGroup>().alpha, 2);
        Assert.Equal(3, sc.FeetPanel.txtFeetCounter.Value);
        Assert.Empty(Object.FindObjectsOfType<PuffDestroyer>());

        // Parts cycle Bottom, Torso, Head at each spawn and wrap around: balls two, three and four
        // get Torso, Head and Bottom.
        var head = Drop(sc, 0.5f, 4f);
        var bottom = Drop(sc, 0.5f, 5.5f);
        Assert.NotNull(ball.transform.Find("Torso"));
        Assert.NotNull(head.transform.Find("Head"));
        Assert.NotNull(bottom.transform.Find("Bottom"));
    }

    [Fact]
    public void ABallHeldNearAnotherTurnsRedAndIsDiscardedOnRelease() {
        using var world = new World();
        var sc = Play();
        // World (0, 1.2) is 0.7 above the start ball at (0, 0.5), close enough to trigger the
        // warning.
        var at = ScreenAt(sc, new Vector3(0f, 1.2f, 0f));
        Engine.SetMouse(at, true);
        World.Frames(3);
        var ball = sc.Balls.Last().gameObject;
        Assert.True(sc.Stacker.WarningArrow.gameObject.activeSelf);
        Assert.Equal(Color.red, ball.GetComponent<Renderer>().material.color);
        Assert.Equal(1, sc.Warning.PlayCount);
        Engine.SetMouse(at, false);
        Engine.Frame();
        // A discarded ball stays in its spawning state and is destroyed within 0.2 s; the arrow is
        // hidden and the stack still has one ball.
        Assert.True(ball.GetComponent<Snowball>().spawning);
        Engine.Run(0.2f);
        Assert.True(ball == null);
        Assert.False(sc.Stacker.WarningArrow.gameObject.activeSelf);
        Assert.Equal(1, sc.Snowman.SnowballCount());
    }

    [Fact]
    public void EachBallReachingTheGroundCostsALifeAndTheThirdEndsTheGame() {
        using var world = new World();
        var sc = Play();
        var first = Drop(sc, 0f, 2f);
        // The first fall turns off the third life, plays effect 2 and the "fall" voice, and untags
        // the ball before destroying it.
        Fall(sc, first);
        Assert.Equal(new[] { true, true, false }, sc.Lives.Select(l => l.activeSelf));
        Assert.Equal(1, sc.Sounds[2].CurrentEventSource.PlayCount);
        Assert.Equal("fall", sc.Voice.LastPlayed.name);
        Assert.Equal("Untagged", first.tag);
        Engine.Run(0.2f);
        Assert.True(first == null);

        // Reaching the ground trigger itself plays the destroyed-ball sound (effect 3), then costs a life.
        var second = Drop(sc, 0f, 2f);
        // Effect 3's count is taken before the ground touch so the added play can be isolated.
        int touches = sc.Sounds[3].CurrentEventSource.PlayCount;
        Engine.Run(1.1f);
        // Touching the ground trigger plays effect 3 and costs a second life; the popup waits for
        // the third.
        second.SendMessage("OnTriggerEnter2D", sc.Ground.GetComponent<Collider2D>());
        Assert.Equal(touches + 1, sc.Sounds[3].CurrentEventSource.PlayCount);
        Assert.Equal(new[] { true, false, false }, sc.Lives.Select(l => l.activeSelf));
        Assert.False(sc.Popup.activeSelf);

        Fall(sc, Drop(sc, 0f, 2f));
        // The third lost ball ends the game: all lives off, popup shown and end height 1.
        Assert.True(sc.Stacker.gameEnded);
        Assert.All(sc.Lives, l => Assert.False(l.activeSelf));
        Assert.True(sc.Popup.activeSelf);
        Assert.Equal(1, sc.Stacker.EndHeightNumber.Value);
        int balls = sc.Balls.Count;
        // After the end, holding the pointer spawns no new ball.
        Drop(sc, 0f, 2f);
        Assert.Equal(balls, sc.Balls.Count);
    }

    [Fact]
    public void ASteepHitTopplesTheTowerAndEndsTheGameOnce() {
        using var world = new World();
        var sc = Play();
        var b1 = Drop(sc, 0f, 2f);
        Land(b1, sc.Balls[0].gameObject);
        var b2 = Drop(sc, 0f, 3.5f);
        Land(b2, b1);
        // b3 is released 1.5 units to the side, so its hit on b2 counts as steep.
        var b3 = Drop(sc, 1.5f, 5f);
        Hit(b3, b2);

        // A steep hit destroys the snowman and ends the game, unlocks rotation on every ball and
        // logs DestroySnowman once.
        Assert.True(sc.Snowman.IsDestroyed());
        Assert.True(sc.Stacker.gameEnded);
        Assert.All(sc.Snowman.snowballs, b => Assert.False(b.GetComponent<JellySprite>().m_LockRotation));
        Assert.Equal(1, Engine.Log.Count(l => l == "Log: DestroySnowman"));
        // A second later the popup is up, one SnowManStacker shot exists and the shot height reads
        // 4.
        Engine.Run(1f);
        Assert.True(sc.Popup.activeSelf);
        Assert.Equal(1, Shots(GalleryType.SnowManStacker));
        Assert.Equal(4, sc.Stacker.ScreenshotImageNumber.Value);
    }

    [Fact]
    public void ABestBeatenOnTheSecondBackgroundIsKeptShownAndPhotographedThenRetryAndMainMenu() {
        using var world = new World();
        // Profile 2 on background 1 starts with bests 7 and 2, and the tap tutorial flag is
        // already set, so the tap hint stays hidden.
        var sc = Play(1, 2, p => { p.HighscoreStacker = 7; p.HighscoreStacker2 = 2; PlayerPrefs.SetInt("SnomanStaker_IsTutorialShown2_v1", 1); });
        var profile = AppController.Instance.Profiles.GetCurrentProfile();
        Assert.False(sc.Tap.GetComponent<Animator>().GetBool("IsShown"));
        var b1 = Drop(sc, 0f, 2f);
        Land(b1, sc.Balls[0].gameObject);
        // Two balls only tie the best of 2, so it is unchanged and no HSBeat effect appears.
        Assert.Equal(2, profile.HighscoreStacker2);
        Assert.DoesNotContain(Object.FindObjectsOfType<ParticleSystem>(), p => p.name == "HSBeat(Clone)");
        var b2 = Drop(sc, 0f, 3.5f);
        Land(b2, b1);
        // Three balls beat it: HighscoreStacker2 becomes 4, the background-0 best stays 7, and
        // HSBeat plays.
        Assert.Equal(4, profile.HighscoreStacker2);
        Assert.Equal(7, profile.HighscoreStacker);
        Assert.True(Object.FindObjectsOfType<ParticleSystem>().Single(p => p.name == "HSBeat(Clone)").isPlaying);

        Hit(Drop(sc, 1.5f, 5f), b2);
        Engine.Run(1f);
        // A beaten best shows the highscore panel sprite and stores the shot in SnowmanStacker2
        // only.
        Assert.Same(sc.Stacker.HighscorePanelSprite, sc.Stacker.BackPanel.sprite);
        Assert.Equal(1, Shots(GalleryType.SnowmanStacker2));
        Assert.Equal(0, Shots(GalleryType.SnowManStacker));

        // The popup's Retry button, clicked through the EventSystem.
        Engine.SetMouse(new Vector3(500f, 300f, 0f), true);
        Engine.Frame();
        Engine.SetMouse(new Vector3(500f, 300f, 0f), false);
        World.Frames(3);
        // Retry hides the popup, clears the old balls, restores all lives, leaves only "Snowball
        // 0" and returns the camera to y 2.
        Assert.False(sc.Popup.activeSelf);
        Assert.False(sc.Stacker.gameEnded);
        Assert.True(b1 == null && b2 == null);
        Assert.Equal("Snowball 0", Assert.Single(sc.Balls).name);
        Assert.All(sc.Lives, l => Assert.True(l.activeSelf));
        Assert.Equal(0, sc.Stacker.FeetCounter.Value);
        Assert.Equal(2f, sc.Camera.transform.position.y, 3);

        // The next game's new best is photographed once.
        Engine.Run(4.1f);
        Fall(sc, sc.Balls[0].gameObject);
        var c1 = Drop(sc, 0f, 2f);
        Land(c1, sc.Balls[0].gameObject);
        var c2 = Drop(sc, 0f, 3.5f);
        Land(c2, c1);
        var c3 = Drop(sc, 0f, 5f);
        Land(c3, c2);
        Hit(Drop(sc, 1.5f, 6.5f), c3);
        Engine.Run(1f);
        // Four balls raise the best to 5 and add one more shot, two in total.
        Assert.Equal(5, profile.HighscoreStacker2);
        Assert.Equal(2, Shots(GalleryType.SnowmanStacker2));

        sc.Stacker.OnButtonPressedMainMenu();
        Engine.Run(1f);
        // The main menu loads TownMap, and the best of 5 is still on the profile.
        Assert.Equal("TownMap", Application.loadedLevelName);
        Assert.Equal(5, AppController.Instance.Profiles.GetCurrentProfile().HighscoreStacker2);
    }

    [Fact]
    public void AStackPastASmallerBallCapAndACameraBelowTheFirstColourStillEndTheRound() {
        using var world = new World();
        var sc = Play();
        // Moving the colour map to heights 4 and 8 puts the camera at y 2, below the first entry.
        sc.Camera.GetComponentInChildren<SnowmanStackerBackground>().camHeightMap = new List<float> { 4f, 8f };
        // A cap of 2 balls is set while three are stacked; the round must still end with one
        // completion and the popup.
        sc.Stacker.maxSnowBallCount = 2;
        var below = sc.Balls[0].gameObject;
        for (int i = 1; i <= 3; i++) { var ball = Drop(sc, 0f, 0.5f + 1.5f * i); Land(ball, below); below = ball; }
        Hit(Drop(sc, 1.5f, 6.5f), below);
        Engine.Run(3f);
        Assert.Equal(1, sc.Completed);
        Assert.True(sc.Popup.activeSelf);
    }

    [Fact]
    public void TheCameraSaysOnceThatItIsBackFromASwayingClimb() {
        using var world = new World();
        var sc = Play();
        var below = sc.Balls[0].gameObject;
        for (int i = 1; i <= 15; i++) { var ball = Drop(sc, 0f, 0.5f + 1.5f * i); Land(ball, below); below = ball; }
        Engine.Run(3f);
        int back = 0;
        // The listener is added after the climb settles, so only the reset that follows the
        // toppling hit is counted.
        SnowmanStackerCamera.OnCameraResetted += () => back++;
        Hit(Drop(sc, 1.5f, 24f), below);
        Engine.Run(3f);
        Assert.Equal(1, back);
    }

    [Fact]
    public void TheSceneFollowsTheClimbAndReplaysTheStackAtTheEnd() {
        using var world = new World();
        var sc = Play(0, 2);
        // Profile 2 hears the "start" voice, and the background begins blue.
        Assert.Equal("start", sc.Voice.LastPlayed.name);
        Assert.Equal(Color.blue, sc.BgMesh.colors[1]);
        var treeTop = sc.Tree.Cast<Transform>().Max(t => t.position.y);

        var below = sc.Balls[0].gameObject;
        var first = Drop(sc, 0f, 2f);
        // The first drop hides both tutorials, stores both tutorial flags and plays the "first"
        // voice.
        Assert.False(sc.Tutorial.activeSelf);
        Assert.False(sc.Tap.gameObject.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("SnomanStaker_IsTutorialShown2_v1"));
        Assert.Equal(1, PlayerPrefs.GetInt("SnowManStacker_tutorial_1_id2"));
        Assert.Equal("first", sc.Voice.LastPlayed.name);
        // positions[0] is the start ball and positions[i] is where ball i was released.
        var positions = new List<Vector3> { below.transform.position };
        for (int i = 1; i <= 8; i++) {
            var ball = i == 1 ? first : Drop(sc, 0f, 0.5f + 1.5f * i);
            positions.Add(ball.transform.position);
            Land(ball, below);
            below = ball;
        }
        Engine.Run(3f);
        // After eight more balls the camera is above 12, the background is black, the tree has
        // grown over 5 units higher and one bird has spawned.
        Assert.True(sc.Camera.transform.position.y > 12f);
        Assert.Equal(Color.black, sc.BgMesh.colors[1]);
        Assert.True(sc.Tree.Cast<Transform>().Max(t => t.position.y) > treeTop + 5f);
        var bird = Assert.Single(sc.BirdsParent.transform.Cast<Transform>());
        Assert.True(bird.position.x < 29f);
        Assert.Equal(8, sc.Snowman.snowballs.Count);

        var top = sc.Snowman.snowballs.Last();
        var next = sc.Snowman.snowballs[6];
        Hit(Drop(sc, 1.5f, 14f), top);
        // The hit ends the game, and 8 s covers the replay plus its completion.
        Engine.Run(8f);
        Assert.Equal(1, sc.Completed);
        Assert.True(sc.Popup.activeSelf);
        // The replay puts the top ball where the first dropped ball was and the ball below it
        // where the start ball was, with the jelly disabled.
        Assert.Equal(positions[1], top.transform.position);
        Assert.Equal(positions[0], next.transform.position);
        Assert.False(top.GetComponent<JellySprite>().enabled);
        // The camera is back near its start height of 2 and the background is blue again.
        Assert.True(sc.Camera.transform.position.y < 2.1f);
        Assert.Equal(Color.blue, sc.BgMesh.colors[1]);
        // Back down, the tree is rebuilt from the top: wider and drawn over going down, as it was stacked.
        var pieces = sc.Tree.Cast<Transform>().OrderByDescending(t => t.position.y).ToList();
        Assert.Equal(pieces.Select(t => t.localScale.x).OrderBy(x => x), pieces.Select(t => t.localScale.x));
        Assert.Equal(pieces.Select(t => t.GetComponent<SpriteRenderer>().sortingOrder).OrderBy(x => x), pieces.Select(t => t.GetComponent<SpriteRenderer>().sortingOrder));
    }
}
