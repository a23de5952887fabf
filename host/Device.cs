// The device: turns a player's command lines into input on the engine stand-in, and reads back
// what is on screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Runs one text command at a time against the live UI and answers in text. Execute takes the first
/// word as the verb and the rest as its argument, then finds buttons, input fields and sliders by
/// object name (buttons also by label) among components on active objects, searching the newest
/// root first. Show walks every root and prints what a player would see. Time passes in one of two
/// ways. With a positive step, "wait" calls Engine.Step itself through StepUntil. Otherwise it sets
/// WaitSeconds, which the caller's frame loop counts down before it reads the next command.
/// </summary>
public class Device
{
    /// <summary>
    /// Printed after any unknown command, so a mistyped verb also shows the full list of verbs.
    /// </summary>
    const string Help = "commands: click NAME | type NAME TEXT | slide NAME VALUE | key KEYCODE | wait SECONDS | net on|off | pause | resume | show | quit";
    /// <summary>
    /// Greater than zero means stepped time. Zero, the default, leaves frame timing to the caller.
    /// </summary>
    readonly float mStep;

    /// <summary>With stepSeconds, "wait" runs the frames itself (stepped time, for tests: each frame
    /// also yields a millisecond of real time so that web and multiplayer answers, which come in real
    /// time, can arrive); without, it leaves them to the real-time loop through WaitSeconds.</summary>
    public Device(float stepSeconds = 0f) { mStep = stepSeconds; }

    /// <summary>Stepped time: runs frames until done() holds or maxSeconds of engine time have passed.</summary>
    public bool StepUntil(Func<bool> done, float maxSeconds)
    {
        // With no step set, StepUntil still runs 60 frames per engine second. For example,
        // maxSeconds 1 at 1/60 gives about 60 Engine.Step calls.
        float step = mStep > 0 ? mStep : 1f / 60f;
        for (float t = 0; !done(); t += step)
        {
            // done() is checked before each frame, so a condition that already holds returns true
            // with no frame run. With step 0.1 and maxSeconds 0.5, frames run at t = 0, 0.1, 0.2,
            // 0.3 and 0.4, give or take one from float rounding, and then false is returned.
            if (t >= maxSeconds) return false;
            Engine.Step(step);
            Thread.Sleep(1);
        }
        return true;
    }

    /// <summary>Seconds of frames the real-time loop still runs before the next command.</summary>
    public float WaitSeconds { get; set; }

    /// <summary>Runs one command line, writing its answer to output; false once the session ends (quit).</summary>
    public bool Execute(string line, TextWriter output)
    {
        // A null line, as at the end of input, is handled exactly like "quit".
        line = (line ?? "quit").Trim();
        // Blank lines and lines starting with # cost nothing and keep the session going.
        if (line.Length == 0 || line.StartsWith("#")) return true;
        // Only the verb is lowercased. The argument keeps its case, so typed text and key names go
        // through as written.
        string verb = Word(line, out string rest).ToLowerInvariant();
        switch (verb)
        {
            case "click": output.WriteLine(Click(rest)); break;
            case "type":
            {
                // The field name ends at the first space and the rest, trimmed, is the text. The
                // text may contain spaces, but the field name cannot.
                string name = Word(rest, out string text);
                InputField field = Find<InputField>(name);
                if (field == null) output.WriteLine("no input field \"" + name + "\" on screen");
                else if (!Usable(field)) output.WriteLine(name + " can't be typed in now");
                else { field.text = text; output.WriteLine("typed \"" + text + "\" in " + name); }
                break;
            }
            case "slide":
            {
                // The split is at the last space, so a slider name may contain spaces. For
                // example, "slide Music 0.5" gives name "Music" and value 0.5.
                int at = rest.LastIndexOf(' ');
                string name = at < 0 ? rest : rest.Substring(0, at).Trim();
                Slider slider = Find<Slider>(name);
                // The value is parsed with the invariant culture (so "0.5", never "0,5"). It is
                // checked before the slider lookup, so a bad value reports usage even when the
                // slider is missing.
                if (at < 0 || !float.TryParse(rest.Substring(at + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
                    output.WriteLine("usage: slide NAME VALUE");
                else if (slider == null) output.WriteLine("no slider \"" + name + "\" on screen");
                else if (!Usable(slider)) output.WriteLine(name + " can't be moved now");
                else { slider.value = value; output.WriteLine(name + " set to " + Num(slider.value)); }
                break;
            }
            case "key":
                // The parse ignores case. KeyCode.None is refused, so "key none" falls into the
                // unknown-key answer.
                if (Enum.TryParse(rest, true, out KeyCode key) && key != KeyCode.None) { Engine.PressKey(key); output.WriteLine("pressed " + key); }
                else output.WriteLine("unknown key \"" + rest + "\" (" + string.Join(", ", Enum.GetNames(typeof(KeyCode))).Replace("None, ", "") + ")");
                break;
            case "wait":
                // Negative or unparsable seconds are refused. In stepped mode the condition never
                // holds, so exactly "seconds" of engine time is run before this call returns.
                if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) || seconds < 0) output.WriteLine("usage: wait SECONDS");
                else if (mStep > 0) StepUntil(() => false, seconds);
                else WaitSeconds = seconds;
                break;
            case "net":
                if (rest != "on" && rest != "off") { output.WriteLine("usage: net on|off"); break; }
                // "on" reports local-network reachability and "off" reports none, so game code
                // reading Application.internetReachability sees the change.
                Application.internetReachability = rest == "on" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
                output.WriteLine("network " + rest);
                break;
            case "pause": Engine.SendApplicationPause(true); output.WriteLine("paused"); break;
            case "resume": Engine.SendApplicationPause(false); output.WriteLine("resumed"); break;
            case "show": Show(output); break;
            // This is the only case that returns false. The caller stops reading commands once
            // quit has been sent.
            case "quit": Engine.SendApplicationQuit(); return false;
            // The whole line is echoed, not just the verb, so the player sees exactly what was not
            // understood.
            default: output.WriteLine("unknown command \"" + line + "\"; " + Help); break;
        }
        return true;
    }

    /// <summary>Presses the button whose object name or label is name (newest screen first).</summary>
    public static string Click(string name)
    {
        // A match is by object name or label, ignoring case. The first match, from the newest
        // screen, is kept unless a later one is pressable and the kept one is not. For example, a
        // greyed "Back" on a dialog loses to a working "Back" on the screen beneath it.
        Button found = null;
        foreach (Button b in All<Button>())
            if (Matches(b, name) && (found == null || (!Pressable(found) && Pressable(b)))) found = b;
        if (found == null) return "no button \"" + name + "\" on screen";
        // The two failures are told apart. Here the button itself refuses (inactive, disabled or
        // not interactable). On the next line the engine refused the click even though the button
        // was pressable.
        if (!Pressable(found)) return name + " can't be pressed (disabled)";
        if (!Engine.Click(found)) return name + " can't be pressed now (input is blocked)";
        return "clicked " + name;
    }

    /// <summary>Prints each screen and dialog with its active texts, buttons, inputs, sliders and bars.</summary>
    public static void Show(TextWriter output)
    {
        EventSystem es = EventSystem.current;
        // A missing EventSystem prints nothing here. Only one that exists but is inactive is shown
        // as blocked.
        if (es != null && !es.gameObject.activeInHierarchy) output.WriteLine("(input blocked)");
        int shown = 0;
        // Roots are listed in Engine.Roots order, which is the reverse of the newest-first order
        // All uses for lookups.
        foreach (GameObject root in Engine.Roots())
        {
            List<string> lines = new List<string>();
            Describe(root, lines);
            // Roots with nothing visible, such as inactive screens, get no header at all.
            if (lines.Count == 0) continue;
            shown++;
            // "(Clone)" is stripped so that a screen shows under its prefab name.
            output.WriteLine("== " + root.name.Replace("(Clone)", ""));
            foreach (string l in lines) output.WriteLine("  " + l);
        }
        if (shown == 0) output.WriteLine("(nothing on screen)");
    }

    static void Describe(GameObject go, List<string> lines)
    {
        // An inactive object hides its whole subtree.
        if (!go.activeInHierarchy) return;
        Button button = go.GetComponent<Button>();
        if (button != null)
        {
            string label = Label(button);
            // The label is preferred. The object name is added in brackets when it differs and is
            // not a clone name, so the player knows both words "click" accepts.
            string line = "[" + (label.Length > 0 ? label : go.name) + "]";
            if (label.Length > 0 && !label.Equals(go.name, StringComparison.OrdinalIgnoreCase) && !go.name.Contains("(Clone)")) line += " (" + go.name + ")";
            // An enabled button that is not interactable shows the engine's disabled tint.
            lines.Add(line + (Pressable(button) ? "" : " (can't press)") + Art(go) + (button.enabled && !button.IsInteractable() ? " (greyed)" : ""));
            return;   // its texts are its label
        }
        Text text = go.GetComponent<Text>();
        // Only enabled, non-blank text is shown, with line breaks folded by OneLine.
        if (text != null && text.enabled && text.text.Trim().Length > 0) lines.Add(go.name + ": " + OneLine(text.text));
        InputField input = go.GetComponent<InputField>();
        if (input != null) lines.Add(go.name + ": \"" + input.text + "\" (input" + (Usable(input) ? ")" : ", can't type)"));
        Slider slider = go.GetComponent<Slider>();
        if (slider != null) lines.Add(go.name + ": " + Num(slider.value) + " (" + Num(slider.minValue) + ".." + Num(slider.maxValue) + ")");
        Image image = go.GetComponent<Image>();
        // An image shows as a fill percentage when it is partly filled or has a LevelBarAnim, even
        // a full one; for example, fillAmount 0.456 prints "45.6% filled". Otherwise it shows its
        // sprite name, if any.
        if (image != null && image.enabled && (image.fillAmount < 1f || go.GetComponent<LevelBarAnim>() != null))
            lines.Add(go.name + ": " + Num(image.fillAmount * 100f) + "% filled");
        else if (image != null && image.enabled && image.sprite != null && image.sprite.name.Length > 0)
            lines.Add(go.name + ": <" + image.sprite.name + ">");
        // Children are visited in order, so lines follow the hierarchy depth-first.
        for (int i = 0; i < go.transform.childCount; i++) Describe(go.transform.GetChild(i).gameObject, lines);
    }

    // The named pictures a button shows (its own and its children's), e.g. an answer marked right.
    static string Art(GameObject go)
    {
        // Collect skips inactive children, so only pictures on active objects count.
        string art = string.Empty;
        List<Image> images = new List<Image>();
        Collect(go, images);
        foreach (Image image in images)
            if (image.enabled && image.sprite != null && image.sprite.name.Length > 0) art += " <" + image.sprite.name + ">";
        return art;
    }

    // ---- Lookup ----

    /// <summary>Every component T on an active object, newest screen first.</summary>
    public static List<T> All<T>()
    {
        List<T> found = new List<T>();
        List<GameObject> roots = Engine.Roots();
        // The roots are walked from last to first to get the newest screen first. Within each root
        // the walk is depth-first, parent before children.
        for (int i = roots.Count - 1; i >= 0; i--) Collect(roots[i], found);
        return found;
    }

    static void Collect<T>(GameObject go, List<T> found)
    {
        if (!go.activeInHierarchy) return;
        // Every T on the object is added, not just the first.
        found.AddRange(go.GetComponents<T>());
        for (int i = 0; i < go.transform.childCount; i++) Collect(go.transform.GetChild(i).gameObject, found);
    }

    /// <summary>The component T on the active object named name (newest screen first), or null.</summary>
    public static T Find<T>(string name) where T : Component
    {
        // Only the object name is compared here, ignoring case. Labels are matched only by Click.
        foreach (T c in All<T>()) if (c.gameObject.name.Equals(name, StringComparison.OrdinalIgnoreCase)) return c;
        return null;
    }

    public static string Label(Button button)
    {
        // The label is the first Text that GetComponentInChildren returns, folded to one line. A
        // button with no Text has an empty label.
        Text label = button.GetComponentInChildren<Text>();
        return label == null ? string.Empty : OneLine(label.text);
    }

    static bool Matches(Button b, string name)
    {
        // An empty label would match an empty name, but Execute never passes Click an empty name
        // unless the command is "click" alone.
        return b.gameObject.name.Equals(name, StringComparison.OrdinalIgnoreCase) || Label(b).Equals(name, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The EventSystem is not checked here. Click leaves blocked input to Engine.Click, which it
    /// reports separately.
    /// </summary>
    public static bool Pressable(Button b) { return b.gameObject.activeInHierarchy && b.enabled && b.IsInteractable(); }

    static bool Usable(Selectable s)
    {
        EventSystem es = EventSystem.current;
        // Typing and sliding also need an active current EventSystem, so blocked input shows as
        // "can't" for fields and sliders.
        return s.enabled && s.IsInteractable() && es != null && es.gameObject.activeInHierarchy;
    }

    static string Word(string s, out string rest)
    {
        // The split is at the first space only, and the rest is trimmed. For example, "type Name
        // hi there" gives "type" and then "Name  hi there".
        int space = s.IndexOf(' ');
        rest = space < 0 ? string.Empty : s.Substring(space + 1).Trim();
        return space < 0 ? s : s.Substring(0, space);
    }

    static string OneLine(string s)
    {
        StringBuilder b = new StringBuilder();
        // Blank lines are dropped and the rest are trimmed and joined with " / ". For example,
        // "a\n\n b " becomes "a / b".
        foreach (string part in s.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
            if (part.Trim().Length > 0) b.Append(b.Length > 0 ? " / " : "").Append(part.Trim());
        return b.ToString();
    }

    /// <summary>
    /// At most two decimals, invariant culture. For example, 0.5 becomes "0.5", 1 becomes "1" and
    /// 0.456 becomes "0.46".
    /// </summary>
    static string Num(float f) { return f.ToString("0.##", CultureInfo.InvariantCulture); }
}
