using System.ComponentModel;
using System.Windows;
using prirotra.DotNet;
using Prism.Events;
using Ralvirix.Environment.Events;

namespace Ralvirix.Views
{
    /// <summary>
    /// The shell: tool bar, side navigation and content. Home goes back to the overview, closing
    /// asks whether quitting is allowed, a blocking operation covers the window, and a user
    /// without access ends the program.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly IEventAggregator _EventAggregator;

        public MainWindow(IEventAggregator eventAggregator)
        {
            _EventAggregator = eventAggregator;
            InitializeComponent();
            eventAggregator.GetEvent<BlockingOperation>().Subscribe(OnBlockingOperation, ThreadOption.UIThread, true);
            eventAggregator.GetEvent<UnauthorizedAccess>().Subscribe(() => Application.Current.Shutdown(), ThreadOption.UIThread, true);
        }

        private void OnHome(object sender, RoutedEventArgs e) => _EventAggregator.GetEvent<Homesick>().Publish();

        private void OnClosing(object sender, CancelEventArgs e)
        {
            var args = new TryQuitArgs();
            _EventAggregator.GetEvent<TryQuit>().Publish(args);
            e.Cancel = !args.Allow;
        }

        private void OnBlockingOperation(ProgressUpdate update)
        {
            BlockingOverlay.Visibility = update.State == OperationState.END || update.State == OperationState.ERROR ? Visibility.Collapsed : Visibility.Visible;
            BlockingText.Text = update.StateDescription;
        }
    }
}
