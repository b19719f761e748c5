/*
 * Backs a Prism dialog that applies a self-update. When the dialog opens, the updater and target
 * version are read from the dialog parameters, checked with Require, and the update starts at
 * once. If reading or checking throws, the error is reported and the skip command closes the
 * dialog with Ignore. While the update runs, UpdateRunning disables both commands and
 * CanCloseDialog refuses to close. Each progress report replaces OperationName. When the update
 * ends, the dialog closes with Yes on success or No on failure.
 */
using Ralvirix.Environment.Mvvm;
using prirotra.DotNet;
using prirotra.DotNet.Hashing;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using static prirotra.DotNet.ErrorHandling;
using Version = prirotra.DotNet.Hashing.SelfUpdate.Version;

namespace Ralvirix.ViewModels
{
	public class UpdateViewModel : ViewModelBase, IDialogAware
	{
		public const string PARAMETER_UPDATER = "updater";
		public const string PARAMETER_TARGET_VERSION = "version";

		protected HttpClient _HttpClient;
		protected SelfUpdateAutomatic _Updater;
		private bool _UpdateRunning;
		private DelegateCommand _CmdStartUpdate;
		private DelegateCommand _CmdSkipUpdate;
		private double _Progress;
		private string _OperationName;
		private Version _TargetVersion;

		public DelegateCommand CmdStartUpdate
		{ get => _CmdStartUpdate ?? (_CmdStartUpdate = new DelegateCommand(ExecCmdStartUpdate, UpdateNotRunning)); }

		public DelegateCommand CmdSkipUpdate
		{ get => _CmdSkipUpdate ?? (_CmdSkipUpdate = new DelegateCommand(ExecCmdSkipUpdate, UpdateNotRunning)); }

		public double Progress { get =>  _Progress; protected set => SetProperty(ref _Progress, value); }
		public string OperationName { get =>  _OperationName; protected set => SetProperty(ref _OperationName, value); }
		public Version TargetVersion { get =>  _TargetVersion; protected set => SetProperty(ref _TargetVersion, value); }

		/// <summary>
		/// The method is async void, so the caller regains control at the first await; exceptions
		/// from the update are caught below.
		/// </summary>
		private async void ExecCmdStartUpdate()
		{
			UpdateRunning = true;
			bool success = false;
			try
			{
				await _Updater.ApplyTargetVersionAsync(new Progress<ProgressUpdate>(update =>
				{
					OperationName = update.StateDescription;
				}));
				success = true;
			}
			catch (Exception e)
			{
				DealMessageError(e);
				OperationName = Resources.SelfUpdate_Fail;
			}
			finally
			{
				// Reset in finally so both commands are enabled again whether the update succeeded
				// or threw.
				UpdateRunning = false;
			}
			// During this three-second wait UpdateRunning is already false, so both commands are
			// enabled and the dialog may be closed.
			await Task.Delay(3000);
            RequestClose?.Invoke(new DialogResult(success ? ButtonResult.Yes : ButtonResult.No));
		}

		protected bool UpdateNotRunning()
		{ return !UpdateRunning; }

		private void ExecCmdSkipUpdate()
        { RequestClose?.Invoke(new DialogResult(ButtonResult.Ignore)); }

        #region IDialogoverrides
        public string Title => "Update";

		public bool UpdateRunning
		{
			get => _UpdateRunning;
			// The setter raises CanExecuteChanged on both commands so they re-check
			// UpdateNotRunning; it does not call SetProperty.
			set
			{
				_UpdateRunning = value;
				CmdStartUpdate.RaiseCanExecuteChanged();
				CmdSkipUpdate.RaiseCanExecuteChanged();
			}
		}

        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog()
		{ return UpdateNotRunning(); }

		public void OnDialogClosed()
		{ }

		public void OnDialogOpened(IDialogParameters parameters)
		{
			try
			{
				_Updater = parameters.GetValue<SelfUpdateAutomatic>(PARAMETER_UPDATER);
				Require(_Updater, nameof(_Updater));
				TargetVersion = parameters.GetValue<Version>(PARAMETER_TARGET_VERSION);
				Require(TargetVersion, nameof(TargetVersion));
				// Runs the start command directly, so the update begins without any user action.
				CmdStartUpdate.Execute();
			}
			catch (Exception e)
			{
				DealMessageError(e);
				CmdSkipUpdate.Execute();
			}
		}
		#endregion
	}
}
