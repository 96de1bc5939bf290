/*
 * Checks the save round trip through OptionsManager against the fresh temporary folder that
 * Session.Launch returns. A first launch must write the three save files. Changed progress and
 * settings fields must survive a save and load with encryption both off and on. An encrypted save
 * loaded with encryption off must leave progress at its defaults. Each test relies on Launch
 * resetting GM and the options instance, so no state carries over between tests.
 */
using System.IO;
using System.Linq;
using Xunit;

public class SaveTests
{
    [Fact]
    public void FirstLaunchWritesFreshSaveFiles()
    {
        string folder = Session.Launch();

        Assert.True(File.Exists(Path.Combine(folder, "saved-data.json")));
        Assert.True(File.Exists(Path.Combine(folder, "saved-data-codex.json")));
        Assert.True(File.Exists(Path.Combine(folder, "maps.json")));
        // A first launch's data carries the default version.
        Assert.Equal(Key_Data.Default.version, GM.key_Data.version);
        Assert.NotEmpty(GM.pvpMaps);
        Assert.Empty(Session.errors);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ProgressAndSettingsReadBackWhole(bool encrypted)
    {
        string folder = Session.Launch();
        OptionsManager options = OptionsManager.instance;
        // One change per kind of stored field: plain numbers, list entries, an array flag, an enum
        // list, a nested threshold and the nested current run.
        GM.key_Data.gems = 42;
        GM.key_Data.musicVolume = 0.25f;
        GM.key_Data.team.Add(new primalToSpawn(0, "Moth", 17, false, false));
        GM.key_Data.buffs.Add(buff.empty);
        GM.key_Data.upgrades[66] = true;
        GM.key_Data.achievementsGot.Add(EAchievements.AbandonRun);
        GM.key_Data.storyThresholds.Find(s => s.c == criterium.templeDone).reached = true;
        GM.key_Data.currentRun.runName = "fire1";
        options.ToggleEncryption(encrypted);
        options.SerializeJson_Save();

        string text = File.ReadAllText(Path.Combine(folder, "saved-data.json"));
        // The ciphertext starts with a random IV, so only the absence of the plain fields tells it.
        Assert.Equal(encrypted, !text.Contains("\"gems\":42"));

        // With GM back at defaults, the asserts below can only pass on values the file gave back.
        GM.key_Data = Key_Data.Default;
        options.SerializeJson_Load();

        Assert.Equal(42, GM.key_Data.gems);
        Assert.Equal(0.25f, GM.key_Data.musicVolume);
        Assert.Equal(17, GM.key_Data.team.Single(p => p.primalName == "Moth").health);
        Assert.True(GM.key_Data.upgrades[66]);
        Assert.Contains(EAchievements.AbandonRun, GM.key_Data.achievementsGot);
        Assert.True(GM.key_Data.storyThresholds.Find(s => s.c == criterium.templeDone).reached);
        // The loaded threshold list must keep the default length, neither grown nor shrunk by the
        // load.
        Assert.Equal(Key_Data.Default.storyThresholds.Count, GM.key_Data.storyThresholds.Count);
        Assert.Equal("fire1", GM.key_Data.currentRun.runName);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void EncryptedSaveDoesNotReadBackUnencrypted()
    {
        Session.Launch();
        OptionsManager options = OptionsManager.instance;
        GM.key_Data.gems = 42;
        options.ToggleEncryption(true);
        options.SerializeJson_Save();

        // The file on disk is ciphertext while the loader now expects plain JSON.
        options.ToggleEncryption(false);
        GM.key_Data = Key_Data.Default;
        options.SerializeJson_Load();

        // The unreadable save counts as none: progress starts over and fresh files are written.
        Assert.Equal(0, GM.key_Data.gems);
    }
}
