using UnityEngine;

/// <summary>
/// The hub (Base scene, tag "EcentManager"): marks the scene as the hamlet and holds the event
/// panel the hub opens with.
/// </summary>
public class EventManager : MonoBehaviour
{
    [SerializeField] private GameObject eventPanel;

    void Awake()
    {
        // Set before OptionsManager looks for the hamlet's Upgrades and event panel.
        GM.playingOnScene = sceneOn.hamlet;
    }

    public void CloseEventPanel()
    {
        eventPanel.SetActive(false);
    }
}
