/*
 * Holds per-primal setup data as serializable classes, so Unity can edit it in the inspector and
 * store it in a ScriptableObject asset. PrimalsSO keeps an array of primalInfo entries. Each entry
 * pairs a prefab GameObject and its base numbers with soundReference entries and four ability
 * slots. An ability is plain data, filled either in the inspector or through its constructor.
 */
using UnityEngine;

[System.Serializable]
public class ability{
    public string abilityName;
    public int t_size;
    public int t_range;
    public HexTypeIDField t_type;
    public bool t_includeOrigin;
    public bool t_enemies;
    public bool t_includeBlockade;
    public int mana_type;
    public int mana_value;
    public bool e_isMove;
    public bool e_isWalk;
    public int e_damage;
    public int e_damageMax;
    public int e_shield;
    public int e_shieldMax;
    public bool e_isPush;
    public string e_element;
    public SpellTypeIDField e_spellType;
    public string e_hexInteraction;
    public string whatAnimation;
    public string hexIcon;
    public string hexIconOverride;
    public int[] tokens;

    /// <summary>
    /// Copies each argument into the field of the same name, in declaration order. The tokens array
    /// is stored by reference, so later changes to the passed array show through this ability.
    /// </summary>
    public ability(string abilityName, int t_size, int t_range, HexTypeIDField t_type, bool t_includeOrigin, bool t_enemies, bool t_includeBlockade, int mana_type, int mana_value, bool e_isMove, bool e_isWalk, int e_damage, int e_damageMax, int e_shield, int e_shieldMax, bool e_isPush, string e_element, SpellTypeIDField e_spellType, string e_hexInteraction, string whatAnimation, string hexIcon, string hexIconOverride, int[] tokens){
        this.abilityName = abilityName;
        this.t_size = t_size;
        this.t_range = t_range;
        this.t_type = t_type;
        this.t_includeOrigin = t_includeOrigin;
        this.t_enemies = t_enemies;
        this.t_includeBlockade = t_includeBlockade;
        this.mana_type = mana_type;
        this.mana_value = mana_value;
        this.e_isMove = e_isMove;
        this.e_isWalk = e_isWalk;
        this.e_damage = e_damage;
        this.e_damageMax = e_damageMax;
        this.e_shield = e_shield;
        this.e_shieldMax = e_shieldMax;
        this.e_isPush = e_isPush;
        this.e_element = e_element;
        this.e_spellType = e_spellType;
        this.e_hexInteraction = e_hexInteraction;
        this.whatAnimation = whatAnimation;
        this.hexIcon = hexIcon;
        this.hexIconOverride = hexIconOverride;
        this.tokens = tokens;
    }
}

[System.Serializable]
public class soundReference{
    public soundType s_type;
    public string s_name;
}

[System.Serializable]
public class primalInfo
{
    public string primalName;
    public GameObject primal;
    public int movDist;
    public int hp;
    public int canvasAdjust;
    public bool isBoss;
    public soundReference[] sounds;
    /// <summary>
    /// The four slots are separate fields rather than an array, so every primal has exactly four
    /// ability slots, each of which may stay at its default.
    /// </summary>
    public ability ability1;
    public ability ability2;
    public ability ability3;
    public ability ability4;

}

/// <summary>
/// fileName sets the default name for a new asset, menuName sets its path under the Assets &gt;
/// Create menu, and order sets its position there.
/// </summary>
[CreateAssetMenu(fileName = "Primals Data", menuName = "ScriptableObjects/SpawnManagerScriptableObject2", order = 1)]
public class PrimalsSO : ScriptableObject
{
    public primalInfo[] primalsInfo;
}
