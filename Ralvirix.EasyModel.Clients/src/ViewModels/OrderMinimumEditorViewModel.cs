/*
 * Editor view model for OrderMinimum orders; once it is navigated to, it fills its files region
 * with FilesView.
 */
using prirotra.Wpf;
using Prism.Events;
using Prism.Regions;
using Ralvirix.EasyModel.Models;
using Ralvirix.EasyModel.Services;
using Ralvirix.Services;

namespace Ralvirix.EasyModel.Clients.ViewModels
{
	public class OrderMinimumEditorViewModel
		:
		OrderSenderViewModelBase<OrderMinimum>
	{
		private readonly IRegionManager _RegionManager;


		#region Constructors

		public OrderMinimumEditorViewModel(
			IEventAggregator eventAggregator,
			IRegionManager regionManager,
			IUserUiService userUiService,
			SelfUpdateService selfUpdateService)
			: base(eventAggregator, userUiService, selfUpdateService)
		{
			_RegionManager = regionManager;
		}
		#endregion
		#region Event Handlers
		protected override void OnNavigatedToSafe(NavigationContext navigationContext)
		{
			// We must navigate after being navigate to, otherwise the files of the irrelevant order are loaded first
			// (even if everything is cached -> too slow)
			base.OnNavigatedToSafe(navigationContext);
			navigationContext.Parameters.Add("Options", ConfiguredOrder.SupportedScanTypes);
			// The navigation parameters received here, such as the Order and EditProcess that
			// UpdateRegions sends, are passed on unchanged to FilesView.
			_RegionManager.RequestNavigate("FilesMinimumRegion", "FilesView", navigationContext.Parameters);
		}
		#endregion
	}
}
