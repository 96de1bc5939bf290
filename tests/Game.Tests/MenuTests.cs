/*
 * Checks the menu and the options through Session launches. Escape opens and closes the options
 * layer, and closing it writes changed settings to saved-data.json in the folder that
 * Session.Launch returns. Relaunching with saveFolder set to that folder shows which settings are
 * read back. The other tests cover achievements, resetting progress, the story clock, where
 * Continue goes, the cheat switch, the credits and the log file.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Localization.Settings;
using Xunit;

public class MenuTests
{
    [Fact]
    public void EscOpensOptionsAndClosingSavesAChangedSetting()
    {
        string folder = Session.Launch();
        OptionsManager options = OptionsManager.instance;

        Session.Key("<Keyboard>/escape");
        // Layer 0 is the open options panel; -1 means none is open.
        Assert.Equal(0, options.layerOn);
        Assert.True(options.optionsPanel.activeSelf);

        options.ChangeVolsM(0.4f);
        Session.Key("<Keyboard>/escape");

        Assert.Equal(-1, options.layerOn);
        Assert.False(options.optionsPanel.activeSelf);
        // The setting is saved when the options close, so the file is read only after the second
        // escape.
        Assert.Contains("\"musicVolume\":0.4", File.ReadAllText(Path.Combine(folder, "saved-data.json")));
    }

    [Fact]
    public void OptionsStayClosedWhileEscapeIsBlocked()
    {
        Session.Launch();
        // While GM.canEscape is false, escape must not open the options.
        GM.canEscape = false;

        Session.Key("<Keyboard>/escape");

        Assert.Equal(-1, OptionsManager.instance.layerOn);
        Assert.False(OptionsManager.instance.optionsPanel.activeSelf);
    }

    [Fact]
    public void LanguageChosenInTheOptionsIsKeptForTheNextLaunch()
    {
        string folder = Session.Launch();
        Session.Key("<Keyboard>/escape");

        // Locale index 1 is fr. The 0.1 s wait lets the locale change finish before the options
        // are closed.
        OptionsManager.instance.ChangeLocale(1);
        Session.Run(0.1f);
        Session.Key("<Keyboard>/escape");

        Assert.Equal("fr", LocalizationSettings.SelectedLocale.Identifier);
        // The relaunch reads the same save folder, so the locale_ID kept there must be 1.
        Session.Launch(saveFolder: folder);
        Assert.Equal(1, GM.key_Data.locale_ID);
    }

    [Fact]
    public void WindowedDisplayFreesTheCursorAndIsKeptForTheNextLaunch()
    {
        string folder = Session.Launch();
        Session.Key("<Keyboard>/escape");

        OptionsManager.instance.ChangeDisplayOptionButton(1);
        Session.Key("<Keyboard>/escape");

        // Display option 1 is a 1280-wide window with the cursor not locked.
        Assert.Equal(1280, Screen.width);
        Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);

        // The screen is forced back to full screen before the relaunch, so only the saved setting
        // can restore the window.
        Screen.SetResolution(1920, 1080, FullScreenMode.FullScreenWindow);
        Session.Launch(saveFolder: folder);
        Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
    }

    [Fact]
    public void RefusedDisplayIndexLeavesTheSavedSetting()
    {
        string folder = Session.Launch();
        Session.Key("<Keyboard>/escape");

        OptionsManager.instance.ChangeDisplayOptionButton(1);
        // Index 5 is refused. The trailing comma in the match makes sure the saved value is
        // exactly 1.
        OptionsManager.instance.ChangeDisplayOptionButton(5);
        Session.Key("<Keyboard>/escape");

        Assert.Contains("\"displaySetting\":1,", File.ReadAllText(Path.Combine(folder, "saved-data.json")));
    }

    [Fact]
    public void AchievementIsKeptOnceAndNotInThePrologue()
    {
        Session.Launch();

        // A second add of the same achievement is ignored. While GM.prologue is true no
        // achievement is added, so one is kept in all.
        OptionsManager.instance.AddAchievement(EAchievements.AbandonRun);
        OptionsManager.instance.AddAchievement(EAchievements.AbandonRun);
        GM.prologue = true;
        OptionsManager.instance.AddAchievement(EAchievements.LosetoaBoss);

        Assert.Single(GM.key_Data.achievementsGot);
    }

    [Fact]
    public void AllFiveLordsGiveTheirAchievement()
    {
        Session.Launch();
        EAchievements[] lords = { EAchievements.DefeatInferia, EAchievements.DefeatHortensius, EAchievements.DefeatAbsun, EAchievements.DefeatCatus };
        foreach (EAchievements lord in lords) OptionsManager.instance.AddAchievement(lord);

        // With four of the five lords beaten the check adds nothing; the fifth completes it.
        OptionsManager.instance.CheckAllLordsAchievement();
        Assert.DoesNotContain(EAchievements.DefeatAllElementalLords, GM.key_Data.achievementsGot);

        OptionsManager.instance.AddAchievement(EAchievements.DefeatMaestitia);
        OptionsManager.instance.CheckAllLordsAchievement();
        Assert.Contains(EAchievements.DefeatAllElementalLords, GM.key_Data.achievementsGot);
    }

    [Fact]
    public void ResetProgressWipesTheStoryAndReturnsToTheMenu()
    {
        Session.Launch();
        GM.key_Data.gems = 30;
        GM.key_Data.upgrades[3] = true;
        GM.key_Data.team.Add(new primalToSpawn(0, "Moth", 10, false, false));

        // ResetProgress clears gems, upgrades and team, and then loads the Menu scene.
        OptionsManager.instance.ResetProgress();
        Session.Run(0.1f);

        Assert.Equal(0, GM.key_Data.gems);
        Assert.False(GM.key_Data.upgrades[3]);
        Assert.Empty(GM.key_Data.team);
        Assert.Equal("Menu", Engine.activeScene);
    }

    [Fact]
    public void StoryClockRunsOnlyDuringAStory()
    {
        Session.Launch();
        Session.Run(1f);
        // Without a story playing the clock stays at 0; with GM.playingStory set it counts about 1
        // s per second of run.
        Assert.Equal(0f, GM.key_Data.currentTime);

        GM.playingStory = true;
        Session.Run(1f);
        Assert.Equal(1f, GM.key_Data.currentTime, 1);
    }

    [Fact]
    public void ContinueGoesToTheBaseOnlyWhenANewStoryIsDue()
    {
        Session.Launch();
        // Once a flight has started, Continue goes back to Flight, unless initNewStory sends it to
        // Base.
        GM.key_Data.flightInitiatedOnce = true;
        GM.key_Data.initNewStory = false;
        Session.Find<LoadManager>().ContinueRun();
        Session.Run(0.1f);
        Assert.Equal("Flight", Engine.activeScene);

        Session.Launch();
        GM.key_Data.flightInitiatedOnce = true;
        GM.key_Data.initNewStory = true;
        Session.Find<LoadManager>().ContinueRun();
        Session.Run(0.1f);
        Assert.Equal("Base", Engine.activeScene);
    }

    [Fact]
    public void TurningCheatsOffHidesTheDeveloperObjects()
    {
        Session.Launch();
        Session.Find<LoadManager>().TurnOffCheats();
        Session.Run(0.1f);

        HideObjects hider = Session.Find<HideObjects>();
        Assert.All(hider.hideIfNotDeveloping, g => Assert.False(g.activeSelf));
        Assert.All(hider.hideIfNotPrologue, g => Assert.False(g.activeSelf));
        // With cheats off, developer and non-prologue objects are hidden and prologue objects stay
        // shown.
        Assert.All(hider.hideIfPrologue, g => Assert.True(g.activeSelf));
    }

    [Fact]
    public void CreditsScrollToTheEndAndEscSkipsThem()
    {
        Session.Launch();
        CreditsScroller credits = Session.Find<CreditsScroller>();
        Assert.False(credits.scrollRect.gameObject.activeSelf);

        credits.StartScrolling();
        Session.Run(1f);
        Assert.True(credits.scrollRect.gameObject.activeSelf);
        Assert.False(credits.scrollingDone);
        // After one second the credits are mid-scroll, neither at the top nor at the end.
        Assert.InRange(credits.scrollRect.verticalNormalizedPosition, 0.01f, 0.99f);

        // GM.playingStory is set before escape, so escape ends the credits and no options layer
        // opens.
        GM.playingStory = true;
        Session.Key("<Keyboard>/escape");
        Assert.True(credits.scrollingDone);
        Assert.False(credits.scrollRect.gameObject.activeSelf);
        Assert.Equal(-1, OptionsManager.instance.layerOn);
    }

    [Fact]
    public void BootErrorsAndWarningsAreWrittenToTheLogFile()
    {
        string folder = Session.Launch();

        Debug.LogWarning("something odd");

        string log = File.ReadAllText(Path.Combine(folder, "LogFile.txt"));
        // The load error comes from the launch itself; the warning is logged here, and both are
        // written with their prefixes to LogFile.txt in the launch's save folder.
        Assert.Contains("Error: Cannot load file at", log);
        Assert.Contains("Warning: something odd", log);
    }
}
