/*
 * Drives a health or shield bar for a unit. SetMaxHealth sets the range and picks a team colour
 * and font, and must run before SetHealth, which updates the value and label but reuses the stored
 * colour. Teams 0 and 1 read the parent's MovePrimal component, and team 2 reads its Blockade. The
 * label shows a combined total: a health bar adds shields to its value, and a shield bar adds
 * currenthp.
 */
using UnityEngine;
using UnityEngine.UI;

public class HpBar : MonoBehaviour
{
    public bool isShield;
    public Slider slider;
    public Image fill;
    public Color c0;
    public Color c1;
    public Color c2;
    public Color c3;
    public Color c4;
    public Color c5;
    /// <summary>
    /// Colour chosen in SetMaxHealth, c0 to c2 by team for health bars and c3 to c5 for shield
    /// bars; SetHealth repaints the fill with it.
    /// </summary>
    Color c;
    public TMPro.TMP_FontAsset font0;
    public TMPro.TMP_FontAsset font1;
    public TMPro.TMP_FontAsset font2;
    public GameObject textHolder;

    public int team = 2;
    public GameObject primalParent;

    public void SetMaxHealth(float health)
    {
        slider.maxValue = health;

        if (isShield)
        {
            // A shield bar starts empty whatever the maximum, and its label is left unchanged
            // until SetHealth runs.
            slider.value = 0;
        }

        if(!isShield)
        {
            slider.value = health;

            if(team == 0)
            {
                // With health 80 and 20 shields the label reads 100.
                textHolder.GetComponent<TMPro.TextMeshProUGUI>().text = (health + primalParent.GetComponent<MovePrimal>().shields).ToString();
                textHolder.GetComponent<TMPro.TextMeshProUGUI>().font = font0;
                c = c0;
            }
            if (team == 1)
            {
                textHolder.GetComponent<TMPro.TextMeshProUGUI>().text = (health + primalParent.GetComponent<MovePrimal>().shields).ToString();
                textHolder.GetComponent<TMPro.TextMeshProUGUI>().font = font1;
                c = c1;
            }
            if (team == 2)
            {
                textHolder.GetComponent<TMPro.TextMeshProUGUI>().text = (health + primalParent.GetComponent<Blockade>().shields).ToString();
                textHolder.GetComponent<TMPro.TextMeshProUGUI>().font = font2;
                c = c2;
            }

            fill.color = c;
        }
        else
        {
            if (team == 0)
            {
                c = c3;
            }
            if (team == 1)
            {
                c = c4;
            }
            if (team == 2)
            {
                c = c5;
            }
            fill.color = c;
        }
    }
    public void SetHealth(float health)
    {
        slider.value = health;

        if(!isShield)
        {
            // Negative health prints "0" instead of adding shields: with -5 health and 20 shields
            // the label shows 0, not 15.
            if (health < 0)
            {
                textHolder.GetComponent<TMPro.TextMeshProUGUI>().text = "0";
            }
            else
            {
                // Team values other than 0, 1 and 2 leave the label text as it was.
                if(team < 2)
                {
                    textHolder.GetComponent<TMPro.TextMeshProUGUI>().text = (health + primalParent.GetComponent<MovePrimal>().shields).ToString();
                }
                if(team == 2)
                {
                    textHolder.GetComponent<TMPro.TextMeshProUGUI>().text = (health + primalParent.GetComponent<Blockade>().shields).ToString();
                }
            }

            fill.color = c;
        }
        else
        {
            if (team < 2)
            {
                textHolder.GetComponent<TMPro.TextMeshProUGUI>().text = (health + primalParent.GetComponent<MovePrimal>().currenthp).ToString();
            }
            if (team == 2)
            {
                textHolder.GetComponent<TMPro.TextMeshProUGUI>().text = (health + primalParent.GetComponent<Blockade>().currenthp).ToString();
            }
        }
    }
}
