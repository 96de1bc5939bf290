/*
 * Runs the turn loop of a battle for the LevelManager partial class. SetOrder builds the first
 * turn order by sorting primalsOnBoardList by primalNumber, highest first, and listPointer marks
 * whose turn it is; NextPrimal advances it, and NextRound re-sorts the list and starts again at
 * index 0. Every turn start goes through the BeginTurnTokenHandler coroutine, which settles fire,
 * stun and armor tokens before the actor may act. Clicked pays the ability's mana cost and
 * dispatches the ability by its animation name, while Skip0, Skip1 and SkipMovAI end or shorten a
 * turn without acting. SomeoneDied and BlockadeDied drop defeated entries, rebuild listPointer
 * from the moved flags, decrement GM.numberOfPrimalsCalculating2 and then call Attacked.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Coroutine that holds off primal placement while GM.takingScreenShot is set. It checks the
    /// flag every 0.1 seconds and calls InitializePrimalPlacement once the flag is cleared. If the
    /// flag is already false, placement starts at once.
    /// </summary>
    public IEnumerator WaitForBar_MapGen()
    {
        while (GM.takingScreenShot)
        {
            yield return new WaitForSeconds(0.1f);
        }
        InitializePrimalPlacement();
    }

    /// <summary>
    /// Builds the turn order for the first round and starts the first turn. It records the boss and
    /// gives AD_CatusT number 999. For each boss flag set on GM it adds one more boss entry with
    /// number 999. It then sorts the list and points listPointer at the first entry. The same
    /// start-of-turn setup as NextPrimal and NextRound follows, plus the order bar, tutorial and
    /// token display setup.
    /// </summary>
    public void SetOrder()
    {
        foreach (primalOnBoard p in primalsOnBoardList)
        {
            // If more than one entry has boss set, bossOnBoard ends up as the last one in list
            // order. The extra entries added below copy its name, object and chosen abilities.
            if (p.boss)
            {
                bossOnBoard = p;
            }

            // Both the field on primalOnBoard and the one on its MovePrimal are set to 999, so
            // they stay equal. After the sort and reverse below, this entry sits among the first
            // in the order.
            if (p.primalName == "AD_CatusT")
            {
                p.primalNumber = 999;
                p.primalObj.GetComponent<MovePrimal>().primalNumber = 999;
            }
        }

        if (GM.hortensiusOnField)
        {
            // The new entry shares bossOnBoard's primalObj, with number 999, zeroed tokens and the
            // boss flag passed as true. The same boss object therefore gets an additional slot
            // near the top of the order, and SomeoneDied marks all boss entries dead together.
            primalsOnBoardList.Add(new primalOnBoard(bossOnBoard.primalName, 999, bossOnBoard.primalObj, 1, 0, false, false, true, bossOnBoard.movAbilityChosen, bossOnBoard.attAbilityChosen, new int[] { 0, 0, 0, 0, 0, 0 }));
        }

        if (GM.inferiaOnField)
        {
            primalsOnBoardList.Add(new primalOnBoard(bossOnBoard.primalName, 999, bossOnBoard.primalObj, 1, 0, false, false, true, bossOnBoard.movAbilityChosen, bossOnBoard.attAbilityChosen, new int[] { 0, 0, 0, 0, 0, 0 }));
        }

        if (GM.absOnField)
        {
            primalsOnBoardList.Add(new primalOnBoard(bossOnBoard.primalName, 999, bossOnBoard.primalObj, 1, 0, false, false, true, bossOnBoard.movAbilityChosen, bossOnBoard.attAbilityChosen, new int[] { 0, 0, 0, 0, 0, 0 }));
        }

        if (GM.maestitiaOnField)
        {
            primalsOnBoardList.Add(new primalOnBoard(bossOnBoard.primalName, 999, bossOnBoard.primalObj, 1, 0, false, false, true, bossOnBoard.movAbilityChosen, bossOnBoard.attAbilityChosen, new int[] { 0, 0, 0, 0, 0, 0 }));
        }


        // Ascending sort by primalNumber; the Reverse that follows makes the order descending. For
        // numbers 999, 12 and 40 the resulting order is 999, 40, 12, so higher numbers act earlier
        // in the round.
        primalsOnBoardList.Sort(delegate (primalOnBoard x, primalOnBoard y)
        {
            int result = (x.primalNumber).CompareTo(y.primalNumber);
            if (result != 0) return result;
            return (x.primalNumber).CompareTo(y.primalNumber);
        });
        primalsOnBoardList.Reverse();
        // Turn setup: publish whose turn it is, tell its MovePrimal it will move, enter
        // "moveAction" with ability slot 1 selected, then refresh the mana wheel, icons and state
        // text. NextPrimal and NextRound repeat this same sequence.
        listPointer = 0;
        GM.primalToMove = primalsOnBoardList[listPointer].primalNumber;

        primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().IWillMove();
        GM.gamestate = "moveAction";
        abilityChosenID = 1;
        // roundNum stays 0 while ChooseAbility and the UI refresh run for the opening turn. It is
        // set to 1 before the order bar is initialized.
        GM.roundNum = 0;
        ChooseAbility(primalsOnBoardList[listPointer], false);
        UpdateManaWheel();
        UpdateIcons();
        UpdateIconChoice();
        gameObject.GetComponent<TextManager>().UpdateState();
        GM.roundNum = 1;
        barScr.InitializeBar();
        CheckIfGG();


        primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().StartPulse(false);
        // uiDesaturate is indexed by team (0 or 1). Turning it off shows the acting team's UI at
        // full color, and NextPrimal turns it back on when the turn ends.
        uiDesaturate[primalsOnBoardList[listPointer].team].SetActive(false);
        if (primalsOnBoardList[listPointer].team == 1)
        {
            // wasEnemyTurn is seeded from the first actor's team. BeginTurnTokenHandler then plays
            // the new-turn sound only when play passes from one side to the other.
            wasEnemyTurn = true;
        }
        else
        {
            wasEnemyTurn = false;
        }

        if (showTutorial && tutorialOn == 15)
        {
            tutorials[15].SetActive(true);
        }

        if (showTutorial && tutorialOn == 20)
        {
            tutorials[20].SetActive(true);
        }

        if (GM.key_Data.tokensOn)
        {
            tokensOn = true;
            ShowTokens();
        }

        // The first actor still goes through the token handler, so fire, stun and armor tokens are
        // applied before it can act.
        StartCoroutine(BeginTurnTokenHandler());
    }

    /// <summary>
    /// Tutorial button: acknowledges tutorial 19, opens the tutorial display and saves the options,
    /// so the choice persists.
    /// </summary>
    public void Learn()
    {
        TutorialOk(19);
        OptionsManager.instance.DisplayTutorial();
        OptionsManager.instance.SerializeJson_Save(false);
    }

    /// <summary>
    /// Acknowledges tutorial 22 and sets seenToken before saving, so the token tutorial is recorded
    /// as seen in the saved data.
    /// </summary>
    public void LearnTokens()
    {
        TutorialOk(22);
        GM.key_Data.seenToken = true;
        OptionsManager.instance.DisplayTutorial2();
        OptionsManager.instance.SerializeJson_Save(false);
    }

    /// <summary>
    /// Acknowledges tutorial 19 and saves without opening the tutorial.
    /// </summary>
    public void DontLearn()
    {
        TutorialOk(19);
        OptionsManager.instance.SerializeJson_Save(false);
    }

    /// <summary>
    /// Adds one random crystal per point of buffsManager.giftsOfRainbow, always to player0Mana.
    /// Random.Range with int bounds excludes the upper bound, so colors 0 to 4 are chosen. With
    /// giftsOfRainbow = 2, two draws are made, and each pulses its slot and spawns a crystal at the
    /// acting primal.
    /// </summary>
    void GenerateRandomMana()
    {
        for (int i = 0; i < buffsManager.giftsOfRainbow; i++)
        {
            randomManaColor = Random.Range(0, 5);
            player0Mana[randomManaColor] += 1;
            StartCoroutine(Pulse(randomManaColor, true));
            crystalSpawner.SpawnCrystals(primalsOnBoardList[listPointer].primalObj.transform, randomManaColor, -1, 0);
        }
    }

    /// <summary>
    /// Carries out the chosen ability on the clicked hex. First it clears any order-bar highlight.
    /// It then charges currentAbility's mana to the acting team and sets the elevated flag. Next it
    /// dispatches by whatAnimation, and several names can't match at once. Finally it points the
    /// camera and rebuilds the order bar and tokens. It relies on ChooseAbility having set
    /// currentAbility and abilityChosenID for the current listPointer.
    /// </summary>
    public void Clicked(int clickHexId, bool elevate)
    {
        previousClick = clickHexId;
        if(currentlyHiglightedOrderbarPiece != -1)
        {
            StopHighlightingOrderbarPiece(currentlyHiglightedOrderbarPiece);
        }

        if (primalsOnBoardList[listPointer].team == 0)
        {
            // Subtracting mana_value means a negative value adds mana. With mana_value -1 of type
            // 2, player0Mana[2] grows by 1, the Pulse flag is true, and gifts of rainbow can add
            // more. With mana_value 2, the pool drops by 2 and Pulse gets false.
            player0Mana[currentAbility.mana_type] -= currentAbility.mana_value;
            crystalSpawner.SpawnCrystals(primalsOnBoardList[listPointer].primalObj.transform, currentAbility.mana_type, currentAbility.mana_value, 0);
            if(currentAbility.mana_value < 0 && buffsManager.giftsOfRainbow > 0)
            {
                GenerateRandomMana();
            }
            // Mana conversion spells skip the wheel and icon refresh and the pulse here, although
            // the cost above is still charged.
            if (currentAbility.e_spellType.value != "ConvertManaFrom" && currentAbility.e_spellType.value != "ConvertManaTo")
            {
                UpdateManaWheel();
                UpdateIcons();
                if (currentAbility.mana_value != 0)
                {
                    if (currentAbility.mana_value < 0)
                    {
                        StartCoroutine(Pulse(currentAbility.mana_type, true));
                    }
                    else
                    {
                        StartCoroutine(Pulse(currentAbility.mana_type, false));
                    }
                }
            }
        }
        else
        {
            // Team 1 uses its own pool. Pulse indices 5 to 9 address team 1's slots, hence
            // mana_type + 5. Team 1 also skips the refresh for BenefitFromDifferentMana, which
            // team 0 doesn't.
            player1Mana[currentAbility.mana_type] -= currentAbility.mana_value;
            crystalSpawner.SpawnCrystals(primalsOnBoardList[listPointer].primalObj.transform, currentAbility.mana_type, currentAbility.mana_value, 1);
            if (currentAbility.e_spellType.value != "ConvertManaFrom" && currentAbility.e_spellType.value != "ConvertManaTo" && currentAbility.e_spellType.value != "BenefitFromDifferentMana")
            {
                UpdateManaWheel();
                UpdateIcons();
                if (currentAbility.mana_value != 0)
                {
                    if (currentAbility.mana_value < 0)
                    {
                        StartCoroutine(Pulse(currentAbility.mana_type + 5, true));
                    }
                    else
                    {
                        StartCoroutine(Pulse(currentAbility.mana_type + 5, false));
                    }
                }
            }
        }

        if (elevate)
        {
            elevated = true;
        }
        else
        {
            elevated = false;
        }

        // When ability slot 3 or higher was chosen, the move phase is marked done before the
        // animation starts.
        if(abilityChosenID >= 3)
        {
            Moved(true);
        }
        
        if (currentAbility.whatAnimation == "walk")
        {
            GM.cannotAlterACtion = true;

            // walk, fly and teleport clear tokens[3] on the acting entry before moving.
            primalsOnBoardList[listPointer].tokens[3] = 0;
            MovePrimalToTarget(clickHexId);

            // Tokens from the ability are applied to the actor right after the walk is started,
            // not after it finishes.
            ApplyTokensToPrimal(primalsOnBoardList[listPointer], currentAbility.tokens, false);
        }

        if (currentAbility.whatAnimation == "fly")
        {
            GM.cannotAlterACtion = true;
            primalsOnBoardList[listPointer].tokens[3] = 0;
            primal = primalsOnBoardList[listPointer].primalObj;

            StopShowingDistance();
            // Converts the flat hex id into grid coordinates: the first value is id % gridSize and
            // the second is id / gridSize. With gridSize 10 and id 37, the values are 7 and 3.
            primal.GetComponent<MovePrimal>().Fly(new movParameter(clickHexId % mapRenderer.gridSize, clickHexId / mapRenderer.gridSize), elevate);
            ApplyTokensToPrimal(primalsOnBoardList[listPointer], currentAbility.tokens, false);
        }

        if (currentAbility.whatAnimation == "punch")
        {
            GM.cannotAlterACtion = true;

            primal = primalsOnBoardList[listPointer].primalObj;

            primal.GetComponent<MovePrimal>().MeleeAttack(clickHexId);
        }

        // All spell-type animations lock input and reset both spell end conditions before casting.
        // The number passed to CastSpell selects the variant: 0 for a plain spell, and 1 to 4 for
        // the numbered boss spells.
        if (currentAbility.whatAnimation == "spell" || currentAbility.whatAnimation == "BossSpell1" || currentAbility.whatAnimation == "BossSpell2"
            || currentAbility.whatAnimation == "BossSpell3" || currentAbility.whatAnimation == "BossSpell4" || currentAbility.whatAnimation == "BossSpellVar")
        {
            GM.cannotAlterACtion = true;
            spellEndCondition1 = false;
            spellEndCondition2 = false;

            primal = primalsOnBoardList[listPointer].primalObj;
            if (currentAbility.whatAnimation == "spell")
            {
                primal.GetComponent<MovePrimal>().CastSpell(clickHexId, 0);
            }
            if (currentAbility.whatAnimation == "BossSpell1")
            {
                primal.GetComponent<MovePrimal>().CastSpell(clickHexId, 1);
            }
            if (currentAbility.whatAnimation == "BossSpell2")
            {
                primal.GetComponent<MovePrimal>().CastSpell(clickHexId, 2);
            }
            if (currentAbility.whatAnimation == "BossSpell3")
            {
                primal.GetComponent<MovePrimal>().CastSpell(clickHexId, 3);
            }
            if (currentAbility.whatAnimation == "BossSpell4")
            {
                primal.GetComponent<MovePrimal>().CastSpell(clickHexId, 4);
            }
            if (currentAbility.whatAnimation == "BossSpellVar")
            {
                // For BossSpellVar the variant comes from GM.bossChosenAttack. When inferia is on
                // the field, a chosen attack of 2 is cast as variant 1; any other value is passed
                // through unchanged.
                if (GM.inferiaOnField)
                {
                    if (GM.bossChosenAttack == 2)
                    {
                        primal.GetComponent<MovePrimal>().CastSpell(clickHexId, 1);
                    }
                    else
                    {
                        primal.GetComponent<MovePrimal>().CastSpell(clickHexId, GM.bossChosenAttack);
                    }
                }
                else if (GM.maestitiaOnField)
                {
                    primal.GetComponent<MovePrimal>().CastSpell(clickHexId, GM.bossChosenAttack);
                }
                else
                {
                    primal.GetComponent<MovePrimal>().CastSpell(clickHexId, GM.bossChosenAttack);
                }
            }
            
            StopShowingDistance();
        }

        // Teleport acts only for BlockExchange spells, and tokens are applied only in that case.
        // tokens[3] is cleared for any teleport.
        if (currentAbility.whatAnimation == "teleport")
        {
            primalsOnBoardList[listPointer].tokens[3] = 0;
            if (currentAbility.e_spellType.value == "BlockExchange")
            {
                // A positive t_size makes the target random within range of the click. A result of
                // -1 means nothing qualified: input stays unlocked and only a warning is logged.
                // Note that TeleportTo receives the randomFromRange field, not the returned value.
                if (currentAbility.t_size > 0)
                {
                    if (RandomOfTypeInRange(clickHexId, currentAbility.t_size, currentAbility.t_type.value, currentAbility.t_enemies, currentAbility.t_includeBlockade) != -1)
                    {
                        GM.cannotAlterACtion = true;
                        primal = primalsOnBoardList[listPointer].primalObj;

                        primal.GetComponent<MovePrimal>().TeleportTo(randomFromRange, currentAbility.t_type.value);
                        StopShowingDistance();
                    }
                    else
                    {
                        Debug.LogWarning("No target for AOE randomised Teleport");
                    }
                }
                else
                {
                    GM.cannotAlterACtion = true;
                    primal = primalsOnBoardList[listPointer].primalObj;

                    primal.GetComponent<MovePrimal>().TeleportTo(clickHexId, currentAbility.t_type.value);
                    StopShowingDistance();
                }
                ApplyTokensToPrimal(primalsOnBoardList[listPointer], currentAbility.tokens, false);
            }
        }

        // With camera movement on, the camera follows the actor unless an AI-controlled enemy is
        // acting. An AI boss is followed through dummyTransform with the boss zoom, and other AI
        // enemies through their own transform with the enemy zoom.
        if (GM.key_Data.cameraMovement)
        {
            if (!GM.key_Data.aiPlaying || primalsOnBoardList[listPointer].team == 0)
            {
                cameraMov.Follow(primalsOnBoardList[listPointer].primalObj.transform, allyZoom, allyLerpSpeed);
            }
            else if (primalsOnBoardList[listPointer].boss)
            {
                cameraMov.Follow(dummyTransform, bossZoom, enemyLerpSpeed);
            }
            else
            {
                cameraMov.Follow(primalsOnBoardList[listPointer].primalObj.transform, enemyZoom, enemyLerpSpeed);
            }
        }

        barScr.CreateBarOrder();
        ShowTokens();
    }


    /// <summary>
    /// Ends the current turn and starts the next one, or the next round once the list is used up.
    /// The turn just finished is marked moved. listPointer is then advanced unless SomeoneDied
    /// removed the actor at index 0. That removal shifts the next primal into index 0 already, so
    /// advancing would skip it.
    /// </summary>
    public void NextPrimal()
    {
        hitBoss = false;
        hitBossAlready = false;
        hitTail = false;

        // Desaturates the UI of the team that just acted and stops its pulse. The next actor's
        // team gets full color again below.
        uiDesaturate[primalsOnBoardList[listPointer].team].SetActive(true);
        primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().StopPulse();
        CheckIfGG();
        if (currentlyHiglightedOrderbarPiece != -1)
        {
            StopHighlightingOrderbarPiece(currentlyHiglightedOrderbarPiece);
        }

        if (primalsOnBoardList.Count() > 0)
        {
            if (listPointer >= 0)
            {
                primalsOnBoardList[listPointer].moved = true;
            }

            if (!selfInflictedGunshot)
            {
                listPointer++;
            }
            selfInflictedGunshot = false;
            // Once the pointer passes the last entry, NextRound takes over the turn setup;
            // otherwise the same setup as in SetOrder runs for the new index.
            if (listPointer >= primalsOnBoardList.Count)
            {
                NextRound();
            }
            else
            {
                uiDesaturate[primalsOnBoardList[listPointer].team].SetActive(false);
                GM.primalToMove = primalsOnBoardList[listPointer].primalNumber;
                primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().IWillMove();
                GM.gamestate = "moveAction";
                abilityChosenID = 1;
                ChooseAbility(primalsOnBoardList[listPointer], false);
                UpdateManaWheel();
                UpdateIcons();
                UpdateIconChoice();
                gameObject.GetComponent<TextManager>().UpdateState();
                // Input is unlocked for the new actor only while the match isn't ending.
                if (!matchEnding)
                {
                    GM.cannotAlterACtion = false;
                }
                
                barScr.MoveBar();
                // Raising takingScreenShot after MoveBar holds anything polling the flag, such as
                // WaitForBar_MapGen, until the flag is cleared.
                GM.takingScreenShot = true;
                StartCoroutine(BeginTurnTokenHandler());
            }
        }
    }

    /// <summary>
    /// Starts a new round. It reconciles lost primals and re-sorts the list by primalNumber,
    /// highest first. Then it clears the boss-hit flags and every moved flag, and starts the turn
    /// at index 0. The roundNum increment comes after ChooseAbility and the UI refresh, so those
    /// still see the previous round number.
    /// </summary>
    public void NextRound()
    {
        PrimalsLostToReasonsUnknownCatchup();
        
            primalsOnBoardList.Sort(delegate (primalOnBoard x, primalOnBoard y)
            {
                int result = (x.primalNumber).CompareTo(y.primalNumber);
                if (result != 0) return result;

                return (x.primalNumber).CompareTo(y.primalNumber);
            });

            primalsOnBoardList.Reverse();

        

        barScr.MoveBar();
        GM.takingScreenShot = true;

        hitBoss = false;
        hitBossAlready = false;
        hitTail = false;
        foreach (primalOnBoard p in primalsOnBoardList)
        {
            p.moved = false;
        }
        listPointer = 0;
        uiDesaturate[primalsOnBoardList[listPointer].team].SetActive(false);
        if (currentlyHiglightedOrderbarPiece != -1)
        {
            StopHighlightingOrderbarPiece(currentlyHiglightedOrderbarPiece);
        }
        GM.primalToMove = primalsOnBoardList[listPointer].primalNumber;

        primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().IWillMove();
        GM.gamestate = "moveAction";
        abilityChosenID = 1;
        ChooseAbility(primalsOnBoardList[listPointer], false);
        UpdateManaWheel();
        UpdateIcons();
        UpdateIconChoice();
        gameObject.GetComponent<TextManager>().UpdateState();
        
        GM.roundNum += 1;
        
        StartCoroutine(BeginTurnTokenHandler());

        if (showTutorial && tutorialOn == 10)
        {
            tutorials[10].SetActive(true);
        }
        // speedCash drops by 5 each round and is clamped at 0. For example, 12 becomes 7 and 3
        // becomes 0.
        speedCash = speedCash - 5;
        if (speedCash < 0)
        {
            speedCash = 0;
        }
    }

    /// <summary>
    /// Handles a defeat reported by primal number. It updates the rewards and stats and marks the
    /// matching entries dead. Boss and tail defeats cascade to other entries. Every dead entry is
    /// then removed and listPointer is rebuilt from the moved flags. Finally it releases one count
    /// of GM.numberOfPrimalsCalculating2 and calls Attacked, so every caller must have added to
    /// that counter first.
    /// </summary>
    public void SomeoneDied(float number) //permanent defeat of a primal (including boss stage swap...)
    {
        foreach (primalOnBoard p in primalsOnBoardList)
        {
            
            if (p.primalNumber == number) 
            {
                // The !isDead checks stop a second report from paying rewards or counting a death
                // twice.
                if(p.team == 1 && !p.isDead)
                {
                    if (GM.playingStory)
                    {
                        // An overload[9] level above 1 fixes the reward at 20 whatever the
                        // upgrades. Otherwise the highest owned DreamCatch unit-count upgrade
                        // decides, checked from tier 3 down: 28, 26, 24, 22, or 20 with none.
                        if (GM.key_Data.overload[9] > 1)
                        {
                            unitsCash += 20;
                        }
                        else if (GM.key_Data.upgrades[(int)EUpgrade.DreamCatch_UnitCount3])
                        {
                            unitsCash += 28;
                        }
                        else if (GM.key_Data.upgrades[(int)EUpgrade.DreamCatch_UnitCount2])
                        {
                            unitsCash += 26;
                        }
                        else if (GM.key_Data.upgrades[(int)EUpgrade.DreamCatch_UnitCount1])
                        {
                            unitsCash += 24;
                        }
                        else if (GM.key_Data.upgrades[(int)EUpgrade.DreamCatch_UnitCount0])
                        {
                            unitsCash += 22;
                        }
                        else
                        {
                            unitsCash += 20;
                        }

                        // The achievement depends on the primal whose turn it is, not on the
                        // defeated one.
                        if (primalsOnBoardList[listPointer].primalName == "JoustingBot" || primalsOnBoardList[listPointer].primalName == "GunnerBot")
                        {
                            OptionsManager.instance.AddAchievement(EAchievements.LandaKillingBlowWithaBot);
                        }

                        GM.key_Data.primalsKilled += 1;
                        GM.key_Data.primalsKilledTotal += 1;
                        unitsDefeated += 1;
                        UpdateBank();
                    }
                    
                    if (p.primalName != "AD_CatusT")
                    {
                        enemiesDead.Add(p.primalName);
                        // A boss defeat other than AD_CatusT hits every non-boss enemy and
                        // AD_CatusT for 999 fire damage with bossDeadOverride set. Those hits can
                        // report back into this method for each unit.
                        if (p.boss)
                        {
                            foreach (primalOnBoard po in primalsOnBoardList)
                            {
                                if ((!po.boss && po.team == 1) || po.primalName == "AD_CatusT")
                                {
                                    bossDeadOverride = true;
                                    po.primalObj.GetComponent<MovePrimal>().GetHit(999, "fire");
                                }
                            }
                        }
                    }
                }
                if(p.team == 0 && !p.isDead)
                {
                    
                    if (GM.playingStory)
                    {
                        GM.key_Data.primalsLost += 1;
                        unitsLost += 1;
                        foreach (PrimalStats ps in stats.allPrimalsStats)
                        {
                            if (ps.codeName == p.primalName)
                            {
                                ps.deaths += 1;
                            }
                        }
                    }

                    alliesDead.Add(p.primalName);
                }
                

                p.isDead = true; //Delete the primals from game

                // One boss entry dying marks every boss entry dead, including the extra 999
                // entries SetOrder added for the same object. AD_CatusT is excluded from this.
                if (p.boss)
                {
                    if(p.primalName != "AD_CatusT")
                    {
                        foreach (primalOnBoard po in primalsOnBoardList)
                        {
                            if (po.boss)
                            {
                                po.isDead = true;
                            }
                        }
                    }
                }
                // The tail's defeat clears GM.tailAlive and scraps the tail on each grid hex
                // listed in GM.catusOverrodeHexesTail.
                if(p.primalName == "AD_CatusT")
                {
                    GM.tailAlive = false;
                    foreach (Transform hex in mapRenderer.gridParent)
                    {
                        if (GM.catusOverrodeHexesTail.Contains(hex.GetComponent<hexScript>().hexId))
                        {
                            hex.GetComponent<hexScript>().ScrapTail();
                        }
                    }
                }
            }
        }
        // The current actor is marked moved before removal, so the count below includes it. If the
        // actor at index 0 died itself, selfInflictedGunshot tells NextPrimal not to advance,
        // since removal already moved the next primal into index 0.
        primalsOnBoardList[listPointer].moved = true;
        if(primalsOnBoardList[listPointer].isDead && listPointer == 0)
        {
            selfInflictedGunshot = true;
        }
        primalsOnBoardList.RemoveAll(r => r.isDead);

        // listPointer becomes the number of surviving moved entries minus one, which is the index
        // of the last one that acted. Example: five entries with indices 0 to 2 moved and pointer
        // 2; index 1 dies. Two moved entries remain, so the pointer becomes 1, the same actor. A
        // result of -1 or out of range falls back to 0.
        listPointer = 0;
        foreach(primalOnBoard o in primalsOnBoardList)
        {
            if (o.moved)
            {
                listPointer++;
            }
        }
        listPointer--;
        if(listPointer >= primalsOnBoardList.Count || listPointer < 0)
        {
            listPointer = 0;
        }
        GM.numberOfPrimalsCalculating2 -= 1;
        Attacked();
    }

    /// <summary>
    /// Removes every blockade on the given hex. Like SomeoneDied, it releases one count of
    /// GM.numberOfPrimalsCalculating2 and calls Attacked.
    /// </summary>
    public void BlockadeDied(int hexNumber)
    {
        foreach(blockadeOnBoard b in blockadesOnBoardList) {
            if(b.blockadeHexNumber == hexNumber)
            {
                b.isDead = true;
            }
        }
        blockadesOnBoardList.RemoveAll(r => r.isDead);
        GM.numberOfPrimalsCalculating2 -= 1;
        Attacked();
    }

    /// <summary>
    /// Coroutine run at the start of every turn, before the actor acts. It points the camera, adds
    /// time bonuses and clears armor. It then handles fire (tokens[0] == 1) and stun (tokens[2] ==
    /// -1). finishedHandlingTokens is set true only once the actor may act. It stays false when the
    /// actor dies to fire or is stunned.
    /// </summary>
    IEnumerator BeginTurnTokenHandler()
    {

        if (GM.key_Data.cameraMovement)
        {
            if (GM.key_Data.aiPlaying && primalsOnBoardList[listPointer].team == 1)
            {
                if (primalsOnBoardList[listPointer].boss)
                {
                    cameraMov.Follow(dummyTransform, bossZoom, enemyLerpSpeed);
                }
                else
                {
                    cameraMov.Follow(primalsOnBoardList[listPointer].primalObj.transform, enemyZoom, enemyLerpSpeed);
                }
            }
            else
            {
                cameraMov.Unfollow(unfollowLerpSpeed, 0f);
            }
        }


        // In story mode, overload[12] at level 1 adds 5 to the timer at the start of each player
        // turn, and level 2 adds 3. Other levels add nothing.
        if(GM.playingStory && GM.key_Data.overload[12] > 0 && primalsOnBoardList[listPointer].team == 0)
        {
            if(GM.key_Data.overload[12] == 1)
            {
                GM.key_Data.timer += 5;
            }
            else if (GM.key_Data.overload[12] == 2)
            {
                GM.key_Data.timer += 3;
            }
        }

        // In timed PvP, the acting team's clock gains GM.pvp_plusTime at each of its turn starts.
        if(!GM.playingStory && GM.pvp_timed)
        {
            GM.pvp_playersTime[primalsOnBoardList[listPointer].team] += GM.pvp_plusTime;
        }

        finishedHandlingTokens = false;

        if (matchEnding)
        {
            primalsOnBoardList[listPointer].tokens[0] = 0; //turn off fire
        }

        // Setting tokens[2] to 1 on bosses clears any stun, so a boss never loses a turn to stun.
        if (primalsOnBoardList[listPointer].boss)
        {
            primalsOnBoardList[listPointer].tokens[2] = 1;
        }

        primalsOnBoardList[listPointer].tokens[1] = 0; //turn off armor

        // Fast path: with no fire and no stun, the turn starts right away. The AI is started for
        // enemy turns, and the new-turn sound plays only when the side changes.
        if (primalsOnBoardList[listPointer].tokens[0] != 1 && primalsOnBoardList[listPointer].tokens[2] != -1)
        {
            if (GM.key_Data.aiPlaying && primalsOnBoardList[listPointer].team == 1)
            {
                StartCoroutine(AiBattleStart(0.2f));
            }

            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().StartPulse(false);
            ShowDistance(primalsOnBoardList[listPointer]);
            if (!wasEnemyTurn && primalsOnBoardList[listPointer].team == 1)
            {
                if (GM.key_Data.aiPlaying)
                {
                    AudioManager.instance.PlaySound("new_turnAI");
                    wasEnemyTurn = true;
                }
                else
                {
                    AudioManager.instance.PlaySound("new_turn");
                    wasEnemyTurn = true;
                }
            }
            else if (wasEnemyTurn && primalsOnBoardList[listPointer].team == 0)
            {
                AudioManager.instance.PlaySound("new_turn");
                wasEnemyTurn = false;
            }
            ShowTokens();
            finishedHandlingTokens = true;
        }
        else 
        {
            if (primalsOnBoardList[listPointer].tokens[0] == 1)
            {


                // Fire resolves before the turn: the token is cleared and 5 damage is dealt, plus
                // flamesBonus against team 1. Both calculation counters are raised first. The loop
                // then waits while both are nonzero, so it resumes as soon as either one reaches
                // 0.
                yield return new WaitForSeconds(0.5f);
                GM.calculatingFire = true;
                GM.numberOfPrimalsCalculating2 += 1;
                GM.numberOfPrimalsCalculating3 += 1;
                primalsOnBoardList[listPointer].tokens[0] = 0; //turn off fire
                barScr.CreateBarOrder();
                ShowTokens();
                AudioManager.instance.PlaySound("token_fire");
                Instantiate(FireTokenAnim, primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().transform);
                if (primalsOnBoardList[listPointer].team == 1) {
                    primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().GetHit(5 + buffsManager.flamesBonus, "Fire");
                }
                else
                {
                    primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().GetHit(5, "Fire");
                }
                while (GM.numberOfPrimalsCalculating2 != 0 && GM.numberOfPrimalsCalculating3 != 0)
                {
                    yield return new WaitForSeconds(0.1f);
                }

                GM.calculatingFire = false;
                yield return new WaitForSeconds(0.3f);
                // If the fire killed the actor, the coroutine ends here without marking tokens
                // finished; the turn continues when NextPrimal is called.
                if (GM.diedToFire)
                {
                    GM.diedToFire = false;
                    yield break; //if died to inital fire exit this routine untill Next Primal is called
                }
            }
            // A stunned actor loses its turn. After the stun sound and a one-second pause, the
            // stun is cleared (set to 1) and NextPrimal moves on. An actor that survives fire
            // still reaches this check.
            if (primalsOnBoardList[listPointer].tokens[2] == -1)
            {
                AudioManager.instance.PlaySound("token_stun");
                yield return new WaitForSeconds(1f);
                primalsOnBoardList[listPointer].tokens[2] = 1; //turn off stun
                barScr.CreateBarOrder();
                ShowTokens();
                NextPrimal();
            }
            else
            {
                // The actor survived fire or was never stunned, so the same turn start as the fast
                // path runs, including the order bar rebuild.
                if (GM.key_Data.aiPlaying && primalsOnBoardList[listPointer].team == 1)
                {
                    StartCoroutine(AiBattleStart(0.2f));
                }

                if (!wasEnemyTurn && primalsOnBoardList[listPointer].team == 1)
                {
                    if (GM.key_Data.aiPlaying)
                    {
                        AudioManager.instance.PlaySound("new_turnAI");
                        wasEnemyTurn = true;
                    }
                    else
                    {
                        AudioManager.instance.PlaySound("new_turn");
                        wasEnemyTurn = true;
                    }
                }
                else if (wasEnemyTurn && primalsOnBoardList[listPointer].team == 0)
                {
                    AudioManager.instance.PlaySound("new_turn");
                    wasEnemyTurn = false;
                }
                primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().StartPulse(false);
                ShowDistance(primalsOnBoardList[listPointer]);
                barScr.CreateBarOrder();
                ShowTokens();
                finishedHandlingTokens = true;
            }
        } 
    }

    /// <summary>
    /// Skip button for team 0. It ignores clicks during primal placement, while input is locked and
    /// on enemy turns. A valid skip refunds 1 mana of abilityMove1's type unless manaNotNeeded or
    /// negateSkip is set for that type. It then ends the whole turn by marking the move done,
    /// setting attackEndCondition1 and calling Attacked.
    /// </summary>
    public void Skip0()
    {
        if (GM.primalsBeingPlaced)
        {
            AudioManager.instance.PlaySound("button_empty");
            return;
        }

        if (!GM.cannotAlterACtion && primalsOnBoardList[listPointer].team == 0)
        {
            AudioManager.instance.PlaySound("skip");
            AudioManager.instance.PlaySound("button_sound2");
            if (currentlyHiglightedOrderbarPiece != -1)
            {
                StopHighlightingOrderbarPiece(currentlyHiglightedOrderbarPiece);
            }

            GM.cannotAlterACtion = true;
            if (!manaNotNeeded[primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove1.mana_type] && !negateSkip[primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove1.mana_type])
            {
                player0Mana[primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove1.mana_type] += 1;
                crystalSpawner.SpawnCrystals(primalsOnBoardList[listPointer].primalObj.transform, primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove1.mana_type, -1, 0);
                if (buffsManager.giftsOfRainbow > 0)
                {
                    GenerateRandomMana();
                }
            }
            UpdateManaWheel();
            UpdateIcons();
            // The pulse plays for abilityMove1's mana type even when the refund above was blocked.
            StartCoroutine(Pulse(primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove1.mana_type, false));
            Moved(true);
            StopShowingDistance();
            attackEndCondition1 = true;
            Attacked();
            return;
        }

        AudioManager.instance.PlaySound("button_empty");
    }

    /// <summary>
    /// Skip for team 1. While the AI plays, only calls with aIOverride true are accepted, so the AI
    /// can skip while the button can't. Team 1 always gets the refund of 1 mana of abilityMove1's
    /// type, with no manaNotNeeded or negateSkip check and no gifts of rainbow, then the turn ends
    /// as in Skip0.
    /// </summary>
    public void Skip1(bool aIOverride)
    {
        if (GM.primalsBeingPlaced)
        {
            AudioManager.instance.PlaySound("button_empty");
            return;
        }

        if (GM.key_Data.aiPlaying && !aIOverride)
        {
            AudioManager.instance.PlaySound("button_empty");
            return;
        }

        if (!GM.cannotAlterACtion && primalsOnBoardList[listPointer].team == 1)
        {
            AudioManager.instance.PlaySound("skip");
            AudioManager.instance.PlaySound("button_sound2");
            if (currentlyHiglightedOrderbarPiece != -1)
            {
                StopHighlightingOrderbarPiece(currentlyHiglightedOrderbarPiece);
            }

            GM.cannotAlterACtion = true;
            player1Mana[primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove1.mana_type] += 1;
            crystalSpawner.SpawnCrystals(primalsOnBoardList[listPointer].primalObj.transform, primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove1.mana_type, -1, 1);
            UpdateManaWheel();
            UpdateIcons();
            StartCoroutine(Pulse(primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityMove1.mana_type + 5, false));

            Moved(true);
            StopShowingDistance();
            attackEndCondition1 = true;
            Attacked();
            return;
        }

        AudioManager.instance.PlaySound("button_empty");
    }

    /// <summary>
    /// Lets the AI skip only the move phase of a team 1 turn. Moved(false) runs only in
    /// "moveAction", and no mana changes hands. The pulse is restarted so the actor still shows as
    /// active for its attack.
    /// </summary>
    public void SkipMovAI()
    {
        if (!GM.cannotAlterACtion && primalsOnBoardList[listPointer].team == 1)
        {
            if (currentlyHiglightedOrderbarPiece != -1)
            {
                StopHighlightingOrderbarPiece(currentlyHiglightedOrderbarPiece);
            }
            GM.cannotAlterACtion = true;
            if (GM.gamestate == "moveAction")
            {
                StopShowingDistance();
                Moved(false);
            }

            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().StartPulse(false);
        }
    }

    /// <summary>
    /// Walks the acting primal to the target hex. An elevated primal is routed over "Rock" with
    /// highground as its medium; any other primal goes over "Plain". The ability's hex interaction
    /// sets the freeze and destroy flags passed to the movement coroutine. If mapRenderer reports
    /// no possible path, the movement coroutine isn't started and the distance overlay stays shown.
    /// </summary>
    public void MovePrimalToTarget(int moveTo)
    {
        primal = primalsOnBoardList[listPointer].primalObj;

        if (primal.GetComponent<MovePrimal>().elevated)
        {
            mapRenderer.FindPath(primal.GetComponent<MovePrimal>().myHex, moveTo, "Rock");
            medium = hexType.highground;
        }
        else
        {
            mapRenderer.FindPath(primal.GetComponent<MovePrimal>().myHex, moveTo, "Plain");
            medium = hexType.plain;
        }
         
        if (currentAbility.e_hexInteraction == "changeToIce")
        {
            freezeGround = true;
        }
        else
        {
            freezeGround = false;
        }

        if (currentAbility.e_hexInteraction == "destroy")
        {
            destroyGround = true;
        }
        else
        {
            destroyGround = false;
        }

        if (mapRenderer.pathPossible)
        {
            StopShowingDistance();
            primal.GetComponent<MovePrimal>().CoroutineStarter(mapRenderer.movList, medium, freezeGround, destroyGround);

        }
    }
}
