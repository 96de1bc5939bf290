// Stand-in for the Unity engine's UnityEngine.EventSystems: Unity cannot run on these machines.
// Only the base class of the UI components is needed; pointer events reach the scripts through
// the console player, which calls the handler the pointer would.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }
}
