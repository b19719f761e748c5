using System.Windows.Controls;

namespace Ralvirix.Views
{
    /// <summary>
    /// Interaction logic for UpdateView.xaml
    /// </summary>
    public partial class UpdateView : UserControl
    {
        public UpdateView()
        {
            // Loads UpdateView.xaml markup; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
