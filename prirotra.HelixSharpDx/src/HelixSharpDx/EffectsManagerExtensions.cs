/*
 * Fetches the "Default" pass of the "RenderPoints" technique from an effects manager, looking both
 * up by name on every call.
 */
using HelixToolkit.SharpDX.Core;
using HelixToolkit.SharpDX.Core.Shaders;

namespace prirotra.HelixSharpDx
{
    public static class EffectsManagerExtensions
    {
        public static ShaderPass GetPointsPassDefault(this IEffectsManager effectsManager)
        {
            return effectsManager.GetTechnique("RenderPoints").GetPass("Default");
        }
    }
}
