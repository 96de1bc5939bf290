/*
 * Plays story runs on the island map through the calls that a player's clicks and keys reach, then
 * checks GM.key_Data, the map's buttons and state, and the shown texts. The private helpers chain
 * into a path: launch, enter the prologue, the tutorial run or the hub, travel to an island of the
 * current row, place the team, win a fight and take recruits, with SkipDialog reading any chat
 * through. Session time is run after each step so that scene loads and timed moves can finish
 * before the next call or assertion. Each helper that leaves a scene looks the FlightManager up
 * again, and most tests end by checking that Session.errors stayed empty.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

/// <summary>The island map of a story run, played from the menu as a player would.</summary>
public class FlightTests
{
    /// <summary>Menu → prologue → Flight, with the opening fly chat read through.</summary>
    static FlightManager EnterPrologue(bool returningPlayer = false)
    {
        // Launch runs before the flag is set, so StartPrologue reads the value set here. With
        // returningPlayer true the flag is cleared, and the first row then holds the islands the
        // later tests use: heal at 0, merchant at 1, recruit at 2 and boon at 3.
        Session.Launch();
        GM.key_Data.firstTimePlaying = !returningPlayer;
        Session.Find<LoadManager>().StartPrologue();
        // The 1.2 s let the Flight scene load and its fly chat open; PrologueOpensTheMap asserts
        // both at this same point.
        Session.Run(1.2f);
        SkipDialog();
        return Session.Find<FlightManager>();
    }

    /// <summary>A first launch: Menu → Continue → the tutorial run's map, with the opening fly chat read through.</summary>
    static FlightManager EnterTutorialRun()
    {
        // Nothing here touches firstTimePlaying, so the launch's own value stands. The tutorial
        // test relies on it staying true until the boss's last tutorial step.
        Session.Launch();
        Session.Find<LoadManager>().ContinueRun();
        Session.Run(1.2f);
        SkipDialog();
        return Session.Find<FlightManager>();
    }

    /// <summary>Menu → hub, by skipping the tutorial; what the hub sells is set before the run.</summary>
    static void EnterHub()
    {
        Session.Launch();
        // Tests change upgrades or overload after this call and before StartRunFromHub, because
        // the run reads them only as it starts.
        Session.Find<LoadManager>().SkipTutorial();
        Session.Run(0.1f);
    }

    /// <summary>Hub → the next run, with the opening fly chat read through.</summary>
    static FlightManager StartRunFromHub()
    {
        Session.Find<EventManager>().StartRun();
        Session.Run(1.2f);
        SkipDialog();
        // The run loads a new Flight scene, so the manager is looked up here and not kept from
        // before.
        return Session.Find<FlightManager>();
    }

    static void SkipDialog()
    {
        // Space is pressed only while a dialog shows, so with no chat open nothing is pressed. The
        // cap of 10 presses ends the loop even if a chat never closes; the tests then see
        // GM.showingDialog still true.
        for (int i = 0; i < 10 && GM.showingDialog; i++) Session.Key("<Keyboard>/space");
    }

    /// <summary>Clicks an island of the first row and presses go.</summary>
    static void Travel(FlightManager flight, int island)
    {
        // ClickOnButton only selects the island and fills its tooltip; the tooltip test stops
        // there and stays on the map. GoToNextChoice is what commits the choice, and island is the
        // index within the row the map is on.
        flight.mm.ClickOnButton(island);
        flight.GoToNextChoice();
        Session.Run(0.1f);
    }

    /// <summary>The fight opens and the team is placed on the free spawn hexes, one by one.</summary>
    static LevelManager PlaceTheTeam()
    {
        // One second lets the fight scene open before any hex is clicked.
        Session.Run(1f);
        LevelManager lm = Session.Find<LevelManager>();
        // A taken hex leaves the list of free spawn hexes.
        for (int i = 0; i < GM.key_Data.team.Count; i++)
        {
            // Index 0 is clicked every time because each placement removes that hex and the next
            // free one moves up. The loop runs once per team member, so an empty team places
            // nothing.
            FightTests.ClickHex(lm.GetComponent<MapRenderer>().spawnHexes0[0]);
            Session.Run(1f);
        }
        return lm;
    }

    /// <summary>The fight is won through the game's skip, which pays each enemy as killed; then back on the map.</summary>
    static FlightManager WinTheFight(LevelManager lm)
    {
        // The order matters: the skip ends the fight, StoryEndRun leaves it, and the waits cover
        // the return to the map and the chat that opens there.
        lm.CheatButtonSkip1();
        Session.Run(2f);
        lm.StoryEndRun();
        Session.Run(4f);
        SkipDialog();
        Session.Run(6f);
        // The fight replaced the Flight scene, so the caller must take this manager and drop the
        // one it held.
        return Session.Find<FlightManager>();
    }

    /// <summary>The tutorial run's recruit rows, the first recruit offered taken on each.</summary>
    static void TakeTheRecruits(FlightManager flight)
    {
        // Five rows: island 0 on the first, island 1 on each of the four after it. ChoosePrimal(0)
        // takes the first recruit offered, its chat is read, and the 6 s wait lets the map move on
        // to the next row.
        foreach (int island in new[] { 0, 1, 1, 1, 1 })
        {
            Travel(flight, island);
            Session.Find<PrimalInfo>().ChoosePrimal(0);
            Session.Run(1.1f);
            SkipDialog();
            Session.Run(6f);
        }
    }

    /// <summary>
    /// GameObject.Find returns null for an absent or inactive object, so this helper only works
    /// while the named text is shown. The dialog test checks phraseText with GameObject.Find
    /// directly for that reason.
    /// </summary>
    static string Text(string name) => GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;

    [Fact]
    public void PrologueOpensTheMapOnceTheFlyChatIsRead()
    {
        // EnterPrologue is not used because this test must look at the map before the fly chat is
        // skipped.
        Session.Launch();
        Session.Find<LoadManager>().StartPrologue();
        Session.Run(1.2f);
        FlightManager flight = Session.Find<FlightManager>();

        Assert.Equal("Flight", Engine.activeScene);
        Assert.Equal("prologue0", GM.key_Data.pathName);
        Assert.Equal(new[] { "IceGolem" }, GM.key_Data.team.Select(p => p.primalName));
        Assert.Same(GM.key_Data.currentRun.PremadeChoices, flight.mm.choices);
        // The first row is the opening fight alone; the rows past the run's five are hidden.
        Assert.Equal(flight.mm.buttonSprites[(int)mapEncounter.combat], flight.mm.buttons[1].GetComponent<UnityEngine.UI.Image>().sprite);
        // The buttons sit four to a row at index row * 4 + column, so 1 is the middle combat
        // island of row one and 5 * 4 = 20 is the first island of a sixth row.
        Assert.False(flight.mm.buttons[0].activeSelf || flight.mm.buttons[2].activeSelf || flight.mm.buttons[3].activeSelf);
        Assert.False(flight.mm.buttons[5 * 4].activeSelf);
        Assert.True(GM.showingDialog);
        // While the chat shows, the map must not let the player go forward; reading it through
        // frees the map.
        Assert.False(flight.mm.canGoForward);

        SkipDialog();

        Assert.False(GM.showingDialog);
        Assert.True(flight.mm.canGoForward);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void DialogIsTheMostImportantReachedOneAndHandsOnToTheRun()
    {
        Session.Launch();
        Session.Find<LoadManager>().StartPrologue();
        Session.Run(1.2f);

        // flyChat holds an always-there chat (0), a first-flight chat (1, not repeatable) and an
        // after-the-first-boss chat (5) whose criterium a new player has not reached.
        Assert.Equal("Islands ahead. Pick where we land.", Text("phraseText"));
        // Each space press moves to the next phrase. canGoForward stays false until the last
        // phrase of the first-flight chat has been read.
        Session.Key("<Keyboard>/space");
        Assert.Equal("Choose carefully.", Text("phraseText"));
        Assert.False(Session.Find<FlightManager>().mm.canGoForward);
        Session.Key("<Keyboard>/space");
        Assert.True(Session.Find<FlightManager>().mm.canGoForward);

        // Going to the menu and continuing reloads the same run. The first-flight chat is not
        // repeatable, so only the always-there chat is left to show.
        OptionsManager.instance.GoToMenu();
        Session.Run(0.1f);
        Session.Find<LoadManager>().ContinueRun();
        Session.Run(1.2f);

        Assert.Equal("Flight", Engine.activeScene);
        Assert.Equal("The wind carries us on.", Text("phraseText"));
        Session.Key("<Keyboard>/space");
        Assert.False(GM.showingDialog);
        // Once the chat closes, its text object is no longer found, which is why Text can't be
        // used here.
        Assert.Null(GameObject.Find("phraseText"));
        Assert.True(Session.Find<FlightManager>().mm.canGoForward);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void RecruitJoinsTheTeamThenSpeaksAndTheMapMovesOn()
    {
        FlightManager flight = EnterPrologue(returningPlayer: true);
        // Island 2 of the first row is the recruit island. primalsToChoose holds the offer once
        // the trip is made.
        Travel(flight, 2);
        string recruit = flight.primalsToChoose[0];
        // No island number is shown while the recruit panel is open.
        Assert.Null(GameObject.Find("islandNumber"));

        Session.Find<PrimalInfo>().ChoosePrimal(0);
        Session.Run(1.1f);

        // The recruit is appended after the existing member, and pathProgression counts the rows
        // done. The recruit then speaks, which is the dialog skipped below.
        Assert.Equal(new[] { "IceGolem", recruit }, GM.key_Data.team.Select(p => p.primalName));
        Assert.Equal(1, GM.key_Data.pathProgression);
        Assert.True(GM.showingDialog);
        SkipDialog();
        Session.Run(6f);
        // iterator follows pathProgression once the 6 s move of the map is over.
        Assert.Equal(1, flight.mm.iterator);
        Assert.True(flight.mm.canGoForward);
        // From the third column the next row's first island can't be reached; it explodes and is
        // gone from the run.
        Assert.True(flight.mm.buttons[1].activeSelf);
        Assert.False(flight.mm.buttons[0].activeSelf);
        Assert.Equal(mapEncounter.empty, GM.key_Data.currentRun.PremadeChoices[1].encounters[0]);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void RecruitsConversationReadToItsEndCompletesItsGlossary()
    {
        FlightManager flight = EnterPrologue(returningPlayer: true);
        Travel(flight, 2);
        string recruit = flight.primalsToChoose[0];
        Session.Find<PrimalInfo>().ChoosePrimal(0);
        Session.Run(1.1f);
        SkipDialog();
        Session.Run(6f);

        // The codex save holds one PrimalStats per creature, matched here by codeName to the
        // recruit just taken.
        PrimalStats saved = JsonConvert.DeserializeObject<PrimalStats[]>(File.ReadAllText(Path.Combine(Application.persistentDataPath, "saved-data-codex.json"))).Single(p => p.codeName == recruit);
        Assert.Equal(1, saved.dialogsDone);
        // The recruit has only one dialog, so reading it brings dialogsDone level with allDialogs,
        // and the glossary is complete.
        Assert.Equal(saved.allDialogs, saved.dialogsDone);
        // The c key opens the codex, and only then is a single creature shown.
        Session.Key("<Keyboard>/c");
        Session.Find<Codex>().ShowSinglePrimal(saved.globalID);
        // No color markup remains in the glossary text once every dialog is done.
        Assert.DoesNotContain("<color", Text("glossary"));
        Assert.Contains(EAchievements.UnlockFullGlossaryofaPrimal, GM.key_Data.achievementsGot);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void BoonIsAddedAndTheMapMovesOn()
    {
        FlightManager flight = EnterPrologue(returningPlayer: true);
        Travel(flight, 3);
        // The boon island offers buffs and not creatures, yet the choice still goes through
        // PrimalInfo.ChoosePrimal with the same index.
        buff offered = flight.buffsToChoose[1];

        Session.Find<PrimalInfo>().ChoosePrimal(1);
        Session.Run(5f);

        // Only the chosen buff is added, to a list that was empty.
        Assert.Equal(new[] { offered }, GM.key_Data.buffs);
        Assert.Equal(1, GM.key_Data.pathProgression);
        Assert.Equal(1, flight.mm.iterator);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void GoldValveSpinsAndPaysWhatItShows()
    {
        FlightManager flight = EnterPrologue(returningPlayer: true);
        // The first row's island 0 is the heal; the 9 s wait lets the map move to the second row.
        Travel(flight, 0);
        Session.Run(9f);
        // The second row: gold, combat, gems.
        Travel(flight, 0);
        Session.Run(1f);
        CurrencyValve valve = Session.Find<CurrencyValve>();

        // Only the spin button shows at first. After the spin, the 3.5 s wait is what brings up
        // the claim button.
        Assert.True(valve.buttonSpin.activeSelf);
        valve.Spin();
        Session.Run(3.5f);
        Assert.True(valve.button.activeSelf);
        // The value is read from the valve's text, so the test checks that the payout matches what
        // the player saw.
        int shown = int.Parse(valve.textNow.text);
        valve.ClaimReward();
        Session.Run(1.1f);

        // Gold pays from 20 to 40. The cash started at 0, so cash equals the value shown.
        Assert.InRange(shown, 20, 40);
        Assert.Equal(shown, GM.key_Data.cash);
        Assert.Equal(shown.ToString(), flight.BankTextObjs[0].GetComponent<TextMeshProUGUI>().text);
        Assert.False(valve.gameObject.activeSelf);
        // Claiming closes the valve and counts the row; the 4.6 s wait then moves the map.
        Assert.Equal(2, GM.key_Data.pathProgression);
        Session.Run(4.6f);
        Assert.Equal(2, flight.mm.iterator);
        Assert.Empty(Session.errors);
    }

    [Theory]
    [InlineData(5, 20, false)]
    [InlineData(25, 30, true)]
    public void HealRaisesTheTeamByTheShownShareUpToFull(int health, int healed, bool full)
    {
        FlightManager flight = EnterPrologue(returningPlayer: true);
        // With maxHealth false the heal is not skipped. The team panel shows a maximum of 30 for
        // this creature.
        GM.key_Data.team[0].health = health;
        GM.key_Data.team[0].maxHealth = false;

        Travel(flight, 0);
        Session.Run(2f);

        // healAmountInt is 50, which restores 15 of the 30 points: 5 rises to 20 and stays below
        // full, while 25 would reach 40 and so stops at 30, setting maxHealth.
        Assert.Equal(50, flight.mm.healAmountInt);
        Assert.Equal(healed, GM.key_Data.team[0].health);
        Assert.Equal(full, GM.key_Data.team[0].maxHealth);
        Assert.Equal(1, GM.key_Data.pathProgression);
        // The heal changes health directly; the team panel stays closed.
        Assert.False(Session.Find<EquipmentManager>().equipmentOpen);
        Session.Run(4.6f);
        Assert.Equal(1, flight.mm.iterator);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void MerchantSellsACreatureForItsPriceAndTheMapMovesOnWhenLeft()
    {
        FlightManager flight = EnterPrologue(returningPlayer: true);
        // Cash is set before the trip, so the prices are checked against 100.
        GM.key_Data.cash = 100;
        Travel(flight, 1);
        Session.Run(2f);
        PrimalInfo merchant = Session.Find<PrimalInfo>();
        string creature = flight.primalsToChoose[1];
        // The price is read from the label shown to the player and not from the data.
        int price = int.Parse(merchant.priceObjects[1].GetComponent<TextMeshProUGUI>().text);

        // The bank text is hidden while the trade is open.
        Assert.Null(GameObject.Find("BankTextObjs0"));
        Assert.DoesNotContain(merchant.soldOutObjects, o => o.activeSelf);
        Assert.True(GM.showingDialog);
        SkipDialog();
        // The merchant's opening chat must be read before a purchase.
        merchant.ChoosePrimal(1);

        Assert.Equal(new[] { "IceGolem", creature }, GM.key_Data.team.Select(p => p.primalName));
        Assert.Equal(100 - price, GM.key_Data.cash);
        Assert.True(merchant.soldOutObjects[1].activeSelf);
        // A purchase does not end the visit; only FinishTrading counts the row and closes the
        // merchant.
        Assert.Equal(0, GM.key_Data.pathProgression);

        merchant.FinishTrading();
        Assert.Equal(1, GM.key_Data.pathProgression);
        Assert.False(merchant.gameObject.activeSelf);
        Session.Run(4.6f);
        Assert.Equal(1, flight.mm.iterator);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void MerchantSellsNothingBeyondTheCashOnHand()
    {
        FlightManager flight = EnterPrologue(returningPlayer: true);
        GM.key_Data.cash = 10;
        Travel(flight, 1);
        Session.Run(2f);

        // With 10 cash the second creature can't be bought, so the team, which holds only the
        // starting member, and the cash stay as they were.
        Session.Find<PrimalInfo>().ChoosePrimal(1);

        Assert.Single(GM.key_Data.team);
        Assert.Equal(10, GM.key_Data.cash);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void CombatTooltipCountsEachEnemyInItsTier()
    {
        // As a new player the first row holds only the combat at button 1.
        FlightManager flight = EnterPrologue();

        // Clicking without GoToNextChoice fills the tooltip but does not start the fight.
        flight.mm.ClickOnButton(1);

        Assert.Equal(new[] { "JoustingBot", "GunnerBot" }, GM.key_Data.currentRun.fightsToOpenWith[0].enemiesToSpawn);
        // primalNumber holds one counter per tier. Both enemies of the opening fight are counted
        // in the first tier, giving 2, 0, 0, 0.
        Assert.Equal(new[] { "2", "0", "0", "0" }, flight.mm.primalNumber.Select(t => t.text));
    }

    [Fact]
    public void CombatLoadsTheFightWithTheEnemiesThenTheTeam()
    {
        FlightManager flight = EnterTutorialRun();

        flight.mm.ClickOnButton(1);
        flight.GoToNextChoice();
        // Errors are checked before time runs, so GoToNextChoice itself must log nothing.
        Assert.Empty(Session.errors);
        Session.Run(0.02f);

        Assert.Equal("FightScene", Engine.activeScene);
        Assert.Equal("random1", GM.mapToLoad);
        // The enemies come first in primalsToFetch with team 1, and the player's creature follows
        // with team 0.
        Assert.Equal(new[] { "JoustingBot", "GunnerBot", "IceGolem" }, GM.primalsToFetch.Select(p => p.primalName));
        Assert.Equal(new[] { 1, 1, 0 }, GM.primalsToFetch.Select(p => p.team));
    }

    [Fact]
    public void KeyIOpensAndClosesTheTeamPanel()
    {
        EnterPrologue();
        EquipmentManager equipment = Session.Find<EquipmentManager>();

        Session.Key("<Keyboard>/i");
        Assert.True(equipment.equipmentOpen);
        // The panel shows the current and maximum health of the one team member as "30/ 30".
        Assert.Equal("30/ 30", Text("textHolder1"));
        Session.Key("<Keyboard>/i");
        Assert.False(equipment.equipmentOpen);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void EighthPrimalWaitsUntilOneLeavesThenTheRunGoesOn()
    {
        FlightManager flight = EnterPrologue(returningPlayer: true);
        // Six Moths join the starting IceGolem, making seven, so the recruit below is the eighth.
        for (int i = 0; i < 6; i++) GM.key_Data.team.Add(new primalToSpawn(0, "Moth", 60, true, false));
        Travel(flight, 2);
        string recruit = flight.primalsToChoose[2];

        Session.Find<PrimalInfo>().ChoosePrimal(2);
        Session.Run(1.1f);
        EquipmentManager equipment = Session.Find<EquipmentManager>();

        Assert.Equal(8, GM.key_Data.team.Count);
        // An eighth creature puts the game in excess mode: the team panel opens, the row is not
        // counted, and the recruit's chat waits.
        Assert.True(GM.dealingWithExcessPrimal);
        Assert.True(equipment.equipmentOpen);
        Assert.Equal(0, GM.key_Data.pathProgression);
        Assert.False(GM.showingDialog);
        // The i key can't close the panel while a creature must still be let go.
        Session.Key("<Keyboard>/i");
        Assert.True(equipment.equipmentOpen);

        // LeavePrimal(0) removes the IceGolem at index 0, so the recruit moves from index 7 to
        // index 6.
        equipment.LeavePrimal(0);
        Session.Run(1.1f);

        Assert.Equal(7, GM.key_Data.team.Count);
        Assert.Equal(recruit, GM.key_Data.team[6].primalName);
        Assert.False(GM.dealingWithExcessPrimal);
        Assert.False(equipment.equipmentOpen);
        Assert.Equal(1, GM.key_Data.pathProgression);
        // With the team back to seven, the row is counted and the recruit's chat that was held
        // back starts.
        Assert.True(GM.showingDialog);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void TheHubsRunReachesAnEighthPrimalAndTheCull()
    {
        EnterHub();
        FlightManager flight = StartRunFromHub();
        // Island 1 of the hub run's first row is a fight.
        Travel(flight, 1);
        flight = WinTheFight(PlaceTheTeam());
        TakeTheRecruits(flight);
        Assert.Equal(7, GM.key_Data.team.Count);
        // After the recruit rows the team holds seven, so the creature bought here is the eighth.
        Travel(flight, 2);
        Session.Run(2f);
        SkipDialog();
        Session.Find<PrimalInfo>().ChoosePrimal(1);

        Assert.Equal(8, GM.key_Data.team.Count);
        Assert.True(GM.dealingWithExcessPrimal);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void TheFirstLaunchsRunEndsTheTutorialInItsThirdFight()
    {
        FlightManager flight = EnterTutorialRun();
        // The tutorial run's first fight opens at tutorial step 0, and steps 0 and 1 are confirmed
        // before the team is placed.
        Travel(flight, 1);
        Session.Run(1f);
        LevelManager lm = Session.Find<LevelManager>();
        Assert.Equal("0", FightTests.Steps(lm));
        lm.TutorialOk(0);
        lm.TutorialOk(1);
        flight = WinTheFight(PlaceTheTeam());
        TakeTheRecruits(flight);
        // The heal, then the second fight: its steps start at 15.
        Travel(flight, 1);
        Session.Run(2f);
        SkipDialog();
        Session.Run(6f);
        Travel(flight, 1);
        lm = PlaceTheTeam();
        Session.Run(2f);
        Assert.Equal("15", FightTests.Steps(lm));
        flight = WinTheFight(lm);

        // The boss is the third fight: step 20 closes the tutorial.
        Travel(flight, 1);
        lm = PlaceTheTeam();
        Session.Run(2f);
        Assert.Equal(mapEncounter.boss, GM.key_Data.lastEncounter);
        Assert.Equal("20", FightTests.Steps(lm));
        // firstTimePlaying stays true through the whole run until the step 20 is confirmed.
        Assert.True(GM.key_Data.firstTimePlaying);
        lm.TutorialOk(20);

        // Confirming step 20 moves the tutorial to 21 and marks the player as no longer new.
        Assert.Equal("21", FightTests.Steps(lm));
        Assert.False(GM.key_Data.firstTimePlaying);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void RerollIsFreeOnceWithTheUpgradeThenCostsADoublingPrice()
    {
        FlightManager flight = EnterPrologue(returningPlayer: true);
        // The test sets the upgrade at index 77 and expects the first reroll to cost nothing.
        GM.key_Data.upgrades[77] = true;
        GM.key_Data.cash = 80;
        Travel(flight, 2);
        PrimalInfo recruits = Session.Find<PrimalInfo>();

        recruits.TriggerReroll();
        // The free reroll left the cash at 80.
        Assert.Equal(80, GM.key_Data.cash);
        // The next two cost 25 and then 50, leaving 5 cash.
        recruits.TriggerReroll();
        recruits.TriggerReroll();
        // The next one would cost 100, more than is left.
        recruits.TriggerReroll();

        // The fourth reroll is refused, so the cash is 80 - 25 - 50 = 5 and the total spent is 75.
        Assert.Equal(80 - 25 - 50, GM.key_Data.cash);
        Assert.Equal(75, GM.key_Data.goldSpentRerollTotal);
        // The label shows the refused price of 100, and both cash texts show the 5 left.
        Assert.Equal("100", recruits.numberOfRerollsText2.text);
        Assert.Equal("5", recruits.cashText.text);
        Assert.Equal("5", flight.BankTextObjs[0].GetComponent<TextMeshProUGUI>().text);
        // The last offer rolled is the one shown.
        Assert.True(recruits.primalInfoPanels.First(p => p.name == flight.primalsToChoose[1]).obj.activeSelf);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void StartBoonsAreShownOnceTheChatIsReadAndRmbShowsTheirDetails()
    {
        EnterHub();
        // The upgrade at index 82 is set in the hub so the next run starts with a single boon.
        GM.key_Data.upgrades[82] = true;
        StartRunFromHub();
        // The boon panel appears only after the fly chat is read; StartRunFromHub has read it, and
        // the 0.6 s wait lets the panel open.
        Session.Run(0.6f);
        BoonsStart boons = Session.Find<BoonsStart>();
        buff boon = Assert.Single(GM.key_Data.buffs);

        Assert.True(boons.iAmOpen);
        Assert.True(boons.eventPanel.activeSelf);
        // The icon shown is the sprite at the boon's index in buffIcons.
        Assert.Same(boons.buffIconsSpr[Array.IndexOf(boons.buffIcons, boon)], boons.buffIconsGo[0].GetComponent<Image>().sprite);
        // A tier I boon: one star lit, the other slots empty.
        Assert.Same(boons.buffStarsSpr[1], boons.buffStarsGo[0].GetComponent<Image>().sprite);
        // The second slot has no boon, so its icon is fully transparent.
        Assert.Equal(0f, boons.buffIconsGo[1].GetComponent<Image>().color.a);

        // Hovering slot 8 points the right mouse button at the boon's details.
        boons.ChangeHover(8);
        InputAction.Press("<Mouse>/rightButton");
        Session.Run(0.02f);
        PrimalInfo info = boons.primalInfoCanvas.GetComponent<PrimalInfo>();
        Assert.True(boons.primalInfoCanvas.activeSelf);
        // Holding the right button opens the info canvas at this boon's panel, and releasing it
        // closes the canvas again.
        Assert.True(info.buffInfoPanels[Array.IndexOf(info.buffsInOrder, boon)].activeSelf);
        InputAction.Release("<Mouse>/rightButton");
        Session.Run(0.02f);
        Assert.False(boons.primalInfoCanvas.activeSelf);

        // Escape closes the boon panel and does not open the options, so layerOn stays at -1.
        Session.Key("<Keyboard>/escape");
        Assert.False(boons.iAmOpen);
        Assert.False(boons.eventPanelMainObj.activeSelf);
        Assert.Equal(-1, OptionsManager.instance.layerOn);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void TwoStartBoonsAreNeverTheSame()
    {
        EnterHub();
        // The upgrade at index 83 gives two start boons, and they must differ.
        GM.key_Data.upgrades[83] = true;

        StartRunFromHub();

        Assert.Equal(2, GM.key_Data.buffs.Count);
        Assert.NotEqual(GM.key_Data.buffs[0], GM.key_Data.buffs[1]);
        Assert.Empty(Session.errors);
    }

    [Theory]
    [InlineData(0, 150)]
    [InlineData(1, 0)]
    public void RunStartsWithTheBestStartCashUnlessOvercharged(int overload, int cash)
    {
        EnterHub();
        // Both cash upgrades are set; the test expects the larger start cash of 150 and not the
        // sum of the two.
        GM.key_Data.upgrades[79] = GM.key_Data.upgrades[80] = true;
        // With the overload entry at index 9 set to 1, the run starts with no cash. The bank text
        // shows the same value.
        GM.key_Data.overload[9] = overload;

        FlightManager flight = StartRunFromHub();

        Assert.Equal(cash, GM.key_Data.cash);
        Assert.Equal(cash.ToString(), flight.BankTextObjs[0].GetComponent<TextMeshProUGUI>().text);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void GemsValvePaysGemsNotCash()
    {
        FlightManager flight = EnterPrologue(returningPlayer: true);
        // The boon at island 3 is taken first, so the gems island is reached on the second row.
        Travel(flight, 3);
        Session.Find<PrimalInfo>().ChoosePrimal(0);
        Session.Run(6f);
        // The second row: gold, combat, gems.
        Travel(flight, 2);
        Session.Run(1f);
        CurrencyValve valve = Session.Find<CurrencyValve>();

        valve.Spin();
        Session.Run(3.5f);
        int shown = int.Parse(valve.textNow.text);
        valve.ClaimReward();
        Session.Run(1.1f);

        // Gems pay from 3 to 6 and go to gems and the second bank text; the cash stays at 0.
        Assert.InRange(shown, 3, 6);
        Assert.Equal(shown, GM.key_Data.gems);
        Assert.Equal(0, GM.key_Data.cash);
        Assert.Equal(shown.ToString(), flight.BankTextObjs[1].GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(2, GM.key_Data.pathProgression);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void AbandoningTheRunReturnsToTheHubAndTheNextRunIsNew()
    {
        EnterHub();
        StartRunFromHub();
        // The cash is set to 77 so that the next run can show it was not carried over.
        GM.key_Data.cash = 77;

        Session.Key("<Keyboard>/escape");
        // Escape opens the options at layer 0, where AbandonRun is offered.
        Assert.Equal(0, OptionsManager.instance.layerOn);
        OptionsManager.instance.AbandonRun();
        Session.Run(0.1f);

        Assert.Equal("Base", Engine.activeScene);
        // Abandoning lands in the Base scene with base event 22 and the achievement, and the
        // options close.
        Assert.Equal(22, GM.key_Data.baseEventNr);
        Assert.Contains(EAchievements.AbandonRun, GM.key_Data.achievementsGot);
        Assert.Equal(-1, OptionsManager.instance.layerOn);

        Session.Find<EventManager>().StartRun();
        Session.Run(0.1f);
        // The new run starts from the first row again.
        Assert.Equal(0, GM.key_Data.pathProgression);
        Assert.NotEqual(77, GM.key_Data.cash);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void LoadingTheSaveShowsItsCashInTheBank()
    {
        FlightManager flight = EnterPrologue();
        // CheatGold changes the cash in memory only. LoadProgress reloads the save, whose cash is
        // 0, and the bank text must follow it.
        flight.CheatGold();

        flight.LoadProgress();

        Assert.Equal(0, GM.key_Data.cash);
        Assert.Equal("0", flight.BankTextObjs[0].GetComponent<TextMeshProUGUI>().text);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void QuittingDuringATradeEndsTheTradeAndSavesIt()
    {
        FlightManager flight = EnterPrologue(returningPlayer: true);
        GM.key_Data.cash = 100;
        Travel(flight, 1);
        Session.Run(2f);
        SkipDialog();
        PrimalInfo merchant = Session.Find<PrimalInfo>();
        // Buying leaves the trade open, so the row is not yet counted when quitting.
        merchant.ChoosePrimal(1);

        Session.Key("<Keyboard>/escape");
        OptionsManager.instance.QuitGame();
        // The quit request is read and then reset, so a later test does not start with it set.
        bool quit = Application.quitRequested;
        Application.quitRequested = false;

        Assert.True(quit);
        // Quitting closes the merchant, counts the row and writes saved-data.json with the same
        // progression and cash.
        Assert.Equal(1, GM.key_Data.pathProgression);
        Assert.False(merchant.gameObject.activeSelf);
        string saved = File.ReadAllText(Path.Combine(Application.persistentDataPath, "saved-data.json"));
        Assert.Contains("\"pathProgression\":1", saved);
        Assert.Contains("\"cash\":" + GM.key_Data.cash, saved);
        Assert.Empty(Session.errors);
    }
}
