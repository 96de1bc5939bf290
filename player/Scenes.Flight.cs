// The console player's part of the engine: the Flight scene (see Scenes.cs), the island map of a
// story run. Its objects carry the tags the code finds them by (Equipment, BoonStart, PrimalInfo,
// Codex); the rocks backdrop is one animated object shared by the run and the equipment panel;
// the animators declare the states the code plays and the events their clips send (the map's
// move ends in MapManager.FinishMoving, an exploding island hides itself, the currency valve
// calls Slide/CenterArrow/ValveInitiated/ValveOut). CodexPanel builds the codex for this scene
// and the hub.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void Flight()
    {
        // The recruit and enemy pools by biome (fire, nature, arcana, desert, ice, then the bots):
        // each creature stands in the one list of its tier. The game data holds one tier I and one
        // tier II primal per colour but red, and two tier 0 bots, in the bots list; the runs draw
        // their recruits from tiers I and II and the enemies they roll from the tier 0 bots.
        string[] none = new string[0];
        MainCamera();
        FlightManager flight = Add<FlightManager>("FlightManager", setup: f =>
        {
            f.primalsTier0 = Pools(none, none, none, none, none, new[] { "JoustingBot", "GunnerBot" });
            f.primalsTier1 = Pools(none, new[] { "FlowerMan" }, new[] { "CrystalFrog" }, new[] { "Moth" }, new[] { "IceGolem" }, none);
            f.primalsTier2 = Pools(none, new[] { "FlowerMan2" }, new[] { "CrystalFrog2" }, new[] { "Moth2" }, new[] { "IceGolem2" });
            f.primalsTier3 = Pools(none, none, none, none, none);
            // The bank's cash and gem texts sit in it, so they hide with it.
            f.BankObj = Wiring.Placeholder("BankObj", f.transform);
            f.BankTextObjs = new[] { Wiring.Placeholder("BankTextObjs0", f.BankObj.transform), Wiring.Placeholder("BankTextObjs1", f.BankObj.transform) };
        }, sizes: new Dictionary<string, int> { { "pillarsObjs", 3 }, { "pillarSprsInOrder", 15 }, { "perches", 5 },
            { "regionTextSprs", 5 } });
        Managers();

        // The rocks: entered at Rocks_Idle2 (away), as the controller's default state.
        GameObject rocks = Wiring.Placeholder("Rocks", null);
        Animator rocksAnimator = rocks.GetComponent<Animator>();
        rocksAnimator.AddState("Rocks_Idle", 1f, true);
        rocksAnimator.AddState("Rocks_Idle2", 1f, true);
        rocksAnimator.AddState("Rocks_In", 0.5f, false);
        rocksAnimator.AddState("Rocks_Away", 0.5f, false);
        rocksAnimator.Play("Rocks_Idle2");
        flight.rocksObj = rocks;

        Add<MapManager>("Map", setup: m =>
        {
            Animator anim = m.gameObject.AddComponent<Animator>();
            anim.AddState("Map_MoveIslands", 1f, false, new AnimationEvent { time = 1f, functionName = "FinishMoving" });
            anim.AddState("Map_Idle", 1f, true);
            m.buttons = new GameObject[28];
            for (int i = 0; i < m.buttons.Length; i++)
            {
                GameObject island = Wiring.Placeholder("Island" + i, m.transform);
                island.AddComponent<islandExploder>();
                Animator islandAnim = island.GetComponent<Animator>();
                for (int row = 0; row < 7; row++)
                {
                    islandAnim.AddState("Map_IslandIdle" + row, 2f, true);
                    islandAnim.AddState("Map_IslandExplode" + row + "1", 0.5f, false, new AnimationEvent { time = 0.5f, functionName = "HideIsland" });
                }
                m.buttons[i] = island;
            }
            m.islandGlows = new Animator[4];
            for (int i = 0; i < m.islandGlows.Length; i++)
            {
                m.islandGlows[i] = Wiring.Placeholder("IslandGlow" + i, m.transform).GetComponent<Animator>();
                m.islandGlows[i].AddState("map_island_glow", 1f, false);
            }
            string[] encounters = Enum.GetNames(typeof(mapEncounter));
            m.names = encounters.Select(e => "encounter_" + e).ToArray();
            m.descriptions = encounters.Select(e => "encounter_" + e + "_description").ToArray();
            m.buttonSprites = encounters.Select(e => new Sprite { name = "island_" + e }).ToArray();
            // The island tooltip holds its texts, icons and cover, and the fight part with the
            // enemy counts: moving on hides them all.
            m.tooltip = Inactive("Tooltip", m.transform);
            m.combatTooltip = Inactive("CombatTooltip", m.tooltip.transform);
            foreach (string text in new[] { "locationName", "locationDescription", "goldAmount", "gemsAmount", "healAmount", "percent1", "percent2", "percent3", "islandNumber" })
            {
                typeof(MapManager).GetField(text).SetValue(m, Wiring.Placeholder(text, m.tooltip.transform).GetComponent<TextMeshProUGUI>());
            }
            m.locationIcon = Wiring.Placeholder("locationIcon", m.tooltip.transform).GetComponent<Image>();
            m.buttonCover = Wiring.Placeholder("buttonCover", m.tooltip.transform).GetComponent<Image>();
            m.stars = Wiring.Placeholder("stars", m.tooltip.transform);
            m.challenge = Wiring.Placeholder("challenge", m.combatTooltip.transform).GetComponent<TextMeshProUGUI>();
            m.primalNumber = Enumerable.Range(0, 4).Select(i => Wiring.Placeholder("primalNumber" + i, m.combatTooltip.transform).GetComponent<TextMeshProUGUI>()).ToArray();
        }, sizes: new Dictionary<string, int> { { "lines", 60 }, { "buttonHighlightedSprites", 12 },
            { "buttonPressedSprites", 12 } }, skip: "connectionLevels");

        Add<CurrencyValve>("CurrencyValve", setup: v =>
        {
            Animator anim = v.gameObject.AddComponent<Animator>();
            anim.AddState("currencyValve_In", 1f, false,
                new AnimationEvent { time = 0.1f, functionName = "Slide" },
                new AnimationEvent { time = 0.6f, functionName = "CenterArrow" },
                new AnimationEvent { time = 1f, functionName = "ValveInitiated" });
            anim.AddState("currencyValve_Done", 0.5f, false);
            anim.AddState("currencyValve_Out", 1f, false, new AnimationEvent { time = 1f, functionName = "ValveOut" });
            v.angleMax = 90f;
            v.timeOfRolling = 3f;
            v.timeBetweenRolls = 0.4f;
            v.rotateSpeed = 360f;
            v.firework = Engine.NewPrefab("Firework");
            v.firework.AddComponent<SpriteRenderer>();
            v.button = Inactive("ClaimButton", v.transform);
            v.buttonSpin = Inactive("SpinButton", v.transform);
            v.gameObject.SetActive(false);
        }, sizes: new Dictionary<string, int> { { "icons", 3 }, { "sprites", 2 }, { "glowSprs", 2 }, { "fireworkPlacements", 2 } });

        EquipmentManager equipment = EquipmentPanel(e => e.rocksObj = rocks);
        flight.equipmentObj = equipment.gameObject;

        Add<BuffsManager>("BuffsManager", setup: b => b.isFlight = true);

        BuffsSO buffsData = Wiring.Asset<BuffsSO>();
        buff[] buffsInOrder = buffsData.tiers.SelectMany(t => t.buffsInTier).Select(s => s.buff).Distinct().ToArray();
        PrimalInfo primalInfo = Add<PrimalInfo>("PrimalInfo", "PrimalInfo", setup: p =>
        {
            p.equipment = equipment.gameObject;
            p.fManagerObj = flight.gameObject;
            p.distance = 177;
            p.rerollPriceBase = 25;
            p.keywords = new[] { "keywords_0", "keywords_1", "keywords_2", "keywords_3", "keywords_4", "keywords_5" };
            p.primalInfoPanels = Wiring.Asset<PrimalsSO>().primalsInfo
                .Select(info => new primalInfoPanel { name = info.primalName, obj = Inactive("Panel_" + info.primalName, p.transform) }).ToArray();
            p.buffsInOrder = buffsInOrder;
            p.buffInfoPanels = buffsInOrder.Select(b => Inactive("Panel_" + b, p.transform)).ToArray();
            p.additionalInfo = Inactive("AdditionalInfo", p.transform);
            p.tokenHandlers = Fight.AbilityTokens(p.additionalInfo.transform);
            p.finishTradingButton = Inactive("FinishTrading", p.transform);
            p.merchantObj = Inactive("Merchant", p.transform);
            // The sold-out marks show on a slot once it is bought.
            p.soldOutObjects = Inactive("soldOutObjects", p.transform, 3);
            p.gameObject.SetActive(false);
        }, sizes: new Dictionary<string, int> { { "infoTitle", 4 }, { "infoText", 4 }, { "infoIcon", 4 }, { "manaCrystals", 20 },
            { "netManaObjects", 4 }, { "borderObjects", 3 }, { "borderIntractObjects", 3 }, { "priceObjects", 3 },
            { "priceBackdropObjects", 3 }, { "priceBackdropObjectsD", 2 }, { "hpText", 3 }, { "currencies", 2 },
            { "merchantSpr", 5 } });
        flight.PrimalInfoGo = primalInfo.gameObject;

        Add<BoonsStart>("BoonsStart", "BoonStart", setup: b =>
        {
            b.eventPanelMainObj = Inactive("BoonsPanel", b.transform);
            b.eventPanel = Inactive("BoonsPanelInner", b.eventPanelMainObj.transform);
            b.eventPanelSecondObj = Wiring.Placeholder("BoonsPanelBackdrop", b.eventPanelMainObj.transform);
            b.primalInfoCanvas = primalInfo.gameObject;
            b.buffIcons = buffsInOrder;
        }, sizes: new Dictionary<string, int> { { "buffIconsGo", 4 }, { "buffBordersGo", 4 }, { "buffStarsGo", 12 },
            { "buffIconsSpr", buffsInOrder.Length }, { "buffStarsSpr", 4 }, { "buffBordersSpr", 3 } });

        CodexPanel(equipment.gameObject, "upgrades", "eventManager");
    }

    /// <summary>
    /// The team panel (tag Equipment): eight primal slots, each with its HP bar, leave button and
    /// boon slot, and the text shown past seven primals. skip names the fields this scene has nothing for.
    /// </summary>
    static EquipmentManager EquipmentPanel(Action<EquipmentManager> setup = null, params string[] skip)
    {
        GameObject panel = Inactive("EquipmentPanel", null);
        return Add<EquipmentManager>("Equipment", "Equipment", setup: e =>
        {
            setup?.Invoke(e);
            var slots = new GameObject[8];
            var hpBars = new GameObject[8];
            var leave = new GameObject[8];
            var buffSlots = new GameObject[8];
            for (int i = 0; i < 8; i++)
            {
                slots[i] = Wiring.Placeholder("PrimalSlot" + i, panel.transform);
                hpBars[i] = Wiring.Placeholder("HpBar" + i, panel.transform);
                Register(hpBars[i].AddComponent<HP_Equipment>());
                leave[i] = Wiring.Placeholder("LeaveButton" + i, panel.transform);
                buffSlots[i] = Wiring.Placeholder("BuffSlot" + i, panel.transform);
            }
            SetPrivate(e, "equipmentMainObj", panel);
            SetPrivate(e, "primalSlots", slots);
            SetPrivate(e, "hpBars", hpBars);
            SetPrivate(e, "leaveButtons", leave);
            SetPrivate(e, "buffSlots", buffSlots);
            SetPrivate(e, "excessPrimalText", Inactive("ExcessPrimalText", panel.transform));
        }, skip: skip);
    }

    /// <summary>
    /// The codex panel (tag Codex) with its gif previews on the same object: 50 atlas icons, each
    /// with its star as last child. skip names the fields this scene has nothing for.
    /// </summary>
    static Codex CodexPanel(GameObject equipment, params string[] skip)
    {
        return Add<Codex>("Codex", "Codex", setup: c =>
        {
            Register(c.gameObject.AddComponent<GifsManager>(), new Dictionary<string, int> { { "gifs", 50 } });
            GameObject main = Inactive("CodexPanel", c.transform);
            SetPrivate(c, "codexMainObj", main);
            SetPrivate(c, "equipment", equipment);
            SetPrivate(c, "allPrimalObjs", Enumerable.Range(0, 50).Select(i =>
            {
                GameObject icon = Wiring.Placeholder("AtlasIcon" + i, main.transform);
                Wiring.Placeholder("Star", icon.transform);
                return icon;
            }).ToArray());
            SetPrivate(c, "starHoverPanel", Inactive("StarHoverPanel", main.transform));
            SetPrivate(c, "tokenHandlers", Fight.AbilityTokens(main.transform));
        }, sizes: new Dictionary<string, int> { { "ribbonObjs", 4 }, { "ribbonTextObjs", 4 }, { "infoTitle", 4 }, { "infoText", 4 },
            { "infoIcon", 4 }, { "manaCrystals", 20 }, { "netManaObjects", 4 }, { "primalStars", 5 }, { "primalStats", 6 },
            { "primalStarsSprs", 6 }, { "primalPortraitSprs", 50 } }, skip: skip);
    }

    static FlightManager.primalRecruitBase[] Pools(params string[][] names) =>
        names.Select(n => new FlightManager.primalRecruitBase(n)).ToArray();
}
