/*
 * Callback that receives the old value and then the new value.
 */
namespace prirotra.DotNet
{
    public delegate void ValueChangedEventHandler<T>( T from , T to );
}
