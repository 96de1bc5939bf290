using System.Reflection;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>The hub, reached from the menu by skipping the tutorial.</summary>
public class BaseTests
{
    static Upgrades EnterBase(int gemsSaved = 0)
    {
        Session.Launch();
        GM.key_Data.gems = gemsSaved;
        Session.Find<LoadManager>().SkipTutorial();
        Session.Run(0.1f);
        return Session.Find<Upgrades>();
    }

    static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

    static string GemText(Upgrades upgrades) => Field<GameObject>(upgrades, "gemsText").GetComponent<TextMeshProUGUI>().text;

    [Fact]
    public void SkippingTheTutorialShowsTheBonusGemsInTheHub()
    {
        Upgrades upgrades = EnterBase();

        Assert.Equal("Base", Engine.activeScene);
        Assert.Equal(sceneOn.hamlet, GM.playingOnScene);
        Assert.Equal(15, GM.key_Data.gems);
        Assert.Equal("15", GemText(upgrades));
        Assert.False(GM.key_Data.firstTimePlaying);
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

        Session.Key("<Keyboard>/i");
        Assert.True(upgrades.upgradesOpen);
        // The first five of the element's thirteen: 5 + 10 + 15 + 20, then 5 for the next row.
        for (int slot = 0; slot < 5; slot++)
        {
            upgrades.ProposeBuyPrimal(slot);
            upgrades.ConfirmBuy();
        }

        Assert.True(GM.key_Data.upgrades[4]);
        Assert.False(GM.key_Data.upgrades[5]);
        Assert.Equal(0, GM.key_Data.gems);
        Assert.Equal("0", GemText(upgrades));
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
        Assert.True(GM.panelOpen);
        Assert.True(Field<GameObject>(codex, "codexMainObj").activeSelf);
        Session.Key("<Keyboard>/c");
        Assert.False(codex.codexOpen);
        Assert.False(GM.panelOpen);

        Session.Key("<Keyboard>/c");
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
}
