/*
 * Wraps an array of Sound entries in a serializable container.
 */
using UnityEngine;

[System.Serializable]
public class heroEndingVoice
{
    public Sound[] sounds;
    public heroEndingVoice(Sound[] sounds) { this.sounds = sounds; }
}
