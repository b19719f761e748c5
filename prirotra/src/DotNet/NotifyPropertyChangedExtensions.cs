/*
 * Attaches and detaches PropertyChanged handlers, with an optional immediate call so a new
 * subscriber can match the current state, and moves a handler from one notifier to another.
 */
using System.ComponentModel;

namespace prirotra.DotNet
{
    public static class NotifyPropertyChangedExtensions
    {
        public static void Subscribe(this INotifyPropertyChanged source, PropertyChangedEventHandler handler, bool invokeInitial = true)
        {
            source.PropertyChanged += handler;
            // The handler runs at once with the source as sender and the shared ChangedExtensions
            // args, before any real change is raised.
            if (invokeInitial)
                handler(source, ChangedExtensions.ALL_PROPERTIES_CHANGED_ARGS);
        }

        public static void Unsubscribe(this INotifyPropertyChanged notifier, PropertyChangedEventHandler handler)
        {
            notifier.PropertyChanged -= handler;
        }

        /// <summary>
        /// Moves the handler from the old object to the new one; either may be null.
        /// </summary>
        public static void SubscribeItemPropertyChanged(this INotifyPropertyChanged old, INotifyPropertyChanged current, PropertyChangedEventHandler handler)
        {
            // Removing before adding means that passing the same object as old and current still
            // leaves a single subscription.
            if (old != null)
                old.PropertyChanged -= handler;
            if (current != null)
                current.PropertyChanged += handler;
        }
    }
}
