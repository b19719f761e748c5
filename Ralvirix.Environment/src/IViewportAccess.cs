/*
 * Gives consumers camera control, access to the viewport, scene and overlay canvas, and render and
 * camera events through one interface. Several of its settings are write-only.
 */
using System;
using System.Windows.Controls;
using HelixToolkit.Wpf.SharpDX;
using SharpDX;

namespace Ralvirix.Environment
{
    public interface IViewportAccess
    {
        event Action CameraRotationPerformed;
        event Action AutoCamPerformed;
        event Action Rendered;
        bool PointerVisible { set; }
        bool AutoCam { get; set; }
        float AutoOperationZoomFactor { get; set;  }
        void ResetCamera();
        Viewport3DX TheViewport { get; }
        SceneNodeGroupModel3D TheScene { get; }
        Canvas TheCanvas { get; }
        bool OrthographicProjection { set; }
        bool AxesKnown { set; }
    }
}
