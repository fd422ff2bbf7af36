/*
 * Runs a scene from a script. Main reads each non-blank, non-comment line as a time and an action,
 * turns the time into a frame number, and rejects a file with an unreadable line or no end line.
 * The steps are sorted by frame, the scenes are registered and the chosen scene is loaded. Each
 * loop then runs every step due by the current frame before stepping the host once. Parse turns a
 * line's words into a closure, and the end action sets the static done flag that stops the loop.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XboxCtrlrInput;

/// <summary>
/// The engine's part: `dotnet run --project example -- SCRIPT [SCENE]` builds SCENE (default MainMenu1), runs it at
/// 50 frames per game second with the input of SCRIPT, and at the end prints each active tagged object.
/// </summary>
public class Program
{
    /// <summary>
    /// Set only by an end step; Main resets it so each run starts false.
    /// </summary>
    static bool done;

    public static int Main(string[] args)
    {
        done = false;
        // The exit code is 2 for wrong usage, 1 for a bad script or scene, and 0 after a full run.
        if (args.Length < 1 || args.Length > 2)
        {
            Console.Error.WriteLine("usage: dotnet run --project example -- SCRIPT [SCENE]");
            return 2;
        }
        var steps = new List<(int frame, Action act)>();
        bool hasEnd = false;
        if (!File.Exists(args[0]))
        {
            Console.Error.WriteLine("no script file " + args[0]);
            return 1;
        }
        string[] lines = File.ReadAllLines(args[0]);
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i].Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            float time;
            // A null separator array splits on any whitespace and empty entries are dropped, so
            // w[0] always exists for a non-blank line.
            string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // The time must parse with the invariant culture and be non-negative; otherwise Parse
            // is never called.
            Action act = float.TryParse(w[0], NumberStyles.Float, CultureInfo.InvariantCulture, out time) && time >= 0
                ? Parse(w, line) : null;
            if (act == null)
            {
                Console.Error.WriteLine(args[0] + ": line " + (i + 1) + ": cannot read \"" + line + "\"");
                return 1;
            }
            // Seconds become a frame index: at a deltaTime of 0.02, a time of 1.5 rounds to frame
            // 75.
            steps.Add(((int)Math.Round(time / Time.deltaTime), act));
            // w[1] always exists here, because Parse returns null for a one-word line.
            hasEnd |= w[1] == "end";
        }
        if (!hasEnd)
        {
            Console.Error.WriteLine(args[0] + ": no end line");
            return 1;
        }
        // OrderBy is stable, so lines that fall on the same frame keep their file order.
        steps = steps.OrderBy(s => s.frame).ToList();

        Scenes.RegisterAll();
        try { Host.LoadScene(args.Length > 1 ? args[1] : "MainMenu1"); }
        catch (InvalidOperationException e)
        {
            Console.Error.WriteLine(e.Message);
            return 1;
        }
        int next = 0;
        while (true)
        {
            while (next < steps.Count && steps[next].frame <= Host.frameCount) steps[next++].act();
            if (done || Host.quit) break;
            Host.Step();
        }
        // Of the host's objects, only active tagged ones are printed.
        foreach (GameObject go in Host.Objects)
            if (go.activeInHierarchy && go.tag != "Untagged")
                Host.Print(go.name + ", tag " + go.tag + ", at " + go.transform.position);
        return 0;
    }

    /// <summary>The action of one script line (its words after the time), or null when it can't be read.</summary>
    static Action Parse(string[] w, string line)
    {
        if (w.Length == 2 && w[1] == "end") return () => done = true;
        if (w.Length >= 3 && (w[1] == "click" || w[1] == "hover"))
        {
            // The name is the rest of the line after the verb, so names with spaces such as Back
            // to menu work; w.Length >= 3 only ensures that a name is there.
            string name = line.Substring(line.IndexOf(w[1]) + w[1].Length).Trim();
            return () =>
            {
                // The lookup happens when the step runs, not when the line is parsed, so the
                // object must be active by then.
                GameObject go = GameObject.Find(name);
                Button button = go == null || w[1] != "click" ? null : go.GetComponent<Button>();
                EventTrigger trigger = go == null || w[1] != "hover" ? null : go.GetComponent<EventTrigger>();
                if (button != null) button.onClick.Invoke();
                else if (trigger != null) trigger.OnPointerEnter(new PointerEventData());
                else Console.Error.WriteLine(w[1] + ": no active " + (w[1] == "click" ? "button" : "EventTrigger") + " named " + name);
            };
        }
        // Enum.TryParse also accepts plain numbers, so IsDefined is what rejects a number that is
        // not a KeyCode member.
        if (w.Length == 4 && w[1] == "key" && Enum.TryParse(w[2], out KeyCode key) && Enum.IsDefined(key) && (w[3] == "down" || w[3] == "up"))
            return () => Input.SetKey(key, w[3] == "down");
        int pad;
        // From here on only pad lines remain, with pad numbers 1 to 4.
        if (w.Length < 4 || w[1] != "pad" || !int.TryParse(w[2], out pad) || pad < 1 || pad > 4) return null;
        if (w.Length == 4 && (w[3] == "plug" || w[3] == "unplug"))
            return () => XCI.SetPluggedIn(pad, w[3] == "plug");
        if (w.Length != 5) return null;
        // A button name is tried before an axis name.
        if (Enum.TryParse(w[3], out XboxButton button) && Enum.IsDefined(button) && (w[4] == "down" || w[4] == "up"))
            return () => XCI.SetButton(pad, button, w[4] == "down");
        float value;
        // An axis value outside -1 to 1 makes the line unreadable.
        if (Enum.TryParse(w[3], out XboxAxis axis) && Enum.IsDefined(axis)
            && float.TryParse(w[4], NumberStyles.Float, CultureInfo.InvariantCulture, out value) && value >= -1 && value <= 1)
            return () => XCI.SetAxis(pad, axis, value);
        return null;
    }
}
