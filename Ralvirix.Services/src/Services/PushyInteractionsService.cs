/*
 * Shows an interaction model as a Prism dialog; the dialog view is chosen by the model's type.
 */
using prirotra.DotNet;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Ralvirix.Models;

namespace Ralvirix.Services
{
    public interface IPushyInteractionsService
    {
        void RunInteraction(InteractionBase p);
    }

    public class PushyInteractionsService : IPushyInteractionsService
    {
        protected IDialogService _DialogService;

        public PushyInteractionsService(IDialogService dialogService)
        {
            _DialogService = dialogService;
        }

        public void RunInteraction(InteractionBase p)
        {
            // The model goes in under the key "i"; the dialog view reads its data and writes its
            // result there.
            var param = new DialogParameters {{"i", p}};
            // A LegalAccept gets its own view, and every other interaction uses the default view.
            var name = p is LegalAccept ? "LegalAcceptDialogue" : "DialogueDefaultView";
            // The empty callback ignores the dialog result; callers read the outcome from the
            // interaction object.
            _DialogService.ShowDialog(name, param, pResult => { });
        }
    }
}
