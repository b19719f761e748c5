/*
 * Backs the order list. It shows the order service's orders through a CollectionViewSource that
 * filters by the query text and sorts newest first, and it turns list commands into calls on the
 * focus and order services. New orders of each type are registered and then opened for editing
 * through AddOrderPost, which CopyOrder also uses before copying data into the new order. Deletion
 * is refused while an order is being sent; otherwise the user must confirm, then any edit process
 * for the order is stopped before the order is removed. Each action catches its own errors and
 * reports them instead of passing them on.
 */
using prirotra.DotNet;
using prirotra.Wpf;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Ralvirix.Environment.Events;
using Ralvirix.Environment.Mvvm;
using Ralvirix.EasyModel.Models;
using Ralvirix.EasyModel.Services;
using Ralvirix.Models;
using Ralvirix.Services;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows.Data;

namespace Ralvirix.EasyModel.Clients.ViewModels
{
	public class OrderListViewModel
		:
		RegionViewModelBase
	{
		#region Properties
		protected IUserFocusService _UserFocusService;
		protected IOrderService _OrderService;
		protected IPushyInteractionsService _PushyInteractionsService;
		private readonly IOrderPersistentSynchronizer _OrderPersistentSynchronizer;
		private readonly IUserService _UserService;
		protected BlockingOperation _BlockingOperationEvent;
		public DelegateCommand<OrderBase> CmdCopyOrder { get => _CmdCopyOrder ?? (_CmdCopyOrder = new DelegateCommand<OrderBase>(CopyOrder)); }
		public bool IsAxioPrisaEnabled { get => _IsAxioPrisaEnabled; protected set => SetProperty(ref _IsAxioPrisaEnabled, value); }
		public bool IsOrderMinimumEnabled { get => _IsOrderMinimumEnabled; protected set => SetProperty(ref _IsOrderMinimumEnabled, value); }
		public DelegateCommand CmdAddOrderOrthodontia { get => _CmdAddOrderOrthodontia ?? (_CmdAddOrderOrthodontia = new DelegateCommand(AddOrderOrthodontia)); }

		public DelegateCommand<OrderBase> CmdOpenOrder { get => _CmdOpenOrder ?? (_CmdOpenOrder = new DelegateCommand<OrderBase>(OpenOrder)); }
		private bool _IsAxioPrisaEnabled = false;
		private bool _IsOrderMinimumEnabled;
		private DelegateCommand<OrderBase> _CmdCopyOrder;
		private DelegateCommand _CmdAddOrderOrthodontia;
		private DelegateCommand<OrderBase> _CmdOpenOrder;

		/// <summary>
		/// To filtering.
		/// </summary>
		public CollectionViewSource OrdersFiltered { get; } = new CollectionViewSource();

		private DelegateCommand _CmdAddOrderConfigurator;
		public DelegateCommand CmdAddOrderConfigurator { get => _CmdAddOrderConfigurator ?? (_CmdAddOrderConfigurator = new DelegateCommand(ExecCmdAddOrderConfigurator)); }

		private DelegateCommand _CmdAddOrderMinimum;
		public DelegateCommand CmdAddOrderMinimum { get => _CmdAddOrderMinimum ?? (_CmdAddOrderMinimum = new DelegateCommand(ExecCmdAddOrderMinimum)); }

		private DelegateCommand<OrderBase> _CmdEditOrder;
		public DelegateCommand<OrderBase> CmdEditOrder { get => _CmdEditOrder ?? (_CmdEditOrder = new DelegateCommand<OrderBase>(ExecCmdEditOrder)); }

		private DelegateCommand<OrderBase> _CmdSelectOrder;
		public DelegateCommand<OrderBase> CmdSelectOrder { get => _CmdSelectOrder ?? (_CmdSelectOrder = new DelegateCommand<OrderBase>(ExecCmdSelectOrder)); }

		private DelegateCommand<OrderBase> _CmdDeleteOrder;
		public DelegateCommand<OrderBase> CmdDeleteOrder { get => _CmdDeleteOrder ?? (_CmdDeleteOrder = new DelegateCommand<OrderBase>(ExecCmdDeleteOrder)); }

		private DelegateCommand _CmdClearOrderFilterQuery;
		public DelegateCommand CmdClearOrderFilterQuery { get => _CmdClearOrderFilterQuery ?? (_CmdClearOrderFilterQuery = new DelegateCommand(ExecCmdClearOrderFilterQuery)); }

		public OrderEditing EditingInfo { get; }
		public ReadOnlyObservableCollection<OrderBase> Orders { get; }
		public string OrderFilterQuery
		{
			get { return _OrderFilterQuery; }
			set
			{
				if (SetProperty(ref _OrderFilterQuery, value))
				{
					// A lowered copy is kept for the filter, and the view is refreshed so the
					// visible list follows every change of the query. Setting an unchanged value
					// skips both steps.
					_OrderFilterQueryInternal = _OrderFilterQuery.ToLower();
					OrdersFiltered.View.Refresh();
				}
			}
		}

		private string _OrderFilterQuery = "";

		private string _OrderFilterQueryInternal = "";
		#endregion

		public OrderListViewModel(
			IOrderService orderService,
			IUserFocusService userFocusService,
			IEventAggregator eventAggregator,
			IPushyInteractionsService pushyInteractionsService,
			IOrderPersistentSynchronizer orderPersistentSynchronizer,
			IUserService userService
			)
		{
			Orders = orderService.Orders;
			EditingInfo = userFocusService.OrderEditingInfo;
			_UserFocusService = userFocusService;
			_OrderService = orderService;
			_PushyInteractionsService = pushyInteractionsService;
			_OrderPersistentSynchronizer = orderPersistentSynchronizer;
			_UserService = userService;
			_BlockingOperationEvent = eventAggregator.GetEvent<BlockingOperation>();

			// Filter and sort are set on the view source and not on Orders itself. Sorting by
			// CreationTime descending puts the newest order first.
			OrdersFiltered.Source = Orders;
			OrdersFiltered.Filter += FilterByVisibleText;

			OrdersFiltered.SortDescriptions.Add(new SortDescription(nameof(OrderBase.CreationTime), ListSortDirection.Descending));

			// The license is checked once, at construction, and is not checked again in this
			// class.
			IsAxioPrisaEnabled = Models.WupiCached.CheckLicense(Models.Feature.PrisaAxio);

		}
		#region EventHandlers
		protected override void OnNavigatedToSafe(NavigationContext navigationContext)
		{
			base.OnNavigatedToSafe(navigationContext);
			// The user service subscription lasts only while the view is navigated to;
			// OnNavigatedFromSafe removes it.
			_UserService.Subscribe(UserServicePropChanged, true);
		}

		private void UserServicePropChanged(object sender, PropertyChangedEventArgs e)
		{
			// Without customer info, the order-minimum option is off.
			IsOrderMinimumEnabled = _UserService.CustomerInfo?.AreOrderMinimumAllowed ?? false;
		}

		protected override void OnNavigatedFromSafe(NavigationContext navigationContext)
		{
			_UserService.Unsubscribe(UserServicePropChanged);
			base.OnNavigatedFromSafe(navigationContext);
		}

		#endregion

		#region Commands

		private void ExecCmdClearOrderFilterQuery()
		{
			OrderFilterQuery = "";
		}

		protected void ExecCmdEditOrder(OrderBase pOrder)
		{
			EditOrder(pOrder);
		}

		private void ExecCmdSelectOrder(OrderBase obj)
		{
			SelectOrder(obj);
		}

		private void ExecCmdDeleteOrder(OrderBase pOrder)
		{
			// An order that is being sent cannot be deleted. The user is told why, and no
			// confirmation is asked.
			if (pOrder.IsBeingSent)
			{
				ShowReasonAbortSending();
				return;
			}

			var dlgChoose = new Choose()
			{
				Headline = Localization.Strings.OrderConfigurator_Popup_DeleteOrder_Headline,
				Description = Localization.Strings.OrderConfigurator_Popup_DeleteOrder_Description,
			};
			string choice1 = Localization.Strings.OrderConfigurator_Popup_DeleteOrder_Do;
			dlgChoose.Choices = new[] {
					choice1,
					Localization.Strings.OrderConfigurator_Popup_DeleteOrder_Abort
			};
			_PushyInteractionsService.RunInteraction(dlgChoose);
			// Only the delete choice goes on. The abort choice, or any other result, leaves the
			// order in place.
			if (dlgChoose.Chosen != choice1)
			{
				return;
			}
			// Execute Deletion
			DeleteOrder(pOrder);
		}

		protected void ShowReasonAbortSending()
		{
			_PushyInteractionsService.RunInteraction(new Info()
			{
				Headline = Localization.Strings.OrderConfigurator_Popup_DeleteOrderAbort_Headline,
				Description = Localization.Strings.OrderConfigurator_Popup_DeleteOrderAbort_Description
			});
		}

		private void ExecCmdAddOrderConfigurator()
		{
			var newOrder = new OrderDesignDefault();
			AddOrderPost(newOrder);
		}

		protected void AddOrderOrthodontia()
		{
			var newOrder = new OrderDesignOrthodontia();
			AddOrderPost(newOrder);
		}

		private void ExecCmdAddOrderMinimum()
		{
			var newOrder = new OrderMinimum();
			AddOrderPost(newOrder);
		}

		protected void AddOrderPost(OrderBase p)
		{
			// The order is registered before editing starts, so the focus service gets an order
			// the order service already holds.
			_OrderService.RegisterOrder(p);
			EditOrder(p);
		}

		protected virtual void EditOrder(OrderBase p)
		{
			try
			{
				ErrorHandling.Require(p, nameof(p));
				_UserFocusService.EditOrder(p);
			}
			catch (Exception ex)
			{
				ErrorHandling.DealMessageError(ex);
			}
		}
		private void SelectOrder(OrderBase value)
		{
			try
			{
				ErrorHandling.Require(value, nameof(value));
				_UserFocusService.SelectOrder(value);
			}
			catch (Exception ex)
			{
				ErrorHandling.DealMessageError(ex);
			}
		}
		private void DeleteOrder(OrderBase value)
		{
			try
			{
				ErrorHandling.Require(value, nameof(value));

				// Stop editing
				_UserFocusService.StopOrderEditProcess(_UserFocusService.OrderToProcess(value));

				_OrderService.RemoveOrder(value);
			}
			catch (Exception ex)
			{
				ErrorHandling.DealMessageError(ex);
			}
		}


		private void FilterByVisibleText(object sender, System.Windows.Data.FilterEventArgs e)
		{
			// With an empty query every order is shown. Otherwise only OrderMinimum orders can
			// match, by a case-insensitive substring of FixedRandomId or of the patient's full
			// name, and orders of other types are hidden. Both conditions are evaluated, because
			// the code uses the non-short-circuit | operator. For example, query "AB" matches id
			// "x-ab-1".
			e.Accepted = false;

			if (string.IsNullOrEmpty(OrderFilterQuery))
				e.Accepted = true;
			else
			{
				var o = e.Item as OrderMinimum;

				if (o != null)
				{
					e.Accepted = o.FixedRandomId.Contains(_OrderFilterQueryInternal, StringComparison.OrdinalIgnoreCase) |
						o.ForPatient.FullName.Contains(_OrderFilterQueryInternal, StringComparison.OrdinalIgnoreCase)
						;
				}
			}
		}
		#endregion

		protected void CopyOrder(OrderBase order)
		{
			try
			{
				// The source must be an OrderPrintCreatable that is copyable for the user. A
				// failed check, like any other exception in this method, is only traced and is not
				// shown to the user.
				Preconditions.Require((order as OrderPrintCreatable)?.IsCopyableForUser, "is copyable");

				var newOrder = new OrderDesignDefault();
				// The new order is registered and opened for editing before any data is copied
				// into it. The cast below needs OrderDesignDefault to be an OrderPrintCreatable.
				AddOrderPost(newOrder);
				OrderPrintCreatable.CopyForUser(
					(OrderPrintCreatable)order,
					(OrderPrintCreatable)newOrder
				);
			}
			catch (Exception ex)
			{
				TraceExtensions.TraceErrorException(ex);
			}
		}

		protected void OpenOrder(OrderBase p)
		{
			try
			{
				// The order folder path is made absolute and given a trailing directory separator
				// before it is opened in Explorer.
				var path = string.Format("{0}{1}",
					Path.GetFullPath(_OrderPersistentSynchronizer.OrderFolderPath(p)),
					Path.DirectorySeparatorChar);

				prirotra.DotNet.Abbreviations.OpenInExplorer(path);

			}
			catch (Exception ex)
			{
				ErrorHandling.DealMessageError(ex);
			}
		}

	}
}
