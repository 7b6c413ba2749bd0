/*
 * Drives the sled racer through whole scenes built by Build. Each test draws a stroke with the
 * simulated mouse, taps to launch the sled, and sends trigger entries by message. It then checks
 * the level, lives, score, panels, voice clips and camera. Build wires SledRacer to the recorder,
 * ink manager, spawner, level manager, panels and voice manager, keeping objects inactive until
 * their fields are set. It then runs one frame so that level 0 is set up. Draw and Tap advance one
 * frame per mouse step, so the timings in the asserts count those frames.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

/// <summary>The sled racer: draw a snow track, slide along it, take hearts, pass the gate, lose lives.</summary>
public class SledRacerTests {
    /// <summary>
    /// Holds every part of one built scene for the asserts. Fails counts OnLevelFail calls through
    /// the listener that Build adds. Track and Pickups are looked up on each read, so Pickups
    /// reflects the hearts spawned or destroyed at that moment.
    /// </summary>
    sealed class Sled {
        public SledRacer Racer; public SledLineRecorder Recorder; public SledCamera Cam; public PathController Path;
        public SledLevelManager Levels; public SledTrigger[] Gates; public SledTrigger End; public PickupSpawner Spawner;
        public Rigidbody2D Body; public Animator Anim; public Collider2D Collider; public SledScoreManager Score;
        public SledPanel EndPanel, Stuck, Shot; public VoiceOverManager Voice; public AudioClip[] Clips; public HealthBar Health;
        public int Fails;
        public EdgeCollider2D Track { get { return Recorder.GetComponent<EdgeCollider2D>(); } }
        public SledTrigger[] Pickups { get { return Spawner.GetComponentsInChildren<SledTrigger>(); } }
    }

    /// <summary>
    /// The sled's start position. The tests expect the sled back here after each retry, each
    /// continue and each new level.
    /// </summary>
    static readonly Vector3 SledSpawn = new Vector3(2, 8, 0);

    static T New<T>(string name, Transform parent = null) where T : Component { return World.Object(name, parent).AddComponent<T>(); }

    /// <summary>
    /// Each trigger is made inactive with a trigger BoxCollider2D, and Kind and Points are set
    /// before it runs. Build activates only the gates.
    /// </summary>
    static SledTrigger Trigger(string name, Transform parent, SledTrigger.TriggerKind kind, int points) {
        var go = World.Object(name, parent);
        go.SetActive(false);
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        var t = go.AddComponent<SledTrigger>();
        t.Kind = kind; t.Points = points;
        return t;
    }

    /// <summary>
    /// Panels start hidden. The tests read their LevelText and HeartsText once they show.
    /// </summary>
    static SledPanel Panel(string name) {
        var panel = New<SledPanel>(name);
        panel.gameObject.SetActive(false);
        panel.LevelText = New<Text>("Level", panel.transform);
        panel.HeartsText = New<Text>("Hearts", panel.transform);
        return panel;
    }

    /// <summary>The sled racer scene with its levels (a pickup spawn point and a gate each), after its first frame.</summary>
    static Sled Build(int levels = 2) {
        // These flags are static, so they are cleared before each scene to keep a drag or pause
        // from an earlier test out.
        LineRecorder.isDragging = false;
        PauseController.IsPaused = false;
        var s = new Sled();
        var cam = World.Object("Main Camera");
        cam.tag = "MainCamera"; cam.transform.position = new Vector3(0, 0, -10); cam.AddComponent<Camera>();
        s.Cam = cam.AddComponent<SledCamera>();
        s.Recorder = New<SledLineRecorder>("Track");
        // The track asserts expect screen points scaled by 32/1024 and 24/768, so this 32 × 24
        // size maps a 1024 × 768 screen.
        s.Recorder.size = new Vector2(32, 24);
        var inkGo = World.Object("InkManager");
        inkGo.SetActive(false);
        var ink = inkGo.AddComponent<InkManager>();
        // One ink for the snowSlide brush, with a null-shader material and a strips mesh factory.
        // The manager stays inactive while _inks is set.
        Host.SetField(ink, "_inks", new[] { new InkManager.Ink { BrushType = BrushType.snowSlide, Material = new Material((Shader)null),
                                                                 MeshProvider = ScriptableObject.CreateInstance<StripsMeshFactory>() } });
        inkGo.SetActive(true);
        ink.LineRecorder = s.Recorder;
        s.Path = New<PathController>("Path");
        s.Path.StartPoint = World.Object("StartPoint"); s.Path.EndPoint = World.Object("EndPoint"); s.Path.GuideLine = World.Object("Guide");
        s.Score = New<SledScoreManager>("Score");
        s.Levels = New<SledLevelManager>("Levels");
        // Level i gets a pickup point at x = 10 + i, y = 5, and an active Finish gate worth 50
        // points.
        s.Levels.Levels = new GameObject[levels]; s.Gates = new SledTrigger[levels];
        var spawns = new Transform[levels];
        for (int i = 0; i < levels; i++) {
            var level = s.Levels.Levels[i] = World.Object("Level" + i, s.Levels.transform);
            spawns[i] = World.Object("PickupPoint", level.transform).transform;
            spawns[i].position = new Vector3(10 + i, 5, 0);
            s.Gates[i] = Trigger("Gate", level.transform, SledTrigger.TriggerKind.Finish, 50);
            s.Gates[i].gameObject.SetActive(true);
        }
        var sled = World.Object("Sled");
        s.Body = sled.AddComponent<Rigidbody2D>();
        var sledge = sled.AddComponent<Sledge>();
        sledge.Rigidbody = s.Body; sledge.CenterOfMass = World.Object("CenterOfMass", sled.transform).transform;
        s.Anim = sled.AddComponent<Animator>();
        s.Collider = New<BoxCollider2D>("Runner", sled.transform);
        s.Spawner = New<PickupSpawner>("Spawner");
        // The heart is a Pickup trigger worth 10 points. The asserts show it spawned at the
        // current level's pickup point.
        s.Spawner.PickupPrefab = Engine.AsPrefab(Trigger("Heart", null, SledTrigger.TriggerKind.Pickup, 10).gameObject);
        s.Spawner.SpawnPoints = spawns;
        s.End = Trigger("GameEnd", null, SledTrigger.TriggerKind.GameEnd, 0);
        var voice = World.Object("VoiceOver");
        voice.AddComponent<AudioSource>();
        s.Voice = voice.AddComponent<VoiceOverManager>();
        // Four one-second clips (44100 samples at 44100 Hz). The tests check which index plays: 2
        // at the level start, 3 after the first stroke, 0 and 1 through SledVoice.
        s.Clips = Enumerable.Range(0, 4).Select(i => AudioClip.Create("voice" + i, 44100, 1, 44100, false)).ToArray();
        Host.SetField(s.Voice, "_voices", s.Clips);
        s.Health = New<HealthBar>("Health");
        s.Health.HealthImages = Enumerable.Range(0, 3).Select(i => New<Image>("Life", s.Health.transform)).ToArray();

        var go = World.Object("SledRacer");
        go.SetActive(false);
        var r = s.Racer = go.AddComponent<SledRacer>();
        // Every public UnityEvent field on SledRacer gets a new event, so that listeners can be
        // added before the racer is activated.
        foreach (var f in typeof(SledRacer).GetFields().Where(f => f.FieldType == typeof(UnityEvent))) f.SetValue(r, new UnityEvent());
        // Three lives and a 30 degree launch angle, the angle behind the cos 30° velocity assert.
        r.maxLifes = 3; r.ForceAngle = 30;
        r.LineRecoreder = s.Recorder; r.HeartCount = New<Text>("HeartCount"); r.HealthBar = s.Health; r.SledgeAnimator = s.Anim;
        r.SledgeGo = sled.transform; r.SledgeSpawnPoint = World.Object("SledSpawn").transform; r.SledgeSpawnPoint.position = SledSpawn;
        r.EndGameTrigger = s.End.gameObject; r.PickupSpawner = s.Spawner; r.LevelManager = s.Levels;
        r.ScreenshotPanel = s.Shot = Panel("Screenshot"); r.PopupEnd = s.EndPanel = Panel("PopupEnd");
        r.PopupMissed = Panel("PopupMissed"); r.PopupStuck = s.Stuck = Panel("PopupStuck");
        r.VoiceOver = s.Voice; r.HandFeedback = New<HandDrawLineFeedback>("Hand"); r.PauseButton = New<Button>("Pause");
        // Each level setup spawns its pickups, and each level fail increments Fails.
        r.OnLevelSetup.AddListener(s.Spawner.SpawnPickups);
        r.OnLevelFail.AddListener(() => s.Fails++);
        // Finishing a stroke tells the racer, which then hides the guide and waits for a tap.
        s.Recorder.OnDrawFinish.AddListener(r.OnDrawingEnded);
        go.SetActive(true);
        Engine.Frame();
        return s;
    }

    /// <summary>The mouse held across the screen, down from the left, one frame a point, then let go.</summary>
    static void Draw(float fromY = 600f, float toY = 300f) {
        for (int x = 100; x <= 900; x += 100) { Engine.SetMouse(new Vector3(x, fromY + (toY - fromY) * (x - 100) / 800f, 0), true); Engine.Frame(); }
        Engine.SetMouse(new Vector3(900, toY, 0), false);
        Engine.Frame();
    }

    /// <summary>
    /// Press on one frame and release on the next, so a tap costs two frames.
    /// </summary>
    static void Tap(float x = 500, float y = 100) {
        Engine.SetMouse(new Vector3(x, y, 0), true); Engine.Frame();
        Engine.SetMouse(new Vector3(x, y, 0), false); Engine.Frame();
    }

    /// <summary>
    /// Calls OnTriggerEnter2D by message without running physics, so the sled's actual position
    /// does not matter.
    /// </summary>
    static void Enter(Component trigger, Collider2D other) { trigger.gameObject.SendMessage("OnTriggerEnter2D", other); }

    [Fact]
    public void LevelOneShowsTheGuideAndADrawnTrackThenATapLaunchesTheSledWithTheCameraFollowing() {
        using var world = new World();
        var s = Build();
        // Level one starts with the guide, the start and end points, the hand feedback, clip 2 on
        // the voice source, and the sled kinematic at its spawn.
        Assert.True(s.Path.GuideLine.activeSelf);
        Assert.True(s.Path.StartPoint.activeSelf && s.Path.EndPoint.activeSelf);
        Assert.True(s.Racer.HandFeedback.gameObject.activeSelf);
        Assert.Same(s.Clips[2], s.Voice.GetComponent<AudioSource>().clip);
        Assert.Equal(SledSpawn, s.Body.transform.position);
        Assert.True(s.Body.isKinematic);
        int thrown = 0;
        s.Racer.OnThrowEvent.AddListener(() => thrown++);

        Draw();

        // The track is in the ink manager and an edge collider runs along it in world units.
        Assert.Single(InkManager.Instance.transform.Cast<Transform>());
        Assert.True(s.Track.enabled);
        var points = s.Track.points;
        // First point: 100/1024 × 32 = 3.125 and 600/768 × 24 = 18.75. Last point: 900/1024 × 32 =
        // 28.125 and 300/768 × 24 = 9.375.
        Assert.Equal(100f / 1024f * 32f, points[0].x, 3);
        Assert.Equal(600f / 768f * 24f, points[0].y, 3);
        Assert.Equal(900f / 1024f * 32f, points.Last().x, 3);
        Assert.Equal(300f / 768f * 24f, points.Last().y, 3);
        // One stroke ends drawing, but the sled stays kinematic until a tap.
        Assert.False(s.Recorder.ReadyToDraw);
        Assert.False(s.Path.GuideLine.activeSelf || s.Path.StartPoint.activeSelf || s.Racer.HandFeedback.gameObject.activeSelf);
        Assert.True(s.Body.isKinematic);

        Tap();
        Engine.Frame();

        // The launch asserts follow one more frame after the tap.
        Assert.Equal(1, thrown);
        Assert.False(s.Body.isKinematic);
        // Launch speed 5 at 30°: x = 5 cos 30° ≈ 4.330 and y = 5 sin 30° = 2.5.
        Assert.Equal(5f * Mathf.Cos(30f * Mathf.Deg2Rad), s.Body.velocity.x, 4);
        Assert.Equal(2.5f, s.Body.velocity.y, 4);
        // At that launch speed of 5, the animator's Velocity parameter is expected at 25.
        Assert.Equal(25f, s.Anim.GetFloat("Velocity"), 3);
        var cam = s.Cam.transform.position;
        // The camera has moved from the origin toward the sled at (2, 8) without reaching it, and
        // keeps z at −10.
        Assert.True(cam.x > 0f && cam.x < SledSpawn.x && cam.y > 0f && cam.y < SledSpawn.y);
        Assert.Equal(-10f, cam.z);
    }

    [Fact]
    public void TapsBeforeTheStrokeLeaveNoTrackSoTheStrokeAloneIsTheTrack() {
        using var world = new World();
        var s = Build();

        // Taps before any stroke leave the recorder ready and the collider off. The later stroke's
        // first point is its own start, not a tap point.
        Tap(300, 400); Tap(700, 200);

        Assert.True(s.Recorder.ReadyToDraw);
        Assert.False(s.Track.enabled);
        Draw();
        Assert.False(s.Recorder.ReadyToDraw);
        Assert.Equal(100f / 1024f * 32f, s.Track.points[0].x, 3);
        Assert.Equal(600f / 768f * 24f, s.Track.points[0].y, 3);
    }

    [Fact]
    public void APickupGivesAHeartItsPointsAndABoostAndRetryDespawnsItAndResetsTheScore() {
        using var world = new World();
        var s = Build();
        var pickup = Assert.Single(s.Pickups);
        // The heart is spawned at level 0's pickup point.
        Assert.Equal(new Vector3(10, 5, 0), pickup.transform.position);
        Draw(); Tap();

        Enter(pickup, s.Collider);

        Assert.False(pickup.gameObject.activeSelf);
        Assert.Equal("1", s.Racer.HeartCount.text);
        Assert.Equal(10, s.Score.Score);
        Assert.Equal(1, s.Score.PickupCount);
        // The boost multiplies the speed of 5 by 1.25, giving 6.25.
        Assert.Equal(5f * 1.25f, s.Body.velocity.magnitude, 3);
        Assert.True(s.Anim.IsTriggerSet("PickItem"));

        // Retry destroys the old heart and spawns a new one. It also resets the score, the pickup
        // count, the heart text, the camera and the sled.
        s.Racer.Retry();
        Engine.Frame();

        // Unity's == reports a destroyed object as null, so this checks that the heart was
        // destroyed.
        Assert.True(pickup == null);
        Assert.Single(s.Pickups);
        Assert.Equal(0, s.Score.Score);
        Assert.Equal(0, s.Score.PickupCount);
        Assert.Equal("0", s.Racer.HeartCount.text);
        Assert.Equal(new Vector3(0, 0, -10), s.Cam.transform.position);
        Assert.Equal(SledSpawn, s.Body.transform.position);
        Assert.True(s.Body.isKinematic && s.Recorder.ReadyToDraw);
    }

    [Fact]
    public void TheGateSetsUpTheNextLevelAfterTwoSecondsAndAfterTheLastLevelTheEndPanelsShow() {
        using var world = new World();
        var s = Build();
        Draw(); Tap();
        Enter(Assert.Single(s.Pickups), s.Collider);

        // The gate adds 50 to the heart's 10, giving 60. It moves LevelIndex to 1 at once, swaps
        // the active level and disables the pause button.
        Enter(s.Gates[0], s.Collider);

        Assert.Equal(1, s.Racer.LevelIndex);
        Assert.Equal(60, s.Score.Score);
        Assert.False(s.Racer.PauseButton.interactable);
        Assert.False(s.Levels.Levels[0].activeSelf);
        Assert.True(s.Levels.Levels[1].activeSelf);
        // At 1.5 s the next level is not yet ready to draw; by 2.5 s it is.
        Engine.Run(1.5f);
        Assert.False(s.Recorder.ReadyToDraw);

        Engine.Run(1f);

        Assert.True(s.Racer.PauseButton.interactable && s.Recorder.ReadyToDraw && s.Body.isKinematic);
        Assert.Equal(SledSpawn, s.Body.transform.position);
        // Level 1's pickup point is at x = 11. The guide stays hidden on this second level.
        Assert.Equal(new Vector3(11, 5, 0), Assert.Single(s.Pickups).transform.position);
        Assert.False(s.Path.GuideLine.activeSelf);
        Assert.False(s.Track.enabled);

        Draw(); Tap();
        // At the last gate LevelIndex stays 1 and the end and screenshot panels show. LevelText is
        // one-based ("2"), HeartsText counts the single heart, and the score is 60 + 50 = 110.
        Enter(s.Gates[1], s.Collider);

        Assert.Equal(1, s.Racer.LevelIndex);
        Assert.True(s.EndPanel.gameObject.activeSelf && s.Shot.gameObject.activeSelf);
        Assert.Equal("2", s.EndPanel.LevelText.text);
        Assert.Equal("1", s.EndPanel.HeartsText.text);
        Assert.Equal(110, s.Score.Score);
    }

    [Fact]
    public void StuckTimedOutOrEndWithoutGateCostsALifeContinueRetriesZeroLivesEndsAndHardResetGoesBackToLevelOne() {
        using var world = new World();
        var s = Build();
        Draw(); Tap();
        Enter(s.Gates[0], s.Collider);
        // 2.5 s covers the wait before level 2 is ready.
        Engine.Run(2.5f);

        Draw(); Tap();
        // With zero velocity the sled counts as stuck on the next frame. This shows the stuck
        // panel, drops lives from 3 to 2, hides the third image, fires one fail and holds the sled
        // kinematic.
        s.Body.velocity = Vector2.zero;
        Engine.Frame();

        Assert.True(s.Stuck.gameObject.activeSelf);
        Assert.Equal("2", s.Stuck.LevelText.text);
        Assert.Equal(2, s.Racer.lifesCount);
        Assert.Equal(new[] { true, true, false }, s.Health.HealthImages.Select(i => i.gameObject.activeSelf));
        Assert.Equal(1, s.Fails);
        Assert.True(s.Body.isKinematic);

        // Continue replays the same level, 1, from the spawn.
        s.Racer.Continue();
        Engine.Frame();
        Assert.Equal(1, s.Racer.LevelIndex);
        Assert.True(s.Levels.Levels[1].activeSelf && s.Recorder.ReadyToDraw);
        Assert.Equal(SledSpawn, s.Body.transform.position);

        Draw(); Tap();
        // Time-out: 2 lives remain 7.5 s after the tap and one has gone by 8.5 s, so the limit
        // lies between.
        Engine.Run(7.5f);
        Assert.Equal(2, s.Racer.lifesCount);
        Engine.Run(1f);
        Assert.Equal(1, s.Racer.lifesCount);
        Assert.Equal(2, s.Fails);

        s.Racer.Continue();
        Engine.Frame();
        Draw(); Tap();
        // GameEnd without the gate costs the last life. At zero lives the end panels show instead
        // of the stuck panel, and Fails stays 2, so this loss fires no OnLevelFail.
        Enter(s.End, s.Collider);

        Assert.Equal(0, s.Racer.lifesCount);
        Assert.Equal(2, s.Fails);
        Assert.False(s.Stuck.gameObject.activeSelf);
        Assert.True(s.EndPanel.gameObject.activeSelf && s.Shot.gameObject.activeSelf);
        Assert.Equal("2", s.EndPanel.LevelText.text);

        // HardReset returns to level 0 with 3 lives and all images shown.
        s.Racer.HardReset();
        Engine.Frame();

        Assert.Equal(0, s.Racer.LevelIndex);
        Assert.Equal(3, s.Racer.lifesCount);
        Assert.All(s.Health.HealthImages, i => Assert.True(i.gameObject.activeSelf));
        Assert.True(s.Levels.Levels[0].activeSelf);
        Assert.False(s.Levels.Levels[1].activeSelf);
        Draw(); Tap();
        s.Body.velocity = Vector2.zero;
        Engine.Frame();
        // The stuck panel's LevelText is one-based: "1" on level 0.
        Assert.Equal("1", s.Stuck.LevelText.text);
    }

    [Fact]
    public void SledVoicePlaysItsPromptsOnTheWiredEventsAndMarksTheTutorialSeen() {
        using var world = new World();
        // Profile id 2 gives the key suffix id2 checked below.
        PlayerPrefs.SetInt("currentSelectedProfileID", 2);
        World.StartApp();
        var s = Build();
        var tapTutorial = World.Object("TapTutorial");
        tapTutorial.SetActive(false);
        var voice = New<SledVoice>("SledVoice");
        Host.SetField(voice, "_tapTutorial", tapTutorial);
        s.Recorder.OnDrawStart.AddListener(voice.OnStartDraw);
        s.Recorder.OnDrawFinish.AddListener(voice.OnEndDraw);
        s.Voice.OnVoiceEnd.AddListener(voice.OnEndMusic);
        s.Racer.OnLevelFail.AddListener(voice.OnFail);
        s.Racer.OnThrowEvent.AddListener(voice.ResetOnThrow);
        var audio = s.Voice.GetComponent<AudioSource>();

        Draw();

        // The first finished stroke stores the tutorial flag for profile 2, plays clip 3 and shows
        // the tap tutorial.
        Assert.Equal(1, PlayerPrefs.GetInt("SledRacer_tutorial_1_id2"));
        Assert.Same(s.Clips[3], audio.clip);
        Assert.True(audio.isPlaying);
        Assert.True(tapTutorial.activeSelf);
        // Once the one-second clip 3 has ended, clip 0 is playing.
        Engine.Run(1.1f);
        Assert.Same(s.Clips[0], audio.clip);

        // The launch tap stops the voice.
        Tap();
        Assert.False(audio.isPlaying);

        // A stuck sled fails the level, and the fail plays clip 1.
        s.Body.velocity = Vector2.zero;
        Engine.Frame();
        Assert.Same(s.Clips[1], audio.clip);
        Assert.True(audio.isPlaying);
    }

    [Fact]
    public void TheWaypointScriptsWalkTheirPointsAndWrapAndTheDottedLineFollowsItsParent() {
        using var world = new World();
        // Three points at x = 0, 1 and 2.
        var points = new[] { 0f, 1f, 2f }.Select(x => { var t = World.Object("Point").transform; t.position = new Vector3(x, 0, 0); return t; }).ToArray();
        var hand = New<WayPointForhand>("Hand");
        // At speed 60 and 60 frames a second each mover goes one point per frame. The expected
        // positions are 1, 2, then back through 1 to 0, then 1.
        hand.PpatrolPoint = points; hand.Speed = 60;
        var player = New<WayPointForPlayer>("Player");
        player.PatrolPoint = points; player.Speed = 60;
        var demo = New<waypointdemo>("Demo");
        demo.PatrolPoint = points; demo.Speed = 60;
        var parent = new GameObject("Dot", typeof(RectTransform)).GetComponent<RectTransform>();
        var line = new GameObject("Line", typeof(RectTransform));
        line.SetActive(false);
        // _parent is set while the line is inactive.
        Host.SetField(line.AddComponent<DottedLineMovement>(), "_parent", parent);
        line.SetActive(true);

        foreach (var x in new[] { 1f, 2f, 1f, 0f, 1f }) {
            Engine.Frame();
            foreach (var mover in new Component[] { hand, player, demo }) Assert.Equal(x, mover.transform.position.x, 4);
        }
        parent.anchoredPosition = new Vector2(30, 40);
        Engine.Frame();
        // On the next frame the line has its parent's anchoredPosition.
        Assert.Equal(new Vector2(30, 40), ((RectTransform)line.transform).anchoredPosition);
    }

    [Fact]
    public void OnlyTheSledSetsOffATriggerOncePerPassAndAfterTheGateStoppingOrTheEndCostsNoLife() {
        using var world = new World();
        var s = Build();
        var pickup = Assert.Single(s.Pickups);
        Draw(); Tap();

        // A collider that does not belong to the sled leaves the heart active and the count at 0.
        Enter(pickup, New<CircleCollider2D>("Snowball"));
        Assert.True(pickup.gameObject.activeSelf);
        Assert.Equal(0, s.Score.PickupCount);

        // The sled's two colliders both reach the gate: one finish only.
        Enter(s.Gates[0], s.Collider);
        // The second collider sits on the sled's own body. LevelIndex stays at 1 and no end panel
        // shows.
        Enter(s.Gates[0], s.Body.gameObject.AddComponent<CircleCollider2D>());
        Assert.Equal(1, s.Racer.LevelIndex);
        Assert.False(s.EndPanel.gameObject.activeSelf);

        // After the gate, stopping and entering GameEnd neither cost a life nor show the stuck
        // panel.
        s.Body.velocity = Vector2.zero;
        Engine.Frame();
        Enter(s.End, s.Collider);
        Assert.Equal(3, s.Racer.lifesCount);
        Assert.False(s.Stuck.gameObject.activeSelf);
    }

    [Fact]
    public void ATapIsNoTrackAPausedTapDoesNotLaunchAndTheTrackCannotBeRedrawn() {
        using var world = new World();
        var s = Build();

        // A lone tap records no track.
        Tap();
        Assert.True(s.Recorder.ReadyToDraw);
        Assert.False(s.Track.enabled);

        Draw();
        // A tap during pause leaves the sled kinematic.
        PauseController.IsPaused = true;
        Tap();
        PauseController.IsPaused = false;
        Assert.True(s.Body.isKinematic);

        var track = s.Track.points;
        // A second stroke changes neither the points nor the single ink child, and afterwards the
        // sled is no longer kinematic.
        Draw(200f, 100f);
        Assert.False(s.Body.isKinematic);
        Assert.Equal(track, s.Track.points);
        Assert.Single(InkManager.Instance.transform.Cast<Transform>());
    }
}
