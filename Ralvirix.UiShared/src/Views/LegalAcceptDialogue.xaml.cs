/*
 * Keeps DescriptionText matching Interaction.Description of the LegalAcceptDialogueViewModel,
 * redrawing it through DialogueDefaultView.ShowDescription whenever the data context or any
 * property of the new model changes.
 */
using System.ComponentModel;
using System.Windows.Controls;
using Ralvirix.UiShared.ViewModels;

namespace Ralvirix.UiShared.Views
{
    /// <summary>
    /// The legal text (inlines with links) and a checkbox that enables accepting.
    /// </summary>
    public partial class LegalAcceptDialogue : UserControl
    {
        public LegalAcceptDialogue()
        {
            InitializeComponent();
            DataContextChanged += (s, e) =>
            {
                if (e.NewValue is INotifyPropertyChanged model)
                    model.PropertyChanged += (ms, me) => ShowDescription();
                // Draws once right away, because the model may already hold its interaction when
                // it is assigned and raise no change.
                ShowDescription();
            };
        }

        /// <summary>
        /// A missing model or interaction passes null, which clears the inlines and leaves no text.
        /// </summary>
        private void ShowDescription()
            => DialogueDefaultView.ShowDescription(DescriptionText, (DataContext as LegalAcceptDialogueViewModel)?.Interaction?.Description);
    }
}
