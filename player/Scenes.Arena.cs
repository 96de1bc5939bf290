// The console player's part of the engine: the Arena scene (see Scenes.cs). It holds the versus
// draft on the hand-made maps (arenaManager, with the animated arena whose clips call back into
// it) and the skirmish map builder (pvpMapBuilder). The title screen shows first; the builder's
// canvas starts off and the title's skirmish button turns it on, so its right-click handler is
// not listening during the versus draft.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The primals of the versus roster, in the order of their arena figures and buttons.</summary>
    static readonly string[] arenaRoster = { "IceGolem", "FlowerMan", "Moth", "CrystalFrog", "IceGolem2", "FlowerMan2", "Moth2", "CrystalFrog2" };

    static void Arena()
    {
        MainCamera();
        arenaManager manager = Add<arenaManager>("arenaManager", setup: ArenaRules, sizes: new Dictionary<string, int>
        {
            { "miniIslands", 4 }, { "textObjs", 4 }, { "mapLocks", 4 },
            { "arenaPrimals", 8 }, { "primalLocks", 8 }, { "primalButtons", 8 }, { "portraitSpr", 8 },
            { "portraitSlotsLeft", 9 }, { "portraitSlotsRight", 9 }, { "portraitsLeft", 9 }, { "portraitsRight", 9 },
            { "PrimalPlacingButtonSpr", 2 },
        });

        // The arena artwork: its animator plays the draft's states; the outro clip ends in ToCombat.
        Add<ArenaSpriteToManagerPass>("ArenaSprites", setup: pass =>
        {
            pass.manager = manager.gameObject;
            Animator animator = pass.gameObject.AddComponent<Animator>();
            animator.AddState("Arena_EnterBack", 1f, false);
            animator.AddState("Arena_Enter", 1f, false);
            animator.AddState("Arena_Map", 0.5f, false);
            animator.AddState("Arena_Primals", 0.5f, false);
            animator.AddState("Arena_Outro", 2f, false, new AnimationEvent { time = 2f, functionName = "ToCombat" });
            manager.arenaSpriteController = pass.gameObject;
        });

        // The primal info panel the right mouse button shows; off until shown.
        PrimalInfo info = Add<PrimalInfo>("PrimalInfoCanvas", "PrimalInfo", setup: p =>
        {
            p.keywords = new[] { "keywords_0", "keywords_1", "keywords_2", "keywords_3", "keywords_4", "keywords_5" };
            p.primalInfoPanels = System.Array.ConvertAll(arenaRoster, name => new primalInfoPanel { name = name, obj = Inactive("Panel_" + name, p.transform) });
            p.additionalInfo = Inactive("AdditionalInfo", p.transform);
            p.tokenHandlers = Fight.AbilityTokens(p.additionalInfo.transform);
            p.gameObject.SetActive(false);
        }, sizes: new Dictionary<string, int> { { "infoTitle", 4 }, { "infoText", 4 }, { "infoIcon", 4 }, { "manaCrystals", 20 },
            { "netManaObjects", 4 }, { "hpText", 3 }, { "currencies", 2 } });
        manager.primalInfoCanvas = info.gameObject;

        // The skirmish builder's canvas, off until the title's skirmish button opens it.
        pvpMapBuilder builder = Add<pvpMapBuilder>("SkirmishBuilder", setup: SkirmishRules, sizes: new Dictionary<string, int>
        {
            { "hexesImgs", 100 }, { "hexTypesSpr", 6 }, { "brushTexts", 5 }, { "highlights", 5 },
            { "timeArrows", 4 }, { "timeTexts", 2 }, { "buttonYesNoSprs", 2 }, { "biomsSprs", 5 },
            { "buttonScrollSprites", 2 }, { "starsText", 3 }, { "starButtonsDown", 3 }, { "starButtonsUp", 3 },
            { "starButtonsSpr", 6 }, { "starsSprites", 4 }, { "handles", 2 },
            { "colorBgs", 20 }, { "portraits", 20 }, { "starsImgs", 20 }, { "locks", 20 }, { "borders", 20 },
            { "colorBgsPicked", 14 }, { "portraitsPicked", 14 }, { "starsImgsPicked", 14 }, { "locksPicked", 14 }, { "bordersPicked", 14 },
            { "primalPortraitsInOrder", 50 },
        });
        builder.gameObject.SetActive(false);

        GameObject titleCanvas = Wiring.Placeholder("TitleCanvas", null);
        manager.titleCanvas = titleCanvas;
        Wiring.Placeholder("SkirmishButton", titleCanvas.transform).GetComponent<Button>().onClick
            .AddListener(() => builder.gameObject.SetActive(true));

        Managers();
    }

    /// <summary>The versus draft's inspector values: roster, maps, slot counts, unlocks and AI line-ups.</summary>
    static void ArenaRules(arenaManager a)
    {
        // The hover cards of the roster, shown while the pointer is on a primal.
        a.infoPrimals = System.Array.ConvertAll(arenaRoster, name => Inactive("Info_" + name, a.transform));
        a.names = (string[])arenaRoster.Clone();
        a.rmbNames = (string[])arenaRoster.Clone();
        a.islandsValues = new[] { 3, 4, 5, 6 };
        a.gamesRequiredToUnlockMap = new[] { 0, 0, 2, 4 };
        a.gamesRequiredToUnlockPrimal = new[] { 0, 0, 0, 0, 3, 3, 3, 3 };
        a.aiSpawnLists = new[]
        {
            new aiSpawnList { lengthRef = 3, primalSet = new[] { 2, 0, 3 } },
            new aiSpawnList { lengthRef = 4, primalSet = new[] { 1, 2, 0, 3 } },
            new aiSpawnList { lengthRef = 5, primalSet = new[] { 3, 1, 2, 0, 2 } },
            new aiSpawnList { lengthRef = 6, primalSet = new[] { 0, 1, 2, 3, 1, 2 } },
            // A line-up on the whole roster only for the last map, which opens (4 games) after roster 4-7 (3 games):
            // the draw has no unlock check, and a locked pick repeats the last highlighted primal (the player's).
            new aiSpawnList { lengthRef = 6, primalSet = new[] { 4, 1, 5, 6, 3, 7 } },
        };
    }

    /// <summary>The skirmish builder's inspector values: the blank 10x10 map, colours, biome keys, clock steps and the roster by star tier.</summary>
    static void SkirmishRules(pvpMapBuilder b)
    {
        b.hexes = new List<brush>(new brush[100]);
        b.maxTimeIncrement = 300f;
        b.plusTimeIncrement = 10f;
        b.uiColors = new[]
        {
            new Color(0.5f, 0.58f, 0.59f), Color.white, new Color(1f, 0.9f, 0.6f), new Color(1f, 0.2f, 0.2f),
            new Color(0.3f, 0.5f, 1f), new Color(1f, 0.35f, 0.3f), new Color(0f, 0f, 0f, 0f),
        };
        b.biomeNames = new[] { "fire", "jungle", "arcana", "desert", "ice" };
        // Pages of 20 by star tier (I, II, III); slots without a primal in the data stay empty.
        b.primalNamesInOrder = new string[50];
        for (int i = 0; i < 50; i++) b.primalNamesInOrder[i] = "";
        for (int i = 0; i < 4; i++)
        {
            b.primalNamesInOrder[i] = arenaRoster[i];
            b.primalNamesInOrder[20 + i] = arenaRoster[4 + i];
        }
        b.confirmPanel = Inactive("confirmPanel", b.transform);
        b.mapLockPanel = Inactive("mapLockPanel", b.transform);
    }

}
