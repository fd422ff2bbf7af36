/*
 * Checks the game's support components one at a time in a world cleared per test. EventManager
 * tests call its raise methods directly and read what registered handlers wrote into the shared
 * log. InputHandler tests set key, pad, axis and touch state, then Frame takes one step and
 * returns that step's log entries in the order they were raised. The remaining tests check
 * objects, printed lines and mesh data after steps or scene loads.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using XboxCtrlrInput;
using Xunit;

/// <summary>
/// The parts the game rests on: EventManager, InputHandler, ObjectPooler, audio, visual helpers,
/// KillList and GameStats, driven through the stand-in's frame loop.
/// </summary>
public class PartsTests
{
    /// <summary>
    /// xUnit makes a new class instance per test, so entries never carry over between tests.
    /// </summary>
    private readonly List<string> log = new List<string>();

    /// <summary>
    /// Invariant culture and at most two decimals, so -0.5 prints as "-0.5" and 0.8 as "0.8" in any
    /// locale.
    /// </summary>
    private static string F(float v)
    {
        return v.ToString("0.##", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A bare EventManager: nothing polls input into it, so only direct raise calls reach handlers.
    /// </summary>
    private static EventManager Events()
    {
        World.Clear();
        return new GameObject("Events").AddComponent<EventManager>();
    }

    /// <summary>A main camera and an InputHandler, which makes the EventManager it forwards to.</summary>
    private static EventManager Handler(float sensitivity)
    {
        World.Clear();
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        new GameObject("Input").AddComponent<InputHandler>().axisSensitivity = sensitivity;
        // Handlers are registered on this instance, the one the InputHandler raises events on.
        return Singleton<EventManager>.Instance;
    }

    private List<string> Frame()
    {
        // Returns a copy, so a later Frame clearing the log leaves earlier results intact.
        log.Clear();
        Host.Step();
        return new List<string>(log);
    }

    [Fact]
    public void EventManagerRaisesKeyNamedPadAndAxisEvents()
    {
        // Only exact matches fire: KeyCode.A, the lowercase name, pad 1 and RightStickY have no
        // handlers, and each handler receives the raised key, pad, axis and value.
        EventManager events = Events();
        events.RegisterKeyDownEvent(KeyCode.Space, k => log.Add("down " + k));
        events.RegisterKeyUpEvent(KeyCode.Space, k => log.Add("up " + k));
        events.RegisterNamedEvent("SPAWN", () => log.Add("SPAWN"));
        events.RegisterControllerButtonDownEvent(2, XboxButton.A, (p, b) => log.Add("pad " + p + " " + b));
        events.RegisterControllerAxisMoveEvent(3, XboxAxis.RightStickX, (p, a, v) => log.Add("axis " + p + " " + a + " " + F(v)));

        events.KeyIsDown(KeyCode.Space);
        events.KeyIsUp(KeyCode.Space);
        events.KeyIsDown(KeyCode.A);
        events.NamedEventOccurred("SPAWN");
        events.NamedEventOccurred("spawn");
        events.ControllerButtonIsDown(2, XboxButton.A);
        events.ControllerButtonIsDown(1, XboxButton.A);
        events.ControllerButtonIsUp(2, XboxButton.A);
        events.ControllerAxisHasMoved(3, XboxAxis.RightStickX, -0.5f);
        events.ControllerAxisHasMoved(3, XboxAxis.RightStickY, 1f);

        Assert.Equal(new[] { "down Space", "up Space", "SPAWN", "pad 2 A", "axis 3 RightStickX -0.5" }, log);
    }

    [Fact]
    public void PadNumbersAreClampedOnRegisterAndUnregister()
    {
        // Pad numbers are clamped to 1 to 4 when registering and raising: the handler registered
        // at 0 sits on pad 1 and answers raises on 1 and 0, yet receives the raw number, and 9
        // becomes 4. Unregistering with -3 and 7 clamps the same way, so both handlers go.
        EventManager events = Events();
        EventManager.ControllerButtonEventHandler low = (p, b) => log.Add("low " + p);
        EventManager.ControllerAxisEventHandler high = (p, a, v) => log.Add("high " + p);
        events.RegisterControllerButtonDownEvent(0, XboxButton.B, low);
        events.RegisterControllerAxisMoveEvent(9, XboxAxis.LeftStickY, high);

        events.ControllerButtonIsDown(1, XboxButton.B);
        events.ControllerButtonIsDown(0, XboxButton.B);
        events.ControllerAxisHasMoved(4, XboxAxis.LeftStickY, 1f);
        Assert.Equal(new[] { "low 1", "low 0", "high 4" }, log);

        log.Clear();
        events.UnregisterControllerButtonDownEvent(-3, XboxButton.B, low);
        events.UnregisterControllerAxisMoveEvent(7, XboxAxis.LeftStickY, high);
        events.ControllerButtonIsDown(1, XboxButton.B);
        events.ControllerAxisHasMoved(4, XboxAxis.LeftStickY, 1f);
        Assert.Empty(log);
    }

    [Fact]
    public void SeveralHandlersShareAKeyUntilTheLastIsUnregistered()
    {
        // Handlers run in registration order; removing one leaves the other, and registering again
        // after both were removed leaves S listed once in keys.
        EventManager events = Events();
        EventManager.KeyEventHandler first = k => log.Add("first");
        EventManager.KeyEventHandler second = k => log.Add("second");
        events.RegisterKeyDownEvent(KeyCode.S, first);
        events.RegisterKeyDownEvent(KeyCode.S, second);
        events.KeyIsDown(KeyCode.S);
        events.UnregisterKeyDownEvent(KeyCode.S, first);
        events.KeyIsDown(KeyCode.S);
        events.UnregisterKeyDownEvent(KeyCode.S, second);
        events.KeyIsDown(KeyCode.S);
        events.RegisterKeyDownEvent(KeyCode.S, first);
        events.KeyIsDown(KeyCode.S);

        Assert.Equal(new[] { "first", "second", "second", "first" }, log);
        Assert.Equal(new[] { KeyCode.S }, events.keys);
    }

    [Fact]
    public void CtrlAltShiftFlagsFollowEitherSide()
    {
        // The flags track the modifier, not the side: right Control up clears a flag set by left
        // Control. Modifier keys still reach their own handlers, and the Shift flag keeps updating
        // after that handler is removed.
        EventManager events = Events();
        EventManager.KeyEventHandler own = k => log.Add("own " + k);
        events.RegisterKeyDownEvent(KeyCode.LeftShift, own);

        events.KeyIsDown(KeyCode.LeftControl);
        events.KeyIsDown(KeyCode.RightAlt);
        Assert.True(events.isCtrlDown && events.isAltDown && !events.isShiftDown);
        events.KeyIsDown(KeyCode.LeftShift);
        Assert.True(events.isShiftDown);
        Assert.Equal(new[] { "own LeftShift" }, log);

        events.KeyIsUp(KeyCode.RightControl);
        events.KeyIsUp(KeyCode.LeftAlt);
        Assert.False(events.isCtrlDown || events.isAltDown);

        events.UnregisterKeyDownEvent(KeyCode.LeftShift, own);
        events.KeyIsUp(KeyCode.RightShift);
        events.KeyIsDown(KeyCode.LeftShift);
        Assert.True(events.isShiftDown);
    }

    [Fact]
    public void InputHandlerForwardsKeysPadsAndAxesOnWindows()
    {
        // Within a step the stick move comes first, then key down, button down and button hold;
        // the first pressed step raises both down and hold, later steps only hold.
        EventManager events = Handler(0.2f);
        events.RegisterKeyDownEvent(KeyCode.Space, k => log.Add("down " + k));
        events.RegisterKeyUpEvent(KeyCode.Space, k => log.Add("up " + k));
        events.RegisterControllerButtonDownEvent(2, XboxButton.A, (p, b) => log.Add("A down " + p));
        events.RegisterControllerButtonHoldEvent(2, XboxButton.A, (p, b) => log.Add("A held " + p));
        events.RegisterControllerButtonUpEvent(2, XboxButton.A, (p, b) => log.Add("A up " + p));
        events.RegisterControllerAxisMoveEvent(2, XboxAxis.LeftStickX, (p, a, v) => log.Add("move " + p + " " + F(v)));
        events.RegisterNamedEvent("FORCE_IDLE_2", () => log.Add("idle 2"));

        Input.SetKey(KeyCode.Space, true);
        XCI.SetButton(2, XboxButton.A, true);
        XCI.SetAxis(2, XboxAxis.LeftStickX, 0.8f);
        Assert.Equal(new[] { "move 2 0.8", "down Space", "A down 2", "A held 2" }, Frame());
        Assert.Equal(new[] { "move 2 0.8", "A held 2" }, Frame());

        Input.SetKey(KeyCode.Space, false);
        XCI.SetButton(2, XboxButton.A, false);
        XCI.SetAxis(2, XboxAxis.LeftStickX, 0f);
        // The stick back at 0 raises no move but FORCE_IDLE_ plus the pad number, ahead of the
        // releases.
        Assert.Equal(new[] { "idle 2", "up Space", "A up 2" }, Frame());

        // Touch platforms poll no keys, pads or sticks.
        Application.platform = RuntimePlatform.Android;
        Input.SetKey(KeyCode.Space, true);
        XCI.SetButton(2, XboxButton.A, true);
        Assert.Empty(Frame());
    }

    [Fact]
    public void AxisSensitivityCountsTheOtherAxisAndOnlyTheLeftStickForcesIdle()
    {
        // With sensitivity 0.3, LeftStickX at 0.2 is still raised because LeftStickY at 0.25
        // counts toward the stick; with LeftStickY at 0 the stick falls below and FORCE_IDLE_1
        // replaces the move.
        EventManager events = Handler(0.3f);
        events.RegisterControllerAxisMoveEvent(1, XboxAxis.LeftStickX, (p, a, v) => log.Add("LX " + F(v)));
        events.RegisterControllerAxisMoveEvent(1, XboxAxis.RightStickY, (p, a, v) => log.Add("RY " + F(v)));
        events.RegisterNamedEvent("FORCE_IDLE_1", () => log.Add("idle"));

        XCI.SetAxis(1, XboxAxis.LeftStickX, 0.2f);
        XCI.SetAxis(1, XboxAxis.LeftStickY, 0.25f);
        Assert.Equal(new[] { "LX 0.2" }, Frame());
        XCI.SetAxis(1, XboxAxis.LeftStickY, 0f);
        Assert.Equal(new[] { "idle" }, Frame());
        XCI.SetAxis(1, XboxAxis.LeftStickX, -0.5f);
        Assert.Equal(new[] { "LX -0.5" }, Frame());
        // RightStickX at 0.35 carries RightStickY's 0.1 over the threshold, while the resting
        // right stick raised no idle earlier; LeftStickX at -0.5 is raised again every step.
        XCI.SetAxis(1, XboxAxis.RightStickY, 0.1f);
        XCI.SetAxis(1, XboxAxis.RightStickX, 0.35f);
        Assert.Equal(new[] { "LX -0.5", "RY 0.1" }, Frame());
    }

    [Fact]
    public void TouchesReachTheColliderUnderThemByPhaseOnAndroid()
    {
        EventManager events = Handler(0.2f);
        Application.platform = RuntimePlatform.Android;
        Host.Step();
        // Android makes the camera black on the next step; a touch began turns it white.
        Assert.Equal(Color.black, Camera.main.backgroundColor);

        var button = new GameObject("Button");
        button.transform.position = new Vector3(5, 5, 0);
        var box = button.AddComponent<BoxCollider2D>();
        box.size = new Vector2(2, 2);
        events.RegisterTouchBeganEvent(box, t => log.Add("began"));
        events.RegisterTouchMovedEvent(box, t => log.Add("moved"));
        events.RegisterTouchStationaryEvent(box, t => log.Add("stationary"));
        events.RegisterTouchEndedEvent(box, t => log.Add("ended " + F(t.position.x)));

        // (5.5, 4.5) lies in the 2 by 2 box around (5, 5), x and y from 4 to 6, while (8, 5) is
        // outside and raises nothing. The ended handler gets the touch's x of 5.5; a canceled
        // touch raises nothing.
        var on = new Vector2(5.5f, 4.5f);
        Input.SetTouches(new Touch(on, TouchPhase.Began), new Touch(new Vector2(8, 5), TouchPhase.Began));
        Assert.Equal(new[] { "began" }, Frame());
        Assert.Equal(Color.white, Camera.main.backgroundColor);
        Input.SetTouches(new Touch(on, TouchPhase.Moved));
        Assert.Equal(new[] { "moved" }, Frame());
        Input.SetTouches(new Touch(on, TouchPhase.Stationary));
        Assert.Equal(new[] { "stationary" }, Frame());
        Input.SetTouches(new Touch(on, TouchPhase.Ended));
        Assert.Equal(new[] { "ended 5.5" }, Frame());
        Input.SetTouches(new Touch(on, TouchPhase.Canceled));
        Assert.Empty(Frame());

        // A handler kept over a scene load turns touches into world space with the new scene's camera.
        Object.DontDestroyOnLoad(Object.FindObjectOfType<InputHandler>());
        // The new camera sits at x 20, so the same touch now lands near x 25.5 and hits the button
        // at (25, 5).
        Host.RegisterScene("Touch", () => new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>()
            .transform.position = new Vector3(20, 0, -10));
        Host.LoadScene("Touch");
        button = new GameObject("Button");
        button.transform.position = new Vector3(25, 5, 0);
        box = button.AddComponent<BoxCollider2D>();
        box.size = new Vector2(2, 2);
        events.RegisterTouchBeganEvent(box, t => log.Add("began"));
        Input.SetTouches(new Touch(on, TouchPhase.Began));
        Assert.Equal(new[] { "began" }, Frame());
    }

    private static GameObject Prefab(string name)
    {
        var prefab = new GameObject(name);
        Host.MakePrefab(prefab);
        return prefab;
    }

    [Fact]
    public void ObjectPoolerSpawnsFromItsPoolAndTakesBack()
    {
        World.Clear();
        var pooler = new GameObject("Pools").AddComponent<ObjectPooler>();
        GameObject prefab = Prefab("Bullet");
        // Two instances become children of the pooler; Spawn reuses one, keeping the count at 2,
        // the name and the parent, and leaves the prefab active.
        pooler.CreatePool(prefab, 2);
        Assert.Equal(2, pooler.transform.childCount);

        GameObject bullet = pooler.Spawn(prefab, new Vector3(1, 2, 3));
        Assert.True(bullet.activeSelf);
        Assert.Equal("Bullet", bullet.name);
        Assert.Equal(new Vector3(1, 2, 3), bullet.transform.position);
        Assert.Same(pooler.transform, bullet.transform.parent);
        Assert.Equal(2, pooler.transform.childCount);
        Assert.True(prefab.activeSelf);

        pooler.Recycle(bullet);
        Assert.False(bullet.activeSelf);
        Assert.False(pooler.IsSpawned(bullet));
    }

    [Fact]
    public void SpawnTakesTheOldestIdleInstanceAndCountsTheSpawned()
    {
        World.Clear();
        var pooler = new GameObject("Pools").AddComponent<ObjectPooler>();
        GameObject prefab = Prefab("Bullet");
        pooler.CreatePool(prefab, 2);
        // The pool holds 2, so the third Spawn makes a new instance: three distinct active
        // objects.
        GameObject a = pooler.Spawn(prefab), b = pooler.Spawn(prefab), c = pooler.Spawn(prefab);
        Assert.Equal(3, new HashSet<GameObject>(new[] { a, b, c }).Count);
        Assert.Equal(3, pooler.GetNumberActive(prefab));

        pooler.Recycle(b);
        pooler.Recycle(a);
        // A second Recycle of b changes nothing, leaving c the only active one; idle instances
        // return in recycle order, b before a.
        pooler.Recycle(b);
        Assert.Equal(1, pooler.GetNumberActive(prefab));
        Assert.Same(b, pooler.Spawn(prefab));
        Assert.Same(a, pooler.Spawn(prefab));
        List<GameObject> active = pooler.GetListOfActive(prefab);
        Assert.True(active.Count == 3 && active.Contains(a) && active.Contains(b) && active.Contains(c));
    }

    [Fact]
    public void RecycleAllAndDestroyEmptyThePools()
    {
        World.Clear();
        var pooler = new GameObject("Pools").AddComponent<ObjectPooler>();
        GameObject bullet = Prefab("Bullet"), shell = Prefab("Shell");
        // Spawn without CreatePool still works, as each prefab gets a pool on first use.
        GameObject b1 = pooler.Spawn(bullet), b2 = pooler.Spawn(bullet), s1 = pooler.Spawn(shell);

        pooler.RecycleAll(bullet);
        Assert.Equal(0, pooler.GetNumberActive(bullet));
        Assert.True(pooler.IsSpawned(s1));
        pooler.RecycleAll();
        Assert.False(s1.activeSelf);

        GameObject b3 = pooler.Spawn(bullet);
        // DestroyPooled removes the idle shell and DestroyAll bullets both active and idle; they
        // compare equal to null after the next step, and the emptied pool can still spawn.
        pooler.DestroyPooled(shell);
        pooler.DestroyAll(bullet);
        Host.Step();
        Assert.True(b1 == null && b2 == null && b3 == null && s1 == null);
        Assert.True(pooler.Spawn(bullet) != null);
    }

    [Fact]
    public void AudioLoopsEachScenesMusicAndReusesStoppedSources()
    {
        World.Load("MainMenu1");
        Host.Step();
        Assert.Contains("sound menuBackgroundMusic (loop)", World.Printed);
        Host.LoadScene("Exhibition1");
        Host.Step();
        Assert.Contains("sound gameBackroundMusic (loop)", World.Printed);

        var audio = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
        audio.PlayClip(audio.glassBreakClip, Vector3.zero);
        Assert.EndsWith(" sound glassBreakClip", World.Printed.TrimEnd());
        int printed = World.Printed.Length;
        // An empty clip array plays and prints nothing.
        audio.PlayClip(new AudioClip[0], Vector3.zero);
        Assert.Equal(printed, World.Printed.Length);

        // A new looped clip takes another source while the first plays; once stopped, that source
        // is handed out again with attackHitClips[0].
        AudioSource siren = audio.PlayLoopedClip(audio.helicopterAudioClip, Vector3.zero);
        AudioSource alarm = audio.PlayLoopedClip(audio.vaultCrackClip, Vector3.zero);
        Assert.NotSame(siren, alarm);
        Assert.EndsWith(" sound vaultCrackClip (loop)", World.Printed.TrimEnd());
        siren.Stop();
        Assert.Same(siren, audio.PlayLoopedClip(audio.attackHitClips, Vector3.zero));
        Assert.True(siren.isPlaying && siren.clip == audio.attackHitClips[0]);
    }

    [Fact]
    public void VisualHelpersDrawBuildAndTurn()
    {
        World.Load("Exhibition1");
        Host.Step();
        Assert.Contains("draw 1x1 texture on GroundSplats at (0, 0, 512, 512)", World.Printed);
        Assert.Null(RenderTexture.active);

        var ring = new GameObject("Ring").AddComponent<CircleMesh>();
        ring.radialSegments = 10;
        ring.radius = 2;
        // Ten segments of radius 2 give 80 vertices and 243 indices, all within 2 of the origin;
        // vertex 1 is (0, 2, 0) and the last six indices form (0, 79, 1) and (0, 1, 2).
        ring.Rebuild();
        Mesh circle = ring.GetComponent<MeshFilter>().mesh;
        Assert.Equal(80, circle.vertices.Length);
        Assert.Equal(243, circle.triangles.Length);
        Assert.All(circle.vertices, v => Assert.InRange(v.magnitude, 0f, 2.0001f));
        Assert.Equal(new Vector3(0, 2, 0), circle.vertices[1]);
        Assert.Equal(new[] { 0, 79, 1, 0, 1, 2 }, circle.triangles[237..]);

        var segment = new GameObject("Segment").AddComponent<HealthSegment>();
        segment.width = 4;
        segment.height = 1;
        // Width 4 and height 1 give a slanted quad, top edge from x 1 to 4, bottom from 0 to 3.
        segment.RebuildMesh();
        Mesh quad = segment.GetComponent<MeshFilter>().mesh;
        Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(1, 1, 0), new Vector3(4, 1, 0), new Vector3(3, 0, 0) }, quad.vertices);
        Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, quad.triangles);

        var light = new GameObject("Light").AddComponent<LightRotate>();
        light.transform.position = new Vector3(1, 4, 0);
        light.angle = 2;
        var officer = new GameObject("SWAT").AddComponent<SWATFreezeXZRotation>();
        officer.transform.eulerAngles = new Vector3(30, 45, 10);

        // After 0.2 s angle 2 has turned the light to a y rotation of 20 degrees without moving
        // it; the officer's x and z are zeroed while y stays 45.
        World.Run(0.2f);
        Assert.Equal(20f, light.transform.eulerAngles.y, 2);
        Assert.Equal(new Vector3(1, 4, 0), light.transform.position);
        Vector3 euler = officer.transform.eulerAngles;
        Assert.Equal(0f, euler.x, 2);
        Assert.Equal(45f, euler.y, 2);
        Assert.Equal(0f, euler.z, 2);
    }

    [Fact]
    public void SplatterMapsWorldXZToPixels()
    {
        World.Clear();
        var ground = new GameObject("Ground").AddComponent<Splatter>();
        ground.renderTexture = new RenderTexture(256, 128, 0) { name = "RT" };
        ground.splatTextures = new[] { new Texture2D(16, 16) { name = "small" }, new Texture2D(64, 64) { name = "big" } };
        ground.minCorner = new Vector2(0, 0);
        ground.maxCorner = new Vector2(40, 20);

        // The 256 by 128 target spans world x 0 to 40 and z 0 to 20, world y ignored. Pixel x is x
        // / 40 * 255 and pixel y z / 20 * 127, fractions dropped, minus half the 32-pixel splat:
        // (20, 5) gives 127 - 16 = 111 and 31 - 16 = 15.
        ground.splat(new Vector3(0, 9, 0), 1, -1, 0.5f);      // min corner, splat centred on it
        ground.splat(new Vector3(40, 0, 20), 1, 1, 0.5f);     // max corner: width-1, height-1
        ground.splat(new Vector3(20, 0, 5), -2, 0, 2f);       // x from world x, y from world z
        string printed = World.Printed;
        Assert.Contains("draw big on RT at (-16, -16, 32, 32)", printed);
        Assert.Contains("draw big on RT at (239, 111, 32, 32)", printed);
        Assert.Contains("draw small on RT at (111, 15, 32, 32)", printed);
    }

    [Fact]
    public void KillListDestroysListedObjectsAndGameStatsOutliveTheRound()
    {
        World.Load("Exhibition1");
        var kill = GameObject.FindGameObjectWithTag("KillList").GetComponent<KillList>();
        GameObject a = new GameObject("a"), b = new GameObject("b");
        // Listed objects are destroyed on the next step and the list is emptied.
        kill.listToKill.Add(a);
        kill.listToKill.Add(b);
        var stats = GameObject.FindGameObjectWithTag("GameStats").GetComponent<GameStats>();
        stats.player3Money = 7;
        Host.Step();
        Assert.True(a == null && b == null);
        Assert.Empty(kill.listToKill);

        // Loading EndMenu1 destroys the KillList but keeps the same GameStats with its values.
        Host.LoadScene("EndMenu1");
        Assert.True(kill == null);
        Assert.Same(stats, GameObject.FindGameObjectWithTag("GameStats").GetComponent<GameStats>());
        Assert.Equal(7, stats.player3Money);
    }
}
