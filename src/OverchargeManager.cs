/*
 * Drives a panel where the player raises or lowers a level for each overcharge challenge, storing
 * levels in GM.key_Data.overload and their summed cost in GM.key_Data.totalOvercharge.
 * UpdateOvercharge redraws every row from that saved data, while AddToChallenge and
 * SubtractFromChallenge change one row's level and the total, then update only that row's widgets.
 * Each of those paths ends in UpdateGauge, which maps the total to one of seven gauge sprites and
 * plays a sound only when the band rises. The overcharges array and the overload array are matched
 * by index.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

internal class OverchargeManager : MonoBehaviour
{
    public OverchargeChallenge[] overcharges;
    /// <summary>
    /// Only indices 0 and 1 are read; each row swaps them between its amount field and its effect
    /// field as it leaves level 0 or reaches max.
    /// </summary>
    public Color32[] colors;
    public Image gauge;
    public TextMeshProUGUI gaugeValue;
    public Sprite[] gaugeLevels;

    /// <summary>
    /// gaugelevel remembers the last gauge band so UpdateGauge can play a sound only on a rise;
    /// starting it at 6, the top band, keeps the first refresh from Start silent.
    /// </summary>
    int counter = 0, gaugelevel = 6;

    public RectTransform tooltip;
    public TextMeshProUGUI tooltipText1;
    public TextMeshProUGUI tooltipText2;

    void Start()
    {
        tooltip.gameObject.SetActive(false);

        UpdateOvercharge();
    }

    void UpdateOvercharge()
    {
        // counter walks overload in step with the foreach, so each row stays paired with its saved
        // level.
        counter = 0;

        foreach (OverchargeChallenge overcharge in overcharges)
        {
            overcharge.nameField.text = LocalizationHelper.GetLocalizedString("Overcharge_Table", overcharge.nameNew);

            // Three cases: level 0 disables minus, max shows MAX and disables plus, and any level
            // in between leaves both button states as they are. effectsNew is indexed by the
            // level, so it needs max + 1 entries.
            if (GM.key_Data.overload[counter] == 0)
            {
                overcharge.gem.SetActive(true);
                overcharge.amountField.text = overcharge.overchargeAmount.ToString();
                overcharge.amountField.color = colors[1];
                overcharge.buttonMinus.interactable = false;
                overcharge.buttonPlus.interactable = true;
                overcharge.effectField.color = colors[0];
                overcharge.effectField.text = LocalizationHelper.GetLocalizedString("Overcharge_Table", overcharge.effectsNew[GM.key_Data.overload[counter]]);
            }
            else if (GM.key_Data.overload[counter] == overcharge.max)
            {
                overcharge.gem.SetActive(false);
                overcharge.amountField.text = "MAX";
                overcharge.amountField.color = colors[0];
                overcharge.buttonPlus.interactable = false;
                overcharge.effectField.color = colors[1];
                overcharge.effectField.text = LocalizationHelper.GetLocalizedString("Overcharge_Table", overcharge.effectsNew[GM.key_Data.overload[counter]]);
            }
            else
            {
                overcharge.gem.SetActive(true);
                overcharge.amountField.text = overcharge.overchargeAmount.ToString();
                overcharge.amountField.color = colors[1];
                overcharge.effectField.color = colors[1];
                overcharge.effectField.text = LocalizationHelper.GetLocalizedString("Overcharge_Table", overcharge.effectsNew[GM.key_Data.overload[counter]]);
            }

            counter++;
        }

        UpdateGauge();
    }

    public void AddToChallenge(int which)
    {
        AudioManager.instance.PlaySound("button_sound");

        overcharges[which].buttonMinus.interactable = true;

        if (GM.key_Data.overload[which] < overcharges[which].max)
        {
            GM.key_Data.overload[which]++;
            // The total changes by this challenge's fixed overchargeAmount per level; for example,
            // amount 3 raised from level 1 to 2 adds 3, and a later subtract removes the same 3,
            // so the total stays the sum of level × amount over all rows as long as it started
            // that way.
            GM.key_Data.totalOvercharge += overcharges[which].overchargeAmount;
            overcharges[which].effectField.text = LocalizationHelper.GetLocalizedString("Overcharge_Table", overcharges[which].effectsNew[GM.key_Data.overload[which]]);

            if (GM.key_Data.overload[which] == overcharges[which].max)
            {
                overcharges[which].gem.SetActive(false);
                overcharges[which].amountField.text = "MAX";
                overcharges[which].amountField.color = colors[0];
                overcharges[which].buttonPlus.interactable = false;
            }

            UpdateGauge();
        }
        // Effect text takes colors[1] only while the level is above 0 and falls back to colors[0]
        // at level 0.
        if (GM.key_Data.overload[which] > 0)
        {
            overcharges[which].effectField.color = colors[1];
        }
        else
        {
            overcharges[which].effectField.color = colors[0];
        }
    }

    public void SubtractFromChallenge(int which)
    {
        AudioManager.instance.PlaySound("button_sound");

        overcharges[which].buttonPlus.interactable = true;
        // Level 0 is the floor; a press there only re-enables plus and recolors the effect text.
        if (GM.key_Data.overload[which] > 0)
        {
            GM.key_Data.overload[which]--;
            GM.key_Data.totalOvercharge -= overcharges[which].overchargeAmount;
            overcharges[which].effectField.text = LocalizationHelper.GetLocalizedString("Overcharge_Table", overcharges[which].effectsNew[GM.key_Data.overload[which]]);

            // A decrement always lands below max, so the gem and cost text come back whenever the
            // row leaves MAX.
            if (GM.key_Data.overload[which] < overcharges[which].max)
            {
                overcharges[which].gem.SetActive(true);
                overcharges[which].amountField.text = overcharges[which].overchargeAmount.ToString();
                overcharges[which].amountField.color = colors[1];
            }
            if (GM.key_Data.overload[which] == 0)
            {
                overcharges[which].buttonMinus.interactable = false;
            }

            UpdateGauge();
        }
        if (GM.key_Data.overload[which] > 0)
        {
            overcharges[which].effectField.color = colors[1];
        }
        else
        {
            overcharges[which].effectField.color = colors[0];
        }
    }

    public void UpdateGauge()
    {
        gaugeValue.text = GM.key_Data.totalOvercharge.ToString();

        // Bands of five: 0 gives sprite 0, 1–4 gives 1, 5–9 gives 2, 10–14 gives 3, 15–19 gives 4,
        // 20–24 gives 5, and 25 or more gives 6, so gaugeLevels needs seven sprites. For example,
        // going from 4 to 6 moves band 1 to 2 and plays token_fire, while going from 6 back to 4
        // only swaps the sprite.
        if (GM.key_Data.totalOvercharge == 0)
        {
            gauge.sprite = gaugeLevels[0];
            gaugelevel = 0;
        }
        else if (GM.key_Data.totalOvercharge < 5)
        {
            gauge.sprite = gaugeLevels[1];
            if (gaugelevel < 1)
            {
                AudioManager.instance.PlaySound("token_fire");
            }
            gaugelevel = 1;
        }
        else if (GM.key_Data.totalOvercharge >= 5 && GM.key_Data.totalOvercharge < 10)
        {
            gauge.sprite = gaugeLevels[2];
            if (gaugelevel < 2)
            {
                AudioManager.instance.PlaySound("token_fire");
            }
            gaugelevel = 2;
        }
        else if (GM.key_Data.totalOvercharge >= 10 && GM.key_Data.totalOvercharge < 15)
        {
            gauge.sprite = gaugeLevels[3];
            if (gaugelevel < 3)
            {
                AudioManager.instance.PlaySound("token_fire");
            }
            gaugelevel = 3;
        }
        else if (GM.key_Data.totalOvercharge >= 15 && GM.key_Data.totalOvercharge < 20)
        {
            gauge.sprite = gaugeLevels[4];
            if (gaugelevel < 4)
            {
                AudioManager.instance.PlaySound("token_fire");
            }
            gaugelevel = 4;
        }
        else if (GM.key_Data.totalOvercharge >= 20 && GM.key_Data.totalOvercharge < 25)
        {
            gauge.sprite = gaugeLevels[5];
            if (gaugelevel < 5)
            {
                AudioManager.instance.PlaySound("token_fire");
            }
            gaugelevel = 5;
        }
        else
        {
            gauge.sprite = gaugeLevels[6];
            if (gaugelevel < 6)
            {
                AudioManager.instance.PlaySound("token_fire");
            }
            gaugelevel = 6;
        }
    }

    public void ResetOvercharge()
    {
        // A fresh array zeroes every level and sets its length to 13, which has to cover every row
        // in overcharges.
        GM.key_Data.overload = new int[13];

        GM.key_Data.totalOvercharge = 0;

        // The redraw also drops the gauge to band 0 without a token_fire sound.
        UpdateOvercharge();

        AudioManager.instance.PlaySound("button_sound");
        AudioManager.instance.PlaySound("reset");
    }

    public void ShowTooltip(int which)
    {
        tooltip.gameObject.SetActive(true);
        // The tooltip is placed 48 units right of and 36 units below the row's overchargeParent
        // position.
        tooltip.transform.position = new Vector2(overcharges[which].overchargeParent.position.x + 48, overcharges[which].overchargeParent.position.y - 36);

        tooltipText1.text = LocalizationHelper.GetLocalizedString("Overcharge_Table", overcharges[which].nameNew);
        tooltipText2.text = LocalizationHelper.GetLocalizedString("Overcharge_Table", overcharges[which].tooltipNew);
    }

    public void HideTooltip()
    {
        tooltip.gameObject.SetActive(false);
    }
}
