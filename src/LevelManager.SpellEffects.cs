/*
 * Applies the effect of the ability in currentAbility, cast by the primal at
 * primalsOnBoardList[listPointer], to the board hex passed as id. The method runs a chain of
 * independent if blocks, each keyed on a different value of currentAbility.e_spellType.value.
 * Those blocks edit shared LevelManager state: the five-slot mana arrays player0Mana and
 * player1Mana, shields and tokens on primals and blockades, hex types and blockArray entries in
 * mapRenderer, and boss attack choices on GM. HitPrimal and ApplyTokensToPrimal do the damage and
 * token work. Projectile-based effects hand their outcome to spawned projectiles and clear
 * spellEndCondition1, while every path ends by rebuilding the bar order and showing tokens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class LevelManager : MonoBehaviour {
    /// <summary>
    /// Callers must set currentAbility and listPointer first, because nearly every branch reads the
    /// caster through primalsOnBoardList[listPointer], so listPointer has to be a valid index. id
    /// is a hex id on the mapRenderer grid. Branches that target a unit find it by comparing myHex
    /// with id, and if nothing stands on id those loops simply do nothing.
    /// </summary>
    public void SpellEffect(int id) {
        // Set before any branch runs, so every instant effect leaves it true. Bombardment, Ring,
        // MechataurBarrage, AbsBarrage and CatusMeteor set it back to false; each of them spawns
        // projectiles instead of resolving the whole effect in place.
        spellEndCondition1 = true;


        //SPELL EFFECTS
        if (currentAbility.e_spellType.value == "FreezeLake") {
            mapRenderer.FreezeLake(id);
            ApplyTokensToPrimal(primalsOnBoardList[listPointer], currentAbility.tokens, false);

            if (tutorialOn == 15) {
                arrows.SetActive(false);
            }
        }

        if (currentAbility.e_spellType.value == "ConvertManaFrom") {
            // targetManaType is not a local, and it is only overwritten when a primal stands on
            // hex id; with no primal there it keeps the value left by an earlier cast. The colour
            // comes from that primal's abilityMove1, and if several primals share the hex the last
            // one in the list wins.
            foreach (primalOnBoard _primal in primalsOnBoardList) {
                if (_primal.primalObj.GetComponent<MovePrimal>().myHex == id) {
                    targetManaType = _primal.primalObj.GetComponent<MovePrimal>().abilityMove1.mana_type;
                    ApplyTokensToPrimal(_primal, currentAbility.tokens, false);
                }
            }
            if (primalsOnBoardList[listPointer].team == 0) {
                // Team 0 moves the whole target-colour pool into the ability's colour, but only
                // when manaNotNeeded does not flag the target colour and the two colours differ.
                // Example: player0Mana [3,0,2,0,0], ability colour 0 and target colour 2 give
                // player0Mana[0] = 5 here and player0Mana[2] = 0 just below. The crystal call runs
                // before the pool is zeroed, so it still sees the moved amount.
                if (manaNotNeeded[targetManaType] == false && currentAbility.mana_type != targetManaType) {
                    player0Mana[currentAbility.mana_type] += player0Mana[targetManaType];
                    crystalSpawner.SpawnCrystals(primalsOnBoardList[listPointer].primalObj.transform, currentAbility.mana_type, player0Mana[targetManaType] * -1, 0);
                }
                // The target pool is emptied whenever the colours differ, even if the add above
                // was skipped because manaNotNeeded flagged the target colour. In that case the
                // mana is removed and nothing is gained. Equal colours leave both pools as they
                // were.
                if (currentAbility.mana_type != targetManaType) {
                    player0Mana[targetManaType] = 0;
                }
                UpdateManaWheel();
                UpdateIcons();
                StartCoroutine(Pulse(currentAbility.mana_type, true));
            }
            else {
                // The team 1 side does not consult manaNotNeeded. Whenever the colours differ, the
                // target pool is added to the ability colour, shown as crystals, and then zeroed,
                // all inside the same check.
                if (currentAbility.mana_type != targetManaType) {
                    player1Mana[currentAbility.mana_type] += player1Mana[targetManaType];
                    crystalSpawner.SpawnCrystals(primalsOnBoardList[listPointer].primalObj.transform, currentAbility.mana_type, player1Mana[targetManaType] * -1, 1);
                    player1Mana[targetManaType] = 0;
                }
                UpdateManaWheel();
                UpdateIcons();
                // Throughout this method, Pulse indices for team 1 are the colour plus 5, so
                // indices 5 to 9 stand for player1Mana slots 0 to 4, while team 0 uses 0 to 4
                // directly.
                StartCoroutine(Pulse(currentAbility.mana_type + 5, true));
            }
        }

        // The reverse of ConvertManaFrom: the pool of the ability's own colour is poured into the
        // colour of abilityMove1 of the primal on hex id. The same targetManaType rules apply, so
        // an empty hex reuses the colour left from an earlier cast.
        if (currentAbility.e_spellType.value == "ConvertManaTo") {
            foreach (primalOnBoard _primal in primalsOnBoardList) {
                if (_primal.primalObj.GetComponent<MovePrimal>().myHex == id) {
                    targetManaType = _primal.primalObj.GetComponent<MovePrimal>().abilityMove1.mana_type;
                    ApplyTokensToPrimal(_primal, currentAbility.tokens, false);
                }
            }
            if (primalsOnBoardList[listPointer].team == 0) {
                // Example for team 0: player0Mana [0,4,0,1,0], ability colour 1 and target colour
                // 3 end as [0,0,0,5,0]. If manaNotNeeded flags colour 3, nothing is added, but
                // slot 1 is still set to 0 below. Crystals are spawned in the target colour before
                // the source slot is cleared, so they still see the moved amount.
                if (targetManaType != currentAbility.mana_type) {
                    if (manaNotNeeded[targetManaType] == false) {
                        player0Mana[targetManaType] += player0Mana[currentAbility.mana_type];
                        crystalSpawner.SpawnCrystals(primalsOnBoardList[listPointer].primalObj.transform, targetManaType, player0Mana[currentAbility.mana_type] * -1, 0);
                    }
                    player0Mana[currentAbility.mana_type] = 0;
                }
                UpdateManaWheel();
                UpdateIcons();
                // Only the receiving colour pulses. It pulses even when the colours matched and
                // nothing moved.
                StartCoroutine(Pulse(targetManaType, true));
            }
            else {
                if (targetManaType != currentAbility.mana_type) {
                    player1Mana[targetManaType] += player1Mana[currentAbility.mana_type];
                    crystalSpawner.SpawnCrystals(primalsOnBoardList[listPointer].primalObj.transform, targetManaType, player1Mana[currentAbility.mana_type] * -1, 1);
                    player1Mana[currentAbility.mana_type] = 0;
                }
                UpdateManaWheel();
                UpdateIcons();
                StartCoroutine(Pulse(targetManaType + 5, true));
            }
        }

        // Each colour that holds mana gives up one point, and the ability's colour gains one point
        // per point taken. _stacker counts the gains for the crystal display. The ability's own
        // colour takes part too, so it loses one point and regains it. Example for team 0:
        // [2,1,0,3,0] with colour 3 ends as [1,0,0,5,0] with _stacker = 3.
        if (currentAbility.e_spellType.value == "BenefitFromDifferentMana") {
            int _stacker = 0;
            if (primalsOnBoardList[listPointer].team == 0) {
                for (int i = 0; i < 5; i++) {
                    if (player0Mana[i] > 0) {
                        player0Mana[i]--;
                        // For team 0, when manaNotNeeded flags the ability colour, every non-empty
                        // colour still loses one point, but nothing is added and _stacker stays 0.
                        // The team 1 loop below has no such check.
                        if (manaNotNeeded[currentAbility.mana_type] == false) {
                            player0Mana[currentAbility.mana_type]++;
                            _stacker++;
                        }
                    }
                }
                crystalSpawner.SpawnCrystals(primalsOnBoardList[listPointer].primalObj.transform, currentAbility.mana_type, _stacker * -1, 0);
                UpdateManaWheel();
                UpdateIcons();
                StartCoroutine(Pulse(currentAbility.mana_type, true));
            }
            else {
                for (int i = 0; i < 5; i++) {
                    if (player1Mana[i] > 0) {
                        player1Mana[i]--;
                        player1Mana[currentAbility.mana_type]++;
                        _stacker++;
                    }
                }
                crystalSpawner.SpawnCrystals(primalsOnBoardList[listPointer].primalObj.transform, currentAbility.mana_type, _stacker * -1, 1);
                UpdateManaWheel();
                UpdateIcons();
                StartCoroutine(Pulse(currentAbility.mana_type, true));
            }
            // Tokens go to the caster after the mana shift, for either team.
            ApplyTokensToPrimal(primalsOnBoardList[listPointer], currentAbility.tokens, false);
        }

        // Halves every colour of the opponent, not of the caster: a team 0 caster halves
        // player1Mana and any other team halves player0Mana. Integer division rounds down, so 5
        // becomes 2 and 1 becomes 0. The wheel is redrawn and a pulse started once per colour
        // inside the loop, while the icons are refreshed once after it.
        if (currentAbility.e_spellType.value == "HalveMana") {
            counter = 0;
            if (primalsOnBoardList[listPointer].team == 0) {
                for(int i=0; i < 5; i++) {
                    player1Mana[i] /= 2;
                    UpdateManaWheel();
                    StartCoroutine(Pulse(i + 5, true));
                }
                UpdateIcons();
            } else {
                for (int i = 0; i < 5; i++) {
                    player0Mana[i] /= 2;
                    UpdateManaWheel();
                    StartCoroutine(Pulse(i, true));
                }
                UpdateIcons();
            }
            ApplyTokensToPrimal(primalsOnBoardList[listPointer], currentAbility.tokens, false);
        }

        if(currentAbility.e_spellType.value == "Hit") {
            // A plain hit on hex id for e_damage of the ability's element, with the caster's hex
            // passed as the source. This branch applies no tokens.
            HitPrimal(id, currentAbility.e_damage, currentAbility.e_element, primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().myHex, false);
        }

        // The caster shields itself and takes tokens first, and only then is hex id hit for 999.
        // This way the shield and tokens are in place before HitPrimal runs.
        if (currentAbility.e_spellType.value == "ConsumeAlly") {
            if (primalsOnBoardList[listPointer].team == 0) {
                // For team 0 the shield is reduced by selfishProtectorBonus. If e_shield scaled by
                // (1 - bonus) truncates to 0 or less, a flat 1 is given. Otherwise a fresh roll
                // between e_shield and e_shieldMax is scaled and truncated. Example: e_shield 3
                // with bonus 0.5 gives (int)1.5 = 1, so a roll of 5 yields (int)2.5 = 2. With
                // e_shield 1 the check gives 0 and the shield is 1.
                if ((int)(currentAbility.e_shield * (1 - buffsManager.selfishProtectorBonus)) <= 0){
                    primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().ShieldMyself(1);
                } else {
                    primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().ShieldMyself(
                        (int)(UnityEngine.Random.Range(currentAbility.e_shield, currentAbility.e_shieldMax) * (1 - buffsManager.selfishProtectorBonus))
                        );
                }
            } else {
                // Casters of any other team get the unscaled roll.
                primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().ShieldMyself(UnityEngine.Random.Range(currentAbility.e_shield, currentAbility.e_shieldMax));
            }
            ApplyTokensToPrimal(primalsOnBoardList[listPointer], currentAbility.tokens, false);
            HitPrimal(id, 999, currentAbility.e_element, primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().myHex, false);
        }

        // Spends the caster's whole pool of the ability colour and turns it into shields shared
        // across the caster's team. nrOfTargets counts that team's primals, the caster included.
        if (currentAbility.e_spellType.value == "BuffForAllMana") {
            nrOfTargets = 0;
            if (primalsOnBoardList[listPointer].team == 0) {
                // shieldStacker takes the pool before the slot is zeroed. Reading it after zeroing
                // would make the shield depend on the roll alone.
                shieldStacker = player0Mana[currentAbility.mana_type];
                crystalSpawner.SpawnCrystals(primalsOnBoardList[listPointer].primalObj.transform, currentAbility.mana_type, shieldStacker, 0);
                player0Mana[currentAbility.mana_type] = 0;
                UpdateManaWheel();
                UpdateIcons();
                StartCoroutine(Pulse(currentAbility.mana_type, true));
            }
            if (primalsOnBoardList[listPointer].team == 1) {
                shieldStacker = player1Mana[currentAbility.mana_type];
                crystalSpawner.SpawnCrystals(primalsOnBoardList[listPointer].primalObj.transform, currentAbility.mana_type, shieldStacker, 1);
                player1Mana[currentAbility.mana_type] = 0;
                UpdateManaWheel();
                UpdateIcons();
                StartCoroutine(Pulse(currentAbility.mana_type + 5, true));
            }
            // Adding 1 means an empty pool still yields one roll's worth. Example: 4 mana, a roll
            // of 3 and 3 team members give (4 + 1) * 3 = 15, then 15 / 3 = 5 shield for each
            // member.
            shieldStacker++;
            foreach (primalOnBoard _primal in primalsOnBoardList) {
                if (_primal.team == primalsOnBoardList[listPointer].team) {
                    nrOfTargets++;
                }
            }
            // The caster's own team always contains the caster, so this only guards the division
            // below against zero.
            if(nrOfTargets == 0) {
                nrOfTargets = 1;
            }
            shieldStacker *= UnityEngine.Random.Range(currentAbility.e_shield, currentAbility.e_shieldMax);
            shieldStacker /= nrOfTargets;
            // Every member of the caster's team, the caster included, receives the same
            // shieldStacker and the ability's tokens.
            foreach (primalOnBoard _primal in primalsOnBoardList) {
                if (_primal.team == primalsOnBoardList[listPointer].team) {
                    _primal.primalObj.GetComponent<MovePrimal>().ShieldMyself(shieldStacker);
                    ApplyTokensToPrimal(_primal, currentAbility.tokens, false);
                }
            }
        }

        // Buff on a boss: if a team 1 caster targets a hex that a boss on the field overrides, and
        // the ability gives shields, that boss is shielded with a roll. hitBossAlready is set here
        // but never cleared in this method. So across the six boss checks at most one boss shield
        // is given, and none if the flag was already set.
        if (currentAbility.e_spellType.value == "Buff") {
            if (GM.mechataurOnField) {
                foreach (int overrodeHex in GM.mechataurOverrodeHexes) {
                    if(overrodeHex == id && currentAbility.e_shield > 0 && primalsOnBoardList[listPointer].team == 1 && !hitBossAlready) {
                        hitBossAlready = true;
                        bossOnBoard.primalObj.GetComponent<MovePrimal>().ShieldMyself(UnityEngine.Random.Range(currentAbility.e_shield, currentAbility.e_shieldMax));
                    }
                }
            }
            if (GM.hortensiusOnField) {
                foreach (int overrodeHex in GM.hortensiusOverrodeHexes) {
                    if (overrodeHex == id && currentAbility.e_shield > 0 && primalsOnBoardList[listPointer].team == 1 && !hitBossAlready) {
                        hitBossAlready = true;
                        bossOnBoard.primalObj.GetComponent<MovePrimal>().ShieldMyself(UnityEngine.Random.Range(currentAbility.e_shield, currentAbility.e_shieldMax));
                    }
                }
            }
            if (GM.inferiaOnField) {
                foreach (int overrodeHex in GM.inferiaOverrodeHexes) {
                    if (overrodeHex == id && currentAbility.e_shield > 0 && primalsOnBoardList[listPointer].team == 1 && !hitBossAlready) {
                        hitBossAlready = true;
                        bossOnBoard.primalObj.GetComponent<MovePrimal>().ShieldMyself(UnityEngine.Random.Range(currentAbility.e_shield, currentAbility.e_shieldMax));
                    }
                }
            }
            if (GM.absOnField) {
                foreach (int overrodeHex in GM.absOverrodeHexes) {
                    if (overrodeHex == id && currentAbility.e_shield > 0 && primalsOnBoardList[listPointer].team == 1 && !hitBossAlready) {
                        hitBossAlready = true;
                        bossOnBoard.primalObj.GetComponent<MovePrimal>().ShieldMyself(UnityEngine.Random.Range(currentAbility.e_shield, currentAbility.e_shieldMax));
                    }
                }
            }
            if (GM.catusOnField) {
                foreach (int overrodeHex in GM.catusOverrodeHexes) {
                    if (overrodeHex == id && currentAbility.e_shield > 0 && primalsOnBoardList[listPointer].team == 1 && !hitBossAlready) {
                        hitBossAlready = true;
                        bossOnBoard.primalObj.GetComponent<MovePrimal>().ShieldMyself(UnityEngine.Random.Range(currentAbility.e_shield, currentAbility.e_shieldMax));
                    }
                }
            }
            if (GM.maestitiaOnField) {
                foreach (int overrodeHex in GM.maestitiaOverrodeHexes) {
                    if (overrodeHex == id && currentAbility.e_shield > 0 && primalsOnBoardList[listPointer].team == 1 && !hitBossAlready) {
                        hitBossAlready = true;
                        bossOnBoard.primalObj.GetComponent<MovePrimal>().ShieldMyself(UnityEngine.Random.Range(currentAbility.e_shield, currentAbility.e_shieldMax));
                    }
                }
            }
            // shieldStacker is the multiplier for the rolls below and starts at 1. With
            // MultiplyByEnemiesAdjacent, each primal of another team at distance 1 from the caster
            // adds one. counter tracks the list index so the caster itself is skipped. Example:
            // two adjacent enemies give a multiplier of 3.
            shieldStacker = 1;
            if (currentAbility.e_hexInteraction == "MultiplyByEnemiesAdjacent") {
                counter = 0;
                foreach (primalOnBoard _primalChecked in primalsOnBoardList) {
                    if (counter != listPointer && _primalChecked.team != primalsOnBoardList[listPointer].team && mapRenderer.CalculateDistanceFromOrigin(_primalChecked.primalObj.GetComponent<MovePrimal>().myHex, primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().myHex) == 1) {
                        shieldStacker++;
                    }
                    counter++;
                }
            }
            // Every primal on hex id is shielded. When its primalNumber matches the caster's it
            // counts as self-cast, and a team 0 target gets the roll times (1 +
            // selfishProtectorBonus) times shieldStacker. Other team 0 targets get (1 - bonus)
            // instead. Example: roll 4, bonus 0.25 and multiplier 2 give 10 on self and 6 on an
            // ally.
            foreach (primalOnBoard _primalChecked in primalsOnBoardList) {
                if (_primalChecked.primalObj.GetComponent<MovePrimal>().myHex == id) {
                    if (_primalChecked.primalNumber == primalsOnBoardList[listPointer].primalNumber) {
                        if (_primalChecked.team == 0) {
                            _primalChecked.primalObj.GetComponent<MovePrimal>().ShieldMyself((int)(UnityEngine.Random.Range(currentAbility.e_shield, currentAbility.e_shieldMax) * (1 + buffsManager.selfishProtectorBonus) * shieldStacker));
                        }
                        else {
                            _primalChecked.primalObj.GetComponent<MovePrimal>().ShieldMyself(UnityEngine.Random.Range(currentAbility.e_shield, currentAbility.e_shieldMax) * shieldStacker);
                        }
                    } 
                    else {
                        if (_primalChecked.team == 0) {
                            // The flat shield of 1 is chosen from e_shield alone, before any roll
                            // or multiplier. So a low e_shield with a high bonus always gives 1,
                            // even when shieldStacker is above 1.
                            if ((int)(currentAbility.e_shield * (1 - buffsManager.selfishProtectorBonus)) <= 0) {
                                _primalChecked.primalObj.GetComponent<MovePrimal>().ShieldMyself(1);
                            } else {
                                _primalChecked.primalObj.GetComponent<MovePrimal>().ShieldMyself(
                                        (int)(UnityEngine.Random.Range(currentAbility.e_shield, currentAbility.e_shieldMax) * (1 - buffsManager.selfishProtectorBonus) * shieldStacker)
                                    );
                            }
                        }
                        else {
                            // Team 1 targets, self or not, get the roll times the multiplier with
                            // no bonus applied.
                            _primalChecked.primalObj.GetComponent<MovePrimal>().ShieldMyself(UnityEngine.Random.Range(currentAbility.e_shield, currentAbility.e_shieldMax) * shieldStacker);
                        }
                    }
                    // Tokens go to every primal shielded on the hex, whichever shield formula
                    // applied.
                    ApplyTokensToPrimal(_primalChecked, currentAbility.tokens, false);
                }
            }
            // A blockade on hex id is also shielded, with its own roll times the multiplier. It
            // gets no bonus and no tokens.
            foreach (blockadeOnBoard _blockadeFoundOnHex in blockadesOnBoardList) {
                if (_blockadeFoundOnHex.blockadeObj.GetComponent<Blockade>().myHex == id) {
                    _blockadeFoundOnHex.blockadeObj.GetComponent<Blockade>().ShieldMyself(UnityEngine.Random.Range(currentAbility.e_shield, currentAbility.e_shieldMax) * shieldStacker);
                }
            }
        } //End BUFF

        // The stolen amount is capped by the caster's room, its maxhp minus its current shields.
        // The caster gains the smaller of that room and the target's shields, and the primal on
        // hex id is hit for that same amount. For team 0 only the gain is scaled by (1 +
        // selfishProtectorBonus). Example: a caster with maxhp 20 and 12 shields has room 8. A
        // target with 10 shields is hit for 8 and the caster gains 8, or (int)10 with bonus 0.25.
        // A target with 5 shields is hit for 5.
        if (currentAbility.e_spellType.value == "ShieldSteal") {
            foreach (primalOnBoard _primalChecked in primalsOnBoardList) {
                if (_primalChecked.primalObj.GetComponent<MovePrimal>().myHex == id) {
                    if (primalsOnBoardList[listPointer].team == 0) {
                        shieldStealAmount = primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().maxhp - primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shields;
                        if (_primalChecked.primalObj.GetComponent<MovePrimal>().shields > shieldStealAmount) {
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().ShieldMyself((int)(shieldStealAmount * (1 + buffsManager.selfishProtectorBonus)));
                            HitPrimal(id, shieldStealAmount, currentAbility.e_element, primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().myHex, false);
                        } else {
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().ShieldMyself((int)(_primalChecked.primalObj.GetComponent<MovePrimal>().shields * (1 + buffsManager.selfishProtectorBonus)));
                            HitPrimal(id, _primalChecked.primalObj.GetComponent<MovePrimal>().shields, currentAbility.e_element, primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().myHex, false);
                        }

                    } else {
                        shieldStealAmount = primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().maxhp - primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shields;
                        if (_primalChecked.primalObj.GetComponent<MovePrimal>().shields > shieldStealAmount) {
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().ShieldMyself(shieldStealAmount);
                            HitPrimal(id, shieldStealAmount, currentAbility.e_element, primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().myHex, false);
                        } else {
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().ShieldMyself(_primalChecked.primalObj.GetComponent<MovePrimal>().shields);
                            HitPrimal(id, _primalChecked.primalObj.GetComponent<MovePrimal>().shields, currentAbility.e_element, primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().myHex, false);
                        }

                    }
                    // Tokens go to the primal that was robbed, not to the caster.
                    ApplyTokensToPrimal(_primalChecked, currentAbility.tokens, false);
                }
            }
            // Blockades on hex id are robbed with the same cap and the same team 0 scaling, but
            // they receive no tokens.
            foreach (blockadeOnBoard _blockadeFoundOnHex in blockadesOnBoardList) {
                if (_blockadeFoundOnHex.blockadeObj.GetComponent<Blockade>().myHex == id) {
                    if (primalsOnBoardList[listPointer].team == 0) {
                        shieldStealAmount = primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().maxhp - primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shields;
                        if (_blockadeFoundOnHex.blockadeObj.GetComponent<Blockade>().shields > shieldStealAmount) {
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().ShieldMyself((int)(shieldStealAmount * (1 + buffsManager.selfishProtectorBonus)));
                            HitPrimal(id, shieldStealAmount, currentAbility.e_element, primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().myHex, false);
                        }
                        else {
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().ShieldMyself((int)(_blockadeFoundOnHex.blockadeObj.GetComponent<Blockade>().shields * (1 + buffsManager.selfishProtectorBonus)));
                            HitPrimal(id, _blockadeFoundOnHex.blockadeObj.GetComponent<Blockade>().shields, currentAbility.e_element, primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().myHex, false);
                        }
                    }
                    else {
                        shieldStealAmount = primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().maxhp - primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shields;
                        if (_blockadeFoundOnHex.blockadeObj.GetComponent<Blockade>().shields > shieldStealAmount) {
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().ShieldMyself(shieldStealAmount);
                            HitPrimal(id, shieldStealAmount, currentAbility.e_element, primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().myHex, false);
                        }
                        else {
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().ShieldMyself(_blockadeFoundOnHex.blockadeObj.GetComponent<Blockade>().shields);
                            HitPrimal(id, _blockadeFoundOnHex.blockadeObj.GetComponent<Blockade>().shields, currentAbility.e_element, primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().myHex, false);
                        }
                    }

                }
            }
        } //End STEALSHIELD

        // The caster hands over its shields, capped by the target's room, which is the target's
        // maxhp minus its shields. In every case the caster's shields drop to 0 and its shield bar
        // is hidden and emptied, so anything above the cap is lost. Example: a target with maxhp
        // 15 and 10 shields has room 5, so a caster with 8 shields gives 5 and is left with 0.
        if (currentAbility.e_spellType.value == "ShieldGive") {
            foreach (primalOnBoard _primalChecked in primalsOnBoardList) {
                if (_primalChecked.primalObj.GetComponent<MovePrimal>().myHex == id) {
                    shieldStealAmount = _primalChecked.primalObj.GetComponent<MovePrimal>().maxhp - _primalChecked.primalObj.GetComponent<MovePrimal>().shields;
                    if (primalsOnBoardList[listPointer].team == 0) {
                        if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shields > shieldStealAmount) {
                            shieldGiveProt = shieldStealAmount;
                            // For team 0 the amount given is clamped at 0. A target whose shields
                            // already exceed its maxhp therefore gets 0 rather than a negative
                            // amount.
                            if (shieldGiveProt < 0) {
                                shieldGiveProt = 0;
                            }
                            _primalChecked.primalObj.GetComponent<MovePrimal>().ShieldMyself(shieldGiveProt);
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shields = 0;
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shieldBarObj.SetActive(false);
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shieldBar.SetHealth(0);
                        } else {
                            shieldGiveProt = primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shields;
                            if (shieldGiveProt < 0) {
                                shieldGiveProt = 0;
                            }
                            _primalChecked.primalObj.GetComponent<MovePrimal>().ShieldMyself(shieldGiveProt);
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shields = 0;
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shieldBarObj.SetActive(false);
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shieldBar.SetHealth(0);
                        }

                    }
                    else {
                        // Team 1 givers pass the capped or full amount without the clamp.
                        if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shields > shieldStealAmount) {
                            _primalChecked.primalObj.GetComponent<MovePrimal>().ShieldMyself(shieldStealAmount);
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shields = 0;
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shieldBarObj.SetActive(false);
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shieldBar.SetHealth(0);
                        }
                        else {
                            _primalChecked.primalObj.GetComponent<MovePrimal>().ShieldMyself(primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shields);
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shields = 0;
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shieldBarObj.SetActive(false);
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shieldBar.SetHealth(0);
                        }

                    }
                    // The caster's hp bar is set again from its currenthp after its shield bar has
                    // been cleared.
                    primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().hpBarObj.GetComponent<HpBar>().SetHealth(primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().currenthp);
                    ApplyTokensToPrimal(_primalChecked, currentAbility.tokens, false);
                }
            }
            foreach (blockadeOnBoard _blockadeFoundOnHex in blockadesOnBoardList) {
                if (_blockadeFoundOnHex.blockadeObj.GetComponent<Blockade>().myHex == id) {
                    // Giving to a blockade uses the blockade's room as the cap. For a team 0
                    // caster over the cap, the amount is also reduced by (1 -
                    // selfishProtectorBonus): room 6 with bonus 0.5 gives (int)3 = 3. The caster
                    // is emptied the same way as for primals, and no tokens are applied.
                    shieldStealAmount = _blockadeFoundOnHex.blockadeObj.GetComponent<Blockade>().maxhp - _blockadeFoundOnHex.blockadeObj.GetComponent<Blockade>().shields;
                    if (primalsOnBoardList[listPointer].team == 0) {
                        if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shields > shieldStealAmount) {
                            shieldGiveProt = (int)(shieldStealAmount * (1 - buffsManager.selfishProtectorBonus));
                            if(shieldGiveProt < 0) {
                                shieldGiveProt = 0;
                            }
                            _blockadeFoundOnHex.blockadeObj.GetComponent<Blockade>().ShieldMyself(shieldGiveProt);
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shields = 0;
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shieldBarObj.SetActive(false);
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shieldBar.SetHealth(0);
                        }
                        else {
                            shieldGiveProt = primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shields;
                            if (shieldGiveProt < 0) {
                                shieldGiveProt = 0;
                            }
                            _blockadeFoundOnHex.blockadeObj.GetComponent<Blockade>().ShieldMyself(shieldGiveProt);
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shields = 0;
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shieldBarObj.SetActive(false);
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shieldBar.SetHealth(0);
                        }
                    }
                    else {
                        if (primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shields > shieldStealAmount) {
                            _blockadeFoundOnHex.blockadeObj.GetComponent<Blockade>().ShieldMyself(shieldStealAmount);
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shields = 0;
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shieldBarObj.SetActive(false);
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shieldBar.SetHealth(0);
                        }
                        else {
                            _blockadeFoundOnHex.blockadeObj.GetComponent<Blockade>().ShieldMyself(primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shields);
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shields = 0;
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shieldBarObj.SetActive(false);
                            primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shieldBar.SetHealth(0);
                        }
                    }
                    primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().hpBarObj.GetComponent<HpBar>().SetHealth(primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().currenthp);
                }
            }
        } //End GIVESHIELD

        // Equalising works on the lower of the two shields. The lower side is set to 0,
        // ShieldMyself receives the other side's value, and that side's shield bar is shown and
        // redrawn. Example: a caster with 3 and a target with 7 end with the caster reset and
        // given 7. On a tie, the target is the side that is reset and refilled.
        if (currentAbility.e_spellType.value == "ShieldEqualize") {
            foreach (primalOnBoard _primalChecked in primalsOnBoardList) {
                if (_primalChecked.primalObj.GetComponent<MovePrimal>().myHex == id) {

                    if (_primalChecked.primalObj.GetComponent<MovePrimal>().shields > primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shields) {
                        primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shields = 0;
                        primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().ShieldMyself(_primalChecked.primalObj.GetComponent<MovePrimal>().shields);
                        primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shieldBarObj.SetActive(true);
                        primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shieldBar.SetHealth(primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shields);
                    }
                    else {
                        _primalChecked.primalObj.GetComponent<MovePrimal>().shields = 0;
                        _primalChecked.primalObj.GetComponent<MovePrimal>().ShieldMyself(primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().shields);
                        _primalChecked.primalObj.GetComponent<MovePrimal>().GetComponent<MovePrimal>().shieldBarObj.SetActive(true);
                        _primalChecked.primalObj.GetComponent<MovePrimal>().shieldBar.SetHealth(_primalChecked.primalObj.GetComponent<MovePrimal>().shields);
                    }
                    // Both sides receive tokens once for each matching primal on the hex.
                    ApplyTokensToPrimal(_primalChecked, currentAbility.tokens, false);
                    ApplyTokensToPrimal(primalsOnBoardList[listPointer], currentAbility.tokens, false);
                    
                }
            }
        } //End EQUALSHIELD

        // The pool is every hex within t_size of previousClick, not of id, subject to several
        // exclusions. It leaves out Empty, Water and Stone hexes, hexes in the override list of
        // any of the six bosses flagged on the field, and Block hexes unless t_includeBlockade is
        // set. Each pooled hex is reset to free ground first, so the occupants found next can be
        // dealt back onto the same pool.
        if (currentAbility.e_spellType.value == "ShufflePrimals") {

            randomHexList = new List<int>();
            randomHexList.Clear();
            foreach (Transform child in mapRenderer.gridParent) {
                if (mapRenderer.CalculateDistanceFromOrigin(previousClick, child.GetComponent<hexScript>().hexId) <= currentAbility.t_size && child.GetComponent<hexScript>().type != "Empty" && child.GetComponent<hexScript>().type != "Water" && child.GetComponent<hexScript>().type != "Stone") {
                    if (child.GetComponent<hexScript>().type != "Block" || currentAbility.t_includeBlockade) {
                        if (!GM.mechataurOnField || !GM.mechataurOverrodeHexes.Contains(child.GetComponent<hexScript>().hexId)) {
                            if (!GM.inferiaOnField || !GM.inferiaOverrodeHexes.Contains(child.GetComponent<hexScript>().hexId)) {
                                if (!GM.hortensiusOnField || !GM.hortensiusOverrodeHexes.Contains(child.GetComponent<hexScript>().hexId)) {
                                    if (!GM.absOnField || !GM.absOverrodeHexes.Contains(child.GetComponent<hexScript>().hexId)) {
                                        if (!GM.catusOnField || !GM.catusOverrodeHexes.Contains(child.GetComponent<hexScript>().hexId)) {
                                            if (!GM.maestitiaOnField || !GM.maestitiaOverrodeHexes.Contains(child.GetComponent<hexScript>().hexId)) {
                                                randomHexList.Add(child.GetComponent<hexScript>().hexId);
                                                // Clearing a hex restores its old type, sets
                                                // takenByTeam to -1 and marks blockArray as
                                                // highground or plain by elevation. The occupants
                                                // are placed again further down.
                                                child.GetComponent<hexScript>().SwapToOldType();
                                                child.GetComponent<hexScript>().takenByTeam = -1;
                                                if (child.GetComponent<hexScript>().isElevated) {
                                                    mapRenderer.blockArray[child.GetComponent<hexScript>().hexId] = hexType.highground;
                                                } else {
                                                    mapRenderer.blockArray[child.GetComponent<hexScript>().hexId] = hexType.plain;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Occupants are gathered by checking their myHex against the pool before anything
            // moves, and primals get the ability's tokens here. Blockades are only in the zone if
            // their hex passed the Block test above.
            List<primalOnBoard> _primalsInZone = new List<primalOnBoard>();
            _primalsInZone.Clear();
            foreach (primalOnBoard _primal in primalsOnBoardList) {
                if (randomHexList.Contains(_primal.primalObj.GetComponent<MovePrimal>().myHex)) {
                    _primalsInZone.Add(_primal);
                    ApplyTokensToPrimal(_primal, currentAbility.tokens, false);
                }
            }
            List<blockadeOnBoard> _blockadesInZone = new List<blockadeOnBoard>();
            _blockadesInZone.Clear();
            foreach (blockadeOnBoard block in blockadesOnBoardList) {
                if (randomHexList.Contains(block.blockadeObj.GetComponent<Blockade>().myHex)) {
                    _blockadesInZone.Add(block);
                }
            }
            foreach (primalOnBoard _primal in _primalsInZone) {
                int id_shuffle;
                bool elevation = false;
                // A random hex is drawn from the remaining pool and removed, so no two occupants
                // are sent to the same hex. Random.Range with int bounds excludes the upper one,
                // giving indices 0 to Count - 1.
                id_shuffle = randomHexList[UnityEngine.Random.Range(0, randomHexList.Count)];
                Debug.Log("Move primal from " + _primal.primalObj.GetComponent<MovePrimal>().myHex.ToString() + " to " + id_shuffle.ToString());
                randomHexList.Remove(id_shuffle);
                foreach (Transform child in mapRenderer.gridParent) {
                    if (child.GetComponent<hexScript>().hexId == id_shuffle) {
                        // The drawn hex is marked Taken by the primal's team, and blockArray gets
                        // primal_h or primal by elevation. The elevation found here also picks the
                        // position formula below.
                        child.GetComponent<hexScript>().type = "Taken";
                        child.GetComponent<hexScript>().takenByTeam = _primal.team;
                        if (child.GetComponent<hexScript>().isElevated) {
                            elevation = true;
                            mapRenderer.blockArray[id_shuffle] = hexType.primal_h;
                        }
                        else {
                            elevation = false;
                            mapRenderer.blockArray[id_shuffle] = hexType.primal;
                        }
                    }
                }
                // Hex ids are row-major: column = id % gridSize and row = id / gridSize. Primals
                // on even rows add half a tile to x, those on odd rows a full tile. Elevated hexes
                // raise y by (tileSize * 5) / 20, a quarter tile. Example with gridSize 10,
                // tileSize 100, beginning_x 0 and sizeMultiplier 1: id 23 is column 3, row 2, so x
                // = 50 + 300 = 350. id 33, in odd row 3, gives x = 100 + 300 = 400.
                if (elevation == true) {

                    _primal.primalObj.GetComponent<MovePrimal>().elevated = true;
                    if ((id_shuffle / mapRenderer.gridSize) % 2 == 0) {
                        _primal.primalObj.GetComponent<MovePrimal>().target.position = new Vector3((mapRenderer.beginning_x + GM.tileSize / 2 + (id_shuffle % mapRenderer.gridSize) * GM.tileSize) * GM.sizeMultiplier, (mapRenderer.beginning_y + (GM.tileSize * 5f) / 20f - ((id_shuffle / mapRenderer.gridSize) * (GM.tileSize * GM.heightProportion))) * GM.sizeMultiplier, transform.position.z);
                    }
                    else {
                        _primal.primalObj.GetComponent<MovePrimal>().target.position = new Vector3((mapRenderer.beginning_x + GM.tileSize + (id_shuffle % mapRenderer.gridSize) * GM.tileSize) * GM.sizeMultiplier, (mapRenderer.beginning_y + (GM.tileSize * 5f) / 20f - ((id_shuffle / mapRenderer.gridSize) * (GM.tileSize * GM.heightProportion))) * GM.sizeMultiplier, transform.position.z);
                    }
                    // Sorting order grows as y falls, so units lower on screen are drawn in front.
                    // Elevated units use (y + 170) * -10 + 40, flat ones (y + 180) * -10 + 20, and
                    // the shadow sits one below the sprite. Example for y = -50: flat gives 130 *
                    // -10 + 20 = -1280 and elevated gives 120 * -10 + 40 = -1160, so an elevated
                    // unit draws over a flat one at the same height.
                    _primal.primalObj.GetComponent<MovePrimal>().spriteControllerObj.GetComponent<SpriteRenderer>().sortingOrder = ((int)_primal.primalObj.GetComponent<MovePrimal>().target.position.y + 180 - 10) * -10 + 40;
                    _primal.primalObj.GetComponent<MovePrimal>().shadow.GetComponent<SpriteRenderer>().sortingOrder = ((int)_primal.primalObj.GetComponent<MovePrimal>().target.position.y + 180 - 10) * -10 + 39;
                }
                else {
                    _primal.primalObj.GetComponent<MovePrimal>().elevated = false;
                    if ((id_shuffle / mapRenderer.gridSize) % 2 == 0) {
                        _primal.primalObj.GetComponent<MovePrimal>().target.position = new Vector3((mapRenderer.beginning_x + GM.tileSize / 2 + (id_shuffle % mapRenderer.gridSize) * GM.tileSize) * GM.sizeMultiplier, (mapRenderer.beginning_y - ((id_shuffle / mapRenderer.gridSize) * (GM.tileSize * GM.heightProportion))) * GM.sizeMultiplier, transform.position.z);
                    }
                    else {
                        _primal.primalObj.GetComponent<MovePrimal>().target.position = new Vector3((mapRenderer.beginning_x + GM.tileSize + (id_shuffle % mapRenderer.gridSize) * GM.tileSize) * GM.sizeMultiplier, (mapRenderer.beginning_y - ((id_shuffle / mapRenderer.gridSize) * (GM.tileSize * GM.heightProportion))) * GM.sizeMultiplier, transform.position.z);
                    }
                    _primal.primalObj.GetComponent<MovePrimal>().spriteControllerObj.GetComponent<SpriteRenderer>().sortingOrder = ((int)_primal.primalObj.GetComponent<MovePrimal>().target.position.y + 180) * -10 + 20;
                    _primal.primalObj.GetComponent<MovePrimal>().shadow.GetComponent<SpriteRenderer>().sortingOrder = ((int)_primal.primalObj.GetComponent<MovePrimal>().target.position.y + 180) * -10 + 19;
                }
                // The object jumps straight to its target instead of travelling there. myHex and
                // the x and y grid coordinates are updated from the new id, so id 23 with gridSize
                // 10 gives x 3, y 2.
                _primal.primalObj.gameObject.transform.position = _primal.primalObj.GetComponent<MovePrimal>().target.position;
                _primal.primalObj.GetComponent<MovePrimal>().myHex = id_shuffle;
                _primal.primalObj.GetComponent<MovePrimal>().x = _primal.primalObj.GetComponent<MovePrimal>().myHex % mapRenderer.gridSize;
                _primal.primalObj.GetComponent<MovePrimal>().y = _primal.primalObj.GetComponent<MovePrimal>().myHex / mapRenderer.gridSize;
            }
            // Blockades draw from what is left of the pool after every primal has moved. Their hex
            // becomes Block with takenByTeam 2, while blockArray gets the same primal or primal_h
            // values used for primals.
            foreach (blockadeOnBoard _blockade in _blockadesInZone) {
                bool elevation = false;
                int id_shuffle = randomHexList[UnityEngine.Random.Range(0, randomHexList.Count)];
                Debug.Log("Move primal from " + _blockade.blockadeObj.GetComponent<Blockade>().myHex.ToString() + " to " + id_shuffle.ToString());
                randomHexList.Remove(id_shuffle);
                foreach (Transform child in mapRenderer.gridParent) {
                    if (child.GetComponent<hexScript>().hexId == id_shuffle) {
                        child.GetComponent<hexScript>().type = "Block";
                        child.GetComponent<hexScript>().takenByTeam = 2;
                        if (child.GetComponent<hexScript>().isElevated) {
                            elevation = true;
                            mapRenderer.blockArray[id_shuffle] = hexType.primal_h;
                        }
                        else {
                            elevation = false;
                            mapRenderer.blockArray[id_shuffle] = hexType.primal;
                        }
                    }
                }
                if (elevation == true) {
                    if ((id_shuffle / mapRenderer.gridSize) % 2 == 0) {
                        // Blockade x gets no offset on even rows and half a tile on odd rows, half
                        // a tile less than a primal on the same hex would get. Elevation adds the
                        // same quarter-tile rise to y.
                        _blockade.blockadeObj.gameObject.transform.position = new Vector3((mapRenderer.beginning_x + (id_shuffle % mapRenderer.gridSize) * GM.tileSize) * GM.sizeMultiplier, (mapRenderer.beginning_y + (GM.tileSize * 5f) / 20f - ((id_shuffle / mapRenderer.gridSize) * (GM.tileSize * GM.heightProportion))) * GM.sizeMultiplier, transform.position.z);
                    }
                    else {
                        _blockade.blockadeObj.gameObject.transform.position = new Vector3((mapRenderer.beginning_x + GM.tileSize / 2 + (id_shuffle % mapRenderer.gridSize) * GM.tileSize) * GM.sizeMultiplier, (mapRenderer.beginning_y + (GM.tileSize * 5f) / 20f - ((id_shuffle / mapRenderer.gridSize) * (GM.tileSize * GM.heightProportion))) * GM.sizeMultiplier, transform.position.z);
                    }
                    // For blockades only the sprite order is set here, using the same formulas as
                    // for primals.
                    _blockade.blockadeObj.GetComponent<Blockade>().spriteControllerObj.GetComponent<SpriteRenderer>().sortingOrder = ((int)_blockade.blockadeObj.GetComponent<Blockade>().transform.position.y + 180 - 10) * -10 + 40;
                }
                else {
                    if ((id_shuffle / mapRenderer.gridSize) % 2 == 0) {
                        _blockade.blockadeObj.gameObject.transform.position = new Vector3((mapRenderer.beginning_x + (id_shuffle % mapRenderer.gridSize) * GM.tileSize) * GM.sizeMultiplier, (mapRenderer.beginning_y - ((id_shuffle / mapRenderer.gridSize) * (GM.tileSize * GM.heightProportion))) * GM.sizeMultiplier, transform.position.z);
                    }
                    else {
                        _blockade.blockadeObj.gameObject.transform.position = new Vector3((mapRenderer.beginning_x + GM.tileSize / 2 + (id_shuffle % mapRenderer.gridSize) * GM.tileSize) * GM.sizeMultiplier, (mapRenderer.beginning_y - ((id_shuffle / mapRenderer.gridSize) * (GM.tileSize * GM.heightProportion))) * GM.sizeMultiplier, transform.position.z);
                    }
                    _blockade.blockadeObj.GetComponent<Blockade>().spriteControllerObj.GetComponent<SpriteRenderer>().sortingOrder = ((int)_blockade.blockadeObj.GetComponent<Blockade>().transform.position.y + 180) * -10 + 20;
                }
                // The list entry's blockadeHexNumber is matched against the blockade's old myHex.
                // This search therefore has to run before myHex is overwritten just below.
                foreach (blockadeOnBoard _blockadeFind in blockadesOnBoardList) {
                    if (_blockadeFind.blockadeHexNumber == _blockade.blockadeObj.GetComponent<Blockade>().myHex) {
                        _blockadeFind.blockadeHexNumber = id_shuffle;
                    }
                }
                _blockade.blockadeObj.GetComponent<Blockade>().myHex = id_shuffle;

            }
        }
        // The scan over gridParent finds the Transform for id. A projectile is then instantiated
        // as a child of the caster's transform and given the hex, the element, id, the elevated
        // field and t_size. The camera follows the hex only when cameraMovement is on.
        if (currentAbility.e_spellType.value == "Bombardment") {
            foreach (Transform child in mapRenderer.gridParent) {
                if (child.GetComponent<hexScript>().hexId == id) {
                    newProjectile = Instantiate(projectilePrefab, primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().transform);
                    newProjectile.GetComponent<projectile>().Spawn(child, currentAbility.e_element, id, false, elevated, currentAbility.t_size, false);
                    if (GM.key_Data.cameraMovement) {
                        cameraMov.Follow(child.transform, projectileZoom, projectileLerpSpeed);
                    }
                }
            }
            // Cleared after the loop, so the effect is left to the projectile. A Bombardment at an
            // id with no matching hex still clears the flag.
            spellEndCondition1 = false;
        }

        // Same as Bombardment, except that Spawn gets true as its fourth argument and the camera
        // only follows while GM.numberOfPrimalsCalculating2 is 0.
        if (currentAbility.e_spellType.value == "Ring") {
            spellEndCondition1 = false;
            foreach (Transform child in mapRenderer.gridParent) {
                if (child.GetComponent<hexScript>().hexId == id) {
                    newProjectile = Instantiate(projectilePrefab, primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().transform);
                    newProjectile.GetComponent<projectile>().Spawn(child, currentAbility.e_element, id, true, elevated, currentAbility.t_size, false);
                    if (GM.key_Data.cameraMovement && GM.numberOfPrimalsCalculating2 == 0) {
                        cameraMov.Follow(child.transform, projectileZoom, projectileLerpSpeed);
                    }
                }
            }
        }
        if (currentAbility.e_spellType.value == "Line") {
            // Line resolves at once through BombardmentResult with no projectile, so
            // spellEndCondition1 stays true.
            BombardmentResult(id);
        }

        // Pools all of the caster team's mana and deals it back at random, but only into colours
        // used by some ability of that team. manaColors marks the mana_type of abilityMove1,
        // abilityMove2, abilityAttack1 and abilityAttack2 for each team member. The caster is one
        // of those members, so its own colours are always allowed.
        if (currentAbility.e_spellType.value == "RandomizeMana") {
            if (primalsOnBoardList[listPointer].team == 0) {
                manaColors = new bool[5];
                foreach (primalOnBoard _primal2 in primalsOnBoardList) {
                    if (_primal2.team == 0) {
                        currentPrimal = _primal2.primalObj.GetComponent<MovePrimal>();
                        manaColors[currentPrimal.abilityMove1.mana_type] = true;
                        manaColors[currentPrimal.abilityMove2.mana_type] = true;
                        manaColors[currentPrimal.abilityAttack1.mana_type] = true;
                        manaColors[currentPrimal.abilityAttack2.mana_type] = true;
                    }
                }
                counter = player0Mana[0] + player0Mana[1] + player0Mana[2] + player0Mana[3] + player0Mana[4];
                player0Mana[0] = 0;
                player0Mana[1] = 0;
                player0Mana[2] = 0;
                player0Mana[3] = 0;
                player0Mana[4] = 0;
                counter1 = 0;
                // Each pass draws one colour from 0 to 4, and only allowed colours take a point.
                // The total is kept whenever it is dealt out within the 1000-pass limit set by
                // counter1; any remainder at the limit stays unassigned. Example: 6 mana with only
                // colours 0 and 3 allowed might end as [4,0,0,2,0].
                while (counter > 0 && counter1 < 1000) {
                    rnd = UnityEngine.Random.Range(0, 5);
                    if (manaColors[rnd] == true) {
                        player0Mana[rnd]++;
                        counter--;
                    }
                    counter1++;
                }
                // counter is reused as the colour index, so each allowed colour pulses once.
                counter = 0;
                foreach (bool _bool in manaColors) {
                    if (_bool) {
                        StartCoroutine(Pulse(counter, true));
                    }
                    counter++;
                }

            } else {
                // The else side does the same redistribution with player1Mana, counting only team
                // 1 abilities and pulsing at index colour plus 5.
                manaColors = new bool[5];
                foreach (primalOnBoard _primal2 in primalsOnBoardList) {
                    if (_primal2.team == 1) {
                        currentPrimal = _primal2.primalObj.GetComponent<MovePrimal>();
                        manaColors[currentPrimal.abilityMove1.mana_type] = true;
                        manaColors[currentPrimal.abilityMove2.mana_type] = true;
                        manaColors[currentPrimal.abilityAttack1.mana_type] = true;
                        manaColors[currentPrimal.abilityAttack2.mana_type] = true;
                    }
                }
                counter = player1Mana[0] + player1Mana[1] + player1Mana[2] + player1Mana[3] + player1Mana[4];
                player1Mana[0] = 0;
                player1Mana[1] = 0;
                player1Mana[2] = 0;
                player1Mana[3] = 0;
                player1Mana[4] = 0;
                counter1 = 0;
                while (counter > 0 && counter1 < 1000) {
                    rnd = UnityEngine.Random.Range(0, 5);
                    if (manaColors[rnd] == true) {
                        player1Mana[rnd]++;
                        counter--;
                    }
                    counter1++;
                }
                counter = 0;
                foreach (bool _bool in manaColors) {
                    if (_bool) {
                        StartCoroutine(Pulse(counter + 5, true));
                    }
                    counter++;
                }
            }
            // Tokens go to the caster once, after either redistribution.
            ApplyTokensToPrimal(primalsOnBoardList[listPointer], currentAbility.tokens, false);
        } //End Randomize Mana

        // Every primal and blockade on a hex listed in mechataurSwipehexesL is hit for e_damage,
        // with the caster's hex as source and true as the last HitPrimal argument. A primal and a
        // blockade on one hex each trigger a call on that hex. The caster's tokens[4] is then set
        // to 0.
        if (currentAbility.e_spellType.value == "MechataurSwipeL") {
            foreach(primalOnBoard _primal in primalsOnBoardList) {
                hexChecked = _primal.primalObj.GetComponent<MovePrimal>().myHex;
                foreach(int _hexL in mechataurSwipehexesL) {
                    if(_hexL == hexChecked) {
                        HitPrimal(hexChecked, currentAbility.e_damage, currentAbility.e_element, primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().myHex, true);
                    }
                }
            }
            foreach (blockadeOnBoard _blockade in blockadesOnBoardList) {
                hexChecked = _blockade.blockadeObj.GetComponent<Blockade>().myHex;
                foreach (int _hexL in mechataurSwipehexesL) {
                    if (_hexL == hexChecked) {
                        HitPrimal(hexChecked, currentAbility.e_damage, currentAbility.e_element, primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().myHex, true);
                    }
                }
            }
            primalsOnBoardList[listPointer].tokens[4] = 0;
        }//End MechataurSwipeL
        // Mirror of MechataurSwipeL using mechataurSwipehexesR.
        if (currentAbility.e_spellType.value == "MechataurSwipeR") {
            foreach (primalOnBoard _primal in primalsOnBoardList) {
                hexChecked = _primal.primalObj.GetComponent<MovePrimal>().myHex;
                foreach (int _hexR in mechataurSwipehexesR) {
                    if (_hexR == hexChecked) {
                        HitPrimal(hexChecked, currentAbility.e_damage, currentAbility.e_element, primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().myHex, true);
                    }
                }
            }
            foreach (blockadeOnBoard _blockade in blockadesOnBoardList) {
                hexChecked = _blockade.blockadeObj.GetComponent<Blockade>().myHex;
                foreach (int _hexR in mechataurSwipehexesR) {
                    if (_hexR == hexChecked) {
                        HitPrimal(hexChecked, currentAbility.e_damage, currentAbility.e_element, primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().myHex, true);
                    }
                }
            }
            primalsOnBoardList[listPointer].tokens[4] = 0;
        } //End MechataurSwipeR

        if (currentAbility.e_spellType.value == "MechataurBarrage") {
            // Moved(true) runs before any projectile is spawned.
            Moved(true);
            foreach (Transform child in mapRenderer.gridParent) {
                // Projectiles fall only on the four fixed hex ids 84, 87, 92 and 95. Each is
                // parented to transformOutOfBounds and placed 720 plus 0 to 199 units above its
                // hex, so their starting heights differ.
                if (child.GetComponent<hexScript>().hexId == 84 || child.GetComponent<hexScript>().hexId == 87 || child.GetComponent<hexScript>().hexId == 92 || child.GetComponent<hexScript>().hexId == 95) {
                    newProjectile = Instantiate(projectilePrefab, transformOutOfBounds);
                    newProjectile.GetComponent<Transform>().position = new Vector3(child.transform.position.x, child.transform.position.y + 720 + UnityEngine.Random.Range(0, 200), 1);
                    newProjectile.GetComponent<projectile>().Spawn(child, currentAbility.e_element, child.GetComponent<hexScript>().hexId, false, false, currentAbility.t_size, false);
                }
            }
            spellEndCondition1 = false;
        } //End MechataurBarrage

        // blockArray is walked in order, so counter equals the hex id, and every plain entry is a
        // candidate bush site. e_damage serves as the bush count: random entries are removed until
        // at most e_damage remain. With fewer plain hexes than that, all of them get a bush.
        if (currentAbility.e_spellType.value == "NatureBoss_SpawnBushes") {
            List<int> _bushesToSpawn = new List<int>();
            counter = 0;
            foreach (hexType _blockType in mapRenderer.blockArray) {
                switch (_blockType) {
                    case hexType.plain:
                        _bushesToSpawn.Add(counter);
                        break;
                    default:
                        break;
                }
                counter++;
            }
            while (_bushesToSpawn.Count > currentAbility.e_damage) {
                _bushesToSpawn.RemoveAt(UnityEngine.Random.Range(0, _bushesToSpawn.Count));
            }

            foreach (Transform child in mapRenderer.gridParent) {
                foreach (int _id in _bushesToSpawn) {
                    if (child.GetComponent<hexScript>().hexId == _id) {
                        // Each chosen hex gets a projectile, with true as the last Spawn argument,
                        // and then CreateBlockade with the map's biomName.
                        newProjectile = Instantiate(projectilePrefab, child.transform);
                        newProjectile.GetComponent<projectile>().Spawn(child, currentAbility.e_element, _id, true, false, currentAbility.t_size, true);
                        child.GetComponent<hexScript>().CreateBlockade(mapRenderer.biomName);
                    }
                }
            }
        } //End NatureBoss_SpawnBushes

        // Shields every non-boss team 1 primal and every blockade with separate rolls, applying
        // tokens to the primals only. Their hexes are collected so a projectile can be spawned on
        // each.
        if (currentAbility.e_spellType.value == "NatureBoss_MassShield") {
            List<int> _primalsToBuff = new List<int>();
            foreach (primalOnBoard _primal in primalsOnBoardList) {
                if (_primal.team == 1 && !_primal.boss) {
                    _primalsToBuff.Add(_primal.primalObj.GetComponent<MovePrimal>().myHex);
                    _primal.primalObj.GetComponent<MovePrimal>().ShieldMyself(UnityEngine.Random.Range(currentAbility.e_shield, currentAbility.e_shieldMax));
                    ApplyTokensToPrimal(_primal, currentAbility.tokens, false);
                }
            }
            foreach (blockadeOnBoard _blockadeFoundOnHex in blockadesOnBoardList) {
                _primalsToBuff.Add(_blockadeFoundOnHex.blockadeObj.GetComponent<Blockade>().myHex);
                _blockadeFoundOnHex.blockadeObj.GetComponent<Blockade>().ShieldMyself(UnityEngine.Random.Range(currentAbility.e_shield, currentAbility.e_shieldMax));
            }
            foreach (Transform child in mapRenderer.gridParent) {
                foreach (int _id in _primalsToBuff) {
                    if (child.GetComponent<hexScript>().hexId == _id) {
                        newProjectile = Instantiate(projectilePrefab, child.transform);
                        newProjectile.GetComponent<projectile>().Spawn(child, currentAbility.e_element, _id, true, false, currentAbility.t_size, true);
                    }
                }
            }
        } //End NatureBoss_MassShield

        // Every blockade acts as a spore carrier and gets a projectile. Then hexes adjacent to any
        // carrier, per mapRenderer.IsAdjacent, are marked in a 100-entry list indexed by hex id.
        if (currentAbility.e_spellType.value == "NatureBoss_SporeCarrier2") {
            List<int> _sporeCarriers = new List<int>();
            foreach (blockadeOnBoard _carrier in blockadesOnBoardList) {
                _sporeCarriers.Add(_carrier.blockadeObj.GetComponent<Blockade>().myHex);
            }
            foreach (Transform child in mapRenderer.gridParent) {
                foreach (int _id in _sporeCarriers) {
                    if (child.GetComponent<hexScript>().hexId == _id) {
                        newProjectile = Instantiate(projectilePrefab, child.transform);
                        newProjectile.GetComponent<projectile>().Spawn(child, currentAbility.e_element, _id, true, false, 0, true);
                    }
                }
            }

            List<bool> _affectedHexes = new List<bool>();
            for (int i = 0; i < 100; i++) {
                _affectedHexes.Add(false);
            }
            for (int i = 0; i < 100; i++) {
                foreach (int _id in _sporeCarriers) {
                    if (mapRenderer.IsAdjacent(i, _id)) {
                        _affectedHexes[i] = true;
                    }
                }
            }
            // Non-boss primals on a marked hex are hit for e_damage with 15 passed as the source
            // hex. Clearing the mark afterwards means a second unit on that hex, such as a
            // blockade in the next loop, is not hit again.
            foreach (primalOnBoard _primal in primalsOnBoardList) {
                if (!_primal.boss && _affectedHexes[_primal.primalObj.GetComponent<MovePrimal>().myHex] == true) {
                    HitPrimal(_primal.primalObj.GetComponent<MovePrimal>().myHex, currentAbility.e_damage, currentAbility.e_element, 15, true);
                    _affectedHexes[_primal.primalObj.GetComponent<MovePrimal>().myHex] = false;
                }
            }
            // Blockades on marked hexes are hit the same way, so a blockade next to another
            // carrier is hit too.
            foreach (blockadeOnBoard _primal in blockadesOnBoardList) {
                if (_affectedHexes[_primal.blockadeObj.GetComponent<Blockade>().myHex] == true) {
                    HitPrimal(_primal.blockadeObj.GetComponent<Blockade>().myHex, currentAbility.e_damage, currentAbility.e_element, 15, true);
                    _affectedHexes[_primal.blockadeObj.GetComponent<Blockade>().myHex] = false;
                }
            }
            // The caster's tokens[4] is reset, as in the other boss attacks.
            primalsOnBoardList[listPointer].tokens[4] = 0;
        } //End NatureBoss_SporeCarrier2

        if (currentAbility.e_spellType.value == "NatureBoss_Transfigure") {
            List<int> _blockadeLocations = new List<int>();
            foreach (blockadeOnBoard blockade in blockadesOnBoardList) {
                _blockadeLocations.Add(blockade.blockadeObj.GetComponent<Blockade>().myHex);
            }
            foreach (int _location in _blockadeLocations) {
                ChangeBlockadeToSpirit(_location);
            }
        } //End NatureBoss_Transfigure

        // Damage scales with the boss's party. hortensiusCounter counts non-boss team 1 primals,
        // and every team 0 primal is hit for that many points with 15 as the source hex. Example:
        // three such allies give 3 damage to each team 0 primal; with none, the hits carry 0.
        if (currentAbility.e_spellType.value == "NatureBoss_SporeCarrier") {
            hortensiusCounter = 0;
            foreach (primalOnBoard _partyMember in primalsOnBoardList) {
                if (!_partyMember.boss && _partyMember.team == 1) {
                    hortensiusCounter++;
                }
            }
            foreach (Transform child in mapRenderer.gridParent) {
                // This loop only spawns projectiles on team 0 hexes; the damage is dealt in the
                // separate loop that follows.
                foreach (primalOnBoard _hit in primalsOnBoardList) {
                    if(child.GetComponent<hexScript>().hexId == _hit.primalObj.GetComponent<MovePrimal>().myHex && _hit.team == 0) {
                        newProjectile = Instantiate(projectilePrefab, child.transform);
                        newProjectile.GetComponent<projectile>().Spawn(child, currentAbility.e_element, i, true, false, 0, true);
                    }
                }
            }
            foreach (primalOnBoard _hit in primalsOnBoardList) {
                if(_hit.team == 0) {
                    HitPrimal(_hit.primalObj.GetComponent<MovePrimal>().myHex, hortensiusCounter, currentAbility.e_element, 15, true);
                }                
            }
            primalsOnBoardList[listPointer].tokens[4] = 0;
        } //End NatureBoss_SporeCarrier

        // Reads the area chosen by an earlier InferiaTarget through GM.bossChosenAttack; values
        // other than 1 to 4 leave attackHexes empty, so nothing is hit. After every primal and
        // blockade on the area is hit, the caster's tokens[4] is reset. ClearZones then removes
        // the zones that InferiaTarget created.
        if (currentAbility.e_spellType.value == "InferiaSwipe") {
            attackHexes = new int[] { };
            if (GM.bossChosenAttack == 1) {
                attackHexes = GM.inferiaAttackHexes1;
            } else if (GM.bossChosenAttack == 2) {
                attackHexes = GM.inferiaAttackHexes2;
            } else if (GM.bossChosenAttack == 3) {
                attackHexes = GM.inferiaAttackHexes3;
            } else if (GM.bossChosenAttack == 4) {
                attackHexes = GM.inferiaAttackHexes4;
            }
            foreach (primalOnBoard _primal in primalsOnBoardList) {
                hexChecked = _primal.primalObj.GetComponent<MovePrimal>().myHex;
                foreach (int _hexE in attackHexes) {
                    if (_hexE == hexChecked) {
                        HitPrimal(hexChecked, currentAbility.e_damage, currentAbility.e_element, primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().myHex, true);
                    }
                }
            }
            foreach (blockadeOnBoard _blockade in blockadesOnBoardList) {
                hexChecked = _blockade.blockadeObj.GetComponent<Blockade>().myHex;
                foreach (int _hexE in attackHexes) {
                    if (_hexE == hexChecked) {
                        HitPrimal(hexChecked, currentAbility.e_damage, currentAbility.e_element, primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().myHex, true);
                    }
                }
            }
            primalsOnBoardList[listPointer].tokens[4] = 0;
            ClearZones();
        } //End InferiaSwipe

        // Chooses which area the next InferiaSwipe will strike and marks it with CreateZones. A
        // pool for each of areas 2, 3 and 4 is built up for every primal found on that area's
        // hexes.
        if (currentAbility.e_spellType.value == "InferiaTarget") {
            hpPool2 = 0;
            hpPool3 = 0;
            hpPool4 = 0;
            foreach (primalOnBoard _primal in primalsOnBoardList) {
                hexChecked = _primal.primalObj.GetComponent<MovePrimal>().myHex;
                foreach (int _hex2 in GM.inferiaAttackHexes2) {
                    if (_hex2 == hexChecked) {
                        hpPool2 += primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().currenthp;
                    }
                }
                foreach (int _hex3 in GM.inferiaAttackHexes3) {
                    if (_hex3 == hexChecked) {
                        hpPool3 += primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().currenthp;
                    }
                }
                foreach (int _hex4 in GM.inferiaAttackHexes4) {
                    if (_hex4 == hexChecked) {
                        hpPool4 += primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().currenthp;
                    }
                }
            }

            // Ties go to the higher area number: area 4 wins when its pool is at least both
            // others, then area 3 when it is at least area 2, else area 2. Example: pools 5, 8 and
            // 3 for areas 2, 3 and 4 choose 3, while 10, 10 and 10 choose 4.
            if (hpPool4 >= hpPool2 && hpPool4 >= hpPool3) {
                GM.bossChosenAttack = 4;
            } else if (hpPool3 >= hpPool2) {
                GM.bossChosenAttack = 3;
            } else {
                GM.bossChosenAttack = 2;
            }

            // firstSwipe forces area 1 on its first use and is then cleared. Later calls pick only
            // among areas 2, 3 and 4 here.
            if (firstSwipe) {
                GM.bossChosenAttack = 1;
                firstSwipe = false;
            }

            if (GM.bossChosenAttack == 1) {
                CreateZones(GM.inferiaAttackHexes1);
            } else if (GM.bossChosenAttack == 2) {
                CreateZones(GM.inferiaAttackHexes2);
            } else if (GM.bossChosenAttack == 3) {
                CreateZones(GM.inferiaAttackHexes3);
            } else if (GM.bossChosenAttack == 4) {
                CreateZones(GM.inferiaAttackHexes4);
            }
        } //End InferiaTarget

        // AbsSpawn passes e_damage straight to AbsSpawnExtension.
        if (currentAbility.e_spellType.value == "AbsSpawn") {
            AbsSpawnExtension(currentAbility.e_damage);
        } //End AbsSpawn

        // Every non-boss team 1 primal is hit for 999 from GM.absSpawnPoint and counted in
        // upgradesNumber, which then goes to AbsSpawnExtension. absOverload is overwritten for
        // each primal from a fixed name table as 1, 2 or else 3, so the last such primal in list
        // order decides its final value.
        if (currentAbility.e_spellType.value == "AbsUp") {
            upgradesNumber = 0;
            for(int i = 0; i<primalsOnBoardList.Count; i++) {
                if(primalsOnBoardList[i].team == 1 && !primalsOnBoardList[i].boss) {
                    if(primalsOnBoardList[i].primalName == "AU_Instabirepus" || primalsOnBoardList[i].primalName == "AQ_Carcinos") {
                        absOverload = 1;
                    } else if (primalsOnBoardList[i].primalName == "AAV_Brassinca" || primalsOnBoardList[i].primalName == "AAU_Regia" || primalsOnBoardList[i].primalName == "AAS_Biduu") {
                        absOverload = 2;
                    } else {
                        absOverload = 3;
                    }
                    upgradesNumber++;
                    HitPrimal(primalsOnBoardList[i].primalObj.GetComponent<MovePrimal>().myHex, 999, currentAbility.e_element, GM.absSpawnPoint, true);
                }                
            }
            AbsSpawnExtension(upgradesNumber);
        } //End Abs Up

        // The projectile count is the sum of player0Mana, whatever the caster's team. Candidates
        // are every blockArray index that is not bossOverride, not empty and not GM.absSpawnPoint,
        // pruned at random down to that count. With no team 0 mana, every candidate is removed and
        // no projectiles fall.
        if (currentAbility.e_spellType.value == "AbsBarrage") {
            absBarrageTargets = new List<int>();
            howManyProjectiles = player0Mana[0] + player0Mana[1] + player0Mana[2] + player0Mana[3] + player0Mana[4];
            List<int> _barrageHexes = new List<int>();
            counter = 0;
            foreach (hexType _blockType in mapRenderer.blockArray) {
                if(_blockType != hexType.bossOverride && _blockType != hexType.empty && counter != GM.absSpawnPoint) {
                    _barrageHexes.Add(counter);
                }
                counter++;
            }
            while (_barrageHexes.Count > howManyProjectiles) {
                _barrageHexes.RemoveAt(UnityEngine.Random.Range(0, _barrageHexes.Count));
            }

            foreach (Transform child in mapRenderer.gridParent) {
                foreach (int _id in _barrageHexes) {
                    if (child.GetComponent<hexScript>().hexId == _id) {
                        newProjectile = Instantiate(projectilePrefab, transformOutOfBounds);
                        newProjectile.GetComponent<Transform>().position = new Vector3(child.transform.position.x, child.transform.position.y + 720 + UnityEngine.Random.Range(0,200), 1);
                        newProjectile.GetComponent<projectile>().Spawn(child, currentAbility.e_element, child.GetComponent<hexScript>().hexId, false, false, currentAbility.t_size, false);
                    }
                }
            }
            // Zones cover each barrage hex and every hex at distance below 2 from it, checked over
            // all gridSize * gridSize ids. A hex near several barrage hexes is added once per
            // barrage hex, so Distinct removes the duplicates before the list is copied into the
            // array CreateZones takes.
            for (int i = 0; i < mapRenderer.gridSize * mapRenderer.gridSize; i++) {
                foreach (int _barrageHex in _barrageHexes) {
                    if (mapRenderer.CalculateDistanceFromOrigin(i, _barrageHex) < 2) {
                        absBarrageTargets.Add(i);
                    }
                }
            }
            absBarrageTargets = absBarrageTargets.Distinct().ToList();
            int[] targets = new int[absBarrageTargets.Count];
            string _string = "";
            counter = 0;
            foreach (int _target in absBarrageTargets) {
                targets[counter] = _target;
                _string = _string + _target.ToString() + " ";
                counter++;
            }
            CreateZones(targets);
            // The barrage's outcome is left to its projectiles, so the flag is cleared as in the
            // other projectile spells.
            spellEndCondition1 = false;
        } //End Abs Barrage

        // Sacrifices only the first non-boss team 1 primal in list order, because break stops the
        // outer loop after it. That primal gets a projectile on its hex and is hit for 999 from
        // GM.absSpawnPoint. Team 0 then gains ten points of random colours, with one crystal and
        // one pulse per point. If no such primal exists, nothing happens.
        if (currentAbility.e_spellType.value == "AbsSacrifice") {
            foreach (primalOnBoard _primal in primalsOnBoardList) {
                if(_primal.team == 1 && !_primal.boss) {
                    foreach (Transform child in mapRenderer.gridParent) {
                        if(child.GetComponent<hexScript>().hexId == _primal.primalObj.GetComponent<MovePrimal>().myHex) {
                            newProjectile = Instantiate(projectilePrefab, child.transform);
                            newProjectile.GetComponent<projectile>().Spawn(child, currentAbility.e_element, i, true, false, 0, true);
                        }
                    }
                    HitPrimal(_primal.primalObj.GetComponent<MovePrimal>().myHex, 999, currentAbility.e_element, GM.absSpawnPoint, true);
                    i = 0;
                    while(i < 10) {
                        // Random.Range(0, 5) on ints yields colours 0 to 4, so the ten points can
                        // land in any mix across the five slots of player0Mana.
                        randomManaColor = UnityEngine.Random.Range(0, 5);
                        crystalSpawner.SpawnCrystals(_primal.primalObj.transform, randomManaColor, -1, 0);
                        player0Mana[randomManaColor]++;
                        StartCoroutine(Pulse(randomManaColor, true));
                        i++;
                    }
                    UpdateManaWheel();
                    AudioManager.instance.PlaySound("shine_1");
                    break;
                }
            }
        } //End Abs Sacrifice

        // Every hex in GM.catusShuffleHexes has its highground state changed using the map's
        // biomName. Random.Range(0, 3) yields 0, 1 or 2, so about one hex in three also gets a
        // projectile; the roll does not affect the change itself.
        if (currentAbility.e_spellType.value == "CatusShuffle") {
            foreach (Transform child in mapRenderer.gridParent) {
                if (GM.catusShuffleHexes.Contains(child.GetComponent<hexScript>().hexId)) {
                    if(UnityEngine.Random.Range(0, 3) == 1) {
                        newProjectile = Instantiate(projectilePrefab, child.transform);
                        newProjectile.GetComponent<projectile>().Spawn(child, currentAbility.e_element, i, true, false, currentAbility.t_size, true);
                    }
                    child.GetComponent<hexScript>().ChangeHighground(mapRenderer.biomName);
                }
            }
        } //End CatusShuffle

        // Every team 1 boss gets a fresh shield roll and the ability's tokens.
        if (currentAbility.e_spellType.value == "CatusBuff") {
            foreach (primalOnBoard _primal in primalsOnBoardList) {
                if(_primal.boss && _primal.team == 1) {
                    _primal.primalObj.GetComponent<MovePrimal>().ShieldMyself(UnityEngine.Random.Range(currentAbility.e_shield, currentAbility.e_shieldMax));
                    ApplyTokensToPrimal(_primal, currentAbility.tokens, false);
                }
            }
        } // End CatusBuff

        // Non-boss primals of any team standing on GM.catusWindHexes are hit for e_damage, with 9
        // passed as the source, and then receive tokens.
        if (currentAbility.e_spellType.value == "CatusWind") {
            foreach (primalOnBoard _primal in primalsOnBoardList) {
                if(!_primal.boss && GM.catusWindHexes.Contains(_primal.primalObj.GetComponent<MovePrimal>().myHex)) {
                    HitPrimal(_primal.primalObj.GetComponent<MovePrimal>().myHex, currentAbility.e_damage, currentAbility.e_element, 9, true);
                    ApplyTokensToPrimal(_primal, currentAbility.tokens, false);
                }
            }
        } // End CatusWind

        if (currentAbility.e_spellType.value == "CatusMeteor") {
            // When any primal holds tokens[1], the meteor may only strike non-boss primals that
            // hold it; otherwise every non-boss primal is a candidate. The presence check itself
            // also looks at bosses.
            tauntTokensPresent = false;
            foreach (primalOnBoard _primal in primalsOnBoardList) {
                if(_primal.tokens[1] > 0) {
                    tauntTokensPresent = true;
                    break;
                }
            }

            List<int> _primalStomped = new List<int>();
            foreach (primalOnBoard _primal in primalsOnBoardList) {
                if (!_primal.boss) {
                    if (!tauntTokensPresent || _primal.tokens[1] > 0) {
                        _primalStomped.Add(_primal.primalObj.GetComponent<MovePrimal>().myHex);
                    }
                }
            }
            // One candidate hex is drawn at random. A projectile is parented to
            // transformOutOfBounds and placed 720 plus 0 to 199 units above it, with the
            // meteor_fly sound played as it spawns.
            int target = _primalStomped[UnityEngine.Random.Range(0, _primalStomped.Count)];
            foreach (Transform child in mapRenderer.gridParent) {
                if (child.GetComponent<hexScript>().hexId == target) {
                    AudioManager.instance.PlaySound("meteor_fly");
                    newProjectile = Instantiate(projectilePrefab, transformOutOfBounds);
                    newProjectile.GetComponent<Transform>().position = new Vector3(child.transform.position.x, child.transform.position.y + 720 + UnityEngine.Random.Range(0, 200), 1);
                    newProjectile.GetComponent<projectile>().Spawn(child, currentAbility.e_element, child.GetComponent<hexScript>().hexId, false, false, currentAbility.t_size, false);
                }
            }
            
            // The zones are the target hex and every hex at distance below 2 from it.
            catusBarrageTargets = new List<int>();
            for (int i = 0; i < mapRenderer.gridSize * mapRenderer.gridSize; i++) {
                if (mapRenderer.CalculateDistanceFromOrigin(i, target) < 2) {
                    catusBarrageTargets.Add(i);
                }
            }
            catusBarrageTargets.Distinct().ToList();
            int[] targets = new int[catusBarrageTargets.Count];
            counter = 0;
            foreach (int _target in catusBarrageTargets) {
                targets[counter] = _target;
                counter++;
            }
            CreateZones(targets);
            // Cleared so that the meteor's projectile carries the rest of the effect.
            spellEndCondition1 = false;
        } //End CatusMeteor

        if (currentAbility.e_spellType.value == "MaestitiaFreeze") {
            List<int> _hexesToFreeze = new List<int>();
            counter = 0;
            // Candidates are the blockArray indices whose type is plain, primal or block; other
            // kinds, such as highground and primal_h, are never frozen.
            foreach (hexType _blockType in mapRenderer.blockArray) {
                switch (_blockType) {
                    case hexType.plain:
                        _hexesToFreeze.Add(counter);
                        break;
                    case hexType.primal:
                        _hexesToFreeze.Add(counter);
                        break;
                    case hexType.block:
                        _hexesToFreeze.Add(counter);
                        break;
                    default:
                        break;
                }
                counter++;
            }
            // The spawn hex is removed by its hex id, so it is never frozen. Nothing is removed
            // if the spawn hex was not plain, primal or block.
            _hexesToFreeze.Remove(GM.maestitiaSpawnPoint);
            // e_damage is the number of hexes to freeze: random candidates are dropped until at
            // most that many remain. Each remaining hex gets a projectile and ChangeToIce(true).
            while (_hexesToFreeze.Count > currentAbility.e_damage) {
                _hexesToFreeze.RemoveAt(UnityEngine.Random.Range(0, _hexesToFreeze.Count));
            }
            
            foreach (Transform child in mapRenderer.gridParent) {
                foreach (int _id in _hexesToFreeze) {
                    if (child.GetComponent<hexScript>().hexId == _id) {
                        newProjectile = Instantiate(projectilePrefab, child.transform);
                        newProjectile.GetComponent<projectile>().Spawn(child, currentAbility.e_element, _id, true, false, currentAbility.t_size, true);
                        child.GetComponent<hexScript>().ChangeToIce(true);
                    }
                }
            }
        } // End MaestitiaFreeze

        if (currentAbility.e_spellType.value == "MaestitiaShield") {
            // hortensiusCounter starts at 1 and adds one per non-boss team 1 primal, so the boss
            // shield is the roll times that party count plus one. Example: two allies and a roll
            // of 5 give 5 * 3 = 15.
            hortensiusCounter = 1;
            foreach (primalOnBoard _partyMember in primalsOnBoardList) {
                if (!_partyMember.boss && _partyMember.team == 1) {
                    hortensiusCounter++;
                }
            }
            bossOnBoard.primalObj.GetComponent<MovePrimal>().ShieldMyself(UnityEngine.Random.Range(currentAbility.e_shield, currentAbility.e_shieldMax) * hortensiusCounter);
        } // End MaestitiaShield

        // Works like InferiaSwipe but covers areas 1 to 3 from GM.bossChosenAttack; any other
        // value leaves attackHexes empty and nothing is hit.
        if (currentAbility.e_spellType.value == "MaestitiaBreath") {
            attackHexes = new int[] { };
            if (GM.bossChosenAttack == 1) {
                attackHexes = GM.maestitiaAttackHexes1;
            } else if (GM.bossChosenAttack == 2) {
                attackHexes = GM.maestitiaAttackHexes2;
            } else if (GM.bossChosenAttack == 3) {
                attackHexes = GM.maestitiaAttackHexes3;
            }
            foreach (primalOnBoard _primal in primalsOnBoardList) {
                hexChecked = _primal.primalObj.GetComponent<MovePrimal>().myHex;
                foreach (int _hexE in attackHexes) {
                    if (_hexE == hexChecked) {
                        HitPrimal(hexChecked, currentAbility.e_damage, currentAbility.e_element, primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().myHex, true);
                    }
                }
            }
            foreach (blockadeOnBoard _blockade in blockadesOnBoardList) {
                hexChecked = _blockade.blockadeObj.GetComponent<Blockade>().myHex;
                foreach (int _hexE in attackHexes) {
                    if (_hexE == hexChecked) {
                        HitPrimal(hexChecked, currentAbility.e_damage, currentAbility.e_element, primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().myHex, true);
                    }
                }
            }
            primalsOnBoardList[listPointer].tokens[4] = 0;
            // After the hits and the tokens[4] reset, every attack hex that is ice and of type
            // Plain is defrosted and spawns an AJ_IceSpirit for team 1. Spawning after the damage
            // loops keeps the new spirits out of this breath's hits. Hexes typed Taken or Block
            // fail the Plain test.
            foreach (Transform child in mapRenderer.gridParent) {
                if (attackHexes.Contains(child.GetComponent<hexScript>().hexId) && child.GetComponent<hexScript>().isIce && child.GetComponent<hexScript>().type == "Plain") {
                    child.GetComponent<hexScript>().Defrost("ice");
                    SpawnNewPrimal("AJ_IceSpirit", 1, child.GetComponent<hexScript>().hexId);
                }
            }
        } // End Maestitia's Breath

        // Every ice hex that holds a team 0 primal or a blockade is defrosted, gets a projectile,
        // and is hit for e_damage from the caster's hex. A hex with both a team 0 primal and a
        // blockade goes through this twice. Ice under team 1 primals is left alone.
        if (currentAbility.e_spellType.value == "MaestitiaBlast") {
            foreach (Transform child in mapRenderer.gridParent) {
                if (child.GetComponent<hexScript>().isIce) {
                    foreach (primalOnBoard _primal in primalsOnBoardList) {
                        if(_primal.team == 0 && _primal.primalObj.GetComponent<MovePrimal>().myHex == child.GetComponent<hexScript>().hexId) {
                            child.GetComponent<hexScript>().Defrost("ice");
                            newProjectile = Instantiate(projectilePrefab, child.transform);
                            newProjectile.GetComponent<projectile>().Spawn(child, currentAbility.e_element, i, true, false, currentAbility.t_size, true);
                            HitPrimal(child.GetComponent<hexScript>().hexId, currentAbility.e_damage, currentAbility.e_element, primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().myHex, true);
                        }
                    }
                    foreach (blockadeOnBoard _blockade in blockadesOnBoardList) {
                        if (_blockade.blockadeObj.GetComponent<Blockade>().myHex == child.GetComponent<hexScript>().hexId) {
                            child.GetComponent<hexScript>().Defrost("ice");
                            newProjectile = Instantiate(projectilePrefab, child.transform);
                            newProjectile.GetComponent<projectile>().Spawn(child, currentAbility.e_element, i, true, false, currentAbility.t_size, true);
                            HitPrimal(child.GetComponent<hexScript>().hexId, currentAbility.e_damage, currentAbility.e_element, primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().myHex, true);
                        }
                    }
                }
            }
        }// End MaestitiaBlast

        // Runs after whichever branch acted, the projectile ones included, so the bar order and
        // the token display reflect the new state.
        barScr.CreateBarOrder();
        ShowTokens();
    }
}
