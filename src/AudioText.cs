/*
 * Declares sound categories for unit actions and for projectiles and effects, used where the game
 * picks audio.
 */
using UnityEngine;

public enum soundType
{
    punch,
    walk,
    spell,
    fly,
    gethit,
    die
}

/// <summary>
/// Declaration order numbers these from redSmall at 0 to arcanaMissle at 20.
/// </summary>
public enum soundTypeProjectile
{
    redSmall,
    redBig,
    blue,
    green,
    yellow,
    purple,
    spores,
    missle,
    meteor,
    blueShield,
    blueFreeze,
    blueSpores,
    blueSporesShield,
    blueSporesFreeze,
    quietExplosion,
    highground,
    destroy,
    create,
    desertShield,
    arcanaElectric,
    arcanaMissle
}
