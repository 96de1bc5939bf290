// The console player's part of the engine: the FightScene scene (see Scenes.cs). The battle: the
// object tagged "levelManager" carries LevelManager with the board (MapRenderer), the run
// modifiers (BuffsManager), the computer player (AI) and the ability texts (TextManager); the
// "arena" holds the tiles, units, bushes and a pulsing light; the turn-order bar, the mana
// crystals, the end-panel spawners (their vials are on the end screen) and the timers sit beside
// it. The prefabs the code instantiates (tiles, units, bushes, projectiles, zones, crystals,
// effects) are built here with the children their scripts use, and their animators carry the
// states and the animation events the clips would send.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Prefabs are built first, LevelManager and its siblings next, then the bar, crystals, panels,
    /// spawners, timers and light. Each of these is assigned to LevelManager by hand once it
    /// exists, and last every primal data entry is pointed at its prefab.
    /// </summary>
    static void FightScene()
    {
        MainCamera();
        // The board camera: the tiles' canvases render with it and it follows the units.
        CameraMovement cameraMov = Add<CameraMovement>("ArenaCamera", "ArenaCamera", setup: c =>
        {
            // The Camera component is added to the object that CameraMovement is on, so both share
            // one transform.
            Camera cam = c.gameObject.AddComponent<Camera>();
            cam.orthographicSize = 200f;
        });

        // Tagged "arena". The six parent objects below hang from it, so the whole board moves and
        // hides together.
        GameObject arena = Wiring.Make("Arena", null, "arena");
        Transform gridParent = Wiring.Make("Grid", arena.transform).transform;
        Transform primalsParent = Wiring.Make("Primals", arena.transform).transform;
        Transform blockadesParent = Wiring.Make("Blockades", arena.transform).transform;
        Transform beamsParent = Wiring.Make("Beams", arena.transform).transform;
        Transform zoneParent = Wiring.Make("Zones", arena.transform).transform;
        Transform outOfBounds = Wiring.Make("OutOfBounds", arena.transform).transform;
        // Parked 2000 units above the origin, far from the 10x10 board; it is handed to
        // LevelManager as transformOutOfBounds.
        outOfBounds.position = new Vector3(0f, 2000f, 0f);
        Transform dummy = Wiring.Make("BossDummy", arena.transform).transform;

        // Built before LevelManager's setup, which reads "hex", "hexH", "blockage", "beam",
        // "projectile", "zone", "fireToken" and "fireSpread" from it.
        var prefabs = Fight.FightPrefabs();

        // Declared up front but created after LevelManager. Seven of the fields in the skip list
        // further down (barScr, crystalSpawner, primalInfoCanvas, equipment, dpSpawners, timer,
        // pvpTimers) are then assigned by hand.
        GameObject barObj = Wiring.Make("Orderbar");
        CrystalSpawner crystals = null;
        GameObject primalInfo = null, equipment = null;
        var spawners = new DeadPrimalSpawner[3];
        GameObject timer = null, pvpTimers = null;

        // The parts of the battle that find each other with GetComponent, added before LevelManager
        // so they start first: with automatic placement LevelManager.Start finishes the board, and
        // that reads the modifiers and the ability texts.
        GameObject levelManagerObj = Wiring.Make("LevelManager", null, "levelManager");
        // The same tag string as the object, passed along at registration.
        Register(levelManagerObj.AddComponent<MapRenderer>(), null, "levelManager");
        // Ten mana seals.
        Register(levelManagerObj.AddComponent<BuffsManager>(), new Dictionary<string, int> { { "manaSeals", 10 } });
        Register(levelManagerObj.AddComponent<AI>());
        Register(levelManagerObj.AddComponent<TextManager>(), new Dictionary<string, int> { { "TitleObj", 10 }, { "TextObj", 10 } });
        // Goes on the object that already carries the four components above, so the setup can
        // fetch each with GetComponent; if it were added before them, those calls would return
        // null.
        AddTo<LevelManager>(levelManagerObj, setup: lm =>
        {
            GameObject go = lm.gameObject;
            MapRenderer map = go.GetComponent<MapRenderer>();
            map.levelManager = lm;
            map.arena = arena;
            map.camObj = cameraMov.gameObject;
            map.gridParent = gridParent;
            map.primalsParent = primalsParent;
            map.blockadesParent = blockadesParent;
            map.beamsParent = beamsParent;
            map.hex = prefabs["hex"];
            map.hexH = prefabs["hexH"];
            map.blockage = prefabs["blockage"];
            map.beam = prefabs["beam"];
            // The board of a scene started on its own (no map named).
            map.gridSize = 10;
            map.biomName = "fire";
            // Five colours, as many as the builder's biome names fire, jungle, arcana, desert and
            // ice.
            map.biomColors = new[] { new Color(0.5f, 0.1f, 0.1f), new Color(0.1f, 0.4f, 0.1f), new Color(0.3f, 0.1f, 0.4f), new Color(0.5f, 0.4f, 0.1f), new Color(0.2f, 0.4f, 0.6f) };

            // The computer player's weights, as set in the inspector; the code gives no units for
            // them.
            AI ai = go.GetComponent<AI>();
            ai.proximityValueMultiplier = 1;
            ai.aggression = 1f;
            ai.blockValue = 0.5f;
            ai.killMultiplier = 2f;
            ai.manaGenValue = 1f;
            ai.fallRisk = 5;
            ai.freezeValue = 1f;
            ai.buildValue = 1f;
            ai.standingOnIce = 2;
            ai.ignoreDamagePercentRisk = 0.5f;

            TextManager text = go.GetComponent<TextManager>();
            // Twelve keys, "keywords_0" to "keywords_11", twice the six the info panels get.
            text.keywords = new string[12];
            for (int i = 0; i < text.keywords.Length; i++) text.keywords[i] = "keywords_" + i;
            // The ability pop-ups (team 0's on the left, team 1's on the right, then two side panels); the first two hold the ability's token badges.
            text.Popup = Inactive("Popup", go.transform, 4);
            // Only the first two pop-ups get token badges, drawn as UI Images because they sit on
            // a panel.
            text.tokenHandlers = new[] { Fight.TokenHandler("AbilityTokens", text.Popup[0].transform, typeof(Image)), Fight.TokenHandler("AbilityTokens", text.Popup[1].transform, typeof(Image)) };

            // The panels, overlays and tutorial steps the code opens start hidden.
            Transform ui = go.transform;
            lm.SurrenderPanel = Inactive("SurrenderPanel", ui);
            lm.StoryEndPanel = Inactive("StoryEndPanel", ui);
            // The story end panel has two inner panels, each with its own allInside child, so
            // hiding the outer panel hides all four.
            lm.StoryEndPanelInside = Inactive("StoryEndPanelInside", lm.StoryEndPanel.transform);
            lm.StoryEndPanelInside2 = Inactive("StoryEndPanelInside2", lm.StoryEndPanel.transform);
            lm.allInside = Inactive("allInside", lm.StoryEndPanelInside.transform);
            lm.allInside2 = Inactive("allInside2", lm.StoryEndPanelInside2.transform);
            lm.vials = Inactive("vials", ui);
            // A placeholder nested in the inactive vials object, so it is hidden until vials is
            // shown.
            lm.vials2 = Wiring.Placeholder("vials2", lm.vials.transform);
            // The end screen's three vials, one for each spawner of remains (allies, enemies, gems
            // and coins): what lands in one sets off a firework there and shakes the board camera.
            GameObject vialFirework = Fight.Effect("vialFirework", 0.5f);
            for (int i = 0; i < 3; i++)
            {
                // Each vial is a placeholder under vials with the vial component added; it also
                // knows the board camera.
                vial v = Wiring.Placeholder("Vial" + i, lm.vials.transform).AddComponent<vial>();
                v.firework = vialFirework;
                v.cameraMov = cameraMov;
            }
            // The bank's cash and gem texts sit in it, so they hide with it.
            lm.BankObj = Wiring.Placeholder("BankObj", ui);
            // Two text objects under BankObj, cash first, then gems.
            lm.BankTextObjs = new[] { Wiring.Placeholder("BankTextObjs0", lm.BankObj.transform), Wiring.Placeholder("BankTextObjs1", lm.BankObj.transform) };
            // escLock is private, so it is set by name.
            SetPrivate(lm, "escLock", Inactive("escLock", ui));
            lm.arrows = Inactive("arrows", ui);
            // Three end panels, each given one inner child by the loop two lines down.
            lm.endPanel = Inactive("endPanel", ui, 3);
            lm.endPanelInside = new GameObject[3];
            for (int i = 0; i < 3; i++) lm.endPanelInside[i] = Inactive("endPanelInside" + i, lm.endPanel[i].transform);
            // Twenty-five tutorial steps, all inactive.
            lm.tutorials = Inactive("tutorials", ui, 25);
            lm.hideElems = Inactive("hideElems", ui, 2);
            lm.lvlOverlays = Inactive("lvlOverlays", ui, 2);
            lm.skipOvrls = Inactive("skipOvrls", ui, 2);
            lm.blockIconsObjects = Inactive("blockIconsObjects", ui, 2);
            lm.skipManaObjects = Inactive("skipManaObjects", ui, 2);
            lm.flagTexts = Inactive("flagTexts", ui, 4);

            lm.barObj = barObj;
            lm.gridObj = gridParent;
            lm.projectilePrefab = prefabs["projectile"];
            lm.zonePrefab = prefabs["zone"];
            lm.zoneParent = zoneParent;
            lm.FireTokenAnim = prefabs["fireToken"];
            lm.FireSpreadAnim = prefabs["fireSpread"];
            lm.cameraMov = cameraMov;
            lm.dummyTransform = dummy;
            lm.transformOutOfBounds = outOfBounds;
            // Five mana slots per player, as many as the crystal sprites and gradients built in
            // FightPrefabs.
            lm.player0Mana = new int[5];
            lm.player1Mana = new int[5];
            // Four flag states, one for each of the four flag texts above.
            lm.flagStates = new int[4];
            // Camera zooms and lerp speeds.
            lm.allyZoom = 150f; lm.allyLerpSpeed = 3f;
            lm.enemyZoom = 150f; lm.enemyLerpSpeed = 3f;
            lm.unfollowLerpSpeed = 3f;
            lm.spawnZoom = 150f; lm.spawnLerpSpeed = 4f; lm.spawnDelay = 0.3f;
            lm.spawnLerpSpeedPvp = 4f; lm.spawnDelayPvp = 0.3f;
            lm.hitZoom = 150f; lm.hitLerpSpeed = 4f;
            lm.projectileZoom = 170f; lm.projectileLerpSpeed = 3f;
            lm.deathZoom = 130f; lm.deathLerpSpeed = 4f;
            lm.fallLerpSpeed = 4f;
            lm.bossZoom = 220f;
        }, sizes: new Dictionary<string, int> { { "backdropSprites", 11 } },
            skip: new[] { "mapRenderer", "buffsManager", "barScr", "spawnList", "dpSpawners", "primalInfoCanvas", "equipment", "crystalSpawner", "timer", "pvpTimers" });
        // Fetched again through the "levelManager" tag that its object got when created.
        LevelManager levelManager = GameObject.FindWithTag("levelManager").GetComponent<LevelManager>();
        // The shared managers come after LevelManager and before the parts that are assigned to it
        // by hand.
        Managers();

        // The turn-order bar: its clips start the screenshot of the bar when it moves on, and
        // return it to rest at their end.
        orderbarManagement bar = barObj.AddComponent<orderbarManagement>();
        Animator barAnim = barObj.AddComponent<Animator>();
        // The resting state, one second long.
        barAnim.AddState("OrderbarStationary", 1f, true);
        foreach (string state in new[] { "OrderbarNew", "OrderbarLongNew" })
        {
            // Both moving states are 0.6 s long. The screenshot is taken and shown at 0 s, and
            // ResetAnimation fires at 0.6 s, the end of the clip, sending the bar back to rest.
            barAnim.AddState(state, 0.6f, false, Fight.Event(0f, "TakeScreenShot"), Fight.Event(0f, "ShowScreenShot"), Fight.Event(0.6f, "ResetAnimation"));
        }
        bar.myAnimator = barAnim;
        bar.objLevelManager = levelManager.gameObject;
        // The same dissolve tick of 0.05 used by units and bushes.
        bar.dissolveTick = 0.05f;
        // The ten slots the scene holds before the first fill: a match against the AI places
        // its first unit (which moves the bar on) before the bar is filled.
        for (int i = 0; i < 10; i++) bar.listOfContents.Add(new barElemContent(false, "grey", "empty", 0f));
        bar.barElems = new GameObject[10];
        bar.tokenHandlers = new OrderbarTokenHandler[10];
        bar.hpBars = new GameObject[10];
        for (int i = 0; i < 10; i++)
        {
            GameObject elem = Wiring.Make("BarElem" + i, barObj.transform);
            // Each bar element carries four tagged children (bar_color, bar_portrait, canvas,
            // bar_roundnum); the round number lives inside the element's canvas.
            Wiring.Make("Color", elem.transform, "bar_color").AddComponent<SpriteRenderer>();
            Wiring.Make("Portrait", elem.transform, "bar_portrait").AddComponent<SpriteRenderer>();
            GameObject canvas = Wiring.Make("Canvas", elem.transform, "canvas");
            canvas.AddComponent<Canvas>();
            Wiring.Make("RoundNum", canvas.transform, "bar_roundnum").AddComponent<TextMeshProUGUI>();
            bar.barElems[i] = elem;
            // Token badges use the default SpriteRenderer icons, since the bar is not a UI panel.
            bar.tokenHandlers[i] = Fight.TokenHandler("Tokens", elem.transform);
            GameObject hp = Wiring.Make("HpBar", elem.transform);
            HP_Equipment hpEq = hp.AddComponent<HP_Equipment>();
            // Each slot's HP bar is registered with no sizes.
            Register(hpEq);
            bar.hpBars[i] = hp;
        }
        // Registered only after all ten elements, badges and HP bars are in its arrays.
        Register(bar);
        levelManager.barScr = bar;

        crystals = Add<CrystalSpawner>("Crystals", setup: c =>
        {
            // crystal, delay and offset are private, so they are set by name. The prefab comes
            // from the same dictionary as the others.
            SetPrivate(c, "crystal", prefabs["crystal"]);
            SetPrivate(c, "delay", 0.05f);
            SetPrivate(c, "offset", 20);
        }, sizes: new Dictionary<string, int> { { "manaOrigins0", 5 }, { "manaOrigins1", 5 }, { "manaDumpsters", 2 } });
        levelManager.crystalSpawner = crystals;

        // The info panel a right click on a unit or bush shows: one panel per primal and per bush.
        primalInfo = Add<PrimalInfo>("PrimalInfo", "PrimalInfo", setup: p =>
        {
            p.keywords = new[] { "keywords_0", "keywords_1", "keywords_2", "keywords_3", "keywords_4", "keywords_5" };
            var panels = new List<primalInfoPanel>();
            foreach (primalInfo info in Wiring.Asset<PrimalsSO>().primalsInfo) panels.Add(new primalInfoPanel { name = info.primalName });
            foreach (string bush in new[] { "FireBlockade", "NatureBlockade", "ArcanaBlockade", "DesertBlockade", "IceBlockade" }) panels.Add(new primalInfoPanel { name = bush });
            foreach (primalInfoPanel panel in panels) panel.obj = Inactive("Panel_" + panel.name, p.transform);
            p.primalInfoPanels = panels.ToArray();
            p.additionalInfo = Inactive("AdditionalInfo", p.transform);
            p.tokenHandlers = Fight.AbilityTokens(p.additionalInfo.transform);
        }, sizes: new Dictionary<string, int> { { "infoTitle", 4 }, { "infoText", 4 }, { "infoIcon", 4 }, { "manaCrystals", 20 },
            { "netManaObjects", 4 }, { "hpText", 3 } }, skip: "fManagerObj").gameObject;
        levelManager.primalInfoCanvas = primalInfo;
        // The team panel (story); Flight's manager is not in this scene.
        equipment = EquipmentPanel(skip: "fManager").gameObject;
        levelManager.equipment = equipment;
        // The info panel and LevelManager both point at this one team panel.
        primalInfo.GetComponent<PrimalInfo>().equipment = equipment;
        // Here the codex gets the team panel, plus "upgrades", "eventManager" and "boonStart",
        // where the hub passes null with "equipment" and "boonStart".
        CodexPanel(equipment, "upgrades", "eventManager", "boonStart");

        for (int i = 0; i < spawners.Length; i++)
        {
            // Three spawners. The setup runs once for each, so each gets its own name and sprite
            // lists.
            spawners[i] = Add<DeadPrimalSpawner>("DeadPrimalSpawner" + i, setup: s =>
            {
                s.deadPrimal = prefabs["deadPrimal"];
                s.spawnDelay = 0.1f;
                s.spawnDelayRandom = 0.05f;
                // The names and sprites are parallel lists, so index k's name goes with index k's
                // sprite. With N primals, "Gem" sits at N and "Coin" at N+1.
                s.primalNames = new List<string>();
                s.primalSprites = new List<Sprite>();
                foreach (primalInfo p in Wiring.Asset<PrimalsSO>().primalsInfo)
                {
                    s.primalNames.Add(p.primalName);
                    // A sprite made only to carry a name, "dead_" plus the primal's name.
                    s.primalSprites.Add(new Sprite { name = "dead_" + p.primalName });
                }
                s.primalNames.Add("Gem"); s.primalSprites.Add(new Sprite { name = "gem" });
                s.primalNames.Add("Coin"); s.primalSprites.Add(new Sprite { name = "coin" });
            });
        }
        levelManager.dpSpawners = spawners;

        timer = Add<Timer>("Timer", setup: t =>
        {
            t.levelManager = levelManager;
            // Four colours, one per clock state listed on TimerColors.
            t.colors = Fight.TimerColors();
        }).gameObject;
        // Turned off as soon as it is built; LevelManager keeps the reference and can turn it back
        // on.
        timer.SetActive(false);
        levelManager.timer = timer;
        pvpTimers = Wiring.Make("PvpTimers");
        for (int team = 0; team < 2; team++)
        {
            // A C# for loop shares one variable across all iterations. Copying it gives each setup
            // its own team (0, then 1) even if the setup runs after the loop, when team would be
            // 2.
            int t = team;
            Add<TimerPvp>("TimerPvp" + team, parent: pvpTimers.transform, setup: p => { p.team = t; p.levelManager = levelManager; p.colors = Fight.TimerColors(); });
        }
        // Both team clocks sit under pvpTimers, so switching this one parent off hides both.
        pvpTimers.SetActive(false);
        levelManager.pvpTimers = pvpTimers;

        // A pulsing 2D light over the board; it starts after the board is built, as its bounds grow
        // with the board's size.
        LightController light = Wiring.Make("Light", arena.transform).AddComponent<LightController>();
        // The light is added to the LightController's own object under the arena.
        light.myLight = light.gameObject.AddComponent<UnityEngine.Rendering.Universal.Light2D>();
        light.lightRadius = 1f;
        // The random range runs from 0.9 to 1.1 and the pulse range from 0.8 to 1.2, at speed 0.5.
        light.randomiser_min = 0.9f; light.randomiser_max = 1.1f;
        light.pulsating_min = 0.8f; light.pulsating_max = 1.2f;
        light.pulsatingSpeed = 0.5f;

        // Each primal of the data asset spawns its own prefab.
        foreach (primalInfo p in Wiring.Asset<PrimalsSO>().primalsInfo)
        {
            // FightPrefabs made a "primal:" plus name prefab for every entry of the same asset
            // list, so this lookup finds each name.
            p.primal = prefabs["primal:" + p.primalName];
        }
    }

    /// <summary>The battle's parts: prefabs, bars, token badges, animation events.</summary>
    static class Fight
    {
        /// <summary>A clock's colours: a minute or more, 31-59 s, the last 30 s, stopped.</summary>
        internal static Color32[] TimerColors() => new[] { new Color32(255, 255, 255, 255), new Color32(255, 200, 80, 255), new Color32(255, 80, 80, 255), new Color32(150, 150, 150, 255) };

        /// <summary>
        /// Builds an animation event that only names the function and when it fires.
        /// </summary>
        internal static AnimationEvent Event(float time, string function) => new AnimationEvent { time = time, functionName = function };

        /// <summary>
        /// Also sets hasIntParameter, so the event carries the int value (here a sound type cast to
        /// int).
        /// </summary>
        internal static AnimationEvent Event(float time, string function, int parameter) =>
            new AnimationEvent { time = time, functionName = function, intParameter = parameter, hasIntParameter = true };

        /// <summary>
        /// The token badges of a unit or a bar slot: six icons and their tooltip. icon is the slots'
        /// component: SpriteRenderer by default, Image on a UI panel (then the icon child is drawn).
        /// </summary>
        internal static OrderbarTokenHandler TokenHandler(string name, Transform parent, System.Type icon = null)
        {
            // Laid out as "All" holding six Token children, each with a TokenImage Image child,
            // plus a "Panel" tooltip with a Title and a Description.
            GameObject go = Wiring.Make(name, parent);
            OrderbarTokenHandler handler = go.AddComponent<OrderbarTokenHandler>();
            // The badges start hidden: they show once the code fills them (the token view, a bar slot).
            handler.allTokensObj = Wiring.Make("All", go.transform);
            // The badge container starts hidden and only shows once the code fills it.
            handler.allTokensObj.SetActive(false);
            handler.tokenObjs = new GameObject[6];
            handler.tokenObjs2 = new GameObject[6];
            for (int i = 0; i < 6; i++)
            {
                // Without icon, each token gets a SpriteRenderer; callers on UI panels pass
                // typeof(Image).
                handler.tokenObjs[i] = Child("Token" + i, handler.allTokensObj.transform, icon ?? typeof(SpriteRenderer));
                handler.tokenObjs2[i] = Child("TokenImage" + i, handler.tokenObjs[i].transform, typeof(Image));
            }
            // Ten token sprites, named "token_0" to "token_9".
            handler.tokenSprs = new Sprite[10];
            for (int i = 0; i < 10; i++) handler.tokenSprs[i] = new Sprite { name = "token_" + i };
            // The tooltip opens when the pointer enters a token.
            handler.panelDesc = Wiring.Make("Panel", go.transform);
            handler.panelDesc.SetActive(false);
            handler.title = Wiring.Make("Title", handler.panelDesc.transform).AddComponent<TextMeshProUGUI>();
            handler.description = Wiring.Make("Description", handler.panelDesc.transform).AddComponent<TextMeshProUGUI>();
            return handler;
        }

        /// <summary>An HP or shield bar: a slider with its fill and the number over it.</summary>
        internal static HpBar Bar(string name, Transform parent, GameObject owner, bool isShield)
        {
            GameObject go = Wiring.Make(name, parent);
            HpBar bar = go.AddComponent<HpBar>();
            bar.isShield = isShield;
            // The slider sits on the bar's own object, with Fill and Text as children.
            bar.slider = go.AddComponent<Slider>();
            bar.fill = Wiring.Make("Fill", go.transform).AddComponent<Image>();
            bar.textHolder = Wiring.Make("Text", go.transform);
            bar.textHolder.AddComponent<TextMeshProUGUI>();
            bar.font0 = new TMP_FontAsset { name = "font0" };
            bar.font1 = new TMP_FontAsset { name = "font1" };
            bar.font2 = new TMP_FontAsset { name = "font2" };
            bar.c0 = new Color(0.2f, 0.4f, 1f); bar.c1 = new Color(1f, 0.2f, 0.2f); bar.c2 = new Color(0.2f, 0.8f, 0.2f);
            bar.c3 = new Color(0.6f, 0.8f, 1f); bar.c4 = new Color(1f, 0.6f, 0.8f); bar.c5 = Color.white;
            // The unit or bush the bar belongs to.
            bar.primalParent = owner;
            return bar;
        }

        /// <summary>The token badges of a UI panel's four ability slots: a handler a slot, its icons UI images.</summary>
        internal static OrderbarTokenHandler[] AbilityTokens(Transform parent) =>
            Enumerable.Range(0, 4).Select(i => TokenHandler("AbilityTokens" + i, parent, typeof(Image))).ToArray();

        /// <summary>
        /// Adds the given component types in order. With no types it gives a bare object, as used
        /// for a unit's Target.
        /// </summary>
        internal static GameObject Child(string name, Transform parent, params System.Type[] components)
        {
            GameObject go = Wiring.Make(name, parent);
            foreach (System.Type t in components) go.AddComponent(t);
            return go;
        }

        /// <summary>The prefabs of the battle, by the names the builder uses.</summary>
        internal static Dictionary<string, GameObject> FightPrefabs()
        {
            var prefabs = new Dictionary<string, GameObject>();
            prefabs["hex"] = HexPrefab("hex");
            prefabs["hexH"] = HexPrefab("hexH");
            prefabs["blockage"] = BlockadePrefab();
            foreach (primalInfo p in Wiring.Asset<PrimalsSO>().primalsInfo)
            {
                // One prefab per entry of the primal data asset, keyed as "primal:" plus the name,
                // e.g. "primal:Moth".
                prefabs["primal:" + p.primalName] = PrimalPrefab(p.primalName);
            }
            // Plain effects that have one clip each: the beam lasts 0.8 s, the two fire clips 0.5
            // s.
            prefabs["beam"] = Effect("beam", 0.8f);
            prefabs["fireToken"] = Effect("FireTokenAnim", 0.5f);
            prefabs["fireSpread"] = Effect("FireSpreadAnim", 0.5f);

            GameObject projectilePrefab = Engine.NewPrefab("projectilePrefab");
            projectile proj = projectilePrefab.AddComponent<projectile>();
            projectilePrefab.AddComponent<SpriteRenderer>();
            Animator projAnim = projectilePrefab.AddComponent<Animator>();
            proj.anim = projAnim;
            // Fly speed is 400.
            proj.speed = 400f;
            // Starts with four named elements and adds the element of all four abilities of every
            // primal. The HashSet keeps each element once, so two primals sharing an element
            // produce one set of states.
            var elements = new HashSet<string> { "Missle", "MissleAbs", "Meteor", "Electric" };
            foreach (primalInfo p in Wiring.Asset<PrimalsSO>().primalsInfo)
            {
                foreach (ability a in new[] { p.ability1, p.ability2, p.ability3, p.ability4 }) elements.Add(a.e_element);
            }
            foreach (string elem in elements)
            {
                projAnim.AddState(elem + "Projectile_Start", 0.2f, false);
                projAnim.AddState(elem + "Projectile_Fly", 0.2f, true);
                // Each element gets four states, e.g. "MeteorProjectile_Start". An impact plays
                // the small sound at 0.05 s and sends ImpactDone at 0.4 s, the end of the clip.
                projAnim.AddState(elem + "Projectile_Impact", 0.4f, false, Event(0.05f, "PlaySound", (int)soundTypeProjectile.redSmall), Event(0.4f, "ImpactDone"));
                // The big impact plays the big sound and ends at 0.5 s with ImpactDone.
                projAnim.AddState(elem + "Projectile_BigImpact", 0.5f, false, Event(0.05f, "PlaySound", (int)soundTypeProjectile.redBig), Event(0.5f, "ImpactDone"));
            }
            var projSounds = new List<soundReferenceProjectile>();
            // One sound reference per value of the sound type enum, all pointing to "explosion_1".
            foreach (soundTypeProjectile t in System.Enum.GetValues(typeof(soundTypeProjectile)))
            {
                projSounds.Add(new soundReferenceProjectile { s_type = t, s_name = "explosion_1" });
            }
            proj.projectileSoundTypes = projSounds.ToArray();
            prefabs["projectile"] = projectilePrefab;

            GameObject zonePrefab = Engine.NewPrefab("zonePrefab");
            zonePrefab.AddComponent<Zone>();
            zonePrefab.AddComponent<SpriteRenderer>();
            Animator zoneAnim = zonePrefab.AddComponent<Animator>();
            zoneAnim.AddState("DeathZoneIn", 0.3f, false);
            zoneAnim.AddState("DeathZoneInPurple", 0.3f, false);
            // The zone's exit clip sends DestroyZone at 0.3 s, its full length. The two entry
            // clips send no events.
            zoneAnim.AddState("DeathZoneOut", 0.3f, false, Event(0.3f, "DestroyZone"));
            prefabs["zone"] = zonePrefab;

            GameObject crystal = Engine.NewPrefab("crystal");
            CrystalFly fly = crystal.AddComponent<CrystalFly>();
            // The crystal's image is the Image added to the prefab itself, set through the private
            // field "img".
            SetPrivate(fly, "img", crystal.AddComponent<Image>());
            crystal.AddComponent<TrailRenderer>();
            var crystalSprites = new Sprite[5];
            var gradients = new Gradient[5];
            // Five sprites ("crystal_0" to "crystal_4") and five gradients, one per mana slot
            // index 0 to 4.
            for (int i = 0; i < 5; i++) { crystalSprites[i] = new Sprite { name = "crystal_" + i }; gradients[i] = new Gradient(); }
            SetPrivate(fly, "crystalSprites", crystalSprites);
            SetPrivate(fly, "colorGradients", gradients);
            // The explosion is a 0.3 s effect built by Effect.
            SetPrivate(fly, "explosion", Effect("crystalExplosion", 0.3f));
            SetPrivate(fly, "speed", 400f);
            SetPrivate(fly, "initialSpeed", 100f);
            SetPrivate(fly, "acceleration", 400f);
            prefabs["crystal"] = crystal;

            GameObject deadPrimal = Engine.NewPrefab("deadPrimal");
            deadPrimal.AddComponent<SpriteRenderer>();
            // The Rigidbody2D goes on before DeadPrimal, next to the sprite.
            deadPrimal.AddComponent<Rigidbody2D>();
            DeadPrimal dp = deadPrimal.AddComponent<DeadPrimal>();
            // Random x speed up to 50, upward speed 100 plus up to 30, random spin up to 90.
            dp.xRandomVelocity = 50f;
            dp.yVelocity = 100f;
            dp.yRandomVelocity = 30f;
            dp.angularRandomVelocity = 90f;
            dp.maxSoundTime = 2f;
            prefabs["deadPrimal"] = deadPrimal;
            return prefabs;
        }

        /// <summary>A visual effect that only plays its clip.</summary>
        internal static GameObject Effect(string name, float length)
        {
            GameObject go = Engine.NewPrefab(name);
            go.AddComponent<SpriteRenderer>();
            // The only state is named after the prefab, e.g. "beam", with the given length.
            go.AddComponent<Animator>().AddState(name, length, false);
            return go;
        }

        /// <summary>A board tile (hex, or hexH for high ground) with its highlights, label and button.</summary>
        internal static GameObject HexPrefab(string name)
        {
            GameObject go = Engine.NewPrefab(name);
            go.AddComponent<SpriteRenderer>();
            hexScript hex = go.AddComponent<hexScript>();
            // The Id text, button and Highlight Image sit on the tile's canvas. The other
            // highlights, distance marks and water sprites are direct children drawn as
            // SpriteRenderers.
            hex.myCanvas = Child("Canvas", go.transform, typeof(Canvas)).GetComponent<Canvas>();
            hex.textObj = Child("Id", hex.myCanvas.transform, typeof(TextMeshProUGUI));
            hex.buttonObj = Child("Button", hex.myCanvas.transform, typeof(Image), typeof(Button));
            hex.highlightObj = Child("Highlight", hex.myCanvas.transform, typeof(Image));
            hex.highlightObj3 = Child("Highlight3", go.transform, typeof(SpriteRenderer));
            hex.highlightObj4 = Child("Highlight4", go.transform, typeof(SpriteRenderer));
            hex.enemyDist = Child("EnemyDist", go.transform, typeof(SpriteRenderer));
            hex.enemyDist2 = Child("EnemyDist2", go.transform, typeof(SpriteRenderer));
            hex.enemyDist3 = Child("EnemyDist3", go.transform, typeof(SpriteRenderer));
            hex.waterAnimObj = Child("WaterAnim", go.transform, typeof(SpriteRenderer), typeof(Animator));
            // Four water states, one second each.
            foreach (string state in new[] { "waterMain", "waterRight", "waterLeft", "waterTop" })
            {
                hex.waterAnimObj.GetComponent<Animator>().AddState(state, 1f, true);
            }
            hex.waterfallObj = Child("Waterfall", go.transform, typeof(SpriteRenderer), typeof(Animator));
            Child("WaterfallSprite", hex.waterfallObj.transform, typeof(SpriteRenderer));
            // The waterfall component points back at its tile and at the tile's water animation.
            WaterfallTurnOff waterfall = hex.waterfallObj.AddComponent<WaterfallTurnOff>();
            waterfall.myHexParent = go;
            waterfall.waterObj = hex.waterAnimObj;
            Animator waterfallAnim = hex.waterfallObj.GetComponent<Animator>();
            waterfallAnim.AddState("Hex_icecave_Waterfall", 1f, true);
            // The waterfall's end clip sends EndWaterfall at 0.5 s, its full length.
            waterfallAnim.AddState("Hex_jungle_Waterfall_End", 0.5f, false, Event(0.5f, "EndWaterfall"));
            hex.hex = go;
            // Both highlight opacities start at 255.
            hex.highlight3Opacity = 255;
            hex.highlight4Opacity = 255;
            hex.lavaMat = new Material { name = "lava" };
            hex.baseMat = new Material { name = "hexBase" };
            return go;
        }

        /// <summary>The bush: the Blockade, its animated sprite child (the hit clip's events) and its bars.</summary>
        internal static GameObject BlockadePrefab()
        {
            GameObject go = Engine.NewPrefab("blockage");
            Blockade blockade = go.AddComponent<Blockade>();
            GameObject sprite = Child("Sprite", go.transform, typeof(SpriteRenderer), typeof(Animator));
            // The sprite child carries a referencer pointing back to the bush's root.
            sprite.AddComponent<BlockadeReferencer>().primalObj = go;
            Animator anim = sprite.GetComponent<Animator>();
            anim.AddState("Blockade_Idle", 1f, true);
            // The hit clip turns the material white at 0.02 s and back at 0.2 s, then sends
            // EndOfHit at 0.35 s, its end. The unit's get-hit states use the same timings.
            anim.AddState("Blockade_GetHit", 0.35f, false, Event(0.02f, "MatWhite"), Event(0.2f, "MatNorm"), Event(0.35f, "EndOfHit"));
            blockade.spriteControllerObj = sprite;
            // HP and shield bars hang straight from the bush's root, with the bush as their owner.
            blockade.hpBarObj = Bar("HpBar", go.transform, go, false).gameObject;
            blockade.shieldBarObj = Bar("ShieldBar", go.transform, go, true).gameObject;
            blockade.hpBarBack = Child("HpBarBack", go.transform, typeof(Image));
            blockade.hpNumberHolder = Child("HpNumber", go.transform, typeof(TextMeshProUGUI));
            blockade.damageValueObj = Child("DamageValue", go.transform, typeof(TextMeshProUGUI));
            blockade.defaultMat = new Material { name = "default" };
            blockade.dissolveMat = new Material { name = "dissolve" };
            blockade.whiteMat = new Material { name = "white" };
            blockade.dissolveTick = 0.05f;
            return go;
        }

        /// <summary>
        /// A unit's prefab: MovePrimal with its sprite child (the Animator with the primal's states and
        /// the events their clips send, relayed by primalReferencer), shadow, bars, canvas, damage
        /// number, token badges and death mark.
        /// </summary>
        internal static GameObject PrimalPrefab(string n)
        {
            GameObject go = Engine.NewPrefab(n);
            MovePrimal mp = go.AddComponent<MovePrimal>();
            // Moves at 150; dissolve and outline both tick every 0.05.
            mp.speed = 150f;
            mp.dissolveTick = 0.05f;
            mp.outlineTick = 0.05f;
            mp.outline_brightness0 = 0.2f;
            mp.outline_brightness1 = 0.8f;
            mp.outline_brightness2 = 0.5f;
            mp.outlineMat = new Material { name = "outline" };
            mp.outlineMat2 = new Material { name = "outline2" };
            mp.defaultMat = new Material { name = "default" };
            mp.dissolveMat = new Material { name = "dissolve" };
            mp.whiteMat = new Material { name = "white" };

            GameObject sprite = Child("Sprite", go.transform, typeof(SpriteRenderer), typeof(Animator));
            // The sprite child's referencer points back at the unit's root. The arms list starts
            // as an empty array.
            sprite.AddComponent<primalReferencer>().primalObj = go;
            sprite.GetComponent<primalReferencer>().inferiaArms = new SpriteRenderer[0];
            Animator anim = sprite.GetComponent<Animator>();
            // State names take the primal's name as a prefix. Idle and fly use short direction
            // letters (e.g. "Moth_IdleB"), while walk, attack and spell use full words (e.g.
            // "Moth_AttackSide").
            foreach (string d in new[] { "B", "F", "S" })
            {
                anim.AddState(n + "_Idle" + d, 1f, true);
                anim.AddState(n + "_Fly" + d, 1f, true);
            }
            foreach (string d in new[] { "Back", "Front", "Side" })
            {
                anim.AddState(n + "_Walk" + d, 0.5f, true);
                // In a 0.6 s attack the punch sound plays at 0.05 s, EnemyHit fires at 0.25 s and
                // EndOfAttack at 0.55 s. A spell lasts 0.7 s with SpellWasCast at 0.3 s and
                // EndOfSpell at 0.65 s.
                anim.AddState(n + "_Attack" + d, 0.6f, false, Event(0.05f, "PlaySound", (int)soundType.punch), Event(0.25f, "EnemyHit"), Event(0.55f, "EndOfAttack"));
                anim.AddState(n + "_Spell" + d, 0.7f, false, Event(0.05f, "PlaySound", (int)soundType.spell), Event(0.3f, "SpellWasCast"), Event(0.65f, "EndOfSpell"));
            }
            for (int i = 1; i <= 4; i++)
            {
                // Four boss spells, "_BossSpell1" to "_BossSpell4", each one second, casting at
                // 0.4 s and ending at 0.9 s.
                anim.AddState(n + "_BossSpell" + i, 1f, false, Event(0.05f, "PlaySound", (int)soundType.spell), Event(0.4f, "SpellWasCast"), Event(0.9f, "EndOfSpell"));
            }
            // Both teleport clips fire their step at 0.45 s of 0.5.
            anim.AddState(n + "_Teleport", 0.5f, false, Event(0.45f, "Teleport1"));
            anim.AddState(n + "_Teleport2", 0.5f, false, Event(0.45f, "Teleport2"));
            // The two-second death clip carries only its sound event.
            anim.AddState(n + "_Death", 2f, false, Event(0.05f, "PlaySound", (int)soundType.die));
            // The two get-hit states are named without the primal prefix, so every unit's animator
            // holds both.
            anim.AddState("Primal_GetHit", 0.35f, false, Event(0.02f, "MatWhite"), Event(0.2f, "MatNorm"), Event(0.35f, "EndOfHit"));
            anim.AddState("AX_Mechataur_GetHit", 0.35f, false, Event(0.02f, "MatWhite"), Event(0.2f, "MatNorm"), Event(0.35f, "EndOfHit"));
            mp.spriteControllerObj = sprite;

            mp.shadow = Child("Shadow", go.transform, typeof(SpriteRenderer));
            mp.target = Child("Target", go.transform).transform;
            mp.myCanvas = Child("Canvas", go.transform, typeof(Canvas)).GetComponent<Canvas>();
            // The bars, HP number, damage value and token badges all sit on the unit's canvas, and
            // the shield bar's HpBar is also kept directly.
            mp.hpBarObj = Bar("HpBar", mp.myCanvas.transform, go, false).gameObject;
            mp.shieldBarObj = Bar("ShieldBar", mp.myCanvas.transform, go, true).gameObject;
            mp.shieldBar = mp.shieldBarObj.GetComponent<HpBar>();
            mp.hpBarBack = Child("HpBarBack", mp.myCanvas.transform, typeof(Image));
            mp.hpNumberHolder = Child("HpNumber", mp.myCanvas.transform, typeof(TextMeshProUGUI));
            mp.damageValueObj = Child("DamageValue", mp.myCanvas.transform, typeof(TextMeshProUGUI));
            mp.tokenHandler = TokenHandler("Tokens", mp.myCanvas.transform);
            // No boss limbs by default.
            mp.bossLimbs = new SpriteRenderer[0];
            // The shield effect is its own prefab, not a child of the unit.
            mp.anShield = Effect("anShield", 0.6f);
            mp.hitMark = Child("HitMark", go.transform, typeof(SpriteRenderer), typeof(Animator));
            mp.hitMark.GetComponent<Animator>().AddState("HitMark", 0.3f, false);
            // The death mark starts hidden.
            mp.hitMark.SetActive(false);
            return go;
        }
    }
}
