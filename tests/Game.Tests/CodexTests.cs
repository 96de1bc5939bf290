/*
 * Tests the codex in the hub. The tests cover how the atlas marks empty, unrecruited and recruited
 * primals, when it grants the codex achievements and boss stars, and how a primal's page opens and
 * closes again with Escape. Each test edits records through the codex's own StatKeeperSO and then
 * opens the codex with the C key. Private fields are reached by reflection, so the tests rely on
 * their names.
 */
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The codex, opened with C in the hub reached from the menu by skipping the tutorial.</summary>
public class CodexTests
{
    /// <summary>The hub with the codex records as the save holds them; change them before opening.</summary>
    static Codex EnterBase()
    {
        Session.Launch();
        Session.Find<LoadManager>().SkipTutorial();
        Session.Run(0.1f);
        return Session.Find<Codex>();
    }

    static void OpenCodex()
    {
        Session.Key("<Keyboard>/c");
        // Asserting here stops the test at once if the key did not open the codex.
        Assert.True(Session.Find<Codex>().codexOpen);
    }

    static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

    /// <summary>
    /// Assigning a field through this call compiles only because PrimalStats is a class, so the
    /// edits reach the stored record.
    /// </summary>
    static PrimalStats Record(Codex codex, int globalID) => Field<StatKeeperSO>(codex, "stats").allPrimalsStats[globalID];

    static Image Icon(Codex codex, int slot) => Field<GameObject[]>(codex, "allPrimalObjs")[slot].GetComponent<Image>();

    static string Text(Codex codex, string field) => Field<GameObject>(codex, field).GetComponent<TextMeshProUGUI>().text;

    [Fact]
    public void AtlasLocksEmptySlotsDarkensTheUnrecruitedAndStarsTheBossSlayer()
    {
        Codex codex = EnterBase();
        for (int id = 1; id <= 3; id++) Record(codex, id).timesRecruited = 1;
        PrimalStats golem = Record(codex, 0);
        // Beating all five bosses with record 0 should earn its star and the achievement for
        // beating every boss with a single primal.
        golem.inferiaDefeated = golem.hortensiusDefeated = golem.absconditumDefeated = golem.catusDefeated = golem.maestitiaDefeated = true;

        OpenCodex();

        // Slot 8 is empty: it shows the lock sprite with the dark tint of alpha 164. Slot 4 keeps
        // its own sprite but gets the same tint because it is unrecruited.
        Assert.Same(Field<Sprite>(codex, "lockSprite"), Icon(codex, 8).sprite);
        // The cast to Color32 compares 0–255 byte values, which avoids float rounding when
        // comparing Color values.
        Assert.Equal(new Color32(0, 0, 0, 164), (Color32)Icon(codex, 8).color);
        Assert.NotSame(Field<Sprite>(codex, "lockSprite"), Icon(codex, 4).sprite);
        Assert.Equal(new Color32(0, 0, 0, 164), (Color32)Icon(codex, 4).color);
        Assert.Equal(Color.white, Icon(codex, 0).color);
        GameObject[] stars = Field<GameObject[]>(codex, "allStarObjs");
        Assert.True(stars[0].activeSelf);
        Assert.False(stars[1].activeSelf);
        // All four of tier I are recruited, none of tier II.
        Assert.Contains(EAchievements.UnlockEveryPrimalofTierIinCodex, GM.key_Data.achievementsGot);
        Assert.DoesNotContain(EAchievements.UnlockEveryPrimalofTierIIinCodex, GM.key_Data.achievementsGot);
        Assert.Contains(EAchievements.BeatEveryBossWithaSinglePrimal, GM.key_Data.achievementsGot);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void PrimalPageShowsItsRecordAndPreviewAndEscGoesBackToTheAtlas()
    {
        Codex codex = EnterBase();
        // The ice block's first health upgrade: +10 %.
        GM.key_Data.upgrades[8 + 13 * 4] = true;
        OpenCodex();

        codex.ShowSinglePrimal(0);

        Assert.Equal("Glacier", Text(codex, "primalName"));
        // With the health upgrade set above, the page must show a health of 33.
        Assert.Equal("33", Text(codex, "primalHP"));
        // GifsManager turns on only the preview of the opened primal.
        GameObject[] previews = Field<GameObject[]>(Session.Find<GifsManager>(), "gifs");
        Assert.True(previews[0].activeSelf);
        Assert.False(previews[1].activeSelf);
        Assert.True(Field<GameObject>(codex, "singlePrimalPanel").activeSelf);
        Assert.False(Field<GameObject>(codex, "primalAtlasPanel").activeSelf);

        // The first Escape goes back from the page to the atlas and keeps the codex open; the
        // second Escape closes it.
        Session.Key("<Keyboard>/escape");
        Assert.True(codex.codexOpen);
        Assert.False(Field<GameObject>(codex, "singlePrimalPanel").activeSelf);
        Assert.True(Field<GameObject>(codex, "primalAtlasPanel").activeSelf);
        Session.Key("<Keyboard>/escape");
        Assert.False(codex.codexOpen);
        Assert.Empty(Session.errors);
    }

    [Fact]
    public void UnrecruitedPrimalHasNoPage()
    {
        Codex codex = EnterBase();
        OpenCodex();

        // Primal 4 has not been recruited, so no page opens and the atlas stays in view.
        codex.ShowSinglePrimal(4);

        Assert.False(Field<GameObject>(codex, "singlePrimalPanel").activeSelf);
        Assert.True(Field<GameObject>(codex, "primalAtlasPanel").activeSelf);
        // A single Escape closes the codex, because there is no page to back out of first.
        Session.Key("<Keyboard>/escape");
        Assert.False(codex.codexOpen);
        Assert.Empty(Session.errors);
    }
}
