using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

// The engine and the game's state are static, as in the game: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh launch of the game for a test: the console player's scenes, a new save folder, and
/// the frame loop.
/// </summary>
public static class Session
{
    /// <summary>What the code logged as errors or exceptions since the launch.</summary>
    public static readonly List<string> errors = new List<string>();

    /// <summary>GM as the game starts, taken before any test changes it.</summary>
    static readonly Dictionary<FieldInfo, object> launchState = new Dictionary<FieldInfo, object>();

    static Session()
    {
        foreach (FieldInfo f in typeof(GM).GetFields(BindingFlags.Public | BindingFlags.Static))
        {
            launchState[f] = f.GetValue(null) is Array a ? a.Clone() : f.GetValue(null);
        }
        Console.SetOut(TextWriter.Null);
        Application.logMessageReceived += (condition, stackTrace, type) =>
        {
            if (type == LogType.Exception) errors.Add(condition + "\n" + stackTrace);
        };
    }

    /// <summary>Launches the game on a scene; with a save folder, the save files found there are loaded.</summary>
    public static string Launch(string scene = "Menu", string saveFolder = null)
    {
        Reset(saveFolder);
        SceneManager.LoadScene(scene);
        Run(0.1f);
        return Application.persistentDataPath;
    }

    /// <summary>The state of a new launch, before any scene: what the engine does when the game starts.</summary>
    public static void Reset(string saveFolder = null)
    {
        Engine.Reset();
        // The same rolls every time, so each test plays the same game.
        UnityEngine.Random.InitState(1);
        foreach (var field in launchState)
        {
            field.Key.SetValue(null, field.Value is Array a ? a.Clone() : field.Value);
        }
        GM.key_Data = Key_Data.Default;
        OptionsManager.instance = null;
        AudioManager.instance = null;
        DialogManager.instance = null;
        Wiring.ReloadAssets();
        errors.Clear();
        Application.persistentDataPath = saveFolder ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Application.dataPath = Application.persistentDataPath;
        Scenes.Register();
        // A launch starts in the first language until the save says otherwise.
        UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale = UnityEngine.Localization.Settings.LocalizationSettings.AvailableLocales.Locales[0];
    }

    /// <summary>Lets time pass, in frames of 20 ms.</summary>
    public static void Run(float seconds) => Engine.Run(seconds);

    /// <summary>A key or mouse button, pressed and released, by its binding.</summary>
    public static void Key(string binding)
    {
        InputAction.Press(binding);
        Engine.Step(0.02f);
        InputAction.Release(binding);
        Engine.Step(0.02f);
    }

    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
}
