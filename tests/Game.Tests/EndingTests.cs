/*
 * Tests the end of a run and what follows it. The tests cover the win screen's stats and save,
 * best times, the personal Ending scene with the hero's voice lines, the prologue ending, and the
 * dialog tester scene. WonRun writes the path and biome list into the save data and loads the
 * WonRun scene directly. RunUntilScene steps the engine in fixed 0.02 s ticks until the scene
 * changes or time runs out. Scenes loaded through SceneManager get a 0.1 s step to settle before
 * any assertion.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class EndingTests
{
    static T Field<T>(object owner, string name) =>
        (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);

    static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Session.Run(0.1f);
        Assert.Equal(scene, Engine.activeScene);
    }

    static void RunUntilScene(string scene, float seconds)
    {
        // The loop stops on the first tick in the target scene; the assertion after it fails if
        // time ran out first.
        for (float t = 0f; t < seconds && Engine.activeScene != scene; t += 0.02f) Engine.Step(0.02f);
        Assert.Equal(scene, Engine.activeScene);
    }

    static void WonRun(string path, params string[] biomes)
    {
        GM.key_Data.pathName = path;
        GM.key_Data.allBiomesInOrder = biomes;
        Load("WonRun");
    }

    [Fact]
    public void WonRunShowsItsStatsSavesAndGoesBackToBase()
    {
        // Launch returns the save folder, which is read back below to check the JSON written to
        // disk.
        string folder = Session.Launch();
        GM.key_Data.currentTime = 3725.5f;
        GM.key_Data.primalsKilled = 12;
        WonRun("fire1", "fire1");
        WinManager win = Session.Find<WinManager>();
        GameObject[] stats = Field<GameObject[]>(win, "statTexts");

        // 3725.5 s is 3600 + 120 + 5.5, shown as 1h 2min 5.50s; the best-time field shows the same
        // value because this is the first win.
        Assert.Equal("1h 2min 5.50s", stats[0].GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("1h 2min 5.50s", stats[1].GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("1", stats[2].GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("12", stats[3].GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(3725.5f, GM.key_Data.bestTimes[1]);
        Assert.True(GM.key_Data.storyThresholds.Single(t => t.c == criterium.templeDone).reached);
        // The save file on disk must already count one won run, without any save call from the
        // test.
        Assert.Equal(1, (int)JObject.Parse(File.ReadAllText(Path.Combine(folder, "saved-data.json")))["runsWon"]);
        Session.Run(2f);
        // The boss cross is checked only after a 2 s wait.
        Assert.True(Field<GameObject[]>(win, "bossCrosses")[0].activeSelf);

        win.StartNewRun();
        Session.Run(0.1f);

        Assert.Equal("Base", Engine.activeScene);
        // Starting a new run from the win screen flags a new story in the save.
        Assert.True(GM.key_Data.initNewStory);
    }

    [Fact]
    public void FasterWinImprovesTheBestTime()
    {
        Session.Launch();
        GM.key_Data.bestTimes[1] = 5000f;
        GM.key_Data.currentTime = 4000f;
        WonRun("fire1", "fire1");

        // 4000 beats 5000, so the best time is replaced and the improvement achievement is
        // granted.
        Assert.Equal(4000f, GM.key_Data.bestTimes[1]);
        Assert.Contains(EAchievements.ImproveYourTimeofCompletion, GM.key_Data.achievementsGot);
        Assert.False(GM.finishedRegion);
    }

    [Fact]
    public void PersonalEndingFollowsTheFinalRunOnlyOnce()
    {
        Session.Launch();
        // The first win on this path leads to the Ending scene; the repeat below goes to Base
        // instead.
        WonRun("ice3", "fire1", "nature2", "ice3");
        Assert.Contains(EAchievements.FinishYourFirstRun, GM.key_Data.achievementsGot);
        Session.Find<WinManager>().StartNewRun();
        Session.Run(0.1f);
        Assert.Equal("Ending", Engine.activeScene);

        WonRun("ice3", "fire1", "nature2", "ice3");
        Session.Find<WinManager>().StartNewRun();
        Session.Run(0.1f);

        Assert.Equal("Base", Engine.activeScene);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void EndingPlaysTheHerosLinesInTurnAndReturnsToBase()
    {
        Session.Launch();
        GM.key_Data.heroChosen = 2;
        Load("Ending");
        Sound[] lines = AudioManager.instance.heroEndingVoices[2].sounds;

        Assert.Contains(EAchievements.FinishAnStory, GM.key_Data.achievementsGot);
        Assert.True(lines[0].source.isPlaying);
        // Waiting for the first clip's length ends that line, and the next line starts on its own.
        Session.Run(lines[0].clip.length);
        Assert.False(lines[0].source.isPlaying);
        Assert.True(lines[1].source.isPlaying);

        Session.Key("<Mouse>/leftButton");
        // A click stops the current line, clears the bottom text and leads back to Base within 3
        // s.
        Assert.False(lines[1].source.isPlaying);
        Assert.Equal("", Session.Find<PersonalEnding>().textBottom.text);
        RunUntilScene("Base", 3f);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void ClickDoesNotSkipALineWhileTheOptionsAreOpen()
    {
        Session.Launch();
        GM.key_Data.heroChosen = 1;
        Load("Ending");
        Sound first = AudioManager.instance.heroEndingVoices[1].sounds[0];

        Session.Key("<Keyboard>/escape");
        // Escape opens the options, and a click while they are open must leave the first line
        // playing.
        Session.Key("<Mouse>/leftButton");

        Assert.True(first.source.isPlaying);
    }

    [Fact]
    public void PrologueWinEndsWithTheProloguesHeroAndReturnsToMenu()
    {
        Session.Launch();
        GM.prologue = true;
        GM.key_Data.heroChosen = 5;
        WonRun("prologue", "prologue0");
        Session.Find<WinManager>().StartNewRun();
        Session.Run(0.1f);
        Assert.Equal("Ending", Engine.activeScene);

        Sound[] lines = AudioManager.instance.heroEndingVoices[5].sounds;
        // The timeout is the total length of the hero's lines plus 3 s; a prologue win must grant
        // no achievements.
        RunUntilScene("Menu", lines.Sum(l => l.clip.length) + 3f);
        Assert.Empty(GM.key_Data.achievementsGot);
        Assert.Empty(Session.errors);
    }

    /// <summary>
    /// Matches each toggle's label against the enum name; Single throws if none or several match.
    /// </summary>
    static Toggle Criterium(RuntimeUIManager tester, criterium c) =>
        tester.criteriaParent.GetComponentsInChildren<Toggle>().Single(t => t.GetComponentInChildren<Text>().text == c.ToString());

    /// <summary>Shows the fly chat branch with that criterium ticked, as the tester's trigger does.</summary>
    static void TriggerFlyChat(RuntimeUIManager tester, criterium c)
    {
        // The dropdown value is set to flyChat's position in allBranches.
        tester.branchDropdown.value = tester.allBranches.IndexOf(conversationType.flyChat);
        Criterium(tester, c).isOn = true;
        tester.triggerButton.onClick.Invoke();
    }

    static RuntimeUIManager OpenDialogTester()
    {
        Session.Launch();
        Session.Find<LoadManager>().TestDialogs();
        Session.Run(0.1f);
        Assert.Equal("TestScene", Engine.activeScene);
        return Session.Find<RuntimeUIManager>();
    }

    [Fact]
    public void DialogTesterShowsTheChosenBranchThenTheMenuWorksAgain()
    {
        RuntimeUIManager tester = OpenDialogTester();
        // Unity's overloaded == also counts a destroyed object as null, so this covers both cases.
        Assert.True(OptionsManager.instance == null);

        TriggerFlyChat(tester, criterium.firstBossNotDefeated);

        Assert.True(GM.showingDialog);
        // With only firstBossNotDefeated ticked, the fly chat opens on the line for that state.
        Assert.Equal("Islands ahead. Pick where we land.", Field<TextMeshProUGUI>(DialogManager.instance, "phraseText").text);

        tester.BackToMenu();
        Session.Run(0.1f);
        Assert.Equal("Menu", Engine.activeScene);
        Session.Key("<Keyboard>/escape");
        // Escape opening layer 0 shows that the options work again after leaving the tester scene.
        Assert.Equal(0, OptionsManager.instance.layerOn);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void ClicksOnTheDialogStepTheTestersConversationToItsEnd()
    {
        RuntimeUIManager tester = OpenDialogTester();
        TriggerFlyChat(tester, criterium.firstBossNotDefeated);
        GameObject panel = Field<GameObject>(DialogManager.instance, "dialogPanel");

        // Each click on the panel advances one line; after the last line the panel hides and
        // showingDialog clears.
        panel.GetComponent<Button>().onClick.Invoke();
        Assert.Equal("Choose carefully.", Field<TextMeshProUGUI>(DialogManager.instance, "phraseText").text);
        panel.GetComponent<Button>().onClick.Invoke();
        Assert.False(panel.activeSelf);
        Assert.False(GM.showingDialog);
    }

    [Fact]
    public void OnlyTheTickedCriteriaCountAsReached()
    {
        RuntimeUIManager tester = OpenDialogTester();
        TriggerFlyChat(tester, criterium.firstBossDefeated);

        Assert.Equal("The machine is gone. The sky is ours.", Field<TextMeshProUGUI>(DialogManager.instance, "phraseText").text);
        // Ticking firstBossDefeated alone selects the other opening line and leaves
        // firstBossNotDefeated and none unreached.
        Assert.False(GM.key_Data.storyThresholds.Single(t => t.c == criterium.firstBossNotDefeated).reached);
        Assert.False(GM.key_Data.storyThresholds.Single(t => t.c == criterium.none).reached);
    }
}
