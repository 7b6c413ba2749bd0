/*
 * Exercises the shared game components through a simulated engine. Each test builds objects in a
 * fresh World, sets input or audio through Engine, advances time with Engine.Frame or Engine.Run,
 * and asserts on component state. Fields are set by name through Host.SetField, World.Make or
 * World.Set while the object is still inactive, and the object is activated afterwards, so its
 * startup sees those values. Taps are read through InputManager, voices through the
 * VoiceOverManager singleton, and scene loads through Application.loadedLevelName.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

/// <summary>The parts several games share: taps, voice-overs, tutorials, score widgets, scene helpers.</summary>
public class SharedPartsTests {
    /// <summary>
    /// Builds a one-channel clip at 1000 samples a second, so seconds * 1000 samples gives a clip
    /// of that length; for example, 2f gives 2000 samples, which is two seconds.
    /// </summary>
    private static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false); }

    /// <summary>
    /// The first argument 0 matches the finger that GetTap() reads by default. The GetTap(1) check
    /// further down relies on this.
    /// </summary>
    private static Touch Finger(Vector2 at, TouchPhase phase) { return new Touch(0, at, phase); }

    /// <summary>
    /// Touch and mouse go through the same tap: down only on the first frame, press while held, up
    /// on release. The position comes from whichever input is active.
    /// </summary>
    [Fact]
    public void TapIsDownOnItsFramePressWhileHeldAndUpOnReleaseForTouchAndMouse() {
        using var world = new World();
        var seen = new List<string>();
        // Each step runs one frame and records the tap as flag letters plus its position. GetTap()
        // must return the same object as GetTap(0), so a read with no argument is a read of finger
        // 0.
        void Step() {
            Engine.Frame();
            var t = InputManager.GetTap();
            Assert.Same(t, InputManager.GetTap(0));
            seen.Add((t.down ? "d" : "") + (t.press ? "p" : "") + (t.up ? "u" : "") + "@" + t.position.x + "," + t.position.y);
        }

        Engine.SetTouches(Finger(new Vector2(10, 20), TouchPhase.Began)); Step();
        Engine.SetTouches(Finger(new Vector2(15, 25), TouchPhase.Moved)); Step();
        Engine.SetTouches(Finger(new Vector2(16, 26), TouchPhase.Ended)); Step();
        // With no touch and no mouse held, the tap has no flags and position 0,0. The last touch
        // position is not kept.
        Engine.SetTouches(); Step();
        // The mouse is held for two frames: down and press on the first, press alone on the
        // second.
        Engine.SetMouse(new Vector3(300, 400), true); Step(); Step();
        // The up frame carries the release position 310,410, and the next frame keeps it with no
        // flags. The touch case above dropped to 0,0 instead.
        Engine.SetMouse(new Vector3(310, 410), false); Step(); Step();

        Assert.Equal(new[] { "dp@10,20", "p@15,25", "u@16,26", "@0,0", "dp@300,400", "p@300,400", "u@310,410", "@310,410" }, seen);
    }

    [Fact]
    public void TapReadsTouchBeforeMouseOnlyForItsOwnFingerAndMissesNoPressBetweenReads() {
        using var world = new World();
        // Mouse and touch are held at once, and the expected position 50,60 is the touch's, so
        // touch is read first. The Stationary phase gives press without down.
        Engine.SetMouse(new Vector3(1, 1), true);
        Engine.SetTouches(Finger(new Vector2(50, 60), TouchPhase.Stationary));
        Engine.Frame();
        var tap = InputManager.GetTap();
        Assert.True(tap.press && !tap.down);
        Assert.Equal(new Vector3(50, 60), tap.position);
        // Finger 1 has no touch, and the held mouse does not count for it.
        Assert.False(InputManager.GetTap(1).press);

        // Released and pressed again on frames where nobody read the tap: the new press is still down.
        Engine.SetTouches();
        Engine.SetMouse(new Vector3(1, 1), false); Engine.Frame();
        Engine.SetMouse(new Vector3(2, 2), true); Engine.Frame();
        // Down is still reported here even though neither the release frame nor the press frame
        // was ever read.
        Assert.True(InputManager.GetTap().down);
    }

    [Fact]
    public void VoiceOverPlaysClipNReportsItsEndAndResetStopsIt() {
        using var world = new World();
        // The clip lengths of 2 s and 1 s set the timing below: v0 is still playing at 1 s and has
        // ended by 2.1 s.
        var clips = new[] { Clip("v0", 2f), Clip("v1", 1f) };
        var voices = World.Make<VoiceOverManager>("VoiceOver", ("_voices", clips));
        var treeVoice = World.Make<TreeVoice>("TreeVoice");
        // TreeVoice hears each voice end. The test expects its first end to start voice 1 and its
        // _index to reach 1.
        voices.OnVoiceEnd.AddListener(treeVoice.OnEndVoice);
        var source = voices.GetComponent<AudioSource>();
        // One frame runs before VoiceOverManager.Instance is used.
        Engine.Frame();

        VoiceOverManager.Instance.StartVoice(0);
        Engine.Run(1f);
        Assert.True(source.isPlaying);
        Assert.Same(clips[0], source.clip);
        Engine.Run(1.1f);   // v0 ended: TreeVoice's first end starts voice 1
        Assert.Same(clips[1], source.clip);
        Assert.True(source.isPlaying);

        VoiceOverManager.Instance.Reset();
        Assert.False(source.isPlaying);
        Engine.Run(2f);     // a reset voice reports no end
        // Two plays, v0 and v1 once each. Nothing restarted during the 2 s after Reset.
        Assert.Equal(2, source.PlayCount);
        // _index stays at 1 because the voice stopped by Reset never reported its end.
        Assert.Equal(1, World.Get(treeVoice, "_index"));

        // The enum overload picks from the same clip array, at the enum's integer value.
        VoiceOverManager.Instance.StartVoice(VoiceType.CookieMaker);
        Assert.Same(clips[(int)VoiceType.CookieMaker], source.clip);
    }

    [Fact]
    public void IntroVoPlaysAfterItsDelayAndReplaysAfterQuietUntilInput() {
        using var world = new World();
        var go = new GameObject("IntroVO");
        // Kept inactive until the clip and the 1 s delay are set. playOnAwake is off so that only
        // IntroVO starts the source.
        go.SetActive(false);
        go.AddComponent<AudioSource>().playOnAwake = false;
        var vo = go.AddComponent<IntroVO>();
        Host.SetField(vo, "_introClip", Clip("intro", 3f));
        Host.SetField(vo, "delay", 1f);
        go.SetActive(true);
        var source = go.GetComponent<AudioSource>();

        // 0.9 s is before the 1 s delay; after the next 0.2 s (1.1 s in all) the intro is playing.
        Engine.Run(0.9f);
        Assert.Equal(0, source.PlayCount);
        Engine.Run(0.2f);
        Assert.True(source.isPlaying);
        Engine.Run(18.5f);  // 15 s + clip + delay without input, then the delay again
        // At 19.6 s in all: 1 s delay + 3 s clip + 15 s quiet = 19 s, and the repeat delay runs
        // until 20 s. So one play still; by 20.6 s there are two.
        Assert.Equal(1, source.PlayCount);
        Engine.Run(1f);
        Assert.Equal(2, source.PlayCount);

        // A mouse press counts as input and stops any further replay over the next 40 s.
        Engine.SetMouse(Vector3.zero, true);
        Engine.Run(40f);
        Assert.Equal(2, source.PlayCount);
    }

    [Fact]
    public void SwipeTutorialFadesInSwipesTheHandAndHidesOnFirstTap() {
        using var world = new World();
        // The root and hand start inactive so the tutorial starts with its points, a 1 s swipe
        // time, one loop and the curve already set.
        var root = new GameObject("SwipeTutorial");
        root.SetActive(false);
        var hand = World.Object("Hand", root.transform);
        var group = hand.AddComponent<CanvasGroup>();
        hand.SetActive(false);
        var from = World.Object("From", root.transform).transform;
        var to = World.Object("To", root.transform).transform;
        from.localPosition = new Vector3(0, 0, 0);
        to.localPosition = new Vector3(100, 0, 0);
        var tutorial = root.AddComponent<SwipeTutorial>();
        Host.SetField(tutorial, "_wishWriter", hand.transform);
        Host.SetField(tutorial, "_positions", new[] { from, to });
        Host.SetField(tutorial, "_time", 1f);
        Host.SetField(tutorial, "_loops", 1);
        // A straight curve from (0,0) to (1,1), so the hand's position along the swipe follows the
        // elapsed fraction of _time.
        Host.SetField(tutorial, "_curve", new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1)));
        root.SetActive(true);

        // At 1.1 s the hand is shown and only partly faded in, with alpha between 0.1 and 0.3.
        Engine.Run(1.1f);
        Assert.True(hand.activeSelf);
        Assert.InRange(group.alpha, 0.1f, 0.3f);
        Engine.Run(1.7f + 0.5f);    // faded in, then half-way through the swipe
        Assert.Equal(1f, group.alpha);
        // Half-way through the 1 s swipe on the straight curve, the hand is near x = 50 on the 0
        // to 100 path.
        Assert.InRange(hand.transform.localPosition.x, 40f, 60f);
        Engine.Run(0.6f);
        // End of the swipe: the hand is at the To point, x = 100.
        Assert.Equal(100f, hand.transform.localPosition.x, 3);
        Engine.Run(0.5f);           // back to the start for the second swipe
        Assert.Equal(0f, hand.transform.localPosition.x, 3);

        // The first tap hides the whole tutorial root, which also takes the hand out of the
        // hierarchy.
        Engine.SetMouse(new Vector3(5, 5), true);
        Engine.Frame();
        Assert.False(root.activeSelf);
        Assert.False(hand.activeInHierarchy);
    }

    [Fact]
    public void HealthBarShowsLivesAndScore() {
        using var world = new World();
        var bar = World.Make<HealthBar>("HealthBar",
            ("HealthImages", Enumerable.Range(0, 3).Select(i => new GameObject("Life" + i, typeof(Image)).GetComponent<Image>()).ToArray()),
            ("ScoreText", new GameObject("Score", typeof(Text)).GetComponent<Text>()));
        // Two lives show the first two of three images. The score shows as plain integer text.
        bar.UpdateHealth(2);
        bar.UpdateScore(120);
        Assert.Equal(new[] { true, true, false }, bar.HealthImages.Select(i => i.gameObject.activeSelf));
        Assert.Equal("120", bar.ScoreText.text);
    }

    [Fact]
    public void ImageNumberAlignsByItsWidthAndKeepsTheEndIconLast() {
        using var world = new World();
        // Each sprite is w wide and 60 tall, and named so that the concatenated-name assert below
        // can read the digits back.
        Sprite Sprite(string name, int w) { var s = UnityEngine.Sprite.Create(new Texture2D(w, 60), new Rect(0, 0, w, 60), Vector2.zero); s.name = name; return s; }
        var go = new GameObject("Number", typeof(RectTransform));
        ((RectTransform)go.transform).anchoredPosition = new Vector2(10, 5);
        go.SetActive(false);
        var number = go.AddComponent<ImageNumber>();
        // All ten digit sprites are 40 wide.
        number.NumeralSprites = Enumerable.Range(0, 10).Select(d => Sprite(d.ToString(), 40)).ToArray();
        Host.SetField(number, "_alignment", ImageNumber.Alignment.Left);
        Host.SetField(number, "_endIcon", Sprite("icon", 20));
        go.SetActive(true);

        number.ChangeNumber(7);
        // Going from 7 to 305 leaves only the images for 3, 0, 5 and the icon; nothing is left
        // over from 7.
        number.ChangeNumber(305);

        Assert.Equal("305icon", string.Concat(number.GetComponentsInChildren<Image>().Select(i => i.sprite.name)));
        // Left alignment shifts the object right by half its width: 3 digits × 40 + icon 20 = 140,
        // half is 70, so x = 10 + 70.
        Assert.Equal(new Vector2(10 + 70, 5), ((RectTransform)go.transform).anchoredPosition);
        Host.SetField(number, "_alignment", ImageNumber.Alignment.Right);
        number.ChangeNumber(12);
        // With 12: 2 × 40 + 20 = 100, half is 50, and x = 10 − 50. The shift is taken from the
        // starting x of 10, not from the 80 left by the previous number.
        Assert.Equal(new Vector2(10 - 50, 5), ((RectTransform)go.transform).anchoredPosition);
    }

    [Fact]
    public void SceneHelpersEnableByDelayFireStartPlayIntroThenLoopAndLeaveOnAnimatorExit() {
        using var world = new World();
        // The app starts with a scene named "Next" available. The loaded level is expected to stay
        // "Start" until the animator leaves its state.
        World.StartApp(World.Scene("Next"));

        var soon = new GameObject("Soon");
        var late = new GameObject("Late");
        // Two objects to enable, after 0.5 s and after 2 s.
        World.Make<ObjectEnabler>("Enabler", ("_objects", new[] {
            new EnabledObject { _gameObject = soon, _delay = 0.5f }, new EnabledObject { _gameObject = late, _delay = 2f } }));
        var gameOver = World.Make<GameOverScreen>("GameOver");
        var onStart = new UnityEvent();
        // StartEvent invokes _start, which hides GameOver, so it is inactive by the first frame.
        onStart.AddListener(gameOver.Hide);
        World.Make<StartEvent>("StartEvent", ("_start", onStart));
        var music = new GameObject("Music");
        music.SetActive(false);
        var source = music.AddComponent<AudioSource>();
        var scheduler = music.AddComponent<AudioScheduler>();
        // The clip lengths set the expected order: intro for 1 s, mainA for 2 s, mainB for 1 s.
        var intro = Clip("intro", 1f); var mainA = Clip("mainA", 2f); var mainB = Clip("mainB", 1f);
        Host.SetField(scheduler, "_introClips", new[] { intro });
        Host.SetField(scheduler, "_mainClips", new[] { mainA, mainB });
        music.SetActive(true);
        var animator = new GameObject("Curtain");
        animator.SetActive(false);
        var transition = animator.AddComponent<AnimatorTransition>();
        Host.SetField(transition, "_sceneToLoad", "Next");
        Host.SetField(transition, "_animationName", "Open");
        // The Open state is set on the animator before the transition is activated, with "Open" as
        // its watched animation name.
        animator.GetComponent<Animator>().Play("Open");
        animator.SetActive(true);

        // A second scheduler with looping off and a single main clip, to compare against the
        // looping one.
        var once = World.Set(new GameObject("Once", typeof(AudioSource)).AddComponent<AudioScheduler>(),
            "_introClips", new[] { intro }, "_mainClips", new[] { mainB }, "_loopMainClips", false).GetComponent<AudioSource>();
        var clips = new List<AudioClip>();
        // 270 frames make 4.5 s, which gives 60 frames a second.
        for (int i = 0; i < 270; i++) {   // 4.5 s
            Engine.Frame();
            // Records a clip only when it changes, so each play shows up once in the list.
            if (clips.LastOrDefault() != source.clip) clips.Add(source.clip);
            if (i == 0) Assert.False(soon.activeSelf || late.activeSelf || gameOver.gameObject.activeSelf);
            // Frame 60 is about 1 s: past the 0.5 s delay and before the 2 s one.
            if (i == 60) Assert.True(soon.activeSelf && !late.activeSelf);
        }
        Assert.True(late.activeSelf);
        // intro from 0 to 1 s, mainA from 1 to 3 s, mainB from 3 to 4 s, then mainA again: after
        // the single intro, the main clips loop in order.
        Assert.Equal(new[] { intro, mainA, mainB, mainA }, clips);
        Assert.Same(mainB, once.clip);                   // looping off: the main clip plays once
        Assert.False(once.isPlaying);
        Assert.Equal("Start", Application.loadedLevelName);

        // Leaving Open makes AnimatorTransition load _sceneToLoad within 20 frames.
        animator.GetComponent<Animator>().Play("Closed");
        for (int i = 0; i < 20 && Application.loadedLevelName != "Next"; i++) Engine.Frame();
        Assert.Equal("Next", Application.loadedLevelName);
    }
}
