// The console player's part of the engine: the Flight scene (see Scenes.cs).
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static void Flight()
    {
        MainCamera();
        Add<FlightManager>("FlightManager");
        Managers();
    }
}
