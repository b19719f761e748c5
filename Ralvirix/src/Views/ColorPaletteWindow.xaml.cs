using System.Windows;

namespace Ralvirix.Views
{
    /// <summary>
    /// Interaction logic for ColorPaletteWindow.xaml
    /// </summary>
    public partial class ColorPaletteWindow : Window
    {
        public ColorPaletteWindow()
        {
            // Loads the markup declared in ColorPaletteWindow.xaml; named elements stay null until
            // this runs.
            InitializeComponent();
        }
    }
}
