/*
 * Owns the list of orders, exposes it read-only as Orders and forwards list changes as
 * OrdersChanged. Each added or removed order is also established in or disbanded from
 * PersistentPageTable under 'orders.' plus its FixedUniqueId. RegisterOrder stamps a new order
 * with creation time, a day id, a three-digit serial and a random id, then adds it through
 * _AddOrderSkipRegister, which fills in creator and catalogue defaults. The serial counter travels
 * through snapshots, and obliteration clears the list without raising OrdersChanged.
 */
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using Ralvirix.EasyModel.Models;
using prirotra.DotNet;
using Ralvirix.Environment;
using Ralvirix.EasyModel.Localization;
using System.Diagnostics;

namespace Ralvirix.EasyModel.Services
{
    public class OrderService : IOrderService
    {
        protected IUserService _UserService;

        /// <summary>
        /// Number of random-id attempts in RegisterOrder; the last attempt is accepted even if it
        /// collides.
        /// </summary>
        protected const int UNIQUE_ID_RETRIES = 50;

        protected const string SNAPSHOT_KEY = "OrderService";
        protected const string SNAPSHOT_KEY_SERIAL_DATA = "SerialGenerationData";

        public ReadOnlyObservableCollection<OrderBase> Orders { get; }
        public event Action<System.Collections.Specialized.NotifyCollectionChangedEventArgs>? OrdersChanged;

        protected bool _ObliteratingData = false;
        protected ObservableCollection<OrderBase> _Orders = new ObservableCollection<OrderBase>();
        /// <summary>
        /// Two-digit suffix for day ids; it starts at a random point and advances by one on each
        /// call.
        /// </summary>
        private int _CollisionAvoidance = RandomExtensions.Instance.Next(0, 100);
        protected SerialGenerationData _SerialGenerationData = new SerialGenerationData();

        public OrderService(IEventAggregator eventAggregator, IUserService userService)
        {
            _UserService = userService;
            Orders = new ReadOnlyObservableCollection<OrderBase>(_Orders);
            // The PersistentPageTable step runs for every change, including during obliteration;
            // only the OrdersChanged forward is suppressed then.
            _Orders.CollectionChanged += (s, a) =>
            {
                a.ForEachOldNew<OrderBase>(pOld =>
                {
                    PersistentPageTable.Instance.Disband($"orders.{pOld.FixedUniqueId}", pOld);
                }, pNew =>
                {
                    PersistentPageTable.Instance.Establish($"orders.{pNew.FixedUniqueId}", pNew);
                });

                if (_ObliteratingData == false)
                {
                    OrdersChanged?.Invoke(a);
                }
            };

            eventAggregator.GetEvent<Ralvirix.Environment.Events.ObliterateConfidentialData>().Subscribe(OnObliterateConfidentialData);

            eventAggregator.GetEvent<CreateSnapshotEvent>().Subscribe(OnCreateSnapshot);
            eventAggregator.GetEvent<RestoreFromSnapshotEvent>().Subscribe(OnRestoreFromSnapshot);
        }

        /// <summary>
        /// Only the serial counter data goes into the snapshot; the persistent synchronizer writes
        /// the orders themselves to disk.
        /// </summary>
        void OnCreateSnapshot(SnapshotBundle obj)
        {
            obj.Add(SNAPSHOT_KEY_SERIAL_DATA, _SerialGenerationData);
        }

        /// <summary>
        /// A null bundle, a failed read or a null result each leave a fresh SerialGenerationData,
        /// so serials restart at '000'.
        /// </summary>
        void OnRestoreFromSnapshot(SnapshotBundle obj)
        {
            try
            {
                this._SerialGenerationData = obj?.Get<SerialGenerationData>(SNAPSHOT_KEY_SERIAL_DATA);
            }
            catch (Exception e)
            {
                e.TraceErrorException(false);
            }

            if (this._SerialGenerationData == null) this._SerialGenerationData = new SerialGenerationData();
        }

        /// <summary>
        /// The flag hides the clear from OrdersChanged listeners, so they do not treat these
        /// removals as a user removing orders.
        /// </summary>
        protected virtual void OnObliterateConfidentialData()
        {
            this._ObliteratingData = true;
            this._Orders.ClearNotifyingSingle();
            this._ObliteratingData = false;
        }



        /// <summary>
        /// Should not be used. Persistent synchronizer uses this, and Undo/Redo
        /// </summary>
        public void _AddOrderSkipRegister(OrderBase p)
        {
            // Fills in a missing creator from the current customer and throws
            // InvalidOperationException when there is none; each fill-in marks the order dirty so
            // it is written again.
            if (p.Creator == null)
            {
                var currentCustomer = _UserService.CustomerInfo;
                if (currentCustomer == null) throw new InvalidOperationException("An order can only be added to a current customer.");
                p.Creator = currentCustomer;
                p.IsDirty = true;
            }
            // A creator without a printing center takes the current customer's, when that one is
            // set.
            if (string.IsNullOrEmpty(p.Creator.PrintingCenter))
            {
                var printingCenter = _UserService.CustomerInfo?.PrintingCenter;
                if (!string.IsNullOrEmpty(printingCenter))
                {
                    p.Creator.PrintingCenter = printingCenter;
                    p.IsDirty = true;
                }
            }

            if (p is OrderConfigurable cC)
            {
                try
                {
                    // ??= keeps values restored from disk; an empty catalogue makes First throw,
                    // which is reported, and the order is still added.
                    cC.ModelDuplicateInfo ??= Catalogue.ModelSelectionPossibilities.First();
                    cC.ModelPlateRequest ??= Catalogue.ModelSelectionPossibilities.First();
                }
                catch (Exception e)
                {
                    e.DealMessageError();
                }
            }

            // The add fires CollectionChanged, which registers the order and raises OrdersChanged.
            _Orders.Add(p);
        }

        protected static readonly DateTime _IdStartDate = new DateTime(2020, 10, 1);

        /// <summary>
        /// Joins five digits of seconds since _IdStartDate with the two-digit counter. For example,
        /// 1234567 seconds gives 34567 after % 100000, and counter 41 gives '3456741'. The seconds
        /// part repeats about every 27.8 hours, and the counter separates ids made within the same
        /// second.
        /// </summary>
        protected string GenerateDayUniqueId()
        {
            DateTime now = DateTime.Now;
            TimeSpan ts = now - _IdStartDate;
            var secs = ts.Ticks;
            secs = secs / 10000000; // 1e7 converts to seconds
            secs %= 100000;
            _CollisionAvoidance = (_CollisionAvoidance + 1) % 100;
            var dayUniqueId = string.Format("{0:d5}{1:d2}", secs, _CollisionAvoidance);
            return dayUniqueId;
        }

        /// <summary>
        /// The counter starts at -1, so the first serial is '000', and after '999' it wraps back to
        /// '000'.
        /// </summary>
        protected string GenerateSerialNumber()
        {
            _SerialGenerationData.SerialCounter = (_SerialGenerationData.SerialCounter + 1) % 1000;
            var result = string.Format("{0:d3}", _SerialGenerationData.SerialCounter);
            return result;
        }

        public void RegisterOrder(OrderBase p)
        {
            p.CreationTime = DateTime.Now;
            p.DayUniqueId = GenerateDayUniqueId();
            p.SerialNumber = GenerateSerialNumber();

            // Retries GenerateRandomId(5) until no existing order has the same FixedRandomId,
            // compared case-insensitively.
            for (int i = 1; i <= UNIQUE_ID_RETRIES; i++)
            {
                var possibleId = OrderBase.GenerateRandomId(5);
                if (i == UNIQUE_ID_RETRIES || !_Orders.Any(t => t.FixedRandomId.Equals(possibleId, StringComparison.InvariantCultureIgnoreCase)))
                {
                    p.FixedRandomId = possibleId;
                    Trace.TraceInformation($"ID found after {i} attempts");
                    break;
                }
            }

            p.IsDirty = true;
            _AddOrderSkipRegister(p);
        }

        /// <summary>
        /// Removal fires OrdersChanged, and the persistent synchronizer then deletes the order's
        /// folder when a user is authenticated.
        /// </summary>
        public void RemoveOrder(OrderBase p)
        {
            _Orders.Remove(p);
        }

        /// <summary>
        /// Stored in snapshots under SNAPSHOT_KEY_SERIAL_DATA with the given DataMember names;
        /// SerialCounter -1 means no serial has been generated yet.
        /// </summary>
        [DataContract]
        public class SerialGenerationData
        {
            [DataMember(Name = "last-generated-date")]
            public System.DateTime LastGeneratedDate = default(System.DateTime);
            [System.Runtime.Serialization.DataMember(Name = "serial-counter")]
            public int SerialCounter = -1;
        }
    }
}
