/*
 * Battle helpers for LevelManager: timed coroutines, hex direction and random targeting, zone
 * markers, and the hover and inspect UI that links board hexes, the order bar and the info panel.
 * Units are found through the two board lists, either by the hex their MovePrimal or Blockade
 * reports or by primalNumber against order-bar entries. The info methods share the rmbName and
 * enemy fields. The highlight methods share counter and the static GM hover state, so a highlight
 * started by HighlightOrderbarPiece is meant to be undone by StopHighlightingOrderbarPiece.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using Random = UnityEngine.Random;
using UnityEngine.UI;

public partial class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Lookups by hex compare each entry's MovePrimal.myHex, and lookups from the order bar compare
    /// primalNumber.
    /// </summary>
    public List<primalOnBoard> primalsOnBoardList = new List<primalOnBoard>();
    public List<blockadeOnBoard> blockadesOnBoardList = new List<blockadeOnBoard>();
    List<int> availableHexes = new List<int>(), hexChildren = new List<int>();

    List<bool> availableHexesMov = new List<bool>();
    List<int> availableHexes2 = new List<int>();
    List<bool> availableHexesMov2 = new List<bool>();
    public bool[] manaNotNeeded = new bool[5];
    public bool[] negateSkip = new bool[5];

    private int[] mechataurSwipehexesL = { 52, 53, 54, 62, 63, 64, 65 };
    private int[] mechataurSwipehexesR = { 55, 56, 57, 65, 66, 67, 68 };

    int speedCash = 25;

    bool firstSwipe = true;

    /// <summary>
    /// Scales mana crystal id in steps of 0.1 every 0.025 s. With negative true it swells to about
    /// 1.5 and back, otherwise it shrinks to about 0.5 and back, roughly a quarter second either
    /// way. The wait is not divided by GM.gameSpeed.
    /// </summary>
    IEnumerator Pulse(int id, bool negative)
{
    Vector3 pulseVector = new Vector3(1, 1, 1);
    pulseRectTransform = manaCrystals[id].GetComponent<RectTransform>();
    if (negative)
    {
        while (pulseVector.x < 1.5f)
        {
            pulseVector = new Vector3(pulseVector.x + 0.1f, pulseVector.y + 0.1f, pulseVector.z);
            pulseRectTransform.localScale = pulseVector;
            yield return new WaitForSeconds(0.025f);
        }
        while (pulseVector.x > 1)
        {
            pulseVector = new Vector3(pulseVector.x - 0.1f, pulseVector.y - 0.1f, pulseVector.z);
            pulseRectTransform.localScale = pulseVector;
            yield return new WaitForSeconds(0.025f);
        }
    }
    else
    {
        while (pulseVector.x > 0.5f)
        {
            pulseVector = new Vector3(pulseVector.x - 0.1f, pulseVector.y - 0.1f, pulseVector.z);
            pulseRectTransform.localScale = pulseVector;
            yield return new WaitForSeconds(0.025f);
        }
        while (pulseVector.x < 1)
        {
            pulseVector = new Vector3(pulseVector.x + 0.1f, pulseVector.y + 0.1f, pulseVector.z);
            pulseRectTransform.localScale = pulseVector;
            yield return new WaitForSeconds(0.025f);
        }
    }
    // Repeated 0.1 float steps can stop slightly off 1, so this snaps the crystal back to exact
    // unit scale.
    pulseRectTransform.localScale = new Vector3(1, 1, 1);
}

    /// <summary>
    /// The delay is divided by GM.gameSpeed, so length 2 at speed 2 waits 1 s. The AI then waits
    /// frame by frame until the tokens tutorial closes, and it starts its map update only if the
    /// match is not ending.
    /// </summary>
    IEnumerator AiBattleStart(float length)
    {
        yield return new WaitForSeconds(length / GM.gameSpeed);
        while (GM.tokensTutorialOn)
            yield return new WaitForEndOfFrame();
        if (!matchEnding)
            StartCoroutine(ai.UpdateAIMapUnderstanding());
    }
    /// <summary>
    /// Uses the same speed-scaled delay as AiBattleStart but calls MakeDecision2 with no tutorial
    /// or match-ending check.
    /// </summary>
    IEnumerator AiDecision2(float length)
    {
        yield return new WaitForSeconds(length / GM.gameSpeed);
        ai.MakeDecision2();
    }

    IEnumerator WaitWithInput(float howLong)
    {
        yield return new WaitForSeconds(howLong);
        if (!matchEnding)
            GM.cannotAlterACtion = false;
        // GM.hoverOn holds the hovered hex id, and -1 skips this step. The matching hex gets
        // HoverStart again so its hover state shows once input is back.
        if (GM.hoverOn != -1)
        {
            foreach (Transform h in mapRenderer.gridParent)
            {
                if (h.GetComponent<hexScript>().hexId == GM.hoverOn)
                {
                    h.GetComponent<hexScript>().HoverStart();
                }
            }
        }
    }

    /// <summary>
    /// Converts both indices to row-major coordinates (x = id % gridSize, y = id / gridSize). finY
    /// is 1 when hex2 has a smaller row, -1 for a larger row and 0 for the same row. finX follows
    /// the column difference, and on a shared column it uses the parity of hex1's row: 1 for even,
    /// -1 for odd. With gridSize 10, hex1 23 (3,2) and hex2 13 (3,1) give finY 1 and finX 1.
    /// </summary>
    public void CalculateDir(int hex1, int hex2)
    {
        x1 = hex1 % mapRenderer.gridSize;
        y1 = hex1 / mapRenderer.gridSize;
        x2 = hex2 % mapRenderer.gridSize;
        y2 = hex2 / mapRenderer.gridSize;
        finY = 0;
        finX = 0;
        if (y1 == y2) finY = 0;
        if (y1 > y2) finY = 1;
        if (y1 < y2) finY = -1;
        if (x1 > x2) finX = -1;
        if (x1 < x2) finX = 1;
        if (x1 == x2 && y1 % 2 == 0) finX = 1;
        if (x1 == x2 && y1 % 2 != 0) finX = -1;
    }

    int randomFromRange = -1;
    /// <summary>
    /// Collects each hex within radius of startHex that fits hexType and returns one at random, or
    /// -1 if none fit. Besides exact type names, "Hex" accepts any type except Empty,
    /// "HexManipulation" accepts Rock, Plain, Water and Stone, and "LandingZone" accepts Rock and
    /// Plain.
    /// </summary>
    public int RandomOfTypeInRange(int startHex, int radius, string hexType, bool targetEnemies, bool targetBlockade)
    {
        randomFromRange = -1;
        randomHexList = new List<int>();
        foreach (Transform h in mapRenderer.gridParent)
        {

            if (mapRenderer.CalculateDistanceFromOrigin(startHex, h.GetComponent<hexScript>().hexId) <= radius)
            {
                // "Taken" filters on occupancy relative to the primal at listPointer. Because &&
                // binds tighter than ||, the enemy test means another team that is neither -1 nor
                // 2, or team 2 when targetBlockade is set. The ally test means the same team, or 2
                // when targetBlockade is set.
                if (hexType == "Taken")
                {
                    if (targetEnemies && (primalsOnBoardList[listPointer].team != h.GetComponent<hexScript>().takenByTeam && h.GetComponent<hexScript>().takenByTeam != -1 && h.GetComponent<hexScript>().takenByTeam != 2 || targetEnemies && h.GetComponent<hexScript>().takenByTeam == 2 && targetBlockade != false))
                    {
                        randomHexList.Add(h.GetComponent<hexScript>().hexId);
                    }
                    else if (!targetEnemies && (primalsOnBoardList[listPointer].team == h.GetComponent<hexScript>().takenByTeam || h.GetComponent<hexScript>().takenByTeam == 2 && targetBlockade != false))
                    {
                        randomHexList.Add(h.GetComponent<hexScript>().hexId);
                    }
                }
                else if (hexType == h.GetComponent<hexScript>().type || hexType == "Hex" && h.GetComponent<hexScript>().type != "Empty" || hexType == "HexManipulation" && (h.GetComponent<hexScript>().type == "Rock" || h.GetComponent<hexScript>().type == "Plain" || h.GetComponent<hexScript>().type == "Water" || h.GetComponent<hexScript>().type == "Stone") || hexType == "LandingZone" && (h.GetComponent<hexScript>().type == "Rock" || h.GetComponent<hexScript>().type == "Plain"))
                {
                    randomHexList.Add(h.GetComponent<hexScript>().hexId);
                }
            }
            // The pick is redrawn after every hex, so the returned value comes from the full list.
            // Random.Range with ints excludes its upper bound, which keeps the index valid.
            if (randomHexList.Count > 0)
                randomFromRange = randomHexList[Random.Range(0, randomHexList.Count)];
        }
        return randomFromRange;
    }

    /// <summary>
    /// Hex ids not found in the grid and hexes of type Empty get no marker.
    /// </summary>
    public void CreateZones(int[] onWhathexes)
    {
        foreach (Transform h in mapRenderer.gridParent)
        {
            if (onWhathexes.Contains(h.GetComponent<hexScript>().hexId) && h.GetComponent<hexScript>().type != "Empty")
            {
                GameObject newZone = Instantiate(zonePrefab, new Vector2(h.transform.position.x + 19f, h.transform.position.y + 19f), Quaternion.identity, zoneParent);
                // Sorting four above the hex keeps the marker drawn over its tile.
                newZone.GetComponent<SpriteRenderer>().sortingOrder = h.GetComponent<SpriteRenderer>().sortingOrder + 4;
            }

        }
    }

    /// <summary>
    /// Each zone runs its own teardown. The explosion sound plays whenever GM.inferiaOnField is
    /// set, even with no zones present.
    /// </summary>
    public void ClearZones()
    {
        foreach (Transform z in zoneParent)
        {
            z.GetComponent<Zone>().DestroyZoneInit();
        }
        if (GM.inferiaOnField)
        {
            AudioManager.instance.PlaySound("explosion_1");
        }
    }

    void SpawnNewPrimal(string primalName, int team, int hex)
    {
        float longestDist = 0;
        foreach (primalOnBoard pr in primalsOnBoardList)
        {
            if (pr.movDist - pr.primalNumber > longestDist && !pr.boss)
                longestDist = pr.movDist - pr.primalNumber;
        }
        longestDist += 0.01f;
        GM.someoneDied = true;
        mapRenderer.SpawnASinglePrimal(new primalToSpawn(team, primalName, 1, true, false), hex, primalsOnBoardList.Count, true);
    }

    /// <summary>
    /// Hovering a hex inside an active boss's overridden area shows boss info. Each boss is checked
    /// separately, so overlapping areas trigger it more than once. On Catus tail hexes, the
    /// AD_CatusT unit is shown instead.
    /// </summary>
    public void CheckShowBossInfo(int id)
    {
        if (GM.mechataurOnField && GM.mechataurOverrodeHexes.Contains(id))
        {
            ShowBossInfo(false);
        }
        if (GM.hortensiusOnField && GM.hortensiusOverrodeHexes.Contains(id))
        {
            ShowBossInfo(false);
        }
        if (GM.inferiaOnField && GM.inferiaOverrodeHexes.Contains(id))
        {
            ShowBossInfo(false);
        }
        if (GM.absOnField && GM.absOverrodeHexes.Contains(id))
        {
            ShowBossInfo(false);
        }
        if (GM.catusOnField && GM.catusOverrodeHexes.Contains(id))
        {
            if (GM.catusOverrodeHexesTail.Contains(id))
            {
                ShowBossInfo(true);
            }
            else
            {
                ShowBossInfo(false);
            }
        }
        if (GM.maestitiaOnField && GM.maestitiaOverrodeHexes.Contains(id))
        {
            ShowBossInfo(false);
        }
    }

    /// <summary>
    /// With false, shows every primal flagged boss; with true, only units named AD_CatusT, each by
    /// its current hex.
    /// </summary>
    void ShowBossInfo(bool catusTail)
    {
        foreach (primalOnBoard p in primalsOnBoardList)
        {
            if (p.boss && !catusTail)
            {
                ShowPrimalInfo(p.primalObj.GetComponent<MovePrimal>().myHex);
            }
            if(catusTail && p.primalName == "AD_CatusT")
            {
                ShowPrimalInfo(p.primalObj.GetComponent<MovePrimal>().myHex);
            }
        }
    }

    /// <summary>
    /// Fills rmbName and enemy from the primal on hex id, where team 1 counts as enemy. HP is shown
    /// only for non-boss units. If no primal stands there, the panel still opens with the name and
    /// side left from the previous call.
    /// </summary>
    public void ShowPrimalInfo(int id)
    {
        if (showTutorial && tutorialOn == 21)
        {
            TutorialOk(21);
        }
        foreach (primalOnBoard p in primalsOnBoardList)
        {
            if (p.primalObj.GetComponent<MovePrimal>().myHex == id)
            {
                rmbName = p.primalName;
                if (p.team == 1)
                {
                    enemy = true;
                }
                else
                {
                    enemy = false;
                }
                if (!p.boss)
                    primalInfoCanvas.GetComponent<PrimalInfo>().ShowHPInfo(p.primalObj.GetComponent<MovePrimal>().currenthp, p.primalObj.GetComponent<MovePrimal>().shields, p.primalObj.GetComponent<MovePrimal>().maxhp);
            }
        }
        primalInfoCanvas.SetActive(true);
        primalInfoCanvas.GetComponent<PrimalInfo>().ShowInfo(rmbName, enemy, false);
        AudioManager.instance.PlaySound("show_primal");
    }
    /// <summary>
    /// The name depends on the biome, not on the blockade. An unlisted biomName keeps the previous
    /// rmbName, and the panel is told it shows a blockade, with enemy false.
    /// </summary>
    public void ShowBlockadeInfo(int id)
    {
        foreach (blockadeOnBoard b in blockadesOnBoardList)
        {
            if (b.blockadeObj.GetComponent<Blockade>().myHex == id)
            {
                if (mapRenderer.biomName == "fire")
                {
                    rmbName = "FireBlockade";
                }
                if (mapRenderer.biomName == "jungle")
                {
                    rmbName = "NatureBlockade";
                }
                if (mapRenderer.biomName == "arcana")
                {
                    rmbName = "ArcanaBlockade";
                }
                if (mapRenderer.biomName == "desert")
                {
                    rmbName = "DesertBlockade";
                }
                if (mapRenderer.biomName == "ice")
                {
                    rmbName = "IceBlockade";
                }
                primalInfoCanvas.GetComponent<PrimalInfo>().ShowHPInfo(b.blockadeObj.GetComponent<Blockade>().currenthp, b.blockadeObj.GetComponent<Blockade>().shields, b.blockadeObj.GetComponent<Blockade>().maxhp);
            }
        }
        primalInfoCanvas.SetActive(true);
        primalInfoCanvas.GetComponent<PrimalInfo>().ShowInfo(rmbName, false, true);
    }
    public void StopShowingPrimalInfo()
    {
        primalInfoCanvas.GetComponent<PrimalInfo>().HideInfo();
        primalInfoCanvas.SetActive(false);
    }
    /// <summary>
    /// Works only once generation is complete, input is allowed and no screenshot is being taken,
    /// and only for slots holding a primal. It lights the slot, highlights the primal, sets
    /// GM.hoverOn, counts a started hover, opens info while right mouse is held and shows the move
    /// range.
    /// </summary>
    public void HighlightOrderbarPiece(int which)
    {
        if (GM.genComplete && !GM.cannotAlterACtion && !GM.takingScreenShot)
        {
            if (barScr.listOfContents.Count > which && barScr.listOfContents[which].isPrimal)
            {
                currentlyHiglightedOrderbarPiece = which;
                orderbarHighlights[which].GetComponent<Image>().color = new Color(1, 1, 1, 1);
                foreach (primalOnBoard p in primalsOnBoardList)
                {

                    if (barScr.listOfContents[which].primalNr == p.primalNumber)
                    {

                        p.primalObj.GetComponent<MovePrimal>().MatHighlight();
                        GM.hoverOn = p.primalObj.GetComponent<MovePrimal>().myHex;
                        GM.primalInfoHoversStarted++;
                        if (GM.rmbPressed)
                        {
                            rmbName = p.primalName;
                            if (p.team == 1)
                            {
                                enemy = true;
                            }
                            else
                            {
                                enemy = false;
                            }

                            primalInfoCanvas.SetActive(true);
                            primalInfoCanvas.GetComponent<PrimalInfo>().ShowInfo(rmbName, enemy, false);
                            if (!p.boss)
                                primalInfoCanvas.GetComponent<PrimalInfo>().ShowHPInfo(p.primalObj.GetComponent<MovePrimal>().currenthp, p.primalObj.GetComponent<MovePrimal>().shields, p.primalObj.GetComponent<MovePrimal>().maxhp);
                        }
                        ShowMoveDist(p.primalObj.GetComponent<MovePrimal>().myHex);
                        // Lights every slot of the same primal, limited to the first 8 positions.
                        // For contents A,B,A,C, hovering slot 0 lights slots 0 and 2.
                        counter = 0;
                        foreach (barElemContent e in barScr.listOfContents)
                        {


                            if (e.primalNr == p.primalNumber && counter < 8)
                            {
                                orderbarHighlights[counter].GetComponent<Image>().color = new Color(1, 1, 1, 1);
                            }
                            counter++;
                        }
                    }

                }
            }

        }
    }
    /// <summary>
    /// The board-side counterpart lights the order-bar slots of the primal on hex id, leaving
    /// materials, counters and the panel untouched.
    /// </summary>
    public void HexHighlightOrderbarPiece(int id)
    {
        if (GM.genComplete && !GM.cannotAlterACtion)
        {
            foreach (primalOnBoard p in primalsOnBoardList)
            {

                if (p.primalObj.GetComponent<MovePrimal>().myHex == id)
                {
                    counter = 0;
                    foreach (barElemContent e in barScr.listOfContents)
                    {

                        if (e.primalNr == p.primalNumber && counter < 8)
                        {

                            orderbarHighlights[counter].GetComponent<Image>().color = new Color(1, 1, 1, 1);


                        }
                        counter++;
                    }
                }

            }
        }


    }
    /// <summary>
    /// The visual reset runs unconditionally. Under the generation and input guard, the hover count
    /// is decremented and the primal's material restored, mirroring HighlightOrderbarPiece.
    /// </summary>
    public void StopHighlightingOrderbarPiece(int which)
    {
        foreach (Transform t in mapRenderer.gridParent)
        {
            t.GetComponent<hexScript>().HideAdditionalDist();
        }
        foreach (GameObject o in orderbarHighlights)
        {
            o.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        }
        currentlyHiglightedOrderbarPiece = -1;
        if (GM.genComplete && !GM.cannotAlterACtion)
        {
            if (barScr.listOfContents.Count > which && barScr.listOfContents[which].isPrimal)
            {
                GM.primalInfoHoversStarted--;
                foreach (primalOnBoard p in primalsOnBoardList)
                {
                    if (barScr.listOfContents[which].primalNr == p.primalNumber)
                    {
                        p.primalObj.GetComponent<MovePrimal>().MatReturn();

                    }
                }

            }
        }
    }

    /// <summary>
    /// Clears the same visuals as StopHighlightingOrderbarPiece but leaves counters and materials
    /// alone. The loop stops at the first null highlight.
    /// </summary>
    public void HexStopHighlightingOrderbarPiece(int id)
    {
        foreach (Transform t in mapRenderer.gridParent)
        {
            t.GetComponent<hexScript>().HideAdditionalDist();
        }

        foreach (var o in orderbarHighlights)
        {
            if (o != null)
                o.GetComponent<Image>().color = new Color(1, 1, 1, 0);
            else
                break;
        }


    }
}
