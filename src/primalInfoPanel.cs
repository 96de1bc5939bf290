using UnityEngine;

/// <summary>
/// The info panel shown for the primal with this code name.
/// </summary>
[System.Serializable]
public class primalInfoPanel
{
    public string name;
    public GameObject obj;
}
