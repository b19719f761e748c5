using System;
using System.Collections.Specialized;
using System.ComponentModel;
using Ralvirix.Environment.Mvvm;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using prirotra.DotNet;
using Ralvirix.EasyModel.Localization.Res;
using Ralvirix.EasyModel.Models;
using Ralvirix.Environment.Events;
using Ralvirix.EasyModel.Services;
using Ralvirix.Services;
using Ralvirix.Environment.Data;
using prirotra.Wpf;
using static prirotra.DotNet.Abbreviations;
using static prirotra.DotNet.ErrorHandling;
using static prirotra.DotNet.NotifyPropertyChangedExtensions;
using static Ralvirix.Environment.Data.ViewportResources;

namespace Ralvirix.EasyModel.Clients.ViewModels
{
  public class OrderEditProcessesViewModel
    : RegionViewModelBase
  {
    public OrderEditing OrderEditingInfo { get; }
    
    private DelegateCommand<object> _CmdStopProcess;
    private DelegateCommand _CmdEditRegionLoaded;
    private DelegateCommand _CmdStartPrintCreation;
    private DelegateCommand<double?> _CmdTabContainerSizeChanged;

    public DelegateCommand<object> CmdStopProcess => _CmdStopProcess ??
                                                     (_CmdStopProcess = new DelegateCommand<object>(
                                                       ExecCmdStopProcess));

    public DelegateCommand CmdEditRegionLoaded => _CmdEditRegionLoaded
                                                  ?? (_CmdEditRegionLoaded = new DelegateCommand(ExecCmdEditRegionLoaded));
    
    public DelegateCommand CmdStartPrintCreation => _CmdStartPrintCreation
                                                    ?? (_CmdStartPrintCreation = new DelegateCommand(StartPrintCreation));

    public DelegateCommand<double?> CmdTabContainerSizeChanged => _CmdTabContainerSizeChanged
                                                                  ?? (_CmdTabContainerSizeChanged = new DelegateCommand<double?>(OnContainerSizeChanged));

    private double _TabMaxWidth = 10;

    public double TabMaxWidth
    {
        get => _TabMaxWidth; 
        protected set => SetProperty(ref _TabMaxWidth, value);
    }

    protected IUserFocusService _UserFocusService;
    protected IRegionManager _RegionManager;
    
    private readonly IEventAggregator _EventAggregator;
    private readonly IPushyInteractionsService _PushyInteractionsService;

    public OrderEditProcessesViewModel(
      IUserFocusService userFocusService,
      IRegionManager regionManager,
      IEventAggregator eventAggregator,
      IPushyInteractionsService pushyInteractionsService)
    {
      _UserFocusService = userFocusService;
      _RegionManager = regionManager;
      _EventAggregator = eventAggregator;
      _PushyInteractionsService = pushyInteractionsService;
      _EventAggregator.GetEvent<Homesick>().Subscribe(OnHomesick);
      
      OrderEditingInfo = userFocusService.OrderEditingInfo;
      OrderEditingInfo.Subscribe(OnInfoChanged, true);
    }

    protected void OnHomesick()
    {
      try
      {
        Require(OrderEditingInfo.ActiveProcess, nameof(OrderEditingInfo.ActiveProcess));
        OrderEditingInfo.ActiveProcess!.Stage = 0;
      }
      catch (Exception ex)
      {
        ex.DealMessageInfo();
      }
    }

    private void OnProcessesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
    }

    public override void Destroy()
    {
      OrderEditingInfo.Unsubscribe(OnInfoChanged);
      base.Destroy();
    }
    
    private void OnInfoChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.Is(nameof(OrderEditing.ActiveProcess)))
      {
        var tNewProcess = OrderEditingInfo.ActiveProcess;
        if (_ObservedProcess != null)
        {
          _ObservedProcess.Unsubscribe(OnProcessPropChanged);
          _ObservedProcess = null;
        }
        if (tNewProcess != null)
        {
          _ObservedProcess = tNewProcess;
          _ObservedProcess.Subscribe(OnProcessPropChanged, true);
        }
        UpdateRegions();
      }
    }

    protected void UpdateRegions()
    {
      if (_ObservedProcess == null)
      {
        _RegionManager.RequestNavigate("EditRegion", "RalvirixLogoBigView");
        _RegionManager.RequestNavigate("SideNavigation", "OrderListView");
        _RegionManager.RequestNavigate("ToolsRegion", "EmptyView");
      }
      else
      {
        var tParams = new NavigationParameters
        {
          {"Order", _UserFocusService.OrderEditingInfo.ActiveOrder},
          {"EditProcess", _UserFocusService.OrderEditingInfo.ActiveProcess}
        };
        _RegionManager.RequestNavigate("SideNavigation", "OrderListView");
        _RegionManager.RequestNavigate("ToolsRegion", "EmptyView");
        var tActiveOrder = _ObservedProcess.Order;
        if (tActiveOrder is OrderConfigurable)
        {
          _RegionManager.RequestNavigate("EditRegion", "OrderConfiguratorView", tParams);
        }
        else if (tActiveOrder is OrderMinimum)
        {
          _RegionManager.RequestNavigate("EditRegion", "OrderMinimumEditorView", tParams);
        }
      }
    }

    protected OrderEditProcess _ObservedProcess;

    private void OnProcessPropChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.Is(nameof(OrderEditProcess.Stage)))
      {
        UpdateRegions();
      }
    }

    private void StartPrintCreation()
    {
      BlockingOperationIndication.Do();
      _EventAggregator.GetEvent<TryStartPrintCreationOnCurrent>().Publish();
    }

    protected virtual void ExecCmdStopProcess(object p)
    {
      if (p is OrderEditProcess tProcess)
      {
        _UserFocusService.StopOrderEditProcess(tProcess);
      }
    }

    public void OnContainerSizeChanged(double? pWidth)
    {
      if (!pWidth.HasValue) return;
      TabMaxWidth = pWidth.Value/5 - 60 - 5;
    }

    protected virtual void ExecCmdEditRegionLoaded()
    {
      UpdateRegions();
    }
  }
}
