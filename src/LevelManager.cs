/*
 * Sets up a hex-grid fight and routes player input during it. Start resolves mode flags and
 * inspector overrides into GM.key_Data, then calls GenerateMap, which resets the board lists and
 * passes the roster in GM.primalsToFetch to MapRenderer. When units are hand-placed,
 * InitializePrimalPlacement advances primalPlacementPointer and lights the spawn hexes for that
 * entry's team, Clicked2 spawns the entry on the chosen hex, and MapRenderer.GenerateMap2 runs
 * once the roster is used up. FinishGeneratingMap then zeroes both mana arrays, picks
 * GM.primalToMove, calls SetOrder and opens skipping. Input actions subscribed in OnEnable go to
 * the team-0 or team-1 handler, according to the team of the entry at listPointer in
 * primalsOnBoardList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;
using Steamworks;
using Newtonsoft.Json;

public partial class LevelManager : MonoBehaviour
{
    [SerializeField] private StatKeeperSO stats;


    /// <summary>
    /// Update writes the two GM counters here as "n2 / n3" whenever either one changes.
    /// </summary>
    [SerializeField] TextMeshProUGUI criteriumDebugger;

    /// <summary>
    /// When set, Start takes the roster, hero, buffs and biome from spawnList, heroToAdd,
    /// buffsToAdd and biomeToGenerate instead of GM.mapToLoad. It also marks the first-time and
    /// token intros as already seen.
    /// </summary>
    public bool SpawnOverride = false;
    public bool HandPlaceOverride = false;
    /// <summary>
    /// aiNotPlaying takes precedence over forceAI. If neither is set, the stored aiPlaying flag is
    /// left as it is.
    /// </summary>
    public bool aiNotPlaying = false;
    public bool forceAI = false;
    public float allyZoom;
    public float allyLerpSpeed;
    public float enemyZoom;
    public float enemyLerpSpeed;
    public float unfollowLerpSpeed;
    /// <summary>
    /// The spawn camera values feed cameraMov.Highlight in Clicked2: spawnDelay and spawnLerpSpeed
    /// when aiPlaying is on, and the Pvp pair when it is off, both with spawnZoom.
    /// </summary>
    public float spawnZoom;
    public float spawnLerpSpeed;
    public float spawnDelay;
    public float spawnLerpSpeedPvp;
    public float spawnDelayPvp;
    public float hitZoom;
    public float hitLerpSpeed;
    public float projectileZoom;
    public float projectileLerpSpeed;
    public float deathZoom;
    public float deathLerpSpeed;
    public float fallLerpSpeed;
    public float bossZoom;
    /// <summary>
    /// Clicked2 sets this to the transform of the hex that matches the clicked id, and uses it as
    /// the camera target for the spawn highlight.
    /// </summary>
    Transform hexTransformForCameraSpawn;
    /// <summary>
    /// Latch that makes Update call Unfollow only once each time camera movement is switched off.
    /// </summary>
    private bool unfollowed = false;
    public buff[] buffsToAdd;
    public int heroToAdd;
    public string biomeToGenerate;
    public List<primalToSpawn> spawnList;
    private int previousClick; 
    private int hpToGiveSprite;
    private bool surrendered;

    int rng;
    List<int> eventsPossible;
    private List<int> randomHexList;
    public MapRenderer mapRenderer;
    public GameObject barObj;
    public Transform gridObj;
    public GameObject projectilePrefab;
    [SerializeField] private GameObject escLock;
    private AI ai;
    public orderbarManagement barScr;
    public CameraMovement cameraMov;
    public Transform dummyTransform;
    public CrystalSpawner crystalSpawner;
    private GameObject primal;
    public bool attackEndCondition1;
    private int abilityChosenID;
    public bool spellEndCondition1;
    public bool spellEndCondition2;
    /// <summary>
    /// Index into primalsOnBoardList. The skip and target-swap handlers read the team of that entry
    /// to choose between the 0 and 1 variants.
    /// </summary>
    public int listPointer;
    /// <summary>
    /// Set to zero before each spawn-hex loop in InitializePrimalPlacement, and equal to that
    /// list's count when the loop ends.
    /// </summary>
    private int counter;
    private GameObject newProjectile;
    private bool hitAtLeastOne;
    private bool destroyedAtLeastOneHex;
    private int x1;
    private int x2;
    private int y1;
    private int y2;
    private bool elevated;
    /// <summary>
    /// Cached copies of GM.numberOfPrimalsCalculating2 and 3, which Update compares against to
    /// detect changes.
    /// </summary>
    private int gMChecker2 = 0;
    private int gMChecker3 = 0;
    private int adder;
    private RectTransform pulseRectTransform;
    private int i;
    private string elem;
    private int myManaAbsolute;
    private int targetManaType;
    private int refrenceX;
    private int refrenceY;
    private int lastCheckedId;
    private bool attackIsOver;
    private bool walkOnHighground;
    private hexType medium;
    private bool idAdded;
    private bool redAlive;
    private bool blueAlive;
    public bool matchEnding;

    private List<string> alliesDead = new List<string>();
    private List<string> enemiesDead = new List<string>();
    /// <summary>
    /// GenerateMap sets this to -1. InitializePrimalPlacement increments it before reading, so its
    /// first call handles roster index 0.
    /// </summary>
    public int primalPlacementPointer;
    private int previouslyChosenAbility;
    private string rmbName;
    public GameObject[] chooseAbilityObjects;
    public GameObject[] iconsObjects;
    public GameObject[] iconsCrosses;
    public GameObject[] manaCrystals;
    public GameObject[] netManaObjects;
    public GameObject[] skipManaObjects;
    public GameObject[] blockIconsObjects;
    public Transform[] manaTransforms;
    public GameObject[] tutorials;
    public GameObject[] hideElems;
    /// <summary>
    /// Start sets the starting tutorial stage. Clicked2 calls TutorialOk(2) when the stage is 2 and
    /// showTutorial is set.
    /// </summary>
    private int tutorialOn = 0;
    private bool showTutorial = false;
    public GameObject[] BankTextObjs;
    public GameObject BankObj;
    public GameObject SurrenderPanel;
    public GameObject[] endPanel;
    public GameObject[] endPanelTextObjs;
    public GameObject[] endPanelInside;
    public GameObject endImage;
    public Sprite[] endImageSpr;
    public Material basicMat;
    public GameObject[] flags;
    public GameObject[] flagTexts;
    public Sprite[] flagSpr;
    public int[] flagStates;
    public GameObject[] skipOvrls;
    /// <summary>
    /// FinishGeneratingMap writes indices 0 to 4 of both arrays, so each needs at least five
    /// elements or an IndexOutOfRangeException is thrown.
    /// </summary>
    public int[] player0Mana;
    public int[] player1Mana;
    private int nrOfEnemiesTutorial;
    /// <summary>
    /// A value of -1 means no order-bar piece is highlighted. Any other value is cleared at the
    /// start of Clicked2.
    /// </summary>
    private int currentlyHiglightedOrderbarPiece;
    public bool storyBarInit = false;
    private bool hitBoss;
    private bool hitBossAlready = false;
    private primalOnBoard bossOnBoard;
    private int hexChecked;
    private bool endGameDialogOverride;
    private int matchResultOverride;
    public GameObject FireTokenAnim;
    public GameObject FireSpreadAnim;
    public ability currentAbility;
    public GameObject primalInfoCanvas;
    public GameObject[] orderbarHighlights;
    public GameObject[] uiDesaturate;
    public int finY;
    public int finX;
    public GameObject menuBackdrop;
    public Sprite[] backdropSprites;
    public GameObject equipment;
    public BuffsManager buffsManager;
    public GameObject altButtonObj;
    public Sprite[] altButtonSprs;
    public Transform transformOutOfBounds;
    public GameObject StoryEndPanel;
    public GameObject StoryEndPanelInside;
    public GameObject allInside;
    public GameObject StoryEndPanelInside2;
    public GameObject allInside2;
    public PathSO pathsSO;
    public Image speedButton;
    public Sprite[] speedButtonStates;
    private int speedAdder = 1;


    public DeadPrimalSpawner[] dpSpawners;


    /// <summary>
    /// Copied from GM.key_Data.tokensOn in Start, which also picks the matching alt-button sprite
    /// from altButtonSprs.
    /// </summary>
    private bool tokensOn = false;
    private bool wasEnemyTurn = true;
    private bool wonRun;
    public GameObject vials;
    public GameObject vials2;
    public GameObject arrows;
    public GameObject[] lvlOverlays;

    private bool enemy;
    private int nrOfTargets;
    private int shieldStacker = 0;
    private int dmgToDeal = 0;
    private int shieldStealAmount;
    private int shieldGiveProt = 0;
    private int hortensiusCounter = 0;
    private int previousHover;
    private int finishedWithHp;
    private int randomManaColor;
    private int counter1;
    private int unitsDefeated = 0;
    private int unitsLost = 0;
    private int unitsCash = 0;
    private int clearCash = 0;
    private int[] attackHexes;
    private int hpPool2;
    private int hpPool3;
    private int hpPool4;
    private int howManyProjectiles;
    private int tokenCounter = 0;
    private List<int> absBarrageTargets = new List<int>();
    private List<int> catusBarrageTargets = new List<int>();
    private List<int> defrostTiles = new List<int>();
    private bool hitTail;
    private MovePrimal currentPrimal;
    private bool[] manaColors;
    private int rnd;
    /// <summary>
    /// Skip and target-swap input is ignored while this is false.
    /// </summary>
    private bool finishedHandlingTokens = false;
    private bool tauntTokensPresent = false;
    private int upgradesNumber;
    private int absOverload=0;
    private bool freezeGround=false;
    private bool destroyGround = false;
    private bool selfInflictedGunshot = false;
    public GameObject timer;
    public GameObject pvpTimers;
    private int surrenderingTeam;
    public Transform zoneParent;
    public GameObject zonePrefab;
    public UnityEngine.UI.Button eqButtonoverlay;
    private bool bossDeadOverride;
    /// <summary>
    /// Stays false until FinishGeneratingMap, so a space press during map generation or placement
    /// does nothing beyond advancing a dialog.
    /// </summary>
    private bool canSkip;

    /// <summary>
    /// Subscribes handlers to the InputManager actions. Right mouse is bound to both started and
    /// canceled, so pressing shows info and releasing hides it. Each subscription must have a
    /// matching removal in OnDisable, or the handlers keep running while this object is disabled,
    /// and re-enabling would attach them twice.
    /// </summary>
    private void OnEnable() {
        InputManager.SpacePressedAction.started += On_Skip;
        InputManager.AltPressedAction.started += On_ShowTokensInput;
        InputManager.NumOnePressedAction.started += On_SetGameSpeedToNormal;
        InputManager.NumTwoPressedAction.started += On_SetGameSpeedToFast;
        InputManager.NumThreePressedAction.started += On_SetGameSpeedToFastest;
        InputManager.LetterQPressedAction.started += On_SwapToFirstTarget;
        InputManager.LetterWPressedAction.started += On_SwapToSecondTarget;
        InputManager.LetterEPressedAction.started += On_SwapToThirdTarget;
        InputManager.LetterRPressedAction.started += On_SwapToFourthTarget;
        InputManager.RMBPressedAction.started += On_ToggleHighlightSelected;
        InputManager.RMBPressedAction.canceled += On_ToggleHighlightSelected;

    }

    /// <summary>
    /// Removes the same handlers that OnEnable attached, with one removal for each subscription.
    /// </summary>
    private void OnDisable() {
        InputManager.SpacePressedAction.started -= On_Skip;
        InputManager.AltPressedAction.started -= On_ShowTokensInput;
        InputManager.NumOnePressedAction.started -= On_SetGameSpeedToNormal;
        InputManager.NumTwoPressedAction.started -= On_SetGameSpeedToFast;
        InputManager.NumThreePressedAction.started -= On_SetGameSpeedToFastest;
        InputManager.LetterQPressedAction.started -= On_SwapToFirstTarget;
        InputManager.LetterWPressedAction.started -= On_SwapToSecondTarget;
        InputManager.LetterEPressedAction.started -= On_SwapToThirdTarget;
        InputManager.LetterRPressedAction.started -= On_SwapToFourthTarget;
        InputManager.RMBPressedAction.started -= On_ToggleHighlightSelected;
        InputManager.RMBPressedAction.canceled -= On_ToggleHighlightSelected;
    }

    /// <summary>
    /// The order matters here. Overrides and flags must be resolved before GenerateMap, and
    /// mapRenderer, buffsManager and barScr must be fetched first, because GenerateMap calls
    /// mapRenderer.GenerateMap and may call barScr.InitializeBar.
    /// </summary>
    void Start() {

        // Story mode shows the bank and restores GM.gameSpeed. Any other mode fixes speed at 1,
        // hides the speed button, disables the equipment overlay button, and shows the PvP timers
        // when GM.pvp_timed is set.
        if (GM.playingStory) {

            BankObj.SetActive(true);
            UpdateBank();
            ChangeGameSpeed(GM.gameSpeed);
            if (GM.key_Data.overload[12] > 0) {

                timer.SetActive(true);
            }


            flags[2].SetActive(false);
            flags[3].SetActive(false);

        }
        else {

            BankObj.SetActive(false);
            ChangeGameSpeed(1f);
            speedButton.gameObject.SetActive(false);
            eqButtonoverlay.interactable = false;

            if (GM.pvp_timed) {

                pvpTimers.SetActive(true);
            }
        }
        

        // Clears the boss-on-field flags and the counters that Update watches, so each fight
        // starts with them cleared. Clicked2 sets a boss flag again when that boss spawns.
        GM.playingOnScene = sceneOn.fight;
        GM.tokensTutorialOn = false;
        GM.mechataurOnField = false;
        GM.hortensiusOnField = false;
        GM.inferiaOnField = false;
        GM.absOnField = false;
        GM.catusOnField = false;
        GM.maestitiaOnField = false;
        GM.reviveTriggered = false;
        GM.numberOfPrimalsCalculating2 = 0;
        GM.numberOfPrimalsCalculating3 = 0;


        
        if (SpawnOverride) {

            GM.key_Data.firstTimePlaying = false;
            GM.key_Data.seenToken = true;
        }

        // The alt (token) button stays hidden until the token intro has been seen.
        if (!GM.key_Data.seenToken) {

            altButtonObj.SetActive(false);
        }
        

        // GenerateMap iterates GM.primalsToFetch, so a null roster is replaced here with two
        // IceGolem entries.
        if (GM.primalsToFetch == null){
            GM.primalsToFetch = new List<primalToSpawn>();
            GM.primalsToFetch.Add(new primalToSpawn(0, "IceGolem", 60, true, false));
            GM.primalsToFetch.Add(new primalToSpawn(1, "IceGolem", 60, true, false));
        }

        menuBackdrop.SetActive(true);
        if (GM.playingStory) {

            menuBackdrop.GetComponent<SpriteRenderer>().sprite = backdropSprites[1];
        }
        else {

            menuBackdrop.GetComponent<SpriteRenderer>().sprite = backdropSprites[0];
        }

        mapRenderer = GetComponent<MapRenderer>();
        buffsManager = GetComponent<BuffsManager>();
        barScr = barObj.GetComponent<orderbarManagement>();


        Debug.Log(gMChecker2.ToString() + " " + gMChecker3.ToString());

        if (HandPlaceOverride) {

            GM.key_Data.handPlacePrimals = true;
        }

        if (aiNotPlaying) {
            GM.key_Data.aiPlaying = false;
        }
        else {
            if (forceAI) {
                GM.key_Data.aiPlaying = true;
            }
        }

        ai = GetComponent<AI>();

        

        // When aiPlaying is on, flag slot 1 is hidden.
        if (GM.key_Data.aiPlaying) {

            flags[1].SetActive(false);
        }

        if (SpawnOverride) {

            // This assigns the reference, so GM.primalsToFetch and spawnList become the same List
            // object. The AD_CatusT insertion in GenerateMap therefore also appears in spawnList.
            GM.primalsToFetch = spawnList;
            GM.key_Data.firstTimePlaying = false;
            GM.key_Data.heroChosen = heroToAdd;
            GM.key_Data.buffs = new List<buff>();
            foreach (buff x in buffsToAdd) {
                    GM.key_Data.buffs.Add(x);
            }

            GenerateMap(biomeToGenerate);
        }
        else {

            GenerateMap(GM.mapToLoad);
        }

        
        // These three blocks turn on the tutorial only for the first three fights (0, 1 and 2) of
        // the "tutorial" or "prologue0" path on a first playthrough. Each block sets its own
        // starting stage; fight 0 keeps the default stage 0 and shows the first tutorial object
        // and overlays.
        if (GM.playingStory) {
            if (GM.key_Data.pathName == "tutorial" || GM.key_Data.pathName == "prologue0") {
                if (GM.key_Data.fightNumber == 0 && GM.key_Data.firstTimePlaying) {
                    showTutorial = true;
                    tutorials[0].SetActive(true);
                    hideElems[0].SetActive(true);
                    lvlOverlays[0].SetActive(true);


                }
            }
        }

        if (GM.playingStory) {
            if (GM.key_Data.pathName == "tutorial" || GM.key_Data.pathName == "prologue0") {
                if (GM.key_Data.fightNumber == 1 && GM.key_Data.firstTimePlaying) {
                    showTutorial = true;
                    tutorialOn = 15;

                    lvlOverlays[1].SetActive(true);
                }
            }
        }

        if (GM.playingStory) {
            if (GM.key_Data.pathName == "tutorial" || GM.key_Data.pathName == "prologue0") {
                if (GM.key_Data.fightNumber == 2 && GM.key_Data.firstTimePlaying) {
                    showTutorial = true;
                    tutorialOn = 20;
                }
            }
        }

        if (GM.key_Data.tokensOn) {

            tokensOn = true;
            altButtonObj.GetComponent<Image>().sprite = altButtonSprs[1];
        }
        else {
            tokensOn = false;
            altButtonObj.GetComponent<Image>().sprite = altButtonSprs[0];
        }

        // Hides any open info panel and starts both death lists empty for this fight.
        StopShowingPrimalInfo();
        alliesDead = new List<string>();
        enemiesDead = new List<string>();
    }

    /// <summary>
    /// Either counter changing refreshes both caches. If both change in the same frame, the first
    /// block already syncs gMChecker3, so the second block does not fire again.
    /// </summary>
    void Update() {
        if (GM.numberOfPrimalsCalculating2 != gMChecker2) {
            gMChecker2 = GM.numberOfPrimalsCalculating2;
            gMChecker3 = GM.numberOfPrimalsCalculating3;
            criteriumDebugger.text = gMChecker2.ToString() + " / " + gMChecker3.ToString();
            Debug.Log(gMChecker2.ToString() + " " + gMChecker3.ToString());
        }

        if (GM.numberOfPrimalsCalculating3 != gMChecker3) {
            gMChecker2 = GM.numberOfPrimalsCalculating2;
            gMChecker3 = GM.numberOfPrimalsCalculating3;
            criteriumDebugger.text = gMChecker2.ToString() + " / " + gMChecker3.ToString();
            Debug.Log(gMChecker2.ToString() + " " + gMChecker3.ToString());
        }

        // Turning camera movement off unfollows once, with Unfollow(2f, 0f). Turning it back on
        // clears the latch, so a later switch-off unfollows again.
        if (!GM.key_Data.cameraMovement && !unfollowed) {
            cameraMov.Unfollow(2f, 0f);
            unfollowed = true;
        }

        if (GM.key_Data.cameraMovement && unfollowed) {
            unfollowed = false;
        }
    }
    /// <summary>
    /// A space press first advances any open dialog. Skipping a turn additionally needs units on
    /// the board, canSkip, finished token handling and no dialog showing.
    /// </summary>
    private void On_Skip(InputAction.CallbackContext context) {
        if (!context.started) return;

        if (GM.showingDialog) {
            DialogManager.instance.ShowNextPhrase();
        }

        if (primalsOnBoardList.Count <= 0) return;
        if (!canSkip) return;

        if (!GM.showingDialog && finishedHandlingTokens) {

            // Team 0 can always skip from the keyboard. Team 1 can do so only when aiPlaying is
            // off, for example in hot-seat play.
            if (primalsOnBoardList[listPointer].team == 0) {

                Skip0();



            }
            else {

                if (!GM.key_Data.aiPlaying) {

                    Skip1(false);
                }
            }
        }
    }

    private void On_ShowTokensInput(InputAction.CallbackContext context) {

        if (!context.started) return;
        ShowTokensInput();
    }

    /// <summary>
    /// The number keys 1, 2 and 3 set speed to 1f, 2f or 3f, and only in story mode, matching
    /// Start, which hides the speed button outside story.
    /// </summary>
    private void On_SetGameSpeedToNormal(InputAction.CallbackContext context) {

        if (!context.started) return;
        if (!GM.playingStory) return;
        ChangeGameSpeed(1f);
    }

    private void On_SetGameSpeedToFast(InputAction.CallbackContext context) {

        if (!context.started) return;
        if (!GM.playingStory) return;
        ChangeGameSpeed(2f);
    }

    private void On_SetGameSpeedToFastest(InputAction.CallbackContext context) {

        if (!context.started) return;
        if (!GM.playingStory) return;
        ChangeGameSpeed(3f);
    }

    /// <summary>
    /// Q, W, E and R pass target index 1 to 4 to SwapTarget0 or SwapTarget1. Each uses the same
    /// gating as skipping, and the team-1 handler is reached only without AI.
    /// </summary>
    private void On_SwapToFirstTarget(InputAction.CallbackContext context) {

        if (!context.started) return;
        if (primalsOnBoardList.Count <= 0) return;
        if (!finishedHandlingTokens) return;

        if (primalsOnBoardList[listPointer].team == 0) {

            SwapTarget0(1);
        }
        else {

            if (!GM.key_Data.aiPlaying) {
               
                SwapTarget1(1);
            }
        }
    }

    private void On_SwapToSecondTarget(InputAction.CallbackContext context) {

        if (!context.started) return;
        if (primalsOnBoardList.Count <= 0) return;
        if (!finishedHandlingTokens) return;

        if (primalsOnBoardList[listPointer].team == 0) {

            SwapTarget0(2);
        }
        else {

            if (!GM.key_Data.aiPlaying) {

                SwapTarget1(2);
            }
        }
    }

    private void On_SwapToThirdTarget(InputAction.CallbackContext context) {

        if (!context.started) return;
        if (primalsOnBoardList.Count <= 0) return;
        if (!finishedHandlingTokens) return;

        if (primalsOnBoardList[listPointer].team == 0) {

            SwapTarget0(3);
        }
        else {

            if (!GM.key_Data.aiPlaying) {

                SwapTarget1(3);
            }
        }
    }

    private void On_SwapToFourthTarget(InputAction.CallbackContext context) {

        if (!context.started) return;
        if (primalsOnBoardList.Count <= 0) return;
        if (!finishedHandlingTokens) return;

        if (primalsOnBoardList[listPointer].team == 0) {

            SwapTarget0(4);
        }
        else {

            if (!GM.key_Data.aiPlaying) {

                SwapTarget1(4);
            }
        }
    }

    /// <summary>
    /// Releasing the right button hides the info panel. Pressing it looks for a unit on GM.hoverOn
    /// first, then a blockade, then boss info if any boss flag is set, and only the first match is
    /// shown.
    /// </summary>
    private void On_ToggleHighlightSelected(InputAction.CallbackContext context) {

        if (context.canceled) {
            StopShowingPrimalInfo();
            return;
        }

        if (!context.started) return;

        if (GM.hoverOn != -1) {

            // Each board entry is mapped to its MovePrimal.myHex through GetComponent, so this
            // check scans the whole list on every press.
            if (primalsOnBoardList.Select(primal => primal.primalObj.GetComponent<MovePrimal>().myHex).Contains(GM.hoverOn)) {

                ShowPrimalInfo(GM.hoverOn);
                
            }
            else if (blockadesOnBoardList.Select(blockade => blockade.blockadeObj.GetComponent<Blockade>().myHex).Contains(GM.hoverOn)) {

                ShowBlockadeInfo(GM.hoverOn);
                
            }
            else if (GM.mechataurOnField || GM.hortensiusOnField || GM.absOnField || GM.inferiaOnField || GM.catusOnField || GM.maestitiaOnField) {

                CheckShowBossInfo(GM.hoverOn);
                
            }

           
        }

        // This check is separate from the hover chain above. It calls ShowPrimalInfo with
        // GM.hoverOn whenever GM.primalInfoHoversStarted is positive, including when hoverOn is
        // -1.
        if (GM.primalInfoHoversStarted > 0) {

            ShowPrimalInfo(GM.hoverOn);
        }


    }


    /// <summary>
    /// Prepares the roster and board, then asks MapRenderer to build the map for the given biome.
    /// </summary>
    public void GenerateMap(string biomeToGenerate) {

        bool setFalse = false;
        // The loop stops at the first AE_CatusH entry, so at most one AD_CatusT entry is added per
        // call. Inserting it at index 0 shifts every other entry by one, and the tail becomes the
        // first entry placed.
        foreach (primalToSpawn x in GM.primalsToFetch) {

            if (x.primalName== "AE_CatusH") {

                setFalse = true;
                GM.tailAlive = true;
                break;
            
            }
        }
        if (setFalse) {

            GM.primalsToFetch.Insert(0, new primalToSpawn(1, "AD_CatusT", 100, true, true));
        }
        if (GM.key_Data.handPlacePrimals) {

            GM.primalsBeingPlaced = true;
        }
        else {

            GM.primalsBeingPlaced= false;
        }
        // Both board lists are emptied and the placement pointer is reset before rendering, so
        // InitializePrimalPlacement starts again at roster index 0.
        primalsOnBoardList.Clear();
        blockadesOnBoardList.Clear();
        primalPlacementPointer = -1;
        mapRenderer.GenerateMap(biomeToGenerate,GM.primalsToFetch);

        // In hand-placement mode this raises GM.someoneDied and GM.takingScreenShot. The order bar
        // is initialized here only when aiPlaying is off.
        if (GM.primalsBeingPlaced){
            GM.someoneDied = true;
            GM.takingScreenShot = true;
            if (!GM.key_Data.aiPlaying) {
                barScr.InitializeBar();
            }
        }
    }

    /// <summary>
    /// Ends map setup. After this, SetOrder runs and skipping is allowed.
    /// </summary>
    public void FinishGeneratingMap() {

        GM.cannotAlterACtion = false;
        for (int i = 0; i < 5; i++) {

            player0Mana[i] = 0;
            player1Mana[i] = 0;
        }

        // Hand placement is closed here, and GM.someoneDied is raised again for this transition.
        if (GM.primalsBeingPlaced) {
            GM.primalsBeingPlaced = false;
            GM.someoneDied = true;
        }

        if (GM.playingStory) {
            buffsManager.InitializeBuffs();
        }


        // GM.primalToMove becomes the highest primalNumber on the board. For numbers 0, 3 and 1 it
        // ends at 3. With an empty board it stays at -9999.
        GM.primalToMove = -9999;
        foreach (primalOnBoard primal in primalsOnBoardList) {

            if (primal.primalNumber > GM.primalToMove) {
                GM.primalToMove = primal.primalNumber;
            }
        }

        SetOrder();
        canSkip = true;
    }

    /// <summary>
    /// Each call advances to the next roster entry. With four entries, the fifth call sees pointer
    /// 4, which is not less than Count, so it hides both spawn sets and hands off to
    /// MapRenderer.GenerateMap2.
    /// </summary>
    public void InitializePrimalPlacement() {

        primalPlacementPointer++;
        if (GM.primalsToFetch.Count <= primalPlacementPointer) {

            // Every spawn hex id is matched by scanning all children of gridParent, so the cost is
            // the number of spawn hexes times the grid size.
            foreach (int hexId in mapRenderer.spawnHexes0) {

                foreach (Transform child in mapRenderer.gridParent) {

                    if (child.GetComponent<hexScript>().hexId == hexId) {

                        child.GetComponent<hexScript>().HideHex();
                    }
                }
            }

            foreach (int hexId in mapRenderer.spawnHexes1) {

                foreach (Transform child in mapRenderer.gridParent) {

                    if (child.GetComponent<hexScript>().hexId == hexId) {

                        child.GetComponent<hexScript>().HideHex();
                    }
                }
            }
            mapRenderer.GenerateMap2();
            return;
        }

        // The placing team's spawn hexes are shown as active. A team-0 placement shows the other
        // side's hexes as inactive in PvP and hides them in story.
        if (GM.primalsToFetch[primalPlacementPointer].team == 0) {

            counter = 0;
            foreach (int hexId in mapRenderer.spawnHexes0) {

                foreach (Transform child in mapRenderer.gridParent) {

                    if (child.GetComponent<hexScript>().hexId == hexId) {

                        child.GetComponent<hexScript>().ShowHexPrimalPlacement(true);
                       
                    }
                }
                counter++;
            }

            counter = 0;
            foreach (int hexId in mapRenderer.spawnHexes1) {

                foreach (Transform child in mapRenderer.gridParent) {

                    if (child.GetComponent<hexScript>().hexId == hexId) {
                        if(GM.playingStory) {
                            child.GetComponent<hexScript>().HideHex();
                        }
                        else {
                            child.GetComponent<hexScript>().ShowHexPrimalPlacement(false);
                        }
                        
                    }
                }
                counter++;
            }
        }
        else {

            counter = 0;
            foreach (int hexId in mapRenderer.spawnHexes1) {

                foreach (Transform child in mapRenderer.gridParent) {

                    if (child.GetComponent<hexScript>().hexId == hexId) {

                        child.GetComponent<hexScript>().ShowHexPrimalPlacement(true);
                        
                    }
                }
                counter++;
            }

            counter = 0;
            foreach (int hexId in mapRenderer.spawnHexes0) {

                foreach (Transform child in mapRenderer.gridParent) {

                    if (child.GetComponent<hexScript>().hexId == hexId) {

                        child.GetComponent<hexScript>().ShowHexPrimalPlacement(false);
                       
                    }
                }
                counter++;
            }

            
            // With AI on, team-1 entries are placed automatically by calling Clicked2 with one of
            // the remaining team-1 spawn hexes, so no player click is needed.
            if (GM.key_Data.aiPlaying) {
                if (mapRenderer.spawnHexes1.Count > 1) {


                    // Random.Range with int arguments excludes the upper bound, so Count lets any
                    // hex of spawnHexes1 be picked.
                    Clicked2(mapRenderer.spawnHexes1[UnityEngine.Random.Range(0, mapRenderer.spawnHexes1.Count)]);
                     
                }
                else {

                    Clicked2(mapRenderer.spawnHexes1[0]);
                }
            }  
        }
    }

    /// <summary>
    /// Places the current roster entry after a spawn hex is chosen, by a click or by the automatic
    /// team-1 pick.
    /// </summary>
    public void Clicked2(int hexId) {

        if(currentlyHiglightedOrderbarPiece != -1) {

            StopHighlightingOrderbarPiece(currentlyHiglightedOrderbarPiece);
        }

        // If several children share the id, the last match becomes the camera target.
        foreach (Transform child in mapRenderer.gridParent) {

            if (child.GetComponent<hexScript>().hexId == hexId) {
                
                child.GetComponent<hexScript>().HideHex();
                hexTransformForCameraSpawn = child.transform;
            }
        }


        // The used hex is removed from whichever spawn list holds it, so later entries cannot
        // spawn there.
        if (mapRenderer.spawnHexes0.Contains(hexId)) {

            mapRenderer.spawnHexes0.Remove(hexId);
        }
        else {

            mapRenderer.spawnHexes1.Remove(hexId);
        }

        // Bar movement, the spawn sound and the camera highlight happen for team-0 entries and for
        // all entries when AI is off. AI placements for team 1 skip them.
        if (GM.primalsToFetch[primalPlacementPointer].team == 0 || !GM.key_Data.aiPlaying) {

            barScr.MoveBar();
            AudioManager.instance.PlaySound("spawn_primal");
            if (GM.key_Data.cameraMovement) {

                if (GM.key_Data.aiPlaying) {
                   
                    cameraMov.Highlight(hexTransformForCameraSpawn, spawnZoom, spawnDelay, spawnLerpSpeed);
                }
                else {
                    
                    cameraMov.Highlight(hexTransformForCameraSpawn, spawnZoom, spawnDelayPvp, spawnLerpSpeedPvp);
                }
            }
        }


        // Boss entries ignore hexId and spawn at the fixed GM spawn point for their name, open
        // their fight dialog when a DialogManager instance exists, and mark the matching story
        // threshold as reached. A boss entry whose name matches none of these checks spawns
        // nothing here.
        if (GM.primalsToFetch[primalPlacementPointer].boss) {

            if(GM.primalsToFetch[primalPlacementPointer].primalName== "AX_Mechataur") {

                GM.mechataurOnField = true;
                mapRenderer.SpawnASinglePrimal(GM.primalsToFetch[primalPlacementPointer],GM.mechataurSpawnPoint, primalPlacementPointer, false);

                if (DialogManager.instance != null) {

                    DialogManager.instance.ShowDialog(conversationType.fightMechataur);
                }

            }

            if (GM.primalsToFetch[primalPlacementPointer].primalName == "AW_NatureBoss") {

                GM.hortensiusOnField = true;
                mapRenderer.SpawnASinglePrimal(GM.primalsToFetch[primalPlacementPointer], GM.hortensiusSpawnPoint, primalPlacementPointer, false);

                if (DialogManager.instance != null) {

                    DialogManager.instance.ShowDialog(conversationType.fightHortensius);
                }

                foreach (storyTreshold x in GM.key_Data.storyThresholds) {

                    if (x.c == criterium.HortensiusMet) {
                        x.reached = true;
                    }
                }

            }
            if (GM.primalsToFetch[primalPlacementPointer].primalName == "AG_Inferia") {

                GM.inferiaOnField = true;
                mapRenderer.SpawnASinglePrimal(GM.primalsToFetch[primalPlacementPointer], GM.inferiaSpawnPoint, primalPlacementPointer, false);

                if (DialogManager.instance != null) {

                    DialogManager.instance.ShowDialog(conversationType.fightInferia);
                }

                foreach (storyTreshold x in GM.key_Data.storyThresholds) {

                    if (x.c == criterium.InferiaMet) {
                        x.reached = true;
                    }
                }

            }
            if (GM.primalsToFetch[primalPlacementPointer].primalName == "AF_Abs") {

                GM.absOnField = true;
                mapRenderer.SpawnASinglePrimal(GM.primalsToFetch[primalPlacementPointer], GM.absSpawnPoint, primalPlacementPointer, false);

                if (DialogManager.instance != null) {

                    DialogManager.instance.ShowDialog(conversationType.fightAbs);
                }

                foreach (storyTreshold x in GM.key_Data.storyThresholds) {

                    if (x.c == criterium.AbsconditumMet) {
                        x.reached = true;
                    }
                }

            }
            if (GM.primalsToFetch[primalPlacementPointer].primalName == "AE_CatusH") {

                GM.catusOnField = true;
                mapRenderer.SpawnASinglePrimal(GM.primalsToFetch[primalPlacementPointer], GM.catusSpawnPoint, primalPlacementPointer, false);

                if (DialogManager.instance != null) {

                    DialogManager.instance.ShowDialog(conversationType.fightCatus);
                }

                foreach (storyTreshold x in GM.key_Data.storyThresholds) {

                    if (x.c == criterium.CatusMet) {
                        x.reached = true;
                    }
                }

            }
            // The tail spawns at its own point but sets no on-field flag and opens no dialog.
            // GenerateMap sets GM.tailAlive when it adds the tail.
            if (GM.primalsToFetch[primalPlacementPointer].primalName == "AD_CatusT") {

               mapRenderer.SpawnASinglePrimal(GM.primalsToFetch[primalPlacementPointer], GM.catusTailSpawnPoint, primalPlacementPointer, false);

            }

            if (GM.primalsToFetch[primalPlacementPointer].primalName == "AC_Maestitia") {

                GM.maestitiaOnField = true;
                mapRenderer.SpawnASinglePrimal(GM.primalsToFetch[primalPlacementPointer], GM.maestitiaSpawnPoint, primalPlacementPointer, false);
                if (DialogManager.instance != null) {

                    DialogManager.instance.ShowDialog(conversationType.fightMaestitia);
                }

                foreach (storyTreshold x in GM.key_Data.storyThresholds) {

                    if (x.c == criterium.MaestitiaMet) {
                        x.reached = true;
                    }
                }
            }

        }
        else {

            // Ordinary entries spawn on the chosen hex, with primalPlacementPointer passed as
            // their roster index.
            mapRenderer.SpawnASinglePrimal(GM.primalsToFetch[primalPlacementPointer], hexId, primalPlacementPointer, false);
        }

        if(showTutorial && tutorialOn == 2) {

            TutorialOk(2);
        }

    }


}
