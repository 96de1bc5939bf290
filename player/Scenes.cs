// The console player's part of the engine: the scenes. Each scene is the GameObjects that carry
// the project's components, with the tags the code finds them by; what a scene file would hold
// in their fields is set here where the code needs a particular value, and filled by Wiring
// for the rest. OptionsManager, AudioManager and DialogManager are in every scene, as in the
// game: the first copies stay for the whole session and later copies remove themselves.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The scenes the code loads, by name.</summary>
    public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>
    {
        { "Menu", Menu },
        { "Base", Base },
        { "Flight", Flight },
        { "FightScene", FightScene },
        { "Arena", Arena },
        { "WonRun", WonRun },
        { "Ending", Ending },
        { "TestScene", TestScene },
        // The developer's scenes, that only the player's open command loads (Scenes.Tools.cs).
        { "MapCreator", MapCreator },
        { "CsvText", CsvText },
    };

    static readonly List<(Component component, Dictionary<string, int> sizes, string[] skip)> toFill = new List<(Component, Dictionary<string, int>, string[])>();

    /// <summary>
    /// Makes the engine build scenes from here, makes the save folder (the engine's persistent data
    /// folder exists before any script runs) and reads the locales with their string tables; call
    /// once at start.
    /// </summary>
    public static void Register()
    {
        Engine.sceneLoader = Load;
        System.IO.Directory.CreateDirectory(Application.persistentDataPath);
        if (LocalizationSettings.AvailableLocales.Locales.Count == 0)
        {
            foreach (string code in Wiring.Read<string[]>("locales.json"))
            {
                LocalizationSettings.AvailableLocales.Locales.Add(new Locale(code));
            }
            LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[0];
            foreach (var locale in Wiring.Read<Dictionary<string, Dictionary<string, Dictionary<string, string>>>>("strings.json"))
            {
                foreach (var table in locale.Value)
                {
                    foreach (var entry in table.Value)
                    {
                        LocalizationSettings.StringDatabase.GetOrAddTable(locale.Key, table.Key).AddEntry(entry.Key, entry.Value);
                    }
                }
            }
        }
    }

    static void Load(string name)
    {
        if (!builders.TryGetValue(name, out Action build))
        {
            Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            return;
        }
        build();
        foreach (var entry in toFill)
        {
            Wiring.Fill(entry.component, entry.sizes, entry.skip);
        }
        toFill.Clear();
    }

    /// <summary>
    /// A scene object carrying component T. setup sets the fields the code needs a value in; the
    /// other fields are filled once the whole scene exists. sizes gives array lengths by field.
    /// </summary>
    static T Add<T>(string name, string tag = null, Transform parent = null, Action<T> setup = null,
        Dictionary<string, int> sizes = null, params string[] skip) where T : Component =>
        AddTo(Wiring.Make(name, parent, tag), setup, sizes, skip);

    /// <summary>As Add, on an object the scene already holds: the components of an object wake and start in the order they were added.</summary>
    static T AddTo<T>(GameObject go, Action<T> setup = null, Dictionary<string, int> sizes = null, params string[] skip) where T : Component
    {
        T component = go.AddComponent<T>();
        setup?.Invoke(component);
        Register(component, sizes, skip);
        return component;
    }

    /// <summary>Has Wiring fill the component's empty fields when the scene is complete.</summary>
    static void Register(Component component, Dictionary<string, int> sizes = null, params string[] skip)
    {
        toFill.Add((component, sizes, skip));
    }

    /// <summary>A placeholder that starts switched off in the scene, until the code shows it.</summary>
    static GameObject Inactive(string name, Transform parent)
    {
        GameObject go = Wiring.Placeholder(name, parent);
        go.SetActive(false);
        return go;
    }

    /// <summary>count such placeholders, named with their index.</summary>
    static GameObject[] Inactive(string name, Transform parent, int count)
    {
        var objects = new GameObject[count];
        for (int i = 0; i < count; i++) objects[i] = Inactive(name + i, parent);
        return objects;
    }

    /// <summary>Sets a serialized field the scene holds, private or not.</summary>
    static void SetPrivate(object target, string field, object value) =>
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);

    /// <summary>The camera every scene has, tagged MainCamera.</summary>
    static Camera MainCamera()
    {
        return Wiring.Make("Main Camera", null, "MainCamera").AddComponent<Camera>();
    }

    /// <summary>
    /// The three managers every scene holds. Their order is the order they wake in: the audio and
    /// dialog managers must be there when the options manager loads or resets the save, and the
    /// log writer on the options object listens before it, so errors at boot reach LogFile.txt.
    /// </summary>
    static void Managers()
    {
        Add<AudioManager>("AudioManager", setup: Audio);
        Add<DialogManager>("DialogManager", setup: Dialog);
        GameObject options = Wiring.Make("OptionsManager");
        options.AddComponent<DebugWriter>();
        AddTo<OptionsManager>(options, setup: o =>
            {
                o.gameObject.AddComponent<Canvas>();
                // The skirmish builder's starting maps, a data asset of their own.
                SetPrivate(o, "baseMaps", Wiring.Read<MapSO>("baseMaps.json"));
            },
            sizes: new Dictionary<string, int> { { "R_panels", 15 }, { "Button_Texts", 15 }, { "Layer_panels", 2 }, { "displayImages", 3 } },
            skip: new[] { "equipment", "codex", "boonStart" });
    }

    /// <summary>
    /// The dialog box: the speaker and phrase texts sit in the panel, so they hide with it; a click
    /// on the panel steps the dialog, in every scene.
    /// </summary>
    static void Dialog(DialogManager dialog)
    {
        GameObject panel = Wiring.Placeholder("dialogPanel", dialog.transform);
        panel.GetComponent<Button>().onClick.AddListener(dialog.ShowNextPhrase);
        SetPrivate(dialog, "dialogPanel", panel);
        SetPrivate(dialog, "speakerText", Wiring.Placeholder("speakerText", panel.transform).GetComponent<TextMeshProUGUI>());
        SetPrivate(dialog, "phraseText", Wiring.Placeholder("phraseText", panel.transform).GetComponent<TextMeshProUGUI>());
    }

    /// <summary>The sounds the code plays by name, the music banks and the ending voices, from data/audio.json.</summary>
    static void Audio(AudioManager audio)
    {
        AudioData data = Wiring.Read<AudioData>("audio.json");
        var sounds = new List<Sound>();
        foreach (string name in data.sounds)
        {
            sounds.Add(new Sound { name = name, clip = AudioClip.Create(name, data.soundLength) });
        }
        audio.sounds = sounds.ToArray();

        var banks = new List<musicBank>();
        foreach (MusicType type in Enum.GetValues(typeof(MusicType)))
        {
            var tracks = new Sound[data.tracksPerBank];
            for (int i = 0; i < tracks.Length; i++)
            {
                tracks[i] = new Sound { name = type + "_" + i, clip = AudioClip.Create(type + "_" + i, data.trackLength) };
            }
            banks.Add(new musicBank(type, true, true, false, tracks, 0, 0f, false));
        }
        audio.musicBanks = banks.ToArray();

        var voices = new List<heroEndingVoice>();
        foreach (int lines in data.voiceLinesPerHero)
        {
            var lineSounds = new Sound[lines];
            for (int i = 0; i < lines; i++)
            {
                lineSounds[i] = new Sound { name = "voice" + voices.Count + "_" + i, clip = AudioClip.Create("voice", data.voiceLength) };
            }
            voices.Add(new heroEndingVoice(lineSounds));
        }
        audio.heroEndingVoices = voices.ToArray();
    }

#pragma warning disable CS0649 // filled by the JSON reader
    class AudioData
    {
        public string[] sounds;
        public float soundLength;
        public int tracksPerBank;
        public float trackLength;
        public int[] voiceLinesPerHero;
        public float voiceLength;
    }
#pragma warning restore CS0649

    static void Menu()
    {
        MainCamera();
        // The wishlist and versus prompts start hidden until the code asks.
        Add<LoadManager>("LoadManager", setup: l =>
        {
            l.askForWishlist = Inactive("askForWishlist", l.transform);
            l.askForWishlist2 = Inactive("askForWishlist2", l.transform);
            l.askForVersus = Inactive("askForVersus", l.transform);
        });
        Managers();
        Add<CreditsScroller>("Credits", "Credits", setup: c =>
        {
            c.scrollSpeeds = new float[] { 50f, 100f, 200f };
            c.scrollRect = Wiring.Make("CreditsScroll", c.transform).AddComponent<ScrollRect>();
            c.scrollRect.content = (RectTransform)Wiring.Make("CreditsText", c.scrollRect.transform).transform;
            c.scrollRect.content.sizeDelta = new Vector2(800f, 600f);
            // The scroll shows once the credits start rolling.
            c.scrollRect.gameObject.SetActive(false);
        },
            sizes: new Dictionary<string, int> { { "speedValveSprites", 3 } });
        Add<CursorControler>("Cursor");
        Add<MoveSky>("Sky", setup: sky => { sky.howFarToMove = -400; sky.speed = 20f; }, sizes: new Dictionary<string, int> { { "ObjectsToLoop", 2 } });
        Add<MenuIslandMover>("Island", setup: island =>
        {
            island.amplitudeX = 2f; island.amplitudeY = 4f; island.speedMin = 0.02f; island.speedMax = 0.05f;
            island.rngAmplitude = 1f; island.rngSpeed = 0.01f; island.distanceToBeMovedInit = 1f;
        });
        Add<HideObjects>("HideObjects", sizes: new Dictionary<string, int> { { "hideIfNotDeveloping", 1 }, { "hideIfPrologue", 1 },
            { "hideIfNotPrologue", 1 }, { "hideIfDemo", 1 }, { "hideIfNotDemo", 1 } });
    }
}
