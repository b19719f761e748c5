/*
 * Base view model for Prism regions. It wraps the navigation hooks so that a failure while
 * entering a region is caught, recorded and reported instead of escaping into Prism. Subclasses
 * override PrepareNavigatingTo and OnNavigatedToSafe, which run in that order on arrival, and
 * OnNavigatedFromSafe, which runs on departure only if arrival succeeded.
 */
using System;
using prirotra.DotNet;
using HelixToolkit.Wpf;
using Prism.Regions;
using Ralvirix.Environment.Events;
using Ralvirix.Environment.Models;
using System.Windows;

namespace Ralvirix.Environment.Mvvm
{
    public class RegionViewModelBase: ViewModelBase, INavigationAware, IConfirmNavigationRequest
    {
        private bool _HasNavigationError;

        public bool HasNavigationError
        {
            get => _HasNavigationError;

            protected set => this.SetProperty(ref _HasNavigationError, value);
        }


        [Obsolete("this should only be called by Prism, not manually.")]
        public virtual void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Skipped after a failed arrival, so departure logic never runs against state that was
            // never set up.
            if(!HasNavigationError)
            {
                OnNavigatedFromSafe(navigationContext);
            }
        }

        [Obsolete("this should only be called by Prism, not manually.")]
        public virtual void OnNavigatedTo(NavigationContext navigationContext)
        {
            // A throw from either step sets HasNavigationError, logs the exception and shows a
            // message box. A clean run clears the flag.
            try
            {
                PrepareNavigatingTo(navigationContext);
                OnNavigatedToSafe(navigationContext);
                HasNavigationError = false;
            }
            catch(Exception ex)
            {
                HasNavigationError = true;
                ErrorHandling.MessageError("Region signalled disallowed navigation");
                ErrorHandling.DealMessageError(ex);
                MessageBox.Show("In diesen Bereich kann aktuell nicht navigiert werden.");
            }
        }

        /// <summary>
        /// Always true, so Prism reuses an existing instance instead of creating a new view.
        /// </summary>
        public virtual bool IsNavigationTarget(NavigationContext navigationContext) => true;

        protected virtual void OnNavigatedToSafe(NavigationContext navigationContext) { }

        protected virtual void OnNavigatedFromSafe(NavigationContext navigationContext) { }

        protected virtual void PrepareNavigatingTo(NavigationContext navigationContext) { }



        public virtual void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            // Confirms every request at once. Override it to ask before leaving.
            continuationCallback(true);
        }
    }
}
