/*
 * Base for all view models. It adds to ModelBase an empty virtual Destroy, which
 * WorkingDestructibleRegionBehavior calls when a view leaves a region.
 */
using System;
using prirotra.DotNet;
using HelixToolkit.SharpDX.Core;
using HelixToolkit.Wpf.SharpDX;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Ralvirix.Environment.Events;
using Ralvirix.Environment.Models;
using System.Windows;
using Prism.Navigation;

namespace Ralvirix.Environment.Mvvm
{
    public abstract class ViewModelBase: ModelBase, IDestructible
    {
        protected ViewModelBase()
        {
        }

        public virtual void Destroy()
        {
        }
    }
}
