using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The battle (FightScene): a fight is reached from the menu with the match set up in GM as the
/// Arena and Flight scenes leave it, and played through the handlers the tiles, keys and buttons
/// are wired to.
/// </summary>
public class FightTests
{
    /// <summary>A fresh game whose next scene is the battle, set up by setup before it loads.</summary>
    static LevelManager StartFight(System.Action setup = null)
    {
        Session.Launch();
        setup?.Invoke();
        SceneManager.LoadScene("FightScene");
        Session.Run(1f);
        return Session.Find<LevelManager>();
    }

    /// <summary>A small painted skirmish board (4x4, one digit a hex) to fight on.</summary>
    static void UseBoard(string hexes)
    {
        GM.pvpMaps.Add(new mapParameter("Duel", "desert", true, hexes, 1, 4, 1, 15));
        GM.mapToLoadArena = GM.pvpMaps.Count - 1;
        GM.mapToLoad = "arena";
    }

    const string Plain = "1111111111111111";

    /// <summary>A versus match on a small board: team 0 Moth (acts first) against team 1 IceGolem.</summary>
    static LevelManager StartDuel(bool ai = false, int enemyHealth = 0, string board = Plain, int health = 0)
    {
        LevelManager lm = StartFight(() =>
        {
            UseBoard(board);
            GM.key_Data.aiPlaying = ai;
            GM.primalsToFetch = new List<primalToSpawn> { new primalToSpawn(0, "Moth", health, health == 0, false), new primalToSpawn(1, "IceGolem", enemyHealth, enemyHealth == 0, false) };
        });
        MapRenderer map = lm.GetComponent<MapRenderer>();
        ClickHex(map.spawnHexes0[0]);
        Session.Run(1f);
        if (!ai) ClickHex(map.spawnHexes1[0]);
        Session.Run(2f);
        return lm;
    }

    static hexScript Hex(int id) => Object.FindObjectsOfType<hexScript>().First(h => h.hexId == id);

    /// <summary>The pointer enters the tile and clicks its button.</summary>
    static void ClickHex(int id)
    {
        hexScript hex = Hex(id);
        hex.HoverStart();
        hex.Click();
        hex.HoverEnd(false);
    }

    static MovePrimal Unit(LevelManager lm, int team) => lm.primalsOnBoardList.First(p => p.team == team).primalObj.GetComponent<MovePrimal>();

    /// <summary>Team 0's unit walks (Q) to the free hex next to the enemy nearest to it.</summary>
    static void WalkNextToEnemy(LevelManager lm)
    {
        MapRenderer map = lm.GetComponent<MapRenderer>();
        int enemyHex = Unit(lm, 1).myHex;
        int dest = Enumerable.Range(0, map.gridSize * map.gridSize).Where(h => map.IsAdjacent(h, enemyHex) && Hex(h).type == "Plain")
            .OrderBy(h => map.CalculateDistanceFromOrigin(Unit(lm, 0).myHex, h)).First();
        Session.Key("<Keyboard>/q");
        ClickHex(dest);
        Session.Run(3f);
    }

    [Fact]
    public void FightStartedOnItsOwnSetsUpTheDefaultIceGolemMatch()
    {
        LevelManager lm = StartFight(() => GM.primalsToFetch = null);

        Assert.Equal(new[] { (0, "IceGolem"), (1, "IceGolem") }, GM.primalsToFetch.Select(p => (p.team, p.primalName)));
        Assert.Equal(100, Object.FindObjectsOfType<hexScript>().Length);
        Assert.True(GM.primalsBeingPlaced);
        Assert.NotEmpty(lm.GetComponent<MapRenderer>().spawnHexes0);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void PlacingBothUnitsByHandStartsTheFirstTurn()
    {
        LevelManager lm = StartFight(() => GM.primalsToFetch = null);
        MapRenderer map = lm.GetComponent<MapRenderer>();
        int hex0 = map.spawnHexes0[0], hex1 = map.spawnHexes1[0];

        ClickHex(hex0);
        Session.Run(1f);
        ClickHex(hex1);
        Session.Run(2f);

        Assert.Equal(hex0, Unit(lm, 0).myHex);
        Assert.Equal(hex1, Unit(lm, 1).myHex);
        Assert.False(GM.primalsBeingPlaced);
        Assert.True(GM.genComplete);
        Assert.Equal("moveAction", GM.gamestate);
        Assert.Equal(0, lm.listPointer);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void WalkingMovesTheUnitAndOpensTheAttackPhase()
    {
        LevelManager lm = StartDuel();
        MovePrimal moth = Unit(lm, 0);
        int start = moth.myHex;

        WalkNextToEnemy(lm);

        Assert.NotEqual(start, moth.myHex);
        Assert.True(lm.GetComponent<MapRenderer>().IsAdjacent(moth.myHex, Unit(lm, 1).myHex));
        Assert.Equal("Taken", Hex(moth.myHex).type);
        Assert.Equal("Plain", Hex(start).type);
        Assert.Equal("attackAction", GM.gamestate);
        Assert.Equal(1, lm.player0Mana[moth.abilityMove1.mana_type]);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void PunchDamagesTheEnemyAndEndsTheTurn()
    {
        LevelManager lm = StartDuel();
        WalkNextToEnemy(lm);
        MovePrimal golem = Unit(lm, 1);
        ability punch = Unit(lm, 0).abilityAttack1;

        Session.Key("<Keyboard>/e");
        ClickHex(golem.myHex);
        Session.Run(3f);

        Assert.InRange(golem.currenthp, golem.maxhp - (punch.e_damageMax - 1), golem.maxhp - punch.e_damage);
        Assert.Equal(1, lm.listPointer);
        Assert.Equal("moveAction", GM.gamestate);
        Assert.Equal(0, GM.numberOfPrimalsCalculating2);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void SkipPassesTheTurnAndRefundsOneMana()
    {
        LevelManager lm = StartDuel();
        MovePrimal moth = Unit(lm, 0);

        Session.Key("<Keyboard>/space");
        Session.Run(2f);

        Assert.Equal(1, lm.listPointer);
        Assert.Equal(1, lm.player0Mana[moth.abilityMove1.mana_type]);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void TheAiTakesItsTurnAndHandsItBack()
    {
        LevelManager lm = StartDuel(ai: true);
        MovePrimal moth = Unit(lm, 0), golem = Unit(lm, 1);
        int golemStart = golem.myHex;

        Session.Key("<Keyboard>/space");
        Session.Run(6f);

        Assert.True(golem.myHex != golemStart || moth.currenthp < moth.maxhp);
        Assert.Equal(0, lm.listPointer);
        Assert.Equal("moveAction", GM.gamestate);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void WinningAVersusMatchShowsTheEndPanelAndReturnsToTheArena()
    {
        LevelManager lm = StartDuel(enemyHealth: 1);
        int played = GM.key_Data.gamesPlayed;
        WalkNextToEnemy(lm);
        MovePrimal golem = Unit(lm, 1);

        Session.Key("<Keyboard>/e");
        ClickHex(golem.myHex);
        Session.Run(4f);

        Assert.True(lm.matchEnding);
        Assert.DoesNotContain(lm.primalsOnBoardList, p => p.team == 1);
        Assert.True(lm.endPanelInside[0].activeSelf);
        Assert.Empty(Session.errors);
        lm.BackToMenu(0);
        Session.Run(2f);
        Assert.Equal("Arena", Engine.activeScene);
        Assert.Equal(played + 1, GM.key_Data.gamesPlayed);
    }

    [Fact]
    public void AVersusMatchAgainstTheAiLoadsOnAnArenaMap()
    {
        const string map = "Map1";
        LevelManager lm = StartFight(() =>
        {
            GM.mapToLoad = map;
            GM.key_Data.aiPlaying = true;
            GM.primalsToFetch = new List<primalToSpawn> { new primalToSpawn(1, "GunnerBot", 60, true, false), new primalToSpawn(0, "FlowerMan", 60, true, false) };
        });

        ClickHex(lm.GetComponent<MapRenderer>().spawnHexes0[0]);
        Session.Run(2f);

        Assert.Equal(new[] { 0, 1 }, lm.primalsOnBoardList.Select(p => p.team).OrderBy(t => t));
        Assert.Equal(map, GM.mapToLoad);
        Assert.True(GM.genComplete);
        Assert.Empty(Session.errors);
    }

    /// <summary>
    /// A story fight as Flight leaves it: the enemies first (placed by the AI), then the team,
    /// which the player places; map null is the small board.
    /// </summary>
    static LevelManager StartStoryFight(string map, params primalToSpawn[] enemies)
    {
        LevelManager lm = StartFight(() =>
        {
            GM.playingStory = true;
            GM.key_Data.aiPlaying = true;
            GM.key_Data.firstTimePlaying = false;
            GM.key_Data.pathName = "fire1";
            GM.key_Data.lastEncounter = enemies.Any(e => e.boss) ? mapEncounter.boss : mapEncounter.combat;
            GM.key_Data.team = new List<primalToSpawn> { new primalToSpawn(0, "Moth", 20, true, false) };
            if (map == null) UseBoard(Plain); else GM.mapToLoad = map;
            GM.primalsToFetch = new List<primalToSpawn>(enemies);
            GM.primalsToFetch.AddRange(GM.key_Data.team);
        });
        ClickHex(lm.GetComponent<MapRenderer>().spawnHexes0[0]);
        Session.Run(2f);
        return lm;
    }

    [Fact]
    public void WinningAStoryFightPaysTheRewardAndFliesOn()
    {
        LevelManager lm = StartStoryFight(null, new primalToSpawn(1, "IceGolem", 1, false, false));
        int cash = GM.key_Data.cash, fights = GM.key_Data.fightNumber;
        WalkNextToEnemy(lm);

        Session.Key("<Keyboard>/e");
        ClickHex(Unit(lm, 1).myHex);
        Session.Run(4f);

        Assert.True(lm.StoryEndPanel.activeSelf);
        Assert.Equal(fights + 1, GM.key_Data.fightNumber);
        Assert.Equal("Moth", Assert.Single(GM.key_Data.team).primalName);
        Assert.Empty(Session.errors);
        lm.StoryEndRun();
        Assert.Equal(cash + 20, GM.key_Data.cash);
        Session.Run(3f);
        Assert.Equal("Flight", Engine.activeScene);
    }

    [Fact]
    public void SurrenderingAStoryFightEndsTheRunInTheBase()
    {
        LevelManager lm = StartStoryFight(null, new primalToSpawn(1, "IceGolem", 60, true, false));

        lm.SwapFlag(0);
        Assert.True(lm.SurrenderPanel.activeSelf);
        lm.SurrenderY();
        Session.Run(2f);
        Assert.True(lm.StoryEndPanelInside2.activeSelf);
        Assert.Empty(Session.errors);
        lm.StoryEndRun();
        Session.Run(3f);

        Assert.Equal("Base", Engine.activeScene);
        Assert.True(GM.key_Data.initNewStory);
        Assert.Equal(22, GM.key_Data.baseEventNr);
    }

    [Theory]
    [InlineData("random0")]
    [InlineData("random4")]
    public void AStoryFightOnARandomIslandLoadsAndStarts(string map)
    {
        LevelManager lm = StartStoryFight(map, new primalToSpawn(1, "JoustingBot", 60, true, false));

        Assert.Equal(2, lm.primalsOnBoardList.Count);
        Assert.True(GM.genComplete);
        Assert.Equal(sceneOn.fight, GM.playingOnScene);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void TheMechataurBossFightLoadsAndTheBossActs()
    {
        LevelManager lm = StartStoryFight("Map2", new primalToSpawn(1, "AX_Mechataur", 60, true, true));
        MovePrimal boss = Unit(lm, 1);

        Assert.True(GM.mechataurOnField);
        Assert.True(boss.boss);
        Assert.Equal(GM.mechataurSpawnPoint, boss.myHex);
        Session.Key("<Keyboard>/space");
        Session.Run(6f);
        Assert.Equal(0, lm.listPointer);
        Assert.Equal("moveAction", GM.gamestate);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void PlacementCannotBeSkipped()
    {
        StartFight(() => GM.primalsToFetch = null);

        Session.Key("<Keyboard>/space");
        Session.Run(1f);

        Assert.True(GM.primalsBeingPlaced);
        Assert.Empty(Session.Find<LevelManager>().primalsOnBoardList);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void AHexOutOfReachIsNotWalkedTo()
    {
        LevelManager lm = StartDuel();
        MovePrimal moth = Unit(lm, 0);
        MapRenderer map = lm.GetComponent<MapRenderer>();
        int start = moth.myHex;
        int far = Enumerable.Range(0, 16).First(h => Hex(h).type == "Plain" && map.CalculateDistanceFromOrigin(h, start) > moth.abilityMove1.t_range);

        Session.Key("<Keyboard>/q");
        ClickHex(far);
        Session.Run(2f);

        Assert.Equal(start, moth.myHex);
        Assert.Equal("moveAction", GM.gamestate);
        Assert.Equal(0, lm.player0Mana.Sum());
    }

    [Fact]
    public void AnAbilityTheSideCannotPayForIsRefused()
    {
        LevelManager lm = StartDuel();
        MovePrimal moth = Unit(lm, 0);
        int start = moth.myHex;
        int near = Enumerable.Range(0, 16).First(h => Hex(h).type == "Plain" && lm.GetComponent<MapRenderer>().IsAdjacent(h, start));

        Session.Key("<Keyboard>/w");
        Assert.False(GM.canAffordThisAblity);
        ClickHex(near);
        Session.Run(2f);

        Assert.Equal(start, moth.myHex);
        Assert.Equal("moveAction", GM.gamestate);
    }

    [Fact]
    public void ARangedSpellSpendsManaAndHitsFromAfar()
    {
        LevelManager lm = StartDuel();
        MovePrimal moth = Unit(lm, 0), golem = Unit(lm, 1);
        MapRenderer map = lm.GetComponent<MapRenderer>();
        int dest = Enumerable.Range(0, 16).First(h => Hex(h).type == "Plain" && map.CalculateDistanceFromOrigin(h, golem.myHex) == 2
            && map.CalculateDistanceFromOrigin(h, moth.myHex) <= moth.abilityMove1.t_range);
        Session.Key("<Keyboard>/q");
        ClickHex(dest);
        Session.Run(3f);
        ability spell = moth.abilityAttack2;

        Session.Key("<Keyboard>/r");
        ClickHex(golem.myHex);
        Session.Run(3f);

        Assert.InRange(golem.currenthp, golem.maxhp - (spell.e_damageMax - 1), golem.maxhp - spell.e_damage);
        Assert.Equal(0, lm.player0Mana[spell.mana_type]);
        Assert.Equal(1, lm.listPointer);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void ABushIsHitAndTheTurnGoesOn()
    {
        LevelManager lm = StartDuel(board: "1111151111111111");
        Blockade bush = Session.Find<Blockade>();
        MapRenderer map = lm.GetComponent<MapRenderer>();
        int dest = Enumerable.Range(0, 16).First(h => Hex(h).type == "Plain" && map.IsAdjacent(h, bush.myHex));
        Session.Key("<Keyboard>/q");
        ClickHex(dest);
        Session.Run(3f);

        Session.Key("<Keyboard>/e");
        ClickHex(bush.myHex);
        Session.Run(3f);

        Assert.True(bush.currenthp < bush.maxhp);
        Assert.Equal(1, lm.listPointer);
        Assert.Equal(0, GM.numberOfPrimalsCalculating3);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void HoldingTheRightButtonOverAUnitShowsItsInfo()
    {
        LevelManager lm = StartDuel();
        MovePrimal golem = Unit(lm, 1);
        PrimalInfo info = lm.primalInfoCanvas.GetComponent<PrimalInfo>();

        Hex(golem.myHex).HoverStart();
        InputAction.Press("<Mouse>/rightButton");
        Session.Run(0.1f);

        Assert.True(info.gameObject.activeSelf);
        Assert.True(info.primalInfoPanels.Single(p => p.name == "IceGolem").obj.activeSelf);
        Assert.StartsWith("<color=#A7C150>30/30", info.hpText[1].GetComponent<TMPro.TextMeshProUGUI>().text);
        InputAction.Release("<Mouse>/rightButton");
        Session.Run(0.1f);
        Assert.False(info.gameObject.activeSelf);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void AUnitThatDiesOnTheFirstHexFreesIt()
    {
        LevelManager lm = StartDuel(health: 1);
        MapRenderer map = lm.GetComponent<MapRenderer>();
        MovePrimal golem = Unit(lm, 1);
        Session.Key("<Keyboard>/q");
        ClickHex(0);
        Session.Run(3f);
        Session.Key("<Keyboard>/space");
        Session.Run(2f);
        int dest = Enumerable.Range(0, 16).First(h => Hex(h).type == "Plain" && map.IsAdjacent(h, 0)
            && map.CalculateDistanceFromOrigin(h, golem.myHex) <= golem.abilityMove1.t_range);

        Session.Key("<Keyboard>/q");
        ClickHex(dest);
        Session.Run(3f);
        Session.Key("<Keyboard>/e");
        ClickHex(0);
        Session.Run(4f);

        Assert.DoesNotContain(lm.primalsOnBoardList, p => p.team == 0);
        Assert.Equal("Plain", Hex(0).type);
        Assert.Equal(-1, Hex(0).takenByTeam);
        Assert.Equal(hexType.plain, map.blockArray[0]);
    }

    [Fact]
    public void TheSkirmishClockShowsHoursMinutesAndSeconds()
    {
        StartFight(() =>
        {
            UseBoard(Plain);
            GM.pvp_timed = true;
            GM.pvp_playersTime[0] = 3725f;
            GM.pvp_playersTime[1] = 3725f;
            GM.primalsToFetch = new List<primalToSpawn> { new primalToSpawn(0, "Moth", 0, true, false), new primalToSpawn(1, "IceGolem", 0, true, false) };
        });

        TimerPvp clock = Object.FindObjectsOfType<TimerPvp>().First(t => t.team == 1);
        Assert.Equal("01:02:05", clock.timerText.text);
    }
}
