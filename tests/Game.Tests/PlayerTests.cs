/*
 * Drives the game headless through the Session helper. One test runs the console player's entry
 * point on a scripted session file with a fresh save folder, captures all it prints and checks the
 * scene dumps in that transcript. The other launches the game, loads each named scene, lets a
 * second of frames pass, and checks that scene is active with no logged exceptions.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PlayerTests
{
    [Fact]
    public void TheSessionFileVisitsTheArenaTheHubAndTheRunMap()
    {
        // Reset picks a new temporary save folder, which the next line reads back and passes to
        // the program after --save.
        Session.Reset();
        string save = Application.persistentDataPath;
        var output = new StringWriter();
        TextWriter silent = Console.Out;
        // The previous writer, set to a null writer by Session's setup, comes back in the finally
        // even if Main throws.
        Console.SetOut(output);
        try
        {
            Program.Main(new[] { "--save", save, Path.Combine(Wiring.dataFolder, "..", "player", "session.txt") });
        }
        finally
        {
            Console.SetOut(silent);
        }

        string printed = output.ToString();
        Assert.True(File.Exists(Path.Combine(save, "saved-data.json")));
        Assert.Contains("== scene: Arena ==", printed);
        Assert.Contains("Upgrades/gemsText: 15", printed);
        Assert.Contains("== scene: Flight ==", printed);
        Assert.Contains("Map/Island0 [island_", printed);
        Assert.DoesNotContain("[Exception]", printed);
        // Fails on any printed line that starts with "! ".
        Assert.DoesNotContain("\n! ", printed);
    }

    [Theory]
    [InlineData("Base")]
    [InlineData("Flight")]
    [InlineData("FightScene")]
    [InlineData("Arena")]
    [InlineData("WonRun")]
    [InlineData("Ending")]
    [InlineData("TestScene")]
    public void EachSceneTheCodeLoadsLoadsWithoutAnException(string scene)
    {
        Session.Launch();

        // The dialog tester is reached only through its menu button, which also ends the options.
        if (scene == "TestScene") Session.Find<LoadManager>().TestDialogs();
        else SceneManager.LoadScene(scene);
        // At 20 ms per frame this is 50 frames, enough for the load to finish before the asserts.
        Session.Run(1f);

        Assert.Equal(scene, Engine.activeScene);
        Assert.Empty(Session.errors);
    }
}
