/*
 * Manages a Helix SharpDX viewport: the camera, default mesh and material, a translucent sphere
 * pointer, the background texture and the scene group. Mouse input becomes Pointer3DEvent
 * publications on the event aggregator. Camera auto-fits and mouse-move hit tests are not run at
 * once; they are queued in fields and a render is requested. OnViewportRendered then consumes
 * them, so several requests between two frames cost one fit and one hit test. A tick registered in
 * OnLoaded raises Rendered after renders and keeps ModelUpDirection aligned with the camera. The
 * pointer handlers, Tick and AxesKnown dereference TheHelixViewport, so it must be assigned before
 * they run.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using prirotra.DotNet;
using prirotra.HelixSharpDx;
using prirotra.Wpf;
using HelixToolkit.SharpDX.Core;
using HelixToolkit.SharpDX.Core.Model;
using HelixToolkit.SharpDX.Core.Model.Scene;
using HelixToolkit.Wpf.SharpDX;
using HelixToolkit.Wpf.SharpDX.Elements2D;
using HelixToolkit.Wpf.SharpDX.Model;
using HelixToolkit.Wpf.SharpDX.Model.Scene2D;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Ralvirix.Environment;
using Ralvirix.Environment.Events;
using Ralvirix.Environment.Mvvm;
using Ralvirix.Environment.Services;
using Camera = HelixToolkit.Wpf.SharpDX.Camera;
using DiffuseMaterial = HelixToolkit.Wpf.SharpDX.DiffuseMaterial;
using HitTestResult = HelixToolkit.SharpDX.Core.HitTestResult;
using Material = HelixToolkit.Wpf.SharpDX.Material;
using MeshGeometry3D = HelixToolkit.SharpDX.Core.MeshGeometry3D;
using OrthographicCamera = HelixToolkit.Wpf.SharpDX.OrthographicCamera;
using PerspectiveCamera = HelixToolkit.Wpf.SharpDX.PerspectiveCamera;

// ReSharper disable ObjectCreationAsStatement

namespace Ralvirix.UiShared.ViewModels
{
    /// <summary>
    /// TheViewport gives IViewportAccess users the same viewport as TheHelixViewport.
    /// </summary>
    public class ViewportViewModel : ViewModelBase, IViewportAccess
    {
        public EffectsManager TheEffectsManager { get; }

        /// <summary>
        /// Replaced with a new instance whenever OrthographicProjection changes.
        /// </summary>
        private Camera _TheCamera = new PerspectiveCamera();
        public Camera TheCamera
        {
            get => _TheCamera;
            protected set => SetProperty(ref _TheCamera, value);
        }

        private MeshGeometry3D _MeshDefault;
        public MeshGeometry3D MeshDefault
        {
            get => _MeshDefault;
            set => SetProperty(ref _MeshDefault, value);
        }

        private Material _MaterialDefault;
        public Material MaterialDefault
        {
            get => _MaterialDefault;
            protected set => SetProperty(ref _MaterialDefault, value);
        }

        /// <summary>
        /// Created here so the constructor can set its DiffuseColor directly.
        /// </summary>
        private DiffuseMaterial _PointerMaterial = new DiffuseMaterial();
        public DiffuseMaterial PointerMaterial
        {
            get => _PointerMaterial;
            protected set => SetProperty(ref _PointerMaterial, value);
        }

        private Visibility _PointerVisibility = Visibility.Hidden;
        public Visibility PointerVisibility
        {
            get => _PointerVisibility;
            protected set => SetProperty(ref _PointerVisibility, value);
        }

        /// <summary>
        /// When false, OperateCameraAuto returns at once, so resets, shortcuts and scene changes
        /// leave the camera alone.
        /// </summary>
        private bool _AutoCam = true;
        public bool AutoCam
        {
            get => _AutoCam;
            set => SetProperty(ref _AutoCam, value);
        }

        /// <summary>
        /// Recomputed after every render from the camera's inverse view matrix.
        /// </summary>
        private Transform3D _CameraFixtureTransform;
        public Transform3D CameraFixtureTransform
        {
            get => _CameraFixtureTransform;
            protected set => SetProperty(ref _CameraFixtureTransform, value);
        }

        private Visibility _OrientationIndicatorVisibility;
        public Visibility OrientationIndicatorVisibility
        {
            get => _OrientationIndicatorVisibility;
            set => SetProperty(ref _OrientationIndicatorVisibility, value);
        }

        public event Action CameraRotationPerformed;
        public event Action AutoCamPerformed;
        public event Action Rendered;

        private DelegateCommand _CmdResetCamera;
        /// <summary>
        /// Created lazily on first access and then reused.
        /// </summary>
        public DelegateCommand CmdResetCamera => _CmdResetCamera ?? (_CmdResetCamera = new DelegateCommand(ResetCamera));

        private Viewport3DX _Viewport;
        public Viewport3DX TheHelixViewport
        {
            get => _Viewport;
            set
            {
                // Detaches from a replaced viewport so it no longer drives this instance.
                if (_Viewport != null && !ReferenceEquals(_Viewport, value))
                {
                    _Viewport.MouseRightButtonUp -= OnViewportMouseRightButtonUp;
                    _Viewport.OnRendered -= OnViewportRendered;
                }

                // Assigning the same viewport again returns here with its handlers still
                // attached, so the viewport keeps raising rendered and right button events to this
                // instance.
                if (!SetProperty(ref _Viewport, value))
                {
                    return;
                }

                // A null viewport gets no handlers, and later pointer or tick code dereferencing
                // it would throw.
                if (_Viewport != null)
                {
                    _Viewport.OnRendered += OnViewportRendered;
                    _Viewport.MouseRightButtonUp += OnViewportMouseRightButtonUp;
                }
            }
        }

        /// <summary>
        /// Set to 3 on each render and decremented once per tick, so Rendered fires on three
        /// consecutive ticks after the last render.
        /// </summary>
        protected int _PendingRenderedEvents;

        private void OnViewportMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            CameraRotationPerformed?.Invoke();
        }

        private ViewBoxModel3D _ViewBoxModel;
        public ViewBoxModel3D ViewBoxModel
        {
            get => _ViewBoxModel;
            set => SetProperty(ref _ViewBoxModel, value);
        }

        public Viewport3DX TheViewport => TheHelixViewport;

        private TextureModel _BackgroundTexture;
        public TextureModel BackgroundTexture
        {
            get => _BackgroundTexture;
            protected set => SetProperty(ref _BackgroundTexture, value);
        }

        private string _BackgroundTextureUri;
        public string BackgroundTextureUri
        {
            get => _BackgroundTextureUri;
            set
            {
                // The texture is reloaded only when the URI actually changes.
                if (!SetProperty(ref _BackgroundTextureUri, value))
                {
                    return;
                }

                try
                {
                    // new Uri(value) needs an absolute URI. A parse failure or a missing resource
                    // stream is reported through DealMessageError and leaves the previous
                    // BackgroundTexture in place.
                    var tStream = Application.GetResourceStream(new Uri(value))?.Stream;
                    ErrorHandling.Require(tStream, nameof(tStream));
                    BackgroundTexture = new TextureModel(tStream);
                }
                catch (Exception e)
                {
                    e.DealMessageError();
                }
            }
        }

        /// <summary>
        /// Initial pointer placement, used until UpdateVisiblePointer sees a hit.
        /// </summary>
        private Transform3D _PointerTransform = new TranslateTransform3D(0.0, 0.0, 10.0);
        public Transform3D PointerTransform
        {
            get => _PointerTransform;
            set => SetProperty(ref _PointerTransform, value);
        }

        private MeshGeometry3D _PointerMesh;
        public MeshGeometry3D PointerMesh
        {
            get => _PointerMesh;
            protected set => SetProperty(ref _PointerMesh, value);
        }

        /// <summary>
        /// The default group is hooked up by the constructor through OnSceneChanged.
        /// </summary>
        private SceneNodeGroupModel3D _TheScene = new SceneNodeGroupModel3D();
        public SceneNodeGroupModel3D TheScene
        {
            get => _TheScene;
            set
            {
                // The old scene is captured before SetProperty overwrites the field, so its
                // ChildNodeAdded handler can be detached.
                var tFrom = _TheScene;
                if (!SetProperty(ref _TheScene, value))
                {
                    return;
                }

                OnSceneChanged(tFrom, value);
            }
        }

        private Canvas _TheCanvas;
        public Canvas TheCanvas
        {
            get => _TheCanvas;
            set => SetProperty(ref _TheCanvas, value);
        }

        /// <summary>
        /// Only left-button presses count. A hit on the view box turns the camera and returns
        /// before Handled is set, so no drag starts and the viewport still sees the press.
        /// </summary>
        public void OnPointerDown(object pSender, MouseButtonEventArgs pArgs)
        {
            if (pArgs.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            var tEventArgs = MouseEventToPointer3DEvent(pSender, pArgs, ePointer3DAction.StartDrag);
            if (ChangeViewFromViewBox(tEventArgs))
            {
                return;
            }

            // Remembers the mesh hit at press time so later Drag events can report HitMeshChanged.
            _PointerHeld = true;
            _PointerHeld_StartHitMesh = tEventArgs.HitData.HitTestResult?.Geometry as MeshGeometry3D;
            _EventAggregator.GetEvent<Pointer3DEvent>().Publish(tEventArgs);

            UpdateVisiblePointer(tEventArgs);

            pArgs.Handled = true;
        }

        /// <summary>
        /// Matches when the hit node or any ancestor is the view box node, then looks along the
        /// clicked face's normal. Requires ViewBoxModel to be set.
        /// </summary>
        protected bool ChangeViewFromViewBox(Pointer3DEventArgs args)
        {
            if (!args.HitSceneNode.TraverseUp().Any(p => p == ViewBoxModel.SceneNode))
            {
                return false;
            }

            // Up must not be parallel to the look direction. For a top face with normal (0,1,0),
            // up (0,1,0) would be degenerate, so (0,0,-1) is used whenever |Y| > 0.9.
            var tUpperSight = MathF.Abs(args.SurfaceSample.Normal.Y) > 0.9f
                ? new Vector3D(0, 0, -1)
                : new Vector3D(0, 1, 0);
            TheHelixViewport.ChangeDirection(args.SurfaceSample.Normal.ToVector3D(), tUpperSight);
            return true;
        }

        protected bool _PointerHeld;
        protected MeshGeometry3D _PointerHeld_StartHitMesh;
        /// <summary>
        /// A release without a tracked press, such as after a view box click or a right-button
        /// press, publishes nothing.
        /// </summary>
        public void OnPointerUp(object pSender, MouseButtonEventArgs pArgs)
        {
            if (!_PointerHeld)
            {
                return;
            }

            _PointerHeld = false;
            _PointerHeld_StartHitMesh = null;

            var tEventArgs = MouseEventToPointer3DEvent(pSender, pArgs, ePointer3DAction.EndDrag);
            _EventAggregator.GetEvent<Pointer3DEvent>().Publish(tEventArgs);

            pArgs.Handled = true;
        }

        protected MouseEventArgs _PendingMouseMove;
        protected object _PendingMouseMoveSender;
        /// <summary>
        /// Only the latest move is kept, overwriting earlier ones. It is hit-tested on the next
        /// render, and a render is forced only while the pointer is visible.
        /// </summary>
        public void OnPointerMove(object sender, MouseEventArgs pArgs)
        {
            _PendingMouseMove = pArgs;
            _PendingMouseMoveSender = sender;

            if (PointerVisibility == Visibility.Visible)
            {
                _Viewport.InvalidateRender();
            }
        }

        /// <summary>
        /// Hits are found at the mouse position relative to the viewport, and only the first result
        /// is used.
        /// </summary>
        protected Pointer3DEventArgs MouseEventToPointer3DEvent(object pSender, MouseEventArgs pArgs, ePointer3DAction pAction)
        {
            var tMousePosition = pArgs.GetPosition(TheHelixViewport);
            var tHitData = TheHelixViewport.FindHits(tMousePosition).FirstOrDefault();
            var tData = new MouseMove3DEventArgs(pSender, tHitData, tMousePosition, TheHelixViewport, pArgs);

            return new Pointer3DEventArgs(pAction, tData, this);
        }

        /// <summary>
        /// The unit pointer sphere is scaled by Radius and then moved to the hit point. For
        /// example, Radius 2 at hit (1,0,3) gives a radius-2 sphere centred there. Without a hit
        /// the previous transform stays.
        /// </summary>
        protected void UpdateVisiblePointer(Pointer3DEventArgs pEventArgs)
        {
            if (pEventArgs.HitData.HitTestResult != null)
            {
                PointerTransform =
                    new ScaleTransform3D(pEventArgs.Radius, pEventArgs.Radius, pEventArgs.Radius).AppendTransform(
                        new TranslateTransform3D(pEventArgs.HitData.HitTestResult.PointHit.ToVector3D()));
            }

            TheHelixViewport.InvalidateRender();
        }

        private bool _OrthographicProjection;
        public bool OrthographicProjection
        {
            get => _OrthographicProjection;
            set => SetProperty(ref _OrthographicProjection, value, OnOrthographicProjectionChanged);
        }

        private float _AutoOperationZoomFactor = 1f;
        public float AutoOperationZoomFactor
        {
            get => _AutoOperationZoomFactor;
            set => SetProperty(ref _AutoOperationZoomFactor, value);
        }

        public bool PointerVisible
        {
            set => PointerVisibility = value ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Known axes show the orientation indicator and use turntable rotation; unknown axes hide
        /// it and use trackball rotation.
        /// </summary>
        public bool AxesKnown
        {
            set
            {
                OrientationIndicatorVisibility = value ? Visibility.Visible : Visibility.Hidden;
                TheHelixViewport.CameraRotationMode = value ? CameraRotationMode.Turntable : CameraRotationMode.Trackball;
            }
        }

        /// <summary>
        /// Each switch creates a fresh camera, so earlier camera settings are lost until the next
        /// auto-fit sets planes and field of view.
        /// </summary>
        private void OnOrthographicProjectionChanged()
        {
            if (OrthographicProjection)
            {
                TheCamera = new OrthographicCamera();
            }
            else
            {
                TheCamera = new PerspectiveCamera();
            }
        }

        public ViewportViewModel(
            IRegionManager regionManager,
            IViewportService viewportResourcesService,
            IEventAggregator eventAggregator)
        {
            TheEffectsManager = viewportResourcesService.EffectsManagerDefault;
            _EventAggregator = eventAggregator;

            _EventAggregator.GetEvent<ShortcutEvent>().Subscribe(OnShortcut);

            // This is a static setting, so it affects hit testing of every MeshGeometry3D in the
            // process.
            MeshGeometry3D.EnableSmallTriangleHitTestScaling = false;

            MaterialDefault = viewportResourcesService.Material_PhongVertexColors;
            PointerMaterial.DiffuseColor = new SharpDX.Color4(0.0f, 1.0f, 0.0f, 0.2f);

            // Unit sphere at the origin, sized and placed later by UpdateVisiblePointer.
            var tBuilder = new MeshBuilder(true, false, false);
            tBuilder.AddSphere(SharpDX.Vector3.Zero, 1.0);
            PointerMesh = tBuilder.ToMeshGeometry3D();

            // Hooks the default scene and queues a non-forced fit, which the forced request below
            // then overrides.
            OnSceneChanged(null, TheScene);

            // Queued only; it runs on the first render after a viewport is assigned, since
            // InvalidateRender is skipped while TheViewport is null.
            OperateCameraAutoRequest();
        }

        /// <summary>
        /// Runs every 16 ms while loaded. Model up flips to -Y when the camera's up points
        /// downward, but never while the mouse is captured during a drag.
        /// </summary>
        private void Tick(object sender, EventArgs e)
        {
            if (_PendingRenderedEvents > 0)
            {
                _PendingRenderedEvents -= 1;
                Rendered?.Invoke();
            }

            if (!TheHelixViewport.IsMouseCaptured)
            {
                var tUpInverted = TheHelixViewport.Camera.UpDirection.Y < 0.0;
                TheHelixViewport.ModelUpDirection = new Vector3D(0.0, tUpInverted ? -1.0 : 1.0, 0.0);
            }
        }

        /// <summary>
        /// Shortcuts are ignored outside the OnLoaded/OnUnloaded window.
        /// </summary>
        private void OnShortcut(eShortcut obj)
        {
            if (!_IsLoaded)
            {
                return;
            }

            if (obj == eShortcut.RESET_VIEW)
            {
                OperateCameraAutoRequest();
            }
        }

        protected IEventAggregator _EventAggregator;

        protected HitTestResult _LastHitTestResult;

        /// <summary>
        /// The event args are unused; OnSceneChanged passes null. A non-forced fit moves the camera
        /// only if the scene lies fully outside the view.
        /// </summary>
        private void OnSceneChildAdded(object sender, GroupNodeBase.OnChildNodeChangedArgs e)
        {
            OperateCameraAutoRequest(false);
        }

        /// <summary>
        /// A new MeshDefault queues a forced fit, and a newly assigned viewport gets its rotation
        /// sensitivity.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MeshDefault))
            {
                OperateCameraAutoRequest();
            }

            if (e.PropertyName == nameof(TheHelixViewport))
            {
                if (TheHelixViewport != null)
                {
                    TheHelixViewport.RotationSensitivity = 0.33;
                }
            }

            base.OnPropertyChanged(e);
        }

        private void OnSceneChanged(SceneNodeGroupModel3D pFrom, SceneNodeGroupModel3D pTo)
        {
            if (pFrom != null)
            {
                pFrom.GroupNode.ChildNodeAdded -= OnSceneChildAdded;
            }

            if (pTo != null)
            {
                pTo.GroupNode.ChildNodeAdded += OnSceneChildAdded;
                OnSceneChildAdded(this, null);
            }
        }

        public void ResetCamera()
        {
            OperateCameraAutoRequest();
        }

        /// <summary>
        /// The method returns to its caller at the await. OnViewportRendered has therefore already
        /// cleared the request before the fit runs, and the loaded checks happen before the delay,
        /// not after.
        /// </summary>
        protected async void OperateCameraAuto(bool force = true)
        {
            if (!AutoCam)
            {
                return;
            }

            if (TheViewport == null)
            {
                return;
            }

            if (!TheViewport.IsLoaded)
            {
                return;
            }

            await Task.Delay(100);

            // Scene bounds take precedence and MeshDefault bounds are the fallback; with neither
            // there is nothing to fit.
            var tSize = TheScene.GroupNode.TotalBoundingBox(true) ?? MeshDefault?.Bound;
            if (!tSize.HasValue)
            {
                return;
            }

            var tBoundingBox = tSize.Value;

            // A non-forced fit is skipped when any part of the box is inside the current view
            // frustum.
            if (!force)
            {
                var tFrustum = TheViewport.RenderContext.BoundingFrustum;
                if (tFrustum.Intersects(ref tBoundingBox))
                {
                    return;
                }
            }

            // Scales the box about its centre by 1/AutoOperationZoomFactor. For example, box
            // (0,0,0)-(4,4,4) with factor 2 has centre (2,2,2); its offsets ±2 become ±1, giving
            // (1,1,1)-(3,3,3). Framing that half-size box makes the scene appear twice as large.
            var tNewBoundingBox = tBoundingBox;

            var tCenter = tNewBoundingBox.Center;
            tNewBoundingBox.Minimum -= tCenter;
            tNewBoundingBox.Maximum -= tCenter;

            tNewBoundingBox.Minimum /= AutoOperationZoomFactor;
            tNewBoundingBox.Maximum /= AutoOperationZoomFactor;

            tNewBoundingBox.Minimum += tCenter;
            tNewBoundingBox.Maximum += tCenter;

            TheHelixViewport.ZoomExtents(new Rect3D(tNewBoundingBox.Minimum.ToPoint3D(), tNewBoundingBox.Size.ToSize3D()), 0);

            // Clip planes and field of view are applied after ZoomExtents, matched to whichever
            // camera type is current.
            if (TheCamera is OrthographicCamera tOrthographicCamera)
            {
                tOrthographicCamera.NearPlaneDistance = -1000;
            }

            if (TheCamera is PerspectiveCamera tPerspectiveCamera)
            {
                tPerspectiveCamera.NearPlaneDistance = 0.1;
                tPerspectiveCamera.FarPlaneDistance = 400.0;
                tPerspectiveCamera.FieldOfView = 30;
            }

            AutoCamPerformed?.Invoke();
        }

        protected int? _OperateCameraAutoRequest;

        /// <summary>
        /// Requests merge so that forced wins. False then true gives 1, and true then false stays
        /// 1. The render this triggers makes OnViewportRendered run the fit once.
        /// </summary>
        protected void OperateCameraAutoRequest(bool force = true)
        {
            var tIntValue = force ? 1 : 0;

            if (!_OperateCameraAutoRequest.HasValue)
            {
                _OperateCameraAutoRequest = tIntValue;
            }
            else
            {
                _OperateCameraAutoRequest = Math.Max(_OperateCameraAutoRequest.Value, tIntValue);
            }

            TheViewport?.InvalidateRender();
        }

        /// <summary>
        /// Order per frame: the pending camera fit, then the latest mouse move, then the camera
        /// transform, then the Rendered countdown.
        /// </summary>
        private void OnViewportRendered(object sender, EventArgs e)
        {
            if (_OperateCameraAutoRequest.HasValue)
            {
                OperateCameraAuto(_OperateCameraAutoRequest == 1);
                _OperateCameraAutoRequest = null;
            }

            if (_PendingMouseMove != null)
            {
                var tHitData = MouseEventToPointer3DEvent(_PendingMouseMoveSender, _PendingMouseMove,
                    _PointerHeld ? ePointer3DAction.Drag : ePointer3DAction.Move);

                if (_PointerHeld)
                {
                    // True when the geometry under the pointer differs from the one hit at press
                    // time, including moving onto empty space after pressing on a mesh.
                    var tChanged = tHitData.HitData.HitTestResult?.Geometry != _PointerHeld_StartHitMesh;
                    tHitData.HitMeshChanged = tChanged;
                }

                _EventAggregator.GetEvent<Pointer3DEvent>().Publish(tHitData);

                UpdateVisiblePointer(tHitData);
                _PendingMouseMove = null;
            }

            // The inverse view matrix is the camera-to-world transform.
            CameraFixtureTransform = TheCamera.CameraInternal.GetInversedViewMatrix().ToMatrix3D().ToTransform();

            _PendingRenderedEvents = 3;
        }

        protected bool _IsLoaded;

        /// <summary>
        /// Must be paired with OnUnloaded so Tick is removed from the shared TickProvider;
        /// _IsLoaded also gates shortcut handling.
        /// </summary>
        public virtual void OnLoaded()
        {
            _IsLoaded = true;

            TickProvider.Instance.Add(Tick, TickProvider.INTERVAL_16_MS);
        }

        public virtual void OnUnloaded()
        {
            TickProvider.Instance.Remove(Tick, TickProvider.INTERVAL_16_MS);
            _IsLoaded = false;
        }
    }
}
