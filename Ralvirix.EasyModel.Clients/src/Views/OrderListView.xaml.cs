using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ralvirix.EasyModel.Clients.ViewModels;
using Ralvirix.EasyModel.Models;

namespace Ralvirix.EasyModel.Clients.Views
{
	public partial class OrderListView : UserControl
	{
		public OrderListView()
		{
			InitializeComponent();
		}

		// Buttons in an item handle their own click, so only a click on the order itself selects it.
		private void OnOrderClicked(object sender, MouseButtonEventArgs e)
		{
			if ((e.OriginalSource as FrameworkElement)?.DataContext is OrderBase order)
				(DataContext as OrderListViewModel)?.CmdSelectOrder.Execute(order);
		}
	}
}
