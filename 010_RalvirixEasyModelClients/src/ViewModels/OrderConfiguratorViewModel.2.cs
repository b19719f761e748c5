using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Regions;
using Ralvirix.EasyModel.Localization.Res;
using Ralvirix.EasyModel.Models;
using Ralvirix.EasyModel.Services;
using Ralvirix.EasyModel.Clients.Shared;
using prirotra.DotNet;
using prirotra.HelixSharpDx;
using prirotra.MeshHelixSharpDx;
using HelixToolkit.SharpDX.Core;
using HelixToolkit.Wpf.SharpDX;
using SharpDX;
using Ralvirix.Environment.Data;
using Ralvirix.Models;
using Ralvirix.Models.Data;
using Ralvirix.Models.Operations;
using Ralvirix.UiShared;
using static prirotra.DotNet.Abbreviations;
using static prirotra.DotNet.ErrorHandling;
using static prirotra.DotNet.NotifyPropertyChangedExtensions;
using static Ralvirix.Models.Data.MessageBoards;

namespace Ralvirix.EasyModel.Clients.ViewModels
{
    public class OrderConfiguratorViewModel
        : OrderSenderViewModelBase<OrderConfigurable>
    {
        public IEnumerable<ModelShape> ModelShapes
        {
            get
            {
                if (ConfiguredOrder?.Type?.IsDesignedHere == false)
                    return Catalogue.ModelShapes;
                else
                    return Catalogue.ModelShapes.Where(t => !t.IsOrthodontist);
            }
        }
        
        private Preferences _Preferences;
        public Preferences Preferences
        {
            get => _Preferences;
            protected set => SetProperty(ref _Preferences, value);
        }

        private bool _IsForDesign;
        public bool NeedsDesignInfo
        {
            get => _IsForDesign; protected set => SetProperty(ref _IsForDesign, value);
        }
        private bool _aboutToDesignHere;
        public bool AboutToDesignHere
        {
            get => _aboutToDesignHere; protected set => SetProperty(ref _aboutToDesignHere, value);
        }

        private bool _IsPortrait = false;

        private DelegateCommand<int?> _CmdAddAdditionalFile;
        private DelegateCommand<int?> _CmdRemoveAdditionalFile;
        private DelegateCommand<double?> _CmdContentSizeChanged;

        public DelegateCommand<int?> CmdAddAdditionalFile => _CmdAddAdditionalFile
            ?? (_CmdAddAdditionalFile = new DelegateCommand<int?>(ExecCmdAddAdditionalFile,
                CanExecCmdAdditionalFile));

        public DelegateCommand<int?> CmdRemoveAdditionalFile => _CmdRemoveAdditionalFile
            ?? (_CmdRemoveAdditionalFile = new DelegateCommand<int?>(ExecCmdRemoveAdditionalFile,
                CanExecCmdAdditionalFile));

        public DelegateCommand<double?> CmdContentSizeChanged => _CmdContentSizeChanged
            ?? (_CmdContentSizeChanged = new DelegateCommand<double?>(pWidth => IsPortrait = pWidth < 1200));

        public bool IsPortrait
        {
            get => _IsPortrait;
            protected set => SetProperty(ref _IsPortrait, value);
        }

        public bool IsPreviewLoading
        {
            get => _IsPreviewLoading;
            protected set => SetProperty(ref _IsPreviewLoading, value);
        }
        
        public MeshGeometry3D PreviewedMesh
        {
            get => _PreviewedMesh;
            protected set => SetProperty(ref _PreviewedMesh, value);
        }

        public bool[] DentalQuadrantEnabled
        {
            get => _DentalQuadrantEnabled;
            protected set => SetProperty(ref _DentalQuadrantEnabled, value);
        }
        
        private bool _IsPreviewLoading;
        private MeshGeometry3D _PreviewedMesh;
        private bool[] _DentalQuadrantEnabled;
        protected CancellationTokenSource _PreviewCancellation = new CancellationTokenSource();

        protected IFileInteractionService _FileService;
        private readonly IRegionManager _RegionManager;

        public OrderConfiguratorViewModel(
            IFileInteractionService fileService,
            IEventAggregator eventAggregator,
            IRegionManager regionManager,
            IUserService userService,
            IUserUiService userUiService)
            : base(eventAggregator, userUiService)
        {
            _FileService = fileService;
            _RegionManager = regionManager;
            Preferences = userService.Preferences;
        }

        private void ExecCmdAddAdditionalFile(int? pSlot)
        {
            var tFile = _FileService.SelectFileSynchronous<Scan>(ServiceInfo
                .SupportedFileFormatsFilter(ConfiguredOrder?.Type?.IsDesignedHere == true));
            if (tFile != null)
            {
                TryRemoveAdditionalFile(pSlot!.Value);
                tFile.Type = Catalogue.ScanTypes[pSlot!.Value];
                tFile.Overrides = true;
                ConfiguredOrder.Files.Add(tFile);
            }
        }
        private void ExecCmdRemoveAdditionalFile(int? pSlot)
        {
            TryRemoveAdditionalFile(pSlot!.Value);
        }

        protected void TryRemoveAdditionalFile (int pSlot)
        {
            var tToRemove = ConfiguredOrder.AdditionalFilesAsList[pSlot];
            if (tToRemove != null)
            {
                ConfiguredOrder.Files.Remove(tToRemove);
            }
        }
        
        private bool CanExecCmdAdditionalFile(int? pSlot)
        {
            if (!pSlot.HasValue)
                return false;
            if (pSlot.Value < 0 || pSlot.Value > 1)
                return false;
            if (ConfiguredOrder == null)
                return false;
            return true;
        }

        protected override void OnNavigatedToSafe(NavigationContext navigationContext)
        {
            base.OnNavigatedToSafe(navigationContext);
            navigationContext.Parameters.Add("Options", ConfiguredOrder.SupportedScanTypes);
            _RegionManager.RequestNavigate("FilesConfiguratorRegion", "FilesView", navigationContext.Parameters);
            UpdatePreview(EditProcess.PreviewedFile);
            EditProcess.PropertyChanged += OnEditProcessPropertyChanged;

            foreach (var tQuadrant in ConfiguredOrder.EditJaw.Quadrants)
            {
                tQuadrant.PropertyChanged += OnQuadrantPropertyChanged;
            }
            ChangedExtensions.Init(OnQuadrantPropertyChanged, null);
        }

        protected override void OnNavigatedFromSafe(NavigationContext navigationContext)
        {
            foreach (var tQuadrant in ConfiguredOrder.EditJaw.Quadrants)
            {
                tQuadrant.PropertyChanged -= OnQuadrantPropertyChanged;
            }
            EditProcess.PropertyChanged -= OnEditProcessPropertyChanged;
            base.OnNavigatedFromSafe(navigationContext);
        }

        private void OnEditProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(OrderEditProcess.PreviewedFile))
            {
                UpdatePreview(EditProcess.PreviewedFile);
            }
        }

        protected override void OnConfiguredOrderChanged()
        {
            base.OnConfiguredOrderChanged();
            CmdAddAdditionalFile.RaiseCanExecuteChanged();
            CmdRemoveAdditionalFile.RaiseCanExecuteChanged();
            if (ConfiguredOrder == null) return;
            if (ConfiguredOrder.Type == null)
            {
                var tTypes = Catalogue.OrderTypes.Where(t => t.IsAvailable).ToArray();
                if (tTypes.Length == 1)
                {
                    ConfiguredOrder.Type = tTypes[0];
                }
            }
        }

        private void OnQuadrantPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DentalQuadrantEnabled = new[]
            {
                ConfiguredOrder.EditJaw.Bones[0].Quadrants[0].IsEnabled,
                ConfiguredOrder.EditJaw.Bones[0].Quadrants[1].IsEnabled,
                ConfiguredOrder.EditJaw.Bones[1].Quadrants[0].IsEnabled,
                ConfiguredOrder.EditJaw.Bones[1].Quadrants[1].IsEnabled,
            };
        }

        protected override void OnOrderPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnOrderPropertyChanged(sender, e);
            
            if (e.Is(nameof(ConfiguredOrder.Type)))
            {
                NeedsDesignInfo = ConfiguredOrder.Type?.IsDesigned != true;
                AboutToDesignHere = ConfiguredOrder.Type?.IsDesignedHere ?? false;
                RaisePropertyChanged(nameof(ModelShapes));
            }
        }

        protected async void UpdatePreview(FileMeta pTo)
        {
            CancelReuse(ref _PreviewCancellation);
            PreviewedMesh = null;
            if (!(pTo is Scan tScan))
            {
                IsPreviewLoading = false;
                return;
            }

            try
            {
                IsPreviewLoading = true;
                var tMesh = await PolyhedronExchange.ImportAsync(tScan, _PreviewCancellation.Token);
                try
                {
                    tMesh.Item1.ApplyPhongBreak(0.8f);
                }
                catch (Exception ex)
                {
                    DealMessageError(ex);
                }
                var clayColor = ViewportResources.Color_Clay.ToColor4();

                PreviewedMesh = tMesh.Item1.ToHelixSharpDx();
                PreviewedMesh.Paint(clayColor);

                if (tMesh.Item2)
                {
                    try
                    {
                        var colors = await PolyhedronExchange.ImportColoredPointsAsync(tScan, _PreviewCancellation.Token);
                        colors.UpdateOctree(true);
                        
                        PreviewedMesh.Paint(colors, clayColor, null, 0.01f);
                    }
                    catch (Exception ex)
                    {
                        DealMessageError(ex);
                    }
                }

                IsPreviewLoading = false;
            }
            catch (Exception x)
            {
                DealMessageError(x);
            }
        }

        public override void Destroy()
        {
            _PreviewCancellation.Dispose();
            base.Destroy();
        }
    }
}
