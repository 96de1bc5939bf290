/*
 * Tests of the battle rules, written with xUnit. Each test starts a fresh fight through a helper
 * imported from FightTests: a duel, a story fight, a versus match or the tutorial. It then moves
 * the fight on by using abilities, clicking hexes, skipping turns and running the session clock.
 * Last, it checks the LevelManager (turn pointer, tokens, mana, match end), the units' stats and
 * the global GM state. Most tests end by requiring Session.errors to be empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static FightTests;

/// <summary>
/// The rules the battle's jobs rest on: tokens at the turn's start and on hits, pushes, the run's
/// modifiers and the clock only in story fights, and the tutorial's order.
/// </summary>
public class FightRulesTests
{
    /// <summary>
    /// The enemy's stun token is expected to read -1 when the hit lands. Once the turn is back at
    /// list index 0, it should read 1, and the golem should still be on its hex.
    /// </summary>
    [Fact]
    public void AStunnedUnitLosesItsTurn()
    {
        LevelManager lm = StartDuel(unit: "CrystalFrog");
        MapRenderer map = lm.GetComponent<MapRenderer>();
        MovePrimal golem = Unit(lm, 1);
        int golemHex = golem.myHex;
        // The frog teleports two hexes from the enemy, out of its own shards' way.
        Use("q", Enumerable.Range(0, 16).First(h => Hex(h).type == "Plain" && map.CalculateDistanceFromOrigin(h, golemHex) == 2
            && map.CalculateDistanceFromOrigin(h, Unit(lm, 0).myHex) <= 3));

        Use("e", golemHex, 1f);
        Assert.Equal(-1, OnBoard(lm, 1).tokens[2]);
        Assert.True(golem.currenthp < golem.maxhp);
        // Three seconds let the stunned enemy's turn pass.
        Session.Run(3f);

        Assert.Equal(0, lm.listPointer);
        Assert.Equal(1, OnBoard(lm, 1).tokens[2]);
        Assert.Equal(golemHex, golem.myHex);
        Assert.Equal("moveAction", GM.gamestate);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void FireThatBurnsTheLastEnemyEndsTheMatch()
    {
        // The enemy starts at 7 health, so the fire set on it should finish it within the five
        // seconds run below.
        LevelManager lm = StartDuel(enemyHealth: 7, unit: "Moth2");

        SetEnemyOnFire(lm);
        Session.Run(5f);

        Assert.DoesNotContain(lm.primalsOnBoardList, p => p.team == 1);
        Assert.True(lm.matchEnding);
        Assert.True(lm.endPanelInside[0].activeSelf);
        Assert.False(GM.diedToFire);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void SpendingAllManaShieldsTheTeamAndEmpowersItsNextHit()
    {
        LevelManager lm = StartDuel(unit: "Moth2");
        MovePrimal moth = Unit(lm, 0), golem = Unit(lm, 1);
        WalkNextToEnemy(lm);

        // Hearth spends the one red mana of the flight: (1 + 1) x 2..3 shield, and empower.
        Use("r", moth.myHex);
        Assert.Equal(0, lm.player0Mana[0]);
        Assert.InRange(moth.shields, 4, 6);
        Assert.Equal(1, OnBoard(lm, 0).tokens[4]);
        Skip(1);
        Use("e", golem.myHex, 0.5f);

        // The empowered hit is expected to deal exactly the ability's top damage and to use up
        // token 4.
        Assert.Equal(golem.maxhp - moth.abilityAttack1.e_damageMax, golem.currenthp);
        Assert.Equal(0, OnBoard(lm, 0).tokens[4]);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void DevouringAnAllyTauntsUntilTheDevourersNextTurnInAStoryFight()
    {
        // The callback marks tokens as seen and switched on. It also puts a second team-0 golem at
        // index 1 of the spawn list, so that the golem can devour the Moth ally.
        LevelManager lm = StartStoryFight(null, () =>
        {
            GM.key_Data.seenToken = GM.key_Data.tokensOn = true;
            GM.primalsToFetch.Insert(1, new primalToSpawn(0, "IceGolem2", 60, true, false));
        }, new primalToSpawn(1, "IceGolem", 60, true, false));
        MapRenderer map = lm.GetComponent<MapRenderer>();
        MovePrimal golem = Named(lm, "IceGolem2");
        ClickHex(map.spawnHexes0.First(h => Hex(h).type == "Plain" && map.IsAdjacent(h, golem.myHex)));
        // This skips at most three turns, until it is IceGolem2's turn.
        for (int i = 0; i < 3 && lm.primalsOnBoardList[lm.listPointer].primalName != "IceGolem2"; i++)
        {
            Skip(1);
            WaitForTurn(lm);
        }

        Use("e", Named(lm, "Moth").myHex);

        primalOnBoard onBoard = lm.primalsOnBoardList.Single(p => p.primalName == "IceGolem2");
        Assert.DoesNotContain(lm.primalsOnBoardList, p => p.primalName == "Moth");
        Assert.Equal(1, onBoard.tokens[1]);
        Assert.Contains(golem.tokenHandler.tokenObjs, o => o.activeSelf);

        // The taunt ends when its holder's next turn starts, and its badge with it.
        for (int i = 0; i < 6 && (i == 0 || lm.primalsOnBoardList[lm.listPointer] != onBoard); i++) Skip(1);
        Assert.Equal(0, onBoard.tokens[1]);
        // Each token that is still set must still show its badge, and no other badge may show.
        Assert.Equal(onBoard.tokens.Count(t => t != 0), golem.tokenHandler.tokenObjs.Count(o => o.activeSelf));
        Assert.Empty(Session.errors);
    }

    [Theory]
    [InlineData(Plain, false)]
    [InlineData("3333311331133333", true)] // the middle is an island in a lake
    public void APushIntoWaterOrOffTheBoardKills(string board, bool intoWater)
    {
        // A board string has 16 characters, one per hex.
        LevelManager lm = StartDuel(board: board, unit: "IceGolem2");
        MapRenderer map = lm.GetComponent<MapRenderer>();
        if (!intoWater)
        {
            // Two steps reach no edge beside the enemy: the pusher closes in on a first turn.
            Use("q", Enumerable.Range(0, 16).First(h => Hex(h).type == "Plain" && map.CalculateDistanceFromOrigin(h, Unit(lm, 0).myHex) == 2
                && map.CalculateDistanceFromOrigin(h, Unit(lm, 1).myHex) == 2));
            Skip(2);
        }

        // The predicate accepts a push whose landing hex is water, or off the board, which is a
        // negative index.
        PushEnemy(lm, beyond => intoWater ? beyond >= 0 && Hex(beyond).type == "Water" : beyond < 0);

        Assert.DoesNotContain(lm.primalsOnBoardList, p => p.team == 1);
        Assert.True(lm.matchEnding);
        // The counter must come back to zero once the pushed unit has been removed.
        Assert.Equal(0, GM.numberOfPrimalsCalculating2);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void AVersusMatchLeavesTheRunsUpgradesOut()
    {
        LevelManager lm = StartFight(() =>
        {
            UseBoard(Plain);
            // This sets a run upgrade that the versus match is expected to ignore.
            GM.key_Data.upgrades[3 * 13 + 3] = true;
            GM.primalsToFetch = new List<primalToSpawn> { new primalToSpawn(0, "Moth", 0, true, false), new primalToSpawn(1, "IceGolem", 0, true, false) };
        });
        // Both sides place their unit by hand, team 0 first.
        ClickHex(lm.GetComponent<MapRenderer>().spawnHexes0[0]);
        Session.Run(1f);
        ClickHex(lm.GetComponent<MapRenderer>().spawnHexes1[0]);
        Session.Run(2f);

        ability punch = Unit(lm, 0).abilityAttack1;
        // The punch keeps its base damage range, 3 to 6.
        Assert.Equal((3, 6), (punch.e_damage, punch.e_damageMax));
    }

    [Fact]
    public void SpeedKeysDoNothingInAVersusMatch()
    {
        StartDuel();

        Session.Key("<Keyboard>/3");

        // Pressing the speed key leaves the game speed at 1.
        Assert.Equal(1f, GM.gameSpeed);
    }

    [Fact]
    public void AGenerationModifierTakesFromTheCostsOfItsColourButNeverPastZero()
    {
        LevelManager lm = StartStoryFight(null, () => GM.primalsToFetch.Add(new primalToSpawn(0, "Moth", 20, true, false)),
            new primalToSpawn(1, "IceGolem", 60, true, false));
        // Set on the modifiers as the inspector would, before the second unit's placement applies them.
        lm.GetComponent<BuffsManager>().manaGenerateDiff[3] = 1;
        MapRenderer map = lm.GetComponent<MapRenderer>();
        // The Moth goes on the first spawn hex that no unit is standing on.
        ClickHex(map.spawnHexes0.First(h => lm.primalsOnBoardList.All(p => p.primalObj.GetComponent<MovePrimal>().myHex != h)));
        Session.Run(2f);

        MovePrimal moth = Unit(lm, 0);
        Assert.Equal((-1, 1, 0), (moth.abilityMove1.mana_value, moth.abilityMove2.mana_value, moth.abilityAttack2.mana_value));
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void TheStoryClockStandsStillOnTheEnemysTurnAndGivesTimeBackOnTheNext()
    {
        LevelManager lm = StartStoryFight(null, () => GM.key_Data.overload[12] = 1, new primalToSpawn(1, "IceGolem", 60, true, false));
        Session.Key("<Keyboard>/space");

        var enemyTurn = new List<float>();
        // This steps 0.02-second frames, at most 500 of them (ten seconds). It records the clock
        // on every frame of the enemy's turn and stops on the first frame after that turn ends.
        for (int frame = 0; frame < 500 && (enemyTurn.Count == 0 || lm.listPointer == 1); frame++)
        {
            Engine.Step(0.02f);
            if (lm.listPointer == 1) enemyTurn.Add(GM.key_Data.timer);
        }

        Assert.True(enemyTurn.Count > 10);
        // Every sample is the same value, so the clock stood still through the whole enemy turn.
        Assert.Single(enemyTurn.Distinct());
        Assert.Equal(0, lm.listPointer);
        // The clock is expected to stand 4.9 to 5 seconds above its frozen value.
        Assert.InRange(GM.key_Data.timer, enemyTurn[0] + 4.9f, enemyTurn[0] + 5f);
    }

    [Fact]
    public void ATutorialStepThatIsNotShownCannotBeConfirmed()
    {
        LevelManager lm = StartTutorialFight();

        // This confirms step 1 while only step 0 is showing.
        lm.TutorialOk(1);

        Assert.True(lm.tutorials[0].activeSelf);
        Assert.False(lm.tutorials[1].activeSelf);
        Assert.False(lm.tutorials[2].activeSelf);
    }
}
