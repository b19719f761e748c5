using System;

namespace Ralvirix.UiShared
{
    /// <summary>
    /// Keys for Prism's "Navigator" and "Dialog Service" NavigationParameters
    /// </summary>
    public class NavigationParameterKeys
    {
        /// <summary>
        /// Contains the errors from the autoform as array of field errors, cannot be empty
        /// </summary>
        public const string Errors = "Errors";
        /// <summary>
        /// Contains the model to be viewed or edited, cannot be null
        /// </summary>
        public const string Model = "Model";
        /// <summary>
        /// Contains the model of the order the model belongs to, cannot be null
        /// </summary>
        public const string Order = "Order";
        /// <summary>
        /// Contains the bool information, if the view is being navigated for editing (i.e. set to itself = true) or being navigated backward (i.e. set to itself = false)
        /// </summary>
        [Obsolete("in Environment")]
        public const string Navigator = "Navigator";
        /// <summary>
        /// Contains the main ViewModel for navigation to
        /// </summary>
        public const string NavigatorVM = "NavigatorVM";
        /// <summary>
        /// Contains the model of an editing process
        /// </summary>
        public const string EditProcess = "EditProcess";
        /// <summary>
        /// Contains the physical object identifier such as an Entity, a Viewport, or a Space to be worked with
        /// </summary>
        public const string PhysicalObject = "PhysicalObject";
        /// <summary>
        /// Contains the reference object for calculating Viewport, ViewportElement placements and diresections, such as a Viewoport or an Entity
        /// </summary>
        public const string ReferencePhysicalObject = "ReferencePhysicalObject";
        /// <summary>
        /// Contains the command processor
        /// </summary>
        public const string CmdProcessor = "CmdProcessor";
        /// <summary>
        /// Contains a list of controls
        /// </summary>
        public const string Controls = "Controls";
        /// <summary>
        /// Contains the viewport access
        /// </summary>
        [Obsolete("in Environment")]
        public const string ViewportAccess = "ViewportAccess";
        /// <summary>
        /// Contains the space
        /// </summary>
        [Obsolete("in Environment")]
        public const string Space = "Space";

        /// <summary>
        /// Key for the environment object; the keys marked obsolete point here, so new callers
        /// should pass navigator, viewport access and space through this entry rather than
        /// separately.
        /// </summary>
        public const string Environment = "Environment";
    }
}
