// The console player's part of the engine: the Arena scene (see Scenes.cs).
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static void Arena()
    {
        MainCamera();
        Add<arenaManager>("arenaManager");
        Managers();
    }
}
