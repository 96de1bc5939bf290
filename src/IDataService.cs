/*
 * Declares the achievement identifiers and a generic save and load contract keyed by a relative
 * path and an encryption flag.
 */
using UnityEngine;

/// <summary>
/// Sixty members, numbered by declaration from RecruitYourFirstTierIPrimal at 0 to
/// EndaSkirmishMatchduetoTimeRunningOut at 59.
/// </summary>
public enum EAchievements
{
    RecruitYourFirstTierIPrimal,
    DefeatMechataur,
    BeatExtractionFacilityinUnder7Minutes,
    UnlockIniko,
    UnlockAn,
    UnlockJacob,
    UnlockBlake,
    BuildaFullTeamof7Primals,
    AbandonRun,
    LosetoaBoss,
    PushanEnemyoftheMap,
    PushanEnemytotheWater,
    VisitaHealingIslandWithFullHPParty,
    LandaKillingBlowWithaBot,
    BuildaTeamUsingAll5ManaColors,
    Stun3UnitsattheSameTime,
    Deal100DamageorMoreWithaSingleAttack,
    Have5SpritesonYourSideinaFight,
    DefeatInferia,
    DefeatHortensius,
    DefeatAbsun,
    DefeatCatus,
    DefeatMaestitia,
    DefeatAllElementalLords,
    RecruitYourFirstTierIIPrimal,
    BuildaTeamWith7Tier2Primals,
    Have10Boons,
    Have15Boons,
    UnlockFullGlossaryofaPrimal,
    RecruitYourFirstTierIIIPrimal,
    BuildaTeamWith5Tier3Primals,
    FinishYourFirstRun,
    FinishSabineStory,
    FinishInikoStory,
    FinishAnStory,
    FinishJacobStory,
    FinishBlakeStory,
    BeattheExplorationinUnder30Minutes,
    ImproveYourTimeofCompletion,
    Kill100primals,
    Kill500primals,
    Kill1000primals,
    Spend5000GoldinaMerchant,
    Spend1000GoldonRerolls,
    Buy25ofUpgradesinYourBase,
    Buy50ofUpgradesinYourBase,
    Buy75ofUpgradesinYourBase,
    FullyUpgradeYourBase,
    UnlockEveryPrimalofTierIinCodex,
    UnlockEveryPrimalofTierIIinCodex,
    UnlockEveryPrimalofTierIIIinCodex,
    UnlockAllPrimalsinCodex,
    BeatEveryBossWithaSinglePrimal,
    Beattherunwith1OverloadPoint,
    Beattherunwith5OverloadPoints,
    Beattherunwith10OverloadPoints,
    Beattherunwith15OverloadPoints,
    PlayaSkirmishMatch,
    CreateYourOwnMap,
    EndaSkirmishMatchduetoTimeRunningOut,
}

/// <summary>
/// Implementations supply the storage; the generic methods let one implementation write and read
/// any data type.
/// </summary>
public interface IDataService
{
    /// <summary>
    /// Reports its outcome as a bool; RelativePath and Encrypted are the only inputs that tell a
    /// later LoadData where and how to read.
    /// </summary>
    public bool SaveData<T>(string RelativePath, T Data, bool Encrypted);
    /// <summary>
    /// The caller picks T at each call; nothing in the signature ties it to the type that was
    /// passed to SaveData for that path.
    /// </summary>
    public T LoadData<T>(string RelativePath, bool Encrypted);
}
