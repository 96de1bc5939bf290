/*
 * Shows the status tokens of one turn-order bar entry and a tooltip for the token under the
 * pointer. UpdateTokenVisuals walks a list of token values, turns on one slot per nonzero value
 * and has ChangeSprite pick the sprite and record the token kind in lastList. OnHoverEnter later
 * reads lastList to fill the tooltip. lastShowing links hover enter and exit, so only leaving the
 * shown token closes the panel, and wasActive lets ShowTokens restore the group only if the last
 * update showed it.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OrderbarTokenHandler : MonoBehaviour
{

    /// <summary>
    /// Kinds recorded per slot in lastList; none makes OnHoverEnter hide the panel.
    /// </summary>
    enum tokenName {none, fire, taunt, empower, weaken, block, pierce,speed,slow,sturdy,stun};

    public GameObject allTokensObj;
    /// <summary>
    /// Slots are filled left to right. A SpriteRenderer on a slot selects the sprite path in
    /// ChangeSprite; otherwise an Image makes it set the sprite on the same index of tokenObjs2.
    /// </summary>
    public GameObject[] tokenObjs;
    public GameObject[] tokenObjs2;
    /// <summary>
    /// ChangeSprite indexes these 0 to 9 as fire, taunt, sturdy, stun, speed, slow, empower,
    /// weaken, block and pierce.
    /// </summary>
    public Sprite[] tokenSprs;

    /// <summary>
    /// Token kind shown in each visible slot, by slot index; it needs room for every nonzero value
    /// in a tokenList.
    /// </summary>
    tokenName[] lastList = new tokenName[6];

    public GameObject panelDesc;
    public TextMeshProUGUI title, description;

    int lastShowing = -1; //index of the token whose tooltip is shown, so it can turn off
    /// <summary>
    /// Non-primal entries hide the whole group. Otherwise each position in tokenList is a token
    /// category and its value the sign (1 or -1), and zeros are skipped so visible slots stay
    /// packed. Example: {0,1,0,-1,0,0} puts taunt in slot 0 (position 1, value 1) and slow in slot
    /// 1 (position 3, value -1), leaving counter at 2.
    /// </summary>
    public void UpdateTokenVisuals(bool isPrimal, int[] tokenList) {
        if (!isPrimal)
        {
            allTokensObj.SetActive(false);
            wasActive = false;
            return;
        }
        allTokensObj.SetActive(true);
        wasActive = true;
        // Every slot starts hidden so slots left over from a longer earlier list disappear.
        foreach(GameObject x in tokenObjs){
            x.SetActive(false);
        }
        counter = 0;
        listPos = 0;
        foreach(int x in tokenList){
            // Cleared before ChangeSprite, so a value with no matching case (anything but 1, or -1
            // at positions 0 and 1) leaves the slot as none and its tooltip hidden.
            lastList[counter] = tokenName.none;
            if(x != 0){
                tokenObjs[counter].SetActive(true);
                ChangeSprite(counter, x, listPos);
                counter += 1;
            }
            listPos+=1;
        }

    }
    /// <summary>
    /// counter is the next visible slot and listPos the position in tokenList; ChangeSprite reads
    /// the listPos field directly.
    /// </summary>
    int counter;
    int listPos;

    /// <summary>
    /// The conditions test the listPos field, which equals the listpos argument at each call from
    /// UpdateTokenVisuals. At most one case matches, setting the sprite index and the recorded kind
    /// together.
    /// </summary>
    void ChangeSprite(int tokenNumber, int tokenValue, int listpos)//listpos: 0 -> fire // 1 -> taunt // 2 -> sturdy/stun // 3 -> speed/slow // 4 -> empower/weaken // 5 -> block/pierce
    {
        if(tokenObjs[tokenNumber].GetComponent<SpriteRenderer>() != null){
            if (listPos == 0 && tokenValue == 1)
            {
            tokenObjs[tokenNumber].GetComponent<SpriteRenderer>().sprite = tokenSprs[0];
            lastList[tokenNumber] = tokenName.fire;
            }
            if (listPos == 1 && tokenValue == 1)
            {
            tokenObjs[tokenNumber].GetComponent<SpriteRenderer>().sprite = tokenSprs[1];
            lastList[tokenNumber] = tokenName.taunt;
            }
            if (listPos == 2 && tokenValue == 1)
            {
            tokenObjs[tokenNumber].GetComponent<SpriteRenderer>().sprite = tokenSprs[2];
            lastList[tokenNumber] = tokenName.sturdy;
            }
            if (listPos == 2 && tokenValue == -1)
            {
            tokenObjs[tokenNumber].GetComponent<SpriteRenderer>().sprite = tokenSprs[3];
            lastList[tokenNumber] = tokenName.stun;
            }
            if (listPos == 3 && tokenValue == 1)
            {
            tokenObjs[tokenNumber].GetComponent<SpriteRenderer>().sprite = tokenSprs[4];
            lastList[tokenNumber] = tokenName.speed;
            }
            if (listPos == 3 && tokenValue == -1)
            {
            tokenObjs[tokenNumber].GetComponent<SpriteRenderer>().sprite = tokenSprs[5];
            lastList[tokenNumber] = tokenName.slow;
            }
            if (listPos == 4 && tokenValue == 1)
            {
            tokenObjs[tokenNumber].GetComponent<SpriteRenderer>().sprite = tokenSprs[6];
            lastList[tokenNumber] = tokenName.empower;
            }
            if (listPos == 4 && tokenValue == -1)
            {
            tokenObjs[tokenNumber].GetComponent<SpriteRenderer>().sprite = tokenSprs[7];
            lastList[tokenNumber] = tokenName.weaken;
            }
            if (listPos == 5 && tokenValue == 1)
            {
            tokenObjs[tokenNumber].GetComponent<SpriteRenderer>().sprite = tokenSprs[8];
            lastList[tokenNumber] = tokenName.block;
            }
            if (listPos == 5 && tokenValue == -1)
            {
            tokenObjs[tokenNumber].GetComponent<SpriteRenderer>().sprite = tokenSprs[9];
            lastList[tokenNumber] = tokenName.pierce;
            }
        }else if(tokenObjs[tokenNumber].GetComponent<Image>() != null){
            if (listPos == 0 && tokenValue == 1)
            {
            tokenObjs2[tokenNumber].GetComponent<Image>().sprite = tokenSprs[0];
            lastList[tokenNumber] = tokenName.fire;
            }
            if (listPos == 1 && tokenValue == 1)
            {
            tokenObjs2[tokenNumber].GetComponent<Image>().sprite = tokenSprs[1];
            lastList[tokenNumber] = tokenName.taunt;
            }
            if (listPos == 2 && tokenValue == 1)
            {
            tokenObjs2[tokenNumber].GetComponent<Image>().sprite = tokenSprs[2];
            lastList[tokenNumber] = tokenName.sturdy;
            }
            if (listPos == 2 && tokenValue == -1)
            {
            tokenObjs2[tokenNumber].GetComponent<Image>().sprite = tokenSprs[3];
            lastList[tokenNumber] = tokenName.stun;
            }
            if (listPos == 3 && tokenValue == 1)
            {
            tokenObjs2[tokenNumber].GetComponent<Image>().sprite = tokenSprs[4];
            lastList[tokenNumber] = tokenName.speed;
            }
            if (listPos == 3 && tokenValue == -1)
            {
            tokenObjs2[tokenNumber].GetComponent<Image>().sprite = tokenSprs[5];
            lastList[tokenNumber] = tokenName.slow;
            }
            if (listPos == 4 && tokenValue == 1)
            {
            tokenObjs2[tokenNumber].GetComponent<Image>().sprite = tokenSprs[6];
            lastList[tokenNumber] = tokenName.empower;
            }
            if (listPos == 4 && tokenValue == -1)
            {
            tokenObjs2[tokenNumber].GetComponent<Image>().sprite = tokenSprs[7];
            lastList[tokenNumber] = tokenName.weaken;
            }
            if (listPos == 5 && tokenValue == 1)
            {
            tokenObjs2[tokenNumber].GetComponent<Image>().sprite = tokenSprs[8];
            lastList[tokenNumber] = tokenName.block;
            }
            if (listPos == 5 && tokenValue == -1)
            {
            tokenObjs2[tokenNumber].GetComponent<Image>().sprite = tokenSprs[9];
            lastList[tokenNumber] = tokenName.pierce;
            }
        }
    }


    /// <summary>
    /// Opens the panel only when nothing was showing, then records the slot even if it holds none,
    /// in which case the panel closes again. Each kind maps to a fixed pair of title and
    /// description keys in BasicWords_Table.
    /// </summary>
    public void OnHoverEnter(int which){
        Debug.Log("Hovering On Token");
        if(lastShowing == -1){
           panelDesc.SetActive(true); 
		}
        lastShowing = which;
        if(lastList[which] == tokenName.none){
            panelDesc.SetActive(false);
        }
        else if(lastList[which] == tokenName.fire){
            title.text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "token_0");
            description.text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "token_desc_0");
        }else if(lastList[which] == tokenName.taunt){
            title.text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "token_5");
            description.text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "token_desc_5");
        }else if(lastList[which] == tokenName.sturdy){
            title.text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "token_1");
            description.text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "token_desc_1");
        }else if(lastList[which] == tokenName.stun){
            title.text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "token_6");
            description.text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "token_desc_6");
        }else if(lastList[which] == tokenName.speed){
            title.text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "token_2");
            description.text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "token_desc_2");
        }else if(lastList[which] == tokenName.slow){
            title.text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "token_7");
            description.text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "token_desc_7");
        }else if(lastList[which] == tokenName.empower){
            title.text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "token_3");
            description.text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "token_desc_3");
        }else if(lastList[which] == tokenName.weaken){
            title.text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "token_8");
            description.text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "token_desc_8");
        }else if(lastList[which] == tokenName.block){
            title.text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "token_4");
            description.text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "token_desc_4");
        }else if(lastList[which] == tokenName.pierce){
            title.text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "token_9");
            description.text = LocalizationHelper.GetLocalizedString("BasicWords_Table", "token_desc_9");
        }
    }

    /// <summary>
    /// Exits from a slot other than the one shown are ignored, so leaving an old token after
    /// entering a new one keeps the new tooltip open.
    /// </summary>
    public void OnHoverExit(int which){
        if(lastShowing == which){
            panelDesc.SetActive(false);
            lastShowing = -1;
        }
    }

    /// <summary>
    /// Resets lastShowing so the next hover reopens the panel.
    /// </summary>
    public void ForceHideTooltip(){
        panelDesc.SetActive(false);
        lastShowing = -1;
    }

    /// <summary>
    /// wasActive is left as it is so ShowTokens can restore the group.
    /// </summary>
    public void HideTokens(){
        allTokensObj.SetActive(false);
    }
    /// <summary>
    /// Set by UpdateTokenVisuals; stops ShowTokens from revealing tokens for a non-primal entry.
    /// </summary>
    bool wasActive = false;
    public void ShowTokens(){
        if(wasActive)
            allTokensObj.SetActive(true);
    }
}
