/*
 * Builds and drives an island map of up to seven rows of four buttons, each row showing one run
 * step taken from choices starting at iterator. GenerateMap sets sprites and hides empty slots,
 * marks which islands in each row are linked to the row below, shows the matching lines, and
 * strips islands with no link from choices, exploding them in a coroutine before it sets
 * canGoForward. Clicking a button fills a tooltip from GM.key_Data and stores the pick in
 * GM.key_Data.previousPressed. MoveMap accepts only a bottom-row pick, then locks input and plays
 * the glow and move animations. FinishMoving advances iterator and calls GenerateMap again, which
 * links the new bottom row to that stored pick.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MapManager : MonoBehaviour
{
    public FlightManager fm;
    /// <summary>
    /// iterator is the index in choices of the step shown in the bottom row, so visible row i reads
    /// choices[i + iterator]; FinishMoving raises it by one.
    /// </summary>
    public int iterator, biome;
    /// <summary>
    /// Each entry's encounters array is read by column 0 to 3; GenerateMap writes
    /// mapEncounter.empty into it for unreachable islands, so later rows and later calls see those
    /// islands as gone.
    /// </summary>
    public encounterChoice[] choices;
    [SerializeField] private Animator anim;
    /// <summary>
    /// buttons are laid out row by row, index = row * 4 + column; lines are indexed level * 10 +
    /// slot.
    /// </summary>
    public GameObject[] buttons, lines;
    /// <summary>
    /// The sprite arrays are indexed by the integer value of a mapEncounter.
    /// </summary>
    public Sprite[] buttonSprites, buttonHighlightedSprites, buttonPressedSprites, primalHeads;
    /// <summary>
    /// Scratch counters shared by several loops in GenerateMap; each loop resets them before use.
    /// </summary>
    private int counter, counter1;
    [System.Serializable]
    public class connectionLevel
    {
        /// <summary>
        /// Ten 0/1 flags, one per possible line between a row and the row below it; which slot
        /// joins which pair of columns is set out in GenerateMap.
        /// </summary>
        public int[] connections;

        public connectionLevel(int[] connections)
        {
            this.connections = connections;
        }
    }
    /// <summary>
    /// Six levels, one for each of visible rows 0 to 5; row 6 gets no connections.
    /// </summary>
    public connectionLevel[] connectionLevels;
    /// <summary>
    /// Button indices of islands found unreachable in the latest GenerateMap, read by
    /// DestroyUnreachableIslands.
    /// </summary>
    private List<int> toBeDestroyed;
    /// <summary>
    /// Localization keys, indexed by encounter value.
    /// </summary>
    public string[] names, descriptions;
    public GameObject tooltip, combatTooltip;
    public TextMeshProUGUI locationName, locationDescription, goldAmount, gemsAmount, healAmount, challenge, percent1, percent2, percent3, islandNumber;
    public TextMeshProUGUI[] primalNumber;
    public Image locationIcon, buttonCover;
    public GameObject stars;
    public Animator[] islandGlows;
    /// <summary>
    /// canGoForward gates clicks and moving; MoveMap clears it and only the end of GenerateMap or
    /// of the explosion coroutine sets it again. animPlaying blocks clicks while the move animation
    /// runs.
    /// </summary>
    public bool canGoForward, animPlaying;
    SpriteState ss;
    int whichChoiceSelected;
    public mapEncounter encounterSelected;
    float cash, healmod;
    int buffMod, under;
    string[] primalsToFightThisTooltip;
    int[] enemyTierNrs;
    /// <summary>
    /// Heal percent last computed for a selected heal island.
    /// </summary>
    public int healAmountInt;

    public void GenerateMap(bool skipDestruction)
    {
        Debug.Log("Gen");
        toBeDestroyed = new List<int>();
        // Fresh zeroed flags on every call, so links from the previous layout do not carry over.
        connectionLevels = new connectionLevel[6];
        for (int i = 0; i < 6; i++)
        {
            connectionLevels[i] = new connectionLevel(new int[10]);
        }
        counter = 0;
        // Every button is switched on first and later steps hide empty or out-of-range ones. Only
        // the first 20 buttons (rows 0 to 4) get an idle clip, named by row: button 13 plays
        // "Map_IslandIdle3". The local anim here is each button's own Animator, not the field.
        foreach (GameObject gameObject in buttons)
        {
            gameObject.SetActive(true);
            if (counter < 20)
            {
                Animator anim = gameObject.GetComponent<Animator>();
                anim.Play("Map_IslandIdle" + (counter / 4).ToString());
            }
            counter++;
        }
        // Row i exists only while choices has an entry at i + iterator. Example: with 10 choices
        // and iterator 5, rows 0 to 4 fill, and row 5 would need 11 entries, so the else branch
        // runs.
        for (int i = 0; i < 7; i++)
        {
            if (choices.Length >= i + 1 + iterator)
            {
                counter = 0;
                foreach (var encounter in choices[i + iterator].encounters)
                {
                    if (encounter == mapEncounter.empty)
                    {
                        buttons[i * 4 + counter].SetActive(false);
                    }
                    else
                    {
                        // A new SpriteState is built per island, with highlighted and pressed
                        // sprites chosen by the encounter value.
                        ss = new SpriteState();
                        ss.highlightedSprite = buttonHighlightedSprites[(int)encounter];
                        ss.pressedSprite = buttonPressedSprites[(int)encounter];
                        buttons[i * 4 + counter].GetComponent<Image>().sprite = buttonSprites[(int)encounter];
                        buttons[i * 4 + counter].GetComponent<Button>().spriteState = ss;
                        //Connections
                        if (i < 6)
                        {
                            // Each column can be reached only from columns at most one away in the
                            // row below. Column 0 takes slot 0 from column 0 below and slot 2 from
                            // column 1 below. Row 6 skips this block, so it is never pruned.
                            if (counter == 0)
                            {
                                // For the bottom row the row below is off screen, so only the
                                // island picked before the move, previousPressed (0 to 3), can
                                // supply a link.
                                if (i == 0)
                                {
                                    if (GM.key_Data.previousPressed == 0)
                                    {
                                        connectionLevels[i].connections[0] = 1;
                                    }
                                    if (GM.key_Data.previousPressed == 1)
                                    {
                                        connectionLevels[i].connections[2] = 1;
                                    }
                                }
                                else
                                {
                                    // For higher rows a link exists when the island below is not
                                    // empty. The row below was handled earlier in this same pass
                                    // and its unreachable islands were already set empty, so being
                                    // cut off spreads upward row by row.
                                    if (choices[i + iterator - 1].encounters[0] != mapEncounter.empty)
                                    {
                                        connectionLevels[i].connections[0] = 1;
                                    }
                                    if (choices[i + iterator - 1].encounters[1] != mapEncounter.empty)
                                    {
                                        connectionLevels[i].connections[2] = 1;
                                    }
                                }
                                // An island with no incoming link is queued for explosion and
                                // removed from choices. The bottom row at the start of a run
                                // (iterator 0) is exempt, since nothing lies below it. Example:
                                // previousPressed 3 at row 0 can only set flags 8 and 9, so
                                // columns 0 and 1 are queued as buttons 0 and 1.
                                if (connectionLevels[i].connections[0] == 0 && connectionLevels[i].connections[2] == 0)
                                {
                                    if (!(i == 0 && iterator == 0))
                                    {
                                        toBeDestroyed.Add(i * 4 + counter);
                                        choices[i + iterator].encounters[counter] = mapEncounter.empty;
                                    }
                                }
                            }
                            // Column 1 takes slots 1, 3 and 5 from columns 0, 1 and 2 below.
                            if (counter == 1)
                            {
                                if (i == 0)
                                {
                                    if (GM.key_Data.previousPressed == 0)
                                    {
                                        connectionLevels[i].connections[1] = 1;
                                    }
                                    if (GM.key_Data.previousPressed == 1)
                                    {
                                        connectionLevels[i].connections[3] = 1;
                                    }
                                    if (GM.key_Data.previousPressed == 2)
                                    {
                                        connectionLevels[i].connections[5] = 1;
                                    }
                                }
                                else
                                {
                                    if (choices[i + iterator - 1].encounters[0] != mapEncounter.empty)
                                    {
                                        connectionLevels[i].connections[1] = 1;
                                    }
                                    if (choices[i + iterator - 1].encounters[1] != mapEncounter.empty)
                                    {
                                        connectionLevels[i].connections[3] = 1;
                                    }
                                    if (choices[i + iterator - 1].encounters[2] != mapEncounter.empty)
                                    {
                                        connectionLevels[i].connections[5] = 1;
                                    }
                                }
                                if (connectionLevels[i].connections[1] == 0 && connectionLevels[i].connections[3] == 0 && connectionLevels[i].connections[5] == 0)
                                {
                                    if (!(i == 0 && iterator == 0))
                                    {
                                        toBeDestroyed.Add(i * 4 + counter);
                                        choices[i + iterator].encounters[counter] = mapEncounter.empty;
                                    }
                                }
                            }
                            // Column 2 takes slots 4, 6 and 8 from columns 1, 2 and 3 below.
                            if (counter == 2)
                            {
                                if (i == 0)
                                {
                                    if (GM.key_Data.previousPressed == 1)
                                    {
                                        connectionLevels[i].connections[4] = 1;
                                    }
                                    if (GM.key_Data.previousPressed == 2)
                                    {
                                        connectionLevels[i].connections[6] = 1;
                                    }
                                    if (GM.key_Data.previousPressed == 3)
                                    {
                                        connectionLevels[i].connections[8] = 1;
                                    }
                                }
                                else
                                {
                                    if (choices[i + iterator - 1].encounters[1] != mapEncounter.empty)
                                    {
                                        connectionLevels[i].connections[4] = 1;
                                    }
                                    if (choices[i + iterator - 1].encounters[2] != mapEncounter.empty)
                                    {
                                        connectionLevels[i].connections[6] = 1;
                                    }
                                    if (choices[i + iterator - 1].encounters[3] != mapEncounter.empty)
                                    {
                                        connectionLevels[i].connections[8] = 1;
                                    }
                                }
                                if (connectionLevels[i].connections[4] == 0 && connectionLevels[i].connections[6] == 0 && connectionLevels[i].connections[8] == 0)
                                {
                                    if (!(i == 0 && iterator == 0))
                                    {
                                        toBeDestroyed.Add(i * 4 + counter);
                                        choices[i + iterator].encounters[counter] = mapEncounter.empty;
                                    }
                                }
                            }
                            // Column 3 takes slots 7 and 9 from columns 2 and 3 below.
                            if (counter == 3)
                            {
                                if (i == 0)
                                {
                                    if (GM.key_Data.previousPressed == 2)
                                    {
                                        connectionLevels[i].connections[7] = 1;
                                    }
                                    if (GM.key_Data.previousPressed == 3)
                                    {
                                        connectionLevels[i].connections[9] = 1;
                                    }
                                }
                                else
                                {
                                    if (choices[i + iterator - 1].encounters[2] != mapEncounter.empty)
                                    {
                                        connectionLevels[i].connections[7] = 1;
                                    }
                                    if (choices[i + iterator - 1].encounters[3] != mapEncounter.empty)
                                    {
                                        connectionLevels[i].connections[9] = 1;
                                    }
                                }
                                if (connectionLevels[i].connections[7] == 0 && connectionLevels[i].connections[9] == 0)
                                {
                                    if (!(i == 0 && iterator == 0))
                                    {
                                        toBeDestroyed.Add(i * 4 + counter);
                                        choices[i + iterator].encounters[counter] = mapEncounter.empty;
                                    }
                                }
                            }
                        }
                        //End Connections
                    }
                    // The counter also advances on empty slots, so the column index stays in step
                    // with the button index.
                    counter++;
                }
            }
            else
            {
                // Hides every button from index i * 4 upward, so row i and all rows above it; for
                // example, i = 5 hides buttons from 20 on. The break stops the row loop.
                counter = 0;
                foreach (GameObject gameObject in buttons)
                {
                    if (counter > (i * 4 - 1))
                    {
                        gameObject.SetActive(false);
                    }
                    counter++;
                }
                break;
            }
        }
        // All lines are hidden, then switched back on from the flags.
        foreach (GameObject gameObject in lines)
        {
            gameObject.SetActive(false);
        }
        counter = 0;
        foreach (connectionLevel connectionLevel in connectionLevels)
        {
            counter1 = 0;
            foreach (int below in connectionLevel.connections)
            {
                if (below == 1)
                {
                    // Level 0 lines lead down to the previously picked island. At the start of a
                    // run (iterator 0) there is no such island, so they stay hidden.
                    if (counter > 0 || iterator > 0)
                    {
                        lines[counter * 10 + counter1].SetActive(true);
                    }
                }
                counter1++;
            }
            counter++;
        }
        // With skipDestruction, or with nothing to destroy, moving forward is allowed at once and
        // no explosion plays, though entries already set empty in choices stay empty.
        if (toBeDestroyed.Count > 0 && !skipDestruction)
        {
            StartCoroutine(DestroyUnreachableIslands(skipDestruction));
        }
        else
        {
            canGoForward = true;
        }
    }

    /// <summary>
    /// Waits 0.5 s, then plays each queued island's explode clip 0.5 s apart, named by row plus "1"
    /// (button 9 plays "Map_IslandExplode21"). It waits one more frame before allowing movement, so
    /// input stays blocked for about 0.5 + 0.5 × n seconds.
    /// </summary>
    IEnumerator DestroyUnreachableIslands(bool skipDestruction)
    {
        yield return new WaitForSeconds(0.5f);
        foreach (var choice in toBeDestroyed)
        {
            buttons[choice].GetComponent<Animator>().Play("Map_IslandExplode" + (choice / 4).ToString() + (1).ToString());
            if (!skipDestruction)
            {
                AudioManager.instance.PlaySound("island_explode");
            }
            yield return new WaitForSeconds(0.5f);
        }
        yield return new WaitForEndOfFrame();
        canGoForward = true;
    }

    /// <summary>
    /// Ignored until the map has finished generating, and while the move animation runs.
    /// </summary>
    public void ClickOnButton(int whichButton)
    {
        if (!canGoForward)
        {
            return;
        }
        if (animPlaying)
        {
            return;
        }
        // The cover shows for any island above the bottom row, since MoveMap accepts only a pick
        // with index 0 to 3.
        if (whichButton < 4)
        {
            buttonCover.gameObject.SetActive(false);
        }
        else
        {
            buttonCover.gameObject.SetActive(true);
        }

        AudioManager.instance.PlaySound("button_sound");
        UpdateToolTip(whichButton);
    }

    /// <summary>
    /// Fills the tooltip for one button and records it in previousPressed, which MoveMap and the
    /// next GenerateMap read.
    /// </summary>
    private void UpdateToolTip(int whichButton)
    {
        tooltip.SetActive(true);
        // Row is whichButton / 4 and column is whichButton % 4; button 6 with iterator 2 reads
        // choices[3].encounters[2].
        encounterSelected = choices[whichButton / 4 + iterator].encounters[whichButton % 4];
        whichChoiceSelected = (int)encounterSelected;
        // Shows a 1-based step number out of runLength (button 6 with iterator 2 gives island 4),
        // then the region number out of the biome count.
        islandNumber.text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "island") + " " + ((whichButton / 4) + iterator + 1) + "/" + GM.key_Data.currentRun.runLength.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "region") + " " + (GM.key_Data.islandNumber + 1) + "/" + GM.key_Data.allBiomesInOrder.Length;
        buttons[whichButton].GetComponent<Image>().sprite = buttonPressedSprites[whichChoiceSelected];
        // Restores the earlier pick's normal sprite before storing the new one; a negative value
        // means no pick, and a hidden button is left alone.
        if (GM.key_Data.previousPressed >= 0 && buttons[GM.key_Data.previousPressed].activeSelf)
        {
            buttons[GM.key_Data.previousPressed].GetComponent<Image>().sprite = buttonSprites[(int)choices[GM.key_Data.previousPressed / 4 + iterator].encounters[GM.key_Data.previousPressed % 4]];
        }
        GM.key_Data.previousPressed = whichButton;
        locationIcon.sprite = buttonSprites[whichChoiceSelected];
        locationName.text = LocalizationHelper.GetLocalizedString("BasicWords_Table", names[whichChoiceSelected]);
        locationDescription.text = LocalizationHelper.GetLocalizedString("BasicWords_Table", descriptions[whichChoiceSelected]);
        // Recruit chances are cumulative thresholds, and each tier shows its threshold minus the
        // one before. Example: 60, 90, 100 shows 60%, 30%, 10%. A threshold above 100 shows 0%.
        if (encounterSelected == mapEncounter.recruit)
        {
            stars.SetActive(true);
            percent1.gameObject.SetActive(true);
            percent1.text = GM.key_Data.currentRun.primalTier1Chance.ToString() + "%";
            percent2.gameObject.SetActive(true);
            if (GM.key_Data.currentRun.primalTier2Chance <= 100)
            {
                percent2.text = (GM.key_Data.currentRun.primalTier2Chance - GM.key_Data.currentRun.primalTier1Chance).ToString() + "%";
            }
            else
            {
                percent2.text = "0%";
            };
            percent3.gameObject.SetActive(true);
            if (GM.key_Data.currentRun.primalTier3Chance <= 100)
            {
                percent3.text = (GM.key_Data.currentRun.primalTier3Chance - GM.key_Data.currentRun.primalTier2Chance).ToString() + "%";
            }
            else
            {
                percent3.text = "0%";
            }
        }
        else if (encounterSelected == mapEncounter.boon)
        {
            // buffMod comes from the highest owned upgrade of 69 to 72 (5 to 20 points), and only
            // while overload[9] is at most 1.
            buffMod = 0;
            if (GM.key_Data.overload[9] <= 1)
            {
                if (GM.key_Data.upgrades[72])
                {
                    buffMod = 20;
                }
                else if (GM.key_Data.upgrades[71])
                {
                    buffMod = 15;
                }
                else if (GM.key_Data.upgrades[70])
                {
                    buffMod = 10;
                }
                else if (GM.key_Data.upgrades[69])
                {
                    buffMod = 5;
                }
            }
            // Moves buffMod points from the lowest tier to the highest. If the lowest tier cannot
            // cover them, it shows 0% and the shortfall, under, comes out of the middle tier, so
            // the three still add to 100. Example: tiers 50 and 80 with buffMod 10 give 40%, 30%,
            // 30%; tiers 5 and 60 give 0%, 50%, 50%.
            under = 0;
            stars.SetActive(true);
            percent1.gameObject.SetActive(true);
            if (GM.key_Data.currentRun.buffTier0Chance - buffMod < 0)
            {
                percent1.text = "0%";
                under = buffMod - GM.key_Data.currentRun.buffTier0Chance;
            }
            else
            {
                percent1.text = (GM.key_Data.currentRun.buffTier0Chance - buffMod).ToString() + "%";
            }
            percent2.gameObject.SetActive(true);
            if (GM.key_Data.currentRun.buffTier1Chance - buffMod < 0)
            {
                percent2.text = "0%";
            }
            else
            {
                percent2.text = (GM.key_Data.currentRun.buffTier1Chance - GM.key_Data.currentRun.buffTier0Chance - under).ToString() + "%";
            }
            percent3.gameObject.SetActive(true);
            // The top tier is capped at 100%.
            if ((100 - GM.key_Data.currentRun.buffTier1Chance) + buffMod > 100)
            {
                percent3.text = "100%";
            }
            else
            {
                percent3.text = ((100 - GM.key_Data.currentRun.buffTier1Chance) + buffMod).ToString() + "%";
            }
        }
        else
        {
            stars.SetActive(false);
            percent1.gameObject.SetActive(false);
            percent2.gameObject.SetActive(false);
            percent3.gameObject.SetActive(false);
        }
        if (encounterSelected == mapEncounter.gold)
        {
            // The gold multiplier of 1.1 to 1.4 comes from the highest upgrade of 65 to 68, under
            // the same overload[9] gate. The range is shown as float products, so it can show
            // fractions.
            cash = 1f;
            if (GM.key_Data.overload[9] <= 1)
            {
                if (GM.key_Data.upgrades[68])
                {
                    cash = cash * 1.4f;
                }
                else if (GM.key_Data.upgrades[67])
                {
                    cash = cash * 1.3f;
                }
                else if (GM.key_Data.upgrades[66])
                {
                    cash = cash * 1.2f;
                }
                else if (GM.key_Data.upgrades[65])
                {
                    cash = cash * 1.1f;
                }
            }
            goldAmount.gameObject.SetActive(true);
            goldAmount.text = (GM.key_Data.currentRun.goldMin * cash).ToString() + " - " + (GM.key_Data.currentRun.goldMax * cash).ToString();
        }
        else
        {
            goldAmount.gameObject.SetActive(false);
        }
        if (encounterSelected == mapEncounter.gems)
        {
            gemsAmount.gameObject.SetActive(true);
            gemsAmount.text = GM.key_Data.currentRun.gemsMin.ToString() + " - " + GM.key_Data.currentRun.gemsMax.ToString();
        }
        else
        {
            gemsAmount.gameObject.SetActive(false);
        }
        if (encounterSelected == mapEncounter.heal)
        {
            // Heal starts at 50%, raised to 60, 70, 80 or 100 by the highest upgrade of 73 to 76,
            // under the overload[9] gate.
            healAmountInt = 50;
            if (GM.key_Data.overload[9] <= 1)
            {
                if (GM.key_Data.upgrades[76])
                {
                    healAmountInt = 100;
                }
                else if (GM.key_Data.upgrades[75])
                {
                    healAmountInt = 80;
                }
                else if (GM.key_Data.upgrades[74])
                {
                    healAmountInt = 70;
                }
                else if (GM.key_Data.upgrades[73])
                {
                    healAmountInt = 60;
                }
            }

            // overload[7] at 1 or 2 scales the heal by 0.75 or 0.5, with the fraction cut off (70
            // at level 1 gives 52). Any other value leaves it unchanged.
            if (GM.key_Data.overload[7] == 1)
            {
                healAmountInt = (int)(healAmountInt * 0.75f);
            }
            if (GM.key_Data.overload[7] == 2)
            {
                healAmountInt = (int)(healAmountInt * 0.5f);
            }
            healAmount.text = healAmountInt.ToString() + "%";
            healAmount.gameObject.SetActive(true);
        }
        else
        {
            healAmount.gameObject.SetActive(false);
        }
        // Combat and challenge share the enemy preview, which reads the premade fight this row
        // would open with, chosen by HowManyCombatsToSelect.
        if (encounterSelected == mapEncounter.combat || encounterSelected == mapEncounter.challenge)
        {
            combatTooltip.SetActive(true);
            primalsToFightThisTooltip = GM.key_Data.currentRun.fightsToOpenWith[HowManyCombatsToSelect(whichButton / 4 + iterator)].enemiesToSpawn;
            // Counts the preview enemies per tier by name. Tiers 0 and 1 check both the current
            // biome's list and list 5; tiers 2 and 3 check only the biome's list. The break counts
            // an enemy at most once per list, but an enemy found in several lists is counted in
            // each.
            enemyTierNrs = new int[4] { 0, 0, 0, 0 };
            foreach (var primalToFight in primalsToFightThisTooltip)
            {
                foreach (string primalName in fm.primalsTier0[(int)GM.key_Data.currentRun.biomeToRun].primalNames)
                {
                    if (primalName == primalToFight)
                    {
                        enemyTierNrs[0]++;
                        break;
                    }
                }
                foreach (string primalName in fm.primalsTier0[5].primalNames)
                {
                    if (primalName == primalToFight)
                    {
                        enemyTierNrs[0]++;
                        break;
                    }
                }
                foreach (string primalName in fm.primalsTier1[(int)GM.key_Data.currentRun.biomeToRun].primalNames)
                {
                    if (primalName == primalToFight)
                    {
                        enemyTierNrs[1]++;
                        break;
                    }
                }
                foreach (string primalName in fm.primalsTier1[5].primalNames)
                {
                    if (primalName == primalToFight)
                    {
                        enemyTierNrs[1]++;
                        break;
                    }
                }
                foreach (string primalName in fm.primalsTier2[(int)GM.key_Data.currentRun.biomeToRun].primalNames)
                {
                    if (primalName == primalToFight)
                    {
                        enemyTierNrs[2]++;
                        break;
                    }
                }
                foreach (string primalName in fm.primalsTier3[(int)GM.key_Data.currentRun.biomeToRun].primalNames)
                {
                    if (primalName == primalToFight)
                    {
                        enemyTierNrs[3]++;
                        break;
                    }
                }
            }
            primalNumber[0].text = enemyTierNrs[0].ToString();
            primalNumber[1].text = enemyTierNrs[1].ToString();
            primalNumber[2].text = enemyTierNrs[2].ToString();
            primalNumber[3].text = enemyTierNrs[3].ToString();
            if (encounterSelected == mapEncounter.challenge)
            {
                challenge.gameObject.SetActive(true);
            }
            else
            {
                challenge.gameObject.SetActive(false);
            }
        }
        else
        {
            combatTooltip.SetActive(false);
            challenge.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs only when movement is allowed and the pick is in the bottom row. It then locks input,
    /// with canGoForward false and animPlaying true, until FinishMoving rebuilds the map.
    /// </summary>
    public void MoveMap()
    {
        if (!canGoForward)
        {
            return;
        }
        if (GM.key_Data.previousPressed > 3)
        {
            Debug.LogWarning("You are trying to progress with button >3 selected!");
            return;
        }
        tooltip.SetActive(false);
        canGoForward = false;
        animPlaying = true;
        AudioManager.instance.PlaySound("island_completed");
        // With no pick loaded this only warns, and the move still goes ahead.
        if (GM.key_Data.previousPressed >= 0)
        {
            islandGlows[GM.key_Data.previousPressed].Play("map_island_glow");
        }
        else
        {
            Debug.LogWarning("previous island pressed not loaded");
        }
        StartCoroutine(MoveMap2());
    }

    /// <summary>
    /// Waits one second for the glow, then hides the lines and starts the move animation on layer
    /// 0.
    /// </summary>
    IEnumerator MoveMap2()
    {
        yield return new WaitForSeconds(1.0f);
        foreach (GameObject gameObject in lines)
        {
            gameObject.SetActive(false);
        }
        anim.Play("Map_MoveIslands", 0);
    }

    /// <summary>
    /// Shifts the view up one step and rebuilds with explosions on, so the new bottom row links to
    /// the pick still held in previousPressed. canGoForward comes back through GenerateMap or its
    /// coroutine.
    /// </summary>
    public void FinishMoving()
    {
        iterator++;
        GenerateMap(false);
        anim.Play("Map_Idle", 0);
        animPlaying = false;
    }

    /// <summary>
    /// Scratch state for HowManyCombatsToSelect.
    /// </summary>
    int maxFights;
    bool fightPossibleThisTier;
    /// <summary>
    /// Returns an index into fightsToOpenWith: fightNumber plus one for each step from iterator up
    /// to, but not including, whichStep that has a combat encounter in PremadeChoices. Challenges
    /// do not count, and several combats in one step count once. Example: fightNumber 3, iterator
    /// 2, whichStep 5, with combats in steps 2 and 4, gives 5.
    /// </summary>
    private int HowManyCombatsToSelect(int whichStep)
    {
        maxFights = GM.key_Data.fightNumber;
        for (int i = iterator; i < whichStep; i++)
        {
            fightPossibleThisTier = false;
            for (int j = 0; j < 4; j++)
            {
                if (GM.key_Data.currentRun.PremadeChoices[i].encounters[j] == mapEncounter.combat)
                {
                    fightPossibleThisTier = true;
                }
            }
            if (fightPossibleThisTier)
            {
                maxFights++;
            }
        }
        return maxFights;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Replaces the serialized anim with the Animator on this object.
        anim = GetComponent<Animator>();
    }
}

/// <summary>
/// Serializable pair of integers x and y, set together by the constructor.
/// </summary>
[System.Serializable]
public class movParameter
{
    public int x, y;

    public movParameter(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}
