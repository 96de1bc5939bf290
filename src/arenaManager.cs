/*
 * Runs the arena setup screen in three stages: a title screen, an island (map) choice, and an
 * alternating primal draft between a left and a right team. The picks are then passed on to the
 * fight scene. Buttons call the public methods, and right-mouse events arrive through
 * InputManager; LockIn and Back branch on arenaState, so the same buttons advance or rewind
 * whichever stage is active. The chosen island sets lastPrimal, which caps the draft length and
 * also filters the AI's pick lists. Unlock state comes from comparing gamesPlayed with per-entry
 * thresholds, and results leave through static GM fields.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using TMPro;
using System.Collections.Generic;
using UnityEngine.InputSystem;
using UnityEngine.UI;


public class arenaManager : MonoBehaviour
{
    /// <summary>
    /// Candidate AI draft orders; ChooseAiSet keeps those whose lengthRef equals the chosen
    /// island's slot count and picks one of them at random into aiPrimalsFinal.
    /// </summary>
    [Header("AI spawn lists")]
    public aiSpawnList[] aiSpawnLists;
    private aiSpawnList aiPrimalsFinal;
    private List<aiSpawnList> aiPrimalsPossibilities;

    [Header("Rules for visual stuff")]
    public GameObject arenaSpriteController;
    public string[] rmbNames;
    public GameObject primalInfoCanvas;
    public Material base_mat;
    public Material outline_mat;
    public Transform primalHighlightTransform;
    /// <summary>
    /// Slots per island, indexed like miniIslands; for example, a value of 3 opens three portrait
    /// slots per team in HighlightIsland and makes the draft three rounds long.
    /// </summary>
    public int[] islandsValues;

    [Header("Arena objects")]
    public GameObject[] miniIslands;
    public GameObject[] arenaPrimals;
    public GameObject[] infoPrimals;
    public GameObject[] portraitSlotsLeft;
    public GameObject[] portraitSlotsRight;
    public GameObject[] portraitsLeft;
    public GameObject[] portraitsRight;
    public Sprite[] portraitSpr;
    public string[] names;
    public GameObject[] textObjs;
    public Sprite blue;
    public Sprite red;
    public Sprite grey;
    public Sprite lockSpr;

    [Header("Title objects")]
    public GameObject titleScreen;
    public GameObject titleScreenB;
    public GameObject titleCanvas;

    /// <summary>
    /// An entry counts as unlocked once GM.key_Data.gamesPlayed reaches its threshold; each
    /// threshold array runs parallel to its lock objects and to arenaPrimals or miniIslands.
    /// </summary>
    [Header("Locks")]
    public int[] gamesRequiredToUnlockPrimal;
    public GameObject[] primalLocks;
    public int[] gamesRequiredToUnlockMap;
    public GameObject[] mapLocks;

    [Header("Primal placement button")]
    public GameObject PrimalPlacingButton;
    /// <summary>
    /// Index 0 is shown while handPlacePrimals is off and index 1 while it is on; Awake and
    /// TogglePrimalPlacing both follow this mapping.
    /// </summary>
    public Sprite[] PrimalPlacingButtonSpr;

    // Other references
    public GameObject lockInButtonObj;
    public GameObject[] primalButtons;

    // Local variable
    private state arenaState;
    private team currentTeam;
    /// <summary>
    /// Slot index of the current draft round; it only advances after the right team commits, so
    /// each slot is filled left then right.
    /// </summary>
    private int currentPrimal;
    /// <summary>
    /// Index of the final draft slot, set by HighlightIsland to the island's value minus one.
    /// </summary>
    private int lastPrimal;
    /// <summary>
    /// Primal under the outline; LockIn commits this value, so the committed pick is whatever was
    /// last highlighted.
    /// </summary>
    private int lastHighlightedPrimal;
    /// <summary>
    /// Committed primal indices per team in pick order; they index both names and portraitSpr.
    /// </summary>
    private List<int> chosenPrimalsL;
    private List<int> chosenPrimalsR;
    /// <summary>
    /// Shared loop index, reused by UpdateValuesTexts and UpdateLocks to walk parallel arrays.
    /// </summary>
    private int counter;
    /// <summary>
    /// Set when the final pick is committed, so further LockIn presses during the outro do nothing.
    /// </summary>
    private bool movingToCombat;

    // States
    private enum state { title, map, primals}
    private enum team { left, right}

    private void OnEnable()
    {
        // Press and release both go to one handler, which opens the info panel on press and closes
        // it on release.
        InputManager.RMBPressedAction.started += On_TogglePrimalInfo;
        InputManager.RMBPressedAction.canceled += On_TogglePrimalInfo;
    }

    private void OnDisable()
    {
        InputManager.RMBPressedAction.started -= On_TogglePrimalInfo;
        InputManager.RMBPressedAction.canceled -= On_TogglePrimalInfo;
    }

    /// <summary>
    /// Shows the saved hand-placement setting on its button before the first frame.
    /// </summary>
    void Awake()
    {
        if(!GM.key_Data.handPlacePrimals)
        {
            PrimalPlacingButton.GetComponent<Image>().sprite = PrimalPlacingButtonSpr[0];
        }
        else
        {
            PrimalPlacingButton.GetComponent<Image>().sprite = PrimalPlacingButtonSpr[1];
        }
    }

    /// <summary>
    /// Resets the draft to the left team's first slot and preselects island 0. Returning from
    /// combat skips the title and goes straight to the map stage; otherwise the title stays up
    /// until Play is called.
    /// </summary>
    void Start()
    {
        GM.playingOnScene = sceneOn.arena;
        GM.playingStory = false;
        arenaState = state.title;
        // GM.comingFromMenu lets this first island highlight skip its button sound once.
        HighlightIsland(0);
        currentTeam = team.left;
        lastHighlightedPrimal = 0;
        currentPrimal = 0;
        chosenPrimalsL = new List<int>();
        chosenPrimalsR = new List<int>();
        UpdateValuesTexts();
        UpdateLocks();
        if(GM.comingFromCombat)
        {
            GM.comingFromCombat = false;
            titleScreen.SetActive(false);
            titleScreenB.SetActive(false);
            titleScreen.GetComponent<DissolveThisObject>().dissolveDisappear = true;
            titleCanvas.SetActive(false);
            titleScreen.GetComponent<DissolveThisObject>().SkipDissolve();
            arenaState = state.map;
            arenaSpriteController.GetComponent<Animator>().Play("Arena_Enter");
        }
        else
        {
            arenaSpriteController.GetComponent<Animator>().Play("Arena_EnterBack");
        }
    }

    /// <summary>
    /// On press, the full panel opens only while the pointer is over an unlocked primal (hover
    /// count above zero), shows the primal in GM.hoverOn and hides its small hover info. On
    /// release, the panel closes regardless of hover.
    /// </summary>
    private void On_TogglePrimalInfo(InputAction.CallbackContext context)
    {
        if (context.canceled)
        {
            primalInfoCanvas.SetActive(false);
            primalInfoCanvas.GetComponent<PrimalInfo>().HideInfo();
        }
        else if (context.started)
        {
            if(GM.primalInfoHoversStarted > 0)
            {
                primalInfoCanvas.SetActive(true);
                primalInfoCanvas.GetComponent<PrimalInfo>().ShowInfo(rmbNames[GM.hoverOn], false, false);
                infoPrimals[GM.hoverOn].SetActive(false);
            }
            
        }
    }

    /// <summary>
    /// Writes each island's slot count into the text object at the same index.
    /// </summary>
    private void UpdateValuesTexts()
    {
        counter = 0;
        foreach (GameObject i in textObjs)
        {
            i.GetComponent<TextMeshProUGUI>().text = islandsValues[counter].ToString();
            counter++;
        }
    }

    /// <summary>
    /// Shows a lock and dims to half brightness each primal and island whose threshold is above
    /// gamesPlayed; for example, a threshold of 5 with 3 games played stays locked and grey.
    /// </summary>
    private void UpdateLocks()
    {
        ////// Primals
        counter = 0;
        foreach (GameObject i in primalLocks)
        {
            if (gamesRequiredToUnlockPrimal[counter] <= GM.key_Data.gamesPlayed)
            {
                i.SetActive(false);
                arenaPrimals[counter].GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
            }
            else
            {
                i.SetActive(true);
                arenaPrimals[counter].GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
            }
            counter++;
        }
        ////// Maps
        counter = 0;
        foreach (GameObject i in mapLocks)
        {
            if (gamesRequiredToUnlockMap[counter] <= GM.key_Data.gamesPlayed)
            {
                i.SetActive(false);
                miniIslands[counter].GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
            }
            else
            {
                i.SetActive(true);
                miniIslands[counter].GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
            }
            counter++;
        }
    }

    /// <summary>
    /// Records whether the AI plays the right team and dissolves both title layers. After half a
    /// second it enters the map stage.
    /// </summary>
    public void Play(bool ai)
    {
        AudioManager.instance.PlaySound("button_sound");
        if(ai) 
        {
            GM.key_Data.aiPlaying = true; 
        }
        else
        {
            GM.key_Data.aiPlaying = false;
        }
        titleScreen.SetActive(true); titleScreenB.GetComponent<DissolveThisObject>().dissolveDisappear = true; titleScreenB.GetComponent<DissolveThisObject>().DissolveObject();
        titleScreen.GetComponent<DissolveThisObject>().dissolveDisappear = true; titleScreen.GetComponent<DissolveThisObject>().DissolveObject();
        titleCanvas.SetActive(false); 
        StartCoroutine(WaiterEnter(0.5f));
    }
    /// <summary>
    /// On the map, it confirms the island and opens the draft. During the draft, it commits the
    /// highlighted primal for the current team; the AI coroutine also calls it to commit its own
    /// picks.
    /// </summary>
    public void LockIn()
    {
        AudioManager.instance.PlaySound("button_sound");
        if (arenaState == state.map)
        {
            ChangeStateToPrimals();
        }
        else if (arenaState == state.primals)
        {
            ChooseNextPrimal();
        }
    }

    /// <summary>
    /// From the map, it returns to the title. In the draft, it undoes one turn; against the AI, if
    /// that leaves the right team to move, it undoes a second turn, so the AI's pick is removed too
    /// and the human is back on their own turn.
    /// </summary>
    public void Back()
    {
        AudioManager.instance.PlaySound("button_sound");
        if (arenaState == state.map)
        {
            arenaSpriteController.GetComponent<Animator>().Play("Arena_EnterBack");
            arenaState = state.title;
            StartCoroutine(WaiterLeave(0.35f));
        }
        else if (arenaState == state.primals)
        {
            UnHighlightPreviousPrimal();
            if(GM.key_Data.aiPlaying)
            {
                if (currentTeam == team.right && arenaState == state.primals)
                {
                    UnHighlightPreviousPrimal();
                }
            }
        }
    }

    private void ChangeStateToMap()
    {
        arenaSpriteController.GetComponent<Animator>().Play("Arena_Map");
        arenaState = state.map;
    }
    /// <summary>
    /// The AI list is drawn here, after the island is fixed, because its filter depends on
    /// lastPrimal; reapplying the previous highlight fills the first left portrait.
    /// </summary>
    private void ChangeStateToPrimals()
    {
        arenaSpriteController.GetComponent<Animator>().Play("Arena_Primals");
        arenaState = state.primals;
        ChooseAiSet();
        HighlightPrimal(lastHighlightedPrimal);
    }

    /// <summary>
    /// Keeps the lists whose lengthRef equals the island's slot count (lastPrimal + 1) and picks
    /// one uniformly; for example, an island value of 4 keeps only lists with lengthRef 4.
    /// </summary>
    private void ChooseAiSet()
    {
        aiPrimalsPossibilities = new List<aiSpawnList>();
        foreach (aiSpawnList i in aiSpawnLists)
        {
            if(i.lengthRef == (lastPrimal+1))
            {
                aiPrimalsPossibilities.Add(i);
            }
        }
        aiPrimalsFinal = aiPrimalsPossibilities[Random.Range(0,aiPrimalsPossibilities.Count)];
    }

    /// <summary>
    /// Does nothing for locked islands. Otherwise it sets GM.mapToLoad (island index 0 gives
    /// "Map1"), outlines the island and redraws the slot pairs: slots below the island's value get
    /// team colours and empty portraits, and the rest are grey with locks.
    /// </summary>
    public void HighlightIsland(int which)
    {
        if(gamesRequiredToUnlockMap[which] <= GM.key_Data.gamesPlayed)
        {
            if (GM.comingFromMenu)
            {
                GM.comingFromMenu = false;
            }
            else
            {
                AudioManager.instance.PlaySound("button_sound");
            }
            GM.mapToLoad = "Map" + (1 + which).ToString();
            foreach (GameObject i in miniIslands)
            {
                i.GetComponent<SpriteRenderer>().material = base_mat;
            }
            miniIslands[which].GetComponent<SpriteRenderer>().material = outline_mat;
            // Nine slots per side (0 through 8); for example, value 3 opens slots 0–2 and locks
            // slots 3–8.
            for (int i = 0; i <= 8; i++)
            {
                if (islandsValues[which] >= (i + 1))
                {
                    portraitSlotsLeft[i].GetComponent<SpriteRenderer>().sprite = blue;
                    portraitSlotsRight[i].GetComponent<SpriteRenderer>().sprite = red;
                    portraitsLeft[i].GetComponent<SpriteRenderer>().sprite = null;
                    portraitsRight[i].GetComponent<SpriteRenderer>().sprite = null;
                }
                else
                {
                    portraitSlotsLeft[i].GetComponent<SpriteRenderer>().sprite = grey;
                    portraitSlotsRight[i].GetComponent<SpriteRenderer>().sprite = grey;
                    portraitsLeft[i].GetComponent<SpriteRenderer>().sprite = lockSpr;
                    portraitsRight[i].GetComponent<SpriteRenderer>().sprite = lockSpr;
                }
            }
            lastPrimal = islandsValues[which] - 1;
        }
    }

    /// <summary>
    /// Does nothing for locked primals. Otherwise it outlines the chosen primal and previews its
    /// portrait in the current team's slot at currentPrimal; the pick is only committed by LockIn.
    /// </summary>
    public void HighlightPrimal(int which)
    {
        if (gamesRequiredToUnlockPrimal[which] <= GM.key_Data.gamesPlayed)
        {
            AudioManager.instance.PlaySound("button_sound");
            foreach (GameObject i in arenaPrimals)
            {
                i.GetComponent<SpriteRenderer>().material = base_mat;
            }
            arenaPrimals[which].GetComponent<SpriteRenderer>().material = outline_mat;

            if (currentTeam == team.left)
            {
                portraitsLeft[currentPrimal].GetComponent<SpriteRenderer>().sprite = portraitSpr[which];
            }
            else
            {
                portraitsRight[currentPrimal].GetComponent<SpriteRenderer>().sprite = portraitSpr[which];
            }

            lastHighlightedPrimal = which;
        }

    }

    /// <summary>
    /// Disables the lock-in and primal buttons during a half-second pause, so the human cannot pick
    /// for the AI. It then highlights aiPrimalsFinal.primalSet[currentPrimal] and commits it
    /// through LockIn, which either returns the turn to the left team or, on the last slot, ends
    /// the draft.
    /// </summary>
    private IEnumerator PickAIPrimal()
    {
        lockInButtonObj.GetComponent<Button>().interactable = false;
        foreach (GameObject i in primalButtons)
        {
            i.GetComponent<Button>().interactable = false;
        }
        yield return new WaitForSeconds(0.5f);
        AudioManager.instance.PlaySound("button_sound");
        HighlightPrimal(aiPrimalsFinal.primalSet[currentPrimal]);
        LockIn();
        lockInButtonObj.GetComponent<Button>().interactable = true;
        foreach (GameObject i in primalButtons)
        {
            i.GetComponent<Button>().interactable = true;
        }
    }

    /// <summary>
    /// Each hover over an unlocked primal raises GM.primalInfoHoversStarted, and
    /// StopShowingPrimalInfo lowers it under the same lock check, so the count stays balanced. If
    /// the right button is already held, the full panel opens instead of the small hover info.
    /// </summary>
    public void ShowPrimalInfo(int which)
    {
        if (gamesRequiredToUnlockPrimal[which] <= GM.key_Data.gamesPlayed)
        {
            GM.hoverOn = which;
            GM.primalInfoHoversStarted++;
            if (GM.rmbPressed)
            {
                primalInfoCanvas.SetActive(true);
                primalInfoCanvas.GetComponent<PrimalInfo>().ShowInfo(rmbNames[which], false, false);
            }
            else
            {
                infoPrimals[which].SetActive(true);
            }
        }
    }

    public void StopShowingPrimalInfo(int which)
    {
        if (gamesRequiredToUnlockPrimal[which] <= GM.key_Data.gamesPlayed)
        {
            infoPrimals[which].SetActive(false);
            GM.primalInfoHoversStarted--;
        }
    }

    /// <summary>
    /// Steps the draft back one turn; at the left team's first slot it leaves the draft for the
    /// map. A left turn goes back to the right team's previous slot and drops its last pick, while
    /// a right turn goes back to the left team at the same slot and drops the left team's last
    /// pick. The slot it returns to is refilled with the currently highlighted primal's portrait,
    /// and the highlight frame moves there.
    /// </summary>
    private void UnHighlightPreviousPrimal()
    {
        if(currentPrimal == 0 && currentTeam == team.left)
        {
            portraitsLeft[currentPrimal].GetComponent<SpriteRenderer>().sprite = null;
            ChangeStateToMap();
        }
        else if(currentTeam == team.left)
        {
            portraitsLeft[currentPrimal].GetComponent<SpriteRenderer>().sprite = null;
            portraitsRight[currentPrimal - 1].GetComponent<SpriteRenderer>().sprite = portraitSpr[lastHighlightedPrimal];
            // Both branches drop the last entry; an empty list is left as it is.
            if (chosenPrimalsR.Count > 1)
            {
                chosenPrimalsR.RemoveAt(chosenPrimalsR.Count - 1);
            }
            else if(chosenPrimalsR.Count == 1)
            {
                chosenPrimalsR.RemoveAt(0);
            }
            currentTeam = team.right;
            currentPrimal--;
            primalHighlightTransform.position = new Vector3(portraitSlotsRight[currentPrimal].transform.position.x, portraitSlotsRight[currentPrimal].transform.position.y, 0);
            
        }
        else
        {
            portraitsRight[currentPrimal].GetComponent<SpriteRenderer>().sprite = null;
            portraitsLeft[currentPrimal].GetComponent<SpriteRenderer>().sprite = portraitSpr[lastHighlightedPrimal];
            if (chosenPrimalsL.Count > 1)
            {
                chosenPrimalsL.RemoveAt(chosenPrimalsL.Count - 1);
            }
            else if (chosenPrimalsL.Count == 1)
            {
                chosenPrimalsL.RemoveAt(0);
            }
            currentTeam = team.left;
            primalHighlightTransform.position = new Vector3(portraitSlotsLeft[currentPrimal].transform.position.x, portraitSlotsLeft[currentPrimal].transform.position.y, 0);
        }
    }

    /// <summary>
    /// Turns alternate left then right within a slot, and the slot index rises after the right
    /// pick. With lastPrimal 2, the order is L0, R0, L1, R1, L2, R2, and the R2 commit starts the
    /// outro. The highlighted primal carries over as the next team's preview, and in AI games a
    /// left commit starts the AI's pick.
    /// </summary>
    private void ChooseNextPrimal()
    {
        if (!movingToCombat)
        {
            if(currentPrimal == lastPrimal && currentTeam == team.right)
            {
                movingToCombat = true;
                chosenPrimalsR.Add(lastHighlightedPrimal);
                // The spawn list is written to GM before the outro animation plays.
                ConvertPrimalsToNames();
                arenaSpriteController.GetComponent<Animator>().Play("Arena_Outro");
            }
            else if(currentTeam == team.left)
            {
                chosenPrimalsL.Add(lastHighlightedPrimal);
                currentTeam = team.right;
                HighlightPrimal(lastHighlightedPrimal);
                primalHighlightTransform.position = new Vector3(portraitSlotsRight[currentPrimal].transform.position.x, portraitSlotsRight[currentPrimal].transform.position.y, 0);
                if (GM.key_Data.aiPlaying)
                {
                    StartCoroutine(PickAIPrimal());
                }
            }
            else
            {
                chosenPrimalsR.Add(lastHighlightedPrimal);
                currentTeam = team.left;
                currentPrimal++;
                HighlightPrimal(lastHighlightedPrimal);
                primalHighlightTransform.position = new Vector3(portraitSlotsLeft[currentPrimal].transform.position.x, portraitSlotsLeft[currentPrimal].transform.position.y, 0);
            }
            
        }
    }
    /// <summary>
    /// Writes the picks to GM.primalsToFetch with team 0 for left and 1 for right. Against the AI,
    /// all right picks are listed before all left picks. Otherwise entries alternate left then
    /// right per slot, which needs both lists to be the same length, as they are when the draft
    /// ends on a right pick.
    /// </summary>
    private void ConvertPrimalsToNames()
    {
        GM.primalsToFetch = new List<primalToSpawn>();
        if (GM.key_Data.aiPlaying)
        {
            for (int i = 0; i < chosenPrimalsR.Count; i++)
            {
                GM.primalsToFetch.Add(new primalToSpawn(1, names[chosenPrimalsR[i]], 60, true, false));
            }
            for (int i = 0; i < chosenPrimalsL.Count; i++)
            {
                GM.primalsToFetch.Add(new primalToSpawn(0, names[chosenPrimalsL[i]], 60, true, false));
            }
        }
        else
        {
            for (int i = 0; i < chosenPrimalsL.Count; i++)
            {
                GM.primalsToFetch.Add(new primalToSpawn(0, names[chosenPrimalsL[i]], 60, true, false));
                GM.primalsToFetch.Add(new primalToSpawn(1, names[chosenPrimalsR[i]], 60, true, false));
            }
        }
    }

    /// <summary>
    /// Starts the fight music and loads the fight scene; ArenaSpriteToManagerPass also reaches it.
    /// </summary>
    public void ToCombat()
    {
        AudioManager.instance.PlayMusic(MusicType.fight0);
        SceneManager.LoadScene("FightScene");
    }

    /// <summary>
    /// Delays the map entrance so that the title dissolve plays first.
    /// </summary>
    IEnumerator WaiterEnter(float time)
    {
        yield return new WaitForSeconds(time);
        arenaState = state.map;
        arenaSpriteController.GetComponent<Animator>().Play("Arena_Enter");
    }

    /// <summary>
    /// After the exit animation's delay, runs the title dissolve in reverse (dissolveDisappear
    /// false), which brings the title back.
    /// </summary>
    IEnumerator WaiterLeave(float time)
    {
        yield return new WaitForSeconds(time);
        titleScreen.SetActive(true); titleScreen.GetComponent<DissolveThisObject>().dissolveDisappear = false; titleScreen.GetComponent<DissolveThisObject>().DissolveObject();
        titleScreenB.SetActive(true); titleScreenB.GetComponent<DissolveThisObject>().dissolveDisappear = false; titleScreenB.GetComponent<DissolveThisObject>().DissolveObject();
        titleCanvas.SetActive(true);
    }

    public void ToggleOptions()
    {
        OptionsManager.instance.EscapePressed();
    }

    /// <summary>
    /// Flips the saved hand-placement flag, updates the button sprite to match, and saves the
    /// settings straight away.
    /// </summary>
    public void TogglePrimalPlacing()
    {
        AudioManager.instance.PlaySound("button_sound");
        if (GM.key_Data.handPlacePrimals)
        {
            GM.key_Data.handPlacePrimals = false;
            PrimalPlacingButton.GetComponent<Image>().sprite = PrimalPlacingButtonSpr[0];
        }
        else
        {
            GM.key_Data.handPlacePrimals = true;
            PrimalPlacingButton.GetComponent<Image>().sprite = PrimalPlacingButtonSpr[1];
        }
        OptionsManager.instance.SerializeJson_Save(false);
    }
}
