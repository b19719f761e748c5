using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Documents;
using Ralvirix.Models;
using Ralvirix.UiShared.ViewModels;

namespace Ralvirix.UiShared.Views
{
    /// <summary>
    /// Headline, description (a text or inlines) and one button per choice; an info has one OK
    /// button.
    /// </summary>
    public partial class DialogueDefaultView : UserControl
    {
        public DialogueDefaultView()
        {
            InitializeComponent();
            DataContextChanged += (s, e) =>
            {
                if (e.NewValue is INotifyPropertyChanged model)
                    model.PropertyChanged += (ms, me) => ShowInteraction();
                ShowInteraction();
            };
        }

        private void ShowInteraction()
        {
            var interaction = (DataContext as DialogueDefaultViewModel)?.Interaction;
            ShowDescription(DescriptionText, interaction?.Description);
            ChoiceButtons.ItemsSource = (interaction as Choose)?.Choices ?? new[] { "OK" };
        }

        /// <summary>A text, or inlines (a Span with a hyperlink) added as they are.</summary>
        public static void ShowDescription(TextBlock target, object description)
        {
            target.Inlines.Clear();
            if (description is Inline inline)
                target.Inlines.Add(inline);
            else
                target.Text = description?.ToString();
        }
    }
}
