using System.Windows.Controls;

namespace Ralvirix.Views
{
    /// <summary>
    /// Interaction logic for ReferenceView.xaml
    /// </summary>
    public partial class ReferenceView : UserControl
    {
        public ReferenceView()
        {
            // Builds the ReferenceView.xaml layout; named elements are unset before this call
            // returns.
            InitializeComponent();
        }
    }
}
