/*
 * Builds the ten-entry turn-order bar and drives its animation. InitializeBar starts
 * ResetAnimation, which waits for the end of the frame, rebuilds listOfContents from
 * LevelManager's primals on board, or from GM.primalsToFetch during placement, and has SetBarElems
 * copy colours, portraits and round numbers onto barElems. tokenHandlers and hpBars are indexed in
 * step with listOfContents. The rebuild coroutines clear the shared alreadyDoingTheThing and
 * GM.takingScreenShot flags when they finish.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using TMPro;

/// <summary>
/// One bar entry: a colour key (blue, red or grey), a name used to load the portrait and a number;
/// non-primal entries use the name empty.
/// </summary>
[Serializable]
public class barElemContent
{
    public bool isPrimal;
    public string mySprite;
    public string primalName;
    public float primalNr;

    public barElemContent(bool isPrimal, string mySprite, string primalName, float primalNr)
    {
        this.isPrimal = isPrimal;
        this.mySprite = mySprite;
        this.primalName = primalName;
        this.primalNr = primalNr;
        
    }
}

public class orderbarManagement : MonoBehaviour
{

public Animator myAnimator;
public List<barElemContent> listOfContents = new List<barElemContent>();
public GameObject objLevelManager;
LevelManager myLevelManager;
public GameObject[] barElems;
public GameObject sampleRect;
public Sprite red,blue,grey;
public Material basicMat, dissolveMat;
public float dissolveTick;
public OrderbarTokenHandler[] tokenHandlers;
public GameObject[] hpBars;
public PrimalsSO primalsSO;
//current screen size
float multiplier;
/// <summary>
/// Offsets of the 16:9 area inside the screen, set in Start together with multiplier.
/// </summary>
int h_adder,w_adder;

float previousSpeed = 1f;

void Start()
{
    GM.takingScreenShot = false;
    myLevelManager = objLevelManager.GetComponent<LevelManager>();
    foreach (GameObject x in hpBars)
    {
        x.SetActive(false);
    }

    // multiplier comes from integer division. Example: at 2560x1080 the ratio is wider than 16:9,
    // so multiplier is 1080/360 = 3, w_adder is (2560 - 1920) / 2 = 320 and h_adder is 0. The
    // equality case matches only when the float ratio equals the constant exactly.
    if ((float)Screen.width / (float)Screen.height == 1.77777778f)
        {
            multiplier = Screen.width / 640;
            h_adder = w_adder = 0;
        }
        else if ((float)Screen.width / (float)Screen.height > 1.77777778f)
        {
            multiplier = Screen.height / 360;
            h_adder = 0;
            w_adder = (Screen.width - (int)(1.77777778f * Screen.height)) / 2;
        }
        else if ((float)Screen.width / (float)Screen.height < 1.77777778f)
        {
            multiplier = Screen.width / 640;
            h_adder = (Screen.height - (int)(0.5625 * Screen.width)) / 2;
            w_adder = 0;
        }
}
void Update()
{
    // Writes the animator speed only when GM.gameSpeed changes.
    if(GM.gameSpeed != previousSpeed)
    {
        previousSpeed = GM.gameSpeed;
        myAnimator.speed = GM.gameSpeed;
    }
}
/// <summary>
/// Blocks another rebuild until the running coroutine clears it.
/// </summary>
bool alreadyDoingTheThing = false;
public void InitializeBar()
{
    if(alreadyDoingTheThing)
        return;
    alreadyDoingTheThing = true;
    StartCoroutine(ResetAnimation());
    GM.someoneDied = false;
}
bool firstPass;
string currentColor;
int maxHp;
int counter;

/// <summary>
/// Fills ten entries starting at LevelManager.listPointer, then wraps to the start, adding a grey
/// empty entry after each pass. Example: three primals with listPointer 1 give 1, 2, empty, 0, 1,
/// 2, empty, 0, 1, 2. Only the first eight entries get tokens; the ninth and tenth hide them.
/// </summary>
public void CreateBarOrder()
{
    foreach (GameObject x in hpBars)
    {
        x.SetActive(false);
    }
    firstPass = true;
    counter = 0;
    listOfContents.Clear();
    while (listOfContents.Count < 10)
    {
        if (firstPass)
        {
            foreach (primalOnBoard x in myLevelManager.primalsOnBoardList)
            {
                if (listOfContents.Count < 10)
                {
                    // counter counts every primal in the first pass, so those before listPointer
                    // are skipped.
                    if(counter >= myLevelManager.listPointer)
                    {
                        if (x.team == 0)
                        {
                            currentColor = "blue";
                        }
                        else
                        {
                            currentColor = "red";
                        }
                        listOfContents.Add(new barElemContent(true, currentColor, x.primalName, x.primalNumber));
                        if (listOfContents.Count > 8)
                        {
                            tokenHandlers[listOfContents.Count - 1].UpdateTokenVisuals(false, null);
                        }
                        else
                        {
                            tokenHandlers[listOfContents.Count - 1].UpdateTokenVisuals(true, x.tokens);
                        }
                    }
                }
                counter += 1;
            }
            firstPass = false;
        }
        else
        {
            foreach (primalOnBoard x in myLevelManager.primalsOnBoardList)
            {
                if (listOfContents.Count < 10)
                {
                    if (x.team == 0)
                    {
                        currentColor = "blue";
                    }
                    else
                    {
                        currentColor = "red";
                    }
                    listOfContents.Add(new barElemContent(true, currentColor, x.primalName, x.primalNumber));
                    if (listOfContents.Count > 8)
                    {
                        tokenHandlers[listOfContents.Count - 1].UpdateTokenVisuals(false, null);
                    }
                    else
                    {
                        tokenHandlers[listOfContents.Count - 1].UpdateTokenVisuals(true, x.tokens);
                    }
                }
            }
        }
        // Runs after every pass, so the loop still ends with an empty primal list, giving ten
        // empty entries.
        if (listOfContents.Count < 10)
        {
            currentColor = "grey";
            listOfContents.Add(new barElemContent(false, currentColor, "empty", 0));
            tokenHandlers[listOfContents.Count - 1].UpdateTokenVisuals(false, null);
        }
    }
}

/// <summary>
/// Builds the bar from the placement queue from primalPlacementPointer on, without wrapping,
/// padding the rest with empty entries. The first nine entries show HP bars, full when maxHealth is
/// set, otherwise the stored health out of the upgraded maximum.
/// </summary>
void CreateBarOrderPrimalPlacement(){
    counter = 0;
    Debug.Log("CreateBarOrderPrimalPlacement");
    listOfContents.Clear();
    foreach(primalToSpawn x in GM.primalsToFetch)
    {
        if (listOfContents.Count < 10)
        {
            if(counter >= myLevelManager.primalPlacementPointer)
            {
                if (x.team == 0)
                {
                    currentColor = "blue";
                }
                else
                {
                    currentColor = "red";
                }
                listOfContents.Add(new barElemContent(true, currentColor, x.primalName, 0));
                if (listOfContents.Count - 1 <= 8){
                    maxHp = GetHpFromName(x.primalName);
                    if(x.maxHealth){
                        hpBars[listOfContents.Count - 1].SetActive(true);
                        hpBars[listOfContents.Count - 1].GetComponent<HP_Equipment>().ChangeValue(maxHp,maxHp);
                    }else{
                        hpBars[listOfContents.Count - 1].SetActive(true);
                        hpBars[listOfContents.Count - 1].GetComponent<HP_Equipment>().ChangeValue(x.health,maxHp);
                    }
                }
            }
            
        }
        counter += 1;
    }
    // Padding can reach index 9, so hpBars needs ten entries.
    while (listOfContents.Count < 10)
    {
        currentColor = "grey";
        listOfContents.Add(new barElemContent(false, currentColor, "empty", 0));
        hpBars[listOfContents.Count - 1].SetActive(false);
    }
}

int adder;
/// <summary>
/// Pairs barElems with listOfContents by index. An unknown colour key keeps the previous element's
/// sprite.
/// </summary>
void SetBarElems()
{
    adder = 1;
    counter = 0;
    foreach (GameObject x in barElems)
    {
        if (listOfContents[counter].mySprite == "blue"){
            mySprite = blue;
        }
        if (listOfContents[counter].mySprite == "red"){
            mySprite = red;
        }
        if (listOfContents[counter].mySprite == "grey"){
            mySprite = grey;
        }
        foreach (Transform y in x.transform)
        {
            if (y.tag == "bar_color")
            {
                y.GetComponent<SpriteRenderer>().sprite = mySprite;
                if (counter > 10)
                {
                    y.GetComponent<SpriteRenderer>().sprite = mySprite;
                    y.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
                }
            }
            if (y.tag == "bar_portrait")
            {
                if (listOfContents[counter].primalName == "empty")
                {
                    y.GetComponent<SpriteRenderer>().sprite = null;
                }
                else
                {
                    y.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("orderbar_portrait_" + listOfContents[counter].primalName);
                }
            }
            // Empty entries within the first eight slots show round numbers outside placement;
            // adder rises after each number, so with roundNum 4 the first shows 5 and the next 6.
            if (y.tag == "canvas")
            {
                if (listOfContents[counter].primalName == "empty" && counter < 8 && !GM.primalsBeingPlaced)
                {
                    y.GetComponent<Canvas>().enabled = true;
                    foreach (Transform z in y.transform)
                    {
                        if (z.tag == "bar_roundnum")
                        {
                            z.GetComponent<TextMeshProUGUI>().text = (GM.roundNum + adder).ToString();
                            adder += 1;
                        }
                    }
                }
                else
                {
                    y.GetComponent<Canvas>().enabled = false;
                }
            }

        }
        counter += 1;
    }
}
    /// <summary>
    /// Uses the longer clip when the entry at index 1 is empty, and closes open tooltips because
    /// the slots move.
    /// </summary>
    public void MoveBar()
    {
        if (listOfContents[1].isPrimal == false)
        {
            myAnimator.Play("OrderbarLongNew");
        }
        else
        {
            myAnimator.Play("OrderbarNew");
        }
        foreach (OrderbarTokenHandler x in tokenHandlers)
        {
            x.ForceHideTooltip();
        }
    }
Sprite mySprite;
Material currentMat;
float fade;
/// <summary>
/// Waiting for the end of the frame lets the frame finish before the stationary clip plays and the
/// bar is rebuilt.
/// </summary>
IEnumerator ResetAnimation()
{
    yield return new WaitForEndOfFrame();
    myAnimator.Play("OrderbarStationary");
    if (GM.primalsBeingPlaced)
    {
        CreateBarOrderPrimalPlacement();
    }
    else
    {
        CreateBarOrder();
    }
    SetBarElems();
    
    GM.takingScreenShot = false;
    alreadyDoingTheThing = false;

}

/// <summary>
/// Returns the primal's hp, raised by the highest owned upgrade for its mana type unless
/// overload[9] is 3. Upgrades sit in blocks of 13 per mana_type, with tiers at offsets 8 to 11.
/// Example: mana_type 2 and hp 100 with upgrades[35] set and [36], [37] clear gives (int)(100*1.2f)
/// = 120. An unmatched name returns the constant at the end.
/// </summary>
int GetHpFromName(string name){
                foreach(primalInfo x in primalsSO.primalsInfo){
                    if(x.primalName == name){
                        if(GM.key_Data.overload[9] == 3){
                                return x.hp;
                        }
                        else
                        {   
                            if(GM.key_Data.upgrades[11 + (13*x.ability1.mana_type)]==true){
                                return (int)(x.hp*1.4f);
                            }else if(GM.key_Data.upgrades[10 + (13*x.ability1.mana_type)]==true){
                                return (int)(x.hp*1.3f);
                            }else if(GM.key_Data.upgrades[9 + (13*x.ability1.mana_type)]==true){
                                return (int)(x.hp*1.2f);
                            }else if(GM.key_Data.upgrades[8 + (13*x.ability1.mana_type)]==true){
                                return (int)(x.hp*1.1f);
                            }else
                            {
                                return x.hp;
                            }   
                        }
                    }
                }

    return 69;
}

/// <summary>
/// Tokens are hidden, then the wait for the end of frame lets rendering finish before ReadPixels
/// copies a 640x64 band, scaled by multiplier and shifted by the offsets, into sampleRect's sprite.
/// </summary>
IEnumerator TakeScreenShot()
{
    foreach (OrderbarTokenHandler x in tokenHandlers)
    {
        x.HideTokens();
    }
    yield return new WaitForEndOfFrame();

        int taken_width = 640 * (int)multiplier;
        int taken_height = 64 * (int)multiplier;
        var tex = new Texture2D(taken_width, taken_height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0 * multiplier + w_adder, 296 * multiplier + h_adder, taken_width, taken_height), 0, 0);  // YOU CAN CHANGE THIS TO GET THE PORTIONS OF SCREEN YOU WANT
        tex.Apply();
        sampleRect.GetComponent<SpriteRenderer>().material = basicMat;
        sampleRect.GetComponent<SpriteRenderer>().sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f), 1 * multiplier);
        sampleRect.GetComponent<SpriteRenderer>().color = new Color(255, 255, 255, 255);
}
    /// <summary>
    /// Rebuilds the bar behind the captured image, then after another 0.3 seconds hides the image,
    /// restores tokens and clears both busy flags.
    /// </summary>
    IEnumerator ShowScreenShot()
    {
        yield return new WaitForSeconds(0.5f);
        if (GM.primalsBeingPlaced)
        {
            CreateBarOrderPrimalPlacement();
        }
        else
        {
            CreateBarOrder();
        }
        SetBarElems();
        yield return new WaitForSeconds(0.3f);

        sampleRect.GetComponent<SpriteRenderer>().color = new Color(255, 255, 255, 0);
    
    foreach (OrderbarTokenHandler x in tokenHandlers)
    {
        x.ShowTokens();
    }
    GM.takingScreenShot = false;
    alreadyDoingTheThing = false;
    }
    /// <summary>
    /// fade drops from 1 by dissolveTick every 0.01 seconds, so a tick of 0.05 takes twenty steps;
    /// clamping makes the last value sent 0. The loop ends only if dissolveTick is positive.
    /// </summary>
    IEnumerator ShowScreenShotDead()
    {
        yield return new WaitForSeconds(0.3f);
        if (GM.primalsBeingPlaced)
        {
            CreateBarOrderPrimalPlacement();
        }
        else
        {
            CreateBarOrder();
        }
        SetBarElems();
        fade = 1;
        currentMat = sampleRect.gameObject.GetComponent<SpriteRenderer>().material = dissolveMat;
        AudioManager.instance.PlaySound("dissolve_sound");
        while (fade > 0)
        {
            fade -= dissolveTick;
            if (fade < 0)
            {
                fade = 0;
            }
            currentMat.SetFloat("_Fade", fade);
            yield return new WaitForSeconds(0.01f);
        }
        sampleRect.GetComponent<SpriteRenderer>().color = new Color(255, 255, 255, 0);
        foreach (OrderbarTokenHandler x in tokenHandlers)
        {
            x.ShowTokens();
        }
        GM.takingScreenShot = false;
        alreadyDoingTheThing = false;
    }
}
