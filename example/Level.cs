/*
 * Builds the round level entirely in code. It sets up the input, player, round, money, extraction
 * and wave managers, and places eight avatars, the vault, two walls, three extraction points and
 * three SWAT spawns with their waypoints. It then adds light, music and, when asked, the tutorial.
 * Level drives the build and calls the helpers Avatar, Bullet, SpritePrefab, Officer, Box and
 * Tutorial. Several prefabs are made once and shared: one health segment for every avatar's
 * HealthBar, one bullet for the PlayerManager and the officers' shooting state, and one officer
 * for both wave managers, which also get the same RoundManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The round's level (Exhibition1) and the tutorial level (GreyBoxTest1, the same with the tutorial on).
/// Layout, seen from the camera in the south: the vault in the middle; the players' first avatars in a column
/// at x = -8 and their second avatars in a column at x = 8, players 1 to 4 from south (z = -6) to north (z = 6),
/// all facing north, so a shot from player n's avatar flies at player n+1's avatar in the same column.
/// SWAT officers come in from the north, the extraction points are in the corners. Cover: a wall on each flank
/// (x = -17 and 17, z from -10 to 17), clear of the sight lines from the spawn points to the columns; an avatar
/// that walks out behind one (to x = -26 or 26, more than an officer's hovering distance beyond it) is out of
/// sight of the spawn points, the officers' ways to the waypoints and the vault, and the vault itself.
/// Components are added in the order their Awake needs: EventManager and PlayerManager before the avatars,
/// an avatar's HealthBar before its PlayerAvatar.
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// Indexed by the 0-based team number that Avatar gets, so player 1 is YELLOW and player 4 is
    /// RED; the order of these four entries sets each player's colour.
    /// </summary>
    private static readonly Player.TeamColor[] Teams =
        { Player.TeamColor.YELLOW, Player.TeamColor.BLUE, Player.TeamColor.GREEN, Player.TeamColor.RED };

    /// <summary>
    /// Builds the scene top-down: managers first, then the avatars and HUD icons, the round and
    /// money set-up, scenery, extraction and SWAT, and finally light, music and the optional
    /// tutorial.
    /// </summary>
    private static void Level(bool tutorial)
    {
        Common();
        new GameObject("EventManager").AddComponent<EventManager>();
        new GameObject("InputHandler").AddComponent<InputHandler>().axisSensitivity = 0.2f;

        PlayerManager players = new GameObject("PlayerManager").AddComponent<PlayerManager>();
        // Four players match the four passes of the avatar loop and the P1 to P4 HUD icons below.
        players.numberOfPlayers = 4;
        players.numberOfChevronTris = 20;
        players.chevronOutsideRadius = 1.2f;
        players.chevronInsideRadius = 1f;
        players.chevronPointerDistanceAway = 0.2f;
        players.chevronPointerHeight = 0.5f;
        players.chevronPointerWidth = 1;
        players.chevronTimeToSwap = 0.3f;
        players.timeBetweenFiring = 1f;
        players.delayBetweenFiring = 0.15f;
        // The bullet prefab is made once here and reused as the officers' bullet when Officer is
        // called further down.
        players.bulletPrefab = Bullet();
        players.SkullNCrossbones = SpritePrefab("SkullNCrossbones");
        players.Revenge = SpritePrefab("Revenge");
        players.revengeScaleTime = 0.5f;
        players.revengeFadeTime = 1f;
        players.revengeScaler = 2f;
        players.revengeShakeScale = 0.2f;
        players.GUIMaleSelected = Sprite("GUIMaleSelected");
        players.GUIMaleUnselected = Sprite("GUIMaleUnselected");
        players.GUIMaleExtracted = Sprite("GUIMaleExtracted");
        players.GUIMaleDead = Sprite("GUIMaleDead");
        players.GUIFemaleSelected = Sprite("GUIFemaleSelected");
        players.GUIFemaleUnselected = Sprite("GUIFemaleUnselected");
        players.GUIFemaleExtracted = Sprite("GUIFemaleExtracted");
        players.GUIFemaleDead = Sprite("GUIFemaleDead");

        // A single health segment object is configured, made a prefab and handed to all eight
        // avatars' HealthBar.
        GameObject segment = new GameObject("HealthSegment");
        HealthSegment segmentShape = segment.AddComponent<HealthSegment>();
        segmentShape.width = 0.5f;
        segmentShape.height = 0.3f;
        Host.MakePrefab(segment);
        for (int p = 0; p < 4; p++)
        {
            // Worked positions: p = 0 gives z = -6 and p = 3 gives z = 6, in steps of 4. The first
            // avatar goes at x = -8 and the second at x = 8, so p = 1 yields P2 A1 at (-8, 0, -2)
            // and P2 A2 at (8, 0, -2).
            Avatar(p, 1, new Vector3(-8, 0, -6 + 4 * p), segment);
            Avatar(p, 2, new Vector3(8, 0, -6 + 4 * p), segment);
        }
        // This loop is 1-based while the avatar loop is 0-based. For p = 2, i = 1 it makes an
        // object both named and tagged P2_HUD_Char_Icon_1. Icon 1 starts with the male unselected
        // sprite and icon 2 with the female one, matching IsMale = number == 1 in Avatar.
        for (int p = 1; p <= 4; p++)
        {
            for (int i = 1; i <= 2; i++)
            {
                string icon = "P" + p + "_HUD_Char_Icon_" + i;
                new GameObject(icon) { tag = icon }.AddComponent<Image>().sprite =
                    i == 1 ? players.GUIMaleUnselected : players.GUIFemaleUnselected;
            }
        }

        // Tagged RoundManager, and also handed directly to both wave managers below.
        RoundManager round = new GameObject("RoundManager") { tag = "RoundManager" }.AddComponent<RoundManager>();
        round.isTutorialLevel = tutorial;
        round.gameMenu = MakeHidden("Game Menu");
        round.timerText = MakeText("Timer Text");
        // timerTextObject is simply the object that carries timerText.
        round.timerTextObject = round.timerText.gameObject;
        round.vaultTextObject = MakeText("Vault Text", "THE VAULT CRACKS IN").gameObject;
        round.gameTextObject = MakeText("Game Text", "EXTRACTION IN").gameObject;
        round.extractionTextObject = MakeText("Extraction Text", "GET TO THE EXTRACTION POINT!").gameObject;
        round.vaultTime = 5f;
        // money.startDelay below is also 5, the same as vaultTime here.
        round.gameTime = 40f;

        GameObject vault = Make("Vault");
        vault.tag = "Vault";
        vault.layer = 9;
        // A marker child 5 units south of the vault, on the camera side.
        Make("Vault Look At", vault.transform, new Vector3(0, 0, -5));
        MoneyManager money = vault.AddComponent<MoneyManager>();
        money.startDelay = 5f;
        money.creditTimer = 2f;
        money.moneyPerCredit = 5;
        money.player1text = MakeText("P1 Money");
        money.player2text = MakeText("P2 Money");
        money.player3text = MakeText("P3 Money");
        money.player4text = MakeText("P4 Money");
        vault.AddComponent<VaultSWATChecker>();
        vault.AddComponent<VaultInteraction>();
        // Through Box the trigger is centred 1.5 up and covers x and z from -2 to 2 and y from 0
        // to 3. The Vault Door at z = -2 sits on its south face and is made at the root, not as a
        // child of the vault.
        Box(vault, new Vector3(4, 3, 4)).isTrigger = true;
        Make("Vault Door", null, new Vector3(0, 0, -2));

        // i = 0 gives x = -17 and i = 1 gives x = 17. A box 27 long centred at z = 3.5 spans 3.5 ±
        // 13.5. These walls are solid, not triggers.
        for (int i = 0; i < 2; i++)
            Box(Make("Wall " + (i + 1), null, new Vector3(-17 + 34 * i, 0, 3.5f)), new Vector3(1, 3, 27));

        // The splat area runs from -20 to 20 on both axes, 40 units, so the 512-texel render
        // target gives 12.8 texels per unit. The third RenderTexture argument asks for a depth
        // buffer of 0 bits.
        Splatter splatter = Make("Ground").AddComponent<Splatter>();
        splatter.splatTextures = new[] { new Texture2D(64, 64) { name = "splatTextures" } };
        splatter.renderTexture = new RenderTexture(512, 512, 0) { name = "GroundSplats" };
        splatter.minCorner = new Vector2(-20, -20);
        splatter.maxCorner = new Vector2(20, 20);

        // EndMenu looks GameStats up by this tag and makes its own only when no active one is
        // found.
        new GameObject("GameStats") { tag = "GameStats" }.AddComponent<GameStats>();
        new GameObject("KillList") { tag = "KillList" }.AddComponent<KillList>();

        ExtractionManager extraction = new GameObject("ExtractionManager").AddComponent<ExtractionManager>();
        extraction.extractionPoints = new List<GameObject>();
        // The three points lie south-west, south-east and south-centre.
        foreach (Vector3 at in new[] { new Vector3(-16, 0, -14), new Vector3(16, 0, -14), new Vector3(0, 0, -16) })
        {
            // Names are taken from the list count before the Add, so the points are numbered 1, 2
            // and 3.
            GameObject point = Make("Extraction Point " + (extraction.extractionPoints.Count + 1), null, at);
            point.layer = 10;
            point.AddComponent<ExtractionInteraction>();
            Box(point, new Vector3(4, 3, 4)).isTrigger = true;
            // Deactivated after the trigger is set up, so GameObject.Find and tag lookups skip the
            // points until they are activated again.
            point.SetActive(false);
            extraction.extractionPoints.Add(point);
        }

        // i = 0..2 places spawns at x = -14, 0 and 14 on the north line z = 18, and waypoints at x
        // = -6, 0 and 6 on z = 6. Spawn i and waypoint i share an index in the two arrays.
        var spawns = new Transform[3];
        var waypoints = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            spawns[i] = Make("SWAT Spawn " + (i + 1), null, new Vector3(-14 + 14 * i, 0, 18)).transform;
            spawns[i].gameObject.tag = "SWAT_Spawn";
            // LookRotation(Vector3.back) turns each spawn to face south, toward the vault.
            spawns[i].rotation = Quaternion.LookRotation(Vector3.back, Vector3.up);
            waypoints[i] = Make("SWAT Waypoint " + (i + 1), null, new Vector3(-6 + 6 * i, 0, 6)).transform;
        }
        GameObject officer = Officer(players.bulletPrefab);
        WaveManager2 waves2 = new GameObject("WaveManager2").AddComponent<WaveManager2>();
        waves2.SWATPrefab = officer;
        waves2.startingNumberSWAT = 2;
        waves2.maxNumberSWAT = 4;
        waves2.timeBetweenSpawnCheck = 10f;
        waves2.timeNumberSWATIncrease = 15f;
        waves2.timeSWATSpawnStagger = 1f;
        waves2.roundManager = round;
        waves2.spawningPositions = spawns;
        waves2.waypoints = waypoints;
        waves2.spawnDelay = 2f;
        // The second manager shares the officer prefab and the RoundManager. It has one opening
        // wave of 1 officer, then a repeating wave of 1 officer after a delay of 15, with 2
        // between officers.
        WaveManager waves = new GameObject("WaveManager").AddComponent<WaveManager>();
        waves.waves = new[] { new WaveManager.Wave { numberOfSWAT = 1, delayBetweenSWAT = 2f } };
        waves.repeatingWave = new WaveManager.Wave { waveDelay = 15f, numberOfSWAT = 1, delayBetweenSWAT = 2f };
        waves.SWATPrefab = officer;
        waves.theRoundManager = round;

        GameObject sun = Make("Directional Light", null, new Vector3(0, 20, 0));
        sun.AddComponent<Light>();
        sun.AddComponent<LightRotate>().angle = 0.1f;
        BackgroundMusic music = Make("Background Music").AddComponent<BackgroundMusic>();
        music.gameAudioVolume = 0.5f;

        // The tutorial is built last, after every other object exists.
        if (tutorial) Tutorial();
    }

    /// <summary>
    /// One avatar: model with the muzzle in front of the collider, prompt sprite (the first SpriteRenderer),
    /// health bar, hat and the hold-A progress circle.
    /// </summary>
    private static void Avatar(int team, int number, Vector3 position, GameObject segment)
    {
        // team is 0-based and number is 1 or 2, so team 0 with number 2 gives names that start
        // with P1 A2.
        string name = "P" + (team + 1) + " A" + number;
        GameObject avatar = Make(name, null, position);
        avatar.tag = "Player";
        // The model sits 1 up, at the capsule's centre. Its muzzle is 1 forward while the capsule
        // radius is 0.5, so a shot starts 0.5 clear of the avatar's own collider.
        GameObject model = Make(name + " Model", avatar.transform, new Vector3(0, 1, 0));
        Make(name + " Muzzle", model.transform, new Vector3(0, 0, 1));
        // The prompt and the scaler circle both sit at height 3, above the hat at 2.2.
        Make(name + " Prompt", avatar.transform, new Vector3(0, 3, 0)).AddComponent<SpriteRenderer>().sprite =
            Sprite("interactionButton");
        GameObject bar = Make(name + " Health", avatar.transform);
        GameObject hat = Make(name + " Hat", avatar.transform, new Vector3(0, 2.2f, 0));
        hat.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "hat" };
        CircleMesh circle = Make(name + " Scaler", avatar.transform, new Vector3(0, 3, 0)).AddComponent<CircleMesh>();
        circle.radius = 1f;
        // An x and y scale of 0 collapse the circle to nothing at the start; z stays 1.
        circle.transform.localScale = new Vector3(0, 0, 1);

        // A centre of 1 and a height of 2 make the capsule span y = 0 to 2, standing on the
        // ground, with the hat 0.2 above its top.
        CapsuleCollider body = avatar.AddComponent<CapsuleCollider>();
        body.center = new Vector3(0, 1, 0);
        body.radius = 0.5f;
        body.height = 2f;
        avatar.AddComponent<Rigidbody>().useGravity = false;
        avatar.AddComponent<Animator>();

        HealthBar health = bar.AddComponent<HealthBar>();
        health.startingHealth = 4;
        health.segmentPrefab = segment;
        PlayerAvatar pa = avatar.AddComponent<PlayerAvatar>();
        // For example, team 2 gives Teams[2], which is GREEN.
        pa.teamColor = Teams[team];
        pa.IsMale = number == 1;
        pa.speed = 6f;
        pa.playerState = PlayerAvatar.PlayerState.IDLE;
        pa.interactionTime = 1.5f;
        pa.scalerCircle = circle;
        pa.hat = hat;
        pa.degreesShootRange = 60f;
        pa.deathSpriteFadeTime = 1f;
        pa.deathSpriteHeightMove = 2f;
        pa.damageCooldownTimer = 0.5f;
    }

    private static GameObject Bullet()
    {
        // The layer is set in the initializer, before any component is added.
        GameObject bullet = new GameObject("Bullet") { layer = 11 };
        bullet.AddComponent<Rigidbody>().useGravity = false;
        bullet.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
        // GetComponent returns the collider added on the line above, which makes the bullet a
        // trigger rather than a solid body.
        bullet.GetComponent<BoxCollider>().isTrigger = true;
        Bullet b = bullet.AddComponent<Bullet>();
        b.speed = 25f;
        // At units per second, a speed of 25 for 1 second reaches 25 units, over twice the 12
        // units from the south avatar to the north avatar in a column.
        b.timeToLive = 1f;
        bullet.AddComponent<MeshRenderer>();
        // The trail is a child, so it moves with the bullet.
        Make("Bullet Trail", bullet.transform).AddComponent<TrailRenderer>();
        Host.MakePrefab(bullet);
        return bullet;
    }

    private static GameObject SpritePrefab(string name)
    {
        // The one name serves as both the object's name and the sprite looked up by Sprite.
        GameObject go = new GameObject(name);
        go.AddComponent<SpriteRenderer>().sprite = Sprite(name);
        Host.MakePrefab(go);
        return go;
    }

    /// <summary>
    /// The SWAT officer: only pathfinding (movement) and scanning (action) start enabled.
    /// </summary>
    private static GameObject Officer(GameObject bullet)
    {
        // The officer is built at the root and made a prefab at the end, shared by both wave
        // managers.
        GameObject officer = new GameObject("SWAT") { tag = "SWAT" };
        GameObject model = Make("SWAT Model", officer.transform, new Vector3(0, 1, 0));
        Make("SWAT Muzzle", model.transform, new Vector3(0, 0, 1));
        Make("SWAT Light", officer.transform, new Vector3(0, 3, 0)).AddComponent<Light>();
        officer.AddComponent<SWATAvatar>();
        // The state machine is added before its states.
        officer.AddComponent<FiniteStateMachine>();
        officer.AddComponent<SWATPathfindingState>();
        officer.AddComponent<SWATTurretingState>().enabled = false;
        officer.AddComponent<SWATTrackingState>().enabled = false;
        officer.AddComponent<SWATScanningState>();
        SWATShootingState shooting = officer.AddComponent<SWATShootingState>();
        shooting.enabled = false;
        shooting.timeBetweenShooting = 4f;
        shooting.bulletPrefab = bullet;
        officer.AddComponent<SWATHoveringState>().enabled = false;
        // GetComponent returns the hovering state added on the line above. The level's hiding spot
        // at x = ±26 is 9 past the walls at ±17, one more than this distance of 8.
        officer.GetComponent<SWATHoveringState>().distanceFromTarget = 8f;
        NavMeshAgent agent = officer.AddComponent<NavMeshAgent>();
        agent.speed = 3.5f;
        agent.stoppingDistance = 0.5f;
        // No BoxCollider or Rigidbody is added in this method, so these GetComponent calls rely on
        // both having come in through RequireComponent on a component added above. AddComponent
        // adds required types first.
        officer.GetComponent<BoxCollider>().center = new Vector3(0, 1, 0);
        officer.GetComponent<BoxCollider>().size = new Vector3(1, 2, 1);
        // The capsule has the same 1 × 2 × 1 extent and the same centre as the box.
        CapsuleCollider capsule = officer.AddComponent<CapsuleCollider>();
        capsule.center = new Vector3(0, 1, 0);
        capsule.radius = 0.5f;
        capsule.height = 2f;
        // Kinematic with no gravity, so physics forces do not move the officer.
        officer.GetComponent<Rigidbody>().isKinematic = true;
        officer.GetComponent<Rigidbody>().useGravity = false;
        officer.AddComponent<Animator>();
        officer.AddComponent<SWATFreezeXZRotation>();
        Host.MakePrefab(officer);
        return officer;
    }

    /// <summary>
    /// A box collider standing on the ground at the object's origin (solid: a wall; or a trigger).
    /// </summary>
    private static BoxCollider Box(GameObject go, Vector3 size)
    {
        // A centre y of size.y / 2 puts the bottom at the object's origin: size (4, 3, 4) gives
        // centre (0, 1.5, 0) and y from 0 to 3.
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center = new Vector3(0, size.y / 2, 0);
        box.size = size;
        return box;
    }

    private static void Tutorial()
    {
        TutorialManager tutorial = new GameObject("TutorialManager").AddComponent<TutorialManager>();
        // There are six stages of 4 each and a final tip of 6. Every tutorial panel starts hidden.
        tutorial.openingTutorialTimer = 4f;
        tutorial.controlsTutorialTimer = 4f;
        tutorial.vaultTutorialTimer = 4f;
        tutorial.combatTutorialTimer = 4f;
        tutorial.deathTutorialTimer = 4f;
        tutorial.extractionTutorialTimer = 4f;
        tutorial.finalTipTimer = 6f;
        tutorial.openingTutorialObject = MakeHidden("Opening Tutorial");
        tutorial.controlsTutorialObject = MakeHidden("Controls Tutorial");
        tutorial.vaultTutorialObject = MakeHidden("Vault Tutorial");
        tutorial.combatTutorialObject = MakeHidden("Combat Tutorial");
        tutorial.deathTutorialObject = MakeHidden("Death Tutorial");
        tutorial.extractionTutorialObject = MakeHidden("Extraction Tutorial");
        tutorial.finalTipObject = MakeHidden("Final Tip");
        tutorial.leaveTutorialObject = MakeHidden("Leave Tutorial");
    }

}
