using UnityEngine;

[System.Serializable]
public class musicBank
{
    public MusicType mtype;
    public bool startFromMiddle; //First track starts will begin a few seconds in
    public bool startFromStart; //Next track starts at zero seconds
    public bool firstTrackGoesOnce; //start from middle but if you get to the end it doesnt loop back
    public Sound[] sounds;
    /// <summary>
    /// Index into sounds of the last track played, kept so playback can resume.
    /// </summary>
    public int lastPlayedTrack;
    /// <summary>
    /// How far through that track playback had reached, stored as a fraction.
    /// </summary>
    public float lastPlayedPercentage;
    /// <summary>
    /// Whether this bank is the one currently playing.
    /// </summary>
    public bool nowPlaying;

    /// <summary>
    /// Stores every argument unchanged; sounds is kept as the same array reference.
    /// </summary>
    public musicBank(MusicType mtype, bool startFromMiddle, bool startFromStart, bool firstTrackGoesOnce, Sound[] sounds, int lastPlayedTrack, float lastPlayedPercentage, bool nowPlaying ) 
    { 
        this.mtype = mtype; 
        this.startFromMiddle = startFromMiddle; 
        this.startFromStart = startFromStart; 
        this.firstTrackGoesOnce = firstTrackGoesOnce; 
        this.sounds = sounds; 
        this.lastPlayedTrack = lastPlayedTrack;
        this.lastPlayedPercentage = lastPlayedPercentage;
        this.nowPlaying = nowPlaying;
    }
}
