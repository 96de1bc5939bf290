using UnityEngine;

/// <summary>
/// The kind of hex an ability can target, such as "Plain", "Taken" or "FromIce".
/// </summary>
[System.Serializable]
public class HexTypeIDField
{
    public string value;
}
