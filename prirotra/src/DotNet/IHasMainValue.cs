/*
 * Contract exposing one read-only primary value of type T.
 */
namespace prirotra.DotNet
{
    public interface IHasMainValue<T>
    {
        T Value { get; }
    }
}
