/*
 * Handles ability selection for the primal at primalsOnBoardList[listPointer], the range shown on
 * the hex board, and the HUD around them. An ability click goes through SwapTarget0 or
 * SwapTarget1Button/SwapTarget1, which store abilityChosenID. StopShowingDistance then clears the
 * old highlights, ChooseAbility resolves currentAbility and sets GM.canAffordThisAblity from the
 * team's mana, and ShowDistance redraws the range before UpdateIconChoice moves the selection
 * marker. UpdateIcons and UpdateManaWheel repaint icons, costs and balances from player0Mana and
 * player1Mana, and SwapFlag handles the surrender and draw flags. Most methods read listPointer,
 * so it must point at the active primal first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Localization.Settings;
using TMPro;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;

public partial class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Fills the parallel lists availableHexes2 and availableHexesMov2 for the given primal's first
    /// move ability, then shows every listed hex with its movable flag. Entry k of
    /// availableHexesMov2 always belongs to the hex id at entry k of availableHexes2, so both lists
    /// must be cleared and filled together.
    /// </summary>
    public void ShowMoveDist2(primalOnBoard primal)
    {
        MovePrimal p=primal.primalObj.GetComponent<MovePrimal>();

        // Reach is measured from the hex the primal stands on now.
        int origin=p.myHex;

        availableHexes2.Clear();
        availableHexesMov2.Clear();

        // Only abilityMove1 is used here, whatever ability is currently chosen.
        ability a=p.abilityMove1;
        // For move abilities, tokens[3] is added to the range. A negative tokens[3] is let through
        // only when t_range is above 1. Example: range 2 with tokens[3] = -1 gives reach 1, but
        // range 1 with tokens[3] = -1 falls to the else branch and keeps reach 1. Non-move
        // abilities always get speedAdder 0.
        if(a.e_isMove&&a.t_range>1)
        {
            speedAdder = primal.tokens[3];
        }
        else if (a.e_isMove && primal.tokens[3] > 0)
        {
            speedAdder = primal.tokens[3];
        }
        else
        {
            speedAdder = 0;
        }


        //calculate all possible hexes
        bool originInRockElevation = false;
        // Walking is measured with terrain-aware distances from ComputeReachableHexes, keyed by
        // whether the primal starts on raised ground. Non-walk abilities keep "Plain" and pass
        // false for originInRockElevation to ShowHex.
        string elevationType = "Plain";
        if (a.e_isWalk)
        {
            originInRockElevation = p.elevated;

            elevationType = p.elevated ? "Rock" : "Plain";

            // 1. Compute reachable distances from the origin for the current elevation type.
            Dictionary<int, int> distances = ComputeReachableHexes(origin, elevationType);

            // 2. For every hex (except the origin) in the board, decide if it is available and if movable.
            for (int i = 0; i < mapRenderer.blockArray.Length; i++)
            {
                // In walk mode the origin is always left out, even when t_includeOrigin is set;
                // only the straight-distance branch honours that flag.
                if (i == origin) continue;
                // Every other board hex is listed, reachable or not, so unreachable hexes are
                // still passed to ShowHex with movable set to false.
                availableHexes2.Add(i);

                if (distances.ContainsKey(i)) //lets not compute things if the hex isnt reachable
                {
                    // Example: distance 3 with t_range 2 and speedAdder 1 gives 3 <= 3, so the hex
                    // is movable; distance 4 is not.
                    bool isMovable = distances[i] <= a.t_range + speedAdder;
                    availableHexesMov2.Add(isMovable);
                }
                else
                {
                    availableHexesMov2.Add(false);
                }
            }
        }
        else
        {
            // Non-walk abilities use the plain hex distance from CalculateDistanceFromOrigin, so
            // walls and elevation on the way do not matter.
            for (int i = 0; i < mapRenderer.blockArray.Length; i++)
            {
                // When t_includeOrigin is set, the origin is listed too; its distance is 0, so it
                // is always movable.
                if (i == origin&&!a.t_includeOrigin) continue;  // Skip origin hex if that is not included

                availableHexes2.Add(i);

                // Example: t_range 1 with speedAdder 0 marks the six hexes at distance 1 movable,
                // and every farther hex gets false.
                bool movable = mapRenderer.CalculateDistanceFromOrigin(i, origin) <= a.t_range + speedAdder;

                availableHexesMov2.Add(movable);
            }
        }



        // 3. Show or hide hexes according to computed availability and movability.
        for (int i = 0; i < availableHexes2.Count; i++)
        {
            int hexId = availableHexes2[i];
            // Stays null when the id is found neither in the dictionary nor under gridParent, and
            // then that hex is skipped.
            hexScript hex = null;

            // Use the dictionary for fast lookup if available.
            if (mapRenderer.hexDictionary != null && mapRenderer.hexDictionary.TryGetValue(hexId, out Transform tile))
            {
                hex = tile.GetComponent<hexScript>();
            }
            else
            {
                // Fallback: iterate over grid parent to find the hex.
                foreach (Transform t in mapRenderer.gridParent)
                {
                    // This scan visits every tile under gridParent until a match is found, so it
                    // costs far more than the dictionary path above.
                    if (t.GetComponent<hexScript>().hexId == hexId)
                    {
                        hex = t.GetComponent<hexScript>();
                        break;
                    }
                }
            }

            if (hex != null)
            {
                // The movable flag at the same index as hexId is passed, which is why the two
                // lists must stay aligned.
                hex.ShowHex(availableHexesMov2[i], a, primal.team, originInRockElevation, true);
            }
        }
    }

    /// <summary>
    /// Returns the tile registered for hexId in mapRenderer.hexDictionary, or null when the id has
    /// no entry. Unlike ShowMoveDist2, there is no gridParent fallback.
    /// </summary>
    private Transform FindHexTransform(int hexId)
    {
        if (mapRenderer.hexDictionary.TryGetValue(hexId, out Transform tile))
            return tile;

        return null;
    }

    /// <summary>
    /// Undoes the highlights for every hex in availableHexes, which is filled elsewhere and not by
    /// ShowMoveDist2, then empties that list so the next display starts fresh. It reads the active
    /// primal through listPointer, so it must run before listPointer moves to another primal.
    /// </summary>
    public void StopShowingDistance()
    {
        int origin = primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().myHex;
        foreach (int hexId in availableHexes)
        {
            // Use dictionary for O(1) lookup
            Transform hexTransform = FindHexTransform(hexId);
            // Ids with no registered tile are skipped instead of failing.
            if (hexTransform == null) continue;
            hexScript hex = hexTransform.GetComponent<hexScript>();
            hex.HideHex();
            // Other hexes stop pulsing. The primal's own hex keeps its pulse but loses its stored
            // ability, so a later click there no longer triggers the old one.
            if (hex.hexId != origin)
            {
                hex.StopPulse();
            }
            else
            {
                hex.currentAbility = null;
            }

        }
        // Clearing here means a second call in a row does nothing.
        availableHexes.Clear();
    }

    /// <summary>
    /// Maps abilityChosenID to one of the passed primal's four abilities: 1 and 2 are abilityMove1
    /// and abilityMove2, 3 and 4 are abilityAttack1 and abilityAttack2. Any other id leaves
    /// currentAbility as it was. The team and mana checks below read
    /// primalsOnBoardList[listPointer], not the primal argument, so callers pass that same primal.
    /// </summary>
    void ChooseAbility(primalOnBoard primal, bool playSound)
    {
        if (abilityChosenID == 1)
        {
            currentAbility = primal.primalObj.GetComponent<MovePrimal>().abilityMove1;
        }
        if (abilityChosenID == 2)
        {
            currentAbility = primal.primalObj.GetComponent<MovePrimal>().abilityMove2;
        }
        if (abilityChosenID == 3)
        {
            currentAbility = primal.primalObj.GetComponent<MovePrimal>().abilityAttack1;
        }
        if (abilityChosenID == 4)
        {
            currentAbility = primal.primalObj.GetComponent<MovePrimal>().abilityAttack2;
        }

        // The feedback sound is played only for a human side: team 0 always, and team 1 only when
        // the AI is not playing it.
        if (playSound)
        {
            if (primalsOnBoardList[listPointer].team == 0)
            {
                // The mana arrays are indexed by mana_type. Example: player0Mana[2] = 3 and
                // mana_value 4 fails and plays "button_empty". A negative mana_value passes for
                // any balance at or above it, so 0 >= -2 is affordable.
                if (player0Mana[currentAbility.mana_type] >= currentAbility.mana_value)
                {
                    AudioManager.instance.PlaySound("button_soft");
                }
                else
                {
                    AudioManager.instance.PlaySound("button_empty");
                }
            }
            if (primalsOnBoardList[listPointer].team == 1 && !GM.key_Data.aiPlaying)
            {
                if (player1Mana[currentAbility.mana_type] >= currentAbility.mana_value)
                {
                    AudioManager.instance.PlaySound("button_soft");
                }
                else
                {
                    AudioManager.instance.PlaySound("button_empty");
                }
            }
        }


        // Affordability is written to GM even when no sound is played, so AI turns and silent
        // callers also get GM.canAffordThisAblity updated.
        if ((primalsOnBoardList[listPointer].team == 0 && player0Mana[currentAbility.mana_type] < currentAbility.mana_value) || (primalsOnBoardList[listPointer].team == 1 && player1Mana[currentAbility.mana_type] < currentAbility.mana_value))
        {
            GM.canAffordThisAblity = false;
        }
        else
        {
            GM.canAffordThisAblity = true;
        }

    }

    /// <summary>
    /// Ability button handler for team 0, with toWhich in 1..4 as in ChooseAbility.
    /// </summary>
    public void SwapTarget0(int toWhich)
    {
        // During the attack phase the two move abilities (1 and 2) are refused with the empty
        // sound. Every choice is refused the same way until finishedHandlingTokens is set.
        if((GM.gamestate=="attackAction"&&(toWhich==1||toWhich==2))||!finishedHandlingTokens)
        {
            AudioManager.instance.PlaySound("button_empty");
            return;
        }
        // While primals are being placed and in round 0, the click is ignored silently.
        if (GM.primalsBeingPlaced)
        {
            return;
        }

        if (GM.roundNum == 0)//disable ability selection before first round
        {
            return;
        }

        // Only acts when the active primal belongs to team 0, so the other team's buttons cannot
        // change this primal's choice.
        if (primalsOnBoardList[listPointer].team == 0)
        {
            abilityChosenID = toWhich;

            // Each tutorial step moves on only when the step's expected ability is picked.
            if (toWhich == 4 && showTutorial && tutorialOn == 8)
            {
                TutorialOk(8);
            }
            if (toWhich == 2 && showTutorial && tutorialOn == 14)
            {
                TutorialOk(14);
            }

            // The order matters: the old highlights are removed with the previous availableHexes
            // before ChooseAbility changes currentAbility and ShowDistance draws the new range.
            // When GM.cannotAlterACtion is set, only the id and the marker change, and neither
            // currentAbility nor the range is updated.
            if (!GM.cannotAlterACtion)
            {
                StopShowingDistance();
                ChooseAbility(primalsOnBoardList[listPointer], true);

                ShowDistance(primalsOnBoardList[listPointer]);
            }

            // The marker follows abilityChosenID even when the action cannot be altered.
            UpdateIconChoice();
        }
    }

    /// <summary>
    /// UI entry for team 1's buttons. It is blocked while the AI plays team 1 or while tokens are
    /// still being handled. Calling SwapTarget1 directly skips both checks.
    /// </summary>
    public void SwapTarget1Button(int toWhich)
    {
        if (!GM.key_Data.aiPlaying&&finishedHandlingTokens)
        {
            SwapTarget1(toWhich);
        }
    }

    /// <summary>
    /// Team 1 counterpart of SwapTarget0, without the token check and without tutorial hooks. In
    /// the attack phase, ids 1 and 2 are refused with the empty sound.
    /// </summary>
    public void SwapTarget1(int toWhich)
    {
        if (GM.gamestate == "attackAction")
        {
            if (toWhich == 1 || toWhich == 2)
            {
                AudioManager.instance.PlaySound("button_empty");
                return;
            }
        }
        if (GM.primalsBeingPlaced)
        {
            return;
        }
        if (GM.roundNum == 0)
        {
            return;
        }
        // Only acts when the active primal belongs to team 1.
        if (primalsOnBoardList[listPointer].team == 1)
        {
            abilityChosenID = toWhich;

            if (!GM.cannotAlterACtion)
            {
                StopShowingDistance();
                ChooseAbility(primalsOnBoardList[listPointer], true);

                ShowDistance(primalsOnBoardList[listPointer]);
            }

            UpdateIconChoice();
        }
    }

    /// <summary>
    /// Older selection path that stores the choice in the primal's movAbilityChosen and
    /// attAbilityChosen and does not set abilityChosenID.
    /// </summary>
    public void SwapTarget0old(int toWhich)
    {
        AudioManager.instance.PlaySound("button_sound");

        if (primalsOnBoardList[listPointer].team == 0)
        {
            // The previous choice is read before it is overwritten. Attack choices are shifted by
            // 2 so both phases use toWhich's 1..4 scale. Example: attAbilityChosen 2 is recorded
            // as 4.
            if (GM.gamestate == "moveAction")
            {
                previouslyChosenAbility = primalsOnBoardList[listPointer].movAbilityChosen;
            }
            if (GM.gamestate == "attackAction")
            {
                previouslyChosenAbility = primalsOnBoardList[listPointer].attAbilityChosen + 2;
            }

            if (toWhich == 1)
            {
                primalsOnBoardList[listPointer].movAbilityChosen = 1;
            }
            if (toWhich == 2)
            {
                primalsOnBoardList[listPointer].movAbilityChosen = 2;
            }
            if (toWhich == 3)
            {
                primalsOnBoardList[listPointer].attAbilityChosen = 1;
            }
            if (toWhich == 4)
            {
                primalsOnBoardList[listPointer].attAbilityChosen = 2;


                if (showTutorial && tutorialOn == 8)
                {
                    TutorialOk(8);
                }
            }
            if (!GM.cannotAlterACtion)
            {
                // The first branch runs when the previous choice belongs to the current phase.
                // Picking the same ability again compares toWhich with that previous value.
                if ((GM.gamestate == "moveAction" && previouslyChosenAbility < 3) ||
                    (GM.gamestate == "attackAction" && previouslyChosenAbility > 2))
                {
                    if (toWhich == previouslyChosenAbility)
                    {
                        // Re-picking a range-0 ability acts at once on the primal's own hex, as a
                        // click there would.
                        if (currentAbility.t_range == 0)
                        {
                            StopShowingDistance();
                            Clicked(primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().myHex, primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().elevated);
                        }
                    }
                    else
                    {
                        // A different ability clears the old range and redraws it. Outside
                        // moveAction and attackAction, the range is only cleared.
                        StopShowingDistance();
                        if (GM.gamestate == "moveAction")
                        {
                            ChooseAbility(primalsOnBoardList[listPointer], false);
                            ShowDistance(primalsOnBoardList[listPointer]);
                        }
                        if (GM.gamestate == "attackAction")
                        {
                            ChooseAbility(primalsOnBoardList[listPointer], false);
                            ShowDistance(primalsOnBoardList[listPointer]);
                        }
                    }
                }
                else
                {
                    StopShowingDistance();
                    if (GM.gamestate == "moveAction")
                    {
                        ChooseAbility(primalsOnBoardList[listPointer], false);

                        ShowDistance(primalsOnBoardList[listPointer]);
                    }
                    if (GM.gamestate == "attackAction")
                    {
                        ChooseAbility(primalsOnBoardList[listPointer], false);

                        ShowDistance(primalsOnBoardList[listPointer]);
                    }
                }
            }
            UpdateIconChoice();
        }
    }

    /// <summary>
    /// Repaints the active team's four ability slots: icon sprites, cost dimming and crosses, the
    /// net-mana display and the skip indicator. The team offset team * 4 puts team 0 in slots 0–3
    /// and team 1 in slots 4–7 of iconsObjects, iconsCrosses and netManaObjects.
    /// </summary>
    void UpdateIcons()
    {

        // Icons are loaded from Resources by the name "icon_" plus the ability's abilityName, so
        // each ability needs a sprite under that exact name.
        iconsObjects[primalsOnBoardList[listPointer].team * 4].GetComponent<Image>().sprite = Resources.Load<Sprite>("icon_" + primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove1.abilityName);
        iconsObjects[1 + primalsOnBoardList[listPointer].team * 4].GetComponent<Image>().sprite = Resources.Load<Sprite>("icon_" + primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove2.abilityName);

        iconsObjects[2 + primalsOnBoardList[listPointer].team * 4].GetComponent<Image>().sprite = Resources.Load<Sprite>("icon_" + primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack1.abilityName);
        iconsObjects[3 + primalsOnBoardList[listPointer].team * 4].GetComponent<Image>().sprite = Resources.Load<Sprite>("icon_" + primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack2.abilityName);

        // The same affordability test as ChooseAbility. An unaffordable slot is drawn at alpha 60
        // of 255 with its cross shown, and an affordable one at full alpha with the cross hidden.
        if ((primalsOnBoardList[listPointer].team == 0 && player0Mana[primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove1.mana_type] < primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove1.mana_value) || (primalsOnBoardList[listPointer].team == 1 && player1Mana[primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove1.mana_type] < primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove1.mana_value))
        {
            iconsObjects[primalsOnBoardList[listPointer].team * 4].GetComponent<Image>().color = new Color32(255, 255, 255, 60);
            iconsCrosses[primalsOnBoardList[listPointer].team * 4].SetActive(true);
        }
        else
        {
            iconsObjects[primalsOnBoardList[listPointer].team * 4].GetComponent<Image>().color = new Color32(255, 255, 255, 255);
            iconsCrosses[primalsOnBoardList[listPointer].team * 4].SetActive(false);
        }
        if ((primalsOnBoardList[listPointer].team == 0 && player0Mana[primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove2.mana_type] < primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove2.mana_value) || (primalsOnBoardList[listPointer].team == 1 && player1Mana[primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove2.mana_type] < primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove2.mana_value))
        {
            iconsObjects[1 + primalsOnBoardList[listPointer].team * 4].GetComponent<Image>().color = new Color32(255, 255, 255, 60);
            iconsCrosses[1 + primalsOnBoardList[listPointer].team * 4].SetActive(true);
        }
        else
        {
            iconsObjects[1 + primalsOnBoardList[listPointer].team * 4].GetComponent<Image>().color = new Color32(255, 255, 255, 255);
            iconsCrosses[1 + primalsOnBoardList[listPointer].team * 4].SetActive(false);
        }

        if ((primalsOnBoardList[listPointer].team == 0 && player0Mana[primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack1.mana_type] < primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack1.mana_value) || (primalsOnBoardList[listPointer].team == 1 && player1Mana[primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack1.mana_type] < primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack1.mana_value))
        {
            iconsObjects[2 + primalsOnBoardList[listPointer].team * 4].GetComponent<Image>().color = new Color32(255, 255, 255, 60);
            iconsCrosses[2 + primalsOnBoardList[listPointer].team * 4].SetActive(true);
        }
        else
        {
            iconsObjects[2 + primalsOnBoardList[listPointer].team * 4].GetComponent<Image>().color = new Color32(255, 255, 255, 255);
            iconsCrosses[2 + primalsOnBoardList[listPointer].team * 4].SetActive(false);
        }
        if ((primalsOnBoardList[listPointer].team == 0 && player0Mana[primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack2.mana_type] < primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack2.mana_value) || (primalsOnBoardList[listPointer].team == 1 && player1Mana[primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack2.mana_type] < primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack2.mana_value))
        {
            iconsObjects[3 + primalsOnBoardList[listPointer].team * 4].GetComponent<Image>().color = new Color32(255, 255, 255, 60);
            iconsCrosses[3 + primalsOnBoardList[listPointer].team * 4].SetActive(true);
        }
        else
        {
            iconsObjects[3 + primalsOnBoardList[listPointer].team * 4].GetComponent<Image>().color = new Color32(255, 255, 255, 255);
            iconsCrosses[3 + primalsOnBoardList[listPointer].team * 4].SetActive(false);
        }

        // adder is the same team offset as team * 4 and selects the team's block in
        // netManaObjects.
        if (primalsOnBoardList[listPointer].team == 0)
        {
            adder = 0;
        }
        else
        {
            adder = 4;
        }

        List<GameObject> childList = new List<GameObject>();

        // The sign of mana_value picks the frame sprite: negative uses "mana_net+", positive uses
        // "mana_net-", and zero uses "mana_net0". The magnitude becomes the pip count, so -3 and 3
        // both give myManaAbsolute 3.
        if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove1.mana_value < 0)
        {
            netManaObjects[adder].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net+");
            myManaAbsolute = primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove1.mana_value * -1;
        }
        else if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove1.mana_value > 0)
        {
            netManaObjects[adder].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net-");
            myManaAbsolute = primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove1.mana_value;
        }
        else
        {
            netManaObjects[adder].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net0");
            myManaAbsolute = 0;
        }
        // mana_type 0..4 maps to a colour sprite name. Any other type leaves elem holding whatever
        // it held before, since elem is a field.
        if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove1.mana_type == 0)
        {
            elem = "mana_red";
        }
        if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove1.mana_type == 1)
        {
            elem = "mana_green";
        }
        if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove1.mana_type == 2)
        {
            elem = "mana_purple";
        }
        if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove1.mana_type == 3)
        {
            elem = "mana_yellow";
        }
        if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove1.mana_type == 4)
        {
            elem = "mana_blue";
        }
        // The team 0 skip indicator and netManaObjects[8] are reset to their shown state on every
        // call, before the check below can hide them again.
        skipManaObjects[0].SetActive(true); netManaObjects[8].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net+S");
        if (adder == 0)
        {
            // For team 0, the skip icon shows move1's mana colour unless that mana type is flagged
            // in manaNotNeeded or negateSkip. In that case the icon is hidden and
            // netManaObjects[8] switches to "mana_net0S". Team 1 only gets the colour updated.
            if (!manaNotNeeded[primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove1.mana_type] && !negateSkip[primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove1.mana_type])
            {
                skipManaObjects[0].GetComponent<Image>().sprite = Resources.Load<Sprite>(elem);
            }
            else
            {
                skipManaObjects[0].SetActive(false); netManaObjects[8].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net0S");
            }            
        }
        else
        {
            skipManaObjects[1].GetComponent<Image>().sprite = Resources.Load<Sprite>(elem);
        }
        i = 0; childList=new List<GameObject>();
        // The children are copied into a list first, so the loop below works on a fixed set.
        foreach (Transform child in netManaObjects[adder].transform) {    childList.Add(child.gameObject);}        
        foreach (GameObject child in childList)
        {i++;
            // Children are counted from 1, and child k is shown and tinted when myManaAbsolute >=
            // k. Example: absolute 3 with five children shows the first three and hides the last
            // two. A cost larger than the child count shows every child.
            if (myManaAbsolute >= i) { child.SetActive(true); child.GetComponent<Image>().sprite = Resources.Load<Sprite>(elem);} else { child.SetActive(false); }
        }

        // The same sign, colour and pip steps as for move1, applied to move2 in slot 1 + adder,
        // with no skip handling.
        if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove2.mana_value < 0)
        {
            netManaObjects[1+adder].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net+");
            myManaAbsolute = primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove2.mana_value * -1;
        }
        else if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove2.mana_value > 0)
        {
            netManaObjects[1 + adder].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net-");
            myManaAbsolute = primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove2.mana_value;
        }
        else
        {
            netManaObjects[1 + adder].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net0");
            myManaAbsolute = 0;
        }
        if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove2.mana_type == 0)
        {
            elem = "mana_red";
        }
        if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove2.mana_type == 1)
        {
            elem = "mana_green";
        }
        if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove2.mana_type == 2)
        {
            elem = "mana_purple";
        }
        if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove2.mana_type == 3)
        {
            elem = "mana_yellow";
        }
        if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove2.mana_type == 4)
        {
            elem = "mana_blue";
        }
        i = 0; childList = new List<GameObject>();
        foreach (Transform child in netManaObjects[1 + adder].transform) { childList.Add(child.gameObject); }
        foreach (GameObject child in childList)
        {
            i++;
            if (myManaAbsolute >= i) { child.SetActive(true); child.GetComponent<Image>().sprite = Resources.Load<Sprite>(elem); } else { child.SetActive(false); }
        }

        // Attack1 uses slot 2 + adder with the same rules.
        if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack1.mana_value < 0)
        {
            netManaObjects[2 + adder].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net+");
            myManaAbsolute = primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack1.mana_value * -1;
        }
        else if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack1.mana_value > 0)
        {
            netManaObjects[2 + adder].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net-");
            myManaAbsolute = primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack1.mana_value;
        }
        else
        {
            netManaObjects[2 + adder].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net0");
            myManaAbsolute = 0;
        }
        if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack1.mana_type == 0)
        {
            elem = "mana_red";
        }
        if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack1.mana_type == 1)
        {
            elem = "mana_green";
        }
        if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack1.mana_type == 2)
        {
            elem = "mana_purple";
        }
        if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack1.mana_type == 3)
        {
            elem = "mana_yellow";
        }
        if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack1.mana_type == 4)
        {
            elem = "mana_blue";
        }
        i = 0; childList = new List<GameObject>();
        foreach (Transform child in netManaObjects[2 + adder].transform) { childList.Add(child.gameObject); }
        foreach (GameObject child in childList)
        {
            i++;
            if (myManaAbsolute >= i) { child.SetActive(true); child.GetComponent<Image>().sprite = Resources.Load<Sprite>(elem); } else { child.SetActive(false); }
        }

        // Attack2 uses slot 3 + adder with the same rules.
        if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack2.mana_value < 0)
        {
            netManaObjects[3 + adder].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net+");
            myManaAbsolute = primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack2.mana_value * -1;
        }
        else if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack2.mana_value > 0)
        {
            netManaObjects[3 + adder].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net-");
            myManaAbsolute = primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack2.mana_value;
        }
        else
        {
            netManaObjects[3 + adder].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net0");
            myManaAbsolute = 0;
        }
        if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack2.mana_type == 0)
        {
            elem = "mana_red";
        }
        if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack2.mana_type == 1)
        {
            elem = "mana_green";
        }
        if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack2.mana_type == 2)
        {
            elem = "mana_purple";
        }
        if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack2.mana_type == 3)
        {
            elem = "mana_yellow";
        }
        if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack2.mana_type == 4)
        {
            elem = "mana_blue";
        }
        i = 0; childList = new List<GameObject>();
        foreach (Transform child in netManaObjects[3 + adder].transform) { childList.Add(child.gameObject); }
        foreach (GameObject child in childList)
        {
            i++;
            if (myManaAbsolute >= i) { child.SetActive(true); child.GetComponent<Image>().sprite = Resources.Load<Sprite>(elem); } else { child.SetActive(false); }
        }


    }

    /// <summary>
    /// Activates exactly one of the active team's four selection markers, the one matching
    /// abilityChosenID, and hides the other three. The other team's markers are left alone. An id
    /// outside 1..4 changes nothing.
    /// </summary>
    void UpdateIconChoice()
    {
        if (abilityChosenID == 1)
        {
            chooseAbilityObjects[primalsOnBoardList[listPointer].team * 4].SetActive(true);
            chooseAbilityObjects[1 + primalsOnBoardList[listPointer].team * 4].SetActive(false);
            chooseAbilityObjects[2 + primalsOnBoardList[listPointer].team * 4].SetActive(false);
            chooseAbilityObjects[3 + primalsOnBoardList[listPointer].team * 4].SetActive(false);
        }
        if (abilityChosenID == 2)
        {
            chooseAbilityObjects[primalsOnBoardList[listPointer].team * 4].SetActive(false);
            chooseAbilityObjects[1 + primalsOnBoardList[listPointer].team * 4].SetActive(true);
            chooseAbilityObjects[2 + primalsOnBoardList[listPointer].team * 4].SetActive(false);
            chooseAbilityObjects[3 + primalsOnBoardList[listPointer].team * 4].SetActive(false);
        }
        if (abilityChosenID == 3)
        {
            chooseAbilityObjects[primalsOnBoardList[listPointer].team * 4].SetActive(false);
            chooseAbilityObjects[1 + primalsOnBoardList[listPointer].team * 4].SetActive(false);
            chooseAbilityObjects[2 + primalsOnBoardList[listPointer].team * 4].SetActive(true);
            chooseAbilityObjects[3 + primalsOnBoardList[listPointer].team * 4].SetActive(false);
        }
        if (abilityChosenID == 4)
        {
            chooseAbilityObjects[primalsOnBoardList[listPointer].team * 4].SetActive(false);
            chooseAbilityObjects[1 + primalsOnBoardList[listPointer].team * 4].SetActive(false);
            chooseAbilityObjects[2 + primalsOnBoardList[listPointer].team * 4].SetActive(false);
            chooseAbilityObjects[3 + primalsOnBoardList[listPointer].team * 4].SetActive(true);
        }
    }

    /// <summary>
    /// Writes both players' mana balances into the manaCrystals texts in list order: entries 0–4
    /// show player0Mana[0..4], and later entries show player1Mana[counter - 5]. Example: the sixth
    /// crystal shows player 1's type 0.
    /// </summary>
    void UpdateManaWheel()
    {
        counter = 0;
        foreach (GameObject manaCrysal in manaCrystals)
        {
            if (counter < 5)
            {
                manaCrysal.GetComponent<TextMeshProUGUI>().text = player0Mana[counter].ToString();
                // A zero balance gets alpha 0 so its number disappears. Any other balance,
                // negative included, is drawn visible.
                if (player0Mana[counter] == 0)
                {
                    manaCrysal.GetComponent<TextMeshProUGUI>().color = new Color(100, 100, 100, 0f);
                }
                else
                {
                    manaCrysal.GetComponent<TextMeshProUGUI>().color = new Color(100, 100, 100, 100f);
                }
            }
            else
            {
                manaCrysal.GetComponent<TextMeshProUGUI>().text = player1Mana[counter - 5].ToString();
                if (player1Mana[counter - 5] == 0)
                {
                    manaCrysal.GetComponent<TextMeshProUGUI>().color = new Color(100, 100, 100, 0f);
                }
                else
                {
                    manaCrysal.GetComponent<TextMeshProUGUI>().color = new Color(100, 100, 100, 100f);
                }
            }
            counter++;
        }
    }

    /// <summary>
    /// Toggles one of four flags. Flags 0 and 1 belong to teams 0 and 1 and start a surrender.
    /// Flags 2 and 3 belong to teams 0 and 1 and together end the match. flagStates holds 0 for
    /// down and 1 for raised.
    /// </summary>
    public void SwapFlag(int which)
    {
        // During placement only story mode reacts, and then it always raises flag 0 for team 0,
        // whatever which is. It does this only once, since a raised flag 0 is not lowered here.
        if (GM.primalsBeingPlaced)
        {
            if (!GM.playingStory)
            {
                AudioManager.instance.PlaySound("button_empty");
                return;
            }
            if (flagStates[0] == 0)
            {
                flagStates[0] = 1;
                flags[0].GetComponent<Image>().sprite = flagSpr[1];
                AudioManager.instance.PlaySound("button_sound");
                surrenderingTeam = 0;
                Surrender1();
            }
            return;
        }
        // A player may only press their own team's flags while their primal is active. In story
        // mode flag 0 is always allowed. Anything else gets the empty sound.
        if (((which == 0 || which == 2) && primalsOnBoardList[listPointer].team == 0) || ((which == 1 || which == 3) && primalsOnBoardList[listPointer].team == 1) || (GM.playingStory && which == 0))
        {
            AudioManager.instance.PlaySound("button_sound");

            if (flagStates[which] == 0)
            {
                flagStates[which] = 1;
                // Flags 0 and 1 use flagSpr[0] and flagSpr[1] for down and raised. Flags 2 and 3
                // use flagSpr[2] and flagSpr[3].
                if (which < 2)
                {
                    flags[which].GetComponent<Image>().sprite = flagSpr[1];
                }
                else
                {
                    flags[which].GetComponent<Image>().sprite = flagSpr[3];
                }

                // Only raising flag 0 or 1 calls Surrender1, with surrenderingTeam telling it
                // which side gave up. Lowering a flag later calls nothing.
                if (which == 0)
                {
                    surrenderingTeam = 0;
                    Surrender1();
                }
                else if (which == 1)
                {
                    surrenderingTeam = 1;
                    Surrender1();
                }
            }
            else
            {
                flagStates[which] = 0;
                if (which < 2)
                {
                    flags[which].GetComponent<Image>().sprite = flagSpr[0];
                }
                else
                {
                    flags[which].GetComponent<Image>().sprite = flagSpr[2];
                }
            }

            // Checked after every accepted press. Example: team 0 raises flag 2, and later team 1
            // raises flag 3, which calls EndMatch(2, false). Lowering either flag first prevents
            // this.
            if (flagStates[2] == 1 && flagStates[3] == 1)
            {
                EndMatch(2, false);
            }
        }
        else
        {
            AudioManager.instance.PlaySound("button_empty");
        }
    }

    /// <summary>
    /// which indexes flagTexts directly, so it must be in 0..3 like the flag ids.
    /// </summary>
    public void ShowFlag(int which)
    {
        flagTexts[which].SetActive(true);
    }

    /// <summary>
    /// Hides all four flag texts at once, whichever one was shown.
    /// </summary>
    public void HideFlags()
    {
        flagTexts[0].SetActive(false);
        flagTexts[1].SetActive(false);
        flagTexts[2].SetActive(false);
        flagTexts[3].SetActive(false);
    }
}
