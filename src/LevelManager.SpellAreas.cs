/*
 * Resolves what the active ability does to the board once a target hex is chosen, and also
 * provides helpers to spawn summoned primals, push a primal, end a spell and highlight reachable
 * hexes. BombardmentResult turns the spell shape (Line, Ring, Bombardment or a fixed boss barrage
 * list) into a deduplicated list of target hex ids, reshaping hexes along the way. It then damages
 * or shields the boss, primals and blockades on those hexes, settles mana, defrosting and
 * end-of-action flags, and may hand control to SpellEnd. State is shared through fields:
 * currentAbility, listPointer (the acting primal's index in primalsOnBoardList), hexChildren,
 * counter, hitBossAlready, and the finX/finY direction that CalculateDir writes. ShowDistance
 * fills availableHexes and availableHexesMov as parallel lists, using the breadth-first
 * ComputeReachableHexes for walking abilities.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class LevelManager : MonoBehaviour
{
  /// <summary>
  /// Picks up to `damage` random plain hexes and puts a projectile plus one summoned primal on
  /// each, choosing the primal pool by absOverload. It then resets absOverload to 0 and reorders
  /// primalsOnBoardList.
  /// </summary>
  void AbsSpawnExtension(int damage)
  {
    List<int> spawnEvents = new List<int>();

    // counter serves as the hex id here: a hex's position in blockArray is the id later compared
    // with hexScript.hexId.
    counter = 0;
    foreach (hexType a in mapRenderer.blockArray)
    {
      if (a == hexType.plain)
        spawnEvents.Add(counter);
      counter++;
    }

    // Random removals continue until exactly `damage` ids remain. Example: 7 plain hexes and
    // damage 3 give four removals. With fewer plain hexes than damage, all of them are kept; with
    // damage 0 or less, the list is emptied.
    while (spawnEvents.Count > damage)
      spawnEvents.RemoveAt(UnityEngine.Random.Range(0, spawnEvents.Count));

    // Scanning every grid transform against every chosen id means each chosen id that has a
    // matching hex transform gets exactly one spawn.
    foreach (Transform a in mapRenderer.gridParent)
    {
      foreach (int b in spawnEvents)
      {
        if (a.GetComponent<hexScript>().hexId == b)
        {
          newProjectile = Instantiate(projectilePrefab, a);
          newProjectile.GetComponent<projectile>().Spawn(a, currentAbility.e_element, b, true, false, currentAbility.t_size, true);

          // Random.Range with int arguments excludes the maximum. So absOverload 0 gives a 50/50
          // pick from two names, 1 gives a one-in-three pick from three names, and any other value
          // gives a 50/50 pick from a different two.
          if (absOverload == 0)
          {
            if (UnityEngine.Random.Range(0, 2) == 0)
              SpawnNewPrimal("AU_Instabirepus", 1, b);
            else
              SpawnNewPrimal("AQ_Carcinos", 1, b);
          }
          else if (absOverload == 1)
          {
            rnd = UnityEngine.Random.Range(0, 3);

            if (rnd == 0)
              SpawnNewPrimal("AAV_Brassinca", 1, b);
            if (rnd == 1)
              SpawnNewPrimal("AAU_Regia", 1, b);
            if (rnd == 2)
              SpawnNewPrimal("AAS_Biduu", 1, b);
          }
          else
          {
            rnd = UnityEngine.Random.Range(0, 2);

            if (rnd == 0)
              SpawnNewPrimal("AAD_Dracusa", 1, b);
            if (rnd == 1)
              SpawnNewPrimal("AAAX_Magurana", 1, b);
          }

          // Follow is called once per spawn when camera movement is enabled in the saved key data.
          if (GM.key_Data.cameraMovement)
            cameraMov.Follow(a.transform, hitZoom, hitLerpSpeed);
        }
      }
    }
    absOverload = 0;

    // The comparison orders by primalNumber ascending; the Reverse that follows leaves the list in
    // descending primalNumber order.
    primalsOnBoardList.Sort((x, y) =>
    {
      int primalNumberComparison = x.primalNumber.CompareTo(y.primalNumber);
      if (primalNumberComparison != 0) return primalNumberComparison;

      return x.primalNumber.CompareTo(y.primalNumber);
    });

    primalsOnBoardList.Reverse();
  }

  public void BombardmentResult(int id)
  {
    // These per-call flags decide the end-of-action branch at the bottom. shieldStacker starts at
    // 1 so the bush interactions can count blockades on top of a base of one.
    hitAtLeastOne = false;
    destroyedAtLeastOneHex = false;
    shieldStacker = 1;

    // Counts team 1 non-boss hits whose ability carries -1 in tokens[2]; three or more unlock the
    // achievement at the end.
    int damageCounter = 0;
    hexChildren.Clear();

    // Line walks outward from the target hex. CalculateDir from the caster's hex to id gives the
    // line's direction in finX/finY, which is kept as the reference that later hexes must match.
    if (currentAbility.e_spellType.value == "Line")
    {
      CalculateDir(primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().myHex, id);

      refrenceX = finX;
      refrenceY = finY;
      lastCheckedId = id;
      idAdded = false;

      // Pass i admits hexes within distance i of the target. A hex joins the line only when the
      // direction from the last hex added equals the reference, and it then becomes lastCheckedId.
      // Example: with t_size 3, each pass can extend the line by one more hex. A hex may be
      // processed on more than one pass, and the dedup after the shape branches removes repeats.
      for (i = 1; i <= currentAbility.t_size; i++)
      {

        foreach (Transform child in mapRenderer.gridParent)
        {
          // idAdded makes sure the target hex itself is handled only on the first pass.
          if (child.GetComponent<hexScript>().hexId == id && !idAdded)
          {
            idAdded = true;
            // Occupied, blockade and boss hexes are never reshaped (bush interactions still reach
            // blockades); they fall through to the transfigure check or are added as plain targets.
            if (currentAbility.e_hexInteraction != "none" && child.GetComponent<hexScript>().type != "Taken" && (child.GetComponent<hexScript>().type != "Block" || currentAbility.e_hexInteraction == "bushToShield" || currentAbility.e_hexInteraction == "bushToMana") && child.GetComponent<hexScript>().type != "bossOverride")
            {
              // A reshaping interaction consumes the hex instead of targeting it. Only
              // interactions not named in this chain (for example "overload" or "transfigureIce")
              // add the target to hexChildren.
              if (currentAbility.e_hexInteraction == "destroy")
              {
                child.GetComponent<hexScript>().DestroyHex();
                destroyedAtLeastOneHex = true;
              }
              else if (currentAbility.e_hexInteraction == "create")
              {
                child.GetComponent<hexScript>().CreateHex(mapRenderer.biomName);
              }
              else if (currentAbility.e_hexInteraction == "spawnBlockade")
              {
                child.GetComponent<hexScript>().CreateBlockade(mapRenderer.biomName);
              }
              else if (currentAbility.e_hexInteraction == "bushToShield" || currentAbility.e_hexInteraction == "bushToMana")
              {
                // Each blockade plucked raises the stacker by one. Later it scales the caster's
                // shield ("bushToShield") or becomes the mana gain ("bushToMana").
                if (child.GetComponent<hexScript>().type == "Block")
                  shieldStacker++;
                child.GetComponent<hexScript>().PluckBush();
              }
              else if (currentAbility.e_hexInteraction == "changeHighground")
              {
                child.GetComponent<hexScript>().ChangeHighground(mapRenderer.biomName);
              }
              else if (currentAbility.e_hexInteraction == "changeToIce")
              {
                child.GetComponent<hexScript>().ChangeToIce(false);
              }
              else
              {
                hexChildren.Add(child.GetComponent<hexScript>().hexId);
              }
            }
            else if (currentAbility.e_hexInteraction == "transfigure" && child.GetComponent<hexScript>().type == "Block")
              ChangeBlockadeToSpirit(child.GetComponent<hexScript>().hexId);
            else
              hexChildren.Add(id);
          }
          else if (mapRenderer.CalculateDistanceFromOrigin(id, child.GetComponent<hexScript>().hexId) <= i)
          {
            CalculateDir(lastCheckedId, child.GetComponent<hexScript>().hexId);
            if (finX == refrenceX && finY == refrenceY)
            {
              refrenceX = finX;
              refrenceY = finY;
              lastCheckedId = child.GetComponent<hexScript>().hexId;
              // lastCheckedId has already moved to this hex, so the line keeps extending whether
              // or not the hex is reshaped, skipped or targeted.
              if (currentAbility.e_hexInteraction != "none" && child.GetComponent<hexScript>().type != "Taken" && (child.GetComponent<hexScript>().type != "Block" || currentAbility.e_hexInteraction == "bushToShield" || currentAbility.e_hexInteraction == "bushToMana"))
              {
                if (currentAbility.e_hexInteraction == "destroy")
                {
                  child.GetComponent<hexScript>().DestroyHex();
                  destroyedAtLeastOneHex = true;
                }
                else if (currentAbility.e_hexInteraction == "create" && child.GetComponent<hexScript>().type == "Empty")
                {
                  child.GetComponent<hexScript>().CreateHex(mapRenderer.biomName);
                }
                else if (currentAbility.e_hexInteraction == "spawnBlockade")
                {
                  child.GetComponent<hexScript>().CreateBlockade(mapRenderer.biomName);
                }
                else if (currentAbility.e_hexInteraction == "bushToShield" || currentAbility.e_hexInteraction == "bushToMana")
                {
                  if (child.GetComponent<hexScript>().type == "Block")
                    shieldStacker++;
                  child.GetComponent<hexScript>().PluckBush();
                }
                else if (currentAbility.e_hexInteraction == "changeHighground")
                {
                  child.GetComponent<hexScript>().ChangeHighground(mapRenderer.biomName);
                }
                else if (currentAbility.e_hexInteraction == "changeToIce")
                {
                  child.GetComponent<hexScript>().ChangeToIce(false);
                }
                else if (currentAbility.e_hexInteraction == "skipBombardment")
                {

                }
                else
                {
                  hexChildren.Add(child.GetComponent<hexScript>().hexId);
                }
              }
              else if (currentAbility.e_hexInteraction == "transfigure" && child.GetComponent<hexScript>().type == "Block")
                ChangeBlockadeToSpirit(child.GetComponent<hexScript>().hexId);
              else if (currentAbility.t_type.value == "FromIce")
              {
                if (child.GetComponent<hexScript>().isIce)
                  hexChildren.Add(child.GetComponent<hexScript>().hexId);
              }
              else
                hexChildren.Add(child.GetComponent<hexScript>().hexId);
            }
          }
        }
      }
    }
    // Ring covers every hex within t_size of the target except the target itself. Each interaction
    // check here is independent, and among the interactions only "overload" adds targets, so a
    // reshaping ring damages nothing.
    if (currentAbility.e_spellType.value == "Ring")
    {
      foreach (Transform child in mapRenderer.gridParent)
      {
        if (mapRenderer.CalculateDistanceFromOrigin(id, child.GetComponent<hexScript>().hexId) <= currentAbility.t_size && child.GetComponent<hexScript>().hexId != id)
        {
          if (currentAbility.e_hexInteraction != "none")
          {
            // Destroy leaves "Taken", "Block" and "bossOverride" hexes alone. "create" needs an
            // "Empty" hex, while blockade spawning, plucking, highground and ice changes apply
            // regardless of type.
            if (currentAbility.e_hexInteraction == "destroy" && child.GetComponent<hexScript>().type != "Taken" && child.GetComponent<hexScript>().type != "Block" && child.GetComponent<hexScript>().type != "bossOverride")
            {
              if (currentAbility.e_hexInteraction == "destroy")
              {
                child.GetComponent<hexScript>().DestroyHex();
                destroyedAtLeastOneHex = true;
              }
            }
            if (currentAbility.e_hexInteraction == "create" && child.GetComponent<hexScript>().type == "Empty")
            {
              child.GetComponent<hexScript>().CreateHex(mapRenderer.biomName);
            }
            if (currentAbility.e_hexInteraction == "spawnBlockade")
            {
              child.GetComponent<hexScript>().CreateBlockade(mapRenderer.biomName);
            }
            else if (currentAbility.e_hexInteraction == "bushToShield" || currentAbility.e_hexInteraction == "bushToMana")
            {
              if (child.GetComponent<hexScript>().type == "Block")
                shieldStacker++;
              child.GetComponent<hexScript>().PluckBush();
            }
            if (currentAbility.e_hexInteraction == "changeHighground")
            {
              child.GetComponent<hexScript>().ChangeHighground(mapRenderer.biomName);
            }
            if (currentAbility.e_hexInteraction == "changeToIce")
            {
              child.GetComponent<hexScript>().ChangeToIce(false);
            }
            if (currentAbility.e_hexInteraction == "transfigure" && child.GetComponent<hexScript>().type == "Block")
              ChangeBlockadeToSpirit(child.GetComponent<hexScript>().hexId);
            if (currentAbility.e_hexInteraction == "overload")
            {
              hexChildren.Add(child.GetComponent<hexScript>().hexId);
            }
          }
          else if (currentAbility.t_type.value == "FromIce")
          {
            if (child.GetComponent<hexScript>().isIce)
              hexChildren.Add(child.GetComponent<hexScript>().hexId);
          }
          else
            hexChildren.Add(child.GetComponent<hexScript>().hexId);
        }
      }
    }
    // Bombardment is the Ring logic with the centre hex included; for example, t_size 1 covers the
    // target and every hex at distance 1. It also handles "transfigureIce", which converts
    // unoccupied, non-blockade ice hexes and also targets them.
    if (currentAbility.e_spellType.value == "Bombardment")
    {
      foreach (Transform child in mapRenderer.gridParent)
      {
        if (mapRenderer.CalculateDistanceFromOrigin(id, child.GetComponent<hexScript>().hexId) <= currentAbility.t_size)
        {
          if (currentAbility.e_hexInteraction != "none")
          {
            if (currentAbility.e_hexInteraction == "destroy" && child.GetComponent<hexScript>().type != "Taken" && child.GetComponent<hexScript>().type != "Block" && child.GetComponent<hexScript>().type != "bossOverride")
            {
              if (currentAbility.e_hexInteraction == "destroy")
              {
                child.GetComponent<hexScript>().DestroyHex();
                destroyedAtLeastOneHex = true;
              }
            }
            if (currentAbility.e_hexInteraction == "create" && child.GetComponent<hexScript>().type == "Empty")
            {
              child.GetComponent<hexScript>().CreateHex(mapRenderer.biomName);
            }
            if (currentAbility.e_hexInteraction == "spawnBlockade")
            {
              child.GetComponent<hexScript>().CreateBlockade(mapRenderer.biomName);
            }
            else if (currentAbility.e_hexInteraction == "bushToShield" || currentAbility.e_hexInteraction == "bushToMana")
            {
              if (child.GetComponent<hexScript>().type == "Block")
                shieldStacker++;
              child.GetComponent<hexScript>().PluckBush();
            }
            if (currentAbility.e_hexInteraction == "changeHighground")
            {
              child.GetComponent<hexScript>().ChangeHighground(mapRenderer.biomName);
            }
            if (currentAbility.e_hexInteraction == "changeToIce")
            {
              child.GetComponent<hexScript>().ChangeToIce(false);
            }
            if (currentAbility.e_hexInteraction == "transfigure" && child.GetComponent<hexScript>().type == "Block")
              ChangeBlockadeToSpirit(child.GetComponent<hexScript>().hexId);
            if (currentAbility.e_hexInteraction == "transfigureIce" && child.GetComponent<hexScript>().isIce && child.GetComponent<hexScript>().type != "Taken" && child.GetComponent<hexScript>().type != "Block")
            {
              ChangeIceToSpirit(child.GetComponent<hexScript>().hexId);
              hexChildren.Add(child.GetComponent<hexScript>().hexId);
            }
            if (currentAbility.e_hexInteraction == "overload")
            {
              hexChildren.Add(child.GetComponent<hexScript>().hexId);
            }
          }
          else if (currentAbility.t_type.value == "FromIce")
          {
            if (child.GetComponent<hexScript>().isIce)
              hexChildren.Add(child.GetComponent<hexScript>().hexId);
          }
          else
            hexChildren.Add(child.GetComponent<hexScript>().hexId);

        }
      }
    }
    // The boss barrages use fixed target lists, used only while hitBossAlready is false. Setting
    // the flag makes any repeat call in that state resolve with no targets.
    if (currentAbility.e_spellType.value == "MechataurBarrage")
    {
      if (!hitBossAlready)
      {
        hexChildren = new List<int> { 73, 74, 76, 77, 82, 83, 84, 85, 86, 87, 88, 91, 92, 93, 94, 95, 96, 97 };
        hitBossAlready = true;
      }
      else
      {
        hexChildren = new List<int> { };
      }
    }
    if (currentAbility.e_spellType.value == "AbsBarrage")
    {
      if (!hitBossAlready)
      {
        // hexChildren briefly refers to absBarrageTargets itself. The dedup below assigns a fresh
        // list, so the later Clear calls on hexChildren leave the stored target list intact.
        hexChildren = absBarrageTargets;
        hitBossAlready = true;
        ClearZones();
      }
      else
      {
        hexChildren = new List<int> { };
      }
    }
    if (currentAbility.e_spellType.value == "CatusMeteor")
    {
      if (!hitBossAlready)
      {
        hexChildren = catusBarrageTargets;
        hitBossAlready = true;
        ClearZones();
      }
      else
      {
        hexChildren = new List<int> { };
      }
    }
    // Removes duplicate ids, which Line can produce across passes. The order of the rebuilt list
    // is whatever the HashSet enumerates.
    hexChildren = new HashSet<int>(hexChildren).ToList();
    // Filled with hexes whose occupants were hit by a FromIce ability; they are defrosted after
    // all hits are resolved.
    defrostTiles = new List<int>();

    foreach (int i in hexChildren)
    {
      // Each boss-on-field block checks whether the target hex is one of that boss's overridden
      // hexes. A damaging ability cast by team 0 hits the boss there; otherwise a shielding
      // ability shields the boss and applies tokens. Once hitBossAlready is true, later matches do
      // nothing, and break exits only the inner hex loop.
      if (GM.mechataurOnField)
      {
        foreach (int j in GM.mechataurOverrodeHexes)
        {
          if (j == i)
          {
            if (currentAbility.e_damage > 0 && primalsOnBoardList[listPointer].team == 0 && !hitBossAlready)
            {
              HitPrimal(i, currentAbility.e_damage, currentAbility.e_element, id, true);
              hitAtLeastOne = true;
              hitBossAlready = true;
              break;
            }
            else
            {
              if (currentAbility.e_shield > 0 && !hitBossAlready)
              {
                hitBossAlready = true;
                bossOnBoard.primalObj.GetComponent<MovePrimal>().ShieldMyself(UnityEngine.Random.Range(currentAbility.e_shield, currentAbility.e_shieldMax));
                ApplyTokensToPrimal(bossOnBoard, currentAbility.tokens, false);
                break;
              }
            }
          }
        }
      }
      if (GM.hortensiusOnField)
      {
        foreach (int j in GM.hortensiusOverrodeHexes)
        {
          if (j == i)
          {
            if (currentAbility.e_damage > 0 && primalsOnBoardList[listPointer].team == 0 && !hitBossAlready)
            {
              HitPrimal(i, currentAbility.e_damage, currentAbility.e_element, id, true);
              hitAtLeastOne = true;
              hitBossAlready = true;
              break;
            }
            else
            {
              if (currentAbility.e_shield > 0 && !hitBossAlready)
              {
                hitBossAlready = true;
                bossOnBoard.primalObj.GetComponent<MovePrimal>().ShieldMyself(UnityEngine.Random.Range(currentAbility.e_shield, currentAbility.e_shieldMax));
                ApplyTokensToPrimal(bossOnBoard, currentAbility.tokens, false);
                break;
              }
            }
          }
        }
      }
      if (GM.inferiaOnField)
      {
        foreach (int j in GM.inferiaOverrodeHexes)
        {
          if (j == i)
          {
            if (currentAbility.e_damage > 0 && primalsOnBoardList[listPointer].team == 0 && !hitBossAlready)
            {
              HitPrimal(i, currentAbility.e_damage, currentAbility.e_element, id, true);
              hitAtLeastOne = true;
              hitBossAlready = true;
              break;
            }
            else
            {
              if (currentAbility.e_shield > 0 && !hitBossAlready)
              {
                hitBossAlready = true;
                bossOnBoard.primalObj.GetComponent<MovePrimal>().ShieldMyself(UnityEngine.Random.Range(currentAbility.e_shield, currentAbility.e_shieldMax));
                ApplyTokensToPrimal(bossOnBoard, currentAbility.tokens, false);
                break;
              }
            }
          }
        }
      }
      if (GM.absOnField)
      {
        foreach (int j in GM.absOverrodeHexes)
        {
          if (j == i)
          {
            if (currentAbility.e_damage > 0 && primalsOnBoardList[listPointer].team == 0 && !hitBossAlready)
            {
              HitPrimal(i, currentAbility.e_damage, currentAbility.e_element, id, true);
              hitAtLeastOne = true;
              hitBossAlready = true;
              break;
            }
            else
            {
              if (currentAbility.e_shield > 0 && !hitBossAlready)
              {
                hitBossAlready = true;
                bossOnBoard.primalObj.GetComponent<MovePrimal>().ShieldMyself(UnityEngine.Random.Range(currentAbility.e_shield, currentAbility.e_shieldMax));
                ApplyTokensToPrimal(bossOnBoard, currentAbility.tokens, false);
                break;
              }
            }
          }
        }
      }
      if (GM.catusOnField)
      {
        foreach (int j in GM.catusOverrodeHexes)
        {
          if (j == i)
          {
            if (currentAbility.e_damage > 0 && primalsOnBoardList[listPointer].team == 0 && !hitBossAlready)
            {
              HitPrimal(i, currentAbility.e_damage, currentAbility.e_element, id, true);
              hitAtLeastOne = true;
              hitBossAlready = true;
              break;
            }
            else
            {
              if (currentAbility.e_shield > 0 && !hitBossAlready)
              {
                hitBossAlready = true;
                bossOnBoard.primalObj.GetComponent<MovePrimal>().ShieldMyself(UnityEngine.Random.Range(currentAbility.e_shield, currentAbility.e_shieldMax));
                ApplyTokensToPrimal(bossOnBoard, currentAbility.tokens, false);
                break;
              }
            }
          }
        }
      }
      if (GM.maestitiaOnField)
      {
        foreach (int j in GM.maestitiaOverrodeHexes)
        {
          if (j == i)
          {
            if (currentAbility.e_damage > 0 && primalsOnBoardList[listPointer].team == 0 && !hitBossAlready)
            {
              HitPrimal(i, currentAbility.e_damage, currentAbility.e_element, id, true);
              hitAtLeastOne = true;
              hitBossAlready = true;
              break;
            }
            else
            {
              if (currentAbility.e_shield > 0 && !hitBossAlready)
              {
                hitBossAlready = true;
                bossOnBoard.primalObj.GetComponent<MovePrimal>().ShieldMyself(UnityEngine.Random.Range(currentAbility.e_shield, currentAbility.e_shieldMax));
                ApplyTokensToPrimal(bossOnBoard, currentAbility.tokens, false);
                break;
              }
            }
          }
        }
      }
      // counter tracks each entry's index in primalsOnBoardList so it can be compared with
      // listPointer, the caster.
      counter = 0;
      foreach (primalOnBoard j in primalsOnBoardList)
      {
        if (j.primalObj.GetComponent<MovePrimal>().myHex == i)
        {
          // Boss entries are skipped here; bosses are reached only through the override-hex blocks
          // above.
          if (!j.boss)
          {
            if (currentAbility.e_damage > 0)
            {
              HitPrimal(i, currentAbility.e_damage, currentAbility.e_element, id, true);
              hitAtLeastOne = true;

              // The Length check keeps tokens[2] in range before it is read.
              if (currentAbility.tokens.Length > 2 && currentAbility.tokens[2] == -1 && j.team == 1 && !j.boss)
              {
                damageCounter++;
              }
            }
            if (currentAbility.e_shield > 0)
            {
              if (!j.boss || (j.boss && !hitBossAlready))
              {
                // Team 0 shield scaling: the caster's own roll is multiplied by (1 +
                // selfishProtectorBonus), and an ally's roll by (1 − bonus), truncated. When
                // e_shield × (1 − bonus) truncates to 0 the ally gets 1. Example: e_shield 3 and
                // bonus 0.8 give (int)0.6 = 0, so the shield is 1. With bonus 0.5 the check gives
                // 1, and a roll of 3 yields (int)1.5 = 1. Team 1 always gets the plain roll, whose
                // upper bound is exclusive.
                if (counter == listPointer)
                {
                  if (j.team == 0)
                    j.primalObj.GetComponent<MovePrimal>().ShieldMyself((int)(UnityEngine.Random.Range(currentAbility.e_shield, currentAbility.e_shieldMax) * (1f + buffsManager.selfishProtectorBonus)));
                  else
                    j.primalObj.GetComponent<MovePrimal>().ShieldMyself(UnityEngine.Random.Range(currentAbility.e_shield, currentAbility.e_shieldMax));
                }
                else
                {
                  if (j.team == 0)
                  {
                    if ((int)(currentAbility.e_shield * (1f - buffsManager.selfishProtectorBonus)) <= 0)
                      j.primalObj.GetComponent<MovePrimal>().ShieldMyself(1);
                    else
                      j.primalObj.GetComponent<MovePrimal>().ShieldMyself((int)(UnityEngine.Random.Range(currentAbility.e_shield, currentAbility.e_shieldMax) * (1f - buffsManager.selfishProtectorBonus)));
                  }
                  else
                    j.primalObj.GetComponent<MovePrimal>().ShieldMyself(UnityEngine.Random.Range(currentAbility.e_shield, currentAbility.e_shieldMax));
                }
                // Tokens are applied only when a shield was given, to each non-boss primal
                // shielded.
                ApplyTokensToPrimal(j, currentAbility.tokens, false);
              }
            }

            // Queued regardless of damage or shield, for every non-boss primal on a targeted hex.
            if (currentAbility.t_type.value == "FromIce")
              defrostTiles.Add(i);
          }
        }
        counter++;
      }
      // Blockades on target hexes take damage through HitPrimal with the hex id, take the shield
      // roll directly, and queue FromIce defrosts like primals do.
      foreach (blockadeOnBoard j in blockadesOnBoardList)
      {
        if (j.blockadeObj.GetComponent<Blockade>().myHex == i)
        {
          if (currentAbility.e_damage > 0)
          {
            HitPrimal(i, currentAbility.e_damage, currentAbility.e_element, id, true);
            hitAtLeastOne = true;
          }
          if (currentAbility.e_shield > 0)
          {
            j.blockadeObj.GetComponent<Blockade>().ShieldMyself(UnityEngine.Random.Range(currentAbility.e_shield, currentAbility.e_shieldMax));
          }
          if (currentAbility.t_type.value == "FromIce")
            defrostTiles.Add(i);
        }
      }

    }

    // Any damaging ability zeroes the caster's tokens[4], whether or not anything was hit.
    if (currentAbility.e_damage > 0)
      primalsOnBoardList[listPointer].tokens[4] = 0;

    // The caster's shield is one roll times shieldStacker. Example: a roll of 4 with two blockades
    // plucked gives 4 × 3 = 12.
    if (currentAbility.e_hexInteraction == "bushToShield")
      primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().ShieldMyself(((int)UnityEngine.Random.Range(currentAbility.e_shield, currentAbility.e_shieldMax))*shieldStacker);

    if (currentAbility.e_hexInteraction == "bushToMana")
    {
      // Removing the base of 1 leaves the number of blockades plucked as the mana gain. Example:
      // two blockades give stacker 3, so 2 mana.
      shieldStacker--;

      if (shieldStacker < 0)
        shieldStacker = 0;

      if (primalsOnBoardList[listPointer].team == 0)
      {
        int shieldStackerToUse = shieldStacker;

        player0Mana[currentAbility.mana_type] += shieldStackerToUse;

        if (shieldStacker > 0 && buffsManager.giftsOfRainbow > 0)
        {
          // Random mana from giftsOfRainbow is only generated when at least one mana was gained.
          GenerateRandomMana();
        }

        UpdateManaWheel();
        UpdateIcons();

        if (shieldStacker > 0)
          StartCoroutine(Pulse(currentAbility.mana_type, false));
      }
      else
      {
        player1Mana[currentAbility.mana_type] += shieldStacker;
        UpdateManaWheel();
        UpdateIcons();

        // Team 1's mana slots are pulsed at mana_type + 5, after team 0's slots.
        if (shieldStacker > 0)
          StartCoroutine(Pulse(currentAbility.mana_type+5, false));
      }
      // ShieldMyself(0) is still called for the caster after the mana gain.
      primalsOnBoardList[listPointer].primalObj.GetComponent<MovePrimal>().ShieldMyself(0);
    }

    // Overload empties the caster team's pool of the ability's mana type and pulses it with the
    // second argument set to true.
    if (currentAbility.e_hexInteraction == "overload")
    {
      if (primalsOnBoardList[listPointer].team == 0)
      {
        player0Mana[currentAbility.mana_type] = 0;
        UpdateManaWheel();
        UpdateIcons();
        StartCoroutine(Pulse(currentAbility.mana_type, true));
      }
      if (primalsOnBoardList[listPointer].team == 1)
      {
        player1Mana[currentAbility.mana_type] = 0;
        UpdateManaWheel();
        UpdateIcons();
        StartCoroutine(Pulse(currentAbility.mana_type + 5, true));
      }
    }

    // Defrosting runs after every hit, so ice state stays as it was while targets were resolved.
    foreach (Transform child in mapRenderer.gridParent)
    {
      foreach (int i in defrostTiles)
      {
        if (child.GetComponent<hexScript>().hexId == i)
        {
          child.GetComponent<hexScript>().Defrost(mapRenderer.biomName);
        }
      }
    }

    // A hit plus a destroyed hex runs water cleanup, and a hit alone sets attackEndCondition1.
    // Destroying a hex without hitting also runs cleanup. With neither, spellEndCondition1 is set
    // and SpellEnd is tried, which only proceeds if spellEndCondition2 is already set.
    if (hitAtLeastOne)
    {
      if (destroyedAtLeastOneHex)
        mapRenderer.GetRidOfExcessWater(false);
      else
        attackEndCondition1 = true;
    }
    else
    {
      if (!destroyedAtLeastOneHex)
      {
        spellEndCondition1 = true;
        SpellEnd();
      }
      else
      {
        mapRenderer.GetRidOfExcessWater(false);
      }
    }

    // The bar order and token display are refreshed after shields, tokens and hits may have
    // changed.
    barScr.CreateBarOrder();
    ShowTokens();

    if (damageCounter >= 3)
      OptionsManager.instance.AddAchievement(EAchievements.Stun3UnitsattheSameTime);
  }

  /// <summary>
  /// CalculateDir writes the from→to direction into finX/finY, and PushMe receives that direction.
  /// </summary>
  void PushPrimal(int from, int to, primalOnBoard primalToPush)
  {
    CalculateDir(from, to);

    primalToPush.primalObj.GetComponent<MovePrimal>().PushMe(finX, finY);
  }

  /// <summary>
  /// Does nothing until both spell-end flags are set. In the "attackAction" state it marks the
  /// attack finished and calls Attacked; in any other state it calls Moved(false).
  /// </summary>
  public void SpellEnd()
  {
    if (spellEndCondition1 && spellEndCondition2)
    {
      if (GM.gamestate == "attackAction")
      {
        attackEndCondition1 = true;
        Attacked();
      }
      else
      {
        Moved(false);
      }
    }

  }

  /// <summary>
  /// Breadth-first search from origin over neighbours that IsTraversable accepts for the given
  /// terrain type. It returns the step count to each reachable hex, with origin at 0; hexes missing
  /// from the result are unreachable. Example: traversable neighbours of the origin get 1, and
  /// their unvisited traversable neighbours get 2.
  /// </summary>
  Dictionary<int, int> ComputeReachableHexes(int origin, string type)
  {
    var distance = new Dictionary<int, int>();
    var queue = new Queue<int>();

    distance[origin] = 0;
    queue.Enqueue(origin);

    while (queue.Count > 0)
    {
      int current = queue.Dequeue();
      int currentDist = distance[current];

      foreach (int neighbor in mapRenderer.GetNeighbors(current))
      {
        if (!mapRenderer.IsTraversable(neighbor, type))
            continue;

        // With uniform step cost, the first visit to a hex in breadth-first order is already its
        // shortest distance, so later visits are ignored.
        if (distance.ContainsKey(neighbor))
            continue;

        distance[neighbor] = currentDist + 1;
        queue.Enqueue(neighbor);
      }
    }

    return distance;
  }


  /// <summary>
  /// Highlights every hex on the board for the selected primal and marks which of them lie within
  /// the ability's range plus any speed bonus.
  /// </summary>
  void ShowDistance(primalOnBoard primal)
  {
    MovePrimal move = primal.primalObj.GetComponent<MovePrimal>();
    int origin = move.myHex;

    move.StartPulse(false);

    availableHexes.Clear();
    availableHexesMov.Clear();

    // Move abilities add tokens[3] to the range when it is positive or when t_range exceeds 1.
    // Example: tokens[3] 2 and t_range 1 give speedAdder 2. All other abilities get no bonus.
    if (currentAbility.e_isMove)
    {
      if (primal.tokens[3] > 0 || currentAbility.t_range > 1)
      {
        speedAdder = primal.tokens[3];
      }
      else
      {
        speedAdder = 0;
      }
    }
    else
    {
      speedAdder = 0;
    }

    if (currentAbility.e_isWalk)
    {
      // An elevated primal walks over Rock hexes, and any other primal over Plain.
      string type = move.elevated ? "Rock" : "Plain";

      var distance = ComputeReachableHexes(origin, type);

      for (int i = 0; i < mapRenderer.blockArray.Length; i++)
      {
        if (i == origin && !currentAbility.t_includeOrigin)
            continue;

        // availableHexes and availableHexesMov are filled together and stay index-aligned for the
        // display loop below. Every hex is listed, except the origin when t_includeOrigin is
        // false.
        availableHexes.Add(i);

        bool withinMovement = false;
        if (distance.ContainsKey(i))
        {
          // A hex the search never reached stays out of range regardless of the range value.
          withinMovement = distance[i] <= currentAbility.t_range + speedAdder;
        }

        availableHexesMov.Add(withinMovement);
      }
    }
    else
    {
      for (int i = 0; i < mapRenderer.blockArray.Length; i++)
      {
        if (i == origin && !currentAbility.t_includeOrigin)
            continue;

        availableHexes.Add(i);

        // Non-walking abilities use plain hex distance, ignoring terrain and blocking.
        bool withinMovement = mapRenderer.CalculateDistanceFromOrigin(i, origin) <= currentAbility.t_range + speedAdder;

        availableHexesMov.Add(withinMovement);
      }
    }
    
    for (int i = 0; i < availableHexes.Count; i++)
    {
      int hexId = availableHexes[i];

      hexScript hs = null;
      // The dictionary gives a direct lookup. Without it, or when the id is missing, the grid is
      // scanned linearly; a hex with no transform is skipped.
      if (mapRenderer.hexDictionary != null && mapRenderer.hexDictionary.TryGetValue(hexId, out Transform ht))
          hs = ht.GetComponent<hexScript>();
      else
      {
        foreach (Transform child in mapRenderer.gridParent)
        {
          if (child.GetComponent<hexScript>().hexId == hexId)
          {
            hs = child.GetComponent<hexScript>();
            break;
          }
        }
      }

      if (hs != null)
      {
        // The elevation context only matters for walking abilities; all others display as
        // non-elevated.
        bool useElevatedContext = currentAbility.e_isWalk ? move.elevated : false;
        hs.ShowHex(availableHexesMov[i], currentAbility, primal.team, useElevatedContext, false);
      }
    }

    // A hoverOn value of -1 is skipped. Any other id has HoverStart run again on that hex after
    // the highlighting pass.
    if (GM.hoverOn != -1)
    {
      hexScript hs = null;
      if (mapRenderer.hexDictionary != null && mapRenderer.hexDictionary.TryGetValue(GM.hoverOn, out Transform ht))
          hs = ht.GetComponent<hexScript>();
      else
      {
        foreach (Transform child in mapRenderer.gridParent)
        {
          if (child.GetComponent<hexScript>().hexId == GM.hoverOn)
          {
            hs = child.GetComponent<hexScript>();
            break;
          }
        }
      }

      if (hs != null)
      {
        hs.HoverStart();
      }
    }
  }

  /// <summary>
  /// Calls ShowMoveDist2 for each primal on hexId, using the shared counter to find the acting
  /// primal (index listPointer). Reaching the acting primal returns at once, so no further primals
  /// on that hex are shown.
  /// </summary>
  public void ShowMoveDist(int hexId)
  {
    counter = 0;
    foreach (primalOnBoard primal in primalsOnBoardList)
    {
      if (primal.primalObj.GetComponent<MovePrimal>().myHex == hexId)
      {
        if (counter == listPointer)
          return;

        ShowMoveDist2(primal);
      }
      counter += 1;
    }
  }
}
