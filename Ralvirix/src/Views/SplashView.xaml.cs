using System.Windows.Controls;

namespace Ralvirix.Views
{
    /// <summary>
    /// Interaction logic for SplashView.xaml
    /// </summary>
    public partial class SplashView : UserControl
    {
        public SplashView()
        {
            // Loads SplashView.xaml markup; must run before any named element is used.
            InitializeComponent();
        }
    }
}
