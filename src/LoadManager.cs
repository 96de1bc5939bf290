/*
 * Runs the main menu. On load it copies the prologue flag into the saved story thresholds and may
 * show a wishlist prompt. Its public methods answer menu buttons by adjusting GM.key_Data and GM
 * flags, then loading the Flight, Base, Arena, Menu or test scene.
 */
using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.SceneManagement;

public class LoadManager : MonoBehaviour
{
    public GameObject askForWishlist, askForWishlist2;
    public GameObject askForVersus;

    /// <summary>
    /// SkipTutorial sets these thresholds to reached. The set below is reset instead, and the two
    /// sets share no member.
    /// </summary>
    private readonly HashSet<criterium> _criteriumsReachedOnTutorialSkip = new HashSet<criterium>
    {
        criterium.firstBossDefeated,
        criterium.tutorialStage0Completed,
        criterium.tutorialStage1Completed,
        criterium.tutorialStage2Completed,
        criterium.tutorialStage3Completed,
        criterium.tutorialStage4Completed
    };
    
    private readonly HashSet<criterium> _criteriumsLostOnTutorialSkip = new HashSet<criterium>
    {
        criterium.firstBossNotDefeated
    };

    /// <summary>
    /// Outside the prologue, Start swaps this hero back to DEFAULT_HERO_ID so a saved prologue
    /// choice does not carry over.
    /// </summary>
    private const int PROLOGUE_HERO_ID = 5;
    private const int DEFAULT_HERO_ID = 0;
    private const string STEAM_PAGE_LINK = "https://store.steampowered.com/app/STEAM_APP_ID/Primal_Fray/";
    private const string TRANSLATOR_FORM_LINK = "https://docs.google.com/forms/d/e/TRANSLATOR_FORM_ID/viewform";
    private const int PROLOGUE_BASE_EVENT_NUM = 0;
    private const int SKIP_TUTORIAL_BASE_EVENT_NUM = 2;
    private const int SKIP_TUTORIAL_BONUS_GEMS = 15;

    private void Awake()
    {
        GM.updateVisuals = true;
        GM.playingOnScene = sceneOn.menu;
    }

    void Start()
    {
        // The prologue threshold follows GM.prologue on every menu load.
        foreach (storyTreshold st in GM.key_Data.storyThresholds)
        {
            if (st.c == criterium.prologue)
            {
                st.reached = GM.prologue;
            }
        }

        if (!GM.prologue && GM.key_Data.heroChosen == PROLOGUE_HERO_ID)
            GM.key_Data.heroChosen = DEFAULT_HERO_ID;
        
        // In prologue or demo mode, the isConvent variant shows its prompt every time and skips
        // the rest. Otherwise the prompt appears once after the first play, and askedForWishlist
        // stops it returning.
        if (GM.prologue || GM.demo)
        {
            if (GM.isConvent)
            {
                askForWishlist2.SetActive(true);
                return;
            }
            
            if (!GM.key_Data.firstTimePlaying && !GM.key_Data.askedForWishlist)
            {
                askForWishlist.SetActive(true);
                GM.key_Data.askedForWishlist = true;
            }
        }
    }
    
    public void StartPrologue()
    {
        AudioManager.instance.PlaySound("button_sound");
        AudioManager.instance.PlaySound("bell");
        AudioManager.instance.PlayMusic(MusicType.fly);
        GM.key_Data.initNewStory = true;
        GM.key_Data.afterReward = true;
        GM.overrideChoices = false;
        GM.key_Data.baseEventNr = PROLOGUE_BASE_EVENT_NUM;
        GM.key_Data.heroChosen = PROLOGUE_HERO_ID;
        DialogManager.instance.ResetDialogs();
        foreach (storyTreshold st in GM.key_Data.storyThresholds)
        {
            if (st.c == criterium.prologue)
            {
                st.reached = true;
            }
        }
        // The single biome entry depends on whether this is the first play.
        GM.key_Data.allBiomesInOrder = new string[] { GM.key_Data.firstTimePlaying? "prologue0" : "prologue1" };
        SceneManager.LoadScene("Flight");
    }

    public void ContinueRun()
    {
        AudioManager.instance.PlaySound("button_sound");
        // A started flight with a pending new story resumes at Base, and every other case goes to
        // Flight.
        if (GM.key_Data.flightInitiatedOnce && GM.key_Data.initNewStory)
        {
            AudioManager.instance.PlayMusic(MusicType.hub);
            SceneManager.LoadScene("Base");
        }
        else
        {
            AudioManager.instance.PlayMusic(MusicType.fly);
            AudioManager.instance.PlaySound("bell");
            SceneManager.LoadScene("Flight");
        }
    }

    public void PvPbutton()
    {
        AudioManager.instance.PlaySound("button_sound");
        // The confirmation appears only until a versus match is played or a run is won. PvPproceed
        // sets playedPVP, so later presses skip it.
        if (GM.key_Data.playedPVP || GM.key_Data.runsWon > 0)
        {
            PvPproceed();
        }
        else
        {
            askForVersus.SetActive(true);
        }
    }

    public void PvPConfirm(bool proceed)
    {
        AudioManager.instance.PlaySound("button_sound");
        askForVersus.SetActive(false);
        if (proceed)
        {
            PvPproceed();
        }

    }

    public void PvPproceed()
    {
        GM.key_Data.playedPVP = true;
        AudioManager.instance.PlayMusic(MusicType.pvp);
        SceneManager.LoadScene("Arena");
    }

    /// <summary>
    /// Either answer closes both prompt variants, and true also opens the store page.
    /// </summary>
    public void AskForWishlist(bool doit)
    {
        if (doit)
        {
            Application.OpenURL(STEAM_PAGE_LINK);
        }
        askForWishlist.SetActive(false);
        askForWishlist2.SetActive(false);
    }
    public void HelpTranslate()
    {
        Application.OpenURL(TRANSLATOR_FORM_LINK);
    }

    /// <summary>
    /// Skips the tutorial into Base by marking the first play and flight as done, setting the base
    /// event and adding SKIP_TUTORIAL_BONUS_GEMS. Thresholds in neither set keep their value.
    /// </summary>
    public void SkipTutorial()
    {
        GM.key_Data.firstTimePlaying = false;
        GM.key_Data.flightInitiatedOnce = true;
        GM.key_Data.initNewStory = true;
        GM.key_Data.baseEventNr = SKIP_TUTORIAL_BASE_EVENT_NUM;
        GM.key_Data.gems += SKIP_TUTORIAL_BONUS_GEMS;
        foreach (storyTreshold st in GM.key_Data.storyThresholds)
        {
            if (_criteriumsLostOnTutorialSkip.Contains(st.c))
            {
                st.reached = false;
            }
            else if (_criteriumsReachedOnTutorialSkip.Contains(st.c))
            {
                st.reached = true;
            }
        }
        AudioManager.instance.PlayMusic(MusicType.hub);
        SceneManager.LoadScene("Base");
    }

    public void TestDialogs()
    {
        SceneManager.LoadScene("TestScene");
        Destroy(OptionsManager.instance.gameObject);
    }

    /// <summary>
    /// Prologue and demo exclude each other: toggling one clears the other. Reloading Menu reruns
    /// Start in the new mode.
    /// </summary>
    public void ChangeToProlog()
    {
        GM.prologue = !GM.prologue;
        GM.demo = false;
        SceneManager.LoadScene("Menu");
    }
    public void ChangeToDemo()
    {
        GM.demo = !GM.demo;
        GM.prologue = false;
        SceneManager.LoadScene("Menu");
    }
    public void TurnOffCheats()
    {
        GM.developerVersion = false;
        SceneManager.LoadScene("Menu");
    }
}
