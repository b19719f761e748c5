/*
 * Contract exposing a read-only identifier of generic type T.
 */
namespace prirotra.DotNet
{
    public interface IHasId<T>
    {
        T Id { get; }
    }
}
