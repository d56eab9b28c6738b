// Stand-in for Unity's Universal Render Pipeline pieces that src/ names; nothing is lit or drawn.
namespace UnityEngine.Experimental.Rendering.Universal
{
    public class Light2D : Behaviour { }
}

namespace UnityEngine.Rendering.Universal
{
    // src/ names this namespace in two using directives and uses nothing in it.
    public static class UniversalRenderPipeline { }
}
