// The console player's part of the engine: the developer's scenes (see Scenes.cs). No code loads
// them: in the engine they are opened in the editor and set through the inspector; here the
// player's open and set commands do that. MapCreator holds the hex map editor, CsvText the
// dialogs' CSV tool.
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The hex map editor: a grid the size of the skirmish maps (10 by 10, as in data/baseMaps.json)
    /// laid out from the hex prefab, whose six sprites are in the order MapCreatorHex paints them
    /// and whose highlight is a UI image.
    /// </summary>
    static void MapCreator()
    {
        MainCamera();
        Add<MapCreatorManager>("MapCreatorManager", setup: m =>
        {
            m.size = 10;
            m.gridParent = Wiring.Make("Grid", m.transform).transform;
            m.hex = Engine.NewPrefab("hex");
            MapCreatorHex hex = m.hex.AddComponent<MapCreatorHex>();
            string[] sprites = { "empty", "plain", "highground", "water", "stone", "blockade" };
            hex.mySprites = new Sprite[sprites.Length];
            for (int i = 0; i < sprites.Length; i++) hex.mySprites[i] = new Sprite { name = sprites[i] };
            m.hex.AddComponent<SpriteRenderer>().sprite = hex.mySprites[0];
            hex.highlight = Wiring.Make("Highlight", m.hex.transform);
            hex.highlight.AddComponent<Image>();
        });
    }

    /// <summary>
    /// The dialogs' CSV tool with the game's dialogs (data/DialogsSO.json) and its text asset: the
    /// CSV file under Application.dataPath/Dialogs/ as it reads when the scene opens (empty while
    /// there is none). The Dialogs folder is there, as in the project.
    /// </summary>
    static void CsvText()
    {
        MainCamera();
        Add<CsvTextManager>("CsvTextManager", setup: c =>
        {
            string file = Application.dataPath + "/Dialogs/" + c.fileToWrite + ".csv";
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            c.textAssetData = new TextAsset { name = c.fileToWrite, text = File.Exists(file) ? File.ReadAllText(file) : "" };
        });
    }
}
