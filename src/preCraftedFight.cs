using UnityEngine;

/// <summary>
/// A planned fight: the map to generate and the code names of the enemies.
/// </summary>
[System.Serializable]
public class preCraftedFight
{
    public string mapToGenerate;
    public string[] enemiesToSpawn;

    public preCraftedFight(string mapToGenerate, string[] enemiesToSpawn)
    {
        this.mapToGenerate = mapToGenerate;
        this.enemiesToSpawn = enemiesToSpawn;
    }
}
