/*
 * A named subclass of SingletonBase<TickProvider> that adds no members of its own.
 */
using prirotra.DotNet;

namespace prirotra.Wpf
{
    public class TickProviderSingleton : SingletonBase<TickProvider>
    {
    }
}
