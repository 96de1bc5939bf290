/*
 * Serializable data classes that describe paths, each with a biome and a list of choices carrying
 * encounter odds, map names, primal odds per level and buff tier chances, all held by a PathSO
 * asset edited in the Unity inspector.
 */
using System;
using UnityEngine;



[Serializable]
public class choiceOdds {
    public encounter encounterName;
    public int chance;

    public choiceOdds(encounter encounterName, int chance){
        this.encounterName = encounterName;
        this.chance = chance;
    }
} 

[Serializable]
public class enemyOdds {
    public string primalName;
    public int chance;
}

[Serializable]
public class enemyOddsPerLevel {
    public int howManyPrimals;
    public enemyOdds[] enemyOddsRef;
}

[Serializable]
public class path {
    public string name;
    public biome biomeName;
    public choice[] choices;
    
}

[Serializable]
public class choice {
    public int howManyOptions;
    public choiceOdds[] odds;
    public string[] mapNames;
    public enemyOddsPerLevel enemyPrimalsPerLevel;
    public enemyOddsPerLevel enemyPrimalsPerLevelTier2;
    public enemyOddsPerLevel recruitPrimalsPerLevel;
    public int[] buffTierChance;
}

/// <summary>
/// Adds a create-menu entry so Path Data assets can be made from the editor's Assets menu.
/// </summary>
[CreateAssetMenu(fileName="Path Data", menuName="ScriptableObjects/SpawnManagerScriptableObjectPath", order=1)]
public class PathSO : ScriptableObject {
    public path[] paths;
}
