/*
 * Dialog view model for a LegalAccept interaction that refuses to close until a choice has been
 * made. Only the "accept" choice marks the interaction as accepted.
 */
using System.Windows;
using prirotra.DotNet;
using Ralvirix.Models;
using Prism.Services.Dialogs;
using Prism.Commands;

namespace Ralvirix.UiShared.ViewModels
{
    public class LegalAcceptDialogueViewModel : InteractionDialogueViewModelBase<LegalAccept>
    {
        #region Private Fields

        private bool _IsAcceptEnabled;

        /// <summary>
        /// Stays false until Chosen runs, so CanCloseDialog refuses every close request made before
        /// a choice.
        /// </summary>
        private bool _CanClose = false;

        #endregion Private Fields

        #region Properties

        public bool IsAcceptEnabled
        {
            get => _IsAcceptEnabled;
            set => SetProperty(ref _IsAcceptEnabled, value);
        }

        #endregion Properties

        protected override void Chosen(string obj)
        {
            _CanClose = true;
            // Any other choice still closes with OK but leaves IsAccepted unchanged.
            if(obj == "accept")
            {
                Interaction.IsAccepted = true;
            }
            CloseWithOk();
        }

        public override bool CanCloseDialog()
        {
            return _CanClose;
        }
    }
}
