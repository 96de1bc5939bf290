using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The team and boon panel of a story run (Flight and FightScene, tag "Equipment"). It shows
/// Key_Data.team with each primal's health and Key_Data.buffs, runs the heal island, and lets the
/// player send one primal away when a recruit makes the team larger than 7.
/// </summary>
public class EquipmentManager : MonoBehaviour
{
    [HideInInspector] public bool equipmentOpen;
    /// <summary>
    /// The rocks backdrop behind the Flight panels (states Rocks_Idle, Rocks_Idle2, Rocks_In and
    /// Rocks_Away).
    /// </summary>
    public GameObject rocksObj;

    [SerializeField] private GameObject equipmentMainObj;
    [SerializeField] private PrimalsSO primalsData;
    [SerializeField] private StatKeeperSO stats;
    /// <summary>
    /// Set in Flight only; the heal island and the excess-primal choice hand back to it.
    /// </summary>
    [SerializeField] private FlightManager fManager;

    /// <summary>
    /// One slot per team member, 8 of them: the team may hold an eighth primal until one is sent
    /// away. Each slot has an Image for the portrait, and an HP_Equipment bar and a leave button
    /// at the same index.
    /// </summary>
    [SerializeField] private GameObject[] primalSlots;
    [SerializeField] private GameObject[] hpBars;
    [SerializeField] private GameObject[] leaveButtons;
    [SerializeField] private GameObject excessPrimalText;

    /// <summary>
    /// One Image per boon slot.
    /// </summary>
    [SerializeField] private GameObject[] buffSlots;
    [SerializeField] private TextMeshProUGUI healText;

    string newPrimalName;

    public void ClickEquipmentIcon()
    {
        // The excess-primal choice keeps the panel open until a primal has left.
        if (GM.showingDialog || GM.showingDialogPrimal || GM.dealingWithExcessPrimal)
        {
            AudioManager.instance.PlaySound("button_empty");
            return;
        }

        AudioManager.instance.PlaySound("button_sound");
        if (equipmentOpen)
        {
            CloseEquipment();
        }
        else
        {
            OpenEquipment();
        }
    }

    void OpenEquipment()
    {
        UpdatePrimals();
        UpdateBuffs();
        equipmentMainObj.SetActive(true);
        equipmentOpen = true;
    }

    public void CloseEquipment()
    {
        if (GM.dealingWithExcessPrimal) return;

        equipmentMainObj.SetActive(false);
        healText.gameObject.SetActive(false);
        equipmentOpen = false;
    }

    public void UpdatePrimals()
    {
        for (int i = 0; i < primalSlots.Length; i++)
        {
            if (i < GM.key_Data.team.Count)
            {
                primalToSpawn member = GM.key_Data.team[i];
                int maxHp = MaxHp(member.primalName);
                primalSlots[i].SetActive(true);
                primalSlots[i].GetComponent<Image>().sprite = Resources.Load<Sprite>("orderbar_portrait_" + member.primalName);
                hpBars[i].SetActive(true);
                hpBars[i].GetComponent<HP_Equipment>().ChangeValue(member.maxHealth ? maxHp : member.health, maxHp);
                leaveButtons[i].SetActive(GM.dealingWithExcessPrimal);
            }
            else
            {
                primalSlots[i].SetActive(false);
                hpBars[i].SetActive(false);
                leaveButtons[i].SetActive(false);
            }
        }
    }

    public void UpdateBuffs()
    {
        for (int i = 0; i < buffSlots.Length; i++)
        {
            if (i < GM.key_Data.buffs.Count)
            {
                buffSlots[i].SetActive(true);
                buffSlots[i].GetComponent<Image>().sprite = Resources.Load<Sprite>("buff_" + GM.key_Data.buffs[i].ToString());
            }
            else
            {
                buffSlots[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Maximum health of a team primal, as the fight scene spawns it: the base hp, raised by the
    /// highest health upgrade of its colour (unless overload[9] is 3) and by the bosses it has beaten.
    /// </summary>
    int MaxHp(string primalName)
    {
        foreach (primalInfo p in primalsData.primalsInfo)
        {
            if (p.primalName != primalName) continue;

            float bossBonus = 0f;
            foreach (PrimalStats s in stats.allPrimalsStats)
            {
                if (s.codeName != primalName) continue;
                if (s.hortensiusDefeated) bossBonus += 0.10f;
                if (s.maestitiaDefeated) bossBonus += 0.05f;
            }

            float diff = 1f;
            if (GM.key_Data.overload[9] != 3)
            {
                for (int tier = 3; tier >= 0; tier--)
                {
                    if (GM.key_Data.upgrades[8 + tier + 13 * p.ability1.mana_type])
                    {
                        diff = 1.1f + 0.1f * tier;
                        break;
                    }
                }
            }
            return (int)(p.hp * (diff + bossBonus));
        }
        return 0;
    }

    /// <summary>
    /// The heal island: every primal regains the share of its maximum health that the island's
    /// tooltip showed, then the map moves on.
    /// </summary>
    public void InitHeal()
    {
        StartCoroutine(Heal(fManager.mm.healAmountInt));
    }

    IEnumerator Heal(int healPercent)
    {
        foreach (primalToSpawn member in GM.key_Data.team)
        {
            if (member.maxHealth) continue;

            int maxHp = MaxHp(member.primalName);
            member.health += (int)(maxHp * healPercent / 100f);
            if (member.health >= maxHp)
            {
                member.health = maxHp;
                member.maxHealth = true;
            }
        }

        AudioManager.instance.PlaySound("new_magic_sharp");
        OpenEquipment();
        healText.text = "+" + healPercent.ToString() + "%";
        healText.gameObject.SetActive(true);
        yield return new WaitForSeconds(2f);

        GM.choosingReward = false;
        fManager.AfterHeal();
    }

    /// <summary>
    /// Opens the panel with a leave button on every primal; the run goes on once one has left.
    /// </summary>
    public void CullExcessPrimal(string newPrimalName)
    {
        this.newPrimalName = newPrimalName;
        GM.dealingWithExcessPrimal = true;
        OpenEquipment();
        excessPrimalText.SetActive(true);
    }

    /// <summary>
    /// The leave button of a team slot. A recruit then does what PrimalInfo.ChoosePrimal left for
    /// this moment: the path moves on and the recruit's dialog follows.
    /// </summary>
    public void LeavePrimal(int slot)
    {
        if (!GM.dealingWithExcessPrimal) return;

        AudioManager.instance.PlaySound("button_sound");
        GM.key_Data.team.RemoveAt(slot);
        GM.dealingWithExcessPrimal = false;
        excessPrimalText.SetActive(false);
        UpdatePrimals();
        OptionsManager.instance.SerializeJson_Save(false);

        if (GM.key_Data.lastEncounter == mapEncounter.recruit)
        {
            CloseEquipment();
            GM.key_Data.pathProgression += 1;
            if (GM.prologue)
            {
                fManager.DialogFlyChatRef();
            }
            else
            {
                fManager.DialogRecruitRef(newPrimalName);
            }
        }
    }
}
