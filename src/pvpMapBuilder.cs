/*
 * Drives a two-player skirmish setup screen with three stages: painting a 100-hex map, saving it
 * into the shared GM.pvpMaps list, and alternately drafting primals for blue and red before
 * loading the fight scene. Map state lives in the hexes list and the biome/name fields. CombineMap
 * packs that state into a mapParameter, and UnfoldMap unpacks a stored one back into the editor,
 * so every load, save and revert goes through this pair. Regular hexes set a budget of up to 7
 * star picks, which the player spreads over three star tiers. StartDraft copies that split into
 * per-side budgets, and ClickPrimal, ConfirmChoice and LoadPage spend it turn by turn.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.InputSystem;

/// <summary>
/// Hex slots run from 0 to 99, and mirroring maps slot i to 99 - i, a point reflection through the
/// board centre. Picked-primal slots 0 to 6 belong to blue and 7 to 13 to red.
/// </summary>
public class pvpMapBuilder : MonoBehaviour
{
    public brush selectedBrush;
    public bool symmetry;
    public float maxTimeIncrement;
    public float plusTimeIncrement;

    /// <summary>
    /// Parallel to hexes: each image shows the sprite hexTypesSpr[(int)hexes[i]], except for a slot
    /// being hovered, which shows a preview.
    /// </summary>
    public Image[] hexesImgs;
    public Sprite[] hexTypesSpr;
    /// <summary>
    /// Current brush per hex slot, indexed 0 to 99, and the source that CombineMap serialises.
    /// </summary>
    public List<brush> hexes;

    public Color[] uiColors;
    public TextMeshProUGUI[] brushTexts;
    public GameObject[] highlights;

    public Image mirrorImage;

    public Image timedImage;
    public Image[] timeArrows;
    public TextMeshProUGUI[] timeTexts;
    public GameObject timedPanel;

    public Sprite[] buttonYesNoSprs;

    public Image biomeImage;
    public Sprite[] biomsSprs;
    public TextMeshProUGUI biomeNameTextField;
    public string[] biomeNames;

    public TMP_InputField nameField;
    [HideInInspector]
    public string _name = "New Map";
    public int biome = 1;
    /// <summary>
    /// Chosen number of picks per star tier (index 0, 1, 2). Their sum is capped at 7 by
    /// StarChangeUP but may exceed max, in which case UpdateStars blocks the draft.
    /// </summary>
    public int[] stars = new int[3];

    public GameObject[] buttonsActive;
    public Sprite[] buttonScrollSprites;
    public TextMeshProUGUI[] buttonScrollTexts; 
    public Image[] trashcans;
    public GameObject newMapButton;

    public TextMeshProUGUI maxText;
    public TextMeshProUGUI leftText;
    public TextMeshProUGUI[] starsText;
    public Image[] starButtonsDown;
    public Image[] starButtonsUp;
    public Sprite[] starButtonsSpr;
    public GameObject buttonDraft;
    public GameObject buttonEmbark;
    public GameObject buttonAbandon;
    public GameObject mapLockPanel;
    public GameObject cannotDraftText;
    public GameObject PrimalsToDraftPanel;
    public GameObject confirmPanel;

    public Image[] colorBgs;
    public Image[] portraits;
    public Image[] starsImgs;
    public GameObject[] locks;
    public Sprite[] starsSprites;
    public Image[] handles;
    public Image[] borders;
    public Image[] colorBgsPicked;
    public Image[] portraitsPicked;
    public Image[] starsImgsPicked;
    public GameObject[] locksPicked;
    public Image[] bordersPicked;

    public PrimalInfo primalInfoCanvas;

    public Sprite[] primalPortraitsInOrder;
    public string[] primalNamesInOrder;

    /// <summary>
    /// Index into GM.pvpMaps of the map being edited; SaveCurrentMap overwrites this entry.
    /// </summary>
    public int mapIndex;
    /// <summary>
    /// Pick budget derived from the map: regular hexes divided by 4, capped at 7.
    /// </summary>
    public int max;
    /// <summary>
    /// max minus the stars already allocated; it goes negative when more stars are set than the map
    /// allows.
    /// </summary>
    public int left;
    /// <summary>
    /// Stays false during Start so that the setup calls to ChangeBrush and ClickOnMap make no
    /// sound.
    /// </summary>
    private bool started;
    /// <summary>
    /// Taken before SpawnMapButtons first moves the button, so each later layout is measured from
    /// the same origin rather than adding up offsets.
    /// </summary>
    private Vector3 addMapButtonStartPos;

    /// <summary>
    /// Hex slot under the pointer, or -1; the right-click handler erases this slot.
    /// </summary>
    private int hoveringOn = -1;
    private int hoveringOnPrimal = -1;

    private bool canDraft;
    /// <summary>
    /// Whose turn it is in the draft; blue always moves first after StartDraft or Abandon.
    /// </summary>
    private bool blueChoosing = true;
    /// <summary>
    /// Per-side remaining picks per star tier, copied from stars when a draft starts or is
    /// abandoned.
    /// </summary>
    public int[] starsBlue = new int[3];
    public int[] starsRed = new int[3];
    /// <summary>
    /// Draft page shown, 0 to 2; it is both the star tier whose budget is spent and the block of 20
    /// entries in the primal arrays.
    /// </summary>
    private int pageOn;
    private int primalClicked;
    /// <summary>
    /// Draft round counter: it rises only after red confirms, so blue and red use the same slot
    /// offset within a round (blue at n, red at n + 7).
    /// </summary>
    private int nrPrimalsPicked;

    private ColorBlock colors;

    /// <summary>
    /// Scratch strings and numbers reused by CombineMap, AddNewMap and UnfoldMap; none of them
    /// holds meaning between calls.
    /// </summary>
    string hexesToCombine;
    string biomeName;
    int blockHp;
    int myStringNumber;
    private void OnEnable()
    {
        InputManager.RMBPressedAction.started += On_ToggleHighlightSelected;
        InputManager.RMBPressedAction.canceled += On_ToggleHighlightSelected;
    }
    private void OnDisable()
    {
        InputManager.RMBPressedAction.started -= On_ToggleHighlightSelected;
        InputManager.RMBPressedAction.canceled -= On_ToggleHighlightSelected;
    }
    /// <summary>
    /// The same handler gets both phases of the right mouse button. Release always hides the primal
    /// info panel; a press erases the hovered hex (and its mirror), or else opens info for the
    /// hovered primal, or else plays the empty sound.
    /// </summary>
    private void On_ToggleHighlightSelected(InputAction.CallbackContext context)
    {
        if(context.canceled)
        {
            // Runs on every release, even when no primal was hovered; StopShowingPrimalInfo
            // ignores its argument and just hides the panel.
            StopShowingPrimalInfo(hoveringOnPrimal);
            return;
        }    

        if (!context.started)
            return;

        if (hoveringOn != -1)
        {
            if (symmetry == true)
            {
                hexes[99 - hoveringOn] = brush.empty;
                hexesImgs[99 - hoveringOn].sprite = hexTypesSpr[0];
            }
            hexes[hoveringOn] = brush.empty;
            hexesImgs[hoveringOn].sprite = hexTypesSpr[0];
            AudioManager.instance.PlaySound("button_sound");
            // Erasing can remove regular hexes, so the pick budget and the draft button state are
            // refreshed.
            RecalculateMax();
        }
        else if (hoveringOnPrimal != -1)
        {
            ShowPrimalInfo(hoveringOnPrimal);
        }
        else
            AudioManager.instance.PlaySound("button_empty");
    }

    private void Awake()
    {
        // Forces a layout pass before Start reads the new-map button's localPosition.
        Canvas.ForceUpdateCanvases();
    }
    // Start is called before the first frame update
    public void Start()
    {
        // Marks the global game state as a local two-player arena with no story and no AI before
        // anything else reads it.
        GM.playingOnScene = sceneOn.arena;
        GM.playingStory = false;
        GM.key_Data.aiPlaying = false;

        buttonDraft.SetActive(true);
        buttonEmbark.SetActive(false);
        buttonAbandon.SetActive(false);

        PrimalsToDraftPanel.SetActive(false);

        // Clears all 14 picked-primal slots (7 blue, 7 red) to transparent, with the sprite at
        // index 3 as the blank star icon.
        for (int i = 0; i < 14; i++)
        {
            portraitsPicked[i].sprite = null;
            portraitsPicked[i].color = new Color(1, 1, 1, 0);
            starsImgsPicked[i].sprite = starsSprites[3];
            colorBgsPicked[i].color = uiColors[6];
            bordersPicked[i].color = uiColors[6];
        }

        addMapButtonStartPos = newMapButton.GetComponent<RectTransform>().localPosition;


        // On first use, the current editor fields become map 0; otherwise the first stored map is
        // loaded. ClickOnMap(0) below unfolds it again and sets the selection styling.
        if (GM.pvpMaps == null || GM.pvpMaps.Count == 0)
        {
            GM.pvpMaps = new List<mapParameter>();
            _name = "Unnamed Map " + mapIndex;
            GM.pvpMaps.Add(CombineMap());
        }
        else
        {
            UnfoldMap(0);
        }

        TimeArrowsUpdate();
        ChangeBrush(0);
        SpawnMapButtons();
        ClickOnMap(0);

        started = true;
    }

    /// <summary>
    /// Previews the selected brush on the hovered hex without changing hexes. The mirror slot is
    /// not previewed, even with symmetry on.
    /// </summary>
    public void HoverOnHex(int which)
    {
        hexesImgs[which].sprite = hexTypesSpr[(int)selectedBrush];
        hoveringOn = which;
        AudioManager.instance.PlaySound("button_soft");
    }
    public void StopHoverOnHex(int which)
    {
        hoveringOn = -1;
        // Restores the sprite from the stored brush, so a hover without a click leaves the map
        // unchanged.
        hexesImgs[which].sprite = hexTypesSpr[(int)hexes[which]];
    }
    public void ClickOnHex(int which)
    {
        // With symmetry on, the mirror slot is painted first. For the centre pair, for example
        // which = 49 gives 50, both slots get the same brush.
        if(symmetry== true)
        {
            hexes[99-which] = selectedBrush;
            hexesImgs[99 - which].sprite = hexTypesSpr[(int)selectedBrush];
        }
        hexes[which] = selectedBrush;
        hexesImgs[which].sprite = hexTypesSpr[(int)selectedBrush];
        AudioManager.instance.PlaySound("button_sound");
        RecalculateMax();
    }
    public void ChangeBrush(int which)
    {
        // The cast binds before the addition, so button 0 selects the brush with value 1, button 1
        // the value 2, and so on. The brush with value 0 can only be set by erasing.
        selectedBrush = (brush)which+1;
        foreach (TextMeshProUGUI pruefstein in brushTexts)
        {
            pruefstein.color = uiColors[0];
        }
        brushTexts[which].color = uiColors[1];
        foreach (GameObject go in highlights)
        {
            go.SetActive(false);
        }
        highlights[which].SetActive(true);
        if(started== true)
            AudioManager.instance.PlaySound("button_sound");
    }
    public void ClickOnMirrorImage()
    {
        if(symmetry== true)
        {
            symmetry = false;
            mirrorImage.sprite = buttonYesNoSprs[0];
        }
        else
        {
            symmetry= true;
            mirrorImage.sprite = buttonYesNoSprs[1];
        }
        AudioManager.instance.PlaySound("button_sound");
    }
    public void ClickOnTimed()
    {
        GM.pvp_timed = !GM.pvp_timed;
        if (GM.pvp_timed == true)
        {
            timedPanel.SetActive(true);
            timedImage.sprite = buttonYesNoSprs[1];
        }
        else
        {
            timedPanel.SetActive(false);
            timedImage.sprite = buttonYesNoSprs[0];
        }
        AudioManager.instance.PlaySound("button_sound");
    }
    /// <summary>
    /// Steps biome through 0 to 4 and wraps back to 0, then refreshes the sprite and the localized
    /// name. UnfoldMap uses this for display by decrementing first.
    /// </summary>
    public void ChangeBiome(bool playSound)
    {
        biome++;
        if (biome > 4)
            biome = 0;

        biomeImage.sprite = biomsSprs[biome];
        biomeNameTextField.text = LocalizationHelper.GetLocalizedString("BasicWords_Table", biomeNames[biome]);

        if (playSound == true)
        {
            AudioManager.instance.PlaySound("button_sound");
        }
    }

    public void ChangeName()
    {
        _name = nameField.text;
    }

    public void PlayTypingSound()
    {
        AudioManager.instance.PlaySound("button_soft");
    }

    /// <summary>
    /// Builds a blank map of 100 '0' characters. The name uses the count before the add, so with 2
    /// maps stored the new one is "Unnamed Map 2". Jungle with block value 20 matches what
    /// CombineMap writes for jungle.
    /// </summary>
    public void AddNewMap()
    {
        hexesToCombine = "";
        for (int i = 0; i < 100; i++)
        {
            hexesToCombine += "0";
        }

        GM.pvpMaps.Add(new mapParameter("Unnamed Map " + GM.pvpMaps.Count, "jungle", true, hexesToCombine, 2f, 10, 1, 20));
        SpawnMapButtons();
        // Selects the map just appended, which loads it into the editor.
        ClickOnMap(GM.pvpMaps.Count-1);
    }

    /// <summary>
    /// Keeps mapIndex on the same map when an earlier map is removed. With maps 0 to 3 and mapIndex
    /// 2, deleting 1 gives mapIndex 1. Deleting the current map moves the selection to the one
    /// before it; deleting map 0 while on 0 gives -1, which is clamped to 0.
    /// </summary>
    public void DeleteMap(int which)
    {
        GM.pvpMaps.RemoveAt(which);
        if (which <= mapIndex)
            mapIndex--;

        if(mapIndex<0)
            mapIndex = 0;

        // The list is never left empty: a blank map is created and selected in its place.
        if(GM.pvpMaps.Count == 0)
        {
            AddNewMap();
        }
        else
        {
            SpawnMapButtons();
            ClickOnMap(mapIndex);
        }
        // Persists the deletion; when AddNewMap ran, this also persists the blank replacement.
        OptionsManager.instance.SerializeJson_Save();
    }

    /// <summary>
    /// Resets every map button and trash icon to the normal colours and sprite, then highlights
    /// entry which. The list order of buttonsActive and trashcans must match GM.pvpMaps.
    /// </summary>
    public void ClickOnMap(int which)
    {
        foreach (GameObject pruefstein in buttonsActive)
        {
            colors = pruefstein.GetComponent<Button>().colors;
            colors.normalColor = uiColors[0];
            colors.highlightedColor = uiColors[1];
            colors.selectedColor = uiColors[0];
            pruefstein.GetComponent<Button>().colors = colors;

            pruefstein.GetComponent<Image>().sprite = buttonScrollSprites[0];
        }

        foreach (Image pruefstein in trashcans)
        {
            pruefstein.color = uiColors[0];
        }

        trashcans[which].color = uiColors[1];

        colors = buttonsActive[which].GetComponent<Button>().colors;
        colors.normalColor = uiColors[1];
        colors.highlightedColor = uiColors[2];
        colors.selectedColor = uiColors[1];
        buttonsActive[which].GetComponent<Button>().colors = colors;

        buttonsActive[which].GetComponent<Image>().sprite = buttonScrollSprites[1];
        // Loads the map into the editor, overwriting any unsaved edits to the previous one, before
        // mapIndex changes.
        UnfoldMap(which);
        mapIndex = which;
        if (started == true)
            AudioManager.instance.PlaySound("button_sound");
    }

    /// <summary>
    /// Shows one button and trash icon per stored map. The length of buttonsActive is the most maps
    /// the screen can hold, so the add button is hidden once that is reached.
    /// </summary>
    void SpawnMapButtons()
    {
        foreach (GameObject pruefstein in buttonsActive)
        {
            pruefstein.SetActive(false);
        }
        foreach (Image pruefstein in trashcans)
        {
            pruefstein.gameObject.SetActive(false);
        }

        for (int i=0; i< GM.pvpMaps.Count;i++)
        {
            buttonsActive[i].SetActive(true);
            buttonScrollTexts[i].text = GM.pvpMaps[i].name;
            trashcans[i].gameObject.SetActive(true);
        }

        if (GM.pvpMaps.Count == buttonsActive.Length)
            newMapButton.SetActive(false);
        else
            newMapButton.SetActive(true);

        // Moves the add button 23 units below the start point per map. With 3 maps it sits 69
        // units below addMapButtonStartPos.
        newMapButton.GetComponent<RectTransform>().localPosition = new Vector3(addMapButtonStartPos.x, addMapButtonStartPos.y - 23*GM.pvpMaps.Count, 0);
    }

    /// <summary>
    /// Writes the editor state over the selected entry and persists it. An empty name is replaced
    /// with a default based on mapIndex. The buttons are respawned so a changed name shows on its
    /// button.
    /// </summary>
    public void SaveCurrentMap()
    {
        if (_name == "")
        {
            _name = "Unnamed Map " + mapIndex;
        }
        GM.pvpMaps[mapIndex] = CombineMap();
        OptionsManager.instance.SerializeJson_Save();
        AudioManager.instance.PlaySound("button_sound");
        OptionsManager.instance.AddAchievement(EAchievements.CreateYourOwnMap);
        SpawnMapButtons();
        ClickOnMap(mapIndex);
    }

    public void RevertCurrentMap()
    {
        UnfoldMap(mapIndex);
        AudioManager.instance.PlaySound("button_sound");
    }

    /// <summary>
    /// Counts regular hexes and divides by 4 with integer division, capped at 7. For example, 13
    /// regular hexes give 3, and 30 give 7 (30 / 4 = 7).
    /// </summary>
    void RecalculateMax()
    {
        max = 0;
        foreach (brush b in hexes)
        {
            if (b == brush.regular)
            {
                max++;
            }
        }
        max /= 4;

        if (max > 7)
            max = 7;

        maxText.text = max.ToString();
        UpdateStars();
    }

    /// <summary>
    /// Refreshes the star counters, the remaining budget and whether drafting is allowed. It also
    /// unlocks as many picked slots per side as there are stars allocated.
    /// </summary>
    void UpdateStars()
    {
        canDraft = true;
        for (int i = 0; i < 3; i++)
        {
            starsText[i].text = stars[i].ToString();

            if (stars[i] > 0)
                starsText[i].color = uiColors[1];
            else
                starsText[i].color = uiColors[0];

            if (stars[i] == 0)
                starButtonsDown[i].sprite = starButtonsSpr[0];
            else
                starButtonsDown[i].sprite = starButtonsSpr[1];
        }

        // For example, max 5 with stars 2, 1, 0 gives left 2.
        left = max - stars[0] - stars[1] - stars[2];
        leftText.text = left.ToString();

        // The sum-of-7 cap used by StarChangeUP decides whether the up arrows show the disabled
        // sprite.
        if (stars[0] + stars[1] + stars[2] >= 7)
        {
            for (int i = 0; i < 3; i++)
                starButtonsUp[i].sprite = starButtonsSpr[2];
        }
        else
        {
            for (int i = 0; i < 3; i++)
                starButtonsUp[i].sprite = starButtonsSpr[3];
        }

        if (left < 0)
        {
            for (int i = 0; i < 3; i++)
                starsText[i].color = uiColors[3];
            leftText.color = uiColors[3];
            canDraft = false;
        }
        else
            leftText.color = uiColors[1];

        // No draft is allowed with no stars allocated (left equals max) or with no budget at all,
        // in addition to the overspent case above.
        if (left == max || max == 0)
        {
            canDraft = false;
        }

        if (canDraft == true)
        {
            cannotDraftText.SetActive(false);
            buttonDraft.GetComponent<Button>().interactable = true;
        }
        else
        {
            cannotDraftText.SetActive(true);
            buttonDraft.GetComponent<Button>().interactable = false;
        }

        // max - left equals the sum of the stars, so with stars 2, 1, 0 the slots 0 to 2 and 7 to
        // 9 are unlocked. Because the sum is at most 7, i never reaches past slot 13.
        for (int i = 0; i < 7; i++)
        {
            if (i < max - left)
            {
                locksPicked[i].SetActive(false);
                locksPicked[i + 7].SetActive(false);

                colorBgsPicked[i].color = uiColors[4];
                colorBgsPicked[i + 7].color = uiColors[5];
            }
            else
            {
                locksPicked[i].SetActive(true);
                locksPicked[i + 7].SetActive(true);

                colorBgsPicked[i].color = uiColors[6];
                colorBgsPicked[i + 7].color = uiColors[6];
            }
        }
    }

    /// <summary>
    /// Saves first so GM.mapToLoadArena points at the stored version of what is on screen. It then
    /// locks editing, gives both sides the same tier budgets, and starts a new list of primals for
    /// the fight scene.
    /// </summary>
    public void StartDraft()
    {
        SaveCurrentMap();
        buttonDraft.SetActive(false);
        mapLockPanel.SetActive(true);
        PrimalsToDraftPanel.SetActive(true);

        starsBlue[0] = stars[0];
        starsBlue[1] = stars[1];
        starsBlue[2] = stars[2];

        starsRed[0] = stars[0];
        starsRed[1] = stars[1];
        starsRed[2] = stars[2];

        GM.primalsToFetch = new List<primalToSpawn>();
        GM.mapToLoadArena = mapIndex;
        GM.mapToLoad = "arena";
        nrPrimalsPicked = 0;

        LoadPage();
    }

    /// <summary>
    /// Only the total cap of 7 is checked here; going past max is allowed but flagged in red by
    /// UpdateStars.
    /// </summary>
    public void StarChangeUP(int which)
    {
        if(stars[0]+stars[1]+stars[2] >= 7)
        {
            AudioManager.instance.PlaySound("button_empty");
            return;
        }
        stars[which]++;
        UpdateStars();
        AudioManager.instance.PlaySound("button_sound");
    }

    public void StarChangeDown(int which)
    {
        if (stars[which]==0)
        {
            AudioManager.instance.PlaySound("button_empty");
            return;
        }
        stars[which]--;
        UpdateStars();
        AudioManager.instance.PlaySound("button_sound");
    }

    /// <summary>
    /// The clock limit is in seconds, clamped to 60..3600, and shown as whole minutes. Pressing up
    /// re-enables the down arrow; reaching the cap disables the up arrow.
    /// </summary>
    public void MaxTimeChangeUP()
    {
        timeArrows[1].sprite = starButtonsSpr[1];
        if (GM.pvp_maxTime < 3600)
        {
            GM.pvp_maxTime += maxTimeIncrement;
            if(GM.pvp_maxTime >= 3600)
            {
                GM.pvp_maxTime = 3600;
                timeArrows[0].sprite = starButtonsSpr[2];
            } 
            else
                timeArrows[0].sprite = starButtonsSpr[3];
            AudioManager.instance.PlaySound("button_sound");
        }
        else
            AudioManager.instance.PlaySound("button_empty");

        timeTexts[0].text = ((int)(GM.pvp_maxTime / 60)) + "min";
    }
    /// <summary>
    /// Mirror of MaxTimeChangeUP: the floor is 60 seconds, and overshooting it, for example 90
    /// minus a 60 increment, is clamped to 60.
    /// </summary>
    public void MaxTimeChangeDown()
    {
        timeArrows[0].sprite = starButtonsSpr[3];
        if (GM.pvp_maxTime > 60)
        {
            GM.pvp_maxTime -= maxTimeIncrement;
            if (GM.pvp_maxTime <= 60)
            {
                GM.pvp_maxTime = 60;
                timeArrows[1].sprite = starButtonsSpr[0];
            }
            else
                timeArrows[1].sprite = starButtonsSpr[1];
            AudioManager.instance.PlaySound("button_sound");
        }
        else
            AudioManager.instance.PlaySound("button_empty");

        timeTexts[0].text = ((int)(GM.pvp_maxTime / 60)) + "min";
    }
    /// <summary>
    /// Per-move bonus time in seconds, clamped to 0..60; the arrows at indices 2 (up) and 3 (down)
    /// follow the same enable/disable sprites as the clock arrows.
    /// </summary>
    public void PlusTimeChangeUP()
    {
        timeArrows[3].sprite = starButtonsSpr[1];
        if (GM.pvp_plusTime < 60)
        {
            GM.pvp_plusTime += plusTimeIncrement;
            if (GM.pvp_plusTime >= 60)
            {
                GM.pvp_plusTime = 60;
                timeArrows[2].sprite = starButtonsSpr[2];
            }
            else
                timeArrows[2].sprite = starButtonsSpr[3];
            AudioManager.instance.PlaySound("button_sound");
        }
        else
            AudioManager.instance.PlaySound("button_empty");
        timeTexts[1].text = ((int)GM.pvp_plusTime) + "sec";
    }
    public void PlusTimeChangeDown()
    {
        timeArrows[2].sprite = starButtonsSpr[3];
        if (GM.pvp_plusTime > 0)
        {
            GM.pvp_plusTime -= plusTimeIncrement;
            if (GM.pvp_plusTime <= 0)
            {
                GM.pvp_plusTime = 0;
                timeArrows[3].sprite = starButtonsSpr[0];
            }
            else
                timeArrows[3].sprite = starButtonsSpr[1];
            AudioManager.instance.PlaySound("button_sound");
        }
        else
            AudioManager.instance.PlaySound("button_empty");

        timeTexts[1].text = ((int)GM.pvp_plusTime) + "sec";
    }

    /// <summary>
    /// Rebuilds the timed toggle, both texts and all four arrow sprites from GM values alone, so
    /// the screen matches settings carried over from earlier sessions.
    /// </summary>
    void TimeArrowsUpdate()
    {
        if (GM.pvp_timed == true)
        {
            timedPanel.SetActive(true);
            timedImage.sprite = buttonYesNoSprs[1];
        }
        else
        {
            timedPanel.SetActive(false);
            timedImage.sprite = buttonYesNoSprs[0];
        }
        timeTexts[0].text = ((int)(GM.pvp_maxTime / 60)) + "min";
        timeTexts[1].text = ((int)GM.pvp_plusTime) + "sec";

        if (GM.pvp_maxTime <=60)
            timeArrows[1].sprite = starButtonsSpr[0];
        else
            timeArrows[1].sprite = starButtonsSpr[1];

        if (GM.pvp_maxTime >= 3600)
            timeArrows[0].sprite = starButtonsSpr[2];
        else
            timeArrows[0].sprite = starButtonsSpr[3];

        if (GM.pvp_plusTime >= 60)
            timeArrows[2].sprite = starButtonsSpr[2];
        else
            timeArrows[2].sprite = starButtonsSpr[3];

        if (GM.pvp_plusTime <= 0)
            timeArrows[3].sprite = starButtonsSpr[0];
        else
            timeArrows[3].sprite = starButtonsSpr[1];
    }

    /// <summary>
    /// Primal arrays are laid out in blocks of 20 per page, so item 3 on page 1 is entry 23.
    /// </summary>
    void ShowPrimalInfo(int which)
    {
        primalInfoCanvas.gameObject.SetActive(true);
        primalInfoCanvas.ShowInfo(primalNamesInOrder[pageOn*20 + which], false, false);
    }

    void StopShowingPrimalInfo(int which)
    {
        primalInfoCanvas.HideInfo();
        primalInfoCanvas.gameObject.SetActive(false);
    }

    /// <summary>
    /// Serialises hexes as one decimal digit per slot and turns biome into a name and block value.
    /// UnfoldMap reads back one character per hex, so the round trip holds only while every brush
    /// value is a single digit.
    /// </summary>
    mapParameter CombineMap()
    {
        hexesToCombine = "";
        foreach(brush b in hexes)
        {
            hexesToCombine += ((int)b).ToString();
        }

        if (biome == 0)
        {
            biomeName = "fire";
            blockHp = 10;
        }

        if (biome == 1)
        {
            biomeName = "jungle";
            blockHp = 20;
        }

        if (biome == 2)
        {
            biomeName = "arcana";
            blockHp = 20;
        }

        if (biome == 3)
        {
            biomeName = "desert";
            blockHp = 15;
        }

        if (biome == 4)
        {
            biomeName = "ice";
            blockHp = 10;
        }
        // Other numeric arguments are fixed for every saved map.
        return new mapParameter(_name, biomeName, true, hexesToCombine, 2, 10, 1, blockHp);
    }

    /// <summary>
    /// Loads map which into the editor: hexes and sprites from the digit string, then name and
    /// biome. It ends with RecalculateMax so the budget and draft state match the loaded hexes.
    /// </summary>
    private void UnfoldMap(int which)
    {
        for (int i = 0; i < GM.pvpMaps[which].mapHexList.Length; i++) 
        {
            // Each character is read as its digit value, so '3' becomes brush 3 and sprite
            // hexTypesSpr[3].
            myStringNumber = (int)char.GetNumericValue(GM.pvpMaps[which].mapHexList[i]);
            hexes[i] = (brush)myStringNumber;
            hexesImgs[i].sprite = hexTypesSpr[myStringNumber];
        }

        _name = GM.pvpMaps[which].name;

        // An unrecognised biome name leaves biome as it was.
        if(GM.pvpMaps[which].biomName == "fire")
            biome = 0;
        if (GM.pvpMaps[which].biomName == "jungle")
            biome = 1;
        if (GM.pvpMaps[which].biomName == "arcana")
            biome = 2;
        if (GM.pvpMaps[which].biomName == "desert")
            biome = 3;
        if (GM.pvpMaps[which].biomName == "ice")
            biome = 4;

        // ChangeBiome always increments, so stepping back one first makes it land on the value
        // just set while refreshing the sprite and name silently. For biome 0, -1 becomes 0 again.
        biome--;
        ChangeBiome(false);

        nameField.text = _name;

        RecalculateMax();
    }

    public void HoverOnPrimal(int which)
    {
        hoveringOnPrimal = which;
        AudioManager.instance.PlaySound("button_soft");
    }
    public void StopHoverOnPrimal(int which)
    {
        hoveringOnPrimal = -1;
    }
    /// <summary>
    /// Only allowed when the current side still has budget in the tier of this page. It previews
    /// the choice in that side's next picked slot and places the confirm panel over the clicked
    /// portrait; nothing is committed until ConfirmChoice.
    /// </summary>
    public void ClickPrimal(int which)
    {
        foreach (Image pruefstein in borders)
        {
            pruefstein.color = uiColors[6];
        }

        if ((blueChoosing == true && starsBlue[pageOn] > 0) || blueChoosing == false && starsRed[pageOn] > 0)
        {
            borders[which].color = uiColors[1];
            AudioManager.instance.PlaySound("button_sound");
            primalClicked = which;

            if (blueChoosing == true)
            {
                portraitsPicked[nrPrimalsPicked].color = new Color(1, 1, 1, 1);
                portraitsPicked[nrPrimalsPicked].sprite = primalPortraitsInOrder[pageOn * 20 + which];
                starsImgsPicked[nrPrimalsPicked].sprite = starsSprites[pageOn];
            }
            else
            {
                portraitsPicked[nrPrimalsPicked + 7].color = new Color(1, 1, 1, 1);
                portraitsPicked[nrPrimalsPicked + 7].sprite = primalPortraitsInOrder[pageOn * 20 + which];
                starsImgsPicked[nrPrimalsPicked + 7].sprite = starsSprites[pageOn];
            }
            confirmPanel.SetActive(true);
            confirmPanel.transform.position = colorBgs[which].transform.position;
        }
        else
        {
            AudioManager.instance.PlaySound("button_empty");
            return;
        }
    }
    /// <summary>
    /// Commits the previewed pick as team 0 for blue or team 1 for red, spends one pick from that
    /// side's budget for this tier, and passes the turn.
    /// </summary>
    public void ConfirmChoice()
    {
        confirmPanel.SetActive(false);
        if (blueChoosing == true)
        {
            GM.primalsToFetch.Add(new primalToSpawn(0, primalNamesInOrder[pageOn * 20 + primalClicked], 60, true, false));
            starsBlue[pageOn]--;
        }
        else
        {
            GM.primalsToFetch.Add(new primalToSpawn(1, primalNamesInOrder[pageOn * 20 + primalClicked], 60, true, false));
            // Only red's pick advances the slot counter, so each round fills blue slot n and red
            // slot n + 7.
            nrPrimalsPicked++;
            starsRed[pageOn]--;
        }

        blueChoosing = !blueChoosing;

        // Red always picks second from the same total, so red's budget running out means both
        // sides have finished; the draft panel closes and Embark becomes available.
        if(starsRed[0] == 0 && starsRed[1] == 0 && starsRed[2] == 0)
        {
            buttonEmbark.SetActive(true);
            buttonAbandon.SetActive(true);
            PrimalsToDraftPanel.SetActive(false);
            for (int i = 0; i < 14; i++)
            {
                bordersPicked[i].color = uiColors[6];
            }
        }
        else
            LoadPage();

        AudioManager.instance.PlaySound("accept_sound");
    }

    /// <summary>
    /// Both players start with the full clock. The fight music follows the biome index, then the
    /// fight scene loads with the map and primals already stored in GM.
    /// </summary>
    public void Embark()
    {
        GM.pvp_playersTime[0] = GM.pvp_maxTime;
        GM.pvp_playersTime[1] = GM.pvp_maxTime;

        AudioManager.instance.PlaySound("button_sound");
        if (biome == 0)
            AudioManager.instance.PlayMusic(MusicType.fight0);
        if (biome == 1)
            AudioManager.instance.PlayMusic(MusicType.fight1);
        if (biome == 2)
            AudioManager.instance.PlayMusic(MusicType.fight2);
        if (biome == 3)
            AudioManager.instance.PlayMusic(MusicType.fight3);
        if (biome == 4)
            AudioManager.instance.PlayMusic(MusicType.fight4);

        OptionsManager.instance.AddAchievement(EAchievements.PlayaSkirmishMatch);
        SceneManager.LoadScene("FightScene");
        AudioManager.instance.PlaySound("bell");
    }

    /// <summary>
    /// Returns to editing: turn order, budgets, the fetched list and all 14 picked slots reset to
    /// their pre-draft state. UpdateStars then reapplies the locks for the current stars.
    /// </summary>
    public void Abandon()
    {
        blueChoosing = true;
        PrimalsToDraftPanel.SetActive(false);
        buttonEmbark.SetActive(false);
        buttonAbandon.SetActive(false);
        mapLockPanel.SetActive(false);
        buttonDraft.SetActive(true);

        starsBlue[0] = stars[0];
        starsBlue[1] = stars[1];
        starsBlue[2] = stars[2];

        starsRed[0] = stars[0];
        starsRed[1] = stars[1];
        starsRed[2] = stars[2];

        GM.primalsToFetch = new List<primalToSpawn>();
        nrPrimalsPicked = 0;
        for (int i = 0; i < 14; i++)
        {
            portraitsPicked[i].sprite = null;
            portraitsPicked[i].color = new Color(1, 1, 1, 0);
            starsImgsPicked[i].sprite = starsSprites[3];
            colorBgsPicked[i].color = uiColors[6];
            bordersPicked[i].color = uiColors[6];
        }
        UpdateStars();

        AudioManager.instance.PlaySound("button_sound");
    }

    /// <summary>
    /// Undoes the preview from ClickPrimal in the same slot it used, without touching budgets or
    /// turn order.
    /// </summary>
    public void RejectChoice()
    {
        foreach (Image pruefstein in borders)
        {
            pruefstein.color = uiColors[6];
        }
        if (blueChoosing==true)
        {
            portraitsPicked[nrPrimalsPicked].color = new Color(1, 1, 1, 0);
            portraitsPicked[nrPrimalsPicked].sprite = null;
            starsImgsPicked[nrPrimalsPicked].sprite = starsSprites[3];
        }
        else
        {
            portraitsPicked[nrPrimalsPicked + 7].color = new Color(1, 1, 1, 0);
            portraitsPicked[nrPrimalsPicked + 7].sprite = null;
            starsImgsPicked[nrPrimalsPicked + 7].sprite = starsSprites[3];
        }   
        confirmPanel.SetActive(false);
    }

    /// <summary>
    /// Pages are limited to 0..2; at either end the press plays the empty sound and nothing
    /// changes.
    /// </summary>
    public void ChangePage(bool forward)
    {
        if(forward == true)
        {
            if (pageOn == 2)
            {
                AudioManager.instance.PlaySound("button_empty");
                return;
            }
            pageOn++;
            LoadPage();
        }
        else
        {
            if (pageOn == 0)
            {
                AudioManager.instance.PlaySound("button_empty");
                return;
            }
            pageOn--;
            LoadPage();
        }
        AudioManager.instance.PlaySound("button_sound");
    }

    /// <summary>
    /// Redraws the 20 primal tiles for pageOn in the current side's colour. It locks them when that
    /// side has no budget left in this tier, and highlights the side's next picked slot.
    /// </summary>
    void LoadPage()
    {
        for (int i = 0; i < 20; i++)
        {
           if(blueChoosing == true)
           {
                colorBgs[i].color = uiColors[4];
                if (starsBlue[pageOn] > 0)
                {
                    locks[i].SetActive(false);
                }
                else
                    locks[i].SetActive(true);
           }
           else
           {
                colorBgs[i].color = uiColors[5];
                if (starsRed[pageOn] > 0)
                {
                    locks[i].SetActive(false);
                }
                else
                    locks[i].SetActive(true);
           }


            //corners remove
            borders[i].color = uiColors[6];

            starsImgs[i].sprite = starsSprites[pageOn];

            //last page primals remove
            if (pageOn==2 && i>9)
            {
                colorBgs[i].gameObject.SetActive(false);
            }
            else
            {
                colorBgs[i].gameObject.SetActive(true);
                portraits[i].sprite = primalPortraitsInOrder[20 * pageOn + i];
            }
        }

        // The sprite at index 5 marks an end handle that cannot move further, and index 4 marks
        // one that can.
        if(pageOn ==0)
            handles[0].sprite = starButtonsSpr[5];
        else
            handles[0].sprite = starButtonsSpr[4];

        if (pageOn == 2)
            handles[1].sprite = starButtonsSpr[5];
        else
            handles[1].sprite = starButtonsSpr[4];

        foreach (Image pruefstein in bordersPicked)
        {
            pruefstein.color = uiColors[6];
        }

        if(blueChoosing==true)
        {
            bordersPicked[nrPrimalsPicked].color = uiColors[1];
        }
        else
        {
            bordersPicked[nrPrimalsPicked + 7].color = uiColors[1];
        }
    }
}
