using System.Windows.Controls;

namespace Ralvirix.EasyModel.Clients.Views
{
	public partial class OrderListView : UserControl
	{
		public OrderListView()
		{
			InitializeComponent();
		}
	}
}
