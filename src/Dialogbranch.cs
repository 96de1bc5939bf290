using UnityEngine;

/// <summary>
/// The conversations that can be shown for one dialog topic.
/// </summary>
[System.Serializable]
public class Dialogbranch
{
    public conversationType whichBranch;
    public Conversation[] conversations;
}
