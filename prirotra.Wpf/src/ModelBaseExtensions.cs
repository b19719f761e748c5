/*
 * Adds and removes property-changed handlers on a model through the weak event manager, so the
 * model does not keep the handlers' owners alive.
 */
using System;
using System.ComponentModel;

using prirotra.DotNet;

namespace prirotra.Wpf
{
    public static class ModelBaseExtensions
    {
        /// <summary>
        /// An empty property name means every property. With invokeInitial, the handler runs once
        /// immediately with that name, as if the property had just changed.
        /// </summary>
        public static void SubscribeWeak(this ModelBase caller, EventHandler<PropertyChangedEventArgs> handler, string propertyName = "", bool invokeInitial = true)
        {
            PropertyChangedEventManager.AddHandler(caller, handler, propertyName);
            if (invokeInitial)
            {
                handler(caller, new PropertyChangedEventArgs(propertyName));
            }
        }

        public static void UnsubscribeWeak(this ModelBase caller, EventHandler<PropertyChangedEventArgs> handler, string propertyName = "")
        {
            PropertyChangedEventManager.RemoveHandler(caller, handler, propertyName);
        }
    }
}
