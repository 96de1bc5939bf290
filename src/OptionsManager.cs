using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using UnityEngine.Localization.Settings;
using TMPro;
using Steamworks;

public class OptionsManager : MonoBehaviour
{
    /// <summary>
    /// Every save and load goes through this service, with a path of "/" plus the file name and the
    /// current EncryptionEnabled flag.
    /// </summary>
    IDataService DataService = new JsonDataService();

    /// <summary>
    /// Set in Awake to the first OptionsManager created; any later one hands off to this instance
    /// and destroys itself.
    /// </summary>
    public static OptionsManager instance;

    public GameObject optionsPanel;
    /// <summary>
    /// Panel state read by EscapePressed: -1 means the options panel is closed, 0 the first layer
    /// is shown, and 1 the second layer is shown.
    /// </summary>
    [HideInInspector] public int layerOn;

    [Header("Databases")]
    [SerializeField] private StatKeeperSO stats;
    [SerializeField] private MapSO baseMaps;
    [SerializeField] private DialogsSO dialogs;
    /// <summary>
    /// Starts false and changes only through ToggleEncryption; saving and loading pass the same
    /// flag, so files are read back with the setting they were written with.
    /// </summary>
    bool EncryptionEnabled = false;

    [Space]
    [Header("Panel Segments Refs")]
    [SerializeField] GameObject[] R_panels;
    /// <summary>
    /// Indexed by layer number, so entries 0 and 1 correspond to layerOn values 0 and 1.
    /// </summary>
    [SerializeField] GameObject[] Layer_panels;
    [SerializeField] GameObject[] Button_Texts;

    [Header("Audio Refs")]
    [SerializeField] Slider volSlider;
    [SerializeField] Slider musSlider;
    [SerializeField] Image muteImage;
    [SerializeField] Image cameraMovImage;
    [SerializeField] Image cameraShakeImage;
    /// <summary>
    /// Three images, one per display option: 0 exclusive full screen, 1 windowed and 2 full-screen
    /// window; ChangeDisplayOption gives the selected one onSprite.
    /// </summary>
    [SerializeField] Image[] displayImages;
    [SerializeField] Sprite muteDisabledSprite;
    [SerializeField] Sprite muteEnabledSprite;
    [SerializeField] Sprite onSprite;
    [SerializeField] Sprite offSprite;
    /// <summary>
    /// Text colour for unselected menu entries; buttonTextSpecialColor marks the selected one.
    /// </summary>
    readonly Color32 buttonTextDefaultColor = new Color32(126, 149, 151, 255);
    readonly Color buttonTextSpecialColor = new Color(1f, 1f, 1f, 1f);
    /// <summary>
    /// Set by every settings handler and cleared when the panel opens, so closing the panel from
    /// layer 0 saves only if something changed during that opening.
    /// </summary>
    bool saveSettingsOnExit;
    /// <summary>
    /// Becomes true at the end of Start, after LoadVisuals has set the sliders; ChangeVolsS plays
    /// its test sound only once this is true.
    /// </summary>
    bool initialized;

    [Space]
    [Header("Buttons Refs")]
    [SerializeField] GameObject mainMenuButton;
    [SerializeField] GameObject ToStoryButton;
    [SerializeField] GameObject ToArenaButton;
    [SerializeField] GameObject AbandonButton;
    [SerializeField] GameObject resetButton;

    [Space]
    [Header("Wrong Version Refs")]
    [SerializeField] GameObject wrongVersionPanel;
    [SerializeField] TextMeshProUGUI wrongVersionPanelText;

    [Space]
    [Header("Other Refs")]
    [SerializeField] GameObject equipment;
    [SerializeField] GameObject codex;
    [SerializeField] BoonsStart boonStart;
    /// <summary>
    /// Filled by FindReferences in the hamlet scene, or looked up by tag in EscapePressed if still
    /// null there.
    /// </summary>
    Upgrades upgrades = null;
    EventManager eventManager = null;
    CreditsScroller credits = null;
    const string MAP_FILE_NAME = "maps";
    const string SAVE_FILE_NAME = "saved-data";
    const string PROLOGUE_SUFFIX = "-prologue";
    const string CODEX_SUFFIX = "-codex";
    /// <summary>
    /// Resolves to "saved-data", or to "saved-data-prologue" while GM.prologue is set. The prologue
    /// and the full game therefore keep separate main and codex files, for example
    /// "/saved-data-prologue-codex.json", while "/maps.json" is shared.
    /// </summary>
    string relativeSaveFilePath => SAVE_FILE_NAME + (GM.prologue ? PROLOGUE_SUFFIX : string.Empty);

    /// <summary>
    /// Maps a PrimalStats.codeName to its dialog branch; ResetStats uses it to count that primal's
    /// conversations, and a name missing here falls back to conversationType.empty.
    /// </summary>
    public static readonly Dictionary<string, conversationType> primalNameToConversationDict = new Dictionary<string, conversationType>()
    {
        { "IceGolem", conversationType.recruitGlacier },
        { "FlowerMan", conversationType.recruitRobus },
        { "Moth", conversationType.recruitRheno },
        { "CrystalFrog", conversationType.recruitNiteorana },

        { "IceGolem2", conversationType.recruitLutum },
        { "FlowerMan2", conversationType.recruitHerbantus },
        { "Moth2", conversationType.recruitIgnis },
        { "CrystalFrog2", conversationType.recruitFaxrana },

        { "AZ_Mushroom", conversationType.recruitFungler },
        { "AV_Fungelus", conversationType.recruitFungelus },
        { "AP_Carabus", conversationType.recruitCarabus },
        { "AQ_Carcinos", conversationType.recruitCarcinos },
        { "AN_Celebris", conversationType.recruitCelebris },
        { "AM_Gavis", conversationType.recruitGavis },
        { "AU_Instabirepus", conversationType.recruitInstabirepus },
        { "AR_Prodius", conversationType.recruitProdius },
        { "AS_Pulsio", conversationType.recruitPulsio },
        { "AL_Purales", conversationType.recruitPurales },
        { "AO_Quatropus", conversationType.recruitQuatropus },
        { "AT_Raptus", conversationType.recruitRaptus },

        { "AAO_Ferrus", conversationType.ferrus },
        { "AAM_Dex", conversationType.dex },
        { "AAJ_Termis", conversationType.termis },
        { "AAX_Obusto", conversationType.obusto },
        { "AAY_Venflos", conversationType.venflos },
        { "AAW_Pastinca", conversationType.pastinca },
        { "AAQ_Gemi", conversationType.gemi },
        { "AAT_Salia", conversationType.salia },
        { "AAS_Biduu", conversationType.biduu },
        { "AAU_Regia", conversationType.regia },
        { "AAV_Brassinca", conversationType.brassinca },
        { "AAH_Burquis", conversationType.burquis },
        { "AAK_Vermir", conversationType.vermir },
        { "AAI_Torquis", conversationType.torquis },
        { "AAN_Ictus", conversationType.ictus },
        { "AAZ_Haren", conversationType.haren },
        { "AB_Cornus", conversationType.cornus },
        { "AAP_Filis", conversationType.filis },
        { "AAR_Fistuuq", conversationType.fistuuq },
        { "AAL_Mir", conversationType.mir },

        { "AAG_Lumor", conversationType.recruitLumor },
        { "AAF_Magmir", conversationType.recruitMagmir },
        { "AAE_Serpia", conversationType.recruitSerpia },
        { "AAD_Dracusa", conversationType.recruitDracusa },
        { "AAC_Leo", conversationType.recruitLeo },
        { "AAB_Deo", conversationType.recruitDeo },
        { "AAAZ_Stigor", conversationType.recruitStigor },
        { "AAAY_Stiria", conversationType.recruitStiria },
        { "AAAX_Magurana", conversationType.recruitMagurana },
        { "AAAW_Sabulana", conversationType.recruitSabulana },
    };

    #region INITIALISATION
    /// <summary>
    /// Subscribing here and removing the handlers in OnDisable keeps a disabled or destroyed copy,
    /// such as a duplicate removed in Awake, from staying attached to the static input actions.
    /// </summary>
    void OnEnable()
    {
        InputManager.EscPressedAction.started += On_GoBack;
        InputManager.LetterIPressedAction.started += On_ToggleEquipmentMenu;
    }

    void OnDisable()
    {
        InputManager.EscPressedAction.started -= On_GoBack;
        InputManager.LetterIPressedAction.started -= On_ToggleEquipmentMenu;
    }

    /// <summary>
    /// The first instance becomes the persistent one; any later copy passes the new scene's
    /// references to it and removes itself.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            FindReferences();
            // On the first open the save is loaded once and the flag is cleared, so later scene
            // loads keep the in-memory data.
            if (GM.gameOpened)
            {
                SerializeJson_Load();
                GM.gameOpened = false;

                ChangeLocaleCode(GM.key_Data.locale_ID);
                // Only values above 0 are applied here, so a saved 0 (exclusive full screen) is
                // not re-applied at startup.
                if (GM.key_Data.displaySetting >0) ChangeDisplayOption(GM.key_Data.displaySetting);
            }
            // Tells Start to copy the loaded settings into the sliders and sprites.
            GM.updateVisuals = true;

            DontDestroyOnLoad(gameObject);

        }
        else
        {
            // Each scene load brings its own copy; the kept instance re-finds the camera and scene
            // objects for that scene before this copy is destroyed.
            GM.panelOpen = false;
            instance.FindReferences();
            Destroy(this.gameObject);

        }
    }

    void Start()
    {
        InitializeButtons();

        // Every right-side panel is hidden and layerOn is set to -1, so the panel starts closed in
        // each scene.
        foreach (GameObject x in R_panels) { x.SetActive(false); }
        optionsPanel.SetActive(false);
        layerOn = -1;

        if (GM.updateVisuals)
        {
            LoadVisuals();
            GM.updateVisuals = false;
        }
        initialized = true;
    }

    /// <summary>
    /// Looks up scene objects lazily because they only exist in some scenes: equipment only in fly
    /// or fight, BoonStart only in fly, and the codex anywhere while it is null. Play time is also
    /// counted here.
    /// </summary>
    void Update()
    {
        if (equipment == null)
        {
            if ((GM.playingOnScene == sceneOn.fly || GM.playingOnScene == sceneOn.fight))
            {
                equipment = GameObject.FindGameObjectWithTag("Equipment");
            }
        }

        if (codex == null)
        {
            codex = GameObject.FindGameObjectWithTag("Codex");

        }
        if (boonStart == null)
        {
            if (GM.playingOnScene == sceneOn.fly)
            {
                boonStart = GameObject.FindGameObjectWithTag("BoonStart").GetComponent<BoonsStart>();
            }
        }

        if (GM.playingStory)
        {
            // Adds each frame's seconds while a story run is active; for example 60 frames of
            // about 0.0167 s add about 1 s. The total is stored with key_Data when it is saved.
            GM.key_Data.currentTime += Time.deltaTime;
        }
    }
    #endregion
    /// <summary>
    /// Escape closes the innermost open element first, in this order: credits scrolling in the
    /// menu, the boon panel, equipment, the codex, and only then the options panel through
    /// EscapePressed.
    /// </summary>
    void On_GoBack(InputAction.CallbackContext context)
    {
        if (context.started == false) return;
        // While GM.panelOpen is set, escape does nothing here at all.
        if (GM.panelOpen) { return; }

        EquipmentManager equipmentCheck = equipment != null ? equipment.GetComponent<EquipmentManager>() : null;
        Codex codexCheck = codex != null ? codex.GetComponent<Codex>() : null;
        // This local shadows the field; the field already holds a CreditsScroller, so GetComponent
        // returns the component on that same object.
        CreditsScroller credits = this.credits != null ? this.credits.GetComponent<CreditsScroller>() : null;

        if (GM.playingStory && (GM.playingOnScene == sceneOn.fight || GM.playingOnScene == sceneOn.fly || GM.playingOnScene == sceneOn.menu))
        {
            if (GM.playingOnScene == sceneOn.menu)
            {
                // In the menu during a story, the first escape stops the credits scroll and a
                // later one reaches EscapePressed; credits must have been found by FindReferences.
                if (!credits.scrollingDone)
                {
                    credits.StopScrolling();
                    return;
                }
                else
                {
                    EscapePressed();
                    return;
                }
            }

            if (GM.playingOnScene == sceneOn.fly && (boonStart.iAmOpen))
            {
                boonStart.CloseEventPanel();
                return;
            }

            if (equipmentCheck.equipmentOpen)
            {
                // In the fly scene, equipment only closes when no excess primal is being handled;
                // otherwise escape falls through to the codex check and then to the options panel.
                if (GM.playingOnScene == sceneOn.fight || !GM.dealingWithExcessPrimal)
                {
                    equipmentCheck.CloseEquipment();
                    return;
                }
            }
            if (codexCheck.codexOpen)
            {
                codexCheck.CloseCodex();
                return;
            }
        }
        EscapePressed();
    }

    void On_ToggleEquipmentMenu(InputAction.CallbackContext context)
    {
        if (context.started == false) return;

        // && binds tighter than ||, so this returns when no story is playing or when the scene is
        // neither fly nor fight.
        if (GM.playingStory == false || GM.playingOnScene != sceneOn.fly && GM.playingOnScene != sceneOn.fight)
        {
            return;
        }

        if (codex.GetComponent<Codex>().codexOpen) { codex.GetComponent<Codex>().CloseCodex(); }

        equipment.GetComponent<EquipmentManager>().ClickEquipmentIcon();

    }

    #region UI INITIALIZATION

    /// <summary>
    /// Runs once per scene: from Awake on the first instance, and from each later duplicate on the
    /// kept one. It points the canvas at the scene's main camera, then finds the credits in the
    /// menu or the upgrades and event manager in the hamlet; other scenes only get the camera.
    /// </summary>
    public void FindReferences()
    {
        GetComponent<Canvas>().worldCamera = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();

        if (GM.playingOnScene == sceneOn.menu)
        {
            GameObject OpenedCredits = GameObject.FindWithTag("Credits");
            if (OpenedCredits != null) credits = OpenedCredits.GetComponent<CreditsScroller>();
            return;
        }

        if (GM.playingOnScene != sceneOn.hamlet) return;

        GameObject hamletUpgrades = GameObject.FindWithTag("Upgrades");
        if (hamletUpgrades != null) upgrades = hamletUpgrades.GetComponent<Upgrades>();

        GameObject hamletEventManager = GameObject.FindWithTag("EcentManager");
        if (hamletEventManager != null) eventManager = hamletEventManager.GetComponent<EventManager>();
    }
    /// <summary>
    /// Sets button visibility by scene: the main menu button is hidden in the menu, reset is hidden
    /// in arena and fight, and abandon shows only in fly or in a story fight. The story and arena
    /// buttons are hidden here in every scene.
    /// </summary>
    void InitializeButtons()
    {
        mainMenuButton.SetActive(GM.playingOnScene != sceneOn.menu);
        ToStoryButton.SetActive(false);
        ToArenaButton.SetActive(false);
        resetButton.SetActive(GM.playingOnScene != sceneOn.arena && GM.playingOnScene != sceneOn.fight);
        AbandonButton.SetActive(GM.playingOnScene == sceneOn.fly || (GM.playingOnScene == sceneOn.fight && GM.playingStory));
    }
    #endregion

    #region bottomButtons

    /// <summary>
    /// Slider callback: stores the value, has AudioManager apply it, and plays the test sound only
    /// if it is not already playing, so dragging does not stack copies.
    /// </summary>
    public void ChangeVolsS(float value)
    {
        GM.key_Data.soundVolume = value;
        AudioManager.instance.UpdateSoundVolume();

        if (!AudioManager.instance.isSoundPlaying("button_soundTest") && initialized)
        {
            AudioManager.instance.PlaySound("button_soundTest");
        }
        saveSettingsOnExit = true;

    }

    /// <summary>
    /// Music slider callback; the volume is applied at once and saved when the panel closes.
    /// </summary>
    public void ChangeVolsM(float value)
    {
        GM.key_Data.musicVolume = value;
        AudioManager.instance.ChangeMusicVolume();
        saveSettingsOnExit = true;

    }
    /// <summary>
    /// Flips the mute flag, updates its sprite and reapplies the music volume; when unmuting, it
    /// restarts the track that belongs to the current scene.
    /// </summary>
    public void MuteMusic()
    {
        AudioManager.instance.PlaySound("button_sound");

        GM.key_Data.muteMusic = !GM.key_Data.muteMusic;
        muteImage.sprite = GM.key_Data.muteMusic ? muteEnabledSprite : muteDisabledSprite;

        AudioManager.instance.ChangeMusicVolume();

        if (GM.key_Data.muteMusic == false)
        {
            if (GM.playingOnScene == sceneOn.menu) { AudioManager.instance.PlayMusic(MusicType.menu); }

            else if (GM.playingOnScene == sceneOn.arena) { AudioManager.instance.PlayMusic(MusicType.pvp); }

            else if (GM.playingOnScene == sceneOn.fly) { AudioManager.instance.PlayMusic(MusicType.fly); }

            else if (GM.playingOnScene == sceneOn.hamlet) { AudioManager.instance.PlayMusic(MusicType.hub); }

            else if (GM.playingOnScene == sceneOn.win) { AudioManager.instance.PlayMusic(MusicType.win); }

            else if (GM.playingOnScene == sceneOn.fight)
            {
                // Fight music depends on the run's biome and on whether GM.inferiaOnField is set,
                // which picks the fight track over the boss track. For nature, changeSpritesToBots
                // selects the mecha tracks instead. Scenes or biomes not listed get no new track.
                if (GM.key_Data.currentRun.biomeToRun == 0)
                {
                    if (GM.inferiaOnField) { AudioManager.instance.PlayMusic(MusicType.fight0); }
                    else { AudioManager.instance.PlayMusic(MusicType.boss0); }
                }

                if (GM.key_Data.currentRun.biomeToRun == biome.nature && GM.key_Data.currentRun.changeSpritesToBots)
                {
                    if (GM.inferiaOnField) { AudioManager.instance.PlayMusic(MusicType.fightMecha); }
                    else { AudioManager.instance.PlayMusic(MusicType.bossMecha); }
                }

                if (GM.key_Data.currentRun.biomeToRun == biome.nature && GM.key_Data.currentRun.changeSpritesToBots == false)
                {
                    if (GM.inferiaOnField) { AudioManager.instance.PlayMusic(MusicType.fight1); }
                    else { AudioManager.instance.PlayMusic(MusicType.boss1); }
                }

                if (GM.key_Data.currentRun.biomeToRun == biome.arcana)
                {
                    if (GM.inferiaOnField) { AudioManager.instance.PlayMusic(MusicType.fight2); }
                    else { AudioManager.instance.PlayMusic(MusicType.boss2); }
                }

                if (GM.key_Data.currentRun.biomeToRun == biome.desert)
                {
                    if (GM.inferiaOnField) { AudioManager.instance.PlayMusic(MusicType.fight3); }
                    else { AudioManager.instance.PlayMusic(MusicType.boss3); }
                }

                if (GM.key_Data.currentRun.biomeToRun == biome.ice)
                {
                    if (GM.inferiaOnField) { AudioManager.instance.PlayMusic(MusicType.fight4); }
                    else { AudioManager.instance.PlayMusic(MusicType.boss4); }
                }

            }
        }

        saveSettingsOnExit = true;
    }

    /// <summary>
    /// Each toggle flips its key_Data flag, swaps the on/off sprite and marks settings for saving.
    /// </summary>
    public void ToggleCameraMovement()
    {
        AudioManager.instance.PlaySound("button_sound");

        GM.key_Data.cameraMovement = !GM.key_Data.cameraMovement;
        cameraMovImage.sprite = GM.key_Data.cameraMovement ? onSprite : offSprite;

        saveSettingsOnExit = true;
    }

    public void ToggleCameraShake()
    {
        AudioManager.instance.PlaySound("button_sound");

        GM.key_Data.cameraShake = !GM.key_Data.cameraShake;
        cameraShakeImage.sprite = GM.key_Data.cameraShake ? onSprite : offSprite;

        saveSettingsOnExit = true;
    }

    /// <summary>
    /// Copies key_Data into the controls; Start calls it only when GM.updateVisuals is set, so the
    /// panel shows loaded values rather than inspector defaults.
    /// </summary>
    public void LoadVisuals()
    {
        muteImage.sprite = GM.key_Data.muteMusic ? muteEnabledSprite : muteDisabledSprite;
        cameraMovImage.sprite = GM.key_Data.cameraMovement ? onSprite : offSprite;
        cameraShakeImage.sprite = GM.key_Data.cameraShake ? onSprite : offSprite;

        musSlider.value = GM.key_Data.musicVolume;
        volSlider.value = GM.key_Data.soundVolume;

    }

    /// <summary>
    /// Applies the mode, then stores it only when it is 0 to 2; an out-of-range value is only
    /// logged by ChangeDisplayOption, yet the settings are still marked for saving.
    /// </summary>
    public void ChangeDisplayOptionButton(int toWhich)
    {
        AudioManager.instance.PlaySound("button_sound");
        ChangeDisplayOption(toWhich);
        if (toWhich >= 0 && toWhich <= 2) GM.key_Data.displaySetting = toWhich;
        saveSettingsOnExit = true;
    }

    /// <summary>
    /// Option 0 uses exclusive full screen at the current resolution with the cursor confined,
    /// option 1 a 1280x720 window, and option 2 a full-screen window at the current resolution;
    /// options 1 and 2 free the cursor.
    /// </summary>
    public void ChangeDisplayOption(int toWhich)
    {
        var resol = Screen.currentResolution;
        switch (toWhich)
        {
            case 0:
                Screen.SetResolution(resol.width, resol.height, FullScreenMode.ExclusiveFullScreen);
                displayImages[0].sprite = onSprite;
                displayImages[1].sprite = offSprite;
                displayImages[2].sprite = offSprite;
                Cursor.lockState = CursorLockMode.Confined;
                break;
            case 1:
                Screen.SetResolution(1280, 720, FullScreenMode.Windowed);
                displayImages[1].sprite = onSprite;
                displayImages[0].sprite = offSprite;
                displayImages[2].sprite = offSprite;
                Cursor.lockState = CursorLockMode.None;
                break;
            case 2:
                Screen.SetResolution(resol.width, resol.height, FullScreenMode.FullScreenWindow);
                displayImages[2].sprite = onSprite;
                displayImages[0].sprite = offSprite;
                displayImages[1].sprite = offSprite;
                Cursor.lockState = CursorLockMode.None;
                break;
            default:
                Debug.LogWarning("Invalid display option selected.");
                break;
        }
    }

    /// <summary>
    /// Holds the SetLocale run started last, so ChangeLocaleCodeOverride can stop it.
    /// </summary>
    Coroutine settingLocaleCoroutine;
    /// <summary>
    /// While a language change is running, a new request is dropped rather than queued.
    /// </summary>
    public void ChangeLocaleCode(int id)
    {
        if (isLanguageBeingChanged) return;
        settingLocaleCoroutine = StartCoroutine(SetLocale(id));
    }

    /// <summary>
    /// Ignored once SerializeJson_Load has read a save, so the saved language wins; otherwise it
    /// stops any running change and starts this one.
    /// </summary>
    public void ChangeLocaleCodeOverride(int id)
    {
        if (GM.loadedLanguage) return;

        if (isLanguageBeingChanged) { StopCoroutine(settingLocaleCoroutine); }
        settingLocaleCoroutine = StartCoroutine(SetLocale(id));

    }

    public void ChangeLocale(int id)
    {
        AudioManager.instance.PlaySound("button_sound");
        ChangeLocaleCode(id);
        saveSettingsOnExit = true;
    }

    bool isLanguageBeingChanged;
    /// <summary>
    /// Waits for localization to initialize, then selects the locale by index into
    /// AvailableLocales, so id must be a valid index. The id is stored in key_Data, and in the
    /// hamlet the QuestManager next to Upgrades is notified.
    /// </summary>
    IEnumerator SetLocale(int id)
    {
        isLanguageBeingChanged = true;
        yield return LocalizationSettings.InitializationOperation;
        LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[id];
        GM.key_Data.locale_ID = id;
        
        if (GM.playingOnScene == sceneOn.hamlet && upgrades != null)
        {
            upgrades.gameObject.GetComponent<QuestManager>().LocaleChanged();
        }

        isLanguageBeingChanged = false;
    }


    /// <summary>
    /// Opens the panel directly on layer 1 with right panel 4 highlighted; here the main menu
    /// button is hidden only in the arena, unlike InitializeButtons.
    /// </summary>
    public void DisplayTutorial()
    {
        optionsPanel.SetActive(true);
        foreach (GameObject obj in Layer_panels) { obj.SetActive(false); }
        mainMenuButton.SetActive(GM.playingOnScene != sceneOn.arena);
        foreach (GameObject obj in R_panels) { obj.SetActive(false); }
        foreach (GameObject obj in Button_Texts)
        {
            obj.GetComponent<TextMeshProUGUI>().color = buttonTextDefaultColor;
        }
        layerOn = 1;
        Layer_panels[1].SetActive(true);
        R_panels[4].SetActive(true);
        Button_Texts[4].GetComponent<TextMeshProUGUI>().color = buttonTextSpecialColor;
    }

    /// <summary>
    /// Opens the panel on layer 0 with right panel 14 highlighted and the main menu button hidden.
    /// </summary>
    public void DisplayTutorial2()
    {
        optionsPanel.SetActive(true);
        foreach (GameObject obj in Layer_panels) { obj.SetActive(false); }
        mainMenuButton.SetActive(false);
        foreach (GameObject obj in R_panels) { obj.SetActive(false); }
        foreach (GameObject obj in Button_Texts)
        {
            obj.GetComponent<TextMeshProUGUI>().color = buttonTextDefaultColor;
        }
        layerOn = 0;
        Layer_panels[0].SetActive(true);
        R_panels[14].SetActive(true);
        Button_Texts[14].GetComponent<TextMeshProUGUI>().color = buttonTextSpecialColor;
    }

    /// <summary>
    /// Closes the panel without a sound, pitch change or save, unlike closing through
    /// EscapePressed.
    /// </summary>
    public void ClosePanelOverride()
    {
        layerOn = -1;
        TurnAllOff();
        optionsPanel.SetActive(false);
    }

    /// <summary>
    /// Steps layerOn from -1 to 0 to open, from 0 to -1 to close and save, and from 1 back to 0.
    /// GM.blockEscapeBothWays blocks every step; GM.canEscape blocks only opening.
    /// </summary>
    public void EscapePressed()
    {
        if (GM.blockEscapeBothWays)
        {
            AudioManager.instance.PlaySound("button_empty");
            return;
        }

        if (layerOn == -1)
        {
            if (!GM.canEscape)
            {
                AudioManager.instance.PlaySound("button_empty");
                return;
            }
            AudioManager.instance.PlaySound("button_sound");

            // Before the panel opens, the codex and any scene-specific panels are closed so they
            // do not show behind it.
            if (codex != null)
            {
                codex.GetComponent<Codex>().CloseCodex();
            }
            if (GM.playingOnScene == sceneOn.hamlet)
            {
                // Falls back to a tag lookup when FindReferences found nothing in this hamlet
                // scene.
                if (upgrades == null)
                {
                    upgrades = GameObject.FindWithTag("Upgrades").GetComponent<Upgrades>();
                }
                upgrades.CloseUpgrades();
                if (eventManager == null)
                {
                    eventManager = GameObject.FindWithTag("EcentManager").GetComponent<EventManager>();
                }
                eventManager.CloseEventPanel();
            }
            else if (GM.playingOnScene == sceneOn.fly || GM.playingOnScene == sceneOn.fight)
            {
                if (equipment != null)
                {
                    equipment.GetComponent<EquipmentManager>().CloseEquipment();
                }
            }
            // ChangeLayerTo also plays a sound and resets button visibility through
            // InitializeButtons.
            ChangeLayerTo(0);

            optionsPanel.SetActive(true);
            layerOn = 0;
            // Clearing this makes the later save reflect only changes made while this panel is
            // open.
            saveSettingsOnExit = false;
            // Called with true on opening and with false when the panel closes from layer 0.
            AudioManager.instance.ChangePitch(true);
        }
        else if (layerOn == 0)
        {
            AudioManager.instance.PlaySound("button_sound");

            layerOn = -1;
            TurnAllOff();
            optionsPanel.SetActive(false);

      
            AudioManager.instance.ChangePitch(false);
            // Only this close path saves settings; ClosePanelOverride and the layer 1 step do not.
            if (saveSettingsOnExit)
            {
                SerializeJson_Save();
            }
        }
        else if (layerOn == 1)
        {
            AudioManager.instance.PlaySound("button_sound");
            ChangeLayerTo(0);
            layerOn = 0;
            TurnAllOff();
        }
    }
    /// <summary>
    /// which must be a valid index into both R_panels and Button_Texts.
    /// </summary>
    public void TurnOnPanel(int which)
    {
        AudioManager.instance.PlaySound("button_sound");

        foreach (GameObject x in R_panels) { x.SetActive(false); }
        foreach (GameObject obj in Button_Texts)
        {
            obj.GetComponent<TextMeshProUGUI>().color = buttonTextDefaultColor;
        }

        R_panels[which].SetActive(true);
        Button_Texts[which].GetComponent<TextMeshProUGUI>().color = buttonTextSpecialColor;
    }

    /// <summary>
    /// Hides all panels, resets the highlights and reapplies InitializeButtons, which replaces any
    /// button choice made by DisplayTutorial; which must index Layer_panels.
    /// </summary>
    public void ChangeLayerTo(int which)
    {
        AudioManager.instance.PlaySound("button_sound");

        foreach (GameObject x in R_panels)
        {
            x.SetActive(false);
        }

        foreach (GameObject obj in Button_Texts)
        {
            obj.GetComponent<TextMeshProUGUI>().color = buttonTextDefaultColor;
        }
        foreach (GameObject obj in Layer_panels)
        {
            obj.SetActive(false);
        }
        InitializeButtons();

        layerOn = which;
        Layer_panels[which].SetActive(true);
    }

    /// <summary>
    /// Clears the right panels and highlights but leaves Layer_panels and the options panel itself
    /// as they are.
    /// </summary>
    private void TurnAllOff()
    {

        foreach (GameObject x in R_panels) { x.SetActive(false); }
        foreach (GameObject obj in Button_Texts)
        {
            obj.GetComponent<TextMeshProUGUI>().color = buttonTextDefaultColor;
        }
    }

    #endregion

    #region ResetProgress

    /// <summary>
    /// Blocked unless GM.canEscape. It hides any open dialog, clears input and reward flags, and
    /// marks GM.comingFromMenu before loading the Menu scene.
    /// </summary>
    public void GoToMenu()
    {
        if (!GM.canEscape)
        {
            AudioManager.instance.PlaySound("button_empty");
            return;
        }
        if (GM.showingDialog || GM.showingDialogPrimal)
        {
            DialogManager.instance.HideDialog(false);
        }

        GM.rmbPressed = false;

        GM.key_Data.afterReward = false;
        GM.cannotAlterACtion = false;
        GM.comingFromMenu = true;
        // With the panel at layer 0 this closes it, restores the pitch and saves changed settings
        // before the scene changes.
        EscapePressed();
        AudioManager.instance.PlayMusic(MusicType.menu);
        SceneManager.LoadScene("Menu");
    }

    /// <summary>
    /// Unlike GoToMenu and AbandonRun, this does not check GM.canEscape.
    /// </summary>
    public void GoToStory()
    {
        GM.cannotAlterACtion = false;
        GM.comingFromMenu = true;
        EscapePressed();
        AudioManager.instance.PlayMusic(MusicType.hub);
        SceneManager.LoadScene("Base");
    }

    /// <summary>
    /// A prologue run goes back to the Menu scene, skipping the base event, the new-story flag and
    /// the achievement.
    /// </summary>
    public void AbandonRun()
    {
        if (!GM.canEscape)
        {
            AudioManager.instance.PlaySound("button_empty");
            return;
        }
        // Unlike GoToMenu, the dialog is hidden whether or not one is showing.
        DialogManager.instance.HideDialog(false);
        GM.rmbPressed = false;

        GM.key_Data.afterReward = false;
        GM.cannotAlterACtion = false;
        GM.choosingReward = false;

        GM.comingFromMenu = true;
        EscapePressed();

        if (GM.prologue)
        {
            AudioManager.instance.PlayMusic(MusicType.menu);
            SceneManager.LoadScene("Menu");
            return;
        }

        // A story run that is abandoned returns to the base with event 22, or with event 4 for a
        // first-time player, and the next run is a new story.
        GM.key_Data.baseEventNr = 22;
        GM.key_Data.initNewStory = true;
        AddAchievement(EAchievements.AbandonRun);

        if (GM.key_Data.firstTimePlaying) { GM.key_Data.baseEventNr = 4; }

        AudioManager.instance.PlayMusic(MusicType.hub);
        SceneManager.LoadScene("Base");
        return;
    }

    /// <summary>
    /// Resets story progress in key_Data, clears transient flags, resets dialogs and primal stats,
    /// saves, rebuilds the base maps and loads the Menu scene. SerializeJson_Load also calls it
    /// when a save is unreadable or too old.
    /// </summary>
    public void ResetProgress()
    {
        GM.key_Data.ResetStoryProgress();

        GM.cannotAlterACtion = false;
        GM.rmbPressed = false;
        GM.showingDialog = false;
        GM.showingDialogPrimal = false;
        GM.choosingReward = false;

        GM.resetting = true;
        GM.gameSpeed = 1f;
        // The dialog is only hidden outside the menu, but dialog state is reset in every scene.
        if (GM.playingOnScene != sceneOn.menu) DialogManager.instance.HideDialog(false);
        DialogManager.instance.ResetDialogs();

        // Reapplies whatever locale_ID key_Data holds after the reset.
        ChangeLocaleCode(GM.key_Data.locale_ID);

        ResetStats();
        SerializeJson_Save();

        EscapePressed();
        // LoadBaseMaps saves again, this time with the rebuilt PvP maps.
        LoadBaseMaps();
        if (GM.playingOnScene != sceneOn.menu) AudioManager.instance.PlayMusic(MusicType.menu);
        SceneManager.LoadScene("Menu");
    }
    /// <summary>
    /// Resets only the arena progress, saves and reloads the Arena scene; story data is kept.
    /// </summary>
    public void ResetProgressArena()
    {
        GM.comingFromMenu = true;
        GM.gameOpened = true;
        GM.key_Data.ResetArenaProgress();

        SerializeJson_Save();

        EscapePressed();
        AudioManager.instance.PlayMusic(MusicType.pvp);
        SceneManager.LoadScene("Arena");
    }
    /// <summary>
    /// Marks the player as not first-time and sets gamesPlayed to 100, then saves and loads the
    /// Arena scene.
    /// </summary>
    public void IncreaseProgress()
    {
        GM.comingFromMenu = true;
        GM.gameOpened = true;

        GM.key_Data.firstTimePlaying = false;
        GM.key_Data.gamesPlayed = 100;
        SerializeJson_Save();

        EscapePressed();
        AudioManager.instance.PlaySound("button_sound");
        AudioManager.instance.PlayMusic(MusicType.pvp);
        SceneManager.LoadScene("Arena");
    }
    #endregion
    /// <summary>
    /// Blocked unless GM.canEscape; otherwise it saves all files and exits the application.
    /// </summary>
    public void QuitGame()
    {
        if (!GM.canEscape)
        {
            AudioManager.instance.PlaySound("button_empty");
            return;
        }

        #region FINISH TRADING
        // Quitting while picking a trade reward in the fly scene first finishes the trade, so its
        // result goes into the save; the first PrimalInfo found by tag is used.
        if (GM.choosingReward && GM.key_Data.lastEncounter == mapEncounter.trade && GM.playingOnScene == sceneOn.fly)
        {
            GameObject.FindGameObjectsWithTag("PrimalInfo")[0].GetComponent<PrimalInfo>().FinishTrading();
        }
        #endregion

        SerializeJson_Save();

        Application.Quit();
        Debug.Log("Quit");
    }

    #region SERIALIZATION
    /// <summary>
    /// The parameter has the same name as the field, hence the explicit this.
    /// </summary>
    public void ToggleEncryption(bool EncryptionEnabled)
    {
        this.EncryptionEnabled = EncryptionEnabled;
    }

    /// <summary>
    /// Copies dialog repeat counts from the DialogsSO into key_Data, then writes the main file, the
    /// codex file and the maps file. A failed write is logged and the next file is still attempted.
    /// </summary>
    public void SerializeJson_Save(bool logAdditionalInfo = false)
    {
        if (logAdditionalInfo) { Debug.Log("Saving Game started..."); }


        // Rebuilt on each save, one entry per branch with an array as long as its conversations,
        // so the saved shape follows the current asset.
        GM.key_Data.dialogsSavedData = new ConversationsSavedData[dialogs.dialogBranches.Length];
        for (int i = 0; i < dialogs.dialogBranches.Length; i++)
        {
            GM.key_Data.dialogsSavedData[i] = new ConversationsSavedData(dialogs.dialogBranches[i].whichBranch, new int[dialogs.dialogBranches[i].conversations.Length]);
            for (int j = 0; j < dialogs.dialogBranches[i].conversations.Length; j++)
            {
                GM.key_Data.dialogsSavedData[i].nrOfRepeats[j] = dialogs.dialogBranches[i].conversations[j].numberOfRepeats;
            }
        }

        long startedSaving;
        startedSaving = System.DateTime.Now.Ticks;
        if (DataService.SaveData("/" + relativeSaveFilePath + ".json", GM.key_Data, EncryptionEnabled))
        {
            // Tick difference divided by TicksPerMillisecond is integer division on longs, so
            // 25,000 ticks logs as 2.0000ms.
            if (logAdditionalInfo) { Debug.Log($"Successfully saved main game file in {(System.DateTime.Now.Ticks - startedSaving) / TimeSpan.TicksPerMillisecond:N4}ms!"); }
        }
        else
        {
            Debug.LogError("Could not save main game file! Show something on the UI about it!");
        }

        startedSaving = System.DateTime.Now.Ticks;
        // The codex file holds the per-primal stats array from the StatKeeperSO.
        if (DataService.SaveData("/" + relativeSaveFilePath + CODEX_SUFFIX + ".json", stats.allPrimalsStats, EncryptionEnabled))
        {
            if (logAdditionalInfo) { Debug.Log($"Successfully saved codex file in {(System.DateTime.Now.Ticks - startedSaving) / TimeSpan.TicksPerMillisecond:N4}ms"); }
        }
        else
        {
            Debug.LogError("Could not save codex file! Show something on the UI about it!");
        }

        startedSaving = System.DateTime.Now.Ticks;
        // No prologue suffix is used here, so both modes read and write the same maps file.
        if (DataService.SaveData("/maps.json", GM.pvpMaps, EncryptionEnabled))
        {
            if (logAdditionalInfo) { Debug.Log($"Successfully saved maps file in {(System.DateTime.Now.Ticks - startedSaving) / TimeSpan.TicksPerMillisecond:N4}ms"); }
        }
        else
        {
            Debug.LogError("Could not save maps file! Show something on the UI about it!");
        }

        if (logAdditionalInfo) { Debug.Log("Saving Game finished!"); }
    }

    /// <summary>
    /// Loads the main file first; an exception or a version too old resets everything and skips the
    /// other two files. Otherwise the data is migrated, adopted as GM.key_Data, and its repeat
    /// counts are copied back into the DialogsSO.
    /// </summary>
    public void SerializeJson_Load(bool logAdditionalInfo = false)
    {
        if (logAdditionalInfo) { Debug.Log("Loading Game started..."); }
        bool reset = false;

        long startedLoading = System.DateTime.Now.Ticks;
        try
        {
            Key_Data savedData = DataService.LoadData<Key_Data>("/" + relativeSaveFilePath + ".json", EncryptionEnabled);
            // Set as soon as the main file is read, before the version check; from then on
            // ChangeLocaleCodeOverride does nothing.
            GM.loadedLanguage = true;
            if (logAdditionalInfo)
            {
                Debug.Log($"Successfully loaded main game file in {(System.DateTime.Now.Ticks - startedLoading) / TimeSpan.TicksPerMillisecond:N4}ms");
                Debug.Log("Raw data loaded from main game file:\r\n" + JsonConvert.SerializeObject(savedData, Formatting.Indented));
            }

            // A save resets only if it differs from the current version and is older than
            // LastResetVersion: with current 160 and LastResetVersion 150, a save of 140 resets
            // and a save of 152 is migrated.
            if (savedData.version != GM.key_Data.version && savedData.version < GM.key_Data.LastResetVersion)
            {
                wrongVersionPanel.SetActive(true);
                wrongVersionPanelText.text =
                    "Your progress has been reset due to incompatibility with the new version." + Environment.NewLine + Environment.NewLine +
                    $"New version: {GM.key_Data.version}" + Environment.NewLine +
                    $"Your version: {savedData.version}" + Environment.NewLine +
                    $"Last compatible version: {GM.key_Data.LastResetVersion}" + Environment.NewLine;

                if (logAdditionalInfo)
                {
                    Debug.LogWarning($"Main game file has been reset, due to version incompatibility. Expected version: {GM.key_Data.version}. Loaded version {savedData.version}. Oldest accepted version {GM.key_Data.LastResetVersion}");
                }

                reset = true;
                ClearData();
                ResetProgress();
            }
            else
            {
                // Migration runs before the data replaces GM.key_Data, so defaults added for older
                // saves are in place from the start.
                savedData = newDataMigration(savedData);

                if (logAdditionalInfo)
                {
                    string versionCompareMessage = $"Loaded main game file version: {savedData.version}. Expected main game file version: {GM.key_Data.version}";
                    if (savedData.version != GM.key_Data.version) Debug.LogWarning(versionCompareMessage);
                    else Debug.Log(versionCompareMessage);
                }

                GM.key_Data = savedData;

                // Counts are matched by branch type. A saved array longer than the branch's
                // conversations throws inside this try and is handled by the reset below.
                foreach (Dialogbranch branch in dialogs.dialogBranches)
                {
                    foreach (ConversationsSavedData data in GM.key_Data.dialogsSavedData)
                    {
                        if (data.whichBranch == branch.whichBranch)
                        {
                            for (int i = 0; i < data.nrOfRepeats.Length; i++)
                            {
                                branch.conversations[i].numberOfRepeats = data.nrOfRepeats[i];
                            }
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
            Debug.LogError("Could not read main game file or file is obsolete! Creating new main game file!");

            reset = true;
            ClearData();
            ResetProgress();
        }

        // After a reset, ResetProgress has already written fresh data, so the codex and maps loads
        // are skipped.
        if (!reset)
        {
            startedLoading = System.DateTime.Now.Ticks;
            try
            {
                PrimalStats[] savedStats = DataService.LoadData<PrimalStats[]>("/" + relativeSaveFilePath + CODEX_SUFFIX + ".json", EncryptionEnabled);
                if (logAdditionalInfo)
                {
                    Debug.Log($"Successfully loaded codex file in {(System.DateTime.Now.Ticks - startedLoading) / TimeSpan.TicksPerMillisecond:N4}ms");
                    Debug.Log("Raw data loaded from codex file:\r\n" + JsonConvert.SerializeObject(savedStats, Formatting.Indented));
                }
                stats.allPrimalsStats = savedStats;
            }
            catch (Exception)
            {
                // A codex failure deletes the files and resets progress, but reset stays false
                // here, so the maps load below still runs.
                Debug.LogError("Could not read codex file or file is obsolete! Creating new codex file");

                ClearData();
                ResetProgress();
            }

            startedLoading = System.DateTime.Now.Ticks;
            try
            {
                GM.pvpMaps = DataService.LoadData<List<mapParameter>>("/maps.json", EncryptionEnabled);
                if (logAdditionalInfo)
                {
                    Debug.Log($"Successfully loaded main game file in {(System.DateTime.Now.Ticks - startedLoading) / TimeSpan.TicksPerMillisecond:N4}ms");
                    Debug.Log("Raw data loaded from main game file:\r\n" + JsonConvert.SerializeObject(GM.pvpMaps, Formatting.Indented));
                }
            }
            catch (Exception)
            {
                // A maps failure only rebuilds the maps from baseMaps and saves; story and codex
                // data are kept.
                Debug.LogError("Could not read maps file or file is obsolete! Creating new maps file");

                LoadBaseMaps();
            }

            SetLocale(GM.key_Data.locale_ID);
        }
    }

    /// <summary>
    /// Saves older than version 155 get both camera options turned on. The version is then stamped
    /// to the current one, so the next save writes the current version.
    /// </summary>
    private Key_Data newDataMigration(Key_Data data)
    {
        if (data.version < 155f)
        {// default to true
            data.cameraShake = true;
            data.cameraMovement = true;
        }
        data.version = GM.key_Data.version;
        return data;
    }

    /// <summary>
    /// Replaces GM.pvpMaps with the entries from the base MapSO and then saves every file.
    /// </summary>
    private void LoadBaseMaps()
    {
        GM.pvpMaps = new List<mapParameter>();
        foreach (mapParameter map in baseMaps.mapParameters)
        {
            GM.pvpMaps.Add(map);
        }
        SerializeJson_Save();
    }

    /// <summary>
    /// Deletes the main and codex files for the current mode from the persistent data folder; the
    /// maps file is left in place.
    /// </summary>
    public void ClearData()
    {
        var savePath = Application.persistentDataPath + "/" + relativeSaveFilePath + ".json";
        if (File.Exists(savePath)) File.Delete(savePath);

        savePath = Application.persistentDataPath + "/" + relativeSaveFilePath + CODEX_SUFFIX + ".json";
        if (File.Exists(savePath)) File.Delete(savePath);
    }

    #endregion

    /// <summary>
    /// Zeros each primal's counters and defeat flags, then sets allDialogs to the number of
    /// non-repeatable conversations in its branch: a branch of 5 with 2 repeatable gives 3.
    /// IceGolem starts recruited once, all others at zero.
    /// </summary>
    private void ResetStats()
    {
        foreach (PrimalStats stat in stats.allPrimalsStats)
        {
            stat.runsCompleted = 0;
            stat.deaths = 0;
            stat.dialogsDone = 0;
            stat.allDialogs = 0;

            conversationType type;
            if (!primalNameToConversationDict.TryGetValue(stat.codeName, out type))
            {
                type = conversationType.empty;
            }

            foreach (Dialogbranch branch in dialogs.dialogBranches)
            {
                if (branch.whichBranch == type)
                {
                    foreach (Conversation convo in branch.conversations)
                    {
                        if (!convo.isRepeatable) stat.allDialogs += 1;
                    }
                }
            }

            stat.inferiaDefeated = false;
            stat.hortensiusDefeated = false;
            stat.absconditumDefeated = false;
            stat.catusDefeated = false;
            stat.maestitiaDefeated = false;

            if (stat.codeName != "IceGolem")
            {
                stat.timesCouldBeRecruited = 0;
                stat.timesRecruited = 0;
            }
            else
            {
                stat.timesCouldBeRecruited = 1;
                stat.timesRecruited = 1;
            }
        }

        SerializeJson_Save();
    }

    #region Achievements
    /// <summary>
    /// Ignored in the prologue, and an achievement already in the list is not added twice; each new
    /// one triggers a push of the whole list.
    /// </summary>
    public void AddAchievement(EAchievements ach)
    {
        if (GM.prologue) return;

        if (!GM.key_Data.achievementsGot.Contains(ach))
        {
            GM.key_Data.achievementsGot.Add(ach);
            PushAchivementsToSteam();
        }
    }

    /// <summary>
    /// Grants the combined achievement only once all five lord achievements are in key_Data.
    /// </summary>
    public void CheckAllLordsAchievement()
    {
        HashSet<EAchievements> eAchievements = new HashSet<EAchievements>()
        {
            EAchievements.DefeatInferia,
            EAchievements.DefeatHortensius,
            EAchievements.DefeatAbsun,
            EAchievements.DefeatCatus,
            EAchievements.DefeatMaestitia
        };

        foreach (EAchievements eAchievement in eAchievements)
        {
            if (!GM.key_Data.achievementsGot.Contains(eAchievement))
            {
                return;
            }
        }

        AddAchievement(EAchievements.DefeatAllElementalLords);
    }

    /// <summary>
    /// Needs SteamManager initialized, otherwise it warns and returns; the achievements stay in
    /// key_Data and go up on a later push, because each push walks the whole list. Each enum name
    /// is used as the Steam achievement name, and only those not yet awarded are set and stored.
    /// </summary>
    void PushAchivementsToSteam(bool logAdditionalInfo = false)
    {
        if (!SteamManager.Initialized)
        {
            Debug.LogWarning("Cannot push achievements to Steam while SteamManager is not initialized!");
            return;
        }

        int achievementPushCounter = 0;
        foreach (EAchievements achievement in GM.key_Data.achievementsGot)
        {
            if (logAdditionalInfo)
            {
                Debug.Log($"Trying to push '{achievement}' achievement.");
            }

            bool achievementAwarded;
            SteamUserStats.GetAchievement(achievement.ToString(), out achievementAwarded);
            if (achievementAwarded)
            {
                if (logAdditionalInfo)
                {
                    Debug.Log($"Skipping '{achievement}' achievement, due to it already being awarded.");
                }
            }
            else
            {
                SteamUserStats.SetAchievement(achievement.ToString());
                SteamUserStats.StoreStats();
                if (logAdditionalInfo)
                {
                    Debug.Log($"Successfully pushed '{achievement}' achievement to Steam.");
                }

                achievementPushCounter++;
            }
        }

        if (logAdditionalInfo)
        {
            Debug.Log($"Pushed a total of {achievementPushCounter} achievements to Steam!");
        }
    }

    #endregion


    /// <summary>
    /// Closes the notice that SerializeJson_Load shows after a version reset.
    /// </summary>
    public void HideWrongVersionPanel()
    {
        wrongVersionPanel.SetActive(false);
    }
}
