/*
 * Drives the handbook scene end to end through xUnit facts. Open registers scenes with the engine
 * and loads Handbook, whose scene callback calls Build to wire every page, tool and button and
 * keeps the result in the static _book. Tests then act through helpers: Press sends pointer
 * events, TurnTo turns pages with the next button, DrawLine feeds a mouse drag, and PutSticker
 * places stickers directly. They check the ink, the sticker parents, the saved HandbookData, files
 * and the profile feed. A scene reload builds a new scene, so code after GoTo("Handbook") reads
 * _book again rather than the earlier Book.
 */
using System.IO;
using System.Linq;
using Assets.Scripts.Device;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The good-kid handbook: drawing pages with tools and stickers, a photo, page turns, save and reload.</summary>
public class HandbookTests {
    /// <summary>What the Handbook scene holds, as the tests reach it.</summary>
    sealed class Book {
        /// <summary>
        /// Handles to objects made in Build. PageList[i] keeps its strokes under InkParents[i].
        /// Stickers is the shared layer that holds the stickers of the page on show; the tests
        /// expect a left page's stickers to move under that page.
        /// </summary>
        public PageManager Pages; public InkManager Ink; public Page[] PageList; public Transform[] InkParents;
        public RectTransform Stickers; public GameObject StickerPrefab; public AudioSource TabAudio, EraserAudio;
        public TabButton PenTab, EraserTab; public InkButton EraserInk; public WidthButton Width; public HoverColorButton Blue;
        public ResetButton Reset; public StickerButton StarButton; public NavigationButton Next; public SceneSelectHandbook Home;
        public WebCamPhoto Photo; public RawImage PhotoScreen; public Sprite TakeSprite;
    }

    /// <summary>
    /// Set by the Handbook scene callback registered in Open, so after each load of that scene it
    /// holds the newest build. Book references taken before a reload still point at the old scene.
    /// </summary>
    static Book _book;
    /// <summary>
    /// Opaque pure colours compared with the ink colour and the stroke vertex colours. Red is the
    /// pen tab's starting colour and Blue is the colour of the HoverColorButton's image.
    /// </summary>
    static readonly Color Red = new Color(1f, 0f, 0f, 1f), Blue = new Color(0f, 0f, 1f, 1f);

    /// <summary>
    /// SetParent with false keeps the local values. A size equal to default, Vector2.zero, leaves
    /// sizeDelta as the new RectTransform has it, so a zero size cannot be asked for.
    /// </summary>
    static GameObject Ui(string name, Transform parent, Vector2 size = default) {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        if (size != default) ((RectTransform)go.transform).sizeDelta = size;
        return go;
    }

    /// <summary>
    /// Reads fields as name, value pairs: index 0 names the field that gets index 1, index 2 names
    /// the field for index 3, and so on. Each pair goes through Host.SetField. An odd count makes
    /// fields[i + 1] run past the end and throw. The object's active state is left as it is, so in
    /// Build nothing starts until the root is activated.
    /// </summary>
    static T Add<T>(GameObject go, params object[] fields) where T : Component {
        var c = go.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2) Host.SetField(c, (string)fields[i], fields[i + 1]);
        return c;
    }

    static Sprite MakeSprite(string name) {
        // A blank 64 by 64 sprite with its pivot in the centre. The tests match sprites by name or
        // by reference, never by pixels.
        var s = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
        s.name = name;
        return s;
    }

    /// <summary>
    /// One channel at 44100 Hz with 44100 * 5 samples, so the clip lasts five seconds. That is long
    /// enough to still be playing when a test checks isPlaying.
    /// </summary>
    static AudioClip Clip(string name) { return AudioClip.Create(name, 44100 * 5, 1, 44100, false); }

    /// <summary>
    /// A page-turn object with a Mask child and an Image child, using one linear 0-to-1 curve for
    /// rotation, movement and width. AnimationTime is 0.5 s, which is why TurnTo and the tests run
    /// 0.6 s after a press before they expect the turn to be over.
    /// </summary>
    static PageAnimation Turn(string name, Transform parent) {
        var go = Ui(name, parent);
        Ui("Mask", go.transform).AddComponent<Mask>();
        var curve = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
        return Add<PageAnimation>(go, "AnimationTime", 0.5f, "_rotationCurve", curve, "_movementCurve", curve, "_widthCurve", curve,
            "_imageRect", (RectTransform)Ui("Image", go.transform).transform, "_endRotation", new Vector3(0, 90, 0), "_startWidth", 800f);
    }

    /// <summary>The Handbook scene: six pages (0 and 1 the cover and rules, 2-4 to draw on, 5 the end), tabs, stickers and a photo on page 3.</summary>
    static Book Build() {
        // This static flag belongs to the class, not the scene, so it could keep a value from an
        // earlier test or scene. It is cleared before anything is built.
        LineRecorder.isDragging = false;
        var b = new Book();
        var root = new GameObject("Canvas", typeof(RectTransform));
        // The root stays inactive while the scene is wired. Unity calls Awake and OnEnable for
        // components in an inactive hierarchy only when it becomes active, so every field set
        // below is in place before any component starts.
        root.SetActive(false);
        root.AddComponent<Canvas>();
        var R = root.transform;
        var bookGo = Ui("Book", R);
        b.Stickers = (RectTransform)Ui("Stickers", R, new Vector2(800, 600)).transform;
        b.PageList = new Page[6]; b.InkParents = new Transform[6];
        for (int i = 0; i < 6; i++) {
            b.InkParents[i] = new GameObject("Ink" + i).transform;
            b.InkParents[i].SetParent(R, false);
            var page = Ui("Page" + i, bookGo.transform, new Vector2(800, 600));
            // Only the cover is active at first, so the book opens on page 0 and TurnTo walks from
            // there.
            page.SetActive(i == 0);
            b.PageList[i] = Add<Page>(page);
            b.PageList[i].Inkparent = b.InkParents[i];
        }

        var prefab = new GameObject("Sticker", typeof(RectTransform));
        // The template is kept inactive so its own Sticker component never runs in the scene.
        prefab.SetActive(false);
        prefab.AddComponent<Image>(); prefab.AddComponent<Sticker>();
        b.StickerPrefab = Engine.AsPrefab(prefab);
        var star = MakeSprite("Star");

        var recorder = new GameObject("LineRecorder").AddComponent<LineRecorder>();
        recorder.transform.SetParent(R, false);
        var saver = bookGo.AddComponent<DataSaver>();
        saver.AutoSave = true;
        Host.SetField(saver, "_stickerParent", b.Stickers); Host.SetField(saver, "_stickerPrefab", b.StickerPrefab);
        // Saved stickers refer to this array by index: Star is 0 and Tree is 1. That is why the
        // page-turn test expects Texture 1 for a sticker named Tree, and why a reload shows the
        // Tree sprite again.
        Host.SetField(saver, "_stickerSprites", new[] { star, MakeSprite("Tree") });
        bookGo.AddComponent<DataSerializer>();
        // Each brush type is paired with a material whose name the tests read back from the stroke
        // renderers: Icing for the pen and Eraser for the eraser.
        b.Ink = Add<InkManager>(Ui("InkManager", R), "_lineRecorder", recorder, "_dataSaver", saver, "_inks", new[] {
            new InkManager.Ink { BrushType = BrushType.icing, Material = new Material((Shader)null) { name = "Icing" }, MeshProvider = ScriptableObject.CreateInstance<StripsMeshFactory>() },
            new InkManager.Ink { BrushType = BrushType.eraser, Material = new Material((Shader)null) { name = "Eraser" }, MeshProvider = ScriptableObject.CreateInstance<StripsMeshFactory>() } });

        var eraserGo = Ui("EraserSFX", R);
        b.EraserAudio = eraserGo.AddComponent<AudioSource>();
        b.EraserAudio.clip = Clip("Rub");
        var eraserSfx = eraserGo.AddComponent<EraserSFX>();
        var resetEraser = Add<ResetEraser>(Ui("ResetEraser", R), "RenderCam", Ui("RenderCam", R).AddComponent<Camera>(),
            "Eraser", new Material((Shader)null), "FullscreenBackground", new Material((Shader)null));
        // Page images are filed under the GoodKidhandbook gallery type, which the page-turn test
        // looks for in the profile feed.
        var screenshot = Add<SaveCreation>(Ui("Screenshot", R), "_photoCamera", Ui("PhotoCamera", R).AddComponent<Camera>(), "_galleryType", GalleryType.GoodKidhandbook);

        // The tabs show on the drawing pages only.
        var tabs = Ui("Tabs", R);
        tabs.SetActive(false);
        b.TabAudio = tabs.AddComponent<AudioSource>();
        // The clip names are what the sound test checks. Tool tabs should play Tool, colour
        // buttons Color and ink buttons Ink, and the width button the clip stored in _eraserSound,
        // which is named Width.
        Add<TabSounds>(tabs, "_toolSound", Clip("Tool"), "_eraserSound", Clip("Width"), "_colorSound", Clip("Color"), "_inkSound", Clip("Ink"));
        var penContent = Ui("PenTabContent", tabs.transform);
        b.PenTab = Ui("PenTab", tabs.transform).AddComponent<TabButton>();
        b.PenTab.gameObject.AddComponent<Image>();
        // The pen tab starts red at width 0.01. The first test expects Red as soon as the tab is
        // pressed and 0.03 on the tab after the width button, so the tab keeps the last width
        // chosen.
        b.PenTab.brushType = BrushType.icing; b.PenTab.setColor = true; b.PenTab.color = Red; b.PenTab.Width = 0.01f; b.PenTab.tab = penContent.transform;
        b.EraserTab = Ui("EraserTab", tabs.transform).AddComponent<TabButton>();
        b.EraserTab.gameObject.AddComponent<Image>();
        // The eraser tab sets no colour and draws at 0.05, the width the first test reads back
        // from the eraser stroke's uv2.
        b.EraserTab.brushType = BrushType.eraser; b.EraserTab.Width = 0.05f; b.EraserTab.tab = Ui("EraserTabContent", tabs.transform).transform;
        // The pen tab is current from the start. The eraser sound is handed to the manager; the
        // sound test expects a tab change during a touch to stop the rub sound.
        Add<TabManager>(tabs, "currentTab", b.PenTab, "_eraserSound", eraserSfx);
        // Both buttons sit inside the pen tab's content. Pressing the eraser ink is expected to
        // make the pen tab's brush type eraser, and the width button to set 0.03.
        b.EraserInk = Add<InkButton>(Ui("EraserInk", penContent.transform), "_brushType", BrushType.eraser);
        b.Width = Add<WidthButton>(Ui("Width", penContent.transform), "_width", 0.03f);
        var blue = Ui("Blue", penContent.transform);
        blue.AddComponent<Image>().color = Blue;
        b.Blue = blue.AddComponent<HoverColorButton>();
        var list = Ui("StickerList", penContent.transform);
        list.AddComponent<ScrollRect>();
        var starButton = Ui("StarButton", list.transform);
        starButton.transform.localPosition = new Vector3(-400, 200, 0);
        Ui("Icon", starButton.transform).AddComponent<Image>().sprite = star;
        b.StarButton = starButton.AddComponent<StickerButton>();
        // Stickers from this button land in the shared layer and come from the same prefab the
        // saver uses when it rebuilds stickers.
        b.StarButton.stickerParent = b.Stickers; b.StarButton.stickerPrefab = b.StickerPrefab;

        var next = Ui("Next", R); var back = Ui("Back", R); var done = Ui("Done", R); var home = Ui("Home", R);
        // The next button starts with no page manager because the manager needs the buttons first;
        // its field is filled once the PageManager exists. TurnTo changes Direction to go both
        // ways, so no test presses the back button.
        b.Next = Add<NavigationButton>(next, "Direction", 1, "_pageManager", null);
        Add<NavigationButton>(back, "Direction", -1);
        b.Reset = Ui("Reset", R).AddComponent<ResetButton>();
        b.Reset.stickerParent = b.Stickers;

        // The photo page.
        var photoPage = b.PageList[3].transform;
        // The photo screen is a child of page 3, so it is inactive in the hierarchy until that
        // page is shown.
        b.PhotoScreen = Ui("PhotoScreen", photoPage, new Vector2(400, 300)).AddComponent<RawImage>();
        var switchCamera = Ui("SwitchCamera", photoPage);
        switchCamera.SetActive(false);
        var photoButton = Ui("PhotoButton", photoPage);
        photoButton.AddComponent<Image>();
        b.TakeSprite = MakeSprite("TakePhoto");

        // Created after all its parts, because each field refers to an object made above.
        b.Pages = Add<PageManager>(bookGo, "_pages", b.PageList, "_stickerParent", b.Stickers, "_resetEraser", resetEraser, "_canvasUI", R,
            "_tabParent", tabs, "_nextButton", next, "_backButton", back, "_doneButton", done, "_inkManager", b.Ink,
            "_tabManager", tabs.GetComponent<TabManager>(), "_animationNext", Turn("TurnNext", R), "_animationBack", Turn("TurnBack", R),
            "_screenshotSaver", screenshot);
        // The order matters: both navigation buttons get the manager only now that it exists, and
        // still before the root wakes them.
        Host.SetField(b.Next, "_pageManager", b.Pages);
        Host.SetField(back.GetComponent<NavigationButton>(), "_pageManager", b.Pages);
        b.Home = Add<SceneSelectHandbook>(home, "_scene", "Menu", "_pageManager", b.Pages);
        b.Photo = Add<WebCamPhoto>(photoButton, "_pageManager", b.Pages, "_webCam", Ui("WebCam", photoPage).AddComponent<WebCamUI>(),
            "_webCamScreen", b.PhotoScreen, "_defaultSprite", MakeSprite("Camera"), "_takePhotoSprite", b.TakeSprite,
            "_switchCameraButton", switchCamera, "_resetEraser", resetEraser, "_dataSaver", saver);
        // Activating the root starts every component at once, each with all its fields set.
        root.SetActive(true);
        return b;
    }

    /// <summary>Starts the program on the Handbook scene, as the town map would open it.</summary>
    static Book Open() {
        var prefab = Host.MakeAppControllerPrefab();
        Engine.RegisterScene("Transition", () => { Host.MakeLoader(prefab); Host.MakeTransitionScene(); });
        Engine.RegisterScene("Menu", () => Host.MakeLoader(prefab));
        // Each scene builds a loader from the same prefab. Only Handbook also builds the book,
        // storing it in _book for the tests to read after a load.
        Engine.RegisterScene("Handbook", () => { Host.MakeLoader(prefab); _book = Build(); });
        Engine.LoadFirstScene("Handbook");
        // One frame after loading lets the scene's components start before the Book is returned.
        Engine.Frame();
        return _book;
    }

    static void GoTo(string scene) {
        AppController.Instance.LoadScene(scene);
        // Waits up to 100 frames for the requested scene, then runs one more frame so the new
        // scene's objects have started. If the load never happens, the loop just stops and the
        // caller's asserts fail instead.
        for (int i = 0; i < 100 && Application.loadedLevelName != scene; i++) Engine.Frame();
        Engine.Frame();
    }

    static void Press(Component button) {
        // A click is sent as down, up and click straight to the button, with no raycast, reusing
        // one event data for all three calls.
        var e = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(button.gameObject, e, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(button.gameObject, e, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.Execute(button.gameObject, e, ExecuteEvents.pointerClickHandler);
    }

    static void TurnTo(Book b, int page) {
        // Turns one page per press toward the target, with at most six presses. Each turn runs 0.6
        // s, past the 0.5 s animation. For example, going from page 3 to 0 takes three presses
        // with Direction -1. Direction keeps the last value set here.
        for (int i = 0; i < 6 && b.Pages.CurrentPage != page; i++) {
            b.Next.Direction = page > b.Pages.CurrentPage ? 1 : -1;
            Press(b.Next);
            Engine.Run(0.6f);
        }
    }

    static Transform PutSticker(Book b, string name, Vector3 at) {
        // Puts a sticker straight into the shared layer, without the sticker button or a drag, at
        // a local position the tests compare again after a save or reload.
        var sticker = Object.Instantiate(b.StickerPrefab).transform;
        sticker.SetParent(b.Stickers, false);
        sticker.name = name;
        sticker.localPosition = at;
        return sticker;
    }

    /// <summary>
    /// Reads the saver's private _handbookData so the tests can see what was stored for each page.
    /// </summary>
    static HandbookData Data(Book b) { return (HandbookData)World.Get(b.Pages.GetComponent<DataSaver>(), "_handbookData"); }

    /// <summary>
    /// A horizontal drag at the given height from x 300 through 400 to 500, done through
    /// DrawingTests.Drag.
    /// </summary>
    static void DrawLine(float y) { DrawingTests.Drag(new Vector2(300, y), new Vector2(400, y), new Vector2(500, y)); }

    [Fact]
    public void TabsAndButtonsSetTheInkAFingerDrawsOnThePageAndResetClearsIt() {
        using var world = new World();
        var b = Open();
        // Page 2 is the first drawing page, where the tabs are shown.
        TurnTo(b, 2);

        Press(b.EraserTab);
        DrawLine(300);
        Press(b.PenTab);
        Assert.Equal(Red, b.Ink.Color);
        Press(b.Blue);
        Press(b.Width);
        DrawLine(400);
        // Strokes are direct children of the ink manager. The asserted order, Icing before Eraser,
        // puts the newer pen stroke first.
        var strokes = b.Ink.transform.Cast<Transform>().ToList();
        Assert.Equal(new[] { "Icing", "Eraser" }, strokes.Select(s => s.GetComponent<MeshRenderer>().sharedMaterial.name));
        var pen = strokes[0].GetComponent<MeshFilter>().sharedMesh;
        // Every vertex a triangle uses must be blue, so the colour picked after the tab press
        // reaches the whole mesh.
        Assert.All(pen.triangles.Distinct(), i => Assert.Equal((Color32)Blue, pen.colors32[i]));
        // Stroke width is read as the longest uv2 vector, to four decimals: 0.03 for the pen after
        // the width button, 0.05 for the eraser from its tab.
        Assert.Equal(0.03f, pen.uv2.Max(n => n.magnitude), 4);
        Assert.Equal(0.05f, strokes[1].GetComponent<MeshFilter>().sharedMesh.uv2.Max(n => n.magnitude), 4);
        Assert.Equal(0.03f, b.PenTab.Width);

        // The eraser ink changes the current pen tab's brush, so the next stroke uses the Eraser
        // material and becomes child 0.
        Press(b.EraserInk);
        Assert.Equal(BrushType.eraser, b.PenTab.brushType);
        DrawLine(500);
        Assert.Equal("Eraser", b.Ink.transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial.name);

        PutSticker(b, "Star", new Vector3(10, 10, 0));
        // Reset is pressed with a stroke and a sticker present. One frame lets the destroyed
        // objects go before the child counts are read.
        Press(b.Reset);
        Engine.Frame();
        Assert.Equal(0, b.Ink.transform.childCount);
        Assert.Equal(0, b.Stickers.childCount);
        // Nothing of the cleared page is stored when it is left.
        TurnTo(b, 3);
        Assert.Empty(Data(b).PageData[2].Brushes);
        Assert.Empty(Data(b).PageData[2].Stickers);
        // The page's own ink parent gets nothing either, because there was no stroke left to move
        // there.
        Assert.Equal(0, b.InkParents[2].childCount);
    }

    /// <summary>The finger (the mouse, as a touch screen reports it) goes down on the sticker's button in the list.</summary>
    static void PickSticker(Book b) {
        Engine.SetMouse(new Vector3(112, 584), true);
        ExecuteEvents.Execute(b.StarButton.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
        Engine.Run(0.15f);
    }

    [Fact]
    public void APickedStickerFollowsTheFingerStaysWhereLetGoAndTheEraserRemovesIt() {
        using var world = new World();
        var b = Open();
        TurnTo(b, 2);

        PickSticker(b);
        // Picking makes exactly one Sticker in the scene, named after the chosen sprite.
        var sticker = Object.FindObjectsOfType<Sticker>().Single().transform;
        Assert.Equal("Star", sticker.name);
        // While the finger is held, the sticker's world position follows the mouse exactly on each
        // frame.
        foreach (var x in new[] { 300f, 450f, 600f }) {
            Engine.SetMouse(new Vector3(x, 400), true);
            Engine.Frame();
            Assert.Equal(new Vector3(x, 400, 0), sticker.position);
        }
        // On release the sticker goes into the shared layer, and the drawing drag flag is left
        // false.
        Engine.SetMouse(new Vector3(600, 400), false);
        Engine.Frame();
        Assert.Same(b.Stickers, sticker.parent);
        Assert.Equal(new Vector3(88, 16, 0), sticker.localPosition);
        Assert.False(LineRecorder.isDragging);

        // Let go outside the page on the right, a sticker is thrown away.
        PickSticker(b);
        Engine.SetMouse(new Vector3(1000, 400), true);
        Engine.Frame();
        Engine.SetMouse(new Vector3(1000, 400), false);
        // Two frames after the release let the thrown-away sticker be destroyed, leaving only the
        // first one.
        Engine.Frame(); Engine.Frame();
        Assert.Single(Object.FindObjectsOfType<Sticker>());

        // With the eraser tab current, a pointer down on a sticker removes it.
        Press(b.EraserTab);
        ExecuteEvents.Execute(sticker.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
        Engine.Frame();
        Assert.Empty(Object.FindObjectsOfType<Sticker>());
    }

    [Fact]
    public void TurningAPageSavesItAnimatesAndShowsOnlyTheNewPagesStrokesAndStickers() {
        using var world = new World();
        var b = Open();
        TurnTo(b, 2);
        DrawLine(300);
        var stroke = b.Ink.transform.GetChild(0);
        var sticker = PutSticker(b, "Tree", new Vector3(50, 60, 0));

        // No time runs after this press, so the checks below see the state in the middle of the
        // turn.
        Press(b.Next);
        Assert.Equal(3, b.Pages.CurrentPage);
        // Leaving page 2 moves its stroke to that page's ink parent and its sticker under the
        // page. Both are also recorded in the page's data.
        Assert.Same(b.InkParents[2], stroke.parent);
        Assert.Same(b.PageList[2].transform, sticker.parent);
        Assert.Equal(new[] { sticker }, b.PageList[2].Stickers);
        var data = Data(b).PageData[2];
        // Texture 1 is the index of Tree in the saver's sprite array.
        Assert.Equal(1, data.Stickers.Single().Texture);
        Assert.True(data.Brushes.Single().SegmentData.Single().pointData.Count > 10);
        // During the turn, the incoming page sits under the animation's Mask and is held in place.
        var turning = b.PageList[3].transform;
        Assert.Equal("Mask", turning.parent.name);
        Assert.NotNull(turning.GetComponent<HoldInPlace>());

        // After 0.6 s the turn is over. The page is back under the book, its HoldInPlace is gone,
        // and the old page and its stroke are inactive.
        Engine.Run(0.6f);
        Assert.Same(b.Pages.transform, turning.parent);
        // Unity's == reports a destroyed component as null, which Assert.Null would not detect, so
        // the removal is tested this way.
        Assert.True(turning.GetComponent<HoldInPlace>() == null);
        Assert.False(b.PageList[2].gameObject.activeSelf);
        Assert.False(stroke.gameObject.activeSelf);
        // Page images are named by gallery type and page index in the current profile's folder, so
        // page 2 gives GoodKidhandbook2.png.
        var image = Path.Combine(world.DataPath, "Profile1", "GoodKidhandbook2.png");
        Assert.True(File.Exists(image));
        Assert.Contains(AppController.Instance.Profiles.GetCurrentProfile().Feed, f => f.ImageName == image && f.Type == GalleryType.GoodKidhandbook);

        // Coming back to page 2 shows its stroke again and returns its sticker to the shared layer
        // at the same local position.
        TurnTo(b, 2);
        Assert.True(stroke.gameObject.activeSelf);
        Assert.Same(b.Stickers, sticker.parent);
        Assert.Equal(new Vector3(50, 60, 0), sticker.localPosition);
        // The cover and rules pages are templates: leaving them saves nothing.
        TurnTo(b, 0);
        // Walking back over pages 1 and 0 must leave the feed at two entries.
        Assert.Equal(2, AppController.Instance.Profiles.GetCurrentProfile().Feed.Count);
        // A button of direction 0 turns nothing and blocks no later turn.
        b.Next.Direction = 0;
        Press(b.Next);
        // TurnTo sets Direction back to 1, so the turn from 0 to 1 still works after the
        // zero-direction press.
        TurnTo(b, 1);
        Assert.Equal(1, b.Pages.CurrentPage);
    }

    [Fact]
    public void LeavingTheHandbookSavesItAndOpeningItAgainRebuildsThePagesOfThatProfileOnly() {
        using var world = new World();
        var b = Open();
        TurnTo(b, 2);
        DrawLine(300);
        var drawn = b.Ink.transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh.vertices;
        PutSticker(b, "Tree", new Vector3(50, 60, 0));

        // Home goes through the page manager, and the saved handbook.dat must be in the profile's
        // folder once the menu has loaded.
        Press(b.Home);
        GoTo("Menu");
        Assert.True(File.Exists(Path.Combine(world.DataPath, "Profile1", "handbook.dat")));

        // The reload builds a new scene, so the fresh Book is read from _book.
        GoTo("Handbook");
        b = _book;
        // The stroke is rebuilt under page 2's ink parent but stays inactive, since the book opens
        // on the cover. Its vertices equal the ones drawn.
        var stroke = b.InkParents[2].Cast<Transform>().Single();
        Assert.False(stroke.gameObject.activeSelf);
        Assert.Equal(drawn, stroke.GetComponent<MeshFilter>().sharedMesh.vertices);
        Assert.Equal("Tree", b.PageList[2].Stickers.Single().name);
        // Showing page 2 activates the stroke and brings the sticker into the shared layer with
        // its sprite looked up in the saver's array.
        TurnTo(b, 2);
        Assert.True(stroke.gameObject.activeSelf);
        var sticker = b.Stickers.Cast<Transform>().Single();
        Assert.Equal(new Vector3(50, 60, 0), sticker.localPosition);
        Assert.Equal("Tree", sticker.GetComponent<Image>().sprite.name);

        GoTo("Menu");
        // Another profile loads an empty book: no strokes on any page and no stickers.
        AppController.Instance.Profiles.UseProfile(2);
        GoTo("Handbook");
        Assert.All(_book.InkParents, p => Assert.Equal(0, p.childCount));
        Assert.All(_book.PageList, p => Assert.Empty(p.Stickers));
    }

    [Fact]
    public void ThePhotoButtonStartsTheFrontCameraThenTakesShowsAndSavesAPhotoThatComesBackAfterAReload() {
        using var world = new World();
        var b = Open();
        TurnTo(b, 3);
        // Half a second lets the turn end. With no photo yet, the screen is fully transparent.
        Engine.Run(0.5f);
        Assert.Equal(0f, b.PhotoScreen.color.a);

        // The first press starts the front camera live on the screen and swaps the button to the
        // take-photo sprite.
        Press(b.Photo);
        var live = Assert.IsType<WebCamTexture>(b.PhotoScreen.texture);
        Assert.True(live.isPlaying);
        Assert.Equal("Front Camera", live.deviceName);
        Assert.Same(b.TakeSprite, b.Photo.GetComponent<Image>().sprite);

        // The second press takes the photo. The screen gets a still texture in the frame colour,
        // the camera stops and the button drops the take sprite.
        Press(b.Photo);
        Engine.Frame();
        var photo = Assert.IsType<Texture2D>(b.PhotoScreen.texture);
        Assert.Equal((Color32)WebCamTexture.FrameColor, (Color32)photo.GetPixel(5, 5));
        Assert.False(live.isPlaying);
        Assert.NotSame(b.TakeSprite, b.Photo.GetComponent<Image>().sprite);
        // The x scale is negative, so the image is flipped, and its size follows the frame aspect:
        // 640 by 480 frames give -640/480, about -1.333.
        Assert.Equal(-640f / 480f, b.PhotoScreen.transform.localScale.x, 4);
        Assert.True(File.Exists(Path.Combine(world.DataPath, "Profile1", "GoodKidhandbook3.png")));

        // After leaving and reopening, page 3 shows the saved photo as a 640-wide texture, tinted
        // white, with the same flipped scale.
        Press(b.Home);
        GoTo("Menu");
        GoTo("Handbook");
        TurnTo(_book, 3);
        Engine.Run(0.5f);
        var shown = Assert.IsType<Texture2D>(_book.PhotoScreen.texture);
        Assert.Equal(640, shown.width);
        Assert.Equal((Color32)WebCamTexture.FrameColor, (Color32)shown.GetPixel(5, 5));
        Assert.Equal(Color.white, _book.PhotoScreen.color);
        Assert.Equal(-640f / 480f, _book.PhotoScreen.transform.localScale.x, 4);
        // A photo replaced on the screen, by a reload or the preview, is freed.
        TurnTo(_book, 4); TurnTo(_book, 3);
        Engine.Run(0.5f);
        // Leaving and returning loads the photo again, so the texture shown before must be
        // destroyed, which Unity's == reports as null. Starting the preview frees the loaded one
        // the same way.
        Assert.True(shown == null);
        shown = (Texture2D)_book.PhotoScreen.texture;
        Press(_book.Photo);
        Engine.Frame();
        Assert.True(shown == null);
    }

    [Fact]
    public void TheTutorialRunsEachTimeItIsEnabledAndTheToolsPlayTheirSounds() {
        using var world = new World();
        var go = new GameObject("Tutorial");
        go.SetActive(false);
        var writer = new GameObject("WishWriter");
        writer.AddComponent<CanvasGroup>();
        writer.SetActive(false);
        var positions = new[] { 0f, 100f, 200f }.Select(x => { var t = new GameObject("P").transform; t.localPosition = new Vector3(x, 0, 0); return t; }).ToArray();
        // Three points at x 0, 100 and 200 with a linear curve. The writer is expected at the
        // first point after 1.1 s and somewhere toward the others one second later.
        Add<HandbookTutorial>(go, "_positions", positions, "_wishWriter", writer.transform, "_animationCurve", new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f)));
        // Two runs check that each enable starts the tutorial over.
        for (int run = 0; run < 2; run++) {
            go.SetActive(true);
            Engine.Run(1.1f);
            Assert.True(writer.activeSelf);
            Assert.Equal(0f, writer.transform.localPosition.x);
            Engine.Run(1.0f);
            Assert.InRange(writer.transform.localPosition.x, 1f, 200f);
            // A touch ends it.
            Engine.SetTouches(new Touch(0, Vector2.zero, TouchPhase.Began));
            Engine.Frame();
            Engine.SetTouches();
            Assert.False(go.activeSelf);
        }

        // The same test then opens the handbook to check the tool sounds.
        var b = Open();
        TurnTo(b, 2);
        Press(b.EraserTab);
        Assert.Equal("Tool", b.TabAudio.clip.name);
        Assert.True(b.TabAudio.isPlaying);
        // With the eraser tab, a touch on the page plays the rub sound and lifting the finger
        // stops it.
        Engine.SetTouches(new Touch(0, new Vector2(300, 300), TouchPhase.Began));
        Engine.Frame();
        Assert.True(b.EraserAudio.isPlaying);
        Engine.SetTouches(new Touch(0, new Vector2(300, 300), TouchPhase.Ended));
        Engine.Frame();
        Assert.False(b.EraserAudio.isPlaying);
        // Changing to the pen tab while a touch is held also stops the rub sound.
        Engine.SetTouches(new Touch(0, new Vector2(300, 300), TouchPhase.Began));
        Engine.Frame();
        Press(b.PenTab);
        Assert.False(b.EraserAudio.isPlaying);
        Engine.SetTouches();

        // Each kind of button leaves its own clip on the tab audio source.
        Press(b.Blue);
        Assert.Equal("Color", b.TabAudio.clip.name);
        Press(b.EraserInk);
        Assert.Equal("Ink", b.TabAudio.clip.name);
        Press(b.Width);
        Assert.Equal("Width", b.TabAudio.clip.name);
    }
}
