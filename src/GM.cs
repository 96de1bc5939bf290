using System.Collections.Generic;

/// <summary>
/// Global game state shared by every scene. Each member is a plain static field; the values live
/// for the whole session and only the save file (key_Data, pvpMaps) outlives it.
/// </summary>
public static class GM
{
    /// <summary>
    /// One stored instance: Default builds a new object on every access. It starts as the running
    /// build's defaults, so SerializeJson_Load can compare a save's version against them before
    /// it replaces this with the loaded save.
    /// </summary>
    public static Key_Data key_Data = Key_Data.Default;
    /// <summary>Null until maps.json is loaded or the base maps are copied in.</summary>
    public static List<mapParameter> pvpMaps;

    // Session and build flags
    /// <summary>True only until the first OptionsManager has loaded the save files.</summary>
    public static bool gameOpened = true;
    public static bool updateVisuals;
    public static bool loadedLanguage;
    public static bool resetting;
    /// <summary>A development build; LoadManager.TurnOffCheats is the only thing that clears it.</summary>
    public static bool developerVersion = true;
    public static bool prologue;
    public static bool demo;
    public static bool isConvent;
    public static bool freeCursor;
    public static bool testDialogs;
    public static conversationType testBranch;

    // Scene and UI state
    public static sceneOn playingOnScene = sceneOn.menu;
    public static bool playingStory;
    /// <summary>While false, the options menu cannot be opened.</summary>
    public static bool canEscape = true;
    /// <summary>While true, Escape neither opens nor closes the options menu.</summary>
    public static bool blockEscapeBothWays;
    public static bool panelOpen;
    public static bool openingAnotherPanel;
    public static bool comingFromMenu = true;
    public static bool comingFromCombat;
    public static bool choosingReward;
    /// <summary>True while the player chooses which primal leaves a team grown past 7.</summary>
    public static bool dealingWithExcessPrimal;
    public static bool overrideChoices;
    public static bool showingDialog;
    public static bool showingDialogPrimal;
    public static bool showingDialogMerchant;
    public static bool dialogInBase;
    public static bool finishedRegion;
    public static bool rmbPressed;
    /// <summary>The hex under the pointer, -1 when none is hovered.</summary>
    public static int hoverOn = -1;
    public static int primalInfoHoversStarted;

    // Board geometry
    /// <summary>Width of one hex; rows are tileSize * heightProportion apart.</summary>
    public static int tileSize = 40;
    public static float heightProportion = 0.75f;
    public static int sizeMultiplier = 1;
    public static bool showHexNumbers;
    public static bool mapCheck;

    // Match flow
    public static float gameSpeed = 1f;
    public static bool slowed;
    /// <summary>"moveAction" or "attackAction".</summary>
    public static string gamestate = "moveAction";
    public static bool genComplete;
    public static bool cannotAlterACtion;
    public static bool primalsBeingPlaced;
    public static bool takingScreenShot;
    public static bool someoneDied;
    public static bool tokensTutorialOn;
    public static bool canAffordThisAblity;
    public static bool calculatingFire;
    public static bool diedToFire;
    public static bool diedToFire2;
    public static bool reviveTriggered;
    public static int roundNum;
    /// <summary>The primalNumber of the primal whose turn it is; primal numbers are fractional.</summary>
    public static float primalToMove;
    public static int numberOfPrimalsCalculating2;
    public static int numberOfPrimalsCalculating3;
    /// <summary>The units of the next fight. Null makes a fight scene started on its own build a test match.</summary>
    public static List<primalToSpawn> primalsToFetch;
    public static string mapToLoad;
    public static int mapToLoadArena;
    public static mapCreationHex mapCreationChosenHex;

    // Skirmish clock, in seconds
    public static bool pvp_timed;
    public static float pvp_maxTime = 600f;
    public static float pvp_plusTime;
    /// <summary>Time left per team.</summary>
    public static float[] pvp_playersTime = new float[2];

    // Merchant prices, before the overcharge markup
    public static int price_primal_t0 = 20;
    public static int price_primal_t1 = 40;
    public static int price_primal_t2 = 60;
    public static int price_primal_t3 = 80;
    public static int price_buff_t1 = 30;
    public static int price_buff_t2 = 50;
    public static int price_buff_t3 = 70;

    // Bosses
    public static bool mechataurOnField;
    public static bool hortensiusOnField;
    public static bool inferiaOnField;
    public static bool absOnField;
    public static bool catusOnField;
    public static bool maestitiaOnField;
    public static bool tailAlive;
    /// <summary>The attack pattern a boss picked, 1 to 4; 0 before any.</summary>
    public static int bossChosenAttack;

    // Boss layouts on the 10 x 10 boss map (hex id = row * 10 + column; the player's team spawns
    // on the bottom rows). Each boss body covers hexes at the centre and spawns on one of them:
    // the Mechataur's on rows 3-4, so that its lower edge borders the rows its swipes hit, the
    // others' on the top rows; the Catus tail is the right part of the Catus body.
    public static int mechataurSpawnPoint = 44;
    public static int hortensiusSpawnPoint = 14;
    public static int inferiaSpawnPoint = 14;
    public static int absSpawnPoint = 14;
    public static int catusSpawnPoint = 14;
    public static int catusTailSpawnPoint = 16;
    /// <summary>Used by MaestitiaFreeze as a position in its list of freezable hexes.</summary>
    public static int maestitiaSpawnPoint = 14;

    public static int[] mechataurOverrodeHexes = { 33, 34, 35, 36, 43, 44, 45, 46 };
    public static int[] hortensiusOverrodeHexes = { 3, 4, 5, 6, 13, 14, 15, 16 };
    public static int[] inferiaOverrodeHexes = { 3, 4, 5, 6, 13, 14, 15, 16 };
    public static int[] absOverrodeHexes = { 3, 4, 5, 6, 13, 14, 15, 16 };
    public static int[] catusOverrodeHexes = { 3, 4, 5, 6, 7, 13, 14, 15, 16, 17 };
    public static int[] catusOverrodeHexesTail = { 6, 7, 16, 17 };
    public static int[] catusShuffleHexes = { 50, 51, 52, 53, 54, 55, 56, 57, 58, 59 };
    public static int[] catusWindHexes = { 20, 21, 22, 23, 24, 25, 26, 27, 28, 29 };
    public static int[] maestitiaOverrodeHexes = { 3, 4, 5, 6, 13, 14, 15, 16 };

    // Boss attack zones: Inferia's four quarters of the lower board, Maestitia's line, cross and spin.
    public static int[] inferiaAttackHexes1 = { 60, 61, 62, 63, 64, 70, 71, 72, 73, 74 };
    public static int[] inferiaAttackHexes2 = { 65, 66, 67, 68, 69, 75, 76, 77, 78, 79 };
    public static int[] inferiaAttackHexes3 = { 80, 81, 82, 83, 84, 90, 91, 92, 93, 94 };
    public static int[] inferiaAttackHexes4 = { 85, 86, 87, 88, 89, 95, 96, 97, 98, 99 };
    public static int[] maestitiaAttackHexes1 = { 70, 71, 72, 73, 74, 75, 76, 77, 78, 79 };
    public static int[] maestitiaAttackHexes2 = { 34, 44, 54, 64, 74, 84, 94, 60, 61, 62, 63, 65, 66, 67, 68, 69 };
    public static int[] maestitiaAttackHexes3 = { 43, 44, 45, 53, 55, 63, 64, 65 };
}
