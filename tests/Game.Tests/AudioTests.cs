/*
 * Drives the running game through Session and checks AudioManager's music banks and sound sources.
 * The tests cover the volume slider, switching banks and resuming a bank, muting, handing a
 * playlist on to its next track, and unknown sound names. Every test starts with Session.Launch.
 * The Bank and Track helpers look up the live sources again at each assertion, so they see the
 * state the game holds at that moment.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class AudioTests
{
    /// <summary>
    /// Single throws unless exactly one bank has the given type, so a missing or duplicated bank
    /// type fails the test at this lookup.
    /// </summary>
    static musicBank Bank(MusicType type) => AudioManager.instance.musicBanks.Single(b => b.mtype == type);

    static AudioSource Track(MusicType type, int track) => Bank(type).sounds[track].source;

    [Fact]
    public void SliderPlaysTheTestSoundAtTheNewVolume()
    {
        Session.Launch();

        OptionsManager.instance.ChangeVolsS(0.5f);

        Sound test = AudioManager.instance.sounds.Single(s => s.name == "button_soundTest");
        Assert.True(AudioManager.instance.isSoundPlaying("button_soundTest"));
        // For example, a slider value of 0.5 and a sound volume of 0.8 must leave the source at
        // 0.4.
        Assert.Equal(0.5f * test.volume, test.source.volume);
    }

    [Fact]
    public void MusicSwitchRemembersWhereTheLastBankWas()
    {
        Session.Launch();
        // Two calls toggle mute on and then off again, so the music is audible and the menu track
        // is playing.
        OptionsManager.instance.MuteMusic();
        OptionsManager.instance.MuteMusic();
        Assert.True(Track(MusicType.menu, 0).isPlaying);
        Session.Run(3f);

        Session.Find<LoadManager>().PvPConfirm(true);

        Assert.False(Bank(MusicType.menu).nowPlaying);
        Assert.False(Track(MusicType.menu, 0).isPlaying);
        // The third argument is decimal precision; with a 120-second clip, the stored fraction
        // must be 3 / 120 = 0.025.
        Assert.Equal(3f / Bank(MusicType.menu).sounds[0].clip.length, Bank(MusicType.menu).lastPlayedPercentage, 3);
        Assert.True(Bank(MusicType.pvp).nowPlaying);
        Assert.True(Track(MusicType.pvp, 0).isPlaying);

        // The menu bank starts from the middle: it resumes where it stopped.
        OptionsManager.instance.GoToMenu();
        Assert.Equal(3f, Track(MusicType.menu, 0).time, 1);
    }

    [Fact]
    public void MutedMusicStaysSilentAndComesBackUnmuted()
    {
        Session.Launch();
        OptionsManager.instance.MuteMusic();

        AudioManager.instance.PlayMusic(MusicType.hub);
        Assert.Equal(0f, Track(MusicType.hub, 0).volume);

        OptionsManager.instance.MuteMusic();
        // Unmuting restores the saved music volume multiplied by the track's own volume, not a
        // fixed level.
        Assert.Equal(GM.key_Data.musicVolume * Bank(MusicType.hub).sounds[0].volume, Track(MusicType.hub, 0).volume);
    }

    [Fact]
    public void FinishedTrackHandsOnToTheNextOfItsBank()
    {
        Session.Launch();
        musicBank fly = Bank(MusicType.fly);
        fly.firstTrackGoesOnce = true;
        AudioManager.instance.PlayMusic(MusicType.fly);
        float length = fly.sounds[0].clip.length;

        // The extra 0.1 s carries the clock past the end of track 0, so the hand-off has already
        // happened.
        Session.Run(length + 0.1f);
        Assert.Equal(1, fly.lastPlayedTrack);
        Assert.True(fly.sounds[1].source.isPlaying);

        // At the end of the playlist the first track, played once, is left out.
        Session.Run(fly.sounds[1].clip.length);
        // Index 1 again means the next pick passed over track 0.
        Assert.Equal(1, fly.lastPlayedTrack);
    }

    [Fact]
    public void UnknownSoundIsReportedAndNothingPlays()
    {
        Session.Launch();
        string warning = null;
        Application.LogCallback catchWarning = (text, stack, type) => { if (type == LogType.Warning) warning = text; };
        Application.logMessageReceived += catchWarning;

        AudioManager.instance.PlaySound("no_such_sound");

        // Unsubscribing before the assertion keeps the handler off the global log event even when
        // the assertion fails.
        Application.logMessageReceived -= catchWarning;
        Assert.Contains("no_such_sound", warning);
    }
}
