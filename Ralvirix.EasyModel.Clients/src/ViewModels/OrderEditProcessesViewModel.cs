/*
 * Keeps the main window's regions in step with the order being edited. The constructor takes the
 * shared OrderEditing from the user focus service and subscribes to it. When its ActiveProcess
 * changes, OnInfoChanged moves a property subscription onto the new process. Any change of the
 * active process, or of that process's Stage, calls UpdateRegions, which picks the views for
 * EditRegion, SideNavigation and ToolsRegion. Commands pass stop and print-creation requests to
 * the focus service and the event aggregator, and a Homesick event returns the active process to
 * the overview stage.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using prirotra.DotNet;
using prirotra.Wpf;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Ralvirix.Environment.Events;
using Ralvirix.Environment.Mvvm;
using Ralvirix.EasyModel.Models;
using Ralvirix.EasyModel.Services;
using Ralvirix.Environment.Services;
using Ralvirix.Models;
using Ralvirix.Services;

namespace Ralvirix.EasyModel.Clients.ViewModels
{
	public class OrderEditProcessesViewModel
		:
		RegionViewModelBase
	{
		#region Read-only fields
		public OrderEditing OrderEditingInfo { get; }
		#endregion
		#region Commands
		private DelegateCommand<object> m_CmdStopProcess;
		public DelegateCommand<object> CmdStopProcess { get => m_CmdStopProcess ?? (m_CmdStopProcess = new DelegateCommand<object>(ExecCmdStopProcess)); }
		#endregion

		private DelegateCommand<string> m_CmdStartPrintCreation;
		public DelegateCommand<string> CmdStartPrintCreation { get => m_CmdStartPrintCreation ?? (m_CmdStartPrintCreation = new DelegateCommand<string>(StartPrintCreation)); }

		private DelegateCommand m_CmdEditRegionLoaded;
		public DelegateCommand CmdEditRegionLoaded { get => m_CmdEditRegionLoaded ?? (m_CmdEditRegionLoaded = new DelegateCommand(ExecCmdEditRegionLoaded)); }

		private DelegateCommand<double?> m_CmdTabContainerSizeChanged;
		public DelegateCommand<double?> CmdTabContainerSizeChanged { get => m_CmdTabContainerSizeChanged ?? (m_CmdTabContainerSizeChanged = new DelegateCommand<double?>(OnContainerSizeChanged)); }

		public double TabMaxWidth
		{
			get { return _TabMaxWidth; }
			protected set { SetProperty(ref _TabMaxWidth, value); }
		}
		private double _TabMaxWidth = 10;
		#region Constructors

		public OrderEditProcessesViewModel
		(
						IUserFocusService userFocusService,
						IRegionManager regionManager,
						IEventAggregator eventAggregator,
						IPushyInteractionsService pushyInteractionsService
		)
		{
			_UserFocusService = userFocusService;
			_RegionManager = regionManager;
			_EventAggregator = eventAggregator;
			_PushyInteractionsService = pushyInteractionsService;
			eventAggregator.GetEvent<Homesick>().Subscribe(OnHomesick);
			OrderEditingInfo = userFocusService.OrderEditingInfo;
			// Destroy removes this subscription, so the view model keeps receiving ActiveProcess
			// changes until it is destroyed.
			OrderEditingInfo.Subscribe(OnInfoChanged, true);
		}
		# region EventHandlers

		protected void OnHomesick()
		{
			try
			{
				// With no active process, Require throws and the exception goes to
				// DealMessageInfo, so no stage changes.
				ErrorHandling.Require(OrderEditingInfo.ActiveProcess, nameof(OrderEditingInfo.ActiveProcess));
				OrderEditingInfo.ActiveProcess.Stage = OrderEditProcess.STAGE_OVERVIEW;
			}
			catch (Exception ex) { ErrorHandling.DealMessageInfo(ex); }
		}
		private void OnProcessesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
		}

		public override void Destroy()
		{
			OrderEditingInfo.Unsubscribe(OnInfoChanged);
			if (_ObservedProcess != null)
			{
				_ObservedProcess.Unsubscribe(OnProcessPropChanged);
				_ObservedProcess = null;
			}
			base.Destroy();
		}
		#endregion

		private void StartPrintCreation(string parameter)
		{
			// Raises the blocking indication before the event is published, and passes the command
			// parameter on unchanged.
			BlockingOperationIndication.Do();
			_EventAggregator.GetEvent<TryStartPrintCreationOnCurrent>().Publish(parameter);
		}


		public void OnContainerSizeChanged(double? pWidth)
		{
			// A missing width keeps the previous value, which starts at 10.
			if (!pWidth.HasValue)
				return;

			// Splits the container width by five and subtracts 65. For example, 1000 gives 1000 /
			// 5 - 60 - 5 = 135.
			TabMaxWidth = (pWidth.Value / 5) - 60 - 5;
		}


		#endregion


		#region Commands#region Event Handlers


		void OnInfoChanged(object sender, PropertyChangedEventArgs e)
		{

			if (e.Is(nameof(OrderEditingInfo.ActiveProcess)))
			{
				var newObserved = OrderEditingInfo.ActiveProcess;
				// The old process is unsubscribed first, so its later Stage changes no longer
				// redraw the regions. A null ActiveProcess leaves nothing observed, which
				// UpdateRegions shows as the start look.
				if (_ObservedProcess != null)
				{
					_ObservedProcess.Unsubscribe(OnProcessPropChanged);
					_ObservedProcess = null;
				}

				if (newObserved != null)
				{
					_ObservedProcess = newObserved;
					_ObservedProcess.Subscribe(OnProcessPropChanged, true);
				}

				UpdateRegions();
			}
		}


		#endregion

		#region Commands

		protected virtual void ExecCmdStopProcess(object p)
		{
			// Parameters that are not an OrderEditProcess, null included, are ignored.
			if (!(p is OrderEditProcess process))
				return;

			_UserFocusService.StopOrderEditProcess(process);
		}


		#endregion
		protected virtual void ExecCmdEditRegionLoaded()
		{
			// Runs when the edit region has loaded, so a process that was already active before
			// the view existed still gets its views.
			UpdateRegions();
		}

		#region Fields

		protected IUserFocusService _UserFocusService;
		protected IRegionManager _RegionManager;


		private readonly IEventAggregator _EventAggregator;

		private readonly IPushyInteractionsService _PushyInteractionsService;

		protected OrderEditProcess _ObservedProcess;


		#endregion
		/// <summary>
		/// Navigation parameters come from the focus service's ActiveOrder and ActiveProcess, while
		/// the editor view is chosen from the observed process's Order. OrderConfigurable is tested
		/// before OrderMinimum, and an order of neither type leaves EditRegion on its previous
		/// view.
		/// </summary>
		protected void UpdateRegions()
		{
			if (_ObservedProcess is null)
			{
				//define the start look
				_RegionManager.RequestNavigate("EditRegion", "RalvirixLogoBigView");
				_RegionManager.RequestNavigate("SideNavigation", "OrderListView");
				_RegionManager.RequestNavigate("ToolsRegion", "EmptyView");
			}
			else
			{
				var parameters = new NavigationParameters();
				parameters.Add("Order", _UserFocusService.OrderEditingInfo.ActiveOrder);
				parameters.Add("EditProcess", _UserFocusService.OrderEditingInfo.ActiveProcess);

				_RegionManager.RequestNavigate("SideNavigation", "OrderListView");
				_RegionManager.RequestNavigate("ToolsRegion", "EmptyView");


				var o = _ObservedProcess.Order;
				if (o is OrderConfigurable)
					_RegionManager.RequestNavigate("EditRegion", "OrderConfiguratorView", parameters);
				else if (o is OrderMinimum)
					_RegionManager.RequestNavigate("EditRegion", "OrderMinimumEditorView", parameters);
			}
		}

		private void OnProcessPropChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only Stage changes redraw the regions; other property changes of the process are
			// ignored.
			if (e.Is(nameof(OrderEditProcess.Stage)))
			{
				UpdateRegions();
			}
		}
	}
}
