/*
 * Generic order-editor base that adds a send command for the configured order and exposes the
 * self-update service to the view. Sending passes ConfiguredOrder to the user UI service's
 * OrderOrder with a null second argument.
 */
using Prism.Commands;
using Prism.Events;
using Ralvirix.EasyModel.Services;
using Ralvirix.Environment.Events;
using Ralvirix.Services;

namespace Ralvirix.EasyModel.Clients.ViewModels
{
	public class OrderSenderViewModelBase<RequiredOrderType> : OrderEditorViewModelBase<RequiredOrderType>
		where RequiredOrderType : Models.OrderMinimum
	{
		private DelegateCommand _CmdSend;
		/// <summary>
		/// The command is created lazily on first access; Send is virtual, so subclasses can change
		/// what the command does.
		/// </summary>
		public DelegateCommand CmdSend => _CmdSend ??
			(_CmdSend = new DelegateCommand(Send));

		private readonly IUserUiService _UserUiService;

		/// <summary>Tells the editor whether a newer program version is out (OrderEditor_NewVersionNotice).</summary>
		public SelfUpdateService SelfUpdate { get; }

		public OrderSenderViewModelBase(IEventAggregator eventAggregator, IUserUiService userUiService, SelfUpdateService selfUpdateService)
			: base(eventAggregator)
		{
			_UserUiService = userUiService;
			SelfUpdate = selfUpdateService;
		}

		protected override void OnConfiguredOrderChanged()
		{
			base.OnConfiguredOrderChanged();
		}

		protected virtual void Send()
		{
			_UserUiService.OrderOrder(ConfiguredOrder, null);
		}
	}
}
