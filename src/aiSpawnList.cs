/*
 * Holds one AI draft order: a primal index per slot, matched by lengthRef.
 */
using UnityEngine;

[System.Serializable]
public class aiSpawnList
{
    public int lengthRef;
    public int[] primalSet;
}
