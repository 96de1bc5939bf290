/*
 * Holds the whole saved player state (settings, story and run progress, statistics and unlock
 * flags) as one serializable object. Default builds a fresh starting state through the
 * all-argument constructor, which stores every argument as given, including list and array
 * references. ResetStoryProgress and ResetArenaProgress then restore selected fields in place
 * while leaving settings, cash, dialog data and story thresholds as they are. Several members are
 * fixed-length tables whose lengths are set in Default and repeated in ResetStoryProgress.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem;

/// <summary>
/// Marked serializable so instances can be written and read as plain data; there is no
/// parameterless constructor, so every instance built in code goes through the constructor below.
/// </summary>
[System.Serializable]
public class Key_Data
{
    /// <summary>
    /// version and LastResetVersion are stored as floats and start at 200 and 149 in Default;
    /// nothing in this class compares them.
    /// </summary>
    public float version;
    public float LastResetVersion;

    public int locale_ID;
    public float musicVolume;
    public float soundVolume;
    public bool muteMusic;
    public int displaySetting;
    public bool cameraMovement;
    public bool cameraShake;
    public bool firstTimePlaying;
    public bool seenToken;
    public bool tokensOn;
    public bool handPlacePrimals;
    public bool aiPlaying;
    public bool afterReward;
    public bool flightInitiatedOnce;
    public bool initNewStory;
    public bool askedForWishlist;
    public bool justVisitedMerchant;
    public bool playedPVP;
    public int heroChosen;
    /// <summary>
    /// Six slots, one per hero index; Default and ResetStoryProgress unlock only index 0, matching
    /// heroChosen 0.
    /// </summary>
    public List<bool> heroesUnlocked;
    public int gamesPlayed;
    public int runsWon;
    public int primalsLost;
    public int primalsKilled;
    public int primalsKilledTotal;
    public int goldSpentTotal;
    public int goldSpentRerollTotal;
    public int pathProgression;
    public int islandNumber;
    public int fightNumber;
    public int totalOvercharge;
    public int highestOverchargeEver;
    public float timer;
    /// <summary>
    /// Eight times, all 0 on Default and on story reset.
    /// </summary>
    public float[] bestTimes;
    public float currentTime;
    public run currentRun;

    public int cash;
    public int gems;

    /// <summary>
    /// Starts empty; ResetStoryProgress empties it in place with Clear, so it must not be null
    /// then, and every holder of the same list sees it emptied.
    /// </summary>
    public List<primalToSpawn> team;
    public List<buff> buffs;

    public mapEncounter lastEncounter;
    public int previousPressed;
    public string pathName;
    public int baseEventNr;
    public string[] allBiomesInOrder;
    /// <summary>
    /// Thirteen counters, zeroed on story reset by allocating a new array rather than clearing the
    /// existing one, so any code holding the old array keeps the old numbers.
    /// </summary>
    public int[] overload;
    /// <summary>
    /// Default gives 29 slots of default ConversationsSavedData values; no reset method touches
    /// this array.
    /// </summary>
    public ConversationsSavedData[] dialogsSavedData;
    /// <summary>
    /// Ninety upgrade flags, and quests holds 13, all false at start; both are rebuilt at those
    /// lengths on story reset.
    /// </summary>
    public List<bool> upgrades;
    public List<bool> quests;
    /// <summary>
    /// A set, so adding an achievement already recorded changes nothing; story reset replaces it
    /// with a new empty set.
    /// </summary>
    public HashSet<EAchievements> achievementsGot;

    /// <summary>
    /// readonly stops the field from being reassigned after construction, but entries inside the
    /// list can still be changed. Neither reset method touches it, so threshold flags survive a
    /// story reset.
    /// </summary>
    public readonly List<storyTreshold> storyThresholds;

    /// <summary>
    /// Expression-bodied, so every read builds a brand-new object with its own lists and arrays,
    /// and callers can modify the result without affecting later defaults. Arguments are passed by
    /// name, so their order need not match the constructor. In storyThresholds, pairs such as
    /// firstBossNotDefeated/firstBossDefeated and generalAn/notAn start with opposite values; only
    /// firstBossNotDefeated, none, generalAn and the not entries for the other four heroes start
    /// true.
    /// </summary>
    public static Key_Data Default => new(
        version: 200,
        LastResetVersion: 149,
        locale_ID: 0,
        musicVolume: 1,
        soundVolume: 1,
        muteMusic: false,
        cameraMovement: true,
        cameraShake: true,
        displaySetting: 0,
        firstTimePlaying: true,
        seenToken: false,
        tokensOn: false,
        gamesPlayed: 0,
        handPlacePrimals: true,
        aiPlaying: false,
        timer: 300,
        heroChosen: 0,
        team: new(),
        buffs: new(),
        lastEncounter: mapEncounter.tutorial0,
        previousPressed: -1,
        afterReward: true,
        flightInitiatedOnce: false,
        playedPVP: false,
        pathName: "tutorial",
        pathProgression: 0,
        islandNumber: 0,
        fightNumber: 0,
        initNewStory: true,
        cash: 0,
        gems: 0,
        askedForWishlist: false,
        justVisitedMerchant: false,
        baseEventNr: 1,
        allBiomesInOrder: new string[] { "tutorial" },
        overload: new int[13],
        totalOvercharge: 0,
        highestOverchargeEver: 0,
        bestTimes: Enumerable.Repeat(0f, 8).ToArray(),
        currentTime: 0,
        runsWon: 0,
        primalsLost: 0,
        primalsKilled: 0,
        primalsKilledTotal: 0,
        goldSpentTotal: 0,
        goldSpentRerollTotal: 0,
        dialogsSavedData: new ConversationsSavedData[29],
        upgrades: Enumerable.Repeat(false, 90).ToList(),
        heroesUnlocked: new() { true, false, false, false, false, false},
        quests: Enumerable.Repeat(false, 13).ToList(),
        achievementsGot: new(),
        storyThresholds: new()
        {
            new(criterium.firstBossNotDefeated, true),
            new(criterium.firstBossDefeated, false),
            new(criterium.tutorialStage0Completed, false),
            new(criterium.tutorialStage1Completed, false),
            new(criterium.tutorialStage2Completed, false),
            new(criterium.tutorialStage3Completed, false),
            new(criterium.tutorialStage4Completed, false),
            new(criterium.tutorialOverchargeCompleted, false),
            new(criterium.justDied, false),
            new(criterium.onFireBiome, false),
            new(criterium.onNatureBiome, false),
            new(criterium.onArcanaBiome, false),
            new(criterium.onDesertBiome, false),
            new(criterium.onIceBiome, false),
            new(criterium.gotFirstMoney, false),
            new(criterium.gotFirstCrystal, false),
            new(criterium.templeDone, false),
            new(criterium.groveDone, false),
            new(criterium.palaceDone, false),
            new(criterium.chasmDone, false),
            new(criterium.valleyDone, false),
            new(criterium.IIIdone, false),
            new(criterium.Vdone, false),
            new(criterium.AbsconditumMet, false),
            new(criterium.AbsconditumDefeated, false),
            new(criterium.CatusMet, false),
            new(criterium.CatusDefeated, false),
            new(criterium.MaestitiaMet, false),
            new(criterium.MaestitiaDefeated, false),
            new(criterium.InferiaMet, false),
            new(criterium.InferiaDefeated, false),
            new(criterium.HortensiusMet, false),
            new(criterium.HortensiusDefeated, false),
            new(criterium.allChallangesMet, false),
            new(criterium.killed100, false),
            new(criterium.killed200, false),
            new(criterium.killed300, false),
            new(criterium.unlockedAllPrimals, false),
            new(criterium.starredAPrimal, false),
            new(criterium.none, true),
            new(criterium.personalEndingSeenAn, false),
            new(criterium.personalEndingSeenSabine, false),
            new(criterium.personalEndingSeenIniko, false),
            new(criterium.personalEndingSeenBlake, false),
            new(criterium.personalEndingSeenJacob, false),
            new(criterium.personalEndingNotSeenAn, false),
            new(criterium.personalEndingNotSeenSabine, false),
            new(criterium.personalEndingNotSeenIniko, false),
            new(criterium.personalEndingNotSeenBlake, false),
            new(criterium.personalEndingNotSeenJacob, false),
            new(criterium.generalAn, true),
            new(criterium.generalSabine, false),
            new(criterium.generalIniko, false),
            new(criterium.generalBlake, false),
            new(criterium.generalJacob, false),
            new(criterium.notAn, false),
            new(criterium.notSabine, true),
            new(criterium.notIniko, true),
            new(criterium.notBlake, true),
            new(criterium.notJacob, true),
            new(criterium.prologue, false)
        },
        currentRun: run.Tutorial
    );

    /// <summary>
    /// Assigns each argument to its field with no checks or copying, so a caller who keeps a passed
    /// list or array and changes it later also changes this object. A new saved field needs a
    /// parameter here, an assignment below and a named argument in Default.
    /// </summary>
    public Key_Data(
        float version,
        float LastResetVersion,

        int locale_ID,
        float musicVolume,
        float soundVolume,
        bool muteMusic,
        bool cameraMovement,
        bool cameraShake,
        int displaySetting,
        bool firstTimePlaying,
        bool seenToken,
        bool tokensOn,
        int gamesPlayed,

        bool handPlacePrimals,
        bool aiPlaying,
        float timer,
        int heroChosen,

        List<primalToSpawn> team,
        List<buff> buffs,

        mapEncounter lastEncounter,
        int previousPressed,
        bool afterReward,
        bool flightInitiatedOnce,
        bool playedPVP,
        string pathName,
        int pathProgression,
        int islandNumber,
        int fightNumber,
        bool initNewStory,
        int cash,
        int gems,
        bool askedForWishlist,
        bool justVisitedMerchant,
        int baseEventNr,
        string[] allBiomesInOrder,
        int[] overload,
        int totalOvercharge,
        int highestOverchargeEver,
        float[] bestTimes,
        float currentTime,
        int runsWon,
        int primalsLost,
        int primalsKilled,
        int primalsKilledTotal,
        int goldSpentTotal,
        int goldSpentRerollTotal,
        ConversationsSavedData[] dialogsSavedData,
        List<bool> upgrades,
        List<bool> heroesUnlocked,
        List<bool> quests,
        HashSet<EAchievements> achievementsGot,
        List<storyTreshold> storyThresholds,
        run currentRun
    )
    {
        this.version = version;
        this.LastResetVersion = LastResetVersion;

        this.locale_ID = locale_ID;
        this.musicVolume = musicVolume;
        this.soundVolume = soundVolume;
        this.muteMusic = muteMusic;
        this.cameraMovement = cameraMovement;
        this.cameraShake = cameraShake;
        this.displaySetting = displaySetting;
        this.firstTimePlaying = firstTimePlaying;
        this.seenToken = seenToken;
        this.tokensOn = tokensOn;
        this.gamesPlayed = gamesPlayed;

        this.handPlacePrimals = handPlacePrimals;
        this.aiPlaying = aiPlaying;
        this.timer = timer;
        this.heroChosen = heroChosen;

        this.team = team;
        this.buffs = buffs;

        this.lastEncounter = lastEncounter;
        this.previousPressed = previousPressed;
        this.afterReward = afterReward;
        this.flightInitiatedOnce = flightInitiatedOnce;
        this.playedPVP = playedPVP;
        this.pathName = pathName;
        this.pathProgression = pathProgression;
        this.islandNumber = islandNumber;
        this.fightNumber = fightNumber;
        this.initNewStory = initNewStory;
        this.cash = cash;
        this.gems = gems;
        this.askedForWishlist = askedForWishlist;
        this.justVisitedMerchant = justVisitedMerchant;
        this.baseEventNr = baseEventNr;
        this.allBiomesInOrder = allBiomesInOrder;
        this.overload = overload;
        this.totalOvercharge = totalOvercharge;
        this.highestOverchargeEver = highestOverchargeEver;
        this.bestTimes = bestTimes;
        this.currentTime = currentTime;
        this.runsWon = runsWon;
        this.primalsLost = primalsLost;
        this.primalsKilled = primalsKilled;
        this.primalsKilledTotal = primalsKilledTotal;
        this.goldSpentTotal = goldSpentTotal;
        this.goldSpentRerollTotal = goldSpentRerollTotal;
        this.dialogsSavedData = dialogsSavedData;
        this.upgrades = upgrades;
        this.heroesUnlocked = heroesUnlocked;

        this.quests = quests;
        this.achievementsGot = achievementsGot;
        this.storyThresholds = storyThresholds;
        this.currentRun = currentRun;
    }

    /// <summary>
    /// Resets all data related to story progression.
    /// </summary>
    public void ResetStoryProgress()
    {
        // Restarts story progress and lifetime statistics: counters return to 0, flags to their
        // first-play values, and the upgrade, hero, quest and biome tables are rebuilt. cash,
        // primalsKilled, primalsLost, buffs, path position, dialog data, story thresholds and all
        // settings keep their current values.
        gamesPlayed = 0;
        flightInitiatedOnce = false;
        playedPVP = false;
        team.Clear();

        initNewStory = true;
        firstTimePlaying = true;
        askedForWishlist = false;
        seenToken = false;
        tokensOn = false;
        gamesPlayed = 0;
        firstTimePlaying = true;

        primalsKilledTotal = 0;
        goldSpentTotal = 0;
        goldSpentRerollTotal = 0;
        overload = new int[13];
        totalOvercharge = 0;
        highestOverchargeEver = 0;
        bestTimes = Enumerable.Repeat(0f, 8).ToArray();
        runsWon = 0;

        gems = 0;

        previousPressed = -1;
        heroChosen = 0;
        baseEventNr = 0;

        // Rebuilt at the same lengths Default uses (90, 6 and 13), so these tables keep their
        // starting sizes after a reset.
        upgrades = Enumerable.Repeat(false, 90).ToList();
        heroesUnlocked = new() { true, false, false, false, false, false };
        quests = Enumerable.Repeat(false, 13).ToList();
        achievementsGot = new();
        // The biome order goes back to the single "tutorial" entry, as in Default; pathName itself
        // is left unchanged.
        allBiomesInOrder = new string[] { "tutorial" };
    }

    /// <summary>
    /// Resets all data related to arena progression.
    /// </summary>
    public void ResetArenaProgress()
    {
        // Only gamesPlayed is zeroed; ResetStoryProgress zeroes the same counter as well.
        gamesPlayed = 0;
    }
}
