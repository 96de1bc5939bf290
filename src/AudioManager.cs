using System.Collections;
using UnityEngine;

/// <summary>
/// The one persistent audio player. Every effect, music track and ending voice line is a Sound
/// with its own AudioSource on this object. Effects play by name at the saved sound volume; music
/// plays one bank (a MusicType playlist) at a time at the saved music volume, silent while music
/// is muted.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;

    public Sound[] sounds;
    public musicBank[] musicBanks;
    /// <summary>
    /// Indexed by Key_Data.heroChosen; each hero's lines play in order.
    /// </summary>
    public heroEndingVoice[] heroEndingVoices;
    /// <summary>
    /// Music pitch while a menu is open.
    /// </summary>
    [SerializeField] private float menuOpenPitch = 0.8f;

    musicBank currentBank;
    Sound currentTrack;
    Sound currentVoice;
    bool skipVoiceLine;

    void Awake()
    {
        // Like OptionsManager, the first instance survives scene changes and later copies remove
        // themselves.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);

        foreach (Sound s in sounds) { CreateSource(s); }
        foreach (musicBank bank in musicBanks)
        {
            foreach (Sound s in bank.sounds) { CreateSource(s); }
        }
        foreach (heroEndingVoice voice in heroEndingVoices)
        {
            foreach (Sound s in voice.sounds) { CreateSource(s); }
        }
        UpdateSoundVolume();
        ChangeMusicVolume();
    }

    void CreateSource(Sound s)
    {
        s.source = gameObject.AddComponent<AudioSource>();
        s.source.clip = s.clip;
        s.source.volume = s.volume;
        s.source.pitch = s.pitch;
        s.source.loop = s.loop;
    }

    void Update()
    {
        // A finished track hands on to the next one of its bank.
        if (currentBank != null && currentTrack != null && !currentTrack.source.isPlaying)
        {
            int next = currentBank.lastPlayedTrack + 1;
            if (next >= currentBank.sounds.Length)
            {
                // With firstTrackGoesOnce the playlist loops back to the second track.
                next = currentBank.firstTrackGoesOnce && currentBank.sounds.Length > 1 ? 1 : 0;
            }
            PlayTrack(next, currentBank.startFromStart ? 0f : 0.5f);
        }
    }

    Sound FindSound(string name)
    {
        foreach (Sound s in sounds)
        {
            if (s.name == name) return s;
        }
        Debug.LogWarning("Sound: " + name + " not found!");
        return null;
    }

    public void PlaySound(string name)
    {
        Sound s = FindSound(name);
        if (s == null) return;
        s.source.volume = s.volume * GM.key_Data.soundVolume;
        s.source.Play();
    }

    public void StopSound(string name)
    {
        Sound s = FindSound(name);
        if (s == null) return;
        s.source.Stop();
    }

    public bool isSoundPlaying(string name)
    {
        Sound s = FindSound(name);
        return s != null && s.source.isPlaying;
    }

    /// <summary>
    /// Switches to the bank of that type; asking for the bank already playing changes nothing. The
    /// bank resumes on the track it last played, from where that track got to when startFromMiddle
    /// is set, else from its start. Later tracks start at zero with startFromStart, else halfway in.
    /// </summary>
    public void PlayMusic(MusicType type)
    {
        musicBank bank = null;
        foreach (musicBank b in musicBanks)
        {
            if (b.mtype == type) bank = b;
        }
        if (bank == null)
        {
            Debug.LogWarning("Music: " + type + " not found!");
            return;
        }
        if (bank.nowPlaying) return;

        StopPlayingLastMusic();
        currentBank = bank;
        bank.nowPlaying = true;
        PlayTrack(bank.lastPlayedTrack, bank.startFromMiddle ? bank.lastPlayedPercentage : 0f);
    }

    void PlayTrack(int track, float startPercentage)
    {
        currentBank.lastPlayedTrack = track;
        currentTrack = currentBank.sounds[track];
        currentTrack.source.volume = GM.key_Data.muteMusic ? 0f : currentTrack.volume * GM.key_Data.musicVolume;
        currentTrack.source.time = currentTrack.clip != null ? startPercentage * currentTrack.clip.length : 0f;
        currentTrack.source.Play();
    }

    /// <summary>
    /// Stops the bank playing now and remembers its track and how far that track got.
    /// </summary>
    public void StopPlayingLastMusic()
    {
        if (currentBank == null) return;
        if (currentTrack.clip != null && currentTrack.clip.length > 0f)
        {
            currentBank.lastPlayedPercentage = currentTrack.source.time / currentTrack.clip.length;
        }
        currentTrack.source.Stop();
        currentBank.nowPlaying = false;
        currentBank = null;
        currentTrack = null;
    }

    public void ChangeMusicVolume()
    {
        foreach (musicBank bank in musicBanks)
        {
            foreach (Sound s in bank.sounds)
            {
                s.source.volume = GM.key_Data.muteMusic ? 0f : s.volume * GM.key_Data.musicVolume;
            }
        }
    }

    public void UpdateSoundVolume()
    {
        foreach (Sound s in sounds)
        {
            s.source.volume = s.volume * GM.key_Data.soundVolume;
        }
        foreach (heroEndingVoice voice in heroEndingVoices)
        {
            foreach (Sound s in voice.sounds) { s.source.volume = s.volume * GM.key_Data.soundVolume; }
        }
    }

    /// <summary>
    /// Lowers the music's pitch while a menu is open and restores it when the menu closes.
    /// </summary>
    public void ChangePitch(bool menuOpen)
    {
        foreach (musicBank bank in musicBanks)
        {
            foreach (Sound s in bank.sounds)
            {
                s.source.pitch = menuOpen ? s.pitch * menuOpenPitch : s.pitch;
            }
        }
    }

    /// <summary>
    /// Plays the hero's lines one after another. PersonalEnding is told before the first line and
    /// after each line, so it shows each line's text while it plays and ends the scene after the
    /// last.
    /// </summary>
    public IEnumerator PlayHeroEndingVoice(int hero)
    {
        PersonalEnding ending = FindObjectOfType<PersonalEnding>();
        ending.FinishedPlayingVoiceline();
        foreach (Sound s in heroEndingVoices[hero].sounds)
        {
            currentVoice = s;
            skipVoiceLine = false;
            s.source.volume = s.volume * GM.key_Data.soundVolume;
            s.source.Play();
            while (s.source.isPlaying && !skipVoiceLine)
            {
                yield return null;
            }
            s.source.Stop();
            currentVoice = null;
            ending.FinishedPlayingVoiceline();
        }
    }

    /// <summary>
    /// Ends the voice line playing now; the next one follows.
    /// </summary>
    public void SkipVoiceLines()
    {
        if (currentVoice != null) skipVoiceLine = true;
    }
}
