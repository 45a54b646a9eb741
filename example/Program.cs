// The host: plays the engine's part for the scripts. It builds the main scene, runs the frame loop at
// a fixed step and turns typed commands (one a line) into taps, the phone's moves and button presses.
// Engine log lines go to standard error; what `show` prints and command errors go to standard output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using GoogleARCore;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the scene once in the constructor, then runs text commands one at a time and turns each
/// into engine calls. Execute splits a line into words and Run dispatches on the first word; most
/// commands end by running frames so the scripts see the change. Object arguments are written as
/// NAME.COMPONENT.MEMBER paths, which Path resolves to a live component before they go to Members
/// or Arguments. Show writes an indented tree of active objects, with a short note for selected
/// components.
/// </summary>
public class Host
{
    readonly TextWriter output;

    public Host(string apiUrl, string dataFolder, TextWriter output)
    {
        this.output = output;
        // Numbers are printed and parsed with a dot whatever the machine's locale; setting the
        // default also covers threads started later.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scene.Build(apiUrl, dataFolder);
    }

    public static void Main(string[] args)
    {
        // Without arguments, the catalogue API is expected at the local address and the phone's
        // storage is the data folder under the working directory.
        Host host = new Host(args.Length > 0 ? args[0] : "http://127.0.0.1:8015/api/", args.Length > 1 ? args[1] : "data", Console.Out);
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null) host.Execute(line);
        // Reached when the scripts ask to quit or standard input ends.
        Engine.Quit();
    }

    /// <summary>Runs one command line; an error is printed and the host goes on.</summary>
    public void Execute(string line)
    {
        List<string> words = Split(line);
        // Blank lines, and lines whose first word starts with #, are comments.
        if (words.Count == 0 || words[0].StartsWith("#")) return;
        try
        {
            Run(words[0], words.Skip(1).ToArray());
        }
        catch (Exception e)
        {
            // A method run by reflection has its error wrapped in a TargetInvocationException, so
            // the inner message is the one printed.
            output.WriteLine("error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException.Message : e.Message));
        }
    }

    /// <summary>
    /// Splits on whitespace outside double quotes and drops the quotes, so `set a "x y"` gives set,
    /// a and x y; an unclosed quote runs to the end of the line.
    /// </summary>
    static List<string> Split(string line)
    {
        List<string> words = new List<string>();
        StringBuilder word = null;
        bool quoted = false;
        foreach (char c in line)
        {
            // A quote starts a word by itself, so `""` still yields an empty word instead of
            // nothing.
            if (c == '"') { quoted = !quoted; word = word ?? new StringBuilder(); }
            else if (char.IsWhiteSpace(c) && !quoted) { if (word != null) words.Add(word.ToString()); word = null; }
            else (word = word ?? new StringBuilder()).Append(c);
        }
        if (word != null) words.Add(word.ToString());
        return words;
    }

    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static GameObject Find(string name)
    {
        GameObject go = Engine.Find(name);
        if (go == null) throw new ArgumentException("no active object " + name);
        return go;
    }

    static Component Part(string name, string component)
    {
        // Components are matched by the simple name of their class, and the first match on the
        // object wins.
        Component c = Find(name).GetComponents<Component>().FirstOrDefault(x => x.GetType().Name == component);
        if (c == null) throw new ArgumentException(name + " has no " + component);
        return c;
    }

    /// <summary>NAME.COMPONENT.MEMBER[.MEMBER...]: the component and the rest of the path.</summary>
    static Tuple<Component, string[]> Path(string path)
    {
        string[] parts = path.Split('.');
        // Splitting on every dot means neither object names nor member names can contain one.
        if (parts.Length < 3) throw new ArgumentException("expected NAME.COMPONENT.MEMBER: " + path);
        return Tuple.Create(Part(parts[0], parts[1]), parts.Skip(2).ToArray());
    }

    void Run(string command, string[] a)
    {
        switch (command)
        {
            case "wait":
                Engine.Run(F(a[0]));
                break;
            case "click":
                GameObject go = Find(a[0]);
                Button button = go.GetComponent<Button>();
                if (button == null) throw new ArgumentException(a[0] + " has no Button");
                // These checks run before any frame, so a refused click is reported and no time
                // passes.
                if (!button.interactable) throw new ArgumentException(a[0] + " is not interactable");
                // Selecting the object before invoking the handlers lets a script that asks the
                // event system for its selected object see this button.
                Engine.Frame(() =>
                {
                    EventSystem.current.SetSelectedGameObject(go);
                    button.onClick.Invoke();
                });
                break;
            case "call":
                var call = Path(a[0]);
                // Only the first member after the component is used, as the method name; the
                // remaining words are its arguments.
                Engine.Frame(() => Arguments.CallMethod(call.Item1, call.Item2[0], a.Skip(1).ToArray()));
                break;
            case "pose":
                Transform phone = Camera.main.transform;
                phone.position = new Vector3(F(a[0]), F(a[1]), F(a[2]));
                // The two angles are pitch and then yaw, with no roll.
                phone.rotation = Quaternion.Euler(F(a[3]), F(a[4]), 0);
                Engine.Frame();
                break;
            case "tap":
                // The optional third number is the tap count, 1 by default.
                Touches.Tap(new Vector2(F(a[0]), F(a[1])), a.Length > 2 ? int.Parse(a[2]) : 1);
                Play();
                break;
            case "drag":
                Touches.Drag(new Vector2(F(a[0]), F(a[1])), new Vector2(F(a[2]), F(a[3])));
                Play();
                break;
            case "twist":
                Touches.Twist(new Vector2(F(a[0]), F(a[1])), F(a[2]));
                Play();
                break;
            case "key":
                if (a[0] != "escape") throw new ArgumentException("unknown key " + a[0]);
                Input.PressKey(KeyCode.Escape);
                Engine.Frame();
                break;
            case "show":
                // With no name, every active root is listed; a named object is shown from that
                // point even if it is not a root.
                foreach (GameObject root in a.Length > 0 ? new[] { Find(a[0]) } : Engine.Objects.Where(o => o.transform.parent == null && o.activeInHierarchy).ToArray())
                    Show(root, 0);
                break;
            case "new":
                Scene.New(a[0], a.Length > 1 ? Find(a[1]) : null);
                break;
            case "add":
                // The first Component type with that simple name in any loaded assembly is the one
                // added.
                Type type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(x => x.GetTypes()).FirstOrDefault(t => t.Name == a[1] && typeof(Component).IsAssignableFrom(t));
                if (type == null) throw new ArgumentException("no component " + a[1]);
                Find(a[0]).AddComponent(type);
                break;
            case "set":
                var set = Path(a[0]);
                Members.Set(set.Item1, set.Item2, a[1]);
                break;
            case "listen":
                var ev = Path(a[0]);
                var target = Path(a[1]);
                // The as-cast turns any value that is not a UnityEvent, null included, into this
                // error.
                UnityEvent e = Members.Get(ev.Item1, ev.Item2) as UnityEvent;
                if (e == null) throw new ArgumentException(a[0] + " is not an event");
                // The optional third word becomes the listener's argument.
                e.AddPersistentCall(target.Item1, target.Item2[0], a.Length > 2 ? a[2] : null);
                break;
            case "setting":
                Settings(a[0], a[1]);
                break;
            default:
                throw new ArgumentException("unknown command " + command);
        }
    }

    /// <summary>The phone's settings: the AR session's status, the network and the microphone permission.</summary>
    static void Settings(string name, string value)
    {
        switch (name)
        {
            // Enum names are matched ignoring case, so "tracking" works.
            case "session": Session.Status = (SessionStatus)Enum.Parse(typeof(SessionStatus), value, true); break;
            case "reachability": Application.internetReachability = (NetworkReachability)Enum.Parse(typeof(NetworkReachability), value, true); break;
            case "microphone":
                // Removing first keeps the permission listed at most once, however often "true" is
                // sent.
                Application.authorizations.Remove(UserAuthorization.Microphone);
                if (bool.Parse(value)) Application.authorizations.Add(UserAuthorization.Microphone);
                break;
            default: throw new ArgumentException("unknown setting " + name);
        }
    }

    /// <summary>Runs the frames of the queued touches, and one more.</summary>
    static void Play()
    {
        while (Input.Queued > 0) Engine.Frame();
        Engine.Frame();
    }

    void Show(GameObject go, int depth)
    {
        // Each depth level indents by two spaces.
        StringBuilder s = new StringBuilder(new string(' ', depth * 2) + go.name);
        foreach (Component c in go.GetComponents<Component>())
        {
            // The else-if chain adds at most one note per component: texts are quoted, and the
            // rest are noted only when they differ from the plain case, such as a fill below 1 or
            // a size other than 100 by 100.
            if (c is Text text) s.Append(" \"" + text.text + "\"");
            else if (c is TextMesh mesh) s.Append(" \"" + mesh.text + "\"");
            else if (c is RawImage raw) s.Append(raw.texture == null ? " picture none" : " picture " + raw.texture.width + "x" + raw.texture.height);
            else if (c is Image image && image.fillAmount < 1) s.Append(" fill " + image.fillAmount.ToString("0.00"));
            else if (c is Selectable sel && !sel.interactable) s.Append(" disabled");
            else if (c is Animator anim && anim.TrueBools.Any()) s.Append(" [" + string.Join(",", anim.TrueBools) + "]");
            else if (c is GridLayoutGroup grid) s.Append(" cells " + grid.cellSize);
            else if (c is RectTransform rect && rect.sizeDelta != new Vector2(100, 100)) s.Append(" size " + rect.sizeDelta);
            else if (c is Renderer r && r.sharedMaterials.Length > 0) s.Append(" material " + string.Join(",", r.sharedMaterials.Select(m => m.name + (m.shader == null ? "" : " [" + m.shader.name + "]") + " " + m.color)) + (r.enabled ? "" : " hidden"));
        }
        // UI objects are laid out by their RectTransform, so only world objects report position,
        // rotation and scale.
        if (!(go.transform is RectTransform))
        {
            s.Append(" at " + go.transform.position);
            if (go.transform.rotation != Quaternion.identity) s.Append(" rot " + go.transform.eulerAngles);
            if (go.transform.localScale != Vector3.one) s.Append(" scale " + go.transform.localScale);
        }
        if (go.tag != "Untagged") s.Append(" tag " + go.tag);
        output.WriteLine(s);
        // A child switched off is skipped together with its whole subtree.
        foreach (Transform child in go.transform)
            if (child.gameObject.activeSelf) Show(child.gameObject, depth + 1);
    }
}
