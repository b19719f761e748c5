using System.Windows;
using System.Windows.Controls;
using Ralvirix.EasyModel.Clients.ViewModels;

namespace Ralvirix.EasyModel.Clients.Views
{
	/// <summary>
	/// The edit area: tabs of the open orders, the edit region and the tools region. Wires its view
	/// model itself, so it can be placed in the shell or injected into a region.
	/// </summary>
	public partial class OrderEditProcessesView : UserControl
	{
		public OrderEditProcessesView()
		{
			InitializeComponent();
		}

		private OrderEditProcessesViewModel Model => DataContext as OrderEditProcessesViewModel;

		private void OnEditRegionLoaded(object sender, RoutedEventArgs e) => Model?.CmdEditRegionLoaded.Execute();

		private void OnTabsSizeChanged(object sender, SizeChangedEventArgs e) => Model?.CmdTabContainerSizeChanged.Execute(e.NewSize.Width);
	}
}
