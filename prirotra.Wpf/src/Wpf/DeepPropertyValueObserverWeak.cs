/*
 * Variant of the deep property observer that subscribes to property changes through WPF's weak
 * event manager, so observed objects do not keep the observer alive.
 */
using prirotra.DotNet;

#nullable enable

using System.ComponentModel;

namespace prirotra.Wpf
{
    public class DeepPropertyValueObserverWeak<T> : DeepPropertyValueObserverBase<T>
    {
        public DeepPropertyValueObserverWeak() : base() { }

        public DeepPropertyValueObserverWeak(object source, string path) : base(source, path) { }

        protected override void SubscribeAnyPropChanged(INotifyPropertyChanged item)
        {
            // An empty property name registers AnyPropChanged for changes of every property of
            // item.
            PropertyChangedEventManager.AddHandler(item, AnyPropChanged, string.Empty);
        }

        protected override void UnsubscribeAnyPropChanged(INotifyPropertyChanged item)
        {
            PropertyChangedEventManager.RemoveHandler(item, AnyPropChanged, string.Empty);
        }
    }
}
