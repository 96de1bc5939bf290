/*
 * Exercises two developer scenes through their managers. The map editor test paints three hexes
 * with two builder types and captures the logged map string. It then reloads the scene with that
 * string as the map to load and checks that the 100-hex grid comes back with the same painted
 * cells and sprite. The CSV test writes the dialog CSVs into the save folder, edits one phrase on
 * disk and reloads the scene to read the file back. It then shows a flight chat to check the
 * edited phrase reaches the dialog text.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The developer's scenes: the hex map editor and the dialogs' CSV tool.</summary>
public class ToolsTests
{
    [Fact]
    public void TheMapEditorLogsThePaintedHexesAndLoadsThemBack()
    {
        Session.Launch("MapCreator");
        MapCreatorManager editor = Session.Find<MapCreatorManager>();
        MapCreatorHex[] hexes = editor.gridParent.GetComponentsInChildren<MapCreatorHex>();
        // Builder 1 paints hexes 0 and 1; builder 3 then paints hex 11.
        editor.ChangeHexBuilder(1);
        hexes[0].ChangeType();
        hexes[1].ChangeType();
        editor.ChangeHexBuilder(3);
        hexes[11].ChangeType();

        string logged = null;
        // The listener keeps only the last message, so the map line must be the last thing logged
        // during the call.
        Application.LogCallback listener = (condition, stackTrace, type) => logged = condition;
        Application.logMessageReceived += listener;
        editor.CreateArrayFromMap();
        Application.logMessageReceived -= listener;
        // One digit per hex, 100 in all: "11" for hexes 0–1, nine zeros for 2–10, "3" for 11 and
        // 88 zeros for 12–99 (2+9+1+88).
        string map = "11" + new string('0', 9) + "3" + new string('0', 88);
        Assert.Equal("Map Data: " + map, logged);

        // As set in the inspector before the scene plays.
        SceneManager.LoadScene("MapCreator");
        // A single 20 ms step creates the scene's objects, so the load fields are set before the
        // following frames use them.
        Engine.Step(0.02f);
        editor = Session.Find<MapCreatorManager>();
        editor.loadOldMap = true;
        editor.loadString = map;
        Session.Run(0.1f);

        hexes = editor.gridParent.GetComponentsInChildren<MapCreatorHex>();
        Assert.Equal(100, hexes.Length);
        Assert.Equal(new[] { 0, 1, 11 }, Enumerable.Range(0, hexes.Length).Where(i => hexes[i].myType != mapCreationHex.empty));
        // Builder 3 gives the water type and its sprite.
        Assert.Equal(mapCreationHex.water, hexes[11].myType);
        Assert.Equal("water", hexes[11].GetComponent<SpriteRenderer>().sprite.name);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void TheCsvToolWritesTheDialogsAndReadsAnEditedPhraseBack()
    {
        string folder = Session.Launch();
        SceneManager.LoadScene("CsvText");
        Session.Run(0.1f);
        Session.Find<CsvTextManager>().writeDialogsToFile = true;
        Session.Run(0.1f);

        // The file lands in the launch's folder because Reset points dataPath at the same folder
        // as persistentDataPath.
        string file = Path.Combine(folder, "Dialogs", "d1_ch.csv");
        string csv = File.ReadAllText(file);
        // Cells are separated by semicolons, each row ends with one, and rows end in \n.
        Assert.Contains("sky;blossom;\nIslands ahead. Pick where we land.;Choose carefully.;\n", csv);
        File.WriteAllText(file, csv.Replace("Islands ahead.", "Clouds ahead."));

        // The scene opens again with the edited file as its text asset.
        SceneManager.LoadScene("CsvText");
        Session.Run(0.1f);
        Session.Find<CsvTextManager>().readDialogsFromFile = true;
        Session.Run(0.1f);

        // The flight chat depends on story thresholds, and this one is set so that the edited
        // phrase is the one shown.
        GM.key_Data.storyThresholds.Single(t => t.c == criterium.firstBossNotDefeated).reached = true;
        DialogManager.instance.ShowDialog(conversationType.flyChat);
        // phraseText is a private instance field, so it is read by reflection, and renaming it
        // breaks this test.
        var phraseText = (TextMeshProUGUI)typeof(DialogManager).GetField("phraseText", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(DialogManager.instance);
        Assert.Equal("Clouds ahead. Pick where we land.", phraseText.text);
        Assert.Empty(Session.errors);
    }
}
