/*
 * Declares the enums the rest of the game shares. None sets explicit values, so each member's
 * number is its position counted from zero. Adding members at the end keeps stored numbers, but
 * inserting or reordering shifts every later member.
 */
using System;

/// <summary>
/// Runs fire 0 to ice 4; an unassigned biome field holds zero and so reads as fire, since there is
/// no separate none member.
/// </summary>
[Serializable]
public enum biome
{
    fire,
    nature,
    arcana,
    desert,
    ice
}

/// <summary>
/// brush numbers water 3 and stone 4, while mapCreationHex numbers stone 3 and water 4, so an
/// integer cast between the two swaps these members; empty, highground and blockade line up.
/// </summary>
[Serializable]
public enum brush
{
    empty,
    regular,
    highground,
    water,
    stone,
    blockade
}

/// <summary>
/// Counted in order, goodWind1 is 0, the five nine-member biome blocks start at 8, 17, 26, 35 and
/// 44 in the same order as biome, and empty ends the list at 86.
/// </summary>
[Serializable]
public enum buff
{
    goodWind1,
    goodWind2,
    fightersLeague,
    furtherReach,
    berserk,
    selfishProtector,
    shieldOfHurting,
    shieldPact,

    fireBoon1,
    fireBoon2,
    fireBoon3,
    fireEbbAndFlow,
    fireOverload1,
    fireOverload2,
    fireStrength1,
    fireStrength2,
    fireStrength3,

    natureBoon1,
    natureBoon2,
    natureBoon3,
    natureEbbAndFlow,
    natureOverload1,
    natureOverload2,
    natureStrength1,
    natureStrength2,
    natureStrength3,

    arcanaBoon1,
    arcanaBoon2,
    arcanaBoon3,
    arcanaEbbAndFlow,
    arcanaOverload1,
    arcanaOverload2,
    arcanaStrength1,
    arcanaStrength2,
    arcanaStrength3,

    desertBoon1,
    desertBoon2,
    desertBoon3,
    desertEbbAndFlow,
    desertOverload1,
    desertOverload2,
    desertStrength1,
    desertStrength2,
    desertStrength3,

    iceBoon1,
    iceBoon2,
    iceBoon3,
    iceEbbAndFlow,
    iceOverload1,
    iceOverload2,
    iceStrength1,
    iceStrength2,
    iceStrength3,

    deathPact1,
    deathPact2,
    deathPact3,



    ferocity1,
    ferocity2,
    ferocity3,

    fightersStrength1,
    fightersStrength2,
    fightersStrength3,

    reinforcedBarriers1,
    reinforcedBarriers2,
    reinforcedBarriers3,

    shieldOfGifting,
    armyOfManyColors,
    giftsOfRainbow,

    rainbowBarrier1,
    rainbowBarrier2,
    rainbowBarrier3,

    rainbowPower1,
    rainbowPower2,
    rainbowPower3,

    steadyFire1,
    steadyFire2,
    haste,
    protectionBlood,
    giftOfEmpower,
    giftOfSpeed,
    giftOfBlock,

    flamesTemperature1,
    flamesTemperature2,
    flamesTemperature3,

    fireStarter,
    spreadingFlames,

    /// <summary>
    /// Because empty is last rather than first, a buff field that was never set holds goodWind1
    /// (0), not empty.
    /// </summary>
    empty,
}

/// <summary>
/// The five colour members take 0 to 4 and hybrid is 5; the ten members from unique (6) to pusher
/// (15) follow.
/// </summary>
[Serializable]
public enum buffDeterminant
{
    red,
    green,
    purple,
    yellow,
    blue,
    hybrid,

    unique,
    tank, 
    melee, 
    ranged,  
    shielder, 
    flyer, 
    fireStarter, 
    bushInteraction, 
    iceCreation,
    pusher
}

/// <summary>
/// empty is 0 and so the default; any is the last member, at 6.
/// </summary>
[Serializable]
public enum chunk
{
    empty,
    flat,
    left,
    right,
    top,
    bottom,
    any
}

/// <summary>
/// empty is 0, so an unset conversationType field holds empty; prologue is last at 74.
/// </summary>
public enum conversationType
{
    empty,
    flyChat,
    recruitGlacier,
    recruitRobus,
    recruitIgnis,
    recruitHerbantus,
    recruitLutum,
    recruitNiteorana,
    recruitRheno,
    recruitFaxrana,
    fightMechataur,
    winWithMechataur,
    looseWithMechataur,
    recruitFungler,
    recruitFungelus,
    gatherCoins,
    gatherCrystal,
    speakWithEsurius,
    recruitPulsio,
    recruitProdius,
    recruitRaptus,
    recruitInstabirepus,
    fightHortensius,
    winWithHortensius,
    looseWithHortensius,
    fightInferia,
    winWithInferia,
    looseWithInferia,
    fightAbs,
    winWithAbs,
    looseWithAbs,
    fightMaestitia,
    winWithMaestitia,
    looseWithMaestitia,
    fightCatus,
    winWithCatus,
    looseWithCatus,
    backToBase,
    recruitCarcinos,
    recruitCarabus,
    recruitQuatropus,
    recruitCelebris,
    recruitGavis,
    recruitPurales,
    ferrus,
    dex,
    termis,
    obusto,
    venflos,
    pastinca,
    gemi,
    salia,
    biduu,
    regia,
    brassinca,
    burquis,
    vermir,
    torquis,
    ictus,
    haren,
    cornus,
    filis,
    fistuuq,
    mir,
    recruitLumor,
    recruitMagmir,
    recruitSerpia,
    recruitDracusa,
    recruitLeo,
    recruitDeo,
    recruitStigor,
    recruitStiria,
    recruitMagurana,
    recruitSabulana,
    prologue
}
/// <summary>
/// none sits at 38, after the first block of members, so default(criterium) is
/// firstBossNotDefeated, not none; the later members run from 39 to prologue at 60.
/// </summary>
[System.Serializable]
public enum criterium
{
    firstBossNotDefeated,
    firstBossDefeated,
    tutorialStage0Completed,
    tutorialStage1Completed,
    tutorialStage2Completed,
    tutorialStage3Completed,
    tutorialStage4Completed,
    justDied,
    onFireBiome,
    onNatureBiome,
    onArcanaBiome,
    onDesertBiome,
    onIceBiome,
    gotFirstMoney,
    gotFirstCrystal,
    HortensiusMet,
    HortensiusDefeated,
    templeDone,
    groveDone,
    palaceDone,
    chasmDone,
    valleyDone,
    IIIdone,
    Vdone,
    AbsconditumMet,
    AbsconditumDefeated,
    CatusMet,
    CatusDefeated,
    MaestitiaMet,
    MaestitiaDefeated,
    InferiaMet,
    InferiaDefeated,
    allChallangesMet,
    killed100,
    killed200,
    killed300,
    unlockedAllPrimals,
    starredAPrimal,
    none,

    /// <summary>
    /// Each Seen member is directly followed by its NotSeen partner, giving the Seen members the
    /// odd numbers 39, 41, 43, 45 and 47.
    /// </summary>
    personalEndingSeenAn,
    personalEndingNotSeenAn,
    personalEndingSeenSabine,
    personalEndingNotSeenSabine,
    personalEndingSeenIniko,
    personalEndingNotSeenIniko,
    personalEndingSeenBlake,
    personalEndingNotSeenBlake,
    personalEndingSeenJacob,
    personalEndingNotSeenJacob,

    generalAn,
    generalSabine,
    generalIniko,
    generalBlake,
    generalJacob,
    notAn,
    notSabine,
    notIniko,
    notBlake,
    notJacob,
    tutorialOverchargeCompleted,
    prologue,
}

/// <summary>
/// none is last at 7, so the default encounter is recruit; recruit is 2 in mapEncounter, so the two
/// enums do not share numbers.
/// </summary>
[Serializable]
public enum encounter
{
    recruit,
    buff,
    cash,
    cog,
    heal,
    trade,
    boss,
    none,
}

/// <summary>
/// waterL, waterR and waterT follow water (3 to 6), pushing stone to 7; the rest run from block at
/// 8 to bossOverride at 12.
/// </summary>
[Serializable]
public enum hexType
{
    empty,
    plain,
    highground,
    water,
    waterL,
    waterR,
    waterT,
    stone,
    block,
    addon,
    primal,
    primal_h,
    bossOverride
}

public enum mapCreationHex
{
    empty,
    plain, 
    highground,
    stone,
    water,
    blockade
}
/// <summary>
/// Node types on the exploration map. tutorial0, the last encounter of a new save, comes after
/// empty so that no saved number moves.
/// </summary>
[Serializable]
public enum mapEncounter
{
    combat,
    challenge,
    recruit,
    boon,
    gold,
    gems,
    heal,
    evolve,
    trade,
    boss,
    empty,
    tutorial0,
}

/// <summary>
/// arena is 0 and so the default value; menu is last at 5.
/// </summary>
[Serializable]
public enum sceneOn
{
    arena,
    fight,
    fly,
    win,
    hamlet,
    menu,
}

/// <summary>
/// Many names repeat from conversationType, but the numbers differ: ferrus is 32 here and 44 there,
/// so values can only be matched by name.
/// </summary>
public enum speaker
{
    sky,
    blossom,
    holoBlossom,
    glacier,
    lutum,
    rheno,
    ignis,
    robus,
    herbantus,
    niteorana,
    faxrana,
    bot,
    mechataur,
    fungler,
    fungelus,
    esurius,
    hortensius,
    pulsio,
    prodius,
    raptus,
    instabirepus,
    carcinos,
    carabus,
    quatropus,
    celebris,
    gavis,
    purales,
    inferia,
    abs,
    catus,
    maestitia,
    carrot,
    ferrus,
    dex,
    termis,
    obusto,
    venflos,
    pastinca,
    gemi,
    salia,
    biduu,
    regia,
    brassinca,
    burquis,
    vermir,
    torquis,
    ictus,
    haren,
    cornus,
    filis,
    fistuuq,
    mir,
    generalAn,
    generalSabine,
    generalIniko,
    generalBlake,
    generalJacob,
    Lumor,
    Magmir,
    Serpia,
    Dracusa,
    Leo,
    Deo,
    Stigor,
    Stiria,
    Magurana,
    Sabulana,
    prologueSpeaker1,
    prologueSpeaker2,
    prologueSpeaker3
}
