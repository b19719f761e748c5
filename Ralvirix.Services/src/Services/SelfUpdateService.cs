/*
 * Keeps a SelfUpdate and its automatic updater pointed at a version file on the update server, and
 * raises IsNewVersionAvailable once the target version changes. StartUpdatingTargetVersion ties
 * the polling of UpdateService to a re-read of that file. Dispose undoes this link only if it was
 * made.
 */
using System;
using System.ComponentModel;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Threading;
using prirotra.DotNet;
using prirotra.DotNet.Hashing;

namespace Ralvirix.Services
{
	public class SelfUpdateService : ModelBase, IDisposable
	{
		private bool _IsNewVersionAvailable;
		public bool IsNewVersionAvailable
		{
			get => _IsNewVersionAvailable;
			protected set => SetProperty(ref _IsNewVersionAvailable, value);
		}

		protected SelfUpdate _SelfUpdate;
		protected SelfUpdateAutomatic _SelfUpdateAutomatic;
		protected bool _Submit;
		private readonly UpdateService _UpdateService;
		protected bool _IsUpdatingTargetVersion;
		/// <summary>
		/// Combined with the "full" or "upload" folder in VersionRequestUri.
		/// </summary>
		public string TargetVersionFileName { get; set; } = "active.txt";

		/// <summary>
		/// Evaluated on each access, so SetupForSubmit changes later requests: with defaults this
		/// gives "full/active.txt", and after SetupForSubmit "upload/active.txt".
		/// </summary>
		public Uri VersionRequestUri => UpdateService.UriFromFtpPath((_Submit ? "upload" : "full") + "/" + TargetVersionFileName);

		/// <summary>The updater of the version file above, e.g. for the installation check at the start.</summary>
		public SelfUpdateAutomatic Updater => _SelfUpdateAutomatic;

		public SelfUpdateService(UpdateService updateService)
		{
			_SelfUpdate = new SelfUpdate(updateService.HttpClient);
			_SelfUpdateAutomatic = new SelfUpdateAutomatic(_SelfUpdate);
			_UpdateService = updateService;
		}

		public void StartUpdatingTargetVersion()
		{
			// Fails when called twice without Dispose in between, which keeps the poll handler
			// from being added twice.
			Preconditions.Require(!_IsUpdatingTargetVersion, "not already updating");
			_IsUpdatingTargetVersion = true;
			// Any TargetVersion change after this point sets IsNewVersionAvailable; nothing here
			// resets it to false.
			_SelfUpdate.Subscribe(SelfUpdatePropChanged, false);
			_UpdateService.Poll += UpdateTargetVersion;
		}

		[Obsolete("use built-in method. Watch out for exceptions and the delay.")]
		public async Task<bool> Start(IProgress<ProgressUpdate> progress = null)
		{
			var ret = false;

			// The update is only applied when the check reports false. In every case the method
			// waits 2 seconds and returns true only if applying finished without an exception.
			if (await _SelfUpdateAutomatic.InitAndVerifyAsync(VersionRequestUri, progress) == false)
			{
				try
				{
					// A failure while reporting progress is only traced, so the apply step still
					// runs.
					progress?.Report(new ProgressUpdate(OperationState.RUNNING) { Tag = _SelfUpdate.TargetVersion });
				}
				catch (Exception e)
				{
					e.TraceErrorException();
				}

				try
				{
					await _SelfUpdateAutomatic.ApplyTargetVersionAsync(progress);
					ret = true;
				}
				catch (Exception e)
				{
					e.TraceErrorException();
					progress?.Report(new ProgressUpdate(OperationState.ERROR) { StateDescription = prirotra.DotNet.Resources.SelfUpdate_Fail });
				}
				
			}
			await Task.Delay(2000);

			return ret;
		}

		/// <summary>
		/// async void cannot be awaited by the Poll event, so every exception must be caught here;
		/// otherwise it would escape to the dispatcher.
		/// </summary>
		private async void UpdateTargetVersion()
		{
			try
			{
				await _SelfUpdate.UpdateTargetVersionAsync(VersionRequestUri);
			}
			catch (Exception e)
			{
				e.TraceErrorException();
			}
			
		}

		public void SetupForSubmit()
		{
			// Each call appends "Upload" again, so this is meant to run once, before any version
			// request.
			_SelfUpdate.VersionCacheFolder += "Upload";
			_Submit = true;
		}

		public void Dispose()
		{
			// Makes Dispose a no-op when updating never started, and a second call returns at
			// once.
			if (_IsUpdatingTargetVersion == false)
				return;

			_SelfUpdate.Unsubscribe(SelfUpdatePropChanged);
			_UpdateService.Poll -= UpdateTargetVersion;
			_IsUpdatingTargetVersion = false;
		}

		private void SelfUpdatePropChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(SelfUpdate.TargetVersion))
				IsNewVersionAvailable = true;
		}
	}
}
