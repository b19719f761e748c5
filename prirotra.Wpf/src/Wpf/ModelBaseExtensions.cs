/*
 * Attaches and detaches PropertyChanged handlers through PropertyChangedEventManager, which holds
 * the listener weakly so the model does not keep it alive. An empty property name subscribes to
 * changes of every property.
 */
using System;
using System.ComponentModel;
using System.Windows;
using prirotra.DotNet;

namespace prirotra.Wpf
{
    public static class ModelBaseExtensions
    {
        public static void SubscribeWeak(this ModelBase caller, EventHandler<PropertyChangedEventArgs> handler, string propertyName = "", bool invokeInitial = true)
        {
            PropertyChangedEventManager.AddHandler(caller, handler, propertyName);
            // With invokeInitial, the handler runs once right away with the same property name, so
            // the listener can sync to the current state.
            if (invokeInitial)
            {
                handler.Invoke(caller, new PropertyChangedEventArgs(propertyName));
            }
        }

        public static void UnsubscribeWeak(this ModelBase caller, EventHandler<PropertyChangedEventArgs> handler, string propertyName = "") =>
            PropertyChangedEventManager.RemoveHandler(caller, handler, propertyName);
    }
}
