/*
 * Shows a panel of up to four boons from GM.key_Data.buffs, each slot with an icon, a tier border
 * and up to three stars. While the right mouse button is held over a slot, it shows that boon's
 * details. ShowcaseBoonsStart refreshes the slots, opens the panel and marks it open after half a
 * second. ChangeHover records the hovered slot, which the input handler reads. While
 * GM.choosingReward is set, the handler neither shows nor hides details, and CloseEventPanel
 * leaves them shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.InputSystem;

public class BoonsStart : MonoBehaviour
{
    public GameObject eventPanelMainObj, eventPanelSecondObj, eventPanel, primalInfoCanvas;

    public BuffsSO buffsSO;
    public GameObject[] buffIconsGo, buffBordersGo, buffStarsGo;
    public Sprite[] buffIconsSpr, buffStarsSpr, buffBordersSpr;
    /// <summary>
    /// Parallel to buffIconsSpr: the index of a boon here selects its icon sprite.
    /// </summary>
    public buff[] buffIcons;
    
    // What boons the player has
    private buff[] buffsInEquipment;
    /// <summary>
    /// -1 means no slot is hovered; boon slots use ids from 8 upward.
    /// </summary>
    [HideInInspector]
    public int hoveringOn = -1;
    private int counter1 = 0, counter2 = 0;

    public bool iAmOpen;


    /// <summary>
    /// Subscribed on enable and removed on disable, so the handler does not run while this panel is
    /// disabled.
    /// </summary>
    void OnEnable()
    {
        InputManager.RMBPressedAction.started += On_TogglePrimalInfo;
        InputManager.RMBPressedAction.canceled += On_TogglePrimalInfo;
    }

    void OnDisable()
    {
        InputManager.RMBPressedAction.started -= On_TogglePrimalInfo;
        InputManager.RMBPressedAction.canceled -= On_TogglePrimalInfo;
    }
    /// <summary>
    /// One handler serves both press and release. A press shows details only when the panel is open
    /// and a slot is hovered, and a release hides them.
    /// </summary>
    private void On_TogglePrimalInfo(
        InputAction.CallbackContext context)
    {
        if (context.canceled)
        {
            if (iAmOpen&&!GM.choosingReward)
            {
                StopShowingPrimalInfo();
            }
        }
        else if (context.started)
        {
            if (!iAmOpen||GM.choosingReward||hoveringOn == -1)
            {
                return;
            }
            ShowPrimalInfo(hoveringOn);
        }
    }

    public void ShowcaseBoonsStart()
    {
        StartCoroutine(Showcase());
    }

    IEnumerator Showcase()
    {
        UpdateBuffs();
        
        eventPanelMainObj.SetActive(true);
        eventPanelSecondObj.GetComponent<DissolveThisObject>().DissolveObject();

        yield return new WaitForSeconds(0.5f);
        eventPanel.SetActive(true);

        // Set only after the delay, so right clicks during the opening do nothing.
        iAmOpen = true;
    }

    public void CloseEventPanel()
    {
        iAmOpen = false;
        eventPanelMainObj.SetActive(false);
        AudioManager.instance.PlaySound("button_sound");
        if(!GM.choosingReward)
        { StopShowingPrimalInfo(); }
    }
    
    public void UpdateBuffs()
    {
        foreach (var item in buffIconsGo)
        {
            item.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        }
        foreach (var item in buffBordersGo)
        {
            item.GetComponent<Image>().sprite = buffBordersSpr[0];
        }
        foreach (var item in buffStarsGo)
        {
            item.GetComponent<Image>().sprite = buffStarsSpr[0];
        }
        
        // Every slot starts empty, so slots beyond the boon count show no details, and all of them
        // when buffs is null.
        buffsInEquipment = new buff[4];
        counter1 = 0;
        for (int i = 0; i < 4; i++)
        {
            buffsInEquipment[i] = buff.empty;
        }
        if(GM.key_Data.buffs != null)
        {
            counter1 = 0;
            foreach (var item in GM.key_Data.buffs)
            {
                ChangeBuffIcon(counter1, item);
                buffsInEquipment[counter1] = item;
                counter1++;
                // Stops after the fourth boon; further entries are ignored.
                if (counter1 > 3) return;
            }
        }
        else
        {
            Debug.Log("buffs is empty!");
        }
    }
    
    /// <summary>
    /// Finds the boon's index in buffIcons for its sprite, then marks its tier: tier 0 sets one
    /// star and border 0, tier 1 two stars and border 1, tier 2 three stars and border 2. Each slot
    /// owns three consecutive stars, so slot 2 uses stars 6 to 8. A boon missing from buffIcons
    /// keeps the transparent icon set by UpdateBuffs.
    /// </summary>
    private void ChangeBuffIcon(int which, buff buffName)
    {
        counter2 = 0;
        foreach (var item in buffIcons)
        {
            if (item == buffName)
            {
                buffIconsGo[which].GetComponent<Image>().sprite = buffIconsSpr[counter2];
                buffIconsGo[which].GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
                foreach (var item2 in buffsSO.tiers[0].buffsInTier)
                {
                    if (item2.buff == buffName)
                    {
                        buffStarsGo[which*3].GetComponent<Image>().sprite = buffStarsSpr[1];
                        buffBordersGo[which].GetComponent<Image>().sprite = buffBordersSpr[0];
                    }
                }
                foreach (var item2 in buffsSO.tiers[1].buffsInTier)
                {
                    if (item2.buff == buffName)
                    {
                        buffStarsGo[which*3].GetComponent<Image>().sprite = buffStarsSpr[2];
                        buffStarsGo[which*3+1].GetComponent<Image>().sprite = buffStarsSpr[2];
                        buffBordersGo[which].GetComponent<Image>().sprite = buffBordersSpr[1];
                    }
                }
                foreach (var item2 in buffsSO.tiers[2].buffsInTier)
                {
                    if (item2.buff == buffName)
                    {
                        buffStarsGo[which*3].GetComponent<Image>().sprite = buffStarsSpr[3];
                        buffStarsGo[which*3+1].GetComponent<Image>().sprite = buffStarsSpr[3];
                        buffStarsGo[which*3+2].GetComponent<Image>().sprite = buffStarsSpr[3];
                        buffBordersGo[which].GetComponent<Image>().sprite = buffBordersSpr[2];
                    }
                }
            }

            counter2++;
        }
    }

    public void ChangeHover(int toWhat)
    {
        hoveringOn = toWhat;
    }
    
    public void ShowPrimalInfo(int id)
    {
        // Ids 7 and below are not boon slots; id 9 maps to buffsInEquipment[1].
        if(id <= 7)
            return;
        
        // Shows the characteristics of the boon under the hovered slot
        if (buffsInEquipment[id-8] != buff.empty)
        {
            primalInfoCanvas.SetActive(true);
            primalInfoCanvas.GetComponent<PrimalInfo>().ShowBuffInfo(buffsInEquipment[id-8]);
        }
    }
    public void StopShowingPrimalInfo()
    {
        primalInfoCanvas.GetComponent<PrimalInfo>().HideInfo();
        primalInfoCanvas.SetActive(false);
    }
}
