/*
 * Code-behind of the minimum order editor; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Ralvirix.EasyModel.Clients.Views
{
	public partial class OrderMinimumEditorView : UserControl
	{
		public OrderMinimumEditorView()
		{
			InitializeComponent();
		}
	}
}
