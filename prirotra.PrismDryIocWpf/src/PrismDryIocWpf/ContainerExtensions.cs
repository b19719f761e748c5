/*
 * Exposes the Prism container of the running WPF application; the cast throws if the application
 * isn't a PrismApplicationBase.
 */
using System.Windows;
using Prism;
using Prism.Ioc;

namespace prirotra.PrismDryIocWpf
{
    public static class ContainerExtensions
    {
        public static IContainerProvider Current => ((PrismApplicationBase) Application.Current).Container;

    }
}
