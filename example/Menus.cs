/*
 * Builds the menu scenes in code: main, instructions, end and round. Each one starts with Common,
 * makes its manager, and wires buttons to that manager's methods through onClick. The same Button
 * array is stored as the manager's MenuItems and passed to OnHover, so the index a hover passes to
 * HighlightMenuItem is that button's place in MenuItems. Panels that begin unseen are made with
 * MakeHidden and handed to the manager that uses them.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// MainMenu1: New Game and Exit buttons, the pad menu's panels (instructions and skip icon hidden), menu music
    /// and the clock.
    /// </summary>
    private static void MainMenu()
    {
        Common();
        GameObject main = Make("Main Menu");
        GameObject instructions = MakeHidden("Instructions Panel");
        // The skip icon is a child of the instructions panel, so it is inactive in the hierarchy
        // while the panel is hidden, whatever its own state.
        GameObject skip = MakeHidden("Skip Icon", instructions.transform);

        var menu = Make("MainMenuManager").AddComponent<MainMenuManager>();
        // Both buttons are children of Main Menu, so hiding that object also makes GameObject.Find
        // miss them.
        Button newGame = Make("New Game", main.transform).AddComponent<Button>();
        Button exit = Make("Exit", main.transform).AddComponent<Button>();
        newGame.onClick.AddListener(menu.NewGame);
        exit.onClick.AddListener(menu.Exit);
        // Index 0 is New Game and index 1 is Exit.
        menu.MenuItems = new[] { newGame, exit };
        OnHover(menu.MenuItems, menu.HighlightMenuItem);

        var pad = Make("MenuControllerHandler").AddComponent<MenuControllerHandler>();
        pad.mainMenuObject = main;
        pad.instructionsMenuObject = instructions;
        pad.canSkipIcon = skip;
        pad.pauseBeforeSkipEnable = 2f;
        pad.pauseBeforeLoadLevel = 0.25f;

        Make("MenuMusic").AddComponent<MenuMusic>();
        Text clock = MakeText("Clock");
        // The clock's DateTimeManager writes into the Text on its own object.
        clock.gameObject.AddComponent<DateTimeManager>().displayText = clock;
    }

    /// <summary>InstructionsMenu1: the skip prompt shows after waitTime.</summary>
    private static void InstructionsMenu()
    {
        Common();
        GameObject prompt = MakeHidden("Skip Prompt");
        var manager = Make("InstructionMenuManager").AddComponent<InstructionMenuManager>();
        manager.skipUIElement = prompt;
        manager.waitTime = 3f;
    }

    /// <summary>
    /// EndMenu1: per player kills, SWAT kills and money texts, crown and three awards (hidden until earned). The
    /// GameStats comes over from the round; started on its own, the scene makes an empty one.
    /// </summary>
    private static void EndMenu()
    {
        Common();
        // Only active objects count here, so an inactive leftover GameStats would not stop a
        // second one being made.
        if (GameObject.FindGameObjectWithTag("GameStats") == null)
            new GameObject("GameStats") { tag = "GameStats" }.AddComponent<GameStats>();

        // The same seven fields repeat for players 1 to 4; the field names are used as declared.
        var end = Make("EndMenuManager").AddComponent<EndMenuManager>();
        end.timeBeforeButtons = 2f;
        end.p1KillsText = MakeText("P1 Kills");
        end.p1SWATKillsText = MakeText("P1 SWAT Kills");
        end.p1MoneyText = MakeText("P1 Money");
        end.p1CrownImage = MakeHidden("P1 Crown");
        end.p1CapatalistAweard = MakeHidden("P1 Capitalist");
        end.p1BetrayerAweard = MakeHidden("P1 Betrayer");
        end.p1DefenderAweard = MakeHidden("P1 Defender");
        end.p2KillsText = MakeText("P2 Kills");
        end.p2SWATKillsText = MakeText("P2 SWAT Kills");
        end.p2MoneyText = MakeText("P2 Money");
        end.p2CrownImage = MakeHidden("P2 Crown");
        end.p2CapatalistAweard = MakeHidden("P2 Capitalist");
        end.p2BetrayerAweard = MakeHidden("P2 Betrayer");
        end.p2DefenderAweard = MakeHidden("P2 Defender");
        end.p3KillsText = MakeText("P3 Kills");
        end.p3SWATKillsText = MakeText("P3 SWAT Kills");
        end.p3MoneyText = MakeText("P3 Money");
        end.p3CrownImage = MakeHidden("P3 Crown");
        end.p3CapatalistAweard = MakeHidden("P3 Capitalist");
        end.p3BetrayerAweard = MakeHidden("P3 Betrayer");
        end.p3DefenderAweard = MakeHidden("P3 Defender");
        end.p4KillsText = MakeText("P4 Kills");
        end.p4SWATKillsText = MakeText("P4 SWAT Kills");
        end.p4MoneyText = MakeText("P4 Money");
        end.p4CrownImage = MakeHidden("P4 Crown");
        end.p4CapatalistAweard = MakeHidden("P4 Capitalist");
        end.p4BetrayerAweard = MakeHidden("P4 Betrayer");
        end.p4DefenderAweard = MakeHidden("P4 Defender");
    }

    /// <summary>RoundMenu (reached as SCENE): money texts, Back to menu (first) and Exit buttons.</summary>
    private static void RoundMenu()
    {
        Common();
        var menu = Make("RoundMenuManager").AddComponent<RoundMenuManager>();
        Button back = Make("Back to menu").AddComponent<Button>();
        Button exit = Make("Exit").AddComponent<Button>();
        back.onClick.AddListener(menu.BackToMenu);
        // Exit quits directly instead of going through a manager method.
        exit.onClick.AddListener(Application.Quit);
        menu.MenuItems = new[] { back, exit };
        OnHover(menu.MenuItems, menu.HighlightMenuItem);
        menu.player1text = MakeText("P1 Money");
        menu.player2text = MakeText("P2 Money");
        menu.player3text = MakeText("P3 Money");
        menu.player4text = MakeText("P4 Money");
        // p3Money is left at its default.
        menu.p1Money = 12;
        menu.p2Money = 5;
        menu.p4Money = 8;
    }

    /// <summary>An EventTrigger on each button whose PointerEnter calls highlight with that button's index.</summary>
    private static void OnHover(Button[] buttons, UnityAction<int> highlight)
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            // Copying i is needed: otherwise the lambda would capture the loop variable, and every
            // button would pass buttons.Length when hovered.
            int idx = i;
            var entry = new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter };
            entry.callback.AddListener(data => highlight(idx));
            // Each button gets its own new EventTrigger holding just this PointerEnter entry.
            buttons[i].gameObject.AddComponent<EventTrigger>().triggers.Add(entry);
        }
    }
}
