/*
 * Builds a cookie maker scene in code, then drives it with simulated frames, mouse presses and
 * touches, and checks how its components respond. The nested Scene class creates most objects
 * inactive, sets their fields and only then activates them, so each component starts with its
 * references in place. It then runs ten frames before any test reads from it. Each test opens a
 * World with using, so the world is disposed when the test ends. Tests read results back from
 * components, materials, meshes and audio sources. Inactive and UI are the shared helpers for
 * hidden objects and for positioned rect transforms.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The cookie maker: cookie shapes, icing, eraser, cutter, stickers, restart, menus and tutorial.</summary>
public class CookieMakerTests {
    /// <summary>The objects of the cookie maker scene, wired as the scene does.</summary>
    private class Scene {
        /// <summary>
        /// Handles the tests read or drive; the constructor sets every one of them.
        /// </summary>
        public CookieMaker Maker;
        public InkManager Ink;
        public Material EraserMaterial;
        public AudioSource EraserLoop;
        public ToggleGroup Colours;
        public Toggle Icing, Eraser, Items, Cutter;
        public Button ItemButton;
        public RectTransform Stickers, StickerButton;
        public CookieSelector Selector;
        public SpriteRenderer[] Cookies;
        public Texture2D[] Textures, Masks;
        public Transform Hover;

        public Scene() {
            LineRecorder.isDragging = false; // a static, false at program start
            // Sound effect 0 is the eraser's loop; SFXManager starts first, as it hooks up the sounds.
            var sfx = Inactive("SFX").AddComponent<SFXManager>();
            // A single sound event whose one clip lasts one second: 44100 mono samples at 44100
            // Hz.
            sfx.SoundEffectEvents = new[] { new SFX { EventClips = new[] { AudioClip.Create("Erase", 44100, 1, 44100, false) } } };
            sfx.gameObject.SetActive(true);

            // The canvas root has no parent, so UI only sets its 100 x 100 size and leaves its
            // position alone.
            var canvas = UI("Canvas", null, Vector2.zero, new Vector2(100, 100)).gameObject.AddComponent<Canvas>();
            // An EventSystem with a standalone input module lets the simulated mouse reach the UI
            // components.
            var es = new GameObject("EventSystem");
            es.AddComponent<EventSystem>();
            es.AddComponent<StandaloneInputModule>();

            var recorder = new GameObject("LineRecorder").AddComponent<LineRecorder>();
            EraserMaterial = new Material(Shader.Find("Eraser"));
            var inkGo = Inactive("InkManager");
            Ink = inkGo.AddComponent<InkManager>();
            // Private fields are written through Host.SetField while the object is still inactive,
            // so they are set before it is activated below.
            Host.SetField(Ink, "_lineRecorder", recorder);
            // One ink per brush type. The eraser ink uses EraserMaterial, the same instance later
            // handed to EraserTextureSetter, so the tests can read the eraser's shader properties
            // from it.
            Host.SetField(Ink, "_inks", new[] {
                new InkManager.Ink { BrushType = BrushType.icing, Material = new Material(Shader.Find("Icing")), MeshProvider = ScriptableObject.CreateInstance<StripsMeshFactory>() },
                new InkManager.Ink { BrushType = BrushType.eraser, Material = EraserMaterial, MeshProvider = ScriptableObject.CreateInstance<StripsMeshFactory>() },
            });
            inkGo.SetActive(true);

            // Colour toggles under a HoverManager; the first (red, 25 %) starts selected.
            var hoverPrefab = Inactive("Hover");
            UI("Frame", hoverPrefab.transform, Vector2.zero, new Vector2(10, 10)).gameObject.AddComponent<Image>();
            // The Image on the prefab's Frame child is what the icing test later finds under the
            // highlight and expects to be blue.
            Engine.AsPrefab(hoverPrefab);
            var palette = Inactive("Palette");
            palette.transform.SetParent(canvas.transform, false);
            var hovers = palette.AddComponent<HoverManager>();
            hovers.startPos = palette.transform;
            hovers.hoverPrefab = hoverPrefab;
            Colours = palette.AddComponent<ToggleGroup>();
            palette.SetActive(true);
            // Each tuple is a colour and a brush size: index 0 is red with 25, index 1 is blue
            // with 40. The toggles sit at x 900, 100 units apart vertically.
            var colourToggles = new[] { (Color.red, 25), (Color.blue, 40) }.Select((c, i) => {
                var go = UI("Colour" + i, palette.transform, new Vector2(900, 100 + 100 * i), new Vector2(80, 80)).gameObject;
                go.AddComponent<Image>().color = c.Item1;
                var button = go.AddComponent<ColorButton>();
                button.Color = c.Item1;
                button.Brushsize = c.Item2;
                // _startSelected and isOn both mark only the first button, so the
                // CookieColorButton and the toggle group agree about which colour is chosen.
                Host.SetField(go.AddComponent<CookieColorButton>(), "_startSelected", i == 0);
                var t = go.AddComponent<Toggle>();
                t.isOn = i == 0;
                t.group = Colours;
                return t;
            }).ToList();
            var selectorGo = Inactive("ColorSelector");
            var colorSelector = selectorGo.AddComponent<ColorSelector>();
            colorSelector.Toggle = Colours;
            selectorGo.SetActive(true);

            var itemMenu = UI("ItemSubMenu", canvas.transform, new Vector2(100, 400), new Vector2(200, 700)).gameObject;
            itemMenu.AddComponent<ItemSubMenuManager>();
            ItemButton = UI("ItemButton", itemMenu.transform, new Vector2(100, 700), new Vector2(50, 50)).gameObject.AddComponent<Button>();
            Stickers = UI("Stickers", canvas.transform, new Vector2(600, 384), new Vector2(800, 700));
            var list = UI("StickerList", itemMenu.transform, new Vector2(100, 400), new Vector2(200, 700));
            var scroll = list.gameObject.AddComponent<ScrollRect>();
            scroll.horizontal = false;
            // The scroll content is the list's first child, which is where list.GetChild(0) places
            // the sticker button below.
            scroll.content = UI("Content", list, new Vector2(100, 400), new Vector2(200, 700));

            var cutterGroup = new GameObject("Tools").AddComponent<ToggleGroup>();
            // Cutter is created before the maker because the maker takes it as CutterToggle. The
            // other tools are added later to the same group, so they all share one toggle group.
            Cutter = Tool("Cutter", cutterGroup, false);

            var makerGo = Inactive("CookieMaker");
            Maker = makerGo.AddComponent<CookieMaker>();
            Maker.InkManager = Ink;
            Maker.LineRecord = recorder;
            Maker.BrushType = BrushType.icing;
            Maker.ColorSelector = colorSelector;
            Maker.ItemSubMenu = itemMenu.GetComponent<ItemSubMenuManager>();
            Maker.CutterToggle = Cutter;
            Maker.StickerParent = Stickers;
            // The maker is activated with all its references set, before the sticker controller
            // and the tool listeners that call into it are created.
            makerGo.SetActive(true);

            // A sticker in the list: its icon is the sticker's sprite.
            var stickerPrefab = UI("Sticker", null, Vector2.zero, new Vector2(10, 10)).gameObject;
            stickerPrefab.SetActive(false);
            stickerPrefab.AddComponent<Image>();
            stickerPrefab.AddComponent<CookieSticker>();
            Engine.AsPrefab(stickerPrefab);
            // The sticker button sits inside the scroll content at (100, 300); PickSticker presses
            // at this position.
            StickerButton = UI("StarButton", list.GetChild(0), new Vector2(100, 300), new Vector2(100, 100));
            StickerButton.gameObject.SetActive(false);
            StickerButton.gameObject.AddComponent<Image>();
            // The Icon child's sprite is named Star, and the sticker test expects the placed
            // sticker to carry that same name.
            var star = Sprite.Create(new Texture2D(60, 60), new Rect(0, 0, 60, 60), new Vector2(0.5f, 0.5f), 100f);
            star.name = "Star";
            UI("Icon", StickerButton, new Vector2(100, 300), new Vector2(80, 80)).gameObject.AddComponent<Image>().sprite = star;
            // The controller is added while its object is inactive and is activated only after its
            // maker, parent and prefab are set.
            var controller = StickerButton.gameObject.AddComponent<StickerController>();
            controller.CookieMaker = Maker;
            controller.StickerParent = Stickers;
            controller.StickerPrefab = stickerPrefab;
            StickerButton.gameObject.SetActive(true);

            // The tool toggles tell the maker their state, then switch its mode.
            Icing = Tool("Icing", cutterGroup, true);
            Eraser = Tool("Eraser", cutterGroup, false);
            Items = Tool("Items", cutterGroup, false);
            // Each listener sets ToggleValue before calling the mode method, so the maker knows
            // whether the toggle went on or off. The group also fires the previous tool's listener
            // with false when another tool turns on.
            Icing.onValueChanged.AddListener(on => { Maker.ToggleValue = on; Maker.ActivateDrawMode((int)BrushType.icing); });
            Eraser.onValueChanged.AddListener(on => { Maker.ToggleValue = on; Maker.ActivateDrawMode((int)BrushType.eraser); });
            Items.onValueChanged.AddListener(on => { Maker.ToggleValue = on; Maker.ActivateItemMode(); });
            Cutter.onValueChanged.AddListener(on => { Maker.ToggleValue = on; Maker.ActivateCutterMode(); });
            // Any colour toggle change, whether on or off, calls OnChangeColor.
            foreach (var t in colourToggles) t.onValueChanged.AddListener(on => Maker.OnChangeColor());

            // Two cookie shapes of different sizes on the icing surface.
            Textures = new[] { new Texture2D(4, 4), new Texture2D(4, 4) };
            Masks = new[] { new Texture2D(4, 4), new Texture2D(4, 4) };
            var surface = Inactive("Cookie");
            surface.AddComponent<SpriteRenderer>();
            // Shape 0 is 200 pixels square at (0, 0, 5), and shape 1 is 300 pixels square at (1,
            // 2, 5). At 100 pixels per unit, these are 2 and 3 units wide.
            Cookies = new[] { (200, new Vector3(0, 0, 5)), (300, new Vector3(1, 2, 5)) }.Select((c, i) => {
                var go = new GameObject("Shape" + i);
                go.transform.SetParent(surface.transform, false);
                go.transform.localPosition = c.Item2;
                var r = go.AddComponent<SpriteRenderer>();
                r.sprite = Sprite.Create(new Texture2D(c.Item1, c.Item1), new Rect(0, 0, c.Item1, c.Item1), new Vector2(0.5f, 0.5f), 100f);
                // Every shape starts inactive. The first test still expects shape 0 to be showing
                // once setup is done.
                go.SetActive(false);
                return r;
            }).ToArray();
            var eraserSetter = surface.AddComponent<EraserTextureSetter>();
            Host.SetField(eraserSetter, "_eraserMaterial", EraserMaterial);
            Selector = surface.AddComponent<CookieSelector>();
            Selector.Cookies = Cookies;
            Selector.CookiesTextures = Textures;
            Selector.CookiesMasks = Masks;
            Selector.CookieMaker = Maker;
            Selector.Eraser = eraserSetter;
            surface.SetActive(true);

            // Ten frames let every activated component run its start-up and its first updates
            // before the fields below are read.
            World.Frames(10);
            // The loop source is read after the frames, once SFXManager has set up its events.
            EraserLoop = sfx.SoundEffectEvents[0].CurrentEventSource;
            // World.Get reads HoverManager's hover field: the highlight object whose parent and
            // colour the tests follow.
            Hover = ((GameObject)World.Get(hovers, "hover")).transform;
        }

        /// <summary>
        /// A bare tool toggle in the given group; it has no graphic, and no listeners until the
        /// constructor adds them.
        /// </summary>
        private static Toggle Tool(string name, ToggleGroup group, bool on) {
            var t = new GameObject(name).AddComponent<Toggle>();
            t.isOn = on;
            t.group = group;
            return t;
        }

        /// <summary>The strokes the ink manager holds, newest first.</summary>
        public InkBase[] Strokes { get { return Ink.GetComponentsInChildren<InkBase>(); } }

        /// <summary>Item mode, then a tap on the sticker in the list; the sticker has landed.</summary>
        public CookieSticker PickSticker() {
            // Turning Items on fires its listener and puts the maker into item mode; the ten
            // frames let that settle before the press.
            Items.isOn = true;
            World.Frames(10);
            Engine.SetMouse(StickerButton.position, true);
            World.Frames(10);
            Engine.SetMouse(StickerButton.position, false);
            World.Frames(20);
            // Single fails unless the press and release left exactly one sticker under the sticker
            // area.
            return Stickers.GetComponentsInChildren<CookieSticker>().Single();
        }

        /// <summary>Presses at from, drags to to over a few frames and lets go.</summary>
        public static void Drag(Vector2 from, Vector2 to) {
            // Seven positions, for i from 0 to 6, move from one end to the other in sixths, with
            // the button held for one frame at each.
            for (int i = 0; i <= 6; i++) { Engine.SetMouse(Vector2.Lerp(from, to, i / 6f), true); Engine.Frame(); }
            Engine.SetMouse(to, false);
            Engine.Frame();
        }
    }

    [Fact]
    public void PickingACookieShowsItsShapeAndGivesItsTexturesToTheCookieAndTheEraser() {
        using var world = new World();
        var scene = new Scene();
        // Setup alone has already shown shape 0.
        Assert.True(scene.Cookies[0].gameObject.activeSelf);

        // The argument is an index into Cookies, so 1 shows the 300-pixel shape.
        scene.Selector.SwithCookieOn(1);
        scene.Selector.SwithCookieOn(2); // there is no third cookie: ignored

        Assert.False(scene.Cookies[0].gameObject.activeSelf);
        Assert.True(scene.Cookies[1].gameObject.activeSelf);
        // The maker's CookieBounds now points at the renderer of the shape being shown.
        Assert.Same(scene.Cookies[1], scene.Maker.CookieBounds);
        // Shape 1 is 3 x 3 units around (1, 2).
        var shift = new Vector4(-0.5f, 0.5f, 3f, 3f);
        // The surface material gets the shift, the cookie texture and the mask (as _AlphaTex). The
        // eraser material is checked for the shift and the cookie texture only.
        var cookie = scene.Selector.GetComponent<SpriteRenderer>().material;
        Assert.Equal(shift, cookie.GetVector("_Shift"));
        Assert.Same(scene.Textures[1], cookie.GetTexture("_CookieTex"));
        Assert.Same(scene.Masks[1], cookie.GetTexture("_AlphaTex"));
        Assert.Equal(shift, scene.EraserMaterial.GetVector("_Shift"));
        Assert.Same(scene.Textures[1], scene.EraserMaterial.GetTexture("_CookieTex"));
    }

    [Fact]
    public void IcingDrawsInTheChosenColourAndWidthTheEraserLoopsItsSoundAndTheCutterStopsInput() {
        using var world = new World();
        var scene = new Scene();
        // The item button is not interactable while item mode is off.
        Assert.False(scene.ItemButton.interactable);

        // Red starts selected; blue is pressed: the highlight moves onto it and the ink follows.
        var buttons = scene.Colours.GetComponentsInChildren<CookieColorButton>();
        // The hover highlight is reparented onto whichever colour button is selected.
        Assert.Same(buttons[0].transform, scene.Hover.parent);
        var blue = buttons[1];
        // OnPointerDown is called with null event data, and that is enough for the button to
        // select itself.
        blue.OnPointerDown(null);
        Assert.Same(blue.transform, scene.Hover.parent);
        Assert.Equal((Color32)Color.blue, (Color32)scene.Hover.GetComponentInChildren<Image>().color);
        // A mouse drag from (300, 300) to (500, 320) in the icing mode set up at start.
        Scene.Drag(new Vector2(300, 300), new Vector2(500, 320));
        var stroke = Assert.Single(scene.Strokes);
        var mesh = stroke.GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal((Color32)Color.blue, mesh.colors32[0]);
        // Blue's brush size of 40 shows up as a largest extrusion length of 0.4 in uv2.
        Assert.Equal(0.4f, mesh.uv2.Max(n => n.magnitude), 4);

        // The eraser toggle turns Icing off through the shared group.
        scene.Eraser.isOn = true;
        World.Frames(10);
        // The loop is playing and looping after three frames of the button held down. The release
        // at the end of the drag stops it.
        Engine.SetMouse(new Vector2(300, 300), true);
        World.Frames(3);
        Assert.True(scene.EraserLoop.isPlaying);
        Assert.True(scene.EraserLoop.loop);
        Scene.Drag(new Vector2(300, 300), new Vector2(400, 400));
        Assert.False(scene.EraserLoop.isPlaying);
        // The eraser leaves a stroke of its own. Strokes lists the newest first, so index 0 is the
        // eraser stroke, drawn with EraserMaterial.
        Assert.Equal(2, scene.Strokes.Length);
        Assert.Same(scene.EraserMaterial, scene.Strokes[0].GetComponent<MeshRenderer>().sharedMaterial);

        // With the cutter on, a drag adds no stroke and starts no eraser sound.
        scene.Cutter.isOn = true;
        World.Frames(10);
        Scene.Drag(new Vector2(300, 300), new Vector2(400, 400));
        Assert.Equal(2, scene.Strokes.Length);
        Assert.False(scene.EraserLoop.isPlaying);
    }

    [Fact]
    public void AStickerPickedFromTheListLandsOnTheCookieAndTheEraserRemovesIt() {
        using var world = new World();
        var scene = new Scene();

        var sticker = scene.PickSticker();

        Assert.Equal("Star", sticker.name);
        // It lands at least 300 units inside the 800 x 700 sticker area, fully shown.
        Assert.InRange(sticker.transform.localPosition.x, -100f, 100f);
        Assert.InRange(sticker.transform.localPosition.y, -50f, 50f);
        Assert.Equal(1f, sticker.GetComponent<Image>().color.a);
        // Placing a sticker adds no stroke.
        Assert.Empty(scene.Strokes);
        // Without the eraser, pointing at the sticker leaves it.
        Engine.SetMouse(sticker.transform.position, false);
        World.Frames(2);
        Assert.True(sticker);

        // With the eraser on, a finger touching it removes it.
        scene.Eraser.isOn = true;
        // The mouse is moved away to (1000, 10) and released, so that only the touch is on the
        // sticker.
        Engine.SetMouse(new Vector2(1000, 10), false);
        World.Frames(2);
        Engine.SetTouches(new Touch(0, sticker.transform.position, TouchPhase.Began));
        Engine.Frame();
        // The touches are cleared after one frame. Unity's bool conversion of an object is false
        // once it is destroyed, which is what the next assert relies on.
        Engine.SetTouches();
        Assert.False(sticker);
    }

    [Fact]
    public void AStickerDraggedOutStaysWhereDroppedAndOneDroppedByTheListIsRemoved() {
        using var world = new World();
        var scene = new Scene();
        scene.Items.isOn = true;
        World.Frames(10);
        var start = (Vector2)scene.StickerButton.position;

        // The finger moves right from the sticker in the list over a quarter second and lets go.
        Vector3? DragOut(Vector2 to) {
            for (int i = 0; i <= 15; i++) { Engine.SetMouse(Vector2.Lerp(start, to, i / 15f), true); Engine.Frame(); }
            Engine.SetMouse(to, false);
            World.Frames(3);
            var stickers = scene.Stickers.GetComponentsInChildren<CookieSticker>();
            return stickers.Length == 0 ? null : stickers[0].transform.position;
        }

        // After a 70-unit drag no sticker remains, because one dropped near the list is removed.
        // After a 300-unit drag the sticker stays at the drop point, with z equal to 0.
        Assert.Null(DragOut(start + new Vector2(70, 0)));
        Assert.Equal(new Vector3(start.x + 300, start.y, 0), DragOut(start + new Vector2(300, 0)));
    }

    [Fact]
    public void RestartClearsIcingAndStickersAndLeavingGoesToTheTownMap() {
        using var world = new World();
        World.StartApp();
        var scene = new Scene();
        Scene.Drag(new Vector2(300, 300), new Vector2(500, 320));
        scene.PickSticker();

        // Restart removes the icing and the stickers. The one frame lets Unity's deferred destroys
        // finish before the counts are taken.
        scene.Maker.Restart();
        Engine.Frame();

        Assert.Empty(scene.Strokes);
        Assert.Equal(0, scene.Stickers.childCount);
        scene.Maker.ToMainMenu();
        // One second of run time passes before the loaded level name is checked.
        Engine.Run(1f);
        Assert.Equal("TownMap", Application.loadedLevelName);
    }

    [Fact]
    public void TheMenuShowsOneSubmenuAtATimeAndTheAssetButtonsSitInARing() {
        using var world = new World();
        var menu = new GameObject("Menu").AddComponent<CookieMakerMenu>();
        menu.Submenus = new[] { new GameObject("Colours"), new GameObject("Items"), new GameObject("Cutters") };
        var ring = new GameObject("Ring").AddComponent<CMAssetSelector>();
        ring.CenterPoint = World.Object("Center").transform;
        // The ring's centre is at (10, 20).
        ring.CenterPoint.localPosition = new Vector3(10, 20, 0);
        ring.Buttons = new[] { new GameObject("A"), new GameObject("B") };

        // Enabling Cutters after Items leaves only Cutters active, and Colours stays off as well.
        menu.EnableSubmenu(menu.Submenus[1]);
        menu.EnableSubmenu(menu.Submenus[2]);
        Engine.Frame();

        Assert.Equal(new[] { false, false, true }, menu.Submenus.Select(m => m.activeSelf));
        // 200 units out at 90 and 110 degrees.
        var b = ring.Buttons.Select(x => x.transform.localPosition).ToArray();
        // Worked position for button A: 10 + 200·cos 90° = 10 and 20 + 200·sin 90° = 220.
        Assert.Equal(10f, b[0].x, 3);
        Assert.Equal(220f, b[0].y, 3);
        Assert.Equal(10f + 200f * Mathf.Cos(110f * Mathf.Deg2Rad), b[1].x, 3);
        Assert.Equal(20f + 200f * Mathf.Sin(110f * Mathf.Deg2Rad), b[1].y, 3);
    }

    [Fact]
    public void TheTutorialMovesTheHandSpeaksAndRepeatsTheVoiceUntilThereIsInput() {
        using var world = new World();
        var voiceGo = Inactive("Voice");
        var voice = voiceGo.AddComponent<AudioSource>();
        // One voice clip of three seconds: 3 × 44100 samples at 44100 Hz.
        Host.SetField(voiceGo.AddComponent<VoiceOverManager>(), "_voices", new[] { AudioClip.Create("Cookies", 3 * 44100, 1, 44100, false) });
        voiceGo.SetActive(true);
        var go = Inactive("Tutorial");
        var tutorial = go.AddComponent<CookieMakerTutorial>();
        var hand = World.Object("Hand");
        var positions = Enumerable.Range(0, 4).Select(i => World.Object("P" + i)).ToArray();
        // The four positions sit at x 0, 100, 200 and 300, all at y 50.
        for (int i = 0; i < 4; i++) positions[i].transform.localPosition = new Vector3(100 * i, 50, 0);
        Host.SetField(tutorial, "_positions", positions.Select(p => p.transform).ToArray());
        Host.SetField(tutorial, "_wishWriter", hand.transform);
        // The cutter, magic and gun targets only need to exist.
        foreach (var f in new[] { "_cutter", "_magic", "_gun" }) Host.SetField(tutorial, f, World.Object(f).transform);
        go.SetActive(true);

        // The voice is silent at 1.9 s and playing by 2.9 s, with the hand at the second position.
        Engine.Run(1.9f);
        Assert.False(voice.isPlaying);
        Engine.Run(1f);
        Assert.True(voice.isPlaying);
        Assert.Equal(new Vector3(100, 50, 0), hand.transform.localPosition);
        // At 21.9 s the voice has stopped; by 23.4 s it is playing again as a repeat.
        Engine.Run(19f);
        Assert.False(voice.isPlaying);
        Engine.Run(1.5f);
        Assert.True(voice.isPlaying);

        // A press and a release count as input. Twenty seconds later the tutorial object is
        // inactive and no repeat is playing.
        Engine.SetMouse(Vector3.zero, true);
        Engine.Frame();
        Engine.SetMouse(Vector3.zero, false);
        // The next repeat would be playing now.
        Engine.Run(20f);
        Assert.False(go.activeSelf);
        Assert.False(voice.isPlaying);
    }

    /// <summary>
    /// An object created inactive lets fields be set on its components before any of them starts.
    /// </summary>
    private static GameObject Inactive(string name) {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// With a null parent, the rect stays at the root with its default position and only its size
    /// is set. Otherwise it is parented keeping its local values, and then moved to the given world
    /// position.
    /// </summary>
    private static RectTransform UI(string name, Transform parent, Vector2 position, Vector2 size) {
        var rt = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        if (parent != null) rt.SetParent(parent, false);
        rt.sizeDelta = size;
        if (parent != null) rt.position = position;
        return rt;
    }
}
