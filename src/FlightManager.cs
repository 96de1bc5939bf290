/*
 * Runs the map screen between fights of a run. Start sets global GM flags, builds a fresh story
 * when asked, and copies the chosen run template from runSO. It then either generates the
 * template's encounter grid or fills in its fights, and hands the grid to MapManager.
 * GoToNextChoice turns the picked encounter into a reward screen or a FightScene load. Reward
 * callbacks such as AfterCash and AfterHeal advance pathProgression, save, and slide the map on.
 * Persistent state lives in GM.key_Data, while scratch fields like counter, randomRoll and rand
 * are shared by many methods and reset at each use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.InputSystem;
using System.Text.RegularExpressions;
using UnityEngine.SceneManagement;

/// <summary>
/// Run progress is read from and written to GM.key_Data, so reloading the scene (as CheatBoss does)
/// rebuilds this screen from that data.
/// </summary>
public class FlightManager : MonoBehaviour
{


    #region Variables

    #region PrimalLists
    /// <summary>
    /// Map view that receives the encounter grid, biome and row iterator in Start and is moved
    /// forward by InitMoveMap.
    /// </summary>
    public MapManager mm;
    /// <summary>
    /// Currency picker activated for gold and gem encounters; AfterCash credits the chosen amount
    /// and deactivates it again.
    /// </summary>
    public CurrencyValve valve;

    /// <summary>
    /// Marked Serializable so Unity shows and saves these name lists in the inspector as elements
    /// of the tier arrays below.
    /// </summary>
    [Serializable]
    public class primalRecruitBase
    {
        /// <summary>
        /// Primal code names for one slot of a tier array; recruit offers, fallback fights and
        /// planned fights draw names from it at random.
        /// </summary>
        public string[] primalNames;

        public primalRecruitBase(string[] primalNames)
        {
            this.primalNames = primalNames;
        }
    }
    /// <summary>
    /// Tier arrays are indexed by the run's biome cast to int. For tiers 0 and 1, index 5 is the
    /// list used when changeSpritesToBots is set. Recruit pools read tiers 1 to 3 and take entries
    /// past index 4 only when that index equals the biome value.
    /// </summary>
    public primalRecruitBase[] primalsTier0;
    public primalRecruitBase[] primalsTier1;
    public primalRecruitBase[] primalsTier2;
    public primalRecruitBase[] primalsTier3;
    /// <summary>
    /// Per-primal statistics asset; ChoosePrimalsToRecruit bumps timesCouldBeRecruited and
    /// ResetStats rewrites every entry.
    /// </summary>
    [SerializeField] StatKeeperSO stats;
    /// <summary>
    /// Dialog asset whose branches ResetStats scans to count each primal's non-repeatable
    /// conversations.
    /// </summary>
    [SerializeField] DialogsSO dialogs;
    public GameObject rocksObj;
    public GameObject[] GetCashObjs;
    public GameObject[] GetCashTextObjs;
    /// <summary>
    /// Bank panel. Trade encounters hide it, and UpdateBank writes cash to BankTextObjs[0] and gems
    /// to BankTextObjs[1].
    /// </summary>
    public GameObject BankObj;
    public GameObject[] BankTextObjs;
    /// <summary>
    /// Run templates looked up by name in Start. The match is cloned first, so generation writes
    /// into copies rather than into the asset's arrays.
    /// </summary>
    public RunSO runSO;
    /// <summary>
    /// Buff tiers: tiers[0], tiers[1] and tiers[2] feed the tier1, tier2 and tier3 lists built in
    /// AddBuffsRunStart and ChooseBuffsToAdd.
    /// </summary>
    public BuffsSO buffsSO;
    /// <summary>
    /// Holds five sprites per pillar in biome order; UpdateRocks reads index pillar * 5 + biomeNr.
    /// </summary>
    public Sprite[] pillarSprsInOrder;
    public SpriteRenderer[] pillarsObjs;
    /// <summary>
    /// One perch sprite per biome, indexed by biomeNr.
    /// </summary>
    public Sprite[] perches;
    public SpriteRenderer perch;
    public GameObject equipmentObj;
    public EquipmentManager equipment;
    public GameObject PrimalInfoGo;
    /// <summary>
    /// Primal info table; the fallback enemy generation in ChoosePrimalsToFight checks it for boss
    /// names.
    /// </summary>
    public PrimalsSO primalsSO;
    /// <summary>
    /// Scratch list of enemies for the fight about to load, copied into GM.primalsToFetch ahead of
    /// the team.
    /// </summary>
    List<primalToSpawn> enemiesToSpawn;
    /// <summary>
    /// Shared scratch roll reused by the recruit, fight, buff and planning code; each user
    /// overwrites it before reading it.
    /// </summary>
    int randomRoll;
    /// <summary>
    /// How many of the three recruit offers come from primalsTier1, primalsTier2 and primalsTier3,
    /// stored at indexes 0, 1 and 2.
    /// </summary>
    public int[] primalTiersToChoose;
    /// <summary>
    /// The three recruit names: tier-3 picks first, then tier 2, then tier 1. GoToNextChoice reads
    /// indexes 0 to 2 for the recruit and trade screens.
    /// </summary>
    public List<string> primalsToChoose;
    /// <summary>
    /// The three offered buffs, lowest buff tier first, filled by ChooseBuffsToAdd.
    /// </summary>
    public buff[] buffsToChoose;
    bool addedOne;
    /// <summary>
    /// Per-tier counts of the three buff offers at indexes 0 to 2; they always sum to 3.
    /// </summary>
    int[] tiers;
    /// <summary>
    /// Total weight of one buff tier during a weighted pick.
    /// </summary>
    int chanceSumVal;
    /// <summary>
    /// Running weight total that is compared against the roll to find the picked buff.
    /// </summary>
    int chanceSumValComparer;
    /// <summary>
    /// Buffs from buffsSO that pass CompareBuffToPrerequisites. They are rebuilt on each pick as
    /// new singleBuff objects, so zeroing a weight here leaves the buffsSO entries as they were.
    /// </summary>
    List<singleBuff> tier1;
    List<singleBuff> tier2;
    List<singleBuff> tier3;
    /// <summary>
    /// The three lists in tier order, so a tier number from 0 to 2 indexes straight into them.
    /// </summary>
    List<List<singleBuff>> myTiers;
    /// <summary>
    /// Multiplier for gold rewards. It is 1 unless an upgrade raises it; the gem branch sets it
    /// back to 1 before use.
    /// </summary>
    float cash;
    /// <summary>
    /// Percentage points taken off both buff-tier thresholds, shifting the three offers toward
    /// higher tiers.
    /// </summary>
    int buffMod;
    /// <summary>
    /// Biome index 0 to 4 set by UpdateRocks. It keeps its previous value when pathName matches
    /// none of the listed names.
    /// </summary>
    int biomeNr;
    /// <summary>
    /// Shared loop index reused by many methods, including CloneRun, GenerateRun, UpdateRocks and
    /// the recruit pools; each user resets it before use.
    /// </summary>
    int counter;
    /// <summary>
    /// Set once the region banner is shown; ShowDialogFlyChat then waits two extra seconds.
    /// </summary>
    bool showingRegion;
    /// <summary>
    /// Region banner images, shown in Start for non-tutorial, non-prologue paths and dissolved by
    /// HideRegion.
    /// </summary>
    public Image regionNr;
    public Image regionText;
    /// <summary>
    /// regionNrSprs is indexed by islandNumber. regionTextSprs is indexed by biome in the order
    /// fire, nature, arcana, desert, ice.
    /// </summary>
    public Sprite[] regionNrSprs;
    public Sprite[] regionTextSprs;
    public Image cheatAI;
    /// <summary>
    /// Tracks the cheat button's on/off state for CheatAI.
    /// </summary>
    bool cheatAIOn;
    /// <summary>
    /// Start-of-run boon showcase, opened by AfterDialog on island 0 when start buffs exist.
    /// </summary>
    public BoonsStart boonStart;

    #endregion


    /// <summary>
    /// Subscribes to the space key so that a press advances the open dialog.
    /// </summary>
    private void OnEnable()
    {
        InputManager.SpacePressedAction.started += On_SkipToNextDialoguePhrase;
    }

    /// <summary>
    /// SpacePressedAction is reached through the class rather than an instance. The handler is
    /// removed here so the event does not keep calling this component after it is disabled or its
    /// scene unloads.
    /// </summary>
    private void OnDisable()
    {
        InputManager.SpacePressedAction.started -= On_SkipToNextDialoguePhrase;
    }

    private void Awake()
    {
        // Awake runs before the scene's Start calls, so components starting in the same frame see
        // the flag already set.
        GM.updateVisuals = true;
    }

    private void Start()
    {
        // Marks the flight scene, story play, AI play and hand placement. The dialog coroutines
        // below check playingOnScene before opening anything.
        GM.playingOnScene = sceneOn.fly;
        GM.playingStory = true;
        GM.key_Data.aiPlaying = true;
        GM.key_Data.handPlacePrimals = true;

        // Cached so heal encounters and the dialog coroutines can call EquipmentManager directly.
        equipment = equipmentObj.GetComponent<EquipmentManager>();

        // A new story resets pathName, islandNumber and pathProgression to their starting values.
        // This must happen before the run lookup below, which reads them.
        if (GM.key_Data.initNewStory)
        {
            InitNewStory();
        }

        // Pillar and perch sprites depend only on pathName, so they are set before the map is
        // built.
        UpdateRocks();
        rocksObj.SetActive(true);
        UpdateBank();

        // pathProgression 0 means no row has been passed yet, so the template is cloned and its
        // grid built. Later returns to this scene skip this block and reuse the saved currentRun
        // with its grid.
        if (GM.key_Data.pathProgression == 0)
        {

            // Every template whose runName matches pathName is cloned into currentRun.
            foreach (run r in runSO.runs)
            {
                if (r.runName == GM.key_Data.pathName)
                {
                    // Cloned first so GenerateRun, PlanFights and the gem doubling below change
                    // the copy, not the asset.
                    GM.key_Data.currentRun = CloneRun(r);
                    if (!r.handMadeRun)
                    {
                        // Procedural templates get a random grid; GenerateRun also calls
                        // PlanFights at its end.
                        GenerateRun();
                    }
                    else
                    {
                        // Hand-made templates keep their grid. PlanFights adds random fights only
                        // when the grid has more combat rows than prepared fights.
                        PlanFights(GM.key_Data.currentRun.PremadeChoices);
                    }
                    // Event 15 doubles the gem range of this run's copy, for example 10–20 becomes
                    // 20–40.
                    if (GM.key_Data.baseEventNr == 15)
                    {
                        GM.key_Data.currentRun.gemsMin *= 2;
                        GM.key_Data.currentRun.gemsMax *= 2;
                    }
                }
            }

            // The region banner is skipped for the two tutorial paths and the two prologue paths.
            if (GM.key_Data.pathName != "tutorial" && GM.key_Data.pathName != "tutorial2" && GM.key_Data.pathName != "prologue0" && GM.key_Data.pathName != "prologue1")
            {
                // Indexed by islandNumber, so regionNrSprs needs an entry for every island
                // reached.
                regionNr.sprite = regionNrSprs[GM.key_Data.islandNumber];
                // The biome picks the region text. A biome outside these five leaves the sprite as
                // it was set in the scene.
                if(GM.key_Data.currentRun.biomeToRun == biome.fire)
                {
                    regionText.sprite = regionTextSprs[0];
                }
                if (GM.key_Data.currentRun.biomeToRun == biome.nature)
                {
                    regionText.sprite = regionTextSprs[1];
                }
                if (GM.key_Data.currentRun.biomeToRun == biome.arcana)
                {
                    regionText.sprite = regionTextSprs[2];
                }
                if (GM.key_Data.currentRun.biomeToRun == biome.desert)
                {
                    regionText.sprite = regionTextSprs[3];
                }
                if (GM.key_Data.currentRun.biomeToRun == biome.ice)
                {
                    regionText.sprite = regionTextSprs[4];
                }
                regionNr.gameObject.SetActive(true);
                regionText.gameObject.SetActive(true);
                // HideRegion dissolves the banner after two seconds; showingRegion makes the
                // opening dialog wait for it.
                StartCoroutine(HideRegion());
                showingRegion = true;
            }
            
        }
       

        // The map draws from the same array that GenerateRun or the template filled in.
        mm.choices = GM.key_Data.currentRun.PremadeChoices;

        // The biome is passed to the map as its int value.
        mm.biome = (int)GM.key_Data.currentRun.biomeToRun;
        // The iterator runs one row behind pathProgression, for example progression 3 gives
        // iterator 2. At 0 it stays 0.
        if (GM.key_Data.pathProgression > 0)
        {
            mm.iterator = GM.key_Data.pathProgression - 1;
        }
        else
        {
            mm.iterator = 0;
        }
        // Movement stays locked until AfterDialog or InitMoveMap sets canGoForward.
        mm.GenerateMap(true);
        mm.canGoForward = false;

        // Removes the entry at index 7 once per Start, trimming a team of 8 back to 7.
        if (GM.key_Data.team.Count > 7)
        {
            GM.key_Data.team.RemoveAt(7);
        }

        // A dialog left open from an earlier scene is closed before a new one is queued.
        if (GM.showingDialog || GM.showingDialogPrimal)
        {
            DialogManager.instance.HideDialog(false);
        }

        // No opening dialog is queued while a reward is still being chosen.
        if (!GM.choosingReward)
        {
            StartCoroutine(ShowDialogFlyChat());
        }

        GM.key_Data.flightInitiatedOnce = true;
    }
    /// <summary>
    /// Input callback for space. It advances the dialog only in the started phase and only while a
    /// dialog is shown.
    /// </summary>
    private void On_SkipToNextDialoguePhrase(InputAction.CallbackContext context)
    {
        if (!context.started)
        {
            return;
        }
        if(!GM.showingDialog)
        {
            return;
        }
        DialogManager.instance.ShowNextPhrase();
    }
    /// <summary>
    /// Waits two seconds, then starts the dissolve-out on both banner images.
    /// </summary>
    IEnumerator HideRegion()
    {
        yield return new WaitForSeconds(2);

        regionNr.gameObject.GetComponent<DissolveThisObject>().dissolveDisappear = true;
        regionNr.gameObject.GetComponent<DissolveThisObject>().DissolveObject();
        regionText.gameObject.GetComponent<DissolveThisObject>().dissolveDisappear = true;
        regionText.gameObject.GetComponent<DissolveThisObject>().DissolveObject();
    }
    /// <summary>
    /// Resets the per-run state in GM.key_Data for island 0. It then fills the starting team from
    /// the event or path, sets starting cash, grants start buffs and event buffs, and clears the
    /// timers and kill counters.
    /// </summary>
    private void InitNewStory()
    {
        GM.key_Data.team = new List<primalToSpawn>();
        GM.key_Data.buffs = new List<buff>();

        GM.key_Data.pathProgression = 0;
        GM.key_Data.islandNumber = 0;
        GM.key_Data.fightNumber = 0;
        GM.key_Data.previousPressed = -1;
        // Starts on the first entry of allBiomesInOrder, since islandNumber was just set to 0.
        GM.key_Data.pathName = GM.key_Data.allBiomesInOrder[GM.key_Data.islandNumber];
        GM.key_Data.timer = 180;

        // Events 7 and 8 replace the path's starting team entirely. Every other case adds the path
        // team and then any event extras on top.
        if (GM.key_Data.baseEventNr == 7) //event "Mecha Fish"
        {
            // Team entries use 0 as the first constructor argument; the enemies built in
            // ChoosePrimalsToFight use 1.
            GM.key_Data.team.Add(new primalToSpawn(0, "CrystalFrog", 60, true, false));
            GM.key_Data.team.Add(new primalToSpawn(0, "CrystalFrog", 60, true, false));
            GM.key_Data.team.Add(new primalToSpawn(0, "CrystalFrog2", 60, true, false));
        }
        else if (GM.key_Data.baseEventNr == 8) //event "Quadro-Jams"
        {
            GM.key_Data.team.Add(new primalToSpawn(0, "AM_Gavis", 60, true, false));
            GM.key_Data.team.Add(new primalToSpawn(0, "AM_Gavis", 60, true, false));
            GM.key_Data.team.Add(new primalToSpawn(0, "AL_Purales", 60, true, false));
        }
        else
        {
            // The path name picks the base team. Names not listed here start with an empty team
            // unless an event adds members.
            if (GM.key_Data.pathName == "tutorial") //tutorial1
            {
                GM.key_Data.team.Add(new primalToSpawn(0, "IceGolem", 60, true, false));
            }
            if (GM.key_Data.pathName == "tutorial2")
            {
                GM.key_Data.team.Add(new primalToSpawn(0, "IceGolem", 60, true, false));
                GM.key_Data.team.Add(new primalToSpawn(0, "FlowerMan", 60, true, false));
            }
            if (GM.key_Data.pathName == "prologue0")
            {
                GM.key_Data.team.Add(new primalToSpawn(0, "IceGolem", 60, true, false));
            }
            if (GM.key_Data.pathName == "prologue1")
            {
                GM.key_Data.team.Add(new primalToSpawn(0, "IceGolem", 60, true, false));
            }
            if (GM.key_Data.pathName == "fire1")
            {
                GM.key_Data.team.Add(new primalToSpawn(0, "AP_Carabus", 60, true, false));
                GM.key_Data.team.Add(new primalToSpawn(0, "AO_Quatropus", 60, true, false));
            }
            if (GM.key_Data.pathName == "nature1")
            {
                GM.key_Data.team.Add(new primalToSpawn(0, "FlowerMan", 60, true, false));
                GM.key_Data.team.Add(new primalToSpawn(0, "AZ_Mushroom", 60, true, false));
            }
            if (GM.key_Data.pathName == "arcana1")
            {
                GM.key_Data.team.Add(new primalToSpawn(0, "CrystalFrog", 60, true, false));
                GM.key_Data.team.Add(new primalToSpawn(0, "AU_Instabirepus", 60, true, false));
            }
            if (GM.key_Data.pathName == "desert1")
            {
                GM.key_Data.team.Add(new primalToSpawn(0, "Moth", 60, true, false));
                GM.key_Data.team.Add(new primalToSpawn(0, "AS_Pulsio", 60, true, false));
            }
            if (GM.key_Data.pathName == "ice1")
            {
                GM.key_Data.team.Add(new primalToSpawn(0, "IceGolem", 60, true, false));
                GM.key_Data.team.Add(new primalToSpawn(0, "AM_Gavis", 60, true, false));
            }

            // Event extras stack on the path team, for example event 1 on fire1 gives AP_Carabus,
            // AO_Quatropus and two JoustingBot.
            if (GM.key_Data.baseEventNr == 1)
            {
                GM.key_Data.team.Add(new primalToSpawn(0, "JoustingBot", 60, true, false));
                GM.key_Data.team.Add(new primalToSpawn(0, "JoustingBot", 60, true, false));
            }
            if (GM.key_Data.baseEventNr == 2)
            {
                GM.key_Data.team.Add(new primalToSpawn(0, "GunnerBot", 60, true, false));
            }
            // Event 3 adds two spirits that match the starting path's biome.
            if (GM.key_Data.pathName == "fire1" && GM.key_Data.baseEventNr == 3)
            {
                GM.key_Data.team.Add(new primalToSpawn(0, "AK_FireSpirit", 60, true, false));
                GM.key_Data.team.Add(new primalToSpawn(0, "AK_FireSpirit", 60, true, false));
            }
            if (GM.key_Data.pathName == "nature1" && GM.key_Data.baseEventNr == 3)
            {
                GM.key_Data.team.Add(new primalToSpawn(0, "AY_NatureSpirit", 60, true, false));
                GM.key_Data.team.Add(new primalToSpawn(0, "AY_NatureSpirit", 60, true, false));
            }
            if (GM.key_Data.pathName == "arcana1" && GM.key_Data.baseEventNr == 3)
            {
                GM.key_Data.team.Add(new primalToSpawn(0, "AH_ArcanaSpirit", 60, true, false));
                GM.key_Data.team.Add(new primalToSpawn(0, "AH_ArcanaSpirit", 60, true, false));
            }
            if (GM.key_Data.pathName == "desert1" && GM.key_Data.baseEventNr == 3)
            {
                GM.key_Data.team.Add(new primalToSpawn(0, "AI_DesertSpirit", 60, true, false));
                GM.key_Data.team.Add(new primalToSpawn(0, "AI_DesertSpirit", 60, true, false));
            }
            if (GM.key_Data.pathName == "ice1" && GM.key_Data.baseEventNr == 3)
            {
                GM.key_Data.team.Add(new primalToSpawn(0, "AJ_IceSpirit", 60, true, false));
                GM.key_Data.team.Add(new primalToSpawn(0, "AJ_IceSpirit", 60, true, false));
            }

            if (GM.key_Data.baseEventNr == 22)
            {
                GM.key_Data.team.Add(new primalToSpawn(0, "JoustingBot", 60, true, false));
            }
        }

        // Cleared so a later Start with the same save does not rebuild the story.
        GM.key_Data.initNewStory = false;

        // Upgrades are checked from the highest (81) down, so only the best owned one applies.
        // overload[9] above 0 cancels them all.
        GM.key_Data.cash = 0;

        if (GM.key_Data.overload[9] > 0)
        {
            GM.key_Data.cash = 0;
        }
        else if (GM.key_Data.upgrades[81])
        {
            GM.key_Data.cash = 200;
        }
        else if (GM.key_Data.upgrades[80])
        {
            GM.key_Data.cash = 150;
        }
        else if (GM.key_Data.upgrades[79])
        {
            GM.key_Data.cash = 100;
        }
        else if (GM.key_Data.upgrades[78])
        {
            GM.key_Data.cash = 50;
        }

        // Event 16 is added after the upgrade value, even when overload left it at 0. For example,
        // upgrades[80] plus event 16 gives 250.
        if (GM.key_Data.baseEventNr == 16)
        {
            GM.key_Data.cash += 100;
        }

        // Called after the team is built, because buff prerequisites are counted from the team. It
        // runs before the event buffs below, so those take no part in its duplicate reroll or
        // unique checks.
        AddBuffsRunStart();

        // Event buffs are appended after the start grant.
        if (GM.key_Data.baseEventNr == 4)
        {
            GM.key_Data.buffs.Add(buff.fightersStrength2);
        }

        if (GM.key_Data.baseEventNr == 5)
        {
            GM.key_Data.buffs.Add(buff.steadyFire2);
        }

        if (GM.key_Data.baseEventNr == 9)
        {
            GM.key_Data.buffs.Add(buff.furtherReach);
        }
        // Event 6 grants the boon that matches the starting path's biome.
        if (GM.key_Data.pathName == "fire1" && GM.key_Data.baseEventNr == 6)
        {
            GM.key_Data.buffs.Add(buff.fireBoon2);
        }

        if (GM.key_Data.pathName == "nature1" && GM.key_Data.baseEventNr == 6)
        {
            GM.key_Data.buffs.Add(buff.natureBoon2);
        }

        if (GM.key_Data.pathName == "arcana1" && GM.key_Data.baseEventNr == 6)
        {
            GM.key_Data.buffs.Add(buff.arcanaBoon2);
        }

        if (GM.key_Data.pathName == "desert1" && GM.key_Data.baseEventNr == 6)
        {
            GM.key_Data.buffs.Add(buff.desertBoon2);
        }

        if (GM.key_Data.pathName == "ice1" && GM.key_Data.baseEventNr == 6)
        {
            GM.key_Data.buffs.Add(buff.iceBoon2);
        }


        GM.key_Data.currentTime = 0;
        GM.key_Data.primalsLost = 0;
        GM.key_Data.primalsKilled = 0;

        // Test hook: opens the configured test dialog branch at once.
        if (GM.testDialogs)
        {
            GM.showingDialog = true;
            DialogManager.instance.ShowDialog(GM.testBranch);
        }
    }
    /// <summary>
    /// Zeroes every primal's counters and defeat flags, recounts the non-repeatable conversations
    /// of its dialog branch into allDialogs, and saves.
    /// </summary>
    private void ResetStats()
    {
        foreach (PrimalStats p in stats.allPrimalsStats)
        {
            p.runsCompleted = 0;
            p.deaths = 0;
            p.dialogsDone = 0;
            p.allDialogs = 0;

            // Maps the code name to its dialog branch; PairPrimalsNameWithConvo returns
            // conversationType.empty for names it does not list.
            whichConversation = PairPrimalsNameWithConvo(p.codeName);

            foreach (Dialogbranch d in dialogs.dialogBranches)
            {
                if (d.whichBranch == whichConversation)
                {
                    foreach (Conversation c in d.conversations)
                    {
                        // Only non-repeatable conversations count toward allDialogs.
                        if (!c.isRepeatable)
                        {
                            p.allDialogs++;
                        }
                    }
                }
            }

            p.inferiaDefeated = false;
            p.hortensiusDefeated = false;
            p.absconditumDefeated = false;
            p.catusDefeated = false;
            p.maestitiaDefeated = false;

            // IceGolem starts with both recruit counters at 1; every other primal starts at 0.
            if (p.codeName != "IceGolem")
            {
                p.timesCouldBeRecruited = 0;
                p.timesRecruited = 0;
            }
            else
            {
                p.timesCouldBeRecruited = 1;
                p.timesRecruited = 1;
            }
        }

        // Saves through OptionsManager with false, the same argument every save in this class
        // passes.
        OptionsManager.instance.SerializeJson_Save(false);
    }

    /// <summary>
    /// Plays the sound for a button with no effect.
    /// </summary>
    public void EmptySound()
    {
        AudioManager.instance.PlaySound("button_empty");
    }
    /// <summary>
    /// Dispatches the encounter picked on the map. Each branch tests encounterSelected on its own.
    /// Reward screens set GM.choosingReward, while combat and boss fill GM.primalsToFetch and load
    /// FightScene.
    /// </summary>
    public void GoToNextChoice()
    {
        AudioManager.instance.PlaySound("flight_forward");
        mm.tooltip.SetActive(false);
        // Stored before dispatch, because the fallback enemy generation in ChoosePrimalsToFight
        // checks it to flag bosses.
        GM.key_Data.lastEncounter = mm.encounterSelected;

        if (mm.encounterSelected == mapEncounter.boon)
        {
            RocksIn();
            // Start skips the opening dialog while this flag is set; AfterCash clears it.
            GM.choosingReward = true;
            ChooseBuffsToAdd();
            PrimalInfoGo.SetActive(true);
            // Reads indexes 0 to 2, so ChooseBuffsToAdd must have filled all three slots.
            PrimalInfoGo.GetComponent<PrimalInfo>().ShowBuffChoice(buffsToChoose[0], buffsToChoose[1], buffsToChoose[2], true);
        }
        if (mm.encounterSelected == mapEncounter.recruit)
        {
            RocksIn();
            GM.choosingReward = true;
            // Rolls three names, then opens the primal choice panel with them.
            ChoosePrimalsToRecruit();
            PrimalInfoGo.SetActive(true);
            PrimalInfoGo.GetComponent<PrimalInfo>().ShowPrimalChoice(primalsToChoose[0], primalsToChoose[1], primalsToChoose[2], true);
        }
        if (mm.encounterSelected == mapEncounter.heal)
        {
            // Heal runs through EquipmentManager; AfterHeal advances the path afterwards.
            equipment.InitHeal();
            GM.choosingReward = true;
        }
        if (mm.encounterSelected == mapEncounter.combat)
        {
            // Clears the merchant flag, builds the enemy list, swaps wind for fight music and
            // loads the fight.
            GM.key_Data.justVisitedMerchant = false;
            ChoosePrimalsToFight(false);
            AudioManager.instance.StopSound("Wind_1");
            // Regex.Match with a plain word is a substring test. The first key found in pathName
            // picks the track. A name with none of the keys logs an error, and the scene still
            // loads.
            if (Regex.Match(GM.key_Data.pathName, "tutorial").Success)
            {
                AudioManager.instance.PlayMusic(MusicType.fightMecha);
            }
            else if (Regex.Match(GM.key_Data.pathName, "fire").Success)
            {
                AudioManager.instance.PlayMusic(MusicType.fight0);
            }
            else if (Regex.Match(GM.key_Data.pathName, "nature").Success)
            {
                AudioManager.instance.PlayMusic(MusicType.fight1);
            }
            else if (Regex.Match(GM.key_Data.pathName, "arcana").Success)
            {
                AudioManager.instance.PlayMusic(MusicType.fight2);
            }
            else if (Regex.Match(GM.key_Data.pathName, "desert").Success)
            {
                AudioManager.instance.PlayMusic(MusicType.fight3);
            }
            else if (Regex.Match(GM.key_Data.pathName, "ice").Success)
            {
                AudioManager.instance.PlayMusic(MusicType.fight4);
            }
            else if (Regex.Match(GM.key_Data.pathName, "prologue").Success)
            {
                AudioManager.instance.PlayMusic(MusicType.fight1);
            }
            else
            {
                Debug.LogError("Music cannot be played - path name was incorrect!");
            }
            SceneManager.LoadScene("FightScene");
        }
        if (mm.encounterSelected == mapEncounter.gold)
        {
            RocksIn();
            GM.choosingReward = true;
            // The gold multiplier starts at 1. overload[9] above 1 keeps it there; otherwise the
            // highest owned upgrade from 68 down to 65 applies.
            cash = 1;

            if (GM.key_Data.overload[9] > 1)
            {
                cash = 1;
            }
            else if (GM.key_Data.upgrades[68])
            {
                cash *= 1.4f;
            }
            else if (GM.key_Data.upgrades[67])
            {
                cash *= 1.3f;
            }
            else if (GM.key_Data.upgrades[66])
            {
                cash *= 1.2f;
            }
            else if (GM.key_Data.upgrades[65])
            {
                cash *= 1.1f;
            }
            valve.gameObject.SetActive(true);
            // Min and max are scaled and then truncated. For example, goldMin 10 and goldMax 30
            // with upgrades[65] give 11 and 33. The final bool is true for gold and false for
            // gems.
            valve.GetCurrency((int)(GM.key_Data.currentRun.goldMin * cash), (int)(GM.key_Data.currentRun.goldMax * cash), true);

        }
        if (mm.encounterSelected == mapEncounter.gems)
        {
            RocksIn();
            GM.choosingReward = true;
            // Gems use the run's range unscaled, apart from the doubling applied in Start for
            // event 15.
            cash = 1;
            valve.gameObject.SetActive(true);
            valve.GetCurrency((int)(GM.key_Data.currentRun.gemsMin * cash), (int)(GM.key_Data.currentRun.gemsMax * cash), false);
        }
        if (mm.encounterSelected == mapEncounter.trade)
        {
            // Hides the bank, rolls both buffs and recruits, and opens the merchant panel
            // alongside the merchant dialog.
            BankObj.SetActive(false);
            GM.choosingReward = true;
            // Set on trade and cleared by combat and boss encounters.
            GM.key_Data.justVisitedMerchant = true;
            ChooseBuffsToAdd();
            ChoosePrimalsToRecruit();
            PrimalInfoGo.SetActive(true);
            // ShowMerchantChoice is a coroutine, so it is started rather than called.
            StartCoroutine(PrimalInfoGo.GetComponent<PrimalInfo>().ShowMerchantChoice(primalsToChoose[0], primalsToChoose[1], primalsToChoose[2], buffsToChoose[0], buffsToChoose[1], buffsToChoose[2]));
            GM.showingDialogMerchant = true;
            StartCoroutine(ShowDialogMerchant());
            AudioManager.instance.PlayMusic(MusicType.merchant);
        }
        // Mirrors combat, but with the run's bossFight list and the boss tracks.
        if (mm.encounterSelected == mapEncounter.boss)
        {
            GM.key_Data.justVisitedMerchant = false;
            ChoosePrimalsToFight(true);
            AudioManager.instance.StopSound("Wind_1");
            if (Regex.Match(GM.key_Data.pathName, "tutorial").Success)
            {
                AudioManager.instance.PlayMusic(MusicType.bossMecha);
            }
            else if (Regex.Match(GM.key_Data.pathName, "fire").Success)
            {
                AudioManager.instance.PlayMusic(MusicType.boss0);
            }
            else if (Regex.Match(GM.key_Data.pathName, "nature").Success)
            {
                AudioManager.instance.PlayMusic(MusicType.boss1);
            }
            else if (Regex.Match(GM.key_Data.pathName, "arcana").Success)
            {
                AudioManager.instance.PlayMusic(MusicType.boss2);
            }
            else if (Regex.Match(GM.key_Data.pathName, "desert").Success)
            {
                AudioManager.instance.PlayMusic(MusicType.boss3);
            }
            else if (Regex.Match(GM.key_Data.pathName, "ice").Success)
            {
                AudioManager.instance.PlayMusic(MusicType.boss4);
            }
            else if (Regex.Match(GM.key_Data.pathName, "prologue").Success)
            {
                AudioManager.instance.PlayMusic(MusicType.boss1);
            }
            else
            {
                Debug.LogError("Music cannot be played - path name was incorrect!");
            }
            SceneManager.LoadScene("FightScene");
        }
    }

    /// <summary>
    /// Mouse-button counterpart of the space-key handler: advances the dialog while one is shown.
    /// </summary>
    public void LmbDialogSkip()
    {
        if(GM.showingDialog)
        {
            DialogManager.instance.ShowNextPhrase();
        }
    }

    /// <summary>
    /// Waits 1.5 seconds, then opens the merchant conversation if GM still reports the flight
    /// scene. Each of the five biome branches opens the same conversation.
    /// </summary>
    IEnumerator ShowDialogMerchant()
	{
        yield return new WaitForSeconds(1.5f);
        if (GM.playingOnScene == sceneOn.fly)
		{
            // Equipment is closed before the dialog opens over it.
            equipment.CloseEquipment();
            if (GM.key_Data.currentRun.biomeToRun == biome.fire)
            {
                DialogManager.instance.ShowDialog(conversationType.speakWithEsurius);
            }
            else if (GM.key_Data.currentRun.biomeToRun == biome.nature)
            {
                DialogManager.instance.ShowDialog(conversationType.speakWithEsurius);
            }
            else if (GM.key_Data.currentRun.biomeToRun == biome.arcana)
            {
                DialogManager.instance.ShowDialog(conversationType.speakWithEsurius);
            }
            else if (GM.key_Data.currentRun.biomeToRun == biome.desert)
            {
                DialogManager.instance.ShowDialog(conversationType.speakWithEsurius);
            }
            else if (GM.key_Data.currentRun.biomeToRun == biome.ice)
            {
                DialogManager.instance.ShowDialog(conversationType.speakWithEsurius);
            }
        }
    }

    /// <summary>
    /// Rolls a tier for each of the three recruit offers and builds a biome-weighted pool per tier.
    /// It shuffles each pool and takes the needed count from its front, then counts the offers in
    /// the stats asset.
    /// </summary>
    public void ChoosePrimalsToRecruit()
    {
        primalTiersToChoose = new int[3];
        primalsToChoose = new List<string>();

        for (int i = 0; i < 3; i++)
        {
            // Rolls 0–99. For example, primalTier1Chance 70 and primalTier2Chance 95 give the
            // first tier on 0–70, the second on 71–95 and the third on 96–99.
            randomRoll = UnityEngine.Random.Range(0, 100);
            if (randomRoll <= GM.key_Data.currentRun.primalTier1Chance)
            {
                primalTiersToChoose[0]++;
            }
            else if (randomRoll <= GM.key_Data.currentRun.primalTier2Chance)
            {
                primalTiersToChoose[1]++;
            }
            else
            {
                primalTiersToChoose[2]++;
            }
        }

        //TIER3
        primalPool = new List<string>();
        counter = 0;
        // Each pool takes every name from the entry matching the run's biome. From the other
        // entries 0–4, a name is added only when a 0–1 roll exceeds colorBias, so a colorBias of 1
        // keeps the pool to the biome's own list.
        foreach (primalRecruitBase x in primalsTier3)
        {
            if (counter == (int)GM.key_Data.currentRun.biomeToRun)
            {
                foreach (string y in x.primalNames)
                {
                    primalPool.Add(y);
                }
            }
            else if (counter < 5)
            {
                foreach (string y in x.primalNames)
                {
                    if (UnityEngine.Random.Range(0f, 1f) > GM.key_Data.currentRun.colorBias)
                    {
                        primalPool.Add(y);
                    }
                }
            }
            counter++;
        }
        // Shuffles the pool (Fisher–Yates), then takes the first primalTiersToChoose[2] entries;
        // the pool must hold at least that many names.
        Shuffle(primalPool);
        for (int i = 0; i < primalTiersToChoose[2]; i++)
        {
            primalsToChoose.Add(primalPool[i]);
        }


        //TIER2
        primalPool = new List<string>();
        counter = 0;
        foreach (primalRecruitBase x in primalsTier2)
        {
            if (counter == (int)GM.key_Data.currentRun.biomeToRun)
            {
                foreach (string y in x.primalNames)
                {
                    primalPool.Add(y);
                }
            }
            else if (counter < 5)
            {
                foreach (string y in x.primalNames)
                {
                    if (UnityEngine.Random.Range(0f, 1f) > GM.key_Data.currentRun.colorBias)
                    {
                        primalPool.Add(y);
                    }
                }
            }
            counter++;
        }
        Shuffle(primalPool);
        for (int i = 0; i < primalTiersToChoose[1]; i++)
        {
            primalsToChoose.Add(primalPool[i]);
        }

        //TIER1
        primalPool = new List<string>();
        counter = 0;
        foreach (primalRecruitBase x in primalsTier1)
        {
            if (counter == (int)GM.key_Data.currentRun.biomeToRun)
            {
                foreach (string y in x.primalNames)
                {
                    primalPool.Add(y);
                }
            }
            else if (counter < 5)
            {
                foreach (string y in x.primalNames)
                {
                    if (UnityEngine.Random.Range(0f, 1f) > GM.key_Data.currentRun.colorBias)
                    {
                        primalPool.Add(y);
                    }
                }
            }
            counter++;
        }
        Shuffle(primalPool);
        for (int i = 0; i < primalTiersToChoose[0]; i++)
        {
            primalsToChoose.Add(primalPool[i]);
        }

        //update recruitment stats
        foreach(PrimalStats p in stats.allPrimalsStats)
        {
            // Each stats entry whose code name is among the three offers gains one, so a name
            // offered twice still adds one per entry.
            if (p.codeName == primalsToChoose[0] || p.codeName == primalsToChoose[1] || p.codeName == primalsToChoose[2])
            {
                p.timesCouldBeRecruited++;
            }
        }
    }
    /// <summary>
    /// Fills GM.primalsToFetch with the enemies followed by the player's team and sets
    /// GM.mapToLoad. Boss fights use the run's bossFight. Other fights use the planned fight at
    /// index fightNumber, with random generation as a fallback.
    /// </summary>
    void ChoosePrimalsToFight(bool boss)
    {
        GM.primalsToFetch = new List<primalToSpawn>();
        enemiesToSpawn = new List<primalToSpawn>();
        if (boss)
        {
            counter = 0;
            foreach (string p in GM.key_Data.currentRun.bossFight.enemiesToSpawn)
            {
                // The first entry of the boss list is flagged as the boss; the rest are ordinary
                // enemies.
                if (counter == 0)
                {
                    enemiesToSpawn.Add(new primalToSpawn(1, p, 60, true, true));
                }
                else
                {
                    enemiesToSpawn.Add(new primalToSpawn(1, p, 60, true, false));
                }
                counter++;
            }

            GM.mapToLoad = GM.key_Data.currentRun.bossFight.mapToGenerate;
        }
        else
        {
            // PlanFights prepares at least one fight per row that holds combat, so this index
            // normally exists.
            if(GM.key_Data.currentRun.fightsToOpenWith.Length > GM.key_Data.fightNumber)
            {
                foreach (string p in GM.key_Data.currentRun.fightsToOpenWith[GM.key_Data.fightNumber].enemiesToSpawn)
                {
                    enemiesToSpawn.Add(new primalToSpawn(1, p, 60, true, false));
                }
                GM.mapToLoad = GM.key_Data.currentRun.fightsToOpenWith[GM.key_Data.fightNumber].mapToGenerate;

            }
            else
            {
                Debug.LogError("THIS SHOULDN'T TRIGGER. FIGHT NOT PREGENERATED DURING RUN GEN");
                // The fallback map name is "random" plus the biome number, the same form
                // PlanFights uses.
                GM.mapToLoad = "random" + (int)GM.key_Data.currentRun.biomeToRun;

                // The enemy count follows numberOfEnemiesGrowth by fight number and holds at its
                // last value past the end, for example {2,3,4} gives 4 for fight 5.
                if (GM.key_Data.currentRun.numberOfEnemiesGrowth.Length > GM.key_Data.fightNumber)
                {
                    howManyEnemies = GM.key_Data.currentRun.numberOfEnemiesGrowth[GM.key_Data.fightNumber];
                }
                else
                {
                    howManyEnemies = GM.key_Data.currentRun.numberOfEnemiesGrowth.Last();
                }


                for (int i = 0; i < howManyEnemies; i++)
                {
                    // Thresholds are cumulative: a roll of 0–99 is compared with enemyTier0Chance,
                    // then Tier1, then Tier2, and anything above them is tier 3.
                    randomRoll = UnityEngine.Random.Range(0, 100);
                    if (randomRoll <= GM.key_Data.currentRun.enemyTier0Chance)
                    {
                        nextPrimalTier = 0;
                    }
                    else if (randomRoll <= GM.key_Data.currentRun.enemyTier1Chance)
                    {
                        nextPrimalTier = 1;
                    }
                    else if (randomRoll <= GM.key_Data.currentRun.enemyTier2Chance)
                    {
                        nextPrimalTier = 2;
                    }
                    else
                    {
                        nextPrimalTier = 3;
                    }
                    // Bot runs take tiers 0 and 1 from the list at index 5; tiers 2 and 3 always
                    // use the biome's list.
                    if (nextPrimalTier == 0 && !GM.key_Data.currentRun.changeSpritesToBots)
                    {
                        nextPrimalName = primalsTier0[(int)GM.key_Data.currentRun.biomeToRun].primalNames[UnityEngine.Random.Range(0, primalsTier0[(int)GM.key_Data.currentRun.biomeToRun].primalNames.Length)];
                    }
                    else if (nextPrimalTier == 0 && GM.key_Data.currentRun.changeSpritesToBots)
                    {
                        nextPrimalName = primalsTier0[5].primalNames[UnityEngine.Random.Range(0, primalsTier0[5].primalNames.Length)];
                    }

                    if (nextPrimalTier == 1 && !GM.key_Data.currentRun.changeSpritesToBots)
                    {
                        nextPrimalName = primalsTier1[(int)GM.key_Data.currentRun.biomeToRun].primalNames[UnityEngine.Random.Range(0, primalsTier1[(int)GM.key_Data.currentRun.biomeToRun].primalNames.Length)];
                    }
                    else if (nextPrimalTier == 1 && GM.key_Data.currentRun.changeSpritesToBots)
                    {
                        nextPrimalName = primalsTier1[5].primalNames[UnityEngine.Random.Range(0, primalsTier1[5].primalNames.Length)];
                    }

                    if (nextPrimalTier == 2)
                    {
                        nextPrimalName = primalsTier2[(int)GM.key_Data.currentRun.biomeToRun].primalNames[UnityEngine.Random.Range(0, primalsTier2[(int)GM.key_Data.currentRun.biomeToRun].primalNames.Length)];
                    }
                    if (nextPrimalTier == 3)
                    {
                        nextPrimalName = primalsTier3[(int)GM.key_Data.currentRun.biomeToRun].primalNames[UnityEngine.Random.Range(0, primalsTier3[(int)GM.key_Data.currentRun.biomeToRun].primalNames.Length)];
                    }


                    // An enemy is flagged as boss only when the last encounter was a boss and
                    // primalsSO marks that name as a boss.
                    bossAmongPrimals = false;

                    if (GM.key_Data.lastEncounter == mapEncounter.boss)
                    {
                        foreach (primalInfo p in primalsSO.primalsInfo)
                        {
                            if (p.isBoss && p.primalName == nextPrimalName)
                            {
                                bossAmongPrimals = true;
                            }
                        }
                    }

                    enemiesToSpawn.Add(new primalToSpawn(1, nextPrimalName, 60, true, bossAmongPrimals));
                }
            }
        }

        // Enemies are added to GM.primalsToFetch before the team members, and each enemy name is
        // logged.
        foreach(primalToSpawn p in enemiesToSpawn)
        {
            Debug.Log(p.primalName);
            GM.primalsToFetch.Add(p);
        }
        foreach(primalToSpawn p in GM.key_Data.team)
        {
            GM.primalsToFetch.Add(p);
        }
    }

    /// <summary>
    /// One counter per buffDeterminant, holding how many team members carry each trait.
    /// </summary>
    List<buffCriterium> buffPrerequisites;
    /// <summary>
    /// Rebuilds the trait counts from scratch: every enum value starts at 0, then each team member
    /// adds one per trait listed for its name. Names not listed add nothing, and duplicates count
    /// again.
    /// </summary>
    void CalculateBuffsPrerequisites()
    {
        buffPrerequisites = new List<buffCriterium>();
        // Every enum value gets an entry, so the Find calls below always return an entry, and
        // since it is the list's own object it can be incremented in place.
        foreach (buffDeterminant bd in Enum.GetValues(typeof(buffDeterminant)))
        {
            buffPrerequisites.Add(new buffCriterium(bd, 0));
        }

        foreach (primalToSpawn p in GM.key_Data.team)
        {
            // The early names increment traits directly; later ones pass the same traits as flags
            // to UpdateBuffPrerequisitesForPrimal.
            switch (p.primalName)
            {
                #region base
                //-------- BASE --------

                case "IceGolem":    //checked

                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.blue).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.tank).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.melee).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.shielder).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.iceCreation).amount++;

                    break;
                case "FlowerMan":   //checked

                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.green).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.melee).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.bushInteraction).amount++;

                    break;
                case "Moth":        //checked

                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.yellow).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.flyer).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.pusher).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.ranged).amount++;

                    break;
                case "CrystalFrog": //checked

                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.purple).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.ranged).amount++;

                    break;

                // after this is recruits
                //--------------------------------------------------#

                case "IceGolem2":   //checked

                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.yellow).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.green).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.hybrid).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.melee).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.tank).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.pusher).amount++; //additional pusher here


                    break;
                case "FlowerMan2":  //checked
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.purple).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.blue).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.melee).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.hybrid).amount++;

                    break;
                case "Moth2":       //checked

                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.red).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.flyer).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.ranged).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.fireStarter).amount++;

                    break;
                case "CrystalFrog2":    //checked

                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.blue).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.red).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.hybrid).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.shielder).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.melee).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.fireStarter).amount++;
                    break;

                //--------------------------------------------------#

                case "AZ_Mushroom": //checked

                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.green).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.bushInteraction).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.ranged).amount++;

                    break;
                case "AZ_Mushroom_2":   //checked

                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.blue).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.iceCreation).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.shielder).amount++;

                    break;

                //--------------------------------------------------#

                case "AP_Carabus":  //checked

                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.red).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.tank).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.ranged).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.shielder).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.fireStarter).amount++;

                    break;
                case "AQ_Carcinos": //checked

                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.purple).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.tank).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.melee).amount++;

                    break;
                case "AN_Celebris": //checked

                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.yellow).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.flyer).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.pusher).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.ranged).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.shielder).amount++;

                    break;

                //--------------------------------------------------#

                case "AM_Gavis":    //checked

                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.blue).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.iceCreation).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.flyer).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.ranged).amount++;

                    break;
                case "AU_Instabirepus":     //checked

                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.purple).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.melee).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.flyer).amount++;

                    break;

                case "AR_Prodius":  //checked

                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.green).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.melee).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.shielder).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.tank).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.bushInteraction).amount++; //additional buskInteraction here

                    break;

                case "AS_Pulsio":   //checked

                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.yellow).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.melee).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.pusher).amount++;

                    break;

                case "AL_Purales":      //checked

                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.purple).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.yellow).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.hybrid).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.flyer).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.ranged).amount++;

                    break;
                case "AO_Quatropus":    //checked

                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.red).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.flyer).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.shielder).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.fireStarter).amount++;

                    break;

                case "AT_Raptus":   //checked

                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.green).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.red).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.melee).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.hybrid).amount++;
                    buffPrerequisites.Find(x => x.determinant == buffDeterminant.fireStarter).amount++;

                    break;

                //--------------------------------------------------#

                case "AB_Cornus":                               //checked
                    // Flags follow the parameter order red, green, purple, yellow, blue, hybrid,
                    // unique, tank, melee, ranged, shielder, flyer, fireStarter, bushInteraction,
                    // iceCreation, pusher; here that means blue and melee.
                    UpdateBuffPrerequisitesForPrimal(false, false, false, false, true,
                                                     false, false, false, true, false,
                                                     false, false, false, false, false, false);
                    break;
                case "AAZ_Haren":                               //checked
                    // Adds red, yellow, hybrid, melee and shielder.
                    UpdateBuffPrerequisitesForPrimal(true, false, false, true, false,
                                                     true, false, false, true, false,
                                                     true, false, false, false, false, false);
                    break;
                case "AAY_Venflos":            //checked
                    UpdateBuffPrerequisitesForPrimal(false, true, false, false, false,
                                                     false, false, false, false, true,
                                                     false, false, false, true, false, false);
                    break;
                case "AAX_Obusto":                      //checked
                    UpdateBuffPrerequisitesForPrimal(true, false, true, false, false,
                                                     true, false, false, false, true,
                                                     false, false, false, false, false, false);
                    break;
                case "AAW_Pastinca":        //checked
                    UpdateBuffPrerequisitesForPrimal(false, true, false, false, false,
                                                     false, false, false, false, true, 
                                                     true, false, false, true, false, false);
                    break;
                case "AAV_Brassinca":                           //checked
                    UpdateBuffPrerequisitesForPrimal(false, false, true, false, false,
                                                     false, false, false, false, true,
                                                     true, false, false, false, false, false);
                    break;
                case "AAU_Regia":                       //checked
                    UpdateBuffPrerequisitesForPrimal(false, false, true, false, false,
                                                     false, false, false, true, false,
                                                     false, false, false, false, false, false);
                    break;
                case "AAT_Salia":                   //checked
                    UpdateBuffPrerequisitesForPrimal(false, true, false, false, true,
                                                     true, false, false, true, false,
                                                     true, false, false, true, false, false); 
                    break;
                case "AAS_Biduu":                                   //checked
                    UpdateBuffPrerequisitesForPrimal(false, false, true, false, false,
                                                     false, false, true, true, false, 
                                                     true, true, false, false, false, false); 
                    break;
                case "AAR_Fistuuq":                                 //checked
                    UpdateBuffPrerequisitesForPrimal(false, false, false, false, true,
                                                     false, false, true, true, false,
                                                     true, true, false, false, true, false); 
                    break;
                case "AAQ_Gemi":                                       //checked
                    UpdateBuffPrerequisitesForPrimal(false, true, false, false, false,
                                                     false, false, false, true, false,
                                                     true, true, false, true, false, false); 
                    break;
                case "AAP_Filis":                                  //checked
                    UpdateBuffPrerequisitesForPrimal(false, false, false, false, true,
                                                     false, false, false, true, true, 
                                                     false, true, false, false, true, false); 
                    break;
                case "AAO_Ferrus":                                      //checked
                    UpdateBuffPrerequisitesForPrimal(true, false, false, false, false,
                                                     false, false, false, true, false,
                                                     true, false, false, false, false, false);
                    break;
                case "AAN_Ictus":                       //checked
                    UpdateBuffPrerequisitesForPrimal(false, false, false, true, false,
                                                     false, false, false, true, false,
                                                     false, false, false, false, false, false); 
                    break;
                case "AAM_Dex":                                 //checked
                    UpdateBuffPrerequisitesForPrimal(true, false, false, false, false,
                                                     false, false, false, false, true,
                                                     false, false, true, false, false, false);
                    break;

                //--------------------------------------------------#
                #endregion
                case "AAL_Mir":                                                   //checked
                    // Adds yellow, blue, hybrid, ranged and pusher.
                    UpdateBuffPrerequisitesForPrimal(false, false, false, true, true,
                                                    true, false, false, false, true,
                                                    false, false, false, false, false, true);
                    break;
                case "AAK_Vermir":                                            //checked
                    UpdateBuffPrerequisitesForPrimal(false, false, false, true, false,
                                                    false, false, false, false, true,
                                                    false, true, false, false, false, true);
                    break;
                case "AAJ_Termis":                                       //checked
                    UpdateBuffPrerequisitesForPrimal(true, false, false, false, false,
                                                    false, false, false, false, false,
                                                    true, true, true, false, false, false);
                    break;
                case "AAI_Torquis":                               //checked
                    UpdateBuffPrerequisitesForPrimal(false, false, false, true, false,
                                                    false, false, true, true, false,
                                                    true, false, false, false, false, false);
                    break;
                case "AAH_Burquis":                                 //checked
                    UpdateBuffPrerequisitesForPrimal(false, false, false, false, true,
                                                    true, false, true, true, false,
                                                    true, false, false, false, false, false);
                    break;
                case "AAG_Lumor":                                             //checked
                    UpdateBuffPrerequisitesForPrimal(false, true, false, false, false,
                                                    false, false, true, true, false,
                                                    true, true, false, true, false, false);
                    break;
                case "AAF_Magmir":                                          //checked
                    UpdateBuffPrerequisitesForPrimal(true, false, false, false, false,
                                                    false, false, true, true, false,
                                                    true, true, true, false, false, false);
                    break;
                case "AAE_Serpia":                                    //checked
                    UpdateBuffPrerequisitesForPrimal(false, false, false, false, true,
                                                    false, false, false, false, true,
                                                    true, false, false, false, true, false);
                    break;
                case "AAD_Dracusa":                                      //checked
                    UpdateBuffPrerequisitesForPrimal(false, false, true, false, false,
                                                    false, false, false, false, true,
                                                    false, false, false, false, false, false);
                    break;
                case "AAC_Leo":                                       //checked
                    UpdateBuffPrerequisitesForPrimal(false, false, false, true, false,
                                                    false, false, false, true, false,
                                                    false, false, false, false, false, true);
                    break;
                case "AAB_Deo":                         //checked
                    UpdateBuffPrerequisitesForPrimal(false, true, false, false, false,
                                                    false, false, false, true, false,
                                                    false, false, false, false, false, false);
                    break;
                case "AAAZ_Stigor":                      //checked
                    UpdateBuffPrerequisitesForPrimal(true, false, false, false, false,
                                                    false, false, false, false, true,
                                                    false, false, true, false, false, false);
                    break;
                case "AAAY_Stiria":                            //checked
                    UpdateBuffPrerequisitesForPrimal(false, false, false, false, true,
                                                    false, false, false, false, true,
                                                    true, false, false, false, true, false);
                    break;
                case "AAAX_Magurana":                               //checked
                    UpdateBuffPrerequisitesForPrimal(false, false, true, false, false,
                                                    false, false, false, false, true,
                                                    false, true, false, false, false, false);
                    break;
                case "AAAW_Sabulana":                                          //checked
                    UpdateBuffPrerequisitesForPrimal(false, false, false, true, false,
                                                    false, false, false, false, true,
                                                    false, true, false, false, false, true);
                    break;
            }
        }
    }

    /// <summary>
    /// Adds one to each trait whose flag is true. The parameter order must match the flag order
    /// used in every call in the switch above; swapping two parameters would silently move counts
    /// between traits.
    /// </summary>
    void UpdateBuffPrerequisitesForPrimal(bool red, bool green, bool purple, bool yellow, bool blue,
                                          bool hybrid, bool unique, bool tank, bool melee, bool ranged,
                                          bool shielder, bool flyer, bool fireStarter, bool bushInteraction, bool iceCreation,
                                          bool pusher)
    {
        if (red)
        {
            buffPrerequisites.Find(x => x.determinant == buffDeterminant.red).amount++;
        }
        if (green)
        {
            buffPrerequisites.Find(x => x.determinant == buffDeterminant.green).amount++;
        }
        if (purple)
        {
            buffPrerequisites.Find(x => x.determinant == buffDeterminant.purple).amount++;
        }
        if (yellow)
        {
            buffPrerequisites.Find(x => x.determinant == buffDeterminant.yellow).amount++;
        }
        if (blue)
        {
            buffPrerequisites.Find(x => x.determinant == buffDeterminant.blue).amount++;
        }
        if (hybrid)
        {
            buffPrerequisites.Find(x => x.determinant == buffDeterminant.hybrid).amount++;
        }
        if (unique)
        {
            buffPrerequisites.Find(x => x.determinant == buffDeterminant.unique).amount++;
        }
        if (tank)
        {
            buffPrerequisites.Find(x => x.determinant == buffDeterminant.tank).amount++;
        }
        if (melee)
        {
            buffPrerequisites.Find(x => x.determinant == buffDeterminant.melee).amount++;
        }
        if (ranged)
        {
            buffPrerequisites.Find(x => x.determinant == buffDeterminant.ranged).amount++;
        }
        if (shielder)
        {
            buffPrerequisites.Find(x => x.determinant == buffDeterminant.shielder).amount++;
        }
        if (flyer)
        {
            buffPrerequisites.Find(x => x.determinant == buffDeterminant.flyer).amount++;
        }
        if (fireStarter)
        {
            buffPrerequisites.Find(x => x.determinant == buffDeterminant.fireStarter).amount++;
        }
        if (bushInteraction)
        {
            buffPrerequisites.Find(x => x.determinant == buffDeterminant.bushInteraction).amount++;
        }
        if (iceCreation)
        {
            buffPrerequisites.Find(x => x.determinant == buffDeterminant.iceCreation).amount++;
        }
        if (pusher)
        {
            buffPrerequisites.Find(x => x.determinant == buffDeterminant.pusher).amount++;
        }
    }
    /// <summary>
    /// Builds the first two buff tiers from the team's traits and grants start buffs by upgrade.
    /// Upgrade 85 gives two from the second list, 84 one from each, 83 two from the first, and 82
    /// one. overload[9] above 1 grants none.
    /// </summary>
    void AddBuffsRunStart()
    {
        CalculateBuffsPrerequisites();
        tier1 = new List<singleBuff>();
        tier2 = new List<singleBuff>();
        tier3 = new List<singleBuff>();
        foreach (singleBuff s in buffsSO.tiers[0].buffsInTier)
        {
            if (CompareBuffToPrerequisites(s))
            {
                tier1.Add(new singleBuff(s.buff, s.weight, s.buffCriteria));
            }
        }
        foreach (singleBuff s in buffsSO.tiers[1].buffsInTier)
        {
            if (CompareBuffToPrerequisites(s))
            {
                tier2.Add(new singleBuff(s.buff, s.weight, s.buffCriteria));
            }
        }
        //don't do it for tier3 now.

        if (GM.key_Data.overload[9] <= 1)
        {
            if (GM.key_Data.upgrades[85])
            {
                // Random.Range with ints excludes the upper bound, so this picks an index from 0
                // to Count - 1.
                GM.key_Data.buffs.Add(tier2[UnityEngine.Random.Range(0, tier2.Count)].buff);
                GM.key_Data.buffs.Add(tier2[UnityEngine.Random.Range(0, tier2.Count)].buff);
            }
            else if (GM.key_Data.upgrades[84])
            {
                GM.key_Data.buffs.Add(tier2[UnityEngine.Random.Range(0, tier2.Count)].buff);
                GM.key_Data.buffs.Add(tier1[UnityEngine.Random.Range(0, tier1.Count)].buff);
            }
            else if (GM.key_Data.upgrades[83])
            {
                GM.key_Data.buffs.Add(tier1[UnityEngine.Random.Range(0, tier1.Count)].buff);
                GM.key_Data.buffs.Add(tier1[UnityEngine.Random.Range(0, tier1.Count)].buff);
            }
            else if (GM.key_Data.upgrades[82])
            {
                GM.key_Data.buffs.Add(tier1[UnityEngine.Random.Range(0, tier1.Count)].buff);
            }
        }

        // Two identical picks clear the list and rerun the whole grant, repeating until the first
        // two buffs differ.
        if (GM.key_Data.buffs.Count > 1 && GM.key_Data.buffs[0] == GM.key_Data.buffs[1])
        {
            GM.key_Data.buffs = new List<buff>();
            AddBuffsRunStart();
        }
    }


    /// <summary>
    /// Returns false as soon as one criterion fails, and true when all pass. A buff with no
    /// criteria passes.
    /// </summary>
    bool CompareBuffToPrerequisites(singleBuff sb)
    {
        foreach (buffCriterium bc in sb.buffCriteria)
        {
            // A unique criterion fails only when the buff is already owned; it does not look at
            // the trait counts.
            if(bc.determinant == buffDeterminant.unique)
            {
                foreach(buff tempBuff in GM.key_Data.buffs)
                {
                    if(tempBuff == sb.buff)
                    {
                        return false;
                    }
                }   
            }
            else if (bc.amount > buffPrerequisites.Find(x => x.determinant == bc.determinant).amount)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Tier numbers of the three offers in ascending order.
    /// </summary>
    List<int> tiersTotal;
    /// <summary>
    /// Rolls three offer tiers, then draws one buff per offer from that tier by weight. A buff
    /// cannot be drawn twice in one call.
    /// </summary>
    public void ChooseBuffsToAdd()
    {
        CalculateBuffsPrerequisites();
        tier1 = new List<singleBuff>();
        tier2 = new List<singleBuff>();
        tier3 = new List<singleBuff>();
        foreach (singleBuff s in buffsSO.tiers[0].buffsInTier)
        {
            if (CompareBuffToPrerequisites(s))
            {
                tier1.Add(new singleBuff(s.buff, s.weight, s.buffCriteria));
            }
        }
        foreach (singleBuff s in buffsSO.tiers[1].buffsInTier)
        {
            if (CompareBuffToPrerequisites(s))
            {
                tier2.Add(new singleBuff(s.buff, s.weight, s.buffCriteria));
            }
        }
        foreach (singleBuff s in buffsSO.tiers[2].buffsInTier)
        {
            if (CompareBuffToPrerequisites(s))
            {
                tier3.Add(new singleBuff(s.buff, s.weight, s.buffCriteria));
            }
        }

        myTiers = new List<List<singleBuff>>();
        myTiers.Add(tier1);
        myTiers.Add(tier2);
        myTiers.Add(tier3);

        buffsToChoose = new buff[3];
        tiers = new int[3];

        buffMod = 0;

        // Upgrades lower both thresholds by 5 to 20 points; overload[9] above 1 keeps the modifier
        // at 0.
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


        for (int i = 0; i < 3; i++)
        {
            // Rolls 1–99. For example, buffTier0Chance 60, buffTier1Chance 90 and buffMod 10 give
            // tier 0 on 1–50, tier 1 on 51–80 and tier 2 on 81–99.
            randomRoll = UnityEngine.Random.Range(1, 100);
            if (randomRoll <= GM.key_Data.currentRun.buffTier0Chance - buffMod)
            {
                tiers[0]++;
            }
            else if (randomRoll <= GM.key_Data.currentRun.buffTier1Chance - buffMod)
            {
                tiers[1]++;
            }
            else
            {
                tiers[2]++;
            }
        }
        // Listing the tiers low to high fills buffsToChoose in that order, so index 0 holds the
        // lowest-tier offer.
        tiersTotal = new List<int>();
        for (int i = 0; i < tiers[0]; i++)
        {
            tiersTotal.Add(0);
        }
        for (int i = 0; i < tiers[1]; i++)
        {
            tiersTotal.Add(1);
        }
        for (int i = 0; i < tiers[2]; i++)
        {
            tiersTotal.Add(2);
        }

        counter = 0;
        foreach (int x in tiersTotal)
        {
            chanceSumVal = 0;
            // Sums the weights of the chosen tier; buffs already drawn in this call contribute 0.
            foreach (singleBuff s in myTiers[x])
            {
                chanceSumVal += s.weight;
            }
            // Rolls from 1 to the tier weight minus one. The first buff whose running weight
            // reaches the roll wins, for example weights 3, 5, 2 and roll 6 pick the second buff.
            randomRoll = UnityEngine.Random.Range(1, chanceSumVal);
            chanceSumValComparer = 0;
            foreach (singleBuff s in myTiers[x])
            {
                chanceSumValComparer += s.weight;
                if (chanceSumValComparer >= randomRoll)
                {
                    buffsToChoose[counter] = s.buff;
                    counter++;
                    // Raising the roll to 200 stops later buffs in this scan from also matching,
                    // as long as the tier weight stays below 200. The zero weight means the picked
                    // buff cannot win a later draw, because its running total equals that of the
                    // entry before it, which had already failed to reach the roll.
                    randomRoll = 200;
                    s.weight = 0;
                }
            }
        }

    }

    /// <summary>
    /// Credits the chosen amount to cash or gems depending on the encounter, hides the valve,
    /// advances the path, saves, and moves the map on.
    /// </summary>
    public void AfterCash(int howMuch)
    {
        if (mm.encounterSelected == mapEncounter.gold)
        {
            GM.key_Data.cash += howMuch;
        }
        if (mm.encounterSelected == mapEncounter.gems)
        {
            GM.key_Data.gems += howMuch;
        }

        valve.gameObject.SetActive(false);
        UpdateBank();

        // pathProgression advances before the save, so a reload resumes at the next row.
        GM.key_Data.pathProgression++;
        // Cleared so that a later Start queues the opening dialog again.
        GM.choosingReward = false;

        OptionsManager.instance.SerializeJson_Save(false);

        DialogFlyChatRef();
    }
    /// <summary>
    /// Lifts the rocks and moves the map; the two coroutines run side by side.
    /// </summary>
    public void DialogFlyChatRef()
    {
        StartCoroutine(RocksAway());
        StartCoroutine(InitMoveMap());
    }
    /// <summary>
    /// Sets animPlaying, waits 2.5 seconds, unlocks and moves the map, then saves again after the
    /// move.
    /// </summary>
    IEnumerator InitMoveMap()
    {
        mm.animPlaying = true;
        yield return new WaitForSeconds(2.5f);
        mm.canGoForward = true;
        mm.MoveMap();
        OptionsManager.instance.SerializeJson_Save(false);
    }

    /// <summary>
    /// Waits 1 second, plus 2 more while the region banner is up, so the dialog appears after
    /// HideRegion has begun its dissolve. It then opens the prologue or fly chat if GM still
    /// reports the flight scene.
    /// </summary>
    IEnumerator ShowDialogFlyChat()
    {
        yield return new WaitForSeconds(1f);
        if(showingRegion)
        {
            yield return new WaitForSeconds(2);
        }
        if (GM.playingOnScene == sceneOn.fly)
        {
            equipment.CloseEquipment();
            if (GM.prologue)
            {
                DialogManager.instance.ShowDialog(conversationType.prologue);
            }
            else
            {
                DialogManager.instance.ShowDialog(conversationType.flyChat);
            }
        }
    }

    /// <summary>
    /// Waits until the end of the frame, then does the same as DialogFlyChatRef.
    /// </summary>
    public IEnumerator ShowDialogFlyChat2()
    {
        yield return new WaitForEndOfFrame();
        StartCoroutine(RocksAway());
        StartCoroutine(InitMoveMap());
    }

    conversationType whichConversation;
    /// <summary>
    /// Maps a primal code name to its conversation. Each check is a separate if, so the last match
    /// wins; unlisted names give conversationType.empty. The result is also left in the
    /// whichConversation field.
    /// </summary>
    conversationType PairPrimalsNameWithConvo(string primalName)
    {
        whichConversation = conversationType.empty;
        if (primalName == "IceGolem")
        {
            whichConversation = conversationType.recruitGlacier;
        }
        if (primalName == "FlowerMan")
        {
            whichConversation = conversationType.recruitRobus;
        }
        if (primalName == "Moth")
        {
            whichConversation = conversationType.recruitRheno;
        }
        if (primalName == "CrystalFrog")
        {
            whichConversation = conversationType.recruitNiteorana;
        }
        if (primalName == "IceGolem2")
        {
            whichConversation = conversationType.recruitLutum;
        }
        if (primalName == "FlowerMan2")
        {
            whichConversation = conversationType.recruitHerbantus;
        }
        if (primalName == "Moth2")
        {
            whichConversation = conversationType.recruitIgnis;
        }
        if (primalName == "CrystalFrog2")
        {
            whichConversation = conversationType.recruitFaxrana;
        }
        if (primalName == "AZ_Mushroom")
        {
            whichConversation = conversationType.recruitFungler;
        }
        if (primalName == "AV_Fungelus")
        {
            whichConversation = conversationType.recruitFungelus;
        }

        if (primalName == "AP_Carabus")
        {
            //conversation
            whichConversation = conversationType.recruitCarabus;
        }
        if (primalName == "AQ_Carcinos")
        {
            //conversation
            whichConversation = conversationType.recruitCarcinos;
        }
        if (primalName == "AN_Celebris")
        {
            //conversation
            whichConversation = conversationType.recruitCelebris;
        }
        if (primalName == "AM_Gavis")
        {
            //conversation
            whichConversation = conversationType.recruitGavis;
        }
        if (primalName == "AU_Instabirepus")
        {
            //conversation
            whichConversation = conversationType.recruitInstabirepus;
        }
        if (primalName == "AR_Prodius")
        {
            //conversation
            whichConversation = conversationType.recruitProdius;
        }
        if (primalName == "AS_Pulsio")
        {
            //conversation
            whichConversation = conversationType.recruitPulsio;
        }
        if (primalName == "AL_Purales")
        {
            //conversation
            whichConversation = conversationType.recruitPurales;
        }
        if (primalName == "AO_Quatropus")
        {
            //conversation
            whichConversation = conversationType.recruitQuatropus;
        }
        if (primalName == "AT_Raptus")
        {
            //conversation
            whichConversation = conversationType.recruitRaptus;
        }

        if (primalName == "AAO_Ferrus")
        {
            //conversation
            whichConversation = conversationType.ferrus;
        }
        if (primalName == "AAM_Dex")
        {
            //conversation
            whichConversation = conversationType.dex;
        }
        if (primalName == "AAJ_Termis")
        {
            //conversation
            whichConversation = conversationType.termis;
        }
        if (primalName == "AAX_Obusto")
        {
            //conversation
            whichConversation = conversationType.obusto;
        }
        if (primalName == "AAY_Venflos")
        {
            //conversation
            whichConversation = conversationType.venflos;
        }
        if (primalName == "AAW_Pastinca")
        {
            //conversation
            whichConversation = conversationType.pastinca;
        }
        if (primalName == "AAQ_Gemi")
        {
            //conversation
            whichConversation = conversationType.gemi;
        }
        if (primalName == "AAT_Salia")
        {
            //conversation
            whichConversation = conversationType.salia;
        }
        if (primalName == "AAS_Biduu")
        {
            //conversation
            whichConversation = conversationType.biduu;
        }
        if (primalName == "AAU_Regia")
        {
            //conversation
            whichConversation = conversationType.regia;
        }
        if (primalName == "AAV_Brassinca")
        {
            //conversation
            whichConversation = conversationType.brassinca;
        }
        if (primalName == "AAH_Burquis")
        {
            //conversation
            whichConversation = conversationType.burquis;
        }
        if (primalName == "AAK_Vermir")
        {
            //conversation
            whichConversation = conversationType.vermir;
        }
        if (primalName == "AAI_Torquis")
        {
            //conversation
            whichConversation = conversationType.torquis;
        }
        if (primalName == "AAN_Ictus")
        {
            //conversation
            whichConversation = conversationType.ictus;
        }
        if (primalName == "AAZ_Haren")
        {
            //conversation
            whichConversation = conversationType.haren;
        }
        if (primalName == "AB_Cornus")
        {
            //conversation
            whichConversation = conversationType.cornus;
        }
        if (primalName == "AAP_Filis")
        {
            //conversation
            whichConversation = conversationType.filis;
        }
        if (primalName == "AAR_Fistuuq")
        {
            //conversation
            whichConversation = conversationType.fistuuq;
        }
        if (primalName == "AAL_Mir")
        {
            whichConversation = conversationType.mir;
        }
        if (primalName == "AAG_Lumor")
        {
            //conversation
            whichConversation = conversationType.recruitLumor;
        }
        if (primalName == "AAF_Magmir")
        {
            //conversation
            whichConversation = conversationType.recruitMagmir;
        }
        if (primalName == "AAE_Serpia")
        {
            //conversation
            whichConversation = conversationType.recruitSerpia;
        }
        if (primalName == "AAD_Dracusa")
        {
            //conversation
            whichConversation = conversationType.recruitDracusa;
        }
        if (primalName == "AAC_Leo")
        {
            //conversation
            whichConversation = conversationType.recruitLeo;
        }
        if (primalName == "AAB_Deo")
        {
            //conversation
            whichConversation = conversationType.recruitDeo;
        }
        if (primalName == "AAAZ_Stigor")
        {
            //conversation
            whichConversation = conversationType.recruitStigor;
        }
        if (primalName == "AAAY_Stiria")
        {
            //conversation
            whichConversation = conversationType.recruitStiria;
        }
        if (primalName == "AAAX_Magurana")
        {
            //conversation
            whichConversation = conversationType.recruitMagurana;
        }
        if (primalName == "AAAW_Sabulana")
        {
            //conversation
            whichConversation = conversationType.recruitSabulana;
        }
        return whichConversation;
    }

    /// <summary>
    /// After one second, opens the recruit conversation for the name, or the regular fly chat when
    /// the name has none.
    /// </summary>
    public void DialogRecruitRef(string primalName)
    {
        whichConversation = PairPrimalsNameWithConvo(primalName);
        if (whichConversation == conversationType.empty)
        {
            StartCoroutine(ShowDialogFlyChat());
        }
        else
        {
            GM.showingDialogPrimal = true;
            StartCoroutine(ShowDialogRecruit(whichConversation));
        }
    }

    IEnumerator ShowDialogRecruit(conversationType type)
    {
        yield return new WaitForSeconds(1f);
        if (GM.playingOnScene == sceneOn.fly)
        {
            equipment.CloseEquipment();
            DialogManager.instance.ShowDialog(type);
        }
    }

    /// <summary>
    /// From idle, the rocks play in from the start. While still moving away, Rocks_In starts at the
    /// mirrored point, for example Away at 0.3 normalized starts In at 0.7. Any other state is left
    /// alone.
    /// </summary>
    void RocksIn()
    {
        if (rocksObj.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Rocks_Idle2"))
        {
            rocksObj.GetComponent<Animator>().Play("Rocks_In");
        }
        else if (rocksObj.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Rocks_Away"))
        {
            rocksObj.GetComponent<Animator>().Play("Rocks_In", 0, 1 - rocksObj.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime);
        }
    }

    /// <summary>
    /// Waits half a second, plays the rocks-away animation and starts the wind sound that combat
    /// and boss encounters stop.
    /// </summary>
    IEnumerator RocksAway()
    {
        yield return new WaitForSeconds(0.5f);
        rocksObj.GetComponent<Animator>().Play("Rocks_Away");
        AudioManager.instance.PlaySound("Wind_1");
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Loads the save and refreshes the bank display from the loaded values.
    /// </summary>
    public void LoadProgress()
    {
        OptionsManager.instance.SerializeJson_Load(false);
        UpdateBank();
    }

    /// <summary>
    /// Finishes a heal: advances the path, saves, closes the equipment and moves the map on.
    /// </summary>
    public void AfterHeal()
    {
        GM.key_Data.pathProgression++;
        OptionsManager.instance.SerializeJson_Save(false);
        equipment.CloseEquipment();
        DialogFlyChatRef();
    }

    /// <summary>
    /// Shows cash in the first bank text and gems in the second.
    /// </summary>
    public void UpdateBank()
    {
        BankTextObjs[0].GetComponent<TextMeshProUGUI>().text = GM.key_Data.cash.ToString();
        BankTextObjs[1].GetComponent<TextMeshProUGUI>().text = GM.key_Data.gems.ToString();
    }

    /// <summary>
    /// Maps pathName to a biome index; the tutorial and prologue paths use nature's index 1.
    /// </summary>
    void UpdateRocks()
    {
        if (GM.key_Data.pathName == "fire1" || GM.key_Data.pathName == "fire2" || GM.key_Data.pathName == "fire3")
        {
            biomeNr = 0;
        }
        if (GM.key_Data.pathName == "nature1" || GM.key_Data.pathName == "nature2" || GM.key_Data.pathName == "nature3" || GM.key_Data.pathName == "tutorial" || GM.key_Data.pathName == "tutorial1" || GM.key_Data.pathName == "tutorial2" || GM.key_Data.pathName == "prologue0" || GM.key_Data.pathName == "prologue1")
        {
            biomeNr = 1;
        }
        if (GM.key_Data.pathName == "arcana1" || GM.key_Data.pathName == "arcana2" || GM.key_Data.pathName == "arcana3")
        {
            biomeNr = 2;
        }
        if (GM.key_Data.pathName == "desert1" || GM.key_Data.pathName == "desert2" || GM.key_Data.pathName == "desert3")
        {
            biomeNr = 3;
        }
        if (GM.key_Data.pathName == "ice1" || GM.key_Data.pathName == "ice2" || GM.key_Data.pathName == "ice3")
        {
            biomeNr = 4;
        }

        counter = 0;
        foreach (SpriteRenderer s in pillarsObjs)
        {
            // Sprites are stored five per pillar in biome order, for example pillar 2 in desert
            // (3) uses index 13.
            s.sprite = pillarSprsInOrder[(counter * 5) + biomeNr];
            counter++;
        }
        perch.sprite = perches[biomeNr];
    }

    /// <summary>
    /// Lifts the rocks. Mid-run the map moves on. At the start the map unlocks and, on island 0
    /// with start buffs present, the boon showcase opens.
    /// </summary>
    public void AfterDialog()
    {
        StartCoroutine(RocksAway());
        // pathProgression above 0 means a row has been passed, so the map moves by itself; at 0
        // the player picks the first row.
        if (GM.key_Data.pathProgression > 0)
        {
            StartCoroutine(InitMoveMap());
        }
        else
        {
            mm.canGoForward = true;
            if (GM.key_Data.buffs != null && GM.key_Data.buffs.Count > 0)
            {
                if (GM.key_Data.islandNumber == 0)
                {
                    boonStart.ShowcaseBoonsStart();
                }

            }
        }
    }

    

    /// <summary>
    /// Shuffles the list in place (Fisher–Yates) with the shared System.Random. Walking down from
    /// the end, each position n swaps with a random index from 0 to n, so every ordering is equally
    /// likely.
    /// </summary>
    private void Shuffle(IList<string> list)
    {
        int n = list.Count;
        while (n > 1)
        {
            n--;
            int k = rng.Next(n + 1);
            string value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    #endregion

    #region RoguelitePathGeneratorCode
    /// <summary>
    /// Recruit pool for one tier, rebuilt for each tier in ChoosePrimalsToRecruit.
    /// </summary>
    List<string> primalPool;
    private int howManyEnemies, nextPrimalTier;
    private string nextPrimalName;
    private bool bossAmongPrimals;
    /// <summary>
    /// Used by Shuffle, separately from UnityEngine.Random.
    /// </summary>
    private System.Random rng = new System.Random();



    //pathName - nature/fire/arcana/desert/ice1/ice 2/ice 3/tutorial/tutorial2/prologue

    run r2;
    /// <summary>
    /// Scratch arrays for CloneRun; enCh2 is later reused by GenerateRun for the new grid.
    /// </summary>
    int[] nrEm2;
    encounterChoice[] enCh2;
    string[] enemies;
    preCraftedFight[] f2;
    int rand;
    bool done;

    /// <summary>
    /// Copies a run template into a new run with fresh arrays for enemy growth, encounter rows,
    /// boss enemies and every prepared fight, so changes made during play land in the copy. Each
    /// encounter row must hold at least four slots.
    /// </summary>
    run CloneRun(run r)
    {
        int counter1;
        nrEm2 = new int[r.numberOfEnemiesGrowth.Length];
        enCh2 = new encounterChoice[r.PremadeChoices.Length];
        f2 = new preCraftedFight[r.fightsToOpenWith.Length];
        counter = 0;
        foreach (int t in r.numberOfEnemiesGrowth)
        {
            nrEm2[counter] = t;
            counter++;
        }
        counter = 0;
        foreach (encounterChoice eC in r.PremadeChoices)
        {
            // Rows are rebuilt with exactly four slots, the width the grid code indexes.
            enCh2[counter] = new encounterChoice(new mapEncounter[4]);
            enCh2[counter].encounters[0] = eC.encounters[0];
            enCh2[counter].encounters[1] = eC.encounters[1];
            enCh2[counter].encounters[2] = eC.encounters[2];
            enCh2[counter].encounters[3] = eC.encounters[3];
            counter++;
        }
        counter = 0;
        enemies = new string[r.bossFight.enemiesToSpawn.Length];
        foreach (string s in r.bossFight.enemiesToSpawn)
        {
            enemies[counter] = s;
            counter++;
        }
        counter = 0;
        // Each prepared fight gets its own enemy array, so planning and overrides never reach the
        // template's lists.
        foreach (preCraftedFight p in r.fightsToOpenWith)
        {
            f2[counter] = new preCraftedFight(p.mapToGenerate, new string[p.enemiesToSpawn.Length]);
            counter1 = 0;
            foreach (string s in p.enemiesToSpawn)
            {
                f2[counter].enemiesToSpawn[counter1] = s;
                counter1++;
            }
            counter++;
        }


        // Scalar fields are passed straight through; the arrays are the copies made above.
        r2 = new run(r.runName, r.biomeToRun, //strings and enums in run info
                        r.goldMin, r.goldMax, //currency ranges
                        r.gemsMin, r.gemsMax,
                        r.buffTier0Chance, r.buffTier1Chance, //rewards tier
                        r.primalTier1Chance, r.primalTier2Chance, r.primalTier3Chance, //primal encounter choice tiers
                        r.colorBias, //rewards color relevance
                        r.runLength, r.combatProbability, r.challengeProbability, r.recruitProbability, r.boonProbability, r.goldProbability, r.gemsProbability, r.healProbability, r.evolveProbability, r.tradeProbability, //encounters probability
                        r.changeSpritesToBots, r.enemyTier0Chance, r.enemyTier1Chance, r.enemyTier2Chance, r.growToTier2, //difficulty scaling tier 2
                        r.enemyTier3Chance, //difficulty scaling tier 3
                        r.growToTier3, r.step,
                        nrEm2, //fight details
                        r.handMadeRun, enCh2, //whole run generated in advance
                        new preCraftedFight(r.bossFight.mapToGenerate, enemies), //boss fight details
                        f2); //entire schedule of fights for this run

        return r2;

    }

    bool fightPossibleThisTier;
    preCraftedFight[] newFights;
    int fightCounter;
    string[] enemiesThisTier;
    /// <summary>
    /// Counts the rows that hold any combat cell. When the run has fewer prepared fights than that,
    /// it builds a longer list: existing fights first, then random fights for the rest. Each random
    /// fight shifts the tier thresholds one step so that later fights skew harder.
    /// </summary>
    void PlanFights(encounterChoice[] enChoices)
    {
        maxFights = 0; 
        // A row counts once however many combat cells it has; boss cells are not counted.
        foreach(encounterChoice eC in enChoices)
        {
            fightPossibleThisTier = false;
            for(int i = 0; i < 4; i ++)
            {
                if(eC.encounters[i] == mapEncounter.combat)
                {
                    fightPossibleThisTier = true;
                }
            }
            if(fightPossibleThisTier)
            {
                maxFights++;
            }
        }
        // Nothing changes when the run already has enough prepared fights.
        if(GM.key_Data.currentRun.fightsToOpenWith.Length < maxFights)
        {
            newFights = new preCraftedFight[maxFights];
            fightCounter = 0;
            for(int i = 0; i < maxFights; i++)
            {
                if(i < GM.key_Data.currentRun.fightsToOpenWith.Length)
                {
                    newFights[i] = new preCraftedFight(GM.key_Data.currentRun.fightsToOpenWith[i].mapToGenerate, GM.key_Data.currentRun.fightsToOpenWith[i].enemiesToSpawn);
                }
                else
                {
                    // fightCounter equals i here, so enemy counts follow the fight's overall
                    // index, for example growth {2,3} and fight index 4 give 3.
                    if (GM.key_Data.currentRun.numberOfEnemiesGrowth.Length > fightCounter)
                    {
                        howManyEnemies = GM.key_Data.currentRun.numberOfEnemiesGrowth[fightCounter];
                    }
                    else
                    {
                        howManyEnemies = GM.key_Data.currentRun.numberOfEnemiesGrowth.Last();
                    }

                    enemiesThisTier = new string[howManyEnemies];

                    for (int s = 0; s < howManyEnemies; s++)
                    {
                        randomRoll = UnityEngine.Random.Range(0, 100);
                        if (randomRoll <= GM.key_Data.currentRun.enemyTier0Chance)
                        {
                            nextPrimalTier = 0;
                        }
                        else if (randomRoll <= GM.key_Data.currentRun.enemyTier1Chance)
                        {
                            nextPrimalTier = 1;
                        }
                        else if (randomRoll <= GM.key_Data.currentRun.enemyTier2Chance)
                        {
                            nextPrimalTier = 2;
                        }
                        else
                        {
                            nextPrimalTier = 3;
                        }

                        // The first overload[2] enemies of each generated fight are bumped up one
                        // tier, capped at tier 3.
                        if (s < GM.key_Data.overload[2])
                        {
                            nextPrimalTier++;
                            if (nextPrimalTier > 3)
                            {
                                nextPrimalTier = 3;
                            }
                        }

                        if (nextPrimalTier == 0 && !GM.key_Data.currentRun.changeSpritesToBots)
                        {
                            nextPrimalName = primalsTier0[(int)GM.key_Data.currentRun.biomeToRun].primalNames[UnityEngine.Random.Range(0, primalsTier0[(int)GM.key_Data.currentRun.biomeToRun].primalNames.Length)];

                        }
                        else if (nextPrimalTier == 0 && GM.key_Data.currentRun.changeSpritesToBots)
                        {
                            nextPrimalName = primalsTier0[5].primalNames[UnityEngine.Random.Range(0, primalsTier0[5].primalNames.Length)];
                        }

                        if (nextPrimalTier == 1 && !GM.key_Data.currentRun.changeSpritesToBots)
                        {
                            nextPrimalName = primalsTier1[(int)GM.key_Data.currentRun.biomeToRun].primalNames[UnityEngine.Random.Range(0, primalsTier1[(int)GM.key_Data.currentRun.biomeToRun].primalNames.Length)];
                        }
                        else if (nextPrimalTier == 1 && GM.key_Data.currentRun.changeSpritesToBots)
                        {
                            nextPrimalName = primalsTier1[5].primalNames[UnityEngine.Random.Range(0, primalsTier1[5].primalNames.Length)];
                        }

                        if (nextPrimalTier == 2)
                        {
                            nextPrimalName = primalsTier2[(int)GM.key_Data.currentRun.biomeToRun].primalNames[UnityEngine.Random.Range(0, primalsTier2[(int)GM.key_Data.currentRun.biomeToRun].primalNames.Length)];
                        }
                        if (nextPrimalTier == 3)
                        {
                            nextPrimalName = primalsTier3[(int)GM.key_Data.currentRun.biomeToRun].primalNames[UnityEngine.Random.Range(0, primalsTier3[(int)GM.key_Data.currentRun.biomeToRun].primalNames.Length)];
                        }

                        enemiesThisTier[s] = nextPrimalName;
                    }
                    // Random fights use the map name "random" plus the biome number.
                    newFights[i] = new preCraftedFight("random" + (int)GM.key_Data.currentRun.biomeToRun, enemiesThisTier);
                    // Stepping rewrites currentRun: the highest allowed tier's threshold becomes
                    // 100 and each lower one drops by step, floored at 0. For example, with no
                    // growth flags, enemyTier0Chance 60 and step 10 become 50, so the next fight
                    // gets tier 0 on rolls 0–50 and tier 1 above that.
                    if (GM.key_Data.currentRun.growToTier3)
                    {
                        GM.key_Data.currentRun.enemyTier3Chance = 100;
                        GM.key_Data.currentRun.enemyTier2Chance -= GM.key_Data.currentRun.step;
                        if (GM.key_Data.currentRun.enemyTier2Chance < 0)
                        {
                            GM.key_Data.currentRun.enemyTier2Chance = 0;
                        }
                        GM.key_Data.currentRun.enemyTier1Chance -= GM.key_Data.currentRun.step;
                        if (GM.key_Data.currentRun.enemyTier1Chance < 0)
                        {
                            GM.key_Data.currentRun.enemyTier1Chance = 0;
                        }
                        GM.key_Data.currentRun.enemyTier0Chance -= GM.key_Data.currentRun.step;
                        if (GM.key_Data.currentRun.enemyTier0Chance < 0)
                        {
                            GM.key_Data.currentRun.enemyTier0Chance = 0;
                        }
                    }
                    else if (GM.key_Data.currentRun.growToTier2)
                    {
                        GM.key_Data.currentRun.enemyTier2Chance = 100;
                        GM.key_Data.currentRun.enemyTier1Chance -= GM.key_Data.currentRun.step;
                        if (GM.key_Data.currentRun.enemyTier1Chance < 0)
                        {
                            GM.key_Data.currentRun.enemyTier1Chance = 0;
                        }
                        GM.key_Data.currentRun.enemyTier0Chance -= GM.key_Data.currentRun.step;
                        if (GM.key_Data.currentRun.enemyTier0Chance < 0)
                        {
                            GM.key_Data.currentRun.enemyTier0Chance = 0;
                        }
                    }
                    else
                    {
                        GM.key_Data.currentRun.enemyTier1Chance = 100;
                        GM.key_Data.currentRun.enemyTier0Chance -= GM.key_Data.currentRun.step;
                        if (GM.key_Data.currentRun.enemyTier0Chance < 0)
                        {
                            GM.key_Data.currentRun.enemyTier0Chance = 0;
                        }
                    }
                }
                
                fightCounter ++;
            }
            // Replaces the run's fight list; ChoosePrimalsToFight reads it by fightNumber.
            GM.key_Data.currentRun.fightsToOpenWith = newFights;
        }
    }

    int maxFights;
    /// <summary>
    /// Builds the four-column encounter grid for a procedural run. It lays three wandering paths of
    /// weighted rewards, runs a pass that turns whole rows into combat, then a repair loop against
    /// repeats. It finishes with the fixed first row, extra boss enemies from overload[6], and
    /// fight planning.
    /// </summary>
    void GenerateRun()
    {
        enCh2 = new encounterChoice[GM.key_Data.currentRun.runLength];

        for (int i = 0; i < GM.key_Data.currentRun.runLength; i++)
        {
            // The last row holds only the boss, in column 1.
            if (i == GM.key_Data.currentRun.runLength - 1)
            {
                enCh2[i] = new encounterChoice(new mapEncounter[] { mapEncounter.empty, mapEncounter.boss, mapEncounter.empty, mapEncounter.empty });
            }
            else
            {
                enCh2[i] = new encounterChoice(new mapEncounter[] { mapEncounter.empty, mapEncounter.empty, mapEncounter.empty, mapEncounter.empty });
            }
        }
        // Three passes, each walking one path from the top row down to the second-last row and
        // filling one cell per row.
        for (int j = 0; j < 3; j++)
        {
            // Random.Range with ints excludes the upper bound, so Range(0, 1) adds 0 and each pass
            // starts in column j.
            counter = j + UnityEngine.Random.Range(0, 1);
            if (counter > 3)
            {
                counter = 3;
            }
            for (int i = 0; i < GM.key_Data.currentRun.runLength; i++)
            {
                // On the second-last row the path is pulled from column 3 into column 2.
                if (i == GM.key_Data.currentRun.runLength - 2)
                {
                    if (counter == 3)
                    {
                        counter = 2;
                    }
                }
                if (i == GM.key_Data.currentRun.runLength - 1)
                {
                    break;
                }
                // Rolls 0–100 and walks down the cumulative probabilities. For example, challenge
                // 10 and recruit 20 with roll 25 skip challenge (25 > 10), leave 15 and land on
                // recruit. A roll past all of them leaves the cell as it was.
                rand = UnityEngine.Random.Range(0, 101);

                // Island 0 forces combat in the first row, other islands in the second; setting
                // rand to 9999 then fails every probability check below.
                if (GM.key_Data.islandNumber == 0) //there's extra fight and heal-trade in the beginning - island 0
                {
                    if (i == 0) //guarantee that the first fight is combat
                    {
                        enCh2[i].encounters[counter] = mapEncounter.combat;
                        rand = 9999; //making sure it'll be only combat
                    }

                }
                else //if other islands than first: 
                {
                    if (i == 1)
                    {
                        enCh2[i].encounters[counter] = mapEncounter.combat;
                        rand = 9999;
                    }
                }

                if (rand <= GM.key_Data.currentRun.challengeProbability)
                {
                    enCh2[i].encounters[counter] = mapEncounter.challenge;
                    rand = 9999; //marker for skipping the rest - trying to get one that's not a repeating pattern
                }
                else
                {
                    rand -= GM.key_Data.currentRun.challengeProbability;
                }
                if (rand <= GM.key_Data.currentRun.recruitProbability)
                {
                    enCh2[i].encounters[counter] = mapEncounter.recruit;
                    rand = 9999;
                }
                else
                {
                    rand -= GM.key_Data.currentRun.recruitProbability;
                }
                if (rand <= GM.key_Data.currentRun.boonProbability)
                {
                    enCh2[i].encounters[counter] = mapEncounter.boon;
                    rand = 9999;
                }
                else
                {
                    rand -= GM.key_Data.currentRun.boonProbability;
                }
                if (rand <= GM.key_Data.currentRun.goldProbability)
                {
                    enCh2[i].encounters[counter] = mapEncounter.gold;
                    rand = 9999;
                }
                else
                {
                    rand -= GM.key_Data.currentRun.goldProbability;
                }
                if (rand <= GM.key_Data.currentRun.gemsProbability)
                {
                    enCh2[i].encounters[counter] = mapEncounter.gems;
                    rand = 9999;
                }
                else
                {
                    rand -= GM.key_Data.currentRun.gemsProbability;
                }
                if (rand <= GM.key_Data.currentRun.healProbability)
                {
                    enCh2[i].encounters[counter] = mapEncounter.heal;
                    rand = 9999;
                }
                else
                {
                    rand -= GM.key_Data.currentRun.healProbability;
                }
                if (rand <= GM.key_Data.currentRun.evolveProbability)
                {
                    enCh2[i].encounters[counter] = mapEncounter.evolve;
                    rand = 9999;
                }
                else
                {
                    rand -= GM.key_Data.currentRun.evolveProbability;
                }
                if (rand <= GM.key_Data.currentRun.tradeProbability)
                {
                    enCh2[i].encounters[counter] = mapEncounter.trade;
                    rand = 9999;
                }
                else
                {
                    rand -= GM.key_Data.currentRun.tradeProbability;
                }

                // The path drifts -1, 0 or +1 columns per row, clamped to 0–3.
                counter += UnityEngine.Random.Range(-1, 2);
                if (counter < 0)
                {
                    counter = 0;
                }
                if (counter > 3)
                {
                    counter = 3;
                }
            }
        }
        // Combat pass over rows 0 to runLength - 3. A hit turns every filled cell of the row into
        // combat, and skipNextOne blocks the next row, so this pass never marks two rows in a row.
        skipNextOne = false;
        for (int i = 0; i < GM.key_Data.currentRun.runLength - 2; i++)
        {
            rand = UnityEngine.Random.Range(0, 101);
            if (skipNextOne)
            {
                rand = 9999;
                skipNextOne = false;
            }

            // Island 0's first row becomes all combat, and the row after it is skipped.
            if (GM.key_Data.islandNumber == 0) //there's extra fight and heal-trade in the beginning - island 0
            {
                if (i == 0) //guarantee that the first fight is combat
                {
                    if (enCh2[i].encounters[0] != mapEncounter.empty)
                    {
                        enCh2[i].encounters[0] = mapEncounter.combat;

                    }
                    if (enCh2[i].encounters[1] != mapEncounter.empty)
                    {
                        enCh2[i].encounters[1] = mapEncounter.combat;

                    }
                    if (enCh2[i].encounters[2] != mapEncounter.empty)
                    {
                        enCh2[i].encounters[2] = mapEncounter.combat;

                    }
                    if (enCh2[i].encounters[3] != mapEncounter.empty)
                    {
                        enCh2[i].encounters[3] = mapEncounter.combat;

                    }
                    rand = 9999;
                    skipNextOne = true;
                }

            }
            else //if other islands than first: 
            {
                // Other islands skip the combat roll on row 0. On row 1 they force combat in the
                // column that counter still holds from the last path pass.
                if (i == 0)
                {
                    rand = 9999;
                }
                if (i == 1) //guarantee that the second fight is combat
                {
                    enCh2[i].encounters[counter] = mapEncounter.combat;
                    rand = 9999;
                    skipNextOne = true;
                }
            }

            // Empty cells stay empty, so a combat row keeps the path layout.
            if (rand <= GM.key_Data.currentRun.combatProbability)
            {
                if (enCh2[i].encounters[0] != mapEncounter.empty)
                {
                    enCh2[i].encounters[0] = mapEncounter.combat;

                }
                if (enCh2[i].encounters[1] != mapEncounter.empty)
                {
                    enCh2[i].encounters[1] = mapEncounter.combat;

                }
                if (enCh2[i].encounters[2] != mapEncounter.empty)
                {
                    enCh2[i].encounters[2] = mapEncounter.combat;

                }
                if (enCh2[i].encounters[3] != mapEncounter.empty)
                {
                    enCh2[i].encounters[3] = mapEncounter.combat;

                }
                rand = 9999;
                skipNextOne = true;
            }
        }


        // Repair loop: up to 1000 sweeps, and any rerolled cell forces another sweep.
        counter = 0;
        done = false;
        int whichColumnMinus, whichColumnPlus, downDiff;
        whichColumnMinus = 1;
        whichColumnPlus = 1;
        downDiff = 2;
        while (!done && counter < 1000)
        {
            done = true;
            for (int i = 1; i < GM.key_Data.currentRun.runLength; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    if (j == 0)
                    {
                        whichColumnMinus = 0;
                    }
                    else
                    {
                        whichColumnMinus = 1;
                    }
                    if (j == 3)
                    {
                        whichColumnPlus = -1;
                    }
                    else
                    {
                        whichColumnPlus = 1;
                    }
                    if (j > 1)
                    {
                        downDiff = -1;
                    }
                    else
                    {
                        downDiff = 2;
                    }

                    // Only filled non-combat cells are checked. Column 0 compares with same-row
                    // columns 1 and 2 and above-row columns 0 and 1. Column 1 compares with 2 and
                    // 3, and above 1, 0 and 2. Column 2 compares with 3 and 1, and above 2, 1 and
                    // 3. Column 3 compares with 2, and above 3 and 2. Trade and heal are also
                    // rerolled in rows 1–5 of island 0.
                    if (enCh2[i].encounters[j] != mapEncounter.empty && enCh2[i].encounters[j] != mapEncounter.combat)
                    {
                        if (enCh2[i].encounters[j] == enCh2[i].encounters[j + whichColumnPlus] || enCh2[i].encounters[j] == enCh2[i].encounters[j + downDiff] ||
                        ((enCh2[i].encounters[j] == mapEncounter.trade || enCh2[i].encounters[j] == mapEncounter.heal) && (i < 6 && GM.key_Data.islandNumber == 0)) || //avoiding healing or trading for the first 5 encounters of the game.
                        (enCh2[i].encounters[j] == enCh2[i - 1].encounters[j] || enCh2[i].encounters[j] == enCh2[i - 1].encounters[j - whichColumnMinus] || enCh2[i].encounters[j] == enCh2[i - 1].encounters[j + whichColumnPlus])) //if encounter above or in the same cell are the same
                        {
                            done = false;

                            // The reroll uses the same cumulative walk as the path passes. A roll
                            // that matches nothing leaves the cell unchanged for the next sweep to
                            // check again.
                            rand = UnityEngine.Random.Range(0, 101);
                            if (rand <= GM.key_Data.currentRun.challengeProbability)
                            {
                                enCh2[i].encounters[j] = mapEncounter.challenge;
                                rand = 9999; //marker for skipping the rest - trying to get one that's not a repeating pattern
                            }
                            else
                            {
                                rand -= GM.key_Data.currentRun.challengeProbability;
                            }
                            if (rand <= GM.key_Data.currentRun.recruitProbability)
                            {
                                enCh2[i].encounters[j] = mapEncounter.recruit;
                                rand = 9999;
                            }
                            else
                            {
                                rand -= GM.key_Data.currentRun.recruitProbability;
                            }
                            if (rand <= GM.key_Data.currentRun.boonProbability)
                            {
                                enCh2[i].encounters[j] = mapEncounter.boon;
                                rand = 9999;
                            }
                            else
                            {
                                rand -= GM.key_Data.currentRun.boonProbability;
                            }
                            if (rand <= GM.key_Data.currentRun.goldProbability)
                            {
                                enCh2[i].encounters[j] = mapEncounter.gold;
                                rand = 9999;
                            }
                            else
                            {
                                rand -= GM.key_Data.currentRun.goldProbability;
                            }
                            if (rand <= GM.key_Data.currentRun.gemsProbability)
                            {
                                enCh2[i].encounters[j] = mapEncounter.gems;
                                rand = 9999;
                            }
                            else
                            {
                                rand -= GM.key_Data.currentRun.gemsProbability;
                            }
                            if (rand <= GM.key_Data.currentRun.healProbability)
                            {
                                enCh2[i].encounters[j] = mapEncounter.heal;
                                rand = 9999;
                            }
                            else
                            {
                                rand -= GM.key_Data.currentRun.healProbability;
                            }
                            if (rand <= GM.key_Data.currentRun.evolveProbability)
                            {
                                enCh2[i].encounters[j] = mapEncounter.evolve;
                                rand = 9999;
                            }
                            else
                            {
                                rand -= GM.key_Data.currentRun.evolveProbability;
                            }
                            if (rand <= GM.key_Data.currentRun.tradeProbability)
                            {
                                enCh2[i].encounters[j] = mapEncounter.trade;
                                rand = 9999;
                            }
                            else
                            {
                                rand -= GM.key_Data.currentRun.tradeProbability;
                            }
                        }
                    }
                }
            }
            counter++;
        }

        // After repair, islands past 0 get a fixed first row with heal in column 1 and trade in
        // column 2.
        if (GM.key_Data.islandNumber > 0)
        {
            enCh2[0].encounters = new mapEncounter[] { mapEncounter.empty, mapEncounter.heal, mapEncounter.trade, mapEncounter.empty };
        }

        // Logs how many sweeps the repair loop used.
        Debug.Log("Finished Generation with " + counter + " iterations");

        // overload[6] appends that many extra boss enemies, with names chosen by biome and by
        // island 0, 1 or 2.
        if (GM.key_Data.overload[6] > 0)
        {
            counter = 0;
            // The new array is sized for the originals plus the extras. The originals are copied
            // first, so counter then points at the first free slot.
            enemiesToSpawnOverride = new string[GM.key_Data.currentRun.bossFight.enemiesToSpawn.Length + GM.key_Data.overload[6]];
            foreach (string s in GM.key_Data.currentRun.bossFight.enemiesToSpawn)
            {
                enemiesToSpawnOverride[counter] = s;
                counter++;
            }

            for (int i = 0; i < GM.key_Data.overload[6]; i++) //how many bots added
            {
                if (GM.key_Data.currentRun.biomeToRun == biome.fire)
                {
                    if (GM.key_Data.islandNumber == 0)
                    {
                        enemiesToSpawnOverride[counter] = "Moth2";
                    }
                    else if (GM.key_Data.islandNumber == 1)
                    {
                        enemiesToSpawnOverride[counter] = "AAO_Ferrus";
                    }
                    else if (GM.key_Data.islandNumber == 2)
                    {
                        enemiesToSpawnOverride[counter] = "AAAZ_Stigor";
                    }

                }
                else if (GM.key_Data.currentRun.biomeToRun == biome.nature)
                {
                    if (GM.key_Data.islandNumber == 0)
                    {
                        enemiesToSpawnOverride[counter] = "FlowerMan";
                    }
                    else if (GM.key_Data.islandNumber == 1)
                    {
                        enemiesToSpawnOverride[counter] = "AAQ_Gemi";
                    }
                    else if (GM.key_Data.islandNumber == 2)
                    {
                        enemiesToSpawnOverride[counter] = "AAB_Deo";
                    }

                }
                else if (GM.key_Data.currentRun.biomeToRun == biome.arcana)
                {
                    if (GM.key_Data.islandNumber == 0)
                    {
                        enemiesToSpawnOverride[counter] = "AU_Instabirepus";
                    }
                    else if (GM.key_Data.islandNumber == 1)
                    {
                        enemiesToSpawnOverride[counter] = "AAU_Regia";
                    }
                    else if (GM.key_Data.islandNumber == 2)
                    {
                        enemiesToSpawnOverride[counter] = "AAD_Dracusa";
                    }

                }
                else if (GM.key_Data.currentRun.biomeToRun == biome.desert)
                {
                    if (GM.key_Data.islandNumber == 0)
                    {
                        enemiesToSpawnOverride[counter] = "Moth";
                    }
                    else if (GM.key_Data.islandNumber == 1)
                    {
                        enemiesToSpawnOverride[counter] = "AAI_Torquis";
                    }
                    else if (GM.key_Data.islandNumber == 2)
                    {
                        enemiesToSpawnOverride[counter] = "AAC_Leo";
                    }

                }
                else if (GM.key_Data.currentRun.biomeToRun == biome.ice)
                {
                    if (GM.key_Data.islandNumber == 0)
                    {
                        enemiesToSpawnOverride[counter] = "IceGolem";
                    }
                    else if (GM.key_Data.islandNumber == 1)
                    {
                        enemiesToSpawnOverride[counter] = "AAR_Fistuuq";
                    }
                    else if (GM.key_Data.islandNumber == 2)
                    {
                        enemiesToSpawnOverride[counter] = "AAE_Serpia";
                    }

                }

                counter++;
            }
            // Replaces the copy's boss list; the template keeps its own array.
            GM.key_Data.currentRun.bossFight.enemiesToSpawn = enemiesToSpawnOverride;
        }
        

        // Fights are planned from the finished grid.
        PlanFights(enCh2);

        // The run now carries its generated grid and is flagged as premade.
        GM.key_Data.currentRun.handMadeRun = true;
        GM.key_Data.currentRun.PremadeChoices = enCh2;
        // Demo builds set primalTier1Chance 100 and primalTier2Chance 101, so every recruit roll
        // of 0–99 falls in the first tier and all three offers come from primalsTier1.
        if (GM.demo)
        {
            GM.key_Data.currentRun.primalTier1Chance = 100;
            GM.key_Data.currentRun.primalTier2Chance = 101;
        }
    }

    bool skipNextOne;
    string[] enemiesToSpawnOverride;
    #endregion

    /// <summary>
    /// Debug helper: adds 100 cash and refreshes the bank display.
    /// </summary>
    public void CheatGold()
    {
        GM.key_Data.cash += 100;
        UpdateBank();
    }

    /// <summary>
    /// Debug toggle. Switching on sets aiPlaying to false; both branches recolor the button to show
    /// the state.
    /// </summary>
    public void CheatAI()
    {
        if (cheatAIOn)
        {
            cheatAIOn = false;
            cheatAI.color = new Color32(167,193,63,255);
        }
        else
        {
            cheatAIOn = true;
            GM.key_Data.aiPlaying = false;
            cheatAI.color = new Color32(174,59,47,255);
        }
    }
    /// <summary>
    /// Debug jump: sets progression to the last row, step to runLength - 1 and previousPressed to
    /// 2, then reloads the Flight scene. Start then skips cloning because pathProgression is above
    /// 0, and sets the map iterator to runLength - 2.
    /// </summary>
    public void CheatBoss()
	{
        GM.key_Data.pathProgression = GM.key_Data.currentRun.runLength - 1;
        GM.key_Data.currentRun.step = GM.key_Data.currentRun.runLength - 1;
        GM.key_Data.previousPressed = 2;
        SceneManager.LoadScene("Flight");
    }
}
