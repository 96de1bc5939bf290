/*
 * Runs the reward and merchant screens and the ability tooltip for primals. ShowPrimalChoice,
 * ShowBuffChoice and the ShowMerchantChoice coroutine fill three slots, held in
 * primalsTochooseFrom, buffsTochooseFrom, tradeMark and pricesInShop. HighlightPrimalChoice, the
 * right-mouse handler and ChoosePrimal then read those arrays by slot index, so a Show call must
 * come first. Rerolls use up a free reroll or spend cash, then ask FlightManager for fresh picks.
 * ShowInfo turns a primal's four abilities into text and mana crystals, applying BuffsManager
 * modifiers for the player's side. Purchases, recruits and boons write into GM.key_Data and end
 * with a save.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.InputSystem;

/// <summary>
/// Most private fields below are scratch state shared between methods. counter is a loop index
/// reused by several methods, and diff, diffMax, diffRange and manaAbsolute are overwritten for
/// each ability inside ShowInfo. Each shown method resets these fields before it reads them.
/// </summary>
public class PrimalInfo : MonoBehaviour
{
    [SerializeField]
    private StatKeeperSO stats;
    public BuffsManager buffsManager;
    public GameObject equipment;
    /// <summary>
    /// Each panel is matched by pip.name against a primal code name. A matching panel is activated
    /// and, in the three-slot layouts, shifted sideways by distance.
    /// </summary>
    public primalInfoPanel[] primalInfoPanels;
    public GameObject[] buffInfoPanels;
    /// <summary>
    /// Runs parallel to buffInfoPanels: entry i is the buff that panel i shows. The loops index it
    /// with the panel counter, so it must be at least as long as buffInfoPanels.
    /// </summary>
    public buff[] buffsInOrder;
    public PrimalsSO primalsData;
    public GameObject[] infoTitle;
    public GameObject[] infoText;
    public GameObject[] infoIcon;
    /// <summary>
    /// Holds blocks of five crystals per ability. ShowInfo uses indices 0-4 for the first ability,
    /// 5-9 for the second, 10-14 for the third and 15-19 for the fourth.
    /// </summary>
    public GameObject[] manaCrystals;
    public GameObject[] netManaObjects;
    public GameObject[] borderObjects;
    /// <summary>
    /// Per-slot interactable borders. They are enabled whenever a choice opens and disabled for a
    /// single slot once that slot is bought in a trade.
    /// </summary>
    public GameObject[] borderIntractObjects;
    public GameObject[] soldOutObjects;
    public GameObject[] priceObjects;
    public GameObject[] priceBackdropObjects;
    /// <summary>
    /// Entries 0 and 1 are shown when overload slot 10 is above 0 and above 1. These are the first
    /// and third slots, which HighlightPrimalChoice and ChoosePrimal ignore outside trades at the
    /// same thresholds.
    /// </summary>
    public GameObject[] priceBackdropObjectsD;
    public GameObject finishTradingButton;
    public GameObject[] hpText;
    /// <summary>
    /// One handler per ability, indexed 0 to 3 in ShowInfo.
    /// </summary>
    public OrderbarTokenHandler[] tokenHandlers;
    public GameObject[] currencies;
    [SerializeField]
    private Sprite[] merchantSpr;
    public GameObject merchantObj;
    public GameObject additionalInfo;
    public GameObject choosePrimalsText;
    public GameObject chooseBuffsText;
    [SerializeField]
    private BuffsSO buffsSO;
    /// <summary>
    /// Panels are returned to this origin after use because the choice methods shift panels
    /// relative to their current position. Without the reset the left and right offsets would build
    /// up from one showing to the next.
    /// </summary>
    private Vector3 basePosition = new Vector3(0, 0, 0);
    /// <summary>
    /// World-space horizontal offset. The first slot's panel moves left by it, the third slot's
    /// panel moves right, and the middle slot's panel stays in place.
    /// </summary>
    public int distance;
    private int manaAbsolute;
    private string manaColor;
    private int counter;
    private int counter1;
    private string[] primalsTochooseFrom;
    private buff[] buffsTochooseFrom;
    /// <summary>
    /// Per-slot merchant flag: true means the slot sells a buff and false means it sells a primal.
    /// Its length of three also bounds hoveringOn in the right-mouse handler.
    /// </summary>
    private bool[] tradeMark = new bool[3];
    private FlightManager fManager;
    public GameObject fManagerObj;
    /// <summary>
    /// Merchant prices per slot. ShowMerchantChoice fills them, and HighlightPrimalChoice,
    /// ChoosePrimal and UpdatePrices read them during a trade.
    /// </summary>
    private int[] pricesInShop;
    private float diff;
    private float diffMax;
    private float diffRange;
    /// <summary>
    /// Either 1 or 0. It multiplies buffsManager.hybridPowerBonus, so that bonus reaches only the
    /// primals in ShowInfo's name list.
    /// </summary>
    private float hybridChecker;
    /// <summary>
    /// Extra damage fraction gathered from boss-defeat flags. ShowInfo adds it to the player-side
    /// damage multiplier.
    /// </summary>
    private float damageDiffBosses;
    /// <summary>
    /// Either -1 or 0. It is added to the second ability's mana value, and manaDiff2Bosses is added
    /// to the fourth ability's value in the same way.
    /// </summary>
    private int manaDiff1Bosses;
    private int manaDiff2Bosses;
    public GameObject rerollButton;
    public GameObject rerollButtonD;
    public TextMeshProUGUI numberOfRerollsText;
    public TextMeshProUGUI numberOfRerollsText2;
    public TextMeshProUGUI cashText;
    /// <summary>
    /// Free rerolls left. While it is above 0 a reroll costs no cash; once it reaches 0 each reroll
    /// costs rerollPrice.
    /// </summary>
    private int numberOfRerolls;
    /// <summary>
    /// Zero-based slot under the cursor, or -1 after HideHighlights. The right-mouse handler
    /// rejects any value outside 0-2.
    /// </summary>
    private int hoveringOn;
    /// <summary>
    /// Reset to rerollPriceBase when a choice opens with reroll setup, then doubled after each paid
    /// reroll.
    /// </summary>
    private int rerollPrice;
    public int rerollPriceBase;
    public GameObject rerollCashImg;
    /// <summary>
    /// Price factor that ShowMerchantChoice chooses from overload slot 8.
    /// </summary>
    private float overlchargePriceMultiplier;
    //Keywords here
    public string[] keywords;
    private string title;
    private string description;
    /// <summary>
    /// One handler is attached to both started and canceled and tells them apart through the
    /// context. OnDisable removes both, so the static action stops calling this component while it
    /// is disabled.
    /// </summary>
    private void OnEnable()
    {
        InputManager.RMBPressedAction.started += On_ToggleAdditionalInfo;
        InputManager.RMBPressedAction.canceled += On_ToggleAdditionalInfo;
    }

    private void OnDisable()
    {
        InputManager.RMBPressedAction.started -= On_ToggleAdditionalInfo;
        InputManager.RMBPressedAction.canceled -= On_ToggleAdditionalInfo;
    }

    /// <summary>
    /// fManager is looked up only on the fly scene and stays null elsewhere. The reroll,
    /// ChoosePrimal and FinishTrading paths that call it therefore assume the fly scene.
    /// </summary>
    private void Start()
    {
        if (GM.playingOnScene == sceneOn.fly)
        {
            fManager = fManagerObj.GetComponent<FlightManager>();
        }
    }

    /// <summary>
    /// Holding the right mouse button during a fly-scene reward shows the detailed ability tooltip
    /// for the hovered primal slot. Releasing the button hides the tooltip.
    /// </summary>
    void On_ToggleAdditionalInfo(InputAction.CallbackContext context)
    {
        // On release the tooltip is hidden and its x goes back to 0 while its y is kept.
        if (context.canceled)
        {
            if (GM.choosingReward && GM.playingOnScene == sceneOn.fly)
            {
                additionalInfo.SetActive(false);
                additionalInfo.transform.position = new Vector2(0, additionalInfo.transform.position.y);
            }

            return;
        }

        if (context.started)
        {
            // A press while the equipment screen is open during a reward opens nothing.
            if (equipment.GetComponent<EquipmentManager>().equipmentOpen && GM.choosingReward)
            {
                return;
            }

            if (GM.choosingReward && GM.playingOnScene == sceneOn.fly)
            {
                // hoveringOn is -1 after HideHighlights, so this bound check also stops a press
                // when no slot is hovered.
                if (hoveringOn >= tradeMark.Length || hoveringOn < 0)
                {
                    return;
                }

                // Only primal slots get the tooltip. In a trade these are the slots whose
                // tradeMark is false, and every recruit slot qualifies. Because && binds tighter
                // than ||, the recruit case skips the tradeMark check.
                if (GM.key_Data.lastEncounter == mapEncounter.trade && !tradeMark[hoveringOn] || GM.key_Data.lastEncounter == mapEncounter.recruit)
                {
                    ShowInfo(primalsTochooseFrom[hoveringOn], false, false);
                    // Places the tooltip over the hovered slot. x = -177 + hoveringOn * 177, which
                    // gives -177, 0 and 177 for slots 0, 1 and 2.
                    additionalInfo.transform.position = new Vector2(-177 + hoveringOn * 177, additionalInfo.transform.position.y);
                }

            }

        }

    }

    /// <summary>
    /// Shows three primals to recruit. With initPrimalChoice true the reroll UI is set up from
    /// scratch. Rerolls pass false, so the remaining free rerolls and the doubled price carry over.
    /// </summary>
    public void ShowPrimalChoice(string primal_name1,string primal_name2, string primal_name3, bool initPrimalChoice)
    {
        
        if (initPrimalChoice)
        {
            // A positive overload slot 11 swaps rerollButtonD in for the normal reroll button. In
            // that case rerollPrice and the cash text are not reset here.
            if (GM.key_Data.overload[11] > 0)
            {
                rerollButtonD.SetActive(true);
                rerollButton.SetActive(false);
            }
            else
            {
                rerollButtonD.SetActive(false);
                rerollButton.SetActive(true);
                rerollPrice = rerollPriceBase;
                cashText.text = GM.key_Data.cash.ToString();
            }
            
            // At overload slot 10 of 1 or more the first slot gets a marked backdrop, and at 2 or
            // more the third does too. The same thresholds lock those slots in
            // HighlightPrimalChoice and ChoosePrimal.
            if (GM.key_Data.overload[10] > 0)
            {
                priceBackdropObjectsD[0].SetActive(true);
            }
            if (GM.key_Data.overload[10] > 1)
            {
                priceBackdropObjectsD[1].SetActive(true);
            }
            // One free reroll is granted only when upgrades entry 77 is owned, overload slot 9 is
            // below 2 and slot 11 is 0. Otherwise the price label is shown, colored by whether
            // cash covers rerollPrice.
            if (GM.key_Data.upgrades[77] && GM.key_Data.overload[9] < 2 && GM.key_Data.overload[11] == 0)
            {
                numberOfRerollsText.gameObject.SetActive(true);
                numberOfRerollsText2.gameObject.SetActive(false);
                rerollCashImg.SetActive(false);
                numberOfRerolls = 1;
                numberOfRerollsText.text = numberOfRerolls.ToString();
                numberOfRerollsText.color = new Color32(236, 237, 234, 255);
            }
            else
            {
                numberOfRerollsText.gameObject.SetActive(false);
                numberOfRerollsText2.gameObject.SetActive(true);
                rerollCashImg.SetActive(true);
                numberOfRerolls = 0;
                numberOfRerollsText2.text = rerollPrice.ToString();
                if(rerollPrice > GM.key_Data.cash)
                {
                    numberOfRerollsText2.color = new Color32(174, 59, 47, 255);
                }
                else
                {
                    numberOfRerollsText2.color = new Color32(229, 159, 59, 255);
                }
                
            }
        }

       
        


        // The name array is rebuilt on each call, so HighlightPrimalChoice, the tooltip handler
        // and ChoosePrimal all index the current three names.
        choosePrimalsText.SetActive(true);
        primalsTochooseFrom = new string[3];
        primalsTochooseFrom[0] = primal_name1;
        primalsTochooseFrom[1] = primal_name2;
        primalsTochooseFrom[2] = primal_name3;
        foreach (GameObject obj in borderIntractObjects)
        {
            obj.SetActive(true);
        }
        foreach (primalInfoPanel pip in primalInfoPanels)
        {
            pip.obj.SetActive(false);
        }
        foreach(GameObject obj in buffInfoPanels)
        {
            obj.SetActive(false);
        }
        additionalInfo.SetActive(false);
        // A name is shown only if it appears in primalsData.primalsInfo. Slot 1 moves left and
        // slot 3 right by distance from the panel's current position. If two slots name the same
        // primal they share one panel and its moves add together; equal slots 1 and 3 cancel to no
        // shift.
        foreach (primalInfo p in primalsData.primalsInfo)
        {
            if (p.primalName == primal_name1)
            {
                foreach (primalInfoPanel pip in primalInfoPanels)
                {
                    if (pip.name == primal_name1)
                    {
                        pip.obj.SetActive(true);
                        pip.obj.transform.position = new Vector3(pip.obj.transform.position.x - distance, pip.obj.transform.position.y, pip.obj.transform.position.z);
                    }
                }
            }

            if(p.primalName == primal_name2)
            {
                foreach (primalInfoPanel pip in primalInfoPanels)
                {
                    if (pip.name == primal_name2)
                    {
                        pip.obj.SetActive(true);
                    }
                }
            }

            if(p.primalName == primal_name3)
            {
                foreach (primalInfoPanel pip in primalInfoPanels)
                {
                    if (pip.name == primal_name3)
                    {
                        pip.obj.SetActive(true);
                        pip.obj.transform.position = new Vector3(pip.obj.transform.position.x + distance, pip.obj.transform.position.y, pip.obj.transform.position.z);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Recruit encounters reroll primals, and every other encounter rerolls buffs.
    /// </summary>
    public void TriggerReroll()
    {
        if(GM.key_Data.lastEncounter == mapEncounter.recruit)
        {
            TriggerRerollP();
        }
        else
        {
            TriggerRerollB();
        }
    }

    /// <summary>
    /// Uses up a free reroll if one is left, otherwise charges rerollPrice. With no free reroll and
    /// too little cash it only plays the empty sound and keeps the current offer.
    /// </summary>
    public void TriggerRerollP()
    {
        if(numberOfRerolls <= 0)
        {
            if(rerollPrice > GM.key_Data.cash)
            {
                AudioManager.instance.PlaySound("button_empty");
                return;
            }
            AudioManager.instance.PlaySound("button_sound");
            AudioManager.instance.PlaySound("reset");
            // Cash is taken before the price doubles, so with rerollPrice 10, successive paid
            // rerolls cost 10, 20 and 40. Lifetime reroll spending also drives the 1000-gold
            // achievement.
            GM.key_Data.cash -= rerollPrice;
            GM.key_Data.goldSpentRerollTotal += rerollPrice;
            if (GM.key_Data.goldSpentRerollTotal >= 1000) { OptionsManager.instance.AddAchievement(EAchievements.Spend1000GoldonRerolls); }
            cashText.text = GM.key_Data.cash.ToString();
            rerollPrice *= 2;
            numberOfRerollsText2.text = rerollPrice.ToString();
            // Only the color for a price above cash is applied here. When the new price is still
            // affordable, the label keeps its current color.
            if (rerollPrice > GM.key_Data.cash)
            {
                numberOfRerollsText2.color = new Color32(174, 59, 47, 255);
            }
            
            fManager.UpdateBank();
        }
        else
        {
            AudioManager.instance.PlaySound("button_sound");
            AudioManager.instance.PlaySound("reset");
            numberOfRerolls--;
            numberOfRerollsText.text = numberOfRerolls.ToString();
            // When the last free reroll is used, the counter gives way to the price label, colored
            // by whether cash covers rerollPrice.
            if (numberOfRerolls == 0)
            {
                numberOfRerollsText.color = new Color32(86, 111, 119, 255);
                numberOfRerollsText.gameObject.SetActive(false);
                numberOfRerollsText2.gameObject.SetActive(true);
                rerollCashImg.SetActive(true);
                numberOfRerollsText2.text = rerollPrice.ToString();
                if (rerollPrice > GM.key_Data.cash)
                {
                    numberOfRerollsText2.color = new Color32(174, 59, 47, 255);
                }
                else
                {
                    numberOfRerollsText2.color = new Color32(229, 159, 59, 255);
                }
            }
        }

        // Panels go back to basePosition before ShowPrimalChoice shifts them again. Without this
        // the left and right offsets would stack on every reroll.
        foreach (primalInfoPanel pip in primalInfoPanels)
        {
            pip.obj.SetActive(false);
            pip.obj.transform.position = basePosition;
        }

        // FlightManager picks the three new primals. ShowPrimalChoice gets false so that the
        // reroll state set above is kept.
        fManager.ChoosePrimalsToRecruit();
        ShowPrimalChoice(fManager.primalsToChoose[0], fManager.primalsToChoose[1],  fManager.primalsToChoose[2], false);
    }

    /// <summary>
    /// Buff counterpart of TriggerRerollP with the same payment rules. It redraws through
    /// ChooseBuffsToAdd and ShowBuffChoice.
    /// </summary>
    public void TriggerRerollB()
    {
        if (numberOfRerolls <= 0)
        {
            if (rerollPrice > GM.key_Data.cash)
            {
                AudioManager.instance.PlaySound("button_empty");
                return;
            }
            AudioManager.instance.PlaySound("button_sound");
            AudioManager.instance.PlaySound("reset");
            GM.key_Data.cash -= rerollPrice;
            GM.key_Data.goldSpentRerollTotal += rerollPrice;
            if (GM.key_Data.goldSpentRerollTotal >= 1000) { OptionsManager.instance.AddAchievement(EAchievements.Spend1000GoldonRerolls); }
            cashText.text = GM.key_Data.cash.ToString();
            rerollPrice *= 2;
            numberOfRerollsText2.text = rerollPrice.ToString();
            if (rerollPrice > GM.key_Data.cash)
            {
                numberOfRerollsText2.color = new Color32(174, 59, 47, 255);
            }
           
            fManager.UpdateBank();
        }
        else
        {
            AudioManager.instance.PlaySound("button_sound");
            AudioManager.instance.PlaySound("reset");
            numberOfRerolls--;
            numberOfRerollsText.text = numberOfRerolls.ToString();
            if (numberOfRerolls == 0)
            {
                numberOfRerollsText.color = new Color32(86, 111, 119, 255);
                numberOfRerollsText.gameObject.SetActive(false);
                numberOfRerollsText2.gameObject.SetActive(true);
                rerollCashImg.SetActive(true);
                numberOfRerollsText2.text = rerollPrice.ToString();
                if (rerollPrice > GM.key_Data.cash)
                {
                    numberOfRerollsText2.color = new Color32(174, 59, 47, 255);
                }
                else
                {
                    numberOfRerollsText2.color = new Color32(229, 159, 59, 255);
                }
            }
        }
        // Buff panels are reset to basePosition so the next ShowBuffChoice shifts them from the
        // origin.
        foreach (GameObject obj in buffInfoPanels)
        {
            obj.SetActive(false);
            obj.transform.position = basePosition;
        }

        fManager.ChooseBuffsToAdd();
        ShowBuffChoice(fManager.buffsToChoose[0], fManager.buffsToChoose[1], fManager.buffsToChoose[2], false);

    }

    /// <summary>
    /// Shows three boon buffs. Unlike ShowPrimalChoice, setup grants one free reroll whenever
    /// overload slot 11 is 0, with no upgrade or slot 9 check.
    /// </summary>
    public void ShowBuffChoice(buff buff1, buff buff2, buff buff3, bool initBuffsChoice)
    {

        chooseBuffsText.SetActive(true);
        if (initBuffsChoice)
        {
            if (GM.key_Data.overload[11] > 0)
            {
                rerollButtonD.SetActive(true);
                rerollButton.SetActive(false);
            }
            else
            {
                rerollButton.SetActive(true);
                rerollPrice = rerollPriceBase;
                numberOfRerollsText.gameObject.SetActive(true);
                numberOfRerollsText2.gameObject.SetActive(false);
                rerollCashImg.SetActive(false);
                cashText.text = GM.key_Data.cash.ToString();
                numberOfRerolls = 1;
                numberOfRerollsText.text = numberOfRerolls.ToString();
                numberOfRerollsText.color = new Color32(236, 237, 234, 255);
            }
            if (GM.key_Data.overload[10] > 0)
            {
                priceBackdropObjectsD[0].SetActive(true);
            }
            if (GM.key_Data.overload[10] > 1)
            {
                priceBackdropObjectsD[1].SetActive(true);
            }
        }
        
        buffsTochooseFrom = new buff[3];
        buffsTochooseFrom[0] = buff1;
        buffsTochooseFrom[1] = buff2;
        buffsTochooseFrom[2] = buff3;
        foreach (GameObject obj1 in borderIntractObjects)
        {
            obj1.SetActive(true);
        }
        // Any sold-out markers left from an earlier trade are cleared.
        foreach (GameObject obj2 in soldOutObjects)
        {
            obj2.SetActive(false);
        }
        foreach (primalInfoPanel pip in primalInfoPanels)
        {
            pip.obj.SetActive(false);
        }
        foreach (GameObject obj in buffInfoPanels)
        {
            obj.SetActive(false);
        }
        additionalInfo.SetActive(false);
        // Walks buffInfoPanels by index and compares buffsInOrder[counter] with each chosen buff.
        // The panel for buff1 moves left, buff3 moves right and buff2 stays. A buff listed twice
        // in buffsInOrder would light two panels.
        counter = 0;
        foreach (GameObject obj in buffInfoPanels)
        {
            if(buffsInOrder[counter] == buff1)
            {
                buffInfoPanels[counter].SetActive(true);
                buffInfoPanels[counter].transform.position = new Vector3(buffInfoPanels[counter].transform.position.x - distance, buffInfoPanels[counter].transform.position.y, buffInfoPanels[counter].transform.position.z);
            }
            if(buffsInOrder[counter] == buff2)
            {
                buffInfoPanels[counter].SetActive(true);
            }
            if(buffsInOrder[counter] == buff3)
            {
                buffInfoPanels[counter].SetActive(true);
                buffInfoPanels[counter].transform.position = new Vector3(buffInfoPanels[counter].transform.position.x + distance, buffInfoPanels[counter].transform.position.y, buffInfoPanels[counter].transform.position.z);
            }
            counter++;
        }
    }

    /// <summary>
    /// Coroutine for a trade encounter, so it must be run through StartCoroutine. Slot contents and
    /// prices are fixed at once, but prices, panels and the finish button appear only after a
    /// two-second wait.
    /// </summary>
    public IEnumerator ShowMerchantChoice(string primal_name1,string primal_name2, string primal_name3, buff buff1, buff buff2, buff buff3)
    {
        // The merchant sprite follows the path name. A path outside these lists keeps whatever
        // sprite was set before.
        if (GM.key_Data.pathName == "tutorial" || GM.key_Data.pathName == "tutorial1" || GM.key_Data.pathName == "nature1" || GM.key_Data.pathName == "nature2" || GM.key_Data.pathName == "nature3")
        {
            merchantObj.GetComponent<Image>().sprite = merchantSpr[1];
            
           
        }
        else if (GM.key_Data.pathName == "fire1" || GM.key_Data.pathName == "fire2" || GM.key_Data.pathName == "fire3")
        {
            merchantObj.GetComponent<Image>().sprite = merchantSpr[0];
            
           
        }
        else if (GM.key_Data.pathName == "arcana1" || GM.key_Data.pathName == "arcana2" || GM.key_Data.pathName == "arcana3")
        {
            merchantObj.GetComponent<Image>().sprite = merchantSpr[2];
            
            
        }
        else if (GM.key_Data.pathName == "desert1" || GM.key_Data.pathName == "desert2" || GM.key_Data.pathName == "desert3")
        {
            merchantObj.GetComponent<Image>().sprite = merchantSpr[3];
            
            
        }
        else if (GM.key_Data.pathName == "ice1" || GM.key_Data.pathName == "ice2" || GM.key_Data.pathName == "ice3")
        {
            merchantObj.GetComponent<Image>().sprite = merchantSpr[4];
            
            
        }
        // The flag is set to false before DissolveObject runs. HideMerchant makes the same call
        // with the flag set to true.
        merchantObj.GetComponent<DissolveThisObject>().dissolveDisappear = false;
        merchantObj.SetActive(true);
        merchantObj.GetComponent<DissolveThisObject>().DissolveObject();
        // Rocks_In plays unless the rocks animator's layer 0 is already in Rocks_Idle.
        var curState = equipment.GetComponent<EquipmentManager>().rocksObj.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
        if(!curState.IsName("Rocks_Idle"))
        {
            equipment.GetComponent<EquipmentManager>().rocksObj.GetComponent<Animator>().Play("Rocks_In");
        }
        

        currencies[0].GetComponent<TextMeshProUGUI>().text = GM.key_Data.gems.ToString();
        currencies[1].GetComponent<TextMeshProUGUI>().text = GM.key_Data.cash.ToString();





        // tradeMark is rebuilt on each visit. Slot 0 always sells a buff and slot 1 always a
        // primal. Slot 2 sells a buff when Random.Range(0, 100), which returns 0 to 99, comes out
        // below 50, an even split.
        tradeMark = new bool[3];
        pricesInShop = new int[3];
        primalsTochooseFrom = new string[3];
        primalsTochooseFrom[0] = primal_name1;
        primalsTochooseFrom[1] = primal_name2;
        primalsTochooseFrom[2] = primal_name3;
        buffsTochooseFrom = new buff[3];
        buffsTochooseFrom[0] = buff1;
        buffsTochooseFrom[1] = buff2;
        buffsTochooseFrom[2] = buff3;
        
        tradeMark[0] = true;
        tradeMark[1] = false;
        if (Random.Range(0, 100) < 50)
        {
            tradeMark[2] = true;
        }
        else
        {
            tradeMark[2] = false;
        }

        // Overload slot 8 chooses the multiplier: 0 gives 1, 1 gives 1.4 and 2 gives 1.8, and any
        // other value keeps the previous multiplier. The product is cut to int and passed through
        // RoundOff; for example, a base of 100 at slot value 1 becomes 140 before RoundOff.
        for(int i = 0; i < 3; i++)
        {
            if(GM.key_Data.overload[8] == 0)
            {
                overlchargePriceMultiplier = 1f;
            }
            else if(GM.key_Data.overload[8] == 1)
            {
                overlchargePriceMultiplier = 1.4f;
            }
            else if(GM.key_Data.overload[8] == 2)
            {
                overlchargePriceMultiplier = 1.8f;
            }
            // A primal slot is priced by the primal's name and a buff slot by the buff's tier.
            if (!tradeMark[i])
            {
                pricesInShop[i] = ((int)(overlchargePriceMultiplier * AssignPrice(primalsTochooseFrom[i], buffsTochooseFrom[i], true))).RoundOff();
            }
            else
            {
                pricesInShop[i] = ((int)(overlchargePriceMultiplier * AssignPrice(primalsTochooseFrom[i], buffsTochooseFrom[i], false))).RoundOff();
            }
        }

        foreach (primalInfoPanel pip in primalInfoPanels)
        {
            pip.obj.SetActive(false);
        }
        foreach (GameObject obj in buffInfoPanels)
        {
            obj.SetActive(false);
        }
        additionalInfo.SetActive(false);
        // Before this wait every info panel is hidden and no price or finish button is active.
        // Everything interactive is enabled only after it.
        yield return new WaitForSeconds(2.0f);
        finishTradingButton.SetActive(true);
        counter = 0;
        // priceObjects is indexed in step with the three-entry pricesInShop, so it needs one entry
        // per slot. Each price is colored by whether current cash covers it.
        foreach (GameObject obj1 in priceObjects)
        {
            obj1.SetActive(true);
            obj1.GetComponent<TextMeshProUGUI>().text = pricesInShop[counter].ToString();
            if (pricesInShop[counter] > GM.key_Data.cash)
            {
                obj1.GetComponent<TextMeshProUGUI>().color = new Color32(174, 59, 47, 255);
            }
            else
            {
                obj1.GetComponent<TextMeshProUGUI>().color = new Color32(229, 159, 59, 255);
            }
            counter++;
        }
        foreach (GameObject obj1 in priceBackdropObjects)
        {
            obj1.SetActive(true);
        }
        foreach (GameObject obj1 in borderIntractObjects)
        {
            obj1.SetActive(true);
        }
        // Primal panels open only for slots whose tradeMark is false, with the same left, middle
        // and right placement as in ShowPrimalChoice.
        foreach (primalInfo p in primalsData.primalsInfo)
        {
            if (p.primalName == primal_name1 && !tradeMark[0])
            {
                foreach (primalInfoPanel pip in primalInfoPanels)
                {
                    if (pip.name == primal_name1)
                    {
                        pip.obj.SetActive(true);
                        pip.obj.transform.position = new Vector3(pip.obj.transform.position.x - distance, pip.obj.transform.position.y, pip.obj.transform.position.z);
                    }
                }
            }

            if (p.primalName == primal_name2 && !tradeMark[1])
            {
                foreach (primalInfoPanel pip in primalInfoPanels)
                {
                    if (pip.name == primal_name2)
                    {
                        pip.obj.SetActive(true);
                    }
                }
            }

            if (p.primalName == primal_name3 && !tradeMark[2])
            {
                foreach (primalInfoPanel pip in primalInfoPanels)
                {
                    if (pip.name == primal_name3)
                    {
                        pip.obj.SetActive(true);
                        pip.obj.transform.position = new Vector3(pip.obj.transform.position.x + distance, pip.obj.transform.position.y, pip.obj.transform.position.z);
                    }
                }
            }
        }

        // Buff panels open only for slots whose tradeMark is true, with buff1 shifted left and
        // buff3 shifted right.
        counter = 0;
        foreach (GameObject obj in buffInfoPanels)
        {
            if (buffsInOrder[counter] == buff1 && tradeMark[0])
            {
                buffInfoPanels[counter].SetActive(true);
                buffInfoPanels[counter].transform.position = new Vector3(buffInfoPanels[counter].transform.position.x - distance, buffInfoPanels[counter].transform.position.y, buffInfoPanels[counter].transform.position.z);
            }
            if (buffsInOrder[counter] == buff2 && tradeMark[1])
            {
                buffInfoPanels[counter].SetActive(true);
            }
            if (buffsInOrder[counter] == buff3 && tradeMark[2])
            {
                buffInfoPanels[counter].SetActive(true);
                buffInfoPanels[counter].transform.position = new Vector3(buffInfoPanels[counter].transform.position.x + distance, buffInfoPanels[counter].transform.position.y, buffInfoPanels[counter].transform.position.z);
            }
            counter++;
        }

    }

    /// <summary>
    /// Tears down every choice and shop element and returns panels to basePosition, so the next
    /// Show call shifts them from the origin. The reroll buttons and the marked backdrops are
    /// hidden too, and additionalInfo is made active.
    /// </summary>
    public void HidePrimalChoice()
    {
        finishTradingButton.SetActive(false);
        additionalInfo.SetActive(true);
        

        foreach (primalInfoPanel pip in primalInfoPanels)
        {
            pip.obj.SetActive(false);
            pip.obj.transform.position = basePosition;
        }
        foreach(GameObject obj in buffInfoPanels)
        {
            obj.SetActive(false);
            obj.transform.position = basePosition;
        }
        HideHighlights();
        foreach (GameObject obj1 in borderIntractObjects)
        {
            obj1.SetActive(false);
        }
        foreach (GameObject obj2 in soldOutObjects)
        {
            obj2.SetActive(false);
        }
        foreach (GameObject obj1 in priceObjects)
        {
            
            obj1.SetActive(false);
            
        }
        foreach(GameObject obj1 in priceBackdropObjects)
        {
            obj1.SetActive(false);
        }
        foreach(GameObject obj1 in priceBackdropObjectsD)
        {
            obj1.SetActive(false);
        }
        rerollButton.SetActive(false);
        rerollButtonD.SetActive(false);


    }
    /// <summary>
    /// Takes a one-based slot from 1 to 3, unlike ChoosePrimal's zero-based index. Outside trades,
    /// slot 1 is ignored when overload slot 10 is above 0 and slot 3 when it is above 1.
    /// </summary>
    public void HighlightPrimalChoice(int which)
    {
        if(GM.key_Data.lastEncounter != mapEncounter.trade)
        {
            if (which == 1 && GM.key_Data.overload[10] > 0)
            {
                return;
            }
            if (which == 3 && GM.key_Data.overload[10] > 1)
            {
                return;
            }
        }
        AudioManager.instance.PlaySound("button_soft");
        counter = 0;
        // hoveringOn stores the slot as zero-based for the right-mouse handler.
        hoveringOn = which - 1;
        foreach (GameObject obj in borderObjects)
        {
            if (counter == (which - 1))
            {
                obj.SetActive(true);

                // In a trade the hover border shows whether the slot's price exceeds current cash.
                // This needs pricesInShop already filled by ShowMerchantChoice.
                if(GM.key_Data.lastEncounter == mapEncounter.trade)
                {
                    if (pricesInShop[which - 1] > GM.key_Data.cash)
                    {
                        obj.GetComponent<Image>().color = new Color32(174, 59, 47, 255);
                    }
                    else
                    {
                        obj.GetComponent<Image>().color = new Color32(255, 255, 255, 255);
                    }
                }
                
            }


            else
            {
                obj.SetActive(false);
            }
            counter++;
        }
    }

    /// <summary>
    /// Applies the pick for a zero-based slot. A recruit adds the primal to the team, a boon adds
    /// the buff, and a trade charges the slot's price and adds whichever tradeMark says the slot
    /// holds. Locked slots outside trades return before anything else runs.
    /// </summary>
    public void ChoosePrimal(int which)
    {
        if (GM.key_Data.lastEncounter != mapEncounter.trade)
        {
            if (which == 0 && GM.key_Data.overload[10] > 0)
            {
                return;
            }
            if (which == 2 && GM.key_Data.overload[10] > 1)
            {
                return;
            }
        }
        Debug.Log("Choosing Primal: " + which.ToString() + " Choosing Reward is: " + GM.choosingReward.ToString());
        if (GM.choosingReward)
        {
            if(GM.key_Data.lastEncounter == mapEncounter.recruit)
            {
                GM.key_Data.team.Add(new primalToSpawn(0, primalsTochooseFrom[which], 0, true,false));
                foreach (PrimalStats ps in stats.allPrimalsStats)
                {
                    if (ps.codeName == primalsTochooseFrom[which])
                    {
                        ps.timesRecruited += 1;
                        // The tier achievement comes from the last digit of globalID: 0-3 gives
                        // Tier I, 4-7 Tier II and 8-9 Tier III. For example, globalID 27 leaves 7,
                        // which is Tier II.
                        if(ps.globalID % 10 <= 3)
                        {
                            OptionsManager.instance.AddAchievement(EAchievements.RecruitYourFirstTierIPrimal);
                        }
                        else if (ps.globalID % 10 <= 7)
                        {
                            OptionsManager.instance.AddAchievement(EAchievements.RecruitYourFirstTierIIPrimal);
                        }
                        else
                        {
                            OptionsManager.instance.AddAchievement(EAchievements.RecruitYourFirstTierIIIPrimal);
                        }
                    }
                }
            }
            if(GM.key_Data.lastEncounter == mapEncounter.boon)
            {
                GM.key_Data.buffs.Add(buffsTochooseFrom[which]);
            }
            if (GM.key_Data.lastEncounter == mapEncounter.trade)
            {
                // A trade goes through only when cash covers the price. Otherwise nothing is
                // bought, but the code after this block still plays the sound, refreshes equipment
                // and saves.
                if (GM.key_Data.cash >= pricesInShop[which])
                {
                    GM.key_Data.cash -= pricesInShop[which];
                    GM.key_Data.goldSpentTotal += pricesInShop[which];
                    // UpdatePrices runs after cash is reduced, so the remaining prices are
                    // recolored against the new balance.
                    UpdatePrices(which);
                    if (!tradeMark[which])
                    {
                        GM.key_Data.team.Add(new primalToSpawn(0, primalsTochooseFrom[which], 0, true, false));
                        foreach (PrimalStats ps in stats.allPrimalsStats)
                        {
                            if(ps.codeName == primalsTochooseFrom[which])
                            {
                                ps.timesRecruited += 1;
                                if (ps.globalID % 10 <= 3)
                                {
                                    OptionsManager.instance.AddAchievement(EAchievements.RecruitYourFirstTierIPrimal);
                                }
                                else if (ps.globalID % 10 <= 7)
                                {
                                    OptionsManager.instance.AddAchievement(EAchievements.RecruitYourFirstTierIIPrimal);
                                }
                                else
                                {
                                    OptionsManager.instance.AddAchievement(EAchievements.RecruitYourFirstTierIIIPrimal);
                                }
                            }
                        }
                    }
                    else
                    {
                        GM.key_Data.buffs.Add(buffsTochooseFrom[which]);
                    }

                    // The bought slot's interactable border and hover border are hidden, and its
                    // sold-out marker is shown.
                    counter = 0;
                    foreach (GameObject obj in borderIntractObjects)
                    {
                        if (counter == which)
                        {
                            obj.SetActive(false);
                        }
                        counter++;
                    }
                    counter = 0;
                    foreach (GameObject obj in soldOutObjects)
                    {
                        if (counter == which)
                        {
                            obj.SetActive(true);
                        }
                        counter++;
                    }
                    counter = 0;
                    foreach (GameObject obj in borderObjects)
                    {
                        if (counter == which)
                        {
                            obj.SetActive(false);
                        }
                        counter++;
                    }





                }
            }

            

        }





        // This tail runs for every encounter type, including trades the player could not afford
        // and calls made while GM.choosingReward is false.
        AudioManager.instance.PlaySound("new_magic_sharp");
        equipment.GetComponent<EquipmentManager>().UpdatePrimals();
        equipment.GetComponent<EquipmentManager>().UpdateBuffs();
        // A recruit ends the reward. With more than seven primals the team goes to
        // CullExcessPrimal and pathProgression is not advanced here. Otherwise the path advances
        // and a dialog starts: the fly chat in the prologue, or the recruit dialog for the new
        // primal.
        if (GM.key_Data.lastEncounter == mapEncounter.recruit)
        {
            GM.choosingReward = false;
            if (GM.key_Data.team.Count > 7)
            {
                equipment.GetComponent<EquipmentManager>().CullExcessPrimal(primalsTochooseFrom[which]);
                
                
            }
            else
            {
                GM.key_Data.pathProgression += 1;
                if (GM.prologue)
                {
                    fManager.DialogFlyChatRef();
                }
                else
                {
                    fManager.DialogRecruitRef(primalsTochooseFrom[which]);
                }
            }
            
         
        }
        // A boon also ends the reward, always advances pathProgression and starts the fly chat
        // dialog.
        if (GM.key_Data.lastEncounter == mapEncounter.boon)
        {
            GM.choosingReward = false;
            GM.key_Data.pathProgression += 1;
            fManager.DialogFlyChatRef();
        }
        // A trade stays open for more purchases; it refreshes the bank and culls the team past
        // seven. Every other encounter closes the choice screen and deactivates this object.
        if (GM.key_Data.lastEncounter == mapEncounter.trade)
        {
            fManager.UpdateBank();

            if (GM.key_Data.team.Count > 7)
            {
                equipment.GetComponent<EquipmentManager>().CullExcessPrimal(primalsTochooseFrom[which]);
            }
        }
        else
        {
            HidePrimalChoice();
            choosePrimalsText.SetActive(false);
            chooseBuffsText.SetActive(false);
            gameObject.SetActive(false);
        }

        // afterReward is set and the game saved on every call that gets past the slot lock.
        GM.key_Data.afterReward = true;
        OptionsManager.instance.SerializeJson_Save(false);
    }

    /// <summary>
    /// Closes the shop. It restores fly music, clears choosingReward, hides everything, and sends
    /// the rocks away unless layer 0 is already in Rocks_Idle2. It then calls AfterHeal and shows
    /// the bank again. The 5000-gold achievement checks lifetime goldSpentTotal, which ChoosePrimal
    /// raises on each purchase.
    /// </summary>
    public void FinishTrading()
    {
        AudioManager.instance.PlaySound("button_sound");
        AudioManager.instance.PlayMusic(MusicType.fly);
        
        GM.choosingReward = false;
        HidePrimalChoice();
        choosePrimalsText.SetActive(false);
        chooseBuffsText.SetActive(false);
        var curState = equipment.GetComponent<EquipmentManager>().rocksObj.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
        if(!curState.IsName("Rocks_Idle2"))
        {
            equipment.GetComponent<EquipmentManager>().rocksObj.GetComponent<Animator>().Play("Rocks_Away");
        }

        fManager.AfterHeal();
        fManager.BankObj.SetActive(true);
        if(GM.key_Data.goldSpentTotal >= 5000) { OptionsManager.instance.AddAchievement(EAchievements.Spend5000GoldinaMerchant); }
        OptionsManager.instance.SerializeJson_Save(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets dissolveDisappear to true before DissolveObject, the reverse of the setting in
    /// ShowMerchantChoice.
    /// </summary>
    public void HideMerchant()
    {
        merchantObj.GetComponent<DissolveThisObject>().dissolveDisappear = true;
        merchantObj.GetComponent<DissolveThisObject>().DissolveObject();
    }
    /// <summary>
    /// Turns off every hover border and sets hoveringOn to -1, which the right-mouse handler treats
    /// as no slot.
    /// </summary>
    public void HideHighlights()
    {
        foreach (GameObject obj in borderObjects)
        {


            obj.SetActive(false);

        }
        hoveringOn = -1;
    }

    /// <summary>
    /// Fills the four ability tooltips for a primal. enemy true skips the player's buff modifiers.
    /// block true shows only the primal's panel, hides additionalInfo and returns before any
    /// ability text is built.
    /// </summary>
    public void ShowInfo(string primal_name, bool enemy, bool block)
    {
        // During a boss or boon reward the call does nothing.
        if (GM.choosingReward)
        { 
            if(GM.key_Data.lastEncounter == mapEncounter.boss || GM.key_Data.lastEncounter == mapEncounter.boon)
            {
                return;
            }
        }
        // Outside a reward every panel is hidden first, so only the requested one remains. During
        // a reward the choice panels are left as they are.
        if (!GM.choosingReward)
        {
            foreach (primalInfoPanel pip in primalInfoPanels)
            {
                pip.obj.SetActive(false);
            }
            foreach (GameObject obj in buffInfoPanels)
            {
                obj.SetActive(false);
            }
        }
        if (!block)
        {
           additionalInfo.SetActive(true);
        }
        else
        {
            additionalInfo.SetActive(false);
            foreach (primalInfoPanel pip in primalInfoPanels)
            {
                if(pip.name == primal_name)
                {
                    pip.obj.SetActive(true);
                }
            }
            return;
        }
        
        // Nothing below runs for a name missing from primalsData, and the previous tooltip
        // contents then stay.
        foreach (primalInfo p in primalsData.primalsInfo)
        {

            if (p.primalName == primal_name)
            {
                
                foreach(primalInfoPanel pip in primalInfoPanels)
                {
                    if(pip.name == primal_name)
                    {
                        pip.obj.SetActive(true);
                    }
                }
                // Primals in this list count as hybrids. hybridChecker becomes 1, which adds
                // buffsManager.hybridPowerBonus to every player-side damage and shield multiplier
                // below.
                if (primal_name == "CrystalFrog2" || primal_name == "AT_Raptus" || primal_name == "AL_Purales"
                    || primal_name == "IceGolem2" || primal_name == "FlowerMan2" || primal_name == "AAZ_Haren"
                    || primal_name == "AAX_Obusto" || primal_name == "AAT_Salia" || primal_name == "AAL_Mir" || primal_name == "AAH_Burquis")
                {
                    hybridChecker = 1;
                }
                else
                {
                    hybridChecker = 0;
                }

                // Boss bonuses are reset and rebuilt from the primal's PrimalStats.
                // inferiaDefeated adds 0.1 and maestitiaDefeated adds 0.05 to the damage
                // multiplier, so both give 0.15. absconditumDefeated lowers the second ability's
                // mana by 1, and catusDefeated lowers the fourth's.
                damageDiffBosses = 0;
                manaDiff1Bosses = 0;
                manaDiff2Bosses = 0;
                foreach (PrimalStats pj in stats.allPrimalsStats)
                {
                    if(primal_name == pj.codeName)
                    {
                        if (pj.inferiaDefeated) 
                        {
                            damageDiffBosses += 0.1f;
                        }
                        if (pj.maestitiaDefeated) 
                        { 
                            damageDiffBosses += 0.05f; 
                        }
                        if (pj.absconditumDefeated) 
                        {
                            manaDiff1Bosses = -1;
                        }
                        if (pj.catusDefeated)
                        {
                            manaDiff2Bosses = -1;
                        }


                    }
                }

                // Icons load from Resources under icon_ plus the ability name. A missing sprite
                // leaves the Image with a null sprite.
                infoIcon[0].GetComponent<Image>().sprite = Resources.Load<Sprite>("icon_" + p.ability1.abilityName.ToString());
                infoIcon[1].GetComponent<Image>().sprite = Resources.Load<Sprite>("icon_" + p.ability2.abilityName.ToString());
                infoIcon[2].GetComponent<Image>().sprite = Resources.Load<Sprite>("icon_" + p.ability3.abilityName.ToString());
                infoIcon[3].GetComponent<Image>().sprite = Resources.Load<Sprite>("icon_" + p.ability4.abilityName.ToString());
                title = LocalizationHelper.GetLocalizedString("AbilityPopup_Names_Table", p.ability1.abilityName);
                description = LocalizationHelper.GetLocalizedString("AbilityPopup_Descriptions_Table", p.ability1.abilityName);

                infoTitle[0].GetComponent<TextMeshProUGUI>().text = title;
                

                // Player-side range: walking moves add movDiff for the ability's mana type and
                // flying moves add flyMovDiff. Other abilities with nonzero range add
                // spellRangeDiff, plus spellRangeRangedOnlyDiff when the range is above 1. Any
                // result at or below 0 becomes 1, but a non-move range of 0 stays 0. For example,
                // range 3 with ranged diff 1 and spell diff -1 gives 3.
                diffRange = p.ability1.t_range;
                if (!enemy)
                {
                    if (p.ability1.e_isMove)
                    {
                        if (p.ability1.e_isWalk)
                        {
                            diffRange += buffsManager.movDiff[p.ability1.mana_type];
                            if (diffRange <= 0)
                            {
                                diffRange = 1;
                            }
                        }
                        else
                        {
                            diffRange += buffsManager.flyMovDiff;
                            if (diffRange <= 0)
                            {
                                diffRange = 1;
                            }
                        }
                        

                    }
                    else
                    {
                        if (diffRange != 0)
                        {
                            if (diffRange > 1)
                            {
                                diffRange += buffsManager.spellRangeRangedOnlyDiff;
                            }
                            diffRange += buffsManager.spellRangeDiff;
                            if (diffRange <= 0)
                            {
                                diffRange = 1;
                            }
                        }
                        
                        
                    }

                }
                else
                {
                    // For enemies only movement abilities change, by enemySpeedDiff, with no lower
                    // clamp.
                    if (p.ability1.e_isMove)
                    {
                        diffRange += buffsManager.enemySpeedDiff;
                    }
                }
                // A shield value takes precedence over damage. On the player side the flat bonus
                // comes first, then the truncated percentage. Shield 5-8 with flat 1 and
                // shieldDiff 0.5 gives 6-9, then +3 and +4 for 9-13. A minimum at or below 0
                // forces both values to 1.
                if (p.ability1.e_shield > 0)
                {
                   
                    diff = (int)p.ability1.e_shield;
                    diffMax = (int)p.ability1.e_shieldMax;
                    if (!enemy)
                    {
                        diff += buffsManager.shieldsFlatBonus;
                        diffMax += buffsManager.shieldsFlatBonus;
                        diff += (int)((buffsManager.shieldDiff[p.ability1.mana_type] + hybridChecker * buffsManager.hybridPowerBonus) * diff);
                        diffMax += (int)((buffsManager.shieldDiff[p.ability1.mana_type] + hybridChecker * buffsManager.hybridPowerBonus) * diffMax);
                        if(diff <= 0)
                        {
                            diff = 1;
                            diffMax = 1;
                        }
                    }
                    // Bosses scale by 1 + 1.5 × islandNumber after buffs, so island 2 multiplies
                    // by 4. Boss text leaves out the range and size lines.
                    if (p.isBoss)
                    {
                        diff *= (1 + 1.5f * GM.key_Data.islandNumber);
                        diffMax *= (1 + 1.5f * GM.key_Data.islandNumber);
                        infoText[0].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[0]) + diff.ToString() + "-" + diffMax.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;
                    }
                    else if (p.ability1.t_size > 0)
                    {
                        infoText[0].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[0]) + diff.ToString() + "-" + diffMax.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2]) + diffRange.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[3]) + p.ability1.t_size.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;

                    }
                    else
                    {
                        infoText[0].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[0]) + diff.ToString() + "-" + diffMax.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2]) + diffRange.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;
                    }
                }
                else
                {
                    // Damage is shown only when there is no shield. Range 1 with size 0 counts as
                    // melee and also gets dmgMeleeFlatBonus and meleeBonus. For example, non-melee
                    // 10-14 with dmgFlatBonus 2 and multiplier 0.2 + 0.1 from bosses gives 12-16.
                    // Then (int)3.6 = 3 and (int)4.8 = 4 are added for 15-20.
                    if (p.ability1.e_damage > 0)
                    { 
                        
                        diff = (int)p.ability1.e_damage;
                        diffMax = (int)p.ability1.e_damageMax;
                        if (!enemy)
                        {
                            if (diffRange == 1 && p.ability1.t_size == 0)
                            {
                                diff += buffsManager.dmgFlatBonus + buffsManager.dmgMeleeFlatBonus;
                                diffMax += buffsManager.dmgFlatBonus + buffsManager.dmgMeleeFlatBonus;
                                diff += (int)((buffsManager.meleeBonus + buffsManager.damageDiff[p.ability1.mana_type] + damageDiffBosses + hybridChecker * buffsManager.hybridPowerBonus) * diff);
                                diffMax += (int)((buffsManager.meleeBonus + buffsManager.damageDiff[p.ability1.mana_type] + damageDiffBosses + hybridChecker * buffsManager.hybridPowerBonus) * diffMax);
                            }
                            else
                            {
                                diff += buffsManager.dmgFlatBonus;
                                diffMax += buffsManager.dmgFlatBonus;
                                diff += (int)((buffsManager.damageDiff[p.ability1.mana_type] + damageDiffBosses + hybridChecker * buffsManager.hybridPowerBonus) * diff);
                                diffMax += (int)((buffsManager.damageDiff[p.ability1.mana_type] + damageDiffBosses + hybridChecker * buffsManager.hybridPowerBonus) * diffMax);
                            }

                            if (diff <= 0)
                            {
                                diff = 1;
                                diffMax = 1;
                            }
                        }
                        if (p.isBoss)
                        {
                            diff *= (1 + 1.5f * GM.key_Data.islandNumber);
                            diffMax *= (1 + 1.5f * GM.key_Data.islandNumber);
                            // Two named bosses show a single value under keywords[4] and one under
                            // keywords[5]. Other bosses show a min-max range under keywords[1].
                            if (p.primalName == "AW_NatureBoss")
                            {
                                infoText[0].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[4]) + diff.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;
                            }
                            else if (p.primalName == "AF_Abs")
                            {
                                infoText[0].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[4]) + diff.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;
                            }
                            else if (p.primalName == "AC_Maestitia")
                            {
                                infoText[0].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[5]) + diff.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;
                            }
                            else
                            {
                                infoText[0].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[1]) + diff.ToString() + "-" + diffMax.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;
                            }
                           
                        }
                        else if (p.ability1.t_size > 0)
                        {
                            
                            infoText[0].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[1]) + diff.ToString() + "-" + diffMax.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2]) + diffRange.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[3]) + p.ability1.t_size.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;

                        }
                        else
                        {
                            
                            infoText[0].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[1]) + diff.ToString() + "-" + diffMax.ToString() + System.Environment.NewLine  + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2]) + diffRange.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;
                        }
                        

                    }
                    else
                    {
                        // Abilities with neither shield nor damage show only range, plus size when
                        // it is positive. Boss versions show just the description.
                        if (p.isBoss)
                        {
                            infoText[0].GetComponent<TextMeshProUGUI>().text = description;
                        }
                        else if (p.ability1.t_size > 0)
                        {
                            infoText[0].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2]) + diffRange.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[3]) + p.ability1.t_size.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;

                        }
                        else
                        {
                            infoText[0].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2]) + diffRange.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;
                        }
                    }

                }
                //Second ability
                title = LocalizationHelper.GetLocalizedString("AbilityPopup_Names_Table", p.ability2.abilityName);
                description = LocalizationHelper.GetLocalizedString("AbilityPopup_Descriptions_Table", p.ability2.abilityName);

                infoTitle[1].GetComponent<TextMeshProUGUI>().text = title; ;

                // The second ability repeats the first's range, shield and damage rules and writes
                // into infoText[1]. Its mana later adds manaDiff1Bosses.
                diffRange = p.ability2.t_range;
                if (!enemy)
                {
                    if (p.ability2.e_isMove)
                    {
                        if (p.ability2.e_isWalk)
                        {
                            diffRange += buffsManager.movDiff[p.ability2.mana_type];
                            if (diffRange <= 0)
                            {
                                diffRange = 1;
                            }
                        }
                        else
                        {
                            diffRange += buffsManager.flyMovDiff;
                            if (diffRange <= 0)
                            {
                                diffRange = 1;
                            }
                        }


                    }
                    else
                    {
                        if (diffRange != 0)
                        {
                            if (diffRange > 1)
                            {
                                diffRange += buffsManager.spellRangeRangedOnlyDiff;
                            }
                            diffRange += buffsManager.spellRangeDiff;
                            if (diffRange <= 0)
                            {
                                diffRange = 1;
                            }
                        }

                    }

                }
                else
                {
                    // The enemy side adjusts only a movement ability's range, by enemySpeedDiff.
                    if (p.ability2.e_isMove)
                    {
                        diffRange += buffsManager.enemySpeedDiff;
                    }
                }
                if (p.ability2.e_shield > 0)
                {

                    diff = (int)p.ability2.e_shield;
                    diffMax = (int)p.ability2.e_shieldMax;
                    if (!enemy)
                    {
                        diff += buffsManager.shieldsFlatBonus;
                        diffMax += buffsManager.shieldsFlatBonus;
                        diff += (int)((buffsManager.shieldDiff[p.ability2.mana_type] + hybridChecker * buffsManager.hybridPowerBonus) * diff);
                        diffMax += (int)((buffsManager.shieldDiff[p.ability2.mana_type] + hybridChecker * buffsManager.hybridPowerBonus) * diffMax);
                        if (diff <= 0)
                        {
                            diff = 1;
                            diffMax = 1;
                        }
                    }

                    if (p.isBoss)
                    {
                        diff *= (1 + 1.5f * GM.key_Data.islandNumber);
                        diffMax *= (1 + 1.5f * GM.key_Data.islandNumber);
                        infoText[1].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[0]) + diff.ToString() + "-" + diffMax.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;
                    }
                    else if (p.ability2.t_size > 0)
                    {
                        infoText[1].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[0]) + diff.ToString() + "-" + diffMax.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2]) + diffRange.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[3]) + p.ability2.t_size.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;

                    }
                    else
                    {
                        infoText[1].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[0]) + diff.ToString() + "-" + diffMax.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2]) + diffRange.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;
                    }
                }
                else
                {
                    if (p.ability2.e_damage > 0)
                    {

                        diff = (int)p.ability2.e_damage;
                        diffMax = (int)p.ability2.e_damageMax;
                        if (!enemy)
                        {
                            if (diffRange == 1 && p.ability2.t_size == 0)
                            {
                                diff += buffsManager.dmgFlatBonus + buffsManager.dmgMeleeFlatBonus;
                                diffMax += buffsManager.dmgFlatBonus + buffsManager.dmgMeleeFlatBonus;
                                diff += (int)((buffsManager.meleeBonus + buffsManager.damageDiff[p.ability2.mana_type] + damageDiffBosses + hybridChecker * buffsManager.hybridPowerBonus) * diff);
                                diffMax += (int)((buffsManager.meleeBonus + buffsManager.damageDiff[p.ability2.mana_type] + damageDiffBosses + hybridChecker * buffsManager.hybridPowerBonus) * diffMax);
                            }
                            else
                            {
                                diff += buffsManager.dmgFlatBonus;
                                diffMax += buffsManager.dmgFlatBonus;
                                diff += (int)((buffsManager.damageDiff[p.ability2.mana_type] + damageDiffBosses + hybridChecker * buffsManager.hybridPowerBonus) * diff);
                                diffMax += (int)((buffsManager.damageDiff[p.ability2.mana_type] + damageDiffBosses + hybridChecker * buffsManager.hybridPowerBonus) * diffMax);
                            }

                            if (diff <= 0)
                            {
                                diff = 1;
                                diffMax = 1;
                            }
                        }
                        // Here every boss uses the min-max damage line under keywords[1].
                        if (p.isBoss)
                        {
                            diff *= (1 + 1.5f * GM.key_Data.islandNumber);
                            diffMax *= (1 + 1.5f * GM.key_Data.islandNumber);
                            infoText[1].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[1]) + diff.ToString() + "-" + diffMax.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;
                        }
                        else if (p.ability2.t_size > 0)
                        {
                            infoText[1].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[1]) + diff.ToString() + "-" + diffMax.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2]) + diffRange.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[3]) + p.ability2.t_size.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;

                        }
                        else
                        {
                            infoText[1].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[1]) + diff.ToString() + "-" + diffMax.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2]) + diffRange.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;
                        }


                    }
                    else
                    {
                        if (p.isBoss)
                        {
                            infoText[1].GetComponent<TextMeshProUGUI>().text = description;
                        }
                        else if (p.ability2.t_size > 0)
                        {
                            infoText[1].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2]) + diffRange.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[3]) + p.ability2.t_size.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;

                        }
                        else
                        {
                            infoText[1].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2]) + diffRange.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;
                        }
                    }

                }
                //Third ability
                title = LocalizationHelper.GetLocalizedString("AbilityPopup_Names_Table", p.ability3.abilityName);
                description = LocalizationHelper.GetLocalizedString("AbilityPopup_Descriptions_Table", p.ability3.abilityName);

                infoTitle[2].GetComponent<TextMeshProUGUI>().text = title;

                // The third ability follows the same player-side rules and writes into
                // infoText[2]. On the enemy side its range is left as stored.
                diffRange = p.ability3.t_range;
                if (!enemy)
                {
                    if (p.ability3.e_isMove)
                    {
                        if (p.ability3.e_isWalk)
                        {
                            diffRange += buffsManager.movDiff[p.ability3.mana_type];
                            if (diffRange <= 0)
                            {
                                diffRange = 1;
                            }
                        }
                        else
                        {
                            diffRange += buffsManager.flyMovDiff;
                            if (diffRange <= 0)
                            {
                                diffRange = 1;
                            }
                        }


                    }
                    else
                    {
                        if (diffRange != 0)
                        {
                            if (diffRange > 1)
                            {
                                diffRange += buffsManager.spellRangeRangedOnlyDiff;
                            }
                            diffRange += buffsManager.spellRangeDiff;
                            if (diffRange <= 0)
                            {
                                diffRange = 1;
                            }
                        }

                    }

                }

                if (p.ability3.e_shield > 0)
                {

                    diff = (int)p.ability3.e_shield;
                    diffMax = (int)p.ability3.e_shieldMax;
                    if (!enemy)
                    {
                        diff += buffsManager.shieldsFlatBonus;
                        diffMax += buffsManager.shieldsFlatBonus;
                        diff += (int)((buffsManager.shieldDiff[p.ability3.mana_type] + hybridChecker * buffsManager.hybridPowerBonus) * diff);
                        diffMax += (int)((buffsManager.shieldDiff[p.ability3.mana_type] + hybridChecker * buffsManager.hybridPowerBonus) * diffMax);
                        if (diff <= 0)
                        {
                            diff = 1;
                            diffMax = 1;
                        }
                    }
                    if (p.isBoss)
                    {
                        diff *= (1 + 1.5f * GM.key_Data.islandNumber);
                        diffMax *= (1 + 1.5f * GM.key_Data.islandNumber);
                        infoText[2].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[0]) + diff.ToString() + "-" + diffMax.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;
                    }
                    else if (p.ability3.t_size > 0)
                    {
                        infoText[2].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[0]) + diff.ToString() + "-" + diffMax.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2]) + diffRange.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[3]) + p.ability3.t_size.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;

                    }
                    else
                    {
                        infoText[2].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[0]) + diff.ToString() + "-" + diffMax.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2]) + diffRange.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;
                    }
                }
                else
                {
                    if (p.ability3.e_damage > 0)
                    {

                        diff = (int)p.ability3.e_damage;
                        diffMax = (int)p.ability3.e_damageMax;
                        if (!enemy)
                        {
                            if (diffRange == 1 && p.ability3.t_size == 0)
                            {
                                diff += buffsManager.dmgFlatBonus + buffsManager.dmgMeleeFlatBonus;
                                diffMax += buffsManager.dmgFlatBonus + buffsManager.dmgMeleeFlatBonus;
                                diff += (int)((buffsManager.meleeBonus + buffsManager.damageDiff[p.ability3.mana_type] + damageDiffBosses + hybridChecker * buffsManager.hybridPowerBonus) * diff);
                                diffMax += (int)((buffsManager.meleeBonus + buffsManager.damageDiff[p.ability3.mana_type] + damageDiffBosses + hybridChecker * buffsManager.hybridPowerBonus) * diffMax);
                            }
                            else
                            {
                                diff += buffsManager.dmgFlatBonus;
                                diffMax += buffsManager.dmgFlatBonus;
                                diff += (int)((buffsManager.damageDiff[p.ability3.mana_type] + damageDiffBosses + hybridChecker * buffsManager.hybridPowerBonus) * diff);
                                diffMax += (int)((buffsManager.damageDiff[p.ability3.mana_type] + damageDiffBosses + hybridChecker * buffsManager.hybridPowerBonus) * diffMax);
                            }

                            if (diff <= 0)
                            {
                                diff = 1;
                                diffMax = 1;
                            }
                        }
                        else
                        {
                            // Enemy damage on this ability scales by enemyDamageDiff, truncated.
                            // For example, 10-14 at 0.25 adds 2 and 3 for 12-17.
                            diff += (int)(diff * buffsManager.enemyDamageDiff);
                            diffMax += (int)(diffMax * buffsManager.enemyDamageDiff);
                        }

                        if (p.isBoss)
                        {
                            diff *= (1 + 1.5f * GM.key_Data.islandNumber);
                            diffMax *= (1 + 1.5f * GM.key_Data.islandNumber);
                            infoText[2].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[1]) + diff.ToString() + "-" + diffMax.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;
                        }
                        else if (p.ability3.t_size > 0)
                        {
                            infoText[2].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[1]) + diff.ToString() + "-" + diffMax.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2]) + diffRange.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[3]) + p.ability3.t_size.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;

                        }
                        else
                        {
                            infoText[2].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[1]) + diff.ToString() + "-" + diffMax.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2]) + diffRange.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;
                        }


                    }
                    else
                    {
                        if (p.isBoss)
                        {
                            infoText[2].GetComponent<TextMeshProUGUI>().text = description;
                        }
                        else if (p.ability3.t_size > 0)
                        {
                            infoText[2].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2]) + diffRange.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[3]) + p.ability3.t_size.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;

                        }
                        else
                        {
                            infoText[2].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2]) + diffRange.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;
                        }
                    }

                }
                //Fourth ability
                title = LocalizationHelper.GetLocalizedString("AbilityPopup_Names_Table", p.ability4.abilityName);
                description = LocalizationHelper.GetLocalizedString("AbilityPopup_Descriptions_Table", p.ability4.abilityName);

                infoTitle[3].GetComponent<TextMeshProUGUI>().text = title;
                

                // The fourth ability mirrors the third and writes into infoText[3]. Its mana later
                // adds manaDiff2Bosses.
                diffRange = p.ability4.t_range;
                if (!enemy)
                {
                    if (p.ability4.e_isMove)
                    {
                        if (p.ability4.e_isWalk)
                        {
                            diffRange += buffsManager.movDiff[p.ability4.mana_type];
                            if (diffRange <= 0)
                            {
                                diffRange = 1;
                            }
                        }
                        else
                        {
                            diffRange += buffsManager.flyMovDiff;
                            if (diffRange <= 0)
                            {
                                diffRange = 1;
                            }
                        }


                    }
                    else
                    {
                        if (diffRange != 0)
                        {
                            if (diffRange > 1)
                            {
                                diffRange += buffsManager.spellRangeRangedOnlyDiff;
                            }
                            diffRange += buffsManager.spellRangeDiff;
                            if (diffRange <= 0)
                            {
                                diffRange = 1;
                            }
                        }

                    }

                }
                if (p.ability4.e_shield > 0)
                {

                    diff = (int)p.ability4.e_shield;
                    diffMax = (int)p.ability4.e_shieldMax;
                    if (!enemy)
                    {
                        diff += buffsManager.shieldsFlatBonus;
                        diffMax += buffsManager.shieldsFlatBonus;
                        diff += (int)((buffsManager.shieldDiff[p.ability4.mana_type] + hybridChecker * buffsManager.hybridPowerBonus) * diff);
                        diffMax += (int)((buffsManager.shieldDiff[p.ability4.mana_type] + hybridChecker * buffsManager.hybridPowerBonus) * diffMax);
                        if (diff <= 0)
                        {
                            diff = 1;
                            diffMax = 1;
                        }
                    }
                    if (p.isBoss)
                    {
                        diff *= (1 + 1.5f * GM.key_Data.islandNumber);
                        diffMax *= (1 + 1.5f * GM.key_Data.islandNumber);
                        infoText[3].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[0]) + diff.ToString() + "-" + diffMax.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;
                    }
                    else if (p.ability4.t_size > 0)
                    {
                        infoText[3].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[0]) + diff.ToString() + "-" + diffMax.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2]) + diffRange.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[3]) + p.ability4.t_size.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;

                    }
                    else
                    {
                        infoText[3].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[0]) + diff.ToString() + "-" + diffMax.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2]) + diffRange.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;
                    }
                }
                else
                {
                    if (p.ability4.e_damage > 0)
                    {

                        diff = (int)p.ability4.e_damage;
                        diffMax = (int)p.ability4.e_damageMax;
                        if (!enemy)
                        {
                            if (diffRange == 1 && p.ability4.t_size == 0)
                            {
                                diff += buffsManager.dmgFlatBonus + buffsManager.dmgMeleeFlatBonus;
                                diffMax += buffsManager.dmgFlatBonus + buffsManager.dmgMeleeFlatBonus;
                                diff += (int)((buffsManager.meleeBonus + buffsManager.damageDiff[p.ability4.mana_type] + damageDiffBosses + hybridChecker * buffsManager.hybridPowerBonus) * diff);
                                diffMax += (int)((buffsManager.meleeBonus + buffsManager.damageDiff[p.ability4.mana_type] + damageDiffBosses + hybridChecker * buffsManager.hybridPowerBonus) * diffMax);
                            }
                            else
                            {
                                diff += buffsManager.dmgFlatBonus;
                                diffMax += buffsManager.dmgFlatBonus;
                                diff += (int)((buffsManager.damageDiff[p.ability4.mana_type] + damageDiffBosses + hybridChecker * buffsManager.hybridPowerBonus) * diff);
                                diffMax += (int)((buffsManager.damageDiff[p.ability4.mana_type] + damageDiffBosses + hybridChecker * buffsManager.hybridPowerBonus) * diffMax);
                            }

                            if (diff <= 0)
                            {
                                diff = 1;
                                diffMax = 1;
                            }
                        }
                        else
                        {
                            diff += (int)(diff * buffsManager.enemyDamageDiff);
                            diffMax += (int)(diffMax * buffsManager.enemyDamageDiff);
                        }
                        if (p.isBoss)
                        {
                            diff *= (1 + 1.5f * GM.key_Data.islandNumber);
                            diffMax *= (1 + 1.5f * GM.key_Data.islandNumber);
                            infoText[3].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[1]) + diff.ToString() + "-" + diffMax.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;
                        }
                        else if (p.ability4.t_size > 0)
                        {
                            infoText[3].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[1]) + diff.ToString() + "-" + diffMax.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2]) + diffRange.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[3]) + p.ability4.t_size.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;

                        }
                        else
                        {
                            infoText[3].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[1]) + diff.ToString() + "-" + diffMax.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2]) + diffRange.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;
                        }


                    }
                    else
                    {
                        if (p.isBoss)
                        {
                            infoText[3].GetComponent<TextMeshProUGUI>().text = description;
                        }
                        else if (p.ability4.t_size > 0)
                        {
                            infoText[3].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2]) + diffRange.ToString() + System.Environment.NewLine + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[3]) + p.ability4.t_size.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;

                        }
                        else
                        {
                            infoText[3].GetComponent<TextMeshProUGUI>().text = LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2]) + diffRange.ToString() + System.Environment.NewLine + System.Environment.NewLine + description;
                        }
                    }

                }

                // All crystals are hidden first, and then each ability lights its own block of
                // five.
                foreach(GameObject obj in manaCrystals)
                {
                    obj.SetActive(false);
                }

                // Each handler receives the matching ability's tokens, with true as the first
                // argument in every call.
                tokenHandlers[0].UpdateTokenVisuals(true, p.ability1.tokens);
                tokenHandlers[1].UpdateTokenVisuals(true, p.ability2.tokens);
                tokenHandlers[2].UpdateTokenVisuals(true, p.ability3.tokens);
                tokenHandlers[3].UpdateTokenVisuals(true, p.ability4.tokens);

                // Player-side mana: a mana type flagged in manaNotNeeded shows zero. Otherwise
                // manaGenerateDiff moves the value toward zero only when both share a sign,
                // clamped at 0. Cost 3 with diff 1 gives 2, generation -2 with diff -1 gives -1,
                // and cost 3 with diff -1 stays 3.
                if (!enemy)
                {
                    if (buffsManager.manaNotNeeded[p.ability1.mana_type])
                    {
                        manaAbsolute = 0;
                    }
                    else
                    {
                        manaAbsolute = p.ability1.mana_value;
                        if (manaAbsolute < 0 && buffsManager.manaGenerateDiff[p.ability1.mana_type] < 0)
                        {
                            manaAbsolute -= buffsManager.manaGenerateDiff[p.ability1.mana_type];
                            if(manaAbsolute > 0)
                            {
                                manaAbsolute = 0;
                            }
                        }
                        else if(manaAbsolute > 0 && buffsManager.manaGenerateDiff[p.ability1.mana_type] > 0)
                        {
                            manaAbsolute -= buffsManager.manaGenerateDiff[p.ability1.mana_type];
                            if(manaAbsolute < 0)
                            {
                                manaAbsolute = 0;
                            }
                        }
                    }
                    
                }
                else
                {
                    manaAbsolute = p.ability1.mana_value;
                }
                // The sign chooses the net icon. A negative value shows mana_net+ and is flipped
                // positive for the crystal count, a positive value shows mana_net-, and zero shows
                // mana_net0.
                if(manaAbsolute < 0)
                {
                    manaAbsolute *= -1;
                    netManaObjects[0].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net+");
                }
                else if(manaAbsolute > 0)
                {
                    netManaObjects[0].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net-");
                }
                else
                {
                    netManaObjects[0].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net0");
                }

                // mana_type values 0 to 4 map to crystal sprites. Any other type keeps the color
                // set by the previous ability or call.
                if (p.ability1.mana_type == 0)
                {
                    manaColor = "mana_red";
                }
                if (p.ability1.mana_type == 1)
                {
                    manaColor = "mana_green";
                }
                if (p.ability1.mana_type == 2)
                {
                    manaColor = "mana_purple";
                }
                if (p.ability1.mana_type == 3)
                {
                    manaColor = "mana_yellow";
                }
                if (p.ability1.mana_type == 4)
                {
                    manaColor = "mana_blue";
                }
                // One crystal lights per mana point, starting at index 0 for the first ability.
                for (int i = 0; i < manaAbsolute; i++)
                {
                    
                    manaCrystals[i].SetActive(true);
                    manaCrystals[i].GetComponent<Image>().sprite = Resources.Load<Sprite>(manaColor);
                }
                if (!enemy)
                {
                    if (buffsManager.manaNotNeeded[p.ability2.mana_type])
                    {
                        manaAbsolute = 0;
                    }
                    else
                    {
                        // manaDiff1Bosses is added before the generate adjustment. A cost of 2
                        // with absconditumDefeated set becomes 1 before manaGenerateDiff applies.
                        manaAbsolute = p.ability2.mana_value;
                        manaAbsolute += manaDiff1Bosses;
                        if (manaAbsolute < 0 && buffsManager.manaGenerateDiff[p.ability2.mana_type] < 0)
                        {
                            manaAbsolute -= buffsManager.manaGenerateDiff[p.ability2.mana_type];
                            if (manaAbsolute > 0)
                            {
                                manaAbsolute = 0;
                            }
                        }
                        else if (manaAbsolute > 0 && buffsManager.manaGenerateDiff[p.ability2.mana_type] > 0)
                        {
                            manaAbsolute -= buffsManager.manaGenerateDiff[p.ability2.mana_type];
                            if (manaAbsolute < 0)
                            {
                                manaAbsolute = 0;
                            }
                        }
                    }

                }
                else
                {
                    manaAbsolute = p.ability2.mana_value;
                }
                if (manaAbsolute < 0)
                {
                    manaAbsolute *= -1;
                    netManaObjects[1].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net+");
                }
                else if (manaAbsolute > 0)
                {
                    netManaObjects[1].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net-");
                }
                else
                {
                    netManaObjects[1].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net0");
                }
                if (p.ability2.mana_type == 0)
                {
                    manaColor = "mana_red";
                }
                if (p.ability2.mana_type == 1)
                {
                    manaColor = "mana_green";
                }
                if (p.ability2.mana_type == 2)
                {
                    manaColor = "mana_purple";
                }
                if (p.ability2.mana_type == 3)
                {
                    manaColor = "mana_yellow";
                }
                if (p.ability2.mana_type == 4)
                {
                    manaColor = "mana_blue";
                }
                // The second ability's crystals start at index 5, so a cost of 2 lights 5 and 6.
                for (int i = 5; i < (manaAbsolute + 5); i++)
                {
                    
                    manaCrystals[i].SetActive(true);
                    manaCrystals[i].GetComponent<Image>().sprite = Resources.Load<Sprite>(manaColor);
                }

                if (!enemy)
                {
                    if (buffsManager.manaNotNeeded[p.ability3.mana_type])
                    {
                        manaAbsolute = 0;
                    }
                    else
                    {
                        manaAbsolute = p.ability3.mana_value;
                        if (manaAbsolute < 0 && buffsManager.manaGenerateDiff[p.ability3.mana_type] < 0)
                        {
                            manaAbsolute -= buffsManager.manaGenerateDiff[p.ability3.mana_type];
                            if (manaAbsolute > 0)
                            {
                                manaAbsolute = 0;
                            }
                        }
                        else if (manaAbsolute > 0 && buffsManager.manaGenerateDiff[p.ability3.mana_type] > 0)
                        {
                            manaAbsolute -= buffsManager.manaGenerateDiff[p.ability3.mana_type];
                            if (manaAbsolute < 0)
                            {
                                manaAbsolute = 0;
                            }
                        }
                    }

                }
                else
                {
                    manaAbsolute = p.ability3.mana_value;
                }
                if (manaAbsolute < 0)
                {
                    manaAbsolute *= -1;
                    netManaObjects[2].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net+");
                }
                else if (manaAbsolute > 0)
                {
                    netManaObjects[2].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net-");
                }
                else
                {
                    netManaObjects[2].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net0");
                }
                if (p.ability3.mana_type == 0)
                {
                    manaColor = "mana_red";
                }
                if (p.ability3.mana_type == 1)
                {
                    manaColor = "mana_green";
                }
                if (p.ability3.mana_type == 2)
                {
                    manaColor = "mana_purple";
                }
                if (p.ability3.mana_type == 3)
                {
                    manaColor = "mana_yellow";
                }
                if (p.ability3.mana_type == 4)
                {
                    manaColor = "mana_blue";
                }
                // The third ability's crystals start at index 10, so a cost of 3 lights 10 to 12.
                for (int i = 10; i < (manaAbsolute + 10); i++)
                {
                   
                    manaCrystals[i].SetActive(true);
                    manaCrystals[i].GetComponent<Image>().sprite = Resources.Load<Sprite>(manaColor);
                }

                if (!enemy)
                {
                    if (buffsManager.manaNotNeeded[p.ability4.mana_type])
                    {
                        manaAbsolute = 0;
                    }
                    else
                    {
                        manaAbsolute = p.ability4.mana_value;
                        // manaDiff2Bosses is added here before the generate adjustment, matching
                        // the second ability's rule.
                        manaAbsolute += manaDiff2Bosses;
                        if (manaAbsolute < 0 && buffsManager.manaGenerateDiff[p.ability4.mana_type] < 0)
                        {
                            manaAbsolute -= buffsManager.manaGenerateDiff[p.ability4.mana_type];
                            if (manaAbsolute > 0)
                            {
                                manaAbsolute = 0;
                            }
                        }
                        else if (manaAbsolute > 0 && buffsManager.manaGenerateDiff[p.ability4.mana_type] > 0)
                        {
                            manaAbsolute -= buffsManager.manaGenerateDiff[p.ability4.mana_type];
                            if (manaAbsolute < 0)
                            {
                                manaAbsolute = 0;
                            }
                        }
                    }

                }
                else
                {
                    manaAbsolute = p.ability4.mana_value;
                }
                if (manaAbsolute < 0)
                {
                    manaAbsolute *= -1;
                    netManaObjects[3].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net+");
                }
                else if (manaAbsolute > 0)
                {
                    netManaObjects[3].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net-");
                }
                else
                {
                    netManaObjects[3].GetComponent<Image>().sprite = Resources.Load<Sprite>("mana_net0");
                }
                if (p.ability4.mana_type == 0)
                {
                    manaColor = "mana_red";
                }
                if (p.ability4.mana_type == 1)
                {
                    manaColor = "mana_green";
                }
                if (p.ability4.mana_type == 2)
                {
                    manaColor = "mana_purple";
                }
                if (p.ability4.mana_type == 3)
                {
                    manaColor = "mana_yellow";
                }
                if (p.ability4.mana_type == 4)
                {
                    manaColor = "mana_blue";
                }
                // The fourth ability's crystals start at index 15.
                for (int i = 15; i < (manaAbsolute + 15); i++)
                {
                    
                    manaCrystals[i].SetActive(true);
                    manaCrystals[i].GetComponent<Image>().sprite = Resources.Load<Sprite>(manaColor);
                }


            }
        }
    }

    /// <summary>
    /// Shows health and shields against the same max using TextMeshPro rich-text color tags. hp 12,
    /// shields 3 and max 20 give 12/20 above 3/20.
    /// </summary>
    public void ShowHPInfo(int hp, int shields, int max)
    {
        hpText[0].SetActive(true);
        hpText[1].SetActive(true);
        hpText[2].SetActive(true);
        hpText[1].GetComponent<TextMeshProUGUI>().text = "<color=#A7C150>" + hp.ToString() + "/" + max.ToString() + System.Environment.NewLine + "<color=#6DB8D5>" + shields.ToString() + "/" + max.ToString();


    }


    /// <summary>
    /// Hides everything and shows each panel whose buffsInOrder entry equals whichBuff, without
    /// moving it.
    /// </summary>
    public void ShowBuffInfo(buff whichBuff)
    {
        foreach (primalInfoPanel pip in primalInfoPanels)
        {
            pip.obj.SetActive(false);
        }
        foreach (GameObject obj in buffInfoPanels)
        {
            obj.SetActive(false);
        }
        additionalInfo.SetActive(false);
        counter = 0;
        foreach (GameObject obj in buffInfoPanels)
        {
            if (buffsInOrder[counter] == whichBuff)
            {
                buffInfoPanels[counter].SetActive(true);
            }
            counter++;
        }
    }
    /// <summary>
    /// Hides info panels, shop prices, price backdrops and the HP text. additionalInfo, borders and
    /// reroll buttons are left as they are.
    /// </summary>
    public void HideInfo()
    {
        foreach (primalInfoPanel pip in primalInfoPanels)
        {
            pip.obj.SetActive(false);
        }
        foreach (GameObject obj in buffInfoPanels)
        {
            obj.SetActive(false);
        }
        foreach (GameObject obj1 in priceObjects)
        {
            obj1.SetActive(false);
        }
        foreach (GameObject obj1 in priceBackdropObjects)
        {
            obj1.SetActive(false);
        }

        hpText[0].SetActive(false);
        hpText[1].SetActive(false);
        hpText[2].SetActive(false);
    }

    /// <summary>
    /// Returns a base price. For primals (isP true), fixed name lists map to tiers t0, t1 and t2,
    /// and any other name falls to t3. For buffs, the first three tiers of buffsSO map to buff
    /// tiers 1 to 3.
    /// </summary>
    private int AssignPrice(string p, buff b, bool isP)
    {
        if (isP)
        {
            if (p == "AY_NatureSpirit" || p == "JoustingBot" || p == "GunnerBot")
            {
                return GM.price_primal_t0;
            }
            else if (p == "IceGolem" || p == "IceGolem2"
                || p == "Moth" || p == "Moth2"
                || p == "CrystalFrog" || p == "CrystalFrog2"
                || p == "FlowerMan" || p == "FlowerMan2"
                || p == "AZ_Mushroom" || p == "AV_Fungelus" || p == "AT_Raptus" || p == "AU_Instabirepus" || p == "AR_Prodius" || p == "AS_Pulsio"
                || p == "AQ_Carcinos" || p == "AP_Carabus" || p == "AO_Quatropus" || p == "AN_Celebris" || p == "AM_Gavis" || p == "AL_Purales")
            {
                return GM.price_primal_t1;
            }
            else if (p == "AB_Cornus" || p == "AAZ_Haren" || p == "AAY_Venflos" || p == "AAX_Obusto" || p == "AAW_Pastinca"
                || p == "AAV_Brassinca" || p == "AAU_Regia" || p == "AAT_Salia" || p == "AAS_Biduu" || p == "AAR_Fistuuq"
                || p == "AAQ_Gemi" || p == "AAP_Filis" || p == "AAO_Ferrus" || p == "AAN_Ictus" || p == "AAM_Dex" || p == "AAL_Mir"
                || p == "AAK_Vermir" || p == "AAJ_Termis" || p == "AAI_Torquis" || p == "AAH_Burquis")
            {
                return GM.price_primal_t2;
            }
            else
            {
                return GM.price_primal_t3;
            }
        }
        else
        {
            // counter1 holds the tier index while tiers are scanned in order, and the first match
            // wins. A buff found only past the third tier, or not at all, gets 999.
            counter1 = 0;
            foreach (buffTier bt in buffsSO.tiers)
            {
                foreach (singleBuff sb in bt.buffsInTier)
                {
                    if(sb.buff == b)
                    {
                        if(counter1 == 0)
                        {
                            return GM.price_buff_t1;
                        }
                        else if(counter1 == 1)
                        {
                            return GM.price_buff_t2;
                        }
                        else if (counter1 == 2)
                        {
                            return GM.price_buff_t3;
                        }
                    }
                }
                counter1++;
            }
            return 999;
        }

    }

    /// <summary>
    /// After a purchase, hides the taken slot's price and backdrop, recolors every price against
    /// the new cash, and refreshes both currency labels.
    /// </summary>
    private void UpdatePrices(int whichWasTaken)
    {
        counter = 0;
        foreach (GameObject obj in priceObjects)
        {
            if(counter == whichWasTaken)
            {
                obj.SetActive(false);
            }
            if (pricesInShop[counter] > GM.key_Data.cash)
            {
                obj.GetComponent<TextMeshProUGUI>().color = new Color32(174, 59, 47, 255);
            }
            else
            {
                obj.GetComponent<TextMeshProUGUI>().color = new Color32(229, 159, 59, 255);
            }
            counter++;
        }
        counter = 0;
        foreach (GameObject obj in priceBackdropObjects)
        {
            if (counter == whichWasTaken)
            {
                obj.SetActive(false);
            }
            counter++;
        }
        currencies[0].GetComponent<TextMeshProUGUI>().text = GM.key_Data.gems.ToString();
        currencies[1].GetComponent<TextMeshProUGUI>().text = GM.key_Data.cash.ToString();
    }
}
