/*
 * Stores a list of map settings in a ScriptableObject asset made from the editor's Create menu.
 * Each serializable mapParameter entry is filled field by field, either by its constructor or in
 * the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class mapParameter
{
    public string name;
    public string biomName;
    public bool mapMadeByHand;
    public string mapHexList;
    public float aiAggroAddon;
    public int grid_size;
    public int arena_size_multiplier;
    public int blockageHp;

    public mapParameter(string name, string biomName, bool mapMadeByHand, string mapHexList, float aiAggroAddon, int grid_size, int arena_size_multiplier, int blockageHp)
    {
        this.name = name;
        this.biomName = biomName;
        this.mapMadeByHand = mapMadeByHand;
        this.mapHexList = mapHexList;
        this.aiAggroAddon = aiAggroAddon;
        this.grid_size = grid_size;
        this.arena_size_multiplier = arena_size_multiplier;
        this.blockageHp = blockageHp;
    }
}

[CreateAssetMenu(fileName = "Map Data", menuName = "ScriptableObjects/SpawnManagerScriptableObject", order = 1)]
public class MapSO : ScriptableObject
{
    /// <summary>
    /// Editable in the Inspector because mapParameter is marked Serializable; an empty array means
    /// no maps are defined.
    /// </summary>
    public mapParameter[] mapParameters;
}
