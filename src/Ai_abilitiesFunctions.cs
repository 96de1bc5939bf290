/*
 * Two serializable data holders with no behaviour beyond constructors that copy each argument into
 * the public field of the same name: AbilityPopup groups three text strings, and Ai_hex groups
 * integer value and damage figures with several reachability and push flags. Being [Serializable]
 * with public fields, both can be stored by Unity's serializer and shown in the inspector when
 * used as fields.
 */
using System;
using UnityEngine;

[Serializable]
public struct AbilityPopup
{
    public string abilityName;
    public string abilityTitle;
    public string abilityDescription;
    public AbilityPopup(string abilityName, string abilityTitle, string abilityDescription)
    {
        this.abilityName = abilityName;
        this.abilityTitle = abilityTitle;
        this.abilityDescription = abilityDescription;
    }
}

[Serializable] // Make this class serializable
public class Ai_hex
{
    /// <summary>
    /// Holds no logic itself; any weighting of value against the damage fields is done by whatever
    /// code fills and reads these instances.
    /// </summary>
    public int value;
    public int damageToBeReceived;
    public int damageToBeDealt;
    public bool canBePushed;
    public bool reachableByMov;
    public bool reachableByMovMe;
    public bool reachableByMovMe1;
    public bool reachableByMovMe2;
    public bool ability2DealMore;

    public Ai_hex(int value, int damageToBeReceived, int damageToBeDealt, bool canBePushed, bool reachableByMov, bool reachableByMovMe, bool reachableByMovMe1, bool reachableByMovMe2, bool ability2DealMore)
    {
        this.value = value;
        this.damageToBeReceived = damageToBeReceived;
        this.damageToBeDealt = damageToBeDealt;
        this.canBePushed = canBePushed;
        this.reachableByMov = reachableByMov;
        this.reachableByMovMe = reachableByMovMe;
        this.reachableByMovMe1 = reachableByMovMe1;
        this.reachableByMovMe2 = reachableByMovMe2;
        this.ability2DealMore = ability2DealMore;
    }
}
