using UnityEngine;

/// <summary>
/// One row of the island map: the encounter in each of its four columns.
/// </summary>
[System.Serializable]
public class encounterChoice
{
    public mapEncounter[] encounters;

    public encounterChoice(mapEncounter[] encounters)
    {
        this.encounters = encounters;
    }
}
