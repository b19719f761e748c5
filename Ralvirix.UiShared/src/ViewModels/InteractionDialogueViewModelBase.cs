using System;
using System.Windows;
using System.Windows.Input;
using prirotra.DotNet;
using Prism.Commands;
using Prism.Services.Dialogs;
using Ralvirix.Environment.Mvvm;
using Ralvirix.Services;

namespace Ralvirix.UiShared.ViewModels
{   
    /// <summary>
    /// Base implementation for a generic Choose Dialog -
    /// including sophisticated handling of dialog closing flow
    /// </summary>
    public abstract class InteractionDialogueViewModelBase<T> 
        : ViewModelBase
        , IDialogAware
        where T : Models.InteractionBase
    {
        #region Constants

        /// <summary>
        /// constants
        /// </summary>
        public const string PARAMETER_INTERACTION = "i";

        #endregion Constants

        #region Fields

        /// <summary>
        /// Set once from the dialog parameters when the dialog opens; null until then.
        /// </summary>
        private T _Interaction;

        #endregion Fields

        #region DelegateCommands

        /// <summary>
        /// Delegate Command for Dialogue Closing
        /// </summary>
        private DelegateCommand<string> _CmdChosen;
        
        #endregion DelegateCommands

        #region Properties

        /// <summary>
        /// Type T Interaction Property
        /// </summary>
        public T Interaction
        {
            // Title reads through this property, so it is null while no interaction has been set.
            get => _Interaction;
            protected set
            {
                if (SetProperty(ref _Interaction, value))
                    RaisePropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// Title Property
        /// </summary>
        public string Title { get => Interaction?.WindowTitle; }

        /// <summary>
        /// Command if a choice was made
        /// </summary>
        public DelegateCommand<string> CmdChosen => _CmdChosen ?? 
            (_CmdChosen = new DelegateCommand<string>(Chosen));
        #endregion Properties

        #region Abstract Functions

        /// <summary>
        /// Make a choice out of the available choices
        /// </summary>
        /// <param name="obj">identification of the choice made</param>
        protected abstract void Chosen(string obj);

        #endregion Abstract Functions

        #region IQttCloseWithChoice Members

        /// <summary>
        /// Exposes Close with Choice Event
        /// </summary>
        public event Action<IDialogResult> RequestClose;

        #endregion IQttCloseWithChoice Members

        #region IDialogAware Members
        
        /// <summary>
        /// Closing Hook required by IDialogAware 
        /// </summary>
        /// <returns>returns always true</returns>
        public virtual bool CanCloseDialog()
        {
            // Closing is never blocked by default; subclasses override this to veto closes not
            // triggered by a choice.
            return true;
        }

        /// <summary>
        /// Initializing Hook required by IDialogAware
        /// Used for deserializing Interaction and
        /// Making MouseOverride off
        /// </summary>
        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            // Mouse Kobold
            Mouse.OverrideCursor = null;

            // Deserializing Interaction
            try
            {
                // Reads the interaction passed under the key "i"; callers opening the dialog must
                // supply it under that name with a value of type T.
                Interaction = parameters.GetValue<T>(PARAMETER_INTERACTION);
                // A missing interaction is only traced, not rethrown, so the dialog can still open
                // with Interaction null, and Chosen overrides must tolerate that.
                Interaction.Require(nameof(Interaction));
            }
            catch (Exception ex)
            {
                ex.TraceErrorException();
            }
        }

        /// <summary>
        /// Deinitializing Hook for Dialogs
        /// </summary>
        public virtual void OnDialogClosed()
        {
        }

        #endregion IDialogAware Members
        
        #region Helper Functions

        /// <summary>
        /// Close with OK
        /// </summary>
        protected void CloseWithOk()
        {
            // Every close requested here reports OK; the caller reads the outcome from the
            // interaction object rather than the button result.
            var dialogResult = new DialogResult(ButtonResult.OK);
            RequestClose?.Invoke(dialogResult);
        }
        #endregion Helper Functions
    }
}
