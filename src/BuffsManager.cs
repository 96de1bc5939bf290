/*
 * Turns the run's saved upgrades, chosen buffs, hero choice and overload settings into numeric
 * modifiers, then writes those modifiers into the primals of a battle. InitializeBuffs first
 * counts the mana colours the player's team uses. It then folds upgrade tiers and every entry of
 * GM.key_Data.buffs into the per-colour arrays and bonus fields of this component. In flight mode
 * it stops there. In battle it also copies starting mana to the LevelManager, changes each player
 * primal's range, mana values, damage, shields and health, scales enemy primals, hands out tokens
 * and hides mana seal objects. The two ApplyBuffsToASingle methods reuse the stored modifiers for
 * one primal found by its number, so they depend on InitializeBuffs having filled the fields
 * first.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Values set on this component in the scene are starting points only: InitializeBuffs adds to most
/// fields rather than replacing them.
/// </summary>
public class BuffsManager : MonoBehaviour
{
    /// <summary>
    /// Selects the path: true reads the team from saved data and primalsSO and stops after
    /// computing modifiers; false works on the primals listed in the LevelManager.
    /// </summary>
    public bool isFlight = false;
    /// <summary>
    /// Per-colour change to ability mana values, indexed by mana_type 0 to 4. No method in this
    /// class writes it, so only values set on the component take effect; -1 or less also sets
    /// negateSkip for that colour.
    /// </summary>
    public int[] manaGenerateDiff = new int[] { 0, 0, 0, 0, 0 };
    /// <summary>
    /// Starting mana per colour, raised by 2, 4 or 6 for each Boon buff and copied into
    /// player0Mana; any colour above zero also has its player seal hidden.
    /// </summary>
    public int[] manaToGain = new int[] { 0, 0, 0, 0, 0 };
    /// <summary>
    /// True for a colour with an EbbAndFlow buff; every player ability of that colour then gets a
    /// mana value of 0, and the flag is copied to the LevelManager.
    /// </summary>
    public bool[] manaNotNeeded = new bool[] { false, false, false, false, false };
    /// <summary>
    /// Counts Overload buffs per colour: one buff of either tier adds 1, so holding both gives 2.
    /// This class only raises it.
    /// </summary>
    public int[] manaToLoseEachTurn = new int[] { 0, 0, 0, 0, 0 };
    /// <summary>
    /// This field and shieldOfHurting only accumulate buff counts here, 0.5 per selfishProtector
    /// and 1 per shieldOfHurting; no method in this class reads them.
    /// </summary>
    public float selfishProtectorBonus = 0f;
    public int shieldOfHurting = 0;

    /// <summary>
    /// Fractional damage bonus per colour, so 0.3 means +30% after flat bonuses. Upgrades, colour
    /// buffs, berserk and the heroChosen 3 rule all add into it, and negative totals are possible
    /// through EbbAndFlow.
    /// </summary>
    public float[] damageDiff = new float[] { 0, 0, 0, 0, 0 };
    /// <summary>
    /// Fractional shield bonus per colour, built by the same upgrade and colour-buff rules as
    /// damageDiff except berserk and the hero rule.
    /// </summary>
    public float[] shieldDiff = new float[] { 0, 0, 0, 0, 0 };
    /// <summary>
    /// Fractional max-health change per colour, looked up by the colour of a primal's first move
    /// ability; no method in this class writes it.
    /// </summary>
    public float[] hpDiff = new float[] { 0, 0, 0, 0, 0 };
    /// <summary>
    /// Extra walking range per colour, from the movement upgrade and haste, added to walking moves,
    /// movDist and primalNumber.
    /// </summary>
    public int[] movDiff = new int[] { 0, 0, 0, 0, 0 };
    /// <summary>
    /// Per-primal records; entries whose codeName matches a player primal's name supply the
    /// boss-defeat flags that set the boss modifiers.
    /// </summary>
    public StatKeeperSO stats;
    /// <summary>
    /// Only the flight path reads this, matching team names against primalsInfo to find each
    /// member's four abilities.
    /// </summary>
    public PrimalsSO primalsSO;

    /// <summary>
    /// Assigned in Start only when isFlight is false; every non-flight step of InitializeBuffs and
    /// both single-primal methods dereference it.
    /// </summary>
    private LevelManager levelManager;

    /// <summary>
    /// Indices 0 to 4 are the player's colour seals and 5 to 9 the enemy's, indexed by mana_type,
    /// so the battle path needs at least ten entries.
    /// </summary>
    public GameObject[] manaSeals;

    /// <summary>
    /// Scratch values reset for each player primal and then filled from its defeat records;
    /// hpDiffBosses is only reset in this class.
    /// </summary>
    public float hpDiffBosses = 0f;
    public float damageDiffBosses = 0f;
    /// <summary>
    /// manaDiff1Bosses is added to the second move's mana value and manaDiff2Bosses to the second
    /// attack's, each either 0 or -1.
    /// </summary>
    public int manaDiff1Bosses = 0, manaDiff2Bosses = 0;

    /// <summary>
    /// Extra range for non-walking moves, from goodWind (1 or 2) and haste (1).
    /// </summary>
    public int flyMovDiff = 0;
    /// <summary>
    /// spellRangeDiff applies to every non-move ability with a non-zero range, while
    /// spellRangeRangedOnlyDiff applies only where that range is above 1.
    /// </summary>
    public int spellRangeDiff = 0, spellRangeRangedOnlyDiff = 0;
    /// <summary>
    /// Enemy modifiers: speed is added to enemy move ranges without a floor, and damage is a
    /// fraction, 0.2 per berserk plus 0.2 per point of overload entry 0.
    /// </summary>
    public int enemySpeedDiff = 0;
    public float enemyDamageDiff = 0;
    /// <summary>
    /// Extra damage fraction for melee attacks only, meaning range exactly 1 and t_size 0 after
    /// range changes.
    /// </summary>
    public float meleeBonus = 0;
    /// <summary>
    /// 0.5 per shieldPact buff; half of it is taken from current health as a fraction of max health
    /// and the full value becomes starting shields.
    /// </summary>
    public float shieldPactOn = 0;
    /// <summary>
    /// 0.5 per armyOfManyColors, applied only to primals whose name is in the hybrid list, through
    /// hybridChecker.
    /// </summary>
    public float hybridPowerBonus = 0;

    /// <summary>
    /// Rebuilt at the start of each InitializeBuffs call; true marks a colour used by at least one
    /// of the team's abilities.
    /// </summary>
    private bool[] manaColors;
    private int nrOfColours = 0;

    /// <summary>
    /// Flat bonuses are added before the percentage step, so the percentage also scales them.
    /// </summary>
    public int dmgFlatBonus = 0;
    public int dmgMeleeFlatBonus = 0;
    public int shieldsFlatBonus = 0;
    /// <summary>
    /// Any value above zero hides all five player seals at the end of InitializeBuffs.
    /// </summary>
    public int giftsOfRainbow = 0;
    /// <summary>
    /// flamesBonus and healPerDeath only accumulate here (3, 6 or 9 and 0.2, 0.4 or 0.6 per buff).
    /// </summary>
    public int flamesBonus = 0;
    public float healPerDeath = 0;

    /// <summary>
    /// Set true by their buff and never reset in this class.
    /// </summary>
    public bool shieldOfGifting = false;
    public bool protectionBlood = false;
    public bool spreadingFlames = false;

    /// <summary>
    /// Each flag gives every player primal one token at a fixed index (sturdy 2, speed 3, empower
    /// 4, block 5), while fire gives each enemy primal token 0.
    /// </summary>
    private bool empower;
    private bool speed;
    private bool block;
    private bool sturdy;
    private bool fire;

    /// <summary>
    /// Scratch reference to the MovePrimal being processed, overwritten for each primal in every
    /// loop.
    /// </summary>
    private MovePrimal currentPrimal;
    /// <summary>
    /// Either 0 or 1, set per primal from the hybrid name list, and used to multiply
    /// hybridPowerBonus in damage and shield formulas.
    /// </summary>
    private float hybridChecker = 0f;

    /// <summary>
    /// Rebuilt before each random token gift so that it lists only token slots 2 to 5 still below
    /// 1.
    /// </summary>
    private List<int> tokensToGift;
    /// <summary>
    /// Index into manaSeals while walking manaToGain at the end of InitializeBuffs.
    /// </summary>
    private int counter;

    // Start is called before the first frame update
    public void Start()
    {
        // When playingOnScene is 0, returns at once and leaves every field at its starting value.
        if ((int)GM.playingOnScene == 0)
        {
            return;
        }

        // Flight mode needs no LevelManager, so modifiers are computed immediately.
        if (isFlight)
        {
            InitializeBuffs();
            return;
        }
        else
        {
            // The battle path only fetches the LevelManager from the same GameObject and does not
            // call InitializeBuffs. That method needs this reference, so Start must run before it.
            levelManager = GetComponent<LevelManager>();
            // In story play all seals start visible, so that InitializeBuffs can then hide the
            // ones for colours in play.
            if (GM.playingStory)
            {
                foreach (GameObject element in manaSeals)
                {
                    element.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Builds all modifiers and, outside flight, applies them to the board. Most fields are added
    /// to and never reset, so a second call stacks every bonus again; the same holds for the
    /// primals' ability values.
    /// </summary>
    public void InitializeBuffs()
    {
        // A fresh array makes the colour count start from no colours on every call.
        manaColors = new bool[5];

        if (!isFlight)
        {
            // Only team 0 counts. Each mana_type must be 0 to 4 or indexing the five-slot array
            // throws.
            foreach (primalOnBoard primal in levelManager.primalsOnBoardList)
            {
                if (primal.team == 0)
                {
                    currentPrimal = primal.primalObj.GetComponent<MovePrimal>();
                    manaColors[currentPrimal.abilityMove1.mana_type] = true;
                    manaColors[currentPrimal.abilityMove2.mana_type] = true;
                    manaColors[currentPrimal.abilityAttack1.mana_type] = true;
                    manaColors[currentPrimal.abilityAttack2.mana_type] = true;
                }
            }
        }
        else
        {
            // Each team entry is matched by name against primalsSO. A name with no match adds no
            // colours, and several matches only set the same flags again.
            foreach (primalToSpawn primal in GM.key_Data.team)
            {
                foreach (primalInfo element in primalsSO.primalsInfo)
                {
                    if (element.primalName == primal.primalName)
                    {
                        manaColors[element.ability1.mana_type] = true;
                        manaColors[element.ability2.mana_type] = true;
                        manaColors[element.ability3.mana_type] = true;
                        manaColors[element.ability4.mana_type] = true;
                    }
                }
            }
        }
        
        // For example, a team whose abilities cover indices 0, 1 and 4 gives 3. This count has to
        // be ready before the buff loop, where the rainbow buffs multiply by it.
        nrOfColours = 0;
        foreach (bool element in manaColors)
        {
            if (element)
            {
                nrOfColours++;
            }
        }
        // Only a team covering all five colours unlocks this achievement.
        if (nrOfColours == 5)
        {
            OptionsManager.instance.AddAchievement(EAchievements.BuildaTeamUsingAll5ManaColors);
        }


        // upgrades holds 13 flags per colour starting at 13 times the colour index: offsets 0 to 3
        // are damage tiers, 4 to 7 shield tiers and 12 movement. Offsets 8 to 11 are not read
        // here.
        int upgradeCounter = 0;
        // When overload entry 9 equals 3, all stored upgrades are ignored for this battle.
        if (GM.key_Data.overload[9] != 3)
        {
            for (int i = 0; i < 5; i++)
            {
                // The else-if chain checks the highest tier first, so only one tier counts. For
                // colour 1 (base 13), if flags 14 and 16 are both true, 16 wins and adds 0.4, not
                // 0.6.
                if (GM.key_Data.upgrades[3 + upgradeCounter])
                {
                    damageDiff[i] += 0.4f;
                }
                else if (GM.key_Data.upgrades[2 + upgradeCounter])
                {
                    damageDiff[i] += 0.3f;
                }
                else if (GM.key_Data.upgrades[1 + upgradeCounter])
                {
                    damageDiff[i] += 0.2f;
                }
                else if (GM.key_Data.upgrades[upgradeCounter])
                {
                    damageDiff[i] += 0.1f;
                }

                // Shield tiers use the same highest-tier-wins rule, at offsets 7 down to 4.
                if (GM.key_Data.upgrades[7 + upgradeCounter])
                {
                    shieldDiff[i] += 0.4f;
                }
                else if (GM.key_Data.upgrades[6 + upgradeCounter])
                {
                    shieldDiff[i] += 0.3f;
                }
                else if (GM.key_Data.upgrades[5 + upgradeCounter])
                {
                    shieldDiff[i] += 0.2f;
                }
                else if (GM.key_Data.upgrades[4 + upgradeCounter])
                {
                    shieldDiff[i] += 0.1f;
                }

                // The movement upgrade is a single flag worth +1 walking range for that colour.
                if (GM.key_Data.upgrades[12 + upgradeCounter])
                {
                    movDiff[i]++;
                }
                // Moves to the next colour's block of 13 flags.
                upgradeCounter += 13;
            }
        }

        // Each list entry is applied on its own, so duplicate buffs stack, for example two
        // fireBoon1 entries give 4 starting fire mana. Buffs not listed in this chain change
        // nothing.
        foreach (buff buff in GM.key_Data.buffs)
        {
            // Boon tiers add starting mana for their colour: 2, 4 or 6.
            if (buff == global::buff.fireBoon1)
            {
                manaToGain[0] += 2;
            }
            else if (buff == global::buff.fireBoon2)
            {
                manaToGain[0] += 4;
            }
            else if (buff == global::buff.fireBoon3)
            {
                manaToGain[0] += 6;
            }

            else if (buff == global::buff.fireEbbAndFlow)
            {
                // EbbAndFlow makes every player ability of this colour cost or yield nothing, at
                // the price of 30% less damage and shields for that colour.
                manaNotNeeded[0] = true;
                damageDiff[0] -= 0.3f;
                shieldDiff[0] -= 0.3f;
            }
            else if (buff == global::buff.fireOverload1)
            {
                // Overload adds one per-turn mana loss for this colour in exchange for +30% damage
                // and shields; tier 2 gives +40% and another loss, so both tiers together give
                // +70% and 2 per turn.
                manaToLoseEachTurn[0]++;
                damageDiff[0] += 0.3f;
                shieldDiff[0] += 0.3f;
            }
            else if (buff == global::buff.fireOverload2)
            {
                manaToLoseEachTurn[0]++;
                damageDiff[0] += 0.4f;
                shieldDiff[0] += 0.4f;
            }
            else if (buff == global::buff.fireStrength1)
            {
                // Strength tiers add 10%, 20% or 30% to both damage and shields of this colour.
                damageDiff[0] += 0.1f;
                shieldDiff[0] += 0.1f;
            }
            else if (buff == global::buff.fireStrength2)
            {
                damageDiff[0] += 0.2f;
                shieldDiff[0] += 0.2f;
            }
            else if (buff == global::buff.fireStrength3)
            {
                damageDiff[0] += 0.3f;
                shieldDiff[0] += 0.3f;
            }


            else if (buff == global::buff.natureBoon1)
            {
                // The nature, arcana, desert and ice blocks repeat the fire rules for colour
                // indices 1, 2, 3 and 4.
                manaToGain[1] += 2;
            }
            else if (buff == global::buff.natureBoon2)
            {
                manaToGain[1] += 4;
            }
            else if (buff == global::buff.natureBoon3)
            {
                manaToGain[1] += 6;
            }

            else if (buff == global::buff.natureEbbAndFlow)
            {
                manaNotNeeded[1] = true;
                damageDiff[1] -= 0.3f;
                shieldDiff[1] -= 0.3f;
            }
            else if (buff == global::buff.natureOverload1)
            {
                manaToLoseEachTurn[1]++;
                damageDiff[1] += 0.3f;
                shieldDiff[1] += 0.3f;
            }
            else if (buff == global::buff.natureOverload2)
            {
                manaToLoseEachTurn[1]++;
                damageDiff[1] += 0.4f;
                shieldDiff[1] += 0.4f;
            }
            else if (buff == global::buff.natureStrength1)
            {
                damageDiff[1] += 0.1f;
                shieldDiff[1] += 0.1f;
            }
            else if (buff == global::buff.natureStrength2)
            {
                damageDiff[1] += 0.2f;
                shieldDiff[1] += 0.2f;
            }
            else if (buff == global::buff.natureStrength3)
            {
                damageDiff[1] += 0.3f;
                shieldDiff[1] += 0.3f;
            }


            else if (buff == global::buff.arcanaBoon1)
            {
                manaToGain[2] += 2;
            }
            else if (buff == global::buff.arcanaBoon2)
            {
                manaToGain[2] += 4;
            }
            else if (buff == global::buff.arcanaBoon3)
            {
                manaToGain[2] += 6;
            }

            else if (buff == global::buff.arcanaEbbAndFlow)
            {
                manaNotNeeded[2] = true;
                damageDiff[2] -= 0.3f;
                shieldDiff[2] -= 0.3f;
            }
            else if (buff == global::buff.arcanaOverload1)
            {
                manaToLoseEachTurn[2]++;
                damageDiff[2] += 0.3f;
                shieldDiff[2] += 0.3f;
            }
            else if (buff == global::buff.arcanaOverload2)
            {
                manaToLoseEachTurn[2]++;
                damageDiff[2] += 0.4f;
                shieldDiff[2] += 0.4f;
            }
            else if (buff == global::buff.arcanaStrength1)
            {
                damageDiff[2] += 0.1f;
                shieldDiff[2] += 0.1f;
            }
            else if (buff == global::buff.arcanaStrength2)
            {
                damageDiff[2] += 0.2f;
                shieldDiff[2] += 0.2f;
            }
            else if (buff == global::buff.arcanaStrength3)
            {
                damageDiff[2] += 0.3f;
                shieldDiff[2] += 0.3f;
            }


            else if (buff == global::buff.desertBoon1)
            {
                manaToGain[3] += 2;
            }
            else if (buff == global::buff.desertBoon2)
            {
                manaToGain[3] += 4;
            }
            else if (buff == global::buff.desertBoon3)
            {
                manaToGain[3] += 6;
            }

            else if (buff == global::buff.desertEbbAndFlow)
            {
                manaNotNeeded[3] = true;
                damageDiff[3] -= 0.3f;
                shieldDiff[3] -= 0.3f;
            }
            else if (buff == global::buff.desertOverload1)
            {
                manaToLoseEachTurn[3]++;
                damageDiff[3] += 0.3f;
                shieldDiff[3] += 0.3f;
            }
            else if (buff == global::buff.desertOverload2)
            {
                manaToLoseEachTurn[3]++;
                damageDiff[3] += 0.4f;
                shieldDiff[3] += 0.4f;
            }
            else if (buff == global::buff.desertStrength1)
            {
                damageDiff[3] += 0.1f;
                shieldDiff[3] += 0.1f;
            }
            else if (buff == global::buff.desertStrength2)
            {
                damageDiff[3] += 0.2f;
                shieldDiff[3] += 0.2f;
            }
            else if (buff == global::buff.desertStrength3)
            {
                damageDiff[3] += 0.3f;
                shieldDiff[3] += 0.3f;
            }


            else if (buff == global::buff.iceBoon1)
            {
                manaToGain[4] += 2;
            }
            else if (buff == global::buff.iceBoon2)
            {
                manaToGain[4] += 4;
            }
            else if (buff == global::buff.iceBoon3)
            {
                manaToGain[4] += 6;
            }

            else if (buff == global::buff.iceEbbAndFlow)
            {
                manaNotNeeded[4] = true;
                damageDiff[4] -= 0.3f;
                shieldDiff[4] -= 0.3f;
            }
            else if (buff == global::buff.iceOverload1)
            {
                manaToLoseEachTurn[4]++;
                damageDiff[4] += 0.3f;
                shieldDiff[4] += 0.3f;
            }
            else if (buff == global::buff.iceOverload2)
            {
                manaToLoseEachTurn[4]++;
                damageDiff[4] += 0.4f;
                shieldDiff[4] += 0.4f;
            }
            else if (buff == global::buff.iceStrength1)
            {
                damageDiff[4] += 0.1f;
                shieldDiff[4] += 0.1f;
            }
            else if (buff == global::buff.iceStrength2)
            {
                damageDiff[4] += 0.2f;
                shieldDiff[4] += 0.2f;
            }
            else if (buff == global::buff.iceStrength3)
            {
                damageDiff[4] += 0.3f;
                shieldDiff[4] += 0.3f;
            }
            else if (buff == global::buff.berserk)
            {
                // Berserk raises enemy damage by 20% and player damage of every colour by 30%.
                enemyDamageDiff += 0.2f;

                damageDiff[0] += 0.3f;
                damageDiff[1] += 0.3f;
                damageDiff[2] += 0.3f;
                damageDiff[3] += 0.3f;
                damageDiff[4] += 0.3f;
            }
            else if (buff == global::buff.fightersLeague)
            {
                // fightersLeague gives melee attacks +50% but cuts 2 from every non-move range. A
                // range-3 spell becomes 1, and a range-2 spell would reach 0 and be floored back
                // to 1.
                meleeBonus += 0.5f;
                spellRangeDiff -= 2;
            }
            else if (buff == global::buff.goodWind1)
            {
                // Only non-walking moves use flyMovDiff.
                flyMovDiff++;
            }
            else if (buff == global::buff.goodWind2)
            {
                flyMovDiff += 2;
            }
            else if (buff == global::buff.selfishProtector)
            {
                // These three only accumulate; selfishProtector and shieldPact add 0.5 each,
                // shieldOfHurting adds 1.
                selfishProtectorBonus += 0.5f;
            }
            else if (buff == global::buff.shieldOfHurting)
            {
                shieldOfHurting++;
            }
            else if (buff == global::buff.shieldPact)
            {
                shieldPactOn += 0.5f;
            }
            else if (buff == global::buff.furtherReach)
            {
                // furtherReach adds 1 to every non-zero non-move range, melee included.
                spellRangeDiff++;
            }
            else if (buff == global::buff.steadyFire1)
            {
                // steadyFire adds 1 or 2, but only to abilities whose range is already above 1.
                spellRangeRangedOnlyDiff++;
            }
            else if (buff == global::buff.steadyFire2)
            {
                spellRangeRangedOnlyDiff += 2;
            }
            else if (buff == global::buff.deathPact1)
            {
                // Each deathPact tier adds a fixed fraction to healPerDeath.
                healPerDeath += 0.2f;
            }
            else if (buff == global::buff.deathPact2)
            {
                healPerDeath += 0.4f;
            }
            else if (buff == global::buff.deathPact3)
            {
                healPerDeath += 0.6f;
            }
            else if (buff == global::buff.haste)
            {
                // Haste adds one range to flying moves and to walking moves of every colour.
                flyMovDiff++;
                movDiff[0]++;
                movDiff[1]++;
                movDiff[2]++;
                movDiff[3]++;
                movDiff[4]++;
            }
            else if (buff == global::buff.ferocity1)
            {
                // Ferocity adds 2, 4 or 6 flat damage to every player attack with positive damage.
                dmgFlatBonus += 2;
            }
            else if (buff == global::buff.ferocity2)
            {
                dmgFlatBonus += 4;
            }
            else if (buff == global::buff.ferocity3)
            {
                dmgFlatBonus += 6;
            }
            else if (buff == global::buff.reinforcedBarriers1)
            {
                // Reinforced barriers add 2, 4 or 6 flat shield to every player attack with
                // positive shield.
                shieldsFlatBonus += 2;
            }
            else if (buff == global::buff.reinforcedBarriers2)
            {
                shieldsFlatBonus += 4;
            }
            else if (buff == global::buff.reinforcedBarriers3)
            {
                shieldsFlatBonus += 6;
            }
            else if (buff == global::buff.fightersStrength1)
            {
                // Extra flat damage for melee attacks only, 3 per tier step.
                dmgMeleeFlatBonus += 3;
            }
            else if (buff == global::buff.fightersStrength2)
            {
                dmgMeleeFlatBonus += 6;
            }
            else if (buff == global::buff.fightersStrength3)
            {
                dmgMeleeFlatBonus += 9;
            }
            else if (buff == global::buff.rainbowPower1)
            {
                // Rainbow buffs scale with the colour count; with 3 colours, rainbowPower2 adds 6
                // flat damage and rainbowBarrier3 adds 9 flat shield.
                dmgFlatBonus += nrOfColours;
            }
            else if (buff == global::buff.rainbowPower2)
            {
                dmgFlatBonus += 2 * nrOfColours;
            }
            else if (buff == global::buff.rainbowPower3)
            {
                dmgFlatBonus += 3 * nrOfColours;
            }
            else if (buff == global::buff.rainbowBarrier1)
            {
                shieldsFlatBonus += nrOfColours;
            }
            else if (buff == global::buff.rainbowBarrier2)
            {
                shieldsFlatBonus += 2 * nrOfColours;
            }
            else if (buff == global::buff.rainbowBarrier3)
            {
                shieldsFlatBonus += 3 * nrOfColours;
            }
            else if (buff == global::buff.armyOfManyColors)
            {
                // Each armyOfManyColors adds 0.5, used only by primals on the hybrid name list.
                hybridPowerBonus += 0.5f;
            }
            else if (buff == global::buff.giftsOfRainbow)
            {
                // Any count above zero later hides all five player seals.
                giftsOfRainbow++;
            }
            else if (buff == global::buff.flamesTemperature1)
            {
                // Flame tiers add 3, 6 or 9 to flamesBonus.
                flamesBonus += 3;
            }
            else if (buff == global::buff.flamesTemperature2)
            {
                flamesBonus += 6;
            }
            else if (buff == global::buff.flamesTemperature3)
            {
                flamesBonus += 9;
            }
            else if (buff == global::buff.shieldOfGifting)
            {
                // These flags are only switched on; holding the same buff twice has the same
                // effect as once.
                shieldOfGifting = true;
            }
            else if (buff == global::buff.giftOfEmpower)
            {
                empower = true;
            }
            else if (buff == global::buff.giftOfSpeed)
            {
                speed = true;
            }
            else if (buff == global::buff.giftOfBlock)
            {
                block = true;
            }
            else if (buff == global::buff.fireStarter)
            {
                fire = true;
            }
            else if (buff == global::buff.protectionBlood)
            {
                protectionBlood = true;
            }
            else if (buff == global::buff.spreadingFlames)
            {
                spreadingFlames = true;
            }
        }

        // With heroChosen equal to 3 and at least one of the six listed GM flags set, all colours
        // get +15% damage.
        if (GM.key_Data.heroChosen == 3)
        {
            if (GM.mechataurOnField || GM.inferiaOnField || GM.hortensiusOnField || GM.absOnField || GM.catusOnField || GM.maestitiaOnField)
            {
                damageDiff[0] += 0.15f;
                damageDiff[1] += 0.15f;
                damageDiff[2] += 0.15f;
                damageDiff[3] += 0.15f;
                damageDiff[4] += 0.15f;
            }
        }

        // Overload entries scale enemies: for example entry 0 at 2 with one berserk gives
        // enemyDamageDiff 0.6, and entry 4 adds whole points of enemy move range.
        enemyDamageDiff += 0.2f * GM.key_Data.overload[0];
        enemySpeedDiff += GM.key_Data.overload[4];

        // Flight mode ends here, before any LevelManager or board access, with only the modifier
        // fields filled.
        if (isFlight)
        {
            return;
        }

        // Plain assignment, so any starting mana already in player0Mana is replaced by the Boon
        // total for that colour.
        for (int i = 0; i < 5; i++)
        {
            levelManager.player0Mana[i] = manaToGain[i];
            levelManager.manaNotNeeded[i] = manaNotNeeded[i];
            // Only a generation change of -1 or lower sets negateSkip; zero or positive values
            // leave it as it was.
            if (manaGenerateDiff[i] <= -1)
            {
                levelManager.negateSkip[i] = true;
            }
        }

        //Changes setting up
        foreach (primalOnBoard primal in levelManager.primalsOnBoardList)
        {
            if (primal.team == 0) //playerTeam
            {
                currentPrimal = primal.primalObj.GetComponent<MovePrimal>();
                // Primals with one of these names count as hybrids and receive hybridPowerBonus on
                // damage and shields.
                if (currentPrimal.primalName == "CrystalFrog2" || currentPrimal.primalName == "AT_Raptus" || currentPrimal.primalName == "AL_Purales" || currentPrimal.primalName == "IceGolem2" || currentPrimal.primalName == "FlowerMan2" ||
                    currentPrimal.primalName == "AAZ_Haren" || currentPrimal.primalName == "AAX_Obusto" || currentPrimal.primalName == "AAT_Salia" || currentPrimal.primalName == "AAL_Mir" || currentPrimal.primalName == "AAH_Burquis")
                {
                    hybridChecker = 1f;
                }
                else
                {
                    hybridChecker = 0f;
                }

                //bosses ability changes
                hpDiffBosses = 0f;
                // Resetting here keeps one primal's defeat records from carrying over to the next
                // one in the list.
                damageDiffBosses = 0f;
                manaDiff1Bosses = 0;
                manaDiff2Bosses = 0;

                // Every matching record adds in, so a primal with both the inferia and maestitia
                // flags gets damageDiffBosses 0.15.
                foreach (PrimalStats stat in stats.allPrimalsStats)
                {
                    if (primal.primalName == stat.codeName)
                    {
                        if (stat.inferiaDefeated)
                        {
                            damageDiffBosses += 0.1f;
                        }

                        if (stat.maestitiaDefeated)
                        {
                            damageDiffBosses += 0.05f;
                        }

                        if (stat.absconditumDefeated)
                        {
                            manaDiff1Bosses = -1;
                        }

                        if (stat.catusDefeated)
                        {
                            manaDiff2Bosses = -1;
                        }
                    }
                }


                // Move abilities are changed by movement bonuses, not spell range bonuses.
                if (currentPrimal.abilityMove1.e_isMove) //move1
                {
                    if (currentPrimal.abilityMove1.e_isWalk)
                    {
                        // A walking move takes movDiff of its own colour, and a result of 0 or
                        // less becomes 1; for example range 1 with a colour modifier of -2 gives
                        // 1.
                        currentPrimal.abilityMove1.t_range += movDiff[currentPrimal.abilityMove1.mana_type];
                        if (currentPrimal.abilityMove1.t_range <= 0)
                        {
                            currentPrimal.abilityMove1.t_range = 1;
                        }

                        // movDist is kept at 1 or more and shifted by the same amount as the move
                        // range.
                        primal.movDist += movDiff[currentPrimal.abilityMove1.mana_type];
                        if (primal.movDist < 1)
                        {
                            primal.movDist = 1;
                        }

                        // primalNumber is shifted by the same amount and copied to the MovePrimal
                        // component so both keep the same value.
                        primal.primalNumber += movDiff[currentPrimal.abilityMove1.mana_type];
                        primal.primalObj.GetComponent<MovePrimal>().primalNumber = primal.primalNumber;
                    }
                    else
                    {
                        // Non-walking moves use flyMovDiff with the same floor of 1 for range and
                        // movDist.
                        currentPrimal.abilityMove1.t_range += flyMovDiff;
                        if (currentPrimal.abilityMove1.t_range <= 0)
                        {
                            currentPrimal.abilityMove1.t_range = 1;
                        }

                        primal.movDist += flyMovDiff;
                        if (primal.movDist < 1)
                        {
                            primal.movDist = 1;
                        }

                        primal.primalNumber += flyMovDiff;
                        primal.primalObj.GetComponent<MovePrimal>().primalNumber = primal.primalNumber;
                    }
                }
                else if (currentPrimal.abilityMove1.t_range != 0)
                {
                    // Ranged-only bonuses apply before the general one. For example, range 4 with
                    // steadyFire2 and furtherReach becomes 7, while range 1 gets only the general
                    // change.
                    if (currentPrimal.abilityMove1.t_range > 1)
                    {
                        currentPrimal.abilityMove1.t_range += spellRangeRangedOnlyDiff;
                    }
                    currentPrimal.abilityMove1.t_range += spellRangeDiff;
                    if (currentPrimal.abilityMove1.t_range <= 0)
                    {
                        currentPrimal.abilityMove1.t_range = 1;
                    }
                }

                // An EbbAndFlow colour sets the mana value to 0 and skips every other mana step,
                // including the hero step and the floor.
                if (manaNotNeeded[currentPrimal.abilityMove1.mana_type])
                {
                    currentPrimal.abilityMove1.mana_value = 0;
                }
                else
                {
                    // A same-sign generation change is taken off the value and clamped at zero, so
                    // it can never flip the sign. For example, -2 less a modifier of -3 gives 1,
                    // which is above zero and so becomes 0.
                    if (currentPrimal.abilityMove1.mana_value < 0 && manaGenerateDiff[currentPrimal.abilityMove1.mana_type] < 0)
                    {
                        currentPrimal.abilityMove1.mana_value -= manaGenerateDiff[currentPrimal.abilityMove1.mana_type];
                        if (currentPrimal.abilityMove1.mana_value > 0)
                        {
                            currentPrimal.abilityMove1.mana_value = 0;
                        }
                    }
                    else if (currentPrimal.abilityMove1.mana_value > 0 && manaGenerateDiff[currentPrimal.abilityMove1.mana_type] > 0)
                    {
                        currentPrimal.abilityMove1.mana_value -= manaGenerateDiff[currentPrimal.abilityMove1.mana_type];
                        if (currentPrimal.abilityMove1.mana_value < 0)
                        {
                            currentPrimal.abilityMove1.mana_value = 0;
                        }
                    }

                    // With heroChosen equal to 1, any ability whose e_hexInteraction is not "none"
                    // has its mana value lowered by one more.
                    if (currentPrimal.abilityMove1.e_hexInteraction != "none" && GM.key_Data.heroChosen == 1)
                    {
                        currentPrimal.abilityMove1.mana_value--;
                    }

                    // Mana values never go below -5 after the steps above; for example -5 lowered
                    // by the hero step to -6 comes back to -5.
                    if (currentPrimal.abilityMove1.mana_value < -5)
                    {
                        currentPrimal.abilityMove1.mana_value = -5;
                    }
                }

                // The second move's walking range is indexed by the first move's colour. Unlike
                // the first move, it does not change movDist or primalNumber.
                if (currentPrimal.abilityMove2.e_isMove) //move2
                {
                    if (currentPrimal.abilityMove2.e_isWalk)
                    {
                        currentPrimal.abilityMove2.t_range += movDiff[currentPrimal.abilityMove1.mana_type];
                        if (currentPrimal.abilityMove2.t_range <= 0)
                        {
                            currentPrimal.abilityMove2.t_range = 1;
                        }
                    }
                    else
                    {
                        currentPrimal.abilityMove2.t_range += flyMovDiff;
                        if (currentPrimal.abilityMove2.t_range <= 0)
                        {
                            currentPrimal.abilityMove2.t_range = 1;
                        }
                    }
                }
                else if (currentPrimal.abilityMove2.t_range != 0)
                {
                    if (currentPrimal.abilityMove2.t_range > 1)
                    {
                        currentPrimal.abilityMove2.t_range += spellRangeRangedOnlyDiff;
                    }
                    currentPrimal.abilityMove2.t_range += spellRangeDiff;
                    if (currentPrimal.abilityMove2.t_range <= 0)
                    {
                        currentPrimal.abilityMove2.t_range = 1;
                    }
                }

                if (manaNotNeeded[currentPrimal.abilityMove2.mana_type])
                {
                    currentPrimal.abilityMove2.mana_value = 0;
                }
                else
                {
                    if (currentPrimal.abilityMove2.mana_value < 0 && manaGenerateDiff[currentPrimal.abilityMove2.mana_type] < 0)
                    {
                        currentPrimal.abilityMove2.mana_value -= manaGenerateDiff[currentPrimal.abilityMove2.mana_type];
                        if (currentPrimal.abilityMove2.mana_value > 0)
                        {
                            currentPrimal.abilityMove2.mana_value = 0;
                        }
                    }
                    else if (currentPrimal.abilityMove2.mana_value > 0 && manaGenerateDiff[currentPrimal.abilityMove2.mana_type] > 0)
                    {
                        currentPrimal.abilityMove2.mana_value -= manaGenerateDiff[currentPrimal.abilityMove2.mana_type];
                        if (currentPrimal.abilityMove2.mana_value < 0)
                        {
                            currentPrimal.abilityMove2.mana_value = 0;
                        }
                    }

                    // The boss modifier is added only while the value is above -5. For example -3
                    // plus -1 gives -4, and -5 stays -5.
                    if (currentPrimal.abilityMove2.mana_value > -5)
                    {
                        currentPrimal.abilityMove2.mana_value += manaDiff1Bosses;
                    }

                    if (currentPrimal.abilityMove2.e_hexInteraction != "none" && GM.key_Data.heroChosen == 1)
                    {
                        currentPrimal.abilityMove2.mana_value--;
                    }

                    if (currentPrimal.abilityMove2.mana_value < -5)
                    {
                        currentPrimal.abilityMove2.mana_value = -5;
                    }
                }

                // The first attack gets the same range rules as a non-move ability: a range of 0
                // is left alone and the result is floored at 1.
                if (currentPrimal.abilityAttack1.t_range != 0) //attack1
                {
                    if (currentPrimal.abilityAttack1.t_range > 1)
                    {
                        currentPrimal.abilityAttack1.t_range += spellRangeRangedOnlyDiff;
                    }
                    currentPrimal.abilityAttack1.t_range += spellRangeDiff;
                    if (currentPrimal.abilityAttack1.t_range <= 0)
                    {
                        currentPrimal.abilityAttack1.t_range = 1;
                    }
                }

                if (manaNotNeeded[currentPrimal.abilityAttack1.mana_type])
                {
                    currentPrimal.abilityAttack1.mana_value = 0;
                }
                else
                {
                    if (currentPrimal.abilityAttack1.mana_value < 0 && manaGenerateDiff[currentPrimal.abilityAttack1.mana_type] < 0)
                    {
                        currentPrimal.abilityAttack1.mana_value -= manaGenerateDiff[currentPrimal.abilityAttack1.mana_type];
                        if (currentPrimal.abilityAttack1.mana_value > 0)
                        {
                            currentPrimal.abilityAttack1.mana_value = 0;
                        }
                    }
                    else if (currentPrimal.abilityAttack1.mana_value > 0 && manaGenerateDiff[currentPrimal.abilityAttack1.mana_type] > 0)
                    {
                        currentPrimal.abilityAttack1.mana_value -= manaGenerateDiff[currentPrimal.abilityAttack1.mana_type];
                        if (currentPrimal.abilityAttack1.mana_value < 0)
                        {
                            currentPrimal.abilityAttack1.mana_value = 0;
                        }
                    }

                    if (currentPrimal.abilityAttack1.e_hexInteraction != "none" && GM.key_Data.heroChosen == 1)
                    {
                        currentPrimal.abilityAttack1.mana_value--;
                    }

                    if (currentPrimal.abilityAttack1.mana_value < -5)
                    {
                        currentPrimal.abilityAttack1.mana_value = -5;
                    }
                }

                // Only attacks that already deal damage are buffed, so a 0-damage ability stays at
                // 0.
                if (currentPrimal.abilityAttack1.e_damage > 0)
                {
                    // Melee is judged on the range after the changes above. For base 10 with
                    // dmgFlatBonus 2, dmgMeleeFlatBonus 3, meleeBonus 0.5 and colour 0.3, damage
                    // becomes 15 and then 15 plus (int)(0.8 × 15) = 27.
                    if (currentPrimal.abilityAttack1.t_range == 1 && currentPrimal.abilityAttack1.t_size == 0)
                    {
                        currentPrimal.abilityAttack1.e_damage += dmgFlatBonus + dmgMeleeFlatBonus;
                        currentPrimal.abilityAttack1.e_damageMax += dmgFlatBonus + dmgMeleeFlatBonus;
                        currentPrimal.abilityAttack1.e_damage += (int)((meleeBonus + damageDiff[currentPrimal.abilityAttack1.mana_type] + damageDiffBosses + hybridChecker * hybridPowerBonus) * currentPrimal.abilityAttack1.e_damage);
                        currentPrimal.abilityAttack1.e_damageMax += (int)((meleeBonus + damageDiff[currentPrimal.abilityAttack1.mana_type] + damageDiffBosses + hybridChecker * hybridPowerBonus) * currentPrimal.abilityAttack1.e_damageMax);
                    }
                    else
                    {
                        // Non-melee for base 10, flat 2 and colour 0.3 gives 12 plus (int)(0.3 ×
                        // 12) = 15. The int cast drops fractions toward zero, so a negative
                        // fraction of 12 such as -0.3 removes only 3.
                        currentPrimal.abilityAttack1.e_damage += dmgFlatBonus;
                        currentPrimal.abilityAttack1.e_damageMax += dmgFlatBonus;
                        currentPrimal.abilityAttack1.e_damage += (int)((damageDiff[currentPrimal.abilityAttack1.mana_type] + damageDiffBosses + hybridChecker * hybridPowerBonus) * currentPrimal.abilityAttack1.e_damage);
                        currentPrimal.abilityAttack1.e_damageMax += (int)((damageDiff[currentPrimal.abilityAttack1.mana_type] + damageDiffBosses + hybridChecker * hybridPowerBonus) * currentPrimal.abilityAttack1.e_damageMax);
                    }
                    // When the result is 0 or below, both current and max damage are set to 1, so
                    // a buffed attack keeps at least 1 damage.
                    if (currentPrimal.abilityAttack1.e_damage <= 0)
                    {
                        currentPrimal.abilityAttack1.e_damage = 1;
                        currentPrimal.abilityAttack1.e_damageMax = 1;
                    }
                }

                // Shields follow the damage pattern with shieldsFlatBonus, shieldDiff and the
                // hybrid bonus, without melee or boss terms, and are floored at 1 the same way.
                if (currentPrimal.abilityAttack1.e_shield > 0)
                {
                    currentPrimal.abilityAttack1.e_shield += shieldsFlatBonus;
                    currentPrimal.abilityAttack1.e_shieldMax += shieldsFlatBonus;
                    currentPrimal.abilityAttack1.e_shield += (int)((shieldDiff[currentPrimal.abilityAttack1.mana_type] + hybridChecker * hybridPowerBonus) * currentPrimal.abilityAttack1.e_shield);
                    currentPrimal.abilityAttack1.e_shieldMax += (int)((shieldDiff[currentPrimal.abilityAttack1.mana_type] + hybridChecker * hybridPowerBonus) * currentPrimal.abilityAttack1.e_shieldMax);
                    if (currentPrimal.abilityAttack1.e_shield <= 0)
                    {
                        currentPrimal.abilityAttack1.e_shield = 1;
                        currentPrimal.abilityAttack1.e_shieldMax = 1;
                    }
                }

                // The second attack repeats the first attack's range, mana, damage and shield
                // steps with its own fields.
                if (currentPrimal.abilityAttack2.t_range != 0) //attack2
                {
                    if (currentPrimal.abilityAttack2.t_range > 1)
                    {
                        currentPrimal.abilityAttack2.t_range += spellRangeRangedOnlyDiff;
                    }
                    currentPrimal.abilityAttack2.t_range += spellRangeDiff;
                    if (currentPrimal.abilityAttack2.t_range <= 0)
                    {
                        currentPrimal.abilityAttack2.t_range = 1;
                    }
                }

                if (manaNotNeeded[currentPrimal.abilityAttack2.mana_type])
                {
                    currentPrimal.abilityAttack2.mana_value = 0;
                }
                else
                {
                    if (currentPrimal.abilityAttack2.mana_value < 0 && manaGenerateDiff[currentPrimal.abilityAttack2.mana_type] < 0)
                    {
                        currentPrimal.abilityAttack2.mana_value -= manaGenerateDiff[currentPrimal.abilityAttack2.mana_type];
                        if (currentPrimal.abilityAttack2.mana_value > 0)
                        {
                            currentPrimal.abilityAttack2.mana_value = 0;
                        }
                    }
                    else if (currentPrimal.abilityAttack2.mana_value > 0 && manaGenerateDiff[currentPrimal.abilityAttack2.mana_type] > 0)
                    {
                        currentPrimal.abilityAttack2.mana_value -= manaGenerateDiff[currentPrimal.abilityAttack2.mana_type];
                        if (currentPrimal.abilityAttack2.mana_value < 0)
                        {
                            currentPrimal.abilityAttack2.mana_value = 0;
                        }
                    }

                    if (currentPrimal.abilityAttack2.mana_value > -5)
                    {
                        // Unlike the first attack, this one also gets manaDiff2Bosses, again only
                        // while above -5.
                        currentPrimal.abilityAttack2.mana_value += manaDiff2Bosses;
                    }

                    if (currentPrimal.abilityAttack2.e_hexInteraction != "none" && GM.key_Data.heroChosen == 1)
                    {
                        currentPrimal.abilityAttack2.mana_value--;
                    }

                    if (currentPrimal.abilityAttack2.mana_value < -5)
                    {
                        currentPrimal.abilityAttack2.mana_value = -5;
                    }
                }


                if (currentPrimal.abilityAttack2.e_damage > 0)
                {
                    if (currentPrimal.abilityAttack2.t_range == 1 && currentPrimal.abilityAttack2.t_size == 0)
                    {
                        currentPrimal.abilityAttack2.e_damage += dmgFlatBonus + dmgMeleeFlatBonus;
                        currentPrimal.abilityAttack2.e_damageMax += dmgFlatBonus + dmgMeleeFlatBonus;
                        currentPrimal.abilityAttack2.e_damage += (int)((meleeBonus + damageDiff[currentPrimal.abilityAttack2.mana_type] + damageDiffBosses + hybridChecker * hybridPowerBonus) * currentPrimal.abilityAttack2.e_damage);
                        currentPrimal.abilityAttack2.e_damageMax += (int)((meleeBonus + damageDiff[currentPrimal.abilityAttack2.mana_type] + damageDiffBosses + hybridChecker * hybridPowerBonus) * currentPrimal.abilityAttack2.e_damageMax);
                    }
                    else
                    {
                        currentPrimal.abilityAttack2.e_damage += dmgFlatBonus;
                        currentPrimal.abilityAttack2.e_damageMax += dmgFlatBonus;
                        currentPrimal.abilityAttack2.e_damage += (int)((damageDiff[currentPrimal.abilityAttack2.mana_type] + damageDiffBosses + hybridChecker * hybridPowerBonus) * currentPrimal.abilityAttack2.e_damage);
                        currentPrimal.abilityAttack2.e_damageMax += (int)((damageDiff[currentPrimal.abilityAttack2.mana_type] + damageDiffBosses + hybridChecker * hybridPowerBonus) * currentPrimal.abilityAttack2.e_damageMax);
                    }
                    if (currentPrimal.abilityAttack2.e_damage <= 0)
                    {
                        currentPrimal.abilityAttack2.e_damage = 1;
                        currentPrimal.abilityAttack2.e_damageMax = 1;
                    }
                }

                if (currentPrimal.abilityAttack2.e_shield > 0)
                {
                    currentPrimal.abilityAttack2.e_shield += shieldsFlatBonus;
                    currentPrimal.abilityAttack2.e_shieldMax += shieldsFlatBonus;
                    currentPrimal.abilityAttack2.e_shield += (int)((shieldDiff[currentPrimal.abilityAttack2.mana_type] + hybridChecker * hybridPowerBonus) * currentPrimal.abilityAttack2.e_shield);
                    currentPrimal.abilityAttack2.e_shieldMax += (int)((shieldDiff[currentPrimal.abilityAttack2.mana_type] + hybridChecker * hybridPowerBonus) * currentPrimal.abilityAttack2.e_shieldMax);
                    if (currentPrimal.abilityAttack2.e_shield <= 0)
                    {
                        currentPrimal.abilityAttack2.e_shield = 1;
                        currentPrimal.abilityAttack2.e_shieldMax = 1;
                    }
                }

                // Max health uses the first move's colour. For maxhp 95 and hpDiff 0.1 this gives
                // (int)104.5 = 104.
                currentPrimal.maxhp = (int)(currentPrimal.maxhp * (1f + hpDiff[currentPrimal.abilityMove1.mana_type] + hpDiffBosses));

                // Uses the max health just computed. With one shieldPact (0.5) and maxhp 120,
                // current health drops by 30 but not below 1, shields become 60 and the bar is
                // rebuilt.
                if (shieldPactOn > 0)
                {
                    currentPrimal.currenthp -= (int)(currentPrimal.maxhp * (shieldPactOn / 2f));
                    if (currentPrimal.currenthp <= 0)
                    {
                        currentPrimal.currenthp = 1;
                    }
                    currentPrimal.shields = (int)(currentPrimal.maxhp * shieldPactOn);
                    currentPrimal.InitializeHpBar(currentPrimal.maxhp);
                }

                // Each gift flag sets its token slot to exactly 1 instead of adding, so holding
                // the flag can never give more than one token.
                if (sturdy)
                {
                    primal.tokens[2] = 1;
                }

                if (speed)
                {
                    primal.tokens[3] = 1;
                }

                if (empower)
                {
                    primal.tokens[4] = 1;
                }

                if (block)
                {
                    primal.tokens[5] = 1;
                }

                // Hides the player seal of each colour this primal's abilities use.
                manaSeals[currentPrimal.abilityMove1.mana_type].SetActive(false);
                manaSeals[currentPrimal.abilityMove2.mana_type].SetActive(false);
                manaSeals[currentPrimal.abilityAttack1.mana_type].SetActive(false);
                manaSeals[currentPrimal.abilityAttack2.mana_type].SetActive(false);
            }
            else //enemyTeam
            {
                // Enemy primals get only speed, damage, boss scaling and token changes.
                currentPrimal = primal.primalObj.GetComponent<MovePrimal>();
                if (currentPrimal.abilityMove1.e_isMove) //move1
                {
                    // Enemy move ranges take enemySpeedDiff with no floor.
                    currentPrimal.abilityMove1.t_range += enemySpeedDiff;
                }

                if (currentPrimal.abilityMove2.e_isMove) //move2
                {
                    currentPrimal.abilityMove2.t_range += enemySpeedDiff;
                }

                if (currentPrimal.abilityAttack1.e_damage > 0) //attack1
                {
                    // For enemyDamageDiff 0.6 and damage 10, the result is 10 plus (int)6 = 16.
                    currentPrimal.abilityAttack1.e_damage += (int)(enemyDamageDiff * currentPrimal.abilityAttack1.e_damage);
                    currentPrimal.abilityAttack1.e_damageMax += (int)(enemyDamageDiff * currentPrimal.abilityAttack1.e_damageMax);
                }

                if (currentPrimal.abilityAttack2.e_damage > 0) //attack2
                {
                    currentPrimal.abilityAttack2.e_damage += (int)(enemyDamageDiff * currentPrimal.abilityAttack2.e_damage);
                    currentPrimal.abilityAttack2.e_damageMax += (int)(enemyDamageDiff * currentPrimal.abilityAttack2.e_damageMax);
                }

                // Bosses gain 200 max health per island, then overload entry 5 adds a quarter per
                // point: 300 on island 2 becomes 700, and one overload point adds (int)175 for
                // 875.
                if (currentPrimal.boss)
                {
                    currentPrimal.maxhp += 200 * GM.key_Data.islandNumber;
                    currentPrimal.maxhp += (int)(GM.key_Data.overload[5] * 0.25f * currentPrimal.maxhp);

                    // Each of these name and baseEventNr pairs removes 50 max health after the
                    // island and overload increases.
                    if (currentPrimal.primalName == "AG_Inferia" && GM.key_Data.baseEventNr == 10)
                    {
                        currentPrimal.maxhp -= 50;
                    }
                    if (currentPrimal.primalName == "AW_NatureBoss" && GM.key_Data.baseEventNr == 11)
                    {
                        currentPrimal.maxhp -= 50;
                    }
                    if (currentPrimal.primalName == "AF_Abs" && GM.key_Data.baseEventNr == 12)
                    {
                        currentPrimal.maxhp -= 50;
                    }
                    if (currentPrimal.primalName == "AE_CatusH" && GM.key_Data.baseEventNr == 13)
                    {
                        currentPrimal.maxhp -= 50;
                    }
                    if (currentPrimal.primalName == "AC_Maestitia" && GM.key_Data.baseEventNr == 14)
                    {
                        currentPrimal.maxhp -= 50;
                    }

                    // Boss health is refilled to the new maximum and the bar rebuilt to match.
                    currentPrimal.currenthp = currentPrimal.maxhp;
                    currentPrimal.InitializeHpBar(currentPrimal.maxhp);

                    // Every boss ability value is multiplied by 1 plus 1.5 per island. On island 2
                    // the factor is 4, so 7 damage becomes 28; island 0 leaves values unchanged.
                    currentPrimal.abilityMove1.e_damage = (int)(currentPrimal.abilityMove1.e_damage * (1f + GM.key_Data.islandNumber * 1.5f));
                    currentPrimal.abilityMove1.e_shield = (int)(currentPrimal.abilityMove1.e_shield * (1f + GM.key_Data.islandNumber * 1.5f));
                    currentPrimal.abilityMove2.e_damage = (int)(currentPrimal.abilityMove2.e_damage * (1f + GM.key_Data.islandNumber * 1.5f));
                    currentPrimal.abilityMove2.e_shield = (int)(currentPrimal.abilityMove2.e_shield * (1f + GM.key_Data.islandNumber * 1.5f));
                    currentPrimal.abilityAttack1.e_damage = (int)(currentPrimal.abilityAttack1.e_damage * (1f + GM.key_Data.islandNumber * 1.5f));
                    currentPrimal.abilityAttack1.e_shield = (int)(currentPrimal.abilityAttack1.e_shield * (1f + GM.key_Data.islandNumber * 1.5f));
                    currentPrimal.abilityAttack2.e_damage = (int)(currentPrimal.abilityAttack2.e_damage * (1f + GM.key_Data.islandNumber * 1.5f));
                    currentPrimal.abilityAttack2.e_shield = (int)(currentPrimal.abilityAttack2.e_shield * (1f + GM.key_Data.islandNumber * 1.5f));
                    currentPrimal.abilityMove1.e_damageMax = (int)(currentPrimal.abilityMove1.e_damageMax * (1f + GM.key_Data.islandNumber * 1.5f));
                    currentPrimal.abilityMove1.e_shieldMax = (int)(currentPrimal.abilityMove1.e_shieldMax * (1f + GM.key_Data.islandNumber * 1.5f));
                    currentPrimal.abilityMove2.e_damageMax = (int)(currentPrimal.abilityMove2.e_damageMax * (1f + GM.key_Data.islandNumber * 1.5f));
                    currentPrimal.abilityMove2.e_shieldMax = (int)(currentPrimal.abilityMove2.e_shieldMax * (1f + GM.key_Data.islandNumber * 1.5f));
                    currentPrimal.abilityAttack1.e_damageMax = (int)(currentPrimal.abilityAttack1.e_damageMax * (1f + GM.key_Data.islandNumber * 1.5f));
                    currentPrimal.abilityAttack1.e_shieldMax = (int)(currentPrimal.abilityAttack1.e_shieldMax * (1f + GM.key_Data.islandNumber * 1.5f));
                    currentPrimal.abilityAttack2.e_damageMax = (int)(currentPrimal.abilityAttack2.e_damageMax * (1f + GM.key_Data.islandNumber * 1.5f));
                    currentPrimal.abilityAttack2.e_shieldMax = (int)(currentPrimal.abilityAttack2.e_shieldMax * (1f + GM.key_Data.islandNumber * 1.5f));
                }

                // fireStarter gives every enemy primal token slot 0 set to 1.
                if (fire)
                {
                    primal.tokens[0] = 1;
                }

                // A positive overload entry 3 adds 1 to one random token slot among 2 to 5 that is
                // still below 1. For slots {1,0,0,1}, slot 3 or 4 is chosen; if none is below 1,
                // nothing changes.
                if (GM.key_Data.overload[3] > 0)
                {
                    tokensToGift = new List<int>();
                    for (int i = 2; i < 6; i++)
                    {
                        if (primal.tokens[i] < 1)
                        {
                            tokensToGift.Add(i);
                        }
                    }
                    if (tokensToGift.Count > 0)
                    {
                        primal.tokens[tokensToGift[Random.Range(0, tokensToGift.Count)]] += 1;
                    }

                    // A value above 1 gives a second token. The list is rebuilt first, so the slot
                    // just filled is no longer a candidate.
                    if (GM.key_Data.overload[3] > 1)
                    {
                        tokensToGift = new List<int>();
                        for (int i = 2; i < 6; i++)
                        {
                            if (primal.tokens[i] < 1)
                            {
                                tokensToGift.Add(i);
                            }
                        }
                        if (tokensToGift.Count > 0)
                        {
                            primal.tokens[tokensToGift[Random.Range(0, tokensToGift.Count)]] += 1;
                        }
                    }
                }

                // Enemy seals sit five places after the player seals of the same colour.
                manaSeals[currentPrimal.abilityMove1.mana_type + 5].SetActive(false);
                manaSeals[currentPrimal.abilityMove2.mana_type + 5].SetActive(false);
                manaSeals[currentPrimal.abilityAttack1.mana_type + 5].SetActive(false);
                manaSeals[currentPrimal.abilityAttack2.mana_type + 5].SetActive(false);
            }
        }


        // giftsOfRainbow or the absOnField flag hides all five player seals at once.
        if (giftsOfRainbow > 0 || GM.absOnField)
        {
            manaSeals[0].SetActive(false);
            manaSeals[1].SetActive(false);
            manaSeals[2].SetActive(false);
            manaSeals[3].SetActive(false);
            manaSeals[4].SetActive(false);
        }

        // Any colour with starting mana above zero also has its player seal hidden, whatever
        // colours the team uses.
        counter = 0;
        foreach (int element in manaToGain)
        {
            if (element > 0)
            {
                manaSeals[counter].SetActive(false);
            }
            counter++;
        }
    }

    /// <summary>
    /// Re-applies the player modifiers to every board entry whose primalNumber equals the argument,
    /// with float equality. It runs the range, mana, damage, shield and health steps of
    /// InitializeBuffs without the heroChosen mana step, the -5 floor, shield pact, tokens or
    /// seals. Called on an already buffed primal, the changes add again.
    /// </summary>
    public void ApplyBuffsToASinglePrimal(float primalNumber)
    {
        //Changes setting up
        foreach (primalOnBoard primal in levelManager.primalsOnBoardList)
        {
            // The match uses the number before the movement step below shifts primalNumber.
            if (primal.primalNumber == primalNumber)
            {
                currentPrimal = primal.primalObj.GetComponent<MovePrimal>();
                if (currentPrimal.primalName == "CrystalFrog2" || currentPrimal.primalName == "AT_Raptus" || currentPrimal.primalName == "AL_Purales" || currentPrimal.primalName == "IceGolem2" || currentPrimal.primalName == "FlowerMan2" ||
                    currentPrimal.primalName == "AAZ_Haren" || currentPrimal.primalName == "AAX_Obusto" || currentPrimal.primalName == "AAT_Salia" || currentPrimal.primalName == "AAL_Mir" || currentPrimal.primalName == "AAH_Burquis")
                {
                    hybridChecker = 1f;
                }
                else
                {
                    hybridChecker = 0f;
                }

                //bosses ability changes
                hpDiffBosses = 0f;
                damageDiffBosses = 0f;
                manaDiff1Bosses = 0;
                manaDiff2Bosses = 0;

                foreach (PrimalStats stat in stats.allPrimalsStats)
                {
                    if (primal.primalName == stat.codeName)
                    {
                        if (stat.inferiaDefeated)
                        {
                            damageDiffBosses += 0.1f;
                        }

                        if (stat.maestitiaDefeated)
                        {
                            damageDiffBosses += 0.05f;
                        }

                        if (stat.absconditumDefeated)
                        {
                            manaDiff1Bosses = -1;
                        }

                        if (stat.catusDefeated)
                        {
                            manaDiff2Bosses = -1;
                        }
                    }
                }


                // The steps from here mirror the player branch of InitializeBuffs, using the
                // modifier fields as they stand.
                if (currentPrimal.abilityMove1.e_isMove) //move1
                {
                    if (currentPrimal.abilityMove1.e_isWalk)
                    {
                        currentPrimal.abilityMove1.t_range += movDiff[currentPrimal.abilityMove1.mana_type];
                        if (currentPrimal.abilityMove1.t_range <= 0)
                        {
                            currentPrimal.abilityMove1.t_range = 1;
                        }

                        primal.movDist += movDiff[currentPrimal.abilityMove1.mana_type];
                        if (primal.movDist < 1)
                        {
                            primal.movDist = 1;
                        }

                        primal.primalNumber += movDiff[currentPrimal.abilityMove1.mana_type];
                        primal.primalObj.GetComponent<MovePrimal>().primalNumber = primal.primalNumber;
                    }
                    else
                    {
                        currentPrimal.abilityMove1.t_range += flyMovDiff;
                        if (currentPrimal.abilityMove1.t_range <= 0)
                        {
                            currentPrimal.abilityMove1.t_range = 1;
                        }

                        primal.movDist += flyMovDiff;
                        if (primal.movDist < 1)
                        {
                            primal.movDist = 1;
                        }

                        primal.primalNumber += flyMovDiff;
                        primal.primalObj.GetComponent<MovePrimal>().primalNumber = primal.primalNumber;
                    }
                }
                else if (currentPrimal.abilityMove1.t_range != 0)
                {
                    if (currentPrimal.abilityMove1.t_range > 1)
                    {
                        currentPrimal.abilityMove1.t_range += spellRangeRangedOnlyDiff;
                    }
                    currentPrimal.abilityMove1.t_range += spellRangeDiff;
                    if (currentPrimal.abilityMove1.t_range <= 0)
                    {
                        currentPrimal.abilityMove1.t_range = 1;
                    }
                }

                if (manaNotNeeded[currentPrimal.abilityMove1.mana_type])
                {
                    currentPrimal.abilityMove1.mana_value = 0;
                }
                else
                {
                    if (currentPrimal.abilityMove1.mana_value < 0 && manaGenerateDiff[currentPrimal.abilityMove1.mana_type] < 0)
                    {
                        currentPrimal.abilityMove1.mana_value -= manaGenerateDiff[currentPrimal.abilityMove1.mana_type];
                        if (currentPrimal.abilityMove1.mana_value > 0)
                        {
                            currentPrimal.abilityMove1.mana_value = 0;
                        }
                    }
                    else if (currentPrimal.abilityMove1.mana_value > 0 && manaGenerateDiff[currentPrimal.abilityMove1.mana_type] > 0)
                    {
                        currentPrimal.abilityMove1.mana_value -= manaGenerateDiff[currentPrimal.abilityMove1.mana_type];
                        if (currentPrimal.abilityMove1.mana_value < 0)
                        {
                            currentPrimal.abilityMove1.mana_value = 0;
                        }
                    }
                }

                if (currentPrimal.abilityMove2.e_isMove) //move2
                {
                    if (currentPrimal.abilityMove2.e_isWalk)
                    {
                        currentPrimal.abilityMove2.t_range += movDiff[currentPrimal.abilityMove1.mana_type];
                        if (currentPrimal.abilityMove2.t_range <= 0)
                        {
                            currentPrimal.abilityMove2.t_range = 1;
                        }
                    }
                    else
                    {
                        currentPrimal.abilityMove2.t_range += flyMovDiff;
                        if (currentPrimal.abilityMove2.t_range <= 0)
                        {
                            currentPrimal.abilityMove2.t_range = 1;
                        }
                    }
                }
                else if (currentPrimal.abilityMove2.t_range != 0)
                {
                    if (currentPrimal.abilityMove2.t_range > 1)
                    {
                        currentPrimal.abilityMove2.t_range += spellRangeRangedOnlyDiff;
                    }
                    currentPrimal.abilityMove2.t_range += spellRangeDiff;
                    if (currentPrimal.abilityMove2.t_range <= 0)
                    {
                        currentPrimal.abilityMove2.t_range = 1;
                    }
                }

                if (manaNotNeeded[currentPrimal.abilityMove2.mana_type])
                {
                    currentPrimal.abilityMove2.mana_value = 0;
                }
                else
                {
                    if (currentPrimal.abilityMove2.mana_value < 0 && manaGenerateDiff[currentPrimal.abilityMove2.mana_type] < 0)
                    {
                        currentPrimal.abilityMove2.mana_value -= manaGenerateDiff[currentPrimal.abilityMove2.mana_type];
                        if (currentPrimal.abilityMove2.mana_value > 0)
                        {
                            currentPrimal.abilityMove2.mana_value = 0;
                        }
                    }
                    else if (currentPrimal.abilityMove2.mana_value > 0 && manaGenerateDiff[currentPrimal.abilityMove2.mana_type] > 0)
                    {
                        currentPrimal.abilityMove2.mana_value -= manaGenerateDiff[currentPrimal.abilityMove2.mana_type];
                        if (currentPrimal.abilityMove2.mana_value < 0)
                        {
                            currentPrimal.abilityMove2.mana_value = 0;
                        }
                    }

                    // The second move's boss modifier is still applied only while the value is
                    // above -5.
                    if (currentPrimal.abilityMove2.mana_value > -5)
                    {
                        currentPrimal.abilityMove2.mana_value += manaDiff1Bosses;
                    }
                }

                if (currentPrimal.abilityAttack1.t_range != 0) //attack1
                {
                    if (currentPrimal.abilityAttack1.t_range > 1)
                    {
                        currentPrimal.abilityAttack1.t_range += spellRangeRangedOnlyDiff;
                    }
                    currentPrimal.abilityAttack1.t_range += spellRangeDiff;
                    if (currentPrimal.abilityAttack1.t_range <= 0)
                    {
                        currentPrimal.abilityAttack1.t_range = 1;
                    }
                }

                if (manaNotNeeded[currentPrimal.abilityAttack1.mana_type])
                {
                    currentPrimal.abilityAttack1.mana_value = 0;
                }
                else
                {
                    if (currentPrimal.abilityAttack1.mana_value < 0 && manaGenerateDiff[currentPrimal.abilityAttack1.mana_type] < 0)
                    {
                        currentPrimal.abilityAttack1.mana_value -= manaGenerateDiff[currentPrimal.abilityAttack1.mana_type];
                        if (currentPrimal.abilityAttack1.mana_value > 0)
                        {
                            currentPrimal.abilityAttack1.mana_value = 0;
                        }
                    }
                    else if (currentPrimal.abilityAttack1.mana_value > 0 && manaGenerateDiff[currentPrimal.abilityAttack1.mana_type] > 0)
                    {
                        currentPrimal.abilityAttack1.mana_value -= manaGenerateDiff[currentPrimal.abilityAttack1.mana_type];
                        if (currentPrimal.abilityAttack1.mana_value < 0)
                        {
                            currentPrimal.abilityAttack1.mana_value = 0;
                        }
                    }
                }

                if (currentPrimal.abilityAttack1.e_damage > 0)
                {
                    if (currentPrimal.abilityAttack1.t_range == 1 && currentPrimal.abilityAttack1.t_size == 0)
                    {
                        currentPrimal.abilityAttack1.e_damage += dmgFlatBonus + dmgMeleeFlatBonus;
                        currentPrimal.abilityAttack1.e_damageMax += dmgFlatBonus + dmgMeleeFlatBonus;
                        currentPrimal.abilityAttack1.e_damage += (int)((meleeBonus + damageDiff[currentPrimal.abilityAttack1.mana_type] + damageDiffBosses + hybridChecker * hybridPowerBonus) * currentPrimal.abilityAttack1.e_damage);
                        currentPrimal.abilityAttack1.e_damageMax += (int)((meleeBonus + damageDiff[currentPrimal.abilityAttack1.mana_type] + damageDiffBosses + hybridChecker * hybridPowerBonus) * currentPrimal.abilityAttack1.e_damageMax);
                    }
                    else
                    {
                        currentPrimal.abilityAttack1.e_damage += dmgFlatBonus;
                        currentPrimal.abilityAttack1.e_damageMax += dmgFlatBonus;
                        currentPrimal.abilityAttack1.e_damage += (int)((damageDiff[currentPrimal.abilityAttack1.mana_type] + damageDiffBosses + hybridChecker * hybridPowerBonus) * currentPrimal.abilityAttack1.e_damage);
                        currentPrimal.abilityAttack1.e_damageMax += (int)((damageDiff[currentPrimal.abilityAttack1.mana_type] + damageDiffBosses + hybridChecker * hybridPowerBonus) * currentPrimal.abilityAttack1.e_damageMax);
                    }
                    if (currentPrimal.abilityAttack1.e_damage <= 0)
                    {
                        currentPrimal.abilityAttack1.e_damage = 1;
                        currentPrimal.abilityAttack1.e_damageMax = 1;
                    }
                }

                if (currentPrimal.abilityAttack1.e_shield > 0)
                {
                    currentPrimal.abilityAttack1.e_shield += shieldsFlatBonus;
                    currentPrimal.abilityAttack1.e_shieldMax += shieldsFlatBonus;
                    currentPrimal.abilityAttack1.e_shield += (int)((shieldDiff[currentPrimal.abilityAttack1.mana_type] + hybridChecker * hybridPowerBonus) * currentPrimal.abilityAttack1.e_shield);
                    currentPrimal.abilityAttack1.e_shieldMax += (int)((shieldDiff[currentPrimal.abilityAttack1.mana_type] + hybridChecker * hybridPowerBonus) * currentPrimal.abilityAttack1.e_shieldMax);
                    if (currentPrimal.abilityAttack1.e_shield <= 0)
                    {
                        currentPrimal.abilityAttack1.e_shield = 1;
                        currentPrimal.abilityAttack1.e_shieldMax = 1;
                    }
                }

                if (currentPrimal.abilityAttack2.t_range != 0) //attack2
                {
                    if (currentPrimal.abilityAttack2.t_range > 1)
                    {
                        currentPrimal.abilityAttack2.t_range += spellRangeRangedOnlyDiff;
                    }
                    currentPrimal.abilityAttack2.t_range += spellRangeDiff;
                    if (currentPrimal.abilityAttack2.t_range <= 0)
                    {
                        currentPrimal.abilityAttack2.t_range = 1;
                    }
                }

                if (manaNotNeeded[currentPrimal.abilityAttack2.mana_type])
                {
                    currentPrimal.abilityAttack2.mana_value = 0;
                }
                else
                {
                    if (currentPrimal.abilityAttack2.mana_value < 0 && manaGenerateDiff[currentPrimal.abilityAttack2.mana_type] < 0)
                    {
                        currentPrimal.abilityAttack2.mana_value -= manaGenerateDiff[currentPrimal.abilityAttack2.mana_type];
                        if (currentPrimal.abilityAttack2.mana_value > 0)
                        {
                            currentPrimal.abilityAttack2.mana_value = 0;
                        }
                    }
                    else if (currentPrimal.abilityAttack2.mana_value > 0 && manaGenerateDiff[currentPrimal.abilityAttack2.mana_type] > 0)
                    {
                        currentPrimal.abilityAttack2.mana_value -= manaGenerateDiff[currentPrimal.abilityAttack2.mana_type];
                        if (currentPrimal.abilityAttack2.mana_value < 0)
                        {
                            currentPrimal.abilityAttack2.mana_value = 0;
                        }
                    }

                    if (currentPrimal.abilityAttack2.mana_value > -5)
                    {
                        currentPrimal.abilityAttack2.mana_value += manaDiff2Bosses;
                    }
                }


                if (currentPrimal.abilityAttack2.e_damage > 0)
                {
                    if (currentPrimal.abilityAttack2.t_range == 1 && currentPrimal.abilityAttack2.t_size == 0)
                    {
                        currentPrimal.abilityAttack2.e_damage += dmgFlatBonus + dmgMeleeFlatBonus;
                        currentPrimal.abilityAttack2.e_damageMax += dmgFlatBonus + dmgMeleeFlatBonus;
                        currentPrimal.abilityAttack2.e_damage += (int)((meleeBonus + damageDiff[currentPrimal.abilityAttack2.mana_type] + damageDiffBosses + hybridChecker * hybridPowerBonus) * currentPrimal.abilityAttack2.e_damage);
                        currentPrimal.abilityAttack2.e_damageMax += (int)((meleeBonus + damageDiff[currentPrimal.abilityAttack2.mana_type] + damageDiffBosses + hybridChecker * hybridPowerBonus) * currentPrimal.abilityAttack2.e_damageMax);
                    }
                    else
                    {
                        currentPrimal.abilityAttack2.e_damage += dmgFlatBonus;
                        currentPrimal.abilityAttack2.e_damageMax += dmgFlatBonus;
                        currentPrimal.abilityAttack2.e_damage += (int)((damageDiff[currentPrimal.abilityAttack2.mana_type] + damageDiffBosses + hybridChecker * hybridPowerBonus) * currentPrimal.abilityAttack2.e_damage);
                        currentPrimal.abilityAttack2.e_damageMax += (int)((damageDiff[currentPrimal.abilityAttack2.mana_type] + damageDiffBosses + hybridChecker * hybridPowerBonus) * currentPrimal.abilityAttack2.e_damageMax);
                    }
                    if (currentPrimal.abilityAttack2.e_damage <= 0)
                    {
                        currentPrimal.abilityAttack2.e_damage = 1;
                        currentPrimal.abilityAttack2.e_damageMax = 1;
                    }
                }

                if (currentPrimal.abilityAttack2.e_shield > 0)
                {
                    currentPrimal.abilityAttack2.e_shield += shieldsFlatBonus;
                    currentPrimal.abilityAttack2.e_shieldMax += shieldsFlatBonus;
                    currentPrimal.abilityAttack2.e_shield += (int)((shieldDiff[currentPrimal.abilityAttack2.mana_type] + hybridChecker * hybridPowerBonus) * currentPrimal.abilityAttack2.e_shield);
                    currentPrimal.abilityAttack2.e_shieldMax += (int)((shieldDiff[currentPrimal.abilityAttack2.mana_type] + hybridChecker * hybridPowerBonus) * currentPrimal.abilityAttack2.e_shieldMax);
                    if (currentPrimal.abilityAttack2.e_shield <= 0)
                    {
                        currentPrimal.abilityAttack2.e_shield = 1;
                        currentPrimal.abilityAttack2.e_shieldMax = 1;
                    }
                }

                // Max health is scaled again by the first move's colour and boss modifier, without
                // refilling current health.
                currentPrimal.maxhp = (int)(currentPrimal.maxhp * (1f + hpDiff[currentPrimal.abilityMove1.mana_type] + hpDiffBosses));
            }
        }
    }

    /// <summary>
    /// Applies only the enemy speed and damage modifiers to board entries whose primalNumber equals
    /// the argument; there is no boss scaling, fire token or overload gift here.
    /// </summary>
    public void ApplyBuffsToASingleEnemyPrimal(float primalNumber)
    {
        foreach (primalOnBoard primal in levelManager.primalsOnBoardList)
        {
            if (primal.primalNumber == primalNumber)
            {
                currentPrimal = primal.primalObj.GetComponent<MovePrimal>();
                if (currentPrimal.abilityMove1.e_isMove) //move1
                {
                    currentPrimal.abilityMove1.t_range += enemySpeedDiff;
                }

                if (currentPrimal.abilityMove2.e_isMove) //move2
                {
                    currentPrimal.abilityMove2.t_range += enemySpeedDiff;
                }

                if (currentPrimal.abilityAttack1.e_damage > 0) //attack1
                {
                    // Same fraction rule as in InitializeBuffs, truncated by the int cast; for 0.2
                    // and damage 7, (int)1.4 adds 1.
                    currentPrimal.abilityAttack1.e_damage += (int)(enemyDamageDiff * currentPrimal.abilityAttack1.e_damage);
                    currentPrimal.abilityAttack1.e_damageMax += (int)(enemyDamageDiff * currentPrimal.abilityAttack1.e_damageMax);
                }

                if (currentPrimal.abilityAttack2.e_damage > 0) //attack2
                {
                    currentPrimal.abilityAttack2.e_damage += (int)(enemyDamageDiff * currentPrimal.abilityAttack2.e_damage);
                    currentPrimal.abilityAttack2.e_damageMax += (int)(enemyDamageDiff * currentPrimal.abilityAttack2.e_damageMax);
                }
            }
        }
    }
}
