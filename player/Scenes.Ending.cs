// The console player's part of the engine: the WonRun, Ending and TestScene scenes (see Scenes.cs).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The end-of-run screen: the eight stat lines and three boss layouts (one, two or three
    /// biomes), each off until the run's layout is shown, holding its boss images with their
    /// crosses.
    /// </summary>
    static void WonRun()
    {
        MainCamera();
        Add<WinManager>("WinManager", setup: w =>
        {
            var sets = new GameObject[3];
            var images = new GameObject[6];
            var crosses = new GameObject[6];
            for (int set = 0, slot = 0; set < sets.Length; set++)
            {
                sets[set] = Inactive("BossSet" + (set + 1), w.transform);
                for (int i = 0; i <= set; i++, slot++)
                {
                    images[slot] = Wiring.Placeholder("Boss" + slot, sets[set].transform);
                    crosses[slot] = Wiring.Placeholder("Cross" + slot, images[slot].transform);
                }
            }
            SetPrivate(w, "bossSets", sets);
            SetPrivate(w, "bossImgs", images);
            SetPrivate(w, "bossCrosses", crosses);
        }, sizes: new Dictionary<string, int> { { "statTexts", 8 }, { "bossSprs", 6 }, { "bossSprsGray", 6 } });
        Managers();
    }

    /// <summary>
    /// The personal ending: per hero (the prologue hero is index 5) its three sprite layers and
    /// the Ending_Table keys of its lines, one per voice line in data/audio.json; the two dissolve
    /// covers start off.
    /// </summary>
    static void Ending()
    {
        MainCamera();
        Add<PersonalEnding>("PersonalEnding", setup: e =>
        {
            int[] linesPerHero = Wiring.Read<AudioData>("audio.json").voiceLinesPerHero;
            e.heroTexts = new personalEndingText[linesPerHero.Length];
            for (int hero = 0; hero < linesPerHero.Length; hero++)
            {
                e.heroTexts[hero] = new personalEndingText { lines = new string[linesPerHero[hero]] };
                for (int i = 0; i < linesPerHero[hero]; i++) e.heroTexts[hero].lines[i] = "ending_hero" + hero + "_" + i;
            }
            e.dissolveObj = Inactive("DissolveToBase", e.transform);
            e.dissolveObj2 = Inactive("DissolveToMenu", e.transform);
        }, sizes: new Dictionary<string, int> { { "heroSpriteRenderer", 3 }, { "heroSpritesBg", 6 }, { "heroSpritesCore", 6 }, { "heroSpritesFront", 6 } });
        Managers();
    }

    /// <summary>
    /// The dialog tester, entered from the menu once the options manager is gone: a branch
    /// dropdown, a list the code fills with one toggle (with a text label) per criterium, and the
    /// trigger button the code wires itself. The audio and dialog managers are the session's.
    /// </summary>
    static void TestScene()
    {
        MainCamera();
        Add<RuntimeUIManager>("RuntimeUIManager", setup: r =>
        {
            r.togglePrefab = Engine.NewPrefab("CriteriumToggle");
            r.togglePrefab.AddComponent<Toggle>();
            Wiring.Make("Label", r.togglePrefab.transform).AddComponent<Text>();
            r.criteriaParent = Wiring.Make("Criteria", r.transform).transform;
        });
        Add<AudioManager>("AudioManager", setup: Audio);
        Add<DialogManager>("DialogManager", setup: Dialog);
    }
}
