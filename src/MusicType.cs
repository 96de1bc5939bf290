/*
 * Lists music tracks: five numbered fight and five numbered boss entries, plus Mecha variants.
 */
using UnityEngine.Audio;
using UnityEngine;

public enum MusicType
{
    menu,
    fly,
    hub,
    win,
    pvp,
    ending,
    fight0,
    fight1,
    fight2,
    fight3,
    fight4,
    fightMecha,
    boss0, 
    boss1, 
    boss2,
    boss3,
    boss4,
    bossMecha,
    merchant
}
