// The console player's part of the engine: the WonRun, Ending and TestScene scenes (see Scenes.cs).
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static void WonRun()
    {
        MainCamera();
        Add<WinManager>("WinManager");
        Managers();
    }

    static void Ending()
    {
        MainCamera();
        Add<PersonalEnding>("PersonalEnding");
        Managers();
    }

    static void TestScene()
    {
        MainCamera();
        Add<RuntimeUIManager>("RuntimeUIManager");
    }
}
