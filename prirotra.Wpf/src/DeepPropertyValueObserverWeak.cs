/*
 * Makes the deep property observer listen to items through the weak PropertyChangedEventManager
 * instead of strong event subscriptions, so an observed item's event does not keep this observer
 * alive.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime;
using System.Windows;

using prirotra.DotNet;
namespace prirotra.Wpf
{
    public class DeepPropertyValueObserverWeak<T> : DeepPropertyValueObserverBase<T>
    {
        public DeepPropertyValueObserverWeak() { }
        public DeepPropertyValueObserverWeak(object source, string path) : base(source, path) { }

        protected override void SubscribeAnyPropChanged(INotifyPropertyChanged item)
        {
            // An empty property name registers for changes to every property of the item.
            PropertyChangedEventManager.AddHandler(item, AnyPropChanged, string.Empty);
        }

        protected override void UnsubscribeAnyPropChanged(INotifyPropertyChanged item)
        {
            PropertyChangedEventManager.RemoveHandler(item, AnyPropChanged, string.Empty);
        }
    }
}
