using System;
using System.ComponentModel;
using Ralvirix.Environment.Mvvm;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using prirotra.DotNet;
using Ralvirix.EasyModel.Models;

namespace Ralvirix.EasyModel.Clients.ViewModels
{
    public class OrderEditorViewModelBase<RequiredOrderType>
        : RegionViewModelBase where RequiredOrderType: OrderBase
    {
        public RequiredOrderType ConfiguredOrder
        {
            get => _Order; private set => SetProperty(ref _Order, value, OnConfiguredOrderChanged);
        }
        protected OrderEditProcess EditProcess { get; private set; }
        
        private DelegateCommand _CmdSave;
        public DelegateCommand CmdSave => _CmdSave ?? (_CmdSave = new DelegateCommand(ExecCmdSave));

        protected IEventAggregator _EventAggregator;

        private RequiredOrderType _Order;

        public OrderEditorViewModelBase(IEventAggregator eventAggregator)
        {
            _EventAggregator = eventAggregator;
        }

        protected override void PrepareNavigatingTo(NavigationContext navigationContext)
        {
            base.PrepareNavigatingTo(navigationContext);
            ConfiguredOrder = navigationContext.Parameters.GetValue<RequiredOrderType>("Order");
            ErrorHandling.Require(ConfiguredOrder, nameof(ConfiguredOrder));
            EditProcess = navigationContext.Parameters.GetValue<OrderEditProcess>(nameof(EditProcess));
            ErrorHandling.Require(EditProcess, nameof(EditProcess));
        }

        protected override void OnNavigatedToSafe(NavigationContext navigationContext)
        {
            base.OnNavigatedToSafe(navigationContext);
            ConfiguredOrder.Subscribe(OnOrderPropertyChanged, true);
        }

        protected override void OnNavigatedFromSafe(NavigationContext navigationContext)
        {
            ConfiguredOrder.Unsubscribe(OnOrderPropertyChanged);
            base.OnNavigatedFromSafe(navigationContext);
        }
        
        protected virtual void ExecCmdSave()
        {
            EditProcess.RequestStop();
        }

        protected virtual void OnOrderPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected virtual void OnConfiguredOrderChanged()
        {
        }
    }
}
