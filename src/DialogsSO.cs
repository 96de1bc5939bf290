using UnityEngine;

/// <summary>
/// Every dialog branch of the game.
/// </summary>
[CreateAssetMenu(fileName = "Dialogs", menuName = "ScriptableObjects/DialogsScriptableObject", order = 1)]
public class DialogsSO : ScriptableObject
{
    public Dialogbranch[] dialogBranches;
}
