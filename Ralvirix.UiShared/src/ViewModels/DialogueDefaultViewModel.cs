using System;
using Prism.Services.Dialogs;
using Ralvirix.Models;
using Ralvirix.Environment.Mvvm;
using prirotra.DotNet;

namespace Ralvirix.UiShared.ViewModels
{
    /// <summary>
    /// Generic Default Dialog, which helps to show a simple default model.
    /// If a different validation logic and type of user input is needed, it is time to create a separated dialog.
    /// </summary>
    public class DialogueDefaultViewModel : InteractionDialogueViewModelBase<InteractionBase>
    {
        /// <summary>
        /// Close the dialogue and transfer the response.
        /// </summary>
        protected override void Chosen(string obj)
        {
            try
            {
                // Only a Choose interaction records the chosen value; any other interaction type
                // closes with OK without storing anything.
                switch (Interaction)
                {
                    case Choose choose:
                        choose.Chosen = obj;
                        break;
                }

                CloseWithOk();
            }
            catch (Exception ex)
            {
                // An exception from storing the choice or closing is handled here, so the dialog
                // stays open instead of propagating the error.
                ex.DealMessageError();
            }
        }
    }
}
