/*
 * Code-behind of the files view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Ralvirix.EasyModel.Clients.Views
{
	public partial class FilesView : UserControl
	{
		public FilesView()
		{
			InitializeComponent();
		}
	}
}
