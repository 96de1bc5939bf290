/// <summary>
/// Base upgrades by their index in Key_Data.upgrades. The DreamCatch chain (65 to 68) raises the
/// cash paid for each enemy killed.
/// </summary>
public enum EUpgrade
{
    DreamCatch_UnitCount0 = 65,
    DreamCatch_UnitCount1 = 66,
    DreamCatch_UnitCount2 = 67,
    DreamCatch_UnitCount3 = 68,
}
