/*
 * Base for view models that edit one order. Before navigation it reads the "Order" and
 * "EditProcess" parameters and requires both to be present. On arrival it subscribes
 * OnOrderPropertyChanged to the order and removes that subscription on leaving. Derived classes
 * react through the two virtual hooks. Save asks the edit process to stop.
 */
#region

using System.ComponentModel;
using prirotra.DotNet;
using Ralvirix.EasyModel.Models;
using Ralvirix.Environment.Mvvm;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;

#endregion

namespace Ralvirix.EasyModel.Clients.ViewModels
{
	public class OrderEditorViewModelBase<RequiredOrderType> : RegionViewModelBase where RequiredOrderType : OrderBase
	{
		public RequiredOrderType ConfiguredOrder
		{
			get { return _Order; }
			// A real change of order calls OnConfiguredOrderChanged. The first set happens in
			// PrepareNavigatingTo.
			private set { SetProperty(ref _Order, value, OnConfiguredOrderChanged); }
		}

		protected OrderEditProcess EditProcess { get; private set; }

		#region Editor commands

		private DelegateCommand _CmdSave;

		public DelegateCommand CmdSave
			=> _CmdSave ?? (_CmdSave = new DelegateCommand(ExecCmdSave));

		protected virtual void ExecCmdSave()
		{
			// Saving does not write anything here; it only asks the edit process to stop.
			EditProcess.RequestStop();
		}

		#endregion

		#region Navigation

		public OrderEditorViewModelBase(IEventAggregator eventAggregator)
		{
			_EventAggregator = eventAggregator;
		}

		protected override void PrepareNavigatingTo(NavigationContext navigationContext)
		{
			base.PrepareNavigatingTo(navigationContext);
			ConfiguredOrder = navigationContext.Parameters.GetValue<RequiredOrderType>("Order");
			ConfiguredOrder.Require(nameof(ConfiguredOrder));
			// The parameter key is "EditProcess", taken from the property name.
			EditProcess = navigationContext.Parameters.GetValue<OrderEditProcess>(nameof(EditProcess));
			EditProcess.Require(nameof(EditProcess));
		}

		protected override void OnNavigatedToSafe(NavigationContext navigationContext)
		{
			base.OnNavigatedToSafe(navigationContext);
			// The subscription is made after the base arrival logic and undone before the base
			// departure logic, so it lives only while the view is shown.
			ConfiguredOrder.Subscribe(OnOrderPropertyChanged);
		}

		protected override void OnNavigatedFromSafe(NavigationContext navigationContext)
		{
			ConfiguredOrder.Unsubscribe(OnOrderPropertyChanged);
			base.OnNavigatedFromSafe(navigationContext);
		}

		protected virtual void OnOrderPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		protected virtual void OnConfiguredOrderChanged()
		{
		}

		protected IEventAggregator _EventAggregator;
		private RequiredOrderType _Order;

		#endregion
	}
}
