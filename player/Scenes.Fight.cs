// The console player's part of the engine: the FightScene scene (see Scenes.cs).
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static void FightScene()
    {
        MainCamera();
        Add<LevelManager>("LevelManager");
        Managers();
    }
}
