using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using HelixToolkit.SharpDX.Core.Model.Scene;
using Ralvirix.EasyModel.Clients.ViewModels;
using Ralvirix.Environment;

namespace Ralvirix.EasyModel.Clients.Views
{
	/// <summary>
	/// The configurator of an order. Its viewport's view model is the viewport access its own view
	/// model needs before navigation ends; the previewed scan is shown as a node of that viewport's
	/// scene.
	/// </summary>
	public partial class OrderConfiguratorView : UserControl
	{
		private readonly MeshNode _Preview = new MeshNode();

		public OrderConfiguratorView()
		{
			InitializeComponent();
			DataContextChanged += (s, e) =>
			{
				if (!(e.NewValue is OrderConfiguratorViewModel model) || !(TheViewport.DataContext is IViewportAccess access))
					return;
				model.ViewportAccesses = new[] { access };
				access.TheScene.GroupNode.AddChildNode(_Preview);
				model.PropertyChanged += OnModelPropertyChanged;
			};
		}

		private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(OrderConfiguratorViewModel.PreviewedMesh))
				_Preview.Geometry = ((OrderConfiguratorViewModel)sender).PreviewedMesh;
		}

		private void OnSizeChanged(object sender, SizeChangedEventArgs e) => (DataContext as OrderConfiguratorViewModel)?.CmdContentSizeChanged.Execute(e.NewSize.Width);
	}
}
