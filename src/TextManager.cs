/*
 * Shows localized ability popups for combatants on the board, with a left panel fed by team 0 and
 * a right panel fed by team 1. UpdateState copies the four abilities of the entry at
 * lvlMan.listPointer into abilities_left or abilities_right, and ShowAbility later reads those
 * copies by id. A popup therefore reflects the current entry only if UpdateState ran after the
 * pointer moved. ShowAbility builds the body from shield, damage, range and size values plus
 * labels looked up through keywords, then sets the title and passes tokens to the matching
 * OrderbarTokenHandler. Start seeds both arrays with emptyAbility, finds the LevelManager on this
 * GameObject and hides every popup.
 */
using UnityEngine;
using TMPro;

public class TextManager : MonoBehaviour
{
    /// <summary>
    /// ShowAbility indexes this array as follows: 0 is the left ability panel, 1 the right one, 2
    /// opens for id 8 and 3 for id 9. HideAbility deactivates every entry.
    /// </summary>
    public GameObject[] Popup;
    /// <summary>
    /// Index 0 is the left panel's title and index 1 the right one's. Each entry needs a
    /// TextMeshProUGUI component, which is fetched again on every write.
    /// </summary>
    public GameObject[] TitleObj;
    /// <summary>
    /// Body text targets, indexed the same way as TitleObj.
    /// </summary>
    public GameObject[] TextObj;

    /// <summary>
    /// Set in Start by GetComponent on this same GameObject, so a LevelManager must sit beside this
    /// component.
    /// </summary>
    private LevelManager lvlMan;

    /// <summary>
    /// Slots are in the order move 1, move 2, attack 1, attack 2, matching ids 0 to 3 of
    /// ShowAbility. They are refilled only when UpdateState sees a team 0 entry, so they keep the
    /// last team 0 combatant's abilities while team 1 acts.
    /// </summary>
    ability[] abilities_left = new ability[4];
    /// <summary>
    /// Uses the same slot order for team 1 and is read by ids 4 to 7, where the slot is id minus 4.
    /// </summary>
    ability[] abilities_right = new ability[4];

    /// <summary>
    /// Holds the ability picked by the latest ShowAbility call. It keeps the previous pick when the
    /// id falls outside 0 to 7.
    /// </summary>
    ability myAbility;
    /// <summary>
    /// Reset at the start of each ShowAbility call and set by every handled id. If it is still
    /// false at the end, the id matched no case and the fallback text is written.
    /// </summary>
    bool shownSomething;
    /// <summary>
    /// Changed only when UpdateState reads a team 1 entry. It selects the shorter boss layout for
    /// the right panel.
    /// </summary>
    bool boss;

    /// <summary>
    /// Reads the MovePrimal component of the entry at listPointer and copies its four abilities
    /// into the array for that entry's team. An entry whose team is neither 0 nor 1 leaves both
    /// arrays and boss unchanged. The board list must hold an element at listPointer when this
    /// runs.
    /// </summary>
    public void UpdateState()
    {
        if(lvlMan.primalsOnBoardList[lvlMan.listPointer].primalObj.GetComponent<MovePrimal>().team == 0)
        {
            abilities_left[0] = lvlMan.primalsOnBoardList[lvlMan.listPointer].primalObj.GetComponent<MovePrimal>().abilityMove1;
            abilities_left[1] = lvlMan.primalsOnBoardList[lvlMan.listPointer].primalObj.GetComponent<MovePrimal>().abilityMove2;
            abilities_left[2] = lvlMan.primalsOnBoardList[lvlMan.listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack1;
            abilities_left[3] = lvlMan.primalsOnBoardList[lvlMan.listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack2;
        }
        if (lvlMan.primalsOnBoardList[lvlMan.listPointer].primalObj.GetComponent<MovePrimal>().team == 1)
        {
            // boss mirrors the entry's own flag each time a team 1 entry is read, so it is cleared
            // again for a non-boss team 1 entry.
            if (lvlMan.primalsOnBoardList[lvlMan.listPointer].boss)
            {
                boss = true;
            }
            else
                boss = false;

            abilities_right[0] = lvlMan.primalsOnBoardList[lvlMan.listPointer].primalObj.GetComponent<MovePrimal>().abilityMove1;
            abilities_right[1] = lvlMan.primalsOnBoardList[lvlMan.listPointer].primalObj.GetComponent<MovePrimal>().abilityMove2;
            abilities_right[2] = lvlMan.primalsOnBoardList[lvlMan.listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack1;
            abilities_right[3] = lvlMan.primalsOnBoardList[lvlMan.listPointer].primalObj.GetComponent<MovePrimal>().abilityAttack2;
        }
    }

    /// <summary>
    /// Start places this in every slot, so ShowAbility has an ability object to read before
    /// UpdateState first fills a slot.
    /// </summary>
    public ability emptyAbility;

    /// <summary>
    /// Index 0 serves the left panel and index 1 the right. UpdateTokenVisuals gets true with the
    /// ability's tokens when an ability is shown, and false with an empty array otherwise.
    /// </summary>
    public OrderbarTokenHandler[] tokenHandlers;

    /// <summary>
    /// Ids 0 to 3 show left slots and 4 to 7 right slots. Ids 8 and 9 open Popup[2] and Popup[3],
    /// and -1 and -2 show fixed keyword text on the left and right panels. Any other id writes
    /// fallback text to both panels without activating a popup.
    /// </summary>
    public void ShowAbility(int id)
    {
        shownSomething = false;

        // With an empty board list, nothing is shown or changed apart from resetting
        // shownSomething.
        if(lvlMan.primalsOnBoardList.Count > 0)
        {
            // Left panel: the id is used directly as the slot index.
            if(id < 4 && id >= 0)
            {
                Popup[0].SetActive(true);

                if(id == 0)
                {
                    myAbility = abilities_left[0];
                }
                if(id == 1)
                {
                    myAbility = abilities_left[1];
                }
                if(id == 2)
                {
                    myAbility = abilities_left[2];
                }
                if(id == 3)
                {
                    myAbility = abilities_left[3];
                }

                // The name and the description both use abilityName as the key, looked up in two
                // different tables. The title reaches TitleObj only after the body text is
                // written.
                title = LocalizationHelper.GetLocalizedString("AbilityPopup_Names_Table", myAbility.abilityName);
                description = LocalizationHelper.GetLocalizedString("AbilityPopup_Descriptions_Table", myAbility.abilityName);

                // A t_size above zero adds a size line below the range line. In each layout,
                // shield is checked before damage, so an ability with both positive shows only the
                // shield range. Example: e_shield 2, e_shieldMax 4, t_range 3, t_size 1 gives the
                // keywords[0] label then 2-4, the keywords[2] label then 3, the keywords[3] label
                // then 1, a blank line, then the description.
                if (myAbility.t_size > 0)
                {
                    if(myAbility.e_shield > 0)
                    {
                        TextObj[0].GetComponent<TextMeshProUGUI>().text =
                        LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[0])
                        + myAbility.e_shield
                        + "-"
                        + myAbility.e_shieldMax
                        + System.Environment.NewLine
                        + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2])
                        + myAbility.t_range
                        + System.Environment.NewLine
                        + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[3])
                        + myAbility.t_size
                        + System.Environment.NewLine
                        + System.Environment.NewLine
                        + description;

                    }
                    else if (myAbility.e_damage > 0)
                    {
                        // Damage line uses the keywords[1] label followed by e_damage, a dash and
                        // e_damageMax.
                        TextObj[0].GetComponent<TextMeshProUGUI>().text =
                        LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[1])
                        + myAbility.e_damage
                        + "-"
                        + myAbility.e_damageMax
                        + System.Environment.NewLine
                        + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2])
                        + myAbility.t_range
                        + System.Environment.NewLine
                        + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[3])
                        + myAbility.t_size
                        + System.Environment.NewLine
                        + System.Environment.NewLine
                        + description;
                    }
                    else
                    {
                        // With no positive shield or damage value, only the range and size lines
                        // come before the description.
                        TextObj[0].GetComponent<TextMeshProUGUI>().text =
                        LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2])
                        + myAbility.t_range
                        + System.Environment.NewLine
                        + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[3])
                        + myAbility.t_size
                        + System.Environment.NewLine
                        + System.Environment.NewLine
                        + description;
                    }
                }
                else
                {
                    // A t_size of zero or below lands here: the same shield-then-damage checks
                    // apply, but without the size line.
                    if (myAbility.e_shield > 0)
                    {
                        TextObj[0].GetComponent<TextMeshProUGUI>().text =
                        LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[0])
                        + myAbility.e_shield
                        + "-"
                        + myAbility.e_shieldMax
                        + System.Environment.NewLine
                        + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2])
                        + myAbility.t_range
                        + System.Environment.NewLine
                        + System.Environment.NewLine
                        + description;

                    }
                    else if (myAbility.e_damage > 0)
                    {
                        TextObj[0].GetComponent<TextMeshProUGUI>().text =
                        LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[1])
                        + myAbility.e_damage
                        + "-"
                        + myAbility.e_damageMax
                        + System.Environment.NewLine
                        + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2])
                        + myAbility.t_range
                        + System.Environment.NewLine
                        + System.Environment.NewLine
                        + description;
                    }
                    else
                    {
                        // Here only the range line and a blank line come before the description.
                        TextObj[0].GetComponent<TextMeshProUGUI>().text =
                        LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2])
                        + myAbility.t_range
                        + System.Environment.NewLine
                        + System.Environment.NewLine
                        + description;
                    }
                }

                shownSomething = true;
                TitleObj[0].GetComponent<TextMeshProUGUI>().text =
                    title;
                // The left token handler gets true with the shown ability's tokens.
                tokenHandlers[0].UpdateTokenVisuals(true, myAbility.tokens);

            }
            // Right panel: the ids are offset by four, so id 4 reads abilities_right[0] and id 7
            // reads abilities_right[3].
            if(id > 3 && id < 8)
            {
                Popup[1].SetActive(true);

                if(id == 4)
                {
                    myAbility = abilities_right[0];
                }
                if(id == 5)
                {
                    myAbility = abilities_right[1];
                }
                if(id == 6)
                {
                    myAbility = abilities_right[2];
                }
                if(id == 7)
                {
                    myAbility = abilities_right[3];
                }
                title = LocalizationHelper.GetLocalizedString("AbilityPopup_Names_Table", myAbility.abilityName);
                description = LocalizationHelper.GetLocalizedString("AbilityPopup_Descriptions_Table", myAbility.abilityName);

                // Boss entries drop the range and size lines entirely. Only a shield line, a
                // damage line or nothing comes before the description.
                if (boss)
                {
                    if (myAbility.e_shield > 0)
                    {
                        TextObj[1].GetComponent<TextMeshProUGUI>().text =
                        LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[0])
                        + myAbility.e_shield
                        + "-"
                        + myAbility.e_shieldMax
                        + System.Environment.NewLine
                        + System.Environment.NewLine
                        + description;

                    }
                    else if (myAbility.e_damage > 0)
                    {
                        // For id 4 only, three GM flags are tested in order and the first true one
                        // wins. hortensiusOnField and absOnField both label the damage with
                        // keywords[4], while maestitiaOnField uses keywords[5]. Each of these
                        // shows the single e_damage value with no maximum. Other ids, or id 4 with
                        // no flag set, fall through to the usual min-max damage line.
                        if (id == 4 && GM.hortensiusOnField)
                        {
                            TextObj[1].GetComponent<TextMeshProUGUI>().text =
                            LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[4])
                            + myAbility.e_damage
                            + System.Environment.NewLine
                            + System.Environment.NewLine
                            + description;
                        }
                        else if(id == 4 && GM.absOnField)
                        {
                            TextObj[1].GetComponent<TextMeshProUGUI>().text =
                            LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[4])
                            + myAbility.e_damage
                            + System.Environment.NewLine
                            + System.Environment.NewLine
                            + description;
                        }
                        else if(id == 4 && GM.maestitiaOnField)
                        {
                            TextObj[1].GetComponent<TextMeshProUGUI>().text =
                            LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[5])
                            + myAbility.e_damage
                            + System.Environment.NewLine
                            + System.Environment.NewLine
                            + description;
                        }
                        else
                        {
                            TextObj[1].GetComponent<TextMeshProUGUI>().text =
                            LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[1])
                            + myAbility.e_damage
                            + "-"
                            + myAbility.e_damageMax
                            + System.Environment.NewLine
                            + System.Environment.NewLine
                            + description;
                        }
                    }
                    else
                    {
                        // A boss ability with neither shield nor damage shows just its
                        // description, with no stat lines.
                        TextObj[1].GetComponent<TextMeshProUGUI>().text = description;
                    }
                }
                else
                {
                    // Non-boss abilities on the right follow the same layout rules as the left
                    // panel, written to index 1.
                    if (myAbility.t_size > 0)
                    {
                        if (myAbility.e_shield > 0)
                        {
                            TextObj[1].GetComponent<TextMeshProUGUI>().text =
                            LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[0])
                            + myAbility.e_shield
                            + "-"
                            + myAbility.e_shieldMax
                            + System.Environment.NewLine
                            + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2])
                            + myAbility.t_range
                            + System.Environment.NewLine
                            + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[3])
                            + myAbility.t_size
                            + System.Environment.NewLine
                            + System.Environment.NewLine
                            + description;
                        }
                        else if (myAbility.e_damage > 0)
                        {
                            TextObj[1].GetComponent<TextMeshProUGUI>().text =
                            LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[1])
                            + myAbility.e_damage
                            + "-"
                            + myAbility.e_damageMax
                            + System.Environment.NewLine
                            + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2])
                            + myAbility.t_range
                            + System.Environment.NewLine
                            + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[3])
                            + myAbility.t_size
                            + System.Environment.NewLine
                            + System.Environment.NewLine
                            + description;
                        }
                        else
                        {
                            TextObj[1].GetComponent<TextMeshProUGUI>().text =
                            LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2])
                            + myAbility.t_range
                            + System.Environment.NewLine
                            + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[3])
                            + myAbility.t_size
                            + System.Environment.NewLine
                            + System.Environment.NewLine
                            + description;
                        }
                    }
                    else
                    {
                        if (myAbility.e_shield > 0)
                        {
                            TextObj[1].GetComponent<TextMeshProUGUI>().text =
                            LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[0])
                            + myAbility.e_shield
                            + "-"
                            + myAbility.e_shieldMax
                            + System.Environment.NewLine
                            + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2])
                            + myAbility.t_range
                            + System.Environment.NewLine
                            + System.Environment.NewLine
                            + description;

                        }
                        else if (myAbility.e_damage > 0)
                        {
                            TextObj[1].GetComponent<TextMeshProUGUI>().text =
                            LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[1])
                            + myAbility.e_damage
                            + "-"
                            + myAbility.e_damageMax
                            + System.Environment.NewLine
                            + LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2])
                            + myAbility.t_range
                            + System.Environment.NewLine
                            + System.Environment.NewLine
                            + description;
                        }
                        else
                        {
                            TextObj[1].GetComponent<TextMeshProUGUI>().text =
                            LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[2])
                            + myAbility.t_range
                            + System.Environment.NewLine
                            + System.Environment.NewLine
                            + description;
                        }
                    }
                }

                shownSomething = true;
                TitleObj[1].GetComponent<TextMeshProUGUI>().text =
                    title;
                // The title and tokens are set for the right panel in the same way as for the
                // left.
                tokenHandlers[1].UpdateTokenVisuals(true, myAbility.tokens);

            }

            // Ids 8 and 9 only open a popup and clear a token display; they write no title or body
            // text here.
            if(id == 8)
            {
                Popup[2].SetActive(true);
                shownSomething = true;
                tokenHandlers[0].UpdateTokenVisuals(false, new int[0]);
            }

            if(id == 9)
            {
                Popup[3].SetActive(true);
                shownSomething = true;
                tokenHandlers[1].UpdateTokenVisuals(false, new int[0]);
            }

            // Ids -1 and -2 show the keywords[6] body and keywords[7] title on the left and right
            // panels respectively, without reading any ability.
            if (id == -1)
            {
                Popup[0].SetActive(true);
                shownSomething = true;
                TextObj[0].GetComponent<TextMeshProUGUI>().text =
                    LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[6]);
                TitleObj[0].GetComponent<TextMeshProUGUI>().text =
                    LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[7]);
                tokenHandlers[0].UpdateTokenVisuals(false, new int[0]);
            }
            if (id == -2)
            {
                Popup[1].SetActive(true);
                shownSomething = true;
                TextObj[1].GetComponent<TextMeshProUGUI>().text = 
                    LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[6]);
                TitleObj[1].GetComponent<TextMeshProUGUI>().text =
                    LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[7]);
                tokenHandlers[1].UpdateTokenVisuals(false, new int[0]);
            }

            // Reached for ids that matched no case above. Both panels get the keywords[8] body and
            // keywords[9] title and both token displays are cleared, but no popup is activated.
            if (!shownSomething)
            {
                TextObj[0].GetComponent<TextMeshProUGUI>().text =
                    LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[8]);
                TitleObj[0].GetComponent<TextMeshProUGUI>().text =
                    LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[9]);
                TextObj[1].GetComponent<TextMeshProUGUI>().text =
                    LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[8]);
                TitleObj[1].GetComponent<TextMeshProUGUI>().text =
                    LocalizationHelper.GetLocalizedString("BasicWords_Table", keywords[9]);
                tokenHandlers[0].UpdateTokenVisuals(false, new int[0]);
                tokenHandlers[1].UpdateTokenVisuals(false, new int[0]);
            }
        }
    }

    /// <summary>
    /// Keys into BasicWords_Table. ShowAbility reads indices 0 through 9, so the array needs at
    /// least ten entries.
    /// </summary>
    public string[] keywords;

    /// <summary>
    /// Carry the looked-up name and description from the localization lookups to the text writes
    /// within one ShowAbility call.
    /// </summary>
    string title;
    string description;

    /// <summary>
    /// Deactivates every entry of Popup, including Popup[2] and Popup[3]. Text and token displays
    /// are left as they were.
    /// </summary>
    public void HideAbility()
    {
        foreach (GameObject g in Popup)
        {
            g.SetActive(false);
        }
    }

    /// <summary>
    /// Seeding with emptyAbility happens before any UpdateState call can fill slots, and
    /// HideAbility runs last so every popup starts closed.
    /// </summary>
    public void Start()
    {
        for (int i = 0; i < 4; i++)
        {
            abilities_left[i] = emptyAbility;
            abilities_right[i] = emptyAbility;
        }


        lvlMan = GetComponent<LevelManager>();


        HideAbility();
    }
}
