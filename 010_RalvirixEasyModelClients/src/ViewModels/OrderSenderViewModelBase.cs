using Prism.Commands;
using Prism.Events;
using Ralvirix.EasyModel.Services;
using Ralvirix.Environment.Events;

namespace Ralvirix.EasyModel.Clients.ViewModels
{
	public class OrderSenderViewModelBase<RequiredOrderType> : OrderEditorViewModelBase<RequiredOrderType>
		where RequiredOrderType : Models.OrderMinimum
	{
		private DelegateCommand _CmdSend;
		public DelegateCommand CmdSend => _CmdSend ??
			(_CmdSend = new DelegateCommand(Send));

		private readonly IUserUiService _UserUiService;

		public OrderSenderViewModelBase(IEventAggregator eventAggregator, IUserUiService userUiService)
			: base(eventAggregator)
		{
			_UserUiService = userUiService;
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
