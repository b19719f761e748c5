using System.Windows;
using System.Windows.Controls;
using Ralvirix.EasyModel.Clients.ViewModels;

namespace Ralvirix.EasyModel.Clients.Views
{
	/// <summary>
	/// The log-out button of the tool bar (view injection, so it wires its view model itself);
	/// loading it starts the first login.
	/// </summary>
	public partial class LogoutButtonView : UserControl
	{
		public LogoutButtonView()
		{
			InitializeComponent();
		}

		private void OnLoaded(object sender, RoutedEventArgs e) => (DataContext as LogoutButtonViewModel)?.CmdLoaded.Execute();
	}
}
