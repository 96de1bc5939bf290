// The start: a short console player that does the engine's part. It registers the scenes,
// loads Menu, then runs frames and reads commands, typed or from a file given as argument, one
// a line, as a player's mouse and keys would reach the scene:
//   click Component.Method [args]   the button wired to that handler is clicked
//   click Component@field=value.Method [args]   on the object whose field has that value
//   click Component#i.Method [args] on the i-th object carrying it (from 0, in scene order: a grid's place)
//   hover ...                       the same, for a pointer entering or leaving an object
//   button name                     the button on the object of that name is clicked (its onClick listeners)
//   choose name i                   entry i of the dropdown on the object of that name is chosen
//   tick name | untick name         the toggle of that object name or label is ticked or unticked
//   open scene                      the scene of that name is loaded; its scripts start with the next frame
//   set Component.field value       a public field is set, as in the inspector (no frame passes: after
//                                   open, it is what the scene starts with); Component as for click
//   key name | press name | release name   a key or mouse button (esc space lmb rmb alt c i 1 2 3 q w e r)
//   wait seconds                    time passes
//   show [all|name]                 the scene and its active texts (all: every active object;
//                                   name: the objects of that name, shown or hidden, and where); a dropdown
//                                   shows its choice (by name: its entries), a toggle's label its box
//   quit
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public static class Program
{
    const float FrameTime = 0.02f;
    static string shownScene = "";

    static readonly Dictionary<string, string> keys = new Dictionary<string, string>
    {
        { "esc", "<Keyboard>/escape" }, { "space", "<Keyboard>/space" }, { "alt", "<Keyboard>/alt" },
        { "lmb", "<Mouse>/leftButton" }, { "rmb", "<Mouse>/rightButton" },
        { "1", "<Keyboard>/1" }, { "2", "<Keyboard>/2" }, { "3", "<Keyboard>/3" },
        { "q", "<Keyboard>/q" }, { "w", "<Keyboard>/w" }, { "e", "<Keyboard>/e" }, { "r", "<Keyboard>/r" },
        { "c", "<Keyboard>/c" }, { "i", "<Keyboard>/i" },
    };

    public static int Main(string[] args)
    {
        string script = null;
        Application.persistentDataPath = Path.Combine(Environment.CurrentDirectory, "save");
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--save") Application.persistentDataPath = Path.GetFullPath(args[++i]);
            else if (args[i] == "--seed") UnityEngine.Random.InitState(int.Parse(args[++i]));
            else script = args[i];
        }
        Console.WriteLine("Save files: " + Application.persistentDataPath);
        // The project folder (Application.dataPath), where the developer's tools write their files, is the save folder here.
        Application.dataPath = Application.persistentDataPath;

        Scenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
        Frames(1f);

        TextReader input = script != null ? new StreamReader(script) : Console.In;
        string line;
        while (!Application.quitRequested && (line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            if (script != null) Console.WriteLine("> " + line);
            try
            {
                if (!Run(line)) break;
            }
            catch (Exception e)
            {
                Console.WriteLine("! " + (e is TargetInvocationException t ? t.InnerException : e));
            }
        }
        return 0;
    }

    /// <summary>Runs frames for the given time, telling each scene change.</summary>
    static void Frames(float seconds)
    {
        for (float t = 0f; t < seconds - 1e-4f && !Application.quitRequested; t += FrameTime)
        {
            Engine.Step(FrameTime);
            if (Engine.activeScene != shownScene)
            {
                shownScene = Engine.activeScene;
                Console.WriteLine("== scene: " + shownScene + " ==");
            }
        }
    }

    static bool Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "quit":
                return false;
            case "wait":
                Frames(float.Parse(words[1], CultureInfo.InvariantCulture));
                return true;
            case "key":
                InputAction.Press(Binding(words[1]));
                Frames(FrameTime);
                InputAction.Release(Binding(words[1]));
                break;
            case "press":
                InputAction.Press(Binding(words[1]));
                break;
            case "release":
                InputAction.Release(Binding(words[1]));
                break;
            case "button":
                Engine.SceneObjects().First(g => g.activeInHierarchy && g.name == words[1] && g.GetComponent<Button>() != null)
                    .GetComponent<Button>().onClick.Invoke();
                break;
            case "choose":
                TMP_Dropdown dropdown = Engine.SceneObjects().First(g => g.activeInHierarchy && g.name == words[1] && g.GetComponent<TMP_Dropdown>() != null)
                    .GetComponent<TMP_Dropdown>();
                int entry = int.Parse(words[2]);
                if (entry < 0 || entry >= dropdown.options.Count) throw new ArgumentException(words[1] + " has no entry " + entry);
                dropdown.value = entry;
                break;
            case "tick":
            case "untick":
                string label = string.Join(" ", words.Skip(1));
                Engine.SceneObjects().First(g => g.activeInHierarchy && g.GetComponent<Toggle>() != null
                        && (g.name == label || g.GetComponentInChildren<Text>()?.text == label || g.GetComponentInChildren<TextMeshProUGUI>()?.text == label))
                    .GetComponent<Toggle>().isOn = words[0] == "tick";
                break;
            case "open":
                UnityEngine.SceneManagement.SceneManager.LoadScene(words[1]);
                break;
            case "set":
                int dot = words[1].LastIndexOf('.');
                Component component = Find(words[1].Substring(0, dot));
                FieldInfo field = component.GetType().GetField(words[1].Substring(dot + 1))
                    ?? throw new ArgumentException(component.GetType().Name + " has no public field " + words[1].Substring(dot + 1));
                field.SetValue(component, Parse(string.Join(" ", words.Skip(2)), field.FieldType));
                return true;
            case "click":
            case "hover":
                Call(words[1], words.Skip(2).ToArray());
                break;
            case "show":
                Show(words.Length > 1 ? words[1] : null);
                return true;
            default:
                Console.WriteLine("! unknown command: " + words[0]);
                return true;
        }
        Frames(FrameTime);
        return true;
    }

    static string Binding(string key)
    {
        if (!keys.TryGetValue(key, out string binding)) throw new ArgumentException("no key '" + key + "'");
        return binding;
    }

    /// <summary>Calls the public handler of the first active component that matches, as a button or pointer event does.</summary>
    static void Call(string target, string[] args)
    {
        int dot = target.LastIndexOf('.');
        string method = target.Substring(dot + 1);
        Component component = Find(target.Substring(0, dot));
        Type type = component.GetType();

        MethodInfo m = type.GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length)
            ?? throw new ArgumentException(type.Name + " has no public " + method + " taking " + args.Length + " arguments");
        object[] values = m.GetParameters().Select((p, i) => Parse(args[i], p.ParameterType)).ToArray();
        object result = m.Invoke(component, values);
        if (result is System.Collections.IEnumerator routine) ((MonoBehaviour)component).StartCoroutine(routine);
    }

    /// <summary>
    /// The first active component of the project's type that the selector names: Type, Type@field=value
    /// (the one whose field has that value) or Type#i (the i-th, from 0, in scene order).
    /// </summary>
    static Component Find(string selector)
    {
        string typeName = selector.Split('@', '#')[0];
        string[] filter = selector.Contains('@') ? selector.Substring(typeName.Length + 1).Split('=') : null;
        int index = selector.Contains('#') ? int.Parse(selector.Substring(typeName.Length + 1)) : 0;

        Type type = typeof(GM).Assembly.GetType(typeName) ?? throw new ArgumentException("no component '" + typeName + "'");
        foreach (GameObject go in Engine.SceneObjects())
        {
            if (!go.activeInHierarchy) continue;
            Component c = go.GetComponent(type);
            if (c == null) continue;
            if (filter != null && Convert.ToString(type.GetField(filter[0]).GetValue(c), CultureInfo.InvariantCulture) != filter[1]) continue;
            if (index-- == 0) return c;
        }
        throw new ArgumentException("no active " + selector + " in the scene");
    }

    static object Parse(string text, Type type)
    {
        if (type.IsEnum) return Enum.Parse(type, text);
        return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Prints the scene and what is on screen: the active texts; with "all" every active object;
    /// with a name, each object of that name (or that name and a number), shown or hidden, with
    /// its text, its sprite and its place.
    /// </summary>
    static void Show(string what)
    {
        Console.WriteLine("scene " + Engine.activeScene);
        foreach (GameObject go in Engine.SceneObjects())
        {
            // A text drawn fully transparent is not on screen.
            TextMeshProUGUI tmp = go.GetComponent<TextMeshProUGUI>();
            string text = tmp != null ? (tmp.color.a > 0f ? tmp.text : "") : go.GetComponent<Text>()?.text ?? "";
            TMP_Dropdown dropdown = go.GetComponent<TMP_Dropdown>();
            if (dropdown != null && dropdown.options.Count > 0)
            {
                // The chosen entry; shown by name, the dropdown opens with all its entries.
                text = dropdown.options[dropdown.value].text;
                if (what != null && what != "all") text += " (" + string.Join(", ", dropdown.options.Select((o, i) => i + " " + o.text)) + ")";
            }
            Toggle toggle = go.transform.parent?.GetComponent<Toggle>();
            if (toggle != null && text.Length > 0) text = (toggle.isOn ? "[x] " : "[ ] ") + text;
            string line = "  " + PathOf(go) + (text.Length > 0 ? ": " + text.Replace("\n", " / ") : "");
            if (what != null && what != "all")
            {
                if (go.name != what && !(go.name.StartsWith(what) && go.name.Substring(what.Length).All(char.IsDigit))) continue;
                // A sprite drawn fully transparent is not on screen either.
                Image image = go.GetComponent<Image>();
                SpriteRenderer renderer = go.GetComponent<SpriteRenderer>();
                Sprite sprite = image != null && image.color.a > 0f && image.sprite != null ? image.sprite : renderer != null && renderer.color.a > 0f ? renderer.sprite : null;
                // Where it stands on screen (world x, y), as the board shows where each unit is.
                Vector3 at = go.transform.position;
                Console.WriteLine(line + (sprite != null ? " [" + sprite.name + "]" : "") + " at " + Math.Round(at.x) + "," + Math.Round(at.y) + (go.activeInHierarchy ? "" : " (hidden)"));
            }
            else if (go.activeInHierarchy && (text.Length > 0 || what == "all")) Console.WriteLine(line);
        }
    }

    static string PathOf(GameObject go) => go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
}
