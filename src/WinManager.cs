/*
 * Builds the victory screen after a run. Start does all the bookkeeping in one pass: it marks the
 * finished path's story threshold, requests achievements, fills one boss portrait per biome
 * played, formats the current and best times, updates saved stats and saves. It keeps the slot
 * range n..m and each position's biome index in order, which the CrossOffBosses coroutine reads
 * afterwards to gray out and cross each portrait in turn. StartNewRun then picks the Ending or
 * Base scene, and both routes save before loading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

public class WinManager : MonoBehaviour
{

    /// <summary>
    /// Slots for all layouts in one array: a one-biome run uses index 0, two biomes use 1-2, three
    /// use 3-5, matching the n..m ranges set in Start; bossCrosses is indexed the same way.
    /// </summary>
    [SerializeField]
    private GameObject[] bossImgs;
    [SerializeField]
    private GameObject[] bossCrosses;
    [SerializeField]
    private GameObject[] statTexts;
    /// <summary>
    /// Indexed by biome count minus one; Start activates only the set for this run's length.
    /// </summary>
    [SerializeField]
    private GameObject[] bossSets;

    /// <summary>
    /// Indexed by the biome index 0-5 chosen in Start; bossSprsGray needs the same indexing because
    /// CrossOffBosses looks it up through order.
    /// </summary>
    [SerializeField]
    private Sprite[] bossSprs;
    [SerializeField]
    private Sprite[] bossSprsGray;

    /// <summary>
    /// Position in allBiomesInOrder while i walks the slot range; reset to 0 before each walk.
    /// </summary>
    private int counter;

    /// <summary>
    /// Biome index per run position, filled in Start and read back in CrossOffBosses.
    /// </summary>
    private int[] order;


    /// <summary>
    /// Scratch values for splitting a time in seconds into hours, minutes and seconds.
    /// </summary>
    private float calcTime;
    private int hours;
    private int minutes;
    private float seconds;
    /// <summary>
    /// First slot and one-past-last slot in bossImgs and bossCrosses for this run's biome count.
    /// </summary>
    private int n;
    private int m;

    /// <summary>
    /// Index into bestTimes; StartNewRun also checks for 6 to decide whether a hero ending may
    /// play.
    /// </summary>
    private int runId;


    void Start()
    {
        GM.playingOnScene = sceneOn.win;
        foreach (GameObject cross in bossCrosses)
        {
            cross.SetActive(false);
        }
        // With an empty biome list, Length - 1 is -1 and the bossSets index throws.
        order = new int[GM.key_Data.allBiomesInOrder.Length];
        bossSets[GM.key_Data.allBiomesInOrder.Length - 1].SetActive(true);
        counter = 0;
        // One biome uses slot 0, two use slots 1-2, three use slots 3-5; any other count leaves n
        // and m at 0, so no portraits are filled or crossed.
        if (GM.key_Data.allBiomesInOrder.Length == 1)
        {
            n = 0;
            m = 1;
        }
        else if (GM.key_Data.allBiomesInOrder.Length == 2)
        {
            n = 1;
            m = 3;
        }
        else if (GM.key_Data.allBiomesInOrder.Length == 3)
        {
            n = 3;
            m = 6;
        }
        Debug.Log(GM.key_Data.pathName);
        // Each known path sets the runId for bestTimes and marks its story threshold; an unknown
        // path falls back to runId 0 and shares the tutorial's best time.
        if (GM.key_Data.pathName == "tutorial" || GM.key_Data.pathName == "tutorial1" || GM.key_Data.pathName == "tutorial2")
        {
            runId = 0;
            // currentTime is in seconds, so the limit is 420.
            if(GM.key_Data.currentTime<7*60)
                OptionsManager.instance.AddAchievement(EAchievements.BeatExtractionFacilityinUnder7Minutes);
        }
        else if (GM.key_Data.pathName == "fire1")
        {
            runId = 1;
            // Every threshold with the matching criterium is marked, not only the first.
            foreach (storyTreshold t in GM.key_Data.storyThresholds)
            {
                if (t.c == criterium.templeDone)
                {
                    t.reached = true;
                }
            }
        }
        else if (GM.key_Data.pathName == "nature1")
        {
            runId = 2;
            foreach (storyTreshold t in GM.key_Data.storyThresholds)
            {
                if (t.c == criterium.groveDone)
                {
                    t.reached = true;
                }
            }
        }
        else if (GM.key_Data.pathName == "arcana1")
        {
            runId = 3;
            foreach (storyTreshold t in GM.key_Data.storyThresholds)
            {
                if (t.c == criterium.palaceDone)
                {
                    t.reached = true;
                }
            }
        }
        else if (GM.key_Data.pathName == "desert1")
        {
            runId = 4;
            foreach (storyTreshold t in GM.key_Data.storyThresholds)
            {
                if (t.c == criterium.chasmDone)
                {
                    t.reached = true;
                }
            }
        }
        else if (GM.key_Data.pathName == "ice1")
        {
            runId = 5;
            foreach (storyTreshold t in GM.key_Data.storyThresholds)
            {
                if (t.c == criterium.valleyDone)
                {
                    t.reached = true;
                }
            }
        }
        else if (GM.key_Data.pathName == "fire3" || GM.key_Data.pathName == "nature3" || GM.key_Data.pathName == "arcana3" || GM.key_Data.pathName == "desert3" || GM.key_Data.pathName == "ice3")
        {
            runId = 6;
            foreach (storyTreshold t in GM.key_Data.storyThresholds)
            {
                if (t.c == criterium.IIIdone)
                {
                    t.reached = true;
                }
            }
            OptionsManager.instance.AddAchievement(EAchievements.FinishYourFirstRun);
            // The overload checks stack: a totalOvercharge of 7 passes > 0 and > 4, so the first
            // two overload achievements are both requested.
            if (GM.key_Data.totalOvercharge > 0)
                OptionsManager.instance.AddAchievement(EAchievements.Beattherunwith1OverloadPoint);
            if (GM.key_Data.totalOvercharge > 4)
                OptionsManager.instance.AddAchievement(EAchievements.Beattherunwith5OverloadPoints);
            if (GM.key_Data.totalOvercharge > 9)
                OptionsManager.instance.AddAchievement(EAchievements.Beattherunwith10OverloadPoints);
            if (GM.key_Data.totalOvercharge > 14)
                OptionsManager.instance.AddAchievement(EAchievements.Beattherunwith15OverloadPoints);
            // The limit here is 2400 seconds.
            if (GM.key_Data.currentTime < 40 * 60)
                OptionsManager.instance.AddAchievement(EAchievements.BeattheExplorationinUnder30Minutes);
        }
		else if (GM.key_Data.pathName == "run5")
		{
			runId = 7;
			foreach (storyTreshold t in GM.key_Data.storyThresholds)
			{
				if (t.c == criterium.Vdone)
				{
					t.reached = true;
				}
			}
		}
		else
        {
            runId = 0;
        }
        // counter walks the biome list from 0 while i walks the slots, so run position k lands in
        // slot n + k. A name matching none of the lists keeps the slot's current sprite and leaves
        // order[k] at 0.
        for (int i = n; i < m; i++)
        {
            string biomeName = GM.key_Data.allBiomesInOrder[counter];
            if (biomeName == "tutorial" || biomeName == "tutorial1" || biomeName == "tutorial2")
            {
                bossImgs[i].GetComponent<UnityEngine.UI.Image>().sprite = bossSprs[0];
                order[counter] = 0;
            }
            if (biomeName == "fire1" || biomeName == "fire2" || biomeName == "fire3")
            {
                bossImgs[i].GetComponent<UnityEngine.UI.Image>().sprite = bossSprs[1];
                order[counter] = 1;
            }
            // Both prologue biomes share the nature portrait and index 2.
            if (biomeName == "nature1" || biomeName == "nature2" || biomeName == "nature3" || biomeName == "prologue0" || biomeName == "prologue1")
            {
                bossImgs[i].GetComponent<UnityEngine.UI.Image>().sprite = bossSprs[2];
                order[counter] = 2;
            }
            if (biomeName == "arcana1" || biomeName == "arcana2" || biomeName == "arcana3")
            {
                bossImgs[i].GetComponent<UnityEngine.UI.Image>().sprite = bossSprs[3];
                order[counter] = 3;
            }
            if (biomeName == "desert1" || biomeName == "desert2" || biomeName == "desert3")
            {
                bossImgs[i].GetComponent<UnityEngine.UI.Image>().sprite = bossSprs[4];
                order[counter] = 4;
            }
            if (biomeName == "ice1" || biomeName == "ice2" || biomeName == "ice3")
            {
                bossImgs[i].GetComponent<UnityEngine.UI.Image>().sprite = bossSprs[5];
                order[counter] = 5;
            }
            counter++;
        }




        // Example: 3725.5 s gives hours 1, leaving 125.5; minutes 2, leaving 5.5; shown as "1h
        // 2min 5.50s".
        calcTime = GM.key_Data.currentTime;

        hours = (int)(calcTime / 3600);
        calcTime -= 3600 * hours;

        minutes = (int)(calcTime / 60);
        calcTime -= 60 * minutes;

        seconds = calcTime;

        statTexts[0].GetComponent<TextMeshProUGUI>().text = hours.ToString() + "h " + minutes.ToString() + "min " + seconds.ToString("0.00") + "s";






        // A best time of 0 means none is recorded yet, so the current time is stored and
        // GM.finishedRegion is set. Otherwise only a strictly faster time replaces it and requests
        // the improvement achievement.
        if (GM.key_Data.bestTimes[runId] == 0)
        {
            GM.finishedRegion = true;
            GM.key_Data.bestTimes[runId] = GM.key_Data.currentTime;
        }
        else if (GM.key_Data.bestTimes[runId] > GM.key_Data.currentTime)
        {
            GM.key_Data.bestTimes[runId] = GM.key_Data.currentTime;
            OptionsManager.instance.AddAchievement(EAchievements.ImproveYourTimeofCompletion);
        }

        // Reads the best time after the update, so a new record shows the same value in both time
        // fields.
        calcTime = GM.key_Data.bestTimes[runId];

        hours = (int)(calcTime / 3600);
        calcTime -= 3600 * hours;

        minutes = (int)(calcTime / 60);
        calcTime -= 60 * minutes;

        seconds = calcTime;

        statTexts[1].GetComponent<TextMeshProUGUI>().text = hours.ToString() + "h " + minutes.ToString() + "min " + seconds.ToString("0.00") + "s";

        // Incremented on each Start of this scene, before the save below.
        GM.key_Data.runsWon++;
        statTexts[2].GetComponent<TextMeshProUGUI>().text = GM.key_Data.runsWon.ToString();
        statTexts[3].GetComponent<TextMeshProUGUI>().text = GM.key_Data.primalsKilled.ToString();
        statTexts[4].GetComponent<TextMeshProUGUI>().text = GM.key_Data.primalsLost.ToString();
        statTexts[5].GetComponent<TextMeshProUGUI>().text = GM.key_Data.cash.ToString();
        // The statTexts[6] object is shown only with some overcharge, while statTexts[7] gets the
        // number either way.
        if (GM.key_Data.totalOvercharge > 0)
        {
            statTexts[6].SetActive(true);
        }
        else
        {
            statTexts[6].SetActive(false);
        }
        statTexts[7].GetComponent<TextMeshProUGUI>().text = GM.key_Data.totalOvercharge.ToString();

        if (GM.key_Data.totalOvercharge > GM.key_Data.highestOverchargeEver)
        {
            GM.key_Data.highestOverchargeEver = GM.key_Data.totalOvercharge;
        }

        // Persists everything above before the crossing-out animation begins.
        OptionsManager.instance.SerializeJson_Save(false);

        StartCoroutine(CrossOffBosses());
    }

    /// <summary>
    /// Waits 1.8 s, then every 0.7 s grays one portrait through order, shows its cross and plays a
    /// sound, walking the same n..m range and counter order as Start.
    /// </summary>
    IEnumerator CrossOffBosses()
    {
        yield return new WaitForSeconds(1.8f);
        counter = 0;
        for (int i = n; i < m; i++)
        {
            bossImgs[i].GetComponent<UnityEngine.UI.Image>().sprite = bossSprsGray[order[counter]];
            bossCrosses[i].SetActive(true);
            AudioManager.instance.PlaySound("pierce");
            counter++;
            yield return new WaitForSeconds(.7f);
        }
    }

    /// <summary>
    /// Prologue runs go straight to the ending, runId 6 defers to the hero check, and every other
    /// run returns to Base; canEscape is set before any scene load.
    /// </summary>
    public void StartNewRun()
    {
        AudioManager.instance.PlaySound("bell");
        GM.canEscape = true;

        if (GM.prologue)
        {
            GoToEnding();
        }
        else if (runId == 6)
        {
            CheckHeroEnding();
        }
		else
        {
            DontGoToEnding();
        }
    }

    /// <summary>
    /// Looks for the threshold matching heroChosen's personal-ending-seen criterium (hero indices
    /// 0-4). If it is unreached, the ending plays and the threshold is then marked reached, so a
    /// later win with the same hero returns to Base.
    /// </summary>
    private void CheckHeroEnding()
    {
        foreach (storyTreshold t in GM.key_Data.storyThresholds)
        {
            if (
                (GM.key_Data.heroChosen == 0 && t.c == criterium.personalEndingSeenJacob) ||
                (GM.key_Data.heroChosen == 1 && t.c == criterium.personalEndingSeenAn) ||
                (GM.key_Data.heroChosen == 2 && t.c == criterium.personalEndingSeenBlake) ||
                (GM.key_Data.heroChosen == 3 && t.c == criterium.personalEndingSeenIniko) ||
                (GM.key_Data.heroChosen == 4 && t.c == criterium.personalEndingSeenSabine))
            {
                if (!t.reached)
                {
                    GoToEnding();
                    t.reached = true;
                }
                else
                {
                    DontGoToEnding();
                }
            }
        }

    }

    /// <summary>
    /// Clears reached on the threshold matching heroChosen's personal-ending-not-seen criterium.
    /// </summary>
    private void DoingEnding()
    {
        foreach (storyTreshold t in GM.key_Data.storyThresholds)
        {
            if (
            (GM.key_Data.heroChosen == 0 && t.c == criterium.personalEndingNotSeenJacob) ||
            (GM.key_Data.heroChosen == 1 && t.c == criterium.personalEndingNotSeenAn) ||
            (GM.key_Data.heroChosen == 2 && t.c == criterium.personalEndingNotSeenBlake) ||
            (GM.key_Data.heroChosen == 3 && t.c == criterium.personalEndingNotSeenIniko) ||
            (GM.key_Data.heroChosen == 4 && t.c == criterium.personalEndingNotSeenSabine))
            {
                t.reached = false;
            }
        }

        
    }

    private void GoToEnding()
    {


        // Runs before the save below so the cleared threshold is written with it.
        DoingEnding();
        GM.key_Data.initNewStory = true;
        AudioManager.instance.PlaySound("button_sound");
        OptionsManager.instance.SerializeJson_Save(false);
        AudioManager.instance.PlayMusic(MusicType.ending);
        SceneManager.LoadScene("Ending");

    }

    /// <summary>
    /// Same save steps as GoToEnding without touching thresholds; switches to hub music and loads
    /// Base.
    /// </summary>
    private void DontGoToEnding()
    {
        GM.key_Data.initNewStory = true;
        AudioManager.instance.PlaySound("button_sound");
        OptionsManager.instance.SerializeJson_Save(false);
        AudioManager.instance.PlayMusic(MusicType.hub);
        SceneManager.LoadScene("Base");
    }
}
