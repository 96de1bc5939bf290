/*
 * Holds buff data as an editor-created asset: an array of tiers, each listing entries that pair a
 * buff with an integer weight and criteria, each criterion pairing a determinant with an integer
 * amount.
 */
using UnityEngine;

[CreateAssetMenu (fileName = "Buffs Data", menuName = "ScriptableObjects/SpawnManagerScriptableObject_Buffs", order = 1)]
public class BuffsSO : ScriptableObject 
{
    public buffTier[] tiers;
}

/// <summary>
/// Serializable so Unity saves these nested arrays inside the asset and shows them in the
/// inspector.
/// </summary>
[System.Serializable]
public class buffTier
{
    public singleBuff[] buffsInTier;
}

[System.Serializable]
public class singleBuff
{
    public buff buff;
    public int weight;
    public buffCriterium[] buffCriteria;

    public singleBuff(buff buff, int weight, buffCriterium[] buffCriteria)
    {
        this.buff = buff;
        this.weight = weight;
        this.buffCriteria = buffCriteria;
    }
}

[System.Serializable]
public class buffCriterium
{
    public buffDeterminant determinant;
    public int amount;

    public buffCriterium(buffDeterminant determinant, int amount)
    {
        this.determinant = determinant;
        this.amount = amount;
    }
}
