/*
 * Three serializable records describe units. primalToSpawn is the stored form of a unit to create,
 * which Key_Data keeps in its team list, while primalOnBoard and blockadeOnBoard describe units
 * already placed and hold a direct GameObject reference. Each constructor only copies its
 * arguments into fields.
 */
using UnityEngine;

[System.Serializable]
public class primalToSpawn
{
    public int team;
    public string primalName;
    public int health;
    public bool maxHealth;
    public bool boss;

    public primalToSpawn(int team, string primalName, int health, bool maxHealth, bool boss)
    {
        this.team = team;
        this.primalName = primalName;
        this.health = health;
        this.maxHealth = maxHealth;
        this.boss = boss;
    }
}

[System.Serializable]
public class primalOnBoard
{
    public string primalName;
    /// <summary>
    /// primalNumber is a float, unlike the integer team, movement and ability fields.
    /// </summary>
    public float primalNumber;
    public GameObject primalObj;
    public int team;
    public int movDist;
    public bool isDead;
    public bool moved;
    public bool boss;

    public int movAbilityChosen;
    public int attAbilityChosen;
    /// <summary>
    /// The tokens array is stored by reference, so the caller's array and this record share the
    /// same contents.
    /// </summary>
    public int[] tokens;

    public primalOnBoard(string primalName, float primalNumber, GameObject primalObj, int team, int movDist, bool isDead, bool moved, bool boss, int movAbilityChosen, int attAbilityChosen, int[] tokens)
    {
        this.primalName = primalName;
        this.primalNumber = primalNumber;
        this.primalObj = primalObj;
        this.team = team;
        this.movDist = movDist;
        this.isDead = isDead;
        this.moved = moved;
        this.boss = boss;
        this.movAbilityChosen = movAbilityChosen;
        this.attAbilityChosen = attAbilityChosen;
        this.tokens = tokens;
    }
}
[System.Serializable]
public class blockadeOnBoard
{
    public int blockadeHexNumber;
    public GameObject blockadeObj;
    public bool isDead;

    public blockadeOnBoard(int blockadeHexNumber, GameObject blockadeObj, bool isDead)
    {
        this.blockadeHexNumber = blockadeHexNumber;
        this.blockadeObj = blockadeObj;
        this.isDead = isDead;
    }
}
