/*
 * Resolves the damage side of an ability on the hex board. HitPrimal works out a damage value from
 * the acting primal's ability, tokens and mana, then applies it to a non-boss primal, a blockade,
 * or a boss that claims the target hex, and adds the ability's tokens through ApplyTokensToPrimal.
 * Each hit raises GM.numberOfPrimalsCalculating2 and 3, and Attacked closes the attack only when
 * those counters are back at zero or the boss override case holds. Moved opens attack selection
 * after a move. The two spirit methods put a spirit primal on a hex for the acting team. Shared
 * state lives in fields such as listPointer, currentAbility, dmgToDeal and hitBoss.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public partial class LevelManager : MonoBehaviour
{
    /// <summary>
    /// The attacker is always primalsOnBoardList[listPointer], and its tokens[4] picks the base
    /// roll. A value of -1 forces e_damage, 1 forces e_damageMax, and anything else rolls with the
    /// int Random.Range, whose upper bound is exclusive. With a range of 5..10 the roll gives 5 to
    /// 9, so 10 can only come from the token.
    /// </summary>
    public void HitPrimal(int hex, int dmg, string type, int origin, bool keepTokens)
    {
        //dano
        if (primalsOnBoardList[listPointer].tokens[4] == -1)
        {
            dmgToDeal = currentAbility.e_damage;

            // With keepTokens true the forced roll token stays in place, so later calls for the
            // same ability still use it.
            if (!keepTokens)
            {
                primalsOnBoardList[listPointer].tokens[4] = 0;
            }
        }
        else if (primalsOnBoardList[listPointer].tokens[4] == 1)
        {
            dmgToDeal = currentAbility.e_damageMax;

            if (!keepTokens)
            {
                primalsOnBoardList[listPointer].tokens[4] = 0;
            }
        }
        else
        {
            dmgToDeal = UnityEngine.Random.Range(currentAbility.e_damage, currentAbility.e_damageMax);
        }


        // Abilities with no damage range of their own take the caller's dmg. If dmg is also 0, the
        // rolled 0 stays.
        if (currentAbility.e_damage == 0 && currentAbility.e_damageMax == 0 && dmg != 0)
        {
            dmgToDeal = dmg;
        }




        // Overload multiplies by the attacker's mana of the ability's type plus one. With 2 mana,
        // 8 damage becomes 24. Only teams 0 and 1 are handled.
        if (currentAbility.e_hexInteraction == "overload")
        {
            if (primalsOnBoardList[listPointer].team == 0)
            {
                dmgToDeal *= (player0Mana[currentAbility.mana_type] + 1);
            }

            if (primalsOnBoardList[listPointer].team == 1)
            {
                dmgToDeal *= (player1Mana[currentAbility.mana_type] + 1);
            }
        }
        

        //checa se hexagono atingido esta dentro dos que foram overridados pelo chefe
        if (GM.mechataurOnField)
        {
            // Each active boss lists the hexes it overrides. A match sets the hitBoss field, and
            // nothing in this method clears it.
            foreach (var hexBoss in GM.mechataurOverrodeHexes)
            {
                if (hexBoss == hex)
                {
                    hitBoss = true;
                }
            }
        }

        if (GM.hortensiusOnField)
        {
            foreach (var hexBoss in GM.hortensiusOverrodeHexes)
            {
                if (hexBoss == hex)
                {
                    hitBoss = true;
                }
            }

            // For this boss, origin 15 multiplies the damage by dmg. A roll of 6 with dmg 3 gives
            // 18.
            if (origin == 15)
            {
                dmgToDeal *= dmg;
            }
        }

        if (GM.inferiaOnField)
        {
            foreach (var hexBoss in GM.inferiaOverrodeHexes)
            {
                if (hexBoss == hex)
                {
                    hitBoss = true;
                }
            }
        }

        if (GM.absOnField)
        {
            foreach (var hexBoss in GM.absOverrodeHexes)
            {
                if (hexBoss == hex)
                {
                    hitBoss = true;
                }
            }
        }


        if (GM.catusOnField)
        {
            foreach (var hexBoss in GM.catusOverrodeHexes)
            {
                if (hexBoss == hex)
                {
                    hitBoss = true;

                    // A hex shared with the tail, while the tail is alive, also sets hitTail. The
                    // boss step below then damages the entry numbered above 900 instead of the
                    // body.
                    if (GM.catusOverrodeHexesTail.Contains(hexBoss) && GM.tailAlive)
                    {
                        hitTail = true;
                    }
                }
            }
        }

        if (GM.maestitiaOnField)
        {
            foreach (var hexBoss in GM.maestitiaOverrodeHexes)
            {
                if (hexBoss == hex)
                {
                    hitBoss = true;
                }
            }
        }

        //busca todos os primals e golens em todos os hexagonos
        foreach (var primalInfo in primalsOnBoardList)
        {
            // Only primals numbered under 900, or the tail entry, count as occupants. A boss
            // occupant sets hitBoss instead of taking damage directly. The first non-boss occupant
            // is hit and the loop breaks, so at most one primal is damaged here.
            if (primalInfo.primalObj.GetComponent<MovePrimal>().myHex == hex)
            {
                if (primalInfo.primalNumber < 900f || primalInfo.primalName == "AD_CatusT")
                {
                    if (primalInfo.boss)
                    {
                        hitBoss = true;
                    }
                    else
                    {
                        // Both calculation counters go up before GetHit. Attacked waits for them
                        // to return to zero before ending the attack.
                        GM.numberOfPrimalsCalculating2++;
                        GM.numberOfPrimalsCalculating3++;

                        if (GM.key_Data.cameraMovement == true)
                        {
                            cameraMov.Follow(primalInfo.primalObj.transform, hitZoom, hitLerpSpeed);
                        }

                        if (GM.key_Data.cameraShake == true)
                        {
                            if (primalsOnBoardList[listPointer].boss)
                            {
                                // Shake strength scales linearly between 10 and 100 damage. 10 or
                                // less gives 0, and 100 or more gives the full 3. For example, 55
                                // damage gives 1.5 here and 0.75 for a non-boss attacker.
                                cameraMov.Shake(Mathf.Lerp(0f, 3f, Mathf.Clamp01((dmgToDeal - 10f) / (100f - 10f))), 0.5f);
                            }
                            else
                            {
                                cameraMov.Shake(Mathf.Lerp(0f, 1.5f, Mathf.Clamp01((dmgToDeal - 10f) / (100f - 10f))), 0.5f);
                                
                            }
                        }

                        //faz o primal movimentar (se o ataque tiver movimento)
                        if (currentAbility.e_isPush == true && origin != hex)
                        {
                            // A push needs a direction, so a hit on the attacker's own origin hex
                            // never pushes.
                            PushPrimal(origin, hex, primalInfo);
                        }

                        //dividir dano por 2
                        if (primalInfo.team == 0 && primalsOnBoardList[listPointer].team == 0 && currentAbility.t_size > 0) 
                        {
                            // In story mode with hero 4, a team 0 attacker's area ability against
                            // a team 0 target does half damage, using integer division: 15 becomes
                            // 7. The halved value stays in dmgToDeal for the blockade and boss
                            // steps below.
                            if (GM.playingStory == true && GM.key_Data.heroChosen == 4)
                            {
                                dmgToDeal = dmgToDeal / 2;
                            }
                        }

                        // The target's tokens[5] scales the hit and is then consumed. -1 means
                        // 1.5x and 1 means 0.5x, truncated to an int, so 7 becomes 10 or 3.
                        if (primalInfo.tokens[5] == -1)
                        {
                            primalInfo.primalObj.GetComponent<MovePrimal>().GetHit((int)((float)dmgToDeal * 1.5f), type);
                            primalInfo.tokens[5] = 0;
                        }
                        else if (primalInfo.tokens[5] == 1)
                        {
                            primalInfo.primalObj.GetComponent<MovePrimal>().GetHit((int)((float)dmgToDeal * 0.5f), type);
                            primalInfo.tokens[5] = 0;
                        }
                        else
                        {
                            primalInfo.primalObj.GetComponent<MovePrimal>().GetHit(dmgToDeal, type);
                        }
                        
                        // The ability's tokens are added after the damage, so a scaling token used
                        // up by this hit can be set again by the same ability.
                        ApplyTokensToPrimal(primalInfo, currentAbility.tokens, false);
                        StopShowingDistance();
                        break;
                    }
                }
            }


            
        }

        // The first blockade on the hex takes the unscaled dmgToDeal. Blockade tokens are never
        // read, and the shake is half the primal value.
        foreach (var blockadeInfo in blockadesOnBoardList)
        {
            if (blockadeInfo.blockadeObj.GetComponent<Blockade>().myHex == hex)
            {
                GM.numberOfPrimalsCalculating2++;
                GM.numberOfPrimalsCalculating3++;
                blockadeInfo.blockadeObj.GetComponent<Blockade>().GetHit(dmgToDeal, type);
                ShowTokens();
                StopShowingDistance();
           

                if (GM.key_Data.cameraMovement == true)
                {
                    cameraMov.Follow(blockadeInfo.blockadeObj.transform, hitZoom, hitLerpSpeed);
                }

                if (GM.key_Data.cameraShake == true)
                {

                    cameraMov.Shake(Mathf.Lerp(0f, 1.5f, Mathf.Clamp01((dmgToDeal - 10f) / (100f - 10f))) / 2, 0.5f);

                }

                break;
            }
        }

        

        


        //se hit boss
        if (hitBoss && !hitBossAlready)
        {
            // hitBossAlready stops a boss from being damaged more than once when an ability covers
            // several of its hexes. It is only set to true here.
            hitBossAlready = true;

            GM.numberOfPrimalsCalculating2++;
            GM.numberOfPrimalsCalculating3++;

            foreach (var primalInfo in primalsOnBoardList)
            {
                if (primalInfo.boss)
                {
                    // Body entries are numbered under 900 and the tail entry above it. Every boss
                    // entry matching the current case is hit, each with its own tokens[5] scaling.
                    if ((primalInfo.primalNumber < 900f && !hitTail) || (hitTail && primalInfo.primalNumber > 900))
                    {
                        if (primalInfo.tokens[5] == -1)
                        {
                            primalInfo.primalObj.GetComponent<MovePrimal>().GetHit((int)((float)dmgToDeal * 1.5f), type);
                            primalInfo.tokens[5] = 0;
                        }
                        else if (primalInfo.tokens[5] == 1)
                        {
                            primalInfo.primalObj.GetComponent<MovePrimal>().GetHit((int)((float)dmgToDeal * 0.5f), type);
                            primalInfo.tokens[5] = 0;
                        }
                        else
                        {
                            primalInfo.primalObj.GetComponent<MovePrimal>().GetHit(dmgToDeal, type);
                        }

                        ApplyTokensToPrimal(primalInfo, currentAbility.tokens, false);
                        StopShowingDistance();

                        if (GM.key_Data.cameraShake == true)
                        {

                            cameraMov.Shake(Mathf.Lerp(0f, 1.5f, Mathf.Clamp01((dmgToDeal - 10f) / (100f - 10f))), 0.5f);

                        }
                    }

                }
            }
                
        }
       
    }





    /// <summary>
    /// Adds tokensToApply into pob.tokens slot by slot and clamps each slot to -1..1. A 1 plus a 1
    /// stays 1, while a -1 plus a 1 cancels to 0. A null array skips the adding but still runs the
    /// boss, team and refresh steps.
    /// </summary>
    private void ApplyTokensToPrimal(primalOnBoard pob, int[] tokensToApply, bool spreading)
    {
        //tokens
        tokenCounter = 0;
        if (tokensToApply != null)
        {
            foreach (var tokToApply in tokensToApply)
            {
                // The first nonzero token ever applied opens tutorial 22. The seenToken flag keeps
                // this to once per save data.
                if (tokToApply != 0 && GM.key_Data.seenToken == false)
                {
                    GM.key_Data.seenToken = true;
                    showTutorial = true;
                    GM.tokensTutorialOn = true;
                    tutorials[22].SetActive(true);
                    tutorialOn = 22;
                }

                pob.tokens[tokenCounter] += tokToApply;

                if (pob.tokens[tokenCounter] > 1)
                {
                    pob.tokens[tokenCounter] = 1;
                }
                else if (pob.tokens[tokenCounter] < -1)
                {
                    pob.tokens[tokenCounter] = -1;
                }

                tokenCounter++;
            }

            if (pob.boss)
            {
                // A boss always ends up with tokens[2] set to 1 whenever any token array is
                // applied to it.
                pob.tokens[2] = 1;
            }
        }
        if (pob.boss && !GM.mechataurOnField)
        {
            foreach (var pob1 in primalsOnBoardList)
            {
                if (pob1.primalName == pob.primalName)
                {
                    // Array assignment shares the reference. Afterwards, every entry with the
                    // boss's name edits one token array, so all its parts show the same tokens.
                    // This sharing is skipped while the mechataur is on the field.
                    pob1.tokens = pob.tokens;
                }
            }
        }

        if (pob.team == 1 || !GM.playingStory)
        {
            // tokens[1] is wiped for team 1, and for everyone outside story mode.
            pob.tokens[1] = 0;
        }
      
        // With the spreadingFlames buff active, a team 0 attacker whose tokens give a positive
        // tokens[0] spreads one fire token to each primal adjacent to the target. Those recursive
        // calls pass spreading as true, so the fire does not spread again.
        if (tokensToApply != null && tokensToApply.Length != 0 && tokensToApply[0] > 0 && buffsManager.spreadingFlames && !spreading && primalsOnBoardList[listPointer].team == 0)
        {
            AudioManager.instance.PlaySound("token_fire");
            GameObject spreadFlames = Instantiate(FireSpreadAnim, pob.primalObj.GetComponent<MovePrimal>().transform);

            foreach (primalOnBoard pob1 in primalsOnBoardList)
            {
                if (mapRenderer.IsAdjacent(pob.primalObj.GetComponent<MovePrimal>().myHex, pob1.primalObj.GetComponent<MovePrimal>().myHex))
                {
                    int[] tokensToApplyy = new int[6];
                    tokensToApplyy[0] = 1;

                    ApplyTokensToPrimal(pob1, tokensToApplyy, true);
                }
            }
        }
        
        

        


        //EXECUTA AO FIM
        barScr.CreateBarOrder();
        // The bar order and token display are rebuilt at the end of every call, including each
        // recursive spreading call.
        ShowTokens();
    }


    /// <summary>
    /// Swaps the blockade on hex for a nature spirit on the acting primal's team. The spirit's hp
    /// scales with the blockade's remaining health. Multiplying before dividing keeps integer
    /// precision: for the player, 20 of 40 hp gives 30*20/40 = 15.
    /// </summary>
    public void ChangeBlockadeToSpirit(int hex)
    {
        int posBlk = 0;
        for(int i = 0; i < blockadesOnBoardList.Count; i++)
        {
            if(blockadesOnBoardList[i].blockadeObj.GetComponent<Blockade>().myHex == hex)
            {
                if(primalsOnBoardList[listPointer].team == 0) //jogador
                {
                    hpToGiveSprite = 30 * blockadesOnBoardList[i].blockadeObj.GetComponent<Blockade>().currenthp / blockadesOnBoardList[i].blockadeObj.GetComponent<Blockade>().maxhp;
                }
                else //inimigo
                {
                    // Enemy spirits get a base of 30 plus 15% per overload[1] level, truncated. A
                    // level of 2 gives 30 + 9 = 39 before the hp fraction is applied.
                    hpToGiveSprite = (30 + ((int)(30 * GM.key_Data.overload[1] * 0.15f))) * blockadesOnBoardList[i].blockadeObj.GetComponent<Blockade>().currenthp / blockadesOnBoardList[i].blockadeObj.GetComponent<Blockade>().maxhp;
                }
                

                
                StartCoroutine(blockadesOnBoardList[i].blockadeObj.GetComponent<Blockade>().DissolvePrimal(true));
                posBlk = i;

                // The entry is removed while the dissolve coroutine still holds the blockade
                // object. The loop breaks at once, so no shifted index is visited.
                blockadesOnBoardList.RemoveAt(posBlk);
                break;
            }
        }

        GM.someoneDied = true;
        // If no blockade matched, hpToGiveSprite keeps its previous field value and a spirit is
        // still spawned. The new primal is given the next list index.
        mapRenderer.SpawnASinglePrimal(new primalToSpawn(primalsOnBoardList[listPointer].team, "AY_NatureSpirit", hpToGiveSprite, false,false), hex, primalsOnBoardList.Count, true);

        CheckHowManySprites();
    }

    public void ChangeIceToSpirit(int hex)
    {
        // Ice spirits always start at 30 hp, whatever the team or overload.
        hpToGiveSprite = 30;

        GM.someoneDied = true;
        mapRenderer.SpawnASinglePrimal(new primalToSpawn(primalsOnBoardList[listPointer].team, "AJ_IceSpirit", hpToGiveSprite, false,false), hex, primalsOnBoardList.Count, true);

        CheckHowManySprites();
    }
    /// <summary>
    /// Counts team 0 nature and ice spirits together. Five or more grants the achievement, which is
    /// requested again on every later spawn while the count stays at five or more.
    /// </summary>
    void CheckHowManySprites()
    {
        int nrSprites = 0;
        foreach(var p in primalsOnBoardList)
        {
            if(p.team == 0)
            {
                if (p.primalName == "AY_NatureSpirit" || p.primalName == "AJ_IceSpirit")
                {
                    nrSprites++;
                }
            }
            
        }

        if (nrSprites >= 5)
        {
            OptionsManager.instance.AddAchievement(EAchievements.Have5SpritesonYourSideinaFight);
        }

    }

    /// <summary>
    /// Puts the game into attack selection after a move. isAttacking as true only sets the state,
    /// shows the icons and checks the tutorials, without refreshing the attack UI.
    /// </summary>
    public void Moved(bool isAttacking)
    {
        GM.gamestate = "attackAction"; 
        //span do escolher habilidade
        if (primalsOnBoardList[listPointer].team == 0)
        {
            blockIconsObjects[0].SetActive(true);
        }
        else
        {
            blockIconsObjects[1].SetActive(true);
        }


        if (!isAttacking)
        {
            if (GM.key_Data.cameraMovement == true)
            {
                // The camera is released unless an AI-controlled team 1 primal is acting.
                if (!GM.key_Data.aiPlaying || primalsOnBoardList[listPointer].team == 0)
                {
                    cameraMov.Unfollow(unfollowLerpSpeed, 0f);
                }
            }


            CheckIfGG();
            //attack options - atualiza mana wheel e informacoes de abilities, habilita primals previews (se tem mana para usa-los ou nao)
            UpdateManaWheel();

            UpdateIcons();
            //chama o icone atual do ataque
            if(abilityChosenID < 3)
            {
                // Indexes below 3 are not allowed as the shown attack choice when selection opens.
                abilityChosenID = 3;
            }
            
            UpdateIconChoice();

            ChooseAbility(primalsOnBoardList[listPointer], false);

            ShowDistance(primalsOnBoardList[listPointer]);
            // The AI's team gets input back at once, while a human gets it after a 0.2 second
            // wait.
            if (GM.key_Data.aiPlaying && primalsOnBoardList[listPointer].team == 1 && !matchEnding)
            {
                GM.cannotAlterACtion = false;
            }
            else
            {
                StartCoroutine(WaitWithInput(0.2f));
            }

            //checa se tem mana para usar os primals
            if (primalsOnBoardList[listPointer].team == 0 && primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack1.mana_value > player0Mana[primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack1.mana_type] 
                && primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack2.mana_value > player0Mana[primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack2.mana_type])
            {
                // The skip overlay for a team shows only when neither of the primal's two attacks
                // can be paid for with that team's current mana.
                skipOvrls[0].SetActive(true);
            }
            else if (primalsOnBoardList[listPointer].team == 1 && primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack1.mana_value > player1Mana[primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack1.mana_type] 
                && primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack2.mana_value > player1Mana[primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack2.mana_type])
            {
                skipOvrls[1].SetActive(true);
            }
            if (GM.key_Data.aiPlaying && primalsOnBoardList[listPointer].team == 1)
            {
                // The AI makes its choice 0.75 seconds after selection opens.
                StartCoroutine(AiDecision2(0.75f));
            }
            
        }

        //tutorial - operate on move tiles
        if (showTutorial && tutorialOn == 6)
        {
            TutorialOk(6);
        }

        //tutorial - operate on attack
        if (showTutorial && tutorialOn == 12)
        {
            TutorialOk(12);
        }


        //tutorial 14 - aviso que o bixo eh fraco
        if (showTutorial && tutorialOn == 14)
        {
            //verifica se existe um inimigo vivo
            nrOfEnemiesTutorial = 0;
            foreach (var pob in primalsOnBoardList)
            {
                if (pob.team == 1)
                {
                    nrOfEnemiesTutorial++;
                }
            }
            // Tutorial 14 shows only when exactly one enemy remains on the board.
            if (nrOfEnemiesTutorial == 1)
            {
                tutorials[14].SetActive(true);
                hideElems[0].SetActive(false);
            }
        }

     
    }

   
    /// <summary>
    /// Ends the attack once. attackEndCondition1 must be set and attackIsOver clear, and both flags
    /// are flipped here. The counters must both be zero, or, with bossDeadOverride, equal and not
    /// above zero.
    /// </summary>
    public void Attacked()
    {
       

        //continua o jogo
        if (attackEndCondition1 && !attackIsOver)
        {
            if ((GM.numberOfPrimalsCalculating2 == 0 && GM.numberOfPrimalsCalculating3 == 0) || (bossDeadOverride && GM.numberOfPrimalsCalculating2 == GM.numberOfPrimalsCalculating3 && (GM.numberOfPrimalsCalculating2 <= 0)))
            {
                CheckIfGG();
                attackIsOver = true;
                attackEndCondition1 = false;

                //desaparece icones de ataque
                blockIconsObjects[0].SetActive(false);
                blockIconsObjects[1].SetActive(false);
                skipOvrls[0].SetActive(false);
                skipOvrls[1].SetActive(false);

                //remove mana do loser
                if (primalsOnBoardList[listPointer].team == 0)
                {
                    counter1 = 0;
                    foreach (var mtle1 in buffsManager.manaToLoseEachTurn)
                    {
                        // Each mana type on team 0 loses its per-turn amount, floored at zero. 3
                        // mana losing 5 drops to 0, and 7 losing 2 leaves 5.
                        if (mtle1 > 0 && player0Mana[counter1] > 0)
                        {
                            if (player0Mana[counter1] <= mtle1)
                            {
                                player0Mana[counter1] = 0;
                            }
                            else
                            {
                                player0Mana[counter1] -= mtle1;
                            }

                            UpdateManaWheel();
                            StartCoroutine(Pulse(currentAbility.mana_type, true));

                            AudioManager.instance.PlaySound("token_fire");
                            GameObject tokenFireAnim = Instantiate(FireTokenAnim, manaTransforms[counter1]);
                            var scaleModifier = tokenFireAnim.GetComponent<SpriteRenderer>();
                            scaleModifier.sortingOrder += 10;
                            // The fire effect is placed 35.5 units below the mana slot it drains,
                            // and its sorting order is raised by 10.
                            tokenFireAnim.transform.position = new Vector2(manaTransforms[counter1].position.x, manaTransforms[counter1].position.y - 35.5f);
                        }
                        counter1++;
                    }
                }


                StopShowingDistance();

                StartCoroutine(Waiter(0.3f));


                //TUTORIAL
                if (showTutorial && tutorialOn == 9) //first qtut1 advance
                {
                    // Finishing the attack advances tutorial 9 or tutorial 13 when one of them is
                    // active.
                    TutorialOk(9);
                }

                if (showTutorial && tutorialOn == 13) //tutorial7
                {
                    TutorialOk(13);
                }

            }
        }
    }
}
