using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The hub (Base scene, tag "EcentManager"): marks the scene as the hamlet, holds the event
/// panel the hub opens with, and sends the player off on the next run.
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

    /// <summary>
    /// Leaves the hub for the run map, where the new story starts.
    /// </summary>
    public void StartRun()
    {
        AudioManager.instance.PlaySound("button_sound");
        AudioManager.instance.PlaySound("bell");
        AudioManager.instance.PlayMusic(MusicType.fly);
        SceneManager.LoadScene("Flight");
    }
}
