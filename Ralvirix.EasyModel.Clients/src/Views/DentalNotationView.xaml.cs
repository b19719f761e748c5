using System.Windows;
using System.Windows.Controls;
using Ralvirix.EasyModel.Clients.ViewModels;
using Ralvirix.EasyModel.Models;
using Ralvirix.Environment.Mvvm;

namespace Ralvirix.EasyModel.Clients.Views
{
	/// <summary>
	/// The dental notation of a jaw, embedded in an editor: the editor sets Model (and IsForDesign),
	/// which go on to this control's own view model.
	/// </summary>
	public partial class DentalNotationView : UserControl
	{
		public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
			nameof(Model), typeof(Jaw), typeof(DentalNotationView), new PropertyMetadata(null, ViewModelHelper.OnModelChanged<Jaw>));

		public static readonly DependencyProperty IsForDesignProperty = DependencyProperty.Register(
			nameof(IsForDesign), typeof(bool), typeof(DentalNotationView), new PropertyMetadata(false,
				(d, e) => { if (((FrameworkElement)d).DataContext is DentalNotationViewModel vm) vm.IsForDesign = (bool)e.NewValue; }));

		public Jaw Model { get => (Jaw)GetValue(ModelProperty); set => SetValue(ModelProperty, value); }

		public bool IsForDesign { get => (bool)GetValue(IsForDesignProperty); set => SetValue(IsForDesignProperty, value); }

		public DentalNotationView()
		{
			InitializeComponent();
		}
	}
}
