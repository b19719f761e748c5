/*
 * Drives a splash view that shows startup progress. When navigated to, the view model reads a
 * Progress<ProgressUpdate> from the "progress" navigation parameter and subscribes to it. Each
 * report replaces StateDescription, and a report with the END state raises RequestClose with a
 * null result. Navigating away unsubscribes from the same stored progress object. The splash image
 * path comes from the license service's active entry.
 */
using Ralvirix.Environment.Mvvm;
using Ralvirix.Environment.Services;
using prirotra.DotNet;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Windows;

namespace Ralvirix.ViewModels
{
	public class SplashViewModel : RegionViewModelBase
	{
		protected Progress<ProgressUpdate> _Progress;
		private string _StateDescription = "";
		/// <summary>
		/// Beschreibung des Zustands eines Starvorgangs für Kunden
		/// </summary>
		public string StateDescription
		{ get => _StateDescription; set => SetProperty(ref _StateDescription, value); }

		private readonly ILicenseService _LicenseService;

		public SplashViewModel(ILicenseService licenseService)
		{
			_LicenseService = licenseService;
		}

		public string ImageSource => _LicenseService.Active.SplashPath;

        public event Action<IDialogResult> RequestClose;
		#region IDialogoverrides
		protected override void OnNavigatedToSafe(NavigationContext navigationContext)
		{
			base.OnNavigatedToSafe(navigationContext);
			// Cleared so that text from an earlier navigation is not shown before the first report
			// arrives.
			StateDescription = "";
			_Progress = navigationContext.Parameters.GetValue<
				Progress<ProgressUpdate>>("progress");
			_Progress.ProgressChanged += ProgressChanged;
		}

		protected override void OnNavigatedFromSafe(NavigationContext navigationContext)
		{
			_Progress.ProgressChanged -= ProgressChanged;
			base.OnNavigatedFromSafe(navigationContext);
		}

		private void ProgressChanged(object sender, ProgressUpdate e)
		{
			StateDescription = e.StateDescription;
			if (e.State == OperationState.END)
			{
                RequestClose?.Invoke(null);
			}
		}
		#endregion
	}
}
