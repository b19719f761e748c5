/*
 * Region behavior that calls Destroy on views leaving a Prism region, and on their view models,
 * whenever either implements IDestructible. It subscribes to the region's view collection when
 * attached and reacts only to removals and replacements.
 */
using System;
using System.Collections.Specialized;
using Prism.Common;
using Prism.Navigation;
using Prism.Regions;

namespace Ralvirix.Environment.Mvvm
{
    public class WorkingDestructibleRegionBehavior: RegionBehavior
    {
        public const string BehaviorKey = "WorkingDestructibleRegionBehavior";

        public WorkingDestructibleRegionBehavior()
        {
        }

        protected override void OnAttach()
        {
            Region.Views.CollectionChanged += Views_CollectionChanged;
        }

        private void Views_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Replace and Remove hand over the departing views in OldItems. Add, Move and
            // Reset leave views untouched.
            switch(e.Action)
            {
                case NotifyCollectionChangedAction.Reset:
                    break;
                case NotifyCollectionChangedAction.Add:
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Remove:
                    foreach(object item in e.OldItems)
                    {
                        InvokeDestroy(item);
                    }
                    break;
                case NotifyCollectionChangedAction.Move:
                    break;
            }
        }

        protected void InvokeDestroy(object pOn)
        {
            // MvvmHelpers.ViewAndViewModelAction runs this on the view and on its DataContext,
            // each only if it is an IDestructible.
            Action<IDestructible> destroyAction = ((IDestructible destructible) =>
            {
                destructible.Destroy();
            });

            MvvmHelpers.ViewAndViewModelAction(pOn, destroyAction);
        }
    }
}
