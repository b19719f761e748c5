/*
 * Runs the order-upload dialogue. When opened, it reads the order and a mode string from the
 * dialogue parameters, then uploads through the outbox service while reporting percentage
 * progress. It switches the Title, Header and Info texts between the UPLOADING, FAILED and
 * SUCCEEDED states, and because Fail and Success act only while UPLOADING, the first outcome
 * sticks. While the order reports that it is being sent, an application-wide quit request is
 * vetoed with a notice, and the dialogue cannot be closed while uploading.
 */
using prirotra.DotNet;
using Prism.Commands;
using Prism.Events;
using Prism.Services.Dialogs;

using Ralvirix.EasyModel.Localization;
using Ralvirix.EasyModel.Models;
using Ralvirix.EasyModel.Services;
using Ralvirix.Environment.Events;
using Ralvirix.Environment.Mvvm;
using Ralvirix.Models;
using Ralvirix.Services;
using System;

namespace Ralvirix.EasyModel.Clients.ViewModels
{
	/// <summary>
	/// Base class for Dializogues providing user feedback maximally exclusively with information, without allowing user input.
	/// Functionality provides separate view/model states in which only informations or the cancel button are visible/enabled.
	/// </summary>
	public class OrderSendDialogueViewModel : ViewModelBase, IDialogAware
	{
		public const string PARAMETER_SUCCESS_BOOL = "success";
		/// <summary>
		/// These are dialogue parameter keys read in OnDialogOpened: the order is under "order" and
		/// a mode is under "what", where the value "design" selects the design-output upload.
		/// </summary>
		public const string PARAMETER_ORDER_TO_SEND = "order";
		public const string PARAMETER_WHAT = "what";

		/// <summary>
		/// In which context send the data.
		/// <see cref="FAILED"/> and <see cref="SUCCEEDED"/> are exclusive!!!
		/// </summary>
		public enum eState
		{
			/// <summary>
			/// UPLOADING is value 0, so a fresh instance starts in it; this lets StartSend's
			/// offline check call Fail, which acts only while UPLOADING, before State is ever
			/// assigned.
			/// </summary>
			UPLOADING,
			FAILED,
			SUCCEEDED
		}

		public enum eFailReason
		{
			START,
			PROCESS,
			OFFLINE
		}

		private DelegateCommand _CmdConfirm;
		public DelegateCommand CmdConfirm => _CmdConfirm ??
			(_CmdConfirm = new DelegateCommand(ExecCmdConfirm));

		private string _Title;
		public string Title
		{
			get { return _Title; }
			protected set { SetProperty(ref _Title, value); }
		}

		private string _Header;
		public string Header
		{
			get { return _Header; }
			protected set { SetProperty(ref _Header, value); }
		}

		private string _Info;
		public string Info
		{
			get { return _Info; }
			protected set { SetProperty(ref _Info, value); }
		}

		/// <summary>
		/// Holds a percentage from 0 to 100: a reported FractionDone of 0.25 shows as 25, Fail
		/// resets it to 0 and Success sets it to 100.
		/// </summary>
		private double _Progress = 0;
		public double Progress
		{
			get { return _Progress; }
			protected set { SetProperty(ref _Progress, value); }
		}

		private eState _State;
		public eState State
		{
			get { return _State; }
			protected set { SetProperty(ref _State, value); }
		}

		protected OrderMinimum _OrderToSend;
		protected string _What;
		private IOutboxService _OutboxService;

		private readonly IEventAggregator _EventAggregator;
		private readonly IPushyInteractionsService _PushyInteractionsService;
		private readonly IUserService _UserService;

		public OrderSendDialogueViewModel(
			IOutboxService outboxService,
			IEventAggregator eventAggregator,
			IPushyInteractionsService pushyInteractionsService,
			IUserService userService
			)
		{
			_OutboxService = outboxService;
			_EventAggregator = eventAggregator;
			_PushyInteractionsService = pushyInteractionsService;
			_UserService = userService;

			// The subscription lasts for the instance's lifetime; OnTryQuit reads _OrderToSend,
			// which is assigned only in OnDialogOpened.
			_EventAggregator.GetEvent<TryQuit>().Subscribe(OnTryQuit);
		}

		protected virtual void ExecCmdConfirm()
		{
			RequestClose?.Invoke(null);
		}

		public event Action<IDialogResult> RequestClose;

		public void OnDialogOpened(IDialogParameters parameters)
		{
			try
			{
				// A missing order is reported but not rethrown, so the send still starts.
				ErrorHandling.Require(parameters.TryGetValue(PARAMETER_ORDER_TO_SEND, out _OrderToSend), "TryGetValue(PARAMETER_SUCCESS_BOOL)");
			}
			catch (Exception e)
			{
				ErrorHandling.DealMessageError(e);
			}
			// An absent mode leaves _What null, which takes the full-order upload branch.
			parameters.TryGetValue(PARAMETER_WHAT, out _What);
			StartSend();
		}

		/// <summary>
		/// Callers of this async void method cannot await it, so failures are caught inside; the
		/// early return keeps a succeeded order from being uploaded again.
		/// </summary>
		protected async void StartSend()
		{
			if (State == eState.SUCCEEDED)
				return;

			if(_UserService.AuthenticationInfo.IsOfflineOnly)
			{
				Fail(eFailReason.OFFLINE);
				return;
			}

			State = eState.UPLOADING;
			Title = Strings.OrderSent_SendingTitle;
			Header = Strings.OrderSent_SendingHeader;
			Info = Strings.OrderSent_SendingDescription;

			try
			{
				// The "design" mode sends only the design output geometries as target files and
				// needs an OrderPrintCreatable; any other mode sends the order with its own files.
				if (_What == "design")
				{
					var pc = _OrderToSend as OrderPrintCreatable;
					ErrorHandling.Require(pc, "Order to send is OrderPrintCreatable");
					// Progress<T> captures the current synchronization context when it is
					// constructed and posts each report there.
					await _OutboxService.SendOrderAsync(pc, pc.DesignOutputGeometriesAsTargetFiles(), new Progress<ProgressUpdate>(p => Progress = ((100 * p.FractionDone))));
				}
				else
					await _OutboxService.SendOrderWithFilesAsync(_OrderToSend, new Progress<ProgressUpdate>(p => Progress = ((100 * p.FractionDone))));
				Success();
			}
			catch (Exception ex)
			{
				ErrorHandling.DealMessageError(ex);
				// Passing the exception appends its message to Info.
				Fail(eFailReason.PROCESS, ex);
			}
		}

		/// <summary>Fail sending order (only if not already set to succeeded/failed)</summary>
		protected void Fail(eFailReason p, Exception exception = null)
		{
			if (State != eState.UPLOADING)
				return;

			State = eState.FAILED;
			Title = Strings.OrderSent_FailTitle;
			Header = Strings.OrderSent_FailHeader;
			switch (p)
			{
				case eFailReason.PROCESS:
					Info = Strings.OrderSent_FailDescription;
					break;
				case eFailReason.START:
					Info = Strings.OrderSent_FailStartDescription;
					break;
				case eFailReason.OFFLINE:
					Info = Strings.OrderSent_FailOfflineDescription;
					break;
			}

			if (exception != null)
			{
				Info += "\n\nQuelle: " + exception.Message;
			}

			Progress = 0;
		}

		/// <summary>Succeed sending order (only if not already set to succeeded/failed)</summary>
		protected void Success()
		{
			if (State != eState.UPLOADING)
				return;

			State = eState.SUCCEEDED;
			Title = Strings.OrderSent_SuccessTitle;
			Header = Strings.OrderSent_SuccessHeader;
			Info = Strings.OrderSent_SuccessDescription;
			Progress = 100;
		}

		private void OnTryQuit(TryQuitArgs obj)
		{
			// Clearing Allow vetoes the quit while the order reports it is still being sent.
			if (_OrderToSend.IsBeingSent)
			{
				ShowMessageIsSending();
				obj.Allow = false;
			}
		}

		protected void ShowMessageIsSending()
		{
			_PushyInteractionsService.RunInteraction(new Info
			{
				Headline = Strings.App_Popup_AbortClose_IsSending_Headline,
				Description = Strings.App_Popup_AbortClose_IsSending_Description
			});
		}

		/// <summary>
		/// Whether to show the close button (abort), based on <see cref="State"/>
		/// </summary>
		public bool CanCloseDialog()
		{
			// Whether to show the close button (abort)
			return (State != eState.UPLOADING);
		}

		public void OnDialogClosed()
		{ }
	}
}
