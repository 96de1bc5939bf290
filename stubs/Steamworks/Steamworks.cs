// Stand-in for Steamworks.NET and its SteamManager sample script: no Steam client runs on these
// machines. SteamManager.Initialized is false; the user stats keep achievements in memory.
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public static class SteamUserStats
    {
        static readonly HashSet<string> achieved = new HashSet<string>();
        static readonly HashSet<string> stored = new HashSet<string>();

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = achieved.Contains(pchName);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            achieved.Add(pchName);
            return true;
        }

        public static bool StoreStats()
        {
            stored.UnionWith(achieved);
            return true;
        }
    }
}

public class SteamManager : MonoBehaviour
{
    public static bool Initialized => false;
}
