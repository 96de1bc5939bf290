// The console player's part of the engine: the Base scene (see Scenes.cs).
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static void Base()
    {
        MainCamera();
        Add<EventManager>("EventManager");
        Managers();
    }
}
