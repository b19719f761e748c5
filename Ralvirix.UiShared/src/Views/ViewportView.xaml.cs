using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ralvirix.UiShared.ViewModels;

namespace Ralvirix.UiShared.Views
{
    /// <summary>
    /// The 3-D viewport: hands its viewport, overlay canvas and view box to the view model, adds
    /// the view model's scene and forwards the pointer.
    /// </summary>
    public partial class ViewportView : UserControl
    {
        public ViewportView()
        {
            InitializeComponent();
            // the 3-D elements are no logical children: they get the view model themselves
            DataContextChanged += (s, e) => { TheViewBox.DataContext = e.NewValue; ThePointer.DataContext = e.NewValue; };
            // AutoWireViewModel has already set the view model inside InitializeComponent, before the handler above
            TheViewBox.DataContext = ThePointer.DataContext = DataContext;
        }

        public ViewportViewModel Model => DataContext as ViewportViewModel;

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (Model == null)
                return;
            Model.TheHelixViewport = TheViewport;
            Model.TheCanvas = TheOverlay;
            Model.ViewBoxModel = TheViewBox;
            if (!TheViewport.Items.Contains(Model.TheScene))
                TheViewport.Items.Add(Model.TheScene);
            Model.OnLoaded();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e) => Model?.OnUnloaded();

        private void OnPointerDown(object sender, MouseButtonEventArgs e) => Model?.OnPointerDown(sender, e);

        private void OnPointerMove(object sender, MouseEventArgs e) => Model?.OnPointerMove(sender, e);

        private void OnPointerUp(object sender, MouseButtonEventArgs e) => Model?.OnPointerUp(sender, e);
    }
}
