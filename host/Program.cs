/*
 * Runs the game from a console. Main sets the offline flag and the resolution, registers the
 * scenes, registers the online side unless the run is offline, loads LaunchGameScene and then
 * loops for good. A background thread in ReadInput puts each line from standard input into
 * s_Commands. The loop takes at most one command per turn under the same lock; when none is due,
 * it passes the fixed step to Engine.Step once and sleeps for one step. Commands call Show, Find,
 * Tap and Type, which act on the active scene. A bad number or name prints a "?" line, any other
 * exception is printed in full, and the loop goes on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays Unity's part for the game: registers the scenes, starts at LaunchGameScene and runs frames at a fixed
/// step, taking typed commands from standard input between frames.
/// </summary>
public static partial class Program
{
    /// <summary>
    /// Each idle turn uses this step of 1/30 s and then sleeps (int)(Step * 1000) = 33 ms, so
    /// frames advance no faster than about 30 per second of wall time.
    /// </summary>
    const float Step = 1f / 30f;

    /// <summary>
    /// ReadInput fills this queue and the main loop drains it. Both threads touch it only inside
    /// lock (s_Commands).
    /// </summary>
    static readonly Queue<string> s_Commands = new Queue<string>();
    /// <summary>
    /// Set once standard input ends, always under the s_Commands lock. When the queue is empty,
    /// this flag turns into a quit command.
    /// </summary>
    static bool s_InputEnded;

    /// <summary>The scenes the game loads (host/Scenes.cs).</summary>
    static partial void RegisterScenes(bool offline);

    public static void Main(string[] args)
    {
        // "--offline" must match a whole argument. It also turns off Online.Register and the
        // server command.
        bool offline = args.Contains("--offline");
        Constants.IS_OFFLINE_BUILD = offline;
        Screen.SetResolution(1280, 720, Screen.fullScreen);
        RegisterScenes(offline);
        if (!offline) Online.Register();
        SceneManager.LoadScene("LaunchGameScene");

        // Background, so a thread blocked in Console.ReadLine does not keep the process alive once
        // Main exits.
        new Thread(ReadInput) { IsBackground = true }.Start();
        // No command is taken while Time.time is below this. It starts at 0, so the first command
        // can run at once; a wait command moves it forward while frames keep stepping.
        float waitUntil = 0f;
        while (true)
        {
            if (Application.quitRequested)
            {
                // as Unity's player ends its process, the game's threads with it
                Environment.Exit(0);
            }
            string command = null;
            lock (s_Commands)
            {
                // Commands are held back while a wait runs. The quit comes only after the queue is
                // empty and input has ended, so every typed line runs first. Example: "wait 2" at
                // Time.time 5 sets waitUntil to 7, and the next line runs on the first turn where
                // Time.time has reached 7.
                if (Time.time >= waitUntil && s_Commands.Count > 0) command = s_Commands.Dequeue();
                else if (Time.time >= waitUntil && s_Commands.Count == 0 && s_InputEnded) command = "quit";
            }
            // A turn that runs a command steps no frame, so a burst of queued commands all run
            // before game time moves.
            if (command == null)
            {
                Engine.Step(Step);
                Thread.Sleep((int)(Step * 1000));
                continue;
            }
            // Splits into the verb and the whole rest of the line. A line of only spaces gives no
            // words and is skipped without an echo.
            string[] words = command.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            string rest = words.Length > 1 ? words[1] : "";
            // Echoes the trimmed command with "> " so the output that follows can be matched to
            // its input.
            Console.WriteLine("> " + command.Trim());
            try
            {
                switch (words[0])
                {
                    case "quit": Application.Quit(); break;
                    // A negative number leaves waitUntil in the past, so it has no effect. A
                    // non-number throws FormatException and prints a "?" line.
                    case "wait": waitUntil = Time.time + float.Parse(rest); break;
                    case "show": Show(); break;
                    case "click":
                        // A shown native dialog wins when the text exactly matches one of its
                        // button captions. Otherwise the text is treated as an object name or
                        // path, and Find throws if no active object matches.
                        if (MobileNativeDialog.Shown != null && Array.IndexOf(MobileNativeDialog.Shown.buttons, rest) >= 0) MobileNativeDialog.Shown.PickButton(rest);
                        else UICamera.Click(Find(rest));
                        break;
                    // Key names are matched ignoring case. An unknown name throws
                    // ArgumentException, which prints a "?" line.
                    case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); break;
                    // The rest is split on single spaces, so X and Y must be separated by exactly
                    // one space. An extra space gives an empty entry that float.Parse rejects.
                    case "tap": Tap(rest.Split(' ')); break;
                    case "type": Type(rest); break;
                    // In an offline run this case never matches, so "server" falls through to the
                    // help text.
                    case "server" when !offline: Online.Command(rest); break;
                    default: Console.WriteLine("commands: click NAME-OR-PATH, tap X Y, key KEYCODE, type NAME TEXT, wait SECONDS, show, quit; online: server message TEXT|drop|kick|newday|stop|start"); break;
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException)
            {
                // These exceptions come from badly typed input, so only the message is shown, not
                // the stack.
                Console.WriteLine("? " + e.Message);
            }
            catch (Exception e)
            {
                // as Unity logs an exception of an input handler and goes on
                Console.WriteLine("Exception: " + e);
            }
        }
    }

    static void ReadInput()
    {
        // Each line is queued under the lock as soon as it is read. ReadLine returns null at end
        // of input, which ends the loop.
        string line;
        while ((line = Console.ReadLine()) != null) lock (s_Commands) s_Commands.Enqueue(line);
        // Setting the flag under the same lock means the main loop can't see it before the last
        // line has been queued.
        lock (s_Commands) s_InputEnded = true;
    }

    static GameObject Find(string nameOrPath)
    {
        // GameObject.Find matches only active objects, either by name or by a path with slashes.
        GameObject go = GameObject.Find(nameOrPath);
        if (go == null) throw new ArgumentException("no active object " + nameOrPath);
        return go;
    }

    /// <summary>A tap at a screen point: the pointer moves there and the left button goes down and up.</summary>
    static void Tap(string[] xy)
    {
        // X and Y are screen pixels, parsed with the current culture.
        Input.mousePosition = new Vector3(float.Parse(xy[0]), float.Parse(xy[1]), 0f);
        Input.ClickMouseButton(0);
    }

    /// <summary>Types the text into the named input field and submits it (or sets a slider to the number).</summary>
    static void Type(string rest)
    {
        // The first word names the object. The second part keeps its inner spaces as the text or
        // the number.
        string[] words = rest.Split(' ', 2);
        // A slider takes priority over an input field. Its value is parsed with the invariant
        // culture, so a dot is the decimal mark, and nothing is submitted.
        if (Find(words[0]).TryGetComponent(out UIProgressBar slider))
        {
            slider.value = float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture);
            return;
        }
        UIInput input = Find(words[0]).GetComponent<UIInput>() ?? throw new ArgumentException(words[0] + " is not an input field or slider");
        // The field is selected before its value is set and submitted. With no text after the
        // name, an empty value is submitted.
        input.isSelected = true;
        input.value = words.Length > 1 ? words[1] : "";
        input.Submit();
    }

    /// <summary>The active scene's name, then its active labels, buttons and toggles (and images) under the objects holding them.</summary>
    static void Show()
    {
        Console.WriteLine("[" + SceneManager.GetActiveScene().name + "]");
        // Each root starts at depth 1, two spaces below the scene line.
        foreach (GameObject root in Engine.RootObjects()) Show(root.transform, 1);
        // While fixedInputHandler is set, the note tells which single object is receiving input.
        if (UICamera.fixedInputHandler != null) Console.WriteLine("  (only " + UICamera.fixedInputHandler.name + " takes input)");
        MobileNativeRateUs dialog = MobileNativeDialog.Shown;
        if (dialog != null) Console.WriteLine("  (native dialog) " + dialog.title + " " + dialog.message + " [" + string.Join("] [", dialog.buttons) + "]");
    }

    /// <summary>
    /// Prints an object's line only when the object or one of its descendants has something to
    /// show. The lines of its not-yet-printed ancestors ride along in pending. Returns whether
    /// anything at or under t was printed.
    /// </summary>
    static bool Show(Transform t, int depth, List<string> pending = null)
    {
        // An inactive object hides its whole subtree, so nothing below it is visited.
        if (!t.gameObject.activeInHierarchy) return false;
        string line = new string(' ', depth * 2) + t.name;
        // TryGetComponent: a placeholder object's GetComponent would add what it lacks
        bool isLabel = t.TryGetComponent(out UILabel label), isButton = t.TryGetComponent(out UIButton button) || t.TryGetComponent(out UIButtonMessage message), isToggle = t.TryGetComponent(out UIToggle toggle);
        if (isLabel) line += ": \"" + label.text + "\"";
        // A UITexture counts only when it has a texture, and the line then shows that texture's
        // name.
        bool isImage = t.TryGetComponent(out UITexture texture) && texture.mainTexture != null;
        if (isImage) line += " (image " + texture.mainTexture.name + ")";
        if (isButton) line += " [button]";
        if (isToggle) line += toggle.value ? " [x]" : " [ ]";
        bool isSlider = t.TryGetComponent(out UIProgressBar bar);
        if (isSlider) line += " [slider " + bar.value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "]";
        // Copies pending so that siblings don't share one list. Example: Root > Panel > Label.
        // Root and Panel show nothing, so their lines wait in path until Label prints all three.
        List<string> path = new List<string>(pending ?? new List<string>()) { line };
        bool shown = isLabel || isButton || isToggle || isImage || isSlider;
        if (shown)
        {
            // Prints the waiting ancestor lines and then this one. They are cleared so they are
            // never printed twice.
            path.ForEach(Console.WriteLine);
            path.Clear();
        }
        foreach (Transform child in t)
            if (Show(child, depth + 1, path)) { shown = true; path.Clear(); }
        return shown;
    }
}
