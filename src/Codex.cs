/*
 * Drives the in-game codex window: opening and closing it, switching between its four tabs, and
 * filling the primal atlas and the single-primal detail page from saved player stats and primal
 * data. Input reaches ClickCodexIcon, either from the C key or from the icon. ClickCodexIcon calls
 * OpenCodex, which calls ShowPrimalAtlas, which calls UpdatePrimalsAtlas. Clicking an atlas icon
 * calls ShowSinglePrimal, and that method then calls ShowPrimalInfo. The fields layer and
 * viewingPrimal record how deep the view is, so CloseCodex and Esc either step back to the atlas
 * or shut the whole window. Static GM flags are read and written to coordinate with the other
 * panels and scene state.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.InputSystem;

/// <summary>
/// Holds references to every codex UI object as serialized fields. It also keeps a few scratch
/// fields that are reused across calls instead of locals, so each method sets them before it reads
/// them.
/// </summary>
public class Codex : MonoBehaviour
{

    /// <summary>
    /// Per-primal save data: unlock name, recruit counts, boss defeats and dialog progress. Its
    /// allPrimalsStats list is indexed in the same order as allPrimalObjs.
    /// </summary>
    [SerializeField] private StatKeeperSO stats;
    /// <summary>
    /// Its EquipmentManager is closed when the codex opens, and it supplies the rocks object whose
    /// animation is toggled in the fly scene.
    /// </summary>
    [SerializeField] private GameObject equipment;
    public GifsManager gifsManager;
    public Upgrades upgrades;
    public EventManager eventManager;

    //main uis
    [SerializeField] private GameObject codexMainObj, primalAtlasPanel, enchantmentsPanel, charactersPanel, statsPanel;

    //top ribbon stuff
    [SerializeField] private GameObject[] ribbonObjs, ribbonTextObjs;

    //primals atlas icons
    [SerializeField] private GameObject[] allPrimalObjs;
    /// <summary>
    /// Star objects, one per atlas icon, filled in Start from the icons' children. It has a fixed
    /// size of 50, matching the 50 icons that ShowSinglePrimal loops over.
    /// </summary>
    private GameObject[]  allStarObjs;

    //single primal screen
    [SerializeField] private GameObject singlePrimalPanel;
    
    /// <summary>
    /// Sprite swapped onto atlas icons whose primal has no codeName yet.
    /// </summary>
    [SerializeField] private Sprite lockSprite;
    /// <summary>
    /// Hover swaps an icon's material to outlineMat, and StopHoverOnPrimal puts baseMat back.
    /// </summary>
    [SerializeField] private Material baseMat, outlineMat;
    /// <summary>
    /// Made visible on the atlas only in demo or prologue mode.
    /// </summary>
    [SerializeField] private GameObject demoHide;
    
    /// <summary>
    /// True while the codex window is shown. The Esc handler ignores input when this is false.
    /// </summary>
    [HideInInspector] public bool codexOpen;
    /// <summary>
    /// View depth. It is 0 on any of the four top-level tabs and 1 on the single-primal page.
    /// CloseCodex fully closes the window only at 0.
    /// </summary>
    private int layer;
    /// <summary>
    /// Set while the single-primal page is shown, so that CloseCodex at layer 1 returns to the
    /// atlas.
    /// </summary>
    private bool viewingPrimal;
    /// <summary>
    /// Shared loop index used by Start and UpdatePrimalsAtlas. Each of them resets it to 0 before
    /// use.
    /// </summary>
    private int counter;

    //showing the info of the primal, specifcally with floats
    [SerializeField] private PrimalsSO primalsData;
    /// <summary>
    /// Four entries per array, one for each ability slot. The exception is manaCrystals, which
    /// holds four consecutive blocks of five crystals: indices 0–4, 5–9, 10–14 and 15–19.
    /// </summary>
    [SerializeField] private GameObject[] infoTitle, infoText, infoIcon, manaCrystals, netManaObjects;
    
    //now showing the info of the primal
    [SerializeField] private GameObject primalName, primalHP, primalPortrait, glossary;

    //primal stats stuff
    [SerializeField] private GameObject[] primalStars, primalStats;
    /// <summary>
    /// primalStarsSprs holds one coloured star per boss at indices 0–4, plus an empty star at index
    /// 5. primalPortraitSprs is indexed by the primal's globalID.
    /// </summary>
    [SerializeField] private Sprite[] primalStarsSprs, primalPortraitSprs;

    //hovering panel
    [SerializeField] private GameObject starHoverPanel, starHoverPanelText;

    //ability tokens
    [SerializeField] private OrderbarTokenHandler[] tokenHandlers;    

    /// <summary>
    /// Scratch multiplier in ShowPrimalInfo. It is reassigned before each HP, shield or damage
    /// value is scaled.
    /// </summary>
    private float diff;
    /// <summary>
    /// Number of crystals to light for the ability currently being processed, taken as the
    /// magnitude of its mana_value.
    /// </summary>
    private int manaAbsolute;
    /// <summary>
    /// Resources sprite name for the current ability's mana type. It keeps its previous value if a
    /// mana_type outside 0–4 comes through.
    /// </summary>
    private string manaColor;
    /// <summary>
    /// Stats of the primal last opened by ShowSinglePrimal. HoverOnStar reads it to choose the
    /// tooltip text.
    /// </summary>
    private PrimalStats currentPs;
    /// <summary>
    /// HP bonus from boss defeats. It is reset to 1 at the start of ShowPrimalInfo and then raised
    /// by 0.1 and 0.05 for two specific bosses.
    /// </summary>
    private float hpDiffBosses;
    
    /// <summary>
    /// Cached from EquipmentManager each time it is needed, rather than stored once.
    /// </summary>
    GameObject rocksObj;

    /// <summary>
    /// Its event panel is closed when the codex opens in the fly scene.
    /// </summary>
    public BoonsStart boonStart;

    /// <summary>
    /// Localized ability name and description, reloaded for each of the four abilities in
    /// ShowPrimalInfo.
    /// </summary>
    private string title;
    private string description;
    
    
    /// <summary>
    /// Subscribes only to the started phase of the C and Esc actions. OnDisable removes the same
    /// handlers, so a disabled codex stops reacting to keys.
    /// </summary>
    private void OnEnable(){
        InputManager.LetterCPressedAction.started += On_ToggleCodex;
        InputManager.EscPressedAction.started += On_CloseCodex;
    }
    
    /// <summary>
    /// Mirrors OnEnable exactly. Without this, the static input actions would keep calling into a
    /// disabled or destroyed component.
    /// </summary>
    private void OnDisable(){
        InputManager.LetterCPressedAction.started -= On_ToggleCodex;
        InputManager.EscPressedAction.started -= On_CloseCodex;
    }
    
    /// <summary>
    /// Builds allStarObjs so that each atlas icon's index also finds its star overlay.
    /// </summary>
    private void Start(){
        // Capacity of 50 covers one star per atlas icon. This assumes allPrimalObjs has no more
        // than 50 entries.
        allStarObjs = new GameObject[50];
        counter = 0;
        foreach (GameObject primalObj in allPrimalObjs)
        {
            // Each child overwrites the same slot, so the slot ends up holding the icon's last
            // child. The star is expected to be that last child.
            foreach (Transform child in primalObj.transform)
            {
                // Slot index equals the icon's position in allPrimalObjs, which UpdatePrimalsAtlas
                // relies on when showing stars.
                allStarObjs[counter] = child.gameObject;
            }
            // Advanced once per icon, outside the child loop, so indices line up one-to-one with
            // allPrimalObjs.
            counter++;
        }
    }

    
    /// <summary>
    /// Handles the C key by routing it through the same path as clicking the icon, so it is blocked
    /// in the same dialog states.
    /// </summary>
    private void On_ToggleCodex(InputAction.CallbackContext context){
        if (!context.started)
            return;

        ClickCodexIcon();
    }
    
    
    /// <summary>
    /// Handles Esc only while the codex is open. It calls CloseCodex without resetting layer, so on
    /// the single-primal page Esc steps back to the atlas instead of closing.
    /// </summary>
    private void On_CloseCodex(InputAction.CallbackContext context){
        if (!context.started)
            return;

        if (!codexOpen)
            return;

        CloseCodex();
    }

    /// <summary>
    /// Toggle entry point used by both the on-screen icon and the C key.
    /// </summary>
    public void ClickCodexIcon(){
        
        // While any dialog or the excess-primal choice is active, the codex cannot open or close.
        // The empty-button sound plays instead.
        if (GM.showingDialog || GM.showingDialogPrimal || GM.dealingWithExcessPrimal){
            AudioManager.instance.PlaySound("button_empty");
            return;
        }

        AudioManager.instance.PlaySound("button_sound");
        
        // The window state decides the direction of the toggle.
        if (codexOpen){
            // Forcing layer to 0 makes the icon or C key close the whole window, even from the
            // single-primal page.
            layer = 0;
            CloseCodex();
        } 
        else {
            OpenCodex();
        }
    }

    /// <summary>
    /// Closes competing panels for the current scene, shows the atlas tab, and marks the codex and
    /// the global panel state as open.
    /// </summary>
    private void OpenCodex(){
        // Held true until the end of this method. CloseCodex checks it to avoid sending the rocks
        // away while the codex is taking over the screen.
        GM.openingAnotherPanel = true;
        
        // Equipment only exists in the fly and fight scenes, so it is closed only there.
        if (GM.playingOnScene == sceneOn.fly || GM.playingOnScene == sceneOn.fight){
            if (equipment.GetComponent<EquipmentManager>().equipmentOpen){
                equipment.GetComponent<EquipmentManager>().CloseEquipment();
            }

            // Fly scene: closes the boon event panel and brings the rocks backdrop in behind the
            // codex.
            if (GM.playingOnScene == sceneOn.fly){
                boonStart.CloseEventPanel();
                
                // The rocks object is looked up fresh each time from the equipment manager.
                rocksObj = equipment.GetComponent<EquipmentManager>().rocksObj;
                // From the resting state, Rocks_In plays from the start.
                if (rocksObj.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Rocks_Idle2")){
                    rocksObj.GetComponent<Animator>().Play("Rocks_In");
                }
                else if (rocksObj.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Rocks_Away")){
                    // If Rocks_Away is still playing, Rocks_In starts at the mirrored point so the
                    // motion reverses smoothly. For example, Away at normalizedTime 0.3 starts In
                    // at 0.7.
                    rocksObj.GetComponent<Animator>().Play("Rocks_In", 0, 1 - rocksObj.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime);
                }
            }
        }
        // Hamlet scene: closes the upgrades and event panels so they do not overlap the codex.
        if (GM.playingOnScene == sceneOn.hamlet){
            //close some stuff
            upgrades.CloseUpgrades();
            eventManager.CloseEventPanel();
        }
        
        // Closes the options panel. ShowPrimalAtlas runs before the window is activated, so it
        // opens on a freshly refreshed atlas.
        OptionsManager.instance.ClosePanelOverride();
        ShowPrimalAtlas();
        // Only here does the codex become visible and codexOpen become true.
        codexMainObj.SetActive(true);
        codexOpen = true;
        GM.panelOpen = true;
        // Cleared once the codex owns the screen, so later closes behave normally.
        GM.openingAnotherPanel = false;
        // Turns the shared pitch change on while the codex is open. CloseCodex turns it off with
        // false.
        AudioManager.instance.ChangePitch(true);
    }

    /// <summary>
    /// Two-level close. At layer 0 it hides the window and restores scene state. At layer 1 on the
    /// single-primal page it returns to the atlas instead.
    /// </summary>
    public void CloseCodex(){
        
        // Full close. It leaves the tab panels as they are, and the next OpenCodex resets them
        // through ShowPrimalAtlas.
        if (layer == 0){
            codexMainObj.SetActive(false);
            codexOpen = false;

            //always leave the alert popup in the hamlet but do not leave it in the fly scene
            if (GM.playingOnScene == sceneOn.fly){
                // The rocks go away only if no reward choice is pending and no other panel is
                // opening. Otherwise the rocks stay as the backdrop for that screen.
                if (!GM.choosingReward && !GM.openingAnotherPanel){
                    rocksObj = equipment.GetComponent<EquipmentManager>().rocksObj;
                    // From the resting state, Rocks_Away plays from the start.
                    if (rocksObj.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Rocks_Idle")){
                        rocksObj.GetComponent<Animator>().Play("Rocks_Away");
                    }
                    else if (rocksObj.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Rocks_In")){
                        // If Rocks_In is mid-play, Rocks_Away starts at 1 minus its progress,
                        // mirroring the reversal in OpenCodex.
                        rocksObj.GetComponent<Animator>().Play("Rocks_Away", 0, 1 - rocksObj.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime);
                    }
                }
            }
            // Releases the global panel flag and restores normal audio pitch before returning.
            GM.panelOpen = false;
         
            AudioManager.instance.ChangePitch(false);
            return;
        }
        // Layer is nonzero here. Only the single-primal page sets viewingPrimal, so other cases do
        // nothing.
        if (viewingPrimal){
            viewingPrimal = false;
            ShowPrimalAtlas();
        }
    }

    /// <summary>
    /// Switches to the atlas tab and refreshes every icon from current stats. It is also called
    /// from OpenCodex and CloseCodex, so the atlas is rebuilt each time it is shown.
    /// </summary>
    public void ShowPrimalAtlas(){
        AudioManager.instance.PlaySound("button_sound");
        // Must run first. It lowers and greys every ribbon tab, and the next lines then raise and
        // colour the selected one.
        HideAllCards();
        
        // Shows the demoHide object in demo and prologue modes, and hides it otherwise.
        if (GM.demo || GM.prologue)
            demoHide.SetActive(true);
        else
            demoHide.SetActive(false);

        // Top-level tab, so a later close shuts the window.
        layer = 0;
        primalAtlasPanel.SetActive(true);
        // Selected ribbon tab is raised to y 128 from the resting 116 set in HideAllCards. The
        // same pattern is used for each tab index 0–3.
        ribbonObjs[0].transform.position = new Vector3(ribbonObjs[0].transform.position.x, 128, 0);
        ribbonTextObjs[0].GetComponent<TextMeshProUGUI>().color = new Color32(229, 159, 59, 255);

        // Refreshes icon tints, stars and tier achievements.
        UpdatePrimalsAtlas();
    }

    //updating the primals atlas
    private void UpdatePrimalsAtlas(){
        // Each tier flag starts true and is cleared by any unlocked primal in that tier that has
        // never been recruited.
        bool tierIFour = true;
        bool tierIIFour = true;
        bool tierIIIFour = true;
        // Walks allPrimalObjs and allPrimalsStats in parallel by this index.
        counter = 0;
        
        foreach (GameObject icon in allPrimalObjs)
        {
            //lock not unlocked primals
            if (stats.allPrimalsStats[counter].codeName == ""){
                // Locked primals get the lock sprite and a dark translucent tint.
                icon.GetComponent<Image>().sprite = lockSprite;
                icon.GetComponent<Image>().color = new Color32(0, 0, 0, 164);
            }
            else if (stats.allPrimalsStats[counter].timesRecruited == 0){
                // Unlocked but never recruited: the icon keeps its sprite and gets the same dark
                // tint. HoverOnPrimal detects that tint by its zero red channel.
                icon.GetComponent<Image>().color = new Color32(0, 0, 0, 164);

                // Tier comes from the last digit of the index: 0–3 is tier I, 4–7 is tier II, 8–9
                // is tier III. For example, index 26 gives 6 (tier II) and index 48 gives 8 (tier
                // III).
                if ((counter % 10) <= 3){
                    tierIFour = false;
                }
                else if ((counter % 10) <= 7){
                    tierIIFour = false;
                }
                else{
                    tierIIIFour = false;
                }
            }
            else{
                // Recruited primals are shown at full white, which is the only state that allows
                // hover highlighting.
                icon.GetComponent<Image>().color = new Color32(255, 255, 255, 255);
            }

            //add stars to the defeated ones
            if (stats.allPrimalsStats[counter].inferiaDefeated && stats.allPrimalsStats[counter].hortensiusDefeated && stats.allPrimalsStats[counter].absconditumDefeated && stats.allPrimalsStats[counter].catusDefeated && stats.allPrimalsStats[counter].maestitiaDefeated){
                // Defeating all five bosses with this primal lights its star and grants the
                // single-primal achievement on each refresh where this holds.
                allStarObjs[counter].SetActive(true);
                OptionsManager.instance.AddAchievement(EAchievements.BeatEveryBossWithaSinglePrimal);
            }
            else{
                allStarObjs[counter].SetActive(false);
            }
            
            // Advanced for every icon so the stats entry and star slot stay aligned.
            counter++;
        }

        // Each tier achievement is granted when no unrecruited primal in that tier was found. All
        // three together grant the full-codex achievement.
        if (tierIFour){
            OptionsManager.instance.AddAchievement(EAchievements.UnlockEveryPrimalofTierIinCodex);
        }
        if (tierIIFour){
            OptionsManager.instance.AddAchievement(EAchievements.UnlockEveryPrimalofTierIIinCodex);
        }
        if (tierIIIFour){
            OptionsManager.instance.AddAchievement(EAchievements.UnlockEveryPrimalofTierIIIinCodex);
        }

        if (tierIFour && tierIIFour && tierIIIFour){
            OptionsManager.instance.AddAchievement(EAchievements.UnlockAllPrimalsinCodex);
        }
    }

    /// <summary>
    /// Hover handler for atlas icons. It outlines recruited icons only.
    /// </summary>
    public void HoverOnPrimal(int which){
        //do not hover on something locked
        if (allPrimalObjs[which].GetComponent<Image>().color.r == 0){
            return;
        }

        AudioManager.instance.PlaySound("button_soft");
        // Outline material marks the hovered icon. StopHoverOnPrimal restores baseMat.
        allPrimalObjs[which].GetComponent<Image>().material = outlineMat;
    }

    /// <summary>
    /// Restores the base material unconditionally. It is safe to call on icons that were never
    /// outlined.
    /// </summary>
    public void StopHoverOnPrimal(int which){
        allPrimalObjs[which].GetComponent<Image>().material = baseMat;
    }

    /// <summary>
    /// Switches to the enchantments tab. The sequence is the same as ShowPrimalAtlas without a
    /// refresh.
    /// </summary>
    public void ShowEnchantments(){
        AudioManager.instance.PlaySound("button_sound");
        HideAllCards();

        layer = 0;
        enchantmentsPanel.SetActive(true);
        // Ribbon index 1 belongs to this tab, and the y of 128 marks it as selected.
        ribbonObjs[1].transform.position = new Vector3(ribbonObjs[1].transform.position.x, 128, 0);
        ribbonTextObjs[1].GetComponent<TextMeshProUGUI>().color = new Color32(229, 159, 59, 255);
    }

    /// <summary>
    /// Switches to the characters tab, using ribbon index 2.
    /// </summary>
    public void ShowCharacters(){
        AudioManager.instance.PlaySound("button_sound");
        HideAllCards();

        layer = 0;
        charactersPanel.SetActive(true);
        ribbonObjs[2].transform.position = new Vector3(ribbonObjs[2].transform.position.x, 128, 0);
        ribbonTextObjs[2].GetComponent<TextMeshProUGUI>().color = new Color32(229, 159, 59, 255);
    }

    /// <summary>
    /// Switches to the stats tab, using ribbon index 3.
    /// </summary>
    public void ShowStats(){
        AudioManager.instance.PlaySound("button_sound");
        HideAllCards();

        layer = 0;
        statsPanel.SetActive(true);
        ribbonObjs[3].transform.position = new Vector3(ribbonObjs[3].transform.position.x, 128, 0);
        ribbonTextObjs[3].GetComponent<TextMeshProUGUI>().color = new Color32(229, 159, 59, 255);
    }

    /// <summary>
    /// Resets the codex to a blank state: every content panel is hidden, every ribbon tab is
    /// lowered and greyed, and the star tooltip is closed. Each Show method calls this before
    /// enabling its own panel.
    /// </summary>
    public void HideAllCards(){
        // Leaving any view clears the single-primal state, so CloseCodex will not treat the view
        // as a sub-page.
        viewingPrimal = false;
        singlePrimalPanel.SetActive(false);
        primalAtlasPanel.SetActive(false);
        enchantmentsPanel.SetActive(false);
        charactersPanel.SetActive(false);
        statsPanel.SetActive(false);
        // Hides a star tooltip that could otherwise stay open after leaving the detail page.
        StopHoverOnStar();

        //make the ribbon texts a lighter gray color
        foreach (GameObject item in ribbonTextObjs)
        {
            // Unselected tab text colour. The Show methods then recolour only the active tab.
            item.GetComponent<TextMeshProUGUI>().color = new Color32 (197, 209, 203, 255);
        }

        //lower the ribbon down
        foreach (GameObject item in ribbonObjs)
        {
            // Resting height for every tab. Only the chosen tab is raised to 128 afterwards.
            item.transform.position = new Vector3(item.transform.position.x, 116, 0);
        }
    }

    /// <summary>
    /// Opens the detail page for the primal whose globalID equals the clicked atlas index. It fills
    /// name, boss stars, run stats, glossary, portrait and ability info, then switches to layer 1.
    /// </summary>
    public void ShowSinglePrimal(int which){
        //remove the gray hovering
        for (int i = 0; i < 50; i++)
        {
            // Clears any outline left from hovering, since the pointer-exit event does not fire
            // once the atlas is hidden. This assumes 50 atlas icons.
            StopHoverOnPrimal(i);
        }

        AudioManager.instance.PlaySound("button_sound");
        
        // Matches by globalID, so the atlas index must equal the primal's globalID.
        foreach (PrimalStats primal in stats.allPrimalsStats){
            // The loop keeps running after a match. Every entry with this globalID would overwrite
            // the page.
            if (primal.globalID == which){
                //do not show if locked
                if ((primal.codeName == "") || (primal.timesRecruited == 0)){
                    return;
                }

                // A locked or never-recruited primal returns before anything is hidden, so the
                // atlas stays as it was.
                primalName.GetComponent<TextMeshProUGUI>().text = primal.fullName;

                //showing the stars (or not)
                if (primal.inferiaDefeated){
                    // Each boss slot 0–4 shows its own star sprite in white when that boss was
                    // defeated with this primal. Otherwise it shows the shared empty sprite at
                    // index 5 with the dark tint.
                    primalStars[0].GetComponent<Image>().sprite = primalStarsSprs[0];
                    primalStars[0].GetComponent<Image>().color = Color.white;
                }
                else{
                    primalStars[0].GetComponent<Image>().sprite = primalStarsSprs[5];
                    primalStars[0].GetComponent<Image>().color = new Color32(0, 0, 0, 164);
                }

                if (primal.hortensiusDefeated){
                    primalStars[1].GetComponent<Image>().sprite = primalStarsSprs[1];
                    primalStars[1].GetComponent<Image>().color = Color.white;
                }
                else{
                    primalStars[1].GetComponent<Image>().sprite = primalStarsSprs[5];
                    primalStars[1].GetComponent<Image>().color = new Color32(0, 0, 0, 164);
                }

                if (primal.absconditumDefeated){
                    primalStars[2].GetComponent<Image>().sprite = primalStarsSprs[2];
                    primalStars[2].GetComponent<Image>().color = Color.white;
                }
                else{
                    primalStars[2].GetComponent<Image>().sprite = primalStarsSprs[5];
                    primalStars[2].GetComponent<Image>().color = new Color32(0, 0, 0, 164);
                }

                if (primal.catusDefeated){
                    primalStars[3].GetComponent<Image>().sprite = primalStarsSprs[3];
                    primalStars[3].GetComponent<Image>().color = Color.white;
                }
                else{
                    primalStars[3].GetComponent<Image>().sprite = primalStarsSprs[5];
                    primalStars[3].GetComponent<Image>().color = new Color32(0, 0, 0, 164);
                }

                if (primal.maestitiaDefeated){
                    primalStars[4].GetComponent<Image>().sprite = primalStarsSprs[4];
                    primalStars[4].GetComponent<Image>().color = Color.white;
                }
                else{
                    primalStars[4].GetComponent<Image>().sprite = primalStarsSprs[5];
                    primalStars[4].GetComponent<Image>().color = new Color32(0, 0, 0, 164);
                }

                // Stats text slots: 0 is runs completed, 1 is times recruited, 2 is recruit rate,
                // 3 is deaths.
                primalStats[0].GetComponent<TextMeshProUGUI>().text = primal.runsCompleted.ToString();
                primalStats[1].GetComponent<TextMeshProUGUI>().text = primal.timesRecruited.ToString();

                // Raises the stored count so the rate below never exceeds 100%. Because
                // timesRecruited is at least 1 here, the divisor is at least 1.
                if (primal.timesCouldBeRecruited < primal.timesRecruited){
                    primal.timesCouldBeRecruited = primal.timesRecruited;
                }

                // Integer percentage, truncated. For example, 3 recruits out of 12 chances gives
                // 300/12, which is 25%.
                primalStats[2].GetComponent<TextMeshProUGUI>().text = ((100*primal.timesRecruited)/primal.timesCouldBeRecruited).ToString() + "%";
                primalStats[3].GetComponent<TextMeshProUGUI>().text = primal.deaths.ToString();

                //glossary changes when you have seen more dialog steps
                //add the text for when you reach some point for the first time
                glossary.GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "glossary_text_0") + System.Environment.NewLine + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "glossary_text_1") + primal.fullName.ToUpper() + ": <color=#A7C150>" + ((int)(primal.allDialogs*0.34f - primal.dialogsDone)).ToString() + "</color></color>]";
                
                // Glossary entries unlock at about one third, two thirds and all of allDialogs.
                // Each later block rebuilds the whole text, so the highest threshold reached wins.
                // With allDialogs 30 and dialogsDone 4, it shows (int)(10.2-4), which is 6
                // remaining. At 10 done, (int)(0.2) is 0, so the first entry unlocks.
                if ((int)(primal.allDialogs*0.34f - primal.dialogsDone) <= 0){
                    //unlock the first entry
                    glossary.GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "glossary_text_0") + System.Environment.NewLine + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("Glossaries_Table", primal.glossaryNew0) + System.Environment.NewLine + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "glossary_text_1") + primal.fullName.ToUpper() + ": <color=#A7C150>" + ((int)(primal.allDialogs*0.67f - primal.dialogsDone)).ToString() + "</color></color>]";
                }
                // Second entry. With 30 dialogs, 20.1 minus 20 truncates to 0, so it unlocks at 20
                // done and the counter then counts toward the full total.
                if ((int)(primal.allDialogs*0.67f - primal.dialogsDone) <= 0){
                    //unlock the second
                    glossary.GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "glossary_text_0") + System.Environment.NewLine + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("Glossaries_Table", primal.glossaryNew0) + System.Environment.NewLine + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("Glossaries_Table", primal.glossaryNew1) + System.Environment.NewLine + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "glossary_text_1") + primal.fullName.ToUpper() + ": <color=#A7C150>" + (primal.allDialogs - primal.dialogsDone).ToString() + "</color></color>]";
                }
                // Every dialog seen: all three entries are shown, the remaining-count line is
                // replaced by a closing line, and the full-glossary achievement is granted.
                if (primal.dialogsDone >= primal.allDialogs){
                    //unlock the third
                    glossary.GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "glossary_text_0") + System.Environment.NewLine + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("Glossaries_Table", primal.glossaryNew0) + System.Environment.NewLine + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("Glossaries_Table", primal.glossaryNew1) + System.Environment.NewLine + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("Glossaries_Table", primal.glossaryNew2) + System.Environment.NewLine + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "glossary_text_2");
                    
                    OptionsManager.instance.AddAchievement(EAchievements.UnlockFullGlossaryofaPrimal);
                }
                
                // Portrait is picked by the clicked index, which the code treats as the same as
                // globalID.
                primalPortrait.GetComponent<Image>().sprite = primalPortraitSprs[which];

                // Ability and HP info comes from the static primal definitions, looked up by
                // codeName.
                ShowPrimalInfo(primal.codeName);
                // Remembered for the star tooltips on this page.
                currentPs = primal;
            }
        }
        // Runs even when no entry matched, because only the locked-primal case returns early.
        gifsManager.ChangePrimalTO(which);
        // Clears the tabs and viewingPrimal before the detail page is enabled. These three lines
        // must follow this call, or HideAllCards would hide the page again.
        HideAllCards();

        // Layer 1 makes Esc and CloseCodex step back to the atlas instead of closing the window.
        layer = 1;
        viewingPrimal = true;
        singlePrimalPanel.SetActive(true);
    }

    //show the info of the primal with floats
    public void ShowPrimalInfo(string primal_name){ 
        // Reset once per call. It is then multiplied into diff only when the matching stats entry
        // is found.
        hpDiffBosses = 1;  
        // Linear search over the static primal definitions for the matching primalName.
        foreach (primalInfo primal in primalsData.primalsInfo){
            // The upgrades array is laid out in blocks of 13 per mana type, indexed by mana_type
            // times 13. Offsets 0–3 are damage, 4–7 shield, 8–11 HP, and 12 is checked only in the
            // move branches. Within each group the highest offset is checked first and gives the
            // largest bonus.
            if (primal.primalName == primal_name){
                //update the hp
                if (GM.key_Data.upgrades[11+(13*primal.ability1.mana_type)]){      //vida um
                    // HP bonus follows ability1's mana type: offset 11 gives ×1.4, 10 gives ×1.3,
                    // 9 gives ×1.2, 8 gives ×1.1, and none gives ×1.
                    diff = 1.4f;
                }
                else if (GM.key_Data.upgrades[10+(13*primal.ability1.mana_type)]){      //vida dois
                    diff = 1.3f;
                }
                else if (GM.key_Data.upgrades[9+(13*primal.ability1.mana_type)]){      //vida tres
                    diff = 1.2f;
                }
                else if (GM.key_Data.upgrades[8+(13*primal.ability1.mana_type)]){      //vida quatro
                    diff = 1.1f;
                }
                else {
                    diff = 1;
                }

                // Boss-defeat HP bonus: +10% for one boss and +5% for another, stacked onto the
                // upgrade multiplier.
                foreach (PrimalStats primalSt in stats.allPrimalsStats){
                    if (primal_name == primalSt.codeName){
                        if (primalSt.hortensiusDefeated){
                            hpDiffBosses += 0.1f;
                        }
                        if (primalSt.maestitiaDefeated){
                            hpDiffBosses += 0.05f;
                        }
                        // Combined multiplier. For example, the offset-8 upgrade (1.1) with only
                        // the +5% boss gives 1.1 × 1.05, which is 1.155.
                        diff *= hpDiffBosses;
                    }
                }
                
                // Shown HP is truncated to an integer. Base HP 40 with a 1.155 multiplier gives
                // 46.2, which shows as 46.
                primalHP.GetComponent<TextMeshProUGUI>().text = ((int)(primal.hp*diff)).ToString();
                // Cleared after HP so each ability branch below starts from its own value.
                diff = 0;

                //first ability
                //update the icon
                infoIcon[0].GetComponent<Image>().sprite = Resources.Load<Sprite>("icon_"+primal.ability1.abilityName);   

                //secure here the title ans description
                title = LocalizationHelper.GetLocalizedString("AbilityPopup_Names_Table", primal.ability1.abilityName);  
                description = LocalizationHelper.GetLocalizedString("AbilityPopup_Descriptions_Table", primal.ability1.abilityName);   

                // Each ability's text is chosen by its effect. A shield value above 0 takes
                // priority over damage. Otherwise the text shows only range and size.
                infoTitle[0].GetComponent<TextMeshProUGUI>().text = title;
                // Shield text shows a min–max range, with both ends scaled by the shield upgrade
                // tier and truncated.
                if (primal.ability1.e_shield > 0){
                    // Shield upgrade tiers use offsets 7 down to 4, giving ×1.4 down to ×1.1, and
                    // ×1 with none.
                    diff = 1;
                    if (GM.key_Data.upgrades[7+(13*primal.ability1.mana_type)]){        //escudo um
                        diff = 1.4f;
                    }
                    else if (GM.key_Data.upgrades[6+(13*primal.ability1.mana_type)]){        //escudo dois
                        diff = 1.3f;
                    }
                    else if (GM.key_Data.upgrades[5+(13*primal.ability1.mana_type)]){        //escudo tres
                        diff = 1.2f;
                    }
                    else if (GM.key_Data.upgrades[4+(13*primal.ability1.mana_type)]){        //escudo quatro
                        diff = 1.1f;
                    }
                    // Boss abilities show only the value and description. Regular abilities also
                    // show range, and size when size is above 0.
                    if (primal.isBoss){
                        infoText[0].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_0") + ((int)(primal.ability1.e_shield*diff)).ToString() + "-" + ((int)(primal.ability1.e_shieldMax*diff)).ToString() + System.Environment.NewLine + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                    }
                    else if (primal.ability1.t_size > 0){
                        // Newline counts differ so the description starts on the fourth line with
                        // or without the size line.
                        infoText[0].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_0") + ((int)(primal.ability1.e_shield*diff)).ToString() + "-" + ((int)(primal.ability1.e_shieldMax*diff)).ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_2") + primal.ability1.t_range.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_3") + primal.ability1.t_size.ToString() + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                    }
                    else {
                        // Without a size line, an extra blank line keeps the description on the
                        // same line as in the sized case.
                        infoText[0].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_0") + ((int)(primal.ability1.e_shield*diff)).ToString() + "-" + ((int)(primal.ability1.e_shieldMax*diff)).ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_2") + primal.ability1.t_range.ToString() + System.Environment.NewLine + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                    }
                }
                else if (primal.ability1.e_damage > 0){
                    // Damage upgrade tiers use offsets 3 down to 0, giving ×1.4 down to ×1.1, and
                    // ×1 with none. The value is shown as min–max like shields.
                    diff = 1;
                    if (GM.key_Data.upgrades[3+(13*primal.ability1.mana_type)]){        //dano um
                        diff = 1.4f;
                    }
                    else if (GM.key_Data.upgrades[2+(13*primal.ability1.mana_type)]){        //dano dois
                        diff = 1.3f;
                    }
                    else if (GM.key_Data.upgrades[1+(13*primal.ability1.mana_type)]){        //dano tres
                        diff = 1.2f;
                    }
                    else if (GM.key_Data.upgrades[13*primal.ability1.mana_type]){        //dano quatro
                        diff = 1.1f;
                    }
                    if (primal.isBoss){
                        // This one boss shows a single damage value under a different keyword.
                        // Every other boss shows a min–max range.
                        if (primal.primalName == "AW_NatureBoss"){
                            infoText[0].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_4") + ((int)(primal.ability1.e_damage*diff)).ToString() + System.Environment.NewLine + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                        }
                        else{
                            infoText[0].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_1") + ((int)(primal.ability1.e_damage*diff)).ToString() + "-" + ((int)(primal.ability1.e_damageMax*diff)).ToString() + System.Environment.NewLine + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                        }
                    }
                    else if (primal.ability1.t_size > 0){
                        infoText[0].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_1") + ((int)(primal.ability1.e_damage*diff)).ToString() + "-" + ((int)(primal.ability1.e_damageMax*diff)).ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_2") + primal.ability1.t_range.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_3") + primal.ability1.t_size.ToString() + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                    }
                    else {
                        infoText[0].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_1") + ((int)(primal.ability1.e_damage*diff)).ToString() + "-" + ((int)(primal.ability1.e_damageMax*diff)).ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_2") + primal.ability1.t_range.ToString() + System.Environment.NewLine + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                    }
                }
                else{
                    if (primal.ability1.e_isMove && GM.key_Data.upgrades[12+(13*primal.ability1.mana_type)]){        //mana cada move
                        diff = 1;
                    }
                    else {
                        diff = 0;
                    }
                    // Abilities with no shield or damage value show only range and size, or just
                    // the description for bosses.
                    if (primal.isBoss){
                        infoText[0].GetComponent<TextMeshProUGUI>().text = "<color=#C7CFCB>" + description;
                    }
                    else if (primal.ability1.t_size > 0){
                        // Range and size lines, with the same newline layout rule so the
                        // description starts on the fourth line.
                        infoText[0].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_2") + primal.ability1.t_range.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_3") + primal.ability1.t_size.ToString() + System.Environment.NewLine + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                    }
                    else {
                        // Range only, followed by three newlines, which puts the description on
                        // the fourth line here as well.
                        infoText[0].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_2") + primal.ability1.t_range.ToString() + System.Environment.NewLine + System.Environment.NewLine + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                    }
                }
                
                //second ability
                //update the icon
                infoIcon[1].GetComponent<Image>().sprite = Resources.Load<Sprite>("icon_"+primal.ability2.abilityName);
                
                //secure here the title ans description
                title = LocalizationHelper.GetLocalizedString("AbilityPopup_Names_Table", primal.ability2.abilityName);  
                description = LocalizationHelper.GetLocalizedString("AbilityPopup_Descriptions_Table", primal.ability2.abilityName);   
                
                // The same selection and text layout as the first ability, written to slot 1.
                infoTitle[1].GetComponent<TextMeshProUGUI>().text = title;
                if (primal.ability2.e_shield > 0){
                    diff = 1;
                    if (GM.key_Data.upgrades[7+(13*primal.ability1.mana_type)]){        //escudo um
                        diff = 1.4f;
                    }
                    else if (GM.key_Data.upgrades[6+(13*primal.ability1.mana_type)]){        //escudo dois
                        diff = 1.3f;
                    }
                    else if (GM.key_Data.upgrades[5+(13*primal.ability1.mana_type)]){        //escudo tres
                        diff = 1.2f;
                    }
                    else if (GM.key_Data.upgrades[4+(13*primal.ability1.mana_type)]){        //escudo quatro
                        diff = 1.1f;
                    }
                    if (primal.isBoss){
                        infoText[1].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_0") + ((int)(primal.ability2.e_shield*diff)).ToString() + "-" + ((int)(primal.ability2.e_shieldMax*diff)).ToString() + System.Environment.NewLine + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                    }
                    else if (primal.ability2.t_size > 0){
                        infoText[1].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_0") + ((int)(primal.ability2.e_shield*diff)).ToString() + "-" + ((int)(primal.ability2.e_shieldMax*diff)).ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_2") + primal.ability2.t_range.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_3") + primal.ability2.t_size.ToString() + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                    }
                    else {
                        infoText[1].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_0") + ((int)(primal.ability2.e_shield*diff)).ToString() + "-" + ((int)(primal.ability2.e_shieldMax*diff)).ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_2") + primal.ability2.t_range.ToString() + System.Environment.NewLine + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                    }
                }
                else if (primal.ability2.e_damage > 0){
                    diff = 1;
                    if (GM.key_Data.upgrades[3+(13*primal.ability1.mana_type)]){        //dano um
                        diff = 1.4f;
                    }
                    else if (GM.key_Data.upgrades[2+(13*primal.ability1.mana_type)]){        //dano dois
                        diff = 1.3f;
                    }
                    else if (GM.key_Data.upgrades[1+(13*primal.ability1.mana_type)]){        //dano tres
                        diff = 1.2f;
                    }
                    else if (GM.key_Data.upgrades[13*primal.ability1.mana_type]){        //dano quatro
                        diff = 1.1f;
                    }
                    if (primal.isBoss){ 
                        infoText[1].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_1") + ((int)(primal.ability2.e_damage*diff)).ToString() + "-" + ((int)(primal.ability2.e_damageMax*diff)).ToString() + System.Environment.NewLine + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                    }
                    else if (primal.ability2.t_size > 0){
                        infoText[1].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_1") + ((int)(primal.ability2.e_damage*diff)).ToString() + "-" + ((int)(primal.ability2.e_damageMax*diff)).ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_2") + primal.ability2.t_range.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_3") + primal.ability2.t_size.ToString() + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                    }
                    else {
                        infoText[1].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_1") + ((int)(primal.ability2.e_damage*diff)).ToString() + "-" + ((int)(primal.ability2.e_damageMax*diff)).ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_2") + primal.ability2.t_range.ToString() + System.Environment.NewLine + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                    }
                }
                else{
                    if (primal.ability1.e_isMove && GM.key_Data.upgrades[12+(13*primal.ability1.mana_type)]){        //mana cada move
                        diff = 1;
                    }
                    else {
                        diff = 0;
                    }
                    if (primal.isBoss){
                        infoText[1].GetComponent<TextMeshProUGUI>().text = "<color=#C7CFCB>" + description;
                    }
                    else if (primal.ability2.t_size > 0){
                        infoText[1].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_2") + primal.ability2.t_range.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_3") + primal.ability2.t_size.ToString() + System.Environment.NewLine + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                    }
                    else {
                        infoText[1].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_2") + primal.ability2.t_range.ToString() + System.Environment.NewLine + System.Environment.NewLine + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                    }
                }

                //third ability
                //update the icon
                infoIcon[2].GetComponent<Image>().sprite = Resources.Load<Sprite>("icon_"+primal.ability3.abilityName);
                
                //secure here the title ans description
                title = LocalizationHelper.GetLocalizedString("AbilityPopup_Names_Table", primal.ability3.abilityName);  
                description = LocalizationHelper.GetLocalizedString("AbilityPopup_Descriptions_Table", primal.ability3.abilityName);   
                
                // The same selection and text layout, written to slot 2.
                infoTitle[2].GetComponent<TextMeshProUGUI>().text = title;
                if (primal.ability3.e_shield > 0){
                    diff = 1;
                    if (GM.key_Data.upgrades[7+(13*primal.ability1.mana_type)]){        //escudo um
                        diff = 1.4f;
                    }
                    else if (GM.key_Data.upgrades[6+(13*primal.ability1.mana_type)]){        //escudo dois
                        diff = 1.3f;
                    }
                    else if (GM.key_Data.upgrades[5+(13*primal.ability1.mana_type)]){        //escudo tres
                        diff = 1.2f;
                    }
                    else if (GM.key_Data.upgrades[4+(13*primal.ability1.mana_type)]){        //escudo quatro
                        diff = 1.1f;
                    }
                    if (primal.isBoss){
                        infoText[2].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_0") + ((int)(primal.ability3.e_shield*diff)).ToString() + "-" + ((int)(primal.ability3.e_shieldMax*diff)).ToString() + System.Environment.NewLine + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                    }
                    else if (primal.ability3.t_size > 0){
                        infoText[2].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_0") + ((int)(primal.ability3.e_shield*diff)).ToString() + "-" + ((int)(primal.ability3.e_shieldMax*diff)).ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_2") + primal.ability3.t_range.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_3") + primal.ability3.t_size.ToString() + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                    }
                    else {
                        infoText[2].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_0") + ((int)(primal.ability3.e_shield*diff)).ToString() + "-" + ((int)(primal.ability3.e_shieldMax*diff)).ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_2") + primal.ability3.t_range.ToString() + System.Environment.NewLine + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                    }
                }
                else if (primal.ability3.e_damage > 0){
                    diff = 1;
                    if (GM.key_Data.upgrades[3+(13*primal.ability1.mana_type)]){        //dano um
                        diff = 1.4f;
                    }
                    else if (GM.key_Data.upgrades[2+(13*primal.ability1.mana_type)]){        //dano dois
                        diff = 1.3f;
                    }
                    else if (GM.key_Data.upgrades[1+(13*primal.ability1.mana_type)]){        //dano tres
                        diff = 1.2f;
                    }
                    else if (GM.key_Data.upgrades[13*primal.ability1.mana_type]){        //dano quatro
                        diff = 1.1f;
                    }
                    if (primal.isBoss){
                        infoText[2].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_1") + ((int)(primal.ability3.e_damage*diff)).ToString() + "-" + ((int)(primal.ability3.e_damageMax*diff)).ToString() + System.Environment.NewLine + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                    }
                    else if (primal.ability3.t_size > 0){
                        infoText[2].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_1") + ((int)(primal.ability3.e_damage*diff)).ToString() + "-" + ((int)(primal.ability3.e_damageMax*diff)).ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_2") + primal.ability3.t_range.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_3") + primal.ability3.t_size.ToString() + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                    }
                    else {
                        infoText[2].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_1") + ((int)(primal.ability3.e_damage*diff)).ToString() + "-" + ((int)(primal.ability3.e_damageMax*diff)).ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_2") + primal.ability3.t_range.ToString() + System.Environment.NewLine + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                    }
                }
                else{
                    if (primal.ability1.e_isMove && GM.key_Data.upgrades[12+(13*primal.ability1.mana_type)]){        //mana cada move
                        diff = 1;
                    }
                    else {
                        diff = 0;
                    }
                    if (primal.isBoss){
                        infoText[2].GetComponent<TextMeshProUGUI>().text = "<color=#C7CFCB>" + description;
                    }
                    else if (primal.ability3.t_size > 0){
                        infoText[2].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_2") + primal.ability3.t_range.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_3") + primal.ability3.t_size.ToString() + System.Environment.NewLine + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                    }
                    else {
                        infoText[2].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_2") + primal.ability3.t_range.ToString() + System.Environment.NewLine + System.Environment.NewLine + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                    }
                }

                //fourth ability
                //update the icon
                infoIcon[3].GetComponent<Image>().sprite = Resources.Load<Sprite>("icon_"+primal.ability4.abilityName);   

                //secure here the title ans description
                title = LocalizationHelper.GetLocalizedString("AbilityPopup_Names_Table", primal.ability4.abilityName);  
                description = LocalizationHelper.GetLocalizedString("AbilityPopup_Descriptions_Table", primal.ability4.abilityName);   

                // The same selection and text layout, written to slot 3.
                infoTitle[3].GetComponent<TextMeshProUGUI>().text = title;
                if (primal.ability4.e_shield > 0){
                    diff = 1;
                    if (GM.key_Data.upgrades[7+(13*primal.ability1.mana_type)]){        //escudo um
                        diff = 1.4f;
                    }
                    else if (GM.key_Data.upgrades[6+(13*primal.ability1.mana_type)]){        //escudo dois
                        diff = 1.3f;
                    }
                    else if (GM.key_Data.upgrades[5+(13*primal.ability1.mana_type)]){        //escudo tres
                        diff = 1.2f;
                    }
                    else if (GM.key_Data.upgrades[4+(13*primal.ability1.mana_type)]){        //escudo quatro
                        diff = 1.1f;
                    }
                    if (primal.isBoss){ 
                        infoText[3].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_0") + ((int)(primal.ability4.e_shield*diff)).ToString() + "-" + ((int)(primal.ability4.e_shieldMax*diff)).ToString() + System.Environment.NewLine + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                    }
                    else if (primal.ability4.t_size > 0){
                        infoText[3].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_0") + ((int)(primal.ability4.e_shield*diff)).ToString() + "-" + ((int)(primal.ability4.e_shieldMax*diff)).ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_2") + primal.ability4.t_range.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_3") + primal.ability4.t_size.ToString() + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                    }
                    else {
                        infoText[3].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_0") + ((int)(primal.ability4.e_shield*diff)).ToString() + "-" + ((int)(primal.ability4.e_shieldMax*diff)).ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_2") + primal.ability4.t_range.ToString() + System.Environment.NewLine + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                    }
                }
                else if (primal.ability4.e_damage > 0){
                    diff = 1;
                    if (GM.key_Data.upgrades[3+(13*primal.ability1.mana_type)]){        //dano um
                        diff = 1.4f;
                    }
                    else if (GM.key_Data.upgrades[2+(13*primal.ability1.mana_type)]){        //dano dois
                        diff = 1.3f;
                    }
                    else if (GM.key_Data.upgrades[1+(13*primal.ability1.mana_type)]){        //dano tres
                        diff = 1.2f;
                    }
                    else if (GM.key_Data.upgrades[13*primal.ability1.mana_type]){        //dano quatro
                        diff = 1.1f;
                    }
                    if (primal.isBoss){
                        infoText[3].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_1") + ((int)(primal.ability4.e_damage*diff)).ToString() + "-" + ((int)(primal.ability4.e_damageMax*diff)).ToString() + System.Environment.NewLine + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                    }
                    else if (primal.ability4.t_size > 0){
                        infoText[3].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_1") + ((int)(primal.ability4.e_damage*diff)).ToString() + "-" + ((int)(primal.ability4.e_damageMax*diff)).ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_2") + primal.ability4.t_range.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_3") + primal.ability4.t_size.ToString() + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                    }
                    else {
                        infoText[3].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_1") + ((int)(primal.ability4.e_damage*diff)).ToString() + "-" + ((int)(primal.ability4.e_damageMax*diff)).ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_2") + primal.ability4.t_range.ToString() + System.Environment.NewLine + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                    }
                }
                else{
                    if (primal.ability1.e_isMove && GM.key_Data.upgrades[12+(13*primal.ability1.mana_type)]){        //mana cada move
                        diff = 1;
                    }
                    else {
                        diff = 0;
                    }
                    if (primal.isBoss){
                        infoText[3].GetComponent<TextMeshProUGUI>().text = "<color=#C7CFCB>" + description;
                    }
                    else if (primal.ability4.t_size > 0){
                        infoText[3].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_2") + primal.ability4.t_range.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_3") + primal.ability4.t_size.ToString() + System.Environment.NewLine + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                    }
                    else {
                        infoText[3].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "keywords_2") + primal.ability4.t_range.ToString() + System.Environment.NewLine + System.Environment.NewLine + System.Environment.NewLine + "<color=#C7CFCB>" + description;
                    }
                }


                //update the mana
                foreach (GameObject go in manaCrystals){
                    // Hides all 20 crystals first, so an ability with less mana than the previous
                    // primal's leaves no stale crystals.
                    go.SetActive(false);
                }

                //update the token visuals
                tokenHandlers[0].UpdateTokenVisuals(true, primal.ability1.tokens);
                tokenHandlers[1].UpdateTokenVisuals(true, primal.ability2.tokens);
                tokenHandlers[2].UpdateTokenVisuals(true, primal.ability3.tokens);
                tokenHandlers[3].UpdateTokenVisuals(true, primal.ability4.tokens);

                //ability one
                if (primal.ability1.mana_value < 0){
                    // A negative mana_value gets the mana_net+ marker and a positive one gets
                    // mana_net-. In both cases the crystal count is the magnitude, so -3 lights
                    // three crystals.
                    manaAbsolute = primal.ability1.mana_value*(-1);
                    netManaObjects[0].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net+");
                }
                else if (primal.ability1.mana_value > 0){
                    manaAbsolute = primal.ability1.mana_value;
                    netManaObjects[0].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net-");
                }
                else{
                    manaAbsolute = primal.ability1.mana_value;
                    netManaObjects[0].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net0");
                }
                // Mana types 0–4 map to red, green, purple, yellow and blue crystal sprites.
                if (primal.ability1.mana_type == 0){
                    manaColor = "mana_red";
                }
                if (primal.ability1.mana_type == 1){
                    manaColor = "mana_green";
                }
                if (primal.ability1.mana_type == 2){
                    manaColor = "mana_purple";
                }
                if (primal.ability1.mana_type == 3){
                    manaColor = "mana_yellow";
                }
                if (primal.ability1.mana_type == 4){
                    manaColor = "mana_blue";
                }
                
                // Ability 1 uses crystals 0–4. A value of zero lights none. The code assumes a
                // magnitude of at most 5, or it would spill into the next ability's block.
                for (int i = 0; i < manaAbsolute; i++){
                    manaCrystals[i].SetActive(true);
                    manaCrystals[i].GetComponent<Image>().sprite = Resources.Load<Sprite>(manaColor);
                }


                //ability two
                if (primal.ability2.mana_value < 0){
                    manaAbsolute = primal.ability2.mana_value*(-1);
                    netManaObjects[1].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net+");
                }
                else if (primal.ability2.mana_value > 0){
                    manaAbsolute = primal.ability2.mana_value;
                    netManaObjects[1].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net-");
                }
                else{
                    manaAbsolute = primal.ability2.mana_value;
                    netManaObjects[1].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net0");
                }
                if (primal.ability2.mana_type == 0){
                    manaColor = "mana_red";
                }
                if (primal.ability2.mana_type == 1){
                    manaColor = "mana_green";
                }
                if (primal.ability2.mana_type == 2){
                    manaColor = "mana_purple";
                }
                if (primal.ability2.mana_type == 3){
                    manaColor = "mana_yellow";
                }
                if (primal.ability2.mana_type == 4){
                    manaColor = "mana_blue";
                }
                
                // Ability 2's block starts at index 5. For example, mana_value -2 lights crystals
                // 5 and 6.
                for (int i = 5; i < 5 + manaAbsolute; i++){
                    manaCrystals[i].SetActive(true);
                    manaCrystals[i].GetComponent<Image>().sprite = Resources.Load<Sprite>(manaColor);
                }


                //ability three
                if (primal.ability3.mana_value < 0){
                    manaAbsolute = primal.ability3.mana_value*(-1);
                    netManaObjects[2].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net+");
                }
                else if (primal.ability3.mana_value > 0){
                    manaAbsolute = primal.ability3.mana_value;
                    netManaObjects[2].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net-");
                }
                else{
                    manaAbsolute = primal.ability3.mana_value;
                    netManaObjects[2].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net0");
                }
                if (primal.ability3.mana_type == 0){
                    manaColor = "mana_red";
                }
                if (primal.ability3.mana_type == 1){
                    manaColor = "mana_green";
                }
                if (primal.ability3.mana_type == 2){
                    manaColor = "mana_purple";
                }
                if (primal.ability3.mana_type == 3){
                    manaColor = "mana_yellow";
                }
                if (primal.ability3.mana_type == 4){
                    manaColor = "mana_blue";
                }
                
                // Ability 3's block covers indices 10–14.
                for (int i = 10; i < 10 + manaAbsolute; i++){
                    manaCrystals[i].SetActive(true);
                    manaCrystals[i].GetComponent<Image>().sprite = Resources.Load<Sprite>(manaColor);
                }


                //ability four
                if (primal.ability4.mana_value < 0){
                    manaAbsolute = primal.ability4.mana_value*(-1);
                    netManaObjects[3].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net+");
                }
                else if (primal.ability4.mana_value > 0){
                    manaAbsolute = primal.ability4.mana_value;
                    netManaObjects[3].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net-");
                }
                else{
                    manaAbsolute = primal.ability4.mana_value;
                    netManaObjects[3].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net0");
                }
                if (primal.ability4.mana_type == 0){
                    manaColor = "mana_red";
                }
                if (primal.ability4.mana_type == 1){
                    manaColor = "mana_green";
                }
                if (primal.ability4.mana_type == 2){
                    manaColor = "mana_purple";
                }
                if (primal.ability4.mana_type == 3){
                    manaColor = "mana_yellow";
                }
                if (primal.ability4.mana_type == 4){
                    manaColor = "mana_blue";
                }
                
                // Ability 4's block covers indices 15–19, the last five crystals.
                for (int i = 15; i < 15 + manaAbsolute; i++){
                    manaCrystals[i].SetActive(true);
                    manaCrystals[i].GetComponent<Image>().sprite = Resources.Load<Sprite>(manaColor);
                }
            }
        }
    }

    /// <summary>
    /// Shows the tooltip for boss star 0–4 on the detail page, with text depending on whether
    /// currentPs has defeated that boss. Indices outside 0–4 open the panel without changing its
    /// text.
    /// </summary>
    public void HoverOnStar(int which){
        //show the text of the reason
        starHoverPanel.SetActive(true);

        // Star indices follow the same boss order as the primalStars slots in ShowSinglePrimal.
        if (which == 0){
            if (currentPs.inferiaDefeated){
                starHoverPanelText.GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "codex_star_hover_0_T");
            }
            else {
                starHoverPanelText.GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "codex_star_hover_0_F");
            }
        }
        if (which == 1){
            if (currentPs.hortensiusDefeated){
                starHoverPanelText.GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "codex_star_hover_1_T");
            }
            else {
                starHoverPanelText.GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "codex_star_hover_1_F");
            }
        }
        if (which == 2){
            if (currentPs.absconditumDefeated){
                starHoverPanelText.GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "codex_star_hover_2_T");
            }
            else {
                starHoverPanelText.GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "codex_star_hover_2_F");
            }
        }
        if (which == 3){
            if (currentPs.catusDefeated){
                starHoverPanelText.GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "codex_star_hover_3_T");
            }
            else {
                starHoverPanelText.GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "codex_star_hover_3_F");
            }
        }
        if (which == 4){
            if (currentPs.maestitiaDefeated){
                starHoverPanelText.GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "codex_star_hover_4_T");
            }
            else {
                starHoverPanelText.GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "codex_star_hover_4_F");
            }
        }
    }

    /// <summary>
    /// Hides the star tooltip. HideAllCards also calls this whenever the view changes.
    /// </summary>
    public void StopHoverOnStar(){
        starHoverPanel.SetActive(false);
    }
}
