/*
 * Drives the game from typed commands. start registers the scene builders, asks for the garage
 * scene, advances one second of fixed frames and prints every Text. Each later command given to
 * run acts on the UI, advances frames (one second unless the command says otherwise) and then
 * prints only the Texts whose strings changed since the last print, compared through the shown
 * dictionary. Objects are addressed by slash paths that pathOf writes and find reads back, where
 * NAME#N picks one of several siblings that share a name. Race results are typed in by finish
 * rather than driven.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The host's part: starts the garage, runs frames and carries out typed commands, then prints
/// each text on screen that changed.
/// </summary>
public class Host
{
    /// <summary>
    /// Fixed step handed to the engine loop: 30 frames per simulated second.
    /// </summary>
    public const float FRAME = 1f / 30f;

    /// <summary>
    /// Last string printed for each Text. printChanges rebuilds it from the current scene on every
    /// call, so destroyed Texts drop out and a Text seen for the first time always prints.
    /// </summary>
    private readonly Dictionary<Text, string> shown = new Dictionary<Text, string>();

    public void start()
    {
        Scenes.register();
        Application.LoadLevelAsync(XGlobal.XReadOnly.GARAGE_SCENE_NAME);
        // shown is still empty here, so the print after this second of frames lists every Text in
        // the scene.
        runFor(1f);
        printChanges();
    }

    public void runFor(float seconds)
    {
        // Stopping half a frame early gives the rounded frame count rather than one extra when the
        // float sum lands just under seconds: 1 s gives 30 frames, 0.05 s gives 1, and 0 or a
        // negative value gives none.
        for (float t = 0; t < seconds - FRAME / 2; t += FRAME)
            EngineLoop.runFrame(FRAME);
    }

    /// <summary>The path as a command types it: a name that repeats under one parent gets #N, counted from 1.</summary>
    public static string pathOf(Transform t)
    {
        // Root objects never get a #N suffix, even when several roots share a name.
        if (t.parent == null)
            return t.name;
        // same counts the siblings that have this name, and nth records where this one falls among
        // them, counted from 1.
        int nth = 0, same = 0;
        for (int i = 0; i < t.parent.childCount; i++)
        {
            Transform sibling = t.parent.GetChild(i);
            if (sibling.name == t.name)
            {
                same++;
                if (sibling == t)
                    nth = same;
            }
        }
        // The suffix appears only when the name repeats: a second child named Btn under TOP
        // becomes TOP/Btn#2, while a lone child stays TOP/Btn.
        return pathOf(t.parent) + "/" + t.name + (same > 1 ? "#" + nth : string.Empty);
    }

    /// <summary>The object at a typed path; NAME#N is the Nth child named NAME.</summary>
    public static GameObject find(string path)
    {
        Transform t = null;
        // Each slash starts a new level, so a name that holds a slash cannot be typed.
        foreach (string part in path.Split('/'))
        {
            string name = part;
            int nth = 1;
            // hash > 0 keeps a name that starts with # whole. A tail after # that is not an
            // integer leaves the # as part of the name, with nth 1.
            int hash = part.LastIndexOf('#');
            if (hash > 0 && int.TryParse(part.Substring(hash + 1), out int n))
            {
                name = part.Substring(0, hash);
                nth = n;
            }
            // The first part is looked up by name through GameObject.Find, which ignores any #N on
            // it. Every later part is the nth matching child of the previous one, whether active
            // or not.
            t = t == null ? GameObject.Find(name)?.transform : child(t, name, nth);
            // Program's loop catches this, prints just the message and reads the next line.
            if (t == null)
                throw new NoObjectException(path);
        }
        return t.gameObject;
    }

    private static Transform child(Transform parent, string name, int nth)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform c = parent.GetChild(i);
            // nth drops only on matching names, so nth 2 returns the second match. An nth of 0 or
            // less never reaches zero and yields null.
            if (c.name == name && --nth == 0)
                return c;
        }
        return null;
    }

    /// <summary>Carries out one command; false at quit.</summary>
    public bool run(string line)
    {
        // Runs of spaces collapse, so empty words never reach the switch.
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return true;
        // arg is the single word after the command, used where the path or number holds no spaces.
        string arg = words.Length > 1 ? words[1] : string.Empty;
        // A tapped path may hold spaces ("Box 1"): it is the rest of the line.
        string rest = words.Length > 1 ? string.Join(" ", words, 1, words.Length - 1) : string.Empty;
        // Every command that breaks out of the switch advances this many seconds and then prints
        // changes; only wait alters the value.
        float wait = 1f;
        switch (words[0])
        {
            case "quit":
                Application.Quit();
                return false;
            case "tap":
                pointer(rest, true, true);
                break;
            case "down":
                pointer(rest, true, false);
                break;
            case "up":
                pointer(rest, false, true);
                break;
            case "text":
                // The path is one word; everything after it, rejoined with single spaces, becomes
                // the field's text.
                find(arg).GetComponent<InputField>().text = string.Join(" ", words, 2, words.Length - 2);
                break;
            case "slide":
                find(arg).GetComponent<Slider>().value = number(words[2]);
                break;
            case "tilt":
                // Only the x axis is set; y and z become 0.
                Input.acceleration = new Vector3(number(arg), 0, 0);
                break;
            case "wait":
                wait = number(arg);
                break;
            case "finish":
                finish(words);
                break;
            case "screen":
                // screen, gizmos and the help text return before runFor, so no time passes and
                // shown is not updated.
                printScreen();
                return true;
            case "gizmos":
                EngineLoop.drawGizmos();
                return true;
            default:
                Console.WriteLine("commands: tap|down|up PATH, text PATH WORDS, slide PATH VALUE, tilt X, wait SECONDS, finish RANK SECONDS [FLY DRIFTS NITROS BREAKS SAFE BRUSHES WEAR DRIFT_METRES], screen, gizmos, quit; PATH may name the Nth of a repeated name as NAME#N");
                return true;
        }
        runFor(wait);
        printChanges();
        return true;
    }

    private static float number(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    /// <summary>A press and release on the object, as the event system sends them: down, up, click.</summary>
    private static void pointer(string path, bool down, bool up)
    {
        GameObject go = find(path);
        // An object that is inactive, or that sits under an inactive parent, gets no events; this
        // message is printed instead.
        if (!go.activeInHierarchy)
        {
            Console.WriteLine("not on screen: " + path);
            return;
        }
        // One event object is shared by every handler of this press.
        var data = new PointerEventData();
        // All down handlers run before any up handler, and click comes last. The three passes keep
        // that order across components. down and up alone each send only their half, so a separate
        // down followed by up never clicks.
        foreach (Component c in go.GetComponents<Component>())
        {
            if (down && c is IPointerDownHandler d)
                d.OnPointerDown(data);
        }
        foreach (Component c in go.GetComponents<Component>())
        {
            if (up && c is IPointerUpHandler u)
                u.OnPointerUp(data);
        }
        foreach (Component c in go.GetComponents<Component>())
        {
            if (down && up && c is IPointerClickHandler k)
                k.OnPointerClick(data);
        }
    }

    /// <summary>The race is not in this code: its results are typed in and the result dialog opens.</summary>
    private static void finish(string[] words)
    {
        // Only a race scene sets RaceScene.instance; anywhere else the command fails with this
        // message.
        if (RaceScene.instance == null)
            throw new InvalidOperationException("not in a race");
        // Slot 0 lines up with the command word and stays unused, so words 1 to 10 land in v[1] to
        // v[10]. Missing words leave 0 and extra words are ignored. For example, finish 1 83.5
        // sets rank 1, time 83.5 and every count to 0.
        float[] v = new float[11];
        for (int i = 1; i < words.Length && i < v.Length; i++)
            v[i] = number(words[i]);
        XCar car = RaceScene.instance.playerCar;
        car.rankIdx = (int)v[1];
        car.totalRunTime = v[2];
        GameUI ui = GameUI.instance;
        ui.totalFlyTime = v[3];
        ui.perfectDrift = (int)v[4];
        ui.perfectNitroCount = (int)v[5];
        ui.cityBreakCount = (int)v[6];
        ui.safeDriveCount = (int)v[7];
        ui.brushPastCount = (int)v[8];
        ui.reduceMaintainNum = (int)v[9];
        ui.totalDriftDis = v[10];
        // 83.5 seconds shows as 01:23.50.
        ui.totalTime.text = TimeSpan.FromSeconds(v[2]).ToString(@"mm\:ss\.ff");
        // Race/UI/RatingDlg is the path that buildRace in Scenes gives the dialog.
        find("Race/UI/RatingDlg").GetComponent<RatingDlg>().show();
    }

    public void printChanges()
    {
        // Every Text present now is compared with its last printed string; only new or changed
        // ones print.
        var now = new Dictionary<Text, string>();
        foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            now[t] = t.text;
            if (!shown.TryGetValue(t, out string before) || before != t.text)
                Console.WriteLine("  " + pathOf(t.transform) + " = " + t.text);
        }
        // Copying now into shown, rather than keeping old entries, makes a Text that vanished and
        // came back print again.
        shown.Clear();
        foreach (KeyValuePair<Text, string> pair in now)
            shown[pair.Key] = pair.Value;
    }

    private static void printScreen()
    {
        // Lists everything regardless of shown and leaves shown untouched, so the next command
        // still prints only changes since the last print.
        foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
            Console.WriteLine("  " + pathOf(t.transform) + " = " + t.text);
        foreach (Selectable s in UnityEngine.Object.FindObjectsOfType<Selectable>())
        {
            // (off) marks a control that is not interactable and (on) a toggle that is on; = VALUE
            // adds the slider value or the field's text.
            string state = s.interactable ? string.Empty : " (off)";
            if (s is Toggle t && t.isOn)
                state += " (on)";
            if (s is Slider slider)
                state += " = " + slider.value.ToString(CultureInfo.InvariantCulture);
            if (s is InputField field)
                state += " = " + field.text;
            Console.WriteLine("  [" + pathOf(s.transform) + "]" + state);
        }
        // UIButton objects are listed by path alone.
        foreach (UIButton b in UnityEngine.Object.FindObjectsOfType<UIButton>())
            Console.WriteLine("  [" + pathOf(b.transform) + "]");
    }
}

/// <summary>A typed path that names no object.</summary>
public class NoObjectException : ArgumentException
{
    /// <summary>
    /// The message holds the path as typed, including any #N.
    /// </summary>
    public NoObjectException(string path) : base("no object at " + path)
    {
    }
}
