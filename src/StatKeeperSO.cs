using UnityEngine;

/// <summary>
/// The codex records of every primal, in atlas order.
/// </summary>
[CreateAssetMenu(fileName = "StatKeeper", menuName = "ScriptableObjects/StatKeeperScriptableObject", order = 1)]
public class StatKeeperSO : ScriptableObject
{
    public PrimalStats[] allPrimalsStats;
}
