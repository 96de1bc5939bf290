using UnityEngine;

/// <summary>
/// One story criterium and whether it has been reached. A class, so that entries can be changed
/// through a foreach variable.
/// </summary>
[System.Serializable]
public class storyTreshold
{
    public criterium c;
    public bool reached;

    public storyTreshold(criterium c, bool reached)
    {
        this.c = c;
        this.reached = reached;
    }
}
