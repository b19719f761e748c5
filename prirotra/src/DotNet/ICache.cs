/*
 * Contract exposing a single Invalidate operation for held state.
 */
namespace prirotra.DotNet
{
    public interface ICache
    {
        void Invalidate();
    }
}
