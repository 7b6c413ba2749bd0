/*
 * xUnit tests that drive the snowflake components inside a World, frame by frame. Each test builds
 * its objects inactive, wires their fields and then activates them so Awake sees finished wiring.
 * It then feeds simulated touches through Engine.SetTouches and advances time with Engine.Frame or
 * Engine.Run before checking pixels, counters, transforms and colours. The helpers at the top are
 * shared by all four groups of tests: drawing a flake, making it snow, the life of single flakes,
 * and the magic flakes.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

/// <summary>The snowflake maker (draw a flake in a stencil, then make it snow with it) and the magic flakes.</summary>
public class SnowflakeTests {
    /// <summary>A component on a new object, its inspector fields set before Awake.</summary>
    private static T Make<T>(string name, Action<T> wire = null, bool active = true, bool ui = false) where T : Component {
        // Passing typeof(RectTransform) to the constructor gives UI components the transform they
        // need from the start, instead of a plain Transform.
        var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // Unity delays Awake and OnEnable of a component added to an inactive object, so the wire
        // callback sets inspector fields before the component first runs.
        go.SetActive(false);
        var c = go.AddComponent<T>();
        wire?.Invoke(c);
        // With active false the component stays dormant, and the test enables it later to observe
        // what happens on activation.
        go.SetActive(active);
        return c;
    }

    private static Image MakeImage(string name) { return new GameObject(name, typeof(RectTransform)).AddComponent<Image>(); }
    /// <summary>
    /// The pivot is the bottom-left corner and the world size is pixels over ppu; for example, 100
    /// x 75 at 10 ppu gives 10 x 7.5 units.
    /// </summary>
    private static Sprite MakeSprite(int w, int h, float ppu = 100f) { return Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), Vector2.zero, ppu); }
    /// <summary>
    /// Mono, 44100 Hz, not streamed; the sample count is rate times seconds, so 3 s gives 132300
    /// samples.
    /// </summary>
    private static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false); }

    /// <summary>A flake prefab: the flake with an Image child.</summary>
    private static T FlakePrefab<T>(Action<T> wire = null) where T : SnowFlake {
        var root = new GameObject("Flake", typeof(RectTransform));
        // The root stays inactive while the Image child is attached and the flake is wired, so no
        // flake code runs before Engine.AsPrefab takes it.
        root.SetActive(false);
        var child = new GameObject("Image", typeof(RectTransform));
        child.transform.SetParent(root.transform, false);
        child.AddComponent<Image>().sprite = MakeSprite(8, 8);
        var flake = root.AddComponent<T>();
        wire?.Invoke(flake);
        Engine.AsPrefab(root);
        return flake;
    }

    /// <summary>
    /// Both tangents equal the slope to - from, so the curve is a straight line over time 0..1; for
    /// example, Line(0, 1) evaluates to 0.5 at 0.5.
    /// </summary>
    private static AnimationCurve Line(float from, float to) { return new AnimationCurve(new Keyframe(0, from, 0, to - from), new Keyframe(1, to, to - from, 0)); }

    /// <summary>The curves a flake reads from its system: full size, no drift, falling at fall (times its velocity).</summary>
    private static void Curves(SnowFlakeSystem s, float fall) {
        s.SizeOverLifeTime = Line(1, 1);
        s.VelocityXOverTime = s.VelocityZOverTime = Line(0, 0);
        // Negative Y makes flakes fall; with fall 0 the velocity curve is flat zero and emitted
        // flakes stay where they appear.
        s.VelocityYOverTime = Line(-fall, -fall);
        // The alpha curve has no keys; tests that check fading replace it with Line(0, 1).
        s.AlphaOverLifeTime = new AnimationCurve();
    }

    private static UnityEvent Counter(Action count) { var e = new UnityEvent(); e.AddListener(() => count()); return e; }

    /// <summary>A finger put down at from, moved to to in steps, then lifted.</summary>
    private static void Drag(Vector2 from, Vector2 to, int steps = 8) {
        // Began, each Moved step and Ended each get their own frame so the input code sees every
        // phase once.
        Engine.SetTouches(new Touch(0, from, TouchPhase.Began));
        Engine.Frame();
        for (int i = 1; i <= steps; i++) {
            // Step i of steps lies at i / steps of the way; 8 steps from x 256 to 768 move 64
            // pixels each.
            Engine.SetTouches(new Touch(0, Vector2.Lerp(from, to, (float)i / steps), TouchPhase.Moved));
            Engine.Frame();
        }
        Engine.SetTouches(new Touch(0, to, TouchPhase.Ended));
        Engine.Frame();
        // An empty touch list plus one more frame leaves no finger down, so the next Drag starts
        // with a fresh Began.
        Engine.SetTouches();
        Engine.Frame();
    }

    // --- job 1: draw a flake ---------------------------------------------------------------------

    [Fact]
    public void DrawingAFlakePaintsTheSelectedColourAndBrushIntoTheCanvasAndTheEraserClearsIt() {
        using var world = new World();
        Screen.width = 1024; Screen.height = 768;
        // The SFX manager has a single event with one short clip, enough for sounds that the
        // drawing triggers.
        Make<SFXManager>("SFX", s => s.SoundEffectEvents = new[] { new SFX { EventClips = new[] { Clip("Drop", 0.1f) } } });
        var group = Make<ToggleGroup>("Colours");
        var toggle = new GameObject("Red").AddComponent<Toggle>();
        var brushTexture = new Texture2D(4, 4);   // a square brush
        // Filling all 16 pixels white makes the 4 x 4 brush a solid square.
        brushTexture.SetPixels(Enumerable.Repeat(Color.white, 16).ToArray());
        var button = toggle.gameObject.AddComponent<ColorButton>();
        button.Color = Color.red; button.Brushsize = 50; button.Texture = brushTexture;
        toggle.group = group;
        // The toggle is turned on inside its group so the selector finds red with a 50 brush as
        // the active choice.
        toggle.isOn = true;
        var selector = Make<ColorSelector>("ColorSelector", s => s.Toggle = group);
        // The drawing fills the screen: screen (x, y) is texture (x / 4, y / 3) on a 256 x 256 canvas.
        var image = MakeImage("Drawing");
        image.rectTransform.sizeDelta = new Vector2(1024, 768);
        // Centred at (512, 384) with size 1024 x 768, the image covers the whole screen.
        image.transform.position = new Vector3(512, 384, 0);
        // Host.SetField writes the private image field before Awake, since the canvas has no
        // public setter for it.
        var canvas = Make<DrawableCanvasNew>("DrawableCanvas", c => { c.TextureWidth = c.TextureHeight = 256; Host.SetField(c, "_imageToRender", image); });
        var brush = Make<DrawToTexture>("LineManager", d => d.Canvas = canvas);
        var pan = Make<BackgroundPanning>("Background", p => p.ObjectToPan = p.transform);
        var maker = Make<SnowMaker>("SnowMaker", m => {
            m.Canvas = canvas; m.ColorSelector = selector; m.BgPanning = pan; m.LineManager = brush; m.FinishButton = new GameObject("Finish"); });
        Engine.Frame();

        // By the mapping above, screen x 256..768 at y 384 becomes texture x 64..192 on row 128.
        Drag(new Vector2(256, 384), new Vector2(768, 384));
        var tex = canvas.Texture;
        Assert.Equal(Color.red, tex.GetPixel(128, 128));
        Assert.Equal(Color.red, tex.GetPixel(128, 138));   // inside the brush: 50 / 1000 of 256 = 12.8 pixels
        // Row 145 is 17 pixels above the stroke, past the 12.8-pixel brush reach, so it stays
        // transparent.
        Assert.Equal(0f, tex.GetPixel(128, 145).a);
        Assert.Equal(0f, tex.GetPixel(40, 128).a);         // before the stroke's start at 64

        // The eraser switch needs a frame to take effect before the next drag paints with it.
        maker.OnEraserButtonSwitch();
        Engine.Frame();
        // Screen x 512..1000 erases texture x 128..250, so x 160 is cleared while x 100 (screen
        // 400) keeps its red.
        Drag(new Vector2(512, 384), new Vector2(1000, 384));
        Assert.Equal(0f, tex.GetPixel(160, 128).a);
        Assert.Equal(Color.red, tex.GetPixel(100, 128));
    }

    [Fact]
    public void TheLineRecorderKeepsToTheStencilAndReportsEachFinishedStroke() {
        using var world = new World();
        Screen.width = 1024; Screen.height = 768;
        // The stencil is opaque on its left half; its sprite covers the screen's 10 x 7.5 world units.
        var mask = new Texture2D(4, 4, TextureFormat.ARGB32, false);
        for (int y = 0; y < 4; y++)
            for (int x = 0; x < 4; x++) mask.SetPixel(x, y, new Color(1, 1, 1, x < 2 ? 1 : 0));
        var stencil = new GameObject("Stencil").AddComponent<SpriteRenderer>();
        // At 10 pixels per unit, 100 x 75 pixels are 10 x 7.5 units, matching the recorder's size
        // below.
        stencil.sprite = MakeSprite(100, 75, 10);
        int finished = 0;
        var recorder = Make<SnowMakerLineRecorder>("LineRecorder", r => {
            r.MaskTexture = mask; r.VisibleTexture = stencil; r.size = new Vector2(10, 7.5f); r.OnDrawFinish = Counter(() => finished++); });
        Engine.Frame();
        // InkManager lets the recorder take the pointer once a frame; the finger is lifted after each stroke.
        void Stroke(params float[] xs) {
            // Each x becomes one frame of a Moved touch on row 384, and the appended null adds one
            // frame with no touch, which lifts the finger.
            foreach (var x in xs.Select(x => (float?)x).Append(null)) {
                Engine.SetTouches(x == null ? new Touch[0] : new[] { new Touch(0, new Vector2(x.Value, 384), TouchPhase.Moved) });
                Engine.Frame();
                // The recorder is polled after each frame with white colour, width 0.01 and false
                // as its third argument.
                recorder.UpdateLine(Color.white, 0.01f, false);
            }
        }

        // x 100, 200 and 300 lie on the opaque left half; reaching 700 leaves it and finishes the
        // stroke, hence one report.
        Stroke(100, 200, 300, 700, 800);   // leaving the stencil ends the stroke
        Assert.Equal(1, finished);
        // Both points fall on the transparent half, so no stroke starts and the count stays at 1.
        Stroke(900, 950);
        Assert.Equal(1, finished);
        // This stroke stays inside the stencil; lifting the finger is what finishes it, making
        // two.
        Stroke(150, 250, 350);
        Assert.Equal(2, finished);

        var points = recorder.lineSegments.SelectMany(s => s).ToList();
        Assert.NotEmpty(points);
        // Points are kept as screen fractions, and only inside strokes are recorded: 100 / 1024 ≈
        // 0.098 and 350 / 1024 ≈ 0.342 bound the kept x values.
        Assert.All(points, p => Assert.InRange(p.pos.x, 0.09f, 0.35f));
    }

    private static (SnowMakerTutorial, AudioSource, AudioClip[], Image, Image) MakeTutorial() {
        // StartApp brings up the AppController, whose current profile id is part of the tutorial's
        // PlayerPrefs key.
        World.StartApp();
        // Three clips of 3 s each, handed to the voice-over manager in the order the tutorial
        // plays them.
        var clips = Enumerable.Range(1, 3).Select(i => Clip("Voice" + i, 3)).ToArray();
        var voices = Make<VoiceOverManager>("VoiceOver", v => Host.SetField(v, "_voices", clips));
        var hand = MakeImage("Hand");
        var dotted = MakeImage("Dotted");
        var tutorial = Make<SnowMakerTutorial>("Tutorial", t => { t.Image = hand.rectTransform; t.DottedImage = dotted; });
        return (tutorial, voices.GetComponent<AudioSource>(), clips, hand, dotted);
    }

    [Fact]
    public void TheDrawingTutorialIsMarkedSeenAndPlaysItsVoicesInTurn() {
        using var world = new World();
        var (tutorial, source, clips, hand, dotted) = MakeTutorial();
        Engine.Frame();
        // One frame after start, the key made of "SnowMaker_tutorial_id" and the profile id holds
        // 1, so the tutorial is recorded as seen.
        Assert.Equal(1, PlayerPrefs.GetInt("SnowMaker_tutorial_id" + AppController.Instance.Profiles.CurrentSelectedProfileID));
        Assert.True(dotted.gameObject.activeSelf);
        // By 2.1 s the first voice has started on the voice-over AudioSource.
        Engine.Run(2.1f);
        Assert.True(source.isPlaying);
        Assert.Same(clips[0], source.clip);
        // The second voice hides both the dotted guide and the hand.
        tutorial.StartVoice2();
        Assert.Same(clips[1], source.clip);
        Assert.False(dotted.gameObject.activeSelf);
        Assert.False(hand.gameObject.activeSelf);
        tutorial.StartVoice3();
        Assert.Same(clips[2], source.clip);
        // Starting to draw stops whatever voice is playing.
        tutorial.OnDrawBegan();
        Assert.False(source.isPlaying);
    }

    [Fact]
    public void DrawingBeforeTheFirstVoiceSkipsIt() {
        using var world = new World();
        var (tutorial, source, _, hand, _) = MakeTutorial();
        Engine.Run(1f);
        // Drawing at 1 s comes before the first voice's start time, so that voice never plays,
        // even after two more seconds.
        tutorial.OnDrawBegan();
        Engine.Run(2f);
        Assert.Equal(0, source.PlayCount);
        Assert.False(hand.gameObject.activeSelf);
    }

    // --- job 2: make it snow ---------------------------------------------------------------------

    [Fact]
    public void StrokesMakeItSnowWithTheDrawnFlakeThenTheScreenFillsAndTheGameEndsOnce() {
        using var world = new World();
        Screen.width = 1024; Screen.height = 768;
        // A 64 x 64 canvas; both the new image and each emitted flake must show this texture.
        var canvas = Make<DrawableCanvasNew>("DrawableCanvas", c => c.TextureWidth = c.TextureHeight = 64);
        var flakePrefab = FlakePrefab<SnowFlake>();
        // The maker is inactive, standing for a finished drawing stage; the filler and background
        // get it as a reference.
        var maker = Make<SnowMaker>("SnowMaker", active: false);   // the drawing stage is over

        // The flake camera renders into a 32 x 32 texture, which the renderer exposes as
        // SnowFlakeTexture for the filler.
        var flakeCamera = Make<Camera>("FlakeCamera", c => c.targetTexture = new RenderTexture(32, 32, 0));
        var flakeRenderer = Make<SnowFlakeRenderer>("FlakeRenderer", r => { r.SnowFlakePrefab = flakePrefab; r.Canvas = canvas; r.CameraObject = flakeCamera; });
        var filler = Make<SnowFiller>("SnowFiller", f => { f.SnowFlake = flakeRenderer; f.SnowMaker = maker; f.TimeShow = 3f; f.YStep = 100; }, false, true);
        var hill = new GameObject("Hill").AddComponent<SpriteRenderer>();
        // The hill starts fully transparent so its fade-in to alpha 1 can be measured.
        hill.color = Color.clear;
        var vignette = Make<SpriteRenderer>("Vignette", active: false);
        int ends = 0, firstLines = 0;
        var background = Make<CustomBackground>("CustomBackground", b => {
            b.BackPieces = new[] { hill.gameObject }; b.GrowRate = 0.5f; b.Vignette = vignette;
            b.SadKids = new GameObject("Kids").AddComponent<SpriteRenderer>(); b.SnowMaker = maker; b.OnGameEnd = Counter(() => ends++); });
        // The tutorial's private _wishWriter is pointed at its own transform.
        var tutorial = Make<SnowFlakeTutorial_p2>("Tutorial", t => Host.SetField(t, "_wishWriter", t.transform));
        var particles = new GameObject("SnowParticles");
        // The snow particles start inactive; the first stroke is expected to switch them on.
        particles.SetActive(false);
        var line = Make<LineEmitter>("LineEmitter", l => {
            l.Distance = 20; l.SnowParticles = particles; l.Filler = filler; l.CustomBack = background; Host.SetField(l, "_tutorial", tutorial); });
        var system = Make<SnowFlakeSystem>("SnowFlakeSystem", s => {
            Curves(s, 0); s.Canvas = canvas; s.SnowFlakePrefab = flakePrefab; s.EmiterType = ParticleSystemEmiter.Line;
            // Curves(s, 0) keeps emitted flakes still, LifeTime (5, 5) keeps them alive past the
            // checks, and EmitRate 0.05 sets the emission interval.
            s.LineEmmiter = line; s.EmitRate = 0.05f; s.LifeTime = new Vector2(5, 5); }, ui: true);
        var newImage = MakeImage("NewImage");
        Make<DrawabelCanvasEmitter>("Emitter", e => {
            e.Canvas = canvas; e.NewImage = newImage; e.LineEmitter = line; e.PartSystem = system;
            e.OnFirstLineDrawen = Counter(() => firstLines++); e.OnTouchDown = new UnityEvent(); });
        Engine.Frame();
        // The emitter's first frame puts the canvas texture on NewImage.
        Assert.Same(canvas.Texture, newImage.sprite.texture);

        // Ten steps from x 100 to 600 on row 300 touch x 150, 200 and so on up to 600, the only
        // places a flake may sit besides the origin.
        Drag(new Vector2(100, 300), new Vector2(600, 300), 10);
        var flakes = system.GetComponentsInChildren<SnowFlake>();
        Assert.All(flakes, f => Assert.Same(canvas.Texture, f.GetComponentInChildren<Image>().sprite.texture));
        // Each stroke's first flake comes before any point is kept, at the origin; the rest sit on the stroke.
        var onStroke = flakes.Where(f => f.transform.position != Vector3.zero).ToList();
        Assert.True(onStroke.Count >= 2);
        Assert.All(onStroke, f => Assert.Contains(new Vector2(f.transform.position.x, f.transform.position.y),
            Enumerable.Range(1, 10).Select(i => Vector2.Lerp(new Vector2(100, 300), new Vector2(600, 300), i / 10f))));
        // Only one first-line event fires, and the tutorial is hidden once drawing starts.
        Assert.Equal(1, firstLines);
        Assert.True(particles.activeSelf);
        Assert.False(tutorial.gameObject.activeSelf);

        // The filler shows flakes of the captured drawing one by one; the hill fades in meanwhile.
        var filled = filler.GetComponentsInChildren<Image>();
        // The filler lays out more than ten flake images, all using the camera-captured texture
        // rather than the canvas.
        Assert.True(filled.Length > 10);
        Assert.All(filled, i => Assert.Same(flakeRenderer.SnowFlakeTexture, i.sprite.texture));
        Engine.Run(1f);   // one flake each TimeShow / count = 0.1 s
        // About ten of the flakes are shown after one second; the 6..14 range allows for frame
        // timing.
        Assert.InRange(filled.Count(i => i.color == Color.white), 6, 14);
        // After four seconds in total, all flakes are white, the hill is opaque, the vignette is
        // on and the game has ended once.
        Engine.Run(3f);
        Assert.All(filled, i => Assert.Equal(Color.white, i.color));
        Assert.Equal(1f, hill.color.a);
        Assert.True(vignette.gameObject.activeSelf);
        Assert.Equal(1, ends);

        // A stroke after the end fires neither a second game end nor a second first-line event.
        Drag(new Vector2(100, 500), new Vector2(600, 500));
        Engine.Run(1f);
        Assert.Equal(1, ends);
        Assert.Equal(1, firstLines);
    }

    // --- job 3: flakes live ----------------------------------------------------------------------

    [Fact]
    public void AFlakeFadesAndGrowsInFallsThenMeltsBelowTheLineKeepingItsPrefabImage() {
        using var world = new World();
        // YToMelt 0 makes a flake melt once it drops to y 0 or below; SpeedMelting 0.5 sets how
        // fast its alpha falls.
        var prefab = FlakePrefab<SnowFlakeMelting>(f => { f.YToMelt = 0; f.SpeedMelting = 0.5f; });
        var prefabSprite = prefab.GetComponentInChildren<Image>(true).sprite;
        var system = Make<SnowFlakeSystem>("Snow", s => {
            Curves(s, 1); s.SizeOverLifeTime = Line(0, 1); s.AlphaOverLifeTime = Line(0, 1);
            // Y velocity is -1 times the multiplier 60, so a flake falls 60 units a second;
            // EmitRate 100 gives a flake on the first frame.
            s.SnowFlakePrefab = prefab; s.EmitRate = 100; s.LifeTime = new Vector2(2, 2); s.VelocityMultiplyer = new Vector2(60, 60); });
        // Starting at y 90 and falling at 60 per second, a flake reaches 0 after 90 / 60 = 1.5 s.
        system.transform.position = new Vector3(0, 90, 0);
        Engine.Frame();
        var flake = system.GetComponentInChildren<SnowFlakeMelting>();
        var image = flake.GetComponentInChildren<Image>();
        // No canvas is set, so the flake keeps the sprite from its prefab's Image.
        Assert.Same(prefabSprite, image.sprite);

        Engine.Run(0.5f);
        // At 0.5 s the Line(0, 1) alpha and size curves are still rising, so a later sample must
        // be larger.
        float alpha = image.color.a, scale = flake.transform.localScale.x, y = flake.transform.position.y;
        Engine.Run(0.5f);
        Assert.True(image.color.a > alpha);
        Assert.True(flake.transform.localScale.x > scale);
        Assert.True(flake.transform.position.y < y);

        // 0.5 + 0.5 + 0.7 = 1.7 s, past the 1.5 s needed to pass y 0.
        Engine.Run(0.7f);   // below 0 after 1.5 s
        y = flake.transform.position.y;
        alpha = image.color.a;
        Assert.True(y <= 0);
        Engine.Run(0.5f);
        // A melting flake stops falling, and its alpha drops by SpeedMelting times time: 0.5 × 0.5
        // = 0.25.
        Assert.Equal(y, flake.transform.position.y);
        Assert.Equal(alpha - 0.25f, image.color.a, 2);
        Engine.Run(2f);
        // Unity's == reports a destroyed object as null, so this checks that the melted flake was
        // destroyed.
        Assert.True(flake == null);
    }

    [Fact]
    public void AFlakeGroupShowsItsFlakesWithTheDrawnSpriteFadingAndGrowingIn() {
        using var world = new World();
        var canvas = Make<DrawableCanvasNew>("DrawableCanvas", c => c.TextureWidth = c.TextureHeight = 32);
        var root = new GameObject("Group", typeof(RectTransform));
        // The root is inactive so all children exist before the group's Awake and OnEnable run.
        root.SetActive(false);
        var flakes = Enumerable.Range(0, 2).Select(i => {
            var go = new GameObject("Flake" + i, typeof(RectTransform));
            go.transform.SetParent(root.transform, false);
            go.AddComponent<Image>();
            var f = go.AddComponent<SnowFlake>();
            // Flake 0 targets scale 1 and flake 1 targets scale 2.
            f.targetScale = Vector3.one * (i + 1);
            return f;
        }).ToArray();
        var group = root.AddComponent<SnowFlakeGroup>();
        // AlphaSpeed 1 adds 1 alpha a second, ScaleSpeed 3 adds 3 to a scale factor a second, and
        // TargetScale 1.5 caps that factor.
        group.Canvas = canvas; group.AlphaSpeed = 1; group.ScaleSpeed = 3; group.TargetScale = 1.5f;
        root.SetActive(true);
        Engine.Frame();
        foreach (var f in flakes) {
            Assert.Same(canvas.Texture, f.GetComponent<Image>().sprite.texture);
            // Before the animation starts, each flake is invisible at alpha 0 and scale zero, but
            // already wears the canvas texture.
            Assert.Equal(0f, f.GetComponent<Image>().color.a);
            Assert.Equal(Vector3.zero, f.transform.localScale);
        }

        group.StartAnimation();
        // After 0.25 s, alpha is 0.25 × 1 and the scale factor is 0.25 × 3 = 0.75, applied to each
        // flake's own target scale.
        Engine.Run(0.25f);
        Assert.Equal(0.25f, flakes[0].GetComponent<Image>().color.a, 2);
        Assert.Equal(1.5f, flakes[1].transform.localScale.x, 2);   // scale 0.75 of a flake twice the size
        Engine.Run(1.5f);
        // At the end, the scale is TargetScale times the flake's target: 1.5 × 1 = 1.5 and 1.5 × 2
        // = 3.
        Assert.Equal(1f, flakes[0].GetComponent<Image>().color.a, 0.1f);
        Assert.Equal(1.5f, flakes[0].transform.localScale.x, 0.1f);
        Assert.Equal(3f, flakes[1].transform.localScale.x, 0.2f);
    }

    [Fact]
    public void ASnowLineDropsItsFlakesOneByOneWearingTheSnapshot() {
        using var world = new World();
        // The copy system is inactive and set to fall at speed 1; the line's flakes get it as
        // their System.
        var copy = Make<SnowFlakeSystem>("CopySystem", s => Curves(s, 1), active: false);
        var snapshot = new RenderTexture(16, 16, 0);
        var line = Make<SnowLine>("SnowLine", l => {
            l.FlakePrefab = FlakePrefab<SnowFlake>().gameObject; l.CopySystem = copy; l.FlakeAmount = 3;
            l.WaitTime = 0.5f; l.RenderTex = snapshot; }, ui: true);
        var flakes = line.GetComponentsInChildren<SnowFlake>(true);
        // FlakeAmount 3 makes three flake children at once, each left inactive until spawning
        // starts.
        Assert.Equal(3, flakes.Length);
        Assert.All(flakes, f => Assert.False(f.gameObject.activeSelf));

        // StartSpawning shows the first flake immediately; each later flake follows WaitTime 0.5 s
        // after the one before.
        line.StartSpawning();
        Assert.Equal(1, flakes.Count(f => f.gameObject.activeSelf));
        // At 0.6 s two flakes are shown; at 1.6 s all three are.
        Engine.Run(0.6f);
        Assert.Equal(2, flakes.Count(f => f.gameObject.activeSelf));
        Engine.Run(1f);
        Assert.All(flakes, f => Assert.True(f.gameObject.activeSelf));
        var sprite = flakes[0].GetComponentInChildren<Image>().sprite;
        // The shared sprite is 16 wide, the size of the snapshot render texture, so the flakes
        // wear the snapshot.
        Assert.Equal(16, sprite.texture.width);
        Assert.All(flakes, f => {
            Assert.Same(sprite, f.GetComponentInChildren<Image>().sprite);
            Assert.Same(copy, f.System);
            Assert.True(f.transform.localPosition.y < 0);
        });
    }

    [Fact]
    public void FadeLinesFadesAStrokeOutInASecondAndRemovesIt() {
        using var world = new World();
        var stroke = MakeImage("Stroke");
        var fade = stroke.gameObject.AddComponent<FadeLines>();
        // At 0.5 s the stroke is about half faded, and after 1.1 s the FadeLines component is
        // gone.
        fade.StartFading();
        Engine.Run(0.5f);
        Assert.InRange(stroke.color.a, 0.45f, 0.55f);
        Engine.Run(0.6f);
        Assert.True(fade == null);
    }

    // --- job 4: magic flakes ---------------------------------------------------------------------

    [Fact]
    public void MagicFlakesFollowTheFingerAndThrowPooledFlakesAtTheirPace() {
        using var world = new World();
        Screen.width = 1024; Screen.height = 768;
        // An orthographic camera at z -10 tagged MainCamera, so screen points map to the z 0 plane
        // through Camera.main.
        var camera = Make<Camera>("Main Camera", c => { c.orthographic = true; c.transform.position = new Vector3(0, 0, -10); });
        camera.gameObject.tag = "MainCamera";
        var flakePrefab = new GameObject("Flake", typeof(Rigidbody2D));
        // The pooled flake prefab is inactive with a Rigidbody2D and a Flake.
        flakePrefab.SetActive(false);
        flakePrefab.AddComponent<Flake>();
        var manager = Make<FlakeManager>("FlakeManager", m => {
            // _cacheAmount 2 makes the manager keep two flakes, which appear as its first two
            // children.
            Host.SetField(m, "_flakePrefab", Engine.AsPrefab(flakePrefab)); Host.SetField(m, "_cacheAmount", 2); });
        // _isStaticFlake marks this as a resting flake that the maker holds kinematic until it is
        // enabled.
        var resting = Make<Flake>("RestingFlake", f => { f.gameObject.AddComponent<Rigidbody2D>(); Host.SetField(f, "_isStaticFlake", true); });
        var sound = Make<AudioSource>("MagicSound", a => { a.clip = Clip("Magic", 60); a.playOnAwake = false; });
        var sparkles = new GameObject("Sparkles").AddComponent<ParticleSystem>();
        int firstTouches = 0;
        var maker = Make<FlakeMaker>("FlakeMaker", m => {
            Host.SetField(m, "_flakeManager", manager);
            Host.SetField(m, "_spawnTime", new MinMaxValue { Min = 0.2f, Max = 0.2f });
            Host.SetField(m, "_particleSystem", sparkles);
            Host.SetField(m, "_staticFlakes", new[] { resting });
            Host.SetField(m, "_magicSound", sound);
            // The maker starts inactive so the test can see the resting flake change when it is
            // enabled.
            m.OnFirstTouch = Counter(() => firstTouches++); }, active: false);
        Engine.Frame();
        Assert.True(resting.GetComponent<Rigidbody2D>().isKinematic);
        maker.gameObject.SetActive(true);
        Assert.False(resting.GetComponent<Rigidbody2D>().isKinematic);   // the resting flakes fall

        var pool = Enumerable.Range(0, 2).Select(i => manager.transform.GetChild(i).gameObject).ToArray();
        // Each frame moves the finger 10 pixels right, so 30 frames end at x 812.
        void Stroke(int frames) { Drag(new Vector2(512, 384), new Vector2(512 + 10 * frames, 384), frames); }
        // With a fixed 0.2 s spawn time, the half-second stroke throws at least two flakes, using
        // both pooled ones.
        Stroke(30);   // half a second: a flake every 0.2 s
        Assert.Equal(camera.ScreenToWorldPoint(new Vector3(812, 384, 0)), maker.transform.position);
        Assert.Equal(1, sound.PlayCount);
        // The magic sound played once during the stroke, and it and the sparkles have stopped once
        // the finger is lifted.
        Assert.False(sound.isPlaying || sparkles.isPlaying);
        Assert.All(pool, f => {
            Assert.True(f.activeSelf);
            // Thrown flakes sit at z 1 and move right, the way the finger went.
            Assert.Equal(1f, f.transform.position.z);
            Assert.True(f.GetComponent<Rigidbody2D>().velocity.x > 0);   // thrown the way the finger went
        });
        Engine.Run(0.3f);
        // Pooled flakes are scaled between 0.5 and 2.
        Assert.All(pool, f => Assert.InRange(f.transform.localScale.x, 0.5f, 2f));

        pool[0].transform.position = new Vector3(0, -11, 1);   // fell off the screen
        Engine.Run(0.6f);
        // A flake that left the screen goes back inactive into the pool.
        Assert.False(pool[0].activeSelf);
        Stroke(15);
        Assert.True(pool[0].activeSelf);
        // The next stroke reuses that pooled flake, so the manager still has two children and the
        // first-touch event has fired once.
        Assert.Equal(2, manager.transform.childCount);
        Assert.Equal(1, firstTouches);
    }
}
