// Stand-in for the Universal Render Pipeline (UnityEngine.Rendering and
// UnityEngine.Rendering.Universal): Unity cannot run on these machines and nothing is drawn.
// A 2D light keeps its intensity.
namespace UnityEngine.Rendering
{
    public class Volume : Behaviour { }
}

namespace UnityEngine.Rendering.Universal
{
    public class Light2D : Behaviour
    {
        public float intensity = 1f;
    }
}
