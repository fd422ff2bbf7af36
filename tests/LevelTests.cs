using System.Collections.Generic;
using UnityEngine;
using XboxCtrlrInput;
using Xunit;

/// <summary>
/// The round, extraction, vault and players in the example's level, driven by pad input, then the rules
/// they rest on. Level layout (example/Level.cs): player n's avatar #1 at (-8, 0, 4n - 10), #2 at (8, 0, 4n - 10),
/// all facing north, so a shot from player n flies at player n+1's avatar in the same column; the vault at the
/// origin; vault countdown 5 s, game 40 s, money credited every 2 s after a 5 s delay.
/// </summary>
public class LevelTests
{
    private static Player P(int n)
    {
        return Singleton<PlayerManager>.Instance.players[n - 1];
    }

    private static PlayerAvatar A(int n, int k)
    {
        return P(n).avatars[k - 1];
    }

    private static MoneyManager Money()
    {
        return GameObject.FindGameObjectWithTag("Vault").GetComponent<MoneyManager>();
    }

    private static GameStats Stats()
    {
        return GameObject.FindGameObjectWithTag("GameStats").GetComponent<GameStats>();
    }

    private static void Hold(int pad, XboxAxis axis, float value, float seconds)
    {
        XCI.SetAxis(pad, axis, value);
        World.Run(seconds);
        XCI.SetAxis(pad, axis, 0);
    }

    private static void Press(int pad, XboxButton button, float seconds)
    {
        XCI.SetButton(pad, button, true);
        World.Run(seconds);
        XCI.SetButton(pad, button, false);
    }

    /// <summary>Both left stick axes at once, long enough for the body (speed 6) to reach target.</summary>
    private static void Drive(int pad, Transform body, Vector3 target)
    {
        Vector3 d = target - body.position;
        d.y = 0;
        XCI.SetAxis(pad, XboxAxis.LeftStickX, d.x / d.magnitude);
        XCI.SetAxis(pad, XboxAxis.LeftStickY, d.z / d.magnitude);
        World.Run(d.magnitude / 6f);
        XCI.SetAxis(pad, XboxAxis.LeftStickX, 0);
        XCI.SetAxis(pad, XboxAxis.LeftStickY, 0);
    }

    /// <summary>The pad's player walks its selected avatar into the vault and holds A until it collects.</summary>
    private static void CollectWithPlayer(int pad)
    {
        Drive(pad, P(pad).selectedAvatar.transform, Vector3.zero);
        Press(pad, XboxButton.A, 1f);
    }

    /// <summary>Player 1 shoots player 2's first avatar (the one ahead of it), swaps and shoots the second;
    /// beforeLastHit runs when the target has one segment left.</summary>
    private static void KillPlayer2(System.Action beforeLastHit = null)
    {
        ShootUntilDead(A(2, 1), beforeLastHit);
        Press(1, XboxButton.RightBumper, 0.4f);
        ShootUntilDead(A(2, 2), beforeLastHit);
    }

    private static void ShootUntilDead(PlayerAvatar target, System.Action beforeLastHit)
    {
        bool called = false;
        XCI.SetAxis(1, XboxAxis.RightTrigger, 1);
        while (target.playerState != PlayerAvatar.PlayerState.DEAD && Time.time < 30)
        {
            int segments = 0;
            for (int i = 0; i < target.healthBar.transform.childCount; i++)
                if (target.healthBar.transform.GetChild(i).gameObject.activeSelf) segments++;
            if (segments == 1 && !called && beforeLastHit != null) beforeLastHit();
            called |= segments == 1;
            Host.Step();
        }
        XCI.SetAxis(1, XboxAxis.RightTrigger, 0);
    }

    private static Transform Child(Transform parent, string name)
    {
        for (int i = 0; i < parent.childCount; i++)
            if (parent.GetChild(i).name == name) return parent.GetChild(i);
        return null;
    }

    private static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 0.01f, "expected " + expected + ", got " + actual);
    }

    private static int Count(string name)
    {
        int n = 0;
        foreach (GameObject go in Host.Objects)
            if (go.name == name) n++;
        return n;
    }

    private static float Seconds(string line)
    {
        return float.Parse(line.Substring(0, 7), System.Globalization.CultureInfo.InvariantCulture);
    }

    private static int Count(string text, string within)
    {
        int n = 0;
        for (int i = within.IndexOf(text); i >= 0; i = within.IndexOf(text, i + 1)) n++;
        return n;
    }

    private static void Saw(params string[] lines)
    {
        foreach (string line in lines) Assert.Contains(line, World.Printed);
    }

    // Vault countdown, crack, game countdown, extraction text, then EndMenu1 1 s after the last avatar (the
    // money carried into it: the extraction test; the tutorial's end: the last test).
    [Fact]
    public void RoundCountsDownOpensExtractionAndEndsOneSecondAfterTheLastAvatar()
    {
        World.Load("Exhibition1");
        World.Run(45.1f);
        Saw(" 0.00 text Timer Text: 005", " 4.50 text Timer Text: 000", " 5.02 sound vaultCrackClip",
            " 5.02 hide Vault Text", " 5.02 show Game Text", " 5.02 text Timer Text: 040", "45.02 hide Game Text",
            "45.02 show Extraction Text");
        while (Host.sceneName == "Exhibition1" && Time.time < 200) World.Run(0.02f);
        Assert.Equal("EndMenu1", Host.sceneName);
        string[] lines = World.Printed.Split('\n');
        string end = System.Array.Find(lines, l => l.Contains("scene: EndMenu1"));
        string last = System.Array.FindLast(lines, l => l.Contains("Dead"));
        Assert.Equal(Seconds(last) + 1f, Seconds(end), 2);
    }

    // One point opens with its sounds; holding A in it escapes and swaps to the other avatar.
    [Fact]
    public void ExtractionOpensOnePointAndHoldingAInItEscapesToTheOtherAvatar()
    {
        // An escape swaps the player over to its other avatar.
        World.Load("Exhibition1");
        Singleton<ExtractionManager>.Instance.extractionPoints[0].SetActive(true);
        Drive(1, A(1, 1).transform, new Vector3(-16, 0, -14));
        Press(1, XboxButton.A, 1f);
        World.Run(0.5f);
        Assert.Equal(PlayerAvatar.PlayerState.ESCAPING, A(1, 1).playerState);
        Assert.Same(A(1, 2), P(1).selectedAvatar);

        World.Load("Exhibition1");
        CollectWithPlayer(1);
        World.Run(45.1f - Time.time);
        List<GameObject> points = Singleton<ExtractionManager>.Instance.extractionPoints;
        GameObject open = points.Find(p => p.activeSelf);
        Assert.Single(points.FindAll(p => p.activeSelf));
        Saw("45.02 show " + open.name, "45.02 sound glassBreakClip", "45.02 sound helicopterAudioClip (loop)");

        PlayerAvatar second = A(1, 2);
        Drive(1, second.transform, open.transform.position);
        Saw("show P1 A2 Prompt");
        int alive = Singleton<RoundManager>.Instance.playersAlive;
        Press(1, XboxButton.A, 1f);
        Assert.Equal(PlayerAvatar.PlayerState.ESCAPING, second.playerState);
        Assert.Equal(new Vector3(-400, -400, -400), second.transform.position);
        Assert.Equal(alive - 1, Singleton<RoundManager>.Instance.playersAlive);
        Saw("image P1_HUD_Char_Icon_2: GUIFemaleExtracted");

        // The escaped avatar keeps the player's money in play: the end menu shows it.
        int money = Money().p1Money;
        Assert.True(money > 0);
        while (Host.sceneName == "Exhibition1" && Time.time < 200) World.Run(0.02f);
        World.Run(0.1f);
        Saw("scene: EndMenu1", "text P1 Money: $ " + money + " K");
    }

    // Hold A at the vault to collect; the money texts rise; moving, turning or firing stops collecting.
    [Fact]
    public void HoldingAAtTheVaultCollectsUntilTheAvatarMovesTurnsOrFires()
    {
        World.Load("Exhibition1");
        PlayerAvatar first = A(1, 1);
        Drive(1, first.transform, Vector3.zero);
        Saw("show P1 A1 Prompt");
        Press(1, XboxButton.A, 1f);
        World.Run(0.2f);
        Assert.Equal(PlayerAvatar.PlayerState.COLLECTING, first.playerState);
        Assert.True(first.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(1, Money().numberOfPlayers);
        Assert.Same(A(1, 2), P(1).selectedAvatar);
        World.Run(9.2f - Time.time);
        Saw(" 7.06 text P1 Money: $5K", " 9.10 text P1 Money: $10K");

        Press(1, XboxButton.LeftBumper, 0.4f);
        Hold(1, XboxAxis.LeftStickX, 1, 0.2f);
        Assert.Equal(PlayerAvatar.PlayerState.IDLE, first.playerState);
        Assert.Equal(0, Money().numberOfPlayers);
        int money = Money().p1Money;
        World.Run(4);
        Assert.Equal(money, Money().p1Money);

        // Turning with the right stick, and firing, stop collecting too (the prompt comes back on entering again).
        foreach (XboxAxis axis in new[] { XboxAxis.RightStickX, XboxAxis.RightTrigger })
        {
            Drive(1, first.transform, new Vector3(-5, 0, 0));
            Drive(1, first.transform, Vector3.zero);
            Press(1, XboxButton.A, 1f);
            World.Run(0.5f);
            Assert.Equal(1, Money().numberOfPlayers);
            Press(1, XboxButton.LeftBumper, 0.4f);
            Hold(1, axis, 1, 0.2f);
            Assert.Equal(PlayerAvatar.PlayerState.IDLE, first.playerState);
            Assert.Equal(0, Money().numberOfPlayers);
        }
    }

    // Four players, each with the two avatars of its colour, a ring and its HUD icons.
    [Fact]
    public void PlayersTakeTheAvatarsOfTheirColourWithRingAndIcons()
    {
        World.Load("Exhibition1");
        var players = Singleton<PlayerManager>.Instance.players;
        Assert.Equal(4, players.Count);
        for (int n = 1; n <= 4; n++)
        {
            Assert.Equal(2, P(n).avatars.Count);
            foreach (PlayerAvatar a in P(n).avatars)
            {
                Assert.Equal((Player.TeamColor)(n - 1), a.teamColor);
                Assert.Same(P(n), a.player);
            }
            Assert.Equal("Player #" + n + " Avatar #2", A(n, 2).name);
            Assert.Same(A(n, 1), P(n).selectedAvatar);
            Assert.NotNull(Child(A(n, 1).transform, "Chevron"));
            Saw("image P" + n + "_HUD_Char_Icon_1: GUIMaleSelected");
            Assert.Equal("P" + n + "_HUD_Char_Icon_2", P(n).GUIImages[1].tag);
        }
        Assert.Equal(4, Count("Chevron"));

        // A player set up while its first avatar collects selects the second; each icon shows its own avatar.
        A(1, 1).playerState = PlayerAvatar.PlayerState.COLLECTING;
        Player player = new Player(1);
        Assert.Same(A(1, 2), player.selectedAvatar);
        Assert.Equal("GUIMaleUnselected", player.GUIImages[0].sprite.name);
        Assert.Equal("GUIFemaleSelected", player.GUIImages[1].sprite.name);
    }

    // The left stick moves the selected avatar; centred, it stops and FORCE_IDLE ends the walk.
    [Fact]
    public void LeftStickMovesTheAvatarAndACentredStickStopsIt()
    {
        World.Load("Exhibition1");
        Transform avatar = A(1, 1).transform;
        Hold(1, XboxAxis.LeftStickX, 1, 0.5f);
        Assert.True(avatar.GetComponent<Animator>().GetBool("Moving"));
        Hold(1, XboxAxis.LeftStickY, -1, 0.5f);
        Near(new Vector3(-5, 0, -9), avatar.position);
        World.Run(0.5f);
        Near(new Vector3(-5, 0, -9), avatar.position);
        Assert.False(avatar.GetComponent<Animator>().GetBool("Moving"));
        Near(new Vector3(8, 0, -6), A(1, 2).transform.position);

        // A pushed avatar stops on its own player's centred stick while another player's stick moves.
        A(2, 1).GetComponent<Rigidbody>().velocity = Vector3.right;
        Hold(1, XboxAxis.LeftStickX, 1, 0.1f);
        Assert.Equal(Vector3.zero, A(2, 1).GetComponent<Rigidbody>().velocity);
    }

    // The right stick turns the avatar; its health bar and prompt stay on it.
    [Fact]
    public void RightStickTurnsTheAvatar()
    {
        World.Load("Exhibition1");
        PlayerAvatar avatar = A(1, 1);
        Hold(1, XboxAxis.RightStickX, 1, 0.1f);
        Near(Vector3.right, avatar.transform.forward);
        Hold(1, XboxAxis.RightStickY, -1, 0.1f);
        Near(Vector3.back, avatar.transform.forward);
        Assert.Same(avatar.transform, avatar.healthBar.transform.parent);
        Assert.Same(avatar.transform, avatar.interactionButton.transform.parent);
    }

    // A trigger pull fires a three-bullet burst in team colour, then the gun cools down for 1 s; bullets
    // fly and end on a hit (player 1's shots at player 2) or expire after 1 s (player 4's shots hit nothing but an
    // open extraction point, which they pass).
    [Fact]
    public void TriggerFiresABurstThatFliesAndEnds()
    {
        World.Load("Exhibition1");
        // An open extraction point (layer 10) in the path of player 4's shots lets them through.
        GameObject point = Singleton<ExtractionManager>.Instance.extractionPoints[0];
        point.transform.position = new Vector3(-8, 0, 10);
        point.SetActive(true);
        XCI.SetAxis(4, XboxAxis.RightTrigger, 1);
        Hold(1, XboxAxis.RightTrigger, 1, 0.5f);
        XCI.SetAxis(4, XboxAxis.RightTrigger, 0);
        Saw(" 0.00 sound playerShootClips", " 0.16 sound playerShootClips", " 0.32 sound playerShootClips");
        Assert.Equal(3, Count("sound attackMissClips", World.Printed));
        Assert.Equal(3, Count("Bullet(Clone)"));
        foreach (GameObject go in Host.Objects)
            if (go.name == "Bullet(Clone)")
            {
                Assert.Same(A(4, 1).gameObject, go.GetComponent<Bullet>().objectFiredFrom);
                Assert.Equal(new Color(157f / 255f, 0, 224f / 255f, 1), go.GetComponent<MeshRenderer>().sharedMaterial.color);
                Assert.True(go.transform.position.z > 8);
            }
        Hold(1, XboxAxis.RightTrigger, 1, 0.6f);
        Assert.Equal(7, Count("sound playerShootClips", World.Printed));
        Saw(" 1.02 sound playerShootClips");
        World.Run(0.3f);
        foreach (GameObject go in Host.Objects)
            Assert.False(go.name == "Bullet(Clone)" && go.GetComponent<Bullet>().objectFiredFrom == A(4, 1).gameObject);
    }

    // A bumper tweens the ring to the other avatar and swaps the icons.
    [Fact]
    public void BumperSwapsToTheOtherAvatar()
    {
        World.Load("Exhibition1");
        Transform chevron = Child(A(1, 1).transform, "Chevron");
        Press(1, XboxButton.RightBumper, 0.1f);
        Assert.True(P(1)._IsChevronMoving);
        Assert.Null(chevron.parent);
        World.Run(0.3f);
        Assert.Same(A(1, 2), P(1).selectedAvatar);
        Assert.Same(A(1, 2).transform, chevron.parent);
        Near(A(1, 2).transform.position, chevron.position);
        Saw("image P1_HUD_Char_Icon_1: GUIMaleUnselected", "image P1_HUD_Char_Icon_2: GUIFemaleSelected");
        Hold(1, XboxAxis.LeftStickY, 1, 0.5f);
        Near(new Vector3(8, 0, -3), A(1, 2).transform.position);
        Near(new Vector3(-8, 0, -6), A(1, 1).transform.position);
    }

    // Hits hide segments with a sound and splats; the last one kills: icon, sound, count, skull, hat, swap.
    [Fact]
    public void HitsTakeSegmentsAndTheLastKills()
    {
        World.Load("Exhibition1");
        PlayerAvatar target = A(2, 1);
        Hold(1, XboxAxis.RightTrigger, 1, 3.5f);
        Assert.Equal(3, Count("hide HealthSegment", World.Printed));
        Assert.Equal(3, Count("sound attackHitClips", World.Printed));
        Saw("draw splatTextures on GroundSplats");
        Assert.Equal(PlayerAvatar.PlayerState.IDLE, target.playerState);

        Hold(1, XboxAxis.RightTrigger, 1, 0.7f);
        Assert.Equal(PlayerAvatar.PlayerState.DEAD, target.playerState);
        Saw("image P2_HUD_Char_Icon_1: GUIMaleDead", "sound playerMaleDeathClips");
        Assert.Equal(7, Singleton<RoundManager>.Instance.playersAlive);
        Assert.Equal(1, Stats().player1Kills);
        Assert.False(target.GetComponent<CapsuleCollider>().enabled);
        Assert.Equal(1, Count("SkullNCrossbones(Clone)"));
        World.Run(1.4f);
        Assert.Equal(0f, target.hat.GetComponent<Renderer>().material.color.a);
        Assert.Equal(0, Count("SkullNCrossbones(Clone)"));
        Assert.Same(A(2, 2), P(2).selectedAvatar);
    }

    // With both avatars dead the player drives a SWAT officer; when it dies another is handed over.
    [Fact]
    public void BothAvatarsDeadThePlayerTakesOverAnOfficer()
    {
        World.Load("Exhibition1");
        // Forced swaps while one avatar is dead keep one fire handler, so the trigger after the takeover fires.
        KillPlayer2(() =>
        {
            if (A(2, 1).playerState == PlayerAvatar.PlayerState.DEAD)
                for (int i = 0; i < 8; i++) Singleton<EventManager>.Instance.NamedEventOccurred("FORCE_SWAP_2");
        });
        World.Run(1.5f);
        SWATAvatar officer = P(2).controlledSWAT;
        Assert.NotNull(officer);
        Assert.False(officer.IsAIControlled);
        Assert.Equal(1, Count("Revenge(Clone)"));
        World.Run(0.5f);
        Assert.NotNull(Child(officer.transform, "Chevron"));

        Drive(2, officer.transform, new Vector3(8, 0, 0));
        Assert.Equal(8f, officer.transform.position.x, 1);
        Assert.Equal(0f, officer.transform.position.z, 1);
        Hold(2, XboxAxis.RightStickX, -1, 0.1f);
        Near(Vector3.left, officer.transform.forward);
        string before = World.Printed;
        Hold(2, XboxAxis.RightTrigger, 1, 1.1f);
        Assert.Equal(2, Count("sound playerShootClips", World.Printed.Substring(before.Length)));
        Assert.Same(officer, P(2).controlledSWAT);

        XCI.SetAxis(1, XboxAxis.RightTrigger, 1);
        while (Stats().player1SWATKills == 0 && Time.time < 60) Host.Step();
        XCI.SetAxis(1, XboxAxis.RightTrigger, 0);
        SWATAvatar second = P(2).controlledSWAT;
        Assert.True(second != null && second != officer);

        // An officer destroyed while the ring is on its way to it hands over another.
        World.Run(0.1f);
        Assert.True(P(2)._IsChevronMoving);
        Object.Destroy(second.gameObject);
        World.Run(1f);
        Assert.True(P(2).controlledSWAT != null);
        Assert.NotNull(Child(P(2).controlledSWAT.transform, "Chevron"));
    }

    // The rules the game rests on.

    // A killed avatar's player keeps half its money (rounded down) with one avatar left, nothing with none; the
    // rest goes to the killer's player.
    [Fact]
    public void KillsMoveMoneyByTheAvatarsLeft()
    {
        World.Load("Exhibition1");
        KillPlayer2(() => { Money().p1Money = 0; Money().p2Money = 7; });
        Assert.Equal(0, Money().p2Money);
        Assert.Equal(7, Money().p1Money);
        Assert.Equal(2, Stats().player1Kills);
        Saw("text P2 Money: $3K", "text P1 Money: $4K", "text P1 Money: $7K");
    }

    // No damage in the first damageCooldownTimer seconds, one damage per burst of three hits (cooldown); own-team
    // bullets end on the teammate but do no damage.
    [Fact]
    public void OwnTeamBulletsAndTheDamageCooldownSpareAvatars()
    {
        World.Load("Exhibition1");
        Hold(1, XboxAxis.RightTrigger, 1, 0.5f);
        Assert.Equal(3, Count("sound attackMissClips", World.Printed));
        Assert.Equal(0, Count("hide HealthSegment", World.Printed));
        Hold(1, XboxAxis.RightTrigger, 1, 0.7f);
        World.Run(0.3f);
        Assert.Equal(6, Count("sound attackMissClips", World.Printed));
        Assert.Equal(1, Count("hide HealthSegment", World.Printed));

        Hold(1, XboxAxis.RightStickX, 1, 0.1f);
        string before = World.Printed;
        Hold(1, XboxAxis.RightTrigger, 1, 1f);
        World.Run(1f);
        string after = World.Printed.Substring(before.Length);
        Assert.Equal(3, Count("sound attackMissClips", after));
        Assert.Equal(0, Count("hide HealthSegment", after));
    }

    // Credit starts after startDelay plus one creditTimer; each credit is moneyPerCredit times the collectors, paid
    // to every player with an avatar in play; a player with no tagged avatar at the start (fewer players) is passed over.
    [Fact]
    public void CreditGrowsWithTheCollectors()
    {
        World.Load("Exhibition1");
        foreach (PlayerAvatar a in P(4).avatars) a.gameObject.tag = "Untagged";
        Drive(2, A(2, 1).transform, new Vector3(0, 0, 0.5f));
        XCI.SetButton(2, XboxButton.A, true);
        CollectWithPlayer(1);
        XCI.SetButton(2, XboxButton.A, false);
        Assert.Equal(2, Money().numberOfPlayers);
        World.Run(7f - Time.time);
        Assert.Equal(0, Money().p1Money);
        World.Run(0.1f);
        Assert.Equal(new[] { 10, 10, 10, 0 },
            new[] { Money().p1Money, Money().p2Money, Money().p3Money, Money().p4Money });
    }

    // A bumper does nothing once the other avatar is dead.
    [Fact]
    public void SwapIsRefusedTowardADeadAvatar()
    {
        World.Load("Exhibition1");
        Hold(1, XboxAxis.RightTrigger, 1, 4.2f);
        World.Run(1.5f);
        Assert.Same(A(2, 2), P(2).selectedAvatar);
        string before = World.Printed;
        Press(2, XboxButton.LeftBumper, 0.5f);
        Assert.False(P(2)._IsChevronMoving);
        Assert.Same(A(2, 2), P(2).selectedAvatar);
        Assert.DoesNotContain("image P2_HUD", World.Printed.Substring(before.Length));
    }

    // The tutorial's round ends into Exhibition1 and drops its stats.
    [Fact]
    public void TutorialRoundEndsIntoExhibitionWithFreshStats()
    {
        World.Load("GreyBoxTest1");
        Hold(1, XboxAxis.RightTrigger, 1, 4.5f);
        Assert.Equal(1, Stats().player1Kills);
        while (Host.sceneName == "GreyBoxTest1" && Time.time < 200) World.Run(0.02f);
        World.Run(0.1f);
        Saw("scene: Exhibition1");
        Assert.Single(GameObject.FindGameObjectsWithTag("GameStats"));
        Assert.Equal(0, Stats().player1Kills);
    }
}
