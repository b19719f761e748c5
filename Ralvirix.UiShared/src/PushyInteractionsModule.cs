using Prism.Ioc;
using Prism.Modularity;

namespace Ralvirix.UiShared
{
    /// <summary>
    /// Module for the Push Interactions Service
    /// </summary>
    public partial class PushyInteractionsModule : IModule
    {
        /// <summary>
        /// Nothing to do after initialization; registrations live in the other part of this partial
        /// class.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
