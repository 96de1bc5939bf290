/*
 * Tests the hub reached by skipping the tutorial. The tests cover the gems and story flags it
 * starts with, buying upgrades and heroes, the codex and options keys, starting a run, the
 * overcharge screen and changing the language. EnterBase sets the saved gems, skips the tutorial
 * and steps 0.1 s, so the Base scene's objects exist before Session.Find looks for them. Private
 * UI fields and the internal overcharge type are reached by reflection, so the tests depend on
 * those exact field and method names. Each test ends by checking that Session.errors stayed empty.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The hub, reached from the menu by skipping the tutorial.</summary>
public class BaseTests
{
    static Upgrades EnterBase(int gemsSaved = 0)
    {
        Session.Launch();
        // Gems are set before the skip, so the hub shows this value plus the 15 that the skip
        // adds: 0 gives 15, and 40 gives 55.
        GM.key_Data.gems = gemsSaved;
        Session.Find<LoadManager>().SkipTutorial();
        Session.Run(0.1f);
        return Session.Find<Upgrades>();
    }

    /// <summary>
    /// GetField returns null for a missing name, so a renamed field shows up here as a
    /// NullReferenceException rather than as an assertion failure.
    /// </summary>
    static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

    static string GemText(Upgrades upgrades) => Field<GameObject>(upgrades, "gemsText").GetComponent<TextMeshProUGUI>().text;

    /// <summary>The overcharge screen, whose classes are internal to the game.</summary>
    static Component OverchargeScreen() => GameObject.Find("Overcharge").GetComponent(typeof(GM).Assembly.GetType("OverchargeManager"));

    /// <summary>A button of the overcharge screen, by its handler.</summary>
    static void Click(Component screen, string handler, int row) => screen.GetType().GetMethod(handler).Invoke(screen, new object[] { row });

    static bool Reached(criterium c) => GM.key_Data.storyThresholds.Find(s => s.c == c).reached;

    [Fact]
    public void SkippingTheTutorialShowsTheBonusGemsInTheHub()
    {
        Upgrades upgrades = EnterBase();

        Assert.Equal("Base", Engine.activeScene);
        Assert.Equal(sceneOn.hamlet, GM.playingOnScene);
        Assert.Equal(15, GM.key_Data.gems);
        Assert.Equal("15", GemText(upgrades));
        Assert.False(GM.key_Data.firstTimePlaying);
        // The skip marks the first boss as beaten and leaves the opposite flag unset.
        Assert.True(GM.key_Data.storyThresholds.Find(s => s.c == criterium.firstBossDefeated).reached);
        Assert.False(GM.key_Data.storyThresholds.Find(s => s.c == criterium.firstBossNotDefeated).reached);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void BuyingUpgradesSpendsGemsAndRaisesTheBuildingOnClose()
    {
        Upgrades upgrades = EnterBase(gemsSaved: 40);
        Base_Buildings buildings = Session.Find<Base_Buildings>();
        SpriteRenderer temple = Field<SpriteRenderer[]>(buildings, "buildings")[0];
        Sprite[] stages = Field<Sprite[]>(buildings, "buildingStages");
        Assert.Same(stages[0], temple.sprite);

        // The same key opens the panel here and closes it at the second press below.
        Session.Key("<Keyboard>/i");
        Assert.True(upgrades.upgradesOpen);
        // The first five of the element's thirteen: 5 + 10 + 15 + 20, then 5 for the next row.
        for (int slot = 0; slot < 5; slot++)
        {
            upgrades.ProposeBuyPrimal(slot);
            // Each slot is proposed and then confirmed; the five prices add up to exactly the 55
            // gems available.
            upgrades.ConfirmBuy();
        }

        Assert.True(GM.key_Data.upgrades[4]);
        Assert.False(GM.key_Data.upgrades[5]);
        Assert.Equal(0, GM.key_Data.gems);
        Assert.Equal("0", GemText(upgrades));
        // The sprite is still stage 0 while the panel is open; the building is raised only when
        // the panel closes.
        Assert.Same(stages[0], temple.sprite);
        Session.Key("<Keyboard>/i");
        Assert.False(upgrades.upgradesOpen);
        Assert.Same(stages[1], temple.sprite);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void UpgradeOutOfReachIsNotOffered()
    {
        Upgrades upgrades = EnterBase(gemsSaved: 40);
        upgrades.ClickUpgradesIcon();

        // Slot 1 of a row needs slot 0 first.
        upgrades.ProposeBuyPrimal(1);
        // No hover panel means nothing is offered for confirming, so the 55 gems stay untouched.
        Assert.False(Field<GameObject>(upgrades, "HoverPanel").activeSelf);
        Assert.Equal(55, GM.key_Data.gems);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void KeyCOpensAndClosesTheCodex()
    {
        EnterBase();
        Codex codex = Session.Find<Codex>();

        Session.Key("<Keyboard>/c");
        Assert.True(codex.codexOpen);
        // Opening the codex also sets the global panel flag, and closing it clears the flag again.
        Assert.True(GM.panelOpen);
        Assert.True(Field<GameObject>(codex, "codexMainObj").activeSelf);
        Session.Key("<Keyboard>/c");
        Assert.False(codex.codexOpen);
        Assert.False(GM.panelOpen);

        Session.Key("<Keyboard>/c");
        // Escape with the codex open closes the codex instead of opening the options, so no layer
        // is shown (-1).
        Session.Key("<Keyboard>/escape");
        Assert.False(codex.codexOpen);
        Assert.Equal(-1, OptionsManager.instance.layerOn);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void EscapeOpensTheOptionsThatLeadBackToTheMenu()
    {
        EnterBase();

        Session.Key("<Keyboard>/escape");
        Assert.Equal(0, OptionsManager.instance.layerOn);
        OptionsManager.instance.GoToMenu();
        // The 0.1 s step lets the scene load finish before the active scene is checked.
        Session.Run(0.1f);

        Assert.Equal("Menu", Engine.activeScene);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void TheHubSendsThePlayerOnTheNextRun()
    {
        EnterBase();

        Session.Find<EventManager>().StartRun();
        Session.Run(0.1f);

        Assert.Equal("Flight", Engine.activeScene);
        Assert.Equal(sceneOn.fly, GM.playingOnScene);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void OverchargeModifierRaisesTheTotalUpToItsMax()
    {
        EnterBase();
        Component screen = OverchargeScreen();
        // Row 1 goes up to level 2, and each level is worth 2.
        object row = Field<Array>(screen, "overcharges").GetValue(1);

        // The third click goes past the cap of 2 and must change nothing.
        for (int i = 0; i < 3; i++) Click(screen, "AddToChallenge", 1);

        Assert.Equal(2, GM.key_Data.overload[1]);
        // The total is level times worth: 2 × 2 = 4, and after one step down 1 × 2 = 2.
        Assert.Equal(4, GM.key_Data.totalOvercharge);
        Assert.Equal("MAX", Field<TextMeshProUGUI>(row, "amountField").text);
        // The plus button is disabled at the cap and enabled again once the level is below it.
        Assert.False(Field<Button>(row, "buttonPlus").interactable);
        Assert.Equal("4", Field<TextMeshProUGUI>(screen, "gaugeValue").text);

        Click(screen, "SubtractFromChallenge", 1);

        Assert.Equal(1, GM.key_Data.overload[1]);
        Assert.Equal(2, GM.key_Data.totalOvercharge);
        Assert.Equal("2", Field<TextMeshProUGUI>(row, "amountField").text);
        Assert.True(Field<Button>(row, "buttonPlus").interactable);
        // At a total of 2 the gauge shows the sprite at index 1; at a total of 0 it shows index 0.
        Assert.Same(Field<Sprite[]>(screen, "gaugeLevels")[1], Field<Image>(screen, "gauge").sprite);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void OverchargeResetClearsEveryModifierAndNoneGoesBelowZero()
    {
        EnterBase();
        Component screen = OverchargeScreen();
        Click(screen, "AddToChallenge", 0);
        // Rows 0 and 9 are each raised one step, so the reset has two rows to clear.
        Click(screen, "AddToChallenge", 9);

        screen.GetType().GetMethod("ResetOvercharge").Invoke(screen, null);
        // Subtracting from a row already at 0 must leave it at 0.
        Click(screen, "SubtractFromChallenge", 0);

        // Array equality compares element by element, so all 13 entries must be zero.
        Assert.Equal(new int[13], GM.key_Data.overload);
        Assert.Equal(0, GM.key_Data.totalOvercharge);
        Assert.Same(Field<Sprite[]>(screen, "gaugeLevels")[0], Field<Image>(screen, "gauge").sprite);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void EachPageSellsItsOwnBlockAtItsOwnPrice()
    {
        Upgrades upgrades = EnterBase(gemsSaved: 40);
        upgrades.ClickUpgradesIcon();

        // Element 2 is chosen before buying, and the test expects upgrades[0] to stay unset.
        upgrades.ChangeElementTo(2);
        upgrades.ProposeBuyPrimal(0);
        upgrades.ConfirmBuy();
        upgrades.ShowEco();
        upgrades.ProposeBuyEco(0);
        upgrades.ConfirmBuy();
        upgrades.ShowStart();
        // Run-start upgrades cost double.
        Assert.Equal("10", Field<GameObject[]>(upgrades, "pricesStart")[0].GetComponent<TextMeshProUGUI>().text);
        upgrades.ProposeBuyStart(0);
        upgrades.ConfirmBuy();

        Assert.True(GM.key_Data.upgrades[26]);
        Assert.True(GM.key_Data.upgrades[65]);
        Assert.True(GM.key_Data.upgrades[78]);
        Assert.False(GM.key_Data.upgrades[0]);
        // Slot 0 on three pages costs 5 + 5 + 10, which leaves 35 of the 55 gems.
        Assert.Equal(55 - 5 - 5 - 10, GM.key_Data.gems);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void CapstoneIsOfferedOnlyOnceTheSecondOfEveryRowIsBought()
    {
        Upgrades upgrades = EnterBase(gemsSaved: 40);
        // The flags are written straight into the save before the panel opens; slot 9 is left out,
        // so the first capstone offer is refused.
        foreach (int bought in new[] { 0, 1, 4, 5, 8 }) GM.key_Data.upgrades[bought] = true;
        upgrades.ClickUpgradesIcon();

        upgrades.ProposeBuyPrimal(12);
        Assert.False(Field<GameObject>(upgrades, "HoverPanel").activeSelf);
        upgrades.ProposeBuyPrimal(9);
        upgrades.ConfirmBuy();
        upgrades.ProposeBuyPrimal(12);
        upgrades.ConfirmBuy();

        Assert.True(GM.key_Data.upgrades[12]);
        // Slot 9 costs 10 and slot 12 costs 20, which leaves 25.
        Assert.Equal(55 - 10 - 20, GM.key_Data.gems);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void BoughtHeroCanThenBeChosenWithItsStory()
    {
        Upgrades upgrades = EnterBase(gemsSaved: 40);
        upgrades.ClickUpgradesIcon();
        upgrades.ShowHeroes();

        // The first click on a locked hero buys it for 20 gems and grants the unlock achievement,
        // but the chosen hero stays 0.
        upgrades.ClickHero(1);
        upgrades.ConfirmBuy();

        Assert.True(GM.key_Data.heroesUnlocked[1]);
        Assert.Equal(55 - 20, GM.key_Data.gems);
        Assert.Contains(EAchievements.UnlockIniko, GM.key_Data.achievementsGot);
        Assert.Equal(0, GM.key_Data.heroChosen);

        // A second click on the owned hero chooses it, shows heroSpritesH[1] and flips the two
        // heroes' story criteria in opposite directions.
        upgrades.ClickHero(1);

        Assert.Equal(1, GM.key_Data.heroChosen);
        Assert.Same(upgrades.heroSpritesH[1], upgrades.heroImages[1].sprite);
        Assert.True(Reached(criterium.generalIniko));
        Assert.False(Reached(criterium.notIniko));
        Assert.False(Reached(criterium.generalSabine));
        Assert.True(Reached(criterium.notSabine));
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void ChangingTheLanguageInTheHubRewritesTheQuests()
    {
        // Expected texts are looked up by locale, then table, then entry, so the test follows any
        // change to the data file.
        var strings = Wiring.Read<Dictionary<string, Dictionary<string, Dictionary<string, string>>>>("strings.json");
        EnterBase();
        TextMeshProUGUI quest = Field<TextMeshProUGUI[]>(Session.Find<QuestManager>(), "questTexts")[0];
        Assert.Equal(strings["en"]["BasicWords_Table"]["quest0"], quest.text);

        Session.Key("<Keyboard>/escape");
        // Index 1 must select the locale whose strings are under "fr"; the 0.1 s step lets the
        // quest text refresh.
        OptionsManager.instance.ChangeLocale(1);
        Session.Run(0.1f);

        Assert.Equal(strings["fr"]["BasicWords_Table"]["quest0"], quest.text);
        Assert.Empty(Session.errors);
    }
}
