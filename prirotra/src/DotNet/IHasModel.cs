/*
 * Contract for objects exposing a model whose type derives from ModelBase.
 */
namespace prirotra.DotNet
{
    public interface IHasModel<T> where T : ModelBase
    {
        T Model { get; }
    }
}
