/*
 * Runs the Exhibition1 level frame by frame through Host and World and checks how SWAT officers
 * behave: wave timing from WaveManager2 and WaveManager, movement and action states, death and
 * kill credit, the SPAWN event, and the vault checker. The helpers find the level's managers, list
 * officers by tag, copy the officer prefab, put up box-collider walls to block sight, and fire a
 * bullet from a chosen shooter so that it hits on the next physics step. ShootOnSight is the
 * shared timing probe. It records when each new officer appears and downs it at once, so living
 * officers never change the spawn counts being measured. Every test starts with World.Load, so no
 * scene state carries over between tests.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using XboxCtrlrInput;
using Xunit;

/// <summary>
/// SWAT officers in the example's round level (Exhibition1): waves (WaveManager2), AI, death, wave counting and
/// SPAWN, then the rules they rest on. Officers see every avatar at its start position;
/// a test that needs an officer out of sight adds a wall (a box collider, as a wall of the Unity level).
/// Officers enter from the north (spawn points at z = 18), the avatars stand in columns at x = -8 and x = 8.
/// </summary>
public class SwatTests
{
    private static T Find<T>() where T : Object
    {
        // Returns one live object of type T in the loaded level, as FindObjectOfType does; the
        // tests rely on the level holding a single object of each manager type.
        return Object.FindObjectOfType<T>();
    }

    private static List<SWATAvatar> Officers()
    {
        // Officers are picked by the "SWAT" tag, so a downed officer stays in the list until its
        // object is destroyed; the list keeps the order of Host.Objects, which the first test
        // pairs index by index with the spawn points.
        return Host.Objects.Where(g => g.tag == "SWAT").Select(g => g.GetComponent<SWATAvatar>()).ToList();
    }

    /// <summary>Shot: SWATAvatar switches its colliders off when a bullet kills it.</summary>
    private static bool Down(SWATAvatar officer)
    {
        return !officer.GetComponent<BoxCollider>().enabled;
    }

    private static ABState.StateType Moving(SWATAvatar officer)
    {
        // Reads only the movement state; the scanning or shooting action state is a separate slot,
        // read with GetActionState.
        return officer.GetComponent<FiniteStateMachine>().GetMovementState().GetStateType();
    }

    /// <summary>A copy of the level's officer prefab, made as the wave managers make them.</summary>
    private static SWATAvatar Spawn(float x, float z)
    {
        // The prefab comes from the level's WaveManager2, so a spawned officer has the same
        // components as a wave officer.
        GameObject prefab = Find<WaveManager2>().SWATPrefab;
        // With y = 0 the officer stands on the floor, and Quaternion.identity leaves it facing +z.
        return ((GameObject)Object.Instantiate(prefab, new Vector3(x, 0, z), Quaternion.identity)).GetComponent<SWATAvatar>();
    }

    private static void Wall(float x, float z, float width, float depth)
    {
        GameObject wall = new GameObject("Wall");
        wall.transform.position = new Vector3(x, 0, z);
        BoxCollider box = wall.AddComponent<BoxCollider>();
        // Raising the centre by 2 with a height of 4 makes the box span y = 0 to 4; width runs
        // along x and depth along z, so Wall(0, 12, 60, 1) is a 60-unit barrier one unit thick
        // across z = 12, between the spawn points at z = 18 and the avatars.
        box.center = new Vector3(0, 2, 0);
        box.size = new Vector3(width, 4, depth);
    }

    /// <summary>A bullet of the level's bullet prefab fired by shooter, inside the officer: it hits in the next physics step.</summary>
    private static void Hit(SWATAvatar officer, GameObject shooter)
    {
        // The bullet starts one unit above the officer's origin, inside its collider, so it
        // overlaps the officer without having to travel.
        GameObject bullet = (GameObject)Object.Instantiate(Find<PlayerManager>().bulletPrefab,
            officer.transform.position + Vector3.up, Quaternion.identity);
        // objectFiredFrom decides who gets the kill credit and, as the last test shows, whether
        // the bullet can down an officer at all.
        bullet.GetComponent<Bullet>().objectFiredFrom = shooter;
    }

    private static GameObject Avatar(int player)
    {
        // Players are numbered from 1 here: Avatar(1) is the first avatar of players[0].
        return Singleton<PlayerManager>.Instance.players[player - 1].avatars[0].gameObject;
    }

    /// <summary>
    /// Runs until the game time reaches end, shooting every officer as it appears (player 1's bullet, before it can fire),
    /// and returns the times the officers appeared at.
    /// </summary>
    private static List<float> ShootOnSight(float end)
    {
        var times = new List<float>();
        // Officers already in the scene are seeded as seen, so only officers that appear later are
        // timed and shot.
        var seen = new HashSet<SWATAvatar>(Officers());
        // The 0.001 s slack stops float drift from adding one extra step past end.
        while (Time.time < end - 0.001f)
        {
            Host.Step();
            foreach (SWATAvatar officer in Officers())
            {
                if (seen.Add(officer))
                {
                    // The time is read after the step in which the officer appeared, so every
                    // recorded time lines up with a step.
                    times.Add(Time.time);
                    // The bullet is fired in the same frame the officer is first seen, so the
                    // officer never gets a turn to shoot and the wave logic sees it go down right
                    // away.
                    Hit(officer, Avatar(1));
                }
            }
        }
        return times;
    }

    [Fact]
    public void Waves2FirstGroupHeldAtSpawnPointsThenWalksToWaypointsTopUpsGrowToMaximum()
    {
        World.Load("Exhibition1");
        WaveManager2 waves = Find<WaveManager2>();
        // WaveManager is switched off so that every officer counted here comes from WaveManager2.
        Find<WaveManager>().enabled = false;
        // The wall keeps the walking group out of sight, so that at 7.5 s it is still pathfinding
        // rather than reacting to the avatars.
        Wall(0, 12, 60, 1);
        World.Run(4.9f);
        Assert.Empty(Officers());

        // In other words, the group appeared at 5 s and is held until 7 s, so at 6.9 s it still
        // stands on the spawn points with its state machine off.
        World.Run(2f);   // 6.9 s: the vault countdown ended at 5 s, spawnDelay is 2 s
        List<SWATAvatar> group = Officers();
        Assert.Equal(waves.startingNumberSWAT, group.Count);
        for (int i = 0; i < group.Count; i++)
        {
            // Officer i stands on spawning point i, within 0.001 units.
            Assert.Equal(0f, Vector3.Distance(waves.spawningPositions[i].position, group[i].transform.position), 3);
            Assert.False(group[i].GetComponent<FiniteStateMachine>().enabled);
        }

        World.Run(0.6f);   // 7.5 s: walking, hidden from the avatars by the wall
        for (int i = 0; i < group.Count; i++)
        {
            NavMeshAgent agent = group[i].GetComponent<NavMeshAgent>();
            Assert.Equal(ABState.StateType.PATHFINDING, Moving(group[i]));
            Assert.Equal(waves.waypoints[i].position, agent.destination);
            // About half a second of walking puts each officer 1.5 to 2.1 units from its spawn
            // point.
            Assert.InRange(Vector3.Distance(waves.spawningPositions[i].position, group[i].transform.position), 1.5f, 2.1f);
        }

        // Shot down as they come: a check every 10 s tops up to the wanted count, one officer a second; the count
        // grows by one every 15 s up to maxNumberSWAT.
        foreach (SWATAvatar officer in group) Hit(officer, Avatar(1));
        List<float> times = ShootOnSight(60f);
        int[] perCheck = new int[5];
        // Buckets each appearance into 10 s check periods starting at 15 s; for example, an
        // officer at 27 s lands in (27 - 15) / 10 = 1.2, which is bucket 1.
        foreach (float t in times) perCheck[(int)((t - 15f) / 10f)]++;
        // Every earlier officer has been shot, so each check spawns the whole wanted count: 2 at
        // the first check, 3 at the next, then 4 from then on once the maximum is reached.
        Assert.Equal(new[] { 2, 3, 4, 4, 4 }, perCheck);
        Assert.InRange(times[0], 15f, 15.1f);
        // The second officer of the first check follows the first by timeSWATSpawnStagger, to one
        // decimal place.
        Assert.Equal(waves.timeSWATSpawnStagger, times[1] - times[0], 1);

        // Staggered longer than a check period: a check counts the spawns still pending and tops up only the rest.
        World.Load("Exhibition1");
        Find<WaveManager>().enabled = false;
        Find<WaveManager2>().timeSWATSpawnStagger = 12f;
        times = ShootOnSight(60f);
        // With a 12 s stagger, the second officer of the 15 s check is due at 27 s, after the 25 s
        // check; that check counts it as pending. Times are truncated to whole seconds because
        // spawns land one step after the check.
        Assert.Equal(new[] { 5, 5, 15, 25, 27, 35, 37, 45, 47, 55, 57, 59 }, times.Select(t => (int)t).ToArray());
    }

    [Fact]
    public void OfficerHoversAtDistanceAndShootsOnItsTimerTracksWhereTheAvatarWasWhenSightIsLost()
    {
        World.Load("Exhibition1");
        // WaveManager stays enabled here, so both managers can have officers in play by 9.5 s.
        World.Run(9.5f);
        // The officer must be hovering with zero velocity, meaning it has settled at its hover
        // distance.
        SWATAvatar officer = Officers().First(o => !Down(o) && Moving(o) == ABState.StateType.HOVERING
            && o.GetComponent<NavMeshAgent>().velocity == Vector3.zero);
        SWATHoveringState hover = officer.GetComponent<SWATHoveringState>();
        SWATShootingState shooting = officer.GetComponent<SWATShootingState>();
        PlayerAvatar target = shooting.target;
        Assert.Same(target.transform, hover.target);
        float stop = officer.GetComponent<NavMeshAgent>().stoppingDistance;
        // Hovering stops the officer between distanceFromTarget and that distance plus the agent's
        // stoppingDistance.
        Assert.InRange(Vector3.Distance(officer.transform.position, target.transform.position),
            hover.distanceFromTarget, hover.distanceFromTarget + stop);

        var shots = new List<float>();
        var bullets = new HashSet<Bullet>();
        while (shots.Count < 2 && Time.time < 20f)
        {
            Host.Step();
            foreach (GameObject go in Host.Objects)
            {
                Bullet bullet = go.GetComponent<Bullet>();
                // Each bullet stays in the scene for several steps, so the set makes sure it is
                // counted once, at the step it first appears.
                if (bullet != null && bullet.objectFiredFrom == officer.gameObject && bullets.Add(bullet)) shots.Add(Time.time);
            }
        }
        Assert.Equal(2, shots.Count);
        // Consecutive shots are timeBetweenShooting apart, to one decimal place.
        Assert.Equal(shooting.timeBetweenShooting, shots[1] - shots[0], 1);

        // A wall comes between the officer and the avatars: it walks to where its target stood.
        Vector3 seen = target.transform.position;
        Wall(0, 8, 60, 1);
        // A single step is enough for the officer to lose sight and switch to tracking.
        Host.Step();
        Assert.Equal(ABState.StateType.TRACKING, Moving(officer));
        Assert.Equal(seen, officer.GetComponent<NavMeshAgent>().destination);
        Assert.Contains("log: A", World.Printed);
        float before = Vector3.Distance(officer.transform.position, seen);
        World.Run(0.4f);
        Assert.Equal(ABState.StateType.TRACKING, Moving(officer));
        // After 0.4 s the officer is 0.4 × speed closer to the spot, to one decimal place, so it
        // moves straight there at full agent speed.
        Assert.Equal(before - 0.4f * officer.GetComponent<NavMeshAgent>().speed, Vector3.Distance(officer.transform.position, seen), 1);
    }

    [Fact]
    public void OfficerShotByPlayerSplatsCountsTheSwatKillForThatPlayerGoesAfterFiveSeconds()
    {
        World.Load("Exhibition1");
        World.Run(9f);
        // players[3] is player 4, which matches controller index 4 in the axis calls below.
        PlayerAvatar shooter = Singleton<PlayerManager>.Instance.players[3].selectedAvatar;
        SWATAvatar officer = Officers().Where(o => !Down(o))
            .OrderBy(o => Vector3.Distance(o.transform.position, shooter.transform.position)).First();
        int died = 0;
        officer.HasDied += () => died++;
        // Only the horizontal part of the aim matters: stick X maps to world x and stick Y maps to
        // world z.
        Vector3 aim = (officer.transform.position - shooter.transform.position).normalized;
        XCI.SetAxis(4, XboxAxis.RightStickX, aim.x);
        XCI.SetAxis(4, XboxAxis.RightStickY, aim.z);
        // A tenth of a second lets the avatar turn toward the officer before the trigger is
        // pulled.
        World.Run(0.1f);
        XCI.SetAxis(4, XboxAxis.RightTrigger, 1);
        while (!Down(officer) && Time.time < 11f) Host.Step();
        XCI.SetAxis(4, XboxAxis.RightTrigger, 0);

        Assert.True(Down(officer));
        Assert.False(officer.IsAlive());
        Assert.Equal(1, died);
        // Death turns off the state machine, the agent and the officer's light, as well as its
        // colliders.
        Assert.False(officer.GetComponent<FiniteStateMachine>().enabled);
        Assert.False(officer.GetComponent<NavMeshAgent>().enabled);
        Assert.False(officer.GetComponentInChildren<Light>().enabled);
        // Builds a prefix such as "9.48 draw " from the previous frame's time, with two decimals
        // in invariant culture; exactly five printed lines must start with it.
        string frame = (Time.time - Time.deltaTime).ToString("0.00", CultureInfo.InvariantCulture) + " draw ";
        Assert.Equal(5, World.Printed.Split('\n').Count(line => line.TrimStart().StartsWith(frame)));
        GameStats stats = GameObject.FindGameObjectWithTag("GameStats").GetComponent<GameStats>();
        // Only player 4's SWAT kill count goes up.
        Assert.Equal(new[] { 0, 0, 0, 1 }, new[] { stats.player1SWATKills, stats.player2SWATKills,
            stats.player3SWATKills, stats.player4SWATKills });

        World.Run(4.9f);
        // Unity's overloaded == reports a destroyed object as null, so the officer is still there
        // at 4.9 s and gone by 5.1 s.
        Assert.True(officer != null);
        World.Run(0.2f);
        Assert.True(officer == null);
    }

    [Fact]
    public void SpawnEventAddsAnOfficerThroughSwatSpawner()
    {
        World.Load("Exhibition1");
        SWATSpawner spawner = new GameObject("SWATSpawner").AddComponent<SWATSpawner>();
        // The prefab is taken from WaveManager rather than WaveManager2.
        spawner.SWATPrefab = Find<WaveManager>().SWATPrefab;
        Host.Step();
        Assert.Single(Officers());
        // The SPAWN event adds its officer at once, with no step in between; the new officer is
        // the second in tag order.
        Singleton<EventManager>.Instance.NamedEventOccurred("SPAWN");
        List<SWATAvatar> officers = Officers();
        Assert.Equal(2, officers.Count);
        Vector3 at = officers[1].transform.position;
        // The new officer stands exactly on an object tagged SWAT_Spawn.
        Assert.Contains(GameObject.FindGameObjectsWithTag("SWAT_Spawn"), s => s.transform.position == at);
    }

    [Fact]
    public void StateMachineAppliesChangesInLateUpdateLastRequestWinsControlTogglesStatesAndAgent()
    {
        World.Load("Exhibition1");
        // The wall at z = 50 hides an officer spawned at z = 60 from the avatars, so no sighting
        // changes its states during the test.
        Wall(0, 50, 60, 1);
        SWATAvatar officer = Spawn(0, 60);
        FiniteStateMachine fsm = officer.GetComponent<FiniteStateMachine>();
        SWATTrackingState tracking = officer.GetComponent<SWATTrackingState>();
        SWATTurretingState turret = officer.GetComponent<SWATTurretingState>();
        SWATScanningState scanning = officer.GetComponent<SWATScanningState>();
        NavMeshAgent agent = officer.GetComponent<NavMeshAgent>();
        Host.Step();
        Assert.Equal(ABState.StateType.PATHFINDING, Moving(officer));
        Assert.Same(scanning, fsm.GetActionState());

        fsm.ChangeState(tracking);
        fsm.ChangeState(turret);
        // Both requests are still pending and the movement state has not changed yet; the later
        // request, turret, is the one applied on the step.
        Assert.True(fsm.IsChangingMovementState());
        Assert.Equal(ABState.StateType.PATHFINDING, Moving(officer));
        Host.Step();
        Assert.False(fsm.IsChangingMovementState());
        Assert.Equal(ABState.StateType.TURRETING, Moving(officer));
        Assert.True(turret.enabled);
        // Only the component of the current movement state stays enabled.
        Assert.False(tracking.enabled || officer.GetComponent<SWATPathfindingState>().enabled);

        fsm.ChangeState(tracking);
        officer.IsAIControlled = false;
        // The tracking request made just before SetToControlled is dropped, and control mode turns
        // off the states and the agent.
        fsm.SetToControlled();
        Assert.False(turret.enabled || scanning.enabled || agent.enabled);
        turret.enabled = true;
        Host.Step();
        Assert.Equal(ABState.StateType.TURRETING, Moving(officer));
        // Within the step, the turret component that was switched back on by hand is turned off
        // again, yet it stays recorded as the movement state.
        Assert.False(turret.enabled || tracking.enabled);

        officer.IsAIControlled = true;
        fsm.SetToAIControlled();
        // Returning to AI control turns the current movement state, the action state and the agent
        // back on.
        Assert.True(turret.enabled && scanning.enabled && agent.enabled);
    }

    [Fact]
    public void WaveManagerMovesOnWhenAWaveIsAllSpawnedAndDownThenRepeatsTheRepeatingWave()
    {
        World.Load("Exhibition1");
        Find<WaveManager2>().enabled = false;
        WaveManager manager = Find<WaveManager>();
        manager.waves = new[] { manager.waves[0], new WaveManager.Wave { waveDelay = 4, numberOfSWAT = 2, delayBetweenSWAT = 6 } };

        // Wave 0 (one officer) at the end of the countdown; wave 1 after 4 + 6 s and its second 6 s later, though
        // its first is down by then; then the repeating wave after 15 + 2 s.
        List<float> times = ShootOnSight(39f);
        // Rounding to whole seconds absorbs the step offset of each appearance: 5, then 5 + 4 + 6
        // = 15, then 21, then 21 + 15 + 2 = 38.
        Assert.Equal(new[] { 5f, 15f, 21f, 38f }, times.Select(t => (float)System.Math.Round(t)).ToArray());
    }

    [Fact]
    public void VaultCheckerTurretIsTheEarliestLivingOfficerInsideDeadOnesDroppedVaultSecureHaltsHoverers()
    {
        World.Load("Exhibition1");
        // The two walls at x = ±4.5 shut the vault area off from the avatar columns at x = ±8, so
        // the officers inside see nobody.
        Wall(-4.5f, 0, 1, 40);
        Wall(4.5f, 0, 1, 40);
        VaultSWATChecker vault = Find<VaultSWATChecker>();
        int secured = 0;
        Singleton<EventManager>.Instance.RegisterNamedEvent("VAULT_SECURE", () => secured++);
        // The hoverer starts outside the walls at x = -14 and sees an avatar there, which is why
        // it is hovering after 0.1 s.
        SWATAvatar hoverer = Spawn(-14, 18);
        World.Run(0.1f);
        Assert.Equal(ABState.StateType.HOVERING, Moving(hoverer));

        SWATAvatar a = Spawn(-1, 1), b = Spawn(0, 1), c = Spawn(1, 1);
        Host.Step();
        // a was spawned first, so it becomes the turret.
        Assert.Same(a, vault.turretingSWAT);
        Assert.Equal(1, secured);
        Assert.Equal(ABState.StateType.TURRETING, Moving(a));
        Vector3 look = vault.transform.GetChild(0).position - a.transform.position;
        // The turret faces the vault's first child on the horizontal plane, to within one degree.
        Assert.Equal(0f, Vector3.Angle(a.transform.forward, new Vector3(look.x, 0, look.z)), 1);

        b.SetAlive(false);
        Host.Step();
        Assert.Same(a, vault.turretingSWAT);
        // A dead officer is dropped from the inside set, but the living turret is kept.
        Assert.False(vault.IsInsideVaultTrigger(b));
        a.SetAlive(false);
        Host.Step();
        // b is dead, so the turret passes to c, the earliest living officer still inside.
        Assert.Same(c, vault.turretingSWAT);
        Assert.Equal(2, secured);

        SWATAvatar x = Spawn(0, -1);
        // c is destroyed rather than killed, and x is killed only after one step has run.
        Object.Destroy(c.gameObject);
        Host.Step();
        x.SetAlive(false);
        SWATAvatar d = Spawn(0, 0);
        Host.Step();
        Assert.Same(d, vault.turretingSWAT);
        Assert.False(vault.IsInsideVaultTrigger(x));
        Assert.Equal(3, secured);

        NavMeshAgent hovering = hoverer.GetComponent<NavMeshAgent>();
        Assert.NotEqual(Vector3.zero, hovering.velocity);
        Singleton<EventManager>.Instance.NamedEventOccurred("VAULT_SECURE");
        // Raising VAULT_SECURE directly stops the hovering officer's agent in the same call.
        Assert.Equal(Vector3.zero, hovering.velocity);
    }

    [Fact]
    public void BulletsFromAPlayerControlledOfficerDoNotKillOfficersAnAIOfficersBulletsDo()
    {
        World.Load("Exhibition1");
        Wall(0, 50, 60, 1);
        SWATAvatar target = Spawn(-3, 60), driven = Spawn(3, 60), ai = Spawn(0, 70);
        Host.Step();
        driven.IsAIControlled = false;
        // The bullet is fired after driven is switched to player control, so the shot counts as
        // coming from a player-controlled officer.
        Hit(target, driven.gameObject);
        World.Run(0.1f);
        Assert.False(Down(target));

        Hit(target, ai.gameObject);
        Host.Step();
        Assert.True(Down(target));
        GameStats stats = GameObject.FindGameObjectWithTag("GameStats").GetComponent<GameStats>();
        // An officer's kill is not credited to any player.
        Assert.Equal(0, stats.player1SWATKills + stats.player2SWATKills + stats.player3SWATKills + stats.player4SWATKills);
    }
}
