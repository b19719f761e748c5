/*
 * Generic contract for producing a copy of an object as T.
 */
namespace prirotra.DotNet
{
    public interface ICopyable<T>
    {
        T Copy();
    }
}
