/*
 * Drives the battle scene end to end. Each fight seeds the static GM state inside a setup
 * callback, loads FightScene, runs simulated time, then places units by clicking spawn hexes and
 * plays turns with key presses and hex clicks. StartDuel, StartStoryFight and StartTutorialFight
 * all build on StartFight. Use, WalkNextToEnemy and PushEnemy pair a key with ClickHex, and
 * WaitForTurn polls until team 0 may act. Assertions read LevelManager, MapRenderer and tile
 * state, and many tests finish by checking that Session.errors stayed empty.
 */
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
    internal static LevelManager StartFight(System.Action setup = null)
    {
        // Launch comes first because the setup callback writes into GM after it, and LoadScene
        // comes after both so the scene starts with the seeded values.
        Session.Launch();
        setup?.Invoke();
        SceneManager.LoadScene("FightScene");
        // One simulated second lets the scene start before Find looks for its LevelManager.
        Session.Run(1f);
        return Session.Find<LevelManager>();
    }

    /// <summary>A small painted skirmish board (4x4, one digit a hex) to fight on.</summary>
    internal static void UseBoard(string hexes, string biome = "desert")
    {
        // Each call appends a new entry to GM.pvpMaps, so repeated calls within one game make the
        // list grow; the numeric arguments are passed as they stand.
        GM.pvpMaps.Add(new mapParameter("Duel", biome, true, hexes, 1, 4, 1, 15));
        // The arena index points at the entry just appended: if three maps were already listed,
        // Count becomes 4 and the index is 3.
        GM.mapToLoadArena = GM.pvpMaps.Count - 1;
        // Other fights store a map name such as "Map1" or "random0" here instead, so this value is
        // what ties the fight to the indexed entry above.
        GM.mapToLoad = "arena";
    }

    /// <summary>
    /// Sixteen digits, one per hex of the 4x4 board, indexed by hex id 0 to 15. StartDuel, null-map
    /// story fights, the tutorial and the clock test use it as their default board.
    /// </summary>
    internal const string Plain = "1111111111111111";

    /// <summary>
    /// A versus match on a small board: team 0's unit (Moth, acting first) against team 1's
    /// (IceGolem), with an ally of team 0 placed last when one is named.
    /// </summary>
    internal static LevelManager StartDuel(bool ai = false, int enemyHealth = 0, string board = Plain, int health = 0, string biome = "desert",
        string unit = "Moth", string enemy = "IceGolem", string ally = null)
    {
        // A health of 0 turns into true as the fourth primalToSpawn argument. The damage checks
        // rely on that, because they measure hits down from maxhp. A nonzero value such as
        // enemyHealth: 1 passes false.
        LevelManager lm = StartFight(() =>
        {
            UseBoard(board, biome);
            // This flag decides who places team 1 below: with the AI on, no click is made for it.
            GM.key_Data.aiPlaying = ai;
            // Setting this keeps a duel's first token from opening the token tutorial, which
            // TheFirstTokenOfASaveOpensTheTokenTutorial expects in a story fight that leaves the
            // flag unset.
            GM.key_Data.seenToken = true;
            GM.primalsToFetch = new List<primalToSpawn> { new primalToSpawn(0, unit, health, health == 0, false), new primalToSpawn(1, enemy, enemyHealth, enemyHealth == 0, false) };
            // The ally is appended after both opponents, so it is placed third.
            if (ally != null) GM.primalsToFetch.Add(new primalToSpawn(0, ally, 0, true, false));
        });
        MapRenderer map = lm.GetComponent<MapRenderer>();
        // Clicks follow the order of primalsToFetch: team 0's unit first, then team 1's unless the
        // AI is placing it.
        ClickHex(map.spawnHexes0[0]);
        Session.Run(1f);
        // With the AI playing, team 1's placement is left to it. The Run after this line still
        // gives it a second to act.
        if (!ai) ClickHex(map.spawnHexes1[0]);
        Session.Run(1f);
        if (ally != null) ClickHex(map.spawnHexes0[0]);
        // This second runs even without an ally, so every duel starts after the same three seconds
        // of placement.
        Session.Run(1f);
        return lm;
    }

    /// <summary>The acting unit uses the ability on that key on a hex.</summary>
    internal static void Use(string key, int hex, float seconds = 3f)
    {
        // The key selects the ability, the click picks its target, and the run lets the action and
        // any turn change finish. PushEnemy passes 4 seconds for a push.
        Session.Key("<Keyboard>/" + key);
        ClickHex(hex);
        Session.Run(seconds);
    }

    /// <summary>The sides skip that many turns.</summary>
    internal static void Skip(int turns)
    {
        // Zero or negative counts do nothing. Each skip is one space press plus two seconds, which
        // SkipPassesTheTurnAndRefundsOneMana shows is enough to move listPointer on by one.
        for (int i = 0; i < turns; i++)
        {
            Session.Key("<Keyboard>/space");
            Session.Run(2f);
        }
    }

    /// <summary>
    /// First throws InvalidOperationException when no unit on the board has that name.
    /// </summary>
    internal static MovePrimal Named(LevelManager lm, string name) => lm.primalsOnBoardList.First(p => p.primalName == name).primalObj.GetComponent<MovePrimal>();

    /// <summary>
    /// This scans every hexScript in the scene on each call. First throws when no tile carries the
    /// id.
    /// </summary>
    internal static hexScript Hex(int id) => Object.FindObjectsOfType<hexScript>().First(h => h.hexId == id);

    /// <summary>The pointer enters the tile and clicks its button.</summary>
    internal static void ClickHex(int id)
    {
        // Hover before the click and HoverEnd after it reproduce a pointer entering and leaving
        // the tile. The false argument is passed as is.
        hexScript hex = Hex(id);
        hex.HoverStart();
        hex.Click();
        hex.HoverEnd(false);
    }

    /// <summary>
    /// Returns the first entry of that team in board-list order. When a team has several units,
    /// later ones are reached only through other lookups.
    /// </summary>
    internal static MovePrimal Unit(LevelManager lm, int team) => lm.primalsOnBoardList.First(p => p.team == team).primalObj.GetComponent<MovePrimal>();

    /// <summary>Team 0's unit walks (Q) to the free hex next to the enemy nearest to it.</summary>
    internal static void WalkNextToEnemy(LevelManager lm)
    {
        MapRenderer map = lm.GetComponent<MapRenderer>();
        // The enemy's hex is read once. The mover's hex is re-read for every candidate inside
        // OrderBy.
        int enemyHex = Unit(lm, 1).myHex;
        // Candidates are all ids from 0 to gridSize² − 1 (0 to 15 on the 4x4 board) that are
        // adjacent to the enemy and typed "Plain", so occupied "Taken" hexes drop out. Walk range
        // is not checked. OrderBy is stable, so equal distances keep ascending id order. First
        // throws when the enemy has no free neighbour.
        int dest = Enumerable.Range(0, map.gridSize * map.gridSize).Where(h => map.IsAdjacent(h, enemyHex) && Hex(h).type == "Plain")
            .OrderBy(h => map.CalculateDistanceFromOrigin(Unit(lm, 0).myHex, h)).First();
        // Q is the walk key: the tests pair it with abilityMove1 for range and mana.
        Session.Key("<Keyboard>/q");
        ClickHex(dest);
        Session.Run(3f);
    }

    [Fact]
    public void FightStartedOnItsOwnSetsUpTheDefaultIceGolemMatch()
    {
        // A null list makes the scene fall back to its own match, which the assertion shows as an
        // IceGolem for each team.
        LevelManager lm = StartFight(() => GM.primalsToFetch = null);

        Assert.Equal(new[] { (0, "IceGolem"), (1, "IceGolem") }, GM.primalsToFetch.Select(p => (p.team, p.primalName)));
        // 100 tiles rather than the 16 of the small board, so this default match does not use
        // UseBoard's map.
        Assert.Equal(100, Object.FindObjectsOfType<hexScript>().Length);
        Assert.True(GM.primalsBeingPlaced);
        Assert.NotEmpty(lm.GetComponent<MapRenderer>().spawnHexes0);
        hexScript[] raised = Object.FindObjectsOfType<hexScript>().Where(h => h.tag == "Rock").ToArray();
        Assert.NotEmpty(raised);
        // Worked example: a tile at y = -3 gives ((-3) + 180) × -10 + 20 = -1750. The int cast
        // truncates toward zero, so y = -2.5 counts as -2.
        Assert.All(raised, h => Assert.Equal(((int)h.transform.position.y + 180) * -10 + 20, h.GetComponent<SpriteRenderer>().sortingOrder));
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void PlacingBothUnitsByHandStartsTheFirstTurn()
    {
        LevelManager lm = StartFight(() => GM.primalsToFetch = null);
        MapRenderer map = lm.GetComponent<MapRenderer>();
        int hex0 = map.spawnHexes0[0], hex1 = map.spawnHexes1[0];

        // The first click places team 0's default unit and the second places team 1's; the longer
        // final run lets the first turn begin.
        ClickHex(hex0);
        Session.Run(1f);
        ClickHex(hex1);
        Session.Run(2f);

        Assert.Equal(hex0, Unit(lm, 0).myHex);
        Assert.Equal(hex1, Unit(lm, 1).myHex);
        Assert.False(GM.primalsBeingPlaced);
        Assert.True(GM.genComplete);
        // A turn opens in the move phase, and listPointer 0 is the first entry of the board list.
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

        // After the walk, the phase is expected to become the attack phase, and one mana of the
        // walk ability's type is credited.
        WalkNextToEnemy(lm);

        Assert.NotEqual(start, moth.myHex);
        Assert.True(lm.GetComponent<MapRenderer>().IsAdjacent(moth.myHex, Unit(lm, 1).myHex));
        // Tile types track occupancy: the destination becomes "Taken" and the start goes back to
        // "Plain".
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

        // The bounds assume a roll from e_damage up to e_damageMax − 1. With 3 and 7, hp lands
        // between maxhp − 6 and maxhp − 3.
        Assert.InRange(golem.currenthp, golem.maxhp - (punch.e_damageMax - 1), golem.maxhp - punch.e_damage);
        // An attack ends the turn: the pointer moves to the golem and the phase resets to the move
        // phase.
        Assert.Equal(1, lm.listPointer);
        Assert.Equal("moveAction", GM.gamestate);
        // The counter is back at 0 once no unit is still resolving the hit.
        Assert.Equal(0, GM.numberOfPrimalsCalculating2);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void SkipPassesTheTurnAndRefundsOneMana()
    {
        LevelManager lm = StartDuel();
        MovePrimal moth = Unit(lm, 0);

        // Skipping spends nothing but still credits one mana of the walk ability's type, and
        // passes the turn to listPointer 1.
        Session.Key("<Keyboard>/space");
        Session.Run(2f);

        Assert.Equal(1, lm.listPointer);
        Assert.Equal(1, lm.player0Mana[moth.abilityMove1.mana_type]);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void TheAiTakesItsTurnAndHandsItBack()
    {
        // With the AI on, team 1 is placed by it and plays its own turns.
        LevelManager lm = StartDuel(ai: true);
        MovePrimal moth = Unit(lm, 0), golem = Unit(lm, 1);
        int golemStart = golem.myHex;

        Session.Key("<Keyboard>/space");
        // Six seconds cover the AI's whole turn. The check after it accepts either a move or
        // damage, since either one shows the AI acted.
        Session.Run(6f);

        Assert.True(golem.myHex != golemStart || moth.currenthp < moth.maxhp);
        // Back at 0 means the AI passed the turn to team 0 again.
        Assert.Equal(0, lm.listPointer);
        Assert.Equal("moveAction", GM.gamestate);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void WinningAVersusMatchShowsTheEndPanelAndReturnsToTheArena()
    {
        // With health 1 and full health off, a single punch is expected to finish the enemy.
        LevelManager lm = StartDuel(enemyHealth: 1);
        // Read before the match, so the end can check that exactly one game was counted.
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
        // Leaving through BackToMenu(0) is what loads Arena and adds one to gamesPlayed.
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
            // Team 1 is listed first here. The assertion sorts the teams, so it does not depend on
            // board-list order.
            GM.primalsToFetch = new List<primalToSpawn> { new primalToSpawn(1, "GunnerBot", 60, true, false), new primalToSpawn(0, "FlowerMan", 60, true, false) };
        });

        // Only team 0 is clicked in; the AI places GunnerBot.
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
    internal static LevelManager StartStoryFight(string map, params primalToSpawn[] enemies) => StartStoryFight(map, null, enemies);

    /// <summary>A story fight with the run's state (upgrades, boons, overcharge...) set by setup.</summary>
    internal static LevelManager StartStoryFight(string map, System.Action setup, params primalToSpawn[] enemies)
    {
        // Seeds the values Flight would leave behind for a story fight, then lets the AI place the
        // enemies.
        LevelManager lm = StartFight(() =>
        {
            GM.playingStory = true;
            GM.key_Data.aiPlaying = true;
            GM.key_Data.firstTimePlaying = false;
            GM.key_Data.pathName = "fire1";
            // The encounter counts as a boss fight when any enemy was built with its boss flag
            // (the fifth argument) set.
            GM.key_Data.lastEncounter = enemies.Any(e => e.boss) ? mapEncounter.boss : mapEncounter.combat;
            // The run's team is replaced by a single Moth at 20 health with the fourth argument
            // true.
            GM.key_Data.team = new List<primalToSpawn> { new primalToSpawn(0, "Moth", 20, true, false) };
            // A null map means the small Plain board, set through UseBoard; any other value is
            // taken as a map name.
            if (map == null) UseBoard(Plain); else GM.mapToLoad = map;
            // Enemies come before the team, and copying into a new list keeps later edits off the
            // params array.
            GM.primalsToFetch = new List<primalToSpawn>(enemies);
            GM.primalsToFetch.AddRange(GM.key_Data.team);
            // Setup runs last, so it can override anything above. The Mechataur fight uses it to
            // set seenToken.
            setup?.Invoke();
        });
        // Only team 0 is clicked in, because the AI places every enemy.
        ClickHex(lm.GetComponent<MapRenderer>().spawnHexes0[0]);
        Session.Run(2f);
        return lm;
    }

    [Fact]
    public void WinningAStoryFightPaysTheRewardAndFliesOn()
    {
        // The enemy is at health 1 with full health off, so the punch after the walk is expected
        // to win the fight.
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
        // Cash is compared only after StoryEndRun, and is expected to be 20 above its value at the
        // start of the fight.
        lm.StoryEndRun();
        Assert.Equal(cash + 20, GM.key_Data.cash);
        Session.Run(3f);
        Assert.Equal("Flight", Engine.activeScene);
    }

    [Fact]
    public void RemainsLandingInAVialOfTheEndScreenSetOffAFirework()
    {
        LevelManager lm = StartStoryFight(null, new primalToSpawn(1, "IceGolem", 1, false, false));
        WalkNextToEnemy(lm);
        Session.Key("<Keyboard>/e");
        ClickHex(Unit(lm, 1).myHex);
        Session.Run(5f);
        // The first child under the second spawner is taken as the remains that fall into the
        // vial.
        GameObject remains = lm.dpSpawners[1].transform.Cast<Transform>().First().gameObject;
        vial jar = lm.vials.GetComponentInChildren<vial>();
        Vector3 cameraPlace = jar.cameraMov.transform.position;

        // The engine's physics would send this when the remains fall into the vial.
        Engine.Send(jar, "OnCollisionEnter2D", new Collision2D { gameObject = remains, contacts = new[] { new ContactPoint2D { point = new Vector2(5f, 7f) } } });

        // The firework is expected as the vial's last child, placed at the contact point with z
        // set to 0.
        Transform firework = jar.transform.Cast<Transform>().Last();
        Assert.Equal("vialFirework(Clone)", firework.name);
        Assert.Equal(new Vector3(5f, 7f, 0f), firework.position);
        Session.Run(1f);
        // After one second, the camera is expected back within 0.001 units of where it was before
        // the hit.
        Assert.True((jar.cameraMov.transform.position - cameraPlace).magnitude < 0.001f);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void TheBoardLightPulses()
    {
        StartDuel();
        LightController light = Session.Find<LightController>();
        float intensity = light.myLight.intensity;

        Session.Run(0.5f);

        // Only a change in intensity within half a second is checked, not its size or direction.
        Assert.NotEqual(intensity, light.myLight.intensity);
    }

    [Fact]
    public void SurrenderingAStoryFightEndsTheRunInTheBase()
    {
        LevelManager lm = StartStoryFight(null, new primalToSpawn(1, "IceGolem", 60, true, false));

        // SwapFlag(0) opens the surrender prompt and SurrenderY confirms it. The run then ends in
        // the base with initNewStory set.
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
        // Each random island must hold both units, with the scene reporting the fight as on.
        LevelManager lm = StartStoryFight(map, new primalToSpawn(1, "JoustingBot", 60, true, false));

        Assert.Equal(2, lm.primalsOnBoardList.Count);
        Assert.True(GM.genComplete);
        Assert.Equal(sceneOn.fight, GM.playingOnScene);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void TheMechataurBossFightLoadsAndTheBossActs()
    {
        // Setup turns seenToken on, so the hit on the boss does not open the token tutorial.
        LevelManager lm = StartStoryFight("Map2", () => GM.key_Data.seenToken = true, new primalToSpawn(1, "AX_Mechataur", 60, true, true));
        MovePrimal boss = Unit(lm, 1), moth = Unit(lm, 0);

        Assert.True(GM.mechataurOnField);
        Assert.True(boss.boss);
        Assert.Equal(GM.mechataurSpawnPoint, boss.myHex);

        // The moth walks up to the body's lower edge in two turns and hits the boss from there;
        // that hex is in the left swipe, which the boss then chooses.
        Use("q", 62);
        // Skip ends the moth's turn after the first walk, and WaitForTurn lets the boss act before
        // the moth moves again.
        Skip(1);
        WaitForTurn(lm);
        Use("q", 53);
        int hp = moth.currenthp;
        // The boss stays on its spawn point, which the earlier check equated with myHex, so this
        // targets the boss.
        Use("e", GM.mechataurSpawnPoint);
        Assert.True(boss.currenthp < boss.maxhp);
        WaitForTurn(lm);
        // The boss's answer is expected to cost the moth between 5 and 8 hp.
        Assert.InRange(moth.currenthp, hp - 8, hp - 5);
        Assert.Equal("moveAction", GM.gamestate);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void PlacementCannotBeSkipped()
    {
        StartFight(() => GM.primalsToFetch = null);

        // Space is pressed while placement is still open, and nothing should change: no unit
        // appears and placement stays on.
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
        // Picks the lowest-id Plain hex farther from the start than the walk range. First throws
        // if every free hex is in reach.
        int far = Enumerable.Range(0, 16).First(h => Hex(h).type == "Plain" && map.CalculateDistanceFromOrigin(h, start) > moth.abilityMove1.t_range);

        Session.Key("<Keyboard>/q");
        ClickHex(far);
        Session.Run(2f);

        Assert.Equal(start, moth.myHex);
        Assert.Equal("moveAction", GM.gamestate);
        // A refused walk credits no mana, unlike a completed walk or a skip.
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
        // Affordability is decided as soon as the key is pressed, before any hex is clicked.
        Assert.False(GM.canAffordThisAblity);
        ClickHex(near);
        Session.Run(2f);

        Assert.Equal(start, moth.myHex);
        Assert.Equal("moveAction", GM.gamestate);
    }

    [Fact]
    public void ARangedLineSpendsManaHitsFromAfarAndLeavesAPierceBadge()
    {
        LevelManager lm = StartDuel();
        MovePrimal moth = Unit(lm, 0), golem = Unit(lm, 1);
        MapRenderer map = lm.GetComponent<MapRenderer>();
        // The destination must be exactly two hexes from the golem and within the moth's walk
        // range, so the R spell hits from a distance.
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
        // The balance of the spell's mana type is expected to be 0 after the cast.
        Assert.Equal(0, lm.player0Mana[spell.mana_type]);
        Assert.Equal(1, lm.listPointer);
        // After the turn passes, slot 0 of the order bar holds the golem, so its badges show the
        // token just applied.
        OrderbarTokenHandler slot = lm.barScr.tokenHandlers[0];
        Assert.Equal("IceGolem", lm.barScr.listOfContents[0].primalName);
        Assert.True(slot.allTokensObj.activeSelf);
        Assert.True(slot.tokenObjs[0].activeSelf);
        Assert.Equal(slot.tokenSprs[9], slot.tokenObjs[0].GetComponent<SpriteRenderer>().sprite);
        Assert.False(slot.tokenObjs[1].activeSelf);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void ABushIsHitAndTheTurnGoesOn()
    {
        LevelManager lm = StartDuel(board: "1111151111111111");
        // Find expects exactly one Blockade, created from the board string passed above.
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
        // This counter, not the one used for unit hits, is expected back at 0 after the hit.
        Assert.Equal(0, GM.numberOfPrimalsCalculating3);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void HoldingTheRightButtonOverAUnitShowsItsInfo()
    {
        LevelManager lm = StartDuel();
        MovePrimal golem = Unit(lm, 1);
        PrimalInfo info = lm.primalInfoCanvas.GetComponent<PrimalInfo>();

        // HoverStart without a click marks the tile as under the pointer, so holding the right
        // button shows that unit's info.
        Hex(golem.myHex).HoverStart();
        InputAction.Press("<Mouse>/rightButton");
        Session.Run(0.1f);

        Assert.True(info.gameObject.activeSelf);
        Assert.True(info.primalInfoPanels.Single(p => p.name == "IceGolem").obj.activeSelf);
        // The text opens with the full 30/30 for an unhurt IceGolem.
        Assert.StartsWith("<color=#A7C150>30/30", info.hpText[1].GetComponent<TMPro.TextMeshProUGUI>().text);
        InputAction.Release("<Mouse>/rightButton");
        Session.Run(0.1f);
        Assert.False(info.gameObject.activeSelf);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void HoveringATokenOnAUnitsInfoShowsItsTooltip()
    {
        // The sides are swapped so the Moth is the enemy whose info panel is opened.
        LevelManager lm = StartDuel(unit: "IceGolem", enemy: "Moth");
        Hex(Unit(lm, 1).myHex).HoverStart();
        InputAction.Press("<Mouse>/rightButton");
        Session.Run(0.1f);
        // Moth's third ability weakens: the token is the first of that ability's badges.
        OrderbarTokenHandler strike = lm.primalInfoCanvas.GetComponent<PrimalInfo>().tokenHandlers[2];
        // OnHoverEnter(0) hovers the first badge of that slot.
        strike.OnHoverEnter(0);
        // Read before the button is released, because the release hides the whole info panel.
        bool shown = strike.panelDesc.activeInHierarchy;
        InputAction.Release("<Mouse>/rightButton");
        Session.Run(0.1f);

        Assert.True(shown);
        Assert.Equal("Weaken", strike.title.text);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void AUnitThatDiesOnTheFirstHexFreesIt()
    {
        // Team 0's Moth starts at 1 hp. It walks onto hex 0 and skips, and the golem then walks
        // beside it and punches.
        LevelManager lm = StartDuel(health: 1);
        MapRenderer map = lm.GetComponent<MapRenderer>();
        MovePrimal golem = Unit(lm, 1);
        Session.Key("<Keyboard>/q");
        ClickHex(0);
        Session.Run(3f);
        Session.Key("<Keyboard>/space");
        Session.Run(2f);
        // Needs a Plain neighbour of hex 0 within the golem's walk range. First throws when there
        // is none.
        int dest = Enumerable.Range(0, 16).First(h => Hex(h).type == "Plain" && map.IsAdjacent(h, 0)
            && map.CalculateDistanceFromOrigin(h, golem.myHex) <= golem.abilityMove1.t_range);

        Session.Key("<Keyboard>/q");
        ClickHex(dest);
        Session.Run(3f);
        Session.Key("<Keyboard>/e");
        ClickHex(0);
        Session.Run(4f);

        Assert.DoesNotContain(lm.primalsOnBoardList, p => p.team == 0);
        // Freeing the hex resets all three records: the tile type, takenByTeam back to -1, and the
        // map's blockArray.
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
            // 3725 seconds is 1 hour (3600) plus 125 seconds, which is 2 minutes and 5 seconds,
            // hence "01:02:05".
            GM.pvp_playersTime[0] = 3725f;
            GM.pvp_playersTime[1] = 3725f;
            GM.primalsToFetch = new List<primalToSpawn> { new primalToSpawn(0, "Moth", 0, true, false), new primalToSpawn(1, "IceGolem", 0, true, false) };
        });

        TimerPvp clock = Object.FindObjectsOfType<TimerPvp>().First(t => t.team == 1);
        Assert.Equal("01:02:05", clock.timerText.text);
    }

    /// <summary>Moth2 flies next to the enemy and sets it on fire (E).</summary>
    internal static void SetEnemyOnFire(LevelManager lm)
    {
        // No time runs after the click, so callers must call Session.Run before reading the
        // result.
        WalkNextToEnemy(lm);
        Session.Key("<Keyboard>/e");
        ClickHex(Unit(lm, 1).myHex);
    }

    /// <summary>
    /// Returns the board entry itself, whose tokens array counts tokens by index.
    /// </summary>
    internal static primalOnBoard OnBoard(LevelManager lm, int team) => lm.primalsOnBoardList.First(p => p.team == team);

    [Fact]
    public void AStoryFightAppliesTheRunsUpgradesBoonsAndOvercharge()
    {
        LevelManager lm = StartStoryFight(null, () =>
        {
            // The upgrade flag is set at index 3 × 13 + 3 = 42.
            GM.key_Data.upgrades[3 * 13 + 3] = true;
            GM.key_Data.buffs = new List<buff> { buff.fireBoon1, buff.fireStarter };
            GM.key_Data.overload[0] = 1;
        }, new primalToSpawn(1, "IceGolem", 60, true, false));
        ability punch = Unit(lm, 0).abilityAttack1, enemyPunch = Unit(lm, 1).abilityAttack1;

        // Both punches are expected at 4 to 8, so the run's state changes the enemy's values as
        // well as the player's.
        Assert.Equal((4, 8), (punch.e_damage, punch.e_damageMax));
        Assert.Equal((4, 8), (enemyPunch.e_damage, enemyPunch.e_damageMax));
        // With overload[0] set, team 0 is expected to start holding 2 mana of type 0.
        Assert.Equal(2, lm.player0Mana[0]);
        Assert.Equal(1, OnBoard(lm, 1).tokens[0]);
        Assert.False(lm.GetComponent<BuffsManager>().manaSeals[0].activeSelf);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void FireBurnsTheUnitAtTheStartOfItsTurn()
    {
        LevelManager lm = StartDuel(unit: "Moth2");
        MovePrimal golem = Unit(lm, 1);

        SetEnemyOnFire(lm);
        // Half a second lets the punch land. The hp read here is the baseline for the burn.
        Session.Run(0.5f);
        int punched = golem.currenthp;
        Assert.Equal(1, OnBoard(lm, 1).tokens[0]);
        Session.Run(3f);

        // Three more seconds take the turn to the golem, which is expected to lose exactly 5 hp
        // and its token index 0 together.
        Assert.Equal(punched - 5, golem.currenthp);
        Assert.Equal(0, OnBoard(lm, 1).tokens[0]);
        Assert.Equal(1, lm.listPointer);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void AltShowsAndHidesTheUnitsTokens()
    {
        LevelManager lm = StartDuel();
        // Badges are hidden at first. Each Alt press toggles them and mirrors the state into the
        // saved tokensOn.
        GameObject badges = Unit(lm, 0).tokenHandler.allTokensObj;
        Assert.False(badges.activeSelf);

        Session.Key("<Keyboard>/alt");
        Assert.True(badges.activeSelf);
        Assert.True(GM.key_Data.tokensOn);
        Session.Key("<Keyboard>/alt");
        Assert.False(badges.activeSelf);
        Assert.False(GM.key_Data.tokensOn);
    }

    [Fact]
    public void SpeedKeysSetTheStoryGameSpeed()
    {
        LevelManager lm = StartStoryFight(null, new primalToSpawn(1, "IceGolem", 60, true, false));

        // The number key sets both GM.gameSpeed and the order bar's animator speed at once.
        Session.Key("<Keyboard>/3");
        Assert.Equal(3f, GM.gameSpeed);
        Assert.Equal(3f, lm.barScr.myAnimator.speed);
        Session.Key("<Keyboard>/1");
        Assert.Equal(1f, GM.gameSpeed);
    }

    [Fact]
    public void TheStoryClockRunningOutLosesTheFight()
    {
        LevelManager lm = StartStoryFight(null, () =>
        {
            // Overload slot 12 makes the story clock appear, and a 2-second timer runs out well
            // within the 8 seconds run below.
            GM.key_Data.overload[12] = 1;
            GM.key_Data.timer = 2f;
        }, new primalToSpawn(1, "IceGolem", 60, true, false));
        Assert.True(lm.timer.activeSelf);

        Session.Run(8f);

        // The timer is clamped to exactly 0 and shown as "00:00:00", and losing on time ends the
        // run like a surrender.
        Assert.Equal(0f, GM.key_Data.timer);
        Assert.Equal("00:00:00", lm.timer.GetComponent<Timer>().timerText.text);
        Assert.True(lm.StoryEndPanelInside2.activeSelf);
        Assert.True(GM.key_Data.initNewStory);
        Assert.Empty(Session.errors);
    }

    /// <summary>The four middle hexes of the small board, and the board with a lake on them.</summary>
    static readonly int[] Middle = { 5, 6, 9, 10 };
    /// <summary>
    /// Sixteen digits, indexed like Middle, so hexes 5, 6, 9 and 10 are the lake.
    /// </summary>
    const string LakeBoard = "1111133113311111";

    [Fact]
    public void AnIceBoardFreezesItsLakeAtTheStart()
    {
        LevelManager lm = StartDuel(board: LakeBoard, biome: "ice");
        MapRenderer map = lm.GetComponent<MapRenderer>();

        // Comparing tuples checks the ice flag, the tile type and blockArray in one assertion per
        // hex.
        Assert.All(Middle, h => Assert.Equal((true, "Plain", hexType.plain), (Hex(h).isIce, Hex(h).type, map.blockArray[h])));
        Assert.False(Hex(0).isIce);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void AFreezingSpellTurnsTheWholeLakeToIce()
    {
        LevelManager lm = StartDuel(board: LakeBoard, unit: "IceGolem");
        MapRenderer map = lm.GetComponent<MapRenderer>();
        MovePrimal golem = Unit(lm, 0);
        // Two skips bring the turn back to team 0, and SkipPassesTheTurnAndRefundsOneMana shows
        // that each one credits mana before the W cast.
        Skip(2);

        // Targets the middle hex nearest the golem, and the whole lake is expected to freeze from
        // that single hex.
        Use("w", Middle.OrderBy(h => map.CalculateDistanceFromOrigin(golem.myHex, h)).First());

        Assert.All(Middle, h => Assert.Equal((true, "Plain", hexType.plain), (Hex(h).isIce, Hex(h).type, map.blockArray[h])));
        Assert.Equal(0, lm.player0Mana[golem.abilityMove2.mana_type]);
        // The cast is a move-phase ability: the turn stays at 0 and moves on to the attack phase.
        Assert.Equal((0, "attackAction"), (lm.listPointer, GM.gamestate));
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void AWalkThatBreaksTheGroundDrainsTheLakeItOpens()
    {
        // IceGolem2's walk breaks the ground, and the assertion below requires it to start next to
        // the lake.
        LevelManager lm = StartDuel(board: LakeBoard, unit: "IceGolem2");
        MapRenderer map = lm.GetComponent<MapRenderer>();
        int start = Unit(lm, 0).myHex;
        Assert.Contains(Middle, h => map.IsAdjacent(start, h));

        Session.Key("<Keyboard>/q");
        ClickHex(Enumerable.Range(0, 16).First(h => Hex(h).type == "Plain" && map.IsAdjacent(h, start)));
        Session.Run(3f);

        // The start tile becomes "Empty" and every lake hex is drained to empty in blockArray and
        // tile type alike.
        Assert.Equal("Empty", Hex(start).type);
        Assert.All(Middle, h => Assert.Equal((hexType.empty, "Empty"), (map.blockArray[h], Hex(h).type)));
        Assert.Equal("attackAction", GM.gamestate);
        Assert.Empty(Session.errors);
    }

    /// <summary>
    /// Reads the sprite name of the slot's child tagged bar_portrait. The null-conditional gives
    /// null for a slot without a sprite.
    /// </summary>
    static string Portrait(orderbarManagement bar, int slot) =>
        bar.barElems[slot].transform.Cast<Transform>().First(t => t.tag == "bar_portrait").GetComponent<SpriteRenderer>().sprite?.name;

    [Fact]
    public void TheTurnOrderBarShowsWhoActsNextAndMovesOn()
    {
        LevelManager lm = StartDuel();
        orderbarManagement bar = lm.barScr;
        // The "empty" entry separates rounds. After one turn it reaches bar slot 1, where its text
        // shows the next round number.
        Assert.Equal(new[] { "Moth", "IceGolem", "empty", "Moth" }, bar.listOfContents.Take(4).Select(c => c.primalName));
        Assert.Equal("orderbar_portrait_Moth", Portrait(bar, 0));
        Assert.Null(Portrait(bar, 2));

        Session.Key("<Keyboard>/space");
        Session.Run(2f);

        Assert.Equal(new[] { "IceGolem", "empty", "Moth" }, bar.listOfContents.Take(3).Select(c => c.primalName));
        Assert.Equal("orderbar_portrait_IceGolem", Portrait(bar, 0));
        TMPro.TextMeshProUGUI round = bar.barElems[1].GetComponentsInChildren<TMPro.TextMeshProUGUI>().First(t => t.tag == "bar_roundnum");
        Assert.Equal((GM.roundNum + 1).ToString(), round.text);
        Assert.False(GM.takingScreenShot);
    }

    [Fact]
    public void HoveringAnAbilityShowsTheActingUnitsValues()
    {
        LevelManager lm = StartDuel();
        TextManager texts = lm.GetComponent<TextManager>();

        // Slot 2 shows Moth's range "3-6" in popup 0. After the skip, slot 7 shows the golem's
        // "4-7" in popup 1.
        texts.ShowAbility(2);
        Assert.True(texts.Popup[0].activeSelf);
        Assert.Contains("3-6", texts.TextObj[0].GetComponent<TMPro.TextMeshProUGUI>().text);
        texts.HideAbility();
        Assert.False(texts.Popup[0].activeSelf);

        Session.Key("<Keyboard>/space");
        Session.Run(2f);
        texts.ShowAbility(7);
        Assert.True(texts.Popup[1].activeSelf);
        Assert.Contains("4-7", texts.TextObj[1].GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.Empty(Session.errors);
    }

    /// <summary>
    /// Returns the text component behind a hex tile's label.
    /// </summary>
    static TMPro.TextMeshProUGUI Label(int hex) => Hex(hex).textObj.GetComponent<TMPro.TextMeshProUGUI>();

    [Fact]
    public void TheAiOverlaysLabelTheHexesAndStopShowingClearsThem()
    {
        LevelManager lm = StartDuel(ai: true);
        MovePrimal golem = Unit(lm, 1);
        int start = golem.myHex;
        Session.Key("<Keyboard>/space");
        Session.Run(6f);
        AI ai = lm.GetComponent<AI>();
        MapRenderer map = lm.GetComponent<MapRenderer>();

        // ShowMov marks "Mov" on hexes within the golem's walk range of its start, the start
        // included, at full opacity.
        ai.ShowMov();
        int[] labelled = Enumerable.Range(0, 16).Where(h => Label(h).text == "Mov").ToArray();
        Assert.Contains(start, labelled);
        Assert.All(labelled, h => Assert.InRange(map.CalculateDistanceFromOrigin(start, h), 0, golem.abilityMove1.t_range));
        Assert.All(labelled, h => Assert.Equal(1f, Label(h).color.a));
        ai.ShowDmg();
        // ShowDmg is expected to write a number on every hex; int.Parse throws on any label that
        // is not one.
        Assert.All(Enumerable.Range(0, 16), h => Assert.True(int.Parse(Label(h).text) >= 0));
        ai.StopShow();

        Assert.False(GM.showHexNumbers);
        // StopShow puts each label back to its hex id at alpha 0 and turns showHexNumbers off.
        Assert.All(Enumerable.Range(0, 16), h => Assert.Equal((h.ToString(), 0f), (Label(h).text, Label(h).color.a)));
        Assert.Empty(Session.errors);
    }

    /// <summary>The hex a push from one hex sends the unit on the next to (the way on), or -1 off the board.</summary>
    internal static int Beyond(int from, int target)
    {
        // Reflects the mover's position through the target: to = target + (target − from). From
        // (0, 0) across (1, 0.5), it gives (2, 1).
        Vector3 to = 2 * Hex(target).transform.position - Hex(from).transform.position;
        // A tile counts when its centre is within 1 unit of that point. With none found, the
        // result is -1.
        hexScript hex = Object.FindObjectsOfType<hexScript>().FirstOrDefault(h => (h.transform.position - to).magnitude < 1f);
        return hex == null ? -1 : hex.hexId;
    }

    /// <summary>
    /// Team 0's IceGolem2 walks next to the enemy on a hex from which a push sends it onto a hex the
    /// test wants, then slams it (R, a push).
    /// </summary>
    internal static void PushEnemy(LevelManager lm, System.Func<int, bool> onto)
    {
        MapRenderer map = lm.GetComponent<MapRenderer>();
        MovePrimal pusher = Unit(lm, 0), golem = Unit(lm, 1);
        // The hex must be adjacent to the enemy, Plain and in walk range, and the predicate
        // decides on the Beyond result. It must handle -1 itself, as the push test does with
        // beyond >= 0. First throws when no hex fits.
        int dest = Enumerable.Range(0, map.gridSize * map.gridSize).First(h => map.IsAdjacent(h, golem.myHex) && Hex(h).type == "Plain"
            && map.CalculateDistanceFromOrigin(pusher.myHex, h) <= pusher.abilityMove1.t_range && onto(Beyond(h, golem.myHex)));
        Use("q", dest);
        // The push gets four seconds, one more than the default, to finish its slide.
        Use("r", golem.myHex, 4f);
    }

    [Fact]
    public void APushSlidesTheEnemyOneHexAway()
    {
        LevelManager lm = StartDuel(unit: "IceGolem2");
        MovePrimal golem = Unit(lm, 1);
        // The enemy first walks off its corner, so there is ground beyond it.
        Session.Key("<Keyboard>/space");
        Session.Run(2f);
        // The first Plain middle hex within the enemy's walk range is chosen. First throws when
        // none is in reach.
        int inside = Middle.First(h => Hex(h).type == "Plain" && lm.GetComponent<MapRenderer>().CalculateDistanceFromOrigin(golem.myHex, h) <= golem.abilityMove1.t_range);
        Session.Key("<Keyboard>/q");
        ClickHex(inside);
        Session.Run(3f);
        // This skip ends the enemy's turn, so team 0 acts next.
        Session.Key("<Keyboard>/space");
        Session.Run(2f);

        PushEnemy(lm, beyond => beyond >= 0 && Hex(beyond).type == "Plain");

        Assert.NotEqual(inside, golem.myHex);
        // The enemy is expected on the hex across from the pusher through its old hex, as Beyond
        // computes.
        Assert.Equal(Beyond(Unit(lm, 0).myHex, inside), golem.myHex);
        Assert.Equal("Taken", Hex(golem.myHex).type);
        Assert.Equal("Plain", Hex(inside).type);
        Assert.Contains(lm.primalsOnBoardList, p => p.team == 1);
        Assert.Equal(0, GM.numberOfPrimalsCalculating2);
        Assert.Empty(Session.errors);
    }

    /// <summary>
    /// The first fight of the tutorial run on a first play, before the team is placed: the tutorial
    /// primal against the run's two opening bots.
    /// </summary>
    internal static LevelManager StartTutorialFight() => StartFight(() =>
    {
        // firstTimePlaying is left as the launch sets it, and the tutorial test asserts that it is
        // true.
        GM.playingStory = true;
        GM.key_Data.aiPlaying = true;
        GM.key_Data.pathName = "tutorial";
        GM.key_Data.fightNumber = 0;
        GM.key_Data.lastEncounter = mapEncounter.combat;
        GM.key_Data.team = new List<primalToSpawn> { new primalToSpawn(0, "IceGolem", 60, true, false) };
        UseBoard(Plain);
        // Two bots make up team 1, both listed before the run's team and placed by the AI.
        GM.primalsToFetch = new List<primalToSpawn> { new primalToSpawn(1, "JoustingBot", 60, true, false), new primalToSpawn(1, "GunnerBot", 60, true, false) };
        GM.primalsToFetch.AddRange(GM.key_Data.team);
    });

    /// <summary>The tutorial steps on screen, e.g. "9".</summary>
    internal static string Steps(LevelManager lm) => string.Join(",", Enumerable.Range(0, lm.tutorials.Length).Where(i => lm.tutorials[i].activeSelf));

    /// <summary>Time passes until team 0 may move.</summary>
    internal static void WaitForTurn(LevelManager lm)
    {
        // Polls at most 40 times at half a second each (20 seconds). It stops once the unit at
        // listPointer is team 0's, the phase is the move phase, and cannotAlterACtion is false.
        // Reaching the limit returns silently, leaving the next assertions to fail.
        for (int i = 0; i < 40 && !(lm.primalsOnBoardList[lm.listPointer].team == 0 && GM.gamestate == "moveAction" && !GM.cannotAlterACtion); i++) Session.Run(0.5f);
    }

    [Fact]
    public void TheFirstTutorialFightLeadsThroughItsSteps()
    {
        LevelManager lm = StartTutorialFight();
        MapRenderer map = lm.GetComponent<MapRenderer>();
        Assert.True(GM.key_Data.firstTimePlaying);
        // Steps 0 and 1 advance only when acknowledged. Step 2 closes when team 0 is placed.
        Assert.Equal("0", Steps(lm));
        lm.TutorialOk(0);
        Assert.Equal("1", Steps(lm));
        lm.TutorialOk(1);
        Assert.Equal("2", Steps(lm));
        ClickHex(map.spawnHexes0[0]);
        Session.Run(2f);
        Assert.Equal("3", Steps(lm));
        // Steps 3, 4 and 5 are acknowledged in turn, which opens step 6.
        lm.TutorialOk(3);
        lm.TutorialOk(4);
        lm.TutorialOk(5);
        Assert.Equal("6", Steps(lm));
        // A bot moves first: the move closes step 6.
        WaitForTurn(lm);
        Assert.Equal("7", Steps(lm));
        lm.TutorialOk(7);
        Assert.Equal("8", Steps(lm));
        MovePrimal golem = Unit(lm, 0);

        // Step 8 asks for the fourth ability, Bulwark; the walk pays its mana, and its use closes step 9.
        Session.Key("<Keyboard>/r");
        Assert.Equal("9", Steps(lm));
        // Walks to the first Plain hex next to the golem, then uses R on the golem's own hex.
        Use("q", Enumerable.Range(0, 16).First(h => Hex(h).type == "Plain" && map.IsAdjacent(h, golem.myHex)));
        Use("r", golem.myHex);
        Assert.Equal("", Steps(lm));
        WaitForTurn(lm);
        Assert.Equal("10", Steps(lm));
        // Acknowledging step 10 goes straight to 12, so step 11 is never shown in this run.
        lm.TutorialOk(10);
        Assert.Equal("12", Steps(lm));
        // Each turn the golem walks next to a bot (the walk closes step 12) and hits it with Frost
        // Fist; once one bot is left, step 14 opens and the second ability closes it.
        for (int turn = 0; turn < 20 && Steps(lm) != "14"; turn++)
        {
            // The loop allows at most 20 turns. Each pass walks, punches the first team 1 unit,
            // and waits for team 0's next turn.
            WalkNextToEnemy(lm);
            Assert.Equal("", Steps(lm));
            Use("e", Unit(lm, 1).myHex);
            WaitForTurn(lm);
        }
        Assert.Equal("14", Steps(lm));
        Assert.Single(lm.primalsOnBoardList, p => p.team == 1);
        Assert.Contains(lm.primalsOnBoardList, p => p.team == 0);
        // Pressing W closes step 14 and shows the arrows, while seenToken stays false in this run.
        Session.Key("<Keyboard>/w");
        Assert.Equal("", Steps(lm));
        Assert.True(lm.arrows.activeSelf);
        Assert.False(GM.key_Data.seenToken);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void TheFirstTokenOfASaveOpensTheTokenTutorial()
    {
        LevelManager lm = StartStoryFight(null, new primalToSpawn(1, "IceGolem", 60, true, false));
        WalkNextToEnemy(lm);

        // Moth's Strike weakens: the save's first token.
        Use("e", Unit(lm, 1).myHex);
        Assert.Equal("22", Steps(lm));
        Assert.True(GM.tokensTutorialOn);
        // LearnTokens moves from step 22 to 23, and acknowledging 23 opens 24 with the Alt button
        // shown.
        lm.LearnTokens();
        Assert.Equal("23", Steps(lm));
        lm.TutorialOk(23);
        Assert.Equal("24", Steps(lm));
        Assert.True(lm.altButtonObj.activeSelf);
        // Alt closes step 24, turns the token tutorial off and records seenToken in the save.
        Session.Key("<Keyboard>/alt");

        Assert.Equal("", Steps(lm));
        Assert.False(GM.tokensTutorialOn);
        Assert.True(GM.key_Data.seenToken);
        Assert.Empty(Session.errors);
    }
}
