using UnityEngine;

/// <summary>
/// The spell an ability casts, such as "Hit", "Buff" or "Line".
/// </summary>
[System.Serializable]
public class SpellTypeIDField
{
    public string value;
}
