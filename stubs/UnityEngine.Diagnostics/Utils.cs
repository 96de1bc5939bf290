// Stand-in for the Unity engine's UnityEngine.Diagnostics namespace: Unity cannot run on these
// machines. A script imports the namespace and calls nothing in it.
namespace UnityEngine.Diagnostics
{
    public static class Utils { }
}
