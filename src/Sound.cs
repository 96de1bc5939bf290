using UnityEngine;

/// <summary>
/// One clip the audio manager can play by name, with the AudioSource it plays on.
/// </summary>
[System.Serializable]
public class Sound
{
    public string name;
    public AudioClip clip;
    public float volume = 1f;
    public float pitch = 1f;
    public bool loop;
    [HideInInspector] public AudioSource source;
}
