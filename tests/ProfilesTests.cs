/*
 * These tests build the profile screens in code, wire their handlers and private fields, and then
 * drive them the way a player would. Each test opens a World, starts the app to get the profile
 * store and seeds it with profile states, artwork files or badges. It then builds components under
 * inactive parents, fills the remaining serialized fields with placeholder children, and activates
 * them so Awake and OnEnable see the finished wiring. Scene-based tests register a factory per
 * scene name and load it. After that, taps and simulated time drive the UI, and the asserts check
 * visible state and what was saved. ProfileListController.SelectedProfile is static, so each
 * carousel test sets it before loading the scene.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Prime31;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The player-choice carousel, the grown-up gate, the parents' area, the gallery and the pinboard.</summary>
public class ProfilesTests {

    /// <summary>
    /// Loads the scene by name, then advances two World frames so the built objects have started
    /// before the caller inspects them.
    /// </summary>
    static void Goto(string scene) { UnityEngine.SceneManagement.SceneManager.LoadScene(scene); World.Frames(2); }

    /// <summary>
    /// Used after a tap that changes scene. The loop gives up after 100 frames, so a transition
    /// that never happens fails on the assert with the scene actually reached instead of hanging.
    /// One more frame then runs once the new scene's objects exist.
    /// </summary>
    static void RunUntilLoaded(string scene) {
        for (int i = 0; i < 100 && Application.loadedLevelName != scene; i++) Engine.Frame();
        Assert.Equal(scene, Application.loadedLevelName);
        Engine.Frame();
    }

    /// <summary>A tap; the event system logs what a handler throws, so a throw fails the test here.</summary>
    static void Click(Component target) {
        // The log count is taken first so that only lines written during this tap are checked, not
        // exceptions left over from earlier frames.
        int n = Engine.Log.Count;
        // Dispatches straight to the target object's IPointerClickHandler components with no
        // raycast, so the target need not be on screen. A Button that is inactive or not
        // interactable ignores the tap.
        ExecuteEvents.Execute(target.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        Assert.DoesNotContain(Engine.Log.Skip(n), l => l.StartsWith("Exception"));
    }

    /// <summary>
    /// Passing false to SetParent keeps the new RectTransform's local values as set rather than
    /// preserving a world position.
    /// </summary>
    static GameObject UI(string name, Component parent = null) {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }
    static T UI<T>(string name, Component parent = null) where T : Component { return UI(name, parent).AddComponent<T>(); }

    /// <summary>
    /// Field types are compared exactly, so a field declared as a base type such as Graphic is
    /// never filled.
    /// </summary>
    static readonly System.Type[] Parts = { typeof(GameObject), typeof(Image), typeof(Text), typeof(Button), typeof(InputField), typeof(Animator) };
    /// <summary>Gives each unset inspector field of c that is a GameObject, Image, Text, Button, InputField or Animator a child object of its own.</summary>
    static T Fill<T>(T c) where T : Component {
        // GetFields with NonPublic does not return private fields of base classes, so the loop
        // climbs one declared type at a time up to MonoBehaviour. Fields already set, including
        // those set through World.Set before the call, are non-null and left alone.
        for (var t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && Parts.Contains(f.FieldType) && f.GetValue(c) == null)
                    f.SetValue(c, f.FieldType == typeof(GameObject) ? UI(f.Name, c) : UI(f.Name, c).AddComponent(f.FieldType));
        return c;
    }


    /// <summary>
    /// Components added to an object created inactive get no Awake until it is activated, which
    /// lets the builders finish wiring first.
    /// </summary>
    static GameObject Inactive(string name, Component parent = null) { var go = UI(name, parent); go.SetActive(false); return go; }
    /// <summary>
    /// The inactive button object goes through Engine.AsPrefab. The builders hand the result to the
    /// controllers as their plus, play and add button prefabs.
    /// </summary>
    static GameObject ButtonPrefab(string name) { var go = Inactive(name); go.AddComponent<Button>(); return Engine.AsPrefab(go); }
    /// <summary>
    /// The cast throws if the named field holds a different array type, which makes a renamed or
    /// retyped field fail loudly.
    /// </summary>
    static T[] Get<T>(object target, string field) { return (T[])World.Get(target, field); }

    static void Camera16x9() {
        // Only created when no camera tagged MainCamera exists, so builders called several times
        // in one test share the first camera.
        if (Camera.main == null) new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>().aspect = 16f / 9f;
    }

    /// <summary>A child's artwork as earlier play left it: a PNG of one colour in the profile folder and its feed entry.</summary>
    static string AddArt(ProfileDirectory profiles, GalleryType type, Color color, string date = "12/01/2016") {
        // The file name uses the feed count before the new entry, so names stay unique per
        // profile. For example, the pinboard gallery test writes SnowFlakeMaker_0,
        // SnowFlakeMaker_1, LetterWriter_2 and SnowFlakeMaker_3.
        var profile = profiles.GetCurrentProfile();
        var path = Path.Combine(Application.persistentDataPath, "Profile" + profiles.CurrentSelectedProfileID, type + "_" + profile.Feed.Count + ".png");
        // The profile folder may not exist yet for a fresh profile, so it is created first.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        var image = new Texture2D(2, 2);
        // All four pixels share one colour, so reading pixel (0,0) later identifies which artwork
        // a card shows.
        image.SetPixels(Enumerable.Repeat(color, 4).ToArray());
        File.WriteAllBytes(path, image.EncodeToPNG());
        // ImageName holds the full path, and the 2 by 2 size matches the written texture.
        profile.Feed.Add(new ProfileFeed { Type = type, CompleteDate = date, ImageName = path, ImageWidth = 2, ImageHeight = 2 });
        // Saved at once so that a later profiles.Init() or a newly built screen reads the entry
        // from storage.
        profiles.SaveProfile();
        return path;
    }

    static Color Shown(Gallery gallery, int index) {
        // The builder sets only _cards, so this array of card images is filled by the gallery
        // itself. The index wraps by the card count: with three cards, artwork index 3 lands on
        // card 0.
        var cards = Get<RawImage>(gallery, "_cardImages");
        return ((Texture2D)cards[index % cards.Length].texture).GetPixel(0, 0);
    }

    /// <summary>The ProfileSelection screen: five cards on a snapping scroll view.</summary>
    static ProfileListController MakeCarousel() {
        // Layout numbers behind the asserted positions: each card is 400 wide and the spacing is
        // 100, so the pitch is 500. Centring the second card puts content x at -500, and centring
        // the fifth puts it at -4 × 500 = -2000.
        Camera16x9();
        var canvas = UI("Canvas");
        // The view stays inactive until every field is set, so the scroll, snap and list
        // components start with their references in place.
        var view = Inactive("Profiles", canvas.transform);
        var content = UI<HorizontalLayoutGroup>("Content", view.transform);
        content.spacing = 100;
        // With forced expansion off, each card keeps its 400 sizeDelta width instead of
        // stretching, which keeps the 500 pitch.
        content.childForceExpandWidth = false;
        var scroll = view.AddComponent<ScrollRect>();
        scroll.content = (RectTransform)content.transform;
        // Unrestricted stops ScrollRect from clamping the content, so the snapped positions past
        // the first card are reachable.
        scroll.movementType = ScrollRect.MovementType.Unrestricted;
        var snap = view.AddComponent<HorizontalScrollSnap>();
        var list = view.AddComponent<ProfileListController>();
        // The snap component reports its new page index to the list through this event.
        snap.OnSnapPositionChanged = new ChangeIntEvent();
        snap.OnSnapPositionChanged.AddListener(list.OnSnapPositionChanged);
        // One card per profile slot. Array index i shows profile ID i + 1, so cards[1] is profile
        // 2.
        var cards = new ProfileSelection[Host.ProfileCount];
        for (int i = 0; i < cards.Length; i++) {
            var c = cards[i] = Fill(UI<ProfileSelection>("Card" + (i + 1), content));
            ((RectTransform)c.transform).sizeDelta = new Vector2(400, 600);
            c.ProfileId = i + 1;
            c.ScrollTransform = (RectTransform)UI("Scroll", c).transform;
            c.Hinge = c.ProfileButton.gameObject.AddComponent<UIHinge>();
            // A copy per iteration. The lambda would otherwise capture the shared loop variable
            // and see ProfileCount for every card.
            int index = i;
            c.ProfileButton.onClick.AddListener(() => list.ProfileButtonClick(index));
        }
        list.ContentRect = (RectTransform)content.transform;
        list.PlusButtonPrefab = ButtonPrefab("Plus");
        list.playButtonPrefab = ButtonPrefab("Play");
        var parallax = Inactive("Parallax", canvas.transform);
        // _targetRect is set while the parallax object is inactive, so it has the content rect
        // when it activates on the next line.
        var scroller = World.Set(parallax.AddComponent<ParallaxScroller>(), "_targetRect", list.ContentRect);
        parallax.SetActive(true);
        // The explicitly set fields come first so Fill skips them. Fill then gives every other
        // eligible field of the list a placeholder child.
        Fill(World.Set(list, "_profileSelections", cards, "_scrollRect", scroll, "_parallaxScroller", scroller,
            "_uiButtonHolder", Inactive("UIButtons", canvas.transform).AddComponent<SimpleShowHide>()));
        // Activating the view last starts the carousel with everything wired.
        view.SetActive(true);
        return list;
    }

    /// <summary>
    /// Three frames each hold a RawImage named Card, and _cards keeps their RectTransforms. The
    /// gallery object is returned inactive, so the tests read its activeSelf to tell whether
    /// something opened it.
    /// </summary>
    static T MakeGallery<T>(string name, Component parent = null) where T : Gallery {
        Camera16x9();
        var go = Inactive(name, parent);
        go.AddComponent<SimpleShowHide>();
        var g = go.AddComponent<T>();
        return Fill(World.Set(g, "_cards", Enumerable.Range(0, 3).Select(i => (RectTransform)UI<RawImage>("Card", UI("Frame" + i, go.transform).transform).transform).ToArray(),
            "_profileAnimators", new[] { UI<Animator>("Profile", go.transform) }, "_shareButton", (RectTransform)UI("Share", go.transform).transform));
    }

    static GalleryController MakeGalleryController() {
        // The controller's own object is active when the component is added, so its private
        // gallery fields are set after its Awake. The tests run a frame before reading its texts.
        return Fill(World.Set(UI<GalleryController>("Pinboard"), "_gallery", MakeGallery<Gallery>("Gallery"), "_letterGallery", MakeGallery<LetterGallery>("Letters")));
    }

    /// <summary>
    /// Holds the parents' area parts so tests can reach them after the scene factory has run.
    /// </summary>
    sealed class Parents {
        public PanelAnimationController Panels; public ParentProfileController Controller; public ManageProfileButton[] Tiles;
        public ActivityFeed Feed; public EditProfile Edit; public Button Apply; public DeleteProfilePanel Delete;
    }

    static AnimationGroup Group(string name, Component panel, bool stack) {
        // Each group animates only its own panel and hides over 0.3 s, which is why the tests wait
        // 0.3 s after panel changes.
        return new AnimationGroup { GroupName = name, Stack = stack, HideDuration = 0.3f, ParentPanel = panel.gameObject, AnimatedObjects = new List<GameObject> { panel.gameObject } };
    }

    /// <summary>The parents' area: the profile grid, a child's activity feed, the name editor and the delete panel.</summary>
    static Parents MakeParentsArea(ProfileListController carousel) {
        var p = new Parents();
        // The root stays inactive until the end of this builder so every component starts fully
        // wired.
        var root = Inactive("ParentsArea").transform;
        p.Panels = root.gameObject.AddComponent<PanelAnimationController>();
        var grid = UI<Animator>("Profiles", root);
        var feedPanel = UI<Animator>("ViewProfile", root);
        var deletePanel = UI<Animator>("DeleteProfile", root);
        p.Panels.HasStartGroup = true;
        p.Panels.StartGroup = Group("Profiles", grid, true);
        // The profile grid is the start group. The activity feed is stacked and the delete panel
        // is not.
        p.Panels.AnimationGroups = new List<AnimationGroup> { Group("ViewProfile", feedPanel, true), Group("DeleteProfile", deletePanel, false) };

        var tile = Fill(Inactive("BadgeTile").AddComponent<ParentBadge>());
        // The Button sits on the badge image's own object, so a tap dispatched to BadgeImage
        // reaches it.
        tile.BadgeImage.gameObject.AddComponent<Button>();
        var f = p.Feed = UI<ActivityFeed>("Feed", feedPanel);
        // The filled tile becomes the feed's template, one per activity.
        f.ScrollLayoutElement = Engine.AsPrefab(tile.gameObject);
        Fill(f).AnimationController = p.Panels;
        // Transform is not among the types Fill handles, so the content parent is set by hand.
        f.Content = UI("Content", f).transform;
        f.Gallery = MakeGallery<Gallery>("Gallery", root);
        f.GalleryLetter = MakeGallery<LetterGallery>("Letters", root);

        p.Controller = grid.gameObject.AddComponent<ParentProfileController>();
        p.Controller.AnimationController = p.Panels;
        p.Controller.ProfileFeed = f;
        var add = ButtonPrefab("Add");
        // The same array serves as the controller's Buttons and the test's Tiles, so Tiles[i] is
        // profile i + 1.
        p.Controller.Buttons = p.Tiles = new ManageProfileButton[Host.ProfileCount];
        for (int i = 0; i < p.Tiles.Length; i++) {
            var t = p.Tiles[i] = UI<ManageProfileButton>("Tile" + (i + 1), grid);
            t.ProfileId = i + 1;
            // Set before Fill, so Fill leaves this overlay alone.
            t.WhiteOverlay = UI<Image>("Overlay", t).gameObject;
            t.AddButtonPrefab = add;
            Fill(t);
        }

        var edit = Inactive("EditName", root);
        p.Controller.EditScreen = edit.AddComponent<SimpleShowHide>();
        p.Edit = Fill(edit.AddComponent<EditProfile>());
        p.Edit.ProfileFeed = f;
        // Typing reaches OnNameChanged, and the Apply button calls ApplyChanges, as a scene's
        // inspector wiring would.
        p.Edit.NameField.onValueChanged.AddListener(p.Edit.OnNameChanged);
        p.Apply = UI<Button>("Apply", edit.transform);
        p.Apply.onClick.AddListener(p.Edit.ApplyChanges);
        // Renaming and deleting each get their own event from Changed, with the same listeners.
        p.Edit.OnNameChange = Changed(p, carousel);

        // The private feed and panel controller are set before Fill, so Fill only adds
        // placeholders for the other fields.
        p.Delete = Fill(World.Set(deletePanel.gameObject.AddComponent<DeleteProfilePanel>(), "_activityFeed", f, "_panelAnimationController", p.Panels));
        p.Delete.OnDeleteProfile = Changed(p, carousel);
        root.gameObject.SetActive(true);
        return p;
    }

    /// <summary>
    /// UnityEvent calls listeners in the order they were added. The grid refreshes first, then the
    /// carousel card if there is one, then the feed header. The activity feed test passes null for
    /// the carousel, which leaves its listener out. The last listener ignores the ID and just
    /// refreshes the name.
    /// </summary>
    static ChangeIntEvent Changed(Parents p, ProfileListController carousel) {
        var e = new ChangeIntEvent();
        e.AddListener(p.Controller.OnProfileInfoChanged);
        if (carousel != null) e.AddListener(carousel.ResetButtonInfo);
        e.AddListener(_ => p.Feed.UpdateName());
        return e;
    }

    /// <summary>
    /// Traces a full choice: slide-in, tapping a played card, playing it, coming back to the same
    /// position, and starting a free slot with two taps.
    /// </summary>
    [Fact]
    public void ChoosingAPlayerPlaysTheSnappedCardAndTheProfileButtonComesBack() {
        using var world = new World();
        var profiles = World.StartApp().Profiles;
        // Profile 2 is marked as played at chapter 3. ProfileLookInfo is zero-based, so index 1 is
        // profile 2's look and is later expected on the back button.
        var kitty = profiles.GetProfileInfo(2);
        kitty.ProfileState = ProfileInfo.ProfileStateType.PLAYED;
        kitty.Progress = 3;
        profiles.ProfileLookInfo[1].BackgroundColor = Color.red;
        ProfileListController list = null;
        ToProfileButton back = null;
        // The factories write into the captured locals, so the test reaches the objects each load
        // creates.
        Engine.RegisterScene("ProfileSelection", () => list = MakeCarousel());
        Engine.RegisterScene("TownMap", () => back = Fill(UI<ToProfileButton>("ToProfile")));
        // The field is static and outlives earlier tests, so it is reset before the scene loads.
        ProfileListController.SelectedProfile = -1;
        Goto("ProfileSelection");
        var cards = Get<ProfileSelection>(list, "_profileSelections");
        // The profile button stays unusable until the slide-in ends.
        Assert.False(cards[1].ProfileButton.interactable);

        Engine.Run(7f, 0.05f);   // the cards slide in
        // After the slide-in the first card is centred, with content x between 0 and 40.
        Assert.InRange(list.ContentRect.anchoredPosition.x, 0f, 40f);
        Assert.True(cards[1].ProfileButton.interactable);
        // The name is shown upper case, and the chapter shows progress 3 out of 7.
        Assert.Equal("KITTY CHAPTER 3/7", cards[1].PlayerName.text + " " + cards[1].Chapter.text);
        // Once any profile has been played, the unplayed card 1 is dimmed to alpha 0.4 and the
        // played card 2 is clear.
        Assert.Equal(new[] { 0.4f, 0f }, cards.Take(2).Select(c => c.WhiteOverlayImage.color.a));
        // A plus button shows on every slot except the played profile 2.
        Assert.Equal(new[] { true, false, true, true, true }, Get<GameObject>(list, "_plusButtons").Select(b => b.activeSelf));

        Click(cards[1].ProfileButton);
        Engine.Run(0.5f);
        // The second card is centred at one pitch, -500.
        Assert.Equal(-500f, list.ContentRect.anchoredPosition.x, 1);
        var play = (RectTransform)World.Get(list, "_playButton");
        // The play button is moved under the centred card's ScrollTransform at full scale.
        Assert.Same(cards[1].ScrollTransform, play.parent);
        Assert.Equal(Vector3.one, play.localScale);
        Click(play.GetComponentInChildren<Button>());
        RunUntilLoaded("TownMap");
        Assert.Equal(2, profiles.CurrentSelectedProfileID);

        // The red set on ProfileLookInfo[1] reaches the back button in TownMap.
        Assert.Equal(Color.red, back.BackgroundImage.color);
        Click(back);
        RunUntilLoaded("ProfileSelection");
        // Returning restores the chosen card's centred position, -500, without a new tap.
        Assert.Equal(-500f, list.ContentRect.anchoredPosition.x, 1);
        Engine.Run(0.5f);
        var plus = Get<GameObject>(list, "_plusButtons")[4].GetComponent<Button>();
        Click(plus);   // an empty slot off centre only snaps
        Engine.Run(0.5f);
        // The fifth card sits at -2000, four pitches, and the play button shrinks to zero scale
        // because an empty slot is centred.
        Assert.Equal(-2000f, list.ContentRect.anchoredPosition.x, 1);
        Assert.Equal(Vector3.zero, ((RectTransform)World.Get(list, "_playButton")).localScale);
        // A second tap on the now-centred empty slot starts the intro scene for profile 5.
        Click(plus);
        RunUntilLoaded("Anim_UnlockWishWriter_Intro");
        Assert.Equal(5, profiles.CurrentSelectedProfileID);
    }

    /// <summary>
    /// Without any played profile, no slot gets a plus button or an overlay. SelectedProfile 3 puts
    /// the play button on cards[2], which is profile 3.
    /// </summary>
    [Fact]
    public void WithNoPlayerYetEveryCardLooksFreeAndThePlayButtonStartsTheCentredOne() {
        using var world = new World();
        var profiles = World.StartApp().Profiles;
        ProfileListController list = null;
        Engine.RegisterScene("ProfileSelection", () => list = MakeCarousel());
        ProfileListController.SelectedProfile = 3;
        Goto("ProfileSelection");
        var cards = Get<ProfileSelection>(list, "_profileSelections");
        Assert.All(Get<GameObject>(list, "_plusButtons"), b => Assert.False(b.activeSelf));
        Assert.All(cards, c => Assert.Equal(0f, c.WhiteOverlayImage.color.a));
        var play = (RectTransform)World.Get(list, "_playButton");
        Assert.Same(cards[2].ScrollTransform, play.parent);
        Click(play.GetComponentInChildren<Button>());
        RunUntilLoaded("Anim_UnlockWishWriter_Intro");
        Assert.Equal(3, profiles.CurrentSelectedProfileID);
    }

    [Fact]
    public void GrownUpGateOpensTheParentsAreaOnlyForTheRightThreeDigits() {
        using var world = new World();
        var panels = new GameObject("ParentPanels").AddComponent<ParentPanels>();
        panels.GrownUpPanel = UI<Animator>("GrownUp").gameObject;
        var manager = UI<Animator>("ProfileManager");
        panels.ProfileManagerPanel = manager.gameObject;
        var gate = Inactive("Gate", panels.GrownUpPanel.transform);
        var checker = Fill(gate.AddComponent<GrownupChecker>());
        checker.Locks = Enumerable.Range(0, 3).Select(i => UI<Text>("Star" + i, gate.transform)).ToArray();
        var dial = Enumerable.Range(0, 10).Select(d => UI<Button>("Dial" + d, gate.transform)).ToArray();
        checker.OnCodeCorrect = new OnActionComplete();
        checker.OnCodeCorrect.AddListener(() => panels.Show(panels.ProfileManagerPanel));
        gate.SetActive(true);
        // Reads the expected code from the checker's private answer array at the current question
        // index, using the field names as the checker declares them.
        int Answer() => Get<int>(checker, "_anwsers")[(int)World.Get(checker, "_questionId")];
        // The code is padded to three digits, so 7 becomes "007", and each character minus '0' is
        // the index of a dial button.
        void Dial(int code) { foreach (var digit in code.ToString("000")) Click(dial[digit - '0']); }

        var question = checker.QuestionText.text;
        Assert.False(string.IsNullOrEmpty(question));
        // A wrong three-digit code lights all three stars, clears them after 0.7 s, keeps the same
        // question and opens nothing.
        Dial(Answer() + 1);
        Assert.All(checker.Locks, l => Assert.True(l.enabled));
        Engine.Run(0.7f);
        Assert.All(checker.Locks, l => Assert.False(l.enabled));
        Assert.False(manager.GetBool("Showing"));
        Assert.Equal(question, checker.QuestionText.text);

        // The right code opens the manager panel only after the same 0.7 s delay.
        Dial(Answer());
        Assert.False(manager.GetBool("Showing"));
        Engine.Run(0.7f);
        Assert.True(manager.GetBool("Showing"));

        // Closing and reopening the gate asks a different question.
        gate.SetActive(false);
        gate.SetActive(true);
        Assert.NotEqual(question, checker.QuestionText.text);

        Click(dial[1]);                                  // one digit, then the gate closes and opens again
        gate.SetActive(false);
        gate.SetActive(true);
        Assert.All(checker.Locks, l => Assert.False(l.enabled));
        // The counter is added after the earlier success, so it shows the reopened gate fires
        // exactly once for one correct code.
        int opened = 0;
        checker.OnCodeCorrect.AddListener(() => opened++);
        Dial(Answer());
        Engine.Run(0.7f);
        Assert.Equal(1, opened);
    }

    /// <summary>
    /// Covers naming a free slot, renaming a played one, and deleting a profile with its files. The
    /// carousel, grid and feed follow each change.
    /// </summary>
    [Fact]
    public void ParentsNameRenameAndDeleteProfilesAndCarouselAndGridFollow() {
        using var world = new World();
        var profiles = World.StartApp().Profiles;
        profiles.UseProfile(2);
        profiles.GetCurrentProfile().ProfileState = ProfileInfo.ProfileStateType.PLAYED;
        var art = AddArt(profiles, GalleryType.CookieMaker, Color.red);
        // The handbook save lands in profile 2's folder because profile 2 is current. The test
        // then switches to profile 1 so the deletion targets a profile that is not in use.
        new GameObject("Handbook").AddComponent<DataSerializer>().Save(new HandbookData());
        var handbook = Path.Combine(world.DataPath, "Profile2", "handbook.dat");
        Assert.True(File.Exists(handbook));
        profiles.UseProfile(1);
        ProfileListController list = null;
        Parents parents = null;
        Engine.RegisterScene("ProfileSelection", () => { list = MakeCarousel(); parents = MakeParentsArea(list); });
        ProfileListController.SelectedProfile = 1;
        Goto("ProfileSelection");
        var cards = Get<ProfileSelection>(list, "_profileSelections");
        var plus = Get<GameObject>(list, "_plusButtons");
        var tiles = parents.Tiles;
        // Reads the private add button of the tile for the one-based profile ID.
        GameObject Add(int id) => (GameObject)World.Get(tiles[id - 1], "_addButton");
        Assert.Equal("KITTY", tiles[1].BrushName.text);
        // As on the carousel, only the played profile 2 has no add button.
        Assert.Equal(new[] { true, false, true, true, true }, Enumerable.Range(1, 5).Select(id => Add(id).activeSelf));

        // Adding slot 4 opens the name editor, and after 0.3 s its field shows "Doe".
        Click(Add(4).GetComponent<Button>());
        Engine.Run(0.3f);
        Assert.Equal("Doe", parents.Edit.NameField.text);
        parents.Edit.NameField.text = "Max";
        Click(parents.Apply);
        // Applying a name to a free slot stores it and moves the slot to PersonalityProfile.
        Assert.Equal(("Max", ProfileState.PersonalityProfile), (profiles.GetProfileInfo(4).Name, profiles.GetProfileInfo(4).ProfileState));
        // The Changed event carries the new name to the grid tile, the carousel card and the feed
        // header, each shown upper case.
        Assert.Equal(new[] { "MAX", "MAX", "MAX" }, new[] { tiles[3].BrushName.text, cards[3].PlayerName.text, parents.Feed.BrushName.text });
        Assert.False(Add(4).activeSelf);
        Assert.False(plus[3].activeSelf);

        parents.Controller.EditScreen.Hide();
        Engine.Run(0.3f);
        parents.Controller.EditName(2);
        Engine.Run(0.3f);
        parents.Edit.NameField.text = "Kit";
        Click(parents.Apply);
        // Applying an empty name afterwards leaves the earlier rename "Kit" and the played state
        // as they were.
        parents.Edit.NameField.text = "";
        Click(parents.Apply);
        Assert.Equal(("Kit", ProfileInfo.ProfileStateType.PLAYED), (profiles.GetProfileInfo(2).Name, profiles.GetProfileInfo(2).ProfileState));
        Assert.Equal("KIT", cards[1].PlayerName.text);

        Click(tiles[1].ProfileButton);                   // Kit's activity feed
        parents.Panels.ShowPanel("DeleteProfile");       // its delete button
        parents.Delete.DeleteProfile();
        // Deleting removes the profile's artwork file and its handbook.
        Assert.False(File.Exists(art));
        Assert.False(File.Exists(handbook));
        var reset = profiles.GetProfileInfo(2);
        // The slot goes back to its default name with state NONE, so both the add and plus buttons
        // return and the card's brush is hidden.
        Assert.Equal(("Kitty", ProfileInfo.ProfileStateType.NONE), (reset.Name, reset.ProfileState));
        Assert.True(Add(2).activeSelf);
        Assert.True(plus[1].activeSelf);
        Assert.False(cards[1].Brush.gameObject.activeSelf);
        // The delete panel hides 0.5 s later.
        Engine.Run(0.5f);
        Assert.False(parents.Delete.gameObject.activeSelf);

        profiles.Init();   // what was saved
        Assert.Equal(new[] { "Snowy", "Kitty", "Cookie", "Max", "Teddy" }, profiles.AllProfiles.Select(i => i.Name));
    }

    /// <summary>
    /// Four artworks across three activity types give one tile per type, newest first, each with
    /// its latest date. The red cookie from 12/01 gets no tile of its own.
    /// </summary>
    [Fact]
    public void ActivityFeedShowsATilePerActivityWithItsDateAndATileOpensTheArtwork() {
        using var world = new World();
        var profiles = World.StartApp().Profiles;
        profiles.UseProfile(3);
        profiles.GetCurrentProfile().ProfileState = ProfileInfo.ProfileStateType.PLAYED;
        AddArt(profiles, GalleryType.CookieMaker, Color.red, "12/01/2016");
        AddArt(profiles, GalleryType.SnowFlakeMaker, Color.green, "12/02/2016");
        AddArt(profiles, GalleryType.CookieMaker, Color.blue, "12/03/2016");
        AddArt(profiles, GalleryType.LetterWriter, Color.white, "12/04/2016");
        profiles.UseProfile(1);
        var parents = MakeParentsArea(null);
        Engine.Frame();

        Click(parents.Tiles[2].ProfileButton);
        var tiles = parents.Feed.Content.GetComponentsInChildren<ParentBadge>();
        Assert.Equal(new[] { "Letter Writer 12/04/2016", "Cookie Maker 12/03/2016", "Snowflake Maker 12/02/2016" }, tiles.Select(t => t.HeaderText.text + " " + t.DateText.text));
        Assert.Equal("COOKIE", parents.Feed.BrushName.text);

        // tiles[1] is the Cookie Maker tile. Its gallery lists that type's art newest first: blue
        // (12/03), then red (12/01).
        Click(tiles[1].BadgeImage);
        World.Frames(2);
        var gallery = parents.Feed.Gallery;
        Assert.True(gallery.gameObject.activeSelf);
        Assert.Equal(new[] { Color.blue, Color.red }, new[] { Shown(gallery, 0), Shown(gallery, 1) });

        // The letter tile opens the letter gallery.
        Click(tiles[0].BadgeImage);
        World.Frames(2);
        Assert.True(parents.Feed.GalleryLetter.gameObject.activeSelf);
    }

    [Fact]
    public void GalleryPagesThroughTheArtworkSharesItAndClosesToThePinboard() {
        using var world = new World();
        var profiles = World.StartApp().Profiles;
        // The snowflake art was added red, green, blue, with a letter between. The gallery opens
        // on the newest, blue, with only the next button showing.
        AddArt(profiles, GalleryType.SnowFlakeMaker, Color.red);
        var middle = AddArt(profiles, GalleryType.SnowFlakeMaker, Color.green);
        var letter = AddArt(profiles, GalleryType.LetterWriter, Color.white);
        AddArt(profiles, GalleryType.SnowFlakeMaker, Color.blue);
        var controller = MakeGalleryController();
        var gallery = (Gallery)World.Get(controller, "_gallery");
        var next = (GameObject)World.Get(gallery, "_nextButton");
        var previous = (GameObject)World.Get(gallery, "_prevButton");
        Engine.Frame();
        Assert.Equal("Snowy", controller.ProfileNameText.text);

        controller.ShowGallery(GalleryType.SnowFlakeMaker);
        World.Frames(2);
        Assert.Equal("Snowflake Maker", controller.GalleryText.text);
        Assert.False(controller.PinboardAnimator.GetBool("Showing"));
        Assert.Equal(Color.blue, Shown(gallery, 0));
        Assert.Equal((true, false), (next.activeSelf, previous.activeSelf));

        // Each card move is given 1.1 s to finish.
        gallery.ShowNextCard();
        Engine.Run(1.1f);
        gallery.ShowNextCard();
        Engine.Run(1.1f);
        // Two steps forward reach the oldest, red, on card index 2. It is centred at x 0, and only
        // the previous button shows.
        Assert.Equal(Color.red, Shown(gallery, 2));
        Assert.Equal(0f, Get<RectTransform>(gallery, "_cards")[2].anchoredPosition.x, 1);
        Assert.Equal((false, true), (next.activeSelf, previous.activeSelf));
        gallery.ShowPreviousCard();
        Engine.Run(1.1f);
        // One step back is the green middle artwork, so sharing records its path.
        controller.ShareArtwork();
        Assert.Equal(middle, EtceteraAndroid.Shares.Last().ImagePath);

        gallery.CloseGallery();                          // the close button
        controller.ShowPinboard();
        Engine.Run(0.3f);
        Assert.False(gallery.gameObject.activeSelf);
        Assert.True(controller.PinboardAnimator.GetBool("Showing"));

        controller.ShowGallery(GalleryType.LetterWriter);
        World.Frames(2);
        var letters = (LetterGallery)World.Get(controller, "_letterGallery");
        Assert.Equal(Color.white, Shown(letters, 0));
        Assert.False(gallery.gameObject.activeSelf);
        // With a single letter the letter gallery has no next button.
        Assert.False(((GameObject)World.Get(letters, "_nextButton")).activeSelf);
        controller.ShareArtwork();
        Assert.Equal(letter, EtceteraAndroid.Shares.Last().ImagePath);
    }

    /// <summary>
    /// The PinboardVO shares the object's AudioSource. Each clip is 3 seconds of mono at 44100 Hz
    /// and carries its field name, so tests can tell which one is loaded.
    /// </summary>
    static AudioSource MakeVoice() {
        var vo = new GameObject("PinboardVO", typeof(AudioSource)).AddComponent<PinboardVO>();
        foreach (var clip in new[] { "_firstTimeClip", "_faceDecoratorIntroClip", "_faceDecoratorOutroClip", "_handbookIntroClip", "_handbookOutroClip" })
            Host.SetField(vo, clip, AudioClip.Create(clip, 44100 * 3, 1, 44100, false));
        return vo.GetComponent<AudioSource>();
    }

    /// <summary>
    /// Badges are earned for SnowManStacker, already seen with state 2, and SledRacer, not yet
    /// seen. CookieMaker is not earned.
    /// </summary>
    [Fact]
    public void PinboardBadgesShineUntilSeenOpenTheirGalleryLightStarsAndVoiceTheNewBadge() {
        using var world = new World();
        var profiles = World.StartApp().Profiles;
        profiles.AddBadge(GalleryType.SnowManStacker);
        profiles.GetCurrentProfile().SeenBadgeState[0] = 2;
        profiles.AddBadge(GalleryType.SledRacer);
        AddArt(profiles, GalleryType.SledRacer, Color.green);
        var controller = MakeGalleryController();
        Badge MakeBadge(GalleryType type) {
            var go = Inactive(type.ToString());
            var b = Fill(World.Set(go.AddComponent<Badge>(), "_galleryController", controller));
            b.Gallery = type;
            go.SetActive(true);
            return b;
        }
        var badges = new[] { MakeBadge(GalleryType.SnowManStacker), MakeBadge(GalleryType.SledRacer), MakeBadge(GalleryType.CookieMaker) };
        GameObject Shine(Badge b) => (GameObject)World.Get(b, "_shineAnimation");
        var pin = UI<PinboardButton>("PinboardButton");
        var stars = Enumerable.Range(0, 3).Select(i => UI<Image>("Star" + i, pin)).ToArray();
        World.Set(pin, "_stars", stars, "_activeStarColor", Color.yellow, "_disabledStarColor", Color.grey);
        var voice = MakeVoice();
        Engine.Frame();

        // Earned badges are tappable. Only the unseen one shines, and one star per earned badge is
        // lit.
        Assert.Equal(new[] { true, true, false }, badges.Select(b => b.GetComponent<Button>().interactable));
        Assert.Equal(new[] { false, true, false }, badges.Select(b => Shine(b).activeSelf));
        Assert.Equal(new[] { Color.yellow, Color.yellow, Color.grey }, stars.Select(s => s.color));
        Engine.Run(1.1f);
        // After 1.1 s the pinboard stores state 2 for the second entry and plays the
        // face-decorator intro clip.
        Assert.Equal(2, profiles.GetCurrentProfile().SeenBadgeState[1]);
        Assert.Equal("_faceDecoratorIntroClip", voice.clip.name);
        Assert.True(voice.isPlaying);

        var gallery = (Gallery)World.Get(controller, "_gallery");
        Click(badges[0]);                                // earned, but no artwork to show
        Assert.False(gallery.gameObject.activeSelf);
        // The SledRacer badge has artwork, so tapping it stops its shine and opens the gallery
        // titled "Sled Errands" on the green image.
        Click(badges[1]);
        World.Frames(2);
        Assert.False(Shine(badges[1]).activeSelf);
        Assert.Equal("Sled Errands", controller.GalleryText.text);
        Assert.Equal(Color.green, Shown(gallery, 0));

        profiles.GetCurrentProfile().SeenBadgeState[0] = 1;   // seen once: its table item hovers
        var item = Fill(Inactive("Item").AddComponent<PinboardTableItem>());
        item.UnlockedBy = GalleryType.SnowManStacker;
        // The item is cycled on and off three times for a second each before the final activation.
        // Its height after one frame must lie between 1.5 and 1.7.
        for (int i = 0; i < 3; i++) { item.gameObject.SetActive(true); Engine.Run(1f); item.gameObject.SetActive(false); }
        item.gameObject.SetActive(true);
        Engine.Frame();
        Assert.InRange(((RectTransform)item.transform).anchoredPosition.y, 1.5f, 1.7f);
    }

    /// <summary>
    /// A single earned badge with none seen selects the first-time clip after 1.1 s.
    /// </summary>
    [Fact]
    public void PinboardVoicePlaysTheFirstTimeClipUntilSomeBadgeHasBeenSeen() {
        using var world = new World();
        World.StartApp().Profiles.AddBadge(GalleryType.FaceMaker);
        var voice = MakeVoice();
        Engine.Run(1.1f);
        Assert.Equal("_firstTimeClip", voice.clip.name);
    }

    /// <summary>
    /// The face starts fully transparent. The two face artworks were added red, then blue, so the
    /// newest is blue.
    /// </summary>
    [Fact]
    public void SpecialBadgeFliesInWithItsVoiceAndTheNewestFacePhotoFadesIn() {
        using var world = new World();
        var profiles = World.StartApp().Profiles;
        AddArt(profiles, GalleryType.FaceMaker, Color.red);
        AddArt(profiles, GalleryType.FaceMaker, Color.blue);
        AddArt(profiles, GalleryType.CookieMaker, Color.green);
        var face = UI<RawImage>("Face");
        face.color = new Color(1f, 1f, 1f, 0f);
        face.gameObject.AddComponent<LoadLatestFace>();
        var canvas = UI("Canvas");
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(1920, 1080);
        var go = Inactive("SpecialBadge", canvas.transform);
        var voice = go.AddComponent<AudioSource>();
        var group = go.AddComponent<CanvasGroup>();
        var image = go.AddComponent<Image>();
        var badge = go.AddComponent<SpecialBadge>();
        badge.VoiceOver = AudioClip.Create("WellDone", 44100 * 2, 1, 44100, false);
        go.SetActive(true);
        // The badge image stays off until Show is called.
        Assert.False(image.enabled);
        Engine.Frame();

        badge.Show();
        // Partway through, the voice plays and the badge is visible with alpha above 0.3. After
        // another 2.5 s it is hidden, fully faded, and resting between x -170 and -140 on the 1920
        // by 1080 canvas.
        Engine.Run(2.5f);
        Assert.Same(badge.VoiceOver, voice.clip);
        Assert.True(voice.isPlaying && image.enabled && group.alpha > 0.3f);
        Engine.Run(2.5f);
        Assert.False(image.enabled);
        Assert.Equal(0f, group.alpha);
        Assert.InRange(((RectTransform)go.transform).anchoredPosition.x, -170f, -140f);

        // LoadLatestFace ignores the cookie art and shows the newest face photo, blue, faded in to
        // full alpha.
        Assert.Equal(Color.blue, ((Texture2D)face.texture).GetPixel(0, 0));
        Assert.True(face.color.a >= 1f);
    }
}
