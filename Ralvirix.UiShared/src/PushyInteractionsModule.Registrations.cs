using Prism.Ioc;
using Ralvirix.Services;
using Ralvirix.UiShared.ViewModels;
using Ralvirix.UiShared.Views;

namespace Ralvirix.UiShared
{
    public partial class PushyInteractionsModule
    {
        /// <summary>
        /// The service and the two dialogs it opens, under the names it opens them by.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IPushyInteractionsService, PushyInteractionsService>();
            containerRegistry.RegisterDialog<DialogueDefaultView, DialogueDefaultViewModel>("DialogueDefaultView");
            containerRegistry.RegisterDialog<LegalAcceptDialogue, LegalAcceptDialogueViewModel>("LegalAcceptDialogue");
        }
    }
}
