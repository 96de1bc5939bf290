/*
 * Runs a per-team countdown: each instance's team field picks both whose turn it counts during and
 * which GM.pvp_playersTime slot it drains. It formats that time as hh:mm:ss and colors it by time
 * left. When the slot reaches zero, it records an achievement, clamps the time to 0 and ends the
 * match through the LevelManager.
 */
using UnityEngine;
using TMPro;

public class TimerPvp : MonoBehaviour
{
    /// <summary>
    /// Selects the pvp_playersTime slot and the board team whose turn runs this clock.
    /// </summary>
    public int team;
    public LevelManager levelManager;
    public TextMeshProUGUI timerText;

    public Color32[] colors;

    private int hours;
    private int minutes;
    private int seconds;
    private int lastSecond;

    private string hoursStr;
    private string minutesStr;
    private string secondsStr;

    void Start()
    {
        CalculateTime();
    }

    void Update()
    {
        // Counting happens only on this team's turn, with placement over, generation complete, the
        // action not locked, the match not ending and the options panel closed. Otherwise the text
        // turns colors[3] and keeps its last value.
        if (!GM.primalsBeingPlaced && GM.genComplete && !GM.cannotAlterACtion && levelManager.primalsOnBoardList[levelManager.listPointer].team == team && !levelManager.matchEnding && !OptionsManager.instance.optionsPanel.activeSelf)
        {

            GM.pvp_playersTime[team] -= Time.deltaTime;

            if (GM.pvp_playersTime[team] <= 0f)
            {
                OptionsManager.instance.AddAchievement(EAchievements.EndaSkirmishMatchduetoTimeRunningOut);
                GM.pvp_playersTime[team] = 0f;
                // EndMatch gets the opposing index: 1 when team 0 runs out, and 0 for any other
                // team value.
                if(team == 0)
                {
                    levelManager.EndMatch(1, false);
                }
                else
                {
                    levelManager.EndMatch(0, false);
                }
                
            }

            CalculateTime();
            if (minutes >= 1)
            {
                timerText.color = colors[0];
            }
            else
            {
                if (minutes < 1 && seconds > 30)
                {
                    timerText.color = colors[1];
                }
                else
                {
                    timerText.color = colors[2];
                    // In the last 30 seconds, the clock sound plays on each drop of the
                    // whole-second value. lastSecond is updated only while counting.
                    if(seconds < lastSecond)
                    {
                        AudioManager.instance.PlaySound("clock");
                    }
                    
                }
            }
            lastSecond = seconds;
        }
        else
        {
            timerText.color = colors[3];
        }
    }

    /// <summary>
    /// Minutes are the minutes within the hour, so 3725 seconds shows "01:02:05".
    /// </summary>
    void CalculateTime()
    {
        // Fractions are truncated throughout, so 59.9 seconds shows "00:00:59" and 3725 seconds
        // shows "01:02:05".
        hours = (int)(GM.pvp_playersTime[team] / 3600f);
        if (hours < 10)
        {
            hoursStr = "0" + hours.ToString();
        }
        else
        {
            hoursStr = hours.ToString();
        }

        minutes = (int)(GM.pvp_playersTime[team] / 60f) % 60;
        if (minutes < 10)
        {
            minutesStr = "0" + minutes.ToString();
        }
        else
        {
            minutesStr = minutes.ToString();
        }

        seconds = (int)(GM.pvp_playersTime[team] % 60f);
        if (seconds < 10)
        {
            secondsStr = "0" + seconds.ToString();
        }
        else
        {
            secondsStr = seconds.ToString();
        }

        timerText.text = hoursStr + ":" + minutesStr + ":" + secondsStr;
    }
}
