/*
 * Builds small scenes by hand and checks the letter writer, the send screen, the letter
 * voice-over, the face maker and a webcam quad. Ui makes inactive UI objects, and Add sets a
 * component's fields and only then activates its object. MakeInks, MakeTabs and WireCapture add
 * the drawing core, the tool tabs and the capture setup a save button needs. Input reaches the
 * engine one frame at a time through Mouse, Click and Drag. Results are read from objects, the
 * profile feed, files, analytics events or the audio lines Played picks out of Engine.Log.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Device;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The letter to Santa (write, send, voice-over) and the face maker (webcam, photo, drawing, save).</summary>
public class LetterFaceTests {
    // the scene the tests build, as the game's scenes hold it


    /// <summary>A screen-space canvas (world units are pixels) and an event system fed by the mouse.</summary>
    private static Transform MakeCanvas() {
        // An event system with a standalone input module turns the engine's mouse into pointer
        // events for the UI built below.
        var es = new GameObject("EventSystem");
        es.AddComponent<EventSystem>();
        es.AddComponent<StandaloneInputModule>();
        var canvas = new GameObject("Canvas", typeof(RectTransform));
        canvas.AddComponent<Canvas>();
        return canvas.transform;
    }

    /// <summary>An inactive UI object with an Image, centred on a screen point; the caller adds and activates.</summary>
    private static GameObject Ui(string name, Transform parent, Vector2 at, Vector2 size, bool image = true) {
        var go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        go.transform.SetParent(parent, false);
        var rt = (RectTransform)go.transform;
        rt.sizeDelta = size;
        // Setting position rather than anchoredPosition puts the centre on the given point
        // whatever the parent's layout.
        rt.position = at;
        if (image) go.AddComponent<Image>();
        return go;
    }

    /// <summary>
    /// Sets each named field before activating, so Awake and OnEnable see every value. A component
    /// added to an already active object would start before its fields were set.
    /// </summary>
    private static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component {
        var c = go.AddComponent<T>();
        foreach (var (f, v) in fields) Host.SetField(c, f, v);
        go.SetActive(true);
        return c;
    }

    private static Vector2 V(float x, float y) { return new Vector2(x, y); }

    private static AudioClip Clip(string name) { return AudioClip.Create(name, 44100, 1, 44100, false); }

    private static Camera OrthoCam(string name) {
        var go = new GameObject(name);
        go.SetActive(false);
        // An orthographic camera with half-height 1, ten units back from the origin. It is left
        // inactive here.
        go.transform.position = new Vector3(0f, 0f, -10f);
        var cam = go.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 1f;
        return cam;
    }

    /// <summary>The drawing core with a pen and an eraser ink; the recorder draws only while the draw area is held.</summary>
    private static InkManager MakeInks(Material pen, Material eraser) {
        var go = new GameObject("Drawing");
        go.SetActive(false);
        var recorder = go.AddComponent<LineRecorder>();
        // The object is still inactive when canDraw is cleared, so the recorder starts with it
        // false; Add then activates it.
        recorder.canDraw = false;
        // One strip mesh factory serves both inks.
        var strips = ScriptableObject.CreateInstance<StripsMeshFactory>();
        return Add<InkManager>(go, ("_lineRecorder", recorder), ("_inks", new[] {
            new InkManager.Ink { BrushType = BrushType.icing, Material = pen, MeshProvider = strips },
            new InkManager.Ink { BrushType = BrushType.eraser, Material = eraser, MeshProvider = strips } }));
    }

    /// <summary>The tool tabs on the left, the first one current.</summary>
    private static TabButton[] MakeTabs(Transform canvas, params BrushType[] brushes) {
        // The bar has no Image, so it takes no clicks itself. The AudioSource is added before
        // TabSounds.
        var bar = Ui("Tabs", canvas, V(50, 400), V(100, 600), false);
        bar.AddComponent<AudioSource>();
        bar.AddComponent<TabSounds>();
        var manager = Add<TabManager>(bar);
        var tabs = brushes.Select((b, i) => {
            // Tabs run down from y 650 in 100-pixel steps: the first at (50, 650), the second at
            // (50, 550), where Click presses them.
            var go = Ui(b + "Tab", bar.transform, new Vector2(50f, 650f - 100f * i), V(80, 80));
            var tab = Add<TabButton>(go);
            tab.brushType = b;
            tab.tab = go.transform;
            return tab;
        }).ToArray();
        // The first tab is made current only after all of them exist, so a test starts on the
        // first brush given.
        manager.currentTab = tabs[0];
        return tabs;
    }

    /// <summary>What a save button captures: a render camera on a world canvas holding the area, and the stickers.</summary>
    private static (Transform worldCanvas, GameObject stickers) WireCapture(Component save, Transform canvas, GalleryType type) {
        // The render area is 700 by 600 on a world-space canvas. The sticker layer is a 700 by 600
        // screen layer centred at (450, 384), the same rectangle as the letter.
        var world = new GameObject("WorldCanvas");
        world.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        var area = new GameObject("RenderArea", typeof(RectTransform));
        area.transform.SetParent(world.transform, false);
        ((RectTransform)area.transform).sizeDelta = V(700, 600);
        var stickers = Ui("Stickers", canvas, V(450, 384), V(700, 600), false);
        stickers.SetActive(true);
        // Capture fields are set by name on whatever save component is passed, so SaveButtonWriter
        // and SaveButton are wired the same way.
        Host.SetField(save, "_renderImage", new GameObject("RenderImage").AddComponent<RenderImage>());
        Host.SetField(save, "_renderCam", OrthoCam("RenderCam"));
        Host.SetField(save, "_renderRect", area.transform);
        Host.SetField(save, "_worldCanvas", world.transform);
        Host.SetField(save, "_stickerParent", stickers);
        Host.SetField(save, "_galleryType", type);
        return (world.transform, stickers);
    }

    // input

    private static void Mouse(Vector2 at, bool held, int frames = 1) { Engine.SetMouse(at, held); World.Frames(frames); }

    private static void Click(GameObject button) {
        // Press and release at the button's world position, one frame each. Input goes through the
        // event system, so whatever lies on top at that point receives it.
        Vector2 at = button.transform.position;
        Mouse(at, true);
        Mouse(at, false);
    }

    /// <summary>Presses at from and moves to to in even steps, one a frame, still holding.</summary>
    private static void Drag(Vector2 from, Vector2 to, int steps) {
        Mouse(from, true);
        // Step i lands at from + (to - from) * i / steps. From (300, 300) to (500, 450) in 6
        // steps, the first move goes to about (333.3, 325) and the last to (500, 450). The caller
        // releases with its own Mouse call.
        for (int i = 1; i <= steps; i++) Mouse(Vector2.Lerp(from, to, i / (float)steps), true);
    }

    private static List<string> Played(string source) {
        // Lines are matched as "Audio: <source> plays <clip>", and the clip names of one source
        // come back in log order.
        var prefix = "Audio: " + source + " plays ";
        return Engine.Log.Where(l => l.StartsWith(prefix)).Select(l => l.Substring(prefix.Length)).ToList();
    }

    private static void RunUntilScene(string scene) {
        // Waits up to 600 frames and then asserts, so a scene that never loads fails here rather
        // than in later checks.
        for (int i = 0; i < 600 && Application.loadedLevelName != scene; i++) Engine.Frame();
        Assert.Equal(scene, Application.loadedLevelName);
    }

    private static LetterWriterVO MakeVoiceOver(params AudioClip[] randomClips) {
        var go = new GameObject("VoiceOver");
        go.SetActive(false);
        go.AddComponent<AudioSource>();
        // The AudioSource is added before LetterWriterVO starts, and the random clips keep the
        // order passed.
        return Add<LetterWriterVO>(go, ("_introClip", Clip("Intro")), ("_tutorialClip", Clip("Tutorial")),
            ("_swipeIntroClip", Clip("SwipeIntro")), ("_swipeIdleClip", Clip("SwipeIdle")), ("_randomClips", randomClips.ToList()));
    }

    // 1. write a letter

    [Fact]
    public void WriteALetterDrawnWithAStickerThenSaveCapturesItOnceIntoTheProfileGalleryAndShowsTheSendScreen() {
        using var world = new World();
        var app = World.StartApp();
        // Profile 3 is used so the image path can be checked against that profile's folder.
        app.Profiles.UseProfile(3);
        var canvas = MakeCanvas();
        var inks = MakeInks(new Material(Shader.Find("Pen")), new Material(Shader.Find("Eraser")));
        var tabs = MakeTabs(canvas, BrushType.icing, BrushType.sticker);
        var voiceOver = MakeVoiceOver();

        // The letter is the draw area; the sticker list scrolls on the right.
        var letter = Ui("Letter", canvas, V(450, 384), V(700, 600));
        Add<HideButton>(letter, ("_lineRecorder", inks.LineRecorder));
        var sendScreen = Ui("SendScreen", canvas, V(512, 384), V(1024, 768), false);
        // The send screen starts invisible; the save is expected to show it at alpha 1.
        sendScreen.AddComponent<CanvasGroup>().alpha = 0f;
        var save = Add<SaveButtonWriter>(Ui("Save", canvas, V(950, 60), V(100, 80)),
            ("_sendScreen", sendScreen), ("_voiceOver", voiceOver));
        var (worldCanvas, stickers) = WireCapture(save, canvas, GalleryType.LetterWriter);

        var stickerRoot = new GameObject("Sticker", typeof(RectTransform));
        stickerRoot.SetActive(false);
        stickerRoot.AddComponent<Image>();
        stickerRoot.AddComponent<Sticker>();
        var list = Ui("StickerList", canvas, V(950, 400), V(120, 500), false);
        var content = Ui("Content", list.transform, V(950, 400), V(120, 500), false);
        content.SetActive(true);
        // The list scrolls only vertically, and its content is active so the button inside can be
        // reached.
        Add<ScrollRect>(list, ("m_Content", content.transform), ("m_Horizontal", false));
        var stickerButton = Ui("StarButton", content.transform, V(950, 600), V(100, 100));
        var icon = Ui("Icon", stickerButton.transform, V(950, 600), V(64, 64));
        icon.GetComponent<Image>().sprite = Sprite.Create(new Texture2D(64, 64), new Rect(0f, 0f, 64f, 64f), V(0.5f, 0.5f));
        icon.SetActive(true);
        Add<StickerButton>(stickerButton, ("stickerParent", stickers.transform), ("stickerPrefab", Engine.AsPrefab(stickerRoot)));
        Engine.Frame();

        // Draw a stroke with the pen, then take the sticker tab and drag a star onto the letter.
        Drag(V(300, 300), V(500, 450), 6);
        Mouse(V(500, 450), false);
        Click(tabs[1].gameObject);
        // Holding still on the star button for eight frames picks a sticker. Ten moves from x 900
        // to 450 in steps of 50 then carry it onto the letter, and two frames after release let it
        // settle.
        Drag(V(950, 600), V(950, 600), 8);
        for (int x = 900; x >= 450; x -= 50) Mouse(new Vector2(x, 600f), true);
        Mouse(V(450, 600), false, 2);

        // Exactly one stroke exists and its mesh has vertices; the sticker ends where the mouse
        // let go.
        var stroke = inks.transform.GetComponentsInChildren<InkBase>().Single();
        Assert.True(stroke.GetComponent<MeshFilter>().sharedMesh.vertexCount > 0);
        var sticker = stickers.transform.GetComponentsInChildren<Sticker>().Single();
        Assert.Equal(new Vector3(450f, 600f, 0f), sticker.transform.position);

        // Two clicks must still give a single feed entry, and 240 frames let the capture and the
        // send screen finish.
        Click(save.gameObject);
        Click(save.gameObject);
        World.Frames(60 * 4);

        var feed = app.Profiles.GetCurrentProfile().Feed.Single();
        Assert.True(feed.Type == GalleryType.LetterWriter && File.Exists(feed.ImageName));
        // The image goes under the Profile3 folder with a name that starts with LetterWriter.
        Assert.StartsWith(Path.Combine(world.DataPath, "Profile3", "LetterWriter"), feed.ImageName);
        Assert.Equal((373, 320), (feed.ImageWidth, feed.ImageHeight));
        // After capture, the sticker layer is left under the world canvas.
        Assert.Same(worldCanvas, stickers.transform.parent);
        Assert.True(sendScreen.activeSelf && sendScreen.GetComponent<CanvasGroup>().alpha == 1f);
        // The last voice-over clip is the swipe intro, which the save starts.
        Assert.Equal("SwipeIntro", Played("VoiceOver").Last());
    }

    // 2. send it

    private static SendLetter MakeSendLetter(Transform canvas) {
        var letter = Ui("Letter", canvas, V(512, 384), V(600, 400));
        letter.AddComponent<AudioSource>();
        var magic = new GameObject("Magic");
        magic.SetActive(false);
        magic.AddComponent<ParticleSystem>();
        // Both scene names are passed so the profile decides which one loads after the send.
        return Add<SendLetter>(letter, ("_firstTimeScene", "FirstLetter"), ("_nextTimeScene", "NextLetter"),
            ("_animationCurve", new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f))),
            ("_particles", new GameObject("Stars").AddComponent<ParticleSystem>()), ("_magicSystem", magic.GetComponent<ParticleSystem>()),
            ("_voiceOver", new GameObject("VoiceOver").AddComponent<AudioSource>()),
            ("_swipeSound", Clip("Swipe")), ("_starSound", Clip("Stars")));
    }

    [Fact]
    public void SwipingTheLetterUpFliesItAwayLogsTheSendAndLoadsTheFirstTimeScene() {
        using var world = new World();
        // Both target scenes are registered, and the app itself starts in the Start scene.
        var app = World.StartApp(World.Scene("FirstLetter"), World.Scene("NextLetter"));
        var letter = MakeSendLetter(MakeCanvas());
        Engine.Frame();

        // A 240-pixel upward drag over four frames and a release, enough to send.
        Drag(V(512, 384), V(512, 624), 4);
        Mouse(V(512, 624), false, 2);
        // A tap on the letter as it flies away sends it no second time.
        Mouse(V(512, 624), true);
        Mouse(V(512, 624), false);
        World.Frames(40);

        // After 40 frames the letter is at local y 2400 and the send event is not yet logged. It
        // appears once, by the time the first-time scene has loaded, despite the extra tap.
        Assert.Equal(new Vector3(0f, 2400f, 0f), letter.transform.localPosition);
        Assert.DoesNotContain("SantaLetter/SwipeToSend", app.Analytics.Events);
        RunUntilScene("FirstLetter");
        Assert.Single(app.Analytics.Events, e => e == "SantaLetter/SwipeToSend");
    }

    [Fact]
    public void AShortDragSpringsBackAndASenderWithTheSnowflakeBadgeGoesToTheNextTimeScene() {
        using var world = new World();
        var app = World.StartApp(World.Scene("FirstLetter"), World.Scene("NextLetter"));
        // With the snowflake maker badge, a send leads to NextLetter instead of FirstLetter.
        app.Profiles.AddBadge(GalleryType.SnowFlakeMaker);
        var letter = MakeSendLetter(MakeCanvas());
        Engine.Frame();

        Drag(V(512, 384), V(512, 424), 4);
        // A 40-pixel drag moves the letter 40 up. Released, it is back at zero within 60 frames
        // and no scene loads.
        Assert.Equal(new Vector3(0f, 40f, 0f), letter.transform.localPosition);
        Mouse(V(512, 424), false, 60);
        Assert.Equal(Vector3.zero, letter.transform.localPosition);
        Assert.Equal("Start", Application.loadedLevelName);

        Drag(V(512, 384), V(512, 624), 4);
        Mouse(V(512, 624), false);
        RunUntilScene("NextLetter");
    }

    // 3. letter voice-over

    [Fact]
    public void TheVoiceOverPlaysTheIntroTheTutorialEachRandomClipOnceAndTheSwipeIntroWhenAsked() {
        using var world = new World();
        var voiceOver = MakeVoiceOver(Clip("Elf"), Clip("Reindeer"), Clip("Sleigh"));
        // The first touch (here half a second off the tutorial's end) starts the random clips as well.
        Engine.Run(4.5f);
        Mouse(V(300, 300), true);
        Mouse(V(300, 300), false);
        // Long enough for all three random clips to play.
        Engine.Run(400f, 0.05f);
        voiceOver.PlaySwipeIntro();
        Engine.Run(4f);

        var played = Played("VoiceOver");
        // Intro and tutorial come first. The next three are the random clips in any order, each
        // once, and the swipe intro comes only when asked, with nothing after it.
        Assert.Equal(new[] { "Intro", "Tutorial" }, played.Take(2));
        Assert.Equal(new[] { "Elf", "Reindeer", "Sleigh" }, played.Skip(2).Take(3).OrderBy(c => c));
        Assert.Equal(new[] { "SwipeIntro" }, played.Skip(5));
    }

    [Fact]
    public void AnyRandomClipCanComeFirstIncludingTheLastOfTheList() {
        using var world = new World();
        // A fixed seed makes the sixteen runs repeatable. The test passes only if each clip comes
        // first at least once.
        Random.InitState(9);
        var first = new HashSet<string>();
        for (int i = 0; i < 16; i++) {
            // The log is cleared each run so Played sees only this voice-over, and the old one is
            // destroyed before the next starts.
            Engine.Log.Clear();
            var voiceOver = MakeVoiceOver(Clip("Elf"), Clip("Sleigh"));
            Engine.Run(4.5f);
            Mouse(V(300, 300), true);
            Mouse(V(300, 300), false);
            Engine.Run(96f, 0.1f);
            first.Add(Played("VoiceOver").First(c => c == "Elf" || c == "Sleigh"));
            Object.Destroy(voiceOver.gameObject);
            Engine.Frame();
        }
        Assert.Equal(new[] { "Elf", "Sleigh" }, first.OrderBy(c => c));
    }

    // 4. face maker

    [Fact]
    public void FaceMakerTakesAPhotoWithTheFrontCameraDrawsOnItAndSavesItOnce() {
        using var world = new World();
        // The fake camera's frame colour, which the photo's pixels are compared with.
        WebCamTexture.FrameColor = Color.red;
        var app = World.StartApp(World.Scene("FaceGallery"));
        var canvas = MakeCanvas();
        var eraser = new Material(Shader.Find("Eraser"));
        var background = new Material(Shader.Find("Background"));
        var inks = MakeInks(new Material(Shader.Find("Pen")), eraser);
        var tabs = MakeTabs(canvas, BrushType.icing, BrushType.eraser);

        var face = Ui("Face", canvas, V(512, 450), V(600, 500));
        var hide = Add<HideButton>(face, ("_lineRecorder", inks.LineRecorder));
        var view = Ui("CameraView", canvas, V(512, 450), V(600, 500), false);
        var raw = view.AddComponent<RawImage>();
        // The camera image takes no raycasts, so it catches no pointer events.
        raw.raycastTarget = false;
        var webCam = view.AddComponent<WebCamUI>();
        webCam.TargetTexture = raw;
        var eraserGo = new GameObject("ResetEraser");
        eraserGo.SetActive(false);
        // These eraser and background materials are the ones later checked to share the photo
        // texture.
        var resetEraser = Add<ResetEraser>(eraserGo, ("RenderCam", OrthoCam("EraserCam")), ("Eraser", eraser),
            ("FullscreenBackground", background), ("Default", new Texture2D(8, 8)));

        var managerGo = new GameObject("ButtonManager");
        managerGo.SetActive(false);
        var manager = managerGo.AddComponent<ButtonManager>();
        // Each phase button is a FaceMakerButton at y 60, placed 150 pixels apart and pointing at
        // the shared manager.
        GameObject Button(string name, float x, ButtonPhase phase) {
            var go = Ui(name, canvas, new Vector2(x, 60f), V(100, 80));
            return Add<FaceMakerButton>(go, ("ButtonManager", manager), ("ButtonPhase", phase)).gameObject;
        }
        var start = Button("Start", 100f, ButtonPhase.Camera);
        var photo = Button("Photo", 250f, ButtonPhase.Photo);
        var back = Button("Back", 400f, ButtonPhase.Back);
        var switchButton = Button("Switch", 550f, ButtonPhase.Switch);
        var done = Ui("Done", canvas, V(700, 60), V(100, 80));
        var saveButton = Add<SaveButton>(done, ("_scene", "FaceGallery"));
        WireCapture(saveButton, canvas, GalleryType.FaceMaker);
        var switchCamera = Add<SwitchCamera>(Ui("SwitchCamera", canvas, V(850, 60), V(100, 80)), ("_webcam", webCam));
        foreach (var (field, value) in new (string, object)[] { ("_startButton", start), ("_photoButton", photo), ("_doneButton", done),
            ("_backButton", back), ("_switchCamera", switchButton), ("_webCam", webCam), ("_resetEraser", resetEraser), ("_hideButton", hide),
            ("_renderImage", managerGo.AddComponent<RenderImage>()), ("_backgroundCam", OrthoCam("BackgroundCam")) })
            Host.SetField(manager, field, value);
        // The manager's fields are all set before its object is activated.
        managerGo.SetActive(true);
        // Everything but the start button starts hidden.
        foreach (var hidden in new[] { photo, back, switchButton, done, view }) hidden.SetActive(false);
        Engine.Frame();

        // Start hides itself, shows photo, back and switch, and runs the front camera. The switch
        // button and the SwitchCamera component each move to the other camera.
        Click(start);
        Assert.Equal(new[] { false, true, true, true }, new[] { start, photo, back, switchButton }.Select(b => b.activeSelf));
        Assert.True(webCam.IsRunning);
        Assert.Equal("Front Camera", ((WebCamTexture)raw.texture).deviceName);
        Click(switchButton);
        Assert.Equal("Rear Camera", ((WebCamTexture)raw.texture).deviceName);
        Click(switchCamera.gameObject);
        Assert.Equal("Front Camera", ((WebCamTexture)raw.texture).deviceName);

        // The photo is a 640 by 480 still in the frame colour. The camera stops, photo and switch
        // hide, done appears, and eraser and background share a screen-sized texture.
        Click(photo);
        var shot = (Texture2D)raw.texture;
        Assert.Equal((640, 480), (shot.width, shot.height));
        Assert.Equal(Color.red, shot.GetPixel(3, 3));
        Assert.False(webCam.IsRunning);
        Assert.Equal(new[] { false, false, true }, new[] { photo, switchButton, done }.Select(b => b.activeSelf));
        Assert.Same(eraser.mainTexture, background.mainTexture);
        Assert.Equal((Screen.width, Screen.height), (eraser.mainTexture.width, eraser.mainTexture.height));

        // The first back returns to the live front camera and destroys the photo, which Unity's ==
        // reports as null. The second back stops the camera and shows the start button again.
        Click(back);
        Assert.True(webCam.IsRunning && webCam.IsFrontFacing && shot == null);
        Click(back);
        Assert.True(!webCam.IsRunning && !view.activeSelf && start.activeSelf);

        Click(start);
        Click(photo);
        Drag(V(400, 400), V(600, 500), 6);
        Mouse(V(600, 500), false);
        Click(tabs[1].gameObject);
        Drag(V(450, 350), V(550, 550), 6);
        Mouse(V(550, 550), false);
        Click(tabs[0].gameObject);
        // Newest stroke first: the eraser stroke drawn second is child 0, with the pen stroke
        // after it.
        var strokes = inks.transform.GetComponentsInChildren<InkBase>();
        Assert.Equal(new[] { "Eraser", "Pen" }, strokes.Select(s => s.GetComponent<MeshRenderer>().sharedMaterial.shader.name));
        Assert.All(strokes, s => Assert.True(s.GetComponent<MeshFilter>().sharedMesh.vertexCount > 0));

        // Two releases before the capture ends (the scene changes right after it): one save.
        var up = new PointerEventData(EventSystem.current);
        // Pointer-up events go straight to done, with no press, twice before any frame runs.
        ExecuteEvents.Execute(done, up, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.Execute(done, up, ExecuteEvents.pointerUpHandler);
        RunUntilScene("FaceGallery");
        var feed = app.Profiles.GetCurrentProfile().Feed.Single();
        Assert.True(feed.Type == GalleryType.FaceMaker && File.Exists(feed.ImageName));
        Assert.Equal((373, 320), (feed.ImageWidth, feed.ImageHeight));
    }

    // 5. webcam on a mesh

    [Fact]
    public void WebCamOnAMeshStartsTheRearCameraSwitchesTakesAPhotoOfItsSizeAndTheCameraButtonShootsThroughIt() {
        using var world = new World();
        // With 1280 by 720 frames, the quad's scale is (1280/720 * 1.5, 1.5, 1.5), about (2.667,
        // 1.5, 1.5), and the photo has the frame's size.
        WebCamTexture.FrameSize = V(1280, 720);
        WebCamTexture.FrameColor = Color.red;
        var canvas = MakeCanvas();
        var quad = new GameObject("WebCamQuad");
        quad.SetActive(false);
        var renderer = quad.AddComponent<MeshRenderer>();
        renderer.material = new Material(Shader.Find("Unlit/Texture"));
        // With auto start, the rear camera runs on the material after one frame.
        var webCam = Add<WebCam>(quad, ("_autoStart", true));
        Engine.Frame();

        var rear = (WebCamTexture)renderer.material.mainTexture;
        Assert.Equal("Rear Camera", rear.deviceName);
        Assert.Equal(new Vector3(1280f / 720f * 1.5f, 1.5f, 1.5f), quad.transform.localScale);
        // Switching stops the rear texture, starts the front one and makes the x scale negative.
        webCam.SwitchCamera();
        Assert.False(rear.isPlaying);
        Assert.Equal("Front Camera", ((WebCamTexture)renderer.material.mainTexture).deviceName);
        Assert.True(quad.transform.localScale.x < 0f);
        var photo = webCam.TakePhoto();
        Assert.Equal((1280, 720), (photo.width, photo.height));
        Assert.Equal(Color.red, photo.GetPixel(5, 5));

        var fullscreen = new Material(Shader.Find("Fullscreen"));
        var eraser = new Material(Shader.Find("Eraser"));
        var tabParent = new GameObject("Tabs");
        tabParent.SetActive(false);
        var doneButton = new GameObject("Done");
        doneButton.SetActive(false);
        var button = Ui("CameraButton", canvas, V(900, 100), V(120, 120));
        var camera = Add<CameraButton>(button);
        camera.renderImage = button.AddComponent<RenderImage>();
        camera.renderCam = OrthoCam("RenderCam");
        camera.webcam = webCam;
        camera.tabParent = tabParent;
        camera.doneButton = doneButton;
        camera.fullscreenWebcam = fullscreen;
        camera.eraserMaterial = eraser;
        // The front texture is kept so the test can check that the camera button stops it.
        var front = (WebCamTexture)renderer.material.mainTexture;

        // The click shoots through the camera button. The fullscreen and eraser materials share
        // the new still, the camera stops, the quad and the button hide, and the tabs and done
        // show.
        Click(button);

        Assert.IsType<Texture2D>(fullscreen.mainTexture);
        Assert.Same(fullscreen.mainTexture, eraser.mainTexture);
        Assert.True(!front.isPlaying && !quad.activeSelf && !button.activeSelf && tabParent.activeSelf && doneButton.activeSelf);
    }
}
