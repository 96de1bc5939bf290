/*
 * Counts down the shared match timer in GM.key_Data.timer while it is team 0's turn and play is
 * not blocked, shows it as hh:mm:ss, and colors it by time left. When the timer reaches zero it is
 * clamped to 0 and EndMatch(1, false) is called on the LevelManager.
 */
using UnityEngine;
using TMPro;

public class Timer : MonoBehaviour
{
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

    /// <summary>
    /// colors needs four entries. colors[0] applies from one minute up, colors[1] from 31 to 59
    /// seconds, colors[2] at 30 seconds or less, and colors[3] while the countdown is paused,
    /// during which the text is not recalculated.
    /// </summary>
    void Update()
    {
        if (!GM.primalsBeingPlaced && GM.genComplete && !GM.cannotAlterACtion && levelManager.primalsOnBoardList[levelManager.listPointer].team == 0 && !levelManager.matchEnding && !OptionsManager.instance.optionsPanel.activeSelf)
        {
            
            GM.key_Data.timer -= Time.deltaTime;

            if (GM.key_Data.timer <= 0f)
            {
                GM.key_Data.timer = 0f;
                levelManager.EndMatch(1, false);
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
                    // The clock sound plays each time the whole-second value drops in the last 30
                    // seconds, starting with the drop from 31 to 30.
                    if (seconds < lastSecond)
                    {
                        AudioManager.instance.PlaySound("clock");
                    }
                    
                }
            }
            // Stored only while counting, so after a pause the first counted second is compared
            // against the value from before the pause.
            lastSecond = seconds;
        }
        else
        {
            timerText.color = colors[3];
        }
    }

    /// <summary>
    /// Minutes are the minutes within the hour; 3725 seconds shows "01:02:05".
    /// </summary>
    void CalculateTime()
    {
        // Hours above 9 are not padded, so 36000 seconds shows "10:00:00".
        hours = (int)(GM.key_Data.timer / 3600f);
        if (hours < 10)
        {
            hoursStr = "0" + hours.ToString();
        }
        else
        {
            hoursStr = hours.ToString();
        }

        minutes = (int)(GM.key_Data.timer / 60f) % 60;
        if (minutes < 10)
        {
            minutesStr = "0" + minutes.ToString();
        }
        else
        {
            minutesStr = minutes.ToString();
        }

        seconds = (int)(GM.key_Data.timer % 60f);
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
