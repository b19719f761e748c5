/*
 * Runs the order configurator screen: on navigation it takes the order and edit process from the
 * base class, hooks viewport camera events, edit-process changes and quadrant changes, and builds
 * a preview mesh for the scan being previewed. When the previewed scan has jaw bone type id 0, the
 * order type is designed here and the DentalCockpit licence is present, the viewport switches to
 * an orthographic top-down alignment mode. Setting IsMaxillaRotationSet to true writes the current
 * camera rotation into the edit jaw's local pose. A later camera rotation or auto-cam clears that
 * flag again. Two extra scan slots, 0 and 1, can also be filled or emptied.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using prirotra.DotNet;
using prirotra.HelixSharpDx;
using prirotra.HelixSharpDx.Wpf;
using prirotra.Mesh.Sharp;
using prirotra.MeshHelixSharpDx;
using HelixToolkit.SharpDX.Core;
using HelixToolkit.Wpf.SharpDX;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Ralvirix.EasyModel.Models;
using Ralvirix.EasyModel.Services;
using LicenseType = Ralvirix.EasyModel.Models.LicenseType;
using Scan = Ralvirix.EasyModel.Models.Scan;
using Ralvirix.Environment;
using Ralvirix.Environment.Data;
using Ralvirix.EasyModel.Localization;
using Ralvirix.Models.Data;
using Ralvirix.Models.Operations;
using SharpDX;
using Color = System.Windows.Media.Color;
using Matrix = SharpDX.Matrix;
using Point = System.Windows.Point;
using Vector3 = SharpDX.Vector3;
using Ralvirix.Services;
using Ralvirix.Models;
using Ralvirix.UiShared;

#endregion

namespace Ralvirix.EasyModel.Clients.ViewModels
{
	public class OrderConfiguratorViewModel : OrderSenderViewModelBase<OrderConfigurable>, IWantViewportAccesses
	{
		#region Interface Ralvirix.EasyModel.Models.IWantViewportAccesses

		public IViewportAccess[] ViewportAccesses { get; set; }

		#endregion

		public OrderConfiguratorViewModel(IFileInteractionService fileService, IEventAggregator eventAggregator,
			IRegionManager regionManager, IUserService userService,
			IUserUiService userUiService, SelfUpdateService selfUpdateService) : base(eventAggregator, userUiService,
			selfUpdateService)
		{
			_FileService = fileService;
			_RegionManager = regionManager;
			Preferences = userService.Preferences;
		}

		protected IFileInteractionService _FileService;
		private readonly IRegionManager _RegionManager;
		protected JawBone _Maxilla;

		private bool _IsPreviewAlignmentActive = false;

		public bool IsPreviewAlignmentActive
		{
			get { return _IsPreviewAlignmentActive; }
			protected set
			{
				// The change callback reconfigures viewport 0 each time the value actually flips.
				SetProperty(ref _IsPreviewAlignmentActive, value, IsPreviewAlignmentActiveChanged);
			}
		}

		#region Editor commands

		private DelegateCommand<int?> _CmdRemoveAdditionalFile;

		/// <summary>
		/// Both slot commands share one CanExecute, so each accepts only slot 0 or 1 and only while
		/// an order is loaded.
		/// </summary>
		public DelegateCommand<int?> CmdRemoveAdditionalFile =>
			_CmdRemoveAdditionalFile ?? (_CmdRemoveAdditionalFile =
				new DelegateCommand<int?>(ExecCmdRemoveAdditionalFile, CanExecCmdAdditionalFile));

		private DelegateCommand<int?> _CmdAddAdditionalFile;

		public DelegateCommand<int?> CmdAddAdditionalFile => _CmdAddAdditionalFile ??
			(_CmdAddAdditionalFile =
				new DelegateCommand<int?>(ExecCmdAddAdditionalFile, CanExecCmdAdditionalFile));

		private DelegateCommand<double?> _CmdContentSizeChanged;

		public DelegateCommand<double?> CmdContentSizeChanged
			=> _CmdContentSizeChanged ?? (_CmdContentSizeChanged
				= new DelegateCommand<double?>(pWidth => IsPortrait = pWidth < 1200));

		#endregion

		private bool _IsPortrait = false;

		private bool _IsOneClickEnabled;

		public bool IsOneClickEnabled
		{
			get { return _IsOneClickEnabled; }
			protected set
			{
				SetProperty(ref _IsOneClickEnabled, value);
			}
		}

		// Orthodontist shapes only for orders not designed here.
		public IEnumerable<ModelShape> ModelShapes => ConfiguredOrder?.Type?.IsDesignedHere == false
			? Catalogue.ModelShapes : Catalogue.ModelShapes.Where(t => !t.IsOrthodontist);

		private Preferences _Preferences;

		public Preferences Preferences
		{
			get { return _Preferences; }
			protected set
			{
				SetProperty(ref _Preferences, value);
			}
		}

		private bool _IsForDesign;

		/// <summary>
		/// This is true when the order type is null or not designed, because the test is `!= true`
		/// rather than `== false`.
		/// </summary>
		public bool NeedsDesignInfo
		{
			get { return _IsForDesign; }
			protected set { SetProperty(ref _IsForDesign, value); }
		}

		private bool _AboutToDesignHere;

		public bool AboutToDesignHere
		{
			get { return _AboutToDesignHere; }
			protected set
			{
				SetProperty(ref _AboutToDesignHere, value);
			}
		}

		public bool IsPortrait
		{
			get { return _IsPortrait; }
			protected set { SetProperty(ref _IsPortrait, value); }
		}

		private bool _IsPreviewLoading;

		public bool IsPreviewLoading
		{
			get { return _IsPreviewLoading; }
			protected set { SetProperty(ref _IsPreviewLoading, value); }
		}

		private MeshGeometry3D _PreviewedMesh;

		public MeshGeometry3D PreviewedMesh
		{
			get { return _PreviewedMesh; }
			protected set { SetProperty(ref _PreviewedMesh, value); }
		}

		private bool[] _DentalQuadrantEnabled;

		public bool[] DentalQuadrantEnabled
		{
			get { return _DentalQuadrantEnabled; }
			protected set { SetProperty(ref _DentalQuadrantEnabled, value); }
		}

		/// <summary>
		/// Adds a pose placed at the camera target to the jaw's local pose and negates the X of the
		/// result. ApplyAlignment stores this value as the X of ridge point 1, and RestoreAlignment
		/// shifts the camera by the gap between that stored X and the current value.
		/// </summary>
		protected float AlignmentRidgeCenter =>
			-(ConfiguredOrder.EditJaw.PoseLocal + new SharpDxPose(ViewportAccesses[0].TheViewport.Camera.CameraInternal.Target,
				Quaternion.Identity)).Position.X;

		/// <summary>
		/// Runs when IsMaxillaRotationSet becomes true. It combines the maxilla base rotation with
		/// the camera's look-down rotation and recentres the rotated mesh in X and Z. It then moves
		/// ridge point 1 to the new centre. If any step throws, the flag is cleared, so the order
		/// never keeps a rotation that was not applied.
		/// </summary>
		protected void ApplyAlignment()
		{
			try
			{
				var lMesh = PreviewedMesh;
				Preconditions.Require(lMesh, "preview mesh");

				// Apply rotation to jaw
				var lCamera = ViewportAccesses[0].TheViewport.Camera;
				var lRotation = _Maxilla.BasePose.Rotation * lCamera.ObjectRotationLookDown();

				// Ensure jaw is central to the camera view and touching the ground plane
				var lBounds = lMesh.BoundingBoxAfterRotation(lRotation);
				// Negating the centre of the rotated bounds moves the mesh so its box is centred
				// on the origin. For example, a centre of (3, 1, -2) gives a translation of (-3,
				// -1, 2).
				Vector3 lTranslation = -lBounds.Center;
				// Only X and Z take the recentring; Y keeps the pose's existing height.
				ConfiguredOrder.EditJaw.PoseLocal = new SharpDxPose(new Vector3(lTranslation.X, ConfiguredOrder.EditJaw.PoseLocal.Position.Y, lTranslation.Z), lRotation);

				// Ensure preview of jaw alignplane is in center of ridgeline
				Point lSelectionPoint = _Maxilla.Ridge.GetPoint(1);
				// This must come after PoseLocal is set, because AlignmentRidgeCenter reads the
				// new pose.
				lSelectionPoint.X = AlignmentRidgeCenter;
				_Maxilla.Ridge.SetPoint(1, lSelectionPoint);
			}
			catch (Exception lEx)
			{
				lEx.TraceErrorException();
				// Clearing the flag raises OnOrderPropertyChanged with false, which does not call
				// ApplyAlignment, so this cannot loop.
				ConfiguredOrder.IsMaxillaRotationSet = false;
			}
		}

		/// <summary>
		/// Rebuilds a stored alignment. It sets the look-down view from the combined maxilla and
		/// edit jaw pose, then slides the camera along X so the stored ridge point lines up with
		/// the current ridge centre. Clearing the pending flag makes the next auto-cam count as a
		/// user change.
		/// </summary>
		protected void RestoreAlignment()
		{
			ViewportAccesses[0].TheViewport.SetViewLookDownByCompensationPose(
				_Maxilla.BasePose + ConfiguredOrder.EditJaw.PoseLocal);
			var lCamera = ViewportAccesses[0].TheViewport.Camera;
			var lRidgePoint = _Maxilla.Ridge.GetPoint(1);
			lCamera.MoveCameraPosition(new System.Windows.Media.Media3D.Vector3D(
				lRidgePoint.X - AlignmentRidgeCenter,
				0.0,
				0.0));
			_NeedsAlignmentRestore = false;
		}

		private void IsPreviewAlignmentActiveChanged(bool from, bool to)
		{
			// Alignment mode hides the known axes, uses orthographic projection and resets zoom
			// and camera. Leaving the mode switches these back.
			ViewportAccesses[0].AxesKnown = !to;
			ViewportAccesses[0].OrthographicProjection = to;
			ViewportAccesses[0].AutoOperationZoomFactor = 1f;
			ViewportAccesses[0].ResetCamera();
		}

		private void AutoCamPerformed()
		{
			// The first auto-cam after the mode turns on with a saved rotation restores that
			// rotation. Any other auto-cam during alignment invalidates it.
			if (_NeedsAlignmentRestore)
			{
				RestoreAlignment();
			}
			else if (IsPreviewAlignmentActive)
			{
				ConfiguredOrder.IsMaxillaRotationSet = false;
			}
		}

		private void CamRotationChanged()
		{
			if (IsPreviewAlignmentActive)
			{
				ConfiguredOrder.IsMaxillaRotationSet = false;
			}
		}

		private void ExecCmdAddAdditionalFile(int? pSlot)
		{
			// The file filter depends on whether the chosen order type is designed here. If the
			// dialog returns null, the slot is left unchanged.
			var lScan = _FileService.SelectFileSynchronous<Scan>(ServiceInfo.SupportedFileFormatsFilter(
				ConfiguredOrder?.Type?.IsDesignedHere == true));
			if (lScan == null)
			{
				return;
			}

			// The old scan in the slot is removed first, so a slot never holds two files. The slot
			// index also picks the scan type from Catalogue.ScanTypes.
			TryRemoveAdditionalFile(pSlot.Value);
			lScan.Type = Catalogue.ScanTypes[pSlot.Value];
			lScan.Overrides = true;
			ConfiguredOrder.Files.Add(lScan);
		}

		private void ExecCmdRemoveAdditionalFile(int? pSlot)
		{
			TryRemoveAdditionalFile(pSlot.Value);
		}

		protected void TryRemoveAdditionalFile(int pSlot)
		{
			// A null entry at the slot index means the slot is empty, and then nothing is removed.
			var lScan = ConfiguredOrder.AdditionalFilesAsList[pSlot];
			if (lScan != null)
			{
				ConfiguredOrder.Files.Remove(lScan);
			}
		}

		private bool CanExecCmdAdditionalFile(int? pSlot)
		{
			if (pSlot == null)
			{
				return false;
			}

			if (pSlot < 0 || pSlot > 1)
			{
				return false;
			}

			if (ConfiguredOrder == null)
			{
				return false;
			}

			return true;
		}

		#region Navigation

		protected override void PrepareNavigatingTo(NavigationContext navigationContext)
		{
			base.PrepareNavigatingTo(navigationContext);
			// Viewport 0 is used without checks from here on, so its presence is enforced before
			// navigation finishes.
			Preconditions.Require(ViewportAccesses?.Length > 0, "viewport access");
		}

		protected override void OnNavigatedToSafe(NavigationContext navigationContext)
		{
			base.OnNavigatedToSafe(navigationContext);
			navigationContext.Parameters.Add("Options", ConfiguredOrder.SupportedScanTypes);
			_RegionManager.RequestNavigate("FilesConfiguratorRegion", "FilesView", navigationContext.Parameters);
			_Maxilla = ConfiguredOrder.EditJaw.Bones[0];

			// event registration; base class cares about registration to sub model events
			ViewportAccesses[0].CameraRotationPerformed += CamRotationChanged;
			ViewportAccesses[0].AutoCamPerformed += AutoCamPerformed;

			// The current previewed file is shown once here. Later changes arrive through
			// OnEditProcessPropertyChanged.
			UpdatePreview(EditProcess.PreviewedFile);
			EditProcess.PropertyChanged += OnEditProcessPropertyChanged;

			foreach (var lQuadrant in ConfiguredOrder.EditJaw.Quadrants)
			{
				lQuadrant.PropertyChanged += OnQuadrantPropertyChanged;
			}

			new PropertyChangedEventHandler(OnQuadrantPropertyChanged).Init(null);
		}

		protected override void OnNavigatedFromSafe(NavigationContext navigationContext)
		{
			// Handlers are removed before the base call, which unsubscribes from the order itself.
			ViewportAccesses[0].AutoCamPerformed -= AutoCamPerformed;
			ViewportAccesses[0].CameraRotationPerformed -= CamRotationChanged;

			foreach (var lQuadrant in ConfiguredOrder.EditJaw.Quadrants)
			{
				lQuadrant.PropertyChanged -= OnQuadrantPropertyChanged;
			}

			EditProcess.PropertyChanged -= OnEditProcessPropertyChanged;
			base.OnNavigatedFromSafe(navigationContext);
		}

		private void OnEditProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(EditProcess.PreviewedFile))
			{
				UpdatePreview(EditProcess.PreviewedFile);
				UpdateIsPreviewAlignmentActive();
			}
		}

		protected override void OnConfiguredOrderChanged()
		{
			base.OnConfiguredOrderChanged();
			// CanExecCmdAdditionalFile depends on ConfiguredOrder, so both commands must re-query
			// it.
			CmdAddAdditionalFile.RaiseCanExecuteChanged();
			CmdRemoveAdditionalFile.RaiseCanExecuteChanged();
			if (ConfiguredOrder == null) return;
			if (ConfiguredOrder.Type == null)
			{
				// The type is auto-selected only when exactly one type is available. For example,
				// with three types of which one is available it is chosen; with two available the
				// type stays null.
				var lTypesAvailable = ConfiguredOrder.AvailableTypes.Where(t => t.IsAvailable).ToArray();
				if (lTypesAvailable.Length == 1)
				{
					ConfiguredOrder.Type = lTypesAvailable[0];
				}
			}
		}

		private void OnQuadrantPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The order is bone 0 quadrants 0 and 1, then bone 1 quadrants 0 and 1. A new array is
			// built each time, so the property always reports a change.
			DentalQuadrantEnabled = new[]
			{
				ConfiguredOrder.EditJaw.Bones[0].Quadrants[0].IsEnabled,
				ConfiguredOrder.EditJaw.Bones[0].Quadrants[1].IsEnabled,
				ConfiguredOrder.EditJaw.Bones[1].Quadrants[0].IsEnabled,
				ConfiguredOrder.EditJaw.Bones[1].Quadrants[1].IsEnabled
			};
		}

		protected override void OnOrderPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnOrderPropertyChanged(sender, e);

			if (e.Is(nameof(ConfiguredOrder.Type)))
			{
				NeedsDesignInfo = ConfiguredOrder.Type?.IsDesigned != true;
				AboutToDesignHere = ConfiguredOrder.Type?.IsDesignedHere ?? false;
				// One-click needs both an in-house design and the DentalCockpit licence.
				IsOneClickEnabled = AboutToDesignHere && WupiCached.CheckLicense(LicenseType.DentalCockpit);
				UpdateIsPreviewAlignmentActive();
				RaisePropertyChanged(nameof(ModelShapes));
			}

			if (e.PropertyName == nameof(ConfiguredOrder.IsMaxillaRotationSet))
			{
				// Only setting the flag triggers alignment; clearing it leaves the pose as it is.
				if (ConfiguredOrder.IsMaxillaRotationSet)
				{
					ApplyAlignment();
				}
			}
		}

		#endregion

		/// <summary>
		/// UpdateIsPreviewAlignmentActive sets this flag, and AutoCamPerformed consumes it through
		/// RestoreAlignment.
		/// </summary>
		protected bool _NeedsAlignmentRestore = false;
		protected CancellationTokenSource _PreviewCancellation = new CancellationTokenSource();

		protected async void UpdatePreview(FileMeta pTo)
		{
			// Both imports below receive this token after CancelReuse has run on it for the new
			// request.
			prirotra.DotNet.Abbreviations.CancelReuse(ref _PreviewCancellation);
			// Any file that is not a scan, including null, leaves an empty preview with loading
			// turned off.
			PreviewedMesh = null;

			if (!(pTo is Scan lScan))
			{
				IsPreviewLoading = false;
				return;
			}

			try
			{
				IsPreviewLoading = true;
				var (lMesh, lHasColoredPoints) =
					await PolyhedronExchange.ImportAsync(lScan, _PreviewCancellation.Token);
				try
				{
					// If the phong break fails, the error is reported and the mesh is still shown.
					lMesh.ApplyPhongBreak(0.8f);
				}
				catch (Exception lEx)
				{
					lEx.DealMessageError();
				}

				var lColor = ViewportResources.Color_Clay.ToColor4();
				PreviewedMesh = lMesh.ToHelixSharpDx();
				// Every vertex is painted clay first. When the scan has coloured points, the
				// colour cloud is painted over that, with clay as the fallback colour.
				PreviewedMesh.Paint(lColor);
				if (lHasColoredPoints)
				{
					try
					{
						var lColorCloud
							= await PolyhedronExchange.ImportColoredPointsAsync(lScan, _PreviewCancellation.Token);
						lColorCloud.UpdateOctree(true);
						PreviewedMesh.Paint(lColorCloud, lColor, null, 0.01f);
					}
					catch (Exception lEx)
					{
						lEx.DealMessageError();
					}
				}

				IsPreviewLoading = false;
			}
			catch (Exception lEx)
			{
				// A cancelled import leaves the indicator to the newer request that cancelled it.
				if (!(lEx is OperationCanceledException))
					IsPreviewLoading = false;
				lEx.DealMessageError();
			}
		}

		protected void UpdateIsPreviewAlignmentActive()
		{
			// All three conditions must hold: the licence, a previewed scan whose type has jaw
			// bone type id 0, and an order type designed here.
			IsPreviewAlignmentActive = WupiCached.CheckLicense(LicenseType.DentalCockpit) &&
				(EditProcess.PreviewedFile as Scan)?.Type?.JawBoneTypeId == 0 &&
				ConfiguredOrder.Type?.IsDesignedHere == true;
			// A restore is pending only when the mode is active and a rotation was already saved.
			_NeedsAlignmentRestore = IsPreviewAlignmentActive && ConfiguredOrder.IsMaxillaRotationSet;
		}

		public override void Destroy()
		{
			_PreviewCancellation.Dispose();
			base.Destroy();
		}
	}
}
