/*
 * Drives the computer-controlled side of a hex-grid battle. It builds a per-hex picture of the
 * board, scores hexes, and then either gives its choice to LevelManager through SwapTarget1 and
 * Clicked or skips. UpdateAIMapUnderstanding runs first as a coroutine. It copies tile types into
 * ai_allHexTypes and isIce, sums the damage team-0 primals could deal on each hex, and records
 * where the acting primal can move and how much it could deal from each spot. It then starts
 * WaitForDecision1, which calls MakeDecision1 to pick a move. MakeDecision2, called separately,
 * picks an attack and reads state the earlier steps left in shared fields, so these methods must
 * run in that order on one component.
 */
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.Events;
using System;

/// <summary>
/// Team 1 is the side this component plays. Its mana comes from player1Mana, and its acting primal
/// gets the movement and damage-dealt passes. Team-0 primals are scored as targets and as sources
/// of incoming damage.
/// </summary>
public class AI : MonoBehaviour
{
    /// <summary>
    /// Fixed hex ids covered by the AX_Mechataur boss's left swipe, right swipe and barrage.
    /// MakeDecision1 counts team-0 primals standing on each set, and MakeDecision2 compares the two
    /// swipe counts it leaves behind. Hex 65 is in both swipe sets, so a primal there counts toward
    /// both sides.
    /// </summary>
    private int[] mechataurSwipehexesL = new int[7] {52, 53, 54, 62, 63, 64, 65};
    private int[] mechataurSwipehexesR = new int[7] {55, 56, 57, 65, 66, 67, 68};
    private int[] mechataurBarragehexes = new int[18] {73, 74, 76, 77, 82, 83, 84, 85, 86, 87, 88, 91, 92, 93, 94, 95, 96, 97};
    /// <summary>
    /// Makes the first AD_CatusT turn pick ability slot 3 without looking at the board.
    /// MakeDecision1 clears it on that turn, and nothing in this class sets it back to true.
    /// </summary>
    private bool firstRoundCatus = true;

    /// <summary>
    /// Scales how much MapProximityValues penalises each hex of distance from the preferred attack
    /// range. UpdateAIMapUnderstanding multiplies it by 5, and aggression by 2, when the AI has
    /// been skipping too often. This class never lowers either value again, so repeated boosts
    /// compound.
    /// </summary>
    public int proximityValueMultiplier;
    /// <summary>
    /// Weight on damage the primal can deal. It scales damageToBeDealt in MapProximityValues and
    /// most attack scores in MakeDecision2 and LineDamage.
    /// </summary>
    public float aggression;
    /// <summary>
    /// Factor applied to damage or shields aimed at block hexes rather than primals. It makes
    /// clearing or reinforcing blocks worth a fraction (or a multiple) of hitting a primal.
    /// </summary>
    public float blockValue;
    /// <summary>
    /// Weight for a hit that exceeds the target's hp plus shields. The board pass truncates it with
    /// an int cast before multiplying, so 1.9 acts as 1 there, while MakeDecision2 multiplies by
    /// the full float.
    /// </summary>
    public float killMultiplier;
    /// <summary>
    /// Score per mana crystal in the move-2 spell evaluations of MakeDecision1 (Buff, conversion
    /// spells, bushToMana).
    /// </summary>
    public float manaGenValue;
    /// <summary>
    /// Extra damage credited when a push would send the target off the board, onto water or onto an
    /// empty hex. It is added once to the attack's damage, not multiplied.
    /// </summary>
    public int fallRisk;
    /// <summary>
    /// Weight for the terrain and blockade spells in MakeDecision1. It multiplies reach gaps and
    /// distances there, so larger values make those spells outscore plain movement more easily.
    /// </summary>
    public float freezeValue;
    /// <summary>
    /// Weight of the reach gap when scoring hex-creating ("create") spells.
    /// </summary>
    public float buildValue;

    /// <summary>
    /// Bonus per FromIce attack ability, added in MakeDecision1 to every ice hex's value before the
    /// movement target is chosen. With two such abilities and standingOnIce 5, each ice hex gains
    /// 10.
    /// </summary>
    public int standingOnIce;
    /// <summary>
    /// Fraction of expected incoming damage that MapProximityValues ignores. 0 counts all of it and
    /// 1 counts none.
    /// </summary>
    public float ignoreDamagePercentRisk;

    /// <summary>
    /// All four lists are indexed by hex id, which runs row by row from 0 to gridSize*gridSize-1,
    /// so id = row*mapSize + column. ai_hexes holds the combined result of every pass;
    /// ai_mono_hexes is the scratch copy for the one primal being analysed.
    /// </summary>
    public List<Ai_hex> ai_hexes;
    public List<bool> isIce;
    public List<Ai_hex> ai_mono_hexes;
    public List<hexType> ai_allHexTypes;

    LevelManager levelManager;
    MapRenderer mapRenderer;

    /// <summary>
    /// dmgOptimumRange0 is the mean attack reach of the team-0 primals; dmgOptimumRange1 is the
    /// reach of the primal about to act. Both come from CalculateMediumRange, and their difference
    /// drives the terrain, blockade and shield-on-block scores.
    /// </summary>
    float dmgOptimumRange0;
    float dmgOptimumRange1;

    int len;
    hexScript hexScriptRef;

    int numberOfEnemies;
    int numberOfAllies;

    /// <summary>
    /// Shared loop indices rather than locals. AverageDistanceToAll overwrites counter1 and dist,
    /// and the DistanceToClosest helpers overwrite dist, so a loop that calls a helper must not
    /// rely on counter1 or dist surviving the call.
    /// </summary>
    int counter;
    int counter1;

    int proposedMove;
    int proposedMoveVal;
    bool elevated;
    int closestPrimal;
    int proximityValue;
    int dmgOptimumRange1Int;
    int maxRange;
    int damageSum;
    int damageRangeSum;

    /// <summary>
    /// skipCounter counts skipped turns and primalCounter counts analysed team-1 turns. Together
    /// they trigger the aggression boost in UpdateAIMapUnderstanding.
    /// </summary>
    int skipCounter;
    int primalCounter;

    /// <summary>
    /// Set by MakeDecision1 and read at the top of MakeDecision2 before being refreshed there.
    /// MakeDecision2's boss checks therefore assume MakeDecision1 ran for the same primal.
    /// </summary>
    MovePrimal myPrimal;

    bool useAbility2;
    int valueCompare;
    int shieldOverride;

    /// <summary>
    /// Scratch state for LineDamage: the direction being followed, the last hex added to the line,
    /// and the hexes collected so far.
    /// </summary>
    int refrenceX;
    int refrenceY;
    int lastCheckedId;
    bool idAdded;

    List<int> hexChildren;
    int LineCalcResult;

    bool overrideTaken;


    /// <summary>
    /// Indexed by mana type (five types). manaUsage totals the positive costs of all team-1
    /// abilities, and manaGen adds 2 per team-1 primal for its abilityMove1 type. netMana =
    /// player1Mana - manaUsage, so a negative entry means the side holds less of that type than its
    /// abilities could spend.
    /// </summary>
    int[] manaUsage;
    int[] netMana;
    int[] manaGen;
    int nrOfManaCrystals;
    int nrOfWastedManaCrystals;
    int nrOfManaCrystalsCompare;

    int proposedMoveSpell;

    /// <summary>
    /// Push step from CalculateDir and the grid position derived from it when working out where a
    /// pushed primal lands.
    /// </summary>
    int pushXmov;
    int pushYmov;
    int x;
    int y;
    int xDif;
    int positionOfPushed;
    /// <summary>
    /// Side length of the square grid, set in TurnAIOn. Every row/column split of a hex id divides
    /// by it.
    /// </summary>
    int mapSize;
    int orderCounter;
    /// <summary>
    /// Turn offset of each primal relative to the acting one, parallel to primalsOnBoardList. Entry
    /// k is k - listPointer - 1, so with listPointer 2 the list reads -3, -2, -1, 0, 1, and the
    /// primal right after the acting one gets 0.
    /// </summary>
    List<int> order;
    /// <summary>
    /// Team-1 pushers minus team-0 pushers, from HowManyPushers. It adds to the reach gap in the
    /// FreezeLake and create scores.
    /// </summary>
    int netPushers;
    int pushers0;
    int pushers1;

    int dist;
    int nrOfNonIcehexes;
    int nrOfIceAbilities;

    /// <summary>
    /// Pattern counts for AX_Mechataur. They are set in MakeDecision1 and compared again in
    /// MakeDecision2.
    /// </summary>
    int numberOfPrimalinSwipeL;
    int numberOfPrimalinSwipeR;
    int numberOfPrimalinBarrage;
    int mechataurTarget;

    /// <summary>
    /// Reused for the AD_CatusT shuffle hexes and the AE_CatusH wind hexes, copied from GM each
    /// turn.
    /// </summary>
    List<int> catusShuffle;
    int nrOfShuffled;
    int nrOfTauntInRange;
    int nrOfTauntOutsideRange;

    int nrOfBushes;

    /// <summary>
    /// Set during the acting primal's attack passes. It stays true when no non-block target is in
    /// reach from any move-reachable hex, and also when attack 1 is unaffordable and attack 2 finds
    /// none. MakeDecision2 then scores block targets as half damage instead of subtracting enemy
    /// distance.
    /// </summary>
    bool stranded;

    /// <summary>
    /// Movement range modifier read from token slot 3 of the primal being analysed.
    /// CalculateSinglePrimalInfluence resets it to 0 when it would take a move's range to 0 or
    /// below.
    /// </summary>
    int speedTokenMovMod;
    /// <summary>
    /// Must run before any other method. It fetches LevelManager and MapRenderer from the same
    /// GameObject and fills the per-hex lists with gridSize squared entries. ai_allHexTypes and
    /// isIce are appended to rather than recreated, so they must already exist and be empty for
    /// their indices to match hex ids; a second call would leave them twice as long.
    /// </summary>
    public void TurnAIOn(int gridSize)
    {
        levelManager = GetComponent<LevelManager>();
        mapRenderer = GetComponent<MapRenderer>();

        ai_hexes = new List<Ai_hex>();
        ai_mono_hexes = new List<Ai_hex>();
        for (int h = 0; h < gridSize * gridSize; h++)
        {
            ai_hexes.Add(new Ai_hex(-9999, 0, 0, false, false, false, false, false, false));
            ai_mono_hexes.Add(new Ai_hex(-9999, 0, 0, false, false, false, false, false, false));
            ai_allHexTypes.Add(hexType.empty);
            isIce.Add(false);
        }
        mapSize = gridSize;
    }

    /// <summary>
    /// Coroutine that rebuilds ai_hexes for the primal at levelManager.listPointer and ends by
    /// starting WaitForDecision1. It yields between primals so the per-hex loops spread over
    /// several frames. Yielding the nested CalculateSinglePrimalInfluence waits for that pass to
    /// finish before the next line runs. It stops without a decision when no team-0 primal is on
    /// the board or the match is ending.
    /// </summary>
    public IEnumerator UpdateAIMapUnderstanding()
    {
        // Per-turn accumulators are recreated here so each call starts from zero.
        manaUsage = new int[5];
        netMana = new int[5];
        manaGen = new int[5];
        order = new List<int>();

        dmgOptimumRange0 = 0;

        counter = 0;
        orderCounter = 0;
        numberOfEnemies = 0;
        numberOfAllies = 0;
        // One pass over the list does three things: it sums team-0 reach for the average, tallies
        // team-1 mana generation and ability costs, and fills order in list order.
        foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
        {
            if (pob.team == 0)
            {
                counter++;
                numberOfEnemies++;
                dmgOptimumRange0 += CalculateMediumRange(pob.primalObj.GetComponent<MovePrimal>());
            }
            else if (pob.team == 1)
            {
                numberOfAllies++;
                // Each team-1 primal counts as generating 2 of the mana type of its first move
                // ability.
                manaGen[pob.primalObj.GetComponent<MovePrimal>().abilityMove1.mana_type] += 2;
                // Only positive costs are counted, so abilities with zero or negative mana_value
                // do not reduce netMana.
                if (pob.primalObj.GetComponent<MovePrimal>().abilityMove1.mana_value > 0)
                {
                    manaUsage[pob.primalObj.GetComponent<MovePrimal>().abilityMove1.mana_type] += pob.primalObj.GetComponent<MovePrimal>().abilityMove1.mana_value;
                }
                if (pob.primalObj.GetComponent<MovePrimal>().abilityMove2.mana_value > 0)
                {
                    manaUsage[pob.primalObj.GetComponent<MovePrimal>().abilityMove2.mana_type] += pob.primalObj.GetComponent<MovePrimal>().abilityMove2.mana_value;
                }
                if (pob.primalObj.GetComponent<MovePrimal>().abilityAttack1.mana_value > 0)
                {
                    manaUsage[pob.primalObj.GetComponent<MovePrimal>().abilityAttack1.mana_type] += pob.primalObj.GetComponent<MovePrimal>().abilityAttack1.mana_value;
                }
                if (pob.primalObj.GetComponent<MovePrimal>().abilityAttack2.mana_value > 0)
                {
                    manaUsage[pob.primalObj.GetComponent<MovePrimal>().abilityAttack2.mana_type] += pob.primalObj.GetComponent<MovePrimal>().abilityAttack2.mana_value;
                }
            }
            // Offsets are relative to the acting primal: index listPointer gets -1 and the next
            // index gets 0.
            order.Add(orderCounter - levelManager.listPointer - 1);
            orderCounter++;
        }

        // Besides ending the turn early, this guarantees counter is at least 1 for the average
        // taken below.
        if (numberOfEnemies == 0 || levelManager.matchEnding == true)
        {
            yield break;
        }

        // HowManyPushers starts the team-1 count at 1. With no pushers anywhere the result is 1,
        // and with one pusher per side it is 2 - 1 = 1.
        netPushers = HowManyPushers(); //Negative if player pushes, positive if enemy pushes

        // Boost rule: with 3 allies, primalCounter 2 and skipCounter 4, 4 >= 3.2 and 2 > 1.5, so
        // aggression doubles, the proximity multiplier grows fivefold and both counters reset.
        // Without enough skips, the counters reset once primalCounter reaches the ally count.
        if (skipCounter >= 1.6 * primalCounter && primalCounter > 0.5 * numberOfAllies)
        {
            aggression *= 2;
            proximityValueMultiplier *= 5;
            skipCounter = 0;
            primalCounter = 0;
        }
        else if(primalCounter >= numberOfAllies)
        {
            skipCounter = 0;
            primalCounter = 0;
        }
        // Counts this analysed turn. The comparison above uses the value from before this turn.
        primalCounter++;

        for (int i = 0; i < 5; i++)
        {
            // Surplus or deficit per mana type after every team-1 ability's cost.
            netMana[i] = levelManager.player1Mana[i] - manaUsage[i];
        }

        // Mean reach of all team-0 primals.
        dmgOptimumRange0 /= counter;
        // Reach of the primal about to act.
        dmgOptimumRange1 = CalculateMediumRange(levelManager.primalsOnBoardList[levelManager.listPointer].primalObj.GetComponent<MovePrimal>());


        //Write everything down
        foreach (Transform child in mapRenderer.gridParent)
        {
            // Tile strings map to hexType. A Plain tile inside an active boss's overridden set is
            // recorded as empty, so reach and target checks treat it as unusable. Only Plain tiles
            // keep their ice flag here. A tile whose type string matches none of these branches
            // keeps its previous entry.
            hexScriptRef = child.GetComponent<hexScript>();
            if (hexScriptRef.type == "Plain")
            {
                // The boss override sets are checked in a fixed order, and the first matching set
                // decides. Each set only applies while GM reports that boss on the field.
                if(GM.mechataurOnField && GM.mechataurOverrodeHexes.Contains(hexScriptRef.hexId))
                {
                    ai_allHexTypes[hexScriptRef.hexId] = hexType.empty;
                    isIce[hexScriptRef.hexId] = false;
                }
                else if (GM.hortensiusOnField && GM.hortensiusOverrodeHexes.Contains(hexScriptRef.hexId))
                {
                    ai_allHexTypes[hexScriptRef.hexId] = hexType.empty;
                    isIce[hexScriptRef.hexId] = false;
                }
                else if (GM.inferiaOnField && GM.inferiaOverrodeHexes.Contains(hexScriptRef.hexId))
                {
                    ai_allHexTypes[hexScriptRef.hexId] = hexType.empty;
                    isIce[hexScriptRef.hexId] = false;
                }
                else if (GM.absOnField && GM.absOverrodeHexes.Contains(hexScriptRef.hexId))
                {
                    ai_allHexTypes[hexScriptRef.hexId] = hexType.empty;
                    isIce[hexScriptRef.hexId] = false;
                }
                else if (GM.catusOnField && GM.catusOverrodeHexes.Contains(hexScriptRef.hexId))
                {
                    ai_allHexTypes[hexScriptRef.hexId] = hexType.empty;
                    isIce[hexScriptRef.hexId] = false;
                }
                else if (GM.maestitiaOnField && GM.maestitiaOverrodeHexes.Contains(hexScriptRef.hexId))
                {
                    ai_allHexTypes[hexScriptRef.hexId] = hexType.empty;
                    isIce[hexScriptRef.hexId] = false;
                }
                else
                {
                    ai_allHexTypes[hexScriptRef.hexId] = hexType.plain;
                    if (hexScriptRef.isIce == true)
                    {
                        isIce[hexScriptRef.hexId] = true;
                    }
                    else
                    {
                        isIce[hexScriptRef.hexId] = false;
                    }
                }
            }
            else if (hexScriptRef.type == "Rock")
            {
                ai_allHexTypes[hexScriptRef.hexId] = hexType.highground;
                isIce[hexScriptRef.hexId] = false;
            }
            else if (hexScriptRef.type == "Water")
            {
                ai_allHexTypes[hexScriptRef.hexId] = hexType.water;
                isIce[hexScriptRef.hexId] = false;
            }
            else if (hexScriptRef.type == "Stone")
            {
                ai_allHexTypes[hexScriptRef.hexId] = hexType.stone;
                isIce[hexScriptRef.hexId] = false;
            }
            else if (hexScriptRef.type == "Taken")
            {
                ai_allHexTypes[hexScriptRef.hexId] = hexType.primal;
                isIce[hexScriptRef.hexId] = false;
            }
            else if (hexScriptRef.type == "Block")
            {
                ai_allHexTypes[hexScriptRef.hexId] = hexType.block;
                isIce[hexScriptRef.hexId] = false;
            }
            else if (hexScriptRef.type == "Empty")
            {
                ai_allHexTypes[hexScriptRef.hexId] = hexType.empty;
                isIce[hexScriptRef.hexId] = false;
            }
        }

        //Renew the Ai_hexes!
        len = ai_hexes.Count;
        // Drops the previous turn's combined data. Every pass below merges into these fresh
        // entries.
        ai_hexes.Clear();
        for (int h = 0; h < len; h++)
        {
            ai_hexes.Add(new Ai_hex(-9999, 0, 0, false, false, false, false, false, false));
        }




        // Team-1 hexes are set back to bare ground in both mapRenderer.blockArray and
        // ai_allHexTypes, so the team-0 reach and attack passes treat them as open. GiveRedsBack
        // restores them after the loop; anything reading blockArray between the two calls sees
        // team-1 primals missing.
        TakeRedsAway();
        orderCounter = 0;
        // Only team-0 primals are analysed in this loop. Each pass adds its damage into
        // ai_hexes.damageToBeReceived. The end-of-frame yield after every primal, analysed or not,
        // paces the loop.
        foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
        {
            TakePrimalsAway(orderCounter);
            if (pob.team == 0)
            {
                // Token slot 3 of this primal adjusts its move range for this pass only; the next
                // pass reads its own primal's slot.
                speedTokenMovMod = pob.tokens[3];
                yield return CalculateSinglePrimalInfluence(pob.primalObj.GetComponent<MovePrimal>(), true);
            }
            // Restores this primal's hex before the next primal is analysed, so each pass sees the
            // others where they stand.
            GivePrimalsBack(orderCounter);
            orderCounter++;
            yield return new WaitForEndOfFrame();
        }
        // Must follow the team-0 loop. The acting primal's pass below needs team-1 hexes occupied
        // again so its own allies block its movement.
        GiveRedsBack();

        //And calculate for the primal that is about to move
        TakePrimalsAway(levelManager.listPointer);
        // The acting primal is analysed last with enemy false. Its pass writes the movement flags
        // and damageToBeDealt that remain in ai_hexes.
        speedTokenMovMod = levelManager.primalsOnBoardList[levelManager.listPointer].tokens[3];
        yield return CalculateSinglePrimalInfluence(levelManager.primalsOnBoardList[levelManager.listPointer].primalObj.GetComponent<MovePrimal>(), false);
        GivePrimalsBack(levelManager.listPointer);

        // Runs only after every pass, because it needs the summed damageToBeReceived and the
        // acting primal's reachableByMovMe flags.
        MapProximityValues(levelManager.primalsOnBoardList[levelManager.listPointer].primalObj.GetComponent<MovePrimal>());

        // Started as a separate coroutine, so this coroutine ends here while the decision follows
        // after a short delay.
        StartCoroutine(WaitForDecision1());
        //Each decision is determined by the hex with the most damage + proximity value
        //The proximity value is calculated by the distance from the target minus the optimum attack range, in abs value
    }

    //Take all reds away
    public void TakeRedsAway()
    {
        // orderCounter indexes the list alongside the foreach. An elevated primal's hex becomes
        // highground and any other becomes plain, the reverse of what GiveRedsBack writes
        // (primal_h or primal).
        orderCounter = 0;
        foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
        {
            if (pob.team == 1)
            {
                if (levelManager.primalsOnBoardList[orderCounter].primalObj.GetComponent<MovePrimal>().elevated == true)
                {
                    mapRenderer.blockArray[levelManager.primalsOnBoardList[orderCounter].primalObj.GetComponent<MovePrimal>().myHex] = (hexType.highground);
                    ai_allHexTypes[levelManager.primalsOnBoardList[orderCounter].primalObj.GetComponent<MovePrimal>().myHex] = (hexType.highground);
                }
                else
                {
                    mapRenderer.blockArray[levelManager.primalsOnBoardList[orderCounter].primalObj.GetComponent<MovePrimal>().myHex] = (hexType.plain);
                    ai_allHexTypes[levelManager.primalsOnBoardList[orderCounter].primalObj.GetComponent<MovePrimal>().myHex] = (hexType.plain);
                }
            }
            orderCounter++;
        }
    }
    /// <summary>
    /// Restores team-1 hexes to primal_h when the primal is elevated and primal otherwise, in both
    /// blockArray and ai_allHexTypes. It must follow TakeRedsAway so the board ends as it started.
    /// </summary>
    public void GiveRedsBack()
    {
        orderCounter = 0;
        foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
        {
            if (pob.team == 1)
            {
                if (levelManager.primalsOnBoardList[orderCounter].primalObj.GetComponent<MovePrimal>().elevated == true)
                {
                    mapRenderer.blockArray[levelManager.primalsOnBoardList[orderCounter].primalObj.GetComponent<MovePrimal>().myHex] = (hexType.primal_h);
                    ai_allHexTypes[levelManager.primalsOnBoardList[orderCounter].primalObj.GetComponent<MovePrimal>().myHex] = (hexType.primal_h);
                }
                else
                {
                    mapRenderer.blockArray[levelManager.primalsOnBoardList[orderCounter].primalObj.GetComponent<MovePrimal>().myHex] = (hexType.primal);
                    ai_allHexTypes[levelManager.primalsOnBoardList[orderCounter].primalObj.GetComponent<MovePrimal>().myHex] = (hexType.primal);
                }
            }
            orderCounter++;
        }
    }
    //Take all primals away
    private void TakePrimalsAway(int which)
    {
        // The loop variable only gates the write. The hex of primal `which` is rewritten once for
        // each order entry between 0 and order[which]. With listPointer 2 and five primals, order
        // is -3, -2, -1, 0, 1, so which 4 rewrites its hex twice, which 3 once, and which 0 to 2
        // not at all. Only primals after the acting one in list order are affected.
        foreach (int i in order)
        {
            if (i <= order[which] && i >= 0)
            {
                if (levelManager.primalsOnBoardList[which].primalObj.GetComponent<MovePrimal>().elevated == true)
                {
                    mapRenderer.blockArray[levelManager.primalsOnBoardList[which].primalObj.GetComponent<MovePrimal>().myHex] = (hexType.plain);
                    ai_allHexTypes[levelManager.primalsOnBoardList[which].primalObj.GetComponent<MovePrimal>().myHex] = (hexType.plain);
                }
                else
                {
                    mapRenderer.blockArray[levelManager.primalsOnBoardList[which].primalObj.GetComponent<MovePrimal>().myHex] = (hexType.highground);
                    ai_allHexTypes[levelManager.primalsOnBoardList[which].primalObj.GetComponent<MovePrimal>().myHex] = (hexType.highground);
                }
            }
        }
    }

    /// <summary>
    /// Counterpart of TakePrimalsAway with the same gating by order. It writes primal_h for an
    /// elevated primal and primal otherwise, so only primals after the acting one get their hex
    /// rewritten.
    /// </summary>
    private void GivePrimalsBack(int which)
    {
        foreach(int i in order)
        {
            if (i <= order[which] && i >= 0)
            {
                if (levelManager.primalsOnBoardList[which].primalObj.GetComponent<MovePrimal>().elevated == true)
                {
                    mapRenderer.blockArray[levelManager.primalsOnBoardList[which].primalObj.GetComponent<MovePrimal>().myHex] = (hexType.primal_h);
                    ai_allHexTypes[levelManager.primalsOnBoardList[which].primalObj.GetComponent<MovePrimal>().myHex] = (hexType.primal_h);
                }
                else
                {
                    mapRenderer.blockArray[levelManager.primalsOnBoardList[which].primalObj.GetComponent<MovePrimal>().myHex] = (hexType.primal);
                    ai_allHexTypes[levelManager.primalsOnBoardList[which].primalObj.GetComponent<MovePrimal>().myHex] = (hexType.primal);
                }
            }
        }
    }

    /// <summary>
    /// Analyses one primal on a fresh ai_mono_hexes and merges the result into ai_hexes. With enemy
    /// true it marks reachableByMov and raises damageToBeReceived on each target hex to the
    /// strongest affordable attack, paid from player0Mana. With enemy false it marks
    /// reachableByMovMe (plus Me1 or Me2 per move ability) and credits damageToBeDealt to origin
    /// hexes, paid from player1Mana. Attack origins are only hexes the move passes flagged.
    /// </summary>
    IEnumerator CalculateSinglePrimalInfluence(MovePrimal primal, bool enemy)
    {
        ai_mono_hexes.Clear();
        for (int h = 0; h < ai_hexes.Count; h++) ai_mono_hexes.Add(new Ai_hex(-9999, 0, 0, false, false, false, false, false, false));
        yield return new WaitForEndOfFrame();


        if (enemy)
        {
            //Analyse move 1
            if (primal.abilityMove1.e_isMove && levelManager.player0Mana[primal.abilityMove1.mana_type] >= primal.abilityMove1.mana_value)
            {
                // Range 1 with a modifier of -2 would give -1, so the modifier drops to 0 and the
                // move keeps range 1. The field stays changed, so the move-2 check below sees the
                // reset value.
                if (primal.abilityMove1.t_range + speedTokenMovMod <= 0) speedTokenMovMod = 0;
                counter = 0;
                foreach (Ai_hex hex in ai_mono_hexes)
                {
                    // Walking moves ask MapRenderer.CanReach for a path over highground when the
                    // primal is elevated and over plain otherwise. Other moves only need the hex
                    // distance within range and a landing hex that IsTargetValid accepts with
                    // origin true.
                    if (primal.abilityMove1.e_isWalk)
                    {
                        if (primal.elevated)
                        {
                            if (mapRenderer.CanReach(primal.myHex, counter, hexType.highground, primal.abilityMove1.t_range + speedTokenMovMod))
                            {
                                hex.reachableByMov = true;
                            }
                        }
                        else if (mapRenderer.CanReach(primal.myHex, counter, hexType.plain, primal.abilityMove1.t_range + speedTokenMovMod))
                        {
                            hex.reachableByMov = true;
                        }
                    }
                    else if (mapRenderer.CalculateDistanceFromOrigin(counter, primal.myHex) <= primal.abilityMove1.t_range + speedTokenMovMod && IsTargetValid(primal.abilityMove1, counter, enemy, false, true))
                    {
                        hex.reachableByMov = true;
                    }
                    counter++;
                }
            }
            yield return new WaitForEndOfFrame();

            //After movement, try every attack option
            //Analyse move 2
            if (primal.abilityMove2.e_isMove && levelManager.player0Mana[primal.abilityMove2.mana_type] >= primal.abilityMove2.mana_value)
            {
                if (primal.abilityMove2.t_range + speedTokenMovMod <= 0) speedTokenMovMod = 0;
                counter = 0;
                foreach (Ai_hex hex in ai_mono_hexes)
                {
                    if (primal.abilityMove2.e_isWalk)
                    {
                        if (primal.elevated)
                        {
                            if (mapRenderer.CanReach(primal.myHex, counter, hexType.highground, primal.abilityMove2.t_range + speedTokenMovMod))
                            {
                                hex.reachableByMov = true;
                            }
                        }
                        else if (mapRenderer.CanReach(primal.myHex, counter, hexType.plain, primal.abilityMove2.t_range + speedTokenMovMod))
                        {
                            hex.reachableByMov = true;
                        }
                    }
                    else if (mapRenderer.CalculateDistanceFromOrigin(counter, primal.myHex) <= primal.abilityMove2.t_range + speedTokenMovMod && IsTargetValid(primal.abilityMove2, counter, enemy, false, true))
                    {
                        hex.reachableByMov = true;
                    }
                    counter++;
                }
            }
            yield return new WaitForEndOfFrame();

            //Analyse attack 1
            if (primal.abilityAttack1.e_damage > 0 && levelManager.player0Mana[primal.abilityAttack1.mana_type] >= primal.abilityAttack1.mana_value)
            {
                // counter is the target hex and counter1 the hex the primal attacks from. A target
                // counts when any move-reachable origin lies within t_range + t_size. The stored
                // value is a maximum, not a sum, so several origins reaching one target do not
                // stack within one primal.
                counter = 0;
                foreach (Ai_hex hex in ai_mono_hexes)
                {
                    counter1 = 0;
                    foreach (Ai_hex hex2 in ai_mono_hexes)
                    {
                        if (hex2.reachableByMov && mapRenderer.CalculateDistanceFromOrigin(counter1, counter) <= primal.abilityAttack1.t_range + primal.abilityAttack1.t_size && IsTargetValid(primal.abilityAttack1, counter, enemy, true, true))
                        {
                            if (hex.damageToBeReceived < primal.abilityAttack1.e_damage)
                            {
                                hex.damageToBeReceived = primal.abilityAttack1.e_damage;
                            }

                            //CALCULATE FALL
                            if (primal.abilityAttack1.e_isPush)
                            {
                                // CalculateDir sets finX and finY to the step from origin to
                                // target, and the landing hex is one step further the same way.
                                // Rows are offset, so a diagonal step shifts the column only on
                                // even rows going left or odd rows going right. With mapSize 10,
                                // target 34 (row 3, column 4) and step (1, 1): xDif is 1 and the
                                // landing hex is (3-1)*10 + 4 + 1 = 25.
                                levelManager.CalculateDir(counter1, counter);
                                pushXmov = levelManager.finX;
                                pushYmov = levelManager.finY;

                                y = counter / mapSize;
                                x = counter % mapSize;
                                xDif = 0;
                                if (pushYmov == 0)
                                {
                                    xDif = pushXmov;
                                }
                                else
                                {
                                    if (y % 2 == 0 && pushXmov < 0)
                                    {
                                        xDif = pushXmov;
                                    }
                                    if (y % 2 != 0 && pushXmov > 0)
                                    {
                                        xDif = pushXmov;
                                    }
                                }
                                positionOfPushed = ((y - pushYmov) * mapSize) + x + xDif;

                                // A landing index outside the list, or a step past column 0 or
                                // mapSize-1, counts as a fall, as does landing on water or an
                                // empty hex. The target hex then expects at least the attack's
                                // damage plus fallRisk.
                                if (positionOfPushed + 1 >= ai_allHexTypes.Count || positionOfPushed < 0 || ((x == mapSize - 1 && pushXmov > 0) || (x == 0 && pushXmov < 0)))
                                {
                                    if (hex.damageToBeReceived < primal.abilityAttack1.e_damage + fallRisk)
                                    {
                                        hex.damageToBeReceived = primal.abilityAttack1.e_damage + fallRisk;
                                    }
                                }
                                else
                                {
                                    if (ai_allHexTypes[positionOfPushed] == hexType.water || ai_allHexTypes[positionOfPushed] == hexType.empty)
                                    {
                                        if (hex.damageToBeReceived < primal.abilityAttack1.e_damage + fallRisk)
                                        {
                                            hex.damageToBeReceived = primal.abilityAttack1.e_damage + fallRisk;
                                        }
                                    }
                                }
                            }
                            //FALL CALCULATIONS END
                        }
                        counter1++;
                    }
                    counter++;
                }
            }
            yield return new WaitForEndOfFrame();
            //Analyse attack 2
            if (primal.abilityAttack2.e_damage > 0 && levelManager.player0Mana[primal.abilityAttack2.mana_type] >= primal.abilityAttack2.mana_value)
            {
                counter = 0;
                foreach (Ai_hex hex in ai_mono_hexes)
                {
                    counter1 = 0;
                    foreach (Ai_hex hex2 in ai_mono_hexes)
                    {
                        // Unlike attack 1, this condition already requires attack 2 to beat what
                        // the hex holds, so a weaker attack 2 never triggers a push check.
                        if (hex2.reachableByMov && mapRenderer.CalculateDistanceFromOrigin(counter, counter1) <= primal.abilityAttack2.t_range + primal.abilityAttack2.t_size && IsTargetValid(primal.abilityAttack2, counter, enemy, true, true) && hex.damageToBeReceived < primal.abilityAttack2.e_damage)
                        {
                            if (hex.damageToBeReceived < primal.abilityAttack2.e_damage)
                            {
                                hex.damageToBeReceived = primal.abilityAttack2.e_damage;
                            }

                            //CALCULATE FALL
                            if (primal.abilityAttack2.e_isPush)
                            {
                                levelManager.CalculateDir(counter1, counter);
                                pushXmov = levelManager.finX;
                                pushYmov = levelManager.finY;

                                y = counter / mapSize;
                                x = counter % mapSize;
                                xDif = 0;
                                if (pushYmov == 0)
                                {
                                    xDif = pushXmov;
                                }
                                else
                                {
                                    if (y % 2 == 0 && pushXmov < 0)
                                    {
                                        xDif = pushXmov;
                                    }
                                    if (y % 2 != 0 && pushXmov > 0)
                                    {
                                        xDif = pushXmov;
                                    }
                                }
                                positionOfPushed = ((y - pushYmov) * mapSize) + x + xDif;

                                if (positionOfPushed + 1 >= ai_allHexTypes.Count || positionOfPushed < 0 || ((x == mapSize - 1 && pushXmov > 0) || (x == 0 && pushXmov < 0)))
                                {
                                    if (hex.damageToBeReceived < primal.abilityAttack2.e_damage + fallRisk)
                                    {
                                        hex.damageToBeReceived = primal.abilityAttack2.e_damage + fallRisk;
                                    }
                                }
                                else
                                {
                                    if (ai_allHexTypes[positionOfPushed] == hexType.water || ai_allHexTypes[positionOfPushed] == hexType.empty)
                                    {
                                        if (hex.damageToBeReceived < primal.abilityAttack2.e_damage + fallRisk)
                                        {
                                            hex.damageToBeReceived = primal.abilityAttack2.e_damage + fallRisk;
                                        }
                                    }
                                }
                            }
                            //FALL CALCULATIONS END
                        }
                        counter1++;
                    }
                    counter++;
                }
            }
            yield return new WaitForEndOfFrame();
        }
        else
        {
            //Analyse move 1
            if (primal.abilityMove1.e_isMove && levelManager.player1Mana[primal.abilityMove1.mana_type] >= primal.abilityMove1.mana_value)
            {
                // Me1 and Me2 record which move ability reaches each hex. MakeDecision1 uses them
                // to pick the ability slot, preferring the cheaper one when both reach.
                if (primal.abilityMove1.t_range + speedTokenMovMod <= 0) speedTokenMovMod = 0;
                counter = 0;
                foreach (Ai_hex hex in ai_mono_hexes)
                {
                    if (primal.abilityMove1.e_isWalk)
                    {
                        if (primal.elevated)
                        {
                            if (mapRenderer.CanReach(primal.myHex, counter, hexType.highground, primal.abilityMove1.t_range + speedTokenMovMod))
                            {
                                hex.reachableByMovMe = true;
                                hex.reachableByMovMe1 = true;
                            }
                        }
                        else if (mapRenderer.CanReach(primal.myHex, counter, hexType.plain, primal.abilityMove1.t_range + speedTokenMovMod))
                        {
                            hex.reachableByMovMe = true;
                            hex.reachableByMovMe1 = true;
                        }
                    }
                    else if (mapRenderer.CalculateDistanceFromOrigin(counter, primal.myHex) <= primal.abilityMove1.t_range + speedTokenMovMod && IsTargetValid(primal.abilityMove1, counter, enemy, false, true))
                    {
                        hex.reachableByMovMe = true;
                        hex.reachableByMovMe1 = true;
                    }
                    counter++;
                }
            }
            yield return new WaitForEndOfFrame();

            //After movement, try every attack option
            //Analyse move 2
            if (primal.abilityMove2.e_isMove && levelManager.player1Mana[primal.abilityMove2.mana_type] >= primal.abilityMove2.mana_value)
            {
                if (primal.abilityMove2.t_range + speedTokenMovMod <= 0) speedTokenMovMod = 0;
                counter = 0;
                foreach (Ai_hex hex in ai_mono_hexes)
                {
                    if (primal.abilityMove2.e_isWalk)
                    {
                        if (primal.elevated)
                        {
                            if (mapRenderer.CanReach(primal.myHex, counter, hexType.highground, primal.abilityMove2.t_range + speedTokenMovMod))
                            {
                                hex.reachableByMovMe = true;
                                hex.reachableByMovMe2 = true;
                            }
                        }
                        else if (mapRenderer.CanReach(primal.myHex, counter, hexType.plain, primal.abilityMove2.t_range + speedTokenMovMod))
                        {
                            hex.reachableByMovMe = true;
                            hex.reachableByMovMe2 = true;
                        }
                    }
                    else if (mapRenderer.CalculateDistanceFromOrigin(counter, primal.myHex) <= primal.abilityMove2.t_range + speedTokenMovMod && IsTargetValid(primal.abilityMove2, counter, enemy, false, true))
                    {
                        hex.reachableByMovMe = true;
                        hex.reachableByMovMe2 = true;
                    }
                    counter++;
                }
            }
            yield return new WaitForEndOfFrame();

            //Analyse attack 1
            stranded = true;
            // stranded starts true and is cleared by any valid non-block target in reach. If
            // neither attack is affordable it stays true for MakeDecision2.
            if (primal.abilityAttack1.e_damage > 0 && levelManager.player1Mana[primal.abilityAttack1.mana_type] >= primal.abilityAttack1.mana_value)
            {
                counter = 0;
                foreach (Ai_hex hex in ai_mono_hexes)
                {
                    counter1 = 0;
                    foreach (Ai_hex hex2 in ai_mono_hexes)
                    {
                        // Here damage is credited to the origin hex hex2, meaning how much the
                        // primal can deal from standing there. A block target overwrites the
                        // origin's total with e_damage * blockValue. Any other target adds
                        // e_damage per team-0 primal on it, plus 10000 when that primal's token
                        // slot 1 equals 1.
                        if (hex2.reachableByMovMe && mapRenderer.CalculateDistanceFromOrigin(counter, counter1) <= primal.abilityAttack1.t_range + primal.abilityAttack1.t_size && IsTargetValid(primal.abilityAttack1, counter, enemy, true, true))
                        {
                            if (ai_allHexTypes[counter] == hexType.block)
                            {
                                hex2.damageToBeDealt = (int)(primal.abilityAttack1.e_damage * blockValue);
                            }
                            else
                            {
                                stranded = false;
                                foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
                                {
                                    if (pob.primalObj.GetComponent<MovePrimal>().myHex == counter && pob.team == 0)
                                    {
                                        hex2.damageToBeDealt += primal.abilityAttack1.e_damage;
                                        if (pob.tokens[1] == 1) hex2.damageToBeDealt += 10000;
                                        // A kill multiplies the origin's whole running total, not
                                        // only this hit, by killMultiplier truncated to int. With
                                        // a total of 8 after this hit and killMultiplier 2.5, the
                                        // total becomes 16.
                                        if (pob.primalObj.GetComponent<MovePrimal>().currenthp + pob.primalObj.GetComponent<MovePrimal>().shields < primal.abilityAttack1.e_damage)
                                        {
                                            hex2.damageToBeDealt *= (int)killMultiplier;
                                        }
                                    }
                                }

                                //CALCULATE FALL
                                if (primal.abilityAttack1.e_isPush)
                                {
                                    levelManager.CalculateDir(counter1, counter);
                                    pushXmov = levelManager.finX;
                                    pushYmov = levelManager.finY;

                                    y = counter / mapSize;
                                    x = counter % mapSize;
                                    xDif = 0;
                                    if (pushYmov == 0)
                                    {
                                        xDif = pushXmov;
                                    }
                                    else
                                    {
                                        if (y % 2 == 0 && pushXmov < 0)
                                        {
                                            xDif = pushXmov;
                                        }
                                        if (y % 2 != 0 && pushXmov > 0)
                                        {
                                            xDif = pushXmov;
                                        }
                                    }
                                    positionOfPushed = ((y - pushYmov) * mapSize) + x + xDif;

                                    // A push into a fall raises the origin's total to at least
                                    // e_damage + fallRisk rather than adding to it. A large total
                                    // from several targets is therefore left as it is.
                                    if (positionOfPushed + 1 >= ai_allHexTypes.Count || positionOfPushed < 0 || ((x == mapSize - 1 && pushXmov > 0) || (x == 0 && pushXmov < 0)))
                                    {
                                        if (hex2.damageToBeDealt < primal.abilityAttack1.e_damage + fallRisk)
                                        {
                                            hex2.damageToBeDealt = primal.abilityAttack1.e_damage + fallRisk;
                                        }
                                    }
                                    else
                                    {
                                        if (ai_allHexTypes[positionOfPushed] == hexType.water || ai_allHexTypes[positionOfPushed] == hexType.empty)
                                        {
                                            if (hex2.damageToBeDealt < primal.abilityAttack1.e_damage + fallRisk)
                                            {
                                                hex2.damageToBeDealt = primal.abilityAttack1.e_damage + fallRisk;
                                            }
                                        }
                                    }
                                }
                                //FALL CALCULATIONS END
                            }
                        }
                        counter1++;
                    }
                    counter++;
                }
            }
            yield return new WaitForEndOfFrame();
            //CALCULATE FOR ATTACK2!!!!
            if (primal.abilityAttack2.e_damage > 0 && levelManager.player1Mana[primal.abilityAttack2.mana_type] >= primal.abilityAttack2.mana_value)
            {
                counter = 0;
                foreach (Ai_hex hex in ai_mono_hexes)
                {
                    counter1 = 0;
                    foreach (Ai_hex hex2 in ai_mono_hexes)
                    {
                        // Attack 2 adds to an origin only while its current total is below attack
                        // 2's e_damage. Block targets raise the total to e_damage * blockValue
                        // only when that is higher.
                        if (hex2.reachableByMovMe && mapRenderer.CalculateDistanceFromOrigin(counter, counter1) <= primal.abilityAttack2.t_range + primal.abilityAttack2.t_size && IsTargetValid(primal.abilityAttack2, counter, enemy, true, true))
                        {
                            if (ai_allHexTypes[counter] == hexType.block)
                            {
                                if (hex2.damageToBeDealt < (int)(primal.abilityAttack2.e_damage * blockValue))
                                {
                                    hex2.damageToBeDealt = (int)(primal.abilityAttack2.e_damage * blockValue);
                                }
                            }
                            else
                            {
                                stranded = false;
                                if (hex2.damageToBeDealt < primal.abilityAttack2.e_damage)
                                {
                                    if (ai_allHexTypes[counter] == hexType.block)
                                    {
                                        hex2.damageToBeDealt = (int)(primal.abilityAttack2.e_damage * blockValue);
                                    }
                                    else
                                    {
                                        foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
                                        {
                                            if (pob.primalObj.GetComponent<MovePrimal>().myHex == counter && pob.team == 0)
                                            {
                                                hex2.damageToBeDealt += primal.abilityAttack2.e_damage;
                                                if (pob.tokens[1] == 1) hex2.damageToBeDealt += 10000;
                                                if (pob.primalObj.GetComponent<MovePrimal>().currenthp + pob.primalObj.GetComponent<MovePrimal>().shields < primal.abilityAttack2.e_damage)
                                                {
                                                    hex2.damageToBeDealt *= (int)killMultiplier;
                                                }
                                            }
                                        }
                                        //CALCULATE FALL
                                        if (primal.abilityAttack2.e_isPush)
                                        {
                                            levelManager.CalculateDir(counter1, counter);
                                            pushXmov = levelManager.finX;
                                            pushYmov = levelManager.finY;

                                            y = counter / mapSize;
                                            x = counter % mapSize;
                                            xDif = 0;
                                            if (pushYmov == 0)
                                            {
                                                xDif = pushXmov;
                                            }
                                            else
                                            {
                                                if (y % 2 == 0 && pushXmov < 0)
                                                {
                                                    xDif = pushXmov;
                                                }
                                                if (y % 2 != 0 && pushXmov > 0)
                                                {
                                                    xDif = pushXmov;
                                                }
                                            }
                                            positionOfPushed = ((y - pushYmov) * mapSize) + x + xDif;

                                            if (positionOfPushed + 1 >= ai_allHexTypes.Count || positionOfPushed < 0 || ((x == mapSize - 1 && pushXmov > 0) || (x == 0 && pushXmov < 0)))
                                            {
                                                if (hex2.damageToBeDealt < primal.abilityAttack2.e_damage + fallRisk)
                                                {
                                                    hex2.damageToBeDealt = primal.abilityAttack2.e_damage + fallRisk;
                                                }
                                            }
                                            else
                                            {
                                                if (ai_allHexTypes[positionOfPushed] == hexType.water || ai_allHexTypes[positionOfPushed] == hexType.empty)
                                                {
                                                    if (hex2.damageToBeDealt < primal.abilityAttack2.e_damage + fallRisk)
                                                    {
                                                        hex2.damageToBeDealt = primal.abilityAttack2.e_damage + fallRisk;
                                                    }
                                                }
                                            }
                                        }
                                        //FALL CALCULATIONS END
                                    }

                                }

                            }
                        }
                        counter1++;
                    }
                    counter++;
                }
            }
            yield return new WaitForEndOfFrame();
        }

        // Movement flags and damageToBeDealt are overwritten by each pass, so after the final pass
        // they describe the acting primal. damageToBeReceived is summed across passes: two team-0
        // primals that can hit a hex for 3 and 4 leave 7 there.
        counter = 0;
        foreach (Ai_hex hex in ai_hexes)
        {
            //THIS IS WHERE THE INTEGRATION HAPPENS. HALLLELUJAH!
            hex.reachableByMov = ai_mono_hexes[counter].reachableByMov;
            hex.reachableByMovMe = ai_mono_hexes[counter].reachableByMovMe;
            hex.reachableByMovMe1 = ai_mono_hexes[counter].reachableByMovMe1;
            hex.reachableByMovMe2 = ai_mono_hexes[counter].reachableByMovMe2;
            hex.damageToBeReceived = (hex.damageToBeReceived + ai_mono_hexes[counter].damageToBeReceived);
            hex.damageToBeDealt = ai_mono_hexes[counter].damageToBeDealt;

            counter++;
        }


    }

    /// <summary>
    /// Turns the combined data into one score per hex for the move choice. Each reachable hex takes
    /// its best proximity score over all team-0 primals. Every hex then adds damageToBeDealt *
    /// aggression and subtracts damageToBeReceived, shared among the enemies and reduced by
    /// ignoreDamagePercentRisk.
    /// </summary>
    private void MapProximityValues(MovePrimal primal)
    {
        //get the sum of the players' optimum ranges
        dmgOptimumRange1Int = (int)dmgOptimumRange1;
        // The acting primal's reach is truncated and, when above 1, reduced by one. A reach of 3.0
        // therefore aims for distance 2, and a reach of 1 stays 1.
        if (dmgOptimumRange1Int > 1)
        {
            dmgOptimumRange1Int--;
        }

        //check which primals I can kill/push out and the one I should prioritize
        foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
        {
            if (pob.team == 0)
            {
                closestPrimal = pob.primalObj.GetComponent<MovePrimal>().myHex;
                counter = 0;
                foreach (Ai_hex hex in ai_hexes)
                {
                    // Distance from the preferred range, times the multiplier, is forced to zero
                    // or below, so the best proximity score is 0 at exactly the preferred
                    // distance. With preferred distance 2 and multiplier 3, distance 5 gives -9
                    // and distance 1 gives -3: both too far and too close cost.
                    proximityValue = (mapRenderer.CalculateDistanceFromOrigin(counter, closestPrimal) - dmgOptimumRange1Int) * proximityValueMultiplier;
                    if (proximityValue > 0)
                    {
                        proximityValue *= -1;
                    }
                    // Only reachable hexes take a proximity score, and the highest over all
                    // enemies wins, so the enemy closest to its preferred distance decides it.
                    if (proximityValue > hex.value && hex.reachableByMovMe)
                    {
                        hex.value = proximityValue;
                    }
                    counter++;
                }
            }
        }

        foreach (Ai_hex hex in ai_hexes)
        {
            // Damage dealt raises the score and incoming damage lowers it, both after the
            // proximity score was set.
            hex.value += (int)((hex.damageToBeDealt) * aggression);
            // damageToBeReceived / numberOfEnemies is integer division before the float factor.
            // With 7 incoming, 2 enemies and ignoreDamagePercentRisk 0.25: 3 * 0.75 = 2.25,
            // truncated to 2.
            hex.value -= (int)((hex.damageToBeReceived) / numberOfEnemies * (1 - ignoreDamagePercentRisk));
        }
    }

    /// <summary>
    /// Chooses this turn's move step. Named boss primals follow fixed rules. Any other primal goes
    /// to its best reachable hex, or uses a move-2 spell that scores higher, or skips. In the
    /// general path, slot 1 and slot 2 passed to SwapTarget1 are the two move abilities, followed
    /// by Clicked on the chosen hex. Skips add to skipCounter, which feeds the boost in
    /// UpdateAIMapUnderstanding.
    /// </summary>
    public void MakeDecision1()
    {
        // Counts attacks that fire from ice. The count drives the ice-hex bonus applied before the
        // move choice.
        nrOfIceAbilities = 0;
        myPrimal = levelManager.primalsOnBoardList[levelManager.listPointer].primalObj.GetComponent<MovePrimal>();
        if (myPrimal.abilityAttack1.t_type.value == "FromIce")
        {
            nrOfIceAbilities++;
        }
        if (myPrimal.abilityAttack2.t_type.value == "FromIce")
        {
            nrOfIceAbilities++;
        }

        // Counts team-0 primals on each fixed pattern, adding 100 for a primal whose token slot 1
        // equals 1, so such a primal outweighs any realistic number of plain ones. Barrage (slot
        // 2, clicked on the boss's own hex) is used only when its count is strictly above both
        // swipe counts. Otherwise movement is skipped and MakeDecision2 picks a swipe from these
        // same counts.
        if (myPrimal.primalName == "AX_Mechataur")
        {
            numberOfPrimalinBarrage = 0;
            numberOfPrimalinSwipeL = 0;
            numberOfPrimalinSwipeR = 0;

            foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
            {
                if (pob.team == 0)
                {
                    mechataurTarget = pob.primalObj.GetComponent<MovePrimal>().myHex;
                    foreach (int hex in mechataurSwipehexesL)
                    {
                        if (hex == mechataurTarget)
                        {
                            numberOfPrimalinSwipeL++;
                            if (pob.tokens[1] == 1) numberOfPrimalinSwipeL += 100;
                        }
                    }
                    foreach (int hex in mechataurSwipehexesR)
                    {
                        if (hex == mechataurTarget)
                        {
                            numberOfPrimalinSwipeR++;
                            if (pob.tokens[1] == 1) numberOfPrimalinSwipeR += 100;
                        }
                    }
                    foreach (int hex in mechataurBarragehexes)
                    {
                        if (hex == mechataurTarget)
                        {
                            numberOfPrimalinBarrage++;
                            if (pob.tokens[1] == 1) numberOfPrimalinBarrage += 100;
                        }
                    }
                }
            }

            Debug.Log("Number of primals on the left = " + numberOfPrimalinSwipeL);
            Debug.Log("Number of primals on the right = " + numberOfPrimalinSwipeR);
            Debug.Log("Number of primals to bombard = " + numberOfPrimalinBarrage);

            if (numberOfPrimalinBarrage > numberOfPrimalinSwipeL && numberOfPrimalinBarrage > numberOfPrimalinSwipeR)
            {
                levelManager.SwapTarget1(2);
                levelManager.Clicked(myPrimal.myHex, false);
            }
            else
            {
                levelManager.SkipMovAI();
            }
            return;
        }

        if (myPrimal.primalName == "AW_NatureBoss")
        {
            // Only a primal number above 900 acts here; MakeDecision2 handles numbers below 900.
            // counter counts blockades plus non-boss team-1 primals and is compared with
            // abilityMove1.e_damage minus 0, 1 or 2 at random. With e_damage 4 and counter 3, slot
            // 2 is chosen unless the draw is 0. More than 5 always chooses slot 2.
            if (levelManager.primalsOnBoardList[levelManager.listPointer].primalNumber > 900)
            {
                counter = 0;
                counter1 = 0;
                foreach (blockadeOnBoard blob in levelManager.blockadesOnBoardList)
                {
                    counter++;
                    counter1++;
                }
                foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
                {
                    if (pob.boss == false && pob.team == 1)
                    {
                        counter++;
                    }
                }
                if (counter >= myPrimal.abilityMove1.e_damage - Random.Range(0, 3) || counter > 5)
                {
                    levelManager.SwapTarget1(2);
                    levelManager.Clicked(myPrimal.myHex, false);
                }
                else
                {
                    levelManager.SwapTarget1(1);
                    levelManager.Clicked(myPrimal.myHex, false);
                }
            }
            else
            {
                levelManager.SkipMovAI();
            }
            return;
        }

        if (myPrimal.primalName == "AG_Inferia")
        {
            // A primal number above 900 always uses slot 1 on its own hex; any other Inferia skips
            // movement.
            if (levelManager.primalsOnBoardList[levelManager.listPointer].primalNumber > 900) //Sim
            {
                levelManager.SwapTarget1(1);
                levelManager.Clicked(myPrimal.myHex, false);
            }
            else
            {
                levelManager.SkipMovAI();
            }
            return;
        }

        if (myPrimal.primalName == "AF_Abs")
        {
            if (levelManager.primalsOnBoardList[levelManager.listPointer].primalNumber > 900) //Sim
            {
                // Slot 2 while any non-boss team-1 primal remains, otherwise slot 1. Numbers of
                // 900 or below skip movement.
                bool anyPlayerPrimalLeft = false;
                foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
                {
                    if (pob.team == 1 && pob.boss == false) anyPlayerPrimalLeft = true;
                }
                if (anyPlayerPrimalLeft)
                {
                    levelManager.SwapTarget1(2);
                    levelManager.Clicked(myPrimal.myHex, false);
                }
                else
                {
                    levelManager.SwapTarget1(1);
                    levelManager.Clicked(myPrimal.myHex, false);
                } 
            }
            else
            {
                levelManager.SkipMovAI();
            }
            return;
        }

        if (myPrimal.primalName == "AD_CatusT")
        {
            // The first turn always picks slot 3 and clears the flag.
            if(firstRoundCatus)
            {
                levelManager.SwapTarget1(3);
                levelManager.Clicked(myPrimal.myHex, false);
                firstRoundCatus = false;
                return;
            }
            catusShuffle = new List<int>();
            foreach(int i in GM.catusShuffleHexes)
            {
                catusShuffle.Add(i);
            }
            nrOfShuffled = 0;
            foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
            {
                if(catusShuffle.Contains(pob.primalObj.GetComponent<MovePrimal>().myHex)) nrOfShuffled++;
            }
            // Primals of either team on a shuffle hex are counted. Random.Range(0, 2) is 0 or 1,
            // so one such primal triggers slot 3 half the time and two always do.
            if (nrOfShuffled >= 1 + Random.Range(0, 2))
            {
                levelManager.SwapTarget1(3);
                levelManager.Clicked(myPrimal.myHex, false);
            }
            else
            {
                levelManager.SwapTarget1(4);
                levelManager.Clicked(myPrimal.myHex, false);
            }
            return;
        }

        if (myPrimal.primalName == "AE_CatusH")
        {
            catusShuffle = new List<int>();
            foreach (int i in GM.catusWindHexes)
            {
                catusShuffle.Add(i);
            }
            nrOfShuffled = 0;
            nrOfTauntInRange = 0;
            nrOfTauntOutsideRange = 0;
            foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
            {
                // Token slot 1 above zero is counted separately inside and outside the wind hexes;
                // these counts only bias the total below.
                if(pob.tokens[1] > 0)
                {
                    if (catusShuffle.Contains(pob.primalObj.GetComponent<MovePrimal>().myHex)) nrOfTauntInRange++;
                    else nrOfTauntOutsideRange++;
                }
            }
            // When more token-holding primals stand outside the wind hexes than inside, the count
            // starts at -10, so slot 3 then needs at least 11 non-boss primals in the area.
            // Otherwise the threshold is 1 to 4 at random.
            if (nrOfTauntOutsideRange > nrOfTauntInRange) nrOfShuffled -= 10;
            foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
            {
                if (catusShuffle.Contains(pob.primalObj.GetComponent<MovePrimal>().myHex) && pob.boss == false) nrOfShuffled++;
            }
            if (nrOfShuffled >= 1 + Random.Range(0, 4))
            {
                levelManager.SwapTarget1(3);
                levelManager.Clicked(myPrimal.myHex, false);
            }
            else
            {
                levelManager.SwapTarget1(4);
                levelManager.Clicked(myPrimal.myHex, false);
            }
            return;
        }

        if (myPrimal.primalName == "AC_Maestitia")
        {
            if (levelManager.primalsOnBoardList[levelManager.listPointer].primalNumber > 900) //Sim
            {
                counter = 0;
                foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
                {
                    if (pob.boss == false && pob.team == 1)
                    {
                        counter++;
                    }
                }
                // Counts non-boss team-1 primals. More than 2 to 4 (at random) picks slot 2,
                // otherwise slot 1. With 4 such primals, slot 2 is chosen two times in three.
                if(counter > 2 + Random.Range(0, 3))
                {
                    levelManager.SwapTarget1(2);
                    levelManager.Clicked(myPrimal.myHex, false);
                }
                else
                {
                    levelManager.SwapTarget1(1);
                    levelManager.Clicked(myPrimal.myHex, false);
                }
                return;
            }
            else
            {
                levelManager.SkipMovAI();
            }
            return;
        }











        // CONVERT
        proposedMoveSpell = 0;
        myPrimal = levelManager.primalsOnBoardList[levelManager.listPointer].primalObj.GetComponent<MovePrimal>();
        // -9999 also means nothing has been chosen. If no reachable hex or spell beats it, the
        // turn is skipped below.
        proposedMoveVal = -9999;
        counter = 0;
        foreach (Ai_hex hex in ai_hexes)
        {
            //Is primal on ice?
            if (isIce[counter]) hex.value += nrOfIceAbilities * standingOnIce;
            // Only hexes the acting primal can move to compete. Strict > keeps the lowest hex id
            // on ties.
            if (hex.value > proposedMoveVal && hex.reachableByMovMe)
            {
                proposedMoveVal = hex.value;
                proposedMove = counter;
            }
            counter++;

        }
        //Is movement onto elevated ground?
        elevated = false;
        // Elevation comes from the scene tile with the chosen id and is passed to Clicked with the
        // hex.
        foreach (Transform child in mapRenderer.gridParent)
        {
            hexScriptRef = child.GetComponent<hexScript>();
            if (hexScriptRef.hexId == proposedMove)
            {
                elevated = hexScriptRef.isElevated;
            }
        }

        nrOfManaCrystals = 0;
        nrOfWastedManaCrystals = 0;
        nrOfManaCrystalsCompare = 0;
        // Crystals start at minus the cost and drop to -netMana when that is smaller. Cost 1 with
        // netMana 3 gives -3, so a surplus of that type makes the buff score worse; netMana -2
        // leaves -1. The result times manaGenValue, plus the value of staying put, competes with
        // the best move.
        if (myPrimal.abilityMove2.e_spellType.value == "Buff")
        {
            nrOfManaCrystals -= myPrimal.abilityMove2.mana_value;
            if (nrOfManaCrystals > -1 * netMana[myPrimal.abilityMove2.mana_type])
            {
                nrOfManaCrystals = -1 * netMana[myPrimal.abilityMove2.mana_type];
            }
            if ((nrOfManaCrystals * manaGenValue) + ai_hexes[myPrimal.myHex].value > proposedMoveVal)
            {
                proposedMove = myPrimal.myHex;
                proposedMoveVal = (int)(nrOfManaCrystals * manaGenValue) + ai_hexes[myPrimal.myHex].value;
                proposedMoveSpell = 2;
            }
        }

        // Counts the other mana types the side holds and how many of those are overspent,
        // subtracts the cost, caps at -netMana of its own type, then subtracts the overspent
        // count. Holding three other types with one overspent, cost 1 and own netMana 0 gives 3 -
        // 1 = 2, capped to 0, minus 1 = -1.
        if (myPrimal.abilityMove2.e_spellType.value == "BenefitFromDifferentMana")
        {
            counter = 0;
            foreach (int mana in levelManager.player1Mana)
            {
                if (mana > 0 && counter != myPrimal.abilityMove2.mana_type)
                {
                    nrOfManaCrystals++;
                    if (netMana[counter] < 0)
                    {
                        nrOfWastedManaCrystals++;
                    }
                }
                counter++;
            }
            nrOfManaCrystals -= myPrimal.abilityMove2.mana_value;
            if (nrOfManaCrystals > -1 * netMana[myPrimal.abilityMove2.mana_type])
            {
                nrOfManaCrystals = -1 * netMana[myPrimal.abilityMove2.mana_type];
            }
            nrOfManaCrystals -= nrOfWastedManaCrystals;
            if ((nrOfManaCrystals * manaGenValue) + ai_hexes[myPrimal.myHex].value > proposedMoveVal)
            {
                proposedMove = myPrimal.myHex;
                proposedMoveVal = (int)(nrOfManaCrystals * manaGenValue);
                proposedMoveSpell = 2;
            }

        }

        // Because netMana = player1Mana - manaUsage, the wasted figure equals manaUsage of the
        // spell's type. It is reduced by that type's manaGen, or set to 0 when manaGen is larger.
        // With 4 held, usage 3 and manaGen 2, wasted is 1. Crystals are capped at -netMana of the
        // target's move-1 type (2 if that is -2), giving 1.
        if (myPrimal.abilityMove2.e_spellType.value == "ConvertManaTo")
        {
            counter = 0;
            foreach (Ai_hex hex in ai_hexes)
            {
                if (mapRenderer.CalculateDistanceFromOrigin(counter, myPrimal.myHex) <= myPrimal.abilityMove2.t_range && IsTargetValid(myPrimal.abilityMove2, counter, false, false, true))
                {
                    foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
                    {
                        if (pob.primalObj.GetComponent<MovePrimal>().myHex == counter)
                        {
                            nrOfManaCrystals = levelManager.player1Mana[myPrimal.abilityMove2.mana_type];
                            nrOfWastedManaCrystals = -1* (netMana[myPrimal.abilityMove2.mana_type] - nrOfManaCrystals);
                            if(nrOfWastedManaCrystals >= manaGen[myPrimal.abilityMove2.mana_type])
                            {
                                nrOfWastedManaCrystals -= manaGen[myPrimal.abilityMove2.mana_type];
                            }
                            else
                            {
                                nrOfWastedManaCrystals = 0;
                            }
                            if (nrOfManaCrystals > -1 * netMana[pob.primalObj.GetComponent<MovePrimal>().abilityMove1.mana_type])
                            {
                                nrOfManaCrystals = -1 * netMana[pob.primalObj.GetComponent<MovePrimal>().abilityMove1.mana_type];
                            }
                            nrOfManaCrystals -= nrOfWastedManaCrystals;

                            // The best total over all targets seen so far is kept across targets,
                            // and only a positive total can take the proposal.
                            if (nrOfManaCrystalsCompare < nrOfManaCrystals)
                            {
                                nrOfManaCrystalsCompare = nrOfManaCrystals;
                            }
                            nrOfManaCrystals = 0;
                            if (nrOfManaCrystalsCompare * manaGenValue > 0 && nrOfManaCrystalsCompare * manaGenValue > proposedMoveVal)
                            {
                                proposedMove = pob.primalObj.GetComponent<MovePrimal>().myHex;
                                proposedMoveVal = (int)(nrOfManaCrystalsCompare * manaGenValue);
                                proposedMoveSpell = 2;
                            }
                        }
                    }
                }
                counter++;
            }
        }

        // Each other primal in range scores by how much more mana of its move-1 type the side
        // holds than of this primal's move-1 type, times manaGenValue, plus that hex's value.
        // Holding 5 versus 2 with manaGenValue 3 adds 9. A winning score is also written back into
        // hex.value.
        if (myPrimal.abilityMove2.e_spellType.value == "ConvertManaFrom")
        {
            counter = 0;
            foreach (Ai_hex hex in ai_hexes)
            {
                if (mapRenderer.CalculateDistanceFromOrigin(counter, myPrimal.myHex) <= myPrimal.abilityMove2.t_range && IsTargetValid(myPrimal.abilityMove2, counter, false, false, true))
                {
                    foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
                    {
                        if (pob.primalObj.GetComponent<MovePrimal>().myHex == counter && counter != myPrimal.myHex)
                        {
                            nrOfManaCrystalsCompare = (int)((levelManager.player1Mana[pob.primalObj.GetComponent<MovePrimal>().abilityMove1.mana_type] - levelManager.player1Mana[myPrimal.abilityMove1.mana_type]) * manaGenValue) + hex.value;
                            if (nrOfManaCrystalsCompare > proposedMoveVal)
                            {
                                hex.value = nrOfManaCrystalsCompare;
                                proposedMove = pob.primalObj.GetComponent<MovePrimal>().myHex;
                                proposedMoveVal = nrOfManaCrystalsCompare;
                                proposedMoveSpell = 2;
                            }
                        }
                    }
                }
                counter++;
            }
        }

        // Each valid hex in range is rescored, overwriting its move value, as ((netPushers + mean
        // enemy reach) - own reach) * freezeValue, minus the hex's distance, plus the value of
        // staying put. With netPushers 1, enemy reach 3, own reach 2 and freezeValue 4, a hex 2
        // away scores 8 - 2 = 6 plus that own-hex value.
        if (myPrimal.abilityMove2.e_spellType.value == "FreezeLake" && levelManager.player1Mana[myPrimal.abilityMove2.mana_type] >= myPrimal.abilityMove2.mana_value)
        {
            counter = 0;
            foreach (Ai_hex hex in ai_hexes)
            {
                if (mapRenderer.CalculateDistanceFromOrigin(counter, myPrimal.myHex) <= myPrimal.abilityMove2.t_range && IsTargetValid(myPrimal.abilityMove2, counter, false, false, true))
                {
                    hex.value = (int)(((netPushers + dmgOptimumRange0) - dmgOptimumRange1) * freezeValue) - mapRenderer.CalculateDistanceFromOrigin(counter, myPrimal.myHex) + ai_hexes[myPrimal.myHex].value;
                    if (hex.value > proposedMoveVal)
                    {
                        proposedMove = counter;
                        proposedMoveVal = hex.value;
                        proposedMoveSpell = 2;
                    }
                }
                counter++;
            }
        }

        // Considers other primals in range and scores the shield difference, whichever side has
        // more, plus the target hex's value. It applies only while this primal's shields are below
        // 70% of its maxhp.
        if (myPrimal.abilityMove2.e_spellType.value == "ShieldEqualize" && levelManager.player1Mana[myPrimal.abilityMove2.mana_type] >= myPrimal.abilityMove2.mana_value)
        {
            counter = 0;
            foreach (Ai_hex hex in ai_hexes)
            {
                foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
                {
                    if (pob.primalObj.GetComponent<MovePrimal>().myHex == counter && mapRenderer.CalculateDistanceFromOrigin(counter, myPrimal.myHex) <= myPrimal.abilityMove2.t_range && IsTargetValid(myPrimal.abilityMove2, counter, false, false, true) && counter != myPrimal.myHex)
                    {
                        if(pob.primalObj.GetComponent<MovePrimal>().shields > myPrimal.shields)
                        {
                            if (pob.primalObj.GetComponent<MovePrimal>().shields - myPrimal.shields + ai_hexes[counter].value > proposedMoveVal && myPrimal.shields < myPrimal.maxhp * 0.7f)
                            {
                                proposedMove = counter;
                                proposedMoveVal = pob.primalObj.GetComponent<MovePrimal>().shields - myPrimal.shields;
                                proposedMoveSpell = 2;
                            }
                        }
                        else
                        {
                            if (myPrimal.shields - pob.primalObj.GetComponent<MovePrimal>().shields + ai_hexes[counter].value > proposedMoveVal && myPrimal.shields < myPrimal.maxhp * 0.7f)
                            {
                                proposedMove = counter;
                                proposedMoveVal = myPrimal.shields - pob.primalObj.GetComponent<MovePrimal>().shields;
                                proposedMoveSpell = 2;
                            }
                        }
                    }
                }
                counter++;
            }
        }

        // Each valid hex is rescored as the own-hex value plus ((netPushers + mean enemy reach) -
        // own reach) * buildValue, minus the average distance from all primals. A hex closer to
        // the primals on average therefore scores higher.
        if (myPrimal.abilityMove2.e_hexInteraction == "create" && levelManager.player1Mana[myPrimal.abilityMove2.mana_type] >= myPrimal.abilityMove2.mana_value)
        {
            counter = 0;
            foreach (Ai_hex hex in ai_hexes)
            {
                if (mapRenderer.CalculateDistanceFromOrigin(counter, myPrimal.myHex) <= myPrimal.abilityMove2.t_range && IsTargetValid(myPrimal.abilityMove2, counter, false, false, true))
                {
                    hex.value = ai_hexes[myPrimal.myHex].value + (int)(((netPushers + dmgOptimumRange0) - dmgOptimumRange1) * buildValue) - AverageDistanceToAll(counter);
                    if (hex.value > proposedMoveVal)
                    {
                        proposedMove = counter;
                        proposedMoveVal = hex.value;
                        proposedMoveSpell = 2;
                    }
                }
                counter++;
            }
        }

        if (myPrimal.abilityMove2.e_hexInteraction == "spawnBlockade" && levelManager.player1Mana[myPrimal.abilityMove2.mana_type] >= myPrimal.abilityMove2.mana_value)
        {
            counter = 0;
            foreach (Ai_hex hex in ai_hexes)
            {
                if (mapRenderer.CalculateDistanceFromOrigin(counter, myPrimal.myHex) <= myPrimal.abilityMove2.t_range && IsTargetValid(myPrimal.abilityMove2, counter, false, false, true))
                {
                    // The base score rewards enemies out-reaching this primal and an enemy nearby.
                    // With freezeValue 2, a reach gap of 1 and the closest enemy 3 hexes away, it
                    // is 2 + 10 - 4 = 8 plus the own-hex value. Each valid hex within t_size then
                    // adds (own reach - mean enemy reach) * freezeValue * 10, which is -20 per hex
                    // here. At least one such hex is required.
                    if (myPrimal.abilityMove2.t_size > 0)
                    {
                        hex.value = (int)(((dmgOptimumRange0 - dmgOptimumRange1) * freezeValue) + (freezeValue * 5)) - (int)((DistanceToClosestEnemy(counter) - 1) * freezeValue) + ai_hexes[myPrimal.myHex].value;
                        counter1 = 0;
                        nrOfBushes = 0;
                        foreach (Ai_hex hex1 in ai_hexes)
                        {
                            if (mapRenderer.CalculateDistanceFromOrigin(counter, counter1) <= myPrimal.abilityMove2.t_size && IsTargetValid(myPrimal.abilityMove2, counter1, false, false, false))
                            {
                                hex.value += (int)(((dmgOptimumRange1 - dmgOptimumRange0) * freezeValue) * 10);
                                nrOfBushes++;
                            }
                            counter1++;
                        }

                        if (hex.value > proposedMoveVal && nrOfBushes > 0)
                        {
                            proposedMove = counter;
                            proposedMoveVal = hex.value;
                            proposedMoveSpell = 2;
                        }


                    }
                    else
                    {
                        // Same base score for a single blockade. When an enemy is adjacent and
                        // attack 2 targets Blockade, attack 2's damage times aggression is added.
                        hex.value = (int)(((dmgOptimumRange0 - dmgOptimumRange1) * freezeValue) + (freezeValue * 5)) - (int)((DistanceToClosestEnemy(counter) - 1) * freezeValue) + ai_hexes[myPrimal.myHex].value;
                        if(DistanceToClosestEnemy(counter) == 1 && myPrimal.abilityAttack2.t_type.value == "Blockade")
                        {
                            hex.value += (int)(myPrimal.abilityAttack2.e_damage * aggression);
                        }
                        if (hex.value > proposedMoveVal)
                        {
                            proposedMove = counter;
                            proposedMoveVal = hex.value;
                            proposedMoveSpell = 2;
                        }
                    }
                }
                counter++;
            }
        }

        if (myPrimal.abilityMove2.e_hexInteraction == "transfigure" && levelManager.player1Mana[myPrimal.abilityMove2.mana_type] >= myPrimal.abilityMove2.mana_value)
        {
            counter = 0;
            foreach (Ai_hex hex in ai_hexes)
            {
                if (mapRenderer.CalculateDistanceFromOrigin(counter, myPrimal.myHex) <= myPrimal.abilityMove2.t_range && IsTargetValid(myPrimal.abilityMove2, counter, false, false, true))
                {
                    // Only block hexes in range count, each at a fixed score of 30 that does not
                    // depend on the board.
                    if (ai_allHexTypes[counter] == hexType.block)
                    {
                        hex.value = 30;
                        if (hex.value > proposedMoveVal)
                        {
                            proposedMove = counter;
                            proposedMoveVal = hex.value;
                            proposedMoveSpell = 2;
                        }
                    }
                    
                }
                counter++;
            }
        }

        if (myPrimal.abilityMove2.e_hexInteraction == "changeToIce" && levelManager.player1Mana[myPrimal.abilityMove2.mana_type] >= myPrimal.abilityMove2.mana_value)
        {
            counter = 0;
            foreach (Ai_hex hex in ai_hexes)
            {
                if (mapRenderer.CalculateDistanceFromOrigin(counter, myPrimal.myHex) <= myPrimal.abilityMove2.t_range && IsTargetValid(myPrimal.abilityMove2, counter, false, false, true))
                {
                    // Counts plain, non-ice hexes within t_size of the target. With freezeValue 2
                    // and the nearest ally 2 hexes away, each counts (5 - 2) * 2 = 6, so 4 such
                    // hexes add 24 to the hex's value. With no team-1 primal the distance is 999,
                    // so the score is far below zero and is rejected by the positive check.
                    nrOfNonIcehexes = 0;
                    counter1 = 0;
                    foreach (bool isIceBool in isIce)
                    {
                        if(isIceBool == false && ai_allHexTypes[counter1] == hexType.plain && mapRenderer.CalculateDistanceFromOrigin(counter1, counter) <= myPrimal.abilityMove2.t_size)
                        {
                            nrOfNonIcehexes++;
                        }
                        counter1++;
                    }
                    hex.value = (int)((5 - DistanceToClosestAlly(counter)) * freezeValue) * nrOfNonIcehexes + ai_hexes[counter].value;
                    if (hex.value > proposedMoveVal && hex.value > 0)
                    {
                        proposedMove = counter;
                        proposedMoveVal = hex.value;
                        proposedMoveSpell = 2;
                    }
                }
                counter++;
            }
        }

        if (myPrimal.abilityMove2.e_hexInteraction == "changeHighground" && levelManager.player1Mana[myPrimal.abilityMove2.mana_type] >= myPrimal.abilityMove2.mana_value)
        {
            counter = 0;
            foreach (Ai_hex hex in ai_hexes)
            {
                if (mapRenderer.CalculateDistanceFromOrigin(counter, myPrimal.myHex) <= myPrimal.abilityMove2.t_range && IsTargetValid(myPrimal.abilityMove2, counter, false, false, true))
                {
                    // Like the blockade base score without the flat freezeValue * 5. Hexes closer
                    // to an enemy, and a larger enemy reach advantage, score higher.
                    hex.value = (int)(((dmgOptimumRange0 - dmgOptimumRange1) * freezeValue)) - (int)((DistanceToClosestEnemy(counter) - 1) * freezeValue) + ai_hexes[myPrimal.myHex].value;
                    if (hex.value > proposedMoveVal)
                    {
                        proposedMove = counter;
                        proposedMoveVal = hex.value;
                        proposedMoveSpell = 2;
                    }
                }
                counter++;
            }
        }

        if (myPrimal.abilityMove2.e_hexInteraction == "bushToMana" && levelManager.player1Mana[myPrimal.abilityMove2.mana_type] >= myPrimal.abilityMove2.mana_value)
        {
            counter = 0;
            foreach (Ai_hex hex in ai_hexes)
            {
                if (mapRenderer.CalculateDistanceFromOrigin(counter, myPrimal.myHex) <= myPrimal.abilityMove2.t_range && IsTargetValid(myPrimal.abilityMove2, counter, false, false, true))
                {
                    // Starts from the value of staying put and adds manaGenValue for each valid
                    // block hex within t_size of the target. A target with no such block is never
                    // chosen.
                    hex.value = ai_hexes[myPrimal.myHex].value;
                    counter1 = 0;
                    nrOfBushes = 0;
                    foreach (Ai_hex hex1 in ai_hexes)
                    {
                        if (mapRenderer.CalculateDistanceFromOrigin(counter, counter1) <= myPrimal.abilityMove2.t_size && IsTargetValid(myPrimal.abilityMove2, counter1, false, false, false) && ai_allHexTypes[counter1] == hexType.block)
                        {
                            hex.value += ((int)manaGenValue);
                            nrOfBushes++;
                        }
                        counter1++;
                    }

                    if (hex.value > proposedMoveVal && nrOfBushes > 0)
                    {
                        proposedMove = counter;
                        proposedMoveVal = hex.value;
                        proposedMoveSpell = 2;
                        Debug.Log("nr of bushes = " + nrOfBushes + ", value = " + hex.value);
                    }
                }
                counter++;
            }
        }






        // A plain move to the current hex is treated as not moving, so the movement step is
        // skipped.
        if ((proposedMove == levelManager.primalsOnBoardList[levelManager.listPointer].primalObj.GetComponent<MovePrimal>().myHex && proposedMoveSpell == 0) || proposedMoveVal == -9999)
        {
            Debug.Log("Skip AI!");
            levelManager.SkipMovAI();
            skipCounter++;
            return;
        }

        // A spell target goes through slot 2 with the chosen hex; slot 1 is used only when
        // proposedMoveSpell is 1.
        if (proposedMoveSpell > 0)
        {
            if (proposedMoveSpell == 1)
            {
                levelManager.SwapTarget1(1);
                levelManager.Clicked(proposedMove, elevated);
                return;
            }
            else
            {
                levelManager.SwapTarget1(2);
                levelManager.Clicked(proposedMove, elevated);
                return;
            }
        }

        //Choose Ability
        if (ai_hexes[proposedMove].reachableByMovMe1 && ai_hexes[proposedMove].reachableByMovMe2)
        {
            // When both moves reach the hex, the one with the lower mana_value wins, and ties go
            // to move 1.
            if (levelManager.primalsOnBoardList[levelManager.listPointer].primalObj.GetComponent<MovePrimal>().abilityMove1.mana_value <= levelManager.primalsOnBoardList[levelManager.listPointer].primalObj.GetComponent<MovePrimal>().abilityMove2.mana_value)
            {
                levelManager.SwapTarget1(1);
                levelManager.Clicked(proposedMove, elevated);
            }
            else
            {
                levelManager.SwapTarget1(2);
                levelManager.Clicked(proposedMove, elevated);
            }
            return;
        }
        else if (ai_hexes[proposedMove].reachableByMovMe1)
        {
            levelManager.SwapTarget1(1);
            levelManager.Clicked(proposedMove, elevated);
            return;
        }
        else if (ai_hexes[proposedMove].reachableByMovMe2)
        {
            levelManager.SwapTarget1(2);
            levelManager.Clicked(proposedMove, elevated);
            return;
        }
        else
        {
            // Only reached when the chosen hex has reachableByMovMe but neither Me1 nor Me2. The
            // AI then skips with Skip1 and counts it as a skip.
            Debug.LogWarning("Mistake! No ability reaches chosen hex!");
            Debug.Log("Skip!");
            levelManager.Skip1(true);
            skipCounter++;
        }
    }

    /// <summary>
    /// Chooses the attack step. Named bosses follow fixed rules. Any other primal scores every
    /// target hex for attack 1 and attack 2 and uses the best positive score with slot 3 or 4, or
    /// skips. It relies on myPrimal from MakeDecision1 for the boss checks and on stranded from the
    /// last board pass. It overwrites ai_hexes values, so the movement scores are lost afterwards.
    /// </summary>
    public void MakeDecision2()
    {
        if (myPrimal.primalName == "AX_Mechataur")
        {
            // Uses the swipe counts MakeDecision1 stored; ties go to the left swipe, slot 3.
            if(numberOfPrimalinSwipeL >= numberOfPrimalinSwipeR)
            {
                levelManager.SwapTarget1(3);
                levelManager.Clicked(myPrimal.myHex, false);
            }
            else
            {
                levelManager.SwapTarget1(4);
                levelManager.Clicked(myPrimal.myHex, false);
            }
            return;
        }
        if (myPrimal.primalName == "AW_NatureBoss") //Sim
        {
            // Here primal numbers below 900 act and others skip, the reverse of the MakeDecision1
            // branch. Team-0 primals are multiplied by attack-1 damage and by (team-1 count - 2),
            // then compared with blockades * (15 - that count). With 3 team-0, 4 team-1, damage 5
            // and 2 blockades: 3*5*2 = 30 against 2*13 = 26, so slot 3.
            if (levelManager.primalsOnBoardList[levelManager.listPointer].primalNumber < 900)
            {
                counter1 = 0;
                List<int> blockadesOnBoard = new List<int>();
                foreach (blockadeOnBoard blob in levelManager.blockadesOnBoardList)
                {
                    blockadesOnBoard.Add(blob.blockadeObj.GetComponent<Blockade>().myHex);
                    counter1++;
                }
                int nrOfPrimals;
                int nrOfEnemyPrimals;
                nrOfPrimals = 0;
                nrOfEnemyPrimals = 0;
                foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
                {
                    if(pob.team == 0)
                    {
                        nrOfPrimals++;
                    }
                    else
                    {
                        nrOfEnemyPrimals++;
                    }
                }
                nrOfEnemyPrimals -= 2;
                nrOfPrimals *= myPrimal.abilityAttack1.e_damage * nrOfEnemyPrimals;
                if (nrOfPrimals >= counter1 * (15 - nrOfEnemyPrimals))
                {
                    levelManager.SwapTarget1(3);
                    levelManager.Clicked(myPrimal.myHex, false);
                }
                else
                {
                    levelManager.SwapTarget1(4);
                    levelManager.Clicked(myPrimal.myHex, false);
                }
            }
            else
            {
                levelManager.Skip1(true);
            }
            return;
        }
        if (myPrimal.primalName == "AG_Inferia") //Sim
        {
            if (levelManager.primalsOnBoardList[levelManager.listPointer].primalNumber < 900)
            {
                levelManager.SwapTarget1(3);
                levelManager.Clicked(myPrimal.myHex, false);
            }
            else levelManager.Skip1(true);
            return;
        }

        if (myPrimal.primalName == "AC_Maestitia") //Sim
        {
            if (levelManager.primalsOnBoardList[levelManager.listPointer].primalNumber < 900)
            {
                // Each team-0 primal adds attack-1 damage to every pattern containing its hex
                // (1000 more with a token in slot 1), and adds attack-2 damage to nr3 when it
                // stands on ice. With attack-1 damage 3, attack-2 damage 5, two primals in pattern
                // 1, one in pattern 3 and one on ice, the totals are 6, 0, 3 and 5, giving pattern
                // 1 and slot 3.
                int nr11;
                int nr12;
                int nr13;
                int nr3;
                int nr4;
                int nr2;
                nr11 = 0;
                nr12 = 0;
                nr13 = 0;
                nr3 = 0;
                nr4 = 0;
                nr2 = 0;
                foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
                {
                    if (pob.team == 0)
                    {
                        nr2 = pob.primalObj.GetComponent<MovePrimal>().myHex;
                        foreach (int i in GM.maestitiaAttackHexes1) //check how many primals are in the line
                        {
                            if (nr2 == i)
                            {
                                nr11 += myPrimal.abilityAttack1.e_damage;
                                if (pob.tokens[1] > 0) nr11 += 1000;
                            }
                        }
                        foreach (int i in GM.maestitiaAttackHexes2) //check how many primals are in the cross
                        {
                            if (nr2 == i)
                            {
                                nr12 += myPrimal.abilityAttack1.e_damage;
                                if (pob.tokens[1] > 0) nr12 += 1000;
                            }
                        }
                        foreach (int i in GM.maestitiaAttackHexes3) //check how many primals are in the spin
                        {
                            if (nr2 == i)
                            {
                                nr13 += myPrimal.abilityAttack1.e_damage;
                                if (pob.tokens[1] > 0) nr13 += 1000;
                            }
                        }
                        foreach (Transform child in mapRenderer.gridParent)
                        {
                            if (child.GetComponent<hexScript>().hexId == nr2 && child.GetComponent<hexScript>().isIce == true)
                            {
                                nr3 += myPrimal.abilityAttack2.e_damage;
                                if (pob.tokens[1] > 0) nr3 += 1000;
                            }
                        }
                    }
                }
                nr4 = 4;
                // The pattern must beat both others strictly to win, so ties fall to the later
                // pattern. When every total is 0, pattern 3 is chosen and slot 4 is used, since 0
                // does not beat nr3.
                if (nr11 > nr12 && nr11 > nr13)
                {
                    GM.bossChosenAttack = 1;
                    if (nr11 > nr3)
                    {
                        nr4 = 3;
                    }
                }
                else if (nr12 > nr13)
                {
                    GM.bossChosenAttack = 2;
                    if (nr12 > nr3)
                    {
                        nr4 = 3;
                    }
                }
                else
                {
                    GM.bossChosenAttack = 3;
                    if (nr13 > nr3)
                    {
                        nr4 = 3;
                    }
                }
                levelManager.SwapTarget1(nr4);
                levelManager.Clicked(myPrimal.myHex, false);
            }
            else
            {
                levelManager.Skip1(true);
            }
            return;
        }

        if (myPrimal.primalName == "AF_Abs") //Sim
        {
            if (levelManager.primalsOnBoardList[levelManager.listPointer].primalNumber < 900)
            {
                // Sums all five team-0 mana pools and compares the sum with 2 to 5 at random. Slot
                // 3 is used at or above the threshold, slot 4 below it.
                if (levelManager.player0Mana[0] + levelManager.player0Mana[1] + levelManager.player0Mana[2] + levelManager.player0Mana[3] + levelManager.player0Mana[4] >= 2 + Random.Range(0, 4))
                {
                    levelManager.SwapTarget1(3);
                    levelManager.Clicked(myPrimal.myHex, false);
                }
                else
                {
                    levelManager.SwapTarget1(4);
                    levelManager.Clicked(myPrimal.myHex, false);
                }
            }
            else levelManager.Skip1(true);
            return;
        }
















        // Re-reads the scene tiles before scoring attacks. Unlike the first refresh, Taken and
        // Block tiles keep their ice flag here, which FromIce and EmptyIce targeting read. Empty
        // tiles are not rewritten and keep their earlier entry.
        foreach (Transform child in mapRenderer.gridParent)
        {
            hexScriptRef = child.GetComponent<hexScript>();
            if (hexScriptRef.type == "Plain")
            {
                if (GM.mechataurOnField && GM.mechataurOverrodeHexes.Contains(hexScriptRef.hexId))
                {
                    ai_allHexTypes[hexScriptRef.hexId] = hexType.empty;
                    isIce[hexScriptRef.hexId] = false;
                }
                else if (GM.hortensiusOnField && GM.hortensiusOverrodeHexes.Contains(hexScriptRef.hexId))
                {
                    ai_allHexTypes[hexScriptRef.hexId] = hexType.empty;
                    isIce[hexScriptRef.hexId] = false;
                }
                else if (GM.inferiaOnField && GM.inferiaOverrodeHexes.Contains(hexScriptRef.hexId))
                {
                    ai_allHexTypes[hexScriptRef.hexId] = hexType.empty;
                    isIce[hexScriptRef.hexId] = false;
                }
                else if (GM.absOnField && GM.absOverrodeHexes.Contains(hexScriptRef.hexId))
                {
                    ai_allHexTypes[hexScriptRef.hexId] = hexType.empty;
                    isIce[hexScriptRef.hexId] = false;
                }
                else if (GM.catusOnField && GM.catusOverrodeHexes.Contains(hexScriptRef.hexId))
                {
                    ai_allHexTypes[hexScriptRef.hexId] = hexType.empty;
                    isIce[hexScriptRef.hexId] = false;
                }
                else if (GM.maestitiaOnField && GM.maestitiaOverrodeHexes.Contains(hexScriptRef.hexId))
                {
                    ai_allHexTypes[hexScriptRef.hexId] = hexType.empty;
                    isIce[hexScriptRef.hexId] = false;
                }
                else
                {
                    ai_allHexTypes[hexScriptRef.hexId] = hexType.plain;
                    if (hexScriptRef.isIce == true)
                    {
                        isIce[hexScriptRef.hexId] = true;
                    }
                    else
                    {
                        isIce[hexScriptRef.hexId] = false;
                    }
                }
            }
            else if (hexScriptRef.type == "Rock")
            {
                ai_allHexTypes[hexScriptRef.hexId] = hexType.highground;
                isIce[hexScriptRef.hexId] = false;
            }
            else if (hexScriptRef.type == "Water")
            {
                ai_allHexTypes[hexScriptRef.hexId] = hexType.water;
                isIce[hexScriptRef.hexId] = false;
            }
            else if (hexScriptRef.type == "Stone")
            {
                ai_allHexTypes[hexScriptRef.hexId] = hexType.stone;
                isIce[hexScriptRef.hexId] = false;
            }
            else if (hexScriptRef.type == "Taken")
            {
                ai_allHexTypes[hexScriptRef.hexId] = hexType.primal;
                if(hexScriptRef.isIce == true)
                {
                    isIce[hexScriptRef.hexId] = true;
                }
                else
                {
                    isIce[hexScriptRef.hexId] = false;
                }
            }
            else if (hexScriptRef.type == "Block")
            {
                ai_allHexTypes[hexScriptRef.hexId] = hexType.block;
                if (hexScriptRef.isIce == true)
                {
                    isIce[hexScriptRef.hexId] = true;
                }
                else
                {
                    isIce[hexScriptRef.hexId] = false;
                }
            }

        }

        // Defaults to attack 1 until some hex's attack-2 score wins.
        useAbility2 = false;

        myPrimal = levelManager.primalsOnBoardList[levelManager.listPointer].primalObj.GetComponent<MovePrimal>();
        // Every score starts at 0, and only a positive final score is chosen, so hexes no attack
        // can reach are never picked.
        foreach (Ai_hex hex in ai_hexes)
        {
            hex.value = 0;
        }

        // Attack 1 is scored only when its mana is affordable; otherwise all scores stay 0 for
        // attack 2 to beat.
        if (levelManager.player1Mana[myPrimal.abilityAttack1.mana_type] >= myPrimal.abilityAttack1.mana_value)
        {
            counter = 0;
            foreach (Ai_hex hex in ai_hexes)
            {
                if (mapRenderer.CalculateDistanceFromOrigin(counter, myPrimal.myHex) <= myPrimal.abilityAttack1.t_range && IsTargetValid(myPrimal.abilityAttack1, counter, false, false, true))
                {
                    // The primal's own hex is a target only when the ability includes its origin.
                    if (myPrimal.myHex != counter || myPrimal.abilityAttack1.t_includeOrigin)
                    {
                        // Abilities without damage or shields score only as ShieldSteal, by the
                        // shields of the primals on the target.
                        if (myPrimal.abilityAttack1.e_damage == 0 && myPrimal.abilityAttack1.e_shield == 0)
                        {
                            hex.value = 0;
                            hex.ability2DealMore = false;
                            foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
                            {
                                if (pob.primalObj.GetComponent<MovePrimal>().myHex == counter && myPrimal.abilityAttack1.e_spellType.value == "ShieldSteal") hex.value += pob.primalObj.GetComponent<MovePrimal>().shields;
                            }
                        }
                        else if (myPrimal.abilityAttack1.e_damage > myPrimal.abilityAttack1.e_shield)
                        {

                            // Area attacks score every primal within t_size of the centre that
                            // IsTargetValid accepts, with positive points for team 0 and negative
                            // for team 1.
                            if (myPrimal.abilityAttack1.t_size > 0)
                            {
                                if (myPrimal.abilityAttack1.e_spellType.value != "Line")
                                {
                                    counter1 = 0;
                                    foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
                                    {
                                        //Area of effect
                                        if (mapRenderer.CalculateDistanceFromOrigin(pob.primalObj.GetComponent<MovePrimal>().myHex, counter) <= myPrimal.abilityAttack1.t_size && IsTargetValid(myPrimal.abilityAttack1, pob.primalObj.GetComponent<MovePrimal>().myHex, true, true, false))
                                        {
                                            // A Ring skips the primal on the centre hex itself.
                                            if (myPrimal.abilityAttack1.e_spellType.value != "Ring" || mapRenderer.CalculateDistanceFromOrigin(pob.primalObj.GetComponent<MovePrimal>().myHex, counter) != 0)
                                            {
                                                // A kill here needs damage strictly above hp plus
                                                // shields: 5 damage against 5 hp and no shields is
                                                // not a kill.
                                                if (myPrimal.abilityAttack1.e_damage > pob.primalObj.GetComponent<MovePrimal>().currenthp + pob.primalObj.GetComponent<MovePrimal>().shields)
                                                {
                                                    if (pob.team == 0)
                                                    {
                                                        hex.value += (int)(myPrimal.abilityAttack1.e_damage * aggression * killMultiplier);
                                                        if (pob.tokens[1] == 1) hex.value += 10000;
                                                    }
                                                    else if (pob.team == 1)
                                                    {
                                                        hex.value -= (int)(myPrimal.abilityAttack1.e_damage * aggression * killMultiplier);
                                                    }
                                                }
                                                else
                                                {
                                                    if (pob.team == 0)
                                                    {
                                                        hex.value += (int)(myPrimal.abilityAttack1.e_damage * aggression);
                                                        if (pob.tokens[1] == 1) hex.value += 10000;
                                                    }
                                                    else if (pob.team == 1)
                                                    {
                                                        hex.value -= (int)(myPrimal.abilityAttack1.e_damage * aggression);
                                                    }
                                                }
                                            }
                                            
                                        }
                                        counter1++;
                                    }
                                }
                                else
                                {
                                    // Line attacks take the total LineDamage computes from the
                                    // acting primal through this hex.
                                    hex.value = (int)(LineDamage(counter, myPrimal.abilityAttack1) * aggression);
                                }
                            }
                            //Single target
                            else
                            {
                                // A block target costs the distance to the nearest team-0 primal.
                                // If the acting primal is stranded, it instead scores half the
                                // damage, so breaking out is still worth something.
                                if (ai_allHexTypes[counter] == hexType.block)
                                {
                                    hex.value = (int)(myPrimal.abilityAttack1.e_damage * blockValue * aggression) - DistanceToClosestEnemy(counter);
                                    if (stranded)// if it is a dead end
                                    {
                                        hex.value = (int)(myPrimal.abilityAttack1.e_damage * aggression / 2);
                                    }
                                }
                                else
                                {
                                    // The score is set, not added, for the primal on the hex. It
                                    // is negated for team 1, and the 10000 token bonus is added
                                    // after that sign flip.
                                    foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
                                    {
                                        if (pob.primalObj.GetComponent<MovePrimal>().myHex == counter)
                                        {
                                            //Deal damage
                                            if (myPrimal.abilityAttack1.e_damage > pob.primalObj.GetComponent<MovePrimal>().currenthp + pob.primalObj.GetComponent<MovePrimal>().shields)
                                            {
                                                hex.value = (int)((myPrimal.abilityAttack1.e_damage) * aggression * killMultiplier);
                                            }
                                            else
                                            {
                                                hex.value = (int)((myPrimal.abilityAttack1.e_damage) * aggression);
                                            }
                                            if (pob.team == 1) hex.value *= -1;
                                            if (pob.tokens[1] == 1) hex.value += 10000;
                                        }
                                    }
                                }

                            }
                            hex.ability2DealMore = false;
                        }
                        else
                        {
                            //Heal or shield
                            if (myPrimal.abilityAttack1.t_size > 0)
                            {
                                // Each primal in the area changes the score by e_shield, with the
                                // sign set by its team.
                                if (myPrimal.abilityAttack1.e_spellType.value != "Line")
                                {
                                    counter1 = 0;
                                    foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
                                    {
                                        //Area of effect
                                        if (mapRenderer.CalculateDistanceFromOrigin(pob.primalObj.GetComponent<MovePrimal>().myHex, counter) <= myPrimal.abilityAttack1.t_size && IsTargetValid(myPrimal.abilityAttack1, pob.primalObj.GetComponent<MovePrimal>().myHex, false, false, false))
                                        {
                                            //SHIELD OUT OR -IN CALCULATIONS
                                            if (pob.team == 0)
                                            {
                                                hex.value += myPrimal.abilityAttack1.e_shield;
                                            }
                                            else if (pob.team == 1)
                                            {
                                                hex.value -= myPrimal.abilityAttack1.e_shield;
                                            }
                                            else
                                            {
                                                // Primals whose team is neither 0 nor 1 count,
                                                // weighted by blockValue, only when the mean enemy
                                                // reach is at least this primal's.
                                                if (dmgOptimumRange0 >= dmgOptimumRange1) hex.value += (int)(myPrimal.abilityAttack1.e_shield * blockValue);
                                            }
                                        }
                                        counter1++;
                                    }
                                    // A zero-range Ring also counts the caster's own hex once.
                                    if (myPrimal.abilityAttack1.e_spellType.value == "Ring" && myPrimal.abilityAttack1.t_range == 0)
                                    {
                                        hex.value += myPrimal.abilityAttack1.e_shield;
                                    }
                                    
                                }
                                else
                                {
                                    hex.value = LineDamage(counter, myPrimal.abilityAttack1);
                                }
                            }
                            //Single target
                            else
                            {
                                // Shielding a block is worth e_shield * blockValue only when
                                // enemies out-reach this primal; otherwise it is worth 0.
                                if (ai_allHexTypes[counter] == hexType.block)
                                {
                                    if(dmgOptimumRange0 < dmgOptimumRange1)
                                    {
                                        hex.value = (int)(myPrimal.abilityAttack1.e_shield * blockValue);
                                    }
                                    else
                                    {
                                        hex.value = 0;
                                    }
                                }
                                else
                                {
                                    hex.value = myPrimal.abilityAttack1.e_shield;
                                }
                                
                            }
                            hex.ability2DealMore = false;

                            //Take negative effects away and ignore positive effects
                            foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
                            {
                                if (pob.primalObj.GetComponent<MovePrimal>().myHex == counter)
                                {
                                    counter1 = 0;
                                    // Token adjustment: per slot, +4 when the ability's token
                                    // exceeds the target's, and -4 when the ability's token is
                                    // negative and below the target's. Ability tokens 0,0,1 on a
                                    // target with 0,0,0 add 4.
                                    foreach (int i in myPrimal.abilityAttack1.tokens)
                                    {
                                        if (pob.tokens[counter1] < i)
                                        {
                                            hex.value += 4;
                                        }
                                        else if (i < pob.tokens[counter1] && i < 0)
                                        {
                                            hex.value -= 4;
                                        }
                                        counter1++;
                                    }
                                }
                            }
                        }
                    }
                }
                counter++;
            }
        }
        // Attack 2 is scored into valueCompare and replaces the hex's score only when strictly
        // greater, so ties stay with attack 1.
        if (levelManager.player1Mana[myPrimal.abilityAttack2.mana_type] >= myPrimal.abilityAttack2.mana_value)
        {
            counter = 0;
            foreach (Ai_hex hex in ai_hexes)
            {
                if (mapRenderer.CalculateDistanceFromOrigin(counter, myPrimal.myHex) <= myPrimal.abilityAttack2.t_range && IsTargetValid(myPrimal.abilityAttack2, counter, false, false, true))
                {
                    if (myPrimal.myHex != counter || myPrimal.abilityAttack2.t_includeOrigin)
                    {
                        // Reset per hex so one hex's attack-2 score never leaks into the next.
                        valueCompare = 0;
                        if (myPrimal.abilityAttack2.e_damage == 0 && myPrimal.abilityAttack2.e_shield == 0)
                        {
                            valueCompare = 0;
                            foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
                            {
                                if (pob.primalObj.GetComponent<MovePrimal>().myHex == counter && myPrimal.abilityAttack2.e_spellType.value == "ShieldSteal") valueCompare += pob.primalObj.GetComponent<MovePrimal>().shields;
                            }
                            if (valueCompare > hex.value)
                            {
                                hex.value = valueCompare;
                                hex.ability2DealMore = true;
                            }
                            else hex.ability2DealMore = false;
                        }
                        else if (myPrimal.abilityAttack2.e_damage > myPrimal.abilityAttack2.e_shield)
                        {
                            if (myPrimal.abilityAttack2.t_size > 0)
                            {
                                if (myPrimal.abilityAttack2.e_spellType.value != "Line")
                                {
                                    counter1 = 0;
                                    foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
                                    {
                                        //Area of effect
                                        if (mapRenderer.CalculateDistanceFromOrigin(pob.primalObj.GetComponent<MovePrimal>().myHex, counter) <= myPrimal.abilityAttack2.t_size && IsTargetValid(myPrimal.abilityAttack2, pob.primalObj.GetComponent<MovePrimal>().myHex, true, true, false))
                                        {
                                            if (myPrimal.abilityAttack2.e_spellType.value != "Ring" || mapRenderer.CalculateDistanceFromOrigin(pob.primalObj.GetComponent<MovePrimal>().myHex, counter) != 0)
                                            {
                                                // Area damage from attack 2 uses killMultiplier only
                                                // on team-0 primals; team-1 primals subtract plain
                                                // damage times aggression.
                                                if (pob.team == 0)
                                                {
                                                    if (myPrimal.abilityAttack2.e_damage > pob.primalObj.GetComponent<MovePrimal>().currenthp + pob.primalObj.GetComponent<MovePrimal>().shields)
                                                    {
                                                        valueCompare += (int)(myPrimal.abilityAttack2.e_damage * aggression * killMultiplier);
                                                    }
                                                    else
                                                    {
                                                        valueCompare += (int)(myPrimal.abilityAttack2.e_damage * aggression);
                                                    }
                                                    if (pob.tokens[1] == 1) valueCompare += 10000;
                                                }
                                                else if (pob.team == 1)
                                                {
                                                    valueCompare -= (int)(myPrimal.abilityAttack2.e_damage * aggression);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    valueCompare = (LineDamage(counter, myPrimal.abilityAttack2));
                                }
                                
                            }
                            //Single target
                            else
                            {
                                if (ai_allHexTypes[counter] == hexType.block)
                                {
                                    // Same stranded rule as attack 1: block damage minus enemy
                                    // distance, or half damage when stranded.
                                    valueCompare = (int)(myPrimal.abilityAttack2.e_damage * blockValue * aggression) - DistanceToClosestEnemy(counter);
                                    if (stranded)// if it is a dead end
                                    {
                                        valueCompare = (int)(myPrimal.abilityAttack2.e_damage * aggression / 2);
                                    }
                                }
                                else
                                {
                                    // Single primal targets score damage times aggression, without
                                    // a kill multiplier, negated for team 1 and then raised by
                                    // 10000 for a token in slot 1.
                                    foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
                                    {
                                        if (pob.primalObj.GetComponent<MovePrimal>().myHex == counter)
                                        {
                                            //Deal damage
                                            valueCompare = (int)((myPrimal.abilityAttack2.e_damage) * aggression);

                                            if (pob.team == 1) valueCompare *= -1;
                                            if (pob.tokens[1] == 1) valueCompare += 10000;
                                        }
                                    }
                                }

                            }

                            //Take negative effects away and ignore positive effects
                            foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
                            {
                                if (pob.primalObj.GetComponent<MovePrimal>().myHex == counter)
                                {
                                    counter1 = 0;
                                    foreach (int i in myPrimal.abilityAttack2.tokens)
                                    {
                                        if (pob.tokens[counter1] < i)
                                        {
                                            valueCompare += 4;
                                        }
                                        else if (i < pob.tokens[counter1] && i < 0)
                                        {
                                            valueCompare -= 4;
                                        }
                                        counter1++;
                                    }
                                }
                            }
                            // An ability named DesertTokens scores -9999, so attack 2 with that
                            // name does not win against any higher attack-1 score.
                            if (myPrimal.abilityAttack2.abilityName == "DesertTokens")
                            {
                                valueCompare = -9999;
                            }
                            if (valueCompare > hex.value)
                            {
                                hex.value = valueCompare;
                                hex.ability2DealMore = true;
                            }
                            else hex.ability2DealMore = false;
                        }
                        else
                        {
                            if (myPrimal.abilityAttack2.t_size > 0)
                            {
                                if (myPrimal.abilityAttack2.e_spellType.value != "Line")
                                {
                                    counter1 = 0;
                                    foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
                                    {
                                        //Area of effect
                                        if (mapRenderer.CalculateDistanceFromOrigin(pob.primalObj.GetComponent<MovePrimal>().myHex, counter) <= myPrimal.abilityAttack2.t_size && IsTargetValid(myPrimal.abilityAttack2, pob.primalObj.GetComponent<MovePrimal>().myHex, false, false, false))
                                        {
                                            // Shield gain is capped by the room left, maxhp -
                                            // shields. A primal with maxhp 10 and shields 7 gains
                                            // at most 3 from a 5-shield spell. The gain subtracts
                                            // for team 0 and adds for team 1.
                                            shieldOverride = pob.primalObj.GetComponent<MovePrimal>().maxhp - pob.primalObj.GetComponent<MovePrimal>().shields;
                                            if (shieldOverride < myPrimal.abilityAttack2.e_shield)
                                            {
                                                if (pob.team == 0)
                                                {
                                                    valueCompare -= shieldOverride;
                                                }
                                                else if (pob.team == 1)
                                                {
                                                    valueCompare += shieldOverride;
                                                }
                                                else if (myPrimal.abilityAttack2.e_hexInteraction == "bushToShield")
                                                {
                                                    valueCompare += shieldOverride;
                                                }
                                            }
                                            else
                                            {
                                                if (pob.team == 0)
                                                {
                                                    valueCompare -= myPrimal.abilityAttack2.e_shield;
                                                }
                                                else if (pob.team == 1)
                                                {
                                                    valueCompare += myPrimal.abilityAttack2.e_shield;
                                                }

                                                else
                                                {
                                                    valueCompare += myPrimal.abilityAttack2.e_shield;
                                                }
                                            }
                                        }
                                        counter1++;
                                    }
                                    // A zero-range Ring removes one e_shield from the total.
                                    if (myPrimal.abilityAttack2.e_spellType.value == "Ring" && myPrimal.abilityAttack2.t_range == 0)
                                    {
                                        valueCompare -= myPrimal.abilityAttack2.e_shield;
                                    }
                                    // bushToShield adds its e_shield once, then for each blockade
                                    // within t_size adds what the caster itself can still absorb,
                                    // capped by e_shield.
                                    if (myPrimal.abilityAttack2.e_hexInteraction == "bushToShield")
                                    {
                                        valueCompare += myPrimal.abilityAttack2.e_shield;
                                        counter1 = 0;
                                        foreach (blockadeOnBoard blob in levelManager.blockadesOnBoardList)
                                        {
                                            if (mapRenderer.CalculateDistanceFromOrigin(blob.blockadeHexNumber, counter) <= myPrimal.abilityAttack2.t_size)
                                            {
                                                shieldOverride = myPrimal.maxhp - myPrimal.shields;
                                                if (shieldOverride < myPrimal.abilityAttack2.e_shield)
                                                {
                                                    valueCompare += shieldOverride;
                                                }
                                                else
                                                {
                                                    valueCompare += myPrimal.abilityAttack2.e_shield;
                                                }
                                            }
                                            counter1++;
                                        }
                                    }
                                }
                                else
                                {
                                    valueCompare = LineDamage(counter, myPrimal.abilityAttack2);
                                }
                            }
                            //Single target
                            else
                            {
                                // Shielding a block is worth e_shield * blockValue only when
                                // enemies out-reach this primal.
                                if (ai_allHexTypes[counter] == hexType.block)
                                {
                                    if (dmgOptimumRange0 < dmgOptimumRange1)
                                    {
                                        valueCompare = (int)(myPrimal.abilityAttack2.e_shield * blockValue);
                                    }
                                    else
                                    {
                                        valueCompare = 0;
                                    }
                                }
                                else
                                {
                                    foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
                                    {
                                        if (pob.primalObj.GetComponent<MovePrimal>().myHex == counter)
                                        {
                                            // A single primal target scores the shield it can
                                            // actually absorb, min(maxhp - shields, e_shield),
                                            // regardless of team.
                                            shieldOverride = pob.primalObj.GetComponent<MovePrimal>().maxhp - pob.primalObj.GetComponent<MovePrimal>().shields;
                                            if (shieldOverride < myPrimal.abilityAttack2.e_shield)
                                            {
                                                valueCompare = shieldOverride;
                                            }
                                            else
                                            {
                                                valueCompare = myPrimal.abilityAttack2.e_shield;
                                            }
                                        }
                                    }
                                }
                            }

                            foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
                            {
                                if (pob.primalObj.GetComponent<MovePrimal>().myHex == counter)
                                {
                                    counter1 = 0;
                                    foreach (int i in myPrimal.abilityAttack2.tokens)
                                    {
                                        if (pob.tokens[counter1] < i)
                                        {
                                            valueCompare += 4;
                                        }
                                        else if (i < pob.tokens[counter1] && i < 0)
                                        {
                                            valueCompare -= 4;
                                        }
                                        counter1++;
                                    }
                                }
                            }
                            // An ability named NatureSacrifice scores -9999, so attack 2 with that
                            // name does not win against any higher attack-1 score.
                            if (myPrimal.abilityAttack2.abilityName == "NatureSacrifice")
                            {
                                valueCompare = -9999;
                            }
                            if (valueCompare > hex.value)
                            {
                                hex.value = valueCompare;
                                hex.ability2DealMore = true;
                            }
                            else hex.ability2DealMore = false;
                        }
                    }
                }
                counter++;
            }
        }






        // Starting the best score at 0 means only positive scores win. Strict > keeps the lowest
        // hex id on ties, and useAbility2 follows the winning hex.
        proposedMove = -1;
        proposedMoveVal = 0;
        counter = 0;
        foreach (Ai_hex hex in ai_hexes)
        {
            if (hex.value > proposedMoveVal)
            {
                proposedMoveVal = hex.value;
                proposedMove = counter;
                if (hex.ability2DealMore)
                {
                    useAbility2 = true;
                }
                else
                {
                    useAbility2 = false;
                }
            }
            counter++;
        }

        // No positive score: the attack step is skipped and counted as a skip.
        if (proposedMove == -1)
        {
            levelManager.Skip1(true);
            skipCounter++;
            return;
        }

        elevated = false;
        foreach (Transform child in mapRenderer.gridParent)
        {
            hexScriptRef = child.GetComponent<hexScript>();
            if (hexScriptRef.hexId == proposedMove)
            {
                elevated = hexScriptRef.isElevated;
            }
        }
        // Slot 4 is attack 2 and slot 3 is attack 1, clicked on the chosen target hex with its
        // elevation.
        if (useAbility2)
        {
            levelManager.SwapTarget1(4);
            levelManager.Clicked(proposedMove, elevated);
        }
        else
        {
            levelManager.SwapTarget1(3);
            levelManager.Clicked(proposedMove, elevated);
        }
    }

    /// <summary>
    /// Answers whether hexId is a legal target for thisAbility. enemy says whose ability it is
    /// (true for team 0), attack marks attack checks, and origin distinguishes checks on a target
    /// from checks on an area hex. The hex-type checks can return true early, which skips the team
    /// filter below. Otherwise a primal on the hex must match the ability's team rule, and a Taken
    /// ability then needs an occupied hex.
    /// </summary>
    private bool IsTargetValid(ability thisAbility, int hexId, bool enemy, bool attack, bool origin)
    {
        overrideTaken = false;
        // A team-1 attack with Taken targeting skips the type checks and relies on the Taken rules
        // at the end.
        if (enemy == false && attack == true && thisAbility.t_type.value == "Taken")
        {
            overrideTaken = true;
        }
        else if (enemy == true && attack == true && thisAbility.t_type.value == "Taken")
        {
            // A team-0 attack with Taken targeting accepts any standable or occupied hex at once,
            // so it is not filtered by team.
            if (ai_allHexTypes[hexId] == hexType.plain || ai_allHexTypes[hexId] == hexType.highground || ai_allHexTypes[hexId] == hexType.primal || ai_allHexTypes[hexId] == hexType.primal_h || ai_allHexTypes[hexId] == hexType.block)
            {
                return true;
            }
        }
        else
        {
            // Each t_type string maps to the hexType or ice flag it accepts; the first match
            // returns true.
            if (thisAbility.t_type.value == "Hex" && ai_allHexTypes[hexId] != hexType.empty)
            {
                return true;
            }
            if (thisAbility.t_type.value == "Empty" && ai_allHexTypes[hexId] == hexType.empty)
            {
                return true;
            }
            if (thisAbility.t_type.value == "Plain" && ai_allHexTypes[hexId] == hexType.plain)
            {
                return true;
            }
            // A zero-range Ring of type Plain may also be cast on an occupied hex when checked as
            // the origin, which covers the caster's own hex.
            if(thisAbility.t_type.value == "Plain" && thisAbility.e_spellType.value == "Ring" && thisAbility.t_range == 0 && ai_allHexTypes[hexId] == hexType.primal && origin)
            {
                return true;
            }
            if (thisAbility.t_type.value == "Water" && ai_allHexTypes[hexId] == hexType.water)
            {
                return true;
            }
            if (thisAbility.t_type.value == "Block" && ai_allHexTypes[hexId] == hexType.block)
            {
                return true;
            }
            // A non-empty hex also passes for a Block attack when the nearest blockade is within
            // t_size. With no blockades, DistanceToClosestBlock returns 999, so this case never
            // passes.
            if (thisAbility.t_type.value == "Block" && ai_allHexTypes[hexId] != hexType.empty)
            {
                if (attack == true && DistanceToClosestBlock(hexId) <= thisAbility.t_size)
                {
                    return true;
                }
            }
            if (thisAbility.t_type.value == "Stone" && ai_allHexTypes[hexId] == hexType.stone)
            {
                return true;
            }
            if (thisAbility.t_type.value == "LandingZone")
            {
                if (ai_allHexTypes[hexId] == hexType.plain || ai_allHexTypes[hexId] == hexType.highground)
                {
                    return true;
                }
            }
            if(thisAbility.t_type.value == "HexManipulation")
            {
                if (ai_allHexTypes[hexId] == hexType.plain || ai_allHexTypes[hexId] == hexType.highground || ai_allHexTypes[hexId] == hexType.water || ai_allHexTypes[hexId] == hexType.stone)
                {
                    return true;
                }
            }
            if (thisAbility.t_type.value == "FromIce" && isIce[hexId] == true)
            {
                return true;
            }
            if (thisAbility.t_type.value == "EmptyIce" && isIce[hexId] == true && ai_allHexTypes[hexId] == hexType.plain)
            {
                return true;
            }
            // FromEmpty requires an empty hex when checked as the origin and accepts any hex
            // otherwise.
            if (thisAbility.t_type.value == "FromEmpty" && origin == true && ai_allHexTypes[hexId] == hexType.empty)
            {
                return true;
            }
            if (thisAbility.t_type.value == "FromEmpty" && origin == false)
            {
                return true;
            }
            if (thisAbility.t_type.value == "CanBeFrozen")
            {
                // CanBeFrozen accepts plain hexes that are not ice yet, or the caster's occupied
                // hex for a zero-range Ring.
                if (ai_allHexTypes[hexId] == hexType.plain || (thisAbility.e_spellType.value == "Ring" && thisAbility.t_range == 0 && ai_allHexTypes[hexId] == hexType.primal)) //Hex, not water, not rock
                {
                    if (isIce[hexId] == false)
                    {
                        return true;
                    }
                }
            }
            if (thisAbility.t_type.value == "CanBeElevated" && ai_allHexTypes[hexId] != hexType.empty && ai_allHexTypes[hexId] != hexType.water) //Plain, Stone, Block, Rock
            {
                return true;
            }
        }


        // A primal on the hex passes only when (t_enemies == enemy) and it is on team 1, or
        // (t_enemies != enemy) and it is on team 0. Any other combination, including a team other
        // than 0 or 1, returns false. An empty hex skips this filter.
        foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
        {
            if (pob.primalObj.GetComponent<MovePrimal>().myHex == hexId)
            {
                if (thisAbility.t_enemies == true && enemy == true && pob.team == 1)
                {

                }
                else if (thisAbility.t_enemies == false && enemy == false && pob.team == 1)
                {

                }
                else if (thisAbility.t_enemies == false && enemy == true && pob.team == 0)
                {

                }
                else if (thisAbility.t_enemies == true && enemy == false && pob.team == 0)
                {

                }
                else
                {
                    return false;
                }
            }
        }
        // A damaging Taken ability, or one that includes blockades, may target primals and blocks;
        // other Taken abilities only target primals.
        if (thisAbility.t_type.value == "Taken" && thisAbility.e_damage > 0 || (thisAbility.t_type.value == "Taken" && thisAbility.t_includeBlockade == true))
        {
            if ((thisAbility.t_type.value == "Taken" || overrideTaken) && (ai_allHexTypes[hexId] == hexType.primal || ai_allHexTypes[hexId] == hexType.primal_h || ai_allHexTypes[hexId] == hexType.block))
            {
                return true;
            }
        }
        else if(thisAbility.t_type.value == "Taken" || overrideTaken)
        {
            if (ai_allHexTypes[hexId] == hexType.primal || ai_allHexTypes[hexId] == hexType.primal_h)
            {
                return true;
            }
        }





        // Reached when no type rule matched, or a Taken ability pointed at an unoccupied hex.
        return false;
    }

    /// <summary>
    /// Returns one reach figure (t_range + t_size) for a primal. When exactly one attack has
    /// positive damage and the other negative damage, that attack's reach is used; otherwise the
    /// smaller of the two. Reaches 2+1 and 4+0 with both damaging give 3.
    /// </summary>
    private float CalculateMediumRange(MovePrimal primal)
    {
        if (primal.abilityAttack1.e_damage > 0 && primal.abilityAttack2.e_damage < 0)
        {
            return primal.abilityAttack1.t_range + primal.abilityAttack1.t_size;
        }
        else if (primal.abilityAttack1.e_damage < 0 && primal.abilityAttack2.e_damage > 0)
        {
            return primal.abilityAttack2.t_range + primal.abilityAttack2.t_size;
        }
        else if (primal.abilityAttack1.t_range + primal.abilityAttack1.t_size < primal.abilityAttack2.t_range + primal.abilityAttack2.t_size)
        {
            return primal.abilityAttack1.t_range + primal.abilityAttack1.t_size;
        }
        else
        {
            return primal.abilityAttack2.t_range + primal.abilityAttack2.t_size;
        }
    }

    /// <summary>
    /// Scores a line ability aimed at id, running in the direction from the acting primal to id.
    /// Primals on the collected hexes add or subtract damage times aggression and shield by team. A
    /// team-0 primal with token slot 1 equal to 1 multiplies the whole running total by 100.
    /// </summary>
    private int LineDamage(int id, ability currentAbility)
    {
        LineCalcResult = 0;
        levelManager.CalculateDir(levelManager.primalsOnBoardList[levelManager.listPointer].primalObj.GetComponent<MovePrimal>().myHex, id);
        refrenceX = levelManager.finX;
        refrenceY = levelManager.finY;
        lastCheckedId = id;
        idAdded = false;
        hexChildren = new List<int>();


        // For h from 1 to t_size, the grid is scanned for hexes within h of id whose direction
        // from the last added hex matches the reference direction. Each match becomes the new last
        // hex, so the line grows one step further per round.
        for (int h = 1; h <= currentAbility.t_size; h++)
        {

            foreach (Transform child in mapRenderer.gridParent)
            {
                if (child.GetComponent<hexScript>().hexId == id && idAdded == false)
                {
                    idAdded = true;
                    hexChildren.Add(id);
                }
                else if (mapRenderer.CalculateDistanceFromOrigin(id, child.GetComponent<hexScript>().hexId) <= h)
                {
                    levelManager.CalculateDir(lastCheckedId, child.GetComponent<hexScript>().hexId);
                    if (levelManager.finX == refrenceX && levelManager.finY == refrenceY)
                    {
                        refrenceX = levelManager.finX;
                        refrenceY = levelManager.finY;
                        lastCheckedId = child.GetComponent<hexScript>().hexId;
                        hexChildren.Add(child.GetComponent<hexScript>().hexId);
                    }
                }
            }

        }
        // A hex that appears twice in hexChildren scores its primal twice.
        foreach (int hexCh in hexChildren)
        {
            foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
            {
                if (pob.primalObj.GetComponent<MovePrimal>().myHex == hexCh)
                {
                    if (pob.team == 0)
                    {
                        LineCalcResult += (int)(currentAbility.e_damage * aggression);
                        LineCalcResult -= (int)(currentAbility.e_shield);
                        // Because this multiplies the running total, the order of primals along
                        // the line changes the result.
                        if (pob.tokens[1] == 1) LineCalcResult *= 100;
                    }
                    else if (pob.team == 1)
                    {
                        LineCalcResult -= (int)(currentAbility.e_damage * aggression);
                        LineCalcResult += (int)(currentAbility.e_shield);
                    }
                        
                    else if (dmgOptimumRange0 >= dmgOptimumRange1)
                    {
                        LineCalcResult += (int)(currentAbility.e_damage * blockValue * aggression);
                        LineCalcResult -= (int)(currentAbility.e_shield * blockValue);
                    }
                }
            }
        }

        return LineCalcResult;
    }

    /// <summary>
    /// Returns team-1 pushers minus team-0 pushers, where a pusher has a push in either attack. The
    /// team-1 count starts at 1, so two team-1 pushers and one team-0 pusher give 3 - 1 = 2.
    /// </summary>
    private int HowManyPushers()
    {
        pushers0 = 0;
        pushers1 = 1;
        foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
        {
            if (pob.primalObj.GetComponent<MovePrimal>().abilityAttack1.e_isPush || pob.primalObj.GetComponent<MovePrimal>().abilityAttack2.e_isPush)
            {
                if (pob.team == 0) pushers0++;
                else pushers1++;
            }
        }

        return pushers1 - pushers0;
    }

    /// <summary>
    /// Integer mean of hex distances from every primal to hex: distances 1, 2 and 4 give 7 / 3 = 2.
    /// With no primals the divisor is 0 and the integer division throws. On the path from
    /// UpdateAIMapUnderstanding the list holds at least one team-0 primal.
    /// </summary>
    private int AverageDistanceToAll(int hex)
    {
        dist = 0;
        counter1 = 0;
        foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
        {
            dist += mapRenderer.CalculateDistanceFromOrigin(pob.primalObj.GetComponent<MovePrimal>().myHex, hex);
            counter1++;
        }
        return (dist / counter1);
    }

    /// <summary>
    /// Returns 999 when there is no team-0 primal. Callers that scale it by freezeValue then get a
    /// very large penalty.
    /// </summary>
    private int DistanceToClosestEnemy(int hex)
    {
        dist = 999;
        foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
        {
            if (pob.team == 0 && mapRenderer.CalculateDistanceFromOrigin(pob.primalObj.GetComponent<MovePrimal>().myHex, hex) < dist)
            {
                dist = mapRenderer.CalculateDistanceFromOrigin(pob.primalObj.GetComponent<MovePrimal>().myHex, hex);
            }
        }
        return dist;
    }

    /// <summary>
    /// Returns 999 when there is no team-1 primal, which makes the changeToIce score strongly
    /// negative.
    /// </summary>
    private int DistanceToClosestAlly(int hex)
    {
        dist = 999;
        foreach (primalOnBoard pob in levelManager.primalsOnBoardList)
        {
            if (pob.team == 1 && mapRenderer.CalculateDistanceFromOrigin(pob.primalObj.GetComponent<MovePrimal>().myHex, hex) < dist)
            {
                dist = mapRenderer.CalculateDistanceFromOrigin(pob.primalObj.GetComponent<MovePrimal>().myHex, hex);
            }
        }
        return dist;
    }

    /// <summary>
    /// Uses each blockade's Blockade.myHex and returns 999 when there are no blockades.
    /// </summary>
    private int DistanceToClosestBlock(int hex)
    {
        dist = 999;
        foreach (blockadeOnBoard blob in levelManager.blockadesOnBoardList)
        {
            if (mapRenderer.CalculateDistanceFromOrigin(blob.blockadeObj.GetComponent<Blockade>().myHex, hex) < dist)
            {
                dist = mapRenderer.CalculateDistanceFromOrigin(blob.blockadeObj.GetComponent<Blockade>().myHex, hex);
            }
        }
        return dist;
    }

    /// <summary>
    /// Debug overlay: labels every hex the acting primal can move to with "Mov" and hides the rest.
    /// It reads the combined ai_hexes data.
    /// </summary>
    public void ShowMov()
    {
        GM.showHexNumbers = true;
        foreach(Transform child in mapRenderer.gridParent)
        {
            if(ai_hexes[child.GetComponent<hexScript>().hexId].reachableByMovMe)
            {
                child.GetComponent<hexScript>().SwapText("Mov");
            }
            else
            {
                child.GetComponent<hexScript>().HideText();
            }
        }
    }

    /// <summary>
    /// Same overlay from ai_mono_hexes, so it shows the last single-primal pass rather than the
    /// combined result.
    /// </summary>
    public void ShowMov2()
    {
        GM.showHexNumbers = true;
        foreach (Transform child in mapRenderer.gridParent)
        {
            if (ai_mono_hexes[child.GetComponent<hexScript>().hexId].reachableByMovMe)
            {
                child.GetComponent<hexScript>().SwapText("Mov");
            }
            else
            {
                child.GetComponent<hexScript>().HideText();
            }
        }
    }

    /// <summary>
    /// Debug overlay with the summed damage every hex can expect from team 0.
    /// </summary>
    public void ShowDmg()
    {
        GM.showHexNumbers = true;
        foreach (Transform child in mapRenderer.gridParent)
        {
            child.GetComponent<hexScript>().SwapText(ai_hexes[child.GetComponent<hexScript>().hexId].damageToBeReceived.ToString());
        }
    }

    /// <summary>
    /// Debug overlay with the damage the acting primal can deal from each hex.
    /// </summary>
    public void ShowDmgDealt()
    {
        GM.showHexNumbers = true;
        foreach (Transform child in mapRenderer.gridParent)
        {
            child.GetComponent<hexScript>().SwapText(ai_hexes[child.GetComponent<hexScript>().hexId].damageToBeDealt.ToString());
        }
    }

    /// <summary>
    /// Debug overlay of hex scores; values of -10000 or lower are hidden. After MakeDecision2 these
    /// are attack scores, not movement scores.
    /// </summary>
    public void ShowValue()
    {
        GM.showHexNumbers = true;
        foreach (Transform child in mapRenderer.gridParent)
        {
            if(ai_hexes[child.GetComponent<hexScript>().hexId].value > -10000)
            {
                child.GetComponent<hexScript>().SwapText(ai_hexes[child.GetComponent<hexScript>().hexId].value.ToString());
            }
            else
            {
                child.GetComponent<hexScript>().HideText();
            }
        }
    }

    /// <summary>
    /// Clears every overlay label and turns the GM display flag off.
    /// </summary>
    public void StopShow()
    {
        GM.showHexNumbers = false;
        foreach (Transform child in mapRenderer.gridParent)
        {
            child.GetComponent<hexScript>().HideText();
        }
    }

    /// <summary>
    /// Waits 0.2 seconds of game time so the board analysis has settled, then runs the move
    /// decision.
    /// </summary>
    IEnumerator WaitForDecision1()
    {
        yield return new WaitForSeconds(0.2f);
        MakeDecision1();
    }
}
