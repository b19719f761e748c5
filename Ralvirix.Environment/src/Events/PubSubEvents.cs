/*
 * Declares the Prism events the app publishes across modules, most of them without payload, plus
 * the argument types for quit requests and 3D pointer input.
 */
using prirotra.DotNet;
using HelixToolkit.SharpDX.Core;
using HelixToolkit.SharpDX.Core.Model.Scene;
using HelixToolkit.Wpf.SharpDX;
using Prism.Events;

namespace Ralvirix.Environment.Events
{
    public class TryStartPrintCreationOnCurrent: PubSubEvent<string> { }
    public class ObliterateConfidentialData: PubSubEvent { }
    public class UnauthorizedAccess: PubSubEvent { }
    public class Shutdown: PubSubEvent { }
    public class BlockingOperation: PubSubEvent<ProgressUpdate> { }
    public class Homesick: PubSubEvent { }

    public class TryQuitArgs
    {
        /// <summary>
        /// Starts true. The same args object reaches every subscriber, so any of them can veto
        /// quitting by setting it to false.
        /// </summary>
        public bool Allow = true;
    }
    public class TryQuit: PubSubEvent<TryQuitArgs> { }

    public enum ePointer3DAction
    {
        Move, StartDrag, Drag, EndDrag
    }
    public class Pointer3DEventArgs
    {
        public ePointer3DAction Action { get; }

        [System.Obsolete("we handle the mouse manually now. add important data as new properties")]
        public Mouse3DEventArgs HitData { get; }
        /// <summary>
        /// Null when there is no hit data or when the hit model is not a SceneNode.
        /// </summary>
        public SceneNode HitSceneNode => (HitData?.HitTestResult?.ModelHit as SceneNode);
        public prirotra.HelixSharpDx.SurfaceSample SurfaceSample { get; }
        public IViewportAccess ViewportAccess { get; }
        public float Radius { get; set; }
        public bool HitMeshChanged { get; set; }
        public bool HitSomething => HitData.HitTestResult != null;

        public Pointer3DEventArgs(ePointer3DAction action, Mouse3DEventArgs hit, IViewportAccess viewportContentAccess)
        {
            Action = action;
            HitData = hit;
            ViewportAccess = viewportContentAccess;

            // SurfaceSample is filled from the hit point and normal only when a scene node was
            // hit. Otherwise it keeps its default.
            if(HitSomething && HitSceneNode != null)
            {
                SurfaceSample = new prirotra.HelixSharpDx.SurfaceSample()
                {
                    Position = hit.HitTestResult.PointHit,
                    Normal = hit.HitTestResult.NormalAtHit
                };
            }
        }
    }
    public class Pointer3DEvent: PubSubEvent<Pointer3DEventArgs> { }
}
