/*
 * Exposes the running WPF application's Prism container through a static property.
 */
using Prism.Ioc;
using System.Windows;

namespace prirotra.PrismDryIocWpf
{
    public static class ContainerExtensions
    {
        public static IContainerProvider Current
        {
            get
            {
                // The current Application must derive from PrismApplicationBase, or the cast
                // throws InvalidCastException.
                return ((Prism.PrismApplicationBase)Application.Current).Container;
            }
        }
    }
}
