// The start: a short console player that does the engine's part. It registers the scenes,
// loads Menu, then runs frames and reads commands, typed or from a file given as argument, one
// a line, as a player's mouse and keys would reach the scene:
//   click Component.Method [args]   the button wired to that handler is clicked
//   click Component@field=value.Method [args]   on the object whose field has that value
//   hover ...                       the same, for a pointer entering or leaving an object
//   button name                     the button on the object of that name is clicked (its onClick listeners)
//   key name | press name | release name   a key or mouse button (esc space lmb rmb alt c i 1 2 3 q w e r)
//   wait seconds                    time passes
//   show [all|name]                 the scene and its active texts (all: every active object;
//                                   name: the objects of that name, shown or hidden)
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
        string selector = target.Substring(0, dot);
        string method = target.Substring(dot + 1);
        string typeName = selector.Split('@')[0];
        string[] filter = selector.Contains('@') ? selector.Substring(typeName.Length + 1).Split('=') : null;

        Type type = typeof(GM).Assembly.GetType(typeName) ?? throw new ArgumentException("no component '" + typeName + "'");
        Component component = null;
        foreach (GameObject go in Engine.SceneObjects())
        {
            if (!go.activeInHierarchy) continue;
            Component c = go.GetComponent(type);
            if (c == null) continue;
            if (filter != null && Convert.ToString(type.GetField(filter[0]).GetValue(c), CultureInfo.InvariantCulture) != filter[1]) continue;
            component = c;
            break;
        }
        if (component == null) throw new ArgumentException("no active " + selector + " in the scene");

        MethodInfo m = type.GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length)
            ?? throw new ArgumentException(typeName + " has no public " + method + " taking " + args.Length + " arguments");
        object[] values = m.GetParameters().Select((p, i) => Parse(args[i], p.ParameterType)).ToArray();
        object result = m.Invoke(component, values);
        if (result is System.Collections.IEnumerator routine) ((MonoBehaviour)component).StartCoroutine(routine);
    }

    static object Parse(string text, Type type)
    {
        if (type.IsEnum) return Enum.Parse(type, text);
        return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Prints the scene and what is on screen: the active texts; with "all" every active object;
    /// with a name, each object of that name (or that name and a number), shown or hidden, with
    /// its text and its sprite.
    /// </summary>
    static void Show(string what)
    {
        Console.WriteLine("scene " + Engine.activeScene);
        foreach (GameObject go in Engine.SceneObjects())
        {
            // A text drawn fully transparent is not on screen.
            TextMeshProUGUI tmp = go.GetComponent<TextMeshProUGUI>();
            string text = tmp != null ? (tmp.color.a > 0f ? tmp.text : "") : go.GetComponent<Text>()?.text ?? "";
            string line = "  " + PathOf(go) + (text.Length > 0 ? ": " + text.Replace("\n", " / ") : "");
            if (what != null && what != "all")
            {
                if (go.name != what && !(go.name.StartsWith(what) && go.name.Substring(what.Length).All(char.IsDigit))) continue;
                Sprite sprite = go.GetComponent<Image>()?.sprite ?? go.GetComponent<SpriteRenderer>()?.sprite;
                Console.WriteLine(line + (sprite != null ? " [" + sprite.name + "]" : "") + (go.activeInHierarchy ? "" : " (hidden)"));
            }
            else if (go.activeInHierarchy && (text.Length > 0 || what == "all")) Console.WriteLine(line);
        }
    }

    static string PathOf(GameObject go) => go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
}
