using UnityEngine;

/// <summary>
/// The run templates, matched by runName against Key_Data.pathName.
/// </summary>
[CreateAssetMenu(fileName = "Runs", menuName = "ScriptableObjects/RunScriptableObject", order = 1)]
public class RunSO : ScriptableObject
{
    public run[] runs;
}
