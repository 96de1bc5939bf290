/*
 * Runs the between-runs upgrade shop, which buys permanent upgrades and heroes with gems and shows
 * what is owned, buyable or out of reach. All purchase state lives in GM.key_Data: a flat bool
 * array of upgrades, a heroesUnlocked list, heroChosen and the gem count. Opening shows a tabbed
 * panel, and each tab's Update method rebuilds the card visuals and the availableToBuy list. A
 * card click goes through a Propose method that records proposedBuy and price and shows
 * HoverPanel, and ConfirmBuy then spends the gems, marks the item owned and refreshes the page and
 * every gem label. Choosing a hero also rewrites the story thresholds that depend on the active
 * hero.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using TMPro;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class Upgrades : MonoBehaviour
{
    public Codex codex;
    public EventManager eventManager;
    /// <summary>
    /// Indexed by tier 0 to 3, so it needs at least four entries; primal and economy cards cost the
    /// tier price and start cards cost twice it.
    /// </summary>
    [SerializeField] private int[] priceRanges;
    [SerializeField] private GameObject upgradesMainObj;
    /// <summary>
    /// When true, gemsText is refreshed alongside gemsTextRegular each time the gem count is shown.
    /// </summary>
    [SerializeField] private bool doesThisInstanceHaveBank;
    [SerializeField] private GameObject gemsText;
    [SerializeField] private GameObject[] gemsTextRegular; //this is for the upgradesMainObj text and the ones in the dialog panels of the vendor/organic crafter
    [SerializeField] private GameObject primalsPanel;
    [SerializeField] private GameObject runEconomyPanel;
    [SerializeField] private GameObject runStartPanel;
    [SerializeField] private GameObject sigilPanel;
    [SerializeField] private GameObject heroesPanel;
    /// <summary>
    /// Indexed 0 to 4 in the same order as the five tabs; the selected tab's ribbon is raised and
    /// recoloured, and HideAllCards lowers all of them.
    /// </summary>
    [SerializeField] private GameObject[] ribbonObjs;
    [SerializeField] private GameObject[] ribbonTextObjs;
    /// <summary>
    /// One highlight per element button; ChangeElementTo indexes it by the element number, which
    /// must be within its length.
    /// </summary>
    [SerializeField] private GameObject[] elementHighlights;
    [SerializeField] private Base_Buildings buildings;

    [HideInInspector]
    public bool upgradesOpen;
    public StatKeeperSO stats;

    /// <summary>
    /// Used only as the running index in UpdateHeroPage, so it keeps the last value after a
    /// refresh.
    /// </summary>
    private int counter;

    /// <summary>
    /// Tab currently shown: 0 primals, 1 economy, 2 run start, 3 sigil, 4 heroes; ConfirmBuy
    /// branches on it to choose between the hero list and the upgrades array.
    /// </summary>
    private int pageOn;
    /// <summary>
    /// On upgrade tabs this is an absolute index into GM.key_Data.upgrades, and on the hero tab it
    /// is a hero index; -1 means nothing proposed.
    /// </summary>
    private int proposedBuy = -1;
    /// <summary>
    /// Scratch value written during page updates; it holds no meaning between calls.
    /// </summary>
    private int tier;
    /// <summary>
    /// Gem cost of the pending purchase, set by a Propose method or ClickHero and subtracted in
    /// ConfirmBuy.
    /// </summary>
    private int price;
    /// <summary>
    /// Element whose 13 primal slots are shown; its block starts at 13 * elemChosen in the upgrades
    /// array.
    /// </summary>
    private int elemChosen;

    private List<bool> availableToBuy; //used on the most recent page update

    /// <summary>
    /// Each card group below is a parallel array indexed by card slot, 13 entries for primals and
    /// economy and at least 12 for start.
    /// </summary>
    [SerializeField] private GameObject[] goldDiscPrimals;
    [SerializeField] private GameObject[] goldDiscEco;
    [SerializeField] private GameObject[] goldDiscStart;

    [SerializeField] private GameObject[] iconsPrimals;
    [SerializeField] private GameObject[] iconsEco;
    [SerializeField] private GameObject[] iconsStart;

    [SerializeField] private GameObject[] descriptionsPrimals;
    [SerializeField] private GameObject[] descriptionsEco;
    [SerializeField] private GameObject[] descriptionsStart;

    [SerializeField] private GameObject[] gemsPrimals;
    [SerializeField] private GameObject[] gemsEco;
    [SerializeField] private GameObject[] gemsStart;

    [SerializeField] private GameObject[] pricesPrimals;
    [SerializeField] private GameObject[] pricesEco;
    [SerializeField] private GameObject[] pricesStart;

    [SerializeField] private GameObject HoverPanel;

    /// <summary>
    /// The hero UI and data arrays are read at the same index as GM.key_Data.heroesUnlocked, so
    /// each must be at least as long as that list.
    /// </summary>
    public Image[] heroImages;
    public TextMeshProUGUI[] heroNameFields;
    public TextMeshProUGUI[] heroDescriptionFields;
    public TextMeshProUGUI[] heroPrices;

    public string[] heroNames;
    public string[] heroDescriptions;
    public Sprite[] heroSprites;
    public Sprite[] heroSpritesH;
    public Sprite[] heroSpritesL;
    public Color32[] heroColors;
    public int[] heroCosts;

    /// <summary>
    /// In demo mode only these card slots can be proposed, and they are the first card of each
    /// group of four; the check uses the slot on the page, not the absolute upgrade index.
    /// </summary>
    List<int> idsLegalInDemo = new List<int> { 0, 4, 8 };
    


    //architecture goes, a primal list, an eco list, and a start list
    private void Start()
    {
 
        // Sets the gem labels once at startup; later changes are pushed by ConfirmBuy, UpdateBank
        // and CheatGems, because nothing polls the value.
        if (doesThisInstanceHaveBank)
        {
            gemsText.GetComponent<TextMeshProUGUI>().text = GM.key_Data.gems.ToString();
        }

        foreach (GameObject text in gemsTextRegular)
        {
            text.GetComponent<TextMeshProUGUI>().text = GM.key_Data.gems.ToString();
        }

    }

    private void OnEnable()
    {
        // Subscribes in OnEnable and unsubscribes in OnDisable as a pair, so a disabled shop does
        // not react to keys and handlers are not added twice when it is enabled again.
        InputManager.LetterIPressedAction.started += On_ToggleUpgradesPanel;
        InputManager.EscPressedAction.started += On_CloseUpgradesPanel;
    }

    private void OnDisable()
    {
        InputManager.LetterIPressedAction.started -= On_ToggleUpgradesPanel;
        InputManager.EscPressedAction.started -= On_CloseUpgradesPanel;
    }

    private void On_ToggleUpgradesPanel(InputAction.CallbackContext context)
    {
        // The actions are hooked on started only, so this check is a second filter that keeps
        // performed or canceled phases out.
        if (!context.started) return;
        ClickUpgradesIcon();
    }

    private void On_CloseUpgradesPanel(InputAction.CallbackContext context)
    {
        if (!context.started) return;
        if (!upgradesOpen) return;
        ClickUpgradesIcon();
    }

    public void ClickUpgradesIcon()
    {
        // While any dialog, primal dialog, reward choice or excess-primal prompt is active, the
        // shop refuses to open or close and plays the empty sound.
        if (GM.showingDialog || GM.showingDialogPrimal || GM.choosingReward || GM.dealingWithExcessPrimal)
        {
            AudioManager.instance.PlaySound("button_empty");
            return;
        }

        AudioManager.instance.PlaySound("button_sound");

        if (upgradesOpen)
        {
            CloseUpgrades();
        }
        else
        {
            OpenUpgrades();
        }
    }

    private void OpenUpgrades() //the initiation of the "regular" bank
    {
        // Other panels are closed first so that only one overlay holds GM.panelOpen at a time.
        codex.CloseCodex();
        eventManager.CloseEventPanel();
        OptionsManager.instance.ClosePanelOverride();

        // Opening always lands on the primals tab with element 0, because ShowPrimalsPage resets
        // both, whatever tab was open last.
        ShowPrimalsPage();

        upgradesMainObj.SetActive(true);
        upgradesOpen = true;

        GM.panelOpen = true;
        AudioManager.instance.ChangePitch(true);
    }

    public void CloseUpgradesButton()
    {
        AudioManager.instance.PlaySound("button_sound");
        CloseUpgrades();
    }

    public void CloseUpgrades() //full closure, no sound
    {
        // Any pending proposal is dismissed silently. proposedBuy is not reset here, but every
        // later purchase path sets it again before ConfirmBuy can be reached.
        StopBuy(false);
        upgradesMainObj.SetActive(false);
        upgradesOpen = false;
        GM.panelOpen = false;
        // Building visuals are refreshed on close so purchases made in the shop show in the world.
        buildings.UpdateBuildingsLook();
        AudioManager.instance.ChangePitch(false);

    }

    #region showing and hiding

    public void ShowPrimalsPage()
    {
        HideAllCards();
        primalsPanel.SetActive(true);

        // The active ribbon is lifted to y 128 from the 116 that HideAllCards sets for every
        // ribbon; HideAllCards must run first or two ribbons would appear selected.
        ribbonObjs[0].transform.position = new Vector3(ribbonObjs[0].transform.position.x, 128, 0);
        ribbonTextObjs[0].GetComponent<TextMeshProUGUI>().color = new Color32(229, 159, 59, 255);

        pageOn = 0;
        // ChangeElementTo both selects element 0 and calls UpdatePrimalsPage, which is why this
        // method needs no refresh of its own.
        ChangeElementTo(0); //to do the updating
    }

    private void UpdatePrimalsPage()
    {
        // Rebuilt from scratch, so its index matches the card slot on this page only until another
        // tab's Update runs.
        availableToBuy = new List<bool>();

        //first, I need to see what the player has already unlocked. 
        //Then, I need to find what the next thing is for each group of 4
        //Then I need to see if the player has the money

        for(int i = 0; i < 13; i++)
        {
            // Case one, already owned: gold disc on, gem cost hidden, description lit, and not
            // buyable again.
            if (GM.key_Data.upgrades[13 * (elemChosen) + (i)])
            {
                goldDiscPrimals[i].SetActive(true);
                iconsPrimals[i].SetActive(true);
                gemsPrimals[i].SetActive(false);
                descriptionsPrimals[i].GetComponent<TextMeshProUGUI>().color = new Color32(197, 209, 203, 255);
                //button not red or off because gem not there!

                availableToBuy.Add(false);

            }

            else if((i == 0 || i == 4 || i == 8) || (i == 1 || i == 2 || i == 3 || i == 5 || i == 6 || i == 7 || i == 9 || i == 10 || i == 11 ) && GM.key_Data.upgrades[13 * elemChosen + (i - 1)])
            {
                goldDiscPrimals[i].SetActive(false);
                iconsPrimals[i].SetActive(true);
                gemsPrimals[i].SetActive(true);
                descriptionsPrimals[i].GetComponent<TextMeshProUGUI>().color = new Color32(86, 111, 119, 255);

                // Example: slot 6 gives 6 % 4 = 2, so it costs priceRanges[2]; slots 0, 4 and 8
                // cost priceRanges[0].
                tier = i % 4;

                pricesPrimals[i].GetComponent<TextMeshProUGUI>().text = priceRanges[tier].ToString();

                // Affordability only colours the price and sets availableToBuy; gems are not
                // touched until ConfirmBuy.
                if(GM.key_Data.gems >= priceRanges[tier])
                {
                    pricesPrimals[i].GetComponent<TextMeshProUGUI>().color = new Color32(197, 209, 203, 255);
                    availableToBuy.Add(true);
                }
                else
                {
                    pricesPrimals[i].GetComponent<TextMeshProUGUI>().color = new Color32(125, 45, 56, 255);
                    availableToBuy.Add(false);
                }

            }

            else if (i == 12 && GM.key_Data.upgrades[13 * (elemChosen) + 1] && GM.key_Data.upgrades[13 * (elemChosen) + 5] && GM.key_Data.upgrades[13 * (elemChosen) + 9])
            {
                goldDiscPrimals[i].SetActive(false);
                iconsPrimals[i].SetActive(true);
                gemsPrimals[i].SetActive(true);
                descriptionsPrimals[i].GetComponent<TextMeshProUGUI>().color = new Color32(86, 111, 119, 255);

                tier = 3;

                pricesPrimals[i].GetComponent<TextMeshProUGUI>().text = priceRanges[tier].ToString();

                if (GM.key_Data.gems >= priceRanges[tier])
                {
                    pricesPrimals[i].GetComponent<TextMeshProUGUI>().color = new Color32(197, 209, 203, 255);
                    availableToBuy.Add(true);
                }
                else
                {
                    pricesPrimals[i].GetComponent<TextMeshProUGUI>().color = new Color32(125, 45, 56, 255);
                    availableToBuy.Add(false);
                }
            }

            else
            {
                goldDiscPrimals[i].SetActive(false);
                iconsPrimals[i].SetActive(false);
                gemsPrimals[i].SetActive(true);
                descriptionsPrimals[i].GetComponent<TextMeshProUGUI>().color = new Color32(86, 111, 119, 255);

                tier = i % 4;

                // Slot 12 reaches this branch when its three prerequisites are not all owned, and
                // 12 % 4 would give tier 0, so it is forced to tier 3 to match its unlock price.
                if(i == 12)
                {
                    tier = 3;
                }

                pricesPrimals[i].GetComponent<TextMeshProUGUI>().text = priceRanges[tier].ToString();

                if (GM.key_Data.gems >= priceRanges[tier])
                {
                    pricesPrimals[i].GetComponent<TextMeshProUGUI>().color = new Color32(197, 209, 203, 255);
                }
                else
                {
                    pricesPrimals[i].GetComponent<TextMeshProUGUI>().color = new Color32(125, 45, 56, 255);
                }

                availableToBuy.Add(false);
            }
        }
    }

    private void UpdateEcoPage()
    {
        // Same four-case logic as the primals page, but the block has a fixed base of 65 in the
        // upgrades array and does not depend on elemChosen.
        availableToBuy = new List<bool>();

        for (int i = 0; i < 13; i++)
        {
            if (GM.key_Data.upgrades[65 + i])
            {
                goldDiscEco[i].SetActive(true);
                iconsEco[i].SetActive(true);
                gemsEco[i].SetActive(false);
                descriptionsEco[i].GetComponent<TextMeshProUGUI>().color = new Color32(197, 209, 203, 255);
                
                availableToBuy.Add(false);
            }

            else if ((i == 0 || i == 4 || i == 8) || (i == 1 || i == 2 || i == 3 || i == 5 || i == 6 || i == 7 || i == 9 || i == 10 || i == 11) && GM.key_Data.upgrades[65 + i - 1])
            {
                goldDiscEco[i].SetActive(false);
                iconsEco[i].SetActive(true);
                gemsEco[i].SetActive(true);
                descriptionsEco[i].GetComponent<TextMeshProUGUI>().color = new Color32(86, 111, 119, 255);

                tier = i % 4;

                pricesEco[i].GetComponent<TextMeshProUGUI>().text = priceRanges[tier].ToString();

                if (GM.key_Data.gems >= priceRanges[tier])
                {
                    pricesEco[i].GetComponent<TextMeshProUGUI>().color = new Color32(197, 209, 203, 255);
                    availableToBuy.Add(true);
                }
                else
                {
                    pricesEco[i].GetComponent<TextMeshProUGUI>().color = new Color32(125, 45, 56, 255);
                    availableToBuy.Add(false);
                }

            }

            else if (i == 12 && GM.key_Data.upgrades[66] && GM.key_Data.upgrades[70] && GM.key_Data.upgrades[74])
            {
                goldDiscEco[i].SetActive(false);
                iconsEco[i].SetActive(true);
                gemsEco[i].SetActive(true);
                descriptionsEco[i].GetComponent<TextMeshProUGUI>().color = new Color32(86, 111, 119, 255);

                tier = 3;

                pricesEco[i].GetComponent<TextMeshProUGUI>().text = priceRanges[tier].ToString();

                if (GM.key_Data.gems >= priceRanges[tier])
                {
                    pricesEco[i].GetComponent<TextMeshProUGUI>().color = new Color32(197, 209, 203, 255);
                    availableToBuy.Add(true);
                }
                else
                {
                    pricesEco[i].GetComponent<TextMeshProUGUI>().color = new Color32(125, 45, 56, 255);
                    availableToBuy.Add(false);
                }
            }

            else
            {
                goldDiscEco[i].SetActive(false);
                iconsEco[i].SetActive(false);
                gemsEco[i].SetActive(true);
                descriptionsEco[i].GetComponent<TextMeshProUGUI>().color = new Color32(86, 111, 119, 255);

                tier = i % 4;

                if (i == 12)
                {
                    tier = 3;
                }

                pricesEco[i].GetComponent<TextMeshProUGUI>().text = priceRanges[tier].ToString();

                if (GM.key_Data.gems >= priceRanges[tier])
                {
                    pricesEco[i].GetComponent<TextMeshProUGUI>().color = new Color32(197, 209, 203, 255);
                }
                else
                {
                    pricesEco[i].GetComponent<TextMeshProUGUI>().color = new Color32(125, 45, 56, 255);
                }

                availableToBuy.Add(false);
            }
        }

    }

    private void UpdateStartPage()
    {
        availableToBuy = new List<bool>();

        // Only 12 cards, base index 78, with no capstone branch; every price is doubled, so slot 3
        // costs priceRanges[3] * 2.
        for (int i = 0; i < 12; i++)
        {
            if (GM.key_Data.upgrades[78 + i])
            {
                goldDiscStart[i].SetActive(true);
                iconsStart[i].SetActive(true);
                gemsStart[i].SetActive(false);
                descriptionsStart[i].GetComponent<TextMeshProUGUI>().color = new Color32(197, 209, 203, 255);
                
                availableToBuy.Add(false);
            }

            else if ((i == 0 || i == 4 || i == 8) || (i == 1 || i == 2 || i == 3 || i == 5 || i == 6 || i == 7 || i == 9 || i == 10 || i == 11) && GM.key_Data.upgrades[78 + i - 1])
            {
                goldDiscStart[i].SetActive(false);
                iconsStart[i].SetActive(true);
                gemsStart[i].SetActive(true);
                descriptionsStart[i].GetComponent<TextMeshProUGUI>().color = new Color32(86, 111, 119, 255);

                tier = i % 4;

                pricesStart[i].GetComponent<TextMeshProUGUI>().text = (priceRanges[tier] * 2).ToString();

                // The doubled price is used for both the affordability test and the label, and
                // ProposeBuyStart doubles it again the same way, so the shown and charged prices
                // agree.
                if (GM.key_Data.gems >= priceRanges[tier] * 2)
                {
                    pricesStart[i].GetComponent<TextMeshProUGUI>().color = new Color32(197, 209, 203, 255);
                    availableToBuy.Add(true);
                }
                else
                {
                    pricesStart[i].GetComponent<TextMeshProUGUI>().color = new Color32(125, 45, 56, 255);
                    availableToBuy.Add(false);
                }

            }

            else
            {
                goldDiscStart[i].SetActive(false);
                iconsStart[i].SetActive(false);
                gemsStart[i].SetActive(true);
                descriptionsStart[i].GetComponent<TextMeshProUGUI>().color = new Color32(86, 111, 119, 255);

                tier = i % 4;

                pricesStart[i].GetComponent<TextMeshProUGUI>().text = (priceRanges[tier] * 2).ToString();

                if (GM.key_Data.gems >= priceRanges[tier] * 2)
                {
                    pricesStart[i].GetComponent<TextMeshProUGUI>().color = new Color32(197, 209, 203, 255);
                }
                else
                {
                    pricesStart[i].GetComponent<TextMeshProUGUI>().color = new Color32(125, 45, 56, 255);
                }

                availableToBuy.Add(false);
            }
        }
        //had to skip the 13th AKA index 12, since it's blank
    }

    private void UpdateHeroPage()
    {
        // Walks heroesUnlocked and uses counter as the index into every parallel hero array, so a
        // hero exists in the UI only if it has an entry in that list.
        counter = 0;
        foreach (bool status in GM.key_Data.heroesUnlocked)
        {
            heroPrices[counter].text = heroCosts[counter].ToString();
            heroDescriptionFields[counter].text = LocalizationHelper.GetLocalizedString("BasicWords_Table", heroDescriptions[counter]);
            heroNameFields[counter].text = heroNames[counter];

            // Three visual states: the chosen hero uses the H sprite and colour 0, other unlocked
            // heroes use the regular sprite and colour 1, and locked heroes use the L sprite,
            // colour 2 and a visible price.
            if (status == true)
            {
                if(GM.key_Data.heroChosen == counter)
                {
                    heroImages[counter].sprite = heroSpritesH[counter];
                    heroDescriptionFields[counter].color = heroColors[0];
                    heroNameFields[counter].color = heroColors[0];
                }

                else
                {
                    heroImages[counter].sprite = heroSprites[counter];
                    heroDescriptionFields[counter].color = heroColors[1];
                    heroNameFields[counter].color = heroColors[1];
                }

                heroPrices[counter].gameObject.SetActive(false);
            }

            else
            {
                heroImages[counter].sprite = heroSpritesL[counter];
                heroPrices[counter].gameObject.SetActive(true);
                heroDescriptionFields[counter].color = heroColors[2];
                heroNameFields[counter].color = heroColors[2];
            }



            // The price colour is set for every hero, owned or not (4 when gems are short, 3
            // otherwise); it only shows for locked heroes because owned heroes hide the price
            // object.
            if (GM.key_Data.gems < heroCosts[counter])
            {
                heroPrices[counter].color = heroColors[4];
            }

            else
            {
                heroPrices[counter].color = heroColors[3];
            }

            counter++;
        }
    }

    public void ChangeElementTo(int which)
    {
        // Every highlight is cleared before the chosen one is turned on, so exactly one stays lit
        // even if the previous selection is unknown.
        for (int i = 0; i < elementHighlights.Length; i++)
        {
            elementHighlights[i].SetActive(false);
        }
        elementHighlights[which].SetActive(true);

        elemChosen = which;
        // The hover frame is hidden because the proposal it marked belonged to the previous
        // element's slots.
        HoverPanel.SetActive(false); //in case it's hovering
        AudioManager.instance.PlaySound("button_sound");

        UpdatePrimalsPage();
    }

    /// <summary>
    /// The tab buttons each follow the same order: sound, HideAllCards, show own panel, raise own
    /// ribbon, set pageOn, refresh. Reordering HideAllCards after the show would hide the new
    /// panel.
    /// </summary>
    public void ShowEco()
    {
        AudioManager.instance.PlaySound("button_sound");
        HideAllCards();
        runEconomyPanel.SetActive(true);

        ribbonObjs[1].transform.position = new Vector3(ribbonObjs[1].transform.position.x, 128, 0);
        ribbonTextObjs[1].GetComponent<TextMeshProUGUI>().color = new Color32(229, 159, 59, 255);
        pageOn = 1;
        UpdateEcoPage();
    }

    public void ShowStart()
    {
        AudioManager.instance.PlaySound("button_sound");
        HideAllCards();
        runStartPanel.SetActive(true);

        ribbonObjs[2].transform.position = new Vector3(ribbonObjs[2].transform.position.x, 128, 0);
        ribbonTextObjs[2].GetComponent<TextMeshProUGUI>().color = new Color32(229, 159, 59, 255);
        pageOn = 2;
        UpdateStartPage();
    }

    /// <summary>
    /// The sigil tab only shows its panel; it does not rebuild availableToBuy, so the list left
    /// from the previous tab stays in place.
    /// </summary>
    public void ShowSigil()
    {
        AudioManager.instance.PlaySound("button_sound");
        HideAllCards();
        sigilPanel.SetActive(true);

        ribbonObjs[3].transform.position = new Vector3(ribbonObjs[3].transform.position.x, 128, 0);
        ribbonTextObjs[3].GetComponent<TextMeshProUGUI>().color = new Color32(229, 159, 59, 255);
        pageOn = 3;
    }

    public void ShowHeroes()
    {
        AudioManager.instance.PlaySound("button_sound");
        HideAllCards();
        heroesPanel.SetActive(true);

        ribbonObjs[4].transform.position = new Vector3(ribbonObjs[4].transform.position.x, 128, 0);
        ribbonTextObjs[4].GetComponent<TextMeshProUGUI>().color = new Color32(229, 159, 59, 255);
        pageOn = 4;
        UpdateHeroPage();
    }

    /// <summary>
    /// Also hides HoverPanel, which dismisses any pending proposal whenever the tab changes.
    /// </summary>
    public void HideAllCards()
    {
        primalsPanel.SetActive(false);
        runEconomyPanel.SetActive(false);
        runStartPanel.SetActive(false);
        sigilPanel.SetActive(false);
        heroesPanel.SetActive(false);

        HoverPanel.SetActive(false);

        foreach (GameObject ribbon in ribbonTextObjs)
        {
            ribbon.GetComponent<TextMeshProUGUI>().color = new Color32(197, 209, 203, 255); //white for unactivated
        }

        foreach (GameObject ribn in ribbonObjs)
        {
            ribn.transform.position = new Vector3(ribn.transform.position.x, 116, 0);
        }
    }

    public void ClickHero(int which)
    {
        // In demo mode hero clicks do nothing at all, including switching between heroes that are
        // already unlocked.
        if(GM.demo)
        {
            AudioManager.instance.PlaySound("button_empty");
            return;
        }

        // Clicking an owned hero makes it active at once with no cost, rewrites the story
        // criteria, and redraws the tab to move the highlight.
        if (GM.key_Data.heroesUnlocked[which] == true)
        {
            GM.key_Data.heroChosen = which;
            ChangeHeroCriteria(which);
            UpdateHeroPage();
            AudioManager.instance.PlaySound("hero_swap");
        }

        else if (heroCosts[which] <= GM.key_Data.gems)
        {
            price = heroCosts[which];
            proposedBuy = which;

            HoverPanel.transform.position = heroImages[which].GetComponent<Transform>().position; //shows the frame
            HoverPanel.SetActive(true);
            AudioManager.instance.PlaySound("button_sound");
        }

        else
        {
            AudioManager.instance.PlaySound("button_empty");
        }
    }

    #endregion

    #region buttons and vestigial buttons






    /// <summary>
    /// The which argument is the card slot 0 to 12 on the current page. It is checked against
    /// availableToBuy from the latest UpdatePrimalsPage, so the page must have been refreshed for
    /// the same element.
    /// </summary>
    public void ProposeBuyPrimal(int which)
    {
        if (GM.demo && !idsLegalInDemo.Contains(which))
        {
            AudioManager.instance.PlaySound("button_empty");
            return;
        }

        if (availableToBuy[which] == false)
        {
            AudioManager.instance.PlaySound("button_empty");
        }

        else
        {
            // Converted to the absolute index, for example element 2 slot 5 gives 13 * 2 + 5 = 31,
            // which ConfirmBuy writes into the upgrades array.
            proposedBuy = 13 * elemChosen + which;

            // This repeats the pricing rule of UpdatePrimalsPage: slot 12 costs tier 3, any other
            // slot costs its slot % 4 tier.
            if (which != 12)
            {
                price = priceRanges[which % 4]; 
            }

            else
            {
                price = priceRanges[3];
            }

            HoverPanel.transform.position = goldDiscPrimals[which].GetComponent<Transform>().position;
            HoverPanel.SetActive(true);
            AudioManager.instance.PlaySound("button_sound");
        }
    }

    public void ProposeBuyEco(int which)
    {
        if (GM.demo && !idsLegalInDemo.Contains(which))
        {
            AudioManager.instance.PlaySound("button_empty");
            return;
        }

        if (availableToBuy[which] == false)
        {
            AudioManager.instance.PlaySound("button_empty");
        }

        else
        {
            // Absolute index is 65 plus the slot, for example slot 4 gives 69, priced at
            // priceRanges[0].
            proposedBuy = 65 + which;

            if (which != 12)
            {
                price = priceRanges[which % 4];
            }

            else
            {
                price = priceRanges[3];
            }

            HoverPanel.transform.position = goldDiscPrimals[which].GetComponent<Transform>().position;
            HoverPanel.SetActive(true);
            AudioManager.instance.PlaySound("button_sound");
        }
    }

    public void ProposeBuyStart(int which)
    {
        if (GM.demo && !idsLegalInDemo.Contains(which))
        {
            AudioManager.instance.PlaySound("button_empty");
            return;
        }

        if (availableToBuy[which] == false)
        {
            AudioManager.instance.PlaySound("button_empty");
        }

        else
        {
            // Absolute index is 78 plus the slot and the charge is doubled. There is no slot-12
            // case because the start page has only 12 cards.
            proposedBuy = 78 + which;
            price = priceRanges[which % 4] * 2;

            HoverPanel.transform.position = goldDiscPrimals[which].GetComponent<Transform>().position;
            HoverPanel.SetActive(true);
            AudioManager.instance.PlaySound("button_sound");
        }
    }

    /// <summary>
    /// Relies on a Propose method or ClickHero having set proposedBuy and price and shown
    /// HoverPanel. It does not check gems again here, because affordability was checked when the
    /// proposal was made.
    /// </summary>
    public void ConfirmBuy()
    {
        if (pageOn == 4)
        {
            // On the hero tab the proposed index unlocks a hero, and hero indices 1 to 4 each also
            // grant their unlock achievement. Hero 0 has none because it needs no purchase.
            GM.key_Data.heroesUnlocked[proposedBuy] = true;

            if(proposedBuy == 3)
            {
                OptionsManager.instance.AddAchievement(EAchievements.UnlockJacob);
            }

            if (proposedBuy == 2)
            {
                OptionsManager.instance.AddAchievement(EAchievements.UnlockAn);
            }

            if (proposedBuy == 4)
            {
                OptionsManager.instance.AddAchievement(EAchievements.UnlockBlake);
            }

            if (proposedBuy == 1)
            {
                OptionsManager.instance.AddAchievement(EAchievements.UnlockIniko);
            }
        }

        else
        {
            GM.key_Data.upgrades[proposedBuy] = true;
        }

        // Gems are charged after the item is marked owned and before the page refresh, so the
        // refreshed page already colours prices against the reduced balance.
        GM.key_Data.gems -= price;
        HoverPanel.SetActive(false);

        // Only the tab that was open is redrawn. The sigil tab (3) has no refresh, and proposedBuy
        // goes back to -1 afterwards.
        if (pageOn == 0)
        {
            UpdatePrimalsPage();
        }
        else if(pageOn == 1)
        {
            UpdateEcoPage();
        }
        else if(pageOn == 2)
        {
            UpdateStartPage();
        }

        else if(pageOn == 4)
        {
            UpdateHeroPage();
        }

        proposedBuy = -1;


        if (doesThisInstanceHaveBank)
        {
            gemsText.GetComponent<TextMeshProUGUI>().text = GM.key_Data.gems.ToString();
        }

        foreach (GameObject text in gemsTextRegular)
        {
            text.GetComponent<TextMeshProUGUI>().text = GM.key_Data.gems.ToString();
        }

        AudioManager.instance.PlaySound("accept_sound");
    }

    /// <summary>
    /// Public way for other code that changes gems to bring every gem label up to date without
    /// touching the cards.
    /// </summary>
    public void UpdateBank()
    {
        if (doesThisInstanceHaveBank)
        {
            gemsText.GetComponent<TextMeshProUGUI>().text = GM.key_Data.gems.ToString();
        }

        foreach (GameObject text in gemsTextRegular)
        {
            text.GetComponent<TextMeshProUGUI>().text = GM.key_Data.gems.ToString();
        }
    }

    /// <summary>
    /// Hides the proposal frame. proposedBuy and price remain set, but the confirm control is
    /// inside the hidden frame, so nothing is charged.
    /// </summary>
    public void StopBuy(bool sound)
    {
        HoverPanel.SetActive(false);
        if(sound)
        {
            AudioManager.instance.PlaySound("button_sound");
        }

    }
    #endregion


    /// <summary>
    /// Adds 50 gems, redraws the primals cards for the current element and updates every gem label.
    /// </summary>
    public void CheatGems()
    {
        GM.key_Data.gems += 50;
        UpdatePrimalsPage();

        if (doesThisInstanceHaveBank)
        {
            gemsText.GetComponent<TextMeshProUGUI>().text = GM.key_Data.gems.ToString();
        }

        foreach (GameObject text in gemsTextRegular)
        {
            text.GetComponent<TextMeshProUGUI>().text = GM.key_Data.gems.ToString();
        }
    }


    /// <summary>
    /// For hero 0 to 4, sets that hero's general threshold true and the other generals false, and
    /// sets that hero's not threshold false and the other nots true. Example: which 2 gives
    /// generalAn true and notAn false, with the other three nots true. Thresholds with any other
    /// criterium are left alone, and a value outside 0 to 4 changes nothing.
    /// </summary>
    private void ChangeHeroCriteria(int which)
    {
        foreach (storyTreshold st in GM.key_Data.storyThresholds)
        {
            if (which == 0)
            {
                if (st.c == criterium.generalSabine)
                {
                    st.reached = true;
                }

                if (st.c == criterium.generalIniko)
                {
                    st.reached = false;
                }

                if (st.c == criterium.generalAn)
                {
                    st.reached = false;
                }

                if (st.c == criterium.generalJacob)
                {
                    st.reached = false;
                }

                if (st.c == criterium.generalBlake)
                {
                    st.reached = false;
                }

                if (st.c == criterium.notSabine)
                {
                    st.reached = false;
                }

                if (st.c == criterium.notIniko)
                {
                    st.reached = true;
                }

                if (st.c == criterium.notAn)
                {
                    st.reached = true;
                }

                if (st.c == criterium.notJacob)
                {
                    st.reached = true;
                }

                if (st.c == criterium.notBlake)
                {
                    st.reached = true;
                }

            }

            if (which == 1)
            {
                if (st.c == criterium.generalSabine)
                {
                    st.reached = false;
                }

                if (st.c == criterium.generalIniko)
                {
                    st.reached = true;
                }

                if (st.c == criterium.generalAn)
                {
                    st.reached = false;
                }

                if (st.c == criterium.generalJacob)
                {
                    st.reached = false;
                }

                if (st.c == criterium.generalBlake)
                {
                    st.reached = false;
                }

                if (st.c == criterium.notSabine)
                {
                    st.reached = true;
                }

                if (st.c == criterium.notIniko)
                {
                    st.reached = false;
                }

                if (st.c == criterium.notAn)
                {
                    st.reached = true;
                }

                if (st.c == criterium.notJacob)
                {
                    st.reached = true;
                }

                if (st.c == criterium.notBlake)
                {
                    st.reached = true;
                }
            }

            if (which == 2)
            {
                if (st.c == criterium.generalSabine)
                {
                    st.reached = false;
                }

                if (st.c == criterium.generalIniko)
                {
                    st.reached = false;
                }

                if (st.c == criterium.generalAn)
                {
                    st.reached = true;
                }

                if (st.c == criterium.generalJacob)
                {
                    st.reached = false;
                }

                if (st.c == criterium.generalBlake)
                {
                    st.reached = false;
                }

                if (st.c == criterium.notSabine)
                {
                    st.reached = true;
                }

                if (st.c == criterium.notIniko)
                {
                    st.reached = true;
                }

                if (st.c == criterium.notAn)
                {
                    st.reached = false;
                }

                if (st.c == criterium.notJacob)
                {
                    st.reached = true;
                }

                if (st.c == criterium.notBlake)
                {
                    st.reached = true;
                }
            }

            if (which == 3)
            {
                if (st.c == criterium.generalSabine)
                {
                    st.reached = false;
                }

                if (st.c == criterium.generalIniko)
                {
                    st.reached = false;
                }

                if (st.c == criterium.generalAn)
                {
                    st.reached = false;
                }

                if (st.c == criterium.generalJacob)
                {
                    st.reached = true;
                }

                if (st.c == criterium.generalBlake)
                {
                    st.reached = false;
                }

                if (st.c == criterium.notSabine)
                {
                    st.reached = true;
                }

                if (st.c == criterium.notIniko)
                {
                    st.reached = true;
                }

                if(st.c == criterium.notAn)
                {
                    st.reached = true;
                }

                if (st.c == criterium.notJacob)
                {
                    st.reached = false;
                }

                if (st.c == criterium.notBlake)
                {
                    st.reached = true;
                }
            }

            if (which == 4)
            {
                if (st.c == criterium.generalSabine)
                {
                    st.reached = false;
                }

                if (st.c == criterium.generalIniko)
                {
                    st.reached = false;
                }

                if (st.c == criterium.generalAn)
                {
                    st.reached = false;
                }

                if (st.c == criterium.generalJacob)
                {
                    st.reached = false;
                }

                if (st.c == criterium.generalBlake)
                {
                    st.reached = true;
                }

                if (st.c == criterium.notSabine)
                {
                    st.reached = true;
                }

                if (st.c == criterium.notIniko)
                {
                    st.reached = true;
                }

                if (st.c == criterium.notAn)
                {
                    st.reached = true;
                }

                if (st.c == criterium.notJacob)
                {
                    st.reached = true;
                }

                if (st.c == criterium.notBlake)
                {
                    st.reached = false;
                }
            }
        }
    }
    /// <summary>
    /// Adds one recruitment and three possible recruitments to every primal's stats in the
    /// StatKeeperSO; it does not refresh any shop page.
    /// </summary>
    public void CheatFillCodex()
    {
        foreach (PrimalStats p in stats.allPrimalsStats)
        {
            p.timesRecruited++;
            p.timesCouldBeRecruited += 3;
        }
    }
}
