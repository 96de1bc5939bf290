/*
 * Settles the end of a battle and moves the game on to the next scene, along with a few in-match
 * controls: the token overlay, game speed and tutorial panels. CheckIfGG, SurrenderY or the skip
 * buttons call EndMatch with a result code: 0 when only team 0 is left, 1 when only team 1 is
 * left, 2 when no primal is left. In story mode EndMatch writes the outcome into GM.key_Data,
 * including boss flags, story thresholds, next event, surviving team and rewards. It then either
 * fills the results panel and starts ShowStats, or leaves that to AfterDialog when a boss dialog
 * is shown. StoryEndRun pays out unitsCash and clearCash, then hands off to WinRun or EndMatch2,
 * and EndMatch2 reaches BackToMenu, which saves and loads the next scene. The methods share
 * matchEnding, matchResultOverride, wonRun and the reward counters, so EndMatch must run before
 * AfterDialog, ShowStats or StoryEndRun read them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public partial class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Handler for the alternate button. It flips tokensOn, swaps the button sprite to match (index
    /// 0 for hidden, 1 for shown), redraws every board primal's tokens through ShowTokens and plays
    /// the click sound.
    /// </summary>
    public void ShowTokensInput()
    {
        // When tutorial step 24 is the active one, pressing this button also completes that step
        // and clears the global flag for the tokens tutorial.
        if (tutorialOn == 24)
        {
            TutorialOk(24);
            GM.tokensTutorialOn = false;
        }
        if (tokensOn)
        {
            tokensOn = false;
            altButtonObj.GetComponent<Image>().sprite = altButtonSprs[0];
        }
        else
        {
            tokensOn = true;
            altButtonObj.GetComponent<Image>().sprite = altButtonSprs[1];
        }

        ShowTokens();

        AudioManager.instance.PlaySound("button_sound");
    }

    /// <summary>
    /// Pushes the current tokensOn value to each primal's MovePrimal view and mirrors it into the
    /// saved key_Data.tokensOn. The saved flag is written inside the loop, so with an empty board
    /// list it keeps its previous value.
    /// </summary>
    void ShowTokens()
    {
        foreach (primalOnBoard p in primalsOnBoardList)
        {
            if (!tokensOn)
            {
                p.primalObj.GetComponent<MovePrimal>().ToggleTokensView(p.tokens, false);
                GM.key_Data.tokensOn = false;
            }
            else
            {
                p.primalObj.GetComponent<MovePrimal>().ToggleTokensView(p.tokens, true);
                GM.key_Data.tokensOn = true;
            }
        }
    }

    /// <summary>
    /// UI entry point that changes speed and also plays the click sound. Other code can call
    /// ChangeGameSpeed directly to change speed silently.
    /// </summary>
    public void ChangeGameSpeedButton(float toWhat)
    {
        ChangeGameSpeed(toWhat);

        AudioManager.instance.PlaySound("button_sound");
    }

    /// <summary>
    /// Sets GM.gameSpeed from the requested value, halved while GM.slowed is set. The button sprite
    /// is chosen from the requested value, not the stored speed. For example, toWhat 2 with slowed
    /// on stores 1 but shows state 1 (the middle sprite), because 2 lies in the open range between
    /// 1 and 3.
    /// </summary>
    public void ChangeGameSpeed(float toWhat)
    {
        if (GM.slowed == true)
        {
            GM.gameSpeed = toWhat / 2;
        }
        else
        {
            GM.gameSpeed = toWhat;
        }

        // Sprite bands: up to 1 gives state 0, above 1 and below 3 gives state 1, and 3 or more
        // gives state 2.
        if (toWhat <= 1)
        {
            speedButton.sprite = speedButtonStates[0];
        }
        else if (toWhat > 1 && toWhat < 3)
        {
            speedButton.sprite = speedButtonStates[1];
        }
        else
        {
            speedButton.sprite = speedButtonStates[2];
        }
    }

    /// <summary>
    /// Closes tutorial panel `which` only if it is the active step, then usually opens the next one
    /// and advances tutorialOn. Calls for any other step change no panel and no counter.
    /// </summary>
    public void TutorialOk(int which)
    {
        if (tutorialOn == which)
        {
            AudioManager.instance.PlaySound("button_sound");
            tutorials[which].SetActive(false);

            // Steps 9, 12, 14, 19, 21 and 24 close without opening another panel. Every other step
            // opens a follow-up panel.
            switch (which)
            {
                case 9:
                    break;
                case 12:
                    break;
                case 14:
                    break;
                case 19:
                    break;
                case 21:
                    break;
                case 24:
                    break;
                default:
                    // Step 10 skips panel 11. It opens panel 12 and bumps tutorialOn here, and
                    // with the increment below the counter ends two ahead, going from 10 to 12.
                    if (which == 10)
                    {
                        tutorials[which + 2].SetActive(true); tutorialOn++;
                    }
                    else { tutorials[which + 1].SetActive(true); }

                    // Finishing step 23 reveals the alternate button, which the player then
                    // presses to reach step 24 in ShowTokensInput.
                    if (which == 23)
                    {
                        altButtonObj.SetActive(true);
                    }
                    break;
            }

            // Step 12 also jumps two, so tutorialOn goes from 12 to 14 and step 13 is never
            // active. All other steps advance by one.
            if (which == 12) { tutorialOn += 2; } else { tutorialOn++; }

            if (which == 14)
            {
                arrows.SetActive(true);
            }

        }
        // Checked on every call, even when `which` did not match. Once the counter reaches 21, the
        // save stops marking this as the first play.
        if (tutorialOn == 21)
        {
            GM.key_Data.firstTimePlaying = false;
            Debug.Log("Learned!");
        }
    }

    /// <summary>
    /// Result check that does nothing once a match is ending, so repeated calls cannot start
    /// EndMatch twice. It rescans the board each time, setting a team's alive flag if any entry of
    /// that team is in the list.
    /// </summary>
    void CheckIfGG()
    {
        if (!matchEnding)
        {
            blueAlive = false;
            redAlive = false;

            foreach (primalOnBoard p in primalsOnBoardList)
            {
                if (p.team == 0) { blueAlive = true; }
                if (p.team == 1) { redAlive = true; }
            }

            // Decision table: neither team present gives 2; only team 0 present gives 0; only team
            // 1 present gives 1; both present ends nothing.
            if (!redAlive)
            {
                if (!blueAlive) { EndMatch(2, false); } else { EndMatch(0, false); }
            }
            else
            {
                if (!blueAlive) { EndMatch(1, false); }
            }
        }
    }

    /// <summary>
    /// Finalises a match with result `which` (0, 1 or 2). winOverride forces wonRun in story mode.
    /// The first steps lock player actions, the escape key and the options panel before any rewards
    /// are computed.
    /// </summary>
    public void EndMatch(int which, bool winOverride)
    {
        matchEnding = true;
        GM.cannotAlterACtion = true;
        escLock.SetActive(true);
        OptionsManager.instance.ClosePanelOverride();
        GM.canEscape = false;

        // Story mode settles run data here. Any other mode only shows endPanel[which] and goes
        // straight to EndMatch2.
        if (GM.playingStory)
        {
            if (GM.key_Data.lastEncounter == mapEncounter.boss)
            {
                // One coin flip per boss fight, 0 or 1. It is shared by all the boss-loss branches
                // below to pick which follow-up event is stored.
                rng = Random.Range(0, 2);

                // Each boss flag is tested on its own, so if more than one were set, every
                // matching branch would run and add its gems. A shown boss dialog sets
                // endGameDialogOverride, which defers the results panel to AfterDialog.
                if (which == 0 && GM.mechataurOnField)
                {
                    DialogManager.instance.ShowDialog(conversationType.winWithMechataur);
                    endGameDialogOverride = true;
                    clearCash += 5;
                    OptionsManager.instance.AddAchievement(EAchievements.DefeatMechataur);
                }
                if (which == 1 && GM.mechataurOnField)
                {
                    DialogManager.instance.ShowDialog(conversationType.looseWithMechataur);
                    endGameDialogOverride = true;
                    GM.key_Data.baseEventNr = 1;
                }
                // Boss win pattern, repeated for each boss: +5 gems, an achievement, the matching
                // story threshold marked reached, and the defeat flag set on each PrimalStats
                // whose codeName matches a team-0 primal still in the board list.
                if (which == 0 && GM.hortensiusOnField)
                {
                    DialogManager.instance.ShowDialog(conversationType.winWithHortensius);
                    endGameDialogOverride = true;
                    clearCash += 5;
                    OptionsManager.instance.AddAchievement(EAchievements.DefeatHortensius);

                    //SET DEAD HORTENSIUS
                    foreach (storyTreshold s in GM.key_Data.storyThresholds)
                    {
                        if (s.c == criterium.HortensiusDefeated)
                        {
                            s.reached = true;
                        }
                    }
                    foreach (PrimalStats p in stats.allPrimalsStats)
                    {
                        foreach (primalOnBoard b in primalsOnBoardList)
                        {
                            if (b.team == 0 && b.primalName == p.codeName) { p.hortensiusDefeated = true; }
                        }
                    }

                    // Extra 15 gems when the stored event number is the one this boss's loss
                    // branch can set (18 here, from a loss with rng 1). Beating the boss in that
                    // state pays 5 + 15 = 20 before the +1 clear gem below.
                    if (GM.key_Data.baseEventNr == 18) { clearCash += 15; }
                }
                if (which == 1 && GM.hortensiusOnField)
                {
                    DialogManager.instance.ShowDialog(conversationType.looseWithHortensius);
                    endGameDialogOverride = true;
                    // A boss loss picks the next base event by the coin flip, for example 11 on 0
                    // and 18 on 1 for this boss.
                    if (rng == 0) { GM.key_Data.baseEventNr = 11; } else { GM.key_Data.baseEventNr = 18; }
                }
                if (which == 0 && GM.inferiaOnField)
                {
                    DialogManager.instance.ShowDialog(conversationType.winWithInferia);
                    endGameDialogOverride = true;
                    clearCash += 5;
                    OptionsManager.instance.AddAchievement(EAchievements.DefeatInferia);

                    //SET DEAD inferia
                    foreach (storyTreshold s in GM.key_Data.storyThresholds)
                    {
                        if (s.c == criterium.InferiaDefeated)
                        {
                            s.reached = true;
                        }
                    }
                    foreach (PrimalStats p in stats.allPrimalsStats)
                    {
                        foreach (primalOnBoard b in primalsOnBoardList)
                        {
                            if (b.team == 0 && b.primalName == p.codeName) { p.inferiaDefeated = true; }
                        }
                    }

                    if (GM.key_Data.baseEventNr == 17) { clearCash += 15; }
                }
                if (which == 1 && GM.inferiaOnField)
                {
                    DialogManager.instance.ShowDialog(conversationType.looseWithInferia);
                    endGameDialogOverride = true;
                    if (rng == 0) { GM.key_Data.baseEventNr = 10; } else { GM.key_Data.baseEventNr = 17; }
                }
                if (which == 0 && GM.absOnField)
                {
                    DialogManager.instance.ShowDialog(conversationType.winWithAbs);
                    endGameDialogOverride = true;
                    clearCash += 5;
                    OptionsManager.instance.AddAchievement(EAchievements.DefeatAbsun);

                    //SET DEAD ABS
                    foreach (storyTreshold s in GM.key_Data.storyThresholds)
                    {
                        if (s.c == criterium.AbsconditumDefeated)
                        {
                            s.reached = true;
                        }
                    }
                    foreach (PrimalStats p in stats.allPrimalsStats)
                    {
                        foreach (primalOnBoard b in primalsOnBoardList)
                        {
                            if (b.team == 0 && b.primalName == p.codeName) { p.absconditumDefeated = true; }
                        }
                    }

                    if (GM.key_Data.baseEventNr == 19) { clearCash += 15; }
                }
                if (which == 1 && GM.absOnField)
                {
                    DialogManager.instance.ShowDialog(conversationType.looseWithAbs);
                    endGameDialogOverride = true;
                    if (rng == 0) { GM.key_Data.baseEventNr = 12; } else { GM.key_Data.baseEventNr = 19; }
                }
                if (which == 0 && GM.catusOnField)
                {
                    DialogManager.instance.ShowDialog(conversationType.winWithCatus);
                    endGameDialogOverride = true;
                    clearCash += 5;
                    OptionsManager.instance.AddAchievement(EAchievements.DefeatCatus);

                    //SET DEAD CATUS
                    foreach (storyTreshold s in GM.key_Data.storyThresholds)
                    {
                        if (s.c == criterium.CatusDefeated)
                        {
                            s.reached = true;
                        }
                    }
                    foreach (PrimalStats p in stats.allPrimalsStats)
                    {
                        foreach (primalOnBoard b in primalsOnBoardList)
                        {
                            if (b.team == 0 && b.primalName == p.codeName) { p.catusDefeated = true; }
                        }
                    }

                    if (GM.key_Data.baseEventNr == 20) { clearCash += 15; }
                }
                if (which == 1 && GM.catusOnField)
                {
                    DialogManager.instance.ShowDialog(conversationType.looseWithCatus);
                    endGameDialogOverride = true;
                    if (rng == 0) { GM.key_Data.baseEventNr = 13; } else { GM.key_Data.baseEventNr = 20; }
                }
                if (which == 0 && GM.maestitiaOnField)
                {
                    DialogManager.instance.ShowDialog(conversationType.winWithMaestitia);
                    endGameDialogOverride = true;
                    clearCash += 5;
                    OptionsManager.instance.AddAchievement(EAchievements.DefeatMaestitia);

                    //SET DEAD maestitia
                    foreach (storyTreshold s in GM.key_Data.storyThresholds)
                    {
                        if (s.c == criterium.MaestitiaDefeated)
                        {
                            s.reached = true;
                        }
                    }
                    foreach (PrimalStats p in stats.allPrimalsStats)
                    {
                        foreach (primalOnBoard b in primalsOnBoardList)
                        {
                            if (b.team == 0 && b.primalName == p.codeName) { p.maestitiaDefeated = true; }
                        }
                    }

                    if (GM.key_Data.baseEventNr == 21) { clearCash += 15; }
                }
                if (which == 1 && GM.maestitiaOnField)
                {
                    DialogManager.instance.ShowDialog(conversationType.looseWithMaestitia);
                    endGameDialogOverride = true;
                    if (rng == 0) { GM.key_Data.baseEventNr = 14; } else { GM.key_Data.baseEventNr = 21; }
                }

                // Only a clean win (0) advances the island. A draw (2) takes the else branch and
                // counts as a boss loss for the achievement.
                if (which == 0)
                {
                    if (GM.key_Data.islandNumber == 0)
                    {
                        // Beating the first boss on either tutorial path sets the defeated
                        // threshold and clears its opposite, so only one of the pair is reached.
                        if (GM.key_Data.pathName == "tutorial" || GM.key_Data.pathName == "tutorial2")
                        {
                            foreach (storyTreshold s in GM.key_Data.storyThresholds)
                            {
                                if (s.c == criterium.firstBossDefeated) { s.reached = true; }
                                if (s.c == criterium.firstBossNotDefeated) { s.reached = false; }
                            }
                        }
                    }
                    // A new island starts its path and fight counters from zero.
                    GM.key_Data.pathProgression = 0;
                    GM.key_Data.fightNumber = 0;
                    GM.key_Data.islandNumber++;

                    // The run is won when no biome is left for the new island index. For example,
                    // with 3 biomes, going from island 2 to 3 gives 3 < 4, which sets wonRun;
                    // otherwise pathName becomes the next biome's name.
                    if (GM.key_Data.allBiomesInOrder.Length < GM.key_Data.islandNumber + 1)
                    {
                        wonRun = true;
                    }
                    else { GM.key_Data.pathName = GM.key_Data.allBiomesInOrder[GM.key_Data.islandNumber]; }
                }
                else
                {
                    OptionsManager.instance.AddAchievement(EAchievements.LosetoaBoss);
                }

                // The boss payout scales with the island index after any increment. A win on
                // island 0 leaves islandNumber at 1 and pays 100 × 2 = 200.
                unitsCash = 100 * (GM.key_Data.islandNumber + 1);

                OptionsManager.instance.CheckAllLordsAchievement();
            }
            else
            {
                // Ordinary fight. A loss (1) builds a pool of candidate follow-up events and picks
                // one at random, so each added condition raises that event's odds.
                if (which == 1)
                {
                    eventsPossible = new List<int>();
                    // Exactly one of events 7 or 8 always enters the pool, so the pool is never
                    // empty when picking.
                    if (Random.Range(0, 2) == 0)
                    {
                        eventsPossible.Add(7);
                    }
                    else
                    {
                        eventsPossible.Add(8);
                    }

                    // Uses the primal at listPointer. If its name is one of the five listed spirit
                    // names, event 3 becomes possible.
                    if (
                    primalsOnBoardList[listPointer].primalName == "AY_NatureSpirit" ||
                    primalsOnBoardList[listPointer].primalName == "AK_FireSpirit" ||
                    primalsOnBoardList[listPointer].primalName == "AJ_IceSpirit" ||
                    primalsOnBoardList[listPointer].primalName == "AI_DesertSpirit" ||
                    primalsOnBoardList[listPointer].primalName == "AH_ArcanaSpirit")
                    {
                        eventsPossible.Add(3);
                    }

                    // That primal's first attack range decides between event 5 (range above 1) and
                    // event 4 (range 1 or less).
                    if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack1.t_range > 1)
                    {
                        eventsPossible.Add(5);
                    }
                    else
                    {
                        eventsPossible.Add(4);
                    }

                    // Event 6 joins when team 0's five mana pools sum to under 5, for example
                    // 1+1+1+1+0 = 4.
                    if (player0Mana[0] + player0Mana[1] + player0Mana[2] + player0Mana[3] + player0Mana[4] < 5)
                    {
                        eventsPossible.Add(6);
                    }

                    if (GM.key_Data.cash > 200)
                    {
                        eventsPossible.Add(16);
                    }

                    // Event 9 joins past 70% of the run. With runLength 10, pathProgression must
                    // be above 7.
                    if (GM.key_Data.pathProgression > 0.7f * GM.key_Data.currentRun.runLength)
                    {
                        eventsPossible.Add(9);
                    }

                    // The random pick can be replaced afterwards: surrendering forces 22, and a
                    // first-time player forces 4, which wins because it is assigned last.
                    GM.key_Data.baseEventNr = eventsPossible[Random.Range(0, eventsPossible.Count)];
                    if (surrendered) { GM.key_Data.baseEventNr = 22; OptionsManager.instance.AddAchievement(EAchievements.AbandonRun); }
                    if (GM.key_Data.firstTimePlaying) { GM.key_Data.baseEventNr = 4; }
                }

                // The tutorial stage thresholds are keyed on fightNumber before the increment
                // below. Fight 0 on island 0 completes stage 0, and so on up to fight 4.
                if (GM.key_Data.islandNumber == 0 && GM.key_Data.fightNumber == 0)
                {
                    foreach (storyTreshold s in GM.key_Data.storyThresholds)
                    {
                        if (s.c == criterium.tutorialStage0Completed) { s.reached = true; }
                    }
                }
                if (GM.key_Data.islandNumber == 0 && GM.key_Data.fightNumber == 1)
                {
                    foreach (storyTreshold s in GM.key_Data.storyThresholds)
                    {
                        if (s.c == criterium.tutorialStage1Completed) { s.reached = true; }
                    }
                }
                if (GM.key_Data.islandNumber == 0 && GM.key_Data.fightNumber == 2)
                {
                    foreach (storyTreshold s in GM.key_Data.storyThresholds)
                    {
                        if (s.c == criterium.tutorialStage2Completed) { s.reached = true; }
                    }
                }
                if (GM.key_Data.islandNumber == 0 && GM.key_Data.fightNumber == 3)
                {
                    foreach (storyTreshold s in GM.key_Data.storyThresholds)
                    {
                        if (s.c == criterium.tutorialStage3Completed) { s.reached = true; }
                    }
                }
                if (GM.key_Data.islandNumber == 0 && GM.key_Data.fightNumber == 4)
                {
                    foreach (storyTreshold s in GM.key_Data.storyThresholds)
                    {
                        if (s.c == criterium.tutorialStage4Completed) { s.reached = true; }
                    }
                }

                // Each ordinary fight advances path progress and the fight count whatever its
                // result.
                GM.key_Data.pathProgression++; GM.key_Data.fightNumber++;
            }

            // Lets CheatButtonSkipAll end the run as won whatever happened on the board.
            if (winOverride) { wonRun = true; }

            // The saved team is rebuilt from scratch on every match end from the primals listed on
            // the board. counter limits it to at most 7 entries, taken in list order.
            GM.key_Data.team.Clear();
            GM.key_Data.team = new List<primalToSpawn>();
            counter = 0;

            //Calculate Survivor's bonus
            if (GM.key_Data.overload[7] == 1)
            {
                // Overload level 7 cuts the speed bonus: level 1 keeps 75% and level 2 keeps 50%,
                // truncated to int. For example, 20 becomes 15 or 10.
                speedCash = (int)(speedCash * 0.75f);
            }
            if (GM.key_Data.overload[7] == 2)
            {
                speedCash = (int)(speedCash * 0.5f);
            }

            foreach (primalOnBoard p in primalsOnBoardList)
            {
                if (p.team == 0 && counter < 7)
                {
                    // Carried-over HP is current HP plus a fraction of max HP: the speed bonus
                    // percent plus healPerDeath per unit lost. For example, max 100, current 40,
                    // speedCash 20, healPerDeath 0.05 and 2 lost gives 40 + (int)(100 × 0.3) = 70.
                    finishedWithHp = (p.primalObj.GetComponent<MovePrimal>().currenthp + (int)(p.primalObj.GetComponent<MovePrimal>().maxhp * ((speedCash / 100f) + buffsManager.healPerDeath * unitsLost)));

                    // HP that reaches or passes max is stored as exactly max, with the fourth
                    // argument true. Anything lower is stored as computed, with false.
                    if (finishedWithHp >= p.primalObj.GetComponent<MovePrimal>().maxhp)
                    {
                        GM.key_Data.team.Add(new primalToSpawn(0, p.primalName, p.primalObj.GetComponent<MovePrimal>().maxhp, true, false));
                    }
                    else
                    {
                        GM.key_Data.team.Add(new primalToSpawn(0, p.primalName, finishedWithHp, false, false));
                    }
                    counter++;
                }
            }

            // A loss wipes this match's coin and speed rewards, flags a new story start and marks
            // justDied. Wins and draws instead add 1 gem and clear justDied.
            if (which == 1)
            {
                speedCash = 0;
                unitsCash = 0;
                GM.key_Data.initNewStory = true;
                foreach (storyTreshold s in GM.key_Data.storyThresholds)
                {
                    if (s.c == criterium.justDied) { s.reached = true; }
                }
            }
            else
            {
                clearCash++;
                foreach (storyTreshold s in GM.key_Data.storyThresholds)
                {
                    if (s.c == criterium.justDied) { s.reached = false; }
                }
            }

            // The result is kept for StoryEndRun and AfterDialog, which run later and no longer
            // have `which`.
            matchResultOverride = which;

            GM.cannotAlterACtion = true;

            // Without a boss dialog the results panel is filled and shown at once. With one,
            // AfterDialog performs these same steps when matchEnding is set.
            if (endGameDialogOverride == false)
            {
                endPanelTextObjs[0].GetComponent<TextMeshProUGUI>().text = unitsDefeated.ToString();
                endPanelTextObjs[1].GetComponent<TextMeshProUGUI>().text = unitsLost.ToString();
                endPanelTextObjs[2].GetComponent<TextMeshProUGUI>().text = unitsCash.ToString();
                endPanelTextObjs[3].GetComponent<TextMeshProUGUI>().text = "+" + speedCash.ToString() + "%";
                endPanelTextObjs[4].GetComponent<TextMeshProUGUI>().text = clearCash.ToString();
                endPanelTextObjs[5].GetComponent<TextMeshProUGUI>().text = unitsCash.ToString();
                endPanelTextObjs[6].GetComponent<TextMeshProUGUI>().text = clearCash.ToString();

                // Progress texts read island index / biome count and path progress / number of
                // premade choices, using the counters already updated above.
                endPanelTextObjs[7].GetComponent<TextMeshProUGUI>().text = GM.key_Data.islandNumber.ToString() + "/" + GM.key_Data.allBiomesInOrder.Length.ToString();
                endPanelTextObjs[8].GetComponent<TextMeshProUGUI>().text = GM.key_Data.pathProgression.ToString() + "/" + GM.key_Data.currentRun.PremadeChoices.Length.ToString();
                StoryEndPanel.SetActive(true);

                vials.SetActive(true);
                vials.GetComponent<DissolveThisObject>().DissolveObject();
                vials2.GetComponent<DissolveThisObject>().DissolveObject();

                if (which == 0)
                {
                    StoryEndPanelInside.SetActive(true);
                    StoryEndPanelInside.GetComponent<DissolveThisObject>().DissolveObject();
                }
                else
                {
                    StoryEndPanelInside2.SetActive(true);
                    StoryEndPanelInside2.GetComponent<DissolveThisObject>().DissolveObject();
                }

                // Event 15 doubles the gem reward. The doubling happens after the panel texts are
                // written, so it shows in the gem icons spawned by ShowStats and in the gems
                // StoryEndRun adds.
                if (GM.key_Data.baseEventNr == 15)
                {
                    clearCash *= 2;
                }

                StartCoroutine(ShowStats(which));
            }
        }
        else
        {
            // Non-story end. endPanel is indexed by the result, so it needs entries 0, 1 and 2, as
            // ArenaFinishMatch also expects.
            StoryEndPanel.SetActive(true);

            vials.SetActive(true);
            vials.GetComponent<DissolveThisObject>().DissolveObject();
            vials2.GetComponent<DissolveThisObject>().DissolveObject();
            endPanel[which].SetActive(true);
            endPanel[which].GetComponent<DissolveThisObject>().DissolveObject();
            StartCoroutine(EndMatch2(which));
            AudioManager.instance.StopPlayingLastMusic();
        }

    }
    /// <summary>
    /// Pays out the settled rewards into the save (unitsCash to cash, clearCash to gems), closes
    /// the results panel, and continues to the run-won sequence or to EndMatch2 using the stored
    /// result.
    /// </summary>
    public void StoryEndRun()
    {
        AudioManager.instance.PlaySound("button_sound");
        GM.key_Data.cash += unitsCash;
        GM.key_Data.gems += clearCash;
        StoryEndPanel.SetActive(false);
        if (wonRun == true) { StartCoroutine(WinRun()); } else { StartCoroutine(EndMatch2(matchResultOverride)); }
    }

    /// <summary>
    /// Delayed reveal of the results contents. It shows the win or loss inner panel and sound, then
    /// spawns icons for dead allies, dead enemies and rewards.
    /// </summary>
    IEnumerator ShowStats(int which)
    {
        AudioManager.instance.StopPlayingLastMusic();
        yield return new WaitForSeconds(0.6f);       
        if(which == 0) { allInside.SetActive(true); AudioManager.instance.PlaySound("win"); } else { allInside2.SetActive(true); AudioManager.instance.PlaySound("loose"); }

        dpSpawners[0].StartSpawning(alliesDead);
        dpSpawners[1].StartSpawning(enemiesDead);
        List<string> temp = new List<string>();
        for (int i = 0; i < clearCash; i++)
        {
            temp.Add("Gem");
        }
        // One coin icon per 10 coins, using integer division, so 250 gives 25 icons and 5 gives
        // none. One gem icon is added per gem.
        for (int i = 0; i < unitsCash / 10; i++)
        {
            temp.Add("Coin");
        }
        dpSpawners[2].StartSpawning(temp);
    }

    #region RunEnding

    /// <summary>
    /// Finishes a won run. It sets the next base event (2 after a tutorial path, else 15, the value
    /// that doubles gems at the next match end), counts the completed run per primal type, fades to
    /// the win backdrop, saves and loads the WonRun scene.
    /// </summary>
    public IEnumerator WinRun()
    {
        if (GM.key_Data.pathName == "tutorial" || GM.key_Data.pathName == "tutorial2")
        {
            GM.key_Data.baseEventNr = 2;
        }
        else
        {
            GM.key_Data.baseEventNr = 15;
        }

        // Two copies of the same primal in the team still add only one runsCompleted to that
        // primal's stats.
        List<string> doNotCountTwice = new List<string>();
        foreach (PrimalStats p in stats.allPrimalsStats)
        {
            foreach (primalToSpawn s in GM.key_Data.team)
            {
                if (s.primalName == p.codeName && !doNotCountTwice.Contains(s.primalName))
                {
                    p.runsCompleted++;
                    doNotCountTwice.Add(s.primalName);
                }
            }
        }

        AudioManager.instance.PlayMusic(MusicType.win);
        yield return new WaitForSeconds(0.5f);
        menuBackdrop.SetActive(true);
        // Fade pattern used in each transition here: mark as disappearing and skip to the end
        // state so the backdrop starts hidden, swap the sprite, then dissolve it back in.
        menuBackdrop.GetComponent<DissolveThisObject>().dissolveDisappear = true;
        menuBackdrop.GetComponent<DissolveThisObject>().SkipDissolve();
        menuBackdrop.GetComponent<SpriteRenderer>().sprite = backdropSprites[4];
        menuBackdrop.GetComponent<DissolveThisObject>().dissolveDisappear = false;
        menuBackdrop.GetComponent<DissolveThisObject>().DissolveObject();
        yield return new WaitForSeconds(1.5f);
        GM.cannotAlterACtion = false;
        GM.rmbPressed = false;

        // The save is written before the scene change, so the team, counters and flags set in
        // EndMatch persist.
        OptionsManager.instance.SerializeJson_Save(false);
        GM.dialogInBase = true;
        SceneManager.LoadScene("WonRun");
    }

    /// <summary>
    /// Second stage after the results. In story mode it fades to a backdrop chosen by outcome,
    /// checks kill achievements and leaves through BackToMenu. Otherwise it shows the arena results
    /// and stops there.
    /// </summary>
    private IEnumerator EndMatch2(int which)
    {
        yield return new WaitForSeconds(0.5f);     

        if (GM.playingStory)
        {
            StoryEndPanelInside.GetComponent<Image>().material = basicMat;
            StoryEndPanelInside2.GetComponent<Image>().material = basicMat;

            menuBackdrop.SetActive(true);
            menuBackdrop.GetComponent<DissolveThisObject>().dissolveDisappear = true;
            menuBackdrop.GetComponent<DissolveThisObject>().SkipDissolve();
            // A win shows the backdrop of the current run's biome. A biome outside the five listed
            // keeps whatever sprite the backdrop already had.
            if (which == 0)
            {
                if (GM.key_Data.currentRun.biomeToRun == biome.fire)
                {
                    menuBackdrop.GetComponent<SpriteRenderer>().sprite = backdropSprites[5];
                }

                else if (GM.key_Data.currentRun.biomeToRun == biome.nature)
                {
                    menuBackdrop.GetComponent<SpriteRenderer>().sprite = backdropSprites[6];
                }
                else if (GM.key_Data.currentRun.biomeToRun == biome.arcana)
                {
                    menuBackdrop.GetComponent<SpriteRenderer>().sprite = backdropSprites[7];
                }
                else if (GM.key_Data.currentRun.biomeToRun == biome.desert)
                {
                    menuBackdrop.GetComponent<SpriteRenderer>().sprite = backdropSprites[8];
                }
                else if (GM.key_Data.currentRun.biomeToRun == biome.ice)
                {
                    menuBackdrop.GetComponent<SpriteRenderer>().sprite = backdropSprites[9];
                }
            }
            else
            {
                // Results 1 and 2 both take this branch: the prologue backdrop during the
                // prologue, else backdrop 3.
                if (GM.prologue)
                {
                    menuBackdrop.GetComponent<SpriteRenderer>().sprite = backdropSprites[10];
                }
                else
                {
                    menuBackdrop.GetComponent<SpriteRenderer>().sprite = backdropSprites[3];
                }
            }

            menuBackdrop.GetComponent<DissolveThisObject>().dissolveDisappear = false;
            menuBackdrop.GetComponent<DissolveThisObject>().DissolveObject();

            // Thresholds are checked on their own, so a total of 1000 or more grants all three
            // achievements in one pass.
            if(GM.key_Data.primalsKilledTotal >= 100) { OptionsManager.instance.AddAchievement(EAchievements.Kill100primals); }
            if(GM.key_Data.primalsKilledTotal >= 500) { OptionsManager.instance.AddAchievement(EAchievements.Kill500primals); }
            if(GM.key_Data.primalsKilledTotal >= 1000) { OptionsManager.instance.AddAchievement(EAchievements.Kill1000primals); }

            yield return new WaitForSeconds(1.5f);
            BackToMenu(which);
        }
        else
        {
            // Arena results spawn the same icon sets as ShowStats. The inner panel for the result
            // is shown and the "win" sound plays for every result.
            dpSpawners[0].StartSpawning(alliesDead);
            dpSpawners[1].StartSpawning(enemiesDead);
            List<string> temp = new List<string>();
            for (int i = 0; i < clearCash; i++)
            {
                temp.Add("Gem");
            }
            for (int i = 0; i < unitsCash / 10; i++)
            {
                temp.Add("Coin");
            }
            dpSpawners[2].StartSpawning(temp);
            endPanelInside[which].SetActive(true);
            AudioManager.instance.PlaySound("win");
        }
    }

    /// <summary>
    /// Leaves an arena match. It hides all three result panels, fades in backdrop 0, counts the
    /// game, sets the return flags, saves and reloads the Arena scene with its music.
    /// </summary>
    private IEnumerator ArenaFinishMatch()
    {
        endPanel[0].SetActive(false);
        endPanel[1].SetActive(false);
        endPanel[2].SetActive(false);
        menuBackdrop.SetActive(true);
        menuBackdrop.GetComponent<DissolveThisObject>().dissolveDisappear = true;
        menuBackdrop.GetComponent<DissolveThisObject>().SkipDissolve();
        menuBackdrop.GetComponent<SpriteRenderer>().sprite = backdropSprites[0];
        menuBackdrop.GetComponent<DissolveThisObject>().dissolveDisappear = false;
        menuBackdrop.GetComponent<DissolveThisObject>().DissolveObject();

        yield return new WaitForSeconds(1.5f);
        GM.comingFromMenu = true;
        GM.cannotAlterACtion = false;
        GM.key_Data.gamesPlayed++;
        GM.comingFromCombat = true;
        GM.rmbPressed = false;

        OptionsManager.instance.SerializeJson_Save(false);
        AudioManager.instance.PlayMusic(MusicType.pvp);
        GM.canEscape = true;
        SceneManager.LoadScene("Arena");
    }

    /// <summary>
    /// Routes to the next scene. Outside story mode it rings the bell and runs ArenaFinishMatch. In
    /// story mode it unlocks input, clears afterReward, saves, and picks Flight on a win, or Menu
    /// (prologue) or Base on any other result.
    /// </summary>
    public void BackToMenu(int which)
    {
        if (!GM.playingStory)
        {
            AudioManager.instance.PlaySound("bell");
            StartCoroutine(ArenaFinishMatch());
        }
        else
        {
            GM.cannotAlterACtion = false;
            GM.rmbPressed = false;
            GM.key_Data.afterReward = false;
            OptionsManager.instance.SerializeJson_Save(false);
            if (which == 0)
            {
                AudioManager.instance.PlayMusic(MusicType.fly);
                GM.canEscape = true;
                SceneManager.LoadScene("Flight");
            }
            else
            {
                if (GM.prologue)
                {
                    AudioManager.instance.PlayMusic(MusicType.menu);
                    GM.canEscape = true;
                    SceneManager.LoadScene("Menu");
                }
                else
                {
                    GM.dialogInBase = true;
                    AudioManager.instance.PlayMusic(MusicType.hub);
                    GM.canEscape = true;
                    SceneManager.LoadScene("Base");
                }
            }
        }
    }

    #endregion Ending


    public void Surrender1()
    {
        SurrenderPanel.SetActive(true);
    }

    /// <summary>
    /// Confirms a surrender. The surrendering side loses: team 0 gives result 1 and any other value
    /// gives result 0. surrendered is set first so EndMatch stores event 22 on a loss.
    /// </summary>
    public void SurrenderY()
    {
        surrendered = true;
        AudioManager.instance.PlaySound("button_sound");
        SurrenderPanel.SetActive(false);
        if (surrenderingTeam == 0)
        {
            EndMatch(1, false);
        }
        else
        {
            EndMatch(0, false);
        }
    }

    /// <summary>
    /// Cancels a surrender. It hides the panel and resets both flag states and sprites to index 0.
    /// </summary>
    public void SurrenderN()
    {
        AudioManager.instance.PlaySound("button_sound");
        SurrenderPanel.SetActive(false);
        flagStates[0] = 0;
        flagStates[1] = 0;
        flags[0].GetComponent<Image>().sprite = flagSpr[0];
        flags[1].GetComponent<Image>().sprite = flagSpr[0];
    }

    /// <summary>
    /// Ends the match as a team-0 win. Before that, in story mode, it credits a kill reward for
    /// each living team-1 primal. It is refused with an empty-button sound while primals are being
    /// placed.
    /// </summary>
    public void CheatButtonSkip1()
    {
        if (GM.primalsBeingPlaced) { AudioManager.instance.PlaySound("button_empty"); return; }
        foreach (primalOnBoard p in primalsOnBoardList)
        {
            if (p.team == 1 && GM.playingStory == true)
            {
                if (!p.isDead)
                {
                    // Reward per kill: overload 9 above 1 fixes it at 20; otherwise the highest
                    // owned upgrade from 68 down to 65 gives 28, 26, 24 or 22; with none of them
                    // it is 20. The checks run highest first, so only the best owned upgrade
                    // counts.
                    if (GM.key_Data.overload[9] > 1)
                    {
                        unitsCash += 20;
                    }
                    else if(GM.key_Data.upgrades[68])
                    {
                        unitsCash += 28;
                    }
                    else if(GM.key_Data.upgrades[67])
                    {
                        unitsCash += 26;
                    }
                    else if(GM.key_Data.upgrades[66])
                    {
                        unitsCash += 24;
                    }
                    else if(GM.key_Data.upgrades[65])
                    {
                        unitsCash += 22;
                    }
                    else
                    {
                        unitsCash += 20;
                    }
                    GM.key_Data.primalsKilled++;
                    GM.key_Data.primalsKilledTotal++;
                    unitsDefeated = unitsDefeated + 1;
                    UpdateBank();
                }
            }
        }
        // Runs in every mode, so outside story mode this just ends the match as a team-0 win with
        // no credits.
        EndMatch(0, false);
    }

    /// <summary>
    /// Ends as a team-0 win with winOverride, so in story mode wonRun is set and StoryEndRun goes
    /// to WinRun.
    /// </summary>
    public void CheatButtonSkipAll()
    {
        EndMatch(0, true);
    }

    public void PrimalsLostToReasonsUnknownCatchup()
    {
    }
    /// <summary>
    /// Advances the dialog only while one is showing, so clicks at other times do nothing here.
    /// </summary>
    public void LmbDialogSkip()
    {
        if (GM.showingDialog == true)
        {
            DialogManager.instance.ShowNextPhrase();
        }

    }

    /// <summary>
    /// Deferred version of EndMatch's results display after a boss dialog. It does nothing unless a
    /// match is ending and uses the stored matchResultOverride for the result, including the
    /// event-15 gem doubling.
    /// </summary>
    public void AfterDialog()
    {
        if (matchEnding == true)
        {
            endPanelTextObjs[0].GetComponent<TextMeshProUGUI>().text = unitsDefeated.ToString();
            endPanelTextObjs[1].GetComponent<TextMeshProUGUI>().text = unitsLost.ToString();
            endPanelTextObjs[2].GetComponent<TextMeshProUGUI>().text = unitsCash.ToString();
            endPanelTextObjs[3].GetComponent<TextMeshProUGUI>().text = "+" + speedCash.ToString() + "%";
            endPanelTextObjs[4].GetComponent<TextMeshProUGUI>().text = clearCash.ToString();
            endPanelTextObjs[5].GetComponent<TextMeshProUGUI>().text = unitsCash.ToString();
            endPanelTextObjs[6].GetComponent<TextMeshProUGUI>().text = clearCash.ToString();

            endPanelTextObjs[7].GetComponent<TextMeshProUGUI>().text = GM.key_Data.islandNumber.ToString() + "/" + GM.key_Data.allBiomesInOrder.Length.ToString();
            endPanelTextObjs[8].GetComponent<TextMeshProUGUI>().text = GM.key_Data.pathProgression.ToString() + "/" + GM.key_Data.currentRun.PremadeChoices.Length.ToString();

            StoryEndPanel.SetActive(true);

            vials.SetActive(true);
            vials.GetComponent<DissolveThisObject>().DissolveObject();
            vials2.GetComponent<DissolveThisObject>().DissolveObject();

            if (matchResultOverride == 0)
            {
                StoryEndPanelInside.SetActive(true);
                StoryEndPanelInside.GetComponent<DissolveThisObject>().DissolveObject();
            }
            else
            {
                StoryEndPanelInside2.SetActive(true);
                StoryEndPanelInside2.GetComponent<DissolveThisObject>().DissolveObject();
            }

            if (GM.key_Data.baseEventNr == 15)
            {
                clearCash *= 2;
            }

            StartCoroutine(ShowStats(matchResultOverride));
        }
    }

    /// <summary>
    /// Refreshes the on-screen cash and gem totals from the save. CheatButtonSkip1 calls it after
    /// each credited kill.
    /// </summary>
    public void UpdateBank()
    {
        BankTextObjs[0].GetComponent<TextMeshProUGUI>().text = GM.key_Data.cash.ToString();
        BankTextObjs[1].GetComponent<TextMeshProUGUI>().text = GM.key_Data.gems.ToString();
    }

    /// <summary>
    /// Turn delay. After t seconds it moves to the next primal and the move state. Input is
    /// unlocked only if no match end has begun, so the lock set by EndMatch stays in place.
    /// </summary>
    IEnumerator Waiter(float t)
    {
        yield return new WaitForSeconds(t);
        NextPrimal();
        GM.gamestate = "moveAction";
        if (!matchEnding)
        {
            GM.cannotAlterACtion = false;
        }
        attackIsOver = false;
    }
}
