using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ArenaTests
{
    /// <summary>Frames pass until the named scene has loaded.</summary>
    static void RunUntilScene(string scene, float seconds = 5f)
    {
        for (float t = 0f; t < seconds && Engine.activeScene != scene; t += 0.02f) Engine.Step(0.02f);
        Assert.Equal(scene, Engine.activeScene);
    }

    /// <summary>A new game's menu, then the versus button (the first launch resets the save and loads Menu).</summary>
    static string LaunchArena(string saveFolder = null)
    {
        string folder = Session.Launch("Menu", saveFolder);
        Session.Find<LoadManager>().PvPproceed();
        Session.Run(0.1f);
        Assert.Equal("Arena", Engine.activeScene);
        return folder;
    }

    static pvpMapBuilder OpenSkirmishBuilder()
    {
        GameObject.Find("SkirmishButton").GetComponent<Button>().onClick.Invoke();
        Session.Run(0.1f);
        return Session.Find<pvpMapBuilder>();
    }

    static List<string> Team(int team) => GM.primalsToFetch.Where(p => p.team == team).Select(p => p.primalName).ToList();

    [Fact]
    public void VersusButtonOnFirstPlayAsksThenLoadsArena()
    {
        Session.Launch();
        LoadManager menu = Session.Find<LoadManager>();
        Assert.False(menu.askForVersus.activeSelf || menu.askForWishlist.activeSelf || menu.askForWishlist2.activeSelf);

        menu.PvPbutton();
        Session.Run(0.1f);
        Assert.Equal("Menu", Engine.activeScene);
        Assert.True(menu.askForVersus.activeSelf);

        menu.PvPConfirm(true);
        Session.Run(0.1f);

        Assert.Equal("Arena", Engine.activeScene);
        Assert.Equal(sceneOn.arena, GM.playingOnScene);
        Assert.True(GM.key_Data.playedPVP);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void EscapeOpensOptionsAndMainMenuButtonLeavesArena()
    {
        LaunchArena();

        Session.Key("<Keyboard>/escape");
        Assert.Equal(0, OptionsManager.instance.layerOn);
        OptionsManager.instance.GoToMenu();
        Session.Run(0.1f);

        Assert.Equal("Menu", Engine.activeScene);
        Assert.Equal(-1, OptionsManager.instance.layerOn);
        Assert.Empty(Session.errors);
    }

    /// <summary>A draft against the AI on the first island, picking FlowerMan, CrystalFrog, FlowerMan; frames pass until the fight.</summary>
    static void DraftAgainstAi(arenaManager arena)
    {
        arena.Play(true);
        Session.Run(0.6f);
        arena.HighlightIsland(0);
        // This roll drew a line-up on the whole roster when the first map had one; roster 4-7 is locked here.
        UnityEngine.Random.InitState(2);
        arena.LockIn();
        foreach (int pick in new[] { 1, 3, 1 })
        {
            arena.HighlightPrimal(pick);
            arena.LockIn();
            Session.Run(0.6f);
        }
        Assert.Empty(Session.errors);
        RunUntilScene("FightScene");
    }

    [Fact]
    public void DraftAgainstAiSendsBothTeamsToTheFight()
    {
        LaunchArena();
        arenaManager arena = Session.Find<arenaManager>();
        DraftAgainstAi(arena);

        Assert.Equal("Map1", GM.mapToLoad);
        Assert.Equal(new[] { "FlowerMan", "CrystalFrog", "FlowerMan" }, Team(0));
        Assert.Contains(Team(1), arena.aiSpawnLists.Where(l => l.lengthRef == 3).Select(l => l.primalSet.Select(i => arena.names[i])));
        Assert.Equal(1, GM.primalsToFetch[0].team);
    }

    [Fact]
    public void AutomaticPlacementPlacesEveryUnitFillsTheBarAndTheAiPlays()
    {
        LaunchArena();
        arenaManager arena = Session.Find<arenaManager>();
        arena.TogglePrimalPlacing();
        DraftAgainstAi(arena);
        Session.Run(8f);
        LevelManager lm = Session.Find<LevelManager>();

        Assert.Empty(Session.errors);
        Assert.Equal(6, lm.primalsOnBoardList.Count);
        Assert.All(lm.primalsOnBoardList, p => Assert.Contains(lm.barScr.listOfContents, c => c.primalNr == p.primalNumber));
        // The AI's two first units have moved and the turn is the player's.
        Assert.True(lm.primalsOnBoardList[0].moved && lm.primalsOnBoardList[1].moved);
        Assert.Equal(0, lm.primalsOnBoardList[lm.listPointer].team);
    }

    [Fact]
    public void OnceTheRosterUnlocksTheAiFieldsTierTwoPrimalsAndPlaysThem()
    {
        LaunchArena();
        arenaManager arena = Session.Find<arenaManager>();
        // The line-up on the whole roster is the last map's, which opens after the roster.
        GM.key_Data.gamesPlayed = arena.gamesRequiredToUnlockMap[3];
        GM.key_Data.seenToken = true;
        arena.TogglePrimalPlacing();
        arena.Play(true);
        Session.Run(0.6f);
        arena.HighlightIsland(3);
        // The AI's line-up is drawn among those of the map's size; this roll draws the one on the whole roster.
        UnityEngine.Random.InitState(2);
        arena.LockIn();
        foreach (int pick in new[] { 0, 1, 2, 3, 0, 1 })
        {
            arena.HighlightPrimal(pick);
            arena.LockIn();
            Session.Run(0.6f);
        }
        RunUntilScene("FightScene");
        Assert.Equal(new[] { "IceGolem2", "FlowerMan", "FlowerMan2", "Moth2", "CrystalFrog", "CrystalFrog2" }, Team(1));

        // Team 0 passes; a round ends only when each AI unit has ended its turn.
        LevelManager lm = Session.Find<LevelManager>();
        for (int i = 0; i < 30 && GM.roundNum < 3; i++)
        {
            FightTests.Skip(1);
            FightTests.WaitForTurn(lm);
        }
        Assert.Equal(3, GM.roundNum);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void PaintedMapIsSavedAndSkirmishDraftEmbarksOnIt()
    {
        string folder = LaunchArena();
        pvpMapBuilder builder = OpenSkirmishBuilder();
        builder.ChangeBrush(2);
        builder.ClickOnMirrorImage();
        builder.ClickOnHex(1);
        builder.SaveCurrentMap();

        Assert.Equal('3', GM.pvpMaps[0].mapHexList[1]);
        Assert.Equal('3', GM.pvpMaps[0].mapHexList[98]);
        var saved = JsonConvert.DeserializeObject<List<mapParameter>>(File.ReadAllText(Path.Combine(folder, "maps.json")));
        Assert.Equal(GM.pvpMaps[0].mapHexList, saved[0].mapHexList);
        Assert.Contains(EAchievements.CreateYourOwnMap, GM.key_Data.achievementsGot);

        builder.StarChangeUP(0);
        builder.StartDraft();
        builder.ClickPrimal(0);
        builder.ConfirmChoice();
        builder.ClickPrimal(2);
        builder.ConfirmChoice();
        Assert.True(builder.buttonEmbark.activeSelf);
        builder.Embark();
        RunUntilScene("FightScene");

        Assert.Equal("arena", GM.mapToLoad);
        Assert.Equal(0, GM.mapToLoadArena);
        Assert.Equal(new[] { GM.pvp_maxTime, GM.pvp_maxTime }, GM.pvp_playersTime);
        Assert.Equal(new[] { "IceGolem" }, Team(0));
        Assert.Equal(new[] { "Moth" }, Team(1));
    }

    [Fact]
    public void SavedMapIsShownAgainAfterRestart()
    {
        string folder = LaunchArena();
        pvpMapBuilder builder = OpenSkirmishBuilder();
        builder.ChangeBrush(3);
        builder.ClickOnHex(0);
        builder.SaveCurrentMap();

        LaunchArena(folder);
        builder = OpenSkirmishBuilder();

        Assert.Equal(brush.stone, builder.hexes[0]);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void MatchClockSettingsStayWithinTheirBounds()
    {
        LaunchArena();
        pvpMapBuilder builder = OpenSkirmishBuilder();

        for (int i = 0; i < 20; i++) builder.MaxTimeChangeUP();
        Assert.Equal(3600f, GM.pvp_maxTime);
        for (int i = 0; i < 20; i++) builder.MaxTimeChangeDown();
        Assert.Equal(60f, GM.pvp_maxTime);
        for (int i = 0; i < 20; i++) builder.PlusTimeChangeUP();
        Assert.Equal(60f, GM.pvp_plusTime);
        for (int i = 0; i < 20; i++) builder.PlusTimeChangeDown();
        Assert.Equal(0f, GM.pvp_plusTime);
        Assert.Equal("1min", builder.timeTexts[0].text);
    }

    [Fact]
    public void LockedMapCannotBeChosenUntilEnoughGamesArePlayed()
    {
        LaunchArena();
        arenaManager arena = Session.Find<arenaManager>();

        arena.HighlightIsland(3);
        Assert.Equal("Map1", GM.mapToLoad);
        Assert.True(arena.mapLocks[3].activeSelf);

        GM.key_Data.gamesPlayed = arena.gamesRequiredToUnlockMap[3];
        arena.HighlightIsland(3);
        Assert.Equal("Map4", GM.mapToLoad);
    }

    [Fact]
    public void BackInATwoPlayerDraftUndoesOnlyTheLastPick()
    {
        LaunchArena();
        arenaManager arena = Session.Find<arenaManager>();
        arena.Play(false);
        Session.Run(0.6f);
        arena.HighlightIsland(0);
        arena.LockIn();

        void Pick(int which) { arena.HighlightPrimal(which); arena.LockIn(); }
        Pick(0);
        Pick(1);
        arena.Back();
        Pick(2);
        Pick(3);
        Pick(0);
        Pick(1);
        Pick(2);

        Assert.Equal(new[] { "IceGolem", "CrystalFrog", "FlowerMan" }, Team(0));
        Assert.Equal(new[] { "Moth", "IceGolem", "Moth" }, Team(1));
    }

    [Fact]
    public void ReturningFromAFightSkipsTheTitleScreen()
    {
        Session.Launch();
        GM.comingFromCombat = true;
        UnityEngine.SceneManagement.SceneManager.LoadScene("Arena");
        Session.Run(0.1f);
        arenaManager arena = Session.Find<arenaManager>();

        Assert.False(arena.titleCanvas.activeSelf);
        Assert.False(GM.comingFromCombat);
        arena.LockIn();
        Assert.Equal("Arena_Primals", arena.arenaSpriteController.GetComponent<Animator>().currentState);
    }

    [Fact]
    public void StarsBeyondTheMapsAllowanceBlockTheDraft()
    {
        LaunchArena();
        pvpMapBuilder builder = OpenSkirmishBuilder();
        builder.ChangeBrush(1);
        for (int i = 0; i < 100; i++) builder.ClickOnHex(i);
        builder.ChangeBrush(0);
        for (int i = 0; i < 8; i++) builder.ClickOnHex(i);
        Assert.Equal(2, builder.max);

        builder.StarChangeUP(1);
        builder.StarChangeUP(1);
        Assert.True(builder.buttonDraft.GetComponent<Button>().interactable);
        builder.StarChangeUP(0);
        Assert.False(builder.buttonDraft.GetComponent<Button>().interactable);
        builder.StarChangeDown(1);
        Assert.True(builder.buttonDraft.GetComponent<Button>().interactable);
    }
}
