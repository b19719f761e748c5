/*
 * Declares the shared order list, exposed read-only and observable, with operations to register,
 * remove or add orders and an event raised when the list changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Ralvirix.EasyModel.Models;

namespace Ralvirix.EasyModel.Services
{
    public interface IOrderService
    {
        ReadOnlyObservableCollection<OrderBase> Orders { get; }

        void RegisterOrder(OrderBase p);
        void RemoveOrder(OrderBase p);
        void _AddOrderSkipRegister(OrderBase p);
        event Action<NotifyCollectionChangedEventArgs> OrdersChanged;
    }
}
