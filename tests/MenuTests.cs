/*
 * Drives the example's scenes with key, pad, click and hover input, then checks World.Printed and
 * Host.sceneName. Each test loads a scene and advances time with World.Run or single Host.Step
 * calls, so every timing asserted is a window between two runs. The input helpers hold a control
 * for exactly one step, so each call is one press. The end menu tests build a GameStats object
 * before EndMenu1 loads, and the menu's texts and awards then reflect those numbers.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XboxCtrlrInput;
using Xunit;

/// <summary>
/// Menus and screens through the example's scenes, the start program, and the end
/// menu's award rules.
/// </summary>
public class MenuTests
{
    /// <summary>
    /// Holds the button on the given pad, 1 by default, for one Host.Step and releases it
    /// afterwards, so the release is only seen on the next step.
    /// </summary>
    static void Pad(XboxButton button, int pad = 1)
    {
        XCI.SetButton(pad, button, true);
        Host.Step();
        XCI.SetButton(pad, button, false);
    }

    static void Key(KeyCode key)
    {
        Input.SetKey(key, true);
        Host.Step();
        Input.SetKey(key, false);
    }

    /// <summary>
    /// Invokes the onClick listeners directly without stepping, so anything that takes time shows
    /// only after a later World.Run.
    /// </summary>
    static void Click(string name)
    {
        GameObject.Find(name).GetComponent<Button>().onClick.Invoke();
    }

    /// <summary>
    /// Raises pointer-enter on the named trigger, which moves the menu's selection to it, as the
    /// printed select lines show.
    /// </summary>
    static void Hover(string name)
    {
        GameObject.Find(name).GetComponent<EventTrigger>().OnPointerEnter(new PointerEventData());
    }

    [Fact]
    public void MainMenuSelectsNewGameLoadsInstructionsAndExitQuits()
    {
        World.Load("MainMenu1");
        World.Run(0.1f);
        Assert.Contains("select New Game", World.Printed);
        Hover("Exit");
        Assert.Contains("select Exit", World.Printed);
        // The scene change waits: still MainMenu1 0.2 s after the click, InstructionsMenu1 by 0.3
        // s.
        Click("New Game");
        World.Run(0.2f);
        Assert.Equal("MainMenu1", Host.sceneName);
        World.Run(0.1f);
        Assert.Equal("InstructionsMenu1", Host.sceneName);

        World.Load("MainMenu1");
        Click("Exit");
        Assert.True(Host.quit);
        Assert.Contains("quit", World.Printed);
    }

    [Fact]
    public void PadMenuShowsInstructionsThenSkipsOnlyAfterThePause()
    {
        World.Load("MainMenu1");
        World.Run(0.1f);
        // Any pad works here: pad 3 opens the panel, pad 1 tries to skip, pad 4 skips.
        Pad(XboxButton.A, 3);
        Assert.Contains("hide Main Menu", World.Printed);
        Assert.Contains("show Instructions Panel", World.Printed);
        World.Run(1f);
        // About 1 s after the panel opened, a skip is refused and only logged; by about 2.1 s the
        // skip icon shows and a press loads Exhibition1 within its own step.
        Pad(XboxButton.A, 1);
        Assert.Contains("log: Cannot Skip Yet", World.Printed);
        Assert.DoesNotContain("show Skip Icon", World.Printed);
        World.Run(1.1f);
        Assert.Contains("show Skip Icon", World.Printed);
        Pad(XboxButton.A, 4);
        Assert.Equal("Exhibition1", Host.sceneName);
    }

    [Fact]
    public void StartProgramPlaysAScriptFromMainMenuIntoExhibitionAndRefusesABadLine()
    {
        // Each script line is a time in seconds, then pad, pad number, button and down or up, or a
        // time and end; the # line and the blank line do not stop the run. Printed lines start
        // with the time right-aligned to seven characters with two decimals.
        World.Clear();
        string script = Path.GetTempFileName();
        File.WriteAllText(script, "# menu\n0.5 pad 1 A down\n0.6 pad 1 A up\n\n3 pad 1 A down\n3.1 pad 1 A up\n3.5 end\n");
        Assert.Equal(0, Program.Main(new[] { script }));
        Assert.Contains("   0.00 scene: MainMenu1", World.Printed);
        Assert.Contains("   3.00 scene: Exhibition1", World.Printed);
        Assert.Contains("   3.50 Main Camera, tag MainCamera, at (0.0, 30.0, -20.0)", World.Printed);

        // A line naming pad 5 makes Main return 1 before any scene line is printed, although the
        // first line is valid.
        World.Clear();
        File.WriteAllText(script, "0.5 pad 1 A down\n0.6 pad 5 A up\n1 end\n");
        Assert.Equal(1, Program.Main(new[] { script }));
        Assert.DoesNotContain("scene:", World.Printed);
        File.Delete(script);
    }

    [Fact]
    public void InstructionsIgnoreEarlyPressesThenSpaceOrASkipsToTheTutorial()
    {
        // Presses at about 1 s are ignored; the skip prompt appears between about 2.8 s and 3 s,
        // and a skip then reaches GreyBoxTest1 within 0.3 s.
        World.Load("InstructionsMenu1");
        World.Run(1f);
        Key(KeyCode.Space);
        Pad(XboxButton.A, 2);
        World.Run(1.8f);
        Assert.Equal("InstructionsMenu1", Host.sceneName);
        Assert.DoesNotContain("show Skip Prompt", World.Printed);
        World.Run(0.2f);
        Assert.Contains("show Skip Prompt", World.Printed);
        Key(KeyCode.Space);
        World.Run(0.3f);
        Assert.Equal("GreyBoxTest1", Host.sceneName);

        World.Load("InstructionsMenu1");
        World.Run(3.1f);
        Pad(XboxButton.A, 3);
        World.Run(0.3f);
        Assert.Equal("GreyBoxTest1", Host.sceneName);
    }

    /// <summary>
    /// Index 0 of each array is player 1.
    /// </summary>
    static GameStats Stats(int[] kills, int[] swat, int[] money)
    {
        GameStats s = new GameObject("GameStats") { tag = "GameStats" }.AddComponent<GameStats>();
        s.player1Kills = kills[0]; s.player2Kills = kills[1]; s.player3Kills = kills[2]; s.player4Kills = kills[3];
        s.player1SWATKills = swat[0]; s.player2SWATKills = swat[1]; s.player3SWATKills = swat[2]; s.player4SWATKills = swat[3];
        s.player1Money = money[0]; s.player2Money = money[1]; s.player3Money = money[2]; s.player4Money = money[3];
        return s;
    }

    [Fact]
    public void EndMenuShowsStatsAndTakesAOrBOnlyAfterTheWait()
    {
        // A and B at about 0.1 s are ignored and the menu stays through the wait; afterwards A
        // loads Exhibition1 and B, in the second run, MainMenu1.
        World.Clear();
        Scenes.RegisterAll();
        Stats(new[] { 3, 0, 1, 0 }, new[] { 0, 2, 0, 0 }, new[] { 0, 12, 0, 4 });
        Host.LoadScene("EndMenu1");
        World.Run(0.1f);
        Assert.Contains("text P1 Kills: 3", World.Printed);
        Assert.Contains("text P2 SWAT Kills: 2", World.Printed);
        Assert.Contains("text P2 Money: $ 12 K", World.Printed);
        Pad(XboxButton.A);
        Pad(XboxButton.B, 2);
        World.Run(1.9f);
        Assert.Equal("EndMenu1", Host.sceneName);
        Pad(XboxButton.A, 4);
        World.Run(0.3f);
        Assert.Equal("Exhibition1", Host.sceneName);

        World.Load("EndMenu1");
        World.Run(2f);
        Pad(XboxButton.B, 3);
        World.Run(0.3f);
        Assert.Equal("MainMenu1", Host.sceneName);
    }

    /// <summary>Per player: c crown, $ Capitalist, b Betrayer, d Defender ("-" none).</summary>
    static string Awards(int[] kills, int[] swat, int[] money)
    {
        World.Clear();
        Scenes.RegisterAll();
        Stats(kills, swat, money);
        Host.LoadScene("EndMenu1");
        Host.Step();
        // Marks follow the order c, $, b, d and players are joined by spaces, so "- c$ bd -" means
        // player 2 holds crown and Capitalist and player 3 Betrayer and Defender.
        string all = "";
        for (int p = 1; p <= 4; p++)
        {
            string one = "";
            foreach (var (mark, award) in new[] { ("c", "Crown"), ("$", "Capitalist"), ("b", "Betrayer"), ("d", "Defender") })
                if (GameObject.Find("P" + p + " " + award) != null) one += mark;
            all += (p > 1 ? " " : "") + (one == "" ? "-" : one);
        }
        return all;
    }

    [Fact]
    public void EndMenuAwardsGoToTheLeadersAndTheirTies()
    {
        // One leader each; a later leader clears an earlier two-way tie (kills and SWAT kills 2, 2, 5).
        Assert.Equal("- c$ bd -", Awards(new[] { 2, 2, 5, 0 }, new[] { 2, 2, 5, 0 }, new[] { 5, 9, 2, 0 }));
        // Two-way, three-way and four-way ties; all-zero SWAT kills give no Defender.
        Assert.Equal("bd b d d", Awards(new[] { 2, 2, 0, 1 }, new[] { 3, 0, 3, 3 }, new[] { 0, 0, 0, 0 }));
        // Betrayer follows kills and Defender SWAT kills: four players tied on 2 kills all get
        // Betrayer, and the three tied on 6 money each get crown and Capitalist.
        Assert.Equal("b c$b c$b c$b", Awards(new[] { 2, 2, 2, 2 }, new[] { 0, 0, 0, 0 }, new[] { 0, 6, 6, 6 }));
        // Four-way money tie: all four Capitalist awards, each with its crown.
        Assert.Equal("c$ c$ c$ c$", Awards(new[] { 0, 0, 0, 0 }, new[] { 0, 0, 0, 0 }, new[] { 7, 7, 7, 7 }));
        // With every total zero nobody is awarded, so each award needs a leader above zero.
        Assert.Equal("- - - -", Awards(new[] { 0, 0, 0, 0 }, new[] { 0, 0, 0, 0 }, new[] { 0, 0, 0, 0 }));
    }

    [Fact]
    public void RoundMenuMovesWithinTheEndsByKeysOrHoverAndSpaceClicks()
    {
        // Up at item 0 and a second Down at item 1 leave the index where it is, so the menu
        // neither wraps nor overruns its ends.
        World.Load("RoundMenu");
        World.Run(0.1f);
        Assert.Contains("select Back to menu", World.Printed);
        Assert.Contains("text P1 Money: $12K", World.Printed);
        Assert.Contains("text P3 Money: $0K", World.Printed);
        var menu = UnityEngine.Object.FindObjectOfType<RoundMenuManager>();
        Key(KeyCode.UpArrow);
        Assert.Equal(0, menu.currentMenuItem);
        Key(KeyCode.DownArrow);
        Key(KeyCode.DownArrow);
        Assert.Equal(1, menu.currentMenuItem);
        Assert.Contains("select Exit", World.Printed);
        Key(KeyCode.UpArrow);
        // Space activates the selected Back to menu, which reaches MainMenu1 within 0.3 s.
        Key(KeyCode.Space);
        World.Run(0.3f);
        Assert.Equal("MainMenu1", Host.sceneName);

        World.Load("RoundMenu");
        World.Run(0.1f);
        Hover("Exit");
        Key(KeyCode.Space);
        Assert.True(Host.quit);
    }

    [Fact]
    public void TutorialShowsEachPanelInTurnOnItsOwnTimerThenEnds()
    {
        // The first panel appears between 1.4 s and 1.6 s after loading.
        World.Load("GreyBoxTest1");
        World.Run(1.4f);
        Assert.DoesNotContain("show Opening Tutorial", World.Printed);
        World.Run(0.2f);
        Assert.Contains("show Opening Tutorial", World.Printed);
        // Each panel stays for its own timer: 4 s each, then 6 s for the final tip (not the extraction panel's 4).
        string[] panels = { "Opening Tutorial", "Controls Tutorial", "Vault Tutorial", "Combat Tutorial",
            "Death Tutorial", "Extraction Tutorial", "Final Tip", "Leave Tutorial" };
        for (int i = 1; i < panels.Length; i++)
        {
            float shown = Time.time;
            while (!World.Printed.Contains("show " + panels[i]) && Time.time < 60) World.Run(0.02f);
            Assert.InRange(Time.time - shown, i == 7 ? 5.9f : 3.9f, i == 7 ? 6.2f : 4.2f);
            Assert.Contains("hide " + panels[i - 1], World.Printed);
        }
        World.Run(1f);
        string log = "log: Tutorial End - ClearEndTutorial";
        Assert.Contains(log, World.Printed);
        // The end log appears exactly once, so the tutorial does not end twice.
        Assert.Equal(World.Printed.IndexOf(log), World.Printed.LastIndexOf(log));
    }

    [Fact]
    public void ClockShowsTheDateAndTime()
    {
        // Reading the time before and after loading lets a minute rollover during the run still
        // pass.
        string before = DateTime.Now.ToString("dd/MM/yyy hh:mm tt");
        World.Load("MainMenu1");
        World.Run(0.1f);
        string after = DateTime.Now.ToString("dd/MM/yyy hh:mm tt");
        string shown = GameObject.Find("Clock").GetComponent<Text>().text;
        Assert.True(shown == before || shown == after, shown);
        Assert.Contains("text Clock: " + shown, World.Printed);
    }
}
