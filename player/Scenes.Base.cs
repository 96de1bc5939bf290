// The console player's part of the engine: the Base scene (see Scenes.cs), the hub. The event
// manager comes before the managers so the scene is the hamlet when the options manager's copy
// looks for the Upgrades and event objects; the gem shop carries the quest list on the same
// object; the buildings, the codex and the overcharge screen complete it.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Builds the hub in a fixed order: camera, event manager, shared managers, buildings, the
    /// upgrade shop, the codex panel and last the overcharge screen.
    /// </summary>
    static void Base()
    {
        MainCamera();
        // The name "EcentManager" is passed exactly as the code has it. The event panel goes in as
        // a placeholder child, and its field is named by a string, so renaming the field won't
        // show up at compile time.
        Add<EventManager>("EventManager", "EcentManager", setup: e => SetPrivate(e, "eventPanel", Wiring.Placeholder("EventPanel", e.transform)));
        Managers();

        Add<Base_Buildings>("Buildings", sizes: new Dictionary<string, int> { { "buildings", 7 }, { "buildingStages", 28 } });

        Add<Upgrades>("Upgrades", "Upgrades", setup: u =>
        {
            // Four price steps, passed by field name like the other private values below.
            SetPrivate(u, "priceRanges", new[] { 5, 10, 15, 20 });
            SetPrivate(u, "doesThisInstanceHaveBank", true);
            // Both shop panels start inactive and are children of the Upgrades object.
            SetPrivate(u, "upgradesMainObj", Inactive("UpgradesPanel", u.transform));
            SetPrivate(u, "HoverPanel", Inactive("BuyFrame", u.transform));
            // Six heroes, the last being "Prologue". Descriptions are derived keys, e.g. "Iniko"
            // becomes "hero_Iniko".
            u.heroNames = new[] { "Sabine", "Iniko", "An", "Jacob", "Blake", "Prologue" };
            u.heroDescriptions = u.heroNames.Select(n => "hero_" + n).ToArray();
            u.heroColors = new Color32[] { new Color32(229, 159, 59, 255), new Color32(197, 209, 203, 255), new Color32(86, 111, 119, 255),
                new Color32(197, 209, 203, 255), new Color32(125, 45, 56, 255) };
            // One cost per hero name, in the same order; the first and last are free.
            u.heroCosts = new[] { 0, 20, 30, 40, 50, 0 };
            // The quest list shares the Upgrades object instead of getting one of its own.
            QuestManager quests = u.gameObject.AddComponent<QuestManager>();
            // The keys are "quest0" through "quest12", thirteen in all, matching the questTexts
            // count of 13 below.
            SetPrivate(quests, "questKeys", Enumerable.Range(0, 13).Select(i => "quest" + i).ToArray());
            Register(quests, new Dictionary<string, int> { { "questTexts", 13 } });
        }, sizes: new Dictionary<string, int> { { "gemsTextRegular", 2 }, { "ribbonObjs", 5 }, { "ribbonTextObjs", 5 }, { "elementHighlights", 5 },
            { "goldDiscPrimals", 13 }, { "goldDiscEco", 13 }, { "goldDiscStart", 12 }, { "iconsPrimals", 13 }, { "iconsEco", 13 }, { "iconsStart", 12 },
            { "descriptionsPrimals", 13 }, { "descriptionsEco", 13 }, { "descriptionsStart", 12 }, { "gemsPrimals", 13 }, { "gemsEco", 13 },
            { "gemsStart", 12 }, { "pricesPrimals", 13 }, { "pricesEco", 13 }, { "pricesStart", 12 }, { "heroImages", 6 }, { "heroNameFields", 6 },
            { "heroDescriptionFields", 6 }, { "heroPrices", 6 }, { "heroSprites", 6 }, { "heroSpritesH", 6 }, { "heroSpritesL", 6 } });

        // No equipment panel is passed here (null), unlike the fight scene, which passes its team
        // panel.
        CodexPanel(null, "equipment", "boonStart");
        Overcharge();
    }

    /// <summary>
    /// The overcharge screen: one row per Key_Data.overload entry, each with its levels' texts in
    /// Overcharge_Table. The class is internal to the game, so it is added by type.
    /// </summary>
    static void Overcharge()
    {
        // Both types are looked up by name in the assembly that holds GM, because the code can't
        // name them directly.
        Type managerType = typeof(GM).Assembly.GetType("OverchargeManager");
        Type rowType = typeof(GM).Assembly.GetType("OverchargeChallenge");
        GameObject go = Wiring.Make("Overcharge");
        Component manager = go.AddComponent(managerType);
        // The levels available per row: thirteen rows, where row 9 allows 3 levels and row 11 only
        // 1.
        int[] max = { 2, 2, 2, 2, 2, 2, 2, 2, 2, 3, 2, 1, 2 };
        // A typed array of the row class, so it can be stored in a field declared with that
        // element type.
        Array rows = Array.CreateInstance(rowType, max.Length);
        for (int i = 0; i < max.Length; i++)
        {
            // Creates the row without running any constructor or field initializer. Every field
            // starts as zero or null until the loop below sets it.
            object row = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(rowType);
            // Each row gets its own parent, "Overcharge0" to "Overcharge12", holding Gem, Amount,
            // Name, Effect, Plus and Minus.
            GameObject parent = Wiring.Placeholder("Overcharge" + i, go.transform);
            // Keys must be the row class's public field names. overchargeAmount cycles through 1,
            // 2, 3 (row 0 gives 1, row 4 gives 2, row 11 gives 3). effectsNew has max+1 keys, so
            // row 9 gets overcharge9_0 to overcharge9_3. The RectTransform cast throws
            // InvalidCastException if the placeholder's transform is a plain Transform.
            var values = new Dictionary<string, object>
            {
                { "id", i }, { "max", max[i] }, { "overchargeAmount", 1 + i % 3 }, { "gem", Wiring.Placeholder("Gem", parent.transform) },
                { "amountField", Wiring.Placeholder("Amount", parent.transform).GetComponent<TextMeshProUGUI>() },
                { "nameField", Wiring.Placeholder("Name", parent.transform).GetComponent<TextMeshProUGUI>() },
                { "effectField", Wiring.Placeholder("Effect", parent.transform).GetComponent<TextMeshProUGUI>() },
                { "buttonPlus", Wiring.Placeholder("Plus", parent.transform).GetComponent<Button>() },
                { "buttonMinus", Wiring.Placeholder("Minus", parent.transform).GetComponent<Button>() },
                { "overchargeParent", (RectTransform)parent.transform }, { "nameNew", "overcharge" + i },
                { "effectsNew", Enumerable.Range(0, max[i] + 1).Select(level => "overcharge" + i + "_" + level).ToArray() },
                { "tooltipNew", "overcharge" + i + "_tooltip" },
            };
            // GetField returns null for a name that is missing or not public, and SetValue on that
            // null throws.
            foreach (var value in values) rowType.GetField(value.Key).SetValue(row, value.Value);
            rows.SetValue(row, i);
        }
        // The overcharges array and colours are handed to the manager only after every row is
        // filled.
        SetPrivate(manager, "overcharges", rows);
        SetPrivate(manager, "colors", new Color32[] { new Color32(86, 111, 119, 255), new Color32(229, 159, 59, 255) });
        // Registered last, once its private fields hold the rows.
        Register(manager, new Dictionary<string, int> { { "gaugeLevels", 7 } });
    }
}
